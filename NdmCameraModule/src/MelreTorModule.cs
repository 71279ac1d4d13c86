/*
 * Prism module that stores the region manager passed to its constructor but registers no types and
 * does nothing when initialized.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NdmCameraModule
{
    public class MelreTorModule : IModule
    {
        private IRegionManager _regionManager;

        public MelreTorModule(IRegionManager regionManager)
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
