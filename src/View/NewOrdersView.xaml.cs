using Xamarin.Forms;

namespace ZalroVel
{
	public partial class NewOrdersView : ContentPage
	{
		public NewOrdersView ()
		{
			InitializeComponent ();
		}
	}
}
