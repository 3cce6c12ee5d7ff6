namespace ZalroVel.Models
{
    /// <summary>
    /// School entry whose Config carries the per-school settings.
    /// </summary>
    public class SchoolInfo : BaseInfo
    {
        #region Properties (1) 

        /// <summary>
        /// Gets or sets the Config value.
        /// </summary>
        /// <value>The Config value.</value>
        public SchoolConfig Config { get; set; }

        #endregion Properties 
    }
}
