using System;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Schedule entry tying a schedule time to a repeat rule.
    /// </summary>
    public class Schedule
    {
        //ID
        public int ID { get; set; }
        //Index
        public int Index { get; set; }
        //Schedule UI
        public int ScheduleTime { get; set; }
        //Normal / Specialday
        public Schedule_Type Type { get; set; }
        //Repeat Every day / week / month
        public Schedule_Repeat_Type Condition { get; set; }
        //Week / Month
        public int RepeatDay { get; set; }
        //Start Date ( format : YYYYMMDD / empty ), case of None, Daily - empty
        public string StartDate { get; set; }
    }
}
