/*
 * Backs a personal work-hours report. The constructor subscribes to data-service responses and
 * immediately requests the work-hour summary, raising IsLoading until the reply arrives. The reply
 * is matched to the stored payload, and its daily, current-day and monthly sections are then
 * unpacked into nullable durations and check-in/check-out stamps for binding. Two commands toggle
 * a help panel whose title and text come from resource strings chosen by a key.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Resources;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class PersonalReportUserControlViewModel : BindableBase
    {
        private static readonly ILogger _logger ;
        private IEventAggregator _eventAggregator ;
        /// <summary>
        /// Holds the most recent work-hour request. Responses that do not match it, or that arrive
        /// before any request, are ignored.
        /// </summary>
        private NCheckDataServicePayload getWorkHoursPayload;

        private string _helpText;
        private string _helpTitle;
        private bool _isHelpShown;
        /// <summary>
        /// Set true after each request is published and cleared in the response handler's finally
        /// block. It stays true if no matching reply ever comes.
        /// </summary>
        private bool _isLoading;
        private DateTime? _firstCheckIn;
        private DateTime? _lastCheckOut;
        private TimeSpan? _dayHours;
        private TimeSpan? _shiftHours;
        private TimeSpan? _monthHours;
        private TimeSpan? _monthShiftHours;
        private TimeSpan? _averageDayHours;
        private ICommand _showHelpCommand;
        private ICommand _hideHelpCommand;

        public string HelpText
        {
            get => _helpText;
            set => SetProperty(ref _helpText, value);
        }

        public string HelpTitle
        {
            get => _helpTitle;
            set => SetProperty(ref _helpTitle, value);
        }

        public bool IsHelpShown
        {
            get => _isHelpShown;
            set => SetProperty(ref _isHelpShown, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public DateTime? FirstCheckIn
        {
            get => _firstCheckIn;
            set => SetProperty(ref _firstCheckIn, value);
        }

        public DateTime? LastCheckOut
        {
            get => _lastCheckOut;
            set => SetProperty(ref _lastCheckOut, value);
        }

        public TimeSpan? DayHours
        {
            get => _dayHours;
            set => SetProperty(ref _dayHours, value);
        }

        public TimeSpan? ShiftHours
        {
            get => _shiftHours;
            set => SetProperty(ref _shiftHours, value);
        }

        public TimeSpan? MonthHours
        {
            get => _monthHours;
            set => SetProperty(ref _monthHours, value);
        }

        public TimeSpan? MonthShiftHours
        {
            get => _monthShiftHours;
            set => SetProperty(ref _monthShiftHours, value);
        }

        public TimeSpan? AverageDayHours
        {
            get => _averageDayHours;
            set => SetProperty(ref _averageDayHours, value);
        }

        public ICommand ShowHelpCommand
        {
            get => _showHelpCommand;
            set => _showHelpCommand = value;
        }

        public ICommand HideHelpCommand
        {
            get => _hideHelpCommand;
            set => _hideHelpCommand = value;
        }

        static PersonalReportUserControlViewModel()
        {
            _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public PersonalReportUserControlViewModel()
        {
            ShowHelpCommand = new DelegateCommand<string>(OnShowHelp);
            HideHelpCommand = new DelegateCommand<string>(OnHideHelp);
            var container = ContainerLocator.Container;

            var settings = container.Resolve<INCheckSettings>().Settings;

            _eventAggregator = container.Resolve<IEventAggregator>();

            // Handled on the UI thread so bound properties can be set directly; false makes Prism
            // keep only a weak reference to the handler.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe((obj) => {
                if (obj.Operation == NCheckOperation.GET_PERSONAL_WORK_HOUR_REPORT_DATA && getWorkHoursPayload != null && getWorkHoursPayload.Equals(obj))
                {
                    try
                    {
                        _logger.Info("Get Work hours API response received");
                        var response = obj.Response as NCheckResponse<DeviceReportSummary>;
                        if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue != null)
                        {
                            var deviceSummaryReport = response.ReturnValue;

                            var todayReport = deviceSummaryReport.DailyReportSummary;
                            // Durations arrive as seconds, so a WorkHours of 30600 gives 8:30. A
                            // missing daily section yields zero spans rather than null, unlike a
                            // failed response.
                            DayHours = TimeSpan.FromSeconds(todayReport?.WorkHours ?? 0);
                            ShiftHours = TimeSpan.FromSeconds(todayReport?.ExpectedWorkHours ?? 0);

                            var firstCheckOut = deviceSummaryReport.CurrentDayReport;
                            // Without a current-day report, both stamps become null.
                            FirstCheckIn = firstCheckOut?.FirstCheckin;
                            LastCheckOut = firstCheckOut?.lastCheckout;

                            var monthReport = deviceSummaryReport.MonthlyReportSummary;

                            MonthHours = TimeSpan.FromSeconds(monthReport?.WorkHours ?? 0);
                            MonthShiftHours = TimeSpan.FromSeconds(monthReport?.ExpectedWorkHours ?? 0);
                            // The average is the month's work seconds divided by WorkDays; for
                            // example, 144000 over 5 days gives 28800 seconds, or 8 hours. A
                            // missing summary or zero WorkDays yields zero instead of dividing by
                            // zero.
                            AverageDayHours = TimeSpan.FromSeconds(monthReport == null || monthReport.WorkDays == 0 ? 0 : monthReport.WorkHours / monthReport.WorkDays);
                        }
                        else
                        {
                            // A failed or empty response clears every figure to null, so the view
                            // shows no stale values from an earlier reply.
                            DayHours = null;
                            ShiftHours = null;
                            FirstCheckIn = null;
                            LastCheckOut = null;
                            MonthHours = null;
                            MonthShiftHours = null;
                            AverageDayHours = null;
                        }
                    }
                    catch (Exception ex) {
                        // Exceptions while unpacking are logged, and properties already assigned
                        // before the throw keep their new values.
                        _logger.Error(ex);
                    }
                    finally
                    {
                        // The finally block guarantees that the loading flag drops even when
                        // unpacking throws.
                        IsLoading = false;
                    }
                }
            }, ThreadOption.UIThread, false);

            // Called last so that the subscription above is already in place when the reply comes
            // back.
            GetUserWorkHours();
        }

        public void GetUserWorkHours()
        {
            // The request carries only the operation, with no date or person parameters.
            getWorkHoursPayload = new NCheckDataServicePayload()
            {
                Operation = NCheckOperation.GET_PERSONAL_WORK_HOUR_REPORT_DATA
            };
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(getWorkHoursPayload);

            IsLoading = true;
        }

        private void OnShowHelp(string key)
        {
            // An unrecognised key matches no case and leaves the previous title and text in place,
            // yet the panel is still shown.
            switch (key)
            {
                case "TodayInfo":
                    HelpTitle = Resource.worked_hours_today_title;
                    HelpText = Resource.worked_hours_today_desc;
                    break;
                case "MonthInfo":
                    HelpTitle = Resource.worked_hours_this_month;
                    HelpText = Resource.worked_hours_month_desc;
                    break;
                case "EventInfo":
                    HelpTitle = Resource.today_events;
                    HelpText = Resource.today_events_desc;
                    break;
                case "AverageInfo":
                    HelpTitle = Resource.average_daily_work_hours;
                    HelpText = Resource.worked_hours_average_desc;
                    break;

            }
            IsHelpShown = true;
        }

        private void OnHideHelp(string key)
        {
            // The key parameter is ignored, so any hide request closes the panel.
            IsHelpShown = false;
        }
    }
}
