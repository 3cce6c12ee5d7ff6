/*
 * Only loads this page's layout from its XAML; holds no logic.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class RootView : ContentPage
	{
		public RootView ()
		{
			InitializeComponent ();
		}
	}
}
