namespace ZalroVel.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Search hit for a school; FullAddress is composed from parts and is not serialized.
    /// </summary>
    public class SchoolSearchResult : BaseSearchResult
    {
        #region Properties (9) 

        /// <summary>
        /// Gets or sets the Address value.
        /// </summary>
        /// <value>The Address value.</value>
        [DataMember]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the Country value
        /// </summary>
        /// <value>The Country value</value>
        [DataMember]
        public string Country { get; set; }

        /// <summary>
        /// Gets the FullAddress value.
        /// </summary>
        /// <value>The FullAddress value.</value>
        public string FullAddress
        {
            // Single spaces join the parts with no trimming, so a null part leaves an extra space,
            // e.g. "Town  2000" when State is null.
            get { return string.Format("{0} {1} {2}", this.TownSuburb, this.State, this.Postcode); }
        }

        /// <summary>
        /// Gets or sets the IconUrl value.
        /// </summary>
        /// <value>The IconUrl value.</value>
        [DataMember]
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        /// <value>The Name value.</value>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Postcode value
        /// </summary>
        /// <value>The Postcode value</value>
        [DataMember]
        public string Postcode { get; set; }

        /// <summary>
        /// Gets or sets the SiteId value.
        /// </summary>
        /// <value>The SiteId value.</value>
        [DataMember]
        public string SiteId { get; set; }

        /// <summary>
        /// Gets or sets the State value
        /// </summary>
        /// <value>The State value</value>
        [DataMember]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the TownSuburb value.
        /// </summary>
        /// <value>The TownSuburb value.</value>
        [DataMember]
        public string TownSuburb { get; set; }

        #endregion Properties 
    }
}
