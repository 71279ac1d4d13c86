/*
 * Drives the licensing window from the command line. Environment.GetCommandLineArgs puts the
 * executable path at index 0, so index 1 picks the mode and index 2 overrides the client
 * application name. A "deactivate" argument switches to a background run that deactivates the
 * licence and exits. Any other run shows the initializing screen, then waits for
 * LicenseStateEvent, whose state and mode decide whether to open the status screen or licence
 * selection, or to shut down.
 */
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Util;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Licensing;
using Licensing.Events;
using ILicensingService = NCheck.Core.Model.ILicensingService;
using NCheck.Core.Resources;

namespace NCheckLicensing.ViewModels;

public class MainWindowViewModel : BindableBase
{
    private string _title;
    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value); }
    }
    private bool _isEnterpriseVersion;
    private IRegionManager _regionManager;
    private IEventAggregator _eventAggregator;
    private string[] commandArgs;
    private bool _isBackGroundCall;
    public bool IsBackGroundCall
    {
        get { return _isBackGroundCall; }
        set { SetProperty(ref _isBackGroundCall, value); }
    }
    private bool _isNotBackGroundCall;
    public bool IsNotBackGroundCall
    {
        get { return _isNotBackGroundCall; }
        set { SetProperty(ref _isNotBackGroundCall, value); }
    }
    public ICommand LoadedCommand { get; set; }
    public MainWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
    {
        Title = string.Format(Resource.NCheckLicensing_Str, Resource.ProductNameShort_Str);

        _isEnterpriseVersion = false;
        _regionManager = regionManager;
        _eventAggregator = eventAggregator;
        commandArgs = Environment.GetCommandLineArgs();
        string applicationName = NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME;
        // Length > 2 guards the read of index 2; with fewer arguments the configured application
        // name is kept.
        if (commandArgs != null && commandArgs.Length > 2)
            applicationName = commandArgs[2];
        // Registers the client identity, this assembly's name plus the chosen application name,
        // for other services to resolve.
        ContainerLocator.Current.RegisterInstance(new NCheck.Core.Model.ClientInfo(typeof(MainWindowViewModel).Assembly.GetName(), applicationName));
        // UIThread delivery lets the handler call region navigation and Shutdown even when the
        // event is published from another thread.
        _eventAggregator.GetEvent<LicenseStateEvent>().Subscribe(LicenseState, ThreadOption.UIThread);
        LoadedCommand = new DelegateCommand(async () => await Loaded());

        // Matching ignores case and position, so "Deactivate" as any argument counts, while the
        // mode checks in LicenseState compare case-sensitively.
        var deactivate = Array.FindAll(Environment.GetCommandLineArgs(), x => x.Equals("deactivate", StringComparison.InvariantCultureIgnoreCase));
        if (deactivate != null && deactivate.Count() > 0)
        {
            IsBackGroundCall = true;
            IsNotBackGroundCall = false;
        }
        else
        {
            IsBackGroundCall = false;
            IsNotBackGroundCall = true;
        }
    }

    private async Task Loaded()
    {
        if (IsBackGroundCall)
        {
            var licensingService = ContainerLocator.Container.Resolve<ILicensingService>();

            var errMessage = string.Empty;

            var start = DateTime.Now;
            // Deactivation runs off the UI thread, and errMessage is filled through the out
            // parameter; an empty message afterwards counts as success.
            await Task.Run(() => licensingService.Deactivate(NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME, out errMessage));

            var elapsedTime = DateTime.Now - start;
            // Pads the run to at least five seconds: a deactivation taking 2 s is followed by a 3
            // s delay, and one taking 7 s by none.
            var minTime = TimeSpan.FromSeconds(5);
            if (elapsedTime < minTime)
                await Task.Delay(minTime - elapsedTime);

            // Exit code is 0 when no error message came back, otherwise -1.
            Shutdown((string.IsNullOrEmpty(errMessage)) ? 0 : - 1);
        }
        else
        {
            _regionManager.RequestNavigate("ContentRegion", "InitializingUserControl");
        }
    }
    // The only call into WPF's Application, kept apart so that the routing below runs where WPF does not.
    private static void Shutdown(int exitCode = 0) => Application.Current.Shutdown(exitCode);

    private void LicenseState(LicensingState state)
    {
        switch (state)
        {
            case LicensingState.OBTAIN_FAILED:
                Shutdown();
                break;
            case LicensingState.Active:
                // Active with mode "check" shows the status screen; any other or missing mode goes
                // to licence selection.
                if (commandArgs != null && commandArgs.Length > 1 && commandArgs[1] != null && commandArgs[1].Equals("check"))
                {
                    _regionManager.RequestNavigate("ContentRegion", "CheckLicenseStatusUserControl");
                }
                else
                {
                    NavigationParameters parameters = new NavigationParameters();
                    // Always passed as the string "False", since _isEnterpriseVersion is only set
                    // in the constructor.
                    parameters.Add("isEnterpriseVersion", _isEnterpriseVersion.ToString());
                    _regionManager.RequestNavigate("ContentRegion", "SelectLicenseUserControl", parameters);
                }
                break;
            case LicensingState.Trial:
                // Trial goes to licence selection only when a mode is given and it is not
                // "checkonly"; with no mode argument, or with "checkonly", the app exits with code
                // 0.
                if (commandArgs != null && commandArgs.Length > 1 && commandArgs[1] != null && !commandArgs[1].Equals("checkonly"))
                {
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("isEnterpriseVersion", _isEnterpriseVersion.ToString());
                    _regionManager.RequestNavigate("ContentRegion", "SelectLicenseUserControl", parameters);
                }
                else
                { 
                    Shutdown();
                }
                break;
            default:
                break;
        }
    }

}
