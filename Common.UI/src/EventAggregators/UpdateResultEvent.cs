using NCheck.Core.Model;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Common.UI.EventAggregators
{
    public class UpdateResultViewInfo
    {
        public Person Person { get; set; }

        // Previous event time used for update comparison
        public DateTime PreviousEventTime { get; set; }

        public EventLog UpdatedEventLog { get; set; }

        private long? _errorEventId;
        // Error event log Id
        public long? ErrorEventId
        {
            get
            {
                return _errorEventId;
            }
            set
            {
                _errorEventId = value;
            }
        }

        /// <summary>
        /// Used to store data for direct point update on the unidentified tile.
        /// It indicates which tile is to be updated.
        /// </summary>
        public UnidentifiedEventLogView UnidentifiedEventLogView { get; set; }

        public UpdateResultViewInfo()
        {
            _errorEventId = -1;
        }
    }

    /// <summary>
    /// This class holds collections of updated data in three categories:
    /// Added, Edited and Deleted events.
    /// </summary>
    public class UpdateResultViewInfoCollection
    {
        public List<UpdateResultViewInfo> AddedEvents { get; set; }
        public List<UpdateResultViewInfo> EditedEvents { get; set; }
        public List<UpdateResultViewInfo> DeletedEvents { get; set; }

        public UpdateResultViewInfoCollection()
        {
            AddedEvents = new List<UpdateResultViewInfo>();
            EditedEvents = new List<UpdateResultViewInfo>();
            DeletedEvents = new List<UpdateResultViewInfo>();
        }
    }

    public class NCheckDataServicePayload
    {
        public Dictionary<string, object> ParameterMap { get; set; }
        public NCheckOperation Operation { get; set; }
        public object Request { get; set; }
        public object Response { get; set; }
    }

    /**
     * Request/response events used to communicate with the NCheck data service
     * through pub/sub.
     * */
    public class NCheckDataServiceRequestEvent : PubSubEvent<NCheckDataServicePayload>
    {
    }

    public class NCheckDataServiceResponseEvent : PubSubEvent<NCheckDataServicePayload>
    {
    }
}
