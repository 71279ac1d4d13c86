using System.Threading.Tasks;

namespace NCheck.Core.Model
{
    public interface ILicensingService
    {
        bool IsFree();
        bool IsTrial();
        bool ObtainClientLicense(string appName= "NCheck", bool isTrial= false);

        /// <summary>
        /// Licensing may or not be enabled. Client device must be licensed when this is true.
        /// </summary>
        bool IsLicenseEnabled { get; set; }
        bool IsObtainFailed { get; }

        int MaxActivation { get; }

        Task<string> CheckNDeactivate();

        void Deactivate(string appName, out string errorMessage);

        void ActivateLicense(string LicenseText, LicenseActivatioMode activationFrom, out string errorMessage, bool isServerAssigned = false);
    }


}
