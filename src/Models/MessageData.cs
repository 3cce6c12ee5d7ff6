/*
 * A message record on a student account. Only the Message setter raises change notification, so
 * after Loaded only a text edit can turn an Unchanged record Dirty.
 */
namespace ZalroVel.Models
{
    /// <summary>
    /// A message left on a student account.
    /// </summary>
    public class MessageData : BaseModel
    {
        private string message;

        public long MessageId { get; set; }

        public string AccountId { get; set; }

        public int Type { get; set; }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                this.OnPropertyChanged();
            }
        }

        public override void DefaultData()
        {
            base.DefaultData();
            // New messages start as Type 1.
            this.Type = 1;
            this.Loaded();
        }
    }
}
