using Prism.Mvvm;
using System;

namespace NCheck.Core.Service.Keyboard
{
    public interface IKeyboardScanner : ICaptureDevice, IDisposable
    {
        BindableBase ViewModel { get; set; }
    }

    public interface IUserIdScannerService : IKeyboardScannerService
    {
    }

    public interface IPasswordScannerService : IKeyboardScannerService
    {
    }
}
