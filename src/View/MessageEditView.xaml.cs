using Xamarin.Forms;

namespace ZalroVel
{
	public partial class MessageEditView : ContentPage
	{
		public MessageEditView ()
		{
			InitializeComponent ();
		}
	}
}
