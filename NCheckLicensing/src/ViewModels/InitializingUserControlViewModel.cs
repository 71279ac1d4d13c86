/*
 * Reports the licence state as soon as its view is navigated to. It asks the licensing service
 * whether the product is in trial and publishes Trial or Active on LicenseStateEvent, which the
 * main window view model handles to choose the next screen. It also holds the busy flag and the
 * status text shown meanwhile.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System.Reflection;
using Licensing.Events;

namespace NCheckLicensing.ViewModels;

public class InitializingUserControlViewModel : BindableBase, INavigationAware
{
    private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    IEventAggregator _eventAggregator;
    private readonly ILicensingService _licensingService;

    private bool _isBusy;
    public bool IsBusy
    {
        get { return _isBusy; }
        set { SetProperty(ref _isBusy, value); }
    }
    private string? _statusMsg;
    public string? StatusMsg
    {
        get { return _statusMsg; }
        set { SetProperty(ref _statusMsg, value); }
    }

    public InitializingUserControlViewModel(IEventAggregator eventAggregator)
    {
        logger.Info("Starting Application");
        StatusMsg = NCheck.Core.Resources.Resource.Initializing_Str;
        _eventAggregator = eventAggregator;
        // Taken from the global container rather than injected, so an ILicensingService has to be
        // registered before this view model is built.
        _licensingService = ContainerLocator.Container.Resolve<ILicensingService>();
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        _eventAggregator.GetEvent<LicenseStateEvent>().Publish(_licensingService.IsTrial() ? LicensingState.Trial : LicensingState.Active);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets Prism reuse this instance on later navigations to the same view.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

}
