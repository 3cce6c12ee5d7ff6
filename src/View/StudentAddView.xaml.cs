using Xamarin.Forms;

namespace ZalroVel
{
	public partial class StudentAddView : ContentPage
	{
		public StudentAddView ()
		{
			InitializeComponent ();
		}
	}
}
