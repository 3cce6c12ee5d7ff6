/*
 * Shows the student accounts for the current school and drives navigation from that list. Each
 * time the view appears, OnViewAppearing does one of three things: it sends the user to add a
 * school, it reuses data already loaded during a school change, or it calls SelectSchool.
 * SelectSchool fetches the school config and student list and writes the profile, school list and
 * config to secure storage. UpdateUI then copies CurrentSettings into the bound Students
 * collection. Adding and deleting accounts go through a modal add page and the school service, and
 * PrepareMessage keeps Message in step.
 */
using Acr.UserDialogs;
using ZalroVel.Models;
using ZalroVel.Services;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs.Serialization;
using System.Threading.Tasks;
using System.IO;

namespace ZalroVel.ViewModel
{
	public class StudentListVM : BaseVM
	{
		/// <summary>
		/// Holds the serialized profile id, school list and config under fixed keys, written in
		/// SelectSchool.
		/// </summary>
		private ISecureStorage secureStorage;

		private IByteSerializer serializer;

		private string logoImage;

		private Student selectedItem;

		private Page studentAddPage;

		private string message;

		/// <summary>
		/// Built only when exactly one student is listed; see UpdateUI.
		/// </summary>
		private ImageSource barcodeImageSource;
		private IBarcodeService barcodeService;

		public RelayCommand AddItemCmd
		{
			get;
			set;
		}

		public RelayCommand SelectSearchItemCmd
		{
			get;
			set;
		}

		public RelayCommand<string> SelectMenuItemCmd
		{
			get;
			set;
		}

		public RelayCommand<string> SelectSchoolCmd
		{
			get;
			set;
		}

		public ObservableCollection<Student> Students
		{
			get;
			set;
		}

		/// <summary>
		/// Null-safe; HaveNoStudents and PrepareMessage build on this check.
		/// </summary>
		public bool HaveStudents
		{
			get
			{
				return this.Students != null && this.Students.Count > 0;
			}
		}

		public bool HaveNoStudents
		{
			get
			{
				return !this.HaveStudents;
			}
		}

		/// <summary>
		/// A school counts as chosen once CurrentProfileId holds non-blank text; null or blank
		/// sends OnViewAppearing to the add-school intro.
		/// </summary>
		public bool HaveSchool
		{
			get
			{
				return !string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentProfileId);
			}
		}

		public ImageSource BarcodeImageSource
		{
			get
			{
				return barcodeImageSource;
			}
			set
			{
				barcodeImageSource = value;
				NotifyPropertyChanged("BarcodeImageSource");
			}
		}

		/// <summary>
		/// True only for exactly one student: 1 gives true, while 0 or 2 give false. It reads Count
		/// without a null check, relying on the constructor creating Students.
		/// </summary>
		public bool ShowBarcode
		{
			get
			{
				return this.Students.Count == 1;
			}
		}

