/*
 * Firmware upload progress data: status text, an integer progress value and any exception, on top
 * of ClientInfo.
 */
using System;

namespace AlraTo.Client.Events
{
    public class FirmwareUploadEventArgs : Entities.ClientInfo
    {

        public string Status { get; set; }
        public int ProgressValue { get; set; }
        public Exception Exception {get;set;}
    }
}
