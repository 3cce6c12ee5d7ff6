/*
 * Code-behind that only loads the page's XAML layout.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class TransactionsView : ContentPage
	{
		public TransactionsView ()
		{
			InitializeComponent ();
		}
	}
}
