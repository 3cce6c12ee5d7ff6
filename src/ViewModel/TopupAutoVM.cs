/*
 * Lets the user set up or replace an automatic payment plan for the current student's account, and
 * shows a caption describing any plan already in place. The constructor fills the lookup lists the
 * form binds to; LoadData then asks the school service for the current payment detail and turns it
 * into TopupCaption. Save validates Item, sends its fields to the service and signals the result
 * through OnDataSaved. Both service calls first need a configured service URL and a school account
 * whose ProfileId matches the current profile.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XLabs;

namespace ZalroVel.ViewModel
{
	public class TopupAutoVM : BaseEditItemVM
	{
		/// <summary>
		/// Indexed by the Interval value returned with the payment detail, but only positions 1 to
		/// 3 are ever read: 4 gets the low-balance wording and 0 or below means no plan.
		/// </summary>
		string[] intervalNames = new [] { "none", "weekly", "fortnightly", "monthly", "when balance below" };

		string topupCaption;
		public TopupAutoItem Item { get; set; }

		public List<BaseInfo> CardTypes { get; set; }
		public List<string> CardExpiryMonths { get; set; }
		public List<string> CardExpiryYears { get; set; }

		public List<BaseInfo> PeriodTypes { get; set; }

		public RelayCommand AutoTopupCmd { get; set; }
		public RelayCommand ViewTermsCmd { get; set; }

		public string TopupCaption
		{
			get { return topupCaption; }
			set
			{
				topupCaption = value;
				NotifyPropertyChanged("TopupCaption");
			}
		}

		/// <summary>
		/// The Id values in PeriodTypes follow the same 1 to 4 order as intervalNames, and the
		/// chosen Id is what Save sends as the period.
		/// </summary>
		public TopupAutoVM ()
		{
			Item = new TopupAutoItem ();
			Item.DefaultData ();

			CardTypes = new List<BaseInfo> ();
			CardTypes.Add (new BaseInfo { Id = "MCARD", Name = "Mastercard" });
			CardTypes.Add (new BaseInfo { Id = "VISA", Name = "Visa" });
			CardTypes.Add (new BaseInfo { Id = "DINER", Name = "Diners" });
			CardTypes.Add (new BaseInfo { Id = "AMEX", Name = "American Express" });

			PeriodTypes = new List<BaseInfo> ();
			PeriodTypes.Add (new BaseInfo { Id = "1", Name = "Weekly" });
			PeriodTypes.Add (new BaseInfo { Id = "2", Name = "Fortnightly" });
			PeriodTypes.Add (new BaseInfo { Id = "3", Name = "Monthly" });
			PeriodTypes.Add (new BaseInfo { Id = "4", Name = "When Below Balance" });

			CardExpiryMonths = new List<string> ();
			// The "00" format pads single digits, so the list runs "01" to "12".
			for (int i = 1; i < 13; i++)
				CardExpiryMonths.Add (i.ToString ("00"));

			CardExpiryYears = new List<string> ();
			var year = DateTime.Today.Year;
			// Offers six expiry years: if the current year is Y, the list is Y through Y+5.
			for (int i = 0; i < 6; i++)
				CardExpiryYears.Add ((year + i).ToString ("0000"));
			ViewTermsCmd = new RelayCommand (async () => await ViewTerms (), () => true);
		}

		/// <summary>
		/// Base loading runs first, then PrepareData, so the caption is set before the closing
		/// notification.
		/// </summary>
		public override async Task LoadData (object parameter, Action<object> callback)
		{
			await base.LoadData (parameter, callback);
			await PrepareData ();
			NotifyPropertyChanged ("");
		}

		async Task PrepareData ()
		{ 
			// Without a service URL there is nowhere to send the request, so the user is alerted
			// and no call is made.
			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace (CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl)) {
				UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			// If no school account matches the current profile, the method ends with no alert and
			// TopupCaption stays unset.
			var schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault (x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if (schoolAccount != null) {
				UserDialogs.Instance.ShowLoading ("Getting Details");
				try {
					var svc = new SchoolData ();
					var ret = await svc.PaymentDetail (CurrentSettings.UniqueInstance.CurrentStudent.AccountId);
					// For example, Interval 2 gives "...to be paid fortnightly", while Interval 4
					// names the low-balance amount instead of a period.
					if (ret.Interval == 4)
						TopupCaption = string.Format ("You have a payment plan in place. It was started on {0} for {1} to be paid when balance falls below {2}. You can change your plan by entering the details below and pressing Save.", ret.StartDate.Value.ToString ("d"), ret.PaymentAmt.ToString ("C"), ret.LowBalanceAmt.ToString ("C"));
					else if (ret.Interval > 0)
						TopupCaption = string.Format ("You have a payment plan in place. It was started on {0} for {1} to be paid {2}. You can change your plan by entering the details below and pressing Save.", ret.StartDate.Value.ToString ("d"), ret.PaymentAmt.ToString ("C"), intervalNames [ret.Interval]);
					else
						TopupCaption = "You do not currently have a payment plan.";
					NotifyPropertyChanged ("");
				} catch (Exception ex) {
					UserDialogs.Instance.Alert ("Could not get BPay details.\nError : " + ex.Message, "Error", "Ok");
				} finally {
					// Runs on success and on failure, so the loading indicator never stays on
					// screen.
					UserDialogs.Instance.HideLoading ();
				}
			}
		}

		/// <summary>
		/// Validation comes first, so an invalid form shows every error in one alert and never
		/// reaches the service.
		/// </summary>
		public async override Task Save ()
		{
			Item.Validate ();
			if (!Item.IsValid) {
				string msg = "Cannot save because of errors:" + Environment.NewLine;
				msg += string.Join (Environment.NewLine, Item.ErrorList);
				await UserDialogs.Instance.AlertAsync (msg, "Error", "Ok");
				return;
			}

			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace (CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl)) {
				UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			var schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault (x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			// As in PrepareData, a missing school account ends the save silently.
			if (schoolAccount != null) {
				UserDialogs.Instance.ShowLoading ("Saving Automatic Payment");
				try {
					var svc = new SchoolData ();
					await svc.AutoPayment (CurrentSettings.UniqueInstance.CurrentStudent.AccountId, Item.CardType.Id, Item.CardName, Item.CardNumber, Item.CardCCV, Item.CardExpiryMonth, Item.CardExpiryYear, Item.RechargeAmt, Item.StartDate, Item.AutoPeriod.Id, Item.LowBalanceAmt);
					NotifyPropertyChanged ("");
					UserDialogs.Instance.Alert ("Your automatic payments have been set up.", "Thank You", "Ok");
					// Reached only after AutoPayment completes without throwing, so listeners are
					// told only about saves that succeeded.
					OnDataSaved (Item);
				} catch (Exception ex) {
					UserDialogs.Instance.Alert ("Could not record auto payment details.\nError : " + ex.Message, "Error", "Ok");
				} finally {
					UserDialogs.Instance.HideLoading ();
				}
			}
		}

		/// <summary>
		/// Only signals cancellation; Item keeps whatever the user entered.
		/// </summary>
		public async override Task Cancel ()
		{
			OnDataCancelled ();
		}

		async Task ViewTerms ()
		{
			await ShowDetailPage<InfoVM> ("Terms", null, true);
		}
	}
}
