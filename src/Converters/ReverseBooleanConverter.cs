/*
 * Turns true into false and false into true for bindings, in both directions.
 */
using System;
using Xamarin.Forms;

namespace ZalroVel.Converters
{
	public class ReverseBooleanConverter : IValueConverter
	{
		/// <summary>
		/// The cast needs a bool, so null or any other type throws.
		/// </summary>
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}
		
		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !(bool)value;
		}

	}
}
