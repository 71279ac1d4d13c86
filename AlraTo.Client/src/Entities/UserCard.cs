/*
 * A card string with its integer SubID and a remark.
 */
namespace AlraTo.Client.Entities
{
    public class UserCard
    {
        public int SubID { get; set; }
        public string Card { get; set; }
        public string Remark { get; set; }
    }
}
