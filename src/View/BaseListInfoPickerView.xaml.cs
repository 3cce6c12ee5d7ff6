using Xamarin.Forms;

namespace ZalroVel
{
	public partial class BaseListInfoPickerView : ContentPage
	{
		public BaseListInfoPickerView ()
		{
			InitializeComponent ();
		}
	}
}
