/*
 * Public fields for one device discovery record. Command is a byte and Template is a raw byte
 * array. Every other field is a string: network settings (MAC, DHCP, IP, gateway, subnet), model,
 * serial number, several version strings, site, file name and algorithm names.
 */
namespace AlraTo.Client.Entities
{
    public class DiscoveryMessage
    {
        public byte Command;
        public string Mac;
        public string DHCP;
        public string Name;
        public string IP;
        public string Gateway;
        public string Subnet;

        public string Model;
        public string FirmwareVersion;
        public string SerialNumber;
        public string KernelVersion;
        public string HardwareVersion;
        public string BootVersion;
        public string RootVersion;
        public string RecoveryVersion;
        public string AppVersion;

        public string Site;

        public string FileName;

        public string FPGA_fps;
        public string Verify;
        public string FaceDetectAlgo;
        public string IrisMatchAlgo;

        public byte[] Template;
    }
}
