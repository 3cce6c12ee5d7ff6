/*
 * Takes a one-off card payment and tops up the current student's account in two steps. The
 * constructor fills fixed picker lists for card types, periods, expiry months and expiry years.
 * LoadData starts a fresh, defaulted TopupOneOffItem. Save validates the item and checks the
 * connection settings and the current profile's account. It then charges the card with Payment and
 * reports the receipt to the school with SchoolPayment. In the catch, paymentResult shows whether
 * the card was already charged, which decides the error message. DataSaved is raised only when
 * both calls complete.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using XLabs;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs.Serialization;
using Xamarin.Forms;

namespace ZalroVel.ViewModel
{
    public class TopupOneOffVM : BaseEditItemVM
    {
        private string topupCaption;

        public TopupOneOffItem Item { get; set; }
        /// <summary>
        /// Id is the card type code that Save passes to Payment through Item.CardType.Id; Name is
        /// the label shown to the user.
        /// </summary>
        public List<BaseInfo> CardTypes { get; set; }
        public List<string> CardExpiryMonths { get; set; }
        public List<string> CardExpiryYears { get; set; }
        public List<BaseInfo> PeriodTypes { get; set; }

		public RelayCommand AutoTopupCmd { get; set; }
		public RelayCommand ViewTermsCmd { get; set; }
        public string TopupCaption
        {
            get { return topupCaption; }
            set { topupCaption = value; NotifyPropertyChanged("TopupCaption"); }
        }

        public TopupOneOffVM()
		{
            CardTypes = new List<BaseInfo>();
            CardTypes.Add(new BaseInfo() { Id = "MCARD", Name = "Mastercard" });
            CardTypes.Add(new BaseInfo() { Id = "VISA", Name = "Visa" });
            CardTypes.Add(new BaseInfo() { Id = "DINER", Name = "Diners" });
            CardTypes.Add(new BaseInfo() { Id = "AMEX", Name = "American Express" });

            PeriodTypes = new List<BaseInfo>();
            PeriodTypes.Add(new BaseInfo() { Id = "1", Name = "Weekly" });
            PeriodTypes.Add(new BaseInfo() { Id = "2", Name = "Fortnightly" });
            PeriodTypes.Add(new BaseInfo() { Id = "3", Name = "Monthly" });
            PeriodTypes.Add(new BaseInfo() { Id = "4", Name = "When Below Balance" });

            CardExpiryMonths = new List<string>();
            // Months 1 to 12 are formatted with two digits, so 1 becomes "01" and 12 stays "12".
            for (int i = 1; i < 13; i++)
            {
                CardExpiryMonths.Add(i.ToString("00"));
            }
            CardExpiryYears = new List<string>();
            // Six years are offered, from the current year y through y + 5, each padded to four
            // digits.
            int y = DateTime.Today.Year;
            for (int i = 0; i < 6; i++)
            {
                CardExpiryYears.Add((y + i).ToString("0000"));
            }
        }

		public override async Task LoadData (object parameter, Action<object> callback)
		{
    		base.LoadData (parameter, callback);
            // A new item on each load means card details from an earlier visit are not carried
            // over.
            Item = new TopupOneOffItem();
            Item.DefaultData();
			NotifyPropertyChanged ();
		}

		public override async Task Save ()
		{
            Item.Validate();
            // Invalid input stops here, before any charge is attempted.
            if (!Item.IsValid)
            {
                var msg = "Cannot save because of errors:" + Environment.NewLine + string.Join(Environment.NewLine, Item.ErrorList);
                await UserDialogs.Instance.AlertAsync(msg, "Error");
                return;
            }

            if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
            {
                UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
                return;
            }

            // If no stored account matches the current profile, Save returns silently and no
            // payment is made.
            SchoolAccount existingSchool = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
            if (existingSchool != null)
            {
                // Declared outside the try so the catch can tell whether Payment had already
                // returned a result.
                PaymentResponse paymentResult = null;
                UserDialogs.Instance.ShowLoading("Making Payment");
                try
                {
                    SchoolData dal = new SchoolData();
                    // The card charge uses the student's AccountNumber, while the school
                    // notification below uses AccountId.
                    paymentResult = await dal.Payment(CurrentSettings.UniqueInstance.CurrentStudent.AccountNumber, Item.CardType.Id, Item.CardName, Item.CardNumber, Item.CardCCV,
                        Item.CardExpiryMonth, Item.CardExpiryYear, Item.RechargeAmt);
                    // The school is sent the receipt number, amount and time from the payment
                    // result, not Item.RechargeAmt.
                    await dal.SchoolPayment(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, existingSchool.AuthKey,
                        CurrentSettings.UniqueInstance.CurrentStudent.AccountId, paymentResult.ReceiptNo, paymentResult.PaymentAmt, paymentResult.PaymentDateTime);
                    NotifyPropertyChanged();
                    // The receipt number is trimmed and shown only when it is present; otherwise a
                    // plain confirmation is shown.
                    if (paymentResult.ReceiptNo != null)
                    {
                        UserDialogs.Instance.Alert(string.Format("Your payment is completed. Receipt# is {0}.", paymentResult.ReceiptNo.Trim()), "Thank You", "Ok");
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("Your payment is completed.", "Thank You", "Ok");
                    }
                    OnDataSaved(Item);
                }
                catch (Exception e)
                {
                    // A non-null result means Payment returned and the failure happened later in
                    // the block, such as in SchoolPayment, so the user is told the card was
                    // charged.
                    if (paymentResult != null)
                    {
                        UserDialogs.Instance.Alert(string.Format("Your credit card was deducted (Receipt# {0}) but the school could not be notified of your payment. The school will be notified within 30 minutes.\nError : {1}", paymentResult.ReceiptNo, e.Message), "Error", "Ok");
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("Could not make payment.\nError : " + e.Message, "Error", "Ok");
                    }
                }
                finally
                {
                    // Runs on every path that got past the account lookup, so the indicator never
                    // stays on screen.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

		public override async Task Cancel ()
		{
			// Raises DataCancelled without any payment call.
			OnDataCancelled ();
		}
    }
}
