/*
 * A past-orders page whose context-menu delete passes the row's LoadOrderData to the view model's
 * DeleteOrder.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class OldOrdersView : ContentPage
	{
		public OldOrdersView ()
		{
			InitializeComponent ();
		}

		async void OnDelete (object sender, EventArgs e)
		{
			await ((OldOrdersVM)BindingContext).DeleteOrder ((LoadOrderData)((MenuItem)sender).CommandParameter);
		}
	}
}
