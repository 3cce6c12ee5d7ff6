/*
 * Each button on the auto top-up form opens a modal picker seeded with the current value from
 * TopupAutoVM.Item. Card type and frequency use the list-with-info picker, expiry month and year
 * use the plain list picker, and start date uses a date-only picker. Each callback casts the
 * result to its picker's result type and writes the value back, so a picker handing back another
 * result type makes the cast throw.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class TopupAutoView : ContentPage
	{
		public TopupAutoView ()
		{
			InitializeComponent ();
		}

		async void OnCardType (object sender, EventArgs e)
		{
			var vm = (TopupAutoVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListInfoPickerVM> (new SRListInfoPickerArgs { Title = "Card Type", Items = vm.CardTypes, CurrentValue = vm.Item.CardType },
				r => vm.Item.CardType = ((SRListInfoPickerResult)r).NewValue);
		}

		async void OnExpiryMonth (object sender, EventArgs e)
		{
			var vm = (TopupAutoVM)BindingContext;
			// Month and year are plain lists, so their results are SRListPickerResult, not the
			// info variant.
			await vm.ShowDetailModalPage<BaseListPickerVM> (new SRListPickerArgs { Title = "Expiry Month", Items = vm.CardExpiryMonths, CurrentValue = vm.Item.CardExpiryMonth },
				r => vm.Item.CardExpiryMonth = ((SRListPickerResult)r).NewValue);
		}

		async void OnExpiryYear (object sender, EventArgs e)
		{
			var vm = (TopupAutoVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListPickerVM> (new SRListPickerArgs { Title = "Expiry Year", Items = vm.CardExpiryYears, CurrentValue = vm.Item.CardExpiryYear },
				r => vm.Item.CardExpiryYear = ((SRListPickerResult)r).NewValue);
		}

		async void OnPeriod (object sender, EventArgs e)
		{
			var vm = (TopupAutoVM)BindingContext;
			await vm.ShowDetailModalPage<BaseListInfoPickerVM> (new SRListInfoPickerArgs { Title = "Frequency", Items = vm.PeriodTypes, CurrentValue = vm.Item.AutoPeriod },
				r => vm.Item.AutoPeriod = ((SRListInfoPickerResult)r).NewValue);
		}

		async void OnStartDate (object sender, EventArgs e)
		{
			var vm = (TopupAutoVM)BindingContext;
			// Unlike the list pickers, the callback goes inside the args, and the result handler
			// passed below is null.
			var args = new SRDatePickerArgs
			{
				Title = "Start Date",
				CurrentValue = vm.Item.StartDate,
				EntryType = SRDatePickerEntryType.Date,
				DefaultWhen = SRDatePickerDefaultWhen.StartOfDay,
				CallBack = r =>
				{
					// A cleared date is ignored: StartDate cannot be empty.
					if (r.NewValue != null)
						vm.Item.StartDate = r.NewValue.Value.ToLocalTime ().Date;
				}
			};
			await vm.ShowDetailModalPage<BaseDatePickerVM> (args, null);
		}
	}
}
