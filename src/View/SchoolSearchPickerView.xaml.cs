using Xamarin.Forms;

namespace ZalroVel
{
	public partial class SchoolSearchPickerView : ContentPage
	{
		public SchoolSearchPickerView ()
		{
			InitializeComponent ();
		}
	}
}
