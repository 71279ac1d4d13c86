/*
 * Contract for a server that starts on a port, sends text messages, and adds or deletes devices by
 * IP address.
 */
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace AlraTo.Client
{
    public interface IServer
    {
        void Start(int port);
        void SendMessage(string msg);
        void AddDevice(string ip, string id = "", string pwd = "");
        void DeleteDevice(string ip);
    }
}
