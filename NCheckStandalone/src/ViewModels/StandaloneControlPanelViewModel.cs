using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckStandalone.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class StandaloneControlPanelViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private INCheckAdminService nCheckAdminService;
        private Settings settings;
        private bool _IsOfflineEnabled;
        private bool _IsStandalone;

        public ICommand LogOutCommand { get; set; }

        public ICommand ListViewSelectionChnagedCommand { get; set; }

        public ICommand ControlPanelLoadedCommand { get; set; }

		/*property which tells whether it's an Offline Enabled "true" or not "false".*/
		/// <summary>
		/// (In ControlPanelViewModel) Defines (Gets and Sets) IsOfflineEnabled for application
		/// </summary>
		public bool IsOfflineEnabled
        {
            get { return _IsOfflineEnabled; }
            set { SetProperty(ref _IsOfflineEnabled, value); }
        }

		/*property which tells whether it's Home Edition "true" or not "false".*/
		/// <summary>
		/// (In ControlPanelViewModel) Defines (Gets and Sets) IsStandalone for application
		/// </summary>
		public bool IsStandalone
        {
            get { return _IsStandalone; }
            set { SetProperty(ref _IsStandalone, value); }
        }

        private int _CurrentIndex;
        public int CurrentIndex
        {
            get { return _CurrentIndex; }
            set
            {
                if (value != _CurrentIndex)
                {
                    SetProperty(ref _CurrentIndex, value);
                }
            }
        }

        private void AddSelectedView(int lBoxSelectedIndex, Grid controlPanelGrid)
        {
            switch(lBoxSelectedIndex)
            {
				/*On selection renders the respective User Interface contained within respective Grid*/

				/*User Managment Screen*/
				case 0:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new UserManagementUserControl());
                    break;

				/*Device Managment Screen*/
				case 1:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new DeviceManagementUserControl());
                    break;

				/*EventLogs Screen*/
				case 2:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new EventLogsUserControl());
                    break;

				/*Reports Screen*/
				case 3:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new ReportsUserControl());
                    break;

				/*Settings Screen*/
				case 4:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new SettingControl());
                    break;

				/*Administrator Screen*/
				case 5:
                    controlPanelGrid.Children.Clear();
                    controlPanelGrid.Children.Add(new AdministratorUserControl());
                    break;
            }
        }
		/* INITIAL FUNCTIONS AND NAVIGATION SERVICES AND EVENTS AGGRIGATORS */

		/// <summary>
		/// Constructor for (StandaloneControlPanelViewModel)
		/// </summary>
		/// <param name="regionManager"></param>
		/// <param name="eventAggregator"></param>
        public StandaloneControlPanelViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            CurrentIndex = -1;
			/* Unity Container */ IContainerProvider container = ContainerLocator.Container;
			/* Region Manager */ this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            nCheckAdminService = container.Resolve<INCheckAdminService>();
            settings = container.Resolve<INCheckSettings>().Settings;
            IsStandalone = ((settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone) ? true : false);
            LogOutCommand = new DelegateCommand(LogOut);
            ListViewSelectionChnagedCommand = new DelegateCommand<object>(ListViewSelectionChanged);
            ControlPanelLoadedCommand = new DelegateCommand<object>(OnControlPanelLoaded);
            CurrentIndex = 0;
        }

        private void OnControlPanelLoaded(object sender)
        {
			UserControl control = sender as UserControl;

			System.Windows.Controls.ListBox listbox = (System.Windows.Controls.ListBox)control.FindName("lBox");
			if (listbox == null)
			{
				return;
			}

			Grid controlPanelGrid = (Grid)control.FindName("ControlPanelGrid");
			if (controlPanelGrid == null)
			{
				return;
			}

			CurrentIndex = 0;
			AddSelectedView(0/*First loaded Index value is 0, User Management is default selected*/, controlPanelGrid);
		}

        private void ListViewSelectionChanged(object sender)
        {
            //Get the ListBox's parent Grid Control
            Grid control = sender as Grid;
			if (control == null)
			{
				return;
			}

            //Get ListBox from the UserControl
            ListBox listbox = (ListBox)control.FindName("lBox");
            if (listbox == null)
            {
                return;
            }

            //Get Grid from the UserControl
            Grid controlPanelGrid = (Grid)control.FindName("ControlPanelGrid");
            if (controlPanelGrid == null)
            {
                return;
            }

            int lBoxSelectedIndex = listbox.SelectedIndex;

            //Find the selected index and add the corresponding UserControl to the Grid control
            AddSelectedView(lBoxSelectedIndex, controlPanelGrid);
        }

        private void LogOut()
        {
            eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(new NCheckDataServicePayload { Operation = NCheckOperation.STANDALONE_CONTROL_PANEL_LOGOUT });
            eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONTINUE_ATTENDANCE);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsStandalone = ((settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone) ? true : false);

			/*Always UserManagementUserControl is default selected*/ CurrentIndex = 0;
        }
    }
}
