/*
 * The birth date button opens a date-only modal picker whose callback travels inside the args,
 * with no separate result handler.
 */
using System;
using Xamarin.Forms;
using ZalroVel.Controls;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class StudentAddView : ContentPage
	{
		public StudentAddView ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// RegisterStudent.BirthDate raises no change, so the button text is set here.
		/// </summary>
		async void OnBirthDate (object sender, EventArgs e)
		{
			var vm = (StudentAddVM)BindingContext;
			var item = vm.Item;
			await vm.ShowDetailModalPage<BaseDatePickerVM> (new SRDatePickerArgs
			{
				Title = "Birth Date",
				CurrentValue = item.BirthDate,
				EntryType = SRDatePickerEntryType.Date,
				DefaultWhen = SRDatePickerDefaultWhen.StartOfDay,
				CallBack = r =>
				{
					// A cleared picker leaves null; otherwise the value is moved to local time
					// before the time of day is dropped.
					item.BirthDate = r.NewValue?.ToLocalTime ().Date;
					BirthDateButton.Text = item.BirthDate.HasValue ? item.BirthDate.Value.ToString ("d") : "Select birth date";
				}
			}, null);
		}
	}
}
