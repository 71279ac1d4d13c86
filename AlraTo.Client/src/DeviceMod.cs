using Newtonsoft.Json.Linq;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Net.Sockets;
using System.Drawing.Drawing2D;
using AlraTo.Client.Packets;
using AlraTo.Client.Entities;
using AlraTo.Client.Exceptions;
using AlraTo.Client.Enums;
using AlraTo.Client.Operators;
namespace AlraTo.Client
{
    /// <summary>
    /// Mode Setting Class
    /// 
    /// Mode names used with UMX-C devices.
    /// 
    /// (NOTE) This class is not a general setting value but serve a specific purpose. The constant should NOT be changed.
    /// 
    /// </summary>
    public class DeviceMod
    {
        /// <summary>
        /// These strings are sent to the device as they stand, so the value paired with each name
        /// must stay exactly as written.
        /// </summary>
        public const String UMXC_USE_MODE = "Enrol";
        public const String UMXC_ENROL_MODE = "Slave";
        public const String UMXC_RECOG_MODE = "Recog";
    }
}
