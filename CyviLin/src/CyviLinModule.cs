/*
 * Prism module for this interface assembly. Its constructor stores the injected region manager and
 * event aggregator; RegisterTypes registers the views the screens navigate to, and OnInitialized does nothing.
 */
using System.Runtime.CompilerServices;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckStandalone;
using CyviLin.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace CyviLin;

public class CyviLinModule : IModule
{
	private IRegionManager _regionManager;

	private IEventAggregator _eventAggregator;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public CyviLinModule(IRegionManager regionManager, IEventAggregator eventAggregator)
	{
		_regionManager = regionManager;
		_eventAggregator = eventAggregator;
	}

	/// <summary>
	/// Prism calls RegisterTypes before OnInitialized, so every type registered here can already be
	/// resolved by the time OnInitialized runs.
	/// </summary>
	public void RegisterTypes(IContainerRegistry containerRegistry)
	{
		// Register without a singleton call makes the registration transient, so each resolve of
		// INCheckStanaloneService creates a new NCheckStandaloneService.
		containerRegistry.Register<INCheckStanaloneService, NCheckStandaloneService>();
		// RegisterForNavigation with no name uses the type name as the navigation key. Region
		// navigation requests must therefore use strings such as "ResultsControl", and renaming
		// any of these view classes changes its key.
		containerRegistry.RegisterForNavigation<ResultsControl>();
		containerRegistry.RegisterForNavigation<PausedUserControl>();
		containerRegistry.RegisterForNavigation<MultifaceRecordUsersManupilationUserControl>();
		containerRegistry.RegisterForNavigation<MutlifaceResultsUserControl>();
		containerRegistry.RegisterForNavigation<InitializingUserControl>();
		containerRegistry.RegisterForNavigation<LoginUserControl>();
		containerRegistry.RegisterForNavigation<ConnectionWaitingUserControl>();
		containerRegistry.RegisterForNavigation<TryDataSynchronizeUserControl>();
		containerRegistry.RegisterForNavigation<WaitingForControlPanelWindow>();
		containerRegistry.RegisterForNavigation<MultifaceManupilationUserControl>();
		containerRegistry.RegisterForNavigation<StatusBarUserControl>();
		containerRegistry.RegisterForNavigation<PeripheralUserControl>();
		containerRegistry.RegisterForNavigation<PeripheralGroupUserControl>();
		containerRegistry.RegisterForNavigation<ResultView>();
	}

	/// <summary>
	/// The method body is empty, so nothing is navigated into a region when the module starts.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void OnInitialized(IContainerProvider containerProvider)
	{
	}
}
