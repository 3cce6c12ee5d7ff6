/*
 * Drives the list of messages for the current student. LoadData fetches them from the school
 * service into Messages. Adding or editing opens a modal page built on MessageEditVM, whose
 * DataSaved and DataCancelled events are hooked to this view model while the page is open and
 * unhooked when it closes. DeleteMessage removes a message on the service and then from the list.
 * The open edit page is held in messagePage, so SetupMessagePage must run before ClearMessagePage,
 * which relies on the field being set.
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

namespace ZalroVel.ViewModel
{
   public class MessagesVM : BaseVM
   {
      private MessageData selectedItem;
      /// <summary>
      /// Set by SetupMessagePage and cleared by ClearMessagePage, so the handlers unsubscribe from
      /// the same page they were attached to.
      /// </summary>
      Page messagePage;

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

      public ObservableCollection<MessageData> Messages
      {
         get;
         set;
      }

      public MessageData SelectedItem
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

      public MessagesVM ()
      {
         AddItemCmd = new RelayCommand ( async () => await AddItem (),
             () => { return true; } );

         Messages = new ObservableCollection<MessageData> ();
      }

      public override async Task LoadData ( object parameter, Action<object> callback )
      {
         await base.LoadData ( parameter, callback );
         await PrepareData ();
      }

      async Task AddItem ()
      {
         // A fresh MessageData goes through the same path as an edit; MessageEditVM and
         // HandleMessageSaved tell the two apart by its DataStatus.
         MessageData message = new MessageData ();
         message.DefaultData ();
         message.AccountId = CurrentSettings.UniqueInstance.CurrentStudent.AccountId;
         await EditItem ( message );
      }

      async Task EditItem ( MessageData message )
      {
         SetupMessagePage ();
         message.AccountId = CurrentSettings.UniqueInstance.CurrentStudent.AccountId;

         // The modal page is shown through the main-thread dispatcher, so EditItem returns once it
         // is queued, before the page appears.
         Device.BeginInvokeOnMainThread ( async () => await ShowDetailModalPage ( messagePage, message, null, true, true ) );
      }

      async void HandleMessageSaved ( object sender, SaveEventArgs e )
      {
         if ( e != null && e.Item != null )
         {
            MessageData message = (MessageData) e.Item;

            // Only new messages are inserted, at the top. Marking them Unchanged afterwards means
            // a later edit of the same message takes MessageEditVM's replace path. Edited messages
            // are not inserted again.
            if ( message.DataStatus == InstanceStatus.New )
            {
               Messages.Insert ( 0, message );
               message.DataStatus = InstanceStatus.Unchanged;
            }
            this.NotifyPropertyChanged ( "" );
         }

         // The modal closes and the handlers are detached on every save event, including one that
         // carries no item.
         await CloseDetailModalPage ();
         ClearMessagePage ();
      }

      async void HandleMessageCancelled ( object sender, EventArgs e )
      {
         await CloseDetailModalPage ();
         ClearMessagePage ();
      }

      void SetupMessagePage ()
      {
         messagePage = CreatePage<MessageEditVM> ();
         ( messagePage.BindingContext as BaseEditItemVM ).DataSaved += HandleMessageSaved;
         ( messagePage.BindingContext as BaseEditItemVM ).DataCancelled += HandleMessageCancelled;
      }

      void ClearMessagePage ()
      {
         ( messagePage.BindingContext as BaseEditItemVM ).DataSaved -= HandleMessageSaved;
         ( messagePage.BindingContext as BaseEditItemVM ).DataCancelled -= HandleMessageCancelled;
         messagePage = null;
      }

      public async Task DeleteMessage ( MessageData deleteItem )
      {
         if ( deleteItem == null )
         {
            return;
         }

         // Deleting needs the current school's service address, and the account matching the
         // current profile for its auth key. Without a matching account nothing happens.
         if ( CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl ) )
         {
            UserDialogs.Instance.Alert ( "Cannot determine how to connect to the school", "Error", "Ok" );
            return;
         }

         SchoolAccount account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault ( x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId );
         if ( account != null )
         {
            UserDialogs.Instance.ShowLoading ( "Deleting Message" );
            try
            {
               SchoolData schoolData = new SchoolData ();
               await schoolData.RemoveMessage ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId, deleteItem.MessageId );
               // The local list changes only after the service call returns; if it throws, the
               // message stays listed and an alert shows the error.
               Messages.Remove ( deleteItem );

               this.NotifyPropertyChanged ( "" );
            }
            catch ( Exception ex )
            {
               UserDialogs.Instance.Alert ( "Could not delete message.\nError : " + ex.Message, "Error", "Ok" );
            }
            finally
            {
               UserDialogs.Instance.HideLoading ();
            }
         }
      }

      public async Task EditMessage ( MessageData editItem )
      {
         if ( editItem == null )
         {
            return;
         }

         await EditItem ( editItem );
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
            UserDialogs.Instance.ShowLoading ( "Getting Messages" );
            try
            {
               SchoolData schoolData = new SchoolData ();
               var messageData = await schoolData.Messages ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId );
               // The list is cleared only after the fetch succeeds, so a failed fetch keeps what
               // was shown before.
               Messages.Clear ();
               foreach ( MessageData message in messageData )
               {
                  Messages.Add ( message );
               }

               this.NotifyPropertyChanged ( "" );
            }
            catch ( Exception ex )
            {
               UserDialogs.Instance.Alert ( "Could not get messages.\nError : " + ex.Message, "Error", "Ok" );
            }
            finally
            {
               UserDialogs.Instance.HideLoading ();
            }
         }

         // Reached after the fetch and when no account matches, but not after the
         // missing-configuration alert, which returns first.
         this.NotifyPropertyChanged ( "" );
      }
   }
}
