/*
 * Base view model that drives page navigation. Each push helper builds or takes a page, gives the
 * page's view model the page and a parameter through LoadData, and waits for that load before
 * showing the page. On phones, pages go onto this view model's own navigation stack. On other
 * idioms they go to the detail side of the shared master-detail page, and ShowDetailPage replaces
 * that detail outright. DrillingDown is raised by most push helpers and cleared whenever the view
 * appears again. Several helpers log failures through the resolved logging service and rethrow
 * them; PopPage logs and swallows.
 */
using System;
using System.Threading.Tasks;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using ZalroVel.Services;
using XLabs.Ioc;

namespace ZalroVel
{
    public class BaseVM : XLabs.Forms.Mvvm.ViewModel
    {
        /// <summary>
        /// The navigating view model sets this to the page bound to this view model, before
        /// LoadData runs, so LoadData can already reach its page.
        /// </summary>
        public object View { get; set; }
        /// <summary>
        /// True from the start of a push until this view appears again; ShowDetailPage and
        /// CloseDetailModalPage leave it unchanged.
        /// </summary>
        public bool DrillingDown { get; set; }

        public BaseVM()
        {
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // Cleared every time the view appears, including the first time and on return after a
            // pushed page is popped.
            DrillingDown = false;
        }

        public Page CreatePage<TViewModel>()
        {
            // The factory maps the view model type to its view; the cast throws if that view is
            // not a Page.
            return (Page)ViewFactory.CreatePage(typeof(TViewModel));
        }

        public async Task PushPage(Page page, object parameter, Action<object> callback = null, bool animate = true)
        {
            // Raised before loading, so it already holds while the pushed page's data loads.
            DrillingDown = true;
            if (page.BindingContext is BaseVM)
            {
                (page.BindingContext as BaseVM).View = page;
                await (page.BindingContext as BaseVM).LoadData(parameter, callback);
            }

            // The push waits for LoadData, so a slow load delays navigation and a load that throws
            // stops it.
            await Navigation.PushAsync(page, animate);
        }

        /// <summary>
        /// Same steps as the overload above, except the page is first built from the view model
        /// type through ViewFactory.
        /// </summary>
        public async Task PushPage<TViewModel>(object parameter, Action<object> callback = null, bool animate = true) where TViewModel : class
        {
            DrillingDown = true;
            var page = (Page)ViewFactory.CreatePage(typeof(TViewModel));
            if (page.BindingContext is BaseVM)
            {
                (page.BindingContext as BaseVM).View = page;
                await (page.BindingContext as BaseVM).LoadData(parameter, callback);
            }

            await Navigation.PushAsync(page, animate);
        }
        public async Task PopPage(bool animate = true)
        {
            try
            {
                await Navigation.PopAsync(animate);
            }
            catch (Exception ex)
            {
                // Failures are logged but not rethrown, so callers cannot tell whether the pop
                // happened.
                Resolver.Resolve<ILoggingService>().LogMessage(ex);
            }
        }

        public async Task PushDetailPage<TViewModel>(object parameter, Action<object> callback = null, bool animate = true) where TViewModel : class
        {
            DrillingDown = true;
            try
            {
                var page = (Page)ViewFactory.CreatePage(typeof(TViewModel));
                if (page.BindingContext is BaseVM)
                {
                    (page.BindingContext as BaseVM).View = page;
                    await (page.BindingContext as BaseVM).LoadData(parameter, callback);
                }
                // Phones push onto this view model's own stack; other idioms push inside the
                // master-detail page's current detail.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    await Navigation.PushAsync(page, animate);
                }
                else
                {
                    await NavigationHelper.MasterDetailPage.Detail.Navigation.PushAsync(page);
                }
            }
            catch (Exception ex)
            {
                Resolver.Resolve<ILoggingService>().LogMessage(ex);
                throw;
            }
        }

