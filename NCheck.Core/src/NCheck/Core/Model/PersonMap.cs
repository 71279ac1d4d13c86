/*
 * Tells CsvHelper how to map person CSV columns onto Person properties by header name.
 */
namespace NCheck.Core.Model;

using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using NCheck.Core.Util;

public class PersonMap : ClassMap<Person>
{
	public PersonMap()
	{
		// One converter instance is shared by every column mapped through it below.
		var converter = new NullableCsvStringConverter();

		// Employee code and names lack Optional(), so a file without these headers fails CsvHelper
		// header validation unless the reader's configuration turns that off.
		Map(m => m.EmployeeCode).Name("employeeCode");
		Map(m => m.FirstName).Name("firstName");
		Map(m => m.LastName).Name("lastName");
		// Email is required like the names, but its text still goes through the nullable
		// converter.
		Map(m => m.EMail).Name("email").TypeConverter(converter);
		// Optional() lets the file leave out this and the following headers, and the property is
		// then not set from the row.
		Map(m => m.Telephone).Name("primaryTelephone").TypeConverter(converter).Optional();
		Map(m => m.Address1).Name("address1").TypeConverter(converter).Optional();
		Map(m => m.Address2).Name("address2").TypeConverter(converter).Optional();
		Map(m => m.City).Name("city").TypeConverter(converter).Optional();
		Map(m => m.Country).Name("country").TypeConverter(converter).Optional();
		Map(m => m.State).Name("stateProvinceRegion").TypeConverter(converter).Optional();
		Map(m => m.ZipCode).Name("zipOrPostalCode").TypeConverter(converter).Optional();
		Map(m => m.Barcode).Name("barCode").TypeConverter(converter).Optional();
		Map(m => m.RFIDCode).Name("rfid").TypeConverter(converter).Optional();
	}
}
