/*
 * Gives edit screens Save and Cancel commands bound to the virtual Save, Cancel, CanSave and
 * CanCancel methods that subclasses override; the base versions do nothing and allow the command.
 * Subclasses call OnDataSaved or OnDataCancelled to raise the matching event, with the saved item
 * carried in SaveEventArgs.
 */
using System;
using XLabs;
using System.Threading.Tasks;
using ZalroVel.Controls;
using Acr.UserDialogs;
using ZalroVel.Models;

namespace ZalroVel
{
	public class SaveEventArgs : EventArgs
	{
		public object Item { get; set; }
	}

	/// <summary>
	/// Base edit item vm.
	/// A base viewmodel to save and cancel editing of data e.g. for lists or editting new items
	/// </summary>
	public class BaseEditItemVM : BaseVM
	{
		public event SaveEventHandler DataSaved;
		public event EventHandler DataCancelled;

		public bool IsDataSaved { get; set; }

		public RelayCommand SaveCmd { get; set; }
		public RelayCommand CancelCmd { get; set; }

		public BaseEditItemVM () : base ()
		{
			SaveCmd = new RelayCommand (async () => await Save (), () => CanSave ());
			CancelCmd = new RelayCommand (async () => await Cancel (), () => CanCancel ());
		}

		public async virtual Task Save ()
		{
		}

		public virtual bool CanSave ()
		{
			return true;
		}

		public async virtual Task Cancel ()
		{
		}

		public virtual bool CanCancel ()
		{
			return true;
		}

		/// <summary>
		/// The null check skips raising the event when no handler is attached.
		/// </summary>
		public void OnDataSaved (object item)
		{
			if (DataSaved != null)
				DataSaved (this, new SaveEventArgs () { Item = item });
		}

		public void OnDataCancelled ()
		{
			if (DataCancelled != null)
				DataCancelled (this, EventArgs.Empty);
		}
	}
}
