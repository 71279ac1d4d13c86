/*
 * Carries peripheral data for sync with its peripheral code and sub-type, string, raw and template
 * data, and compliance values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NCheck.Core.Model;

public class SyncUnIdentifiedIdDataView
{
	[JsonProperty("peripheralCode")]
	public string PeripheralCode { get; set; }

	[JsonProperty("idDataSubType")]
	public PeripheralType IdDataSubType { get; set; }

	[JsonProperty("strData")]
	public string StrData { get; set; }

	/// <summary>
	/// Newtonsoft writes byte arrays as base64 strings.
	/// </summary>
	[JsonProperty("rawData")]
	public byte[] RawData { get; set; }

	[JsonProperty("templateData")]
	public byte[] TemplateData { get; set; }

	[JsonProperty("complianceValues")]
	public List<ComplianceValue> ComplianceValues { get; set; }
}
