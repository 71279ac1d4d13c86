/*
 * Backs the main window: it supplies the title, registers a ClientInfo for the running
 * application, and turns event-aggregator events into navigation of the "ContentRegion" region.
 * Control-panel state events open either the control panel view or the biometric enroll view.
 * Enroll state events return to the control panel, and SSL validation events are passed on
 * together with the window title.
 */
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using MaterialDesignThemes.Wpf;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows;
using static NCheckControlPanelLite.App;
using static NCheckControlPanelLite.EntryPoint;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace NCheckControlPanelLite.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        /// <summary>
        /// Joins the two resource strings with " - "; later changes go through SetProperty, which
        /// notifies the binding.
        /// </summary>
        private string _title = String.Format("{0} - {1}", Resource.NCheckBioAttendanceLite_Str, Resource.ControlPanel_Str);
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;

        public MainWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            string[] args = Environment.GetCommandLineArgs();
            string appName = ApplicationConfig.APPLICATION_NAME;
            // Same rule as App.OnStartup: the second user argument names the application.
            // ClientInfo is registered into the container here, so it exists only once this view
            // model has been built.
            if (args != null && args.Length > 2)
                appName = args[2];

            ((IContainerRegistry)ContainerLocator.Container).RegisterInstance<ClientInfo>(new ClientInfo(typeof(App).Assembly.GetName(), appName));
            // The UI-thread option makes this handler and the SSL one run on the dispatcher
            // whatever thread publishes. The enroll handler between them gets the default option
            // and runs on the publisher's thread.
            _eventAggregator.GetEvent<NCheckWebControlPanelStateChangedEvent>().Subscribe(UpdateOnNCheckWebControlPanelStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Subscribe(UpdateOnEnrollStateChanged);
            _eventAggregator.GetEvent<NCheckServiceSSLValidationEvent>().Subscribe(UpdateOnSSLValidation, ThreadOption.UIThread);
        }

        private void UpdateOnSSLValidation(NCheckServiceSSLValidationPayload payload) => SSLCertficateValidationUserControlViewModel.Answer(payload, Title);

        private void UpdateOnNCheckWebControlPanelStateChanged(NCheckWebControlPanelData payLoad)
        {
            switch (payLoad.State)
            {
                case NCheckWebControlPanelState.START_CONTROL_PANEL:
                    {
                        // The handler already runs on the UI thread, so Invoke executes the
                        // navigation synchronously in place.
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
                        });
                        break;
                    }
                case NCheckWebControlPanelState.START_FACE_ENROLL:
                case NCheckWebControlPanelState.START_FINGER_ENROLL:
                    {
                        NavigationParameters np = new NavigationParameters();
                        // START_FACE_ENROLL gives enrollType "FACE" and START_FINGER_ENROLL gives
                        // "FINGER"; any other state matches no case and nothing happens.
                        np.Add("enrollType", (payLoad.State == NCheckWebControlPanelState.START_FACE_ENROLL ? BiometricType.FACE : BiometricType.FINGER).ToString());

                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            _regionManager.RequestNavigate("ContentRegion", "BiometricEnrollUserControl", np);
                        });
                        break;
                    }
            }
        }

        private void UpdateOnEnrollStateChanged(NCheckBiometricEnrollData data)
        {
            switch (data.EnrollState)
            {
                case BiometircEnrollState.START_ENROLL:
                    // The as cast yields null when Data is not NavigationParameters, and
                    // navigation then proceeds without parameters.
                    NavigationParameters navigationParameters = data.Data as NavigationParameters;
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
                    break;
                case BiometircEnrollState.CANCEL_ENROLL:
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
                    break;
                default:
                    break;
            }
        }
    }
}
