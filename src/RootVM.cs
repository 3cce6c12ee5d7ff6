/*
 * Empty XLabs view model with no state or behavior of its own.
 */
using XLabs.Forms.Mvvm;
using Xamarin.Forms;

namespace ZalroVel
{
    public class RootVM : XLabs.Forms.Mvvm.ViewModel
    {
        public RootVM()
        {


        }
    }
}
