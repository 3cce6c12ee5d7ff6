/*
 * Loads a page of up to 30 transactions for the current student. It first checks the service
 * configuration and finds the school account for the current profile, then passes offset and 30 to
 * the school service. When offset is 0, the new page replaces the list instead of extending it.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using XLabs;

namespace ZalroVel.ViewModel
{
	/// <summary>
	/// Shows the current student's transaction history from the school service, fetched 30 entries
	/// at a time from its offset.
	/// </summary>
	public class TransactionsVM : BaseVM
	{
		/// <summary>
		/// The starting index passed to the service. It is set to 0 in the constructor.
		/// </summary>
		int offset;

		public bool HaveTransactions
		{
			get
			{
				// A null collection and an empty one both count as having no transactions.
				// HaveNoTransactions is always the opposite of this value.
				return (Transactions != null) && (Transactions.Count > 0);
			}
		}
		public bool HaveNoTransactions
		{
			get
			{
				return !HaveTransactions;
			}
		}

		public ObservableCollection<TransactionData> Transactions { get; set; }

		public TransactionsVM()
		{
			offset = 0;
			Transactions = new ObservableCollection<TransactionData>();
		}

		public override async Task LoadData(object parameter, Action<object> callback)
		{
			await base.LoadData(parameter, callback);

			if (CurrentSettings.UniqueInstance.CurrentConfig == null || String.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}

			SchoolAccount schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			// If no account matches the current profile, nothing is fetched, no alert is shown,
			// and Transactions is left unchanged.
			if (schoolAccount != null)
			{
				UserDialogs.Instance.ShowLoading("Getting Transactions");
				try
				{
					var sd = new SchoolData();
					List<TransactionData> transactions = await sd.Transactions(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, schoolAccount.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, offset, 30);
					// At offset 0 the existing entries are cleared first. At any other offset the
					// fetched page would be added after them.
					if (offset == 0)
					{
						Transactions.Clear();
					}
					foreach (var transaction in transactions)
					{
						Transactions.Add(transaction);
					}

					NotifyPropertyChanged("");
				}
				catch (Exception ex)
				{
					UserDialogs.Instance.Alert("Could not get transaction history.\nError : " + ex.Message, "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}
	}
}
