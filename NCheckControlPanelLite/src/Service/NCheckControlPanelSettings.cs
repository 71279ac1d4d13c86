/*
 * Loads the shared settings stored under the application name, then turns multi-face off. It sets
 * the duplicate-event timeout to zero only when registration info is present.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace NCheckControlPanelLite.Service
{
    public class NCheckControlPanelSettings : INCheckSettings
    {
        public Settings Settings { get; set; }

        public NCheckControlPanelSettings()
        {
            Settings = new NCheckSettings(ApplicationConfig.APPLICATION_NAME).Settings;
            Settings.IsMultifaceEnabled = false;
            if (Settings.RegistrationInfo != null)
                Settings.RegistrationInfo.DuplicateEventTimeout = 0;
        }
    }
}
