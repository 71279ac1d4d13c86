/*
 * Drives an event-log screen: it loads the list of non-deleted people, asks for the event logs of
 * a chosen day and person, and lets the user add, edit, delete, re-evaluate and export those logs.
 * Data-service work goes out as a payload on NCheckDataServiceRequestEvent and comes back on
 * NCheckDataServiceResponseEvent, which is handled on the UI thread. Each outgoing payload is kept
 * in _requestTaskPayload, and only a response equal to it is handled, so a newer request makes
 * replies to older ones be ignored. Changing the person or date re-queries only after Loaded has
 * cleared _loadingPageInProgress. A successful update, delete or re-evaluation is followed by a
 * fresh query.
 */
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;

using MaterialDesignThemes.Wpf;

using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Resources;
using NCheck.Core.Service;


using NCheckStandalone.Views;

using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Text;

namespace NCheckStandalone.ViewModels
{
    /// <summary>
    /// Holds no data of its own beyond what the view binds to; the event-log rows live in
    /// EventLogs, which is refilled in place from each matching GET_EVENT_LOGS response.
    /// </summary>
    public class EventLogsUserControlViewModel : BindableBase
    {
        #region Class levele variables

        /// <summary>
        /// One logger for the whole class, keyed on this type; every failure in the methods below
        /// is logged here rather than shown to the user.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Read once in the constructor, only to work out IsStandalone.
        /// </summary>
        private Settings settings;
        private INCheckAdminService _nCheckAdminService;
        /// <summary>
        /// Set true by the constructor so that setting StartDate there does not fire a query; only
        /// Loaded sets it false, and from then on each change to SelectedPerson or StartDate calls
        /// UpdateData.
        /// </summary>
        private bool _loadingPageInProgress;
        private Person _personSelected;
        private DateTime _paramStartDate;
        private EventLogView _selectedEventLog;
        private Visibility _gridVisibility;
        private Visibility _informationPanelVisibility;
        private ObservableCollection<Person> _personList;
        private ObservableCollection<EventLogView> _eventLogs;
        private bool _isStandalone;
        private bool _isBusy;

        /// <summary>
        /// The payload most recently published; AdminAPICallResponseReceived compares each response
        /// with it, and every method that sends a request overwrites it first.
        /// </summary>
        private NCheckDataServicePayload _requestTaskPayload;
        #endregion

        #region Properties

