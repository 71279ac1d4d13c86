/*
 * Drives a screen shown when data may be out of sync. On arrival it subscribes to sync results,
 * sets a status message and requests a server-to-client sync by publishing an aggregated event
 * from a thread-pool task. The result handler clears the busy flag. On failure it sets HasError
 * and shows a message so the user can retry; on success it publishes a state change to
 * CONTINUE_ATTENDANCE and clears the message. Leaving the screen resets the flags and drops the
 * subscription.
 */
using System;
using System.Reflection;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Events;
using Common.UI.EventAggregators;
using NCheck.Core.Resources;
using System.Windows.Input;
using Prism.Ioc;
using System.Windows;

namespace CyviLin.ViewModels
{
    public class TryDataSynchronizeUserControlViewModel : BindableBase, INavigationAware
    {
        #region Fields
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _statusMessage;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ILicensingService _licensingService;

        #endregion

        #region Properties

        public string StatusMessage
        {

            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {


            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private bool _hasError;
        public bool HasError
        {


            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public ICommand RetryCommand { get; set; }

        #endregion

        #region Constructor
        public TryDataSynchronizeUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._licensingService = ContainerLocator.Container.Resolve<ILicensingService>();
            RetryCommand = new DelegateCommand(RetrySyncData);
        }

        private void RetrySyncData()
        {
            this.StatusMessage = Resource.Retrying_Str;
            SynchronizeData();
        }
        #endregion
    

        #region Event Handler
        /// <summary>
        /// Runs when SyncDataResultChangeEvent is published. Only a true result moves the
        /// application on; a false one keeps the user here for RetryCommand.
        /// </summary>
        private void DataSyncResultChanged(bool result)
        {
            IsBusy = false;
            if (!result)
            {
                HasError = true;
                StatusMessage = "Failed to synchronize data. Please check the server connection and try again";
                return;
            }
            this._eventAggregator.GetEvent<NCheckStateChangedEvent>()
               .Publish(NCheckState.CONTINUE_ATTENDANCE);

            HasError = false;
            StatusMessage = "";
        }
        #endregion
        /// <summary>
        /// Returning true lets the region reuse this instance. That is why subscribing and
        /// unsubscribing are paired in OnNavigatedTo and OnNavigatedFrom, so the handler is not
        /// added twice.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            HasError = false;
            StatusMessage = "";
            IsBusy = false;
            // Without this, a result arriving after the user has left would still change this
            // screen's state or publish CONTINUE_ATTENDANCE.
            this._eventAggregator.GetEvent<SyncDataResultChangeEvent>()
                .Unsubscribe(DataSyncResultChanged);
        }

        private async void SynchronizeData()
        {
            IsBusy = true;
            // IsBusy is cleared by DataSyncResultChanged, not when this await ends, because the
            // sync outcome arrives only through SyncDataResultChangeEvent.
            await System.Threading.Tasks.Task.Run(() => { SyncDataWithServer(); });
           
        }

        private void SyncDataWithServer()
        {
            this._eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.SERVER_TO_CLIENT);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

            // Subscribing before the sync starts means a fast result is not missed.
            this._eventAggregator.GetEvent<SyncDataResultChangeEvent>()
                .Subscribe(DataSyncResultChanged);
            this.StatusMessage = "Data may not synchronized properly. Trying to synchronize data...";
            SynchronizeData();
        }


    }
}
