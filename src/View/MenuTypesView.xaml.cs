/*
 * A page whose list taps run the view model's SelectSearchItemCmd with a null parameter, so the
 * command gets no tapped item.
 */
using Xamarin.Forms;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class MenuTypesView : ContentPage
	{
		public MenuTypesView ()
		{
			InitializeComponent ();
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((MenuTypesVM)BindingContext).SelectSearchItemCmd.Execute (null);
		}
	}
}
