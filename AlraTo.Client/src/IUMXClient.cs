/*
 * Extends IClient with operations on one device: choosing network or USB communication, connecting
 * over either transport, starting capture or manual recording, uploading firmware, and reading or
 * deleting logs, faces, subjects and users. The Connect and StealConnect overloads take an
 * address, a serial number and flags for match monitoring, door monitoring and heartbeat. The
 * longer overloads add an interval for each flag, and only the long StealConnect gives
 * heartBeatInterval a default, 1000.
 */
using AlraTo.Client.Entities;
using System.Collections.Generic;

namespace AlraTo.Client
{
    public interface IUMXClient : IClient
    {
        UMX_COMM_MODE GetCommMode();

        void SetCommMode(UMX_COMM_MODE mode);

        /// <summary>
        /// timeout 지정 가능
        /// </summary>
        bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "");

        /// <summary>
        /// timeout 지정 가능
        /// </summary>
        bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "");

        /// <summary>
        /// timeout 지정 가능
        /// </summary>
        bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "");

        /// <summary>
        /// timeout 지정 가능
        /// </summary>
        bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval=1000, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "");

        /// <summary>
        /// Every mode flag defaults to false and timeout defaults to -1, the same timeout default
        /// the connect methods use.
        /// </summary>
        void StartCapture(bool faceMode = false, bool glassesMode = false, bool bothEyeMode = false, bool eitherEyeMode = false, bool faceFullResolution = false, bool recogMode = false, int timeout = -1);
        void RequestManualRecStart(bool recStart);
        void UploadFW(string filePath, bool forceUpdate);
        List<AlraTo.Client.Entities.UsbDeviceProperties> GetUSBDeviceList();
        bool IsUsbConnected();
        /// <summary>
        /// This overload takes no credentials; the overload below adds id and pwd, which are
        /// required there rather than defaulted.
        /// </summary>
        bool ConnectUSB(string address, bool force, int timeout = -1);

        bool ConnectUSB(string address, bool force, string id, string pwd, int timeout = -1);
        void DeleteLogDB();
        void DeleteLogById(int logID);
        void DeleteLogsFromTo(int fromID, int toID);
        void DeleteUserInfoByUUID(string uuid);
        /// <summary>
        /// These four getters take no paging or filter arguments and return whole lists.
        /// </summary>
        List<Face> GetFaces();
        List<Log> GetLogs();
        List<Subject> GetSubjects();
        List<UserSimple> GetUserList();

    }
}
