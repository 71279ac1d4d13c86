/*
 * Holds one record linking a person to a pass, identified by ids and optional navigation objects,
 * with a validity window and audit timestamps. Newtonsoft attributes set the JSON names and date
 * conversion, and data annotations set the database key.
 */
namespace NCheck.Core.Model;

using Newtonsoft.Json;
using NCheck.Core.Util;
using Prism.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

public class PassAssignment : BindableBase
{

	/// <summary>
	/// Key plus Identity means the database assigns this value on insert.
	/// </summary>
	[JsonProperty("passAssignmentId")]
	[Key]
	[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
	public long PassAssignmentId
	{
		get;
		set;
	}

	[JsonProperty("systemId")]
	public string? SystemId
	{
		get; set;
	}

	/// <summary>
	/// The JSON name differs from the property name, so JSON data must use "assignedPersonId".
	/// </summary>
	[JsonProperty("assignedPersonId")]
	public long PersonId
	{
		get;
		set;
	}

	[JsonProperty("personView")]
	public Person? Person
	{
		get; set;
	}

	[JsonProperty("assignedPassId")]
	public long PassId
	{
		get; set;
	}

	/// <summary>
	/// JsonIgnore excludes this property from JSON, so the pass link travels only as PassId.
	/// </summary>
	[JsonIgnore]
	[JsonProperty("assignedPass")]
	public Pass? Pass
	{
		get; set;
	}

	[JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
	[JsonProperty("validFrom", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime ValidFrom
	{
		get; set;
	}

	[JsonProperty("validTo", NullValueHandling = NullValueHandling.Ignore)]
	[JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
	public DateTime? ValidTo
	{
		get; set;
	}

	/// <summary>
	/// With NullValueHandling.Ignore, a null value leaves the key out of written JSON.
	/// </summary>
	[JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
	[JsonProperty("deletedAt", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime? DeletedAt
	{
		get; set;
	}

	[JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
	[JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime CreatedAt
	{
		get; set;
	}

	[JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
	[JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
	public DateTime? ModifiedAt
	{
		get; set;
	}
}
