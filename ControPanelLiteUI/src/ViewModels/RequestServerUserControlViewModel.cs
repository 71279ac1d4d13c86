using Common.UI.ViewModels;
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
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace ControPanelLiteUI.ViewModels
{
    public class RequestServerUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IEventAggregator _eventAggregator;
        private readonly ClientInfo _clientInfo;
        private IRegionManager _regionManager;
        /// <summary>
        /// The current probe. Each discovery creates a new one, and it is stopped once a beacon has
        /// been used.
        /// </summary>
        private NCheck.Core.Networking.Probe probe;

        private bool _isBusy;

        /// <summary>
        /// True from the start of the probe until its OnStopped event. While it is set,
        /// DiscoverServer returns without starting another probe.
        /// </summary>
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

        private string _serverUrlRelative;
        public string ServerUrlRelative
        {
            get { return _serverUrlRelative; }
            set { SetProperty(ref _serverUrlRelative, value); }
        }

        public ICommand ContinueCommand { get; set; }
        public ICommand SearchNetworkCommand { get; set; }

        public RequestServerUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();
            ContinueCommand = new DelegateCommand(Continue);
            SearchNetworkCommand = new DelegateCommand(SearchNetwork);
        }

        /// <summary>
        /// Accepts any non-blank text that Uri.TryCreate parses as a relative or absolute URI. The
        /// scheme has not yet been added at this point.
        /// </summary>
        private bool ValidateData()
        {
            if (!string.IsNullOrWhiteSpace(ServerUrlRelative) &&
                Uri.TryCreate(ServerUrlRelative, UriKind.RelativeOrAbsolute, out _))
                return true;
            return false;
        }


        /// <summary>
        /// Runs discovery on a thread-pool task so that starting the probe does not block the UI.
        /// Exceptions inside the task are caught by DiscoverServer, not by this try block.
        /// </summary>
        private void SearchNetwork()
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => DiscoverServer());
            }
            catch (Exception ex)
            {

                Log.Error(ex);
            }
        }

        private void DiscoverServer()
        {
            try
            {
                // Returns early while an earlier probe has not yet reported OnStopped.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                probe = new Probe("NCheck5");
                // Handlers are attached before Start so that the first beacon update and the stop
                // event are both seen.
                probe.BeaconsUpdated += Probe_BeaconsUpdated;
                probe.OnStopped += Probe_OnStopped;
                probe.Start();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void Probe_OnStopped()
        {
            IsBusy = false;
        }

        /// <summary>
        /// Uses only the first non-null beacon. Reverse DNS turns its IP into a host name when it
        /// can; on any lookup failure the IP text is used instead, so a beacon on port 5000 gives
        /// either name:5000 or ip:5000.
        /// </summary>
        private void Probe_BeaconsUpdated(IEnumerable<BeaconLocation> beacons)
        {
            if (beacons.Count() > 0)
            {
                var firstBC = beacons.Where(x => x != null).FirstOrDefault();
                if (firstBC != null)
                {
                    string sName = string.Empty;
                    try
                    {
                        sName = Dns.GetHostEntry(firstBC.Address.Address.ToString()).HostName;
                    }
                    catch (Exception)
                    {
                        sName = firstBC.Address.Address.ToString();
                    }
                    ServerUrlRelative = sName + ":" + firstBC.Address.Port.ToString();
                    // Stopping after the first usable beacon ends the search. IsBusy is cleared
                    // only by the OnStopped handler or by OnNavigatedFrom.
                    if (probe != null)
                        probe.Stop();
                }
            }
        }

        private void Continue()
        {
            if (ValidateData())
            {
                var serverUrl = ServerUrlRelative.Trim();
                if (!serverUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                    !serverUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    serverUrl = "https://" + serverUrl;
                Domain.ControlPanelLiteUtils.SETTINGSSTR = serverUrl;

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
                }));
            }
            else
            {
                HasError = true;
                Error = Resource.InvalidServerUrl_Str;
            }
        }

        /// <summary>
        /// Always returns true, so the same instance is reused, and OnNavigatedFrom resets its
        /// fields for the next visit.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            var oldProbe = probe;
            if (oldProbe != null)
            {
                oldProbe.BeaconsUpdated -= Probe_BeaconsUpdated;
                oldProbe.OnStopped -= Probe_OnStopped;
                oldProbe.Stop();
                probe = null;
            }
            HasError = false;
            Error = "";
            ServerUrlRelative = "";
            IsBusy = false;
        }

        /// <summary>
        /// Each visit starts a fresh network search.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            SearchNetwork();
        }
    }
}
