namespace ZalroVel.Models
{
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// Read-only student view; the formatted properties derive display text from the stored values.
    /// </summary>
    public class Student : BaseModel
    {
        #region Properties (14) 

        /// <summary>
        /// Gets or sets the AccountId value.
        /// </summary>
        /// <value>The AccountId value.</value>
        [DataMember]
        public string AccountId { get; set; }

        /// <summary>
        /// Gets or sets the AccountNumber value.
        /// </summary>
        /// <value>The AccountNumber value.</value>
        [DataMember]
        public string AccountNumber { get; set; }
     
        /// <summary>
        /// Gets or sets the BalanceAmount value
        /// </summary>
        /// <value>The BalanceAmount value</value>
        [DataMember]
        public decimal BalanceAmount { get; set; }

        /// <summary>
        /// Gets or sets the BirthDate value.
        /// </summary>
        /// <value>The BirthDate value.</value>
        [DataMember]
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// Gets or sets the CardNumber value.
        /// </summary>
        /// <value>The CardNumber value.</value>
        [DataMember]
        public string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets the DailySpendAmount value.
        /// </summary>
        /// <value>The DailySpendAmount value.</value>
        [DataMember]
        public decimal DailySpendAmount { get; set; }

        /// <summary>
        /// Gets or sets the FirstName value.
        /// </summary>
        /// <value>The FirstName value.</value>
        [DataMember]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets the FormattedBalanceAmt value.
        /// </summary>
        /// <value>The FormattedBalanceAmt value.</value>
        public string FormattedBalanceAmt
        {
            // The literal "$" format prints, e.g., 1234.5 as "$1,234.50"; a negative value gets a
            // leading minus, "-$5.00".
            get { return this.BalanceAmount.ToString("$#,##0.00"); }
        }

        /// <summary>
        /// Gets the FormattedBirthDate value.
        /// </summary>
        /// <value>The FormattedBirthDate value.</value>
        public string FormattedBirthDate
        {
            get
            {
                // No birth date gives an empty string, not a placeholder.
                if (!this.BirthDate.HasValue)
                {
                    return string.Empty;
                }
                // "d" is the current culture's short date pattern, so output differs by device
                // locale.
                return this.BirthDate.Value.ToString("d");
            }
        }

        /// <summary>
        /// Gets the FormattedDailySpendAmt value.
        /// </summary>
        /// <value>The FormattedDailySpendAmt value.</value>
        public string FormattedDailySpendAmt
        {
            // Same fixed format as the balance, e.g. 7 prints as "$7.00".
            get { return this.DailySpendAmount.ToString("$#,##0.00"); }
        }

        /// <summary>
        /// Gets or sets the LastName value.
        /// </summary>
        /// <value>The LastName value.</value>
        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the Mobile value.
        /// </summary>
        /// <value>The Mobile value.</value>
        [DataMember]
        public string Mobile { get; set; }

        /// <summary>
        /// Gets the PreferredName value.
        /// </summary>
        /// <value>The PreferredName value.</value>
        public string PreferredName
        {
            // Trim drops the joining space when either name is null or empty, so FirstName "Sam"
            // alone gives "Sam".
            get { return (this.FirstName + " " + this.LastName).Trim(); }
        }

        /// <summary>
        /// Gets or sets the SchoolName value.
        /// </summary>
        /// <value>The SchoolName value.</value>
        [DataMember]
        public string SchoolName { get; set; }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// Defaults the data.
        /// </summary>
        public override void DefaultData()
        {
            base.DefaultData();

            // Call after setting up field values.
            this.Loaded();
        }

        #endregion Methods 
    }
}
