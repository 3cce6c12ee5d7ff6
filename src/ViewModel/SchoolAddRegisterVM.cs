/*
 * Registers a new user with a school and saves the resulting account on the device. It follows the
 * same steps as the login screen: LoadData makes a fresh, defaulted SchoolRegister, and Save
 * validates it. Save then sends the email, password, names and mobile number to the school
 * service. Unlike login, Save first makes sure the chosen school has a service URL. On a "0"
 * response code the account is added, made current and persisted under the same storage keys
 * before DataSaved is raised. Any failure only shows an alert, so the modal stays open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs;
using Xamarin.Forms;
using ZalroVel.Models;
using XLabs.Serialization;

namespace ZalroVel.ViewModel
{
    public class SchoolAddRegisterVM : BaseEditItemVM
    {
        /// <summary>
        /// Injected through the constructor; used only after a successful registration to persist
        /// the shared settings.
        /// </summary>
        private ISecureStorage secureStorage;
        private IByteSerializer serializer;

        public SchoolRegister Item { get; set; }

        public SchoolAddRegisterVM(ISecureStorage secureStorage, IByteSerializer serializer)
			:base()
		{
            this.secureStorage = secureStorage;
            this.serializer = serializer;
        }

        public override async Task LoadData (object parameter, Action<object> callback)
		{
			await base.LoadData (parameter, callback);
            Item = new SchoolRegister();
            Item.DefaultData();
			NotifyPropertyChanged ();
		}

		public override async Task Save ()
		{
            Item.Validate();
            // Invalid input stops here, before any network call, and each error is listed on its
            // own line.
            if (!Item.IsValid)
            {
                var msg = "Cannot save because of errors:" + Environment.NewLine + string.Join(Environment.NewLine, Item.ErrorList);
                await UserDialogs.Instance.AlertAsync(msg, "Error");
                return;
            }

            // Checked before the loading indicator is shown, so a school without a service URL
            // only shows an alert and makes no request.
            if (Item.School.Config == null || string.IsNullOrWhiteSpace(Item.School.Config.ServiceUrl))
            {
                UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
                return;
            }

            // Shown before the try, so the finally below always hides it, whichever path is taken.
            UserDialogs.Instance.ShowLoading("Registering");
            try
            {
                SchoolData dal = new SchoolData();
                var registerResult = await dal.RegisterSchool(Item.School.Config.ServiceUrl, Item.School.Config.SiteId, Item.Email, Item.Password, Item.FirstName, Item.LastName, Item.Mobile);
                NotifyPropertyChanged();
                // Any code other than "0" is a failure; it is thrown so that the catch shows the
                // server's message.
                if (registerResult.ResponseCode != "0")
                {
                    throw new Exception(registerResult.ResponseMessage);
                }
                // The welcome text uses the names as typed, while the stored account name below
                // uses the names returned by the server.
                UserDialogs.Instance.Alert(string.Format("Thank you for registering {0}. Now you can add your accounts!", (Item.FirstName + " " + Item.LastName).Trim()), "Welcome", "Ok");
                SchoolAccount account = new SchoolAccount()
                {
                    ProfileId = registerResult.ProfileId,
                    AuthKey = registerResult.AuthKey,
                    SchoolId = Item.School.Config.SiteId,
                    SchoolName = Item.School.Config.Name,
                    Name = (registerResult.FirstName + " " + registerResult.LastName).Trim(),
                    Email = registerResult.Email,
                    Mobile = registerResult.Mobile,
                    IconUrl = Item.School.Config.IconUrl
                };
                CurrentSettings.UniqueInstance.AddSchool(account);
                CurrentSettings.UniqueInstance.SetCurrentSchool(account.ProfileId, Item.School.Config);
                // These are the same storage keys the login screen writes, so either flow
                // overwrites the previously stored profile, school list and config.
                secureStorage.Store("CurrentProfileId", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentProfileId));
                secureStorage.Store("Schools", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.Schools));
                secureStorage.Store("CurrentConfig", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentConfig));
                OnDataSaved(Item);
            }
            catch (Exception e)
            {
                // The alert is raised before the finally hides the loading indicator.
                UserDialogs.Instance.Alert("Could not register account.\nError : " +  e.Message, "Error", "Ok");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

		public override async Task Cancel ()
		{
			// Raises DataCancelled without touching Item or storage.
			OnDataCancelled ();
		}
    }
}
