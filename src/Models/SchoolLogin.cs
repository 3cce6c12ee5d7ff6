namespace ZalroVel.Models
{
    using System.Collections.Generic;
    /// <summary>
    /// Login form model; CreateRules adds one required-value rule per field on top of the base
    /// rules.
    /// </summary>
    public class SchoolLogin : BaseModel
    {
        private SchoolInfo school;
        private string loginCode;
        private string password;

        #region Properties (3) 

        /// <summary>
        /// Gets or sets the LoginCode value.
        /// </summary>
        /// <value>The LoginCode value.</value>
        public string LoginCode
        {
            get { return this.loginCode; }
            set
            {
                // The field is set before notifying so bound views read the new value.
                this.loginCode = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Password value.
        /// </summary>
        /// <value>The Password value.</value>
        public string Password
        {   
            get { return this.password; }
            set
            {
                this.password = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the School value.
        /// </summary>
        /// <value>The School value.</value>
        public SchoolInfo School
        {
            get { return this.school; }
            set
            {
                this.school = value;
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

            // Call after setting up field values.
            this.Loaded();
        }

        /// <summary>
        /// Creates the rules.
        /// </summary>
        /// <returns>List of rules.</returns>
        protected override List<Rule> CreateRules()
        {
            // Base rules are kept and these are appended, so base checks still apply.
            List<Rule> baseRules = base.CreateRules();

            // Must be associated.
            baseRules.Add(new SimpleRule("R100", "School", "Must select a school.", () => {
                // Only null fails here; any SchoolInfo instance passes.
                return (this.School != null);
            }));

            // Must be a code.
            baseRules.Add(new SimpleRule("R101", "LoginCode", "Must enter a login code.", () =>
                {
                    // IsNullOrWhiteSpace rejects null, empty and all-space input alike, so "   "
                    // fails.
                    return (!string.IsNullOrWhiteSpace(this.LoginCode));
                }));

            // Must be a password.
            baseRules.Add(new SimpleRule("R102", "Password", "Must enter a password.", () => {
                    // Password is only checked for presence here; the length and character checks
                    // live in SchoolRegister.
                    return (!string.IsNullOrWhiteSpace(this.Password));
                }));

            return baseRules;
        }

        #endregion Methods 
    }
}
