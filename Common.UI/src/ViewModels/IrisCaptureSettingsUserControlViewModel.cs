/*
 * A view model for iris capture settings, built around one scanner passed into its constructor.
 * The constructor reads the application settings from the Prism container and copies the scanner's
 * current position. SupportedPositions turns the scanner's position codes into localized labels,
 * and CanChangePosition is derived from it. The navigation hooks do nothing.
 */
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Iris;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Common.UI.ViewModels
{
    public class IrisCaptureSettingsUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Settings _settings;

        public IIrisScanner CurrentScanner { get; set; }
        public string CapturePosition { get; set; }
        /// <summary>
        /// A new dictionary is built on every read, keyed by position code with the localized label
        /// as value. Codes other than Left, Right, Both and Unknown are dropped. A repeated code
        /// makes Add throw, and a null CurrentScanner throws.
        /// </summary>
        public Dictionary<string, string> SupportedPositions
        {
            get
            {
                Dictionary<string,string> result = new Dictionary<string, string>();
                foreach(string position in CurrentScanner.SupportedPositions)
                {
                    if("Left".Equals(position))
                    { 
                        result.Add(position, Resource.IrisPositionLeft_str);
                    }
                    if ("Right".Equals(position))
                    {
                        result.Add(position, Resource.IrisPositionRight_str);
                    }
                    if ("Both".Equals(position))
                    {
                        result.Add(position, Resource.IrisPositionBoth_str);
                    }
                    if ("Unknown".Equals(position))
                    {
                        result.Add(position, Resource.IrisPositionUnknown_str);
                    }
                }
                return result;
            }
        }
        public bool CanChangePosition
        {
            // For example, {"Left","Right"} gives 2 entries, so this is true, while {"Both"} gives
            // false.
            get { return SupportedPositions.Count > 1; }
        }

        public IrisCaptureSettingsUserControlViewModel(IIrisScanner currentScanner)
        {
            // Failures are logged and swallowed. If Resolve throws, CurrentScanner stays null, and
            // later reads of SupportedPositions throw.
            try
            {
                var container = ContainerLocator.Container;
                _settings = container.Resolve<INCheckSettings>().Settings;
                
                CurrentScanner = currentScanner;
                
                // Plain auto-property, so later changes raise no PropertyChanged.
                CapturePosition = currentScanner.CurrentPosition;

                
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for every navigation request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
