/*
 * Backs a WPF reports screen that shows work-hour or attendance records for a chosen person and
 * date range, and exports them to PDF, CSV or a print preview. Changing the report type, person or
 * dates publishes a request payload through the Prism event aggregator and sets IsBusy. The
 * matching response event fills the view collections, rebuilds a DataTable and exposes its
 * DataView to the grid. The isLoading flag stays true from construction until Loaded runs, so
 * property setters do not send requests before the view exists. PDF and CSV exports read the grid
 * or collections on the UI thread, then write the file on a BackgroundWorker thread.
 */
namespace NCheckStandalone.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MigraDoc.DocumentObjectModel;
    using MigraDoc.DocumentObjectModel.Shapes;
    using MigraDoc.DocumentObjectModel.Tables;
    using MigraDoc.Rendering;
    using NCheck.Core.LoggerUtil;
    using NCheck.Core.Model;
    using NCheck.Core.Reports;
    using NCheck.Core.Resources;
    using NCheck.Core.Service;
    using NCheck.Core.Util;
    using PdfSharp.Pdf;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Prism.Regions;
    using NCheckStandalone.Views;
    using Common.UI.EventAggregators;

    /// <summary>
    /// Reports UserControl View Model.
    /// </summary>
    public class ReportsUserControlViewModel : BindableBase
    {
        /// <summary>
        /// Report types to be displayed in Report Report type drop down.
        /// </summary>
        public ObservableCollection<KeyValuePair<ReportType, string>> ReportTypes
        {
            // Builds a new two-entry collection on every read, pairing each ReportType with its
            // localized display text, so the drop-down always gets the same two choices in this
            // order.
            get
            {
                ObservableCollection<KeyValuePair<ReportType, string>> reportTypes = new ObservableCollection<KeyValuePair<ReportType, string>>();
                reportTypes.Add(new KeyValuePair<ReportType, string>(ReportType.AttendanceReport, Resource.Attendance_Str));
                reportTypes.Add(new KeyValuePair<ReportType, string>(ReportType.WorkHourReport, Resource.WorkHour_Str));
                return reportTypes;
            }
        }

        /// <summary>
        /// Report Type.
        /// </summary>
        public ReportType SelectedReportType
        {
            get 
            {
                return this.selectedReportType;   
            }

            // SetProperty's result is ignored, so RefreshReports runs on every assignment once
            // loading has finished, even when the value did not change; during construction
            // isLoading suppresses the request.
            set
            {
                this.SetProperty(ref this.selectedReportType, value);
                if (!this.isLoading)
                {
                    this.RefreshReports();
                }
            }
        }

        /// <summary>
        /// Gets or sets SelectedPerson.
        /// </summary>
        public Person SelectedPerson
        {
            get
            {
                return this.selectedPerson;
            }

            // Same pattern as the other filters: a person change triggers a new request only after
            // Loaded has cleared isLoading; the person object itself becomes the payload's
            // Request.
            set
            {
                this.SetProperty(ref this.selectedPerson, value);
                if (!this.isLoading)
                {
                    this.RefreshReports();
                }
            }
        }

        /// <summary>
        /// Gets or sets StartDate.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }

            // A new start date is sent as-is, including any time-of-day part, because the load
            // methods copy StartDate straight into the "startDate" parameter.
            set
            {
                this.SetProperty(ref this.startDate, value);
                if (!this.isLoading)
                {
                    this.RefreshReports();
                }
            }
        }

        /// <summary>
        /// Gets or sets EndDate.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }

            set
            {
                this.SetProperty(ref this.endDate, value);
                if (!this.isLoading)
                {
                    this.RefreshReports();
                }
            }
        }

        /// <summary>
        /// Gets or sets DataView.
        /// </summary>
        public DataView DataView
        {
            get
            {
                return this.dataView;
            }

            set
            {
                // Replacing the DataView raises change notification, which is how the bound grid
                // picks up a freshly built table; LoadReportData and SetReportData both assign it.
                this.SetProperty(ref this.dataView, value);
            }
        }

        /// <summary>
        /// Gets or sets dataGridVisbility.
        /// </summary>
        public Visibility DataGridVisibility
        {
            // Kept as the opposite of InformationPanelVisibility by SetReportData: the grid is
            // shown when the current report has rows and the information panel when it has none.
            get => this.dataGridVisbility;
            set => this.SetProperty(ref this.dataGridVisbility, value);
        }

        /// <summary>
        /// Gets or sets InformationPanelVisibility.
        /// </summary>
        public Visibility InformationPanelVisibility
        {
            get => this.informationPanelVisibility;
            set => this.SetProperty(ref this.informationPanelVisibility, value);
        }

        /// <summary>
        /// Gets or sets WorkHourReportViews.
        /// </summary>
        public ObservableCollection<WorkHourReportView> WorkHourReportViews
        {
            get => this.workHourReportViews;
            set => this.SetProperty(ref this.workHourReportViews, value);
        }

        /// <summary>
        /// Gets or sets person list.
        /// </summary>
        public ObservableCollection<Person> PersonList
        {
            get => this.personList;
            set => this.SetProperty(ref this.personList, value);
        }

        /// <summary>
        /// Gets or sets AttendanceReportViews.
        /// </summary>
        public ObservableCollection<AttendanceReportView> AttendanceReportViews
        {
            get => this.attendanceReportViews;
            set => this.SetProperty(ref this.attendanceReportViews, value);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether web API is busy.
        /// </summary>
        public bool IsBusy
        {
            // Set true by each load method just before publishing a request and set back to false
            // in the finally blocks of the response handler, so a bound busy indicator spans one
            // round trip.
            get => this.isBusy;
            set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Refreshes the reports.
        /// </summary>
        public void RefreshReports()
        {
            // Only dispatches the request; no data arrives here. The result comes back later
            // through AdminAPIDataResponseReceivedEvent, which fills the collections and calls
            // LoadReportData.
            if (this.SelectedReportType == ReportType.WorkHourReport)
            {
                this.LoadWorkHourReportData();
            }

            if (this.SelectedReportType == ReportType.AttendanceReport)
            {
                this.LoadAttendanceReportData();
            }
        }

        /// <summary>
        /// Loads the report data and creates views.
        /// </summary>
        private void LoadReportData()
        {
            // Turns the currently selected report's view collection into a DataTable whose columns
            // are added lazily from the first row. With an empty collection the table ends up with
            // no columns and no rows, which SetReportData pairs with the information panel.
            logger.Info("LoadReportData");
            bool isFirstRow = true;
            DataTable dataTable = new DataTable();
            // An empty view is assigned first so the grid is cleared even if building the table
            // throws; the exception is then logged and the empty view remains.
            this.DataView = new DataView();

            List<object> rowForTable = new List<object>();

            try
            {
                if (this.SelectedReportType == ReportType.WorkHourReport)
                {
                    foreach (WorkHourReportView workHourReportView in this.WorkHourReportViews)
                    {
                        // Columns are created inside the loop only while isFirstRow is true, so
                        // column creation and row filling happen in one pass over the collection.
                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.Date_Str, typeof(DateTime));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.Name_Str, typeof(string));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.EmployeeCode_Str, typeof(string));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.ProductiveWorkHours_Str, typeof(TimeSpan));
                        }

                        // Values must be appended in the same order the columns were added,
                        // because Rows.Add maps the array by position: date, name, employee code,
                        // productive hours.
                        rowForTable.Add(workHourReportView.Date);
                        rowForTable.Add(workHourReportView.Name);
                        rowForTable.Add(workHourReportView.EmpCode);
                        rowForTable.Add(workHourReportView.ProductiveWorkHours);
                        dataTable.Rows.Add(rowForTable.ToArray());
                        // The buffer list is reused for every row and emptied after each Rows.Add,
                        // which is why it is empty once either loop finishes.
                        rowForTable.Clear();                      

                        isFirstRow = false;
                    }
                }
                else if (this.SelectedReportType == ReportType.AttendanceReport)
                {
                    foreach (AttendanceReportView attendanceReportView in this.AttendanceReportViews)
                    {
                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.Name_Str, typeof(string));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.EmployeeCode_Str, typeof(string));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.Direction_Str, typeof(string));
                        }

                        if (isFirstRow)
                        {
                            dataTable.Columns.Add(Resource.Time_Str, typeof(DateTime));
                        }

                        // Attendance rows use a different column order than work-hour rows: name,
                        // employee code, direction, then time.
                        rowForTable.Add(attendanceReportView.Name);
                        rowForTable.Add(attendanceReportView.EmpCode);
                        rowForTable.Add(attendanceReportView.Direction);
                        rowForTable.Add(attendanceReportView.Time);
                        dataTable.Rows.Add(rowForTable.ToArray());
                        rowForTable.Clear();

                        isFirstRow = false;
                    }

                    // The Time column exists only when at least one attendance row was read, so
                    // the sort is applied only then; it orders the table's DefaultView, which
                    // SetReportData later exposes to the grid.
                    if (dataTable.Columns[Resource.Time_Str] != null)
                    {
                        dataTable.DefaultView.Sort = Resource.Time_Str;
                    }
                }
                else
                {
                    // do nothing.
                }
                
                foreach (object item in rowForTable)
                {
                    dataTable.Rows.Add(new object[] { item });
                }
                
                // Hands the finished table to the UI binding; the attendance sort set above
                // carries through because SetReportData uses the same DefaultView.
                this.SetReportData(dataTable);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Sets the report data to data view for UI binding.
        /// </summary>
        /// <param name="dataTable">Report data.</param>
        private void SetReportData(DataTable dataTable)
        {
            // Binding to DefaultView rather than a new DataView keeps any Sort already set on it.
            this.DataView = dataTable.DefaultView;

            if (this.SelectedReportType == ReportType.WorkHourReport)
            {
                // Visibility is decided from the source collection count, not the table, so for
                // example zero work-hour records give a collapsed grid and a visible information
                // panel.
                this.DataGridVisibility = this.WorkHourReportViews.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
                this.InformationPanelVisibility = this.WorkHourReportViews.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (this.SelectedReportType == ReportType.AttendanceReport)
            {
                this.DataGridVisibility = this.AttendanceReportViews.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
                this.InformationPanelVisibility = this.AttendanceReportViews.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads the Attendance report data.
        /// </summary>
        private void LoadAttendanceReportData()
        {
            try
            {
                // Builds and publishes an attendance request; the local response object and the
                // copied date variables are not sent anywhere, only the dictionary and the
                // selected person travel in the payload.
                NCheckResponse<List<AttendanceReportView>> ret = new NCheckResponse<List<AttendanceReportView>>();
                var startShowDate = this.StartDate;
                DateTime startDate = this.StartDate;
                var settingsEndShowDate = this.EndDate;
                DateTime endDate = this.EndDate;
                
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("startDate", startDate);
                dictionary.Add("endDate", endDate);

                // The payload carries the date range under the keys "startDate" and "endDate", the
                // operation code for attendance data, and the selected person (possibly null) as
                // the request object.
                var payload = new NCheckDataServicePayload() { ParameterMap = dictionary, Operation = NCheckOperation.GET_ATTENDANCE_REPORT_DATA, Request = this.SelectedPerson };
                // Remembering this payload lets the response handler accept only the answer to the
                // latest request; an earlier request's response no longer matches once a newer
                // payload is stored here.
                waitPayload = payload;
                this.IsBusy = true;
                // Publishing is fire-and-forget; whatever service listens for
                // NCheckDataServiceRequestEvent is expected to publish
                // NCheckDataServiceResponseEvent with the same payload carrying a Response.
                this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Gets the Attendance report data from the admin service.
        /// </summary>
        /// <returns>Attendance report data.</returns>
        private NCheckResponse<List<AttendanceReportView>> GetAttendanceReportData()
        {
            // Calls the admin service synchronously with the current person and range and returns
            // its response unchanged; unlike the load methods it does not go through the event
            // aggregator.
            NCheckResponse<List<AttendanceReportView>> ret = this.adminService.GetAttendanceReportData(this.SelectedPerson, this.StartDate, this.EndDate);
            return ret;
        }

        /// <summary>
        /// Loads the Work Hour report data.
        /// </summary>
        private void LoadWorkHourReportData()
        {
            try
            {
                NCheckResponse<List<WorkHourReportView>> ret = new NCheckResponse<List<WorkHourReportView>>();
                var startShowDate = this.StartDate;
                DateTime startDate = this.StartDate;
                var settingsEndShowDate = this.EndDate;
                DateTime endDate = this.EndDate;

                var dictionary = new Dictionary<string, object>();
                dictionary.Add("startDate", startDate);
                dictionary.Add("endDate", endDate);

                // Same request shape as the attendance load, differing only in the operation code,
                // which the response handler uses to choose how to cast the Response.
                var payload = new NCheckDataServicePayload() { ParameterMap = dictionary, Operation = NCheckOperation.GET_WORK_HOUR_REPORT_DATA, Request = this.SelectedPerson };
                waitPayload = payload;
                this.IsBusy = true;
                this.eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Gets the Work Hour report data from the admin service.
        /// </summary>
        /// <returns>Work Hour report data.</returns>
        private NCheckResponse<List<WorkHourReportView>> GetWorkHourReportData()
        {
            // Synchronous admin-service call for work-hour data with the current person and date
            // range, returning the service response as-is.
            NCheckResponse<List<WorkHourReportView>> ret = this.adminService.GetWorkHourReportData(this.SelectedPerson, this.StartDate, this.EndDate);
            return ret;
        }

        /// <summary>
        /// Gets or sets report refresh command.
        /// </summary>
        public ICommand RefreshReportCommand { get; set; }

        /// <summary>
        /// Gets or sets print preview command.
        /// </summary>
        public ICommand PrintPreviewReportCommand { get; set; }

        /// <summary>
        /// Gets or sets CSV export command.
        /// </summary>
        public ICommand CSVExportReportCommand { get; set; }

        /// <summary>
        /// Gets or sets PDF export command.
        /// </summary>
        public ICommand PDFExportReportCommand { get; set; }

        /// <summary>
        /// Gets or sets loaded command.
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// Gets or sets unloaded command.
        /// </summary>
        public ICommand UnLoadedCommand { get; set; }
        /// <summary>
        /// One static logger for the class, resolved from the declaring type of the current method.
        /// </summary>
        private static readonly NCheck.Core.LoggerUtil.ILogger logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IRegionManager regionManager;
        private readonly Prism.Events.IEventAggregator eventAggregator;
        private INCheckAdminService adminService;
        private Settings appSettings;
        /// <summary>
        /// True from construction until Loaded runs; while true, the filter setters skip
        /// RefreshReports so construction-time assignments do not trigger requests.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Colors used only by the PDF export: table border, header row shading and data cell
        /// shading.
        /// </summary>
        private static readonly Color TableBorder = new Color(81, 125, 192);
        private static readonly Color TableHeaderBackColor = new Color(235, 240, 249);
        private static readonly Color CellBackColor = new Color(242, 242, 242);
        /// <summary>
        /// Value converters reused by the PDF export to format TimeSpan and DateTime cell values
        /// the same way as the grid converters named here.
        /// </summary>
        private TimespanToToTimeRangeConverter ToTimeRangeConverter;
        private DateTimeToShortStringConverter ToShortStringConverter;
        private ReportType selectedReportType;
        private Person selectedPerson;
        private DateTime startDate;
        private DateTime endDate;
        private DataView dataView;
        private Visibility dataGridVisbility;
        private Visibility informationPanelVisibility;
        private ObservableCollection<WorkHourReportView> workHourReportViews;
        private ObservableCollection<Person> personList;
        private ObservableCollection<AttendanceReportView> attendanceReportViews;
        private bool isBusy;
        /// <summary>
        /// The payload of the most recent request; the response handler compares incoming payloads
        /// against it with Equals.
        /// </summary>
        private NCheckDataServicePayload waitPayload;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsUserControlViewModel"/> class.
        /// </summary>
        /// <param name="regionManager">Prism Region Manager.</param>
        /// <param name="eventAggregator">Prism Event Aggregator.</param>
        public ReportsUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            // Sets defaults of yesterday to today first, then, only for a standalone service type,
            // subscribes to responses, creates collections, starts loading people and wires the
            // commands. For any other service type the commands stay null and no subscription is
            // made.
            this.ToTimeRangeConverter = new TimespanToToTimeRangeConverter();
            this.ToShortStringConverter = new DateTimeToShortStringConverter();
            // Set before any property assignment so the setters called below do not publish
            // requests while the view is not yet loaded.
            this.isLoading = true;
            this.startDate = DateTime.Now.Date.AddDays(-1);
            this.endDate = DateTime.Now.Date;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            IContainerProvider container = ContainerLocator.Container;
            this.adminService = container.Resolve<INCheckAdminService>();
            this.appSettings = container.Resolve<INCheckSettings>().Settings;
            if (this.appSettings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
            {
                // ThreadOption.UIThread delivers responses on the UI thread, which the handler
                // relies on when it clears and refills the bound ObservableCollections.
                this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(this.AdminAPIDataResponseReceivedEvent, ThreadOption.UIThread);
                this.isLoading = true;
                this.WorkHourReportViews = new ObservableCollection<WorkHourReportView>();
                this.AttendanceReportViews = new ObservableCollection<AttendanceReportView>();
                this.InformationPanelVisibility = Visibility.Collapsed;
                // Not awaited: the constructor continues while the person list loads, and
                // PersonList is assigned later when the search returns.
                this.GetPersonListAsync();
                // These assignments overwrite the earlier defaults with a one-month range ending
                // now; because isLoading is still true, none of them triggers a request.
                this.SelectedReportType = ReportType.WorkHourReport;
                this.StartDate = DateTime.Now.AddMonths(-1);
                this.EndDate = DateTime.Now;
                // Export and preview commands take the view's Grid as their parameter, while
                // refresh, CSV export, loaded and unloaded take none.
                this.RefreshReportCommand = new DelegateCommand(this.RefreshReports);
                this.PrintPreviewReportCommand = new DelegateCommand<object>(this.ReportPrintPreview_Click);
                this.CSVExportReportCommand = new DelegateCommand(this.ReportExportCSV_Click);
                this.PDFExportReportCommand = new DelegateCommand<object>(this.ReportExport_Click);
                this.LoadedCommand = new DelegateCommand(this.Loaded);
                this.UnLoadedCommand = new DelegateCommand(this.UnLoaded);
            }
        }

        /// <summary>
        /// Unloaded event.
        /// </summary>
        private void UnLoaded()
        {
            // Stops receiving data-service responses while the view is unloaded; Loaded subscribes
            // again when the view returns.
            this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(this.AdminAPIDataResponseReceivedEvent);
        }

        /// <summary>
        /// Handles the report data returned by the data service.
        /// </summary>
        /// <param name="data">Data service payload.</param>
        private void AdminAPIDataResponseReceivedEvent(NCheckDataServicePayload data)
        {
            try
            {
                // Responses for other requesters or for a superseded request fail this check and
                // are ignored without touching IsBusy.
                if (data.Equals(waitPayload))
                {
                    if (data.Operation == NCheckOperation.GET_WORK_HOUR_REPORT_DATA)
                    {
                        try
                        {
                            var response = data.Response as NCheckResponse<List<WorkHourReportView>>;
                            // The response is cast by operation code; a response that is not a
                            // successful work-hour response leaves the current rows in place, and
                            // IsBusy is still cleared in the finally block.
                            if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                // The existing collection is cleared and refilled rather than
                                // replaced, so bindings to WorkHourReportViews keep the same
                                // instance.
                                this.WorkHourReportViews.Clear();
                                foreach (WorkHourReportView workHourReportView in response.ReturnValue)
                                {
                                    this.WorkHourReportViews.Add(workHourReportView);
                                }

                                // Rebuilds the table only after the collection holds the complete
                                // new result, since LoadReportData reads the collection for the
                                // selected report type.
                                this.LoadReportData();
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                        finally
                        {
                            // Runs whether the update succeeded, failed or was skipped for a
                            // non-success status, so the busy indicator always ends for a matched
                            // response.
                            this.IsBusy = false;
                        }
                    }
                    else if (data.Operation == NCheckOperation.GET_ATTENDANCE_REPORT_DATA)
                    {
                        try
                        {
                            var response = data.Response as NCheckResponse<List<AttendanceReportView>>;
                            // A response of the wrong type becomes null through the cast and is
                            // skipped, as is any non-success status; in both cases the previous
                            // attendance rows stay shown.
                            if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                this.AttendanceReportViews.Clear();
                                foreach (AttendanceReportView attendanceReportView in response.ReturnValue)
                                {
                                    this.AttendanceReportViews.Add(attendanceReportView);
                                }

                                this.LoadReportData();
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }
                        finally
                        {
                            this.IsBusy = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in AdminAPICallResponseReceived");
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Initialization for UI Components.
        /// </summary>
        private void Loaded()
        {
            // Subscribes again only when not already subscribed, because the constructor
            // subscribes once and a repeated Loaded without Unloaded would otherwise add duplicate
            // handlers.
            var responseEvent = this.eventAggregator.GetEvent<NCheckDataServiceResponseEvent>();
            if (!responseEvent.Contains(this.AdminAPIDataResponseReceivedEvent))
            {
                responseEvent.Subscribe(this.AdminAPIDataResponseReceivedEvent, ThreadOption.UIThread);
            }

            // Clearing isLoading here enables refresh on filter changes from now on, and the
            // immediate RefreshReports issues the first request for the defaults set in the
            // constructor.
            this.isLoading = false;
            this.RefreshReports();
        }

        /// <summary>
        /// Get the person list to be shown as person in UI component.
        /// </summary>
        private async void GetPersonListAsync()
        {
            // Runs the person search on a thread-pool thread and then assigns PersonList after the
            // await; the constructor starts it without awaiting, so failures are only logged.
            try
            {
                NCheckResponse<List<Person>> ret = new NCheckResponse<List<Person>>();
                // The lambda replaces ret with the search response; the initial empty response is
                // what remains only if the search does not return.
                await Task.Run(() => ret = this.GetPersonList());

                if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    // Persons flagged as deleted are filtered out, so for example three returned
                    // people with one deleted give a two-entry list.
                    this.PersonList = new ObservableCollection<Person>((from x in ret.ReturnValue where !x.IsDeleted select x).ToList());
                }
                else
                {
                    // A non-success status still yields an empty collection rather than null, so
                    // the bound list is cleared.
                    this.PersonList = new ObservableCollection<Person>();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Gets person list to show in dropdown controls.
        /// </summary>
        /// <returns>returns light version of person list.</returns>
        private NCheckResponse<List<Person>> GetPersonList()
        {
            // Delegates to the admin service's SearchPeople with the fixed arguments shown and
            // returns its response unchanged.
            NCheckResponse<List<Person>> ret = this.adminService.SearchPeople(0, -1, string.Empty, "employeecode", string.Empty);
            return ret;
        }
        
        /// <summary>
        /// Reports export to PDF_Click event.
        /// </summary>
        /// <param name="obj">Object.</param>
        private void ReportExport_Click(object obj)
        {
            // Needs the view's Grid as the command parameter and a DataGrid named "ReportGrid"
            // inside it; if either is missing the command does nothing.
            Grid snipGrd = obj as Grid;
            if (snipGrd == null)
            {
                return;
            }

            DataGrid dataGrid = snipGrd.FindName("ReportGrid") as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // An empty name, from cancel or a dialog error, is still passed on; ExportPdf then
            // skips creating the document.
            string fileName = this.SaveFileDialogName("PDF files (*.pdf)|*.pdf");
            
            string subHeaderTxt = this.SelectedReportType == ReportType.WorkHourReport ? "Work Hour Report" : "Attendance Report";
            
            List<string> reportHeaderRows = this.GetHeaderRows();
            var colWidths = new List<double>();
            var colHeaders = new List<string>();
            // Widths and headers are copied here on the UI thread so the background export works
            // from plain lists; ActualWidth is in device-independent units, later scaled to
            // inches.
            foreach (DataGridColumn coloumn in dataGrid.Columns)
            {
                colWidths.Add(coloumn.ActualWidth);                    
            }

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                colHeaders.Add(dataGrid.Columns[i].Header.ToString());
            }

            var viewerItemsCollection = dataGrid.Items;
            var soruce = System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);

            // The PDF is built and saved off the UI thread; the shared completion handler performs
            // no action, so errors surface only through ExportPdf's logging.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler((sender, args) => this.ExportPdf(fileName, subHeaderTxt, reportHeaderRows, colWidths, colHeaders, viewerItemsCollection, soruce, dataGrid));
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BwTask_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Get's header row from data grid view model.
        /// </summary>
        /// <returns>Collection of header rows.</returns>
        private List<string> GetHeaderRows()
        {
            // Produces the detail lines printed under the report title: the record count of the
            // current DataView and the current time formatted with the UI culture.
            List<string> reportHeaderRows = new List<string>();
            try
            {
                string filterDateTxt = "From " + this.StartDate.ToString("dd_MM_yy") + "To " + this.EndDate.ToString("dd_MM_yy");
                // The count comes from the bound DataView, so it reflects the rows last built by
                // LoadReportData.
                reportHeaderRows.Add("Total records - " + this.DataView.Count.ToString());
                reportHeaderRows.Add("Time - " + DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentUICulture));
                
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return reportHeaderRows;
        }

        /// <summary>
        /// Export PDF Thread.
        /// </summary>
        /// <param name="fileName">Export file name.</param>
        /// <param name="subHeaderString">Report name.</param>
        /// <param name="reportHeaderRows">Header rows of Report.</param>
        /// <param name="colWidths">Widths of Columns.</param>
        /// <param name="colHeaders">Headers of Column in Report.</param>
        /// <param name="viewerItemsCollection">Report Data.</param>
        /// <param name="soruce">Body layout of Report.</param>
        /// <param name="datagrid">DataGrid of the Report.</param>
        private void ExportPdf(string fileName, string subHeaderString, List<string> reportHeaderRows, List<double> colWidths, List<string> colHeaders, ItemCollection viewerItemsCollection, ICollectionView soruce, DataGrid datagrid)
        {
            // Defines styles, lays out the page and table, then renders with MigraDoc and saves
            // through PDFsharp; nothing is written when fileName is null or empty.
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    double sumOfColumnWidths = 0;
                    double tableWidth = 0;
                    Document document = new Document();
                    PdfDocument pdfDocument = new PdfDocument();
                    this.DefineStyles(document);
                    this.CreatePage(document, subHeaderString, reportHeaderRows, colWidths, colHeaders, viewerItemsCollection, soruce, out sumOfColumnWidths, out tableWidth, datagrid);
                    document.UseCmykColor = true;
                    // The constructor argument true selects Unicode rendering, which goes with the
                    // Unicode font set in DefineStyles.
                    PdfDocumentRenderer pdfDocRenderer = new PdfDocumentRenderer(true);
                    pdfDocRenderer.Document = document;
                    pdfDocRenderer.RenderDocument();
                    pdfDocRenderer.PdfDocument.Save(fileName);
                }
            }
            catch (Exception ex)
            {
                logger.Error("ExportPdf failed");
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Creates Pdf canvas and design.
        /// </summary>
        /// <param name="document">MigraDocDocument.</param>
        /// <param name="subHeaderTxtToPrint">Report name.</param>
        /// <param name="reportHeaderRows">Header rows of Report.</param>
        /// <param name="colWidths">Widths of Columns.</param>
        /// <param name="colHeaders">Headers of Report column.</param>
        /// <param name="viewerItemsCollection">Report data.</param>
        /// <param name="soruce">Body layout of Report.</param>
        /// <param name="sumOfColumnWidths">Sum of columns width.</param>
        /// <param name="tableWidth">Width of the table.</param>
        /// <param name="datagrid">Data Grid of the report.</param>
        private void CreatePage(
                                Document document, 
                                string subHeaderTxtToPrint, 
                                List<string> reportHeaderRows, 
                                List<double> colWidths, 
                                List<string> colHeaders,
                                ItemCollection viewerItemsCollection, 
                                ICollectionView soruce,
                                out double sumOfColumnWidths, 
                                out double tableWidth, 
                                DataGrid datagrid)
        {
            // Lays out one section: banner image, title and report name in the header, a
            // page-number footer, then a table with a header row followed by one row per data item
            // or group. The top margin and page width are derived from the header lines and the
            // grid's column widths.
            Section section = document.AddSection();     
            try
            {
                // The banner is loaded from the application base directory; if adding it throws,
                // the empty catch lets the PDF be produced without the image.
                string imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomerBanner.png");
                MigraDoc.DocumentObjectModel.Shapes.Image image = section.Headers.Primary.AddImage(imagePath);
                image.Height = "2cm";
                image.LockAspectRatio = true;
                image.Top = ShapePosition.Top;
                image.Left = ShapePosition.Left;
                image.WrapFormat.Style = WrapStyle.Through;
            }
            catch (Exception)
            {
            }

            // The fixed title is centered at 14 points in the primary header, which repeats on
            // every page.
            Paragraph paragraph = section.Headers.Primary.AddParagraph();
            paragraph.AddText("NCheck Bio Attendance");
            paragraph.Format.Font.Size = 14;
            paragraph.Format.Font.Bold = true;
            paragraph.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            paragraph.Format.SpaceAfter = "5mm";
            
            Paragraph reportHeader = section.Headers.Primary.AddParagraph();
            reportHeader.AddText(subHeaderTxtToPrint);
            reportHeader.Format.Font.Size = 12;
            reportHeader.Format.Font.Bold = true;
            reportHeader.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            reportHeader.Format.SpaceBefore = "1.5cm";
            // Top margin in centimetres: 3.8 plus 0.6 per detail line, so the usual two lines from
            // GetHeaderRows give 5.0 cm and keep the table below the header block.
            float headerHeight = 3.8f;
            Paragraph reportDetailsParagraph = section.Headers.Primary.AddParagraph();
            reportDetailsParagraph.Format.Font.Size = 9;
            reportDetailsParagraph.Format.Font.Bold = false;
            reportDetailsParagraph.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            reportDetailsParagraph.Format.SpaceAfter = "1cm";
            foreach (string row in reportHeaderRows)
            {
                reportDetailsParagraph.AddText(row);
                reportDetailsParagraph.AddLineBreak();
                headerHeight += 0.6f;
            }

            // The footer combines page and page-count fields into text of the form "Page n of m",
            // centered at 9 points.
            Paragraph footerParagraph = section.Footers.Primary.AddParagraph();
            footerParagraph.AddText("Page ");
            footerParagraph.AddPageField();
            footerParagraph.AddText(string.Format(" {0} ", "of"));
            footerParagraph.AddNumPagesField();

            footerParagraph.Format.Font.Size = 9;
            footerParagraph.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            Table table = section.AddTable();
            table.Borders.Color = TableBorder;

            sumOfColumnWidths = 0;
            tableWidth = 0;
            // WPF widths are in units of 1/96 inch, so a 192-unit column becomes a 2-inch PDF
            // column.
            double inchScale = 1.0 / 96.0;
            foreach (double width in colWidths)
            {
                Column column = table.AddColumn(MigraDoc.DocumentObjectModel.Unit.FromInch(width * inchScale));
                column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                sumOfColumnWidths += width;
            }
            
            // Applies the computed header height as the section's top margin, written as a
            // centimetre string.
            document.LastSection.PageSetup.TopMargin = string.Format("{0}cm", headerHeight).ToString();
            string rightMarginString = document.LastSection.PageSetup.RightMargin.ToString();
            string leftMarginString = document.LastSection.PageSetup.LeftMargin.ToString();
            // Page width is the total column width in inches plus 1.5 inches; for example columns
            // of 150, 200, 120 and 130 units sum to 600, giving 6.25 + 1.5 = 7.75 inches.
            sumOfColumnWidths = sumOfColumnWidths * inchScale;
            sumOfColumnWidths = sumOfColumnWidths + 1.5;
            document.DefaultPageSetup.PageWidth = MigraDoc.DocumentObjectModel.Unit.FromInch(sumOfColumnWidths);
            tableWidth = document.DefaultPageSetup.PageHeight.Inch;
            Row row1 = table.AddRow();
            // HeadingFormat marks this row as the table heading, which MigraDoc repeats at the top
            // of each page the table spans.
            row1.HeadingFormat = true;
            row1.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row1.Format.Font.Bold = true;
            row1.Shading.Color = TableHeaderBackColor;
            for (int i = 0; i < colHeaders.Count; i++)
            {
                // Header cells are filled by position, so colHeaders must have no more entries
                // than columns were added from colWidths.
                row1.Cells[i].AddParagraph(colHeaders[i]);
                row1.Cells[i].Format.Font.Bold = false;
                row1.Cells[i].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row1.Cells[i].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            }

            // Draws a single 0.75-point box around the header row, spanning as many columns as the
            // grid has.
            table.SetEdge(0, 0, datagrid.Columns.Count, 1, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            // With no collection view only the header row is output.
            if (soruce == null)
            {
                return;
            }

            // When the grid's view is grouped, each group gets a merged label row followed by its
            // own items, keeping the on-screen grouping in the PDF.
            if (soruce.Groups != null && soruce.Groups.Count > 0)
            {
                foreach (object group in soruce.Groups)
                {
                    System.Windows.Data.CollectionViewGroup g = group as System.Windows.Data.CollectionViewGroup;
                    if (g != null)
                    {
                        this.AddTableRow(table, g, datagrid);
                        foreach (object data in g.Items)
                        {
                            this.AddTableRow(table, data, datagrid);
                        }
                    }
                }
            }
            else
            {
                // Without groups, rows come straight from the items source's enumerator, which for
                // this screen yields the DataRowView entries of the bound DataView.
                IEnumerator enumerator = viewerItemsCollection.SourceCollection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this.AddTableRow(table, enumerator.Current, datagrid);
                }
            }
        }
        
        /// <summary>
        /// Adds row to MigraDoc table row.
        /// </summary>
        /// <param name="rtFrame">Table frame.</param>
        /// <param name="dataToPrint">Object data in row.</param>
        /// <param name="dataGrid">Data grid of the report.</param>
        private void AddTableRow(Table rtFrame, object dataToPrint, DataGrid dataGrid)
        {
            // Adds one table row per call: a DataRowView fills one cell per grid column, a named
            // group fills one merged label cell, and anything else leaves an empty row.
            Row row = rtFrame.AddRow();
            row.TopPadding = 1.5;
            System.Data.DataRowView rowdata = dataToPrint as System.Data.DataRowView;
            
            if (rowdata != null && rowdata.Row != null)
            {
                // Cells are read by index into the DataRow, so this relies on the grid columns
                // appearing in the same order as the table's columns.
                for (int a = 0; a < dataGrid.Columns.Count; a++)
                {
                    string dataString = string.Empty;
                    if (rowdata.Row[a] != null)
                    {
                        // Each value goes through the report-type-specific formatting so time
                        // spans and dates look like the grid's converted values.
                        dataString = this.ToStringWithPossibleCultureChange(rowdata.Row[a]);
                    }

                    row.Cells[a].Shading.Color = CellBackColor;
                    row.Cells[a].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row.Cells[a].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row.Cells[a].Format.FirstLineIndent = 1;
                    row.Cells[a].AddParagraph(dataString);
                }
            }
            else
            {
                // Group rows show only the group name in the first cell.
                System.Windows.Data.CollectionViewGroup collectionGroup = dataToPrint as System.Windows.Data.CollectionViewGroup;
                if (collectionGroup != null && collectionGroup.Name != null)
                {
                    row.Cells[0].Shading.Color = CellBackColor;
                    row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row.Cells[0].Format.FirstLineIndent = 1;
                    row.Cells[0].AddParagraph(this.ToStringWithPossibleCultureChange(collectionGroup.Name));
                    // Merging right by column count minus one spreads the label across the full
                    // row, for example four columns give MergeRight of 3.
                    row.Cells[0].MergeRight = rtFrame.Columns.Count - 1;
                }
            }
        }

        /// <summary>
        /// Changes culture of data value.
        /// </summary>
        /// <param name="obj">Data object.</param>
        /// <returns>Culture changed string.</returns>
        private string ToStringWithPossibleCultureChange(object obj)
        {
            // Formats a cell value by report type: TimeSpan through the time-range converter in
            // both reports, DateTime through the short-string converter only for work hours, and
            // anything else with ToString; an unknown report type yields an empty string.
            if (obj == null)
            {
                return string.Empty;
            }

            if (this.SelectedReportType == ReportType.WorkHourReport)
            {
                if (obj is TimeSpan)
                {
                    return this.ConvertFromTimespanToTimeRange(obj);
                }
                else if (obj is DateTime)
                {
                    return this.ConvertFromDateTimeToShortString(obj);
                }
                else
                {
                    return obj.ToString();
                }
            }
            else if (this.SelectedReportType == ReportType.AttendanceReport)
            {
                // In attendance reports DateTime values fall through to ToString, so the time
                // column prints with the default date-time format of the current culture.
                if (obj is TimeSpan)
                {
                    return this.ConvertFromTimespanToTimeRange(obj);
                }
                else
                {
                    return obj.ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts DateTime to Date.
        /// </summary>
        /// <param name="value">DateTime object.</param>
        /// <returns>Date converted string.</returns>
        private string ConvertFromDateTimeToShortString(object value)
        {
            // Uses the converter with the current UI culture and maps a null result to an empty
            // string.
            var convertedValue = this.ToShortStringConverter.Convert(value, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture);
            return convertedValue == null ? string.Empty : convertedValue.ToString();
        }

        /// <summary>
        /// Convert to timspan to TimeRange.
        /// </summary>
        /// <param name="obj">Timespan object.</param>
        /// <returns>Converted string.</returns>
        private string ConvertFromTimespanToTimeRange(object obj)
        {
            // The caller guarantees a boxed TimeSpan, so the unboxing cast succeeds; the
            // converter's null result becomes an empty string.
            TimeSpan timeSpan = (TimeSpan)obj;
            var convertedValue = this.ToTimeRangeConverter.Convert(timeSpan, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture);
            return convertedValue == null ? string.Empty : convertedValue.ToString();
        }
        
        /// <summary>
        /// Defines the styles of pdf to be created with reports export.
        /// </summary>
        /// <param name="document">MigraDoc Document.</param>
        private void DefineStyles(Document document)
        {
            // Sets the Unicode font on the Normal style, tab stops on the header and footer
            // styles, and adds three named 9-point or spaced styles derived from Normal.
            MigraDoc.DocumentObjectModel.Style style = document.Styles["Normal"];
            style.Font.Name = "Arial Unicode MS";
            style = document.Styles["Header"];
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);
            style = document.Styles["Footer"];
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);
            style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Arial Unicode MS";
            style.Font.Size = 9;
            style = document.Styles.AddStyle("ReprotDetails", "Normal");
            style.Font.Name = "Arial Unicode MS";
            style.Font.Size = 9;
            style = document.Styles.AddStyle("Reference", "Normal");
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "5mm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);
        }
        
        /// <summary>
        /// Export CSV click event.
        /// </summary>
        private void ReportExportCSV_Click()
        {
            // Asks for a target file on the UI thread and starts a background export only when a
            // name was chosen; cancelling leaves nothing to do.
            try
            {
                string fileName = this.SaveFileDialogName("CSV files (*.csv)|*.csv");
                if (!string.IsNullOrEmpty(fileName))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    // No DataTable is passed; the CSV is built from the in-memory view collections
                    // by ExportCsv.
                    worker.DoWork += new DoWorkEventHandler((obj, ex) => this.ExportData(ExportFormat.CsvFormat, fileName, null));
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BwTask_RunWorkerCompleted);
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ReportExportCSV_Click failed");
                logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Background worker completion handler.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">Arguements.</param>
        private void BwTask_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Exports the data.
        /// </summary>
        /// <param name="exportFormat">Export Format.</param>
        /// <param name="fileName">Exported file name.</param>
        /// <param name="dataTable">Data table to be exported.</param>
        private void ExportData(ExportFormat exportFormat, string fileName, DataTable dataTable)
        {
            // Only the CSV format writes anything; the file is created or overwritten and errors
            // are logged instead of propagated.
            try
            {
                if (exportFormat == ExportFormat.PdfFormat)
                {
                }
                else if (exportFormat == ExportFormat.CsvFormat)
                {
                    byte[] textToExport = this.ExportCsv();
                    if (textToExport != null)
                    {
                        // The writer's encoding is created without a preamble, so the only prefix
                        // in the file is the one written explicitly below.
                        using (StreamWriter csvFile = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false)))
                        {
                            byte[] utf8BOMBytes = new byte[] { 0xEF, 0xBB, 0xBF };
                            // Both writes go directly to the underlying stream, first the prefix
                            // bytes and then the encoded CSV bytes, bypassing the writer's text
                            // buffer.
                            csvFile.BaseStream.Write(utf8BOMBytes, 0, utf8BOMBytes.Length);
                            csvFile.BaseStream.Write(textToExport, 0, textToExport.Length);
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
        /// Exports the CSV.
        /// </summary>
        /// <returns>Byte data of report.</returns>
        private byte[] ExportCsv()
        {
            try
            {
                // Serializes a list copy of the selected report's collection, so later changes to
                // the collection do not affect an export already running; an unknown type or an
                // error returns null and ExportData then writes no file.
                switch (this.SelectedReportType)
                {
                    case ReportType.WorkHourReport:
                        var wCsvExport = new CsvExport<WorkHourReportView>(this.WorkHourReportViews.ToList());
                        return wCsvExport.ExportToBytes();
                    case ReportType.AttendanceReport:
                        var aCsvExport = new CsvExport<AttendanceReportView>(this.AttendanceReportViews.ToList());
                        return aCsvExport.ExportToBytes();
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }
        
        /// <summary>
        /// Saves the file dialog name.
        /// </summary>
        /// <param name="filter">File filter name.</param>
        /// <returns>Returns the saved file name.</returns>
        private string SaveFileDialogName(string filter)
        {
            // Opens the save dialog with a name derived from report type and dates; returns an
            // empty string on cancel or error, otherwise a name adjusted to avoid existing files.
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                // The overwrite prompt is turned off because AddIncrementalFileName replaces a
                // taken name with a numbered one.
                saveFileDialog1.OverwritePrompt = false;
                saveFileDialog1.Filter = filter;
                saveFileDialog1.FilterIndex = 2;
                saveFileDialog1.RestoreDirectory = true;

                saveFileDialog1.FileName = this.ReportFileDialogName();
                // ShowDialog returns a nullable bool, so both false and null count as cancel.
                if (saveFileDialog1.ShowDialog() != true)
                {
                    return string.Empty;
                }
                else
                {
                    saveFileDialog1.FileName = this.AddIncrementalFileName(saveFileDialog1.FileName);
                    return saveFileDialog1.FileName;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles files with the same name.
        /// </summary>
        /// <param name="fileName">New file name.</param>
        /// <returns>Returns file name.</returns>
        private string AddIncrementalFileName(string fileName)
        {
            // Picks a name that does not clash with files in the chosen folder by counting
            // existing files with the same base name or base name followed by a parenthesised
            // suffix and the same extension.
            string file = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string dp = System.IO.Path.GetDirectoryName(fileName);
            string ext = System.IO.Path.GetExtension(fileName);
            int count = 0;
            string finalFile = file;
            // Only files with the chosen extension are considered, so report.csv does not count
            // against report.pdf.
            string[] files = System.IO.Directory.GetFiles(dp, "*" + ext);
            for (int i = 0; i < files.Length; i++)
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                // Comparison ignores case; a name like "report(abc)" also matches the pattern and
                // raises the count.
                if (name.Equals(finalFile, StringComparison.OrdinalIgnoreCase)
                    || (name.StartsWith(finalFile + "(", StringComparison.OrdinalIgnoreCase) && name.EndsWith(")")))
                {
                    count++;
                }
            }

            // Numbering starts at the match count; for example, with report.csv and report(1).csv
            // present the count is 2, giving report(2).csv, or report(3).csv if that already
            // exists.
            if (count >= 1)
            {
                string candidate = System.IO.Path.Combine(dp, file) + "(" + count + ")" + ext;
                while (System.IO.File.Exists(candidate))
                {
                    count++;
                    candidate = System.IO.Path.Combine(dp, file) + "(" + count + ")" + ext;
                }

                return candidate;
            }
            else
            {
                // With no match the chosen name is returned unchanged, rebuilt from folder, base
                // name and extension.
                return System.IO.Path.Combine(dp, file) + ext;
            }
        }

        /// <summary>
        /// Get's the file name of report.
        /// </summary>
        /// <returns>Path with report name.</returns>
        private string ReportFileDialogName()
        {
            // The default file name joins a report prefix with start and end dates in
            // day_month_two-digit-year form; the extension is added by the dialog filter.
            if (this.SelectedReportType == ReportType.WorkHourReport)
            {
                return "Work_hour_report_from_" + this.StartDate.ToString("dd_MM_yy") + "_to_" + this.EndDate.ToString("dd_MM_yy");
            }
            else if (this.SelectedReportType == ReportType.AttendanceReport)
            {
                return "Attendance_report_from_" + this.StartDate.ToString("dd_MM_yy") + "_to_" + this.EndDate.ToString("dd_MM_yy");
            }
            else
            {
                return "Report_from_" + this.StartDate.ToString("dd_MM_yy") + "_to_" + this.EndDate.ToString("dd_MM_yy");
            }
        }

        /// <summary>
        /// Report generation on Print Preview.
        /// </summary>
        /// <param name="obj">Object to be printed.</param>
        private void ReportPrintPreview_Click(object obj)
        {
            // Needs the view's Grid and its "ReportGrid" DataGrid; if the grid is found, it opens
            // a modal preview window built from the grid, application name, report title, header
            // lines and report type.
            Grid s = obj as Grid;
            if (s == null)
            {
                return;
            }

            DataGrid dataGrid = s.FindName("ReportGrid") as DataGrid;
            if (dataGrid != null)
            {
                List<string> reportHeaderRows = this.GetHeaderRows();
                string reportName = this.SelectedReportType == ReportType.WorkHourReport ? "Work Hour Report" : "Attendance Report";
                // ShowDialog blocks this handler until the preview window is closed.
                PrintPreview previewWindow = new PrintPreview(dataGrid, NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME, reportName, reportHeaderRows, this.SelectedReportType);
                previewWindow.ShowDialog();
            }
        }
    }
}
