using Xamarin.Forms;

namespace ZalroVel
{
	public partial class MenuTypesView : ContentPage
	{
		public MenuTypesView ()
		{
			InitializeComponent ();
		}
	}
}
