/*
 * Turns an EventReport for one recorded event, identified or unidentified, into bindable display
 * state for a result view. The constructor resolves client, licensing and settings services, then
 * UpdateEventReport runs a fixed chain of Compute methods that classify the report, format its
 * time, pick a direction label and colour, resolve the person, summarise close matches, format
 * work hours and decode any licence plate. The two UpdateEventReport overloads swap in a new
 * identified or unidentified event, carry close matches over, and rerun that chain. Showing work
 * hours or the cancel option starts a delayed task that hides them again after the screen saver
 * idle interval. The edit command opens a dialog whose closing result is republished through the
 * event aggregator.
 */
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using CyviLin.Domain;
using CyviLin.Views;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;

namespace CyviLin.Domain
{
    /// <summary>
    /// Its bindable properties are recomputed from EventReport by the UpdateEventReport overloads
    /// and UpdatePersonOnPersonDetailsUpdate, while the check-in limit warning is computed once, in
    /// the constructor.
    /// </summary>
    public class EventReportViewData : BindableBase
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Services
        private ILicensingService _licensingService;
        private Settings _settings;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Source for the pending auto-hide delay started in LinkWorkAndScheduleSummaryInfo; it is
        /// replaced each time a new delay starts, so the earlier one can be cancelled.
        /// </summary>
        private CancellationTokenSource _timerCancellation;
        #endregion

        #region Command
        /// <summary>
        /// The commands are created in the constructor; the loaded and unloaded handlers they call
        /// do nothing.
        /// </summary>
        private ICommand _popUpLoadedCommand;
        private ICommand _popUpUnloadedCommand;
        private ICommand _unIdentifiedEventEditCommand;
        public ICommand PopUpLoadedCommand
        {
            get { return _popUpLoadedCommand; }
            set { _popUpLoadedCommand = value; }
        }
        public ICommand PopUpUnloadedCommand
        {
            get { return _popUpUnloadedCommand; }
            set { _popUpUnloadedCommand = value; }
        }

        public ICommand UnIdentifiedEventEditCommand
        {
            get { return _unIdentifiedEventEditCommand; }
            set { _unIdentifiedEventEditCommand = value; }
        }

