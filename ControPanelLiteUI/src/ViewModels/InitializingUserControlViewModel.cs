/*
 * Acts as the view model for an initializing view that Prism navigates to. Each time the view is
 * navigated to, it publishes a control panel state-changed event carrying START_CONTROL_PANEL, and
 * it logs any failure instead of throwing. It exposes connection-error, busy and status-message
 * values for binding. It also takes the licensing service and settings from the global container.
 */
using Common.UI.EventAggregators;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service;
using NCheck.Core.Model;
using System;
using System.Reflection;

namespace ControPanelLiteUI.ViewModels
{
    public class InitializingUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger, keyed to the declaring type, is shared by all instances.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly IRegionManager _regionManager;
        private readonly Settings _settings;
        private readonly ILicensingService _licensingService;
        private IEventAggregator _eventAggregator;
        private bool _connectionError;
        private bool _isBusy;
        private string _statusMsg;

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public bool ConnectionError
        {
            get { return _connectionError; }
            set { SetProperty(ref _connectionError, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public string StatusMsg
        {
            get { return _statusMsg; }
            set { SetProperty(ref _statusMsg, value); }
        }

        public InitializingUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            // Services beyond the two parameters come from the global Prism container, which must
            // be set up before this view model is constructed.
            var container = ContainerLocator.Container;
            _eventAggregator = eventAggregator;

            _licensingService = container.Resolve<ILicensingService>();
            _settings = container.Resolve<INCheckSettings>().Settings;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse the existing instance for every navigation request
            // to this view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // This runs on every navigation to the view, so subscribers can receive the start
                // state more than once.
                _eventAggregator.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData
                {
                    State = NCheckWebControlPanelState.START_CONTROL_PANEL
                });

            }
            catch (Exception ex)
            {
                // Publishing errors are logged and swallowed so that navigation still completes.
                Log.Error(ex);
            }
        }
    }
}
