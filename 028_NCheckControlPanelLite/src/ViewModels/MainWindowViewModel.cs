using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Resources;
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
        private string _title = String.Format("{0} - {1}", Resource.NCheckBioAttendanceLite_Str, Resource.ControlPanel_Str);
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;

        public MainWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            string[] args = Environment.GetCommandLineArgs();
            string appName = ApplicationConfig.APPLICATION_NAME;
            if (args != null && args.Length > 2)
                appName = args[2];

            ((IContainerRegistry)ContainerLocator.Container).RegisterInstance<ClientInfo>(new ClientInfo(typeof(App).Assembly.GetName(), appName));
            _eventAggregator.GetEvent<NCheckWebControlPanelStateChangedEvent>().Subscribe(UpdateOnNCheckWebControlPanelStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Subscribe(UpdateOnEnrollStateChanged);
        }

        private void UpdateOnNCheckWebControlPanelStateChanged(NCheckWebControlPanelData payLoad)
        {
            switch (payLoad.State)
            {
                case NCheckWebControlPanelState.START_ENROLL_FACE:
                    {
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
                        });
                        break;
                    }
                case NCheckWebControlPanelState.START_ENROLL_FINGERPRINT:
                    {
                        NavigationParameters np = new NavigationParameters();
                        np.Add("enrollType", BiometricType.FINGERPRINT.ToString());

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
                case BiometircEnrollState.ENROLL_UPDATE:
                    NavigationParameters navigationParameters = data.Data as NavigationParameters;
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
                    break;
                case BiometircEnrollState.STOP_ENROLL:
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl");
                    break;
                default:
                    break;
            }
        }
    }
}
