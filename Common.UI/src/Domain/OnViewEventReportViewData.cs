/*
 * Builds the bindable result shown after a scan. From an EventReport it works out the display time
 * and date, the direction text and colour, the person and name, close-match details, edit
 * permission, worked-hours totals and a check-in-limit warning. The constructor resolves client
 * info, licensing and settings from the container, then runs the Update helpers in a fixed order.
 * UpdateEventReportFilterType must run first because UpdateDirection, UpdatePerson and
 * UpdateCloseMatchDetails branch on its result. The public update methods re-run some of these
 * helpers when a later event changes the report. A background task hides parts of the result after
 * the configured auto-close delay.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace Common.UI.Domain
{
    public class OnViewEventReportViewData : BindableBase
    {
        /// <summary>
        /// These four dependencies are set once in the constructor and read by the Update helpers
        /// to branch on application name, licensing and service type.
        /// </summary>
        private ILicensingService _licensingService;
        private Settings _settings;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;

        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public OnViewEventReportViewData(EventReport Report, IEventAggregator eventAggregator)
        {
            // Services come from the static ContainerLocator, so the container must be initialised
            // before this object is built; only the aggregator is passed in.
            IContainerProvider container = ContainerLocator.Container;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();
            _settings = container.Resolve<INCheckSettings>().Settings;
            _eventAggregator = eventAggregator;

            EventReport = Report;
            ShowWorkedHours = true;

            // For any application other than the ClientType.STANDARD name, cancelling comes
            // from a device setting. For that client AllowCancel keeps its default of false.
            if(string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) != 0)
            {
                AllowCancel = true;
                // Overwrites the assignment just above. The setting's value decides the result,
                // and true is passed as the second argument.
                AllowCancel = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.ALLOW_CANCEL_EVENT, true);                   
            }

            // Stays true until HideWorkedHours clears it after the delay.
            IsVisibile = true;
            // The filter type has to be known before direction, person and close-match details are
            // worked out, because each of them reads it.
            UpdateEventReportFilterType();
            UpdateEventTime();
            UpdateDirection();
            UpdatePerson();
            UpdateCloseMatchDetails();

            // Without a summary, worked hours are hidden, IsSummaryAvailable is false and the
            // three totals stay null.
            if (Report.WorkHourSummary != null)
            {
                WorkHourSummary summary = Report.WorkHourSummary;
                // TotalHours is cast to int, so hours do not wrap at 24. Example: 27 h 5 min 9 s
                // gives 27.08, which becomes 27 and prints as "27:05:09". D2 pads to at least two
                // digits, so 120 hours prints "120".
                TodayWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                                (int)summary.WorkedSecondsOfTheDay.TotalHours,
                                                summary.WorkedSecondsOfTheDay.Minutes,
                                                summary.WorkedSecondsOfTheDay.Seconds);
                WeekWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                                (int)summary.WorkedSecondsOfTheWeek.TotalHours,
                                                summary.WorkedSecondsOfTheWeek.Minutes,
                                                summary.WorkedSecondsOfTheWeek.Seconds);
                MonthWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                                (int)summary.WorkedSecondsOfTheMonth.TotalHours,
                                                summary.WorkedSecondsOfTheMonth.Minutes,
                                                summary.WorkedSecondsOfTheMonth.Seconds);
                // The monthly and weekly visibility flags are only decided when a summary exists.
                UpdateSummaryShowDetails();
                IsSummaryAvailable = true;
            }
            else
            {
                ShowWorkedHours = false;
                IsSummaryAvailable = false;
            }

            UpdateWarninMessage();

            // Fire-and-forget: the constructor returns at once, and HideWorkedHours swallows its
            // own exceptions.
            Task.Run(async () => { await HideWorkedHours(); });
        }

        private void UpdateWarninMessage()
        {
            try
            {
                // A warning is shown only when every condition holds: the application is not
                // ClientType.STANDARD, the service is not FREE, a limit view exists and the
                // event is a check-in. In every other case the message is cleared.
                if ((string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) != 0) &&
                    _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE &&
                    EventReport.CheckInLimitView != null &&
                    EventReport.EventLog != null &&
                    EventReport.EventLog.EventType == EventType.CHECKIN)
                {

                    // A count equal to the limit still gets the formatted message with count and
                    // limit; only a count above the limit gets the fixed over-limit text.
                    if (EventReport.CheckInLimitView.CheckinCount <= EventReport.CheckInLimitView.CheckinLimit)
                    {
                        WarningMessage = string.Format(Resource.CheckInLimitWarning_Str,
                                                                        EventReport.CheckInLimitView.CheckinCount,
                                                                        EventReport.CheckInLimitView.CheckinLimit);
                    }
                    else
                    {
                        WarningMessage = Resource.CheckInLimitOverTheLimit_Str;
                    }

                    // Usage as a percentage. Examples: 8 of 10 gives 80, shown green; 9 of 10
                    // gives 90, shown orange; 11 of 10 gives 110, shown red. Because this is
                    // double division, a limit of 0 gives Infinity or NaN, and both fall through
                    // to red.
                    double checkInRatio = (EventReport.CheckInLimitView.CheckinCount * 100.0) / EventReport.CheckInLimitView.CheckinLimit;
                    if (checkInRatio < 90)
                    {
                        WarningMessageColor = Brushes.Green;
                    }
                    else if (90 <= checkInRatio && checkInRatio <= 100)
                    {
                        WarningMessageColor = Brushes.Orange;
                    }
                    else
                    {
                        WarningMessageColor = Brushes.Red;
                    }
                }
                else
                {
                    WarningMessage = string.Empty;
                }

            }
            catch(Exception ex)
            {
                // On failure the error is logged, and WarningMessage and its colour keep whatever
                // they held before.
                Log.Error(ex);
                Log.Error("Error when setting the warning meesage in result view.");
            }
        }

        /// <summary>
        /// Both flags default to true. They are hidden for ClientType.STANDARD with a non-FREE
        /// service, or for other applications when licensing is not free, the service is not FREE
        /// and summary mode is on.
        /// </summary>
        private void UpdateSummaryShowDetails()
        {
            ShowMonthlyWorkHours = true;
            ShowWeeklyWorkHours = true;

            if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
            {
                if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE)
                {
                    ShowMonthlyWorkHours = false;
                    ShowWeeklyWorkHours = false;
                }
            }
            else
            {
                if (!_licensingService.IsFree() && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE &&
                                            DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.SummaryModeEnabled, false))
                {
                    ShowMonthlyWorkHours = false;
                    ShowWeeklyWorkHours = false;
                }
            }
        }

        /// <summary>
        /// Only the event time and direction are refreshed; the filter type, person and close-match
        /// details are not recomputed.
        /// </summary>
        public void UpdateEventReport(EventLog e)
        {
            Log.Info("Update Event Report");
            EventReport.EventLog = e;
            UpdateEventTime();
            UpdateDirection();
        }

        /// <summary>
        /// Requires EventReport.UnidentifiedEventLogView to be non-null. Only the error type is
        /// copied from e. The person is replaced only when e.Person is non-null, so an existing
        /// person is otherwise kept. The filter type is recomputed before the helpers that depend
        /// on it.
        /// </summary>
        public void UpdateEventReport(UnidentifiedEventLogView e)
        {
            Log.Info("Update Unidentified Event Report");
            EventReport.UnidentifiedEventLogView.ErrorEventType = e.ErrorEventType;
            UpdateEventReportFilterType();
            if (e.Person != null)
            {
                EventReport.UnidentifiedEventLogView.Person = e.Person;
            }
            UpdateDirection();
            UpdatePerson();
            UpdateCloseMatchDetails();
        }

        /// <summary>
        /// The person is written into the EventLog when there is one, and otherwise into the
        /// unidentified view; then the name and image are refreshed.
        /// </summary>
        public void UpdatePersonOnPersonDetailsUpdate(Person p)
        {
            Log.Info("Update person on person details update");
            if (EventReport.EventLog != null)
            {
                EventReport.EventLog.Person = p;
            }
            else if(EventReport.UnidentifiedEventLogView != null)
            {
                EventReport.UnidentifiedEventLogView.Person = p;
            }
            UpdatePerson();
            // The thumbnail is reloaded only when the event image is not being used as the user
            // image.
            if(!IsEventImageUsedAsUserImage)
            {
                try
                {
                    byte[] thumbNail = null;
                    // The All filter reads the person from EventLog; other filter types read the
                    // unidentified view's person when one exists. Any failure, including bad image
                    // bytes, is logged and leaves UserImage unchanged.
                    if(EventReportFilterType == EventReportFilterType.Any)
                    {
                        thumbNail = EventReport.EventLog.Person.thumbnail;
                    }
                    else if (EventReport.UnidentifiedEventLogView.Person != null)
                    {
                        thumbNail = EventReport.UnidentifiedEventLogView.Person.thumbnail;
                    }
                    if(thumbNail != null)
                    {
                        using (MemoryStream ms = new MemoryStream(thumbNail))
                        {
                            // Bitmap.FromStream needs its stream to stay open for the image's
                            // lifetime. Copying into a new Bitmap detaches the image before the
                            // using block disposes the MemoryStream.
                            using (Image streamImage = Bitmap.FromStream(ms))
                            {
                                UserImage = new Bitmap(streamImage);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                }
            }
        }
        
        private void UpdateCloseMatchDetails()
        {
            // Close-match score and count apply only to the CloseMatching error type. Otherwise
            // they are reset to 0 and hidden, so values from an earlier update do not linger.
            if(EventReport.UnidentifiedEventLogView != null && EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.CloseMatching)
            {
                MaximumScore = EventReport.UnidentifiedEventLogView.MaximumScore;
                CloseMatchingCount = EventReport.UnidentifiedEventLogView.CloseMatchingConut;
                ShowCloseMatchingDetails = true;
            }
            else
            {
                ShowCloseMatchingDetails = false;
                MaximumScore = 0;
                CloseMatchingCount = 0;
            }

            // Editing is enabled only for the ClientType.STANDARD application with a non-FREE
            // service, and only for the listed filter types.
            if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
            {
                if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE)
                {
                    IsEditEnable = (EventReportFilterType == EventReportFilterType.VerificationFailed ||
                                    EventReportFilterType == EventReportFilterType.BlackList ||
                                    EventReportFilterType == EventReportFilterType.Any ||
                                    EventReportFilterType == EventReportFilterType.CloseMatch);
                }
                else
                {
                    IsEditEnable = false;
                }
            }
            else
            {
                IsEditEnable = false;
            }
   
        }

        private void UpdateEventReportFilterType()
        {
            // Starts from All. An EventLog takes precedence over any unidentified view. After that
            // the error type decides, and an unlisted error type, or no logs at all, leaves the
            // filter at All.
            EventReportFilterType = EventReportFilterType.Any;
            if (EventReport.EventLog != null)
            {
                EventReportFilterType = EventReportFilterType.Any;
            }
            else if (EventReport.UnidentifiedEventLogView != null &&
                EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST)
            {
                EventReportFilterType = EventReportFilterType.BlackList;
            }
            else if (EventReport.UnidentifiedEventLogView != null &&
                EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.VerificationFailed)
            {
                EventReportFilterType = EventReportFilterType.VerificationFailed;
            }
            else if (EventReport.UnidentifiedEventLogView != null &&
                EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.CloseMatching)
            {
                EventReportFilterType = EventReportFilterType.CloseMatch;
            }
        }

        /// <summary>
        /// For an identified event, Person and FullName both come from EventLog. For BlackListed
        /// both come from the unidentified view. For CloseMatching only Person is set, so FullName
        /// keeps its previous value. Any other case leaves both unchanged.
        /// </summary>
        private void UpdatePerson()
        {
            if (EventReport.EventLog != null)
            {
                Person = EventReport.EventLog.Person;
                FullName = Person.FullName;
            }
            else
            {
                if(EventReportFilterType == EventReportFilterType.BlackList && EventReport.UnidentifiedEventLogView != null)
                {
                    Person = EventReport.UnidentifiedEventLogView.Person;
                    FullName = Person.FullName;
                }
                else if(EventReportFilterType == EventReportFilterType.CloseMatch && EventReport.UnidentifiedEventLogView != null)
                {
                    Person = EventReport.UnidentifiedEventLogView.Person;
                }
            }
        }

        private void UpdateDirection()
        {
            // An EventLog with a type other than CHECK_IN, CHECK_OUT or ACCESS leaves the colour
            // and direction as they were.
            if(EventReport.EventLog != null)
            {
                if(EventReport.EventLog.EventType == EventType.CHECKIN)
                {
                    EventColor = Brushes.SeaGreen;
                    InOutDirection = Resource.CheckedIn_Str;
                }
                else if(EventReport.EventLog.EventType == EventType.CHECKOUT)
                {
                    EventColor = Brushes.IndianRed;
                    InOutDirection = Resource.CheckedOut_Str;
                }
                else if(EventReport.EventLog.EventType == EventType.ACCESS)
                {
                    EventColor = Brushes.LightSeaGreen;
                    InOutDirection = Resource.Access_Str;
                }
            }
            else
            {
                // Direction defaults to the unidentified text. A colour is set only for
                // BlackListed, VerificationFailed or CloseMatching; any other filter keeps the
                // previous colour.
                InOutDirection = Resource.UnIdentifiedDirection_Str;
                if(EventReportFilterType == EventReportFilterType.BlackList)
                {
                    EventColor = Brushes.Gray;
                    InOutDirection = Resource.BlackListedDirection_Str;
                }
                else if(EventReportFilterType == EventReportFilterType.VerificationFailed ||
                        EventReportFilterType == EventReportFilterType.CloseMatch)
                {
                    EventColor = Brushes.Orange;
                    InOutDirection = Resource.UnIdentifiedDirection_Str;
                }
            }
        }

        private void UpdateEventTime()
        {
            // DateTime.Now is the fallback when the report has neither an event log nor an
            // unidentified view.
            EventTime = DateTime.Now;

            if (EventReport.EventLog != null)
            {
                // The time-zone value is added as seconds, the same way PersonalDeviceUserSummary
                // shifts its event time.
                EventTime = EventReport.EventLog.EventTime.AddSeconds(EventReport.EventLog.EventTimeZone);
            }
            else if (EventReport.UnidentifiedEventLogView != null)
            {
                EventTime = EventReport.UnidentifiedEventLogView.EventTime.AddSeconds(EventReport.UnidentifiedEventLogView.EventTimezone);
            }
            // Time and date use the current UI culture's long patterns, so the text follows the
            // display language and not the thread's formatting culture.
            InOutTime = EventTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern);
            InOutDate = EventTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern);
        }

        private async Task HideWorkedHours()
        {
            try
            {
                // Delay comes from a device setting, with 5 as the second argument. A non-positive
                // value falls back to 5 seconds: 0 gives 5000 ms and 8 gives 8000 ms.
                int autoCloseDelay = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.RESULT_DIALOG_TIMEOUT, 5);
                await Task.Delay((autoCloseDelay > 0 ? autoCloseDelay : 5) * 1000);
                // Only these four display flags and the message are cleared; the report data
                // stays. This runs on a thread-pool thread, so the change notifications are raised
                // from there.
                ShowWorkedHours = false;
                AllowCancel= false;
                WarningMessage = string.Empty;
                IsVisibile = false;
            }
            catch (Exception)
            {
            }
        }

        private string _inOutDirection;
        public string InOutDirection
        {
            get
            {
                return _inOutDirection;
            }
            set
            {
                SetProperty(ref _inOutDirection, value);
            }
        }

        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        private Person _person;
        public Person Person
        {
            get
            {
                return _person;
            }
            set
            {
                SetProperty(ref _person, value);
            }
        }

        private string _email;
        public string EMail
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        private string _todayWorkedHours;
        public string TodayWorkedHours
        {
            get
            {
                return _todayWorkedHours;
            }
            set
            {
                SetProperty(ref _todayWorkedHours, value);
            }
        }

        private string _weekWorkedHours;
        public string WeekWorkedHours
        {
            get
            {
                return _weekWorkedHours;
            }
            set
            {
                SetProperty(ref _weekWorkedHours, value);
            }
        }

        private string _monthWorkedHours;
        public string MonthWorkedHours
        {
            get
            {
                return _monthWorkedHours;
            }
            set
            {
                SetProperty(ref _monthWorkedHours, value);
            }
        }

        private string _inOutTime;
        public string InOutTime
        {
            get
            {
                return _inOutTime;
            }
            set
            {
                SetProperty(ref _inOutTime, value);
            }
        }

        private string _inOutDate;
        public string InOutDate
        {
            get
            {
                return _inOutDate;
            }
            set
            {
                SetProperty(ref _inOutDate, value);
            }
        }

        private Brush _eventColor;
        public Brush EventColor
        {
            get
            {
                return _eventColor;
            }
            set
            {
                SetProperty(ref _eventColor, value);
            }
        }

        private Brush _warningMessageColor;
        public Brush WarningMessageColor
        {
            get
            {
                return _warningMessageColor;
            }
            set
            {
                SetProperty(ref _warningMessageColor, value);
            }
        }

        private Bitmap _userImage;
        public Bitmap UserImage
        {
            get
            {
                return _userImage;
            }
            set
            {
                SetProperty(ref _userImage, value);
            }
        }

        /// <summary>
        /// When true, UpdatePersonOnPersonDetailsUpdate leaves UserImage untouched, so a thumbnail
        /// does not replace the event image.
        /// </summary>
        private bool _isEventImageUsedAsUserImage;
        public bool IsEventImageUsedAsUserImage
        {
            get
            {
                return _isEventImageUsedAsUserImage;
            }
            set
            {
                SetProperty(ref _isEventImageUsedAsUserImage, value);
            }
        }

        private string _fullName;
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                SetProperty(ref _fullName, value);
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                SetProperty(ref _isBusy, value);
            }
        }

        private string _warningMessage;
        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                SetProperty(ref _warningMessage, value);
            }
        }

        private bool _showWorkedHours;
        public bool ShowWorkedHours
        {
            get
            {
                return _showWorkedHours;
            }
            set
            {
                SetProperty(ref _showWorkedHours, value);
            }
        }

        private bool _showMonthlyWorkHours;
        public bool ShowMonthlyWorkHours
        {
            get
            {
                return _showMonthlyWorkHours;
            }
            set
            {
                SetProperty(ref _showMonthlyWorkHours, value);
            }
        }

        private bool _showWeeklyWorkHours;
        public bool ShowWeeklyWorkHours
        {
            get
            {
                return _showWeeklyWorkHours;
            }
            set
            {
                SetProperty(ref _showWeeklyWorkHours, value);
            }
        }

        /// <summary>
        /// Returns false only when the service is not FREE, the application is not
        /// ClientType.STANDARD, licensing is not free and summary mode is on; every other
        /// combination returns true.
        /// </summary>
        private bool CanAssignShowWorkedHours()
        {
            bool canAssign = false;

            if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE && 
                (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) != 0))
            {
                bool summaryMode = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.SummaryModeEnabled, false);
                if (!_licensingService.IsFree())
                {
                    if (!summaryMode)
                    {
                        canAssign = true;
                    }
                }
                else
                {
                    canAssign = true;
                }
            }
            else
            {
                canAssign = true;
            }

            return canAssign;
        }

        private bool _allowCancel;
        public bool AllowCancel
        {
            get
            {
                return _allowCancel;
            }
            set
            {
                SetProperty(ref _allowCancel, value);
            }
        }

        private bool _isVisibile;
        /// <summary>
        /// Set true by the constructor and false by HideWorkedHours once the auto-close delay has
        /// passed.
        /// </summary>
        public bool IsVisibile
        {
            get
            {
                return _isVisibile;
            }
            set
            {
                SetProperty(ref _isVisibile, value);
            }
        }

        private bool _isSummaryAvailable;
        public bool IsSummaryAvailable
        {
            get
            {
                return _isSummaryAvailable;
            }
            set
            {
                SetProperty(ref _isSummaryAvailable, value);
            }
        }

        private EventReport _eventReport;
        public EventReport EventReport
        {
            get
            {
                return _eventReport;
            }
            set
            {
                SetProperty(ref _eventReport, value);
            }
        }

        private DateTime _eventTime;
        public DateTime EventTime
        {
            get
            {
                return _eventTime;
            }
            set
            {
                SetProperty(ref _eventTime, value);
            }
        }

        private bool _isEditEnable;
        public bool IsEditEnable
        {
            get
            {
                return _isEditEnable;
            }
            set
            {
                SetProperty(ref _isEditEnable, value);
            }
        }

        private EventReportFilterType _eventReportFilterType;
        /// <summary>
        /// Set by UpdateEventReportFilterType and read by the direction, person, close-match, edit
        /// and thumbnail logic to decide which branch applies.
        /// </summary>
        public EventReportFilterType EventReportFilterType
        {
            get
            {
                return _eventReportFilterType;
            }
            set
            {
                SetProperty(ref _eventReportFilterType, value);
            }
        }

        private int _maximumScore;
        public int MaximumScore
        {
            get
            {
                return _maximumScore;
            }
            set
            {
                SetProperty(ref _maximumScore, value);
            }
        }

        private int _closeMatchingCount;
        public int CloseMatchingCount
        {
            get
            {
                return _closeMatchingCount;
            }
            set
            {
                SetProperty(ref _closeMatchingCount, value);
            }
        }

        private bool _showCloseMatchingDetails;
        public bool ShowCloseMatchingDetails
        {
            get
            {
                return _showCloseMatchingDetails;
            }
            set
            {
                SetProperty(ref _showCloseMatchingDetails, value);
            }
        }
    }
}
