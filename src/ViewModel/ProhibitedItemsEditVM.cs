/*
 * Lets the user tick which items are prohibited for the current student. LoadData fetches the
 * items from the school service into ProhibitedItems and records the IDs already marked Prohibited
 * as a baseline. It then groups the items by GroupName for display. Save gathers the current ticks
 * from the groups, compares them with that baseline, and sends only the additions and removals.
 * When nothing differs, it returns without contacting the service or calling OnDataSaved.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using XLabs;

namespace ZalroVel.ViewModel
{
	public class ProhibitedItemsEditVM : BaseEditItemVM
	{
		ProhibitedItemData selectedItem;
		String editText;
		ObservableCollection<Grouping<string, ProhibitedItemData>> prohibitedItemsGrouped;
		/// <summary>
		/// Holds the integer ItemIds that were Prohibited at load time, which is the baseline Save
		/// compares against.
		/// </summary>
		List<int> checkedItems;

		public RelayCommand EditItemCmd { get; set; }

		public ObservableCollection<ProhibitedItemData> ProhibitedItems { get; set; }
		public ProhibitedItemData SelectedItem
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

		public string EditText
		{
			get
			{
				return this.editText;
			}
			set
			{
				this.editText = value;
				NotifyPropertyChanged("EditText");
			}
		}


		public ObservableCollection<Grouping<string, ProhibitedItemData>> ProhibitedItemsGrouped
		{
			get
			{
				return this.prohibitedItemsGrouped;
			}
			set
			{
				this.prohibitedItemsGrouped = value;
				NotifyPropertyChanged("");
			}
		}

		public ProhibitedItemsEditVM()
		{
			ProhibitedItems = new ObservableCollection<ProhibitedItemData>();
			checkedItems = new List<int>();
		}

		public override async Task LoadData(object parameter, Action<object> callback)
		{
			await base.LoadData(parameter, callback);

			// PrepareData can return early or catch a failure. In that case ProhibitedItems keeps
			// its earlier contents, which are empty on the first load, and the baseline below is
			// built from those.
			await PrepareData();
			checkedItems.Clear();
			foreach (ProhibitedItemData rData in ProhibitedItems.Where(x => x.Prohibited))
			{
				// ItemId is a string, so an id that is not numeric makes int.Parse throw here.
				checkedItems.Add(int.Parse(rData.ItemId));
			}
			PrepareGroupedData();
		}

		async Task PrepareData()
		{
			if (CurrentSettings.UniqueInstance.CurrentConfig == null || String.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			// The AuthKey comes from the school account whose ProfileId matches the current
			// profile. If there is no such account, nothing is fetched and no alert is shown.
			SchoolAccount schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if (schoolAccount != null)
			{
				UserDialogs.Instance.ShowLoading("Getting Items");
				try
				{
					var sd = new SchoolData();
					List<ProhibitedItemData> items = await sd.ProhibitedItems(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, schoolAccount.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId);
					// The list is cleared only after the fetch has succeeded, so a failed request
					// leaves the previous items in place.
					ProhibitedItems.Clear();
					foreach (var item in items)
					{
						ProhibitedItems.Add(item);
					}

					NotifyPropertyChanged("");
				}
				catch (Exception ex)
				{
					UserDialogs.Instance.Alert("Could not get items.\nError : " + ex.Message, "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}
		void PrepareDataOld()
		{
			ProhibitedItems = new ObservableCollection<ProhibitedItemData>();
		}

		void PrepareGroupedData()
		{
			// LINQ grouping puts the groups in the order in which each GroupName first appears in
			// ProhibitedItems.
			var sorted =
				from searchResult in ProhibitedItems
				group searchResult by searchResult.GroupName into resultGroup
				select new Grouping<string, ProhibitedItemData>(resultGroup.Key, resultGroup);
			ProhibitedItemsGrouped = new ObservableCollection<Grouping<string, ProhibitedItemData>>(sorted);
			NotifyPropertyChanged("");
		}


		public override async Task Save()
		{
			List<int> newlyChecked = new List<int>();
			List<int> newlyUnChecked = new List<int>();
			List<int> ticked = new List<int>();
			foreach (Grouping<string, ProhibitedItemData> resultGroup in ProhibitedItemsGrouped)
			{
				foreach (ProhibitedItemData rData in resultGroup.Where(x => x.Prohibited))
				{
					ticked.Add(int.Parse(rData.ItemId));
				}
			}
			// Example: with baseline {3, 5} and ticked {5, 7}, newlyChecked is {7} and
			// newlyUnChecked is {3}.
			foreach (int i in ticked)
			{
				if (checkedItems.IndexOf(i) == -1)
				{
					newlyChecked.Add(i);
				}
			}
			foreach (int i in checkedItems)
			{
				if (ticked.IndexOf(i) == -1)
				{
					newlyUnChecked.Add(i);
				}
			}
			// If something changed
			if ((newlyUnChecked.Count > 0) || (newlyChecked.Count > 0))
			{
				// Returning here skips OnDataSaved, so the editor stays open with the user's ticks
				// intact.
				if (CurrentSettings.UniqueInstance.CurrentConfig == null || String.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
				{
					UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
					return;
				}
				SchoolAccount schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
				if (schoolAccount != null)
				{
					UserDialogs.Instance.ShowLoading("Saving Changes");
					try
					{
						var sd = new SchoolData();
						await sd.ModifyProhibitedItems(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, schoolAccount.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, newlyChecked, newlyUnChecked);

						NotifyPropertyChanged("");
						// OnDataSaved is reached only after the service call succeeds. After a
						// failure, the alert is shown and the editor stays open.
						OnDataSaved(null);
					}
					catch (Exception ex)
					{
						UserDialogs.Instance.Alert("Could not save changes.\nError : " + ex.Message, "Error", "Ok");
					}
					finally
					{
						UserDialogs.Instance.HideLoading();
					}
				}
			}
		}

		/// <summary>
		/// Cancelling discards the ticks without any call to the school service.
		/// </summary>
		public async override Task Cancel()
		{
			OnDataCancelled();
		}

	}
}
