/*
 * ClientInfo carries an IP address and serial number; DeviceInfo extends it with a model and a
 * name.
 */
namespace AlraTo.Client.Entities
{
    public class ClientInfo
    {
        public string IPAddress { get; set; }
        public string SerialNumber { get; set; }
    }

    public class DeviceInfo : ClientInfo
    {
        public string Model { get; set; }
        public string Name { get; set; }
    }
}
