/*
 * Carries one DeviceOperationStatus reading along with the inherited ClientInfo fields.
 */
namespace AlraTo.Client.Events
{
    public class DeviceStatusEventArgs : Entities.ClientInfo
    {
        public Enums.DeviceOperationStatus Status { get; set; }
    }
}