        public async Task ShowDetailPage<TViewModel>(object parameter, Action<object> callback = null, bool animate = true) where TViewModel : class
        {
            try
            {
                var page = (Page)ViewFactory.CreatePage(typeof(TViewModel));
                if (page.BindingContext is BaseVM)
                {
                    (page.BindingContext as BaseVM).View = page;
                   await (page.BindingContext as BaseVM).LoadData(parameter, callback);
                }

                if (Device.Idiom == TargetIdiom.Phone)
                {
                    await Navigation.PushAsync(page, animate);
                }
                else
                {
                    // The old detail is popped to its root, and its root view model is told to
                    // unsubscribe from messages before the detail is swapped out.
                    await Unsubscribe(NavigationHelper.MasterDetailPage.Detail);
                    // The new detail is a fresh navigation stack rooted at the page, coloured with
                    // the app's nav bar colour.
                    NavigationHelper.MasterDetailPage.Detail = new SRNavigationPage(page);
                    ((SRNavigationPage)NavigationHelper.MasterDetailPage.Detail).BarBackgroundColor = GlobalHelper.NavBarColour;
                }
            }
            catch (Exception ex)
            {
                Resolver.Resolve<ILoggingService>().LogMessage(ex);
                throw;
            }
        }

        private async Task Unsubscribe(Page page)
        {
            // A detail that was never set needs no cleanup.
            if (page == null)
                return;

            Page currentPage = page;

            if (page is SRNavigationPage)
            {
                // After popping without animation, CurrentPage is the root, so only the root
                // page's view model is unsubscribed.
                await ((SRNavigationPage)page).PopToRootAsync(false);
                currentPage = ((SRNavigationPage)page).CurrentPage;
            }

            IUnsubscribeMessages unsub = currentPage.BindingContext as IUnsubscribeMessages;
            if (unsub != null)
            {
                unsub.UnsubscribeMessages();
            }
        }

        public async Task ShowDetailModalPage(Page page, object parameter, Action<object> callback = null, bool isNavPage = false, bool animate = true)
        {
            DrillingDown = true;
            if (page.BindingContext is BaseVM)
            {
                (page.BindingContext as BaseVM).View = page;
                await (page.BindingContext as BaseVM).LoadData(parameter, callback);
            }
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // With isNavPage the page is wrapped in a navigation page, giving the modal its
                // own bar and stack; otherwise it is shown as is.
                Page modalPage = isNavPage ? new SRNavigationPage(page) { BarBackgroundColor = GlobalHelper.NavBarColour } : page;
                await Navigation.PushModalAsync(modalPage, animate);
            }
            else
            {
                Page modalPage = isNavPage ? new SRNavigationPage(page) { BarBackgroundColor = GlobalHelper.NavBarColour } : page;
                await NavigationHelper.MasterDetailPage.Detail.Navigation.PushModalAsync(modalPage);
            }
        }

        public async Task ShowDetailModalPage<TViewModel>(object parameter, Action<object> callback = null, bool isNavPage = false) where TViewModel : class
        {
            try
            {
                var page = (Page)ViewFactory.CreatePage(typeof(TViewModel));
                // animate is not forwarded, so the page overload uses its default of true.
                await ShowDetailModalPage(page, parameter, callback,isNavPage);
            }
            catch (Exception ex)
            {
                Resolver.Resolve<ILoggingService>().LogMessage(ex);
                throw;
            }
        }

        public async Task ShowDetailModalPage(string typeName, object parameter, Action<object> callback = null, bool isNavPage = false)
        {
            try
            {
                // Type.GetType returns null for a name it cannot resolve, and that null goes to
                // the factory; any exception raised here is logged and rethrown.
                var page = (Page)ViewFactory.CreatePage(Type.GetType(typeName));
                await ShowDetailModalPage(page, parameter, callback,isNavPage);
            }
            catch (Exception ex)
            {
                Resolver.Resolve<ILoggingService>().LogMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// Override to fill the view model from the navigation parameter before its page is shown.
        /// The callback is passed through untouched for overrides to use, and the base does
        /// nothing, so pages without an override still navigate.
        /// </summary>
        public virtual async Task LoadData(object parameter, Action<object> callback = null)
        {
        }

        public async Task CloseDetailModalPage()
        {
            try
            {
                // Must mirror where ShowDetailModalPage pushed: phones pop from this view model's
                // modal stack, other idioms from the detail's.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await NavigationHelper.MasterDetailPage.Detail.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
