using ControlPanelUI.Domain;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Networking;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ControlPanelUI.ViewModels
{
    public class RequestServerUserControlViewModel : BindableBase, INavigationAware
    {
        #region Private
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        /// <summary>
        /// The current discovery probe. It is kept so the beacon handler and OnNavigatedFrom can
        /// stop it.
        /// </summary>
        private Probe probe=null;
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private string _error;
        public string Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value); }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        /// <summary>
        /// The address as typed or discovered, which may have no scheme, for example "srv01:8443".
        /// </summary>
        string _serverUrlRelative;
        public string ServerUrlRelative
        {
            get { return _serverUrlRelative; }
            set { SetProperty(ref _serverUrlRelative, value); }
        }
        public ICommand ContinueCommand { get; set; }
        public ICommand SearchNetworkCommand { get; set; }

        #endregion

        #region ctor
        public RequestServerUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();
            ContinueCommand = new DelegateCommand(Continue);
            SearchNetworkCommand = new DelegateCommand(SearchNetwork);
        }

        #endregion

        #region Private
        bool ValidateData()
        {
            Uri validatedUri = null;
            if (!String.IsNullOrWhiteSpace(ServerUrlRelative) && Uri.TryCreate(GetServerUrl(), UriKind.Absolute, out validatedUri))
            {
                return true;
            }
            return false;
        }

        string GetServerUrl()
        {
            return ServerUrlRelative.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? ServerUrlRelative : "https://" + ServerUrlRelative;
        }

        private void SearchNetwork()
        {
            try
            {
                // StartNew returns at once, and DiscoverServer catches its own exceptions. This
                // catch therefore only sees failures to schedule the task.
                Task.Factory.StartNew(() => DiscoverServer());
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void DiscoverServer()
        {
                try
                {

                    // IsBusy doubles as the guard against starting a second probe while a search
                    // is still running.
                    if (IsBusy)
                        return;

                    IsBusy = true;

                    // Handlers are attached before Start so updates raised once the probe runs
                    // reach this view model.
                    probe = new Probe("NCheck5");
                    probe.BeaconsUpdated += Probe_BeaconsUpdated;
                    probe.OnStopped += Probe_OnStopped;
                    probe.Start();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                finally
                {
                }
        }

        /// <summary>
        /// Ends the busy state when the probe reports it has stopped.
        /// </summary>
        private void Probe_OnStopped()
        {
            IsBusy = false;
        }

        private void Probe_BeaconsUpdated(System.Collections.Generic.IEnumerable<BeaconLocation> beacons)
        {
            // An empty update is ignored and the probe keeps searching.
            if (beacons.Count() > 0)
            {
                var beacon = beacons.Where(x => x != null).FirstOrDefault();
                if (beacon != null)
                {
                    string newIP = string.Empty;
                    try
                    {
                        IPHostEntry hostEntry = Dns.GetHostEntry(beacon.Address.Address.ToString());
                        newIP = hostEntry.HostName;
                    }
                    catch (Exception)
                    { /* no name from DNS lookup, it's an IP */
                        newIP = $"{beacon.Address.Address.ToString()}";
                    }

                    // This overwrites whatever the user had typed.
                    ServerUrlRelative = newIP + ":" + beacon.Address.Port.ToString();
                    // Discovery ends after the first usable beacon.
                    if (probe != null)
                        probe.Stop();
                }
            }
        }

        private void Continue()
        {
            if (ValidateData())
            {
                // The URL is kept in a shared static so other views, such as the initializing
                // view, can reuse it as their navigateUrl.
                ControlPanelUtis.SETTINGSSTR = GetServerUrl();
                NavigationParameters np = new NavigationParameters();
                np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
                });
            }
            else
            {
                HasError = true;
                Error = Resource.InvalidServerUrl_Str;
            }
        }


        #endregion

        #region Implementation of INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Handlers are removed before Stop so callbacks from this probe no longer touch the view
        /// model once the user has left. The fields are then reset so the next visit starts empty.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (probe != null)
            {
                probe.BeaconsUpdated -= Probe_BeaconsUpdated;
                probe.OnStopped -= Probe_OnStopped;
                probe.Stop();
                probe = null;
            }
            HasError = false;
            Error = "";
            ServerUrlRelative = "";
            IsBusy = false;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Discovery restarts on every visit to this view.
            SearchNetwork();
        }
        #endregion
    }
}
