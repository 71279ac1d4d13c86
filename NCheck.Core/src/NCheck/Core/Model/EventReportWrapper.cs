/*
 * Pairs an event report with the time of its event.
 */
namespace NCheck.Core.Model
{
    using Newtonsoft.Json;


    public class EventReportWrapper
    {
        public EventReport EventReport { get; set; }

        public System.DateTime EventTime { get; set; }
    }
}
