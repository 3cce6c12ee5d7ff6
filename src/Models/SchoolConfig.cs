namespace ZalroVel.Models
{
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// Per-school settings: service endpoints, colours, images and contact details.
    /// </summary>
    public class SchoolConfig
    {
        #region Properties (22) 

        /// <summary>
        /// Gets or sets the Address value.
        /// </summary>
        /// <value>The Address value.</value>
        [DataMember]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the BackgroundColour value.
        /// </summary>
        /// <value>The BackgroundColour value.</value>
        [DataMember]
        public string BackgroundColour { get; set; }

        /// <summary>
        /// Gets or sets the ButtonColour value.
        /// </summary>
        /// <value>The ButtonColour value.</value>
        [DataMember]
        public string ButtonColour { get; set; }

        /// <summary>
        /// Gets or sets the ButtonTextColour value.
        /// </summary>
        /// <value>The ButtonTextColour value.</value>
        [DataMember]
        public string ButtonTextColour { get; set; }

        /// <summary>
        /// Gets or sets the Country value
        /// </summary>
        /// <value>The Country value</value>
        [DataMember]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the HeaderColour value.
        /// </summary>
        /// <value>The HeaderColour value.</value>
        [DataMember]
        public string HeaderColour { get; set; }

        /// <summary>
        /// Gets or sets the HeaderTextColour value.
        /// </summary>
        /// <value>The HeaderTextColour value.</value>
        [DataMember]
        public string HeaderTextColour { get; set; }

        /// <summary>
        /// Gets or sets the Hosted value.
        /// </summary>
        /// <value>The Hosted value.</value>
        [DataMember]
        public bool Hosted { get; set; }

        /// <summary>
        /// Gets or sets the IconUrl value.
        /// </summary>
        /// <value>The IconUrl value.</value>
        [DataMember]
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets or sets the LastUpdate value.
        /// </summary>
        /// <value>The LastUpdate value.</value>
        [DataMember]
        public DateTime? LastUpdate { get; set; }

        /// <summary>
        /// Gets or sets the LogoUrl value.
        /// </summary>
        /// <value>The LogoUrl value.</value>
        [DataMember]
        public string LogoUrl { get; set; }

        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        /// <value>The Name value.</value>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Phone value.
        /// </summary>
        /// <value>The Phone value.</value>
        [DataMember]
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the Postcode value
        /// </summary>
        /// <value>The Postcode value</value>
        [DataMember]
        public string Postcode { get; set; }

        /// <summary>
        /// Gets or sets the ServiceDisabled value.
        /// </summary>
        /// <value>The ServiceDisabled value.</value>
        [DataMember]
        public string ServiceDisabled { get; set; }

        /// <summary>
        /// Gets or sets the ServiceUrl value.
        /// </summary>
        /// <value>The ServiceUrl value.</value>
        [DataMember]
        public string ServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the SiteId value.
        /// </summary>
        /// <value>The SiteId value.</value>
        public string SiteId { get; set; }

        /// <summary>
        /// Gets or sets the State value
        /// </summary>
        /// <value>The State value</value>
        [DataMember]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the Support value.
        /// </summary>
        /// <value>The Support value.</value>
        [DataMember]
        public string Support { get; set; }

        /// <summary>
        /// Gets or sets the TextColour value.
        /// </summary>
        /// <value>The TextColour value.</value>
        [DataMember]
        public string TextColour { get; set; }

        /// <summary>
        /// Gets or sets the TownSuburb value.
        /// </summary>
        /// <value>The TownSuburb value.</value>
        [DataMember]
        public string TownSuburb { get; set; }

        /// <summary>
        /// Gets or sets the WatermarkUrl value.
        /// </summary>
        /// <value>The WatermarkUrl value.</value>
        [DataMember]
        public string WatermarkUrl { get; set; }
        #endregion Properties 
    }
}
