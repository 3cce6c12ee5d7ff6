/*
 * Keeps an observable list of orders for the current student and cancels single orders through the
 * school service. LoadData replaces the list with the orders passed in as its parameter.
 * DeleteOrder checks the order's status, the connection settings and the stored account for the
 * current profile. Only then does it call the service, and it removes the order from the list once
 * that call returns. Connection details, the current student and the account list all come from
 * the shared CurrentSettings.UniqueInstance.
 */
using ZalroVel.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using XLabs;
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using XLabs.Platform.Services;

namespace ZalroVel.ViewModel
{
    /// <summary>
    /// Lists existing orders for the current student and lets those not yet processed be cancelled.
    /// </summary>
    public class OldOrdersVM : BaseVM
    {
        private LoadOrderData selectedItem;
        private LoadOrderData editOrder;
        private int editOrderIndex;

        private decimal totalOrdersAmt;

        public RelayCommand SelectSearchItemCmd { get; set; }
        public RelayCommand SaveCmd { get; set; }
        public RelayCommand SubmitCmd { get; set; }

        public ObservableCollection<LoadOrderData> Orders { get; set; }
        public LoadOrderData SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value; 
                NotifyPropertyChanged("SelectedItem");                
            }
        }
        /// <summary>
        /// Reads through to the shared settings on each get, so bindings see whichever student is
        /// current at that moment; no change notification is raised here when it changes.
        /// </summary>
        public Student Student
        {
            get
            {
                return CurrentSettings.UniqueInstance.CurrentStudent;
            }
        }
        public decimal TotalOrdersAmt
        {
            get
            {
                return totalOrdersAmt;
            }
        }

        public OldOrdersVM()
		{
            editOrder = null;
            Orders = new ObservableCollection<LoadOrderData>();

            SelectSearchItemCmd = new RelayCommand(async () => { await SelectSearchItem(); }, () => { return CanSelectSearchItem(); });
        }

        public override async Task LoadData(object parameter, Action<object> callback)
        {
            await base.LoadData(parameter, callback);
            // Clearing first makes a repeated load replace the list rather than append to it. The
            // cast throws InvalidCastException if the parameter is not a List<LoadOrderData>, and
            // a null parameter makes the foreach throw NullReferenceException.
            Orders.Clear();
            foreach (var t in (List<LoadOrderData>)parameter)
            {
                Orders.Add(t);
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }

        private async Task SelectSearchItem()
        {
            if (SelectedItem != null)
            {
                // The selection is cleared only after the awaited handling finishes, so the
                // handler works with the item that was selected.
                await DoSelectSearchItem(SelectedItem);
                SelectedItem = null;
            }
        }

        public async Task DoSelectSearchItem(LoadOrderData origOrder)
        {
        }

        private bool CanSelectSearchItem()
        {
            return true;
        }

        public async Task DeleteOrder(LoadOrderData deleteItem)
        {
            if (deleteItem == null)
                return;

            // Only a status of 1 is refused; any other status goes on to the cancel call.
            if (deleteItem.Status == 1)
            {
                UserDialogs.Instance.Alert("Order has been processed. Cannot delete.", "Error", "Ok");
                return;
            }

            // Checked before the account lookup, so a missing or blank ServiceUrl gives an alert
            // and no loading indicator is shown.
            if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
            {
                UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
                return;
            }

            // The account is matched on the current profile id, and its AuthKey authenticates the
            // cancel request; if no account matches, the method returns without any message.
            SchoolAccount existingSchool = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
            if (existingSchool != null)
            {
                UserDialogs.Instance.ShowLoading("Cancelling Order");
                try
                {
                    SchoolData dal = new SchoolData();
                    await dal.CancelOrder(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, existingSchool.AuthKey,
                        CurrentSettings.UniqueInstance.CurrentStudent.AccountId, deleteItem.Id);
                    // Removal happens only after CancelOrder completes without throwing, so an
                    // order whose cancellation failed stays in the list.
                    Orders.Remove(deleteItem);
                    NotifyPropertyChanged();
                }
                catch (Exception e)
                {
                    UserDialogs.Instance.Alert("Could not cancel order.\nError : " +  e.Message, "Error", "Ok");
                }
                finally
                {
                    // Runs on both success and failure, so the loading indicator shown above is
                    // always hidden.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }
    }
}
