/*
 * Drives a screen shown while the server is unreachable. On navigation it subscribes to
 * data-service responses, shows a connection error and starts a one-second timer counting down
 * from 10. When the count reaches zero or the user presses retry, the timer is stopped and a
 * GET_DEVICE request payload is published. The response handler acts only on the response matching
 * that payload: success or an invalid license publishes a new application state, while a network
 * error restarts the countdown. Navigating away stops the timer and unsubscribes, and unloading
 * unsubscribes.
 */
namespace CyviLin.ViewModels
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Input;
    using Common.UI.EventAggregators;
    using NCheckStandalone;
    using NCheck.Core.LoggerUtil;
    using NCheck.Core.Model;
    using NCheck.Core.Resources;
    using NCheck.Core.Service;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Prism.Regions;
    public class ConnectionWaitingUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private IRegionManager _regionManager;
        private ILicensingService _licenseService;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        private Settings _settings;
        /// <summary>
        /// Created in OnNavigatedTo and set to null in OnNavigatedFrom, so it is null before the
        /// first navigation and after leaving the screen.
        /// </summary>
        private System.Timers.Timer _retryCountDownTimer;
        private int _retryCountDown;
        private string _retryStatusMessage;
        private string _connectionErrorMessage;
        private bool _isRetrying;
        /// <summary>
        /// Holds the most recently published retry request; responses are handled only when they
        /// compare equal to it.
        /// </summary>
        private NCheckDataServicePayload retryPayload;

        public int RetryCountDown
        {
            get { return _retryCountDown; }
            set { SetProperty<int>(ref _retryCountDown, value, "RetryCountDown"); }
        }
        public string RetryStatusMessage
        {
            get { return _retryStatusMessage; }
            set { SetProperty<string>(ref _retryStatusMessage, value, "RetryStatusMessage"); }
        }
        public string ConnectionErrorMessage
        {
            get { return _connectionErrorMessage; }
            set { SetProperty<string>(ref _connectionErrorMessage, value, "ConnectionErrorMessage"); }
        }
        public bool IsRetrying
        {
            get { return _isRetrying; }
            set { SetProperty<bool>(ref _isRetrying, value, "IsRetrying"); }
        }
        public ICommand RetryCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }
        /// <summary>
        /// Only resolves services and wires commands; subscribing and starting the countdown wait
        /// for OnNavigatedTo.
        /// </summary>
        public ConnectionWaitingUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IContainerProvider containerProvider = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _licenseService = containerProvider.Resolve<ILicensingService>();
            _clientInfo = containerProvider.Resolve<ClientInfo>();
            _settings = containerProvider.Resolve<INCheckSettings>().Settings;
            RetryCommand = new DelegateCommand(ActionRetryCommand);
            UnLoadedCommand = new DelegateCommand(UnLoadedControl);
        }

        /// <summary>
        /// Delivered on the UI thread because of the subscription option in OnNavigatedTo;
        /// responses for other operations or other payloads are ignored.
        /// </summary>
        private void AppEvents_NCheckResponse(Common.UI.EventAggregators.NCheckDataServicePayload result)
        {
            if (result.Operation == NCheckOperation.GET_DEVICE && result.Equals(retryPayload))
            {
                try
                {
                    // If Response is not an NCheckResponse<Device>, the cast yields null and
                    // reading StatusCode throws, which the catch below logs.
                    NCheckResponse<Device> response = result.Response as NCheckResponse<Device>;

                    // Status codes other than the three handled here take no action beyond
                    // clearing IsRetrying in the finally block.
                    switch (response.StatusCode)
                    {
                        case NCheckResponseStatus.SUCCESS:
                            _eventAggregator.GetEvent<NCheckStateChangedEvent>()
                                            .Publish(Common.UI.EventAggregators.NCheckState.START_ATTENDANCE);
                            break;
                        case NCheckResponseStatus.INVALID_LICENSE:
                            _logger.Error(response.StatusDescription);

                            _eventAggregator.GetEvent<NCheckStateChangedEvent>()
                                            .Publish(Common.UI.EventAggregators.NCheckState.CHECK_LICENSE);
                            break;
                        case NCheckResponseStatus.NETWORK_ERROR:
                            ConnectionErrorMessage = Resource.ErrorConnectingTheServer_Str;
                            _logger.Error("Connection Error");

                            // Start Timer
                            if (_retryCountDownTimer != null)
                            {
                                // The Elapsed handler is attached again because ActionRetryCommand
                                // detached it before sending the request; without this the
                                // restarted timer would tick but never count down.
                                _retryCountDownTimer.Elapsed += RetryCountDownCounter;
                                _retryCountDownTimer.Interval = 1000;

                                RetryCountDown = 10;
                                RetryStatusMessage = Resource.RetryingIn_Str + RetryCountDown.ToString() + Resource.Seconds_Str;
                                _retryCountDownTimer.Start();
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                finally
                {
                    // Runs whatever the status or exception, so the busy flag set in
                    // RetryGetDevice is cleared once a matching response arrives.
                    IsRetrying = false;
                }
            }
        }

        /// <summary>
        /// Only stops response handling; the timer is left as it is.
        /// </summary>
        private void UnLoadedControl()
        {
            // Unsubscribe from response
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                            .Unsubscribe(AppEvents_NCheckResponse);
        }

        private void txtRetrying_RetryExecution()
        {
            _logger.Error(Resource.Retrying_Str);
        }

        /// <summary>
        /// Reached from the retry command or from the countdown hitting zero, in which case it runs
        /// on the timer's thread. Stopping the timer and detaching its handler first prevents
        /// further ticks while the request is pending.
        /// </summary>
        private void ActionRetryCommand()
        {
            // Disabling Retry Status
            RetryCountDown = 10;
            RetryStatusMessage = Resource.Connecting_Str;

            _retryCountDownTimer.Stop();
            _retryCountDownTimer.Elapsed -= RetryCountDownCounter;

            // And retry to check
            RetryGetDevice();
        }

        /// <summary>
        /// Start retry count down
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void RetryCountDownCounter(object obj, ElapsedEventArgs args)
        {
            try
            {
                // Each tick lowers the count by one: starting from 10, the tenth tick at the 1000
                // ms interval brings it to 0, about ten seconds after the start.
                RetryCountDown--;
                RetryStatusMessage = Resource.RetryingIn_Str + RetryCountDown.ToString() + " seconds...";

                // Only an exact zero triggers the retry, and ActionRetryCommand resets the count
                // to 10 and detaches the handler so it does not go below zero.
                if (RetryCountDown == 0)
                {
                    ActionRetryCommand();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void RetryGetDevice()
        {
            try
            {
                // A fresh payload replaces the stored one, so the handler matches responses
                // against this latest request.
                retryPayload = new Common.UI.EventAggregators.NCheckDataServicePayload()
                {
                    Operation = Common.UI.EventAggregators.NCheckOperation.GET_DEVICE
                };

                // Set before publishing and cleared only in the response handler, so it stays true
                // until a matching response is received.
                IsRetrying = true;
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>()
                                .Publish(retryPayload);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private async Task<NCheckResponse<Device>> GetDevice()
        {
            NCheckResponse<Device> ret = new NCheckResponse<Device>();
            await Task.Run(() =>
            {
                var nCheckService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                ret = nCheckService?.GetDevice();
            });

            return ret;
        }

        #region INavigationAware Members

        /// <summary>
        /// Returning true lets the navigation framework reuse this instance instead of creating a
        /// new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Nulling the timer makes a later network-error response skip restarting the countdown;
        /// the displayed text is reset for the next visit.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (_retryCountDownTimer != null)
            {
                _retryCountDownTimer.Stop();
                _retryCountDownTimer.Elapsed -= RetryCountDownCounter;
                _retryCountDownTimer = null;
            }

            ConnectionErrorMessage = "";
            RetryCountDown = 10;
            RetryStatusMessage = "";

            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                            .Unsubscribe(AppEvents_NCheckResponse);
        }

        /// <summary>
        /// Each visit builds a new timer and subscribes again; OnNavigatedFrom undoes both when
        /// leaving.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Subscribe to responses
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                            .Subscribe(AppEvents_NCheckResponse, ThreadOption.UIThread);

            // The screen opens already in the error state, with the countdown shown from 10.
            ConnectionErrorMessage = Resource.ErrorConnectingTheServer_Str;
            _logger.Error("Connection Error");

            // Start Timer
            _retryCountDownTimer = new System.Timers.Timer();
            _retryCountDownTimer.Elapsed += RetryCountDownCounter;
            _retryCountDownTimer.Interval = 1000;

            RetryCountDown = 10;
            RetryStatusMessage = Resource.RetryingIn_Str + RetryCountDown.ToString() + Resource.Seconds_Str;
            _retryCountDownTimer.Start();
        }

        #endregion
    }
}
