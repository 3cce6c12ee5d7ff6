/*
 * Fetches the biller code and payment reference for the current student's account from the school
 * service and puts them on Item for display. The load needs a configured service URL and a school
 * account matching the current profile; otherwise nothing is fetched.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalroVel.ViewModel
{
	public class TopupBPayVM : BaseEditItemVM
	{
		public TopupBPayItem Item { get; set; }

		public TopupBPayVM ()
		{
			Item = new TopupBPayItem ();
		}

		public async override Task LoadData (object parameter, Action<object> callback)
		{
			base.LoadData (parameter, callback);
			await PrepareData ();
		}

		async Task PrepareData ()
		{
			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace (CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl)) {
				UserDialogs.Instance.Alert ("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			var schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault (x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if (schoolAccount != null) {
				UserDialogs.Instance.ShowLoading ("Getting Details");
				try {
					var svc = new SchoolData ();
					var ret = await svc.PaymentDetail (CurrentSettings.UniqueInstance.CurrentStudent.AccountId);
					Item.BpayBillerCode = ret.BPayBillerCode;
					// The reference is turned into a string so the item can hold it as text.
					Item.BpayReference = ret.BPayReference.ToString ();
					NotifyPropertyChanged ("");
				} catch (Exception ex) {
					UserDialogs.Instance.Alert ("Could not get BPay details.\nError : " + ex.Message, "Error", "Ok");
				} finally {
					// Placed in finally so the loading indicator is removed even when the call
					// throws.
					UserDialogs.Instance.HideLoading ();
				}
			}
		}

		async Task ViewTerms ()
		{
			await ShowDetailPage<InfoVM> ("Terms", null, true);
		}
	}
}
