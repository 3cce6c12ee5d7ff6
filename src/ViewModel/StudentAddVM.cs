/*
 * Collects registration details for a new student account and sends them to the school service.
 * LoadData edits the RegisterStudent passed in, or a new defaulted one when no parameter is given.
 * Save validates the form, checks the connection settings and the saved school account, and then
 * registers the student. On success it shows the returned name and raises the saved event with the
 * form item. Cancel only raises the cancelled event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalroVel.Models;

namespace ZalroVel.ViewModel
{
    public class StudentAddVM : BaseEditItemVM
    {
        public RegisterStudent Item { get; set; }

        public StudentAddVM()
            : base()
        {
        }

        public override async Task LoadData(object parameter, Action<object> callback)
        {
            await base.LoadData(parameter, callback);

            if (parameter != null)
            {
                // A non-null parameter is cast directly, so it must be a RegisterStudent.
                Item = (RegisterStudent)parameter;
            }
            else
            {
                Item = new RegisterStudent();
                Item.DefaultData();
            }

            NotifyPropertyChanged("");
        }

        public override async Task Save()
        {
            Item.Validate();

            if (!Item.IsValid)
            {
                // Lists every validation error on its own line under one heading, and nothing is
                // sent to the service.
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
				UserDialogs.Instance.ShowLoading ("Adding Account");
				try
				{
					SchoolData rest = new SchoolData ();
					var newStudent = await rest.NewStudent(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, Item.FirstName, Item.LastName, Item.StudentNumber, Item.BirthDate, Item.AccountNum, Item.SecurityCode);
					NotifyPropertyChanged ("");
					// Trimming the joined name removes the space left over when one of the two
					// name parts is empty.
					UserDialogs.Instance.Alert (string.Format ("{0} is now added", (newStudent.FirstName + " " + newStudent.LastName).Trim()), "Welcome", "Ok");
					// The saved event carries the form item, not the student the service returned.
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
