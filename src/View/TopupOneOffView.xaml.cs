using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TopupOneOffView : ContentPage
	{
		public TopupOneOffView ()
		{
			InitializeComponent ();
		}
	}
}
