/*
 * Prism module that makes the initializing view available to region navigation and keeps the
 * injected region manager and event aggregator in fields.
 */
using NCheckLicensing.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace NCheckLicensing;

public class NCheckLicensingModule : IModule
{
    IRegionManager _regionManager;
    IEventAggregator _eventAggregator;

    public NCheckLicensingModule(IRegionManager regionManager, IEventAggregator eventAggregator)
    {
        _regionManager = regionManager;
        _eventAggregator = eventAggregator;
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // With no name given, the view is registered under its class name, so navigation requests
        // must use "InitializingUserControl".
        containerRegistry.RegisterForNavigation<InitializingUserControl>();
    }
}
