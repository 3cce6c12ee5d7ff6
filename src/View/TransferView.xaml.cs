using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TransferView : ContentPage
	{
		public TransferView ()
		{
			InitializeComponent ();
		}
	}
}
