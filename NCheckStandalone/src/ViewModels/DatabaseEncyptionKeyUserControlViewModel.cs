/*
 * Holds the password, database path and discard flag entered for a database encryption key, plus a
 * validity flag that bound views can observe.
 */
using System.Reflection;
using NCheck.Core.LoggerUtil;
using Prism.Regions;
using System.Windows.Controls;
using Common.UI;
using Prism.Mvvm;

namespace NCheckStandalone.ViewModels {
    public class DatabaseEncyptionKeyUserControlViewModel : BindableBase {
        public string Pwd { get; set; }
        public bool DiscardUnknownDB { get; set; } = false;
        public string DBPath { get; set; }
        private bool _isdatavalid = false;
        /// <summary>
        /// Unlike the three auto-properties, only this one notifies bindings, through SetProperty,
        /// when its value changes.
        /// </summary>
        public bool IsDataValid {
            get {
                return _isdatavalid;
            }
            set {
                SetProperty(ref _isdatavalid, value);
            }
        }
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