		public string Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
				this.NotifyPropertyChanged("Message");
			}
		}

		public string LogoImage
		{
			get
			{
				return this.logoImage;
			}
			set
			{
				this.logoImage = value;
				this.NotifyPropertyChanged("LogoImage");
			}
		}

		public Student SelectedItem
		{
			get
			{
				return this.selectedItem;
			}
			// A non-null selection is also copied to CurrentSettings.CurrentStudent, which
			// StudentVM reads when stopping automatic payments. Setting null, as SelectSearchItem
			// does after navigating, leaves that stored student in place.
			set
			{
				this.selectedItem = value;
				if (value != null)
				{
					CurrentSettings.UniqueInstance.CurrentStudent = value;
				}
				this.NotifyPropertyChanged("SelectedItem");
			}
		}

		/// <summary>
		/// Creates the bound collection and wires each command. Every CanExecute callback returns
		/// true, so all commands stay enabled. SelectSchoolCmd passes changingSchool as true,
		/// unlike the reload from OnViewAppearing.
		/// </summary>
		public StudentListVM(ISecureStorage secureStorage, IByteSerializer serializer, IBarcodeService barcodeService)
		{
			this.secureStorage = secureStorage;
			this.serializer = serializer;
			this.barcodeService = barcodeService;
			this.Students = new ObservableCollection<Student>();
			// Fixed logo name shown until UpdateUI replaces it with the config's LogoUrl.
			this.LogoImage = "LogoSchool0000";
			this.AddItemCmd = new RelayCommand(async delegate ()
			{
				await this.AddItem();
			}, () => true);
			this.SelectSearchItemCmd = new RelayCommand(async delegate ()
			{
				await this.SelectSearchItem();
			}, this.CanSelectSearchItem);
			this.SelectMenuItemCmd = new RelayCommand<string>(delegate (string type)
			{
				this.SelectMenuItem(type);
			}, type => this.CanSelectMenuItem());
			this.SelectSchoolCmd = new RelayCommand<string>(delegate (string profileId)
			{
				this.SelectSchool(profileId, true);
			}, profileId => this.CanSelectSchool());
		}

		public async override Task LoadData(object parameter, Action<object> callback)
		{
			await base.LoadData(parameter, callback);
		}
		private async Task PrepareData()
		{
			this.SetupSchool(CurrentSettings.UniqueInstance.CurrentProfileId);
			(View as StudentListView).SetupButtons();
		}

		/// <summary>
		/// With no school, this opens the add-school intro page and stops. With a pending school
		/// change, it consumes the ChangingSchools flag and redraws from data SelectSchool already
		/// stored. Otherwise it fetches the current school again on every appearance.
		/// </summary>
		public override void OnViewAppearing()
		{
			base.OnViewAppearing();
			if (!this.HaveSchool)
			{
				this.PrepareMessage();
				Page page = base.CreatePage<SchoolAddIntroVM>();
				base.PushPage(page, null, null, true);
				return;
			}
			// Cleared first because PrepareMessage only ever sets a message and never empties one.
			this.Message = "";
			if (CurrentSettings.UniqueInstance.ChangingSchools)
			{
				CurrentSettings.UniqueInstance.ChangingSchools = false;
				this.UpdateUI();
				return;
			}
			this.SelectSchool(CurrentSettings.UniqueInstance.CurrentProfileId, false);
		}

		private void PrepareSchoolData(string profileId)
		{
			this.Students.Clear();
		}

		/// <summary>
		/// Only the strings Info, Settings and Students navigate; any other value does nothing.
		/// </summary>
		private async Task SelectMenuItem(string type)
		{
			if (type == "Info")
			{
				await base.ShowDetailPage<InfoMenuVM>(null, null, true);
			}
			else if (type == "Settings")
			{
				await base.ShowDetailPage<SettingsVM>(null, null, true);
			}
			else if (type == "Students")
			{
				await base.ShowDetailPage<StudentListVM>(null, null, true);
			}
		}

		private bool CanSelectMenuItem()
		{
			return true;
		}

		/// <summary>
		/// Looks up the account by profile id; if none matches, nothing is fetched and only the
		/// message is refreshed. On success it either sets ChangingSchools and sends the
		/// ChangeSchool message (changingSchool true) or redraws the list directly.
		/// </summary>
		private async Task SelectSchool(string profileId, bool changingSchool = false)
		{


			SchoolAccount schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == profileId);
			bool schoolLoaded = false;

			PrepareMessage();

			if (schoolAccount != null)
			{
				UserDialogs.Instance.ShowLoading("Getting School Details");
				try
				{
					SchoolData schoolData = new SchoolData();
					CurrentSettings.UniqueInstance.CurrentConfig = await schoolData.GetSchool(schoolAccount.SchoolId);
					CurrentSettings.UniqueInstance.CurrentProfileId = profileId;
					// The profile id, school list and config are stored before the student list is
					// requested. If StudentList then throws, the new school stays stored while
					// schoolLoaded stays false and the list is not redrawn.
					secureStorage.Store("CurrentProfileId", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentProfileId));
					secureStorage.Store("Schools", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.Schools));
					secureStorage.Store("CurrentConfig", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentConfig));
					CurrentSettings.UniqueInstance.Students = await schoolData.StudentList(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, profileId, schoolAccount.AuthKey);
					schoolLoaded = true;


				}
				catch (Exception ex)
				{

					UserDialogs.Instance.Alert(string.Format("Cannot change school.\n Error : {0}", ex.Message), "Error", "Ok");

				}
				finally
				{
					// Runs after both success and failure, so the loading indicator is always
					// taken down.
					UserDialogs.Instance.HideLoading();
				}
			}
			if(schoolLoaded)
			{
				if(changingSchool)
				{
					CurrentSettings.UniqueInstance.ChangingSchools = true;
					MessagingCenter.Send<BaseVM>(this, "ChangeSchool");
				}
				else
				{
					this.UpdateUI();
				}
			}

		}

		/// <summary>
		/// Rebuilds Students from CurrentSettings.Students rather than from the server, so callers
		/// must load the settings first; CurrentConfig must be non-null here.
		/// </summary>
		private void UpdateUI()
		{
			LogoImage = CurrentSettings.UniqueInstance.CurrentConfig.LogoUrl;
			(View as StudentListView).SetupButtons();
			this.Students.Clear();
			foreach (Student current in CurrentSettings.UniqueInstance.Students)
			{
				this.Students.Add(current);
			}
			if (this.ShowBarcode)
			{
				string cardNumber = this.Students[0].CardNumber;
				// The card number is copied to a local so the stream factory, which runs when the
				// image loads, encodes the student listed now. With no single student, the
				// previous barcode is kept as it was.
				this.BarcodeImageSource = ImageSource.FromStream(() => this.barcodeService.ConvertImageStream(cardNumber));
			}
			this.PrepareMessage();
			// The empty property name asks bindings to re-read every property, so HaveStudents,
			// ShowBarcode and the others refresh together.
			this.NotifyPropertyChanged("");
		}

		/// <summary>
		/// Only empties the bound student list.
		/// </summary>
		public void SetupSchool(string profileId)
		{
			this.PrepareSchoolData(profileId);
		}

		private bool CanSelectSchool()
		{
			return true;
		}

		/// <summary>
		/// Opens the detail page for the selected student, then clears the selection so the list
		/// shows nothing selected.
		/// </summary>
		private async Task SelectSearchItem()
		{
			if (this.SelectedItem != null)
			{
				await this.DoSelectSearchItem(this.SelectedItem);
				this.SelectedItem = null;
			}
		}

		public async Task DoSelectSearchItem(Student item)
		{
			await base.PushPage<StudentVM>(item, null, true);
		}

		private bool CanSelectSearchItem()
		{
			return true;
		}

		/// <summary>
		/// The modal is shown through BeginInvokeOnMainThread without awaiting, so AddItem returns
		/// before the page appears. studentAddPage must stay set until one of the handlers below
		/// clears it.
		/// </summary>
		private async Task AddItem()
		{
			this.SetupStudentAddPage();
			Device.BeginInvokeOnMainThread(async delegate
			{
				await this.ShowDetailModalPage(this.studentAddPage, null, null, true, true);
			});
		}

		/// <summary>
		/// After a save, the whole school is fetched again so the new account appears; a cancel
		/// only closes and unsubscribes.
		/// </summary>
		private async void HandleStudentAddSaved(object sender, SaveEventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearStudentAddPage();
			this.SelectSchool(CurrentSettings.UniqueInstance.CurrentProfileId, false);
		}

		private async void HandleStudentAddCancelled(object sender, EventArgs e)
		{
			await this.CloseDetailModalPage();
			this.ClearStudentAddPage();
		}

		/// <summary>
		/// Subscribes both handlers on the page's view model. ClearStudentAddPage must unsubscribe
		/// the same pair from the same instance before the reference is dropped.
		/// </summary>
		private void SetupStudentAddPage()
		{
			this.studentAddPage = base.CreatePage<StudentAddVM>();
			(this.studentAddPage.BindingContext as BaseEditItemVM).DataSaved += this.HandleStudentAddSaved;
			(this.studentAddPage.BindingContext as BaseEditItemVM).DataCancelled += this.HandleStudentAddCancelled;
		}

		private void ClearStudentAddPage()
		{
			(this.studentAddPage.BindingContext as BaseEditItemVM).DataSaved -= this.HandleStudentAddSaved;
			(this.studentAddPage.BindingContext as BaseEditItemVM).DataCancelled -= this.HandleStudentAddCancelled;
			this.studentAddPage = null;
		}

		/// <summary>
		/// Sets a hint only when there is no school or no students; when both exist, Message keeps
		/// whatever it already held.
		/// </summary>
		private void PrepareMessage()
		{
			if (!this.HaveSchool)
			{
				this.Message = "You must register a school before you can add any accounts. Press the Settings button below, then press the Add School button.";
				return;
			}
			if (this.HaveNoStudents)
			{
				this.Message = "No accounts have been added to this school yet. Press the Add Account button above.";
			}
		}

		/// <summary>
		/// Returns without effect for a null item and shows an error when no service URL is known.
		/// It does nothing when the current profile has no matching account. A successful
		/// unregister removes the item from the bound Students only, leaving
		/// CurrentSettings.Students unchanged.
		/// </summary>
		public async Task DeleteStudent(Student deleteItem)
		{
			if (deleteItem == null)
			{
				return;
			}
			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}
			SchoolAccount schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			if (schoolAccount != null)
			{
				UserDialogs.Instance.ShowLoading("Deleting Account");
				try
				{
					SchoolData schoolData = new SchoolData();
					await schoolData.UnregisterStudent(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, schoolAccount.AuthKey, deleteItem.AccountId);
					this.Students.Remove(deleteItem);
					this.NotifyPropertyChanged("");
				}
				catch (Exception ex)
				{
					UserDialogs.Instance.Alert("Could not register account.\nError : " + ex.Message, "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}
	}
}
