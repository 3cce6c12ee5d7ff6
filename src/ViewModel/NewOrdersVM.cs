/*
 * Builds one order per requested date for the current menu, lets the user fill each one in a modal
 * editor, and submits the filled orders. LoadData creates the orders, then loads the menu items
 * into the shared current menu object, which DoSelectSearchItem later reads to build empty item
 * lines. Edits happen on a JSON copy of an order, and the copy replaces the original only when the
 * editor reports a save. Submit turns every order option that has at least one item with quantity
 * above zero into a request and sends them together. After a successful submit it pops the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Models;
using Xamarin.Forms;
using XLabs;

namespace ZalroVel.ViewModel
{
	public class NewOrdersVM : BaseVM
	{
		/// <summary>
		/// Backing value for TotalOrdersAmt; only UpdateTotals writes it, and it raises the change
		/// notification itself.
		/// </summary>
		private decimal totalOrdersAmt;

		private Order _selectedItem;
		private Page editOrderPage;
		private Order editOrder;
		/// <summary>
		/// Position of the order being edited, recorded when editing starts so the saved copy can
		/// be put back in the same place.
		/// </summary>
		private int editOrderIndex;

		public RelayCommand SelectSearchItemCmd { get; set; }

		public RelayCommand SaveCmd { get; set; }

		public RelayCommand SubmitCmd { get; set; }

		public ObservableCollection<Order> Orders { get; set; }

		public Order SelectedItem {
			get { return _selectedItem; }
			set {
				_selectedItem = value;
				NotifyPropertyChanged ("SelectedItem");
			}
		}

		public Student Student {
			get { return CurrentSettings.UniqueInstance.CurrentStudent; }
		}


		public decimal TotalOrdersAmt {
			get { return totalOrdersAmt; }
		}

		public NewOrdersVM () : base()
		{
			this.editOrder = null;

			Orders = new ObservableCollection<Order> ();

			SelectSearchItemCmd = new RelayCommand (async () => await SelectSearchItem (), CanSelectSearchItem);
			SaveCmd = new RelayCommand(async () => await Save(), () => true);
			SubmitCmd = new RelayCommand(async () => await Submit(), CanSubmit);
		}

		public override async Task LoadData (object parameter, Action<object> callback)
		{
			await base.LoadData (parameter, callback);
			Orders.Clear();
			if (parameter != null) {
				// The parameter must be a List<DateTime>; each date gets its own defaulted Order.
				foreach (DateTime orderDate in (parameter as System.Collections.Generic.List<DateTime>)) {
					var newOrder = new Order();
					newOrder.DefaultData();
					newOrder.OrderDate = orderDate;
					newOrder.UpdateOrder();
					Orders.Add (newOrder);
				}
				// Re-evaluates Submit now that the order list has been rebuilt.
				SubmitCmd.RaiseCanExecuteChanged ();
			}
			await PrepareMenuItems ();
			UpdateTotals ();
		}

		public override void OnViewAppearing ()
		{
			base.OnViewAppearing ();

			UpdateTotals ();
			SubmitCmd.RaiseCanExecuteChanged ();
		}

		/// <summary>
		/// Attaches the fetched items to the shared CurrentMenu object instead of this view model,
		/// so later item lines are built from that object.
		/// </summary>
		private async Task PrepareMenuItems() {
			if(CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}

			var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if(account != null) {
				UserDialogs.Instance.ShowLoading ("Getting Menu Items!");
				try {
					SchoolData rest = new SchoolData ();
					var menu = CurrentSettings.UniqueInstance.CurrentMenu;
					var items = await rest.MenuItems(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, CurrentSettings.UniqueInstance.CurrentMenu.Id);
					menu.MenuItems = items;
					NotifyPropertyChanged ("");
				}
				catch(Exception ex) {
					UserDialogs.Instance.Alert (string.Format ("Could not get menu items.\nError : {0}", ex.Message), "Error", "Ok");
				}
				finally {
					UserDialogs.Instance.HideLoading ();
				}
			}
			return;
		}

		public void UpdateTotals()
		{
			// Recomputed from scratch each time; for example, orders of 4.50 and 3.25 give 7.75.
			totalOrdersAmt = 0;
			if (Orders != null) {
				foreach (var itm in Orders) {
					totalOrdersAmt += itm.TotalAmt;
				}
			}
			NotifyPropertyChanged ("TotalOrdersAmt");
		}

		private async Task SelectSearchItem ()
		{
			if  (SelectedItem != null)	{
				await DoSelectSearchItem (SelectedItem);
				SelectedItem = null;
			}
		}

		public async Task DoSelectSearchItem(Order origOrder)
		{
			UserDialogs.Instance.ShowLoading ("Getting Items");
			editOrder = origOrder;
			editOrderIndex = Orders.IndexOf (origOrder);
			// Round-tripping through JSON gives a separate copy, so changes in the editor do not
			// touch the listed order unless they are saved.
			var tmpOrder = Newtonsoft.Json.JsonConvert.DeserializeObject<Order> (Newtonsoft.Json.JsonConvert.SerializeObject (origOrder));
			tmpOrder.Prepare ();
			// Only an order with no lines yet is filled in; an order that already has lines keeps
			// them as they are.
			if (tmpOrder.OrderMenus.Count == 0) {
				var menu = CurrentSettings.UniqueInstance.CurrentMenu;
				// A menu without options gets a single line named after the menu, and otherwise
				// each option gets its own line with its surcharge.
				if (menu.Options.Count == 0) {
					var order = new OrderMenu ();
					order.DefaultData ();
					order.Name = menu.Name;
					tmpOrder.OrderMenus.Add (order);
				} else {
					foreach (var optn in menu.Options) {
						var order = new OrderMenu ();
						order.DefaultData ();
						order.Name = optn.Name;
						order.OptionId = optn.Id;
						order.Surcharge = optn.Surcharge;
						tmpOrder.OrderMenus.Add (order);
					}
				}
				// Each line gets one zero-quantity item per menu item; for example, 2 options and
				// 5 menu items give 2 lines of 5 items each.
				foreach (var order in tmpOrder.OrderMenus) {
					foreach (var itm in menu.MenuItems) {
						var orderItem = new OrderItem ();
						orderItem.DefaultData ();
						orderItem.GroupName = itm.GroupName;
						orderItem.Id = itm.Id;
						orderItem.Name = itm.ItemName;
						orderItem.Qty = 0;
						orderItem.Price = itm.Price;
						order.OrderItems.Add (orderItem);
					}
				}
			}
			await EditOrder(tmpOrder);
		}

		bool CanSelectSearchItem ()
		{
			return true;
		}
		
		public async Task DeleteOrder(Order deleteItem)
		{
			if  (deleteItem == null)	{
				return;
			}
			if (deleteItem != null) {
				// Removing an order changes both the total and whether anything is left to submit,
				// so both are refreshed.
				Orders.Remove (deleteItem);
				UpdateTotals ();
				SubmitCmd.RaiseCanExecuteChanged ();
			}
			await Task.Yield ();
		}

		private async Task EditOrder(Order order) {
			SetupOrderPage ();
			// The editor page is created again for each edit and gets the prepared copy as its
			// data.
			await ShowDetailModalPage (editOrderPage, order);
		}


		async void HandleEditOrderSaved(object sender, SaveEventArgs e)
		{
			if (e != null && e.Item != null) {
				// Replaces the original order at its recorded index with the edited copy, then
				// refreshes totals and the Submit state.
				Orders [editOrderIndex] = (Order)e.Item;
				UpdateTotals ();
				SubmitCmd.RaiseCanExecuteChanged ();
				NotifyPropertyChanged ("");
			}
			await CloseDetailModalPage ();
			// Unsubscribing after the modal closes keeps the handlers of a finished editor away
			// from this view model.
			ClearEditOrderPage ();
		}
		
		async void HandleEditOrderCancelled(object sender, EventArgs e)
		{
			await CloseDetailModalPage ();
			ClearEditOrderPage ();
		}

		private void SetupOrderPage()
		{
			// Creates a fresh editor page and subscribes to its saved and cancelled events;
			// ClearEditOrderPage undoes this.
			editOrderPage	= CreatePage<OrderItemsVM>();
			(editOrderPage.BindingContext as BaseEditItemVM).DataSaved += HandleEditOrderSaved;
			(editOrderPage.BindingContext as BaseEditItemVM).DataCancelled += HandleEditOrderCancelled;
		}

		private void ClearEditOrderPage()
		{
			(editOrderPage.BindingContext as BaseEditItemVM).DataSaved -= HandleEditOrderSaved;
			(editOrderPage.BindingContext as BaseEditItemVM).DataCancelled -= HandleEditOrderCancelled;
			editOrderPage = null;
		}

		private async Task Save()
		{
			// Only asks the user to confirm and does nothing with the answer.
			await UserDialogs.Instance.ConfirmAsync("These orders will be saved for completion later on. The orders will NOT be submitted for processing. Continue?", "Confirm", "Yes", "No");
		}

		private async Task Submit()
		{
			if (await UserDialogs.Instance.ConfirmAsync("These orders will be submitted for processing. Continue?", "Confirm", "Yes", "No"))
			{
				var saveOrders = new System.Collections.Generic.List<SaveOrderData>();
				foreach (var order in this.Orders) 
				{
					// Each option line of each order becomes its own request, carrying that
					// order's date and the option's surcharge.
					foreach (var opts in order.OrderMenus) {
						bool hasItems = false;
						var saveOrder = new SaveOrderData { 
							OrderDate = order.OrderDate,
							AccountId = CurrentSettings.UniqueInstance.CurrentStudent.AccountId,
							MenuId = CurrentSettings.UniqueInstance.CurrentMenu.Id,
							Surcharge = opts.Surcharge,
							OptionId = opts.OptionId
						};
						// Items with zero quantity are left out, and a line with no remaining
						// items is not sent at all.
						foreach (var item in opts.OrderItems.Where(x => x.Qty > 0)) {
							var saveItem = new SaveItemData {
								ItemId = item.Id,
								Qty = item.Qty
							};
							saveOrder.Items.Add (saveItem);
							hasItems = true;
						}
						if (hasItems) {
							saveOrders.Add (saveOrder);
						}
					}
				}

				// If every line is empty, the user is told there is nothing to submit and no call
				// is made.
				if (saveOrders.Count > 0) {
					if(CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
					{
						UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
						return;
					}
					
					var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
					if(account != null) {
						UserDialogs.Instance.ShowLoading ("Submitting Orders");
						try
						{
							SchoolData rest = new SchoolData ();
							await rest.SubmitOrders(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, saveOrders);
							NotifyPropertyChanged ("");
							// Leaves the page only after the service accepted the orders; on
							// failure the user stays here with the orders unchanged.
							await PopPage(true);
						}
						catch(Exception ex) {
							UserDialogs.Instance.Alert (string.Format ("Could not submit orders.\nError : {0}", ex.Message), "Error", "Ok");
						}
						finally {
							UserDialogs.Instance.HideLoading ();
						}
					}
				}
				else
				{
					UserDialogs.Instance.Alert ("No orders to submit.", "Error", "Ok");
				}
			}	
		}
		
		bool CanSubmit ()
		{
			// True when at least one item on any order has a quantity above zero.
			bool res = false;
			if (Orders.Count > 0) {
				foreach (var order in Orders) {
					foreach (var opts in order.OrderMenus) {
						foreach (var item in opts.OrderItems) {
							if (item.Qty > 0) {
								res = true;
								break;
							}
						}
					}
				}
			}
			return res;
		}
	}
}
