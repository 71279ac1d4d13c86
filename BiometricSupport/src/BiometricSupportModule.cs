/*
 * Prism module that registers the biometric services with the dependency container when the module
 * is loaded; its initialization step adds nothing beyond those registrations.
 */
using BiometricSupport.Service;
using NCheck.Core.Service;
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
            // Named singleton registration: resolving under this name returns one shared instance.
            containerRegistry.RegisterSingleton<IBiometricMatchingService, BiometricMatchingService>("BiometricMatchingService");
            // Plain registration, so each resolve creates a new BiometricService.
            containerRegistry.Register<IBiometricService, BiometricService>();
        }
    }
}
