/*
 * Prism module that registers the control panel views, plus two shared views from Common.UI, for
 * region navigation and then shows InitializingUserControl in ContentRegion. The injected region
 * manager is stored by the constructor and used inside RegisterTypes, while OnInitialized does
 * nothing.
 */
using ControlPanelUI.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Net;
using System.Net.Security;

namespace ControlPanelUI
{
    public class ControlPanelUIModule : IModule
    {
        IRegionManager _regionManager;

        public ControlPanelUIModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The handler returns true only when sslPolicyErrors is None, so a server certificate
            // with any chain or name error makes the HTTPS request fail.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            containerRegistry.RegisterForNavigation<InitializingUserControl>();
            containerRegistry.RegisterForNavigation<ControlPanelUserControl>();
            containerRegistry.RegisterForNavigation<BarcodeQrCodeCaptureUserControl>();
            containerRegistry.RegisterForNavigation<RequestServerUserControl>();
            containerRegistry.RegisterForNavigation<ControlPanelConnectionFailedUserControl>();
            containerRegistry.RegisterForNavigation<Common.UI.Views.BiometricEnrollUserControl>();
            containerRegistry.RegisterForNavigation<Common.UI.Views.BarcodeRFIDCaptureUserControl>();
            // Runs after the registrations because navigation looks up the view by the name
            // InitializingUserControl, which RegisterForNavigation maps to that type.
            _regionManager.RequestNavigate("ContentRegion", "InitializingUserControl");
        }
    }
}
