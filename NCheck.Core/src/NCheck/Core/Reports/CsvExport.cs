/*
 * Turns a list of objects into comma-separated text by reflecting over the public properties of T.
 * Export can write a header row of readable labels, then writes one row per object. Each row reads
 * the same property list in the same order and skips the same excluded names, so header and cells
 * stay aligned. Each cell is formatted according to its type through the shared converters or
 * GetPropertyValue, and ExportToBytes encodes the whole export as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Markup;

namespace NCheck.Core.Reports
{
	public class CsvExport<T>
		where T : class
	{
		/// <summary>
		/// Rows are written in list order, and Export iterates this list directly, so it must be
		/// non-null; an empty list yields only the header line.
		/// </summary>
		public List<T> Objects;

		/// <summary>
		/// Both converters are created once in the constructor and reused for every TimeSpan and
		/// DateTime cell in every row.
		/// </summary>
		private TimespanToToTimeRangeConverter timespanConverter;
		private DateTimeToShortStringConverter dateToStringConverter;

		public CsvExport(List<T> objects)
		{
			timespanConverter = new TimespanToToTimeRangeConverter();
			dateToStringConverter = new DateTimeToShortStringConverter();
			this.Objects = objects;
		}

		public string Export()
		{
			return Export(true);
		}

		/// <summary>
		/// Matches are exact and case-sensitive, and excluded properties are skipped in both the
		/// header and the data rows, which keeps the column counts equal.
		/// </summary>
		private static bool IsExcludedProperty(string name)
		{
			return name.Equals("PersonID") || name.Equals("Customer") || name.Equals("CustomerID") || name.Equals("OAuth2UserID") ||
				name.Equals("OAuth2User") || name.Equals("AuthenticationData") || name.Equals("RestrictedLocations") ||
				name.Equals("UserGroupPeople") || name.Equals("FullName") || name.Equals("Address");
		}

		public string Export(bool includeHeaderLine)
		{
			StringBuilder sb = new StringBuilder();

			// One property list serves the header and every row, so columns line up whatever order
			// reflection returns them in.
			IList<PropertyInfo> props = new List<PropertyInfo>(typeof(T).GetProperties());
			if (includeHeaderLine)
			{
				foreach (PropertyInfo prop in props)
				{
					if (IsExcludedProperty(prop.Name))
						continue;

					// Known property names map to spaced labels, for example EmpCode becomes
					// Employee Code, and any unlisted name is written as it is; labels are never
					// quoted.
					if (prop.Name.Equals("Name"))
						sb.Append("Name").Append(",");
					else if (prop.Name.Equals("Date"))
						sb.Append("Date").Append(",");
					else if (prop.Name.Equals("EmpCode"))
						sb.Append("Employee Code").Append(",");
					else if (prop.Name.Equals("ProductiveWorkHours"))
						sb.Append("Productive Work Hours").Append(",");
					else if (prop.Name.Equals("OvertimeWorkHours"))
						sb.Append("Overtime Work Hours").Append(",");
					else if (prop.Name.Equals("ShiftName"))
						sb.Append("Shift Name").Append(",");
					else if (prop.Name.Equals("Direction"))
						sb.Append("Direction").Append(",");
					else if (prop.Name.Equals("Time"))
						sb.Append("Time").Append(",");
					else if (prop.Name.Equals("TimeZone"))
						sb.Append("Time Zone").Append(",");
					else if (prop.Name.Equals("DeviceLocation"))
						sb.Append("Device Location").Append(",");
					else if (prop.Name.Equals("DeviceAddress"))
						sb.Append("Device Address").Append(",");
					else if (prop.Name.Equals("Description"))
						sb.Append("Description").Append(",");
					else if (prop.Name.Equals("EMail"))
						sb.Append("EMail").Append(",");
					else if (prop.Name.Equals("RFIDCode"))
						sb.Append("RFID Code").Append(",");
					else if (prop.Name.Equals("Barcode"))
						sb.Append("Barcode").Append(",");
					else if (prop.Name.Equals("FirstName"))
						sb.Append("First Name").Append(",");
					else if (prop.Name.Equals("LastName"))
						sb.Append("Last Name").Append(",");
					else if (prop.Name.Equals("SystemId"))
						sb.Append("System Id").Append(",");
					else if (prop.Name.Equals("IsAdmin"))
						sb.Append("Is Admin").Append(",");
					else if (prop.Name.Equals("thumbnail"))
						sb.Append("Thumbnail").Append(",");
					else if (prop.Name.Equals("IsDeleted"))
						sb.Append("Is Deleted").Append(",");
					else if (prop.Name.Equals("Blocked"))
						sb.Append("Blocked").Append(",");
					else if (prop.Name.Equals("CreatedAt"))
						sb.Append("Created At").Append(",");
					else if (prop.Name.Equals("ModifiedAt"))
						sb.Append("Modified At").Append(",");
					else if (prop.Name.Equals("Telephone"))
						sb.Append("Telephone").Append(",");
					else if (prop.Name.Equals("Address1"))
						sb.Append("Address1").Append(",");
					else if (prop.Name.Equals("Address2"))
						sb.Append("Address2").Append(",");
					else if (prop.Name.Equals("City"))
						sb.Append("City").Append(",");
					else if (prop.Name.Equals("State"))
						sb.Append("State").Append(",");
					else if (prop.Name.Equals("ZipCode"))
						sb.Append("Zip Code").Append(",");
					else if (prop.Name.Equals("SyncStatus"))
						sb.Append("Sync Status").Append(",");
                    else if (prop.Name.Equals("EventType"))
                        sb.Append("Event Type").Append(",");
                    else if (prop.Name.Equals("EventTime"))
                        sb.Append("Event Time").Append(",");
                    else if (prop.Name.Equals("ShiftStart"))
                        sb.Append("Shift Start").Append(",");
                    else
						sb.Append(prop.Name).Append(",");


				}
				// Drops the trailing comma before ending the line; if every property was excluded
				// the builder is still empty here, Remove gets a start of -1 and throws.
				sb.Remove(sb.Length - 1, 1).AppendLine();
			}

			foreach (T result in Objects)
			{
				foreach (PropertyInfo prop in props)
				{
					if (IsExcludedProperty(prop.Name))
						continue;

					// TimeSpan cells of the three report views become hours:minutes:seconds with
					// days folded into hours, so 1 day 2 h 3 min 4 s gives 26:03:04.
					if (typeof(T) == typeof(WorkHourReportView) && prop.PropertyType.Equals(typeof(TimeSpan)))
					{
						sb.Append(ConvertTimespanToTimerangeString(prop.GetValue(result, null))).Append(",");
					}
					else if (typeof(T) == typeof(AttendanceReportView) && prop.PropertyType.Equals(typeof(TimeSpan)))
					{
						sb.Append(ConvertTimespanToTimerangeString(prop.GetValue(result, null))).Append(",");
					}
                    else if (typeof(T) == typeof(EventLogView) && prop.PropertyType.Equals(typeof(TimeSpan)))
                    {
                        sb.Append(ConvertTimespanToTimerangeString(prop.GetValue(result, null))).Append(",");
                    }

                    else if (typeof(T) == typeof(WorkHourReportView) && prop.PropertyType.Equals(typeof(DateTime)))
					{
						sb.Append(ConvertDateTimeToDateString(prop.GetValue(result, null))).Append(",");
					}
					else
					{
						sb.Append(GetPropertyValue(prop.GetValue(result, null))).Append(",");
					}

				}
				sb.Remove(sb.Length - 1, 1).AppendLine();
			}

			return sb.ToString();
		}

		private string ConvertTimespanToTimerangeString(object parameter)
		{
			// The caller has already checked the property type, so this cast holds; the converter
			// then re-parses the value from its text.
			var input = (TimeSpan)parameter;
			object output = timespanConverter.Convert(input, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture);
			if (output != null)
				return output.ToString();

			return string.Empty;
		}

		private string ConvertDateTimeToDateString(object parameter)
		{
			// The converter parses the ToString text of the DateTime and returns the current
			// culture's short date, or an empty string when parsing fails.
			object output = dateToStringConverter.Convert(parameter, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture);
			if (output != null)
				return output.ToString();

			return string.Empty;
		}

		private string GetPropertyValue(object value)
		{
			// Null references and SQL null types both become empty cells.
			if (value == null)
				return "";
			if (value is INullable && ((INullable)value).IsNull)
				return "";
			if (value is DateTime)
			{
				// Only an exact midnight writes the date alone; any time part, even half a second
				// (TotalSeconds 0.5), writes the full yyyy-MM-dd HH:mm:ss.
				if (((DateTime)value).TimeOfDay.TotalSeconds == 0)
					return ((DateTime)value).ToString("yyyy-MM-dd");
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
			}
			if (value is TimeSpan)
			{
				return GetTimeSpanValue(value);
			}

			string output = value.ToString();
			// Text containing a comma, quote or line break is wrapped in quotes with inner quotes
			// doubled, so a"b becomes "a""b" in the cell.
			if (output.Contains(",") || output.Contains("\"") || output.Contains("\n") || output.Contains("\r"))
				output = '"' + output.Replace("\"", "\"\"") + '"';

			return output;
		}

		private string GetTimeSpanValue(object value)
		{
			try
			{
				if (value is TimeSpan)
				{
					var timespan = (TimeSpan)value;
					// Uses the same layout as the converter, and hours can exceed 23, so 2 days 5
					// h gives 53:00:00.
					return string.Format("{0}:{1}:{2}", ((timespan.Days * 24) + timespan.Hours).ToString("00"), timespan.Minutes.ToString("00"), timespan.Seconds.ToString("00"));
				}
			}
			catch (Exception)
			{
			}
			// Reached when a formatting exception is swallowed or when the value is not a
			// TimeSpan.
			return "00:00:00";
		}

		public byte[] ExportToBytes()
		{
			// The header is always included, and GetBytes writes no byte order mark.
			return Encoding.UTF8.GetBytes(Export());
		}
	}
}
