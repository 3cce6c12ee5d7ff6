namespace ZalroVel.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One month of the order calendar: six weeks of seven day slots from Sunday, the slots
    /// outside the month left without a date.
    /// </summary>
    public class CalendarMonth : BaseModel
    {
        public int MonthNum { get; set; }

        public string MonthName { get; set; }

        public List<CalendarDay> CalendarDays { get; set; }

        public override void DefaultData()
        {
            base.DefaultData();
            this.CalendarDays = new List<CalendarDay>();
            for (int i = 0; i < 42; i++)
            {
                this.CalendarDays.Add(new CalendarDay { Day = string.Empty });
            }
            this.Loaded();
        }
    }

    public class CalendarDay : BaseModel
    {
        private string colorHex;

        public DateTime? CalendarDate { get; set; }

        public string Day { get; set; }

        public bool AvailableDay { get; set; }

        public bool ExistingOrder { get; set; }

        public bool NewOrder { get; set; }

        /// <summary>
        /// The day's colour as eight ARGB hex digits.
        /// </summary>
        public string ColorHex
        {
            get { return this.colorHex; }
            set
            {
                this.colorHex = value;
                this.OnPropertyChanged();
            }
        }
    }
}
