/*
 * Builds the display state for one check-in or check-out result from an EventReport. The
 * constructor resolves licensing and settings from the Prism container. It turns the report's
 * event type, person, worked-time totals and event time into bindable strings and a colour, then
 * starts FetchUserImage on the thread pool. FetchUserImage picks the standalone or remote service,
 * loads the person's image into UserImage and keeps IsBusy true while it runs. Every failure in
 * either path is logged, not rethrown.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using CyviLin.Domain;
using Prism.Ioc;
using Prism.Mvvm;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace CyviLin.ViewModels
{
    public class ResultViewViewModel : BindableBase
    {
        /// <summary>
        /// Set in the static constructor, which runs before any instance constructor, so both catch
        /// blocks have a logger to write to.
        /// </summary>
        private static readonly ILogger _logger;

        #region Fields

        private string _inOutDirection;
        private string _userName;
        private string _eMail;
        private string _todayWorkedHours;
        private string _weekWorkedHours;
        private string _monthWorkedHours;
        private string _inOutTime;
        /// <summary>
        /// Stays null, like InOutDirection, when the event type is neither CHECKIN nor CHECKOUT,
        /// because neither branch then runs.
        /// </summary>
        private Brush _eventColor;
        private Bitmap _userImage;
        private bool _isBusy;

        #endregion


        #region Properties

        public string InOutDirection
        {
            get => _inOutDirection;
            set => SetProperty(ref _inOutDirection, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string EMail
        {
            get => _eMail;
            set => SetProperty(ref _eMail, value);
        }

        public string TodayWorkedHours
        {
            get => _todayWorkedHours;
            set => SetProperty(ref _todayWorkedHours, value);
        }

        public string WeekWorkedHours
        {
            get => _weekWorkedHours;
            set => SetProperty(ref _weekWorkedHours, value);
        }

        public string MonthWorkedHours
        {
            get => _monthWorkedHours;
            set => SetProperty(ref _monthWorkedHours, value);
        }

        public string InOutTime
        {
            get => _inOutTime;
            set => SetProperty(ref _inOutTime, value);
        }

        public Brush EventColor
        {
            get => _eventColor;
            set => SetProperty(ref _eventColor, value);
        }

        public Bitmap UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Plain auto-property without change notification; it is set once in the constructor and
        /// read later by FetchUserImage for the person's SystemId.
        /// </summary>
        public EventReport Report { get; set; }

        #endregion


        #region Private members

        private Settings _settings;
        private ILicensingService _licensingService;
        #endregion


        /// <summary>
        /// Any exception, for example from a report whose EventLog or Person is null, is logged and
        /// keeps the properties set so far; in that case the image fetch is never started.
        /// </summary>
        public ResultViewViewModel(EventReport report)
        {
            try
            {
                var container = ContainerLocator.Container;
                _licensingService = container.Resolve<ILicensingService>();
                _settings = container.Resolve<INCheckSettings>().Settings;
                Report = report;

                if (Report.EventLog.EventType == EventType.CHECKIN)
                {
                    EventColor = Brushes.SeaGreen;
                    InOutDirection = Resource.CheckedIn_Str;
                }
                else if (Report.EventLog.EventType == EventType.CHECKOUT)
                {
                    EventColor = Brushes.IndianRed;
                    InOutDirection = Resource.CheckedOut_Str;
                }

                UserName = string.Format("{0} {1}", Report.EventLog.Person.FirstName, Report.EventLog.Person.LastName);

                EMail = Report.EventLog.Person.EMail;

                var workHourSummary = Report.WorkHourSummary;
                // Casting TotalHours to int lets a total pass 24 hours instead of wrapping: 1 day
                // 6 h 5 min 7 s gives TotalHours 30.08… → 30, with Minutes 5 and Seconds 7, shown
                // as "30:05:07".
                TodayWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)workHourSummary.WorkedSecondsOfTheDay.TotalHours, workHourSummary.WorkedSecondsOfTheDay.Minutes, workHourSummary.WorkedSecondsOfTheDay.Seconds);
                WeekWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)workHourSummary.WorkedSecondsOfTheWeek.TotalHours, workHourSummary.WorkedSecondsOfTheWeek.Minutes, workHourSummary.WorkedSecondsOfTheWeek.Seconds);
                MonthWorkedHours = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)workHourSummary.WorkedSecondsOfTheMonth.TotalHours, workHourSummary.WorkedSecondsOfTheMonth.Minutes, workHourSummary.WorkedSecondsOfTheMonth.Seconds);

                // EventTimeZone is added as seconds, so an offset of 3600 moves the stored time
                // one hour later before it is formatted with the current UI culture's long time
                // pattern.
                InOutTime = Report.EventLog.EventTime.AddSeconds(Report.EventLog.EventTimeZone)
                    .ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern);

                // Fire-and-forget: the constructor returns without waiting, and FetchUserImage
                // catches its own exceptions, so none escape through the unobserved task.
                Task.Run(FetchUserImage);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        static ResultViewViewModel()
        {
            _logger = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        }

        #region Methods

        private void FetchUserImage()
        {
            try
            {
                // The finally block resets this even when resolving a service or loading the image
                // throws, so the busy state cannot stay on.
                IsBusy = true;

                // The second argument, false, is the default used for OFFLINE_ENABLED.
                var forceShowOffline = DeviceSettingsUtils.GetValueAndCovertFor(
                    ServiceSettingKey.OFFLINE_ENABLED, false);

                INCheckService nCheckService;
                // The standalone service is chosen only for a non-free license that is registered
                // as Standalone or has offline forced; a free license always uses the remote
                // service registered under the name "NCheckRemoteService".
                if (!_licensingService.IsFree() &&
                    (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone | forceShowOffline))
                {
                    nCheckService = ContainerLocator.Container.Resolve<INCheckStanaloneService>();
                }
                else
                {
                    nCheckService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                }

                // This runs on the thread-pool thread, so the PropertyChanged notification for
                // UserImage is raised off the UI thread.
                UserImage = Domain.Util.GetUserImage(nCheckService, _settings, Report.EventLog.Person.SystemId);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
