/*
 * Builds a plain-text diagnostics report on a worker thread and offers commands to refresh it,
 * save it as a .txt file and navigate back. The report lists the license type, the installation
 * folder, the public IP, the operating system, the .lic files in the installation and Activation
 * folders, the .NET versions and the log folder. IsBusy gates both Refresh and Save, and Save also
 * needs a non-empty report. Navigating to the view starts a refresh only when there is no report
 * yet.
 */
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using URLUtils = NCheck.Core.Util.URLUtils;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Licensing.ViewModels
{
    public class DiagnosticsUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IRegionManager _regionManager;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Built up by repeated appends, and each append raises PropertyChanged from the worker
        /// thread.
        /// </summary>
        private string _diagnosticText;
        public string DiagnosticText
        {
            get { return _diagnosticText; }
            set { SetProperty(ref _diagnosticText, value); }
        }

        public ICommand BackCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand RefreshCommand { get; set; }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        /// <summary>
        /// HasError and ErrorMessage are set only by SaveDiagnostics and are reset at the start of
        /// each save.
        /// </summary>
        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private ILicensingService _licensingService;
        /// <summary>
        /// ObservesProperty makes each command re-query its CanExecute whenever DiagnosticText or
        /// IsBusy changes.
        /// </summary>
        public DiagnosticsUserControlViewModel(IRegionManager regionManager)
        {
            Log.Info("DiagnosticsUserControlViewModel");
            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();
            BackCommand = new DelegateCommand(NavigateBack);
            SaveCommand = new DelegateCommand(SaveDiagnostics, CanSaveDiagnostics).ObservesProperty(() => DiagnosticText).ObservesProperty(() => IsBusy);
            RefreshCommand = new DelegateCommand(RefreshDiagnosticsAsync, CanRefreshDiagnostics).ObservesProperty(() => IsBusy);
        }

        /// <summary>
        /// IsBusy is set before the worker starts so the commands disable at once;
        /// RefreshDiagnosticsImpl clears it in its finally block.
        /// </summary>
        private async void RefreshDiagnosticsAsync()
        {
            if (IsBusy) return;
            IsBusy = true;
            await Task.Run(() => RefreshDiagnosticsImpl());
        }

        private bool CanRefreshDiagnostics()
        {
            return !IsBusy;
        }

        private void RefreshDiagnosticsImpl()
        {
            try
            {
                IsBusy = true;
                // The text is emptied first, so a refresh replaces the old report instead of
                // appending to it.
                DiagnosticText = string.Empty;

                if (_licensingService.IsFree())
                {
                    DiagnosticText += "#License: Free" + Environment.NewLine;
                }
                else
                {
                    DiagnosticText += "#License: Commercial" + Environment.NewLine;
                }

                DiagnosticText += "#Installation directory : " + AppDomain.CurrentDomain.BaseDirectory + Environment.NewLine;
                // GetPublicIp makes a blocking web request on this worker thread.
                DiagnosticText += "#IP address : " + GetPublicIp() + Environment.NewLine;

                try
                {
                    DiagnosticText += "#Operating system : " + DiagnosticUtil.GetOperatingSystemInfo() + Environment.NewLine;
                }
                catch (Exception e)
                {
                    DiagnosticText += "#Operating system : Failed to detect" + Environment.NewLine;
                    Log.Error(e);
                }

                DiagnosticText += "#License files : " + "\n";
                try
                {
                    // Only the top folder is searched. A missing folder or an access error is
                    // reported with the same text as finding no files.
                    var licFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.lic");
                    if (licFiles != null && licFiles.Length > 0)
                    {
                        foreach (var l in licFiles)
                        {
                            DiagnosticText += l + Environment.NewLine;
                        }
                    }
                    else
                    {
                        DiagnosticText += "Unable to detect inside installatin folder" + Environment.NewLine;
                    }
                }
                catch (Exception)
                {
                    DiagnosticText += "Unable to detect inside installatin folder" + Environment.NewLine;
                }
                try
                {
                    // A missing Activation folder throws, and the catch turns that into the
                    // "unable to detect" line.
                    var licFiles = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation"), "*.lic");
                    if (licFiles != null && licFiles.Length > 0)
                    {
                        foreach (var l in licFiles)
                        {
                            DiagnosticText += l + Environment.NewLine;
                        }
                    }
                    else
                    {
                        DiagnosticText += "Unable to detect inside activation directory" + Environment.NewLine;
                    }
                }
                catch (Exception)
                {
                    DiagnosticText += "Unable to detect inside activation directory" + Environment.NewLine;
                }

                DiagnosticText += "#.Net frameworks : " + "\n";
                var netValue = DiagnosticUtil.GetNetVersionFromRegistry().ToString();
                // An empty result is shown as "Not Detected" rather than as a blank line.
                if (string.IsNullOrEmpty(netValue))
                {
                    netValue = "Not Detected";
                }
                DiagnosticText += netValue + Environment.NewLine;

                // The log folder is CommonApplicationData combined with APPLICATION_NAME, and it
                // is listed only if it exists.
                var logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                if (string.Compare(_clientInfo.Application,
                       URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.COMMAND_CENTER)) == 0)
                {
                    logPath = Path.Combine(logPath, URLUtils.ApplicationConfig.APPLICATION_NAME);
                }
                else
                {
                    logPath = Path.Combine(logPath, URLUtils.ApplicationConfig.APPLICATION_NAME);
                }
                if (Directory.Exists(logPath))
                {
                    DiagnosticText += "#Log file :" + logPath + "\n";
                }
                else
                {
                    DiagnosticText += "#Log file not fond \n";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // If the report was already partly built, it is kept; only an empty report is
                // replaced with the exception text.
                if (string.IsNullOrEmpty(DiagnosticText))
                {
                    DiagnosticText = ex.ToString();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private string GetPublicIp()
        {
            try
            {
                var client = new WebClient();
                var value = client.DownloadString("http://checkip.dyndns.org/");
                value = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}").Matches(value)[0].ToString();
                return value;
            }
            catch (Exception)
            {
                return "Failed to detect public ip address";
            }
        }

        /// <summary>
        /// Saving is allowed only after a finished refresh has produced some text.
        /// </summary>
        private bool CanSaveDiagnostics()
        {
            return !IsBusy && !string.IsNullOrEmpty(DiagnosticText);
        }

        /// <summary>
        /// Runs on the UI thread through the command, because it opens a modal dialog. ShowDialog
        /// returns true only when the user confirms, so cancelling writes nothing.
        /// </summary>
        private void SaveDiagnostics()
        {
            Log.Info("Start saving Diagnostics");
            try
            {
                HasError = false;
                ErrorMessage = string.Empty;

                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "Text files|*.txt";
                if (sfd.ShowDialog().Value)
                {
                    string fileName = sfd.FileName;
                    // A name without the extension gets one; for example, "report" becomes
                    // "report.txt".
                    if (!fileName.EndsWith(".txt"))
                    {
                        fileName += ".txt";
                    }
                    File.WriteAllText(fileName, DiagnosticText);

                    try
                    {
                        // Opens Explorer with the saved file selected. Errors here are ignored
                        // because the file has already been written.
                        string argument = "/select, \"" + fileName + "\"";
                        Process.Start("explorer.exe", argument);
                    }
                    catch (Exception) { }
                }
            }
            catch (PathTooLongException ex)
            {
                HasError = true;
                ErrorMessage = "Failed to save the file. File path too long. Try a shorter file path";
                Log.Error(ex);
            }
            catch (UnauthorizedAccessException e)
            {
                HasError = true;
                ErrorMessage = "Failed to save the file. Access denied to selected path.";
                Log.Error(e);
            }
            catch (Exception e)
            {
                HasError = true;
                ErrorMessage = "Failed to save the file. Try a different location";
                Log.Error(e);
            }
            Log.Info("Finished saving Diagnostics");
        }

        /// <summary>
        /// Steps back in the navigation journal of the ContentRegion region, on the UI thread.
        /// </summary>
        private void NavigateBack()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this._regionManager.Regions["ContentRegion"].NavigationService.Journal.GoBack();
            });
        }

        /// <summary>
        /// Coming back to the view keeps the earlier report; only an empty, idle view starts a new
        /// refresh.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (string.IsNullOrEmpty(DiagnosticText) && !IsBusy)
            {
                IsBusy = true;
                Task.Run(() => RefreshDiagnosticsImpl());
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
    }
}
