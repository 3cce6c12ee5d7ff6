/*
 * Adds an edit command to the base view model, running the overridable Edit whenever the
 * overridable CanEdit allows it.
 */
using System;
using System.Threading.Tasks;
using XLabs.Forms.Mvvm;
using Xamarin.Forms;
using XLabs;

namespace ZalroVel
{
    public class BaseViewItemVM : BaseVM
    {
        public RelayCommand EditCmd { get; set; }

		public BaseViewItemVM ()
        {
			EditCmd = new RelayCommand(async () => await Edit(), () => CanEdit());
		}

		public virtual async Task Edit()
		{
        }

		public virtual bool CanEdit()
		{
            return true;
         }
    }

}
