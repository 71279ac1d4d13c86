/*
 * Json.NET shape of a sync reply: one event log view plus its response status.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class SyncEventlogResponseView
    {
        [JsonProperty("syncEventlogView")]public SyncEventlogView SyncEventlogView { get; set; }

        [JsonProperty("responseStatus")] public NCheckResponseStatus ResponseStatus { get; set; }
    }
}
