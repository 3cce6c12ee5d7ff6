/*
 * Shows the current student's prohibited items grouped by group name. LoadData fetches every item
 * from the school service into ProhibitedItems. PrepareGroupedData then keeps only those flagged
 * Prohibited and groups them into ProhibitedItemsGrouped, which the view binds to. EditItemCmd
 * opens a modal page built on ProhibitedItemsEditVM for the student's account. Saving there runs
 * the same fetch-and-group sequence before the page closes, while cancelling just closes it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalroVel.Models;
using XLabs;
using System.Collections.ObjectModel;
using ZalroVel.Services;
using Acr.UserDialogs;

namespace ZalroVel.ViewModel
{
   public class ProhibitedItemsVM : BaseVM
   {
      private ProhibitedItemData selectedItem;
      /// <summary>
      /// Only items with Prohibited set end up here; the full fetched list lives in
      /// ProhibitedItems.
      /// </summary>
      private ObservableCollection<Grouping<string, ProhibitedItemData>> prohibitedItemsGrouped;
      Page editPage;

      public RelayCommand EditItemCmd
      {
         get;
         set;
      }

      public ObservableCollection<ProhibitedItemData> ProhibitedItems
      {
         get;
         set;
      }

      public ProhibitedItemData SelectedItem
      {
         get
         {
            return selectedItem;
         }
         set
         {
            selectedItem = value;
            this.NotifyPropertyChanged ( "SelectedItem" );
         }
      }

      /// <summary>
      /// Based on the grouped list, not the fetched one: if items are loaded but none is flagged
      /// Prohibited, this still reports none.
      /// </summary>
      public bool HaveProhibitedItems
      {
         get
         {
            return ProhibitedItemsGrouped != null && ProhibitedItemsGrouped.Count > 0;
         }
      }

      public bool HaveNoProhibitedItems
      {
         get
         {
            return !HaveProhibitedItems;
         }
      }

      public ObservableCollection<Grouping<string, ProhibitedItemData>> ProhibitedItemsGrouped
      {
         get
         {
            return prohibitedItemsGrouped;
         }
         set
         {
            prohibitedItemsGrouped = value;
            // An empty name refreshes every binding, which also re-reads HaveProhibitedItems and
            // HaveNoProhibitedItems, as they raise no notifications of their own.
            this.NotifyPropertyChanged ( "" );
         }
      }

      public ProhibitedItemsVM ()
      {
         EditItemCmd = new RelayCommand ( async () => await EditItem (),
             () => { return true; } );

         ProhibitedItems = new ObservableCollection<ProhibitedItemData> ();
      }

      public override async Task LoadData ( object parameter, Action<object> callback )
      {
         await base.LoadData ( parameter, callback );
         // Grouping must follow the fetch because it reads ProhibitedItems; if the fetch fails or
         // is skipped, the previous items are grouped again.
         await PrepareData ();
         PrepareGroupedData ();
      }

      async Task PrepareData ()
      {
         if ( CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl ) )
         {
            UserDialogs.Instance.Alert ( "Cannot determine how to connect to the school", "Error", "Ok" );
            return;
         }

         SchoolAccount account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault ( x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId );
         if ( account != null )
         {
            UserDialogs.Instance.ShowLoading ( "Getting Prohibited Items" );
            try
            {
               SchoolData schoolData = new SchoolData ();
               var prohibitedItemData = await schoolData.ProhibitedItems ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId );
               ProhibitedItems.Clear ();
               foreach ( ProhibitedItemData item in prohibitedItemData )
               {
                  ProhibitedItems.Add ( item );
               }

               this.NotifyPropertyChanged ( "" );
            }
            catch ( Exception ex )
            {
               UserDialogs.Instance.Alert ( "Could not get prohibited items.\nError : " + ex.Message, "Error", "Ok" );
            }
            finally
            {
               UserDialogs.Instance.HideLoading ();
            }
         }
      }

      void PrepareGroupedData ()
      {
         // Take item A (group Snacks, prohibited), item B (Snacks, not prohibited) and item C
         // (Drinks, prohibited). This yields two groups, Snacks with A and Drinks with C, in the
         // order their groups first appear.
         var results = ProhibitedItems.Where ( x => x.Prohibited ).GroupBy ( searchResult => searchResult.GroupName )
         .Select ( resultGroup => new Grouping<string, ProhibitedItemData> ( resultGroup.Key, resultGroup ) );

         ProhibitedItemsGrouped = new ObservableCollection<Grouping<string, ProhibitedItemData>> ( results );

         this.NotifyPropertyChanged ( "" );
      }

      async Task EditItem ()
      {
         SetupEditPage ();

         // The edit page receives the student's account id as its parameter rather than an item.
         await ShowDetailModalPage ( editPage, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, null, true, true );
      }

      async void HandleEditSaved ( object sender, SaveEventArgs e )
      {
         // The list is reloaded from the service rather than patched, so the grouped view reflects
         // what was saved; the modal closes only after the reload.
         await PrepareData ();
         PrepareGroupedData ();
         this.NotifyPropertyChanged ( "" );

         await CloseDetailModalPage ();
         ClearEditPage ();
      }

      async void HandleEditCancelled ( object sender, EventArgs e )
      {
         await CloseDetailModalPage ();
         ClearEditPage ();
      }

      void SetupEditPage ()
      {
         editPage = CreatePage<ProhibitedItemsEditVM> ();
         ( editPage.BindingContext as BaseEditItemVM ).DataSaved += HandleEditSaved;
         ( editPage.BindingContext as BaseEditItemVM ).DataCancelled += HandleEditCancelled;
      }

      /// <summary>
      /// Needs editPage still set by SetupEditPage. Each open subscribes once, and this detaches
      /// those handlers before dropping the page.
      /// </summary>
      void ClearEditPage ()
      {
         ( editPage.BindingContext as BaseEditItemVM ).DataSaved -= HandleEditSaved;
         ( editPage.BindingContext as BaseEditItemVM ).DataCancelled -= HandleEditCancelled;
         editPage = null;
      }
   }
}
