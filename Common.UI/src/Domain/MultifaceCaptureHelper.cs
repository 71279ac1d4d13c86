/*
 * Static shared state for a multi-face capture. It holds lists of identified people, event
 * reports, group faces and faces marked for recording, plus the captured image and the peripheral.
 * Every list except UnIdentifiedPersonList starts empty; that one starts null. All members are
 * shared by every caller until they are reassigned.
 */
using NCheck.Core.Model;
using System.Collections.Generic;
using System.Drawing;

namespace Common.UI.Domain
{
    public static class MultifaceCaptureHelper
    {
        public static List<IdentifiedPersonView> IdentifiedPersonList { get; set; } = new List<IdentifiedPersonView>();
        public static List<IdentifiedPersonView> UnIdentifiedPersonList { get; set; }
        public static List<EventReport> EventReportList { get; set; } = new List<EventReport>();
        public static List<GroupPerson> MarkedForRecordingGroupPersonList { get; set;} = new List<GroupPerson>();
        public static List<GroupPerson> GroupPersonList { get; set; } = new List<GroupPerson>();
        public static Bitmap MultifaceImage { get; set; }    

        public static Peripheral Peripheral { get; set; }

    }
}
