/*
 * Bit flags for sync direction and scope. ALL_ENTITIES is 0, the value when no other flag is set.
 */
using System;

namespace Common.UI.EventAggregators
{
    [Flags]
    public enum SyncOption
    {
        ALL_ENTITIES = 0x0000,
        CLIENT_TO_SERVER = 0x0002,
        SERVER_TO_CLIENT = 0x0004,
        CLIENT_TO_SERVER_EVENTLOGS = 0x0008,
        CLIENT_TO_SERVER_UNIDENTIFIED_EVENTLOGS = 0x0010,
        CLIENT_TO_SERVER_UPDATE_DEVICE = 0x0020
    }
}
