using Xamarin.Forms;

namespace ZalroVel
{
	public partial class BaseListPickerView : ContentPage
	{
		public BaseListPickerView ()
		{
			InitializeComponent ();
		}
	}
}
