/*
 * Backs a modal date and time picker: LoadData splits the current value from SRDatePickerArgs into
 * a local date and time of day for the view, using a default time when there is no value.
 * Selecting recombines the parts into UTC and clearing sets null; both hand the callback the old
 * and new values and close the modal.
 */
using System;
using System.Threading.Tasks;
using XLabs;
using ZalroVel.Controls;
using Acr.UserDialogs;



namespace ZalroVel
{
	/// <summary>
	/// Base date picker vm.
	/// </summary>
	public class BaseDatePickerVM : BaseVM
	{
		private DateTime? selectedItem;

		private DateTime workDate;
		private TimeSpan workTime;

		public SRDatePickerArgs DatePickerArgs;
		public Action<SRDatePickerResult> Callback;

		public RelayCommand SelectItemCmd { get; set; }
		public RelayCommand CancelCmd { get; set; }
		public RelayCommand ClearCmd { get; set; }

		public DateTime? SelectedItem {
			get { return selectedItem; }
			set { SetProperty (ref selectedItem, value); }
		}

		public DateTime WorkDate
		{
			get { return workDate; }
			set { SetProperty (ref workDate, value); }
		}

		public TimeSpan WorkTime
		{
			get { return workTime; }
			set { SetProperty (ref workTime, value); }
		}

		public bool IsTimeVisible {
			get {
				if (DatePickerArgs == null)
					return true;

				return DatePickerArgs.EntryType == SRDatePickerEntryType.DateTime;
			}
		}

		public string Title { get; set; }

		public BaseDatePickerVM () : base ()
		{

			SelectItemCmd = new RelayCommand(() => SelectItem(),  () => CanSelectItem());
			CancelCmd = new RelayCommand(() => Cancel(),  () => CanCancel());
			ClearCmd = new RelayCommand(() => Clear(),  () => CanClear());


		}

		public async override Task LoadData(object parameter, Action<object> callback = null)
		{
			Callback = callback;

			if (parameter is SRDatePickerArgs) {
				DatePickerArgs = parameter as SRDatePickerArgs;
				SelectedItem = DatePickerArgs.CurrentValue;
				var whenToUse = new DateTime(2000,1,1,9,0,0);
				// Only the time of day of the carrier date is used: StartOfDay gives 09:00,
				// EndOfDay and any other value give 17:00.
				switch (DatePickerArgs.DefaultWhen) {
				case SRDatePickerDefaultWhen.StartOfDay:
					whenToUse = new DateTime (2000, 1, 1, 9, 0, 0);
					break;

				case SRDatePickerDefaultWhen.EndOfDay:
				default:
					whenToUse = new DateTime (2000, 1, 1, 17, 0, 0);
					break;


				}
				var defaultWhen = whenToUse.TimeOfDay;
				// A stored UTC value is shown in local time, so 23:30 UTC on a UTC+2 device opens
				// on the next day at 01:30; with no value the picker opens on today.
				WorkDate = SelectedItem == null ? DateTime.Today : ((DateTime)SelectedItem).ToLocalTime ().Date;
				WorkTime = SelectedItem == null ? defaultWhen : ((DateTime)SelectedItem).ToLocalTime ().TimeOfDay;

				Title = DatePickerArgs.Title;
				// This replaces the callback passed to LoadData, which is kept only when the
				// parameter is not an SRDatePickerArgs.
				Callback = DatePickerArgs.CallBack;
			}
			NotifyPropertyChanged ("");
		}

		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <returns>The item.</returns>
		private async Task SelectItem ()
		{
			// Construct DateTime from DatePicker input and Timepicker input
			var dt = WorkDate.Add(WorkTime);
			// Converting to UTC mirrors the ToLocalTime split done in LoadData.
			dt = dt.ToUniversalTime ();
			SelectedItem = dt;

			await DoSelectItem ();
		}

		public async virtual Task DoSelectItem()
		{
			// The callback runs before the modal pops, and after Clear it receives null as
			// NewValue.
			var result = new SRDatePickerResult{ NewValue = SelectedItem, OldValue = DatePickerArgs.CurrentValue };
			if(Callback != null)
				Callback(result);
			await Navigation.PopModalAsync(true);
		}

		private bool CanSelectItem ()
		{
			return true;
		}

		private async Task Cancel ()
		{
			await Navigation.PopModalAsync (true);
		}

		private bool CanCancel ()
		{
			return true;
		}

		/// <summary>
		/// Clears the selected item.
		/// </summary>
		/// <returns>The clear.</returns>
		private async Task Clear ()
		{
			// Set the selected date to null to clear it
			SelectedItem = null;
			// Do the select to clear the stored date
			await DoSelectItem ();
		}

		private bool CanClear ()
		{
			return true;
		}
	}
}
