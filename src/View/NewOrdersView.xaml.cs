/*
 * An order list page. A tap runs SelectSearchItemCmd with no parameter, and a context-menu delete
 * hands its bound Order to the view model's DeleteOrder.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class NewOrdersView : ContentPage
	{
		public NewOrdersView ()
		{
			InitializeComponent ();
		}

		void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((NewOrdersVM)BindingContext).SelectSearchItemCmd.Execute (null);
		}

		async void OnDelete (object sender, EventArgs e)
		{
			await ((NewOrdersVM)BindingContext).DeleteOrder ((Order)((MenuItem)sender).CommandParameter);
		}
	}
}
