// Stand-in for the biometric SDK's licensing namespace. No licence can be had here: every call
// that would add, obtain, look up, activate or deactivate a licence refuses (Obtain returns false,
// GetObtainedLicenseInfoForComponent returns null, the others throw), so the program's own licence
// checks stay in force. Only the manager's plain settings are kept.
using System;

namespace Neurotec.Licensing
{
    public enum NLicenseInfoType
    {
        UNLICENSE = 0,
        SERIAL_NUMBER,
        MIXED_SERIAL_NUMBER,
        SERIAL_LOCK,
        TEMPORARY,
        TRIAL,
        EVALUATION,
        NODE,
        FLOATINGADDITIONAL,
        // The name one caller (LicensingServiceExt) uses for a serial number licence.
        SerialNumber = SERIAL_NUMBER,
    }

    public sealed class NLicenseInfo
    {
        private readonly string[] _licenses;

        internal NLicenseInfo(NLicenseInfoType type, int sequenceNumber, string[] licenses)
        {
            Type = type;
            SequenceNumber = sequenceNumber;
            _licenses = licenses;
        }

        public NLicenseInfoType Type { get; }

        public int SequenceNumber { get; }

        public string[] GetLicenses()
        {
            return (string[])_licenses.Clone();
        }
    }

    public static class NLicense
    {
        private const int RefusedCode = -1;

        private static NeurotecException Refused(string what)
        {
            return new NeurotecException(RefusedCode, what + " refused: no licence can be had.");
        }

        public static void Add(string license)
        {
            throw Refused("Adding a licence");
        }

        public static bool Obtain(string address, int port, string products)
        {
            return false;
        }

        public static NLicenseInfo GetObtainedLicenseInfoForComponent(string name)
        {
            return null;
        }

        public static NLicenseInfo GetLicenseInfoOnline(string license)
        {
            throw Refused("Getting licence information");
        }

        public static string GenerateId(string serialNumber)
        {
            throw Refused("Generating an activation id");
        }

        public static string ActivateOnline(string id)
        {
            throw Refused("Activating a licence");
        }

        public static void DeactivateOnline(string license)
        {
            throw Refused("Deactivating a licence");
        }

        public static string GenerateDeactivationIdForLicense(string license)
        {
            throw Refused("Generating a deactivation id");
        }
    }

    public static class NLicenseManager
    {
        public static bool TrialMode { get; set; }

        public static string ProxyHost { get; set; }

        public static int ProxyPort { get; set; }

        public static string GetShortProductName(string productName)
        {
            return productName.Replace(" ", string.Empty);
        }
    }
}
