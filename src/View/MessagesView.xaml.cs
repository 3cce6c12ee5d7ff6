/*
 * A message list page whose context-menu items pass their bound MessageData to the view model's
 * EditMessage or DeleteMessage, awaited inside async void handlers.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class MessagesView : ContentPage
	{
		public MessagesView ()
		{
			InitializeComponent ();
		}

		async void OnEdit (object sender, EventArgs e)
		{
			await ((MessagesVM)BindingContext).EditMessage ((MessageData)((MenuItem)sender).CommandParameter);
		}

		async void OnDelete (object sender, EventArgs e)
		{
			await ((MessagesVM)BindingContext).DeleteMessage ((MessageData)((MenuItem)sender).CommandParameter);
		}
	}
}
