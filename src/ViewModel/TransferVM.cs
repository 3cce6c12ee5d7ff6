/*
 * Moves funds from the current student's account to another account under the same school profile.
 * LoadData fetches the profile's students, keeps the current student as the source, and lists
 * every other student as a destination. It then creates a new transfer item whose maximum amount
 * is the source's balance. Save validates the item, checks the connection settings and the saved
 * school account, and asks the service to transfer the amount with the comment. On success it
 * raises the saved event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Models;

namespace ZalroVel.ViewModel
{
    public class TransferVM : BaseEditItemVM
    {
		/// <summary>
		/// Set from the fetched list in LoadData and used as the source account in Save; it stays
		/// null if the current student is not in that list.
		/// </summary>
		private Student transferFromStudent = null;

        public TransferItem Item { get; set; }

		public List<TransferAccountInfo> TransferAccounts { get; set; }

        public TransferVM()
            : base()
        {
			TransferAccounts = new List<TransferAccountInfo> ();
        }

        public override async Task LoadData(object parameter, Action<object> callback)
        {
            await base.LoadData(parameter, callback);
			var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if (account != null)
			{
				UserDialogs.Instance.ShowLoading("Getting Accounts");
				try
				{
					SchoolData rest = new SchoolData();
					var vals = await rest.StudentList(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey);
					// Reset before filling, so a reload does not keep the source or destinations
					// from an earlier fetch.
					transferFromStudent = null;
					TransferAccounts.Clear ();
					foreach (Student st in vals) 
					{
						// The current student is kept out of TransferAccounts, so the source can
						// never be chosen as the destination.
						if (st.AccountId == CurrentSettings.UniqueInstance.CurrentStudent.AccountId) 
						{
							transferFromStudent = st;
						} 
						else 
						{
							TransferAccounts.Add (new TransferAccountInfo { 
								Id = st.AccountId,
								Name = st.PreferredName
							});
						}
					}
					NotifyPropertyChanged("");
				}
				catch(Exception ex) {
					UserDialogs.Instance.Alert (string.Format ("Cannot get account details.\n Error : {0}", ex.Message), "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}

            // The item is created even if the fetch failed or no school matched, and in that case
            // its maximum is zero.
            Item = new TransferItem();
            Item.DefaultData();
            // The source's balance caps the transfer; for example, a balance of 25.00 gives a
            // MaximumAmt of 25.00.
            Item.MaximumAmt = (transferFromStudent == null ? 0.0m : transferFromStudent.BalanceAmount);
            Item.TransferAmt = 0;

            NotifyPropertyChanged("");
        }

        public override async Task Save()
        {
            Item.Validate();

            // Validation runs on the item before any connection check, so form errors are shown
            // first.
            if (!Item.IsValid)
            {
                string msg = "Cannot save because of errors:" + Environment.NewLine + string.Join(Environment.NewLine, Item.ErrorList);
                await UserDialogs.Instance.AlertAsync(msg, "Error");
                return;
            }

			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			
			var account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if(account != null) {
				UserDialogs.Instance.ShowLoading ("Transferring");
				try
				{
					SchoolData rest = new SchoolData ();
					await rest.TransferFunds(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, 
						CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey,
						transferFromStudent.AccountId,
						Item.ToAccount.Id,
					    Item.TransferAmt, Item.Comment);
					UserDialogs.Instance.Alert ("Transfer completed", "Info", "Ok");
					NotifyPropertyChanged ("");
					// The saved event is raised only after the service confirms the transfer; a
					// failure shows the error and leaves the editor open.
					OnDataSaved (Item);
				}
				catch(Exception ex) {
					UserDialogs.Instance.Alert (string.Format ("Could not register account.\nError : {0}", ex.Message), "Error", "Ok");
				}
				finally {
					UserDialogs.Instance.HideLoading ();
				}
			}
		}

		public override async Task Cancel()
		{
			OnDataCancelled ();
		}

    }
}
