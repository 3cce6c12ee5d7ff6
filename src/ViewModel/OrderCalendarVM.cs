/*
 * Drives an order calendar covering the current month and the two after it. LoadData fetches the
 * student's existing orders for the current menu. BuildMonths then lays out one day grid per
 * month, marking each day available or not from the menu's cutoff, its advance limit and its
 * weekday mask, and flagging dates that already have orders. SelectDayCmd toggles days as
 * new-order picks, up to five at a time, and StartOrdersCmd pushes the picked dates to the
 * new-order page. The next and previous commands move SelectedItem through the months and refresh
 * the short neighbour labels.
 */
using System;
using Acr.UserDialogs;
using ZalroVel.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs;
using XLabs.Serialization;

namespace ZalroVel.ViewModel
{
	public class OrderCalendarVM : BaseVM
	{
		public RelayCommand StartOrdersCmd { get; set; }
		public RelayCommand<CalendarDay> SelectDayCmd { get; set; }
		public RelayCommand ShowOutstandingOrdersCmd { get; set; }
		public RelayCommand NextMonthCmd { get; set; }
		public RelayCommand PrevMonthCmd { get; set; }

		/// <summary>
		/// Number of days currently marked NewOrder; SelectDay keeps it between 0 and 5 by
		/// incrementing and decrementing it as days are toggled.
		/// </summary>
		private int orderCount;
		/// <summary>
		/// Starts as an empty list so OutstandingOrdersMessage can count it before any load;
		/// PrepareData replaces it.
		/// </summary>
		private List<LoadOrderData> currentOrders;

		public ObservableCollection<CalendarMonth> CalendarMonths { get; set; }

		private CalendarMonth selectedItem;
		/// <summary>
		/// The month commands' can-execute checks depend on this item's index, so changing it
		/// re-raises them; the null checks guard an assignment made before the commands exist.
		/// </summary>
		public CalendarMonth SelectedItem
		{
			get { return selectedItem; }
			set
			{
				selectedItem = value;
				NotifyPropertyChanged("SelectedItem");
				if (NextMonthCmd != null)
					NextMonthCmd.RaiseCanExecuteChanged();
				if (PrevMonthCmd != null)
					PrevMonthCmd.RaiseCanExecuteChanged();
			}
		}

		private string prevMonthName;
		public string PrevMonthName
		{
			get { return prevMonthName; }
			set
			{
				prevMonthName = value;
				NotifyPropertyChanged("PrevMonthName");
			}
		}

		private string nextMonthName;
		public string NextMonthName
		{
			get { return nextMonthName; }
			set
			{
				nextMonthName = value;
				NotifyPropertyChanged("NextMonthName");
			}
		}

		/// <summary>
		/// Has no notification of its own; it is refreshed by the NotifyPropertyChanged("") calls
		/// after loading and month changes.
		/// </summary>
		public bool PrevMonthIsVisible
		{
			get { return CanPrevMonth(); }
		}

		public bool NextMonthIsVisible
		{
			get { return CanNextMonth(); }
		}

		public string OutstandingOrdersMessage
		{
			get
			{
				// For example, 1 order gives "1 current order" and 3 give "3 current orders".
				var c = currentOrders.Count();
				if (c == 0)
					return "No current orders";
				else if (c == 1)
					return string.Format("{0} current order", c);
				return string.Format("{0} current orders", c);
			}
		}

		public OrderCalendarVM()
		{
			orderCount = 0;
			currentOrders = new List<LoadOrderData>();

			CalendarMonths = new ObservableCollection<CalendarMonth>();

			StartOrdersCmd = new RelayCommand(
				async () => await StartOrders(),
				() => CanStartOrders());

			ShowOutstandingOrdersCmd = new RelayCommand(
				async () => await ShowOutstandingOrders(),
				() => CanShowOutstandingOrders());
			NextMonthCmd = new RelayCommand(
				async () => await NextMonth(),
				() => CanNextMonth());
			PrevMonthCmd = new RelayCommand(
				async () => await PrevMonth(),
				() => CanPrevMonth());

			SelectDayCmd = new RelayCommand<CalendarDay>(
				async (calendarDay) => await SelectDay(calendarDay),
				(calendarDay) => calendarDay != null && calendarDay.CalendarDate != null);
		}

		public override async Task LoadData(object parameter, Action<object> callback)
		{
			// The base load runs first, then the orders are fetched and the months built.
			await base.LoadData(parameter, callback);
			await PrepareData();
		}

