namespace ZalroVel.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Scheduled card top-up; adds frequency, start date, low-balance threshold and terms agreement
    /// to the card fields.
    /// </summary>
    public class TopupAutoItem : BaseModel
    {
        #region Fields (11)

        private BaseInfo autoPeriod;
        private bool agreeTerms;
        private string cardCCV;
        private string cardExpiryMonth;
        private string cardExpiryYear;
        private string cardName;
        private string cardNumber;
        private BaseInfo cardType;
        private decimal lowBalanceAmt;
        private decimal rechargeAmt;
        private DateTime startDate;

        #endregion Fields 

        #region Properties (12) 

        /// <summary>
        /// Gets or sets the AutoPeriod value.
        /// </summary>
        /// <value>The AutoPeriod value.</value>
        public BaseInfo AutoPeriod
        {
            get { return this.autoPeriod; }
            set
            {
                this.autoPeriod = value;
                this.OnPropertyChanged();
                // ShowLowBalanceAmt is computed from AutoPeriod, so it is notified too for bound
                // views to refresh.
                this.OnPropertyChanged("ShowLowBalanceAmt");
            }
        }

        /// <summary>
        /// Gets or sets the AgreeTerms value.
        /// </summary>
        /// <value>The AgreeTerms value.</value>
        public bool AgreeTerms
        {
            get { return this.agreeTerms; }
            set
            {
                this.agreeTerms = value;
                this.OnPropertyChanged();
            }
        }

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
        /// Gets or sets the LowBalanceAmt value.
        /// </summary>
        /// <value>The LowBalanceAmt value.</value>
        public decimal LowBalanceAmt
        {
            get { return this.lowBalanceAmt; }
            set
            {
                this.lowBalanceAmt = value;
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
                this.OnPropertyChanged("RechargeAmt");
            }
        }

        /// <summary>
        /// Gets the ShowLowBalanceAmt value.
        /// </summary>
        /// <value>The ShowLowBalanceAmt value.</value>
        public bool ShowLowBalanceAmt
        {
            // Visible only when the selected period's Id is "4"; a null period hides it.
            get { return (this.autoPeriod != null && this.autoPeriod.Id == "4"); }
        }

        /// <summary>
        /// Gets or sets the StartDate value.
        /// </summary>
        /// <value>The StartDate value.</value>
        public DateTime StartDate
        {
            get { return this.startDate; }
            set
            {
                this.startDate = value;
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

            // Initialise properties.
            this.rechargeAmt = 0;
            // Start date defaults to today's date at midnight local time.
            this.startDate = DateTime.Today;
            this.agreeTerms = false;
            // Threshold starts at 20 while hidden; it applies only when the Id "4" period is
            // selected.
            this.lowBalanceAmt = 20M;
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
            baseRules.Add(new SimpleRule("R100", "CardType", "Must select a card type.", () =>
            {
                return (this.CardType != null);
            }));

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
                // Zero and negative amounts fail.
                return (this.RechargeAmt > 0M);
            }));

            // Must be a period
            baseRules.Add(new SimpleRule("R107", "AutoPeriod", "Must select payment frequency.", () => {
                return (this.AutoPeriod != null);
            }));

            // Must be agreed
            baseRules.Add(new SimpleRule("R108", "AgreeTerms", "Must agree to the terms.", () => {
                // Terms start unchecked, so this fails until the user agrees.
                return (this.AgreeTerms == true);
            }));

            return baseRules;
        }

        #endregion Methods 
    }
}
