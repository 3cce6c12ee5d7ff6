using Xamarin.Forms;

namespace ZalroVel
{
	public partial class OrderItemsView : ContentPage
	{
		public OrderItemsView ()
		{
			InitializeComponent ();
		}
	}
}
