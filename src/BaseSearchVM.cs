using System;
using System.Threading.Tasks;
using XLabs;
using Xamarin.Forms;
using ZalroVel.Models;

namespace ZalroVel
{
	/// <summary>
	/// Base Search ViewModel.
	/// </summary>
	public class BaseSearchVM : BaseVM
	{
		private string searchText;
		private BaseSearchResult selectedItem;

		public bool IsEditing { get; set; }
		public string LastItemId { get; set; }

		public RelayCommand SelectSearchItemCmd { get; set; }
		public RelayCommand AddItemCmd { get; set; }
		public RelayCommand AdvancedSearchCmd { get; set; }
		public RelayCommand SearchCmd { get; set; }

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
		public BaseSearchVM () : base ()
		{
			IsEditing = false;
			LastItemId = null;

			SelectSearchItemCmd = new RelayCommand(async () => await SelectSearchItem(),  () => CanSelectSearchItem());
			AddItemCmd = new RelayCommand(async () => await AddItem(),  () => true);
			AdvancedSearchCmd = new RelayCommand(async () => await AdvancedSearch(),  () => true);
			SearchCmd = new RelayCommand(async () => await Search(), () => true);

		}
		#endregion

		#region Search Operations
		private async Task SelectSearchItem ()
		{
			// A null selection is ignored, so tapping nothing does nothing.
			if (SelectedItem != null) {
				// Need to call specific implementation of base search
				await DoSelectSearchItem (SelectedItem.Id);
				// Reset afterwards so the same row can be picked again and fire a change.
				SelectedItem = null;
			} 
		}

		public async virtual Task DoSelectSearchItem (string id)
		{
			// Overload me with specific functionality
		}

		private bool CanSelectSearchItem ()
		{
			return true;
		}
		#endregion

		#region Quick Search Operations
		private async Task Search()
		{
			await DoSearch ();
		}

		public async virtual Task DoSearch()
		{
			// Overload me with specific functionality
		}
		#endregion

		#region Add Operations
		private async Task AddItem ()
		{
			// Only Add the item if it is not in edit mode
			if (!IsEditing) {
				// Need to call specific implementation of base search
				await DoAddItem ();
			}
		}

		public async virtual Task DoAddItem ()
		{
			// Overload me with specific functionality
		}
		#endregion

		public override void OnViewAppearing ()
		{
			base.OnViewAppearing ();
			// On phones the edit view covers the list, so returning to it ends editing. On tablets
			// the edit state is kept.
			if (Device.Idiom == TargetIdiom.Phone) {
				IsEditing = false;
			}

		}

		public async virtual Task AdvancedSearch()
		{
			await DoAdvancedSearch ();
		}

		public async virtual Task DoAdvancedSearch()
		{
			// Overload me with specific functionality
		}

	}
}
