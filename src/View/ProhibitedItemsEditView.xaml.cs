/*
 * Code-behind that only loads this edit page's layout from XAML.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class ProhibitedItemsEditView : ContentPage
	{
		public ProhibitedItemsEditView ()
		{
			InitializeComponent ();
		}
	}
}
