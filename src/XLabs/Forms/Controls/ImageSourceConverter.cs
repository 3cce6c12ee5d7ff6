/*
 * Turns strings into Xamarin.Forms ImageSources: absolute non-file URIs become URI sources, any
 * other string, including file URIs and relative paths, is loaded as a file, null gives null, and
 * other types throw.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
	public class ImageSourceConverter : TypeConverter
	{
		public override bool CanConvertFrom(Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(CultureInfo culture, object value)
		{
			if (value == null)
			{
				return null;
			}
			var stringValue = value as string;
			if (stringValue != null)
			{
				Uri uri;
				if (Uri.TryCreate(stringValue, UriKind.Absolute, out uri) && uri.Scheme != "file")
				{
					return ImageSource.FromUri(uri);
				}

				return ImageSource.FromFile(stringValue);
			}

			throw new InvalidOperationException(string.Format("Cannot convert \"{0}\" into {1}", value, typeof(ImageSource)));
		}
	}
}