		private async Task PrepareData()
		{
			// Without a service URL the method alerts and returns, leaving CalendarMonths empty,
			// so both month commands stay disabled.
			if (CurrentSettings.UniqueInstance.CurrentConfig == null || string.IsNullOrWhiteSpace(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl))
			{
				UserDialogs.Instance.Alert("Cannot determine how to connect to the school", "Error", "Ok");
				return;
			}

			var schoolAccount = CurrentSettings.UniqueInstance.Schools.FirstOrDefault(x => x.ProfileId == CurrentSettings.UniqueInstance.CurrentProfileId);
			// If no school account matches the current profile, nothing is loaded and no message
			// is shown.
			if (schoolAccount != null)
			{
				UserDialogs.Instance.ShowLoading("Getting Current Orders");
				try
				{
					var schoolData = new SchoolData();
					currentOrders = await schoolData.ListOrders(CurrentSettings.UniqueInstance.CurrentConfig.ServiceUrl,
						CurrentSettings.UniqueInstance.CurrentProfileId, schoolAccount.AuthKey, CurrentSettings.UniqueInstance.CurrentStudent.AccountId,
						CurrentSettings.UniqueInstance.CurrentMenu.Id);
					foreach (var item in currentOrders)
						item.UpdateOrder();

					BuildMonths();
					// An empty property name signals that every property changed, so computed
					// values such as OutstandingOrdersMessage and the visibility flags are
					// re-read.
					NotifyPropertyChanged("");
				}
				catch (Exception e)
				{
					UserDialogs.Instance.Alert("Could not get orders.\nError : " + e.Message, "Error", "Ok");
				}
				finally
				{
					UserDialogs.Instance.HideLoading();
				}
			}
		}

		private void BuildMonths()
		{
			CalendarMonths.Clear();
			var today = DateTime.Today;
			var currentMonthNum = today.Month;

			var menu = CurrentSettings.UniqueInstance.CurrentMenu;
			// The window defaults to three months ahead, and a non-zero AdvancedOrderLimit
			// replaces it with that many days. With CutoffDays of 2 on the 10th, the 12th is the
			// earliest date, and it also closes once the current time of day passes CutoffTime.
			var maxDate = today.AddMonths(3);
			if (menu.AdvancedOrderLimit != 0)
				maxDate = today.AddDays(menu.AdvancedOrderLimit);
			var minDate = today.AddDays(menu.CutoffDays);
			// Only the date parts are kept, so they match the midnight values of currentDate in
			// the IndexOf check below.
			var existingOrders = currentOrders.Select(x => x.OrderDate.Date).Distinct().ToList();
			for (var i = 0; i < 3; i++)
			{
				var calendarMonth = new CalendarMonth();
				calendarMonth.DefaultData();
				// today moves ahead one month per pass (see the end of the loop); MonthNum wraps
				// past December, so starting in November gives 11, 12, then 1.
				calendarMonth.MonthNum = (currentMonthNum <= 12) ? currentMonthNum : currentMonthNum - 12;
				calendarMonth.MonthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(calendarMonth.MonthNum);
				CalendarMonths.Add(calendarMonth);

				var currentDate = new DateTime(today.Year, today.Month, 1);
				var monthLimit = currentDate.AddMonths(1);
				// The grid is Sunday-first: a month that begins on a Wednesday puts day 1 at index
				// 3. A 31-day month that begins on a Saturday reaches index 36, so CalendarDays
				// needs at least 37 cells.
				var startDay = (int)currentDate.DayOfWeek;
				while (currentDate < monthLimit)
				{
					var calendarDay = calendarMonth.CalendarDays[startDay];
					calendarDay.CalendarDate = currentDate;
					calendarDay.Day = currentDate.Day.ToString();
					if (calendarDay.CalendarDate != null)
					{
						if (calendarDay.CalendarDate < minDate)
							calendarDay.AvailableDay = false;
						else if (calendarDay.CalendarDate == minDate && DateTime.Now.TimeOfDay > menu.CutoffTime.TimeOfDay)
							calendarDay.AvailableDay = false;
						else if (calendarDay.CalendarDate > maxDate)
							calendarDay.AvailableDay = false;
						else
						{
							// The Availability mask uses bit 0 for Monday through bit 6 for
							// Sunday, with Sunday remapped from 0 to 7. A mask of 31 allows Monday
							// to Friday and excludes Saturday (32) and Sunday (64).
							var day = (int)calendarDay.CalendarDate.Value.DayOfWeek;
							if (day == 0) day = 7;
							var checkDay = (int)Math.Pow(2, day - 1) & menu.Availability;
							calendarDay.AvailableDay = (checkDay > 0);
						}
					}
					else
						calendarDay.AvailableDay = false;

					if (!calendarDay.AvailableDay)
						calendarDay.ColorHex = GlobalHelper.HexConverter(Color.FromRgb(220, 220, 220));

					// This runs after the grey colour is applied, so an existing order's colour
					// wins even on an unavailable day.
					if (existingOrders.IndexOf(currentDate) >= 0)
					{
						calendarDay.ExistingOrder = true;
						calendarDay.ColorHex = GlobalHelper.HexConverter(GlobalHelper.CalendarExistingOrderColour);
					}

					currentDate = currentDate.AddDays(1);
					startDay++;
				}
				today = today.AddMonths(1);
				currentMonthNum++;
			}

			// The selection starts on the current month, and the labels are set to match it.
			SelectedItem = CalendarMonths.FirstOrDefault();
			SetMonthLabels();
		}