        #endregion
        /// <summary>
        /// Services come from the static ContainerLocator, so the container must be set up before
        /// any instance is created; the aggregator is taken as an argument and later handed to the
        /// edit dialog's view model.
        /// </summary>
        public EventReportViewData(EventReport Report, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();
            _settings = container.Resolve<INCheckSettings>().Settings;
            _eventAggregator = eventAggregator;
            PopUpLoadedCommand = new Prism.Commands.DelegateCommand<object>(OnPopUPLoaded);
            PopUpUnloadedCommand = new Prism.Commands.DelegateCommand<object>(OnPopUPUnloaded);
            UnIdentifiedEventEditCommand = new Prism.Commands.DelegateCommand(OnUnIdentifiedEventEdit);
            // EventReport must be assigned before UpdateEventReport, because every Compute step
            // reads it.
            EventReport = Report;
            // AllowCancel starts true only when a role is signed in and the manual-checkout
            // setting, read with a default of true, is true. This value is replaced in
            // LinkWorkAndScheduleSummaryInfo, reached through UpdateEventReport below, which
            // applies its own rule.
            AllowCancel = _clientInfo?.CurrentRole == null ? false : true;
            if (AllowCancel && !DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DisableSelfServiceManualCheckoutForEmployees, true))
            {
                AllowCancel = false;
            }
            UpdateEventReport();
            // Runs after UpdateEventReport; it reads EventReport directly and sets WarningMessage,
            // which the auto-hide delay later clears.
            CheckInLimitWarning();
        }

        /// <summary>
        /// Builds the check-in limit message and its colour. It applies only outside the personal
        /// app, on non-standalone services, for a CHECKIN event that has limit data; otherwise the
        /// message is cleared and the colour is left as it was. Any exception is logged and leaves
        /// both properties unchanged.
        /// </summary>
        private void CheckInLimitWarning()
        {
            try
            {
                if (string.Compare(this._clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.PersonalNCheckApp)) != 0
                    && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone &&
                    EventReport.CheckInLimitView != null && EventReport.EventLog != null && EventReport.EventLog.EventType == EventType.CHECKIN)
                {
                    // At or below the limit the formatted message receives the count and the
                    // limit, for example 9 and 10; above it a fixed over-the-limit text is used.
                    if (EventReport.CheckInLimitView.CheckinCount <= EventReport.CheckInLimitView.CheckinLimit)
                    {
                        WarningMessage = string.Format(Resource.CheckInLimitWarning_Str, EventReport.CheckInLimitView.CheckinCount, EventReport.CheckInLimitView.CheckinLimit);
                    }
                    else
                    {
                        WarningMessage = Resource.CheckInLimitOverTheLimit_Str;
                    }
                    // Multiplying by 100.0 forces floating-point division, so an integer count and
                    // limit are not truncated: 9 of 10 gives 90.0 and 7 of 8 gives 87.5. A zero
                    // limit yields infinity or NaN rather than an exception, and both fall through
                    // to red below.
                    double percent = (EventReport.CheckInLimitView.CheckinCount * 100.0) / EventReport.CheckInLimitView.CheckinLimit;

                    // Bands: 4 of 10 (40%) is green, 9 of 10 or 10 of 10 (90 to 100%) is orange,
                    // and 11 of 10 (110%) is red.
                    if (percent < 90)
                    {
                        WarningMessageColor = Brushes.Green;
                    }
                    else if (percent >= 90 && percent <= 100)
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
            catch (Exception ex)
            {
                logger.Error(ex);
                logger.Error("Error when setting the warning meesage in result view.");
            }
        }

        /// <summary>
        /// Both totals start visible. The personal app hides them on any non-standalone service;
        /// other clients hide them only when the licence is not free, the service is not standalone
        /// and accumulated work hours are enabled.
        /// </summary>
        private void DecideShowMonthAndWeek()
        {
            ShowMonthlyWorkHours = true;
            ShowWeeklyWorkHours = true;
            if (string.Compare(this._clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.PersonalNCheckApp)) == 0)
            {
                if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                {
                    ShowMonthlyWorkHours = false;
                    ShowWeeklyWorkHours = false;
                }
            }
            else
            {
                if (!_licensingService.IsFree() && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                {
                    bool enableAccumulatedWorkHours = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.WorkHoursEnableAccumulatedWorkHours, false);
                    if (enableAccumulatedWorkHours)
                    {
                        ShowMonthlyWorkHours = false;
                        ShowWeeklyWorkHours = false;
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes every derived display property from EventReport. ComputeFilterType must run
        /// first because the direction, user name and close-match steps branch on
        /// EventReportFilterType.
        /// </summary>
        public void UpdateEventReport()
        {
            ComputeFilterType();
            ComputeEventTime();
            ComputeEventDirection();
            ComputeUserName();
            ComputeCloseMatchInfo();
            LinkWorkAndScheduleSummaryInfo();
            // Licence plate data is taken from the identified event's data when present, otherwise
            // from the unidentified view's; the first LICENSE_PLATE entry's template bytes are
            // decoded as UTF-8 text, and no entry or no bytes leaves LicensePlateText null.
            var idData = EventReport.EventLog != null ? EventReport.EventLog.EventLogData : EventReport.UnidentifiedEventLogView?.EventLogData;
            var licenseData = idData?.FirstOrDefault(x => x.PeripheralType == PeripheralType.LICENSE_PLATE);
            this.LicensePlateText = licenseData?.TemplateData == null ? null : Encoding.UTF8.GetString(licenseData.TemplateData);
        }

        /// <summary>
        /// Formats the day, week and month worked totals, decides whether the summary and the
        /// cancel option are shown, then arms the auto-hide delay.
        /// </summary>
        private void LinkWorkAndScheduleSummaryInfo()
        {
            var summary = EventReport.WorkHourSummary;
            // Cancel is allowed when a role is signed in, or when the manual-checkout setting,
            // read with a default of false, is false.
            AllowCancel = _clientInfo?.CurrentRole != null || !DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.DisableSelfServiceManualCheckoutForEmployees, false);
            ShowWorkedHours = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.SHOW_WORK_HOURS_CLIENT, false);
            // Work hours need both the SHOW_WORK_HOURS_CLIENT setting and a summary; if either is
            // missing ShowWorkedHours is forced off and the formatted strings keep their previous
            // values.
            if (ShowWorkedHours && summary != null)
            {
                // Hours come from TotalHours, so they are not capped at 24, and minutes from the
                // Minutes component; the format has two placeholders, so the seconds argument does
                // not appear. For 26 h 5 min 30 s the result is "26:05".
                TodayWorkedHours = string.Format("{0:D2}:{1:D2}", (int)summary.WorkedSecondsOfTheDay.TotalHours, summary.WorkedSecondsOfTheDay.Minutes, summary.WorkedSecondsOfTheDay.Seconds);
                WeekWorkedHours = string.Format("{0:D2}:{1:D2}", (int)summary.WorkedSecondsOfTheWeek.TotalHours, summary.WorkedSecondsOfTheWeek.Minutes, summary.WorkedSecondsOfTheWeek.Seconds);
                MonthWorkedHours = string.Format("{0:D2}:{1:D2}", (int)summary.WorkedSecondsOfTheMonth.TotalHours, summary.WorkedSecondsOfTheMonth.Minutes, summary.WorkedSecondsOfTheMonth.Seconds);
                DecideShowMonthAndWeek();
                IsSummaryAvailable = true;
            }
            else
            {
                ShowWorkedHours = false;
                IsSummaryAvailable = false;
            }
            // A fresh delay starts on each call that shows work hours or allows cancel; cancelling
            // the previous source stops the older delay, so only the latest one hides the panel.
            if (ShowWorkedHours || AllowCancel)
            {
                _timerCancellation?.Cancel();
                _timerCancellation = new CancellationTokenSource();
                var token = _timerCancellation.Token;
                Task.Run(async () => { await HandleTimer(token); });
            }
        }
        /// <summary>
        /// Replaces the report's event with an identified event log and recomputes. Coming from an
        /// unidentified view, that view's close matches move onto the new event and the view and
        /// its error id are dropped; otherwise the previous event log's close matches are copied
        /// over. In both cases an existing non-null list replaces whatever e already had.
        /// </summary>
        public void UpdateEventReport(EventLog e)
        {
            logger.Info("Update Event Report");
            if (EventReport.UnidentifiedEventLogView != null)
            {
                if (EventReport.UnidentifiedEventLogView.CloseMatches != null)
                {
                    e.CloseMatches = EventReport.UnidentifiedEventLogView.CloseMatches;
                }
                EventReport.UnidentifiedEventLogView = null;
                EventReport.ErrorEventId = null;
            }
            else if (EventReport.EventLog != null && EventReport.EventLog.CloseMatches != null)
            {
                e.CloseMatches = EventReport.EventLog.CloseMatches;
            }
            EventReport.EventLog = e;
            UpdateEventReport();
        }

        /// <summary>
        /// Replaces the report's event with an unidentified view and its error id, then recomputes.
        /// Close matches are carried over only when e arrives without any; they come from the
        /// previous unidentified view if there was one, or else from the previous event log.
        /// </summary>
        public void UpdateEventReport(UnidentifiedEventLogView e, long? unidentifiedEventId = null)
        {
            logger.Info("Update Unidentified Event Report");
            if (EventReport.UnidentifiedEventLogView != null && e.CloseMatches == null)
            {
                if (EventReport.UnidentifiedEventLogView.CloseMatches != null)
                {
                    e.CloseMatches = EventReport.UnidentifiedEventLogView.CloseMatches;
                }
            }
            else if (EventReport.EventLog != null && e.CloseMatches == null)
            {
                if (EventReport.EventLog.CloseMatches != null)
                {
                    e.CloseMatches = EventReport.EventLog.CloseMatches;
                }
                // The identified event log is cleared only in this branch, that is when there was
                // no previous unidentified view, an event log was present and e has no close
                // matches of its own.
                EventReport.EventLog = null;
            }
            // Setting this before UpdateEventReport lets ComputeFilterType see the new error type
            // and close matches.
            EventReport.UnidentifiedEventLogView = e;
            EventReport.ErrorEventId = unidentifiedEventId;
            UpdateEventReport();
        }

        /// <summary>
        /// Applies edited person details to whichever event the report holds, recomputes the
        /// displayed name, and, unless the event image is being used as the user image, reloads
        /// UserImage from the person's thumbnail. Failures while decoding the thumbnail are logged
        /// and leave the current image in place.
        /// </summary>
        public void UpdatePersonOnPersonDetailsUpdate(Person p)
        {
            logger.Info("Update person on person details update");
            if (EventReport.EventLog != null)
            {
                EventReport.EventLog.Person = p;
            }
            else if (EventReport.UnidentifiedEventLogView != null)
            {
                EventReport.UnidentifiedEventLogView.Person = p;
            }
            ComputeUserName();
            if (!IsEventImageUsedAsUserImage)
            {
                try
                {
                    byte[] bytes = null;
                    // For an identified (WhiteList) event the thumbnail comes from the event log's
                    // person, otherwise from the unidentified view's person; with no thumbnail the
                    // image is left unchanged.
                    if (EventReportFilterType == EventReportFilterType.WhiteList)
                    {
                        bytes = EventReport.EventLog?.Person?.thumbnail;
                    }
                    else if (EventReport.UnidentifiedEventLogView.Person != null)
                    {
                        bytes = EventReport.UnidentifiedEventLogView?.Person?.thumbnail;
                    }
                    if (bytes != null)
                    {
                        using (var stream = new MemoryStream(bytes))
                        {
                            using (var image = Image.FromStream(stream))
                            {
                                // The image is copied into a new Bitmap so it no longer depends on
                                // the memory stream, which GDI+ needs to stay open for the
                                // lifetime of an image loaded with Image.FromStream; the stream
                                // and the temporary image are then disposed.
                                this.UserImage = new System.Drawing.Bitmap(image);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
        /// <summary>
        /// Opens the Edit User screen when the "Edit" button is clicked
        /// </summary>
        private async void OnUnIdentifiedEventEdit()
        {
            // The dialog is shown in the host named "RootDialog"; its view model receives this
            // view data and the aggregator, and the closing handler below decides what happens
            // with the result.
            await DialogHost.Show(new UnIdentifiedEventsEditUserControl() { DataContext = new ViewModels.UnIdentifiedEventsEditUserControlViewModel(this, _eventAggregator) },
                  "RootDialog", OnAttendanceScreensDialogClosingDelegate);
        }

        #region Dialog window close event
        /// <summary>
        /// Handle the dialog closing events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnAttendanceScreensDialogClosingDelegate(object sender, DialogClosingEventArgs args)
        {
            // Only a closing parameter of type UpdateResultViewInfoCollection has an effect: it is
            // published as UpdateResultViewEvent and, if the connection is up, a client-to-server
            // manual sync is requested. Other parameters, including null, are ignored; exceptions
            // are logged.
            try
            {
                if (args != null && args.Parameter != null)
                {
                    var viewData = args.Parameter as UpdateResultViewInfoCollection;
                    if (viewData != null)
                    {
                        logger.Info("Event trigger to update result view");

                        _eventAggregator.GetEvent<UpdateResultViewEvent>().Publish(viewData);

                        logger.Info("Trigger to sync guard events to server");
                        var option = SyncOption.CLIENT_TO_SERVER;
                        // Without a connection no sync is requested here, but the result view
                        // update above has still been published.
                        if (ConnectionUtils.ConnectionStatus == ConnectionStatus.CONNECTED)
                        {
                            _eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(option);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        #endregion

        /// <summary>
        /// Handls the result view unloaded event.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnPopUPUnloaded(object parameter)
        {
        }

        /// <summary>
        /// Handle the result view loaded event.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnPopUPLoaded(object parameter)
        {
        }
        /// <summary>
        /// Summarises close matches, preferring the unidentified view's list over the event log's.
        /// With matches, MaximumScore is the highest Score and CloseMatchingCount the list size, so
        /// scores 62, 81 and 70 give 81 and 3; with no list or an empty one both are zero and the
        /// details are hidden.
        /// </summary>
        private void ComputeCloseMatchInfo()
        {
            if (EventReport.UnidentifiedEventLogView != null && EventReport.UnidentifiedEventLogView.CloseMatches != null && EventReport.UnidentifiedEventLogView.CloseMatches.Count > 0)
            {
                MaximumScore = (EventReport.UnidentifiedEventLogView.CloseMatches.Select(x => x.Score).Max());
                CloseMatchingCount = EventReport.UnidentifiedEventLogView.CloseMatches.Count;
                ShowCloseMatchingDetails = true;
            }
            else if (EventReport.EventLog != null && EventReport.EventLog.CloseMatches != null && EventReport.EventLog.CloseMatches.Count > 0)
            {
                MaximumScore = (EventReport.EventLog.CloseMatches.Select(x => x.Score).Max());
                CloseMatchingCount = EventReport.EventLog.CloseMatches.Count;
                ShowCloseMatchingDetails = true;
            }
            else
            {
                ShowCloseMatchingDetails = false;
                this.MaximumScore = 0;
                CloseMatchingCount = 0;
            }
            // Editing requires a signed-in role. ComputeFilterType assigns only the four listed
            // filter values and runs first in UpdateEventReport, so after that method the filter
            // check is true and IsEditEnable matches having a role.
            if (_clientInfo.CurrentRole != null)
            {
                IsEditEnable = (this.EventReportFilterType == EventReportFilterType.WhiteList || this.EventReportFilterType == EventReportFilterType.Unidentified || this.EventReportFilterType == EventReportFilterType.CloseMatch || this.EventReportFilterType == EventReportFilterType.BlackList);
            }
            else
            {
                IsEditEnable = false;
            }
        }
        /// <summary>
        /// Classifies the report in this order: an event log means WhiteList; otherwise the
        /// unidentified view's error type BLACKLIST or UNIDENTIFIED decides; otherwise a view with
        /// close matches or a person is CloseMatch. Anything else, including a report with neither
        /// event, stays Unidentified.
        /// </summary>
        private void ComputeFilterType()
        {
            EventReportFilterType = EventReportFilterType.Unidentified;
            if (EventReport.EventLog != null)
            {
                EventReportFilterType = EventReportFilterType.WhiteList;
            }
            else if (EventReport.UnidentifiedEventLogView != null && EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST)
            {
                EventReportFilterType = EventReportFilterType.BlackList;
            }
            else if (EventReport.UnidentifiedEventLogView != null && EventReport.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.UNIDENTIFIED)
            {
                EventReportFilterType = EventReportFilterType.Unidentified;
            }
            else if (EventReport.UnidentifiedEventLogView != null && ((EventReport.UnidentifiedEventLogView.CloseMatches != null && EventReport.UnidentifiedEventLogView.CloseMatches.Count > 0)
                                                                       || EventReport.UnidentifiedEventLogView.Person != null))
            {
                EventReportFilterType = EventReportFilterType.CloseMatch;
            }
        }

        /// <summary>
        /// Sets Person and FullName for identified, BlackList and CloseMatch reports; for an
        /// Unidentified report without an event log both keep their previous values.
        /// </summary>
        private void ComputeUserName()
        {
            if (EventReport.EventLog != null)
            {
                Person = EventReport.EventLog.Person;
                FullName = Person?.FullName;
            }
            else if (EventReportFilterType == EventReportFilterType.BlackList && EventReport.UnidentifiedEventLogView != null)
            {
                Person = EventReport.UnidentifiedEventLogView.Person;
                FullName = Person?.FullName;
            }
            else if (EventReportFilterType == EventReportFilterType.CloseMatch && EventReport.UnidentifiedEventLogView != null)
            {
                Person = EventReport.UnidentifiedEventLogView.Person;
                FullName = Person?.FullName;
            }
        }
        /// <summary>
        /// The starting values are the error text and orange; an event log overrides them for
        /// CHECKIN, CHECKOUT and ACCESS, and without an event log BlackList and Unidentified
        /// reports get their own labels. Other event types and CloseMatch reports keep the error
        /// text.
        /// </summary>
        private void ComputeEventDirection()
        {
            InOutDirection = Resource.Error_Str;
            EventColor = Brushes.Orange;
            if (EventReport.EventLog != null)
            {
                if (EventReport.EventLog.EventType == EventType.CHECKIN)
                {
                    EventColor = Brushes.SeaGreen;
                    InOutDirection = Resource.CheckedIn_Str;
                }
                else if (EventReport.EventLog.EventType == EventType.CHECKOUT)
                {
                    EventColor = Brushes.IndianRed;
                    InOutDirection = Resource.CheckedOut_Str;
                }
                else if (EventReport.EventLog.EventType == EventType.ACCESS)
                {
                    EventColor = Brushes.LightSeaGreen;
                    InOutDirection = Resource.Access_Str;
                }
            }
            else
            {
                if (EventReportFilterType == EventReportFilterType.BlackList)
                {
                    EventColor = Brushes.Gray;
                    InOutDirection = Resource.BlackListedDirection_Str;
                }
                else if (EventReportFilterType == EventReportFilterType.Unidentified)
                {
                    EventColor = Brushes.Orange;
                    InOutDirection = Resource.UnIdentifiedDirection_Str;
                }
            }
        }
        /// <summary>
        /// Shifts the stored event time by its time-zone offset in seconds, so 10:00 with an offset
        /// of 19800 becomes 15:30. With no event the current local time is used. The time and date
        /// strings use the current UI culture's long patterns.
        /// </summary>
        private void ComputeEventTime()
        {
            EventTime = DateTime.Now;
            if (EventReport.EventLog != null)
            {
                EventTime = EventReport.EventLog.EventTime.AddSeconds(EventReport.EventLog.EventTimeZone);
            }
            else if (EventReport.UnidentifiedEventLogView != null)
            {
                EventTime = EventReport.UnidentifiedEventLogView.EventTime.AddSeconds(EventReport.UnidentifiedEventLogView.EventTimezone);
            }
            InOutTime = EventTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern);
            InOutDate = EventTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern);
        }

        /// <summary>
        /// Waits for the screen saver idle interval in seconds, then hides the worked hours,
        /// withdraws the cancel option and clears the warning. A cancelled delay throws and the
        /// exception is swallowed, so the three properties are left as they are.
        /// </summary>
        private async Task HandleTimer(CancellationToken token)
        {
            try
            {
                var idleTime = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.ScreenSaverIdleTimer, 5);
                // The setting defaults to 5 and a value of zero or less is replaced by 5: a
                // setting of 8 waits 8000 ms, while 0 or -3 waits 5000 ms.
                await Task.Delay(1000 * ((idleTime > 0 ? idleTime : 5)), token);
                ShowWorkedHours = false;
                AllowCancel = false;
                WarningMessage = string.Empty;
            }
            catch (Exception) { }
        }

        #region Observable Properties

        private string inOutDirection;
        public string InOutDirection
        {
            get { return inOutDirection; }
            set { SetProperty(ref inOutDirection, value); }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        private Person person;
        public Person Person
        {
            get { return person; }
            set { SetProperty(ref person, value); }
        }

        private string eMail;
        public string EMail
        {
            get { return eMail; }
            set { SetProperty(ref eMail, value); }
        }

        private string todayWorkedHours;
        public string TodayWorkedHours
        {
            get { return todayWorkedHours; }
            set { SetProperty(ref todayWorkedHours, value); }
        }

        private string weekWorkedHours;
        public string WeekWorkedHours
        {
            get { return weekWorkedHours; }
            set { SetProperty(ref weekWorkedHours, value); }
        }

        private string monthWorkedHours;
        public string MonthWorkedHours
        {
            get { return monthWorkedHours; }
            set { SetProperty(ref monthWorkedHours, value); }
        }

        private string inOutTime;
        public string InOutTime
        {
            get { return inOutTime; }
            set { SetProperty(ref inOutTime, value); }
        }
        private string inOutDate;
        public string InOutDate
        {
            get { return inOutDate; }
            set { SetProperty(ref inOutDate, value); }
        }

        private System.Windows.Media.Brush eventColor;
        public System.Windows.Media.Brush EventColor
        {
            get { return eventColor; }
            set { SetProperty(ref eventColor, value); }
        }

        private System.Windows.Media.Brush warningMessageColor;
        public System.Windows.Media.Brush WarningMessageColor
        {
            get { return warningMessageColor; }
            set { SetProperty(ref warningMessageColor, value); }
        }

        private Bitmap userImage;
        public Bitmap UserImage
        {
            get { return userImage; }
            set { SetProperty(ref userImage, value); }
        }


        /// <summary>
        /// When true, UpdatePersonOnPersonDetailsUpdate leaves UserImage untouched.
        /// </summary>
        private bool isEventImageUsedAsUserImage;
        public bool IsEventImageUsedAsUserImage
        {
            get { return this.isEventImageUsedAsUserImage; }
            set { this.SetProperty(ref this.isEventImageUsedAsUserImage, value); }
        }

        private string fullName;
        public string FullName
        {
            get { return this.fullName; }
            set { this.SetProperty(ref this.fullName, value); }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return this.isBusy; }
            set { this.SetProperty(ref this.isBusy, value); }
        }

        /// <summary>
        /// Cleared by the auto-hide delay in HandleTimer.
        /// </summary>
        private string warningMessage;
        public string WarningMessage
        {
            get { return this.warningMessage; }
            set { this.SetProperty(ref this.warningMessage, value); }
        }

        /// <summary>
        /// Set in LinkWorkAndScheduleSummaryInfo and cleared by the auto-hide delay.
        /// </summary>
        private bool showWorkedHours;
        public bool ShowWorkedHours
        {
            get { return showWorkedHours; }
            set { SetProperty(ref showWorkedHours, value); }
        }

        private bool showMonthlyWorkHours;
        public bool ShowMonthlyWorkHours
        {
            get { return showMonthlyWorkHours; }
            set { SetProperty(ref showMonthlyWorkHours, value); }
        }

        private bool showWeeklyWorkHours;
        public bool ShowWeeklyWorkHours
        {
            get { return showWeeklyWorkHours; }
            set { SetProperty(ref showWeeklyWorkHours, value); }
        }

        /// <summary>
        /// Returns false only for a non-standalone service with a non-free licence and accumulated
        /// work hours enabled; every other combination returns true.
        /// </summary>
        private bool ShouldDisableSelfServiceManualCheckoutForEmployees()
        {
            if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
            {
                bool uc = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.WorkHoursEnableAccumulatedWorkHours, false);
                if (!_licensingService.IsFree())
                    return !uc;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Set at construction, recomputed by LinkWorkAndScheduleSummaryInfo and cleared by the
        /// auto-hide delay.
        /// </summary>
        private bool allowCancel;
        public bool AllowCancel
        {
            get { return this.allowCancel; }
            set { this.SetProperty(ref this.allowCancel, value); }
        }

        private bool isSummaryAvailable;
        public bool IsSummaryAvailable
        {
            get { return isSummaryAvailable; }
            set { SetProperty(ref isSummaryAvailable, value); }
        }
        /// <summary>
        /// Setting the report only raises change notification; the derived properties follow it
        /// once UpdateEventReport is called.
        /// </summary>
        private EventReport eventReport;
        public EventReport EventReport
        {
            get
            {
                return this.eventReport;
            }

            set
            {
                this.SetProperty(ref this.eventReport, value);
            }
        }

        private DateTime eventTime;
        public DateTime EventTime
        {
            get { return eventTime; }
            set { SetProperty(ref eventTime, value); }
        }

        private bool isEditEnable;
        public bool IsEditEnable
        {
            get { return isEditEnable; }
            set { SetProperty(ref isEditEnable, value); }
        }

        private EventReportFilterType eventReportFilterType;
        public EventReportFilterType EventReportFilterType
        {
            get { return eventReportFilterType; }
            set { SetProperty(ref eventReportFilterType, value); }
        }

        /// <summary>
        /// Highest close-match score, or zero when there are no close matches.
        /// </summary>
        private int maximumScore;
        public int MaximumScore
        {
            get { return maximumScore; }
            set { SetProperty(ref maximumScore, value); }
        }

        private int closeMatchingCount;
        public int CloseMatchingCount
        {
            get { return closeMatchingCount; }
            set { SetProperty(ref closeMatchingCount, value); }
        }

        /// <summary>
        /// Text decoded from the first licence plate entry, or null when there is none.
        /// </summary>
        private string licensePlateText;
        public string LicensePlateText
        {
            get { return licensePlateText; }
            set { SetProperty(ref licensePlateText, value); }
        }

        private bool showCloseMatchingDetails;
        public bool ShowCloseMatchingDetails
        {
            get { return showCloseMatchingDetails; }
            set { SetProperty(ref showCloseMatchingDetails, value); }
        }

        #endregion
    }
}
