/*
 * Registers the standalone implementations of the admin and standalone service interfaces with the
 * Prism container when the module loads; initialization does no further work.
 */
using NCheck.Core.Service;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NCheckDatabase
{
    public class NCheckDatabaseModule : IModule
    {
        private IRegionManager _regionManager;

        public NCheckDatabaseModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Prism's Register is transient, so every resolve of either interface creates a new
            // service instance.
            containerRegistry.Register<INCheckAdminService, NCheckStandaloneAdminService>();
            containerRegistry.Register<INCheckStanaloneService, NCheckStandaloneService>();
        }
    }
}
