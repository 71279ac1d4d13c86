using System;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Time window within a schedule, with its operation mode.
    /// </summary>
    public class ScheduleTime
    {
        //ID
        public int ID { get; set; }
        //Index
        public int Index { get; set; }
        //start time
        public string StartTime { get; set; }
        //end time
        public string EndTime { get; set; }
        //valid / invalid
        public Schedule_Operation_Mode Operation { get; set; }
    }
}
