/*
 * Fetches the menus offered to the current student and lists them for selection. LoadData runs the
 * base loading and then PrepareData, which replaces MenuTypes with the service result. Choosing a
 * menu stores it as the app-wide current menu and then opens the next page. Menus that need dates
 * go to the order calendar, and the others go straight to new orders for today.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Models;
using XLabs;

namespace ZalroVel.ViewModel
{
	public class MenuTypesVM : BaseVM
	{
		private MenuData _selectedItem;
		public RelayCommand SelectSearchItemCmd { get; set; }
		
		public ObservableCollection<MenuData> MenuTypes { get; set; }
		
		public MenuData SelectedItem {
			get { return _selectedItem; }
			set {
				_selectedItem = value;
				NotifyPropertyChanged ("SelectedItem");
			}
		}
		
		public MenuTypesVM () : base()
		{
			MenuTypes = new ObservableCollection<MenuData> ();
			SelectSearchItemCmd = new RelayCommand (async () => await SelectSearchItem (), CanSelectSearchItem);
		}
		
		public override async Task LoadData (object parameter, Action<object> callback)
		{
			await base.LoadData (parameter, callback);
			await PrepareData ();
		}
		
		private async Task PrepareData()
		{
			if(CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			
			var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if(account != null) {
				UserDialogs.Instance.ShowLoading ("Getting Menus");
				try {
					SchoolData rest = new SchoolData ();
					var menus = await rest.MenuList(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId);
					
					// Clearing first means a reload replaces the list rather than adding
					// duplicates.
					MenuTypes.Clear();
					foreach (var m in menus) {
						MenuTypes.Add(m);
					}
					NotifyPropertyChanged ("");
				}
				catch(Exception ex) {
					UserDialogs.Instance.Alert (string.Format ("Could not get menus.\nError : {0}", ex.Message), "Error", "Ok");
				}
				finally {
					UserDialogs.Instance.HideLoading ();
				}
			}
		}

		private async Task SelectSearchItem ()
		{
			if  (SelectedItem != null)	{
				await DoSelectSearchItem (SelectedItem);
				// Clearing the selection after navigation means choosing the same menu again sets
				// a new value and runs the command again.
				SelectedItem = null;
			}
		}

		public async Task DoSelectSearchItem(MenuData menu)
		{
			// This must happen before the push, because the next pages read the chosen menu from
			// the shared settings rather than from the parameter.
			CurrentSettings.UniqueInstance.CurrentMenu = menu;
			if (menu.RequireDates) {
				await PushPage<OrderCalendarVM>(menu);
			} else {
                // A menu without dates gets a one-element list, so NewOrdersVM still receives the
                // List<DateTime> it expects and creates one order for today.
                var orderDates = new System.Collections.Generic.List<DateTime>();
                orderDates.Add(DateTime.Today);
                await PushPage<NewOrdersVM> (orderDates);
			}
		}

		bool CanSelectSearchItem()
		{
			return true;
		}


	}
}
