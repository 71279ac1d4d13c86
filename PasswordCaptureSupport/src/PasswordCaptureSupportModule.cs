/*
 * Prism module whose type-registration and initialization hooks are both empty, so loading it adds
 * no services or views.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace PasswordCaptureSupport
{
    public class PasswordCaptureSupportModule : IModule
    {
        private IRegionManager _regionManager;

        public PasswordCaptureSupportModule(IRegionManager regionManager)
        {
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
