/*
 * Starts a biometric re-extraction by publishing a request on the event aggregator and shows its
 * progress through IsEnrolling, Status and CanFinish. Only the reply that matches the last request
 * is accepted, and finishing is enabled only when the result is a success that returns true.
 * Finish closes the hosting dialog, and UnLoaded drops the response subscription.
 */
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class BiometricReExtractionUserControlViewModel : BindableBase
    {
        IEventAggregator _eventAggregator;

        public ICommand ReEnrollTemplatesCommand { get; set; }
        public ICommand FinishCommand { get; set; }
        public ICommand AbortCommand { get; set; }
        private bool _isEnrolling;

        public bool IsEnrolling
        {
            get { return _isEnrolling; }
            set { SetProperty(ref _isEnrolling, value); }
        }

        private string _status;

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        private bool _canFinish;

        public bool CanFinish
        {
            get { return _canFinish; }
            set { SetProperty(ref _canFinish, value); }
        }

        public ICommand UnLoadedCommand { get; set; }

        public BiometricReExtractionUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            ReEnrollTemplatesCommand = new DelegateCommand(Reenroll);
            FinishCommand = new DelegateCommand(Finish);
            Status = Resource.NOTSTARTED_Str;
            CanFinish = false;
            // Replies are delivered on the UI thread, so the bound properties can be set directly
            // in the handler.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
        }

        private void UnLoaded()
        {
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(AdminAPICallResponseReceived);
        }

        /// <summary>
        /// The payload last published by ReenrollTemplates; replies that do not match it are
        /// ignored.
        /// </summary>
        NCheckDataServicePayload req;
        private void AdminAPICallResponseReceived(NCheckDataServicePayload c)
        {
            if (c.Operation == NCheckOperation.REEXTRACT_BIOMETRICS && c.Equals(req))
            {
                var response = c.Response as NCheckResponse<bool>;
                IsEnrolling = false;
                // CanFinish is false when the cast yields null, when the status is not success, or
                // when the returned value is false.
                CanFinish = response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue;
                Status = CanFinish ? Resource.FINISHED_Str : Resource.FAILED_TO_EXTRACT_Str;
            }
        }

        private void Finish()
        {
            // Closes the enclosing MaterialDesign DialogHost dialog.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        private void Reenroll()
        {
            ReenrollTemplates();
        }

        void ReenrollTemplates()
        {
            // The progress state is reset before the request goes out, so a repeat run clears an
            // earlier finished or failed state. The payload carries only the operation and no
            // request data.
            IsEnrolling = true;
            CanFinish = false;
            Status = Resource.INPROGRESS_Str;
            req = new NCheckDataServicePayload()
            {
                Operation = NCheckOperation.REEXTRACT_BIOMETRICS
            };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(req);
        }
    }
}
