/*
 * Runs device unregistration as a small state machine driven by repeated UnregisterCommand
 * executions. From start it either unregisters the device remotely or, for on-premises
 * registrations, only resets local settings, then moves to end or error. From error, another
 * execution resets local settings anyway. From end, it publishes events that mark registration as
 * disabled and the connection as failed, then closes the dialog. Work runs on the thread pool, and
 * IsBusy blocks overlapping runs.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;
using CyviLin.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;

namespace CyviLin.ViewModels
{
	public class UnregisterUserControlViewModel : BindableBase
	{
		public enum URState : int { URSTART, URERRROR, UREND }
		public UnregisterUserControlViewModel()
		{
			IContainerProvider prov = Prism.Ioc.ContainerLocator.Container;
			UnregisterCommand = new DelegateCommand(OnUnregisterAsync, IsAllowUnregister)
				.ObservesProperty<URState>(() => State);
			CancelCommand = new DelegateCommand(OnCancel);
		}

		/// <summary>
		/// Always returns true; it only mirrors State into IsStart, IsError and ISEnd each time the
		/// command re-queries CanExecute after a State change.
		/// </summary>
		bool IsAllowUnregister()
		{
			IsStart = State == URState.URSTART;
			IsError = State == URState.URERRROR;
			ISEnd = State == URState.UREND;
			return true;
		}

		bool isBusy;
		public bool IsBusy
		{
			get => isBusy;
			set => SetProperty(ref isBusy, value);
		}

		URState state;
		public URState State
		{
			get => state;
			set => SetProperty(ref state, value);
		}

		bool isStart;
		public bool IsStart
		{
			get => isStart;
			set => SetProperty(ref isStart, value);
		}


		bool iSEnd;
		public bool ISEnd
		{
			get => iSEnd;
			set => SetProperty(ref iSEnd, value);
		}

		bool isError;
		public bool IsError
		{
			get => isError;
			set => SetProperty(ref isError, value);
		}


		public ICommand UnregisterCommand { get; set; }
		public ICommand CancelCommand { get; set; }


		/// <summary>
		/// IsBusy is set here but cleared in ProcessRequest's finally, so it stays true until the
		/// background work ends.
		/// </summary>
		async void OnUnregisterAsync()
		{
			if (IsBusy) return;
			IsBusy = true;
			await Task.Run(new Action(ProcessRequest));
		}

        /// <summary>
        /// Runs off the UI thread, and any exception from the service, the settings or event
        /// publishing moves State to URERRROR.
        /// </summary>
        private void ProcessRequest()
        {
			try
			{
                switch (State)
                {
                    case URState.URSTART:
                        GoReset(); 
                        break;
                    case URState.URERRROR:
                        // The error state lets the user discard local registration without a
                        // successful remote unregister.
                        ResetLocalSettings();
                        State = URState.UREND;
                        break;
                    case URState.UREND:
                        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<RegisterPropertyEnabledChangedEvent>().Publish(false);
                        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
                        // Resets State to URSTART and closes the dialog, so reopening starts over.
                        OnCancel();
                        break;
                }
            }
			catch (Exception)
			{
				State = URState.URERRROR;
			}
			finally
			{
				IsBusy = false;
			}
		}

		void GoReset()
		{
            INCheckService service = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            // A missing registration or service info makes the comparison false, so such cases
            // take the remote-unregister path.
            var serviceInfo = ContainerLocator.Container.Resolve<INCheckSettings>().Settings.RegistrationInfo?.ServiceInfo; 
            if (serviceInfo?.ServiceType == ServiceType.OnPremises)
            {
                ResetLocalSettings();
                State = URState.UREND;
            }
            else
            {
                NCheckResponse<Device> response = service.UnregisterDevice();
                if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    ResetLocalSettings();
                    State = URState.UREND;
                }
                else
                {
                    State = URState.URERRROR;
                }
            }
        }

        /// <summary>
        /// Clears the stored settings but carries over the certificate hash and the
        /// expired-certificate flag.
        /// </summary>
        void ResetLocalSettings()
        {
            Settings originalSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = null;
            if (originalSettings != null)
            {
                // Reads Settings again after the null assignment and copies the two certificate
                // fields onto whatever object is returned before storing it back.
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                settings.CertHashString = originalSettings.CertHashString;
                settings.ExpiredCertificateAccepted = originalSettings.ExpiredCertificateAccepted;

                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
            }
        }

        void OnCancel()
		{
			State = URState.URSTART; 
			
			// Marshals the close onto the UI thread, because OnCancel is also reached from
			// ProcessRequest on a thread-pool thread.
			Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DialogHost.Close("RootDialog");
            });//Properly means of terminating dialog
		}
	}
}
