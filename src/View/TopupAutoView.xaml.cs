using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TopupAutoView : ContentPage
	{
		public TopupAutoView ()
		{
			InitializeComponent ();
		}
	}
}
