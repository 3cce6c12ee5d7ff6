/*
 * Code-behind that does nothing beyond loading the XAML layout.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class StudentView : ContentPage
	{
		public StudentView ()
		{
			InitializeComponent ();
		}
	}
}
