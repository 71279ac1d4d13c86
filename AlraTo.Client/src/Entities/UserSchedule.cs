/*
 * Links a user ID to an integer schedule number.
 */
namespace AlraTo.Client.Entities
{
    public class UserSchedule
    {
        public string UserID { get; set; }
        public int Schedule { get; set; }
    }
}
