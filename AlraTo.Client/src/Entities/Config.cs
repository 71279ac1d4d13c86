/*
 * One titled setting with a slot for each of string, int, float and bool values.
 */
namespace AlraTo.Client.Entities
{
    public class Config
    {
        public string title { get; set; }
        public string valString { get; set; }
        public int valInt { get; set; }
        public float valFloat { get; set; }
        public bool valBool { get; set; }
    }
}
