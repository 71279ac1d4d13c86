/*
 * Implements ILicensingService as a free, non-trial license that is always obtained successfully
 * and returns null for any parameter. Activation, deactivation and MaxActivation throw
 * NotSupportedException, so callers must not reach them; CheckNDeactivate completes with a fixed
 * message instead. IsLicenseEnabled is a plain flag that no other member reads.
 */
using System;
using System.Threading.Tasks;
using NCheck.Core.Model;

namespace LiteLicensing.Service
{
    public class NCheckLiteLicensingService : ILicensingService
    {
        public bool IsLicenseEnabled { get; set; }

        public bool IsObtainFailed => false;

        public int MaxActivation => throw new NotSupportedException();

        public void ActivateLicense(string LicenseText, LicenseActivatioMode activationFrom, out string errorMessage, bool isServerAssigned)
        {
            throw new NotSupportedException();
        }

        public async Task<string> CheckNDeactivate()
        {
            // The one-millisecond delay gives the method a real await; the result is always this
            // fixed text.
            await Task.Delay(1);
            return "Activation is not supported";
        }

        public void Deactivate(string appName, out string errorMessage)
        {
            throw new NotSupportedException();
        }

        public object GetParameter(string paramName)
        {
            return null; 
        }

        public bool IsFree()
        {
            return true;
        }

        public bool IsTrial()
        {
            return false;
        }

        public bool ObtainClientLicense(string appName = "NCheck", bool isTrial = false)
        {
            return true;
        }
    }
}
