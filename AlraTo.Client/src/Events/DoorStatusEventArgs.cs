/*
 * Extends ClientInfo with a DoorStatus that the constructor creates, so it is non-null unless a
 * caller replaces it.
 */
using AlraTo.Client.Entities;

namespace AlraTo.Client.Events
{
    public class DoorStatusEventArgs : ClientInfo
    {
        public DoorStatusEventArgs()
        {
            DoorStatus = new DoorStatus();
        }

        public DoorStatus DoorStatus { get; set; }
    }
}
