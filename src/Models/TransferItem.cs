namespace ZalroVel.Models
{
    using System.Collections.Generic;
    /// <summary>
    /// Funds transfer; amount must be positive and no more than MaximumAmt.
    /// </summary>
    public class TransferItem : BaseModel
    {
        #region Fields (4)

        private string comment;
        private decimal maximumAmt;
        private TransferAccountInfo toAccount;
        private decimal transferAmt;

        #endregion Fields 

        #region Properties (4) 

        /// <summary>
        /// Gets or sets the Comment value.
        /// </summary>
        /// <value>The Comment value.</value>
        public string Comment
        {
            get { return this.comment; }
            set
            {
                this.comment = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the MaximumAmt value.
        /// </summary>
        /// <value>The MaximumAmt value.</value>
        public decimal MaximumAmt
        {
            get { return this.maximumAmt; }
            set
            {
                this.maximumAmt = value;
                this.OnPropertyChanged("MaximumAmt");
            }
        }

        /// <summary>
        /// Gets or sets the ToAccount value.
        /// </summary>
        /// <value>The ToAccount value.</value>
        public TransferAccountInfo ToAccount
        {
            get { return this.toAccount; }
            set
            {
                this.toAccount = value;
                this.OnPropertyChanged("ToAccount");
            }
        }

        /// <summary>
        /// Gets or sets the TransferAmt value.
        /// </summary>
        /// <value>The TransferAmt value.</value>
        public decimal TransferAmt
        {
            get { return this.transferAmt; }
            set
            {
                this.transferAmt = value;
                this.OnPropertyChanged();
            }
        }

        #endregion Properties 

        #region Methods (2) 

        /// <summary>
        /// Defaults the data.
        /// </summary>
        public override void DefaultData()
        {
            base.DefaultData();
            // Set via properties, so change events fire before Loaded.
            this.TransferAmt = 0.0M;
            this.MaximumAmt = 0.0M;
            this.Loaded();
        }

        /// <summary>
        /// Creates the rules.
        /// </summary>
        /// <returns>List of rules.</returns>
        protected override List<Rule> CreateRules()
        {
            List<Rule> baseRules = base.CreateRules();

            // Must be a transafer to account.
            baseRules.Add(new SimpleRule("R102", "ToAccount", "Must select an account to transfer to.", () =>
                {
                    return (this.ToAccount != null);
                }));

            // Must be an amount.
            baseRules.Add(new SimpleRule("R103", "TransferAmt", "Must enter a transfer amount.", () =>
                {
                    return (this.TransferAmt > 0M);
                }));

            // Must be less than or equal to the maximum amount.
            baseRules.Add(new SimpleRule("R104", "TransferAmt", $"Transfer amount must be less than or equal to {this.MaximumAmt.ToString("C")}.", () =>
                {
                    // Equal to the maximum passes; with the default maximum of 0 every positive
                    // amount fails.
                    return (this.TransferAmt <= this.MaximumAmt);
                }));

            return baseRules;
        }

        #endregion Methods 
    }
}
