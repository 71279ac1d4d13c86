/*
 * Describes the single user-ID source as a keyboard scanner of peripheral type USER_ID; its
 * HardwareId simply mirrors UserIdScannerId, so the id assigned by its creator becomes its
 * hardware identity.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace UserIdCaptureSupport.Service.UserIdScanner
{
    public class UserIdScanner : IKeyboardScanner
    {
        public string Name => "UserIdScaneer";
        public string UserIdScannerId { get; set; }
        public string HardwareId => UserIdScannerId;

        public PeripheralType PeripheralType => PeripheralType.USER_ID;
       
        public BindableBase ViewModel { get; set; }
        public void Dispose()
        {
        }
    }
}
