/*
 * Shared delegates and enums: a record's edit state, when validation runs, a yes/no rule check and
 * a save event handler.
 */
namespace ZalroVel.Models
{
    public delegate bool SimpleRuleDelegate();

    public enum InstanceStatus
    {
        Unchanged,
        Dirty,
        New,
        Deleted,
        NewCancelled
    }

    public enum ValidateAtOptions
    {
        Save,
        Accept
    }
}

namespace ZalroVel
{
    public delegate void SaveEventHandler(object sender, SaveEventArgs e);
}
