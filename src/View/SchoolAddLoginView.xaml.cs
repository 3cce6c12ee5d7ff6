using Xamarin.Forms;

namespace ZalroVel
{
	public partial class SchoolAddLoginView : ContentPage
	{
		public SchoolAddLoginView ()
		{
			InitializeComponent ();
		}
	}
}
