namespace ZalroVel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Newtonsoft.Json;

    /// <summary>
    /// A new order for one day: one group per menu option, each listing the menu's items.
    /// </summary>
    public class Order : BaseModel
    {
        private decimal totalAmt;

        public DateTime OrderDate { get; set; }

        public List<OrderMenu> OrderMenus { get; set; } = new List<OrderMenu>();

        public decimal TotalAmt
        {
            get { return this.totalAmt; }
            set
            {
                this.totalAmt = value;
                this.OnPropertyChanged();
            }
        }

        public override void DefaultData()
        {
            base.DefaultData();
            this.Loaded();
        }

        /// <summary>
        /// Makes a copy read back from JSON ready for editing.
        /// </summary>
        public void Prepare()
        {
            this.OrderMenus = this.OrderMenus ?? new List<OrderMenu>();
        }

        /// <summary>
        /// The total of every group, each group's surcharge counted once it holds any item.
        /// </summary>
        public void UpdateOrder()
        {
            foreach (var orderMenu in this.OrderMenus)
            {
                orderMenu.UpdateTotal();
            }
            this.TotalAmt = this.OrderMenus.Sum(x => x.TotalAmt);
        }
    }

    /// <summary>
    /// One option group of an order, such as a sitting, with its surcharge.
    /// </summary>
    public class OrderMenu : BaseModel
    {
        private decimal totalAmt;

        public string Name { get; set; }

        public string OptionId { get; set; }

        public decimal Surcharge { get; set; }

        public List<OrderItem> OrderItems { get; set; } = new List<OrderItem>();

        [JsonIgnore]
        public ObservableCollection<Grouping<string, OrderItem>> OrderItemsGrouped { get; private set; }

        public decimal TotalAmt
        {
            get { return this.totalAmt; }
            set
            {
                this.totalAmt = value;
                this.OnPropertyChanged();
            }
        }

        public override void DefaultData()
        {
            base.DefaultData();
            this.Loaded();
        }

        public void PrepareGroupedData()
        {
            this.OrderItemsGrouped = new ObservableCollection<Grouping<string, OrderItem>>(
                this.OrderItems.GroupBy(x => x.GroupName).Select(x => new Grouping<string, OrderItem>(x.Key, x)));
        }

        public void UpdateTotal()
        {
            var itemsAmt = this.OrderItems.Sum(x => x.Qty * x.Price);
            this.TotalAmt = this.OrderItems.Any(x => x.Qty > 0) ? itemsAmt + this.Surcharge : 0M;
        }
    }

    public class OrderItem : BaseModel
    {
        private int qty;

        public string Id { get; set; }

        public string GroupName { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public int Qty
        {
            get { return this.qty; }
            set
            {
                this.qty = value;
                this.OnPropertyChanged();
            }
        }

        public override void DefaultData()
        {
            base.DefaultData();
            this.Loaded();
        }
    }

    /// <summary>
    /// One option group of an order as it is submitted.
    /// </summary>
    public class SaveOrderData
    {
        public DateTime OrderDate { get; set; }

        public string AccountId { get; set; }

        public string MenuId { get; set; }

        public string OptionId { get; set; }

        public decimal Surcharge { get; set; }

        public List<SaveItemData> Items { get; set; } = new List<SaveItemData>();
    }

    public class SaveItemData
    {
        public string ItemId { get; set; }

        public int Qty { get; set; }
    }

    /// <summary>
    /// An order the school holds; Status 1 means it has been processed.
    /// </summary>
    public class LoadOrderData
    {
        public string Id { get; set; }

        public DateTime OrderDate { get; set; }

        public int Status { get; set; }

        public string OptionName { get; set; }

        public decimal Surcharge { get; set; }

        public List<OrderItem> Items { get; set; } = new List<OrderItem>();

        public decimal TotalAmt { get; set; }

        public void UpdateOrder()
        {
            this.TotalAmt = this.Surcharge + this.Items.Sum(x => x.Qty * x.Price);
        }
    }
}
