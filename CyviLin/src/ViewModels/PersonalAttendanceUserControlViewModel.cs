/*
 * Backs a personal attendance view. On construction it picks the day to show, subscribes to
 * data-service responses, then requests the device person's photo and that day's events over the
 * event aggregator. Requests and responses are paired through the stored payload fields, so a
 * reply is applied only if it matches the last request of its kind. Image bytes become UserImage,
 * and event rows get a local time before they replace EventList. SelectDateCommand requests events
 * again for whatever EventDate holds at that moment.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Service;
using NCheck.Core.Util;

namespace CyviLin.ViewModels
{
    public class PersonalAttendanceUserControlViewModel : BindableBase
    {
        private static readonly ILogger _logger;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Last payload published for the photo request. Responses are matched against it, and
        /// while it is null every photo response is ignored.
        /// </summary>
        private NCheckDataServicePayload _getUserImagePayload;
        /// <summary>
        /// Plays the same role as the photo payload, but for the event-report request; each
        /// GetUserEvents call that publishes replaces it.
        /// </summary>
        private NCheckDataServicePayload _getUserEventPayload;

        private DateTime _eventDate;
        private ObservableCollection<EventLogView> _eventList;
        private Bitmap _userImage;
        private Person _person;
        private ICommand _selectDateCommand;

        public DateTime EventDate
        {
            get => _eventDate;
            set => SetProperty(ref _eventDate, value);
        }

        public ObservableCollection<EventLogView> EventList
        {
            get => _eventList;
            set => SetProperty(ref _eventList, value);
        }

        public Bitmap UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        public Person Person
        {
            get => _person;
            set => SetProperty(ref _person, value);
        }

        public ICommand SelectDateCommand
        {
            get => _selectDateCommand;
            set => _selectDateCommand = value;
        }

        static PersonalAttendanceUserControlViewModel()
        {
            _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public PersonalAttendanceUserControlViewModel()
        {
            var container = ContainerLocator.Container;
            // Running the command queries for the currently bound EventDate, so the view must set
            // the date before it runs the command.
            SelectDateCommand = new DelegateCommand(GetUserEvents);

            EventList = new ObservableCollection<EventLogView>();

            // The setting is used as an offset in seconds. At 0 neither branch below runs, and
            // EventDate stays today's local date.
            int timeZone = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.TimeZone, 0);

            DateTime now = DateTime.Now;

            EventDate = now.Date;

            // A negative offset moves to the next day once the clock passes midnight minus the
            // offset. With -3600, midnight plus 23 hours is 23:00, so from 23:00 on EventDate
            // becomes tomorrow.
            if (timeZone < 0)
            {
                if (EventDate.AddSeconds(timeZone).AddDays(1) < now)
                {
                    EventDate = EventDate.AddDays(1);
                }
            }
            else if (timeZone > 0)
            {
                // A positive offset keeps the previous day until the offset has elapsed. With
                // 7200, any time before 02:00 makes EventDate yesterday.
                if (EventDate.AddSeconds(timeZone) > now)
                {
                    EventDate = EventDate.AddDays(-1);
                }
            }

            var settings = container.Resolve<INCheckSettings>().Settings;

            _eventAggregator = container.Resolve<IEventAggregator>();

            // Subscribing before the requests below are published ensures their replies have a
            // handler. UIThread delivery lets the handler set bound properties directly, and false
            // makes Prism hold the subscriber by a weak reference.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe((obj) => {
                if (obj.Operation == NCheckOperation.GET_USER_IMAGE && _getUserImagePayload != null && _getUserImagePayload.Equals(obj))
                {
                    _logger.Info("Get user image API response received");
                    try
                    {
                        NCheckResponse<byte[]> response = null;
                        
                            response = obj.Response as NCheckResponse<byte[]>;
                       

                        if (response != null)
                        {
                            if (response.ReturnValue != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                try
                                {
                                    // The decoded image is copied into a new Bitmap so that both
                                    // the stream and the decoded image can be disposed here. GDI+
                                    // needs the source stream to stay alive as long as an Image
                                    // built from it.
                                    using (var ms = new MemoryStream(response.ReturnValue))
                                    using (var img = Image.FromStream(ms))
                                    {
                                        UserImage = new Bitmap(img);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Decode failures are logged, and UserImage keeps its previous
                                    // value.
                                    _logger.Error(ex);
                                }
                            }
                            else
                            {
                                _logger.Error("Get user image return value null");
                            }
                        }
                        else
                        {
                            _logger.Error("Get user image response null");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                }
                else if (obj.Operation == NCheckOperation.GET_PERSONAL_ATTENDANCE_REPORT_DATA && _getUserEventPayload != null && _getUserEventPayload.Equals(obj))
                {
                    _logger.Info("Get event reports API response received");
                    var response = obj.Response as NCheckResponse<PageData<EventLogView>>;
                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue != null)
                    {
                        if (response.ReturnValue.Data != null)
                        {
                            // TimeZone is added as seconds. An EventTime of 08:00 with a TimeZone
                            // of 3600 gives an EventTimeLocal of 09:00.
                            response.ReturnValue.Data.ForEach(x =>
                            {
                                x.EventTimeLocal = x.EventTime.AddSeconds(x.TimeZone);
                            });
                        }
                        // A new collection replaces the old one rather than the old one being
                        // cleared. Null Data shows an empty list, while a failed response leaves
                        // the previous list untouched.
                        EventList = new ObservableCollection<EventLogView>(response.ReturnValue.Data ?? new List<EventLogView>());
                    }
                }
            }, ThreadOption.UIThread, false);


            // Person must be set before the two requests, since both read it and publish nothing
            // without an ID.
            Person = settings.RegistrationInfo?.DeviceInfo?.Person;
            GetUserThumbnail();
            GetUserEvents();
        }

        public void GetUserThumbnail()
        {
            // Without a SystemId nothing is published, and the stored payload keeps its previous
            // value.
            string systemId = Person?.SystemId;
            if (!string.IsNullOrEmpty(systemId))
            {
                _getUserImagePayload = new NCheckDataServicePayload()
                {
                    Operation = NCheckOperation.GET_USER_IMAGE,
                    Request = systemId
                };
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_getUserImagePayload);
            }
        }

        public void GetUserEvents()
        {
            var personId = Person?.PersonID;
            if (personId != null)
            {
                // Start and end are both EventDate, so the request covers a single day.
                _getUserEventPayload = new NCheckDataServicePayload()
                {
                    ParameterMap = new Dictionary<string, object>{
                        { "startDate", EventDate },
                        { "endDate", EventDate},
                        { "personId", personId }
                    },
                    Operation = NCheckOperation.GET_PERSONAL_ATTENDANCE_REPORT_DATA
                };
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_getUserEventPayload);
            }
        }
    }
}
