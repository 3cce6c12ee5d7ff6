/*
 * A page that only builds its XAML-defined content when it is constructed.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class MainMenuView : ContentPage
	{
		public MainMenuView ()
		{
			InitializeComponent ();
		}
	}
}
