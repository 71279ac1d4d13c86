/*
 * Exposes one download command to the view; running it passes a fixed web address to Process.Start
 * so the system opens the download page, and any exception is written to the class logger instead
 * of reaching the UI.
 */
using NCheck.Core.LoggerUtil;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class UpgradeUserControlViewModel : BindableBase
    {
        private static readonly ILogger Logger = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public ICommand DownloadCommand { get; set; }

        public UpgradeUserControlViewModel()
        {
            DownloadCommand = new DelegateCommand(ExecuteDownload);
        }

        private void ExecuteDownload()
        {
            try
            {
                Process.Start("https://www.product.example/downloads/#standard");
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
