/*
 * Exposes the app's log to a log-viewing page. The constructor asks the injected logging service
 * for the log file's path and wraps it as a web view source. It also copies the log messages as
 * text, and both setters raise change notifications.
 */
using Xamarin.Forms;
using ZalroVel.Models;
using XLabs;
using ZalroVel.Services;
using Acr.UserDialogs;

namespace ZalroVel.ViewModel
{
    public class AuditVM : BaseVM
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
                this.NotifyPropertyChanged("WebViewSource");
            }
        }

        string logMessages;

        public string LogMessages
        {
            get
            {
                return logMessages;
            }
            set
            {
                logMessages = value;
                this.NotifyPropertyChanged("LogMessages");
            }
        }

        public AuditVM(ILoggingService loggingService)
        {
            // The file scheme prefix makes the web view load the path as a local file instead of a
            // web address.
            WebViewSource = new UrlWebViewSource { Url = "file://" + loggingService.GetLogFilePath () };
            LogMessages = loggingService.GetLogMessages();
        }
    }
}
