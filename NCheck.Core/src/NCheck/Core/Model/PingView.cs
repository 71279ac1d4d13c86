/*
 * Pairs a list of device updates with service info, bound by Newtonsoft.Json to the named JSON
 * keys; either may be null.
 */
namespace NCheck.Core.Model;

using Newtonsoft.Json;
using System.Collections.Generic;

public class PingView
{
	[JsonProperty("deviceUpdates")]
	public List<DeviceUpdate>? DeviceUpdates
	{
		get; set;
	}

	[JsonProperty("serviceInfo")]
	public ServiceInfo? ServiceInfo
	{
		get; set;
	}
}
