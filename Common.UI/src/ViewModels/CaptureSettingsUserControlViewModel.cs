using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service.Camera;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Common.UI.ViewModels
{
    public class CaptureSettingsUserControlViewModel : BindableBase
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ReusableCameraUserControlViewModel _camera;

        public IList<CaptureSize> CaptureSizes { get; }

        public IList<int> RotationAngles { get; } = new List<int> { 0, 90, 180, 270 };

        private CaptureSize _selectedCaptureSize;

        public CaptureSize SelectedCaptureSize
        {
            get => _selectedCaptureSize;
            set => SetProperty(ref _selectedCaptureSize, value);
        }

        private int _rotationAngle;

        public int RotationAngle
        {
            get => _rotationAngle;
            set => SetProperty(ref _rotationAngle, value);
        }

        private bool _captureMirrored;

        public bool CaptureMirrored
        {
            get => _captureMirrored;
            set => SetProperty(ref _captureMirrored, value);
        }

        public DelegateCommand ApplyCommand { get; }

        public CaptureSettingsUserControlViewModel(ReusableCameraUserControlViewModel camera)
        {
            _camera = camera;
            ApplyCommand = new DelegateCommand(() => _camera.CaptureSettingsChanged(GetCaptureSettings()));
            var device = camera?.CurrentCamera?.Camera;
            CaptureSizes = device?.CaptureSizes?.ToList() ?? new List<CaptureSize>();
            if (device == null)
                return;
            try
            {
                _selectedCaptureSize = CaptureSizes.FirstOrDefault(x => x.Width == device.CaptureWidth && x.Height == device.CaptureHeight
                    && x.Fps == device.Fps && x.ColorDepth == device.CaptureBitsPerPixel)
                    ?? CaptureSizes.FirstOrDefault(x => x.Width == device.CaptureWidth && x.Height == device.CaptureHeight);
                _rotationAngle = device.Rotate;
                _captureMirrored = device.FlipHorizontal;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public CaptureSettings GetCaptureSettings()
        {
            var device = _camera?.CurrentCamera?.Camera;
            return new CaptureSettings()
            {
                CaptureWidth = SelectedCaptureSize?.Width ?? device?.CaptureWidth ?? 640,
                CaptureHeight = SelectedCaptureSize?.Height ?? device?.CaptureHeight ?? 480,
                ColorDepth = SelectedCaptureSize?.ColorDepth ?? device?.CaptureBitsPerPixel ?? 32,
                Fps = SelectedCaptureSize?.Fps ?? device?.Fps ?? 30,
                CaptureMirrored = CaptureMirrored,
                RotationAngle = RotationAngle
            };
        }
    }
}
