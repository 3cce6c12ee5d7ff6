namespace ZalroVel.Models
{
    using System;
    /// <summary>
    /// Student registration input; holds values only and adds no validation rules.
    /// </summary>
    public class RegisterStudent : BaseModel
    {
        #region Properties (6) 

        public string AccountNum { get; set; }

        /// <summary>
        /// Gets or sets the BirthDate value.
        /// </summary>
        /// <value>The BirthDate value.</value>
        public DateTime? BirthDate { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string SecurityCode { get; set; }

        public string StudentNumber { get; set; }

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
