using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;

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
    }
}
