using System;
using System.Threading.Tasks;
using XLabs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalroVel.Controls;
using Acr.UserDialogs;
using System.Linq;
using ZalroVel.Models;

namespace ZalroVel
{
	/// <summary>
	/// Picker selected info event data - returns the selected object, null if create new
	/// </summary>
	public class PickerSelectedInfoEventArgs : EventArgs
	{
		/// <summary>
		/// New is null when the picker is cleared.
		/// </summary>
		public BaseInfo New { get; set; }
		public BaseInfo Old { get; set; }
	}

	/// <summary>
	/// Base list picker vm.
	/// </summary>
	public class BaseListInfoPickerVM : BaseVM
	{
		/// <summary>
		/// Not reset by LoadData, so a reused instance keeps its earlier selection.
		/// </summary>
		private BaseInfo selectedItem;
		private SRListInfoPickerArgs listInfoPickerArgs;
		Action<SRListInfoPickerResult> callback;

		public ObservableCollection<BaseInfo> Items { get; set; }

		public RelayCommand CancelCmd { get; set; }
		public RelayCommand SelectItemCmd { get; set; }
		public RelayCommand ClearCmd { get; set; }


		public BaseInfo SelectedItem {
			get { 
				return selectedItem; 
			}
			set {
				selectedItem = value;
				NotifyPropertyChanged ("SelectedItem");
			}
		}

		public BaseListInfoPickerVM () : base ()
		{
			Items = new ObservableCollection<BaseInfo> ();

			SelectItemCmd = new RelayCommand(async () => await SelectItem(),  () => CanSelectItem());
			CancelCmd = new RelayCommand(async () => await Cancel(),  () => CanCancel());
			ClearCmd = new RelayCommand(async () => await Clear(),  () => CanClear());
		}

		/// <summary>
		/// LoadData call will pass over a List object
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public async override Task LoadData(object parameter,  Action<object> callback = null)
		{
			// Unlike the date picker, only the callback argument is used; args carry no callback
			// here.
			this.callback = callback;
			if (parameter is SRListInfoPickerArgs) {
				listInfoPickerArgs = parameter as SRListInfoPickerArgs;

				// The list is rebuilt on each load. Every item must be a BaseInfo, or the cast
				// throws.
				Items.Clear (); 
				if (listInfoPickerArgs.Items != null) {
					foreach (var item in listInfoPickerArgs.Items) 
						Items.Add((BaseInfo)item);
				}
            }

			NotifyPropertyChanged("");
		}


		private async Task SelectItem ()
		{
			// Needs LoadData to have received SRListInfoPickerArgs first, otherwise
			// listInfoPickerArgs is null.
			var result = new SRListInfoPickerResult{ NewValue = SelectedItem, OldValue = listInfoPickerArgs.CurrentValue };
			// The modal is closed before the callback runs, the reverse of the date picker's
			// order.
			await Navigation.PopModalAsync(true);
			if(callback != null)
				callback(result);
		}

		private bool CanSelectItem ()
		{
			return true;
		}

		private async Task Cancel ()
		{
			await Navigation.PopModalAsync(true);
		}

		private bool CanCancel ()
		{
			return true;
		}

		/// <summary>
		/// Clear the selected item from the list
		/// </summary>
		/// <returns>The clear.</returns>
		private async Task Clear ()
		{
			// Do the select with no selected item to clear  it
			SelectedItem = null;
			// Not awaited, so Clear returns before the pop and the callback finish.
			SelectItem();
		}

		private bool CanClear ()
		{
			return true;
		}
	}
}
