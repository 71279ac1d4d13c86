/*
 * Keeps a bound list of event cards, fed by three sources: live reports from
 * EventReportAvailableEvent, edit and delete notices from UpdateResultViewEvent, and replies to
 * requests published on NCheckDataServiceRequestEvent. Reports that arrive live go into
 * EventReports, and reports returned by a query go into localEventReports. UpdateSubView merges
 * both into the 50 newest cards that pass the type and time filters, compares that set with the
 * bound ViewEventReports, and applies the adds and removals on the UI dispatcher. Handlers run on
 * UI, background and timer threads, so the shared collections are guarded by lock(this).
 * Navigation resets state and starts a one-second clock, and the Loaded command performs the first
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using CyviLin.Domain;
using CyviLin.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace CyviLin.ViewModels
{
    /// <summary>
    /// Prism reuses one instance of this view model for every navigation to the view, so
    /// OnNavigatedTo and OnNavigatedFrom must leave subscriptions and collections in a state that
    /// allows re-entry.
    /// </summary>
    public class ResultsControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IEventAggregator mEventAggregator;
        private ClientInfo mClientInfo;
        private ILicensingService mLicensingService;
        private readonly Settings mSettings;
        /// <summary>
        /// Maps each outgoing request payload to the card that waits for its reply. The response
        /// handler looks the reply up by the payload key and removes the entry in a finally block,
        /// whatever the outcome.
        /// </summary>
        private Dictionary<NCheckDataServicePayload, EventReportViewData> pendingResponses;

        /// <summary>
        /// Slider value at the last time shift. The difference between this value and the new one
        /// gives the number of hours to move FilterDateTime.
        /// </summary>
        private int lastSliderPosition;

        /// <summary>
        /// One-second clock that keeps FilterDateTime at the current time while useCurrentTimeLine
        /// is set. Init replaces it, and shutdown disposes it.
        /// </summary>
        private System.Timers.Timer? timer;

        /// <summary>
        /// True while the list follows live time with no upper time bound. Any slider move clears
        /// it, and reset or Init sets it again.
        /// </summary>
        private bool useCurrentTimeLine;

        /// <summary>
        /// Set by ResetFilters so that the filter change made by UpdateFilters does not start a
        /// second refresh. The next HoursToBack change made outside ignoreSelectionState clears it.
        /// </summary>
        private bool gotLicenseFirstTime;

        /// <summary>
        /// Suppresses refreshes from the filter setters while navigation reinitialises state. It is
        /// true from construction and again in OnNavigatedTo, and Loaded clears it.
        /// </summary>
        private bool ignoreSelectionState;

        /// <summary>
        /// Scratch set that UpdateSubView rebuilds on each run. It is replaced by a new sorted
        /// collection, so no outside code should hold a reference to it.
        /// </summary>
        private ObservableCollection<EventReportViewData> filteredEventReports;

        /// <summary>
        /// Cards built from the report list returned by a query. The list is rebuilt on each query
        /// result and contains only reports not already present among the filtered live cards.
        /// </summary>
        private ObservableCollection<EventReportViewData> localEventReports;

        /// <summary>
        /// Live reports in arrival order, with the newest inserted at index 0. This is the main
        /// source for filtering.
        /// </summary>
        private ObservableCollection<EventReportViewData>? eventReports;

        /// <summary>
        /// Previous service type, database id and server URL, which SetSetverInfo compares with the
        /// current settings to detect a backend change. All start as null, so the first check
        /// always clears.
        /// </summary>
        private ServiceType? lastSelectedModeType;

        private string? lastSelectedDBID;

        private string? lastWorkingServerUrl;

        /// <summary>
        /// Collection the view binds to. It is changed only on the UI dispatcher, with adds and
        /// removals computed by UpdateSubView and the update handlers.
        /// </summary>
        private ObservableCollection<EventReportViewData>? viewEventReports;

        private ObservableCollection<KeyValuePair<EventReportFilterType, string>>? filterEventTypes;

        private EventReportFilterType selectedFilterEventType;

        private bool enableFilterByEvent;

        private DateTime filterDateTime;

        /// <summary>
        /// Slider value in hours; a larger value moves the time bound further into the past.
        /// </summary>
        private int hoursToBack;

        /// <summary>
        /// Set from the "skipIfNavigated" navigation parameter. When true, the next OnNavigatedTo
        /// returns early, and the view keeps its state and subscriptions.
        /// </summary>
        private bool ignoreEvent;

        public ObservableCollection<EventReportViewData>? EventReports
        {
            get => eventReports;
            set => SetProperty(ref eventReports, value);
        }

        public ObservableCollection<EventReportViewData>? ViewEventReports
        {
            get => viewEventReports;
            set => SetProperty(ref viewEventReports, value);
        }

        public ObservableCollection<KeyValuePair<EventReportFilterType, string>>? FilterEventTypes
        {
            get => filterEventTypes;
            set => SetProperty(ref filterEventTypes, value);
        }

        /// <summary>
        /// Changing the type filter starts a refresh only after Loaded has run and outside a reset.
        /// During Init and ResetFilters the caller runs the refresh itself.
        /// </summary>
        public EventReportFilterType SelectedFilterEventType
        {
            get => selectedFilterEventType;
            set
            {
                SetProperty(ref selectedFilterEventType, value);

                if (!ignoreSelectionState && !gotLicenseFirstTime)
                {
                    UpdateResults();
                }
            }
        }

        public bool EnableFilterByEvent
        {
            get => enableFilterByEvent;
            set => SetProperty(ref enableFilterByEvent, value);
        }

        public DateTime FilterDateTime
        {
            get => filterDateTime;
            set
            {
                SetProperty(ref filterDateTime, value);
                // FilterDateTimeShort is computed, so it must be notified by hand whenever its
                // source value changes.
                RaisePropertyChanged("FilterDateTimeShort");
            }
        }

        /// <summary>
        /// Formats the bound time with the long time pattern of the UI culture. Under en-US, for
        /// example, 14:05:09 shows as "2:05:09 PM".
        /// </summary>
        public string FilterDateTimeShort => FilterDateTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern, CultureInfo.CurrentUICulture);

        /// <summary>
        /// Moves FilterDateTime by the change in slider position, not by the absolute value. For
        /// example, moving from 0 to 3 adds -3 hours, and then moving from 3 to 1 adds +2 hours, so
        /// the time ends up 1 hour before where the slider started.
        /// </summary>
        public int HoursToBack
        {
            get => hoursToBack;
            set
            {
                SetProperty(ref hoursToBack, value);
                if (!ignoreSelectionState)
                {
                    FilterDateTime = FilterDateTime.AddHours(lastSliderPosition - value);
                    lastSliderPosition = value;
                    useCurrentTimeLine = false;
                    // The first real slider move ends the reset window, so later filter-type
                    // changes refresh again.
                    if (gotLicenseFirstTime)
                    {
                        gotLicenseFirstTime = false;
                    }
                }
            }
        }

        public ICommand ExpandResultCommand { get; set; }

        public ICommand CancelEventCommand { get; set; }

        public ICommand TimeResetCommand { get; set; }

        public ICommand ValueChangedCommand { get; set; }

        public ICommand UnLoadedCommand { get; set; }

        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// Builds the filter list and commands and takes its services from the container. The event
        /// subscriptions pass false for keepSubscriberReferenceAlive, so Prism holds them weakly.
        /// </summary>
        public ResultsControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            pendingResponses = new Dictionary<NCheckDataServicePayload, EventReportViewData>();
            useCurrentTimeLine = true;
            ignoreSelectionState = true;
            filteredEventReports = new ObservableCollection<EventReportViewData>();
            localEventReports = new ObservableCollection<EventReportViewData>();
            // Order matters: UpdateFilters selects by index, with 0 for Any and 1 for WhiteList.
            filterEventTypes = new ObservableCollection<KeyValuePair<EventReportFilterType, string>>
        {
            new KeyValuePair<EventReportFilterType, string>(EventReportFilterType.Any, Resource.Any_Str),
            new KeyValuePair<EventReportFilterType, string>(EventReportFilterType.WhiteList, Resource.WhiteList_Str),
            new KeyValuePair<EventReportFilterType, string>(EventReportFilterType.BlackList, Resource.BlackList_Str),
            new KeyValuePair<EventReportFilterType, string>(EventReportFilterType.CloseMatch, Resource.CloseMatch_Str),
            new KeyValuePair<EventReportFilterType, string>(EventReportFilterType.Unidentified, Resource.Unidentified_Str)
        };
            IContainerProvider container = ContainerLocator.Container;
            mEventAggregator = eventAggregator;
            mClientInfo = container.Resolve<ClientInfo>();
            mLicensingService = container.Resolve<ILicensingService>();
            // Replies and new reports are handled on the UI thread. Edit and delete notices run on
            // a background thread, which is why those handlers take lock(this) and dispatch
            // changes to ViewEventReports.
            mEventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(NCheckDataOperationResponse, ThreadOption.UIThread, false);
            mEventAggregator.GetEvent<UpdateResultViewEvent>().Subscribe(UpdateResultView, ThreadOption.BackgroundThread, false);
            mSettings = container.Resolve<INCheckSettings>().Settings;
            EventReports = new ObservableCollection<EventReportViewData>();
            mEventAggregator.GetEvent<EventReportAvailableEvent>().Subscribe(EventReportAvailable, ThreadOption.UIThread, false);
            LoadedCommand = new DelegateCommand(Loaded);
            ExpandResultCommand = new DelegateCommand<object>(ExpandResult);
            CancelEventCommand = new DelegateCommand<object>(CancelEvent);
            TimeResetCommand = new DelegateCommand<object>(ResetFilters);
            ValueChangedCommand = new DelegateCommand<object>(ValueChanged);
            ViewEventReports = new ObservableCollection<EventReportViewData>();
        }

        /// <summary>
        /// Returns the filters and clock to live mode. OnNavigatedTo calls it while
        /// ignoreSelectionState is true, so the property setters here store values without starting
        /// refreshes.
        /// </summary>
        private void Init()
        {
            logger.Info("Initialize Paramters");
            UpdateFilters();
            FilterDateTime = DateTime.Now;
            // Under ignoreSelectionState this only stores 0. The slider offset logic in the setter
            // is skipped.
            HoursToBack = 0;
            // Set after HoursToBack, because the HoursToBack setter clears this flag when
            // refreshes are not suppressed.
            useCurrentTimeLine = true;
            // Stops the previous clock and detaches its handler, so repeated navigations do not
            // leave several clocks updating FilterDateTime.
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= Track_Elapsed;
            }
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
            timer = new System.Timers.Timer();
            timer.Interval = 1000.0;
            timer.Elapsed += Track_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// Chooses the default type filter. A user with a current role, or the registration client
        /// application, sees all types and may change the filter. Any other client is fixed to
        /// WhiteList with the filter control disabled.
        /// </summary>
        private void UpdateFilters()
        {
            logger.Info("Updating filter type");
            if (mClientInfo?.CurrentRole != null || string.Compare(mClientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.REGISTRATION_CLIENT)) == 0)
            {
                SelectedFilterEventType = FilterEventTypes[0].Key;
                EnableFilterByEvent = true;
            }
            else
            {
                SelectedFilterEventType = FilterEventTypes[1].Key;
                EnableFilterByEvent = false;
            }
        }

        /// <summary>
        /// Applies edits and deletions to existing cards in four passes: unidentified edits,
        /// unidentified deletions, identified edits, and identified deletions. It then runs a full
        /// refresh if anything was added or deleted.
        /// </summary>
        private void UpdateResultView(UpdateResultViewInfoCollection updateCollections)
        {
            logger.Info("Updating result view");
            // Runs on a background thread, so it holds the same lock as UpdateSubView and
            // UpdatePersonChanges while it changes EventReports and localEventReports.
            lock (this)
            {
                logger.Info("Updating unidentified edited events");
                // Unidentified events are matched by a positive ErrorEventId. Entries with an id
                // of zero or less are passed over in these two passes.
                List<UpdateResultViewInfo> list = (from x in updateCollections.EditedEvents
                                                   where x.ErrorEventId > 0
                                                   select x).ToList();
                foreach (UpdateResultViewInfo info in list)
                {
                    EventReportViewData eventReportViewData = EventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info.ErrorEventId).FirstOrDefault();
                    if (eventReportViewData == null)
                    {
                        eventReportViewData = localEventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info.ErrorEventId).FirstOrDefault();
                    }
                    if (eventReportViewData != null)
                    {
                        eventReportViewData.UpdateEventReport(info.UnidentifiedEventLogView);
                        // A card in the view may be a different object from the source card but
                        // represent the same event, so the view copy is found by id and updated as
                        // well.
                        if (!ViewEventReports.Contains(eventReportViewData))
                        {
                            EventReportViewData eventReportViewData3 = ViewEventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info.ErrorEventId).FirstOrDefault();
                            if (eventReportViewData3 != null)
                            {
                                eventReportViewData3.UpdateEventReport(info.UnidentifiedEventLogView);
                            }
                        }
                    }
                }
                logger.Info("Updating unidentified deleted events");
                List<UpdateResultViewInfo> list2 = (from x in updateCollections.DeletedEvents
                                                    where x.ErrorEventId > 0
                                                    select x).ToList();
                // The card is removed from EventReports if found there, otherwise from
                // localEventReports. The view removal is then queued on the dispatcher, first by
                // reference and then by id.
                foreach (UpdateResultViewInfo info2 in list2)
                {
                    EventReportViewData eventReportViewData2 = EventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info2.ErrorEventId).FirstOrDefault();
                    if (eventReportViewData2 != null)
                    {
                        EventReports.Remove(eventReportViewData2);
                    }
                    else
                    {
                        eventReportViewData2 = localEventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info2.ErrorEventId).FirstOrDefault();
                        if (eventReportViewData2 != null)
                        {
                            localEventReports.Remove(eventReportViewData2);
                        }
                    }
                    if (eventReportViewData2 != null)
                    {
                        // InvokeAsync queues the removal and does not wait for it, so the view
                        // catches up after this handler has released the lock.
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
                        {
                            if (ViewEventReports.Contains(eventReportViewData2))
                            {
                                ViewEventReports.Remove(eventReportViewData2);
                            }
                            else
                            {
                                EventReportViewData eventReportViewData4 = ViewEventReports.Where((EventReportViewData x) => x.EventReport.ErrorEventId > 0 && x.EventReport.ErrorEventId == info2.ErrorEventId).FirstOrDefault();
                                if (eventReportViewData4 != null)
                                {
                                    ViewEventReports.Remove(eventReportViewData4);
                                }
                            }
                        });
                    }
                }
                // Identified events have no id in this code. A card is matched by the person's
                // EmployeeCode and by the event time before the edit, compared to the second as
                // "yyyy-MM-dd HH:mm:ss". For example, 10:15:30.250 and 10:15:30.900 match.
                logger.Info("Updating identified edited events");
                List<UpdateResultViewInfo> list3 = (from x in updateCollections.EditedEvents
                                                    where x.UpdatedEventLog != null
                                                    select x).ToList();
                foreach (UpdateResultViewInfo r in list3)
                {
                    // Edits that carry no person cannot be matched by employee code, so they are
                    // skipped.
                    if (r.Person == null)
                    {
                        continue;
                    }
                    // The lookup uses PreviousEventTime, because the card still holds the old time
                    // until UpdateEventReport replaces it with the edited log.
                    EventReportViewData eventReportViewData5 = EventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == r.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == r.PreviousEventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                    if (eventReportViewData5 != null)
                    {
                        eventReportViewData5.UpdateEventReport(r.UpdatedEventLog);
                        if (!ViewEventReports.Contains(eventReportViewData5))
                        {
                            EventReportViewData eventReportViewData7 = ViewEventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == r.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == r.PreviousEventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                            if (eventReportViewData7 != null)
                            {
                                eventReportViewData7.UpdateEventReport(r.UpdatedEventLog);
                            }
                        }
                    }
                }
                List<UpdateResultViewInfo> list4 = (from x in updateCollections.DeletedEvents
                                                    where x.UpdatedEventLog != null
                                                    select x).ToList();
                logger.Info("Updating identified deleted events");
                foreach (UpdateResultViewInfo info3 in list4)
                {
                    // Same key as the edit pass: employee code plus the previous event time to the
                    // second. The same fallback to localEventReports is used, followed by a queued
                    // view removal.
                    EventReportViewData report = EventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == info3.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == info3.PreviousEventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                    if (report != null)
                    {
                        EventReports.Remove(report);
                    }
                    else
                    {
                        report = localEventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == info3.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == info3.PreviousEventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                        if (report != null)
                        {
                            localEventReports.Remove(report);
                        }
                    }
                    if (report != null)
                    {
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
                        {
                            if (ViewEventReports.Contains(report))
                            {
                                ViewEventReports.Remove(report);
                            }
                            else
                            {
                                EventReportViewData eventReportViewData6 = ViewEventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == info3.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == info3.PreviousEventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                                if (eventReportViewData6 != null)
                                {
                                    ViewEventReports.Remove(eventReportViewData6);
                                }
                            }
                        });
                    }
                }
            }
            // Edits change cards in place. Added or deleted events can change which 50 cards pass
            // the filter, so those cases rebuild the list.
            if (updateCollections.AddedEvents.Count > 0 || updateCollections.DeletedEvents.Count > 0)
            {
                UpdateResults();
            }
        }

        /// <summary>
        /// Slider command. It applies the same hour shift as the HoursToBack setter, based on the
        /// stored field, and then always refreshes.
        /// </summary>
        private void ValueChanged(object commandParam)
        {
            FilterDateTime = FilterDateTime.AddHours(lastSliderPosition - hoursToBack);
            lastSliderPosition = hoursToBack;
            useCurrentTimeLine = false;
            UpdateResults();
        }

        /// <summary>
        /// The first refresh happens only once the view has loaded. From this point on, filter
        /// changes refresh the list themselves.
        /// </summary>
        private void Loaded()
        {
            logger.Info("Call refresh on UI loaded");
            ignoreSelectionState = false;
            UpdateResults();
        }

        /// <summary>
        /// Refreshes the list from one of two sources. On a free licence, or when
        /// EVENT_QUERY_FROM_SERVER is off, it filters the held cards on a worker thread. Otherwise
        /// it publishes a GET_EVENT_REPORTS request, and the reply comes back through
        /// NCheckDataOperationResponse and merges the returned reports.
        /// </summary>
        private void UpdateResults()
        {
            logger.Info("Refreshing reports");
            if (mLicensingService.IsFree() || !DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.EVENT_QUERY_FROM_SERVER, false))
            {
                Task.Run(delegate
                {
                    logger.Info("Call to Update UI");
                    UpdateSubView();
                });
            }
            else
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                // The request carries the type filter and the current time bound, so the query is
                // limited the same way as the local filter.
                dictionary.Add("filterType", SelectedFilterEventType);
                NCheckDataServicePayload nCheckDataServicePayload = new NCheckDataServicePayload
                {
                    ParameterMap = dictionary,
                    Operation = NCheckOperation.GET_EVENT_REPORTS,
                    Request = FilterDateTime
                };
                mEventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(nCheckDataServicePayload);
            }
        }

        /// <summary>
        /// While the list is in live mode, each tick sets the displayed time bound to now. It does
        /// not trigger a refresh.
        /// </summary>
        private void Track_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            if (useCurrentTimeLine)
            {
                FilterDateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Reset command. It restores the default filter and live time in an order that avoids
        /// duplicate refreshes, then refreshes once.
        /// </summary>
        private void ResetFilters(object commandParams)
        {
            logger.Info("Reset filters");
            // Blocks the refresh that UpdateFilters would otherwise start through
            // SelectedFilterEventType. Setting HoursToBack below clears the flag again.
            gotLicenseFirstTime = true;
            lastSliderPosition = 0;
            UpdateFilters();
            FilterDateTime = DateTime.Now;
            HoursToBack = 0;
            // Restored after HoursToBack, whose setter clears it once Loaded has run.
            useCurrentTimeLine = true;
            UpdateResults();
        }

        /// <summary>
        /// Cancel command for a card. It sends the cancel request and marks the card as busy.
        /// </summary>
        private void CancelEvent(object param)
        {
            logger.Info("Cancel event manually");
            AlarmEvent(param);
        }

        /// <summary>
        /// Handles request replies on the UI thread. Cancel and user-image replies apply only to
        /// requests this instance sent, found in pendingResponses. Person sync, edit, delete and
        /// event-report replies are handled whenever they arrive.
        /// </summary>
        private void NCheckDataOperationResponse(NCheckDataServicePayload response)
        {
            if (response.Operation == NCheckOperation.CANCEL_LAST_EVENT && pendingResponses.ContainsKey(response))
            {
                logger.Info("Cancel event API response received");
                // The card is taken before the try block so that the finally block can clear its
                // busy state.
                EventReportViewData eventReportViewData = pendingResponses[response];
                try
                {
                    NCheckResponse<long>? nCheckResponse = null;
                    if (response.Response != null)
                    {
                        nCheckResponse = response.Response as NCheckResponse<long>;
                    }
                    if (nCheckResponse != null && nCheckResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        UpdateResultViewInfoCollection updateResultViewInfoCollection = new UpdateResultViewInfoCollection();
                        updateResultViewInfoCollection.DeletedEvents.Add(new UpdateResultViewInfo
                        {
                            Person = eventReportViewData.EventReport.EventLog.Person,
                            PreviousEventTime = eventReportViewData.EventReport.EventLog.EventTime,
                            UpdatedEventLog = eventReportViewData.EventReport.EventLog
                        });
                        // A successful cancel is turned into a deletion notice on
                        // UpdateResultViewEvent, so the background handler removes the card
                        // through the same path as other deletions.
                        mEventAggregator.GetEvent<UpdateResultViewEvent>().Publish(updateResultViewInfoCollection);
                    }
                    // A missing or wrongly typed reply counts the same as a network error and
                    // reports the connection as failed. A system error is only logged.
                    if (nCheckResponse == null || nCheckResponse.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        logger.Error(nCheckResponse?.StatusDescription);
                        mEventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
                    }
                    else if (nCheckResponse.StatusCode == NCheckResponseStatus.SYSTEM_ERROR)
                    {
                        logger.Error(nCheckResponse.StatusDescription);
                    }
                    return;
                }
                catch (Exception exception)
                {
                    logger.Error(exception);
                    return;
                }
                finally
                {
                    // Runs after either return, so the busy spinner always stops and the pending
                    // entry is always released.
                    eventReportViewData.IsBusy = false;
                    pendingResponses.Remove(response);
                }
            }
            // User image reply for a card requested by InitializeUserImageWithPersonRequest.
            if (response.Operation == NCheckOperation.GET_USER_IMAGE && pendingResponses.ContainsKey(response))
            {
                logger.Info("Get user API response received");
                EventReportViewData aSyncData = pendingResponses[response];
                try
                {
                    NCheckResponse<byte[]>? nCheckResponse2 = null;
                    nCheckResponse2 = response.Response as NCheckResponse<byte[]>;
                    if (nCheckResponse2 != null)
                    {
                        if (nCheckResponse2.ReturnValue != null && nCheckResponse2.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // The image is applied only if the card is still among the live
                            // reports, so an image that arrives after the card was removed is
                            // dropped.
                            if (EventReports.Contains(aSyncData))
                            {
                                try
                                {
                                    using (MemoryStream stream = new MemoryStream(nCheckResponse2.ReturnValue))
                                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                                    {
                                        // The decoded image is copied into a new Bitmap so it
                                        // stays valid after the stream and source image are
                                        // disposed.
                                        aSyncData.UserImage = new Bitmap(image);
                                    }
                                }
                                catch (Exception e)
                                {
                                    logger.Error(e);
                                }
                            }
                        }
                        else
                        {
                            logger.Error("Get user image return value null");
                        }
                    }
                    else
                    {
                        logger.Error("Get user image response null");
                    }
                    return;
                }
                catch (Exception exception2)
                {
                    logger.Error(exception2);
                    return;
                }
                finally
                {
                    pendingResponses.Remove(response);
                }
            }
            // Person sync, edit and delete replies all go through UpdatePersonChanges as a list of
            // people; the single-person replies are wrapped in a one-item list.
            if (response.Operation == NCheckOperation.UPDATE_USERS_ON_SYNC)
            {
                logger.Info("Update results on Users Sync API response received");
                NCheckResponse<List<Person>>? nCheckResponse3 = response.Response as NCheckResponse<List<Person>>;
                if (nCheckResponse3 != null && nCheckResponse3.StatusCode == NCheckResponseStatus.SUCCESS && nCheckResponse3.ReturnValue != null)
                {
                    UpdatePersonChanges(nCheckResponse3.ReturnValue);
                    return;
                }
            }
            else if (response.Operation == NCheckOperation.EDIT_USER)
            {
                logger.Info("Update results on Edit user API response received");
                NCheckResponse<Person>? nCheckResponse4 = response.Response as NCheckResponse<Person>;
                if (nCheckResponse4 != null && nCheckResponse4.StatusCode == NCheckResponseStatus.SUCCESS && nCheckResponse4.ReturnValue != null)
                {
                    List<Person> list = new List<Person>();
                    list.Add(nCheckResponse4.ReturnValue);
                    UpdatePersonChanges(list);
                    return;
                }
            }
            else if (response.Operation == NCheckOperation.DELETE_USER)
            {
                logger.Info("Update results on delete user API response received");
                NCheckResponse<Person>? nCheckResponse5 = response.Response as NCheckResponse<Person>;
                if (nCheckResponse5 != null && nCheckResponse5.StatusCode == NCheckResponseStatus.SUCCESS && nCheckResponse5.ReturnValue != null)
                {
                    List<Person> list2 = new List<Person>();
                    list2.Add(nCheckResponse5.ReturnValue);
                    UpdatePersonChanges(list2);
                    return;
                }
            }
            else if (response.Operation == NCheckOperation.GET_EVENT_REPORTS)
            {
                logger.Info("Get event reports API response received");
                NCheckResponse<List<EventReportWrapper>>? nCheckResponse6 = response.Response as NCheckResponse<List<EventReportWrapper>>;
                if (nCheckResponse6 != null && nCheckResponse6.StatusCode == NCheckResponseStatus.SUCCESS && nCheckResponse6.ReturnValue != null)
                {
                    // Merging runs on a worker thread. UpdateSubView takes the lock and then
                    // marshals the view changes back to the UI thread.
                    Task.Run(delegate
                    {
                        logger.Info("Call to Update UI");
                        UpdateSubView(isQueryLocalDB: true, nCheckResponse6.ReturnValue);
                    });
                }
            }
        }

        /// <summary>
        /// Updates or removes every card that belongs to each changed person, matched by SystemId
        /// on either the identified log or the unidentified view's person.
        /// </summary>
        private void UpdatePersonChanges(List<Person> people)
        {
            lock (this)
            {
                foreach (Person p in people)
                {
                    List<EventReportViewData> list = new List<EventReportViewData>();
                    list.AddRange(EventReports.Where((EventReportViewData x) => (x.EventReport.EventLog != null && x.EventReport.EventLog.Person.SystemId == p.SystemId) || (x.EventReport.UnidentifiedEventLogView != null && x.EventReport.UnidentifiedEventLogView.Person != null && x.EventReport.UnidentifiedEventLogView.Person.SystemId == p.SystemId)).ToList());
                    list.AddRange(localEventReports.Where((EventReportViewData x) => (x.EventReport.EventLog != null && x.EventReport.EventLog.Person.SystemId == p.SystemId) || (x.EventReport.UnidentifiedEventLogView != null && x.EventReport.UnidentifiedEventLogView.Person != null && x.EventReport.UnidentifiedEventLogView.Person.SystemId == p.SystemId)).ToList());
                    // View cards can be separate objects for the same event, so they are added to
                    // the set unless the same reference is already in it.
                    foreach (EventReportViewData eventReportViewData in ViewEventReports.Where((EventReportViewData x) => (x.EventReport.EventLog != null && x.EventReport.EventLog.Person.SystemId == p.SystemId) || (x.EventReport.UnidentifiedEventLogView != null && x.EventReport.UnidentifiedEventLogView.Person != null && x.EventReport.UnidentifiedEventLogView.Person.SystemId == p.SystemId)).ToList())
                    {
                        if (!list.Contains(eventReportViewData))
                        {
                            list.Add(eventReportViewData);
                        }
                    }
                    // A person who is not deleted has the new details applied to each card. A
                    // deleted person has all of their cards removed.
                    if (!p.IsDeleted)
                    {
                        logger.Info("Updating result cards of person: " + p.EmployeeCode + " on sync");
                        foreach (EventReportViewData item in list)
                        {
                            item.UpdatePersonOnPersonDetailsUpdate(p);
                        }
                        continue;
                    }
                    logger.Info("Deleting result cards of person: " + p.EmployeeCode + " on sync");
                    foreach (EventReportViewData removalED in list)
                    {
                        if (EventReports.Contains(removalED))
                        {
                            EventReports.Remove(removalED);
                        }
                        if (localEventReports.Contains(removalED))
                        {
                            localEventReports.Remove(removalED);
                        }
                        // The removal uses the blocking Invoke, so the view no longer holds the
                        // card when this loop moves on.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            if (ViewEventReports.Contains(removalED))
                            {
                                ViewEventReports.Remove(removalED);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the visible set. It filters EventReports, optionally rebuilds localEventReports
        /// from queried reports, merges both into the 50 newest cards, and then compares the result
        /// with ViewEventReports by event key. The view is changed only through the add and remove
        /// lists, so cards that stay visible keep their objects and bindings.
        /// </summary>
        private void UpdateSubView(bool isQueryLocalDB = false, List<EventReportWrapper>? localReports = null)
        {
            logger.Info("Updating UI");
            try
            {
                List<EventReportViewData> addedList = new List<EventReportViewData>();
                List<EventReportViewData> remList = new List<EventReportViewData>();
                // The lists are computed under the lock. The UI dispatcher applies them after the
                // lock is released.
                lock (this)
                {
                    filteredEventReports.Clear();
                    List<EventReportViewData> list = new List<EventReportViewData>();
                    // Used only for logging in live mode. The time bound applies only when
                    // useCurrentTimeLine is false.
                    DateTime timeToFilter = DateTime.Now;
                    logger.Info("Updating UI at: " + timeToFilter.ToString("yyyy-MM-dd HH:mm:ss") + "." + timeToFilter.Millisecond.ToString());
                    if (!useCurrentTimeLine)
                    {
                        timeToFilter = FilterDateTime;
                        logger.Info("Not Current time line");
                        // In history mode a card must be at or before the slider time. Any matches
                        // every type; otherwise the report's filter type must equal the selection.
                        // The 50 newest are kept.
                        list = EventReports.Where((EventReportViewData x) => SelectedFilterEventType == EventReportFilterType.Any ? (x.EventTime <= timeToFilter) : (x.EventReportFilterType == SelectedFilterEventType && x.EventTime <= timeToFilter)).OrderByDescending((EventReportViewData x) => x.EventTime).Take(50).ToList();
                    }
                    else
                    {
                        logger.Info("Running On current time line");
                        list = EventReports.Where((EventReportViewData x) => SelectedFilterEventType == EventReportFilterType.Any || x.EventReportFilterType == SelectedFilterEventType).OrderByDescending((EventReportViewData x) => x.EventTime).Take(50).ToList();
                    }
                    filteredEventReports.AddRange(list);
                    // localReports is required when isQueryLocalDB is true; the GET_EVENT_REPORTS
                    // reply is the caller that passes it.
                    if (isQueryLocalDB)
                    {
                        logger.Info("Updating events reports from local database");
                        localEventReports.Clear();
                        foreach (EventReportWrapper f in localReports)
                        {
                            if (f.EventReport.EventLog != null)
                            {
                                // Skips queried reports that already exist as live cards, matched
                                // by employee code and event time to the second, so the same event
                                // does not appear twice.
                                EventReportViewData tempEventReport = filteredEventReports.Where((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.Person.EmployeeCode == f.EventReport.EventLog.Person.EmployeeCode && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == f.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss")).FirstOrDefault();
                                if (tempEventReport == null)
                                {
                                    EventReportViewData old = new EventReportViewData(f.EventReport, mEventAggregator);
                                    // Queried cards never show worked hours and cannot be
                                    // cancelled. Only the newest live card keeps those options.
                                    old.ShowWorkedHours = false;
                                    old.AllowCancel = false;
                                    // The role or registration client shows the captured event
                                    // image when there is one. Other clients show the person's
                                    // stored thumbnail.
                                    if (mClientInfo?.CurrentRole != null || string.Compare(mClientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.REGISTRATION_CLIENT)) == 0)
                                    {
                                        if (f.EventReport.EventImage != null)
                                        {
                                            InitializeUserImageWithCapture(old, f.EventReport.EventImage);
                                        }
                                        else
                                        {
                                            InitializeUserImage(old, f.EventReport.EventLog.Person);
                                        }
                                    }
                                    else
                                    {
                                        InitializeUserImage(old, f.EventReport.EventLog.Person);
                                    }
                                    localEventReports.Add(old);
                                }
                            }
                            else if (f.EventReport.UnidentifiedEventLogView != null)
                            {
                                // Unidentified queried reports are matched against live cards by
                                // ErrorEventId together with TrackID.
                                EventReportViewData existingReport = filteredEventReports.Where((EventReportViewData x) => x.EventReport.UnidentifiedEventLogView != null && x.EventReport.ErrorEventId != null && x.EventReport.ErrorEventId == f.EventReport.ErrorEventId && x.EventReport.TrackID == f.EventReport.TrackID).FirstOrDefault();
                                if (existingReport == null)
                                {
                                    EventReportViewData old2 = new EventReportViewData(f.EventReport, mEventAggregator);
                                    old2.ShowWorkedHours = false;
                                    old2.AllowCancel = false;
                                    try
                                    {
                                        if (f.EventReport.UnidentifiedEventLogView != null)
                                        {
                                            if (mClientInfo?.CurrentRole != null || string.Compare(mClientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.REGISTRATION_CLIENT)) == 0)
                                            {
                                                if (f.EventReport.EventImage != null)
                                                {
                                                    InitializeUserImageWithCapture(old2, f.EventReport.EventImage);
                                                }
                                                else
                                                {
                                                    InitializeUserImage(old2, f.EventReport.UnidentifiedEventLogView.Person);
                                                }
                                            }
                                            else
                                            {
                                                InitializeUserImage(old2, f.EventReport.UnidentifiedEventLogView.Person);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error(ex);
                                    }
                                    localEventReports.Add(old2);
                                }
                            }
                        }
                    }
                    // Merges live and queried cards and cuts the result back to the 50 newest.
                    // Live and queried matches can each add up to 50 cards before this cut.
                    filteredEventReports.AddRange(localEventReports);
                    filteredEventReports = new ObservableCollection<EventReportViewData>(filteredEventReports.OrderByDescending((EventReportViewData x) => x.EventTime).Take(50).ToList());
                    logger.Info("Adding events reports which should be added");
                    // Each merged card missing from the view is queued to be added. Identified
                    // cards are matched by event time to the second plus employee code;
                    // unidentified cards are matched by ErrorEventId plus TrackID.
                    foreach (EventReportViewData tempEventReport in filteredEventReports)
                    {
                        bool containFlag = false;
                        if (tempEventReport.EventReport.EventLog != null)
                        {
                            containFlag = ViewEventReports.Any((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == tempEventReport.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") && x.EventReport.EventLog.Person.EmployeeCode == tempEventReport.EventReport.EventLog.Person.EmployeeCode);
                        }
                        else
                        {
                            containFlag = ViewEventReports.Any((EventReportViewData x) => x.EventReport.ErrorEventId != null && x.EventReport.ErrorEventId == tempEventReport.EventReport.ErrorEventId && x.EventReport.TrackID == tempEventReport.EventReport.TrackID);
                        }
                        if (!containFlag)
                        {
                            addedList.Add(tempEventReport);
                        }
                    }
                    logger.Info("Removing events reports which should be removed");
                    // Each view card with no match in the merged set is queued for removal.
                    foreach (EventReportViewData viewEventReport in ViewEventReports)
                    {
                        bool containFlag2 = false;
                        if (viewEventReport.EventReport.EventLog != null)
                        {
                            containFlag2 = filteredEventReports.Any((EventReportViewData x) => x.EventReport.EventLog != null && x.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") == viewEventReport.EventReport.EventLog.EventTime.ToString("yyyy-MM-dd HH:mm:ss") && x.EventReport.EventLog.Person.EmployeeCode == viewEventReport.EventReport.EventLog.Person.EmployeeCode);
                        }
                        else
                        {
                            // The view card must also have a TrackID above 0. If its TrackID is
                            // zero or less, the card never matches here and is always queued for
                            // removal.
                            containFlag2 = filteredEventReports.Any((EventReportViewData x) => x.EventReport.ErrorEventId != null && x.EventReport.ErrorEventId == viewEventReport.EventReport.ErrorEventId && viewEventReport.EventReport.TrackID > 0 && x.EventReport.TrackID == viewEventReport.EventReport.TrackID);
                        }
                        if (!containFlag2)
                        {
                            remList.Add(viewEventReport);
                        }
                    }
                }
                // The blocking Invoke applies the changes to the bound collection on the UI
                // thread; when this already runs on the UI thread, it runs inline.
                System.Windows.Application.Current.Dispatcher.Invoke(delegate
                {
                    logger.Info("Updating View Event Reports on UI thread");
                    ViewEventReports.AddRange(addedList);
                    foreach (EventReportViewData remedTemp in remList)
                    {
                        ViewEventReports.Remove(remedTemp);
                    }
                });
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// Sets the card image from the person's stored thumbnail. A null person or missing
        /// thumbnail leaves the image unchanged, and decode errors are logged.
        /// </summary>
        private void InitializeUserImage(EventReportViewData reportViewData, Person person)
        {
            try
            {
                if (person != null && person.thumbnail != null)
                {
                    using MemoryStream memoryStream = new MemoryStream(person.thumbnail);
                    using System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
                    reportViewData.UserImage = new System.Drawing.Bitmap(image);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Sends a cancel request for the given card. Any other parameter type is ignored.
        /// </summary>
        private void AlarmEvent(object param)
        {
            logger.Info("Cancelling the last event");
            if (param is EventReportViewData reportViewData)
            {
                try
                {
                    NCheckDataServicePayload nCheckDataServicePayload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.CANCEL_LAST_EVENT
                    };
                    // The payload is registered before it is published, so a reply that arrives
                    // immediately can still find its card.
                    pendingResponses.Add(nCheckDataServicePayload, reportViewData);
                    reportViewData.IsBusy = true;
                    mEventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(nCheckDataServicePayload);
                }
                catch (Exception exception)
                {
                    logger.Error(exception);
                }
            }
        }

        /// <summary>
        /// Empties the bound list, the live reports and the queried reports.
        /// </summary>
        private void clearUI()
        {
            if (ViewEventReports != null)
            {
                ViewEventReports.Clear();
            }
            if (EventReports != null)
            {
                EventReports.Clear();
            }
            if (localEventReports != null)
            {
                localEventReports.Clear();
            }
        }

        /// <summary>
        /// Toggles worked hours only for cards that have a summary to show.
        /// </summary>
        private void ExpandResult(object param)
        {
            if (param is EventReportViewData { IsSummaryAvailable: true } eventReportViewData)
            {
                eventReportViewData.ShowWorkedHours = !eventReportViewData.ShowWorkedHours;
            }
        }

        /// <summary>
        /// Handles a new or updated report pushed on the UI thread. A known report is refreshed in
        /// place. A new one is inserted at the top, and the list is rebuilt. In both cases the card
        /// image is then set or requested.
        /// </summary>
        private void EventReportAvailable(EventReport report)
        {
            try
            {
                // Known reports are found with the report's own Equals, not with the time and
                // employee key used elsewhere.
                EventReportViewData eventReportViewData = EventReports.FirstOrDefault((EventReportViewData x) => x.EventReport.Equals(report));
                if (eventReportViewData != null)
                {
                    eventReportViewData.UpdateEventReport();
                }
                else
                {
                    logger.Info("Addning events report");
                    SystemSounds.Asterisk.Play();
                    eventReportViewData = new EventReportViewData(report, mEventAggregator);
                    lock (this)
                    {
                        // The newest report goes to index 0 under the lock, because background
                        // handlers may be reading or changing this collection.
                        EventReports.Insert(0, eventReportViewData);
                        logger.Info("Automatic event adding at: " + EventReports[0].EventTime.ToString());
                    }
                    // Only the newest card keeps worked hours and the cancel option. The card it
                    // displaced loses both, so cancel always targets the last event.
                    if (EventReports.Count > 1)
                    {
                        EventReports[1].ShowWorkedHours = false;
                        EventReports[1].AllowCancel = false;
                    }
                    // Runs synchronously on the UI thread, so its dispatcher call runs inline.
                    UpdateSubView();
                }
                logger.Info("Getting user image");
                // The role or registration client shows the captured image. Other clients request
                // the person's image from the server; for an unidentified event this happens only
                // when its person already has a thumbnail.
                if (mClientInfo?.CurrentRole != null || string.Compare(mClientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.REGISTRATION_CLIENT)) == 0)
                {
                    InitializeUserImageWithCapture(eventReportViewData, report.EventImage);
                }
                else if (report.EventLog != null)
                {
                    InitializeUserImageWithPersonRequest(eventReportViewData, report.EventLog.Person.SystemId);
                }
                else if (report.UnidentifiedEventLogView != null && report.UnidentifiedEventLogView.Person != null && report.UnidentifiedEventLogView.Person.thumbnail != null)
                {
                    InitializeUserImageWithPersonRequest(eventReportViewData, report.UnidentifiedEventLogView.Person.SystemId);
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
        }

        /// <summary>
        /// Shows the image captured with the event as the card's user image. The flag is set even
        /// when no bytes are given, and decode errors are logged.
        /// </summary>
        private void InitializeUserImageWithCapture(EventReportViewData reportViewData, byte[] byteArray)
        {
            reportViewData.IsEventImageUsedAsUserImage = true;
            try
            {
                if (reportViewData != null && byteArray != null)
                {
                    using MemoryStream stream = new MemoryStream(byteArray);
                    using System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
                    reportViewData.UserImage = new System.Drawing.Bitmap(image);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Requests a person's image by SystemId and registers the card so the GET_USER_IMAGE reply
        /// can find it. If an equal payload key is already pending, Dictionary.Add throws, and the
        /// exception is logged.
        /// </summary>
        private void InitializeUserImageWithPersonRequest(EventReportViewData? reportViewData, string personId)
        {
            try
            {
                NCheckDataServicePayload nCheckDataServicePayload = new NCheckDataServicePayload
                {
                    Operation = NCheckOperation.GET_USER_IMAGE,
                    Request = personId
                };
                pendingResponses.Add(nCheckDataServicePayload, reportViewData);
                mEventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(nCheckDataServicePayload);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
        }

        private void AttStateChanged(AttendanceState state)
        {
        }

        /// <summary>
        /// Clears the live reports when the backend changes: a different service type, a different
        /// server URL for non-cloud services (ignoring case), or a different database id
        /// (case-sensitive). It then records the current values.
        /// </summary>
        private void SetSetverInfo()
        {
            logger.Info("Check for Server Info changes");
            if (lastSelectedModeType != mSettings.RegistrationInfo.ServiceInfo.ServiceType || (mSettings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud && string.Compare(lastWorkingServerUrl, mSettings.RegistrationInfo.ServerUrl, true) != 0) || string.Compare(lastSelectedDBID, mSettings.RegistrationInfo.DatabaseId) != 0)
            {
                logger.Info("Clearing Event Report Data");
                EventReports.Clear();
                lastSelectedModeType = mSettings.RegistrationInfo.ServiceInfo.ServiceType;
                lastSelectedDBID = mSettings.RegistrationInfo.DatabaseId;
                // Cloud services are not compared by URL, so null is stored instead.
                if (mSettings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud)
                {
                    lastWorkingServerUrl = mSettings.RegistrationInfo.ServerUrl;
                }
                else
                {
                    lastWorkingServerUrl = null;
                }
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            (mClientInfo as BindableBase).PropertyChanged += OnPropertyChanged;
            // The role-change handler is attached on every arrival, even when the rest is skipped,
            // because OnNavigatedFrom always detaches it.
            if (ignoreEvent)
            {
                ignoreEvent = false;
                return;
            }
            // After a skipped departure the subscriptions were kept, so they are added only on
            // this full path.
            mEventAggregator.GetEvent<AppCloseNotifyEvent>().Subscribe(OnPrepareForShutdown, ThreadOption.BackgroundThread, false);
            // Set before any filter is reset, so Init does not start refreshes before the view's
            // Loaded command has run.
            ignoreSelectionState = true;
            ViewEventReports.Clear();
            localEventReports.Clear();
            // Runs before Init so that a backend change is detected and the stored values are
            // updated on every full arrival.
            SetSetverInfo();
            if (mSettings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud)
            {
                EventReports.Clear();
            }
            mEventAggregator.GetEvent<AttendanceStateChangedEvent>().Subscribe(AttStateChanged, ThreadOption.UIThread, false);
            Init();
            // After this call the bound, live and queried collections are all empty until Loaded
            // refreshes them.
            clearUI();
        }

        /// <summary>
        /// A role change can switch between the all-types and WhiteList-only filters, so the filter
        /// is reset and the visible set is rebuilt.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArguments)
        {
            if (eventArguments.PropertyName == "CurrentRole")
            {
                UpdateFilters();
                UpdateSubView();
            }
        }

        /// <summary>
        /// Disposes the clock when the application closes; this handler runs on a background
        /// thread.
        /// </summary>
        private void OnPrepareForShutdown()
        {
            try
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation request to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Detaches the role handler and reads "skipIfNavigated". When that value is true, the
        /// shutdown and attendance subscriptions are kept so the next arrival can resume without
        /// resetting.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            (mClientInfo as BindableBase).PropertyChanged -= OnPropertyChanged;
            // A parameter that is present must hold a bool, because it is cast directly.
            if (navigationContext.Parameters != null && navigationContext.Parameters.Count() > 0)
            {
                object obj = navigationContext.Parameters["skipIfNavigated"];
                if (obj != null)
                {
                    ignoreEvent = (bool)obj;
                }
            }
            if (!ignoreEvent)
            {
                mEventAggregator.GetEvent<AttendanceStateChangedEvent>().Unsubscribe(AttStateChanged);
                mEventAggregator.GetEvent<AppCloseNotifyEvent>().Unsubscribe(OnPrepareForShutdown);
            }
        }
    }
}
