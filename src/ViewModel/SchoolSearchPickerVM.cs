using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Controls;
using ZalroVel.Models;

namespace ZalroVel.ViewModel
{
	/// <summary>
	/// Finds schools by name; the one picked is handed back as a SchoolInfo with its config.
	/// </summary>
	public class SchoolSearchPickerVM : BaseSearchPickerVM
	{
		public ObservableCollection<SchoolSearchResult> SearchResults { get; set; }

		public SchoolSearchPickerVM () : base ()
		{
			SearchResults = new ObservableCollection<SchoolSearchResult> ();
		}

		public async override Task DoSearch ()
		{
			// Nothing is searched for until a name is typed.
			if (string.IsNullOrWhiteSpace (SearchText))
				return;

			UserDialogs.Instance.ShowLoading ("Searching");
			try {
				SchoolData schoolData = new SchoolData ();
				var results = await schoolData.Search (SearchText);
				SearchResults.Clear ();
				foreach (var result in results ?? new List<SchoolSearchResult> ())
					SearchResults.Add (result);
				NotifyPropertyChanged ("");
			} catch (Exception ex) {
				UserDialogs.Instance.Alert ("Could not search for schools.\nError : " + ex.Message, "Error", "Ok");
			} finally {
				UserDialogs.Instance.HideLoading ();
			}
		}

		/// <summary>
		/// A cleared selection hands back null; otherwise the school's config is fetched first.
		/// </summary>
		public async override Task DoSelectSearchItem ()
		{
			SchoolInfo school = null;
			var result = SelectedItem as SchoolSearchResult;
			if (result != null) {
				UserDialogs.Instance.ShowLoading ("Getting School Details");
				try {
					SchoolData schoolData = new SchoolData ();
					var config = await schoolData.GetSchool (result.SiteId);
					school = new SchoolInfo { Id = result.SiteId, Name = result.Name, Config = config };
				} catch (Exception ex) {
					UserDialogs.Instance.Alert ("Could not get the school.\nError : " + ex.Message, "Error", "Ok");
					return;
				} finally {
					UserDialogs.Instance.HideLoading ();
				}
			}

			await Navigation.PopModalAsync (true);
			if (Callback != null)
				Callback (new SRSearchPickerResult { NewValue = school, OldValue = SearchPickerArgs?.CurrentValue });
		}
	}
}
