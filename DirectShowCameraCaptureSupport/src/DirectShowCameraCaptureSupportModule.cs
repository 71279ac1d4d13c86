/*
 * Prism module that keeps the region manager handed in by the container, but both IModule hooks
 * have empty bodies, so loading it registers no types and fills no regions.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace DirectShowCameraCaptureSupport
{
    public class DirectShowCameraCaptureSupportModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public DirectShowCameraCaptureSupportModule(IRegionManager regionManager)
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
