/*
 * Drives the license check screen. On navigation it subscribes to CheckLicenseStatusEvent and runs
 * CheckLicenseImpl on a worker thread. CheckLicenseImpl reads the stored LicenseConfig, turns a
 * NONE mode into TRIAL, and calls UpdateCloudLicense to compare the stored license with one from
 * the remote service or the local settings. If that step changed the license mode, the application
 * restarts itself; otherwise the result of ObtainClientLicense is published as LicenseStateEvent.
 * An OBTAIN_FAILED state arriving on CheckLicenseStatusEvent starts another check through the same
 * path as the command. IsBusy is shared by the command's CanExecute and the reentry guard.
 */
using Licensing.Events;
using Licensing.Util;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using URLUtils = NCheck.Core.Util.URLUtils;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Licensing.ViewModels
{
    public class CheckLicenseStatusUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Status text for the view; it holds the validating message while checking and the
        /// restarting message before a restart. It is assigned from the worker thread through
        /// SetProperty.
        /// </summary>
        private string _initialText;

        public string InitialText
        {
            get { return _initialText; }
            set { SetProperty(ref _initialText, value); }
        }

        /// <summary>
        /// Set true at the start of CheckLicenseImpl and back to false in its finally block, so the
        /// command is disabled for the duration of a check.
        /// </summary>
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public ICommand CheckLicenseCommand { get; set; }
        private ILicensingService _licensingService;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggrigator;
        private ClientInfo _clientInfo;

        /// <summary>
        /// ClientInfo and ILicensingService come from the static ContainerLocator rather than the
        /// constructor. ObservesProperty makes the command re-query CanCheckLicense whenever IsBusy
        /// changes.
        /// </summary>
        public CheckLicenseStatusUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggrigator)
        {
            Log.Info("CheckLicenseStatusUserControlViewModel");
            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggrigator = eventAggrigator;
            _clientInfo = container.Resolve<ClientInfo>();
            _licensingService = container.Resolve<ILicensingService>();
            CheckLicenseCommand = new DelegateCommand(CheckLicenseAsync, CanCheckLicense).ObservesProperty(() => IsBusy);
        }


        private bool CanCheckLicense()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Shared by the command and the OBTAIN_FAILED handler. The lambda discards the Task
        /// returned by CheckLicenseImpl, so this await ends when that method reaches its first
        /// pending await, not when the whole check is done.
        /// </summary>
        private async void CheckLicenseAsync()
        {
            if (IsBusy) return;
            await Task.Run(() => { CheckLicenseImpl(); });
        }

        /// <summary>
        /// Result reporting happens in the finally block, so an exception anywhere in the try still
        /// yields a published state or a restart.
        /// </summary>
        private async Task CheckLicenseImpl()
        {
            Log.Info("Start Check License");
            bool isLicenseObtained = false;
            bool isCloudActivationChanged = false;
            LicenseConfig licenseConfig = null;
            try
            {
                IsBusy = true;

                // In a free build the whole check is skipped; isLicenseObtained stays false, so
                // the finally block publishes OBTAIN_FAILED.
                if (!_licensingService.IsFree())
                {
                    InitialText = Resource.ValidatingLicense_Str;

                    licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);

                    // Cleared before any activation work. Nothing in this class sets it back to
                    // true.
                    _licensingService.IsLicenseEnabled = false;

                    var netlicensingConfigLicense = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

                    // A config that has never been activated is persisted as TRIAL, so the later
                    // ObtainClientLicense call runs in trial mode. A save failure is shown to the
                    // user, and the check goes on.
                    if (licenseConfig.LicenseMode == LicenseActivatioMode.NONE)
                    {
                        try
                        {
                            licenseConfig.LicenseMode = LicenseActivatioMode.TRIAL;
                            licenseConfig.SaveConfig(_clientInfo.Application);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                            MessageBox.Show(e.Message);
                        }
                    }
                    Log.Info("Updating cloud license");
                    // True only when UpdateCloudLicense activated or deactivated a license, which
                    // calls for a restart instead of obtaining a client license now.
                    isCloudActivationChanged = await UpdateCloudLicense();
                    if (!isCloudActivationChanged)
                    {
                        // Read again because UpdateCloudLicense may have rewritten the config on
                        // disk. The second argument is true only in TRIAL mode.
                        licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
                        if (licenseConfig.LicenseMode != LicenseActivatioMode.NONE)
                        {
                            isLicenseObtained = _licensingService.ObtainClientLicense(_clientInfo.Application, licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Exactly one outcome is produced: either a LicenseStateEvent is published or the
                // application is restarted.
                if (!isCloudActivationChanged)
                {
                    if (isLicenseObtained)
                    {
                        _eventAggrigator.GetEvent<LicenseStateEvent>().Publish(LicensingState.OBTAINED);
                    }
                    else
                    {
                        _eventAggrigator.GetEvent<LicenseStateEvent>().Publish(LicensingState.OBTAIN_FAILED);
                    }
                }
                else
                {
                    // The delay gives the config change time to settle before the process is
                    // replaced.
                    InitialText = Resource.Restarting_Str;
                    //Wait for updating LicenseMode
                    await Task.Delay(2000);

                    // Shutdown must run on the UI thread, and this code is on a worker thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            ProcessStartInfo Info = new ProcessStartInfo();
                            // cmd waits five seconds using choice with a default answer of Y, then
                            // START launches the application assembly's path with an empty window
                            // title. The pause lets the current process exit first.
                            Info.Arguments = "/C choice /C Y /N /D Y /T 5 & START " + "\"\" \"" + System.Windows.Application.ResourceAssembly.Location + "\"";
                            Info.WindowStyle = ProcessWindowStyle.Hidden;
                            Info.CreateNoWindow = true;
                            Info.FileName = "cmd.exe";
                            Process.Start(Info);
                            System.Windows.Application.Current.Shutdown();
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                        }

                    });
                }

                // Reached in the restart branch too, after Shutdown has been requested.
                IsBusy = false;
            }
            Log.Info("Finished Check License");

        }

        /// <summary>
        /// Returns the license file text, or null when the file does not exist or cannot be read.
        /// </summary>
        private string ReadLicenseText()
        {
            var licenseFilePath = LicenseUtil.GetLicenseFilePath(URLUtils.ApplicationConfig.APPLICATION_NAME, null);

            try
            {
                if (File.Exists(licenseFilePath))
                {
                    return File.ReadAllText(licenseFilePath);
                }
            }
            catch (Exception)
            {
                Log.Error("License is not found in " + licenseFilePath);
            }

            return null;
        }


        /// <summary>
        /// Returns true only when it changed the license mode: an expired matching license was
        /// deactivated back to TRIAL, or a server license was activated into LICENSE. It returns
        /// false in every other case, including after a logged exception.
        /// </summary>
        private async Task<bool> UpdateCloudLicense()
        {
            Log.Info("Update cloud license");
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            var licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);

            // The client-activated license bytes are used only in LICENSE mode; otherwise null is
            // sent.
            var licClient = licenseConfig.LicenseMode == LicenseActivatioMode.LICENSE ? licenseConfig.License : null;
            var lstatus = licenseConfig.LicenseStatusLogs;

            try
            {
                // A client-activated license with no license file and no Version parameter is
                // recorded as expired. The status log holds the MD5 of the license bytes as
                // lowercase hex; for example, a 16-byte hash formatted as "AB-12-..." becomes
                // "ab12..." with 32 characters. Cloud licensing is then switched off and the
                // config is saved.
                if (licenseConfig.LicenseMode == LicenseActivatioMode.LICENSE && licClient != null && licenseConfig.File == null)
                {
                    var version = licenseConfig.Parameters?.FirstOrDefault(x => x.Name.Equals("Version"))?.Value;
                    if (version == null)
                    {
                        var licenseCode = licClient == null ? null : BitConverter
                                    .ToString(new System.Security.Cryptography.MD5CryptoServiceProvider()
                                    .ComputeHash(licClient))
                                    .Replace("-", "").ToLower();
                        licenseConfig.LicenseStatusLogs.Add(new LicenseStatusLog()
                        {
                            Status = LicenseStatus.Expired,
                            StatusTime = DateTime.UtcNow,
                            LicenseCode = licenseCode
                        });
                        licenseConfig.CloudLicense = false;
                        licenseConfig.SaveConfig(URLUtils.ApplicationConfig.APPLICATION_NAME);
                        licenseConfig.SetParameter("Version", "6.0");
                    }
                }

                var cloudActivationService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                // This setting chooses the license source: the remote service, or
                // OfflineNewServerLicense from the registration settings.
                var isLocalLicence = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.IsLocalLicense);
                LicenseContent activatedLicense = null;
                if (!isLocalLicence)
                {
                    // Pending status logs are sent only when there is at least one; otherwise the
                    // field is null.
                    var response = cloudActivationService.UpdateLicense(new LicenseView()
                    {
                        requestLicense = true,
                        License = new LicenseContent() { File = licenseConfig.File, ClientActivatedLicense = licClient },
                        LicenseStatus = lstatus != null && lstatus.Count > 0 ? lstatus : null
                    });
                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // The logs are cleared and saved only after a successful response, so each
                        // one is uploaded until the server accepts it.
                        if (lstatus != null && lstatus.Count > 0)
                        {
                            Log.Info("License logs uploaded to server: " + lstatus.Count);
                            licenseConfig.LicenseStatusLogs.Clear();
                            licenseConfig.SaveConfig(URLUtils.ApplicationConfig.APPLICATION_NAME);
                        }
                        if (response.ReturnValue?.License != null)
                        {
                            activatedLicense = response.ReturnValue.License;
                        }
                    }
                    else
                    {
                        // On failure activatedLicense stays null, so the comparison below finds no
                        // match.
                        Log.Error($"Remote license request failed with status:{response?.StatusCode} License:{response?.ReturnValue?.License?.File}");
                    }
                }
                else
                {
                    //Local license activation
                    var license = settings.RegistrationInfo.OfflineNewServerLicense;
                    if (license != null)
                    {
                        activatedLicense = license;
                    }
                }


                // True when the received license is byte-for-byte equal to the stored one,
                // compared by license file or by client-activated license. For example, the same
                // file bytes on both sides give true, while a new server file against an older
                // stored file gives false.
                bool isLicenseUpdated = (licenseConfig.File != null && activatedLicense?.File != null && activatedLicense.File.SequenceEqual(licenseConfig.File)) || (licenseConfig.License != null && activatedLicense?.ClientActivatedLicense != null && activatedLicense.ClientActivatedLicense.SequenceEqual(licenseConfig.License));
                bool isLicenseEnabled = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.LICENSE_ENABLED);
                if (isLicenseUpdated)
                {
                    // A matching license whose ExpiredAt is in the past is deactivated. The config
                    // is reread because CheckNDeactivate rewrites it, and TRIAL mode afterwards
                    // counts as a change.
                    if (activatedLicense?.ExpiredAt != null && activatedLicense.ExpiredAt < DateTime.Now)
                    {
                        Log.Info($"Server license enabled {isLicenseEnabled}. Expiry time: {activatedLicense?.ExpiredAt}");
                        var response = await _licensingService.CheckNDeactivate();
                        licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
                        if (licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL)
                        {
                            Log.Info("Client license is deactivated \n" + response);
                            return true;
                        }
                        else
                        {
                            Log.Info("Server license is not dectivated\n" + response);
                        }
                    }
                }
                else
                {
                    // A non-matching server license is activated only when licensing is enabled,
                    // the client is in TRIAL, a license file was received, and the file has no
                    // expiry or expires in the future. The file bytes are decoded as ASCII text
                    // for ActivateLicense.
                    licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
                    if (isLicenseEnabled
                        && licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL
                        && activatedLicense?.File != null
                        && (activatedLicense == null || activatedLicense.ExpiredAt == null || activatedLicense.ExpiredAt > DateTime.Now))
                    {
                        string error = string.Empty;
                        _licensingService.ActivateLicense(Encoding.ASCII.GetString(activatedLicense?.File), LicenseActivatioMode.LICENSE, out error, true);
                        licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
                        // Success is judged by the mode written to the config, not by the error
                        // string returned in the out parameter.
                        if (licenseConfig.LicenseMode == LicenseActivatioMode.LICENSE)
                        {
                            Log.Info("Server license is activated\n" + error + " ");
                            return true;
                        }
                        else
                        {
                            Log.Info("Server license activation failed\n" + error);
                        }
                    }
                    else if (isLicenseEnabled && licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL)
                    {
                        Log.Info(
                            $"Cannot activate license, License is empty : {activatedLicense?.File != null} , License Mode: {licenseConfig.LicenseMode}, Server license Expiry {activatedLicense?.ExpiredAt}");
                    }
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            Log.Info("Finished updating cloud license");
            return false;
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Uses the token saved in OnNavigatedTo, so every navigation adds exactly one
            // subscription and removes it again.
            _eventAggrigator.GetEvent<CheckLicenseStatusEvent>().Unsubscribe(subscriptionToken);
        }

        Prism.Events.SubscriptionToken subscriptionToken;
        /// <summary>
        /// The Task.Run result is not awaited, so this catch sees only failures to start the task,
        /// not errors inside the check.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            subscriptionToken = _eventAggrigator.GetEvent<CheckLicenseStatusEvent>().Subscribe(new Action<LicensingState>(UpdateOnCheckLicenseStatusEventChanged));
            try
            {
                Task.Run(() => { CheckLicenseImpl(); });
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Only OBTAIN_FAILED triggers a retry, and the retry goes through CheckLicenseAsync, so it
        /// is ignored while a check is running.
        /// </summary>
        private void UpdateOnCheckLicenseStatusEventChanged(LicensingState state)
        {
            if (state == LicensingState.OBTAIN_FAILED)
            {
                CheckLicenseAsync();
            }
        }
    }
}
