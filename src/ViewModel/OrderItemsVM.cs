/*
 * View model for editing the quantities of an Order's items. LoadData takes the Order passed as
 * the parameter, prepares each menu's grouped data and recalculates the order. The increment and
 * decrement commands change one item's quantity and recalculate the same Order, so they need
 * LoadData to have received an Order first. Selecting a student pushes a StudentVM page, and Save
 * returns the edited Order through OnDataSaved.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using XLabs;

namespace ZalroVel.ViewModel
{
	public class OrderItemsVM : BaseEditItemVM
	{
		Student selectedItem;

		public RelayCommand<OrderItem> IncQtyCmd { get; set; }
		public RelayCommand<OrderItem> DecQtyCmd { get; set; }
		public RelayCommand SelectSearchItemCmd { get; set; }

		public Order Order { get; set; }

		public Student SelectedItem
		{
			get
			{
				return this.selectedItem;
			}
			set
			{
				this.selectedItem = value;
				NotifyPropertyChanged("SelectedItem");
			}
		}

		public OrderItemsVM()
		{
			IncQtyCmd = new RelayCommand<OrderItem>((OrderItem item) =>
			{
				ChgQty(item, 1);
			},
			(OrderItem item) =>
			{
				return true;
			});

			DecQtyCmd = new RelayCommand<OrderItem>((OrderItem item) =>
			{
				ChgQty(item, -1);
			},
			(OrderItem item) =>
			{
				return true;
			});

			SelectSearchItemCmd = new RelayCommand(async () =>
			{
				await SelectSearchItem();
			},
			() =>
			{
				return CanSelectSearchItem();
			});

		}

		public override async Task LoadData(object parameter, Action<object> callback)
		{
			await base.LoadData(parameter, callback);

			// With a null parameter, Order keeps whatever value it already had, and ChgQty will
			// call UpdateOrder on it.
			if (parameter != null)
			{
				Order = (Order)parameter;
				foreach (var orderMenu in Order.OrderMenus)
				{
					orderMenu.PrepareGroupedData();
				}
				Order.UpdateOrder();
			}

			UserDialogs.Instance.HideLoading();
			NotifyPropertyChanged("");

		}

		void ChgQty(OrderItem item, int chgQty)
		{
			// Keeps Qty within 0 to 99. For example, 99 + 1 = 100 becomes 99, and 0 - 1 = -1
			// becomes 0.
			item.Qty = Math.Min(Math.Max(item.Qty + chgQty, 0), 99);
			Order.UpdateOrder();
			NotifyPropertyChanged("");
		}

		async Task SelectSearchItem()
		{
			if (SelectedItem != null)
			{
				await DoSelectSearchItem(SelectedItem);
				// The selection is reset only after the pushed page call has completed.
				SelectedItem = null;
			}
		}

		public async Task DoSelectSearchItem(Student item)
		{
			await this.PushPage<StudentVM>(item, null);
		}

		bool CanSelectSearchItem()
		{
			return true;
		}

		public async override Task Save()
		{
			OnDataSaved(Order);
		}

		public async override Task Cancel()
		{
			OnDataCancelled();
		}

	}
}
