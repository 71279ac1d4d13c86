using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Input;

namespace ControlPanelUI.ViewModels
{
    public class ControlPanelConnectionFailedUserControlViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;

        public ICommand RetryCommand { get; set; }

        public ControlPanelConnectionFailedUserControlViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            RetryCommand = new DelegateCommand(Retry);
        }

        private void Retry()
        {
            NavigationParameters np = new NavigationParameters();
            np.Add("tryToConnectFromConnectinFailed", "true");
            _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
        }
    }
}
