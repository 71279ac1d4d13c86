using System;

namespace NCheck.Core.Model
{
    public class IdentifyReportParams
    {
        /// <summary>
        /// Pass the modality during the registering of the event to limit uncessary identification. For example,
        /// providing "Face", will make sure the identification engine will only match face templates in the event you 
        /// are registering.
        /// </summary>
        public string Modality { get; set; }

        /// <summary>
        /// The date and time of the actual event
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// The time zone the event took place in
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// Latitude where the event took place
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// Longitude where the event took place
        /// </summary>
        public double Lon { get; set; }

        /// <summary>
        /// The address for @a lat and @a lon
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The image data - can be empty
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The template data - one can only choose image or template as input - not both
        /// </summary>
        public byte[] Template { get; set; }

        /// <summary>
        /// The origin of the event (StandardUI, CustomUI, HostServiceStandardMode, HostServiceCustomMode)
        /// </summary>
        public EventOrigin Origin { get; set; }

        /// <summary>
        /// One can use this field to include a reason for the identification request
        /// </summary>
        public string BypassMessage { get; set; }
    }
}
