/*
 * Bindable view model whose constructor does nothing; its only other member is a static logger.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Util;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Reflection;

namespace Licensing.ViewModels
{
    public class LicenseFailedUserControlViewModel : BindableBase
    {
        public LicenseFailedUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggrigator)
        {

        }
           

        /// <summary>
        /// GetCurrentMethod runs in the static initializer, so DeclaringType is this class and the
        /// logger is keyed to it.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
