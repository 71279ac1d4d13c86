/*
 * Drives a two-step face self-enrollment flow through the SEState machine, where each
 * ProceedCommand execution advances one step. Start moves to review, and review sends ImageData to
 * the remote NCheck service, ending in SEDONE or SEERROR. The command observes State, so every
 * State change makes bound controls re-query IsAllowProceed, which refreshes the
 * IsStart/IsReview/IsDone/IsError flags the view binds to. IsBusy blocks a second execution while
 * one is still running.
 */
using NCheck.Core.Service;
using CyviLin.Views;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NCheck.Core.Model;
using System.Windows.Media;
using System.Windows;

namespace CyviLin.ViewModels
{
    public class SelfEnrollClientUserControlViewModel : BindableBase
    {
		public enum SEState : int { SESTART, SEREVIEW, SEDONE, SEERROR }
        public SelfEnrollClientUserControlViewModel()
        {
            IContainerProvider prov = Prism.Ioc.ContainerLocator.Container;
            ProceedCommand = new DelegateCommand(OnProceedAsync, IsAllowProceed)
                .ObservesProperty<SEState>(() => State);
            State = SEState.SESTART;
        }

        /// <summary>
        /// Always returns true, so the command is never disabled; it is used for its side effect of
        /// mirroring State into the four flags whenever CanExecute is re-queried.
        /// </summary>
        bool IsAllowProceed()
        {
            IsStart = State == SEState.SESTART;
            IsReview = State == SEState.SEREVIEW;
            IsDone = State == SEState.SEDONE;
            IsError = State == SEState.SEERROR;
            return true;
        }

        bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        SEState state;
        public SEState State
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

        bool isDone;
        public bool IsDone
        {
            get => isDone;
            set => SetProperty(ref isDone, value);
        }

        bool isError;
        public bool IsError
        {
            get => isError;
            set => SetProperty(ref isError, value);
        }

        bool isReview;
        public bool IsReview
        {
            get => isReview;
            set => SetProperty(ref isReview, value);
        }

        /// <summary>
        /// Face image bytes sent to SelfEnroll; the setter stores the array without raising a
        /// change notification.
        /// </summary>
        byte[] imagedata;
        public byte[] ImageData 
        { 
            get => imagedata;
			set { imagedata = value; }
        }

        ImageSource image;
        public ImageSource Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

		public ICommand ProceedCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Guarded by IsBusy, so a repeated click while an enrollment call is awaited returns
        /// immediately instead of sending a second request.
        /// </summary>
        async void OnProceedAsync()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // SEDONE and SEERROR have no case, so proceeding from them leaves State unchanged.
                switch (State)
                {
                    case SEState.SESTART:
                        State = SEState.SEREVIEW;
                        break;
                    case SEState.SEREVIEW:
                        {
                            // Resolves the service registered under this name; a null result ends
                            // the flow in SEERROR without calling it.
                            var service = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                            if (service is null) 
                            {
                                State = SEState.SEERROR;
                                break;
                            }
                            IsBusy = true;
                            try
                            {
                                // Runs the blocking service call on the thread pool so the UI
                                // stays responsive; the null argument is passed as the third
                                // SelfEnroll parameter.
                                var rValue = await Task.Run(() => service.SelfEnroll( PeripheralType.FACE, ImageData, null));

				                // Success needs both a SUCCESS transport status and an OK
				                // authentication result; for example, SUCCESS with any other
				                // ReturnValue still counts as an error.
				                if (rValue.StatusCode == NCheckResponseStatus.SUCCESS && rValue.ReturnValue == NCheck.Core.Model.AuthenticationError.OK)
				                {
					                State = SEState.SEDONE;
				                }
				                else
				                {
					                State = SEState.SEERROR;
				                }
                            }
                            catch (Exception)
                            {
                                State = SEState.SEERROR;
                            }
                            finally
                            {
                                IsBusy = false;
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

}
