/*
 * Watches for the control panel process while this view is shown and reports a lost connection
 * through the event aggregator. Navigating to the view starts a one-second timer; each tick picks
 * the process name from the licensing service (the lite name for free licences), and if no process
 * has that name it clears ControlPanelRunning and publishes CONNECTION_FAILED. The Continue
 * command publishes the same state at once. Navigating away stops and disposes the timer.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Util;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System.Diagnostics;
using System.Reflection;
using System.Timers;
using System.Windows.Input;
using Common.UI.EventAggregators;
using Prism.Events;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace CyviLin.ViewModels
{
    public class WaitingForControlPanelWindowViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Logger = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private bool _controlPanelRunning;
        private ICommand _continueCommand;
        private readonly IRegionManager _regionManager;
        private ILicensingService _licensingService;

        private IEventAggregator _eventAggregator;

        private Timer _timer;
        
        public bool ControlPanelRunning
        {
            get { return _controlPanelRunning; }
            set { SetProperty(ref _controlPanelRunning, value); }
        }

        public ICommand ContinueCommand
        {
            get { return _continueCommand; }
            set { _continueCommand = value; }
        }

        public WaitingForControlPanelWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggrigator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggrigator;

            _licensingService = ContainerLocator.Container.Resolve<ILicensingService>();

            ContinueCommand = new DelegateCommand(ExecuteContinue);
        }

        private void ExecuteContinue()
        {
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
        }

        /// <summary>
        /// Runs on a thread-pool thread because the timer has no synchronizing object. While the
        /// process stays absent, CONNECTION_FAILED is published again on every tick. Any exception
        /// is swallowed, so a failed lookup leaves ControlPanelRunning unchanged until the next
        /// tick.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                string name = ApplicationConfig.CONTROLPANEL_APP_NAME;
                if (_licensingService.IsFree())
                {
                    name = ApplicationConfig.CONTROLPANEL_LITE_APP_NAME;
                }

                // Zero matching processes counts as stopped; one or more counts as running.
                if (Process.GetProcessesByName(name).Length == 0)
                {
                    ControlPanelRunning = false;
                    _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
                }
                else
                {
                    ControlPanelRunning = true;
                }
            }
            catch
            {

            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Assumed running until the first tick, about one second later.
            ControlPanelRunning = true;
            _timer = new Timer();
            _timer.Interval = 1000;
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same instance is reused on every navigation, so each visit creates a new timer
            // in OnNavigatedTo.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // If the view is left before OnNavigatedTo has run, _timer is null and the resulting
            // exception is caught here.
            try
            {
                _timer.Stop();
                _timer.Dispose();
            }
            catch
            {

            }
        }
    }
}
