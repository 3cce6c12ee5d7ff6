using Xamarin.Forms;

namespace ZalroVel
{
	public partial class SettingsView : ContentPage
	{
		public SettingsView ()
		{
			InitializeComponent ();
		}
	}
}
