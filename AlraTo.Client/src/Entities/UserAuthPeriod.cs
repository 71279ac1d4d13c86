/*
 * A user's start and end date-times, held as strings, with an integer Used value.
 */
namespace AlraTo.Client.Entities
{
    public class UserAuthPeriod
    {
        public string UserUUID { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public int Used { get; set; }
    }
}
