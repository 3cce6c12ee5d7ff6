/*
 * On the one-off top-up form, the card type, expiry month and expiry year buttons each open a
 * modal picker seeded with the current value from TopupOneOffVM.Item. The callback writes whatever
 * NewValue the picker returns back onto the item, null included.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class TopupOneOffView : ContentPage
	{
		public TopupOneOffView ()
		{
			InitializeComponent ();
		}

		async void OnCardType (object sender, EventArgs e)
		{
			var vm = (TopupOneOffVM)BindingContext;
			// The cast requires the picker to hand back an SRListInfoPickerResult; any other
			// result type throws here.
			await vm.ShowDetailModalPage<BaseListInfoPickerVM> (new SRListInfoPickerArgs { Title = "Card Type", Items = vm.CardTypes, CurrentValue = vm.Item.CardType },
				r => vm.Item.CardType = ((SRListInfoPickerResult)r).NewValue);
		}

		async void OnExpiryMonth (object sender, EventArgs e)
		{
			var vm = (TopupOneOffVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListPickerVM> (new SRListPickerArgs { Title = "Expiry Month", Items = vm.CardExpiryMonths, CurrentValue = vm.Item.CardExpiryMonth },
				r => vm.Item.CardExpiryMonth = ((SRListPickerResult)r).NewValue);
		}

		async void OnExpiryYear (object sender, EventArgs e)
		{
			var vm = (TopupOneOffVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListPickerVM> (new SRListPickerArgs { Title = "Expiry Year", Items = vm.CardExpiryYears, CurrentValue = vm.Item.CardExpiryYear },
				r => vm.Item.CardExpiryYear = ((SRListPickerResult)r).NewValue);
		}
	}
}
