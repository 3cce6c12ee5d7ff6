/*
 * Code-behind with no logic: it only loads the XAML layout.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class SchoolAddIntroView : ContentPage
	{
		public SchoolAddIntroView ()
		{
			InitializeComponent ();
		}
	}
}
