/*
 * Property bag with snake_case names for model, name, serial number and lock UID.
 */
namespace AlraTo.Client.Entities
{
    class ConnectionData
    {
        public string model { get; set; }
        public string name { get; set; }
        public string serial_number { get; set; }
        public string lock_uid { get; set; }
    }
}
