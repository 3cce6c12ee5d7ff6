/*
 * Logs an existing user into a school and saves the resulting account on the device. LoadData
 * starts a fresh, defaulted SchoolLogin. Save validates it and sends the login code and password
 * to the school service. A response code of "0" counts as success: the account is built from the
 * response, added to the shared settings and made current. The profile id, school list and config
 * are then written to secure storage before DataSaved is raised. Any failure shows an alert and
 * raises nothing, so the modal stays open.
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
    public class SchoolAddLoginVM : BaseEditItemVM
    {
        /// <summary>
        /// Injected through the constructor; used only after a successful login to persist the
        /// shared settings.
        /// </summary>
        private ISecureStorage secureStorage;
        private IByteSerializer serializer;

        public SchoolLogin Item { get; set; }

        public SchoolAddLoginVM(ISecureStorage secureStorage, IByteSerializer serializer)
			:base()
		{
            this.secureStorage = secureStorage;
            this.serializer = serializer;
		}

        public override async Task LoadData (object parameter, Action<object> callback)
		{
			await base.LoadData (parameter, callback);
            Item = new SchoolLogin();
            Item.DefaultData();
			NotifyPropertyChanged ();
		}

		public override async Task Save ()
		{
            Item.Validate();
            // Invalid input stops here, before any network call, and the alert lists each error on
            // its own line.
            if (!Item.IsValid)
            {
                var msg = "Cannot save because of errors:" + Environment.NewLine + string.Join(Environment.NewLine, Item.ErrorList);
                await UserDialogs.Instance.AlertAsync(msg, "Error");
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading("Logging In");
                SchoolData dal = new SchoolData();
                var registerResult = await dal.LoginSchool(Item.School.Config.ServiceUrl, Item.School.Config.SiteId, Item.LoginCode, Item.Password);
                NotifyPropertyChanged();
                // Hidden before the response code is checked, so the spinner is gone before the
                // welcome alert; the catch hides it again for exceptions thrown by LoginSchool
                // itself.
                UserDialogs.Instance.HideLoading();
                // Any code other than "0" is a failure; it is thrown so that the catch shows the
                // server's message in the usual error alert.
                if (registerResult.ResponseCode != "0")
                {
                    throw new Exception(registerResult.ResponseMessage);
                }
                // With FirstName "Ann" and an empty LastName, the joined "Ann " trims to "Hello
                // Ann.".
                UserDialogs.Instance.Alert(string.Format("Hello {0}.", (registerResult.FirstName + " " + registerResult.LastName).Trim()), "Welcome", "Ok");
                SchoolAccount account = new SchoolAccount()
                {
                    ProfileId = registerResult.ProfileId,
                    AuthKey = registerResult.AuthKey,
                    SchoolId = Item.School.Config.SiteId,
                    SchoolName = Item.School.Config.Name,
                    Name = (registerResult.FirstName.TrimEnd() + " " + registerResult.LastName.TrimStart()).Trim(),
                    Email = registerResult.Email,
                    Mobile = registerResult.Mobile,
                    IconUrl = Item.School.Config.IconUrl
                };
                CurrentSettings.UniqueInstance.AddSchool(account);
                CurrentSettings.UniqueInstance.SetCurrentSchool(account.ProfileId, Item.School.Config);
                // Stored after AddSchool and SetCurrentSchool, and read back from CurrentSettings,
                // so the persisted values are whatever those calls left in the shared settings.
                secureStorage.Store("CurrentProfileId", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentProfileId));
                secureStorage.Store("Schools", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.Schools));
                secureStorage.Store("CurrentConfig", serializer.SerializeToBytes(CurrentSettings.UniqueInstance.CurrentConfig));
                // Raised last, only after everything has been stored.
                OnDataSaved(Item);
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Could not log in.\nError : " +  e.Message, "Error", "Ok");
            }
		}

		public override async Task Cancel ()
		{
			OnDataCancelled ();
		}
    }
}
