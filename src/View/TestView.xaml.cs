/*
 * Only loads the page's layout from XAML; no other code.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TestView : ContentPage
	{
		public TestView ()
		{
			InitializeComponent ();
		}
	}
}
