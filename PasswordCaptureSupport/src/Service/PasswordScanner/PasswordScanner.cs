/*
 * Reports exactly one password scanner as a keyboard-style capture source. The service takes the
 * shared settings object once, at construction. Each GetSources call returns a new scanner whose
 * HardwareId is the UID held in those settings.
 */
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace PasswordCaptureSupport.Service.PasswordScanner
{
    public class PasswordScanner : IKeyboardScanner
    {
        public string Name { get { return "PasswordScaneer"; } }

        public string PasswordScannerId { get; set; }
        public string HardwareId
        {
            get { return PasswordScannerId; }
        }

        public BindableBase ViewModel { get; set; }

        public void Dispose()
        {
        }
        public PeripheralType PeripheralType { get; } = PeripheralType.SECRET;
    }

    public class PasswordScannerService : IPasswordScannerService
    {
        private Settings _settings;

        /// <summary>
        /// Resolves the settings through the static ContainerLocator, so the container must already
        /// be set up before this service is constructed.
        /// </summary>
        public PasswordScannerService()
        {
            var service = ContainerLocator.Container.Resolve<INCheckSettings>();
            _settings = service.Settings;
        }

        public IEnumerable<IKeyboardScanner> GetSources()
        {
            List<IKeyboardScanner> sources = new List<IKeyboardScanner>();

            // A null or empty UID means none is stored yet. The first call saves a new GUID in
            // the settings, so later calls and later runs return a scanner with that same ID.
            if (string.IsNullOrEmpty(_settings.PasswordScannerUID))
            {
                string newUid = Guid.NewGuid().ToString();
                _settings.PasswordScannerUID = newUid;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                sources.Add(new PasswordScanner() { PasswordScannerId = newUid });
                return sources;
            }
            sources.Add(new PasswordScanner() { PasswordScannerId = _settings.PasswordScannerUID });
            return sources;
        }

		public void RefreshSources()
		{
		}
	}
}
