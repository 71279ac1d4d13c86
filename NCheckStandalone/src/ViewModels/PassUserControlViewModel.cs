/*
 * Edits one pass assignment in a dialog and submits it through the Prism event aggregator. The
 * apply command strips identifier entries that have no data, writes the trimmed list back into the
 * assignment, and publishes an update request, keeping that payload in a field. Responses arrive
 * on a shared response event, delivered on the UI thread. Only the response that matches the
 * stored request is handled: on success it closes the dialog with the returned assignment, and
 * otherwise it logs the status description.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using Common.UI.EventAggregators;
using NCheck.Core.Resources;
using System.Collections.Generic;

namespace NCheckStandalone.ViewModels
{
    public class PassUserControlViewModel:BindableBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private IEventAggregator eventAggregator;
        /// <summary>
        /// Holds the last request published by OnApply; OnNCheckDataservice compares each incoming
        /// response against it, so only the reply to the most recent request is acted on.
        /// </summary>
        private NCheckDataServicePayload ApplyPassRequest;
        public System.Windows.Input.ICommand ApplyCommand { get; set; }

        private PassAssignment passAssignment;
        public PassAssignment PassAssignment
        {
            get => passAssignment;
            set => SetProperty(ref passAssignment, value);
        }

        private Person person;
        public Person Person
        {
            get { return person; }
            set {SetProperty(ref person, value); }
        }

        public PassUserControlViewModel(IEventAggregator eventAggregator,PassAssignment passAssignment)
        {
            this.passAssignment = new PassAssignment();
            // The setter overwrites the placeholder from the line above, so a null argument leaves
            // the field null and OnApply then does nothing.
            this.PassAssignment = passAssignment;
            this.eventAggregator= eventAggregator;
            ApplyCommand = new DelegateCommand(OnApply);
            // The subscription is delivered on the UI thread because the handler closes the dialog
            // host.
            this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnNCheckDataservice,Prism.Events.ThreadOption.UIThread);
        }
        /// <summary>
        /// Builds a new list that keeps, in order, the entries whose Data is neither null nor
        /// empty; for entries with Data "A", "" and null, the result holds only the first. Callers
        /// must ensure Pass and its PassIdData are non-null, as OnApply does.
        /// </summary>
        private List<PassIdData> RemoveEmptyData()
        {
            List<PassIdData> content= new List<PassIdData>();
            foreach(PassIdData c in passAssignment.Pass.PassIdData)
            {
                if(!string.IsNullOrEmpty(c.Data))
                {
                    content.Add(c);
                }
            }
            return content;
        }
        private void OnApply()
        {
            if(this.passAssignment != null && this.passAssignment.Pass != null)
            {
                if (this.passAssignment.Pass.PassIdData == null)
                    return;
                List<PassIdData> passIdDatas = RemoveEmptyData();
                if (passIdDatas.Count == 0)
                {
                    _logger.Error("Pass data cannot be empty!");
                    return;
                }
                // The bound model itself loses its empty rows here, before the request is sent or
                // answered.
                this.passAssignment.Pass.PassIdData = passIdDatas;
                try
                {
                    ApplyPassRequest = new NCheckDataServicePayload();
                    ApplyPassRequest.Operation = NCheckOperation.UPDATE_PASSASSIGNMENT;
                    ApplyPassRequest.Request = PassAssignment;
                    eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(ApplyPassRequest);
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }
        }
        private void OnNCheckDataservice(NCheckDataServicePayload nCheckDataservice)
        {
            try
            {
                // The response event is shared, so replies to any other request are ignored.
                if (nCheckDataservice.Equals(ApplyPassRequest))
                {
                    if (nCheckDataservice.Operation == NCheckOperation.UPDATE_PASSASSIGNMENT)
                    {
                        NCheckResponse<PassAssignment> response = nCheckDataservice.Response as NCheckResponse<PassAssignment>;
                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // Closes the enclosing DialogHost and hands the returned assignment to
                            // the code that opened it as the dialog result.
                            DialogHost.CloseDialogCommand.Execute(response.ReturnValue, null);
                        }
                        else
                        {
                            _logger.Error(response.StatusDescription);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
    }
}
