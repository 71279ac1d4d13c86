namespace NCheck.Core.Model;

using CsvHelper.Configuration;
using NCheck.Core.Util;

public class EventLogMap : ClassMap<EventLogPairView>
{
	public EventLogMap()
	{
		var converter = new NullableCsvStringConverter();

		Map(m => m.PersonEmployeeCode).Name("personEmployeeCode");
		Map(m => m.PersonSystemId).Name("personSystemId").TypeConverter(converter).Optional();
		Map(m => m.TaskSystemId).Name("taskSystemId").TypeConverter(converter).Optional();
		Map(m => m.CheckinTime).Name("checkinTime").Optional();
		Map(m => m.CheckinTimezone).Name("checkinTimezone").Optional();
		Map(m => m.CheckinLatitude).Name("checkinLatitude").TypeConverter(converter).Optional();
		Map(m => m.CheckinLongitude).Name("checkinLongitude").TypeConverter(converter).Optional();
		Map(m => m.CheckinAddress).Name("checkinAddress").TypeConverter(converter).Optional();
		Map(m => m.CheckinDescription).Name("checkinDescription").TypeConverter(converter).Optional();
		Map(m => m.CheckoutTime).Name("checkoutTime").Optional();
		Map(m => m.CheckoutTimezone).Name("checkoutTimezone").Optional();
		Map(m => m.CheckoutLatitude).Name("checkoutLatitude").TypeConverter(converter).Optional();
		Map(m => m.CheckoutLongitude).Name("checkoutLongitude").TypeConverter(converter).Optional();
		Map(m => m.CheckoutAddress).Name("checkoutAddress").TypeConverter(converter).Optional();
		Map(m => m.CheckoutDescription).Name("checkoutDescription").TypeConverter(converter).Optional();
		Map(m => m.JobCode).Name("jobCode").TypeConverter(converter).Optional();
		Map(m => m.ShiftStart).Name("shiftStart").Optional();
		Map(m => m.ShiftSpanSeconds).Name("shiftSpanSeconds").Optional();
		Map(m => m.WorkHours).Name("workHours").Optional();
		Map(m => m.IsOtEnabled).Name("isOtEnabled").Optional();
		Map(m => m.OtStart).Name("otStart").Optional();
		Map(m => m.OtSpanSeconds).Name("otSpanSeconds").Optional();
		Map(m => m.IsLimitOT).Name("isLimitOT").Optional();
		Map(m => m.MaxOT).Name("maxOT").Optional();
	}
}
