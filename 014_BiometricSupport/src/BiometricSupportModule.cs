using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BiometricSupport
{
    public class BiometricSupportModule : IModule
    {
        private IRegionManager _regionManager;


        public BiometricSupportModule(IRegionManager regionManager)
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
