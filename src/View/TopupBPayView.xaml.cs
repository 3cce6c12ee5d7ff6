/*
 * Code-behind that just loads this page's XAML layout.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TopupBPayView : ContentPage
	{
		public TopupBPayView ()
		{
			InitializeComponent ();
		}
	}
}
