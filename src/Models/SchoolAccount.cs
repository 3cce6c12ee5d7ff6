namespace ZalroVel.Models
{
    /// <summary>
    /// Plain account record with no change notification or validation rules.
    /// </summary>
    public class SchoolAccount
    {
        #region Properties (8) 

        /// <summary>
        /// Gets or sets the AuthKey value.
        /// </summary>
        /// <value>The AuthKey value.</value>
        public string AuthKey { get; set; }

        /// <summary>
        /// Gets or sets the Email value.
        /// </summary>
        /// <value>The Email value.</value>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the IconUrl value.
        /// </summary>
        /// <value>The IconUrl value.</value>
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets or sets the Mobile value.
        /// </summary>
        /// <value>The Mobile value.</value>
        public string Mobile { get; set; }

        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        /// <value>The Name value.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the ProfileId value.
        /// </summary>
        /// <value>The ProfileId value.</value>
        public string ProfileId { get; set; }

        /// <summary>
        /// Gets or sets the SchoolId value.
        /// </summary>
        /// <value>The SchoolId value.</value>
        public string SchoolId { get; set; }

        /// <summary>
        /// Gets or sets the SchoolName value.
        /// </summary>
        /// <value>The SchoolName value.</value>
        public string SchoolName { get; set; }

        #endregion Properties 
    }
}
