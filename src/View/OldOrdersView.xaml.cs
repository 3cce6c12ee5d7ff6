using Xamarin.Forms;

namespace ZalroVel
{
	public partial class OldOrdersView : ContentPage
	{
		public OldOrdersView ()
		{
			InitializeComponent ();
		}
	}
}
