/*
 * Tapping a search result runs the view model's select command, which fetches that school and
 * closes the modal picker.
 */
using Xamarin.Forms;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class SchoolSearchPickerView : ContentPage
	{
		public SchoolSearchPickerView ()
		{
			InitializeComponent ();
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((SchoolSearchPickerVM)BindingContext).SelectSearchItemCmd.Execute (null);
		}
	}
}
