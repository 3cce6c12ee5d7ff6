namespace ZalroVel.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A canteen menu with its ordering rules: Availability is a weekday mask (Monday bit 0 to
    /// Sunday bit 6), CutoffDays and CutoffTime set the first day that can be ordered, and a
    /// non-zero AdvancedOrderLimit the last, in days from today.
    /// </summary>
    public class MenuData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool RequireDates { get; set; }

        public int Availability { get; set; }

        public int CutoffDays { get; set; }

        public DateTime CutoffTime { get; set; }

        public int AdvancedOrderLimit { get; set; }

        public List<MenuOptionData> Options { get; set; } = new List<MenuOptionData>();

        public List<MenuItemData> MenuItems { get; set; } = new List<MenuItemData>();
    }

    /// <summary>
    /// A choice within a menu, such as a sitting, with the surcharge it adds to an order.
    /// </summary>
    public class MenuOptionData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public decimal Surcharge { get; set; }
    }

    public class MenuItemData
    {
        public string Id { get; set; }

        public string GroupName { get; set; }

        public string ItemName { get; set; }

        public decimal Price { get; set; }
    }
}
