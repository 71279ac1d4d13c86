/*
 * Backs an editing view for an unidentified event report: on construction it decodes the report's
 * event image and builds one card per close match, then picks which card to show as selected.
 * Requests go out through the Prism event aggregator as NCheckDataServicePayload messages, and
 * answers come back through OnResponse on a background thread. Missing close-match images, the
 * reported person's image and user searches by code are all fetched this way and patched into the
 * list or the selected view when their responses arrive. The Loaded command captures the hosting
 * control, and UnLoaded ends the response subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using CyviLin.Domain;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Bitmap = System.Drawing.Bitmap;

namespace CyviLin.ViewModels
{
    public class UnIdentifiedEventsEditUserControlViewModel : BindableBase
    {
        private static readonly ILogger Logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly EventReportViewData _reportView;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// One card per close match, filled on the UI thread by ShowCloseMatches;
        /// GET_AUTHDATA_IMAGE responses look cards up here by CloseMatchID.
        /// </summary>
        private ObservableCollection<UnidentifiedDataView> _unidentifiedDataViewList;
        /// <summary>
        /// The detail view shown for the current choice; after construction every ShowCloseMatches
        /// branch leaves it non-null, which ShowPerson and the GET_PERSON handler rely on.
        /// </summary>
        private UnidentifiedDataView _selectedUnidentifiedView;
        private UnidentifiedDataView _selectedUnidentifiedViewFromXaml;
        private int _selectedIndex;
        private int _columnCount;
        private bool _showUnidentifiedDataList;
        private bool _isBusy;
        private Bitmap _eventImage;
        private bool _dataAvailable;
        /// <summary>
        /// Holds the most recently published request; SEARCH_DEVICE_GROUP and GET_PERSON_BY_EMPCODE
        /// responses are only handled when they Equals this object, so any later publish, including
        /// an image request, makes an earlier search response be ignored.
        /// </summary>
        private NCheckDataServicePayload _dataServicePayload;
        private string _statusMessage;
        private string _code;
        private string _errorMessage;
        private string _title;
        public ObservableCollection<UnidentifiedDataView> UnidentifiedDataViewList { get => _unidentifiedDataViewList; set => SetProperty(ref _unidentifiedDataViewList, value); }
        public UnidentifiedDataView SelectedUnidentifiedView
        {
            get => _selectedUnidentifiedView;
            set => SetProperty(ref _selectedUnidentifiedView, value);
        }
        /// <summary>
        /// Selection coming from the list in the view; the detail view gets a fresh
        /// UnidentifiedDataView holding the seven properties listed below rather than the list item
        /// itself.
        /// </summary>
        public UnidentifiedDataView SelectedUnidentifiedViewFromXaml
        {
            get => _selectedUnidentifiedViewFromXaml;
            set
            {
                SetProperty(ref _selectedUnidentifiedViewFromXaml, value);
                // A null selection leaves SelectedUnidentifiedView as it was, so the detail view
                // stays shown when the list selection is cleared.
                if (value != null)
                {
                    SelectedUnidentifiedView = new UnidentifiedDataView(_eventAggregator, _reportView)
                    {
                        ShowEventActions = value.ShowEventActions,
                        IsCodeEditEnable = value.IsCodeEditEnable,
                        EventTime = value.EventTime,
                        Person = value.Person,
                        MatchingImage = value.MatchingImage,
                        MatchingScore = value.MatchingScore,
                        IsClearEnabled = value.IsClearEnabled,
                    };
                }
            }
        }
        public int SelectedIndex { get => _selectedIndex; set => SetProperty(ref _selectedIndex, value); }
        public int ColumnCount { get => _columnCount; set => SetProperty(ref _columnCount, value); }
        public bool ShowUnidentifiedDataList { get => _showUnidentifiedDataList; set => SetProperty(ref _showUnidentifiedDataList, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        public Bitmap EventImage { get => _eventImage; set => SetProperty(ref _eventImage, value); }
        public bool DataAvailable { get => _dataAvailable; set => SetProperty(ref _dataAvailable, value); }
        public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
        public string Code { get => _code; set => SetProperty(ref _code, value); }
        public string ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        public ICommand UnLoadedCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        /// <summary>
        /// Bound to the search action; runs SerchUser with whatever is currently in Code.
        /// </summary>
        public ICommand SerchUserCommand { get; set; }
        private ListView _unidentifiedDataView;
        private UserControl unIdentifiedEventEdit;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UnIdentifiedEventsEditUserControlViewModel(EventReportViewData report, IEventAggregator eventAggregator)
        {
            _reportView = report; _eventAggregator = eventAggregator;
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            LoadedCommand = new DelegateCommand<object>(Loaded);
            // Subscribes before ShowReport runs below, because ShowReport can publish image and
            // person requests whose responses must reach OnResponse; BackgroundThread means
            // OnResponse runs off the UI thread.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnResponse, ThreadOption.BackgroundThread);
            UnidentifiedDataViewList = new ObservableCollection<UnidentifiedDataView>();
            // Default layout; ShowColumns only raises it, to 3 for exactly three matches and 4 for
            // more, so one or two matches keep two columns.
            ColumnCount = 2;
            if (report.EventReport.EventLog != null || (report.EventReport.UnidentifiedEventLogView != null && report.EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.UNIDENTIFIED))
            {
                Title = Resource.EditUnIdentifiedEventsTitle_Str;
            }
            else
            {
                Title = Resource.EditUnIdentifiedEventsTitle_Str;
            }
            SerchUserCommand = new DelegateCommand(SerchUser);
            ShowReport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SerchUser()
        {
            Logger.Info($"Call to search user");
            // Sends the typed Code as a search request; OnResponse takes the first person of the
            // returned page and shows it, or sets ErrorMessage when the page is empty or the call
            // failed.
            _dataServicePayload = new NCheckDataServicePayload() { Operation = NCheckOperation.SEARCH_DEVICE_GROUP, Request = Code };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_dataServicePayload);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPersonByEmpCode()
        {
            Logger.Info($"Call to search user");
            _dataServicePayload = new NCheckDataServicePayload() { Operation = NCheckOperation.GET_PERSON_BY_EMPCODE, Request = Code };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_dataServicePayload);
        }

        /// <summary>
        /// The command parameter must be a UserControl containing an element named
        /// UnidentifiedDataView that is a ListView; otherwise the cast or the FindName call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Loaded(object view)
        {
            unIdentifiedEventEdit = view as UserControl; 
            _unidentifiedDataView = (ListView)unIdentifiedEventEdit.FindName("UnidentifiedDataView");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnLoaded()
        {
            // Stops OnResponse from receiving further data-service responses once the control is
            // unloaded.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(OnResponse);
        }

        /// <summary>
        /// Decodes the report's image bytes into EventImage; null bytes leave EventImage unchanged,
        /// and undecodable bytes are logged and otherwise ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowEventImage(byte[] eventImage)
        {
            try
            {
                if (eventImage != null)
                {
                    using (var ms = new MemoryStream(eventImage))
                    {
                        // Copying into a new Bitmap lets the stream be disposed, since a GDI+
                        // image loaded with FromStream needs its stream kept open.
                        using (var streamImage = Bitmap.FromStream(ms)) EventImage = new Bitmap(streamImage);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Builds the close-match cards and chooses the selected view. Close matches come from
        /// EventLog when present, otherwise from UnidentifiedEventLogView; the list itself is
        /// replaced inside a Dispatcher.Invoke because the bound collection has to be changed on
        /// the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowCloseMatches()
        {
            List<CloseMatch> closeMatch = _reportView.EventReport.EventLog?.CloseMatches;
            // Without an EventLog the time starts at the current local time and is replaced below
            // when the unidentified view is used.
            DateTime localEventTime = _reportView.EventReport.EventLog?.EventTimeLocal ?? DateTime.Now;
            var eventLogData = _reportView.EventReport.EventLog?.EventLogData;

            // Reached when there is no EventLog or it carries no close matches; the unidentified
            // log view then supplies both the matches and the time.
            if (closeMatch == null)
            {
                closeMatch = _reportView.EventReport.UnidentifiedEventLogView?.CloseMatches;
                var eventTime = _reportView.EventReport.UnidentifiedEventLogView?.EventTime ?? DateTime.Now.ToUniversalTime();
                // Marking the value as UTC makes ToLocalTime convert it even if it arrived tagged
                // Local; the EventTimezone seconds are then added, so a value of 3600 shifts the
                // shown time one hour later.
                eventTime = DateTime.SpecifyKind(eventTime, DateTimeKind.Utc);
                localEventTime = eventTime.ToLocalTime().AddSeconds(_reportView.EventReport.UnidentifiedEventLogView?.EventTimezone ?? 0);
            }

            // Set whether or not any close match exists.
            DataAvailable = true;
            List<UnidentifiedDataView> data = new List<UnidentifiedDataView>();
            if (closeMatch != null)
            {
                ShowColumns(closeMatch);
                foreach (var cm in closeMatch)
                {
                    Bitmap image = null;
                    try
                    {
                        if (cm.MatchingImage != null)
                        {
                            using (var ms = new MemoryStream(cm.MatchingImage))
                            {
                                using (var streamImage = Bitmap.FromStream(ms)) image = new Bitmap(streamImage);
                            }
                        }
                        else
                        {
                            // With no image in the match, one GET_AUTHDATA_IMAGE request per such
                            // match is published using the CloseMatchID; the card is still added
                            // now without an image and OnResponse fills it in later.
                            _dataServicePayload = new NCheckDataServicePayload() { Operation = NCheckOperation.GET_AUTHDATA_IMAGE, Request = new AuthenticationData() { AuthenticationDataID = cm.CloseMatchID } };
                            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_dataServicePayload);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                    data.Add(new UnidentifiedDataView(_eventAggregator, _reportView)
                    {
                        ShowEventActions = true,
                        IsCodeEditEnable = false,
                        EventTime = localEventTime,
                        Code = cm.Person?.EmployeeCode,
                        MatchingScore = cm.Score,
                        Person = cm.Person,
                        MatchingImage = image,
                        DataErrorMessage = image == null ? "No image available" : null,
                        IsClearEnabled = true,
                        CloseMatch = cm
                    });
                }
            }
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                UnidentifiedDataViewList.Clear();
                UnidentifiedDataViewList.AddRange(data);
                UnidentifiedDataView foundPersonView = null;
                // When the report names a person, the card with the same EmployeeCode is selected;
                // if none matches, an editable view for that person is built and its image is
                // requested by PersonID.
                if (_reportView.Person != null)
                {
                    foundPersonView = UnidentifiedDataViewList.Where(x => x.Person != null && x.Person.EmployeeCode == _reportView.Person.EmployeeCode).FirstOrDefault();
                    if (foundPersonView != null)
                    {
                        SelectedUnidentifiedViewFromXaml = foundPersonView;
                    }
                    else
                    {
                        var EventTime = _reportView.EventTime;

                        SelectedUnidentifiedViewFromXaml = null;
                        SelectedUnidentifiedView = new UnidentifiedDataView(_eventAggregator, _reportView)
                        {
                            ShowEventActions = true,
                            IsCodeEditEnable = true,
                            EventTime = EventTime,
                            Person = _reportView.Person,
                            MatchingImage = null,
                            IsClearEnabled = true
                        };
                        // Its GET_PERSON response lands in OnResponse, which puts the person's
                        // last authentication image on SelectedUnidentifiedView.
                        _dataServicePayload = new NCheckDataServicePayload() { Operation = NCheckOperation.GET_PERSON, Request = _reportView.Person.PersonID };
                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_dataServicePayload);
                    }
                }
                else
                {
                    // No person on the report: an empty, code-editable view lets the user search
                    // for one.
                    var EventTime = _reportView.EventTime;
                    SelectedUnidentifiedViewFromXaml = null;
                    SelectedUnidentifiedView = new UnidentifiedDataView(_eventAggregator, _reportView)
                    {
                        ShowEventActions = true,
                        IsCodeEditEnable = true,
                        EventTime = EventTime,
                        Person = null,
                        MatchingImage = null
                    };
                }
            });
        }

        /// <summary>
        /// Shows a person returned by a code search. A person already among the close-match cards
        /// is selected through SelectedUnidentifiedViewFromXaml; otherwise a new editable view is
        /// built with the person's default authentication image and the event time carried over
        /// from the current selected view. A null person changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPerson(Person person)
        {
            Bitmap image = null;
            if (person != null)
            {
                try
                {
                    // Only the default authentication data is used here, unlike the GET_PERSON
                    // response, which takes the last entry in AuthenticationData.
                    if (person.DefaultAthuenticationData != null && person.DefaultAthuenticationData.Image != null)
                    {
                        using (var ms = new MemoryStream(person.DefaultAthuenticationData.Image))
                        {
                            using (var streamImage = Bitmap.FromStream(ms)) image = new Bitmap(streamImage);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                var foundPersonView = UnidentifiedDataViewList.Where(x => x.Person!=null && x.Person.EmployeeCode == person.EmployeeCode).FirstOrDefault();
                if (foundPersonView != null)
                {
                    SelectedUnidentifiedViewFromXaml = foundPersonView;
                }
                else
                {
                    var EventTime = SelectedUnidentifiedView.EventTime;

                    SelectedUnidentifiedViewFromXaml = null;
                    SelectedUnidentifiedView = new UnidentifiedDataView(_eventAggregator, _reportView)
                    {
                        ShowEventActions = true,
                        IsCodeEditEnable = true,
                        EventTime = EventTime,
                        Person = person,
                        MatchingImage = image,
                        DataErrorMessage = image == null ? "No image available" : null,
                        IsClearEnabled = true
                    };
                }
            }
        }
        /// <summary>
        /// The event image is decoded before the close matches are built; both read from the same
        /// report passed to the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowReport()
        {
            ShowEventImage(_reportView.EventReport.EventImage);
            ShowCloseMatches();
        }
        /// <summary>
        /// Dispatches responses by Operation. The two search operations are matched against the
        /// pending request; GET_PERSON and GET_AUTHDATA_IMAGE responses are handled without that
        /// check, so any such response published on the aggregator updates this view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResponse(NCheckDataServicePayload response)
        {
            if (response.Operation == NCheckOperation.SEARCH_DEVICE_GROUP && response.Equals(_dataServicePayload))
            {
                Logger.Info("SEARCH_DEVICE_GROUP API response received");
                var responseData = response.Response as NCheckResponse<PageData<Person>>;
                // A successful search needs at least one result; with two or more, only Data[0] is
                // shown.
                if (responseData != null && responseData.StatusCode == NCheckResponseStatus.SUCCESS && responseData.ReturnValue != null && responseData.ReturnValue.Data.Count>0)
                {
                    ShowPerson(responseData.ReturnValue.Data[0]);
                    ErrorMessage = "";
                }
                else {
                    ErrorMessage = Resource.NoUserFound_Str;
                }
            }
            // A SEARCH_DEVICE_GROUP response matches none of the conditions in this chain, so
            // handling one response never runs two branches.
            if (response.Operation == NCheckOperation.GET_PERSON_BY_EMPCODE && response.Equals(_dataServicePayload))
            {
                Logger.Info("GET_PERSON_BY_EMPCODE API response received");
                var responseData = response.Response as NCheckResponse<Person>;
                if (responseData != null && responseData.StatusCode == NCheckResponseStatus.SUCCESS && responseData.ReturnValue != null)
                {
                    ShowPerson(responseData.ReturnValue);
                    ErrorMessage = "";
                }
                else
                {
                    ErrorMessage = Resource.NoUserFound_Str;
                }
            }
            else if (response.Operation == NCheckOperation.GET_PERSON)
            {
                Logger.Info("GET_PERSON API response received");
                var responseData = response.Response as NCheckResponse<Person>;
                if (responseData != null && responseData.StatusCode == NCheckResponseStatus.SUCCESS && responseData.ReturnValue != null)
                {
                    var person = responseData.ReturnValue;

                    Bitmap image = null;
                    if (person != null)
                    {
                        // Takes the last authentication entry's image; a failed decode is logged
                        // and leaves the image null, which then clears the selected view's image.
                        var authData = person.AuthenticationData.LastOrDefault();
                        try
                        {
                            if (authData != null && authData.Image != null)
                            {
                                using (var ms = new MemoryStream(authData.Image))
                                {
                                    using (var streamImage = Bitmap.FromStream(ms)) image = new Bitmap(streamImage);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                        }
                    }
                    SelectedUnidentifiedView.MatchingImage = image;
                }
            }
            else if (response.Operation == NCheckOperation.GET_AUTHDATA_IMAGE)
            {
                Logger.Info("GET_AUTHDATA_IMAGE API response received");
                // The image arrives as a Base64 string, and the request echoed back in the payload
                // carries the AuthenticationDataID used to find the card.
                var responseData = response.Response as NCheckResponse<string>;
                var req = response.Request as AuthenticationData;
                if (responseData != null && responseData.StatusCode == NCheckResponseStatus.SUCCESS && responseData.ReturnValue != null)
                {
                    // Matching is by CloseMatchID, which ShowCloseMatches used as the
                    // AuthenticationDataID of the request; if no card has it, the response is
                    // dropped.
                    var unView = UnidentifiedDataViewList.Where(x => x.CloseMatch != null && x.CloseMatch.CloseMatchID == req.AuthenticationDataID).FirstOrDefault();

                    if (unView != null)
                    {
                        Bitmap image = null;
                        using (var ms = new MemoryStream(Convert.FromBase64String(responseData.ReturnValue)))
                        {
                            using (var streamImage = Bitmap.FromStream(ms)) image = new Bitmap(streamImage);
                        }
                        unView.MatchingImage = image;
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether the list is shown and how wide it is: for example five matches give
        /// ShowUnidentifiedDataList true and ColumnCount 4, three give 3, and zero or null hide the
        /// list and keep the current ColumnCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowColumns(List<CloseMatch> closeMatch)
        {
            if (closeMatch != null && closeMatch.Count > 0)
            {
                ShowUnidentifiedDataList = true;
                if (closeMatch.Count == 3)
                {
                    ColumnCount = 3;
                }
                else if (closeMatch.Count > 3)
                {
                    ColumnCount = 4;
                }
            }
            else
            {
                ShowUnidentifiedDataList = false;
            }
        }
    }
}
