/*
 * Chooses which informational web page to show from a page name passed to LoadData: "Terms" and
 * "Fees" each map to a fixed address, and the name itself becomes the page title.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalroVel.Models;
using XLabs;
using ZalroVel.Services;
using Acr.UserDialogs;

namespace ZalroVel.ViewModel
{
   public class InfoVM : BaseVM
   {
      private WebViewSource webViewSource;

      public WebViewSource WebViewSource
      {
         get
         {
            return webViewSource;
         }
         set
         {
            webViewSource = value;
            this.NotifyPropertyChanged ( "WebViewSource" );
         }
      }

      public string Url
      {
         get;
         set;
      }

      public string Title
      {
         get;
         set;
      }

      public InfoVM ()
      {
      }

      public override async Task LoadData ( object parameter, Action<object> callback )
      {
         await base.LoadData ( parameter, callback );

         // The parameter must be a string; any name other than the two known ones leaves Url empty
         // but still sets Title.
         if ( parameter != null )
         {
            string pageName = (string) parameter;
            string pageUrl = string.Empty;

            if ( pageName == "Terms" )
            {
               pageUrl = "https://secure.campuswallet.example/terms.html";
            }
            else if ( pageName == "Fees" )
            {
               pageUrl = "http://www.campuswallet.example";
            }

            Url = pageUrl;
            Title = pageName;
         }

         // Url and Title are plain auto-properties that raise no notifications, so this refresh is
         // what makes the view pick them up.
         this.NotifyPropertyChanged ( "" );
      }
   }
}
