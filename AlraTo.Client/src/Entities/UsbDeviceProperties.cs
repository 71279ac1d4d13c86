/*
 * String properties that describe one USB device: address, description, manufacturer, location and
 * physical device object name.
 */
namespace AlraTo.Client.Entities
{
    public class UsbDeviceProperties
    {
        public string Address { get; set; }
        public string DeviceDescription { get; set; }
        public string manufacturer { get; set; }
        public string LocationInformation { get; set; }
        public string PhysicalDeviceObjectName { get; set; }
    }
}
