/*
 * Lists the people that MultifaceCaptureHelper marked for recording, records an attendance event
 * for each one on a background task through the remote NCheck service, and then removes the people
 * who were recorded. On navigation in, it copies the shared marked list and subscribes to
 * data-service responses on the UI thread. On navigation out, it clears both lists and
 * unsubscribes. The first record attempt of each visit also publishes every unidentified face
 * image held by MultifaceCaptureHelper as a JPEG request, and the response handler only logs the
 * outcome. Both commands lead to the RECORD_USERS multiface state, but the record command does so
 * only when no recording call failed.
 */
using Common.UI;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviLin.Domain;
using System.Globalization;

namespace CyviLin.ViewModels
{
    public class MultifaceRecordUsersManupilationUserControlViewModel : Prism.Mvvm.BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger is shared by all instances and keyed to the declaring type.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ILicensingService _licensingService;
        private INCheckService _nCheckService;
        private Settings _settings;

        /// <summary>
        /// The bound list is filled from MultifaceCaptureHelper in OnNavigatedTo and emptied in
        /// OnNavigatedFrom, and recorded people are removed from it after each attempt.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupPerson> _markedForRecordingGroupPersonList;
       
        /// <summary>
        /// This flag stops RecordAndContinue from starting again while a record pass is running,
        /// and it is bindable so the view can show the busy state.
        /// </summary>
        private bool _isAwaitingResult;

        /// <summary>
        /// It is set after the first record attempt so that unidentified images go out only once
        /// per visit, and OnNavigatedTo resets it.
        /// </summary>
        private bool _unIdentifiedDataSent;

        private ICommand _recordCommand;
        private ICommand _ignoreAndContinueCommand;

        /// <summary>
        /// The data service is resolved from the container under the named registration
        /// "NCheckRemoteService".
        /// </summary>
        public MultifaceRecordUsersManupilationUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IContainerProvider IOC = ContainerLocator.Container;
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._licensingService = IOC.Resolve<ILicensingService>();
            this._nCheckService = IOC.Resolve<INCheckService>("NCheckRemoteService");
            this.MarkedForRecordingGroupPersonList = new System.Collections.ObjectModel.ObservableCollection<GroupPerson>();

