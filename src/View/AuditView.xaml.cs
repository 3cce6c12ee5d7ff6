/*
 * A page that only builds its XAML-defined content when it is constructed.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class AuditView : ContentPage
	{
		public AuditView ()
		{
			InitializeComponent ();
		}
	}
}
