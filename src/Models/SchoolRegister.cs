namespace ZalroVel.Models
{
    using System.Collections.Generic;
    /// <summary>
    /// Registration form model; email and password must each match their confirm field.
    /// </summary>
    public class SchoolRegister : BaseModel
    {
        private SchoolInfo school;
        private string email;
        private string confirmEmail;
        private string firstName;
        private string lastName;
        private string mobile;
        private string password;
        private string confirmPassword;

        #region Properties (8) 

        /// <summary>
        /// Gets or sets the ConfirmEmail value.
        /// </summary>
        /// <value>The ConfirmEmail value.</value>
        public string ConfirmEmail
        {
            get { return this.confirmEmail; }
            set
            {
                this.confirmEmail = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ConfirmPassword value.
        /// </summary>
        /// <value>The ConfirmPassword value.</value>
        public string ConfirmPassword
        {
            get { return this.confirmPassword; }
            set
            {
                this.confirmPassword = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Email value.
        /// </summary>
        /// <value>The Email value.</value>
        public string Email
        {
            get { return this.email; }
            set
            {
                this.email = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the FirstName value.
        /// </summary>
        /// <value>The FirstName value.</value>
        public string FirstName
        {
            get { return this.firstName; }

            set
            {
                this.firstName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the LastName value.
        /// </summary>
        /// <value>The LastName value.</value>
        public string LastName
        {
            get { return this.lastName; }

            set
            {
                this.lastName = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Mobile value.
        /// </summary>
        /// <value>The Mobile value.</value>
        public string Mobile
        {
            get { return this.mobile; }

            set
            {
                this.mobile = value;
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
            // Base rules come first and the rules below are appended to that list.
            var baseRules = base.CreateRules ();

            // Must be associated.
            baseRules.Add(new SimpleRule("R100", "School", "Must enter select a school.", () => this.School != null));

            // Must be an email.
            baseRules.Add(new SimpleRule("R101", "Email", "Must enter an email address.",
               () => !string.IsNullOrWhiteSpace(this.Email)));

            // Must confirm email.
            baseRules.Add(new SimpleRule("R102", "Email", "Emails must be the same.",
               () => this.Email == this.ConfirmEmail));

            // Must be a first name.
            baseRules.Add(new SimpleRule("R105", "FirstName", "Must enter a first name.",
               () => !string.IsNullOrWhiteSpace(this.FirstName)));

            // Must be a password.
            baseRules.Add(new SimpleRule("R110", "Password", "Password must be at least six characters long and contain numbers and letters.", () => {
                // Null or blank fails at once, before Length is read on the field below.
                if (string.IsNullOrWhiteSpace(this.Password))
                {
                    return false;
                }
                // Length counts every character, spaces included; for example "ab1   " is six long
                // and passes both this check and the letter/digit check.
                if (this.password.Length < 6)
                {
                    return false;
                }
                // Needs at least one letter and one digit; "abcdef" fails, "abc123" passes.
                int letterCount = 0;
                int numberCount = 0;
                foreach (var c in this.password)
                {
                    if (char.IsLetter(c))
                    {
                        letterCount++;
                    }
                    // Not else-if, but a char is never both letter and digit, so each char adds to
                    // at most one count.
                    if (char.IsDigit(c))
                    {
                        numberCount++;
                    }
                }
                // Any count above zero meets the rule; symbols count toward neither total.
                return (letterCount > 0) && (numberCount > 0);
            }));

            // Must confirm password.
            baseRules.Add(new SimpleRule("R111", "Password", "Passwords must be the same.",
                () => this.Password == this.ConfirmPassword));

            return baseRules;
        }

        #endregion Methods 
    }
}
