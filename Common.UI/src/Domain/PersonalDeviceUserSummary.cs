/*
 * Keeps a bindable summary of a person's latest check-in or check-out and their accumulated work
 * time. The constructor subscribes to data-service responses on a background thread. A successful
 * device-update response that carries both a last event log and a work-hour report goes to
 * UpdateLastEvent, which sets the direction flags, the local event time and an "HH:MM" work-hour
 * string. A one-minute dispatcher timer, once started, rebuilds that string by adding the time
 * elapsed since the last event to the stored seconds.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Reflection;
using System.Windows.Threading;

namespace Common.UI.Domain
{
    public class PersonalDeviceUserSummary : BindableBase
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created by StartWorkHourTimer on its first call and null before that; the null check
        /// there keeps it to one timer with one Tick handler.
        /// </summary>
        DispatcherTimer _workHourTimer;

        public PersonalDeviceUserSummary(IEventAggregator eventAggregator)
        {
            // With ThreadOption.BackgroundThread the handler runs off the UI thread, so every
            // property change it causes raises its notification from that thread.
            eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(APICallResponseReceived,
                                                        ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Resolves the aggregator from the static container instead of holding the one passed to
        /// the constructor, then removes the same handler that the constructor subscribed.
        /// </summary>
        ~PersonalDeviceUserSummary()
        {
            IEventAggregator _eventAggregator = IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container);
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(APICallResponseReceived);
        }

        private void APICallResponseReceived(NCheckDataServicePayload payload)
        {
            // Only UPDATE_DEVICE responses are handled; every other operation is ignored.
            if(payload.Operation == NCheckOperation.UPDATE_DEVICE)
            {
                try
                {
                    NCheckResponse<DeviceView> response = null;
                    if (payload.Response != null)
                    {
                        // The "as" cast gives null when Response is some other type, so the check
                        // below skips the payload instead of throwing.
                        response = payload.Response as NCheckResponse<DeviceView>;
                    }
                    // All five conditions must hold. A failed status, a missing device view, a
                    // missing last event or a missing work-hour report leaves the shown values as
                    // they were.
                    if (response != null &&
                        response.StatusCode == NCheckResponseStatus.SUCCESS &&
                        response.ReturnValue != null &&
                        response.ReturnValue.LastEventlog != null &&
                        response.ReturnValue.WorkHourReport != null)
                    {
                        UpdateLastEvent(response.ReturnValue.LastEventlog, response.ReturnValue.WorkHourReport.TotalWorkhours);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed so that one bad payload cannot break the
                    // background event handler.
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Work seconds reported up to the last event; the timer tick adds live elapsed time on top
        /// of this.
        /// </summary>
        private double _workHoursSecs;
        /// <summary>
        /// Despite the name, this holds the local DateTime of the last event, after the time-zone
        /// offset has been applied.
        /// </summary>
        private DateTime _inOutTimeSecs;

        private bool _isCheckIn;
        public bool IsCheckIn
        {
            get
            {
                return _isCheckIn;
            }
            set
            {
                SetProperty(ref _isCheckIn, value);
            }
        }

        private bool _isCheckOut;
        public bool IsCheckOut
        {
            get
            {
                return _isCheckOut;
            }
            set
            {
                SetProperty(ref _isCheckOut, value);
            }
        }

        private string _workHours;
        public string WorkHours
        {
            get
            {
                return _workHours;
            }
            set
            {
                SetProperty(ref _workHours,value);
            }
        }

        private string _displayWorkHours;
        public string DisplayWorkHours
        {
            get
            {
                return _displayWorkHours;
            }
            set
            {
                SetProperty(ref _displayWorkHours, value);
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

        public void UpdateLastEvent(EventLog eventLog, double workHoursSecs)
        {
            // A null event log leaves every property unchanged.
            if(eventLog != null)
            {
                // Any event type other than CHECK_IN or CHECK_OUT sets both flags to false.
                IsCheckIn = eventLog.EventType == EventType.CHECKIN;
                IsCheckOut = eventLog.EventType == EventType.CHECKOUT;
              
                // EventTimeZone is added as a number of seconds, so a value of 3600 moves the time
                // forward one hour before it is formatted.
                _inOutTimeSecs = eventLog.EventTime.AddSeconds(eventLog.EventTimeZone);
                InOutTime = _inOutTimeSecs.ToShortTimeString();

                _workHoursSecs = workHoursSecs;
                // Example: 30600 seconds gives Math.Floor(8.5) = 8 hours and Math.Floor(1800 / 60)
                // = 30 minutes, so the string is "08:30". More than 99 hours prints all the
                // digits. WorkHours and DisplayWorkHours always receive the same string.
                DisplayWorkHours = WorkHours = string.Format("{0,2:00}:{1,2:00}", Math.Floor(_workHoursSecs / 3600), Math.Floor((_workHoursSecs % 3600) / 60));
            }
        }

        private void dispatcherTimer_Tick(object source, EventArgs eventArgs) {
            // Live total is stored seconds plus the seconds since the shifted event time, measured
            // against DateTime.Now. Example: 3600 stored, with the event 90 minutes ago, gives
            // 3600 + 5400 = 9000, shown as "02:30".
            Double currentSecs = _workHoursSecs + DateTime.Now.Subtract(_inOutTimeSecs).TotalSeconds;
            DisplayWorkHours = WorkHours = string.Format("{0,2:00}:{1,2:00}", Math.Floor(currentSecs / 3600), Math.Floor((currentSecs % 3600) / 60));
        }

        private void StartWorkHourTimer()
        {
            if(_workHourTimer == null) {
                _workHourTimer = new DispatcherTimer();
                _workHourTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // A one-minute interval matches the minute resolution of the "HH:MM" display.
                _workHourTimer.Interval = new TimeSpan(0, 1, 0);
                _workHourTimer.Start();
            }
        }
    }
}
