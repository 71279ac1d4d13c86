/*
 * Registers the login and control-panel views with Prism's container so regions can navigate to
 * them. The injected region manager is kept in a field, and OnInitialized, which runs after
 * registration, does nothing.
 */
using NCheckStandalone.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Runtime.CompilerServices;

namespace NCheckStandalone
{
    public class NCheckStandaloneModule : IModule
    {
        private IRegionManager _regionManager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckStandaloneModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // By default Prism's RegisterForNavigation keys each view by its type name, so
            // navigation requests must use that exact name.
            containerRegistry.RegisterForNavigation<LoginStandaloneUserControl>();
            containerRegistry.RegisterForNavigation<StandaloneControlPanel>();
        }
    }
}
