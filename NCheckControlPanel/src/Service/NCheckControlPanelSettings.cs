/*
 * Builds an NCheckSettings for the given app name and exposes its Settings through the
 * INCheckSettings contract.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;

namespace NCheckControlPanel.Service
{
    public class NCheckControlPanelSettings : INCheckSettings
    {
        #region Properties

        public Settings Settings { get; set; }

        #endregion Properties

        public NCheckControlPanelSettings(string appName)
        {
            // Only the Settings value is kept; the NCheckSettings instance itself is not stored.
            Settings = new NCheckSettings(appName).Settings;
        }
    }
}
