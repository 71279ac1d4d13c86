/*
 * Prism module for user-ID capture support; Prism calls RegisterTypes and then OnInitialized, and
 * both are empty, so loading it registers and shows nothing while the constructor just keeps the
 * injected Unity container and region manager.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Windows;
using Unity;

namespace UserIdCaptureSupport
{
    public class UserIdCaptureSupportModule : IModule
    {

        private IRegionManager _regionManager;
        private IUnityContainer _container;

        public UserIdCaptureSupportModule(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
           
        }
    }
}
