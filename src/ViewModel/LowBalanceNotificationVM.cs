/*
 * Sends a new low-balance notification amount for the current student to the school service. Save
 * first checks the amount and the connection settings, then looks up the saved school account for
 * the current profile. If it finds one, it calls the service and raises a saved event for whoever
 * opened this editor. Cancel only raises the cancelled event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Models;

namespace ZalroVel.ViewModel
{
    public class LowBalanceNotificationVM : BaseEditItemVM
    {   
        public decimal BalanceAmt { get; set; }

        public LowBalanceNotificationVM()
            : base()
        {
        }
        
        public override async Task LoadData(object parameter, Action<object> callback)
        {
            await base.LoadData(parameter, callback);
        }

		public override async Task Save()
		{
			// Only exactly zero is rejected here, and the user stays on the form.
			if (this.BalanceAmt == decimal.Zero)
			{
				UserDialogs.Instance.Alert("Must enter a balance.", "Error", "Ok");
				return;
			}

			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}

			var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			// If no saved school matches the current profile, Save ends without calling the
			// service or showing any message.
			if (account != null)
			{
				UserDialogs.Instance.ShowLoading("Updating balance");
				try
				{
					SchoolData rest = new SchoolData();
					await rest.SetNotificationBalance(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, BalanceAmt);
					NotifyPropertyChanged("");
					UserDialogs.Instance.Alert("Balance updated!", "Info", "Ok");
					// The saved event is raised only after the service call succeeds, so a failed
					// update leaves the editor open.
					OnDataSaved(null);
				}
				catch (Exception ex)
				{
					UserDialogs.Instance.Alert(string.Format("Could not update notification balance.\nError : {0}", ex.Message), "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}
        public override async Task Cancel()
		{
			OnDataCancelled ();
		}

    }
}
