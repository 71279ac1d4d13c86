/*
 * Prism module that takes the region manager by constructor injection and keeps it; its
 * registration and initialization hooks add nothing.
 */
using NCheck.Core;
using NCheck.Core.Service;
using TorlaRen.Service.Fp;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace TorlaRen
{
    public class TorlaRenModule : IModule
    {
        private IRegionManager _regionManager;

        public TorlaRenModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Prism calls this before OnInitialized.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
