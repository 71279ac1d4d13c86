/*
 * Prism module for the core assembly. The container supplies a region manager, which the
 * constructor stores. Prism calls RegisterTypes and then OnInitialized, and neither changes the
 * container or regions.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NCheck.Core
{
    public class CoreModule : IModule
    {
        // CTOR
        public CoreModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        // DECLARE
        private IRegionManager _regionManager;

        // FUNCTIONS
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
