/*
 * Base for a modal search picker: LoadData stores the SRSearchPickerArgs and callback, pulls an
 * OrganisationId out of the search parameters, then runs DoSearch, which subclasses override to
 * fill results. SearchCmd reruns DoSearch and then clears SelectedItem; selecting and clearing
 * both go through the overridable DoSelectSearchItem, clearing with SelectedItem set to null, and
 * Cancel only pops the modal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using XLabs;
using System.Collections.Generic;
using ZalroVel.Controls;
using Xamarin.Forms;
using ZalroVel.Models;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Net.Http;

namespace ZalroVel
{
	/// <summary>
	/// modal form search for any object we want to pick from a list to link with rather than choosing from a dropdown list
	/// </summary>

	public class BaseSearchPickerVM : BaseVM
	{
		private string searchText;
		private BaseSearchResult selectedItem;

		public SRSearchPickerArgs SearchPickerArgs;
		public Action<SRSearchPickerResult> Callback;
		public CancellationTokenSource ThrottleCts = new CancellationTokenSource ();
		public string OrganisationId { get; set; }

		public RelayCommand SelectSearchItemCmd { get; set; }
		public RelayCommand CancelCmd { get; set; }
		public RelayCommand ClearCmd { get; set; }
		public RelayCommand SearchCmd { get; set; }
		public List<SearchParam> SearchParams { get; set; }

		public string SearchText {
			get { 
				return searchText; 
			}
			set {
				SetProperty (ref searchText, value);
			}
		}

		public BaseSearchResult SelectedItem {
			get {
				return selectedItem; 
			}
			set {
				SetProperty (ref selectedItem, value);
			}
		}


		#region Constructor
		public BaseSearchPickerVM () : base ()
		{
			SelectSearchItemCmd = new RelayCommand(async () => await SelectSearchItem(),  () => CanSelectSearchItem());
			CancelCmd = new RelayCommand(async () => Cancel(),  () => CanCancel());
			ClearCmd = new RelayCommand(async () => Clear(),  () => CanClear());
			SearchCmd = new RelayCommand(async () => await Search(), () => true);

		}
		#endregion

		#region LoadData

		public async override Task LoadData (object parameter, Action<object> callback = null)
		{
			Callback = callback;
			if (parameter is SRSearchPickerArgs) {
				SearchPickerArgs = parameter as SRSearchPickerArgs;
				// The as-cast yields null when SearchParams is not a List<SearchParam>, which
				// skips the lookup and leaves OrganisationId unchanged.
				SearchParams = SearchPickerArgs.SearchParams as List<SearchParam>;
				if (SearchParams != null) {
					var param = SearchParams.FirstOrDefault (x => x.KeyField == "OrganisationId");
					// The first parameter whose KeyField is OrganisationId supplies the value;
					// with none, OrganisationId is set to string.Empty.
					OrganisationId = param != null ? param.Value : string.Empty;
				}
			}

			// Load the search results
			await DoSearch();

			NotifyPropertyChanged ("");
		}
		#endregion


		#region Search Operations
		private async Task Search()
		{
			await DoSearch ();
			// SelectedItem is reset only after DoSearch completes, so a new search leaves nothing
			// selected.
			SelectedItem = null;
		}

		public async virtual Task DoSearch()
		{
		}
		#endregion

		#region Select Operations
		private async Task SelectSearchItem ()
		{
			await DoSelectSearchItem ();
		}

		public async virtual Task DoSelectSearchItem()
		{
		}

		private bool CanSelectSearchItem ()
		{
			return true;
		}
		#endregion

		#region Cancel Operations
		private async Task Cancel ()
		{
			await Navigation.PopModalAsync (true);
		}

		private bool CanCancel ()
		{
			return true;
		}
		#endregion

		#region Clear Selection
		private async Task Clear ()
		{
			SelectedItem = null;
			// Subclasses see a null SelectedItem here, which marks a clear rather than a pick.
			await DoSelectSearchItem ();
		}

		private bool CanClear ()
		{
			return true;
		}
		#endregion



	}
}
