namespace ZalroVel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    /// <summary>
    /// One account movement; net amount equals credit minus debit.
    /// </summary>
    public class TransactionData
    {
        #region Properties (10) 

        /// <summary>
        /// Gets or sets the BalanceAmt value.
        /// </summary>
        /// <value>The BalanceAmt value.</value>
        public decimal BalanceAmt { get; set; }

        /// <summary>
        /// Gets or sets the CreditAmt value.
        /// </summary>
        /// <value>The CreditAmt value.</value>
        public decimal CreditAmt { get; set; }

        /// <summary>
        /// Gets or sets the Description value.
        /// </summary>
        /// <value>The Description value.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the DebitAmt value.
        /// </summary>
        /// <value>The DebitAmt value.</value>
        public decimal DebitAmt { get; set; }

        /// <summary>
        /// Gets the DetailSummary value
        /// </summary>
        /// <value>The DetailSummary value</value>
        public string DetailSummary
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // Throws if Details is null; an empty list gives an empty string.
                foreach (var item in this.Details)
                {
                    // AppendLine adds a newline after every entry, the last one included.
                    builder.AppendLine(item);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Gets the FormattedBalanceAmt value
        /// </summary>
        /// <value>The FormattedBalanceAmt value</value>
        public string FormattedBalanceAmt
        {
            get { return this.BalanceAmt.ToString("$#,##0.00"); }
        }

        public string FormattedTotalAmt
        {
            get
            {
                // Credit 10 and debit 3 give "+$7.00"; credit 0 and debit 5 give "-$5.00"; zero
                // shows "+$0.00".
                var tranAmt = this.CreditAmt - this.DebitAmt;
                return tranAmt < 0 ? tranAmt.ToString("$#,##0.00") : tranAmt.ToString("+$#,##0.00");
            }
        }

        /// <summary>
        /// Gets or sets the Id value.
        /// </summary>
        /// <value>The Id value.</value>
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the TransDateTime value.
        /// </summary>
        /// <value>The TransDateTime value.</value>
        public DateTime TransDateTime { get; set; }

        /// <summary>
        /// Gets or sets the Details value.
        /// </summary>
        /// <value>The Details value.</value>
        public List<string> Details { get; set; }
        #endregion Properties
    }
}
