/*
 * Sync payload of event logs, with updated ones as pairs and deleted ones listed separately.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NCheck.Core.Model;

public class SyncUpdatedEventlogsView
{
	[JsonProperty("updatedEventlogs")]
	public List<EventLogPairView> UpdatedEventlogs { get; set; }

	[JsonProperty("deletedEventlogs")]
	public List<SyncEventlogView> DeletedEventlogs { get; set; }
}
