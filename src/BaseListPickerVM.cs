/*
 * Backs a modal picker over a list of strings: LoadData copies the items from an SRListPickerArgs
 * into the observable Items and keeps the callback, and the view sets SelectedItem. Selecting pops
 * the modal first and then passes the callback a result holding the new selection and the args'
 * current value; clearing does the same with a null selection, while cancelling just closes the
 * modal.
 */
using System;
using System.Threading.Tasks;
using XLabs;
using System.Collections.ObjectModel;
using ZalroVel.Controls;
using Acr.UserDialogs;
using System.Linq;
using ZalroVel.Models;

namespace ZalroVel
{
	/// <summary>
	/// Base list picker vm.
	/// </summary>
	public class BaseListPickerVM : BaseVM
	{
		private string selectedItem;
		private SRListPickerArgs listPickerArgs;
		Action<SRListPickerResult> callback;

		public ObservableCollection<string> Items { get; set; }

		public RelayCommand CancelCmd { get; set; }
		public RelayCommand SelectItemCmd { get; set; }
		public RelayCommand ClearCmd { get; set; }


		public string SelectedItem {
			get { 
				return selectedItem; 
			}
			set {
				selectedItem = value;
				NotifyPropertyChanged ("SelectedItem");
			}
		}

		public BaseListPickerVM () : base ()
		{
			Items = new ObservableCollection<string> ();

			SelectItemCmd = new RelayCommand(async () => await SelectItem(),  () => CanSelectItem());
			CancelCmd = new RelayCommand(async () => await Cancel(),  () => CanCancel());
			ClearCmd = new RelayCommand(async () => await Clear(),  () => CanClear());
		}


		public async override Task LoadData(object parameter,  Action<object> callback = null)
		{
			if (parameter is SRListPickerArgs) {
				listPickerArgs = parameter as SRListPickerArgs;
				// The callback is stored only when the parameter is an SRListPickerArgs; otherwise
				// the earlier one stays.
				this.callback = callback;
				// Items is cleared and refilled rather than replaced, so views bound to the
				// collection keep the same instance; a null item list leaves it empty.
				Items.Clear (); 
				if (listPickerArgs.Items != null) {
					foreach (var item in listPickerArgs.Items) 
						Items.Add((string)item);
				}
			}
			NotifyPropertyChanged("");
		}


		private async Task SelectItem ()
		{
			var result = new SRListPickerResult{ NewValue = SelectedItem, OldValue = listPickerArgs.CurrentValue };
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
			SelectItem();
		}

		private bool CanClear ()
		{
			return true;
		}
	}
}
