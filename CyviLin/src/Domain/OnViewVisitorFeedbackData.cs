using NCheck.Core.Model;
using Prism.Events;
using Prism.Mvvm;
using System.Windows.Input;

namespace CyviLin.Domain
{
    /// <summary>
    /// What the visitor feedback view shows for a recorded visitor event: the event's report, the visit, and the page address
    /// </summary>
    public class OnViewVisitorFeedbackData : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;

        private readonly Settings _settings;

        public OnViewVisitorFeedbackData(IEventAggregator eventAggregator, EventReport eventReport, Settings settings)
        {
            _eventAggregator = eventAggregator;
            _settings = settings;
            EventReport = eventReport;
        }

        public EventReport EventReport { get; }

        private string _address;
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        private string _currentVisit;
        public string CurrentVisit
        {
            get { return _currentVisit; }
            set { SetProperty(ref _currentVisit, value); }
        }

        private ICommand _executeVisitorAppointmentCommand;
        public ICommand ExecuteVisitorAppointmentCommand
        {
            get { return _executeVisitorAppointmentCommand; }
            set { SetProperty(ref _executeVisitorAppointmentCommand, value); }
        }

        public void ExecuteVisitorAppointment()
        {
        }
    }
}
