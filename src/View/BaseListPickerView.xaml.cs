/*
 * A list picker page where tapping any row runs the view model's SelectItemCmd with a null
 * parameter.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class BaseListPickerView : ContentPage
	{
		public BaseListPickerView ()
		{
			InitializeComponent ();
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((BaseListPickerVM)BindingContext).SelectItemCmd.Execute (null);
		}
	}
}
