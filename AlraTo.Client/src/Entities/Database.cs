/*
 * Property bag with an integer size, a file string and a status string.
 */
namespace AlraTo.Client.Entities
{
    public class Database
    {
        public int Size { get; set; }
        public string File { get; set; }
        public string Status { get; set; }
    }
}
