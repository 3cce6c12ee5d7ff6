using Xamarin.Forms;

namespace ZalroVel
{
	public partial class MessagesView : ContentPage
	{
		public MessagesView ()
		{
			InitializeComponent ();
		}
	}
}
