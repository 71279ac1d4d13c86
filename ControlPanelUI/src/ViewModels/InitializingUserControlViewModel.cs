/*
 * When the view is shown, this view model publishes a license-check state on the Prism event
 * aggregator and does nothing else at that point. A separate dialog-closing handler decides
 * whether the app continues. A cancelled or negative answer shuts the application down. A positive
 * answer runs CheckRegistration on a background task. That check asks the licensing service which
 * view to load in the ContentRegion: the license status view, or the control panel with the stored
 * settings URL. IsBusy stops overlapping checks, and ConnectionError is raised when a check
 * throws.
 */
using Common.UI.EventAggregators;
using ControlPanelUI.Domain;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ControlPanelUI.ViewModels
{
    public class InitializingUserControlViewModel : BindableBase, INavigationAware
    {
        #region Properties
        private readonly IRegionManager _regionManager;
        private readonly Settings _settings;
        private IEventAggregator _eventAggregator;
        private readonly ILicensingService _licensingService;
        /// <summary>
        /// One logger for all instances, named after the declaring type.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set to true by CheckRegistration when the licensing check or navigation throws.
        /// </summary>
        bool _connectionError;
        bool _isBusy;
        private string _statusMsg;

        public bool ConnectionError { 
            get
            {
                return _connectionError;
            }
            set
            {
                SetProperty(ref _connectionError, value);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public string StatusMsg
        {
            get
            {
                return _statusMsg;
            }
            set
            {
                SetProperty(ref _statusMsg, value);
            }
        }
        #endregion

        #region Contructor
        /// <summary>
        /// The licensing service and settings come from the global container rather than the
        /// constructor, so both must be registered before Prism builds this view model.
        /// </summary>
        public InitializingUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            Log.Info("InitializingUserControlViewModel");
            _regionManager = regionManager;
            var container = ContainerLocator.Container;
            _eventAggregator = eventAggregator;
            _licensingService = container.Resolve<ILicensingService>();
            _settings = container.Resolve<INCheckSettings>().Settings;
        }
        #endregion

        #region Implementation of INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // The page only announces the CHECK_LICENSE state here. Failures while publishing
                // are logged and swallowed, so the navigation itself still completes.
                _eventAggregator.GetEvent<NCheckWebControlPanelStateChangedEvent>().Publish(new NCheckWebControlPanelData()
                {
                    State = Common.UI.EventAggregators.NCheckWebControlPanelState.CHECK_LICENSE
                });
            } catch(Exception e)
            {
                Log.Error(e);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This runs on a thread-pool thread started by LicenseClosingEventHandler. Free mode, or a
        /// paid mode with an enabled license, goes to ControlPanelUserControl with navigateUrl set
        /// to ControlPanelUtis.SETTINGSSTR. A paid mode without an enabled license goes to
        /// CheckLicenseStatusUserControl.
        /// </summary>
        void CheckRegistration()
        {
            Log.Info("Registration check ");
            try
            {
                // If a check is already marked busy, no licensing call or navigation happens on
                // this call.
                if (!IsBusy)
                {
                    IsBusy = true;
                    // Clears any message left from an earlier check before a new one starts.
                    StatusMsg = String.Empty;
                    if (!_licensingService.IsFree())
                    {
                        Log.Info("None Free mode");
                        if (!_licensingService.IsLicenseEnabled)
                        {


                            // The caller is a background task, so navigation is marshalled onto
                            // the UI dispatcher. Invoke blocks until the request has been issued.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                _regionManager.RequestNavigate("ContentRegion", "CheckLicenseStatusUserControl");
                            });
                        }
                        else
                        {
                            NavigationParameters np = new NavigationParameters();
                            np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
                            });
                        }
                    }
                    else
                    {
                        NavigationParameters np = new NavigationParameters();
                        np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the licensing service or the navigation is surfaced to the
                // view as a connection error.
                ConnectionError = true;
                Log.Error(e);
            }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// The dialog parameter is cast to bool, so the dialog must close with a boolean. A null or
        /// non-bool parameter throws here and is only logged. A cancelled dialog or a false answer
        /// exits the process with code -1.
        /// </summary>
        void LicenseClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.IsCancelled || !(bool)eventArgs.Parameter)
                {
                    Application.Current.Shutdown(-1);
                }
                else
                {
                    // Task.Run keeps the licensing calls off the UI thread, which is why
                    // CheckRegistration marshals its navigation back through the dispatcher.
                    Task.Run(() =>
                    {
                        CheckRegistration();
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        #endregion
    }
}
