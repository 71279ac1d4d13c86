/*
 * Prism module registration for the iris capture support assembly; it keeps the region manager it
 * is given, and both initialization hooks leave the container and regions unchanged.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NdmIrisModule
{
    public class NdmModuleIrisCaptureSupportModule : IModule
    {
        private IRegionManager _regionManager;

        public NdmModuleIrisCaptureSupportModule(IRegionManager regionManager)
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