        /// <summary>
        /// The person filter, sent as the Request of the GET_EVENT_LOGS payload; setting it
        /// re-queries once loading is over.
        /// </summary>
        public Person SelectedPerson
        {
            get { return _personSelected; }
            set
            {
                SetProperty(ref _personSelected, value);
                if (!_loadingPageInProgress)
                {
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// The day whose logs are shown; it is sent as "startDate" to the query, as "shiftstart" to
        /// re-evaluation and is also used to build the export file name.
        /// </summary>
        public DateTime StartDate
        {
            get { return _paramStartDate; }
            set
            {
                SetProperty(ref _paramStartDate, value);
                if (!_loadingPageInProgress)
                {
                    UpdateData();
                }
            }
        }

        public EventLogView SelectedEventLog
        {
            get { return _selectedEventLog; }
            set
            {
                SetProperty(ref _selectedEventLog, value);
            }
        }

        /// <summary>
        /// Set by the response handler as the opposite of InformationPanelVisibility, so only one
        /// of the grid and the information panel shows at a time.
        /// </summary>
        public Visibility DataGridVisibility
        {
            get { return _gridVisibility; }
            set
            {
                SetProperty(ref _gridVisibility, value);
            }
        }

        public Visibility InformationPanelVisibility
        {
            get { return _informationPanelVisibility; }
            set
            {
                SetProperty(ref _informationPanelVisibility, value);
            }
        }

        public ObservableCollection<Person> PersonList
        {
            get
            {
                return _personList;
            }
            set
            {
                SetProperty(ref _personList, value);
            }
        }

        public ObservableCollection<EventLogView> EventLogs
        {
            get { return _eventLogs; }
            set { SetProperty(ref _eventLogs, value); }
        }

        public bool IsStandalone
        {
            get { return _isStandalone; }
            set { SetProperty(ref _isStandalone, value); }
        }

        /// <summary>
        /// Set true just before each request is published and cleared when its response is handled
        /// or fails.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        #endregion

        #region Commands
        public DelegateCommand AddEventLogCommand { get; set; }
        public DelegateCommand EditEventLogCommand { get; set; }
        public DelegateCommand DeleteEventLogCommand { get; set; }
        public DelegateCommand ExportEventsLogsCommand { get; set; }
        
        public DelegateCommand RefreshEventLogsCommand { get; set; }
        public DelegateCommand ReEvaluateEventLogsCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Resolves settings and the admin service from the container, subscribes for responses,
        /// then sets up state. LoadAdminData is started but not awaited, so PersonList may still be
        /// empty when the constructor returns. The first query is left to Loaded.
        /// </summary>
        public EventLogsUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            //Ensure no data service call is made on this current window when
            //properties are initialized
            _loadingPageInProgress = true;
            logger.Info("EventLogsUserControlViewModel");
            _loadingPageInProgress = true;
            var ServiceLocator = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            settings = ServiceLocator.Resolve<INCheckSettings>().Settings;
            _nCheckAdminService = ServiceLocator.Resolve<INCheckAdminService>();

            // ThreadOption.UIThread makes the handler run on the UI thread, so it can change
            // EventLogs and the bound properties directly.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
            InformationPanelVisibility = Visibility.Collapsed;

            EventLogs = new ObservableCollection<EventLogView>();

            LoadAdminData();

            // Today at midnight; no query is made here because _loadingPageInProgress is still
            // true.
            StartDate = DateTime.Now.Date;

            AddEventLogCommand = new DelegateCommand(ShowAddEventLogDialog);
            EditEventLogCommand = new DelegateCommand(ShowEditEventLogDialog);
            DeleteEventLogCommand = new DelegateCommand(ShowDeleteEventLogDialog);
            ExportEventsLogsCommand = new DelegateCommand(ReportExportCSV_ClickAsync);
            
            RefreshEventLogsCommand = new DelegateCommand(UpdateData);
            ReEvaluateEventLogsCommand = new DelegateCommand(ReEvaluateShifts);
            LoadedCommand = new DelegateCommand(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);

            // True only when the registered service type is Standalone.
            IsStandalone = settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Drops the response subscription while the view is not shown; Loaded adds it back.
        /// </summary>
        private void UnLoaded()
        {
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(AdminAPICallResponseReceived);
        }

        /// <summary>
        /// Handles a response only if it equals the last request, then branches on its operation.
        /// The three changing operations refresh the list on success, which leaves IsBusy true
        /// until the new GET_EVENT_LOGS reply arrives; on failure they clear IsBusy and log.
        /// </summary>
        private void AdminAPICallResponseReceived(NCheckDataServicePayload obj)
        {
            try
            {
                if (obj.Equals(_requestTaskPayload))
                {
                    //Check for response from get list of processed event logs from against shift start time and shift end time ignoring event logs which are added manually
                    if (obj.Operation == NCheckOperation.GET_EVENT_LOGS)
                    {
                        try
                        {
                            // If ReturnValue is null the list is left as it was, but the finally
                            // block below still clears IsBusy.
                            var response = obj.Response as NCheckResponse<List<EventLog>>;

                            if (response.ReturnValue != null)
                            {
                                var ret = response as NCheckResponse<List<EventLog>>;
                                // Clearing and re-adding keeps the same collection object, so
                                // bindings to EventLogs stay attached.
                                EventLogs.Clear();

                                foreach (var item in ret.ReturnValue)
                                {
                                    // Name joins first and last name with one space, so "Ana" and
                                    // "Ruiz" become "Ana Ruiz".
                                    EventLogs.Add(new EventLogView
                                    {
                                        Name = item.Person.FirstName + " " + item.Person.LastName,
                                        EventLogId = item.EventLogID,
                                        EmployeeCode = item.Person.EmployeeCode,
                                        EventType = item.EventType,
                                        EventTime = item.EventTimeLocal
                                    });
                                }

                                // The first row is selected so the edit and delete commands have a
                                // target right after a load; with no rows the selection is null.
                                SelectedEventLog = EventLogs.Count == 0 ? null : EventLogs.First();

                                // With 0 rows the information panel is visible and the grid
                                // collapsed; with 1 or more it is the other way round.
                                InformationPanelVisibility = EventLogs.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                                DataGridVisibility = EventLogs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                        finally
                        {
                            // Runs on success, on a null ReturnValue and on an exception, so this
                            // branch always leaves IsBusy false.
                            IsBusy = false;
                        }
                    }
                    //Check if the shifts are re evaluated and error does not occur
                    else if (obj.Operation == NCheckOperation.REEVALUATE_EVENT_LOGS)
                    {
                        try
                        {
                            var rsp = obj.Response as NCheckResponse<bool>;

                            // A missing or wrong-typed response counts as a failure, the same as a
                            // non-SUCCESS status.
                            if (rsp != null && rsp.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                // UpdateData sets IsBusy true again and replaces
                                // _requestTaskPayload, so the busy state runs on until the
                                // refreshed list arrives.
                                UpdateData();
                            }
                            else
                            {
                                IsBusy = false;
                                logger.Error("Failed to re evaluate event logs");
                            }
                        }
                        catch (Exception ex)
                        {
                            IsBusy = false;
                            logger.Error(ex);
                        }
                    }
                    else if (obj.Operation == NCheckOperation.UPDATE_EVENT_LOG)
                    {
                        try
                        {
                            // Both the add and the edit dialogs send UPDATE_EVENT_LOG, so this
                            // branch handles replies to either.
                            var rsp = obj.Response as NCheckResponse<EventLog>;

                            if (rsp != null && rsp.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                UpdateData();
                            }
                            else
                            {
                                IsBusy = false;
                                logger.Error("Failed to update event logs");
                            }
                        }
                        catch (Exception ex)
                        {
                            IsBusy = false;
                            logger.Error(ex);
                        }
                    }
                    else if (obj.Operation == NCheckOperation.DELETE_EVENT_LOG)
                    {
                        try
                        {
                            // On success the list is re-queried so the deleted row drops out.
                            var rsp = obj.Response as NCheckResponse<EventLog>;

                            if (rsp != null && rsp.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                UpdateData();
                            }
                            else
                            {
                                IsBusy = false;
                                logger.Error(rsp.StatusDescription);
                            }
                        }
                        catch (Exception ex)
                        {
                            IsBusy = false;
                            logger.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner try blocks, such as the Equals
                // comparison itself.
                logger.Error("Error in AdminAPICallResponseReceived");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Asks the service to re-evaluate the logs for the shift starting at StartDate; the list
        /// is refreshed when a SUCCESS reply comes back.
        /// </summary>
        private void ReEvaluateShifts()
        {
            try
            {
                var ret = new NCheckResponse<bool>();
                DateTime startDate = StartDate;

                var param = new Dictionary<string, object>()
                {
                    { "shiftstart", startDate },
                };

                _requestTaskPayload = new NCheckDataServicePayload
                {
                    Operation = NCheckOperation.REEVALUATE_EVENT_LOGS,
                    ParameterMap = param
                };

                IsBusy = true;

                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_requestTaskPayload);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Re-subscribes only when the handler is not already registered, since the constructor has
        /// subscribed and UnLoaded may have removed it; a double subscription would handle each
        /// response twice. Then it ends the loading phase and runs the first query.
        /// </summary>
        private void Loaded()
        {
            var responseEvent = _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>();
            if (!responseEvent.Contains(AdminAPICallResponseReceived))
                responseEvent.Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
            //Page initialization complete, enable data services from here onwards
            _loadingPageInProgress = false;
            UpdateData();
        }

        /// <summary>
        /// Runs GetAdminData on the thread pool and resumes on the captured context to set
        /// PersonList. Any status other than SUCCESS gives an empty list, and an exception is only
        /// logged, leaving PersonList as it was.
        /// </summary>
        private async void LoadAdminData()
        {
            try
            {
                NCheckResponse<List<Person>> ret = new NCheckResponse<List<Person>>();

                await Task.Run(() =>
                {
                    ret = GetAdminData();
                });

                if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    // People marked IsDeleted are left out of the choices.
                    PersonList = new ObservableCollection<Person>(ret.ReturnValue.Where(x => !x.IsDeleted).ToList());
                }
                else
                {
                    PersonList = new ObservableCollection<Person>();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Calls SearchPeople directly on the admin service, not through the event aggregator, with
        /// fixed arguments; it is called only from LoadAdminData.
        /// </summary>
        private NCheckResponse<List<Person>> GetAdminData()
        {
            //Get data for all the person
            NCheckResponse<List<Person>> ret = _nCheckAdminService.SearchPeople(0, -1, "", "employeecode", "");
            return ret;
        }

        /// <summary>
        /// Asks for confirmation in the "RootDialog" host; any non-null close result is taken as a
        /// yes, and the id of SelectedEventLog is sent in a DELETE_EVENT_LOG request.
        /// </summary>
        private async void ShowDeleteEventLogDialog()
        {
            try
            {
                var updateEventLogUsrCntrl = new ConfirmationMessageUsrControl
                {
                    DataContext = new ConfirmationMessageUsrControlViewModel(NCheck.Core.Resources.Resource.DeleteEventLogConfim_Str)
                };

                var result = await DialogHost.Show(updateEventLogUsrCntrl, "RootDialog");

                if (result != null)
                {
                    _requestTaskPayload = new NCheckDataServicePayload
                    {
                        Operation = NCheckOperation.DELETE_EVENT_LOG,
                        Request = SelectedEventLog.EventLogId
                    };

                    IsBusy = true;

                    _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_requestTaskPayload);
                }
            } 
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Gets a target path first; an empty path, from a cancelled dialog or a failure in
        /// CreateExportFile, means nothing is exported. The file is written on a BackgroundWorker
        /// so the UI thread is not blocked.
        /// </summary>
        private void ReportExportCSV_ClickAsync()
        {
            try
            {
                string fileName = CreateExportFile("CSV files (*.csv)|*.csv");

                if (!string.IsNullOrEmpty(fileName))
                {
                    BackgroundWorker worker = new BackgroundWorker();

                    worker.DoWork += (obj, ex) => ExportThread(ExportFormat.CsvFormat, fileName, null);
                    worker.RunWorkerCompleted += CompleteExport;
                    worker.RunWorkerAsync();
                }
            } 
            catch (Exception ex)
            {
                logger.Error("ReportExportCSV_Click failed");
                logger.Error(ex);
            }
        }

        private void CompleteExport(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Only the CSV branch writes anything; the DataTable argument is not read. It reads
        /// EventLogs through EventLogToCsv from the worker thread.
        /// </summary>
        private void ExportThread(ExportFormat format, string fileName, DataTable eventLogs)
        {
            try
            {
                if (format == ExportFormat.PdfFormat)
                {
                }
                else if (format == ExportFormat.CsvFormat)
                {
                    var byteCsvExport = EventLogToCsv();
                
                    // A null result means the CSV build failed and was already logged, so no file
                    // is created.
                    if (byteCsvExport != null)
                    {
                        // append false overwrites any file at the path. The encoding passed emits
                        // no preamble of its own, and the bytes of BOMMarkUtf8 are written
                        // straight to the base stream ahead of the CSV bytes.
                        using (StreamWriter sw = new StreamWriter(fileName, false, new UTF8Encoding(false)))
                        {
                            byte[] BOMMarkUtf8 = { 0xEF, 0xBB, 0xBF };
                            sw.BaseStream.Write(BOMMarkUtf8, 0, BOMMarkUtf8.Length);
                            sw.BaseStream.Write(byteCsvExport, 0, byteCsvExport.Length);
                        }
                    }
                }
            } 
            catch (Exception ex)
            {
                logger.Error("Export CSV thread failed");
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds the CSV from a list copy of EventLogs via CsvExport; returns null if that throws.
        /// </summary>
        private byte[] EventLogToCsv()
        {
            try
            {
                var export = new CsvExport<EventLogView>(EventLogs.ToList());
                return export.ExportToBytes();
            } 
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Shows a save dialog with the given filter and a default name from GetFileName.
        /// OverwritePrompt is off because GetValidFileName then picks a name not yet used. Returns
        /// an empty string on cancel or error.
        /// </summary>
        private string CreateExportFile(string format)
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.OverwritePrompt = false;
                fileDialog.Filter = format;
                fileDialog.FilterIndex = 2;
                fileDialog.RestoreDirectory = true;
                fileDialog.FileName = GetFileName();

                if (fileDialog.ShowDialog() == true)
                {
                    fileDialog.FileName = GetValidFileName(fileDialog.FileName);

                    return fileDialog.FileName;
                }
                else
                {
                    return string.Empty;
                }
            } 
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps the name if no file of that name is in the folder; otherwise it appends "(n)" with
        /// the smallest free n. With report.csv and report(1).csv both there, the loop checks
        /// report.csv, then report(1).csv, then report(2).csv, stopping at repeatCount 2, so
        /// report(2).csv is returned. Names are compared ignoring case, and only files with the
        /// same extension are listed.
        /// </summary>
        private string GetValidFileName(string fileName)
        {
            string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);
            string path = System.IO.Path.GetDirectoryName(fileName);

            int repeatCount = 0;
            string newFullPath = fileNameOnly;
            var existingFiles = System.IO.Directory.GetFiles(path, "*" + extension);

            // Each pass tests the plain name when repeatCount is 0 and the "(repeatCount)" form
            // after that.
            while (existingFiles.Any(f => string.Equals(System.IO.Path.GetFileName(f),
                       repeatCount == 0 ? newFullPath + extension : newFullPath + "(" + repeatCount.ToString() + ")" + extension,
                       StringComparison.OrdinalIgnoreCase)))
            {
                repeatCount++;
            }

            if (repeatCount >= 1)
                return System.IO.Path.Combine(path, fileNameOnly + "(" + repeatCount.ToString() + ")" + extension);
            else
                return System.IO.Path.Combine(path, fileNameOnly + extension);
        }

        /// <summary>
        /// The date part uses the dd_MM_yy pattern: two-digit day, two-digit month and two-digit
        /// year joined by underscores.
        /// </summary>
        private string GetFileName()
        {
            return "Event_logs_from_" + StartDate.ToString("dd_MM_yy");
        }

        /// <summary>
        /// Opens the event-log dialog with no event log, so it starts empty;
        /// AddEventLogDialogClosing turns its result into a request.
        /// </summary>
        private async void ShowAddEventLogDialog()
        {
            try
            {
                var updateEventLogUsrCntrl = new UpdateEventLogUserControl
                {
                    DataContext = new UpdateEventLogUserControlViewModel(_regionManager, _eventAggregator, null)
                };

                var result = await DialogHost.Show(updateEventLogUsrCntrl, "RootDialog", AddEventLogDialogClosing);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs when the edit dialog closes; only a close whose parameter is the dialog's view
        /// model sends a request, so any other close does nothing. The new time is the chosen day
        /// at midnight plus StartTime in seconds: a StartTime of 8:30 adds 30600 seconds, giving
        /// 08:30 on that day.
        /// </summary>
        private void UpdateEventLogDialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs != null && eventArgs.Parameter != null)
                {
                    if (eventArgs.Parameter is UpdateEventLogUserControlViewModel view)
                    {
                        // The id comes from SelectedEventLog, the row the dialog was opened for.
                        var requestData = new EventLog
                        {
                            EventLogID = SelectedEventLog.EventLogId,
                            Person = view.SelectedPerson,
                            EventTimeLocal = view.StartDate.Date.AddSeconds(view.StartTime.TotalSeconds),
                            EventType = view.SelectedEventType,
                        };

                        // "shift" is sent with a null value in both the add and the edit requests.
                        var paramers = new Dictionary<string, object>()
                        {
                            { "shift", null },
                        };

                        _requestTaskPayload = new NCheckDataServicePayload
                        {
                            ParameterMap = paramers,
                            Operation = NCheckOperation.UPDATE_EVENT_LOG,
                            Request = requestData,
                        };

                        IsBusy = true;

                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_requestTaskPayload);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Passes SelectedEventLog to the dialog's view model; UpdateEventLogDialogClosing sends
        /// the result.
        /// </summary>
        private async void ShowEditEventLogDialog()
        {
            try
            {
                var updateEventLogUsrCntrl = new UpdateEventLogUserControl
                {
                    DataContext = new UpdateEventLogUserControlViewModel(_regionManager, _eventAggregator, SelectedEventLog)
                };

                var result = await DialogHost.Show(updateEventLogUsrCntrl, "RootDialog", UpdateEventLogDialogClosing);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Same as UpdateEventLogDialogClosing, except that no EventLogID is set on the EventLog;
        /// it uses the same UPDATE_EVENT_LOG operation and the same time calculation.
        /// </summary>
        private void AddEventLogDialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs != null && eventArgs.Parameter != null)
                {
                    if (eventArgs.Parameter is UpdateEventLogUserControlViewModel view)
                    {
                        var requestData = new EventLog
                        {
                            Person = view.SelectedPerson,
                            EventTimeLocal = view.StartDate.Date.AddSeconds(view.StartTime.TotalSeconds),
                            EventType = view.SelectedEventType,
                        };

                        var paramers = new Dictionary<string, object>()
                        {
                            { "shift", null },
                        };

                        _requestTaskPayload = new NCheckDataServicePayload
                        {
                            ParameterMap = paramers,
                            Operation = NCheckOperation.UPDATE_EVENT_LOG,
                            Request = requestData
                        };

                        IsBusy = true;

                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_requestTaskPayload);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// The single place that asks for the list: it is called by the StartDate and
        /// SelectedPerson setters, Loaded, the refresh command and after every successful change.
        /// Replacing _requestTaskPayload here means a reply to any earlier request that is still
        /// pending will be ignored.
        /// </summary>
        private void UpdateData()
        {
            try
            {
                var ret = new NCheckResponse<List<EventLog>>();
                _ = StartDate;
                DateTime startDate = StartDate;

                var param = new Dictionary<string, object>()
                {
                    { "startDate", startDate },
                };

                _requestTaskPayload = new NCheckDataServicePayload
                {
                    ParameterMap = param,
                    Operation = NCheckOperation.GET_EVENT_LOGS,
                    Request = SelectedPerson
                };

                IsBusy = true;

                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(_requestTaskPayload);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        #endregion
    }
}
