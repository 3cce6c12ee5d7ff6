/*
 * A list picker page where tapping any row runs the view model's SelectItemCmd with a null
 * parameter.
 */
using Xamarin.Forms;

namespace ZalroVel
{
	public partial class BaseListInfoPickerView : ContentPage
	{
		public BaseListInfoPickerView ()
		{
			InitializeComponent ();
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((BaseListInfoPickerVM)BindingContext).SelectItemCmd.Execute (null);
		}
	}
}
