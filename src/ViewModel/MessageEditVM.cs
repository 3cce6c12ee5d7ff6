/*
 * Backs the add/edit form for a single student message. LoadData receives the MessageData to edit,
 * copies its text into MessageText and preselects its type from the two fixed choices; the form
 * edits those copies, not the item. Save validates them, writes them back to the item, sends the
 * message to the school service for the current profile, and raises DataSaved with the item so the
 * view model that opened the form can close it. Cancel raises DataCancelled instead.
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
   public class MessageEditVM : BaseEditItemVM
   {
      public MessageData Item
      {
         get;
         set;
      }

      public BaseInfo MessageType
      {
         get;
         set;
      }

      public string MessageText
      {
         get;
         set;
      }

      public string Title
      {
         get;
         set;
      }

      public ObservableCollection<BaseInfo> MessageTypes
      {
         get;
         set;
      }

      /// <summary>
      /// The Id strings must parse as integers, since Save converts the chosen Id with Int32.Parse
      /// and stores it in Item.Type.
      /// </summary>
      public MessageEditVM ()
      {
         MessageTypes = new ObservableCollection<BaseInfo> ();
         MessageTypes.Add ( new BaseInfo { Id = "1", Name = "General Message" } );
         MessageTypes.Add ( new BaseInfo { Id = "2", Name = "Alert Message" } );
      }

      public override async Task LoadData ( object parameter, Action<object> callback )
      {
         await base.LoadData ( parameter, callback );

         if ( parameter != null )
         {
            Item = (MessageData) parameter;
            MessageText = Item.Message;
         }

         // DataStatus decides the title here and, in Save, whether the old message is removed
         // after the new one is added.
         Title = Item.DataStatus == InstanceStatus.New ? "Add Message" : "Edit Message";

         // The picker starts on the item's own type, one of MessageTypes.
         MessageType = MessageTypes.FirstOrDefault ( x => x.Id == Item.Type.ToString () );

         this.NotifyPropertyChanged ( "" );
      }

      public override async Task Save ()
      {
         // Validation failures alert and return without raising DataSaved, so the form stays open.
         if ( MessageType == null )
         {
            await UserDialogs.Instance.AlertAsync ( "Must select a message type.", "Error", "Ok" );
            return;
         }

         if ( string.IsNullOrWhiteSpace ( MessageText ) )
         {
            await UserDialogs.Instance.AlertAsync ( "Must enter a message.", "Error", "Ok" );
            return;
         }

         Item.Message = MessageText;
         Item.Type = Int32.Parse ( MessageType.Id );

         // The service address and auth key come from shared settings: the school account whose
         // ProfileId matches the current profile. With no matching account nothing is sent and the
         // form stays open.
         if ( CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl ) )
         {
            UserDialogs.Instance.Alert ( "Cannot determine how to connect to the school", "Error", "Ok" );
            return;
         }

         SchoolAccount account = CurrentSettings.UniqueInstance.Schools.FirstOrDefault ( x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId );
         if ( account != null )
         {
            UserDialogs.Instance.ShowLoading ( "Saving Message" );
            try
            {
               SchoolData schoolData = new SchoolData ();
               long messageId = await schoolData.AddMessage ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, Item.AccountId, Int32.Parse ( MessageType.Id ), Item.Message );
               // The service has no update: an edited message replaces the one it was opened with.
               if ( Item.DataStatus != InstanceStatus.New )
               {
                  await schoolData.RemoveMessage ( CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl, CurrentSettings.UniqueInstance.CurrentProfileId, account.AuthKey, Item.AccountId, Item.MessageId );
               }
               // The item takes the id returned by AddMessage, so later edits or deletes target
               // the message just created.
               Item.MessageId = messageId;
               this.NotifyPropertyChanged ( "" );

               this.OnDataSaved ( Item );
            }
            catch ( Exception ex )
            {
               UserDialogs.Instance.Alert ( "Could not add message.\nError : " + ex.Message, "Error", "Ok" );
            }
            finally
            {
               UserDialogs.Instance.HideLoading ();
            }
         }
      }

      public override async Task Cancel ()
      {
         this.OnDataCancelled ();
      }
   }
}
