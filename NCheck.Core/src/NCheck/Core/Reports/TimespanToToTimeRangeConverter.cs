/*
 * Holds two one-way value converters that turn a value into display text. One formats a duration
 * as hours:minutes:seconds with days folded into hours. The other formats a date in the current
 * culture's short form. ConvertBack throws on both.
 */
using System;
using System.Windows.Data;

namespace NCheck.Core.Reports
{
    public class TimespanToToTimeRangeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			TimeSpan inputValue;
			// The value is re-parsed from its ToString text, so null or unparseable input gives
			// 00:00:00 instead of throwing.
			if (value != null && TimeSpan.TryParse(value.ToString(), out inputValue))
			{
				return string.Format("{0}:{1}:{2}", ((inputValue.Days * 24) + inputValue.Hours).ToString("00"), inputValue.Minutes.ToString("00"), inputValue.Seconds.ToString("00"));
			}
			return "00:00:00";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}


	public class DateTimeToShortStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			DateTime inputValue = DateTime.MinValue;
			// A null value or one that fails to parse gives an empty string.
			if (value != null && DateTime.TryParse(value.ToString(), out inputValue))
			{
				return inputValue.ToShortDateString().ToString(System.Globalization.CultureInfo.CurrentUICulture);
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
