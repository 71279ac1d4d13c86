using System;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Per-user special day entry naming a date and a schedule time index.
    /// </summary>
    public class SpecialDay
    {
        //N (Normal)/ S (Special Day) 
        public Schedule_Type Type { get; set; }
        //User Unique ID
        public string UserID { get; set; }
        //Date
        public string Date { get; set; }
        //Schedule time use index
        public int ScheduleTI { get; set; }
    }
}
