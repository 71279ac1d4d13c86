/*
 * Registers this project's views, plus a shared biometric enroll view, for Prism region
 * navigation, then on initialization adds a certificate check and shows the first view. Prism
 * calls RegisterTypes before OnInitialized, so the view names exist by the time the navigation
 * request runs.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ControPanelLiteUI.Views;

namespace ControPanelLiteUI
{
    public class ControPanelLiteUIModule : IModule
    {
        IRegionManager _regionManager;
        public ControPanelLiteUIModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Accepts a server certificate only when there are no SSL policy errors. Because the
            // handler is added with +=, if other handlers are attached, only the last one's return
            // value decides.
            ServicePointManager.ServerCertificateValidationCallback += delegate (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };

            // The name matches the class name that RegisterForNavigation uses as the key by
            // default.
            _regionManager.RequestNavigate("ContentRegion", "InitializingUserControl");
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<InitializingUserControl>();
            containerRegistry.RegisterForNavigation<ControlPanelUserControl>();
            containerRegistry.RegisterForNavigation<FaceEnrollUserControl>();
            containerRegistry.RegisterForNavigation<IrisEnrollUserControl>();
            containerRegistry.RegisterForNavigation<FingerEnrollUserControl>();
            containerRegistry.RegisterForNavigation<RequestServerUserControl>();
            containerRegistry.RegisterForNavigation<Common.UI.Views.BiometricEnrollUserControl>();
        }
    }
}
