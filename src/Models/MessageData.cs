namespace ZalroVel.Models
{
    /// <summary>
    /// A message left on a student account.
    /// </summary>
    public class MessageData : BaseModel
    {
        public long MessageId { get; set; }

        public string AccountId { get; set; }

        public int Type { get; set; }

        public string Message { get; set; }

        public override void DefaultData()
        {
            base.DefaultData();
            this.Type = 1;
            this.Loaded();
        }
    }
}
