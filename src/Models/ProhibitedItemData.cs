namespace ZalroVel.Models
{
    using System.Runtime.Serialization;
    /// <summary>
    /// Item row with a change-notifying Prohibited flag; the other members are plain
    /// auto-properties and raise no change events when set.
    /// </summary>
    public class ProhibitedItemData : BaseModel
    {
        private bool prohibited;

        #region Properties (4) 

        /// <summary>
        /// Gets or sets the GroupName value.
        /// </summary>
        /// <value>The GroupName value.</value>
        [DataMember]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the ItemId value.
        /// </summary>
        /// <value>The ItemId value.</value>
        [DataMember]
        public string ItemId { get; set; }

        /// <summary>
        /// Gets or sets the ItemName value.
        /// </summary>
        /// <value>The ItemName value.</value>
        [DataMember]
        public string ItemName { get; set; }

        /// <summary>
        /// Gets or sets the Prohibited value.
        /// </summary>
        /// <value>The Prohibited value.</value>
        [DataMember]
        public bool Prohibited
        {
            get { return this.prohibited; }
            set
            {
                // The field is set before notifying so handlers reading Prohibited see the new
                // value.
                this.prohibited = value;
                this.OnPropertyChanged();
            }
        }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// Defaults the data.
        /// </summary>
        public override void DefaultData()
        {
            // Base defaults run first; Loaded is called last so setup of field values finishes
            // before it.
            base.DefaultData();

            // Call after setting up field values.
            this.Loaded();
        }

        #endregion Methods 
    }
}
