/*
 * Opens either a login page or a registration page as a modal, both leading to an added school.
 * Each flow creates its page from its own edit view model and subscribes to that view model's
 * saved and cancelled events. When the modal closes, the flow removes those handlers and nulls the
 * page field. Setup and clear must therefore run in pairs for each flow. On save, this page is
 * also popped from the navigation stack and a "ChangeSchool" message is broadcast. On cancel, only
 * the modal closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZalroVel.Models;
using XLabs;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace ZalroVel.ViewModel
{
    public class SchoolAddIntroVM : BaseVM
    {
        /// <summary>
        /// Set by setup and nulled by clear; it is kept so the handlers can be detached from the
        /// same view model that they were attached to.
        /// </summary>
        private Page schoolAddLoginPage;
        private Page schoolAddRegisterPage;

        public RelayCommand LoginCmd { get; set; }
        public RelayCommand RegisterCmd { get; set; }

        public SchoolAddIntroVM()
		{
            LoginCmd = new RelayCommand(async () => { await Login(); }, () => { return true; });
            RegisterCmd = new RelayCommand(async () => { await Register(); }, () => { return true; });
        }

        private async Task Login()
        {
            SetupSchoolAddLoginPage();

            // Pushed through BeginInvokeOnMainThread so the modal is shown on the UI thread; Login
            // returns before the page appears.
            Device.BeginInvokeOnMainThread(async () => { await ShowDetailModalPage(schoolAddLoginPage, null, null); });            
        }

        private async void HandleSchoolAddLoginSaved(object sender, SaveEventArgs e)
        {
            // Order matters: the modal closes first, then the handlers are detached and the field
            // is nulled, and only then is this intro page popped.
            await CloseDetailModalPage();
            ClearSchoolAddLoginPage();

            // Pops this intro page, with animation, so the user lands on the page beneath it
            // rather than coming back to the login or register choice.
            await this.Navigation.PopAsync(true);
            // wait for the screen to update
            await Task.Delay(500);
            // Sent with this view model as a BaseVM sender, so only subscribers registered for
            // BaseVM and "ChangeSchool" receive it.
            MessagingCenter.Send<BaseVM>(this, "ChangeSchool");
        }

        private async void HandleSchoolAddLoginCancelled(object sender, EventArgs e)
        {
            // Cancelling leaves the intro page in place, so the user can choose login or register
            // again.
            await CloseDetailModalPage();
            ClearSchoolAddLoginPage();
        }

        private void SetupSchoolAddLoginPage()
        {
            // The as casts give null if the page's binding context is not a BaseEditItemVM, and
            // the subscription lines would then throw NullReferenceException.
            schoolAddLoginPage = this.CreatePage<SchoolAddLoginVM>();
            (schoolAddLoginPage.BindingContext as BaseEditItemVM).DataSaved += HandleSchoolAddLoginSaved;
            (schoolAddLoginPage.BindingContext as BaseEditItemVM).DataCancelled += HandleSchoolAddLoginCancelled;
        }

        /// <summary>
        /// Removes exactly the handlers that setup added. It must run while the field still holds
        /// the page, because the field is nulled at the end.
        /// </summary>
        private void ClearSchoolAddLoginPage()
        {
            (schoolAddLoginPage.BindingContext as BaseEditItemVM).DataSaved -= HandleSchoolAddLoginSaved;
            (schoolAddLoginPage.BindingContext as BaseEditItemVM).DataCancelled -= HandleSchoolAddLoginCancelled;
            schoolAddLoginPage = null;
        }

        private async Task Register()
        {
            // Mirrors the login flow, but keeps its own page field and handlers so the two modals
            // never share subscriptions.
            SetupSchoolAddRegisterPage();

            Device.BeginInvokeOnMainThread(async () => { await ShowDetailModalPage(schoolAddRegisterPage, null, null); });
        }

        private async void HandleSchoolAddRegisterSaved(object sender, SaveEventArgs e)
        {
            await CloseDetailModalPage();
            ClearSchoolAddRegisterPage();

            await this.Navigation.PopAsync(true);
            // wait for the screen to update
            await Task.Delay(500);
            // Same message as after login, so listeners cannot tell whether the school was added
            // by logging in or by registering.
            MessagingCenter.Send<BaseVM>(this, "ChangeSchool");
        }

        private async void HandleSchoolAddRegisterCancelled(object sender, EventArgs e)
        {
            await CloseDetailModalPage();
            ClearSchoolAddRegisterPage();
        }

        private void SetupSchoolAddRegisterPage()
        {
            schoolAddRegisterPage = this.CreatePage<SchoolAddRegisterVM>();
            (schoolAddRegisterPage.BindingContext as BaseEditItemVM).DataSaved += HandleSchoolAddRegisterSaved;
            (schoolAddRegisterPage.BindingContext as BaseEditItemVM).DataCancelled += HandleSchoolAddRegisterCancelled;
        }

        private void ClearSchoolAddRegisterPage()
        {
            (schoolAddRegisterPage.BindingContext as BaseEditItemVM).DataSaved -= HandleSchoolAddRegisterSaved;
            (schoolAddRegisterPage.BindingContext as BaseEditItemVM).DataCancelled -= HandleSchoolAddRegisterCancelled;
            schoolAddRegisterPage = null;
        }
    }
}
