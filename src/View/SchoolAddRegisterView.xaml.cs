using Xamarin.Forms;

namespace ZalroVel
{
	public partial class SchoolAddRegisterView : ContentPage
	{
		public SchoolAddRegisterView ()
		{
			InitializeComponent ();
		}
	}
}