		private async Task NewOrderForDate(DateTime orderDate)
		{
			var d = new List<DateTime>
			{
				orderDate
			};
			await PushPage<NewOrdersVM>(d, null, true);
		}

		private async Task ShowOrdersForDate(DateTime requiredDate)
		{
			var toDate = requiredDate.AddDays(1);
			// Picks the orders whose OrderDate falls within the half-open range from the selected
			// date to the next midnight.
			await PushPage<OldOrdersVM>(currentOrders.Where(x => x.OrderDate >= requiredDate && x.OrderDate < toDate).ToList(), null, true);
		}

		private async Task SelectDay(CalendarDay calendarDay)
		{
			if (calendarDay != null)
			{
				// if the day is an existing order, then offer the user the chance to see the orders, or place a new order
				if (calendarDay.ExistingOrder)
				{
					var config = new ActionSheetConfig();
					config.SetTitle("Orders Exist For This Date");
					config.Add("View Orders",
						async () => await ShowOrdersForDate(calendarDay.CalendarDate.Value));
					if (calendarDay.AvailableDay)
						config.Add("New Order",
							async () => await NewOrderForDate(calendarDay.CalendarDate.Value));
					config.SetCancel("Cancel", null);
					UserDialogs.Instance.ActionSheet(config);
				}
				else
				{
					if (!calendarDay.AvailableDay)
						UserDialogs.Instance.Alert("Cannot order on this day.", "Warning", "Ok");
					else
					{
						// A picked day is unpicked even at the limit, so the count can fall back
						// below five. A sixth pick is refused with a warning.
						if (calendarDay.NewOrder)
						{
							orderCount--;
							calendarDay.NewOrder = false;
						}
						else if (orderCount == 5)
							UserDialogs.Instance.Alert("Cannot place more than five orders at a time.", "Warning", "Ok");
						else
						{
							orderCount++;
							calendarDay.NewOrder = true;
						}
						StartOrdersCmd.RaiseCanExecuteChanged();
						// Unpicking resets the colour to transparent.
						calendarDay.ColorHex = GlobalHelper.HexConverter(calendarDay.NewOrder ? GlobalHelper.CalendarNewOrderColour : Color.Transparent);
					}
				}
			}
		}

		private async Task StartOrders()
		{
			// Dates are collected month by month in grid order, so they go to NewOrdersVM sorted
			// by date.
			var orders = new List<DateTime>();
			foreach (var calendarMonth in CalendarMonths)
			{
				foreach (var calendarDay in calendarMonth.CalendarDays.Where(x => x.NewOrder))
					orders.Add(calendarDay.CalendarDate.Value);
			}
			await PushPage<NewOrdersVM>(orders, null, true);
		}

		private bool CanStartOrders()
		{
			foreach (var calendarMonth in CalendarMonths)
			{
				// True as soon as any day in any month is marked, which matches orderCount being
				// above zero.
				if (calendarMonth.CalendarDays.Any(x => x.NewOrder))
					return true;
			}
			return false;
		}

		private async Task ShowOutstandingOrders()
		{
			await PushPage<OldOrdersVM>(currentOrders, null, true);
		}

		private bool CanShowOutstandingOrders()
		{
			return true;
		}

		private async Task NextMonth()
		{
			var selectedIndex = CalendarMonths.IndexOf(SelectedItem);
			if (selectedIndex < CalendarMonths.Count() - 1)
			{
				selectedIndex += 1;
				SelectedItem = CalendarMonths[selectedIndex];
			}
			SetMonthLabels();

			NotifyPropertyChanged("");
		}

		private bool CanNextMonth()
		{
			var selectedIndex = CalendarMonths.IndexOf(SelectedItem);
			// With no months loaded, IndexOf returns -1, and both this check and CanPrevMonth
			// return false.
			return (selectedIndex < CalendarMonths.Count() - 1);
		}

		private void SetMonthLabels()
		{
			var selectedIndex = CalendarMonths.IndexOf(SelectedItem);
			// Labels use the first three letters of the localized month name (all of a shorter one),
			// and are empty at either end of the three-month range.
			PrevMonthName = (selectedIndex > 0) ? CalendarMonths[selectedIndex - 1].MonthName.Substring(0, Math.Min(3, CalendarMonths[selectedIndex - 1].MonthName.Length)) : string.Empty;
			NextMonthName = (selectedIndex < CalendarMonths.Count() - 1) ? CalendarMonths[selectedIndex + 1].MonthName.Substring(0, Math.Min(3, CalendarMonths[selectedIndex + 1].MonthName.Length)) : string.Empty;
		}

		private async Task PrevMonth()
		{
			var selectedIndex = CalendarMonths.IndexOf(SelectedItem);
			if (selectedIndex > 0)
			{
				selectedIndex -= 1;
				SelectedItem = CalendarMonths[selectedIndex];
			}
			SetMonthLabels();

			NotifyPropertyChanged("");
		}

		private bool CanPrevMonth()
		{
			var selectedIndex = CalendarMonths.IndexOf(SelectedItem);
			return (selectedIndex > 0);
		}
	}
}
