/*
 * Starts the app by registering every view with its view model, setting up logging, restoring
 * saved schools, profile id and school config from secure storage into the shared CurrentSettings
 * singleton, and then building the main page. ReloadMainPage wraps a student list page in a
 * navigation page and points the navigation service at it. A "ChangeSchool" message from any
 * BaseVM rebuilds that page on the main thread. RegisterViews must run before the first
 * ReloadMainPage, because creating the page needs the StudentListVM mapping.
 */
using System;
using System.Collections.Generic;
using ZalroVel.Models;
using ZalroVel.Services;
using ZalroVel.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using XLabs.Platform.Services;
using XLabs.Serialization;

namespace ZalroVel
{
	public partial class App : Application
	{
		
		public App ()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Maps each view type to its view model type so ViewFactory.CreatePage can build a page
		/// from a view model type alone.
		/// </summary>
		private void RegisterViews()
		{
			ViewFactory.Register<RootView,RootVM>();
			ViewFactory.Register<MainMenuView,MainMenuVM>();
			ViewFactory.Register<TestView,TestVM>();
			ViewFactory.Register<StudentListView,StudentListVM>();
			ViewFactory.Register<StudentView,StudentVM>();
			ViewFactory.Register<InfoMenuView,InfoMenuVM>();
			ViewFactory.Register<InfoView,InfoVM>();
			ViewFactory.Register<SettingsView,SettingsVM>();
			ViewFactory.Register<AuditView,AuditVM>();
			ViewFactory.Register<MessagesView,MessagesVM>();
			ViewFactory.Register<MessageEditView,MessageEditVM>();						
			ViewFactory.Register<ProhibitedItemsView,ProhibitedItemsVM>();			
			ViewFactory.Register<ProhibitedItemsEditView,ProhibitedItemsEditVM>();			
			ViewFactory.Register<TransactionsView,TransactionsVM>();
			ViewFactory.Register<OrderItemsView,OrderItemsVM>();
			ViewFactory.Register<NewOrdersView,NewOrdersVM>();
			ViewFactory.Register<OldOrdersView,OldOrdersVM>();
			ViewFactory.Register<OrderCalendarView,OrderCalendarVM>();			
			ViewFactory.Register<MenuTypesView,MenuTypesVM>();			
			ViewFactory.Register<TransferView,TransferVM>();
			ViewFactory.Register<LowBalanceNotificationView,LowBalanceNotificationVM>();
			ViewFactory.Register<TopupOneOffView,TopupOneOffVM>();
			ViewFactory.Register<TopupAutoView,TopupAutoVM>();
			ViewFactory.Register<TopupBPayView,TopupBPayVM>();			
			ViewFactory.Register<StudentAddView, StudentAddVM>();
			ViewFactory.Register<SchoolAddIntroView,SchoolAddIntroVM>();
			ViewFactory.Register<SchoolAddLoginView,SchoolAddLoginVM>();
			ViewFactory.Register<SchoolAddRegisterView,SchoolAddRegisterVM>();
			ViewFactory.Register<SchoolSearchPickerView, SchoolSearchPickerVM>();
			ViewFactory.Register<BaseListInfoPickerView, BaseListInfoPickerVM>();
			ViewFactory.Register<BaseDatePickerView, BaseDatePickerVM>();
			ViewFactory.Register<BaseListPickerView, BaseListPickerVM>();
		}

		protected override void OnStart ()
		{
			RegisterViews();

			var log = Resolver.Resolve<ILoggingService>();
			log.InitLog();
			log.LogMessage("Application started");

			// A failure here is only logged and startup goes on. If deserializing Schools throws,
			// the list stays cleared and the profile id and config steps are skipped, so they keep
			// their earlier values.
			try 
            { 
				var storage = Resolver.Resolve<ISecureStorage>();
				var serializer = Resolver.Resolve<IByteSerializer>();
				// check is first installation and clear out existing storage
				var infoService = Resolver.Resolve<IInfoService>();
				// Deleting the three keys on first run makes the Contains checks below fail, so
				// the defaults set before each check are used.
				if (infoService.IsFirstRun())
				{
					storage.Delete("Schools");
					storage.Delete("CurrentProfileId");
					storage.Delete("CurrentConfig");	
				}

				// Clearing first leaves an empty list when no stored list exists.
				CurrentSettings.UniqueInstance.Schools.Clear();

				if (storage.Contains("Schools"))
				{
					var bytesSchools = storage.Retrieve("Schools");
					CurrentSettings.UniqueInstance.Schools = serializer.Deserialize<List<SchoolAccount>>(bytesSchools);	
				}

				// An empty profile id is the default when none is stored.
				CurrentSettings.UniqueInstance.CurrentProfileId = string.Empty;

				if (storage.Contains("CurrentProfileId"))
				{
					var bytesCurrentProfileId = storage.Retrieve("CurrentProfileId");
					CurrentSettings.UniqueInstance.CurrentProfileId = serializer.Deserialize<string>(bytesCurrentProfileId);	
				}

				// A new SchoolConfig is the default when none is stored.
				CurrentSettings.UniqueInstance.CurrentConfig = new SchoolConfig();

				if (storage.Contains("CurrentConfig"))
				{
					var bytesCurrentConfig = storage.Retrieve("CurrentConfig");
					CurrentSettings.UniqueInstance.CurrentConfig = serializer.Deserialize<SchoolConfig>(bytesCurrentConfig);	
				}
			} 
			catch (Exception ex)
			{
				log.LogMessage(ex);
			}

			ReloadMainPage();

			// Only runs after the first page load. The rebuild is posted to the main thread
			// because it replaces MainPage.
			MessagingCenter.Subscribe<BaseVM>(this, "ChangeSchool", (sender) => {
				Device.BeginInvokeOnMainThread(() =>
					{
						ReloadMainPage();
					});
			}); 
		}

		/// <summary>
		/// Replaces the whole navigation stack with a fresh student list page, then loads its data.
		/// Colours are set from the current config before the page and bar colour are built.
		/// </summary>
		public void ReloadMainPage()
		{
			var currSettings = CurrentSettings.UniqueInstance;
			currSettings.SetColoursForCurrentConfig();
	
			var page = (Page)ViewFactory.CreatePage<StudentListVM, Page>();
			(page.BindingContext as BaseVM).View = page;

			var navPage = new SRNavigationPage(page);
			navPage.BarBackgroundColor = GlobalHelper.NavBarColour;
			MainPage = navPage;

			// Registered again on each reload so navigation uses the new page's stack rather than
			// the replaced one.
			Resolver.Resolve<IDependencyContainer>().Register<INavigationService>(t => new XLabs.Forms.Services.NavigationService(navPage.Navigation));

			(page.BindingContext as StudentListVM).LoadData(null,null);
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
