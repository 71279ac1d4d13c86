/*
 * Carries a person's authentication data, roster items, restricted locations and leave-and-mission
 * entries, bound by Newtonsoft.Json to the named JSON keys; any of these lists may be null.
 */
namespace NCheck.Core.Model;

using Newtonsoft.Json;
using System.Collections.Generic;

public class PersonUpdateData
{
	[JsonProperty("authenticationData")]
	public List<AuthenticationData>? AuthenticationData
	{
		get; set;
	}

	[JsonProperty("rosterItems")]
	public List<RosterItem>? RosterItems
	{
		get; set;
	}

	[JsonProperty("restrictedLocations")]
	public List<RestrictedLocation>? RestrictedLocations
	{
		get; set;
	}

	[JsonProperty("leaveAndMissions")]
	public List<LeaveAndMission>? LeaveAndMissions
	{
		get; set;
	}
}
