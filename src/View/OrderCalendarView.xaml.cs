/*
 * Draws the view model's selected CalendarMonth as a grid of day buttons below a fixed weekday
 * header row, and keeps the grid current. The page listens to the view model for SelectedItem
 * changes and to each shown day for ColorHex changes. BuildDays detaches the old day handlers and
 * removes the old buttons before making new ones, so the days of a month no longer shown stay
 * unhooked from this page.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.ViewModel;

namespace ZalroVel
{
	public partial class OrderCalendarView : ContentPage
	{
		static readonly string[] weekdayNames = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

		OrderCalendarVM vm;
		CalendarMonth shownMonth;
		readonly List<View> dayButtons = new List<View> ();
		/// <summary>
		/// Keeps each handler paired with its day so the same delegate can be removed later, since
		/// a lambda can't be unsubscribed any other way.
		/// </summary>
		readonly List<KeyValuePair<CalendarDay, PropertyChangedEventHandler>> dayHandlers = new List<KeyValuePair<CalendarDay, PropertyChangedEventHandler>> ();

		public OrderCalendarView ()
		{
			InitializeComponent ();
			for (int i = 0; i < 7; i++)
				calendarGrid.Children.Add (new Label { Text = weekdayNames [i], HorizontalTextAlignment = TextAlignment.Center }, i, 0);
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// Unhooks the old view model first, so a replaced context no longer triggers rebuilds
			// of this page.
			if (vm != null)
				vm.PropertyChanged -= OnViewModelPropertyChanged;
			vm = BindingContext as OrderCalendarVM;
			if (vm != null)
				vm.PropertyChanged += OnViewModelPropertyChanged;
			BuildDays ();
		}

		void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// An empty property name means every property may have changed.
			if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "SelectedItem")
				BuildDays ();
		}

		/// <summary>
		/// Lays out the selected month's 42 day slots below the weekday row; does nothing when the
		/// month shown is still the selected one.
		/// </summary>
		void BuildDays ()
		{
			var month = vm?.SelectedItem;
			// This is a reference comparison, so day slots edited inside the same month object are
			// not redrawn here.
			if (month == shownMonth)
				return;
			shownMonth = month;

			foreach (var pair in dayHandlers)
				pair.Key.PropertyChanged -= pair.Value;
			dayHandlers.Clear ();
			foreach (var button in dayButtons)
				calendarGrid.Children.Remove (button);
			dayButtons.Clear ();

			// A null month or day list leaves only the weekday header row.
			if (month?.CalendarDays == null)
				return;

			for (int i = 0; i < month.CalendarDays.Count; i++)
			{
				var day = month.CalendarDays [i];
				var button = new Button
				{
					Text = day.Day ?? string.Empty,
					Command = vm.SelectDayCmd,
					CommandParameter = day
				};
				SetDayColour (button, day);
				PropertyChangedEventHandler handler = (s, e) =>
				{
					if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "ColorHex")
						SetDayColour (button, day);
				};
				day.PropertyChanged += handler;
				dayHandlers.Add (new KeyValuePair<CalendarDay, PropertyChangedEventHandler> (day, handler));
				// Row 0 holds the weekday names, so slot i goes to column i % 7 and row i / 7 + 1;
				// for example, slot 9 lands at column 2, row 2.
				calendarGrid.Children.Add (button, i % 7, i / 7 + 1);
				dayButtons.Add (button);
			}
		}

		static void SetDayColour (Button button, CalendarDay day)
		{
			// ColorHex is stored without a leading "#", which is added here; an empty value gives
			// the platform default colour.
			button.BackgroundColor = string.IsNullOrEmpty (day.ColorHex) ? Color.Default : Color.FromHex ("#" + day.ColorHex);
		}
	}
}
