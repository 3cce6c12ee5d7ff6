namespace ZalroVel.Models
{
    using System.Collections.Generic;
    /// <summary>
    /// One-off card top-up; every card field is required and the amount must be positive.
    /// </summary>
    public class TopupOneOffItem : BaseModel
    {
        #region Fields (7)

        private string cardCCV;
        private string cardExpiryMonth;
        private string cardExpiryYear;
        private string cardName;
        private string cardNumber;
        private BaseInfo cardType;
        private decimal rechargeAmt;

        #endregion Fields 

        #region Properties (7) 

        /// <summary>
        /// Gets or sets the CardCCV value.
        /// </summary>
        /// <value>The CardCCV value.</value>
        public string CardCCV
        {
            get { return this.cardCCV; }
            set
            {
                this.cardCCV = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CardExpiryMonth value.
        /// </summary>
        /// <value>The CardExpiryMonth value.</value>
        public string CardExpiryMonth
        {
            get { return this.cardExpiryMonth; }
            set
            {
                this.cardExpiryMonth = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CardExpiryYear value.
        /// </summary>
        /// <value>The CardExpiryYear value.</value>
        public string CardExpiryYear
        {
            get { return this.cardExpiryYear; }
            set
            {
                this.cardExpiryYear = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CardName value.
        /// </summary>
        /// <value>The CardName value.</value>
        public string CardName
        {
            get { return this.cardName; }
            set
            {
                this.cardName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CardNumber value.
        /// </summary>
        /// <value>The CardNumber value.</value>
        public string CardNumber
        {
            get { return this.cardNumber; }
            set
            {
                this.cardNumber = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the CardType value.
        /// </summary>
        /// <value>The CardType value.</value>
        public BaseInfo CardType
        {
            get { return this.cardType; }
            set
            {
                this.cardType = value;
                this.OnPropertyChanged();
            }
        }
      
        /// <summary>
        /// Gets or sets the RechargeAmt value.
        /// </summary>
        /// <value>The RechargeAmt value.</value>
        public decimal RechargeAmt
        {
            get { return this.rechargeAmt; }
            set
            {
                this.rechargeAmt = value;
                // Property name is passed explicitly here; it must match if the property is ever
                // renamed.
                this.OnPropertyChanged("RechargeAmt");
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
            // Defaults are written to the fields, not the properties, so no change events fire
            // before Loaded.
            this.rechargeAmt = 0;
            // Card type starts as Mastercard, so the user need not pick one.
            this.cardType = new CardTypeInfo { Id = "MCARD", Name = "Mastercard" };
            this.Loaded();
        }

        /// <summary>
        /// Creates the rules.
        /// </summary>
        /// <returns>List of rules.</returns>
        protected override List<Rule> CreateRules()
        {
            List<Rule> baseRules = base.CreateRules();

            // Must be a code.
            baseRules.Add(new SimpleRule("R101", "CardNumber", "Must enter a card number.", () =>
                {
                    return (!string.IsNullOrWhiteSpace(this.CardNumber));
                }));

            // Must be a name.
            baseRules.Add(new SimpleRule("R102", "CardName", "Must enter a name.", () =>
                {
                    return (!string.IsNullOrWhiteSpace(this.CardName));
                }));

            // Must be a code.
            baseRules.Add(new SimpleRule("R103", "CardCCV", "Must enter the card verification number.", () =>
                {
                    return (!string.IsNullOrWhiteSpace(this.CardCCV));
                }));

            // Must be an expiry month.
            baseRules.Add(new SimpleRule("R104", "CardExpiryMonth", "Must enter an expiry month.", () =>
                {
                    return (!string.IsNullOrWhiteSpace(this.CardExpiryMonth));
                }));

            // Must be an expiry year.
            baseRules.Add(new SimpleRule("R105", "CardExpiryYear", "Must enter an expiry year.", () =>
                {
                    return (!string.IsNullOrWhiteSpace(this.CardExpiryYear));
                }));

            // Must be a topup amount 
            baseRules.Add(new SimpleRule("R106", "RechargeAmt", "Must enter a payment amount.", () => {
                    // Zero and negative amounts both fail; the default of 0 fails until an amount
                    // is entered.
                    return (this.RechargeAmt > 0M);
                }));

            return baseRules;
        }

        #endregion Methods 
    }
}
