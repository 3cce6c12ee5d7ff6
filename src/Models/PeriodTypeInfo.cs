/*
 * Period type entry, a BaseInfo subclass that adds no members of its own.
 */
namespace ZalroVel.Models
{
    public class PeriodTypeInfo : BaseInfo
    { }
}
