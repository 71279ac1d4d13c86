/*
 * Backs an add-or-edit form for an event log entry. The constructor loads every person through the
 * admin service and pre-fills person, date, time and event type, either with defaults or from the
 * passed log. It then requests the shift list over the event aggregator. Only the reply to that
 * stored request fills ShiftList. The view must run UnLoadedCommand so the response subscription
 * is removed.
 */
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class UpdateEventLogUserControlViewModel : BindableBase
    {
		private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private INCheckAdminService nCheckAdminService;

        private EventType _SelectedEventType;

        //Title
        private string _Title = Resource.AddEventLog_Str;

        //Selected Person
        private Person _SelectedPerson = null;

        //Date Time
        private DateTime _StartDate;

        //Time
        private TimeSpan _StartTime;
        private ObservableCollection<Person> _PersonList;
        private static readonly ILogger logger;
        private ObservableCollection<Shift> _ShiftList;
        /// <summary>
        /// Holds the last published request so that replies to other requests on the shared
        /// response event are ignored.
        /// </summary>
        private NCheckDataServicePayload _CurrentPayload;
        /// <summary>
        /// Read-only; the constructor swaps the backing field to the edit text when a log is
        /// passed.
        /// </summary>
        public string Title
        {
            get { return _Title; }
        }

        public ICommand UnLoadedCommand { get; set; }

        public EventType SelectedEventType
        {
            get { return _SelectedEventType; }
            set { SetProperty(ref _SelectedEventType, value); }
        }

        public Person SelectedPerson
        {
            get { return _SelectedPerson; }
            set { SetProperty(ref _SelectedPerson, value); }
        }

        public DateTime StartDate
        {
            get { return _StartDate; }
            set { SetProperty(ref _StartDate, value); }
        }

        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set { SetProperty(ref _StartTime, value); }
        }

        public ObservableCollection<Person> PersonList
        {
            get { return _PersonList; }
            set { SetProperty(ref _PersonList, value); }
        }

        public ObservableCollection<Shift> ShiftList
        {
            get { return _ShiftList; }
            set
            {
                SetProperty(ref _ShiftList, value);
            }
        }

        static UpdateEventLogUserControlViewModel()
        {
            // Created once for the type, using the declaring type of this static constructor as
            // the logger's name.
            logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public UpdateEventLogUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, EventLogView eventLog = null)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            nCheckAdminService = ContainerLocator.Container.Resolve<INCheckAdminService>();
            // People are fetched by a direct call in the constructor, whereas shifts arrive later
            // through the event aggregator.
            List<Person> personList = nCheckAdminService.SearchPeople(0, -1, "", "employeecode","").ReturnValue;
            ShiftList = new ObservableCollection<Shift>();
            PersonList = new ObservableCollection<Person>(personList);
            if (eventLog == null)
            {
                // New entry: the first person is preselected and the current moment is split into
                // StartDate at midnight and StartTime as time of day.
                SelectedPerson = ((PersonList != null && PersonList.Count > 0) ? PersonList.FirstOrDefault() : null);
                StartDate = DateTime.Now.Date;
                StartTime = DateTime.Now.TimeOfDay;
            }
            else
            {
                _Title = Resource.EditEventLog_Str;
                // Edit: the person is matched by EmployeeCode, and SelectedPerson stays null if no
                // one matches. An event at 14:30 gives StartDate as that day at 00:00 and
                // StartTime as 14:30:00.
                SelectedPerson = ((PersonList != null && PersonList.Count > 0) ? PersonList.FirstOrDefault((Person x) => x.EmployeeCode == eventLog.EmployeeCode) : null);
                StartDate = eventLog.EventTime.Date;
                StartTime = eventLog.EventTime.TimeOfDay;
                SelectedEventType = eventLog.EventType;
            }

            UnLoadedCommand = new DelegateCommand(UnLoaded);

            // Subscribing before the request is published means the reply is handled; UIThread
            // runs the handler on the dispatcher, so the bound ShiftList is changed there.
            this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(APICallResponseReceived, ThreadOption.UIThread);

            RequestShiftRollCallDetails();
        }

        private void RequestShiftRollCallDetails()
        {
            _CurrentPayload = new NCheckDataServicePayload
            {
                Operation = NCheckOperation.GET_ALL_SHIFTS
            };
            // The reply comes back through APICallResponseReceived.
            eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_CurrentPayload);
        }

        private void UnLoaded()
        {
            // Stops this instance from handling further responses once the view is unloaded.
            eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(APICallResponseReceived);
        }

        private void APICallResponseReceived(NCheckDataServicePayload payload)
        {
            try
            {
                // Replies belonging to other requests on the same event are skipped here.
                if (payload.Equals(_CurrentPayload))
                {
                    if (payload.Operation == NCheckOperation.GET_ALL_SHIFTS)
                    {
                        // If Response is of another type, the cast yields null, and the exception
                        // from reading StatusCode is caught and logged below.
                        NCheckResponse<List<Shift>> response = payload.Response as NCheckResponse<List<Shift>>;
                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            // The existing collection is refilled in place rather than replaced,
                            // so any binding to it keeps the same instance.
                            ShiftList.Clear();
                            ShiftList.AddRange(response.ReturnValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in APICallResponseReceived");
                logger.Error(ex);
            }
        }
    }
}
