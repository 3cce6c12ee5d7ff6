/*
 * Backs the settings screen: the version string, the list of registered school accounts, and
 * commands to view the log or add a school. SchoolAccounts is a name-sorted copy of the accounts
 * in the shared settings. It is rebuilt in the constructor and each time the view appears, so
 * changes made on the pages pushed from here show up on return. DeleteSchool unregisters an
 * account with its school and updates the shared settings. It then writes the updated profile id,
 * account list and configuration to secure storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalroVel.Models;
using XLabs;
using System.Collections.ObjectModel;
using ZalroVel.Services;
using Acr.UserDialogs;
using XLabs.Platform.Services;
using XLabs.Ioc;
using XLabs.Serialization;

namespace ZalroVel.ViewModel
{
   public class SettingsVM : BaseVM
   {
      SchoolAccount selectedItem;
      IInfoService infoService;
      ISecureStorage secureStorage;
      IByteSerializer serializer;

      public RelayCommand AddItemCmd
      {
         get;
         set;
      }

      public RelayCommand ViewLogCmd
      {
         get;
         set;
      }

      public string VersionNum
      {
         get;
         set;
      }

      public ObservableCollection<SchoolAccount> SchoolAccounts
      {
         get;
         set;
      }

      public SchoolAccount SelectedItem
      {
         get
         {
            return selectedItem;
         }
         set
         {
            selectedItem = value;
            this.NotifyPropertyChanged("SelectedItem");
         }
      }

      /// <summary>
      /// HaveSchools and HaveNoSchools raise no notifications of their own; they refresh through
      /// the empty-name notifications raised after list changes.
      /// </summary>
      public bool HaveSchools
      {
         get
         {
            return SchoolAccounts != null && SchoolAccounts.Count > 0;
         }
      }

      public bool HaveNoSchools
      {
         get
         {
            return !HaveSchools;
         }
      }

      public SettingsVM ( IInfoService infoService,
         ISecureStorage secureStorage, IByteSerializer serializer )
      {
         this.infoService = infoService;
         this.secureStorage = secureStorage;
         this.serializer = serializer;

         VersionNum = this.infoService.GetVersion ();

         SchoolAccounts = new ObservableCollection<SchoolAccount> ();
         LoadSchools ();

         ViewLogCmd = new RelayCommand ( async () => await ViewLog () ,
             () => { return true; } );

         AddItemCmd = new RelayCommand ( async () => await AddItem (),
             () => { return true; } );

         this.NotifyPropertyChanged ( "" );
      }

      public override void OnViewAppearing ()
      {
         base.OnViewAppearing ();
         LoadSchools ();
      }

      async Task ViewLog ()
      {
         var p = CreatePage<AuditVM> ();
         await PushPage ( p, null, null, true );
      }

      async Task AddItem ()
      {
         var p = CreatePage<SchoolAddIntroVM> ();
         await PushPage ( p, null, null, true );
      }

      void LoadSchools ()
      {
         SchoolAccounts.Clear ();

         // Ordering by SchoolName keeps the list alphabetical whatever order the accounts were
         // stored in.
         foreach ( var school in CurrentSettings.UniqueInstance.Schools.OrderBy ( x => x.SchoolName ) )
         {
            SchoolAccounts.Add ( school );
         }

         this.NotifyPropertyChanged ( "" );
      }

      public async Task DeleteSchool ( SchoolAccount deleteItem )
      {
         if ( deleteItem == null )
         {
            return;
         }

         try
         {
            SchoolData schoolData = new SchoolData ();
            // The shared account is matched on both SchoolId and ProfileId, so separate profiles
            // at the same school stay distinct.
            SchoolAccount deletingSchool = CurrentSettings.UniqueInstance.Schools.FirstOrDefault ( x => x.SchoolId == deleteItem.SchoolId && x.ProfileId == deleteItem.ProfileId );

            if ( deletingSchool == null )
            {
               UserDialogs.Instance.Alert ( "School unavailable to delete.", "Error", "Ok" );
               return;
            }

            // The service address is looked up from the school's id rather than taken from the
            // current config, since the deleted school need not be the current one.
            SchoolConfig schoolConfig = await schoolData.GetSchool ( deletingSchool.SchoolId );

            if ( string.IsNullOrWhiteSpace ( schoolConfig.ServiceUrl ) )
            {
               UserDialogs.Instance.Alert ( "Could not connect to the school. Try again later.", "Error", "Ok" );
               return;
            }

            UserDialogs.Instance.ShowLoading ( "Deleting School" );
            await schoolData.UnregisterSchool ( schoolConfig.ServiceUrl, deletingSchool.ProfileId, deletingSchool.AuthKey );

            // Local removal happens only after UnregisterSchool returns; if it throws, the account
            // remains in settings and storage.
            CurrentSettings.UniqueInstance.Schools.Remove ( deletingSchool );
            // The current school is reset. If any accounts remain, the first one in the shared
            // list becomes current and its config is fetched; with none left, the reset empty
            // values are what get stored.
            CurrentSettings.UniqueInstance.SetCurrentSchool ( string.Empty, new SchoolConfig () );

            if ( CurrentSettings.UniqueInstance.Schools.Count () > 0 )
            {
               CurrentSettings.UniqueInstance.CurrentProfileId = CurrentSettings.UniqueInstance.Schools.First ().ProfileId;
               CurrentSettings.UniqueInstance.CurrentConfig = await schoolData.GetSchool ( CurrentSettings.UniqueInstance.Schools.First ().SchoolId );
            }

            // All three keys are rewritten so storage matches the in-memory settings after the
            // removal.
            secureStorage.Store ( "CurrentProfileId", serializer.SerializeToBytes ( CurrentSettings.UniqueInstance.CurrentProfileId ) );
            secureStorage.Store ( "Schools", serializer.SerializeToBytes ( CurrentSettings.UniqueInstance.Schools ) );
            secureStorage.Store ( "CurrentConfig", serializer.SerializeToBytes ( CurrentSettings.UniqueInstance.CurrentConfig ) );

            SchoolAccounts.Remove ( deleteItem );
            this.NotifyPropertyChanged ( "" );
         }
         catch ( Exception ex )
         {
            UserDialogs.Instance.Alert ( "Could not delete school.\nError : " + ex.Message, "Error", "Ok" );
         }
         finally
         {
            UserDialogs.Instance.HideLoading ();
         }
      }
   }
}
