using System;
using Xamarin.Forms;
using ZalroVel;
using ZalroVel.Models;

namespace ZalroVel
{
	/// <summary>
	/// Theme colours are read fresh from settings on every get, so a settings change shows on the
	/// next binding.
	/// </summary>
	public class GlobalHelper
	{
		/// <summary>
		/// Defines the colour used for the background of all forms.
		/// </summary>
		/// <value>The color of the background.</value>
		public static Color BackgroundColor
		{
			get {
				// Each hex string must be in a form Color.FromHex accepts.
				return Color.FromHex(CurrentSettings.UniqueInstance.BackgroundColor);
			}
		}
		/// <summary>
		/// The color of the header text - in pages and in forms.
		/// </summary>
		/// <value>The color of the header text.</value>
		public static Color HeaderTextColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.HeaderTextColor);
			}
		}
		/// <summary>
		/// The color of the header background.
		/// </summary>
		/// <value>The color of the header background.</value>
		public static Color HeaderBackgroundColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.HeaderBackgroundColor);
			}
		}
		/// <summary>
		/// The color of the section text in forms.
		/// </summary>
		/// <value>The color of the section text.</value>
		public static Color SectionTextColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.SectionTextColor);
			}
		}
		/// <summary>
		/// The color of the section background in forms.
		/// </summary>
		/// <value>The color of the section background.</value>
		public static Color SectionBackgroundColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.SectionBackgroundColor);
			}
		}
		/// <summary>
		/// The color of the button text.
		/// </summary>
		/// <value>The color of the button text.</value>
		public static Color ButtonTextColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.ButtonTextColor);
			}
		}
		/// <summary>
		/// The color of the button background.
		/// </summary>
		/// <value>The color of the button background.</value>
		public static Color ButtonBackgroundColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.ButtonBackgroundColor);
			}
		}
		/// <summary>
		/// The color of the Entry control labels.
		/// </summary>
		/// <value>The color of the entry label text.</value>
		public static Color EntryLabelTextColor
		{
			get {
			return Color.FromHex(CurrentSettings.UniqueInstance.EntryLabelTextColor);
			}
		}
		/// <summary>
		/// the color of the Entry control data / value.
		/// </summary>
		/// <value>The color of the entry data text.</value>
		public static Color EntryDataTextColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.EntryDataTextColor);
			}
		}
		/// <summary>
		/// Gets the color of the entry text.
		/// </summary>
		/// <value>The color of the entry text.</value>
		public static Color EntryTextColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.EntryTextColor);
			}
		}
		/// <summary>
		/// The background colour used as the surround of entry controls.
		/// </summary>
		/// <value>The color of the entry background.</value>
		public static Color EntryBackgroundColor
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.EntryBackgroundColor);
			}
		}

		/// <summary>
		/// The background colour for the groups in alphabetical search.
		/// </summary>
		/// <value>The group background colour.</value>
		public static Color GroupBackgroundColour
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.GroupBackgroundColour);
			}
		}
		/// <summary>
		/// The color of the text in an alphabetical group.
		/// </summary>
		/// <value>The color of the group text.</value>
		public static Color GroupTextColour
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.GroupTextColour);
			}
		}
		/// <summary>
		/// Nav bar colour.
		/// </summary>
		/// <value>The color of the nav bar.</value>
		public static Color NavBarColour
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.NavBarColour);
			}
		}
		/// <summary>
		/// Nav text colour.
		/// </summary>
		/// <value>The color of the nav text.</value>
		public static Color NavTextColour
		{
			get {
			return Color.FromHex(CurrentSettings.UniqueInstance.NavTextColour);
			}
		}
		/// <summary>
		/// The color of existing orders on the calendar.
		/// </summary>
		/// <value>The color of the calendar existing order.</value>
		public static Color CalendarExistingOrderColour
		{
			get {
				return Color.FromHex(CurrentSettings.UniqueInstance.CalendarExistingOrderColour);
			}
		}
		/// <summary>
		/// The color of a new order (that has been clicked by user) when displayed in the calendar.
		/// </summary>
		/// <value>The color of the calendar new order.</value>
		public static Color CalendarNewOrderColour
		{
			get {
			return Color.FromHex(CurrentSettings.UniqueInstance.CalendarNewOrderColour);
			}
		}

		/// <summary>
		/// Renders e.g. 5 Mar 24 09:30AM, a 12-hour clock with the AM/PM marker and no space.
		/// </summary>
		public static string DateFormat
		{
			get {
				return "d MMM yy hh:mmtt";
			}
		}

		/// <summary>
		/// This converter is necessary because Xamarin Color.ToHex returns a String in RGBA order, but I 
		/// feel that ARGB is the more standard XAML format. Further, ToHex doesn't necessarily return six OR 
		/// eight digits because it off and on removes the alpha channel field for simplification.
		/// </summary>
		/// <returns>The converted.</returns>
		/// <param name="c">c.</param>
		public static string HexConverter(Color c){
			// Writes ARGB with exactly two hex digits per channel, so the result is always eight
			// digits. For example, an alpha of 1.0 and a red of 0.5 give FF7F..., because the cast
			// truncates 127.5 to 127.
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}",
				   (int)(c.A * 255),
				   (int)(c.R * 255),
				   (int)(c.G * 255),
				   (int)(c.B * 255));
		}
	}
}
