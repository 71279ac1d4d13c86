using System.Linq;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    /// <summary>
    /// Adds or edits a network (surveillance) camera of the preferences, as AddEditSerialScannerUserControlViewModel does for serial scanners
    /// </summary>
    public class AddEditNetworkCameraUserControlViewModel : BindableBase
    {
        private PreferencesUserControlViewModel _preferencesVM;
        private SurveillanceCamera _surveillanceCamera;

        public SurveillanceCamera SurveillanceCamera
        {
            get { return _surveillanceCamera; }
            set { SetProperty(ref _surveillanceCamera, value); }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public AddEditNetworkCameraUserControlViewModel(PreferencesUserControlViewModel preferencesUserControlViewModel, SurveillanceCamera surveillanceCamera, bool isEdit)
        {
            _preferencesVM = preferencesUserControlViewModel;
            SurveillanceCamera = surveillanceCamera;
            Title = isEdit ? Resource.PreferenceEditNetworkCamera_Str : Resource.PreferenceAddNetworkCamera_Str;
            SaveCommand = new DelegateCommand(SaveClick);
            CancelCommand = new DelegateCommand(CancelClick);
        }

        private void CancelClick()
        {
            _preferencesVM.AddEditNetworkCameraUserControlViewModel = null;
        }

        private void SaveClick()
        {
            if (IsDataValid())
            {
                _preferencesVM.UpdateSurveillanceCameras(SurveillanceCamera);
            }
        }

        private bool IsDataValid()
        {
            if (string.IsNullOrWhiteSpace(SurveillanceCamera.Name) || string.IsNullOrWhiteSpace(SurveillanceCamera.Url))
            {
                ErrorMessage = Resource.EmptyCameraNameOrURLIsNotAllowed_Str;
                return false;
            }

            if (_preferencesVM.SurveillanceCameraList.Any(x => x.HardwareId != SurveillanceCamera.HardwareId && x.Name == SurveillanceCamera.Name))
            {
                ErrorMessage = Resource.DuplaicateCameraNamesAreNotAllowed_Str;
                return false;
            }

            return true;
        }
    }
}
