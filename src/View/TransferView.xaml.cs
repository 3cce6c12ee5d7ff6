/*
 * The To Account button opens a list-with-info picker over the view model's transfer accounts. The
 * chosen value is kept only if it is a TransferAccountInfo; any other type becomes null through
 * "as".
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class TransferView : ContentPage
	{
		public TransferView ()
		{
			InitializeComponent ();
		}

		async void OnToAccount (object sender, EventArgs e)
		{
			var vm = (TransferVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListInfoPickerVM> (new SRListInfoPickerArgs { Title = "To Account", Items = vm.TransferAccounts, CurrentValue = vm.Item.ToAccount },
				r => vm.Item.ToAccount = ((SRListInfoPickerResult)r).NewValue as TransferAccountInfo);
		}
	}
}