            this.RecordCommand = new DelegateCommand(this.RecordAndContinue);
            this.IgnoreAndContinueCommand = new DelegateCommand(this.IgnoreAndContinue);
        }

        public System.Collections.ObjectModel.ObservableCollection<GroupPerson> MarkedForRecordingGroupPersonList
        {
            get { return _markedForRecordingGroupPersonList; }
            set { SetProperty(ref _markedForRecordingGroupPersonList, value); }
        }

      

       

        public bool IsAwaitingResult
        {
            get { return _isAwaitingResult; }
            set { SetProperty(ref _isAwaitingResult, value); }
        }

        public ICommand RecordCommand
        {
            get { return _recordCommand; }
            set { _recordCommand = value; }
        }


        public ICommand IgnoreAndContinueCommand
        {
            get { return _ignoreAndContinueCommand; }
            set { _ignoreAndContinueCommand = value; }
        }
        /// <summary>
        /// The handler ignores payloads for other operations. A reply counts as success only when
        /// it is an NCheckResponse&lt;object&gt; with SUCCESS status and a non-null return value,
        /// and in every case the handler only writes a log line.
        /// </summary>
        private void UpdateMultiFaceUnIdentifiedData_ResponseReceived(NCheckDataServicePayload e)
        {
            if (e.Operation == NCheckOperation.MULTIFACE_UPDATE_UNIDENTIFIED_DATA)
            {
               
                if (e.Response is NCheckResponse<object> nCheckResult && nCheckResult.StatusCode == NCheckResponseStatus.SUCCESS && nCheckResult.ReturnValue != null)
                {
                    logger.Info("API Call Response: Update unidentified data for multiface: Success");
                }
                else
                { logger.Info("API Call Response: Update unidentified data for multiface: Falied"); }
            }

        }

        /// <summary>
        /// This skips recording and unidentified-data upload and moves straight to the RECORD_USERS
        /// state.
        /// </summary>
        private void IgnoreAndContinue()
        {
            this._eventAggregator.GetEvent<NCheckMultifaceStateChangedEvent>().Publish(NCheckMultifaceState.RECORD_USERS);
        }

        /// <summary>
        /// This is a command handler, so it is async void and its caller does not await it.
        /// </summary>
        private async void RecordAndContinue()
        {
            // Clicks that arrive while a pass is running return at once.
            if (this.IsAwaitingResult)
                return;

            this.IsAwaitingResult = true;

            // The service calls run on the thread pool, and the code after the await changes the
            // bound collection back on the calling context.
            var isRecordingSuccessful = await RecordUsersAndUpdateListAsync();

            // The recorded people are copied with ToList so the collection can be changed while
            // the loop walks the copy. For example, if A, B and C are marked and only A and C
            // succeed, then A and C are removed and B stays for another attempt.
            var recordedPeopleList = this.MarkedForRecordingGroupPersonList.Where(o => o.IsRecorded).ToList();

            foreach (var recordedPerson in recordedPeopleList)
            {
                var x = this.MarkedForRecordingGroupPersonList.Where(o => o.Person.PersonID == recordedPerson.Person.PersonID).FirstOrDefault();

                if (x != null)
                {
                    this.MarkedForRecordingGroupPersonList.Remove(recordedPerson);
                }
            }

            this.IsAwaitingResult = false;


            // The offset is converted to whole seconds, so UTC+05:30 gives 19800.
            TimeSpan tsOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            DaylightTime dst = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Today.Year);
            var deviceTimeZoneOffset = (int)tsOffset.TotalSeconds;

            // The predicate reads the flag, which is set only after the loop ends. So the first
            // attempt sends every item and later attempts in the same visit send none.
            foreach (var item in MultifaceCaptureHelper.UnIdentifiedPersonList.Where(o => !this._unIdentifiedDataSent))
            {
                byte[] imageAsBytes = null;
                using (MemoryStream stream = new MemoryStream())
                {
                    // Each image is encoded as a JPEG in memory, and its bytes become the
                    // request's RawData.
                    item.IdentifiedImage.Save(stream, ImageFormat.Jpeg);
                    imageAsBytes = stream.ToArray();
                }              

                // The parameter map carries the local send time and the offset in seconds.
                var parameterMapData = new Dictionary<String, Object>();

                parameterMapData.Add("time", DateTime.Now);
                parameterMapData.Add("timeZone", deviceTimeZoneOffset);

                List<NCheck.Core.Model.UnIdentifiedIdData> dataList = new List<NCheck.Core.Model.UnIdentifiedIdData>();

                dataList.Add(new NCheck.Core.Model.UnIdentifiedIdData
                {
                    IdDataSubType = PeripheralType.FACE,
                    Peripheral = MultifaceCaptureHelper.Peripheral,
                    RawData = imageAsBytes
                });




                // Each image goes out as a separate request, and the handler subscribed in
                // OnNavigatedTo logs replies for this operation.
                var payLoad = new NCheckDataServicePayload()
                {
                    ParameterMap = parameterMapData,
                    Operation = NCheckOperation.MULTIFACE_UPDATE_UNIDENTIFIED_DATA,
                    Request = dataList
                };
                this._eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payLoad);
               
            }

            this._unIdentifiedDataSent = true;

            // When any recording failed, the state is not changed, so the unrecorded people stay
            // listed for a retry.
            if (isRecordingSuccessful)
            {
                this._eventAggregator.GetEvent<NCheckMultifaceStateChangedEvent>().Publish(NCheckMultifaceState.RECORD_USERS);
            }
        }

        /// <summary>
        /// This returns false if any marked person failed to record, and true when nobody was
        /// marked or the list is empty.
        /// </summary>
        private async Task<bool> RecordUsersAndUpdateListAsync()
        {
            bool success = true;

            await Task.Run(() =>
            {
                new MultifaceRecordEventDataWrapper();

                TimeSpan tsOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                DaylightTime dst = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Today.Year);
                var deviceTimeZoneOffset = (int)tsOffset.TotalSeconds;

                // One timestamp, one offset and one location are shared by every event in this
                // pass.
                var dateTimeToRecord = DateTime.Now;

                double latitude = GeoLocationWatcher.Lat;
                double longitude = GeoLocationWatcher.Lon;

                var peripheralCode = MultifaceCaptureHelper.Peripheral.PeripheralCode;

                // The bound collection is only read on this background thread, because removals
                // happen after the await. People who are not marked are skipped and stay in the
                // list.
                foreach (var recordPerson in this.MarkedForRecordingGroupPersonList)
                {
                    if (recordPerson.MarkedForRecording)
                    {

                        // Each call sends one FACE EventIdData for the current peripheral,
                        // together with the person ID, offset, time, longitude and latitude, in
                        // that order.
                        var response = this._nCheckService.RecordMultifaceEvent(new List<EventIdData> { new EventIdData { PeripheralType = PeripheralType.FACE, Peripheral = MultifaceCaptureHelper.Peripheral } }, recordPerson.Person.PersonID, deviceTimeZoneOffset, dateTimeToRecord, longitude, latitude, null);

                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // RecordAndContinue uses IsRecorded to decide which people to remove.
                            recordPerson.IsRecorded = true;
                            NCheck.Core.Model.EventReport report = response.ReturnValue;
                            // The captured face is attached to the report so the results screen
                            // can show it.
                            if (recordPerson.IdentifiedImage != null)
                                report.UserImage = recordPerson.IdentifiedImage;

                            // The shared EventReportList is what
                            // MutlifaceResultsUserControlViewModel.MakeList displays.
                            MultifaceCaptureHelper.EventReportList.Add(report);
                        }
                        else
                        {
                            // A failure does not stop the loop, so the remaining people are still
                            // attempted.
                            success = false;
                            logger.Error(response.StatusDescription);
                        }
                    }
                }
            });

            return success;
        }

        #region INavigationAware

        /// <summary>
        /// Defines if a view navigating to this view should be reused
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns>If this view should be reused or not</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // One instance is reused for every navigation to this view.
            return true;
        }

        /// <summary>
        /// Claear when page navigated away
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The shared marked list is also cleared, so the next visit only shows people who are
            // marked again.
            this.MarkedForRecordingGroupPersonList.Clear();

            MultifaceCaptureHelper.MarkedForRecordingGroupPersonList.Clear();
            // This pairs with the Subscribe in OnNavigatedTo, so coming back to the view does not
            // add a second subscription.
            this._eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(this.UpdateMultiFaceUnIdentifiedData_ResponseReceived);
        }

        /// <summary>
        /// Called when page navigted to
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The flag is reset so that this visit's first attempt sends the unidentified data.
            this._unIdentifiedDataSent = false;
            // Replies are delivered on the UI thread.
            this._eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(this.UpdateMultiFaceUnIdentifiedData_ResponseReceived, ThreadOption.UIThread);
            MapListOfPeople();
        }

        /// <summary>
        /// People are appended rather than replaced, which relies on OnNavigatedFrom having cleared
        /// the list.
        /// </summary>
        private void MapListOfPeople()
        {
            foreach (var person in MultifaceCaptureHelper.MarkedForRecordingGroupPersonList)
            {
                this.MarkedForRecordingGroupPersonList.Add(person);
            }
        }

        #endregion
        
    }
}
