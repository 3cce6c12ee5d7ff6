/*
 * Code-behind that only loads this page's XAML-defined layout.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class ProhibitedItemsView : ContentPage
	{
		public ProhibitedItemsView ()
		{
			InitializeComponent ();
		}
	}
}
