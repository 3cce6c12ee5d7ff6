using Xamarin.Forms;

namespace ZalroVel
{
	public partial class OrderCalendarView : ContentPage
	{
		public OrderCalendarView ()
		{
			InitializeComponent ();
		}
	}
}
