/*
 * Holds a visit-scheduling configuration as seven private fields, each exposed through a property
 * that Newtonsoft.Json maps to a fixed camel-case key. Every accessor only reads or writes its
 * backing field, with no checks, so any long, int, bool or string value is accepted as given. The
 * constructor switches on public access and automatic scheduling, while the other fields keep
 * their language defaults. Because Newtonsoft.Json builds objects through the public parameterless
 * constructor before setting the keys it finds, a JSON document that omits publicAccessible or
 * autoSchedule yields true for them, not false.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class VisitScheduleConfig
    {
        /// <summary>
        /// Stays 0 until set or read from JSON.
        /// </summary>
        private long id;

        private bool publicAccessible;

        private bool kioskAccessible;

        private bool autoSchedule;

        private int slotTime;

        private int slotOccupancy;

        /// <summary>
        /// Null by default, and null stays possible after deserialization.
        /// </summary>
        private string feedbackViewTemplate;

        /// <summary>
        /// The JsonProperty name, not the C# property name, fixes the key used on read and write,
        /// so renaming the property keeps the same JSON key.
        /// </summary>
        [JsonProperty("id")]
        public long Id
        {
            // NoInlining keeps each accessor a real method call in the JIT without changing what
            // it returns.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                id = value;
            }
        }

        [JsonProperty("publicAccessible")]
        public bool PublicAccessible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return publicAccessible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                publicAccessible = value;
            }
        }

        [JsonProperty("kioskAccessible")]
        public bool KioskAccessible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return kioskAccessible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                kioskAccessible = value;
            }
        }

        [JsonProperty("autoSchedule")]
        public bool AutoSchedule
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return autoSchedule;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                autoSchedule = value;
            }
        }

        [JsonProperty("slotTime")]
        public int SlotTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return slotTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                slotTime = value;
            }
        }

        [JsonProperty("slotOccupancy")]
        public int SlotOccupancy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return slotOccupancy;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                slotOccupancy = value;
            }
        }

        [JsonProperty("feedbackViewTemplate")]
        public string FeedbackViewTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return feedbackViewTemplate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                feedbackViewTemplate = value;
            }
        }

        /// <summary>
        /// A missing JSON key leaves the value set here in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisitScheduleConfig()
        {
            // Only these two flags start true; kioskAccessible stays false, and slotTime and
            // slotOccupancy stay 0.
            publicAccessible = true;
            autoSchedule = true;
        }
    }
}
