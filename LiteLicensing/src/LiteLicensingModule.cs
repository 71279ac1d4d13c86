/*
 * Registers a licensing service and a DirectShow camera service as single instances when Prism
 * calls RegisterTypes, so every resolve of ILicensingService or ICameraService returns the same
 * object; OnInitialized adds nothing.
 */
using NCheck.Core.Model;
using NCheck.Core.Service.Camera;
using DirectShowCameraCaptureSupport.Service.Camera;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using LiteLicensing.Service;

namespace LiteLicensing
{
    public class LiteLicensingModule : IModule
    {
        private IRegionManager _regionManager;

        public LiteLicensingModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Both objects are built here at registration time, before anything resolves them.
            containerRegistry.RegisterInstance(typeof(ILicensingService), new NCheckLiteLicensingService());
            containerRegistry.RegisterInstance(typeof(ICameraService), new DirectShowCameraService());
        }
    }
}
