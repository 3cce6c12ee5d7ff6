namespace ZalroVel.Models
{
    /// <summary>
    /// Bill payment reference details, displayed only; no validation rules are added.
    /// </summary>
    public class TopupBPayItem : BaseModel
    {
        #region Fields (2)

        private string bpayBillerCode;
        private string bpayReference;

        #endregion Fields 

        #region Properties (2) 

        /// <summary>
        /// Gets or sets the BpayBillerCode value.
        /// </summary>
        /// <value>The BpayBillerCode value.</value>
        public string BpayBillerCode
        {
            get { return this.bpayBillerCode; }
            set
            {
                this.bpayBillerCode = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the BpayReference value.
        /// </summary>
        /// <value>The BpayReference value.</value>
        public string BpayReference
        {
            get { return this.bpayReference; }
            set
            {
                this.bpayReference = value;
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
            // Neither field gets a default; both stay null until set.
            base.DefaultData();
            this.Loaded();
        }

        #endregion Methods 
    }
}
