/*
 * Supplies exactly one user-ID scanner per call, identified by a GUID kept in the shared settings;
 * the first call that finds no stored GUID creates one and stores it, and later calls reuse it.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using Prism.Ioc;
using System;
using System.Collections.Generic;

namespace UserIdCaptureSupport.Service.UserIdScanner
{
    public class UserIdScannerService : IUserIdScannerService
    {
        private Settings _settings;

        public UserIdScannerService()
        {
            // Settings are resolved only once, at construction, so ContainerLocator must already
            // hold a container with INCheckSettings registered before this service is created.
            _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
        }

        public IEnumerable<IKeyboardScanner> GetSources()
        {
            var scanners = new List<IKeyboardScanner>();

            if (string.IsNullOrEmpty(_settings.UserIdScannerUID))
            {
                var scannerUID = Guid.NewGuid().ToString();
                _settings.UserIdScannerUID = scannerUID;
                // Assigns the settings back through the resolved service so that later calls, here
                // or elsewhere, see the new UID.
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                scanners.Add(new UserIdScanner { UserIdScannerId = scannerUID });

                return scanners;
            }

            scanners.Add(new UserIdScanner { UserIdScannerId = _settings.UserIdScannerUID });

            return scanners;

        }

        public void RefreshSources()
        {
        }
    }
}
