/*
 * Shows one student's account, including a barcode of its card number, and offers the actions
 * reachable from it. LoadData must receive the Student first, since the actions read
 * Item.AccountId. The Top Up and More commands open action sheets. Their choices push pages
 * carrying the account id, open modal edit pages, or confirm and stop automatic payments through
 * the school service. Each modal page is created by a Setup method that subscribes its saved and
 * cancelled events; after the modal closes, the matching Clear method unsubscribes them and drops
 * the page field.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using XLabs;
using XLabs.Ioc;
using System.Threading.Tasks;
using ZalroVel.Models;
using ZalroVel.Services;
using Acr.UserDialogs;
using ZXing.Common;
using System.IO;

namespace ZalroVel.ViewModel
{
	public class StudentVM : BaseVM
	{
		private Page transferPage;
		private Page lowBalanceNotificationPage;
		/// <summary>
		/// Shared by the automatic and one-off top-up flows, so only one of those pages is tracked
		/// at a time; each Clear method sets it back to null.
		/// </summary>
		private Page topupPage;
		private ImageSource barcodeImageSource;
		private IBarcodeService barcodeService;
		/// <summary>
		/// ZXing encoding settings exposed for binding; LoadData fills them.
		/// </summary>
		private EncodingOptions barcodeOptions;

		public RelayCommand TopupCmd { get; set; }
		public RelayCommand MoreCmd { get; set; }
		public RelayCommand OrdersCmd { get; set; }
		/// <summary>
		/// The student shown, set from the LoadData parameter.
		/// </summary>
		public Student Item { get; set; }

		public ImageSource BarcodeImageSource
		{
			get { return barcodeImageSource; }
			set
			{
				barcodeImageSource = value;
				NotifyPropertyChanged("BarcodeImageSource");
			}
		}
		public EncodingOptions BarcodeOptions
		{
			get { return barcodeOptions; }
			set
			{
				barcodeOptions = value;
				NotifyPropertyChanged("BarcodeOptions");
			}
		}

		/// <summary>
		/// All three commands are always enabled and each just awaits its Show method.
		/// </summary>
		public StudentVM(IBarcodeService barcodeService)
		{
			this.barcodeService = barcodeService;
			this.TopupCmd = new RelayCommand(async delegate
				{
					await this.ShowTopup();
				}, () => true);
			this.MoreCmd = new RelayCommand(async delegate
				{
					await this.ShowMore();
				}, () => true);
			this.OrdersCmd = new RelayCommand(async delegate
				{
					await this.ShowOrders();
				}, () => true);
		}

		/// <summary>
		/// parameter must be a Student; any other non-null type makes the cast throw.
		/// </summary>
		public async override Task LoadData(object parameter, Action<object> callback)
		{
			await base.LoadData(parameter, callback);
			// Assigned to the field, bypassing the property's notification; the
			// NotifyPropertyChanged call with an empty name below refreshes it along with
			// everything else.
			barcodeOptions = new EncodingOptions
			{
				Width = 300,
				Height = 100,
				Margin = 10
			};

			Item = (Student)parameter;

			// The factory runs when the image loads and reads Item.CardNumber at that point, not
			// at assignment.
			this.BarcodeImageSource = ImageSource.FromStream(() => barcodeService.ConvertImageStream(Item.CardNumber, 400, 200));

			this.NotifyPropertyChanged("");

		}

		/// <summary>
		/// Pushes the prohibited-items page with this student's account id; ShowMessages and
		/// ShowTransactions follow the same shape.
		/// </summary>
		private async Task ShowProhibitedItems()
		{
			Page page = base.CreatePage<ProhibitedItemsVM>();
			await base.PushPage(page, this.Item.AccountId, null, true);
		}
		private async Task ShowMessages()
		{
			Page page = base.CreatePage<MessagesVM>();
			await base.PushPage(page, this.Item.AccountId, null, true);
		}
		/// <summary>
		/// The action sheet returns at once, and each option's delegate runs later when tapped.
		/// Task.Yield only gives this async method something to await.
		/// </summary>
		private async Task ShowMore()
		{
			var soptions = new ActionSheetConfig();
			soptions.SetTitle("Actions");
			soptions.Add("Transactions", async delegate
				{
					await this.ShowTransactions();
				});
			soptions.Add("Transfer", async delegate
				{
					await this.ShowTransfer();
				});
			soptions.Add("Low Balance Notify", async delegate
				{
					await this.ShowLowBalanceNotification();
				});
			soptions.Add("Messages", async delegate
				{
					await this.ShowMessages();
				});
			soptions.Add("Prohibited Items", async delegate
				{
					await this.ShowProhibitedItems();
				});
			soptions.SetCancel("Cancel");
			UserDialogs.Instance.ActionSheet(soptions);
			await Task.Yield();
		}

		private async Task ShowTransactions()
		{
			Page page = base.CreatePage<TransactionsVM>();
			await base.PushPage(page, this.Item.AccountId, null, true);
		}
		/// <summary>
		/// Pushes the order menu without an account id.
		/// </summary>
		private async Task ShowOrders()
		{
			Page page = base.CreatePage<MenuTypesVM>();
			await base.PushPage(page, null, null, true);
		}

		/// <summary>
		/// Same pattern as ShowMore, offering the four top-up routes.
		/// </summary>
		private async Task ShowTopup()
		{
			var soptions = new ActionSheetConfig();
			soptions.SetTitle("Top Up Options");
			soptions.Add("One Off Payment", async delegate
				{
					await this.ShowTopupOneOff();
				});
			soptions.Add("BPay", async delegate
				{
					await this.ShowTopupBPay();
				});
			soptions.Add("Set Up Automatic Payments", async delegate
				{
					await this.ShowTopupAuto();
				});
			soptions.Add("Stop Automatic Payments", async delegate
				{
					await this.ShowCancelTopupAuto();
				});
			soptions.SetCancel("Cancel");
			UserDialogs.Instance.ActionSheet(soptions);
			await Task.Yield();
		}

		/// <summary>
		/// Opens BPay as a detail page rather than a modal, with no account id.
		/// </summary>
		private async Task ShowTopupBPay()
		{
			await base.ShowDetailPage<TopupBPayVM>(null, null, true);
		}

		/// <summary>
		/// Only a Yes answer continues, and a missing config or service URL stops with an alert.
		/// The school lookup only gates the call, ending silently when no account matches. The call
		/// uses CurrentSettings.CurrentStudent, set by the list's selection, rather than Item.
		/// </summary>
		private async Task ShowCancelTopupAuto()
		{
			var result = await UserDialogs.Instance.ConfirmAsync("Do you wish to stop your auto payment arrangement?", "Confirm", "Yes", "No");
			if (result == true)
			{
				CurrentSettings curSet = CurrentSettings.UniqueInstance;

				if (curSet.CurrentConfig == null || string.IsNullOrWhiteSpace(curSet.CurrentConfig.ServiceUrl))
				{
					UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
					return;
				}
				SchoolAccount school = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == curSet.CurrentProfileId);
				if (school != null)
				{
					UserDialogs.Instance.ShowLoading("Stopping Automatic Payment");
					try
					{
						SchoolData schoolData = new SchoolData();
						await schoolData.AutoPayment(CurrentSettings.UniqueInstance.CurrentStudent.AccountId,
							"",
							"",
							"",
							"",
							"",
							"",
							0M,
							DateTime.Today,
							"0",
							0M
						);

						this.NotifyPropertyChanged("");

						UserDialogs.Instance.Alert("Your automatic payment has been stopped.", "Thank You", "Ok");
					}
					catch (Exception ex)
					{
						UserDialogs.Instance.Alert("Could not stop auto payment details.\nError : " + ex.Message, "Error", "Ok");
					}
					finally
					{
						// Always hides the indicator, whether the call succeeded or failed.
						UserDialogs.Instance.HideLoading();
					}
				}
			}
		}

		/// <summary>
		/// Creates the page and subscribes before showing it, because the handlers are what close
		/// the modal and release the page.
		/// </summary>
		private async Task ShowTopupAuto()
		{
			this.SetupTopupAutoPage();
			await base.ShowDetailModalPage(this.topupPage, this.Item.AccountId, null, true, true);
		}

		/// <summary>
		/// Saved and cancelled do the same work: close the modal, then unsubscribe. Nothing on this
		/// screen is reloaded after a save.
		/// </summary>
		private async void HandleTopupAutoSaved(object sender, SaveEventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTopupAutoPage();
		}

		private async void HandleTopupAutoCancelled(object sender, EventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTopupAutoPage();
		}

		/// <summary>
		/// ClearTopupAutoPage dereferences topupPage, so it needs this setup to have run and the
		/// field not yet cleared.
		/// </summary>
		private void SetupTopupAutoPage()
		{
			this.topupPage = base.CreatePage<TopupAutoVM>();
			(this.topupPage.BindingContext as BaseEditItemVM).DataSaved += this.HandleTopupAutoSaved;
			(this.topupPage.BindingContext as BaseEditItemVM).DataCancelled += this.HandleTopupAutoCancelled;
		}

		private void ClearTopupAutoPage()
		{
			(this.topupPage.BindingContext as BaseEditItemVM).DataSaved -= this.HandleTopupAutoSaved;
			(this.topupPage.BindingContext as BaseEditItemVM).DataCancelled -= this.HandleTopupAutoCancelled;
			this.topupPage = null;
		}

		/// <summary>
		/// Reuses topupPage, so a one-off flow must not start while the automatic flow's page is
		/// still held.
		/// </summary>
		private async Task ShowTopupOneOff()
		{
			this.SetupTopupOneOffPage();
			await base.ShowDetailModalPage(this.topupPage, this.Item.AccountId, null, true, true);
		}

		private async void HandleTopupOneOffSaved(object sender, SaveEventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTopupOneOffPage();
		}

		private async void HandleTopupOneOffCancelled(object sender, EventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTopupOneOffPage();
		}

		private void SetupTopupOneOffPage()
		{
			this.topupPage = base.CreatePage<TopupOneOffVM>();
			(this.topupPage.BindingContext as BaseEditItemVM).DataSaved += this.HandleTopupOneOffSaved;
			(this.topupPage.BindingContext as BaseEditItemVM).DataCancelled += this.HandleTopupOneOffCancelled;
		}

		private void ClearTopupOneOffPage()
		{
			(this.topupPage.BindingContext as BaseEditItemVM).DataSaved -= this.HandleTopupOneOffSaved;
			(this.topupPage.BindingContext as BaseEditItemVM).DataCancelled -= this.HandleTopupOneOffCancelled;
			this.topupPage = null;
		}

		/// <summary>
		/// Passes the account id as the parameter to the transfer page.
		/// </summary>
		private async Task ShowTransfer()
		{
			this.SetupTransferPage();
			await base.ShowDetailModalPage(this.transferPage, this.Item.AccountId, null, true, true);
		}

		private async void HandleTransferSaved(object sender, SaveEventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTransferPage();
		}

		private async void HandleTransferCancelled(object sender, EventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearTransferPage();
		}

		/// <summary>
		/// Same subscribe and unsubscribe pattern as the top-up pages, but on its own field.
		/// </summary>
		private void SetupTransferPage()
		{
			this.transferPage = base.CreatePage<TransferVM>();
			(this.transferPage.BindingContext as BaseEditItemVM).DataSaved += this.HandleTransferSaved;
			(this.transferPage.BindingContext as BaseEditItemVM).DataCancelled += this.HandleTransferCancelled;
		}

		private void ClearTransferPage()
		{
			(this.transferPage.BindingContext as BaseEditItemVM).DataSaved -= this.HandleTransferSaved;
			(this.transferPage.BindingContext as BaseEditItemVM).DataCancelled -= this.HandleTransferCancelled;
			this.transferPage = null;
		}

		/// <summary>
		/// Opens the low-balance notification modal for this account.
		/// </summary>
		private async Task ShowLowBalanceNotification()
		{
			this.SetupLowBalanceNotificationPage();
			await base.ShowDetailModalPage(this.lowBalanceNotificationPage, this.Item.AccountId, null, true, true);
		}

		private async void HandleLowBalanceNotificationSaved(object sender, SaveEventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearLowBalanceNotificationPage();
		}

		private async void HandleLowBalanceNotificationCancelled(object sender, EventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearLowBalanceNotificationPage();
		}

		private void SetupLowBalanceNotificationPage()
		{
			this.lowBalanceNotificationPage = base.CreatePage<LowBalanceNotificationVM>();
			(this.lowBalanceNotificationPage.BindingContext as BaseEditItemVM).DataSaved += this.HandleLowBalanceNotificationSaved;
			(this.lowBalanceNotificationPage.BindingContext as BaseEditItemVM).DataCancelled += this.HandleLowBalanceNotificationCancelled;
		}

		/// <summary>
		/// Unsubscribes from the same view model instance before dropping the reference.
		/// </summary>
		private void ClearLowBalanceNotificationPage()
		{
			(this.lowBalanceNotificationPage.BindingContext as BaseEditItemVM).DataSaved -= this.HandleLowBalanceNotificationSaved;
			(this.lowBalanceNotificationPage.BindingContext as BaseEditItemVM).DataCancelled -= this.HandleLowBalanceNotificationCancelled;
			this.lowBalanceNotificationPage = null;
		}
	}
}
