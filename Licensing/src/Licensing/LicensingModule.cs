/*
 * Prism module that registers the licensing service as a single shared instance and two user
 * controls as navigation targets, keeping the injected event aggregator in a field.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using NCheck.Core.Model;
using NCheck.Licensing.Service;
using Licensing.Views;

namespace Licensing
{
    public partial class LicensingModule : IModule
    {
        private IEventAggregator _eventAggrigator;

        public LicensingModule(IRegionManager regionManager, IEventAggregator eventAggrigator)
        {

            _eventAggrigator = eventAggrigator;
        }



        public void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // A singleton registration makes every resolve of ILicensingService return the same
            // LicensingServiceExt instance, so any state it holds is shared by all views.
            containerRegistry.RegisterSingleton<ILicensingService, LicensingServiceExt>();
            containerRegistry.RegisterForNavigation<SelectLicenseUserControl>();
            containerRegistry.RegisterForNavigation<CheckLicenseStatusUserControl>();
        }
    }
}
