/*
 * Holds the one settings object for the whole process, built when the class is first used. It
 * starts with no schools or students, an empty profile id, a blank config and the default colours.
 * AddSchool keeps at most one account per ProfileId. SetCurrentSchool swaps the profile id and
 * config together, and SetColoursForCurrentConfig derives every colour property from whatever
 * config is current when it runs.
 */
namespace ZalroVel.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;

    /// <summary>
    /// The app's one settings instance: the linked schools, the current school, its config and
    /// colours, and the student and menu being worked on.
    /// </summary>
    public class CurrentSettings
    {
        /// <summary>
        /// The static initializer runs the private constructor once, before first access, and that
        /// constructor already calls the colour step.
        /// </summary>
        private static readonly CurrentSettings uniqueInstance = new CurrentSettings();

        private CurrentSettings()
        {
            this.Schools = new List<SchoolAccount>();
            this.Students = new List<Student>();
            this.CurrentProfileId = string.Empty;
            this.CurrentConfig = new SchoolConfig();
            this.SetColoursForCurrentConfig();
        }

        public static CurrentSettings UniqueInstance
        {
            get { return uniqueInstance; }
        }

        public List<SchoolAccount> Schools { get; set; }

        public string CurrentProfileId { get; set; }

        public SchoolConfig CurrentConfig { get; set; }

        public Student CurrentStudent { get; set; }

        public MenuData CurrentMenu { get; set; }

        public List<Student> Students { get; set; }

        /// <summary>
        /// Set while a school change reloads the app, so the new main page only redraws.
        /// </summary>
        public bool ChangingSchools { get; set; }

        public string BackgroundColor { get; set; }

        public string HeaderTextColor { get; set; }

        public string HeaderBackgroundColor { get; set; }

        public string SectionTextColor { get; set; }

        public string SectionBackgroundColor { get; set; }

        public string ButtonTextColor { get; set; }

        public string ButtonBackgroundColor { get; set; }

        public string EntryLabelTextColor { get; set; }

        public string EntryDataTextColor { get; set; }

        public string EntryTextColor { get; set; }

        public string EntryBackgroundColor { get; set; }

        public string GroupBackgroundColour { get; set; }

        public string GroupTextColour { get; set; }

        public string NavBarColour { get; set; }

        public string NavTextColour { get; set; }

        public string CalendarExistingOrderColour { get; set; }

        public string CalendarNewOrderColour { get; set; }

        /// <summary>
        /// Adds the account, replacing one with the same profile.
        /// </summary>
        public void AddSchool(SchoolAccount account)
        {
            // Removing before adding keeps ProfileIds unique in the list, but a replaced account
            // is appended, so it moves to the end of the list.
            this.Schools.RemoveAll(x => x.ProfileId == account.ProfileId);
            this.Schools.Add(account);
        }

        public void SetCurrentSchool(string profileId, SchoolConfig config)
        {
            this.CurrentProfileId = profileId;
            // The colour properties are left alone here and keep the previous school's values
            // until SetColoursForCurrentConfig runs.
            this.CurrentConfig = config;
        }

        /// <summary>
        /// Takes the colours from the current school's config, each missing one from the defaults,
        /// and hands the navigation text colour to the app's resources.
        /// </summary>
        public void SetColoursForCurrentConfig()
        {
            // A null CurrentConfig is read as a blank SchoolConfig, so every colour then takes its
            // default.
            var config = this.CurrentConfig ?? new SchoolConfig();
            // Example: a TextColour of "   " counts as missing and gives "#333333", while any
            // other string is used exactly as given.
            var text = Pick(config.TextColour, "#333333");
            var header = Pick(config.HeaderColour, "#1565C0");
            var headerText = Pick(config.HeaderTextColour, "#FFFFFF");

            this.BackgroundColor = Pick(config.BackgroundColour, "#FFFFFF");
            this.HeaderBackgroundColor = header;
            this.HeaderTextColor = headerText;
            // The navigation bar reuses the header's two colours rather than reading entries of
            // its own from the config.
            this.NavBarColour = header;
            this.NavTextColour = headerText;
            this.ButtonBackgroundColor = Pick(config.ButtonColour, "#1565C0");
            this.ButtonTextColor = Pick(config.ButtonTextColour, "#FFFFFF");
            // Section, entry and group backgrounds and both calendar colours are fixed values here
            // and ignore the config.
            this.SectionBackgroundColor = "#EEEEEE";
            this.SectionTextColor = text;
            this.EntryLabelTextColor = text;
            this.EntryDataTextColor = text;
            this.EntryTextColor = text;
            this.EntryBackgroundColor = "#FFFFFF";
            this.GroupBackgroundColour = "#DDDDDD";
            this.GroupTextColour = text;
            this.CalendarExistingOrderColour = "#FFA000";
            this.CalendarNewOrderColour = "#43A047";

            // With no application object yet, only the properties are set and the NavBarTextColour
            // resource keeps whatever value it had.
            if (Application.Current != null)
            {
                Application.Current.Resources["NavBarTextColour"] = Color.FromHex(this.NavTextColour);
            }
        }

        private static string Pick(string colour, string defaultColour)
        {
            // Null, empty and whitespace-only values all count as missing.
            return string.IsNullOrWhiteSpace(colour) ? defaultColour : colour;
        }
    }
}
