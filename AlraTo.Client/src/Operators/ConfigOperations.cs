/*
 * Turns door, relay, configuration and firmware requests into calls on the client held by one
 * locking connection. Each call is addressed with that connection's LockUID, except the USB update
 * start. Every public method runs CheckConnection and the client call inside one try, then looks
 * for the numbers 404, 406 or 417 in the failure text and turns a match into a
 * DeviceInvalidOperationException with a fixed message. Unmatched failures go to the connection's
 * HandleException, except in the four chunk senders, which rethrow them. The config getters and
 * setters send a type name with the key and read or fill the matching val field, and the enum
 * overloads first translate the key through GetPropertyKey. A firmware update is several calls the
 * caller sequences: a start call, chunk sends, then a final send that returns FileData.
 */
using AlraTo.Client.Enums;
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using AlraTo.Client.Exceptions;

namespace AlraTo.Client.Operators
{
    
    /// <summary>
    /// Wraps device calls for door state, relay, config values and firmware upload, mapping device
    /// error codes found in exception text to DeviceInvalidOperationException with a readable
    /// message. All calls go through the locking connection passed in and are addressed by its
    /// LockUID.
    /// </summary>
    internal class ConfigOperations : OperationsBase
    {
        /// <summary>
        /// The body only stores the connection; every operation method later reads Client and
        /// LockUID from it, so all calls on this instance address the same device lock.
        /// </summary>
        public ConfigOperations(DeviceLockingConnection umxLockingConnection)
        {
            _umxLockingConnection = umxLockingConnection;
        }

        #region Module


        /// <summary>
        /// Returns the device's door status as the raw integer from curDoorStatus, with no mapping;
        /// GetDoorStatus gives the four door signals separately instead.
        /// </summary>
        public int CurDoorStatus()
        {
            try
            {
                // CheckConnection sits inside the try, so a failed check reaches the same catch as
                // a failed device call; every operation method below uses this layout.
                CheckConnection();
                // The lock's UID picks which device the client asks, and the reply is read only
                // for its curDoorStatus field.
                var response = _umxLockingConnection.Client.CurDoorStatus(_umxLockingConnection.LockUID);

                // A successful reply returns here directly, so the -1 below is reached only
                // through the catch.
                return response.curDoorStatus;
            }
            catch (Exception e)
            {
                // If HandleException returns instead of throwing, the method falls through and
                // reports -1.
                _umxLockingConnection.HandleException(e);
            }
            // -1 is the value returned when the call failed without an exception escaping; callers
            // must not read it as a door status.
            return -1;
        }

        /// <summary>
        /// Copies the four door signals from the transport response into a DoorStatus entity so
        /// callers do not depend on the service data type.
        /// </summary>
        public DoorStatus GetDoorStatus()
        {
            try
            {
                // As in CurDoorStatus, a failed check is handled by the catch below rather than
                // escaping directly.
                CheckConnection();
                DoorStatusResponseData response = _umxLockingConnection.Client.GetDoorStatus(_umxLockingConnection.LockUID);

                // A new DoorStatus is built per call, so a caller holding an earlier result sees
                // no change when the door state is read again.
                DoorStatus doorStatus = new DoorStatus();
                doorStatus.DoorSensor = response.DoorSensor;
                doorStatus.Relay = response.Relay;
                doorStatus.RTE = response.RTE;
                doorStatus.Tamper = response.Tamper;
                // Returning from inside the try means the null below is reached only when
                // HandleException returns after a failure.
                return doorStatus;
            }
            catch (Exception e)
            {
                // If HandleException returns without throwing, the caller receives null.
                _umxLockingConnection.HandleException(e);
            }
            // Null means the status could not be read.
            return null;
        }

        /// <summary>
        /// Fires the door relay. forced and duration are passed to the device unchanged; this
        /// method does not check their range.
        /// </summary>
        public void Relay(bool forced, int duration)
        {
            try
            {
                // If the check throws, the relay command on the next line is never sent.
                CheckConnection();
                // forced and duration go to the device exactly as given; for example Relay(false,
                // 5) sends false and 5 with the lock's UID, and what 5 means is left to the
                // device.
                _umxLockingConnection.Client.Relay(_umxLockingConnection.LockUID, forced, duration);
            }
            catch (ProtocolException e)
            {
                // A 417 in the error text means the device has the relay turned off; it becomes a
                // plain DeviceInvalidOperationException instead of going to HandleException.
                if (e.Message.Contains("417"))
                {
                    throw new DeviceInvalidOperationException("Relay is disabled.");
                }
                // Protocol errors without 417 are passed on; if HandleException returns, Relay
                // simply returns, since it has no result to report.
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                // USB failures carry the code in the exception's own message rather than in an
                // inner exception, so the same 417 test reads e.Message here.
                if (e.Message.Contains("417"))
                {
                    throw new DeviceInvalidOperationException("Relay is disabled.");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                // This general handler must stay after the two specific ones, because C# does not
                // allow a catch clause that an earlier clause already covers.
                _umxLockingConnection.HandleException(e);
            }
        }

        #endregion

        #region Config

        /// <summary>
        /// Reads a text setting by its device key. Returns an empty string if the call failed and
        /// HandleException did not throw.
        /// </summary>
        public String GetConfigString(String title)
        {
            // Empty is only the fallback; a stored empty value looks the same to the caller.
            String result = "";
            try
            {
                // A failed check leaves result at its empty start value, which is what gets
                // returned if HandleException does not throw.
                CheckConnection();
                // The third argument names the value type; the matching val field of the response
                // is the one read back.
                ConfigData response = _umxLockingConnection.Client.GetConfig(_umxLockingConnection.LockUID, title, "string");
                // A null valString is returned as null; the empty start value only covers
                // failures.
                result = response.valString;
            }
            catch (EndpointNotFoundException e)
            {
                // The status code is looked for in the inner exception's message for network
                // calls, but in the exception's own message for USB calls below.
                if (e.InnerException.Message.Contains("404"))
                {
                    // The title is quoted, so a blank key, as produced for an unmapped
                    // DeviceProperties value, shows up as two quotation marks in the message.
                    throw new DeviceInvalidOperationException("Config string value with title \"" + title + "\" does not exist");
                }
                // An endpoint failure without 404 goes to HandleException, and if that returns,
                // the empty string is the result.
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                // The USB path here matches 404 like the network path above, so the same missing
                // title reports through the same code on either transport.
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config string value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                // Any other exception type, a ProtocolException included, takes this path with no
                // code matching at all.
                _umxLockingConnection.HandleException(e);
            }
            // Reached after success or after HandleException returns; a 404 never gets here
            // because it throws first.
            return result;
        }

        /// <summary>
        /// Returns the device key from GetPropertyKey; an unmapped enum value gives an empty key,
        /// which is sent as is.
        /// </summary>
        public String GetConfigString(DeviceProperties title)
        {
            // For example DeviceProperties.DISPLAY_LANGUAGE becomes the key
            // launcher.display.language, which is then requested with the type name string.
            return GetConfigString(GetPropertyKey(title));
        }


        /// <summary>
        /// Reads an integer setting. -1 is returned on a swallowed failure, so it can't be told
        /// apart from a stored -1.
        /// </summary>
        public int GetConfigInt(String title)
        {
            // -1 is kept only when the call fails and HandleException returns; a successful read
            // overwrites it.
            int result = -1;
            try
            {
                // A failed check is treated like any other failure and leaves the -1 in place.
                CheckConnection();
                // The type name int here pairs with reading valInt on the next line; the two must
                // be changed together.
                ConfigData response = _umxLockingConnection.Client.GetConfig(_umxLockingConnection.LockUID, title, "int");
                result = response.valInt;
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    // The type named in each message (string, int, float or bool) lets a caller
                    // tell from the text alone which getter raised the error.
                    throw new DeviceInvalidOperationException("Config int value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                // As in GetConfigString, the USB path for ints matches 404.
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config int value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            // A 404 on either transport throws before this return, so a missing key never comes
            // back as -1.
            return result;
        }

        public int GetConfigInt(DeviceProperties title)
        {
            // Example: DeviceProperties.DEVICE_DOOR_DURATION is read as the int key
            // launcher.device.door.duration.
            return GetConfigInt(GetPropertyKey(title));
        }


        /// <summary>
        /// Reads a float setting; -1 is the fallback on a swallowed failure.
        /// </summary>
        public float GetConfigFloat(String title)
        {
            // The int literal -1 converts to -1.0f, the value returned when a failure is
            // swallowed.
            float result = -1;
            try
            {
                CheckConnection();
                // The type name float pairs with valFloat on the next line.
                ConfigData response = _umxLockingConnection.Client.GetConfig(_umxLockingConnection.LockUID, title, "float");
                result = response.valFloat;
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config float value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config float value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

        
        /// <summary>
        /// Reads a bool setting; false is the fallback, indistinguishable from a stored false.
        /// </summary>
        public bool GetConfigBool(String title)
        {
            bool result = false;
            try
            {
                CheckConnection();
                // The type name bool pairs with valBool on the next line.
                ConfigData response = _umxLockingConnection.Client.GetConfig(_umxLockingConnection.LockUID, title, "bool");
                result = response.valBool;
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config bool value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config bool value with title \"" + title + "\" does not exist");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

        /// <summary>
        /// Writes a text setting. Only valString is filled; the type name tells the device which
        /// field to take.
        /// </summary>
        public void SetConfigString(String title, String value)
        {
            try
            {
                CheckConnection();
                // A new ConfigData starts with each val field at its default (null, 0, 0 and
                // false), so only the field named by the type argument carries the caller's value.
                ConfigData configData = new ConfigData();
                configData.valString = value;
                // title, the type name and the payload travel together; nothing comes back, so a
                // failure shows only as an exception.
                _umxLockingConnection.Client.SetConfig(_umxLockingConnection.LockUID, title, "string", configData);
            }
            catch (EndpointNotFoundException e)
            {
                // Writes use the same 404 test as reads, but the message says the value is not set
                // rather than that the key does not exist.
                if (e.InnerException.Message.Contains("404"))
                {
                    // The value is echoed in the message to make the rejected write visible in
                    // logs.
                    throw new DeviceInvalidOperationException("Config string value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                // Endpoint failures without 404 are handed on; if HandleException returns, the
                // setter returns normally.
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config string value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void SetConfigString(DeviceProperties title, String value)
        {
            // Example: DeviceProperties.NETWORK_TCPIP_IPADDRESS writes the text value under
            // launcher.network.tcpip.ipaddress.
            SetConfigString(GetPropertyKey(title), value);
        }

        /// <summary>
        /// Writes an integer setting; only valInt is filled in the payload.
        /// </summary>
        public void SetConfigInt(String title, int value)
        {
            try
            {
                CheckConnection();
                ConfigData configData = new ConfigData();
                configData.valInt = value;
                _umxLockingConnection.Client.SetConfig(_umxLockingConnection.LockUID, title, "int", configData);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config int value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config int value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        public void SetConfigInt(DeviceProperties title, int value)
        {
            // Example: DeviceProperties.DISPLAY_SCREENSAVER_WAITTIME writes under
            // launcher.display.screensaver.waittime with the type name int.
            SetConfigInt(GetPropertyKey(title), value);
        }

        /// <summary>
        /// Writes a float setting; only valFloat is filled in the payload.
        /// </summary>
        public void SetConfigFloat(String title, float value)
        {
            try
            {
                CheckConnection();
                ConfigData configData = new ConfigData();
                configData.valFloat = value;
                _umxLockingConnection.Client.SetConfig(_umxLockingConnection.LockUID, title, "float", configData);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    // Concatenation formats the float with the current culture, so 1.5 can appear
                    // as 1,5 in the message on a system that uses a comma as its decimal
                    // separator.
                    throw new DeviceInvalidOperationException("Config float value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config float value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Writes a bool setting; only valBool is filled in the payload.
        /// </summary>
        public void SetConfigBool(String title, bool value)
        {
            try
            {
                CheckConnection();
                ConfigData configData = new ConfigData();
                configData.valBool = value;
                _umxLockingConnection.Client.SetConfig(_umxLockingConnection.LockUID, title, "bool", configData);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    // A bool concatenates as True or False, so for true the message shows value:
                    // "True".
                    throw new DeviceInvalidOperationException("Config bool value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Config bool value with title: \"" + title + "\", value: \"" + value + "\" is not set");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        #region Firmware

        /// <summary>
        /// Starts a firmware update for the named file. forceUpdate picks the forced endpoint; the
        /// chunks must then be sent with the matching normal or force Send methods.
        /// </summary>
        public void UploadFW(bool forceUpdate, String fileName)
        {
            try
            {
                CheckConnection();
                // The flag picks the endpoint; the file name goes unchanged to either one.
                if (!forceUpdate)
                {
                    _umxLockingConnection.Client.StartUpdateFW(_umxLockingConnection.LockUID, fileName);
                }
                else
                {
                    // The forced start takes the same UID and file name; only the client method
                    // differs.
                    _umxLockingConnection.Client.StartForceUpdateFW(_umxLockingConnection.LockUID, fileName);
                }
            }
            catch (EndpointNotFoundException e)
            {
                // 404 is tested before 406, so a message containing both numbers reports the
                // upload failure rather than an invalid file.
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                // 406 means the device rejected the file; 404 means the upload could not be
                // started.
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                // Endpoint failures with neither code go to HandleException here, unlike the chunk
                // senders, which rethrow them.
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                // The USB path tests the same two codes in the same order, reading the exception's
                // own message.
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Same as UploadFW but also passes the total file size up front to the Nova endpoints.
        /// </summary>
        public void UploadNovaFW(bool forceUpdate, long fileSize, String fileName)
        {
            try
            {
                CheckConnection();
                if (!forceUpdate)
                {
                    // fileSize goes to the client as a long, whereas the chunk senders pass their
                    // sizes as text.
                    _umxLockingConnection.Client.StartUpdateNovaFW(_umxLockingConnection.LockUID, fileSize, fileName);
                }
                else
                {
                    // The forced Nova start gets the same fileSize and file name as the normal
                    // one.
                    _umxLockingConnection.Client.StartForceUpdateNovaFW(_umxLockingConnection.LockUID, fileSize, fileName);
                }
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Sends one firmware chunk. The bytes are Base64 encoded and sent as UTF-8 text, so the
        /// stream is about 4/3 of the raw size: a 3000 byte chunk becomes 4000 bytes.
        /// </summary>
        public void SendDataForUpdateFW(Byte[] data, int size, String fileName)
        {
            try
            {
                CheckConnection();
                // Base64 output is plain ASCII, so the UTF-8 step yields exactly one byte per
                // character; an empty data array becomes an empty string and an empty stream.
                String encodedSource = Convert.ToBase64String(data);
                // size is sent as text and describes the raw chunk, not the Base64 stream length.
                byte[] certFileBytes = Encoding.UTF8.GetBytes(encodedSource);
                // The stream wraps the whole array from position 0, so the client can read the
                // encoded chunk from its start.
                MemoryStream stream = new MemoryStream(certFileBytes);
                // size is not compared with data.Length; for example passing 1024 with a 3000 byte
                // array still sends "1024".
                _umxLockingConnection.Client.SendDataForUpdateFW(_umxLockingConnection.LockUID, size.ToString(), fileName, stream);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    // The 404 message names the plain chunk step, so it can be told apart from the
                    // last-chunk and forced variants.
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                // 406 is tested only after 404, in the same order as the start calls.
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                // Unlike the start-upload methods, the chunk senders rethrow unmatched errors
                // unchanged instead of passing them to HandleException, so callers see the raw WCF
                // or USB exception.
                throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    // The USB path gives the same messages as the endpoint path, so callers see
                    // one error text per failure whatever the transport.
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so this clause leaves every other
                // exception as raised, including the ArgumentNullException Convert.ToBase64String
                // throws when data is null.
                throw;
            }
        }

        /// <summary>
        /// Sends the final chunk and the total file size, both as text, and returns the device's
        /// FileData for the finished file.
        /// </summary>
        public FileData SendLastDataForUpdateFW(Byte[] data, int size, long totalSize, String fileName)
        {
            try
            {
                CheckConnection();
                // Encoding matches SendDataForUpdateFW, so a final 2 byte chunk becomes 4 Base64
                // characters and a 4 byte stream.
                String encodedSource = Convert.ToBase64String(data);
                byte[] certFileBytes = Encoding.UTF8.GetBytes(encodedSource);
                MemoryStream stream = new MemoryStream(certFileBytes);
                // totalSize goes as text too, so 1048576 is sent as "1048576"; the FileData the
                // client returns is passed straight to the caller.
                return _umxLockingConnection.Client.SendLastDataForUpdateFW(_umxLockingConnection.LockUID, size.ToString(), totalSize.ToString(), fileName, stream);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                // Every catch here throws, so this method either returns the client's FileData or
                // throws; it adds no null of its own.
                throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Chunk sender for a forced update; same Base64 encoding as SendDataForUpdateFW.
        /// </summary>
        public void SendDataForForceUpdateFW(Byte[] data, int size, String fileName)
        {
            try
            {
                CheckConnection();
                String encodedSource = Convert.ToBase64String(data);
                byte[] certFileBytes = Encoding.UTF8.GetBytes(encodedSource);
                MemoryStream stream = new MemoryStream(certFileBytes);
                // Only the client method differs from SendDataForUpdateFW; the encoding and the
                // size text are the same.
                _umxLockingConnection.Client.SendDataForForceUpdateFW(_umxLockingConnection.LockUID, size.ToString(), fileName, stream);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for force update fw.");
                }
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for force update fw.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Final chunk for a forced update; returns the device's FileData.
        /// </summary>
        public FileData SendLastDataForForceUpdateFW(Byte[] data, int size, long totalSize, String fileName)
        {
            try
            {
                CheckConnection();
                String encodedSource = Convert.ToBase64String(data);
                byte[] certFileBytes = Encoding.UTF8.GetBytes(encodedSource);
                MemoryStream stream = new MemoryStream(certFileBytes);
                // Same as SendLastDataForUpdateFW but through the forced endpoint; the returned
                // FileData again comes straight from the client.
                return _umxLockingConnection.Client.SendLastDataForForceUpdateFW(_umxLockingConnection.LockUID, size.ToString(), totalSize.ToString(), fileName, stream);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for force update fw.");
                }
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for force update fw.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts an update over USB. No LockUID is passed; the USB client addresses the attached
        /// unit directly.
        /// </summary>
        public void StartUSBUpdateFW(bool force, long fileSize)
        {
            try
            {
                CheckConnection();
                // Only force and fileSize go to the client; no file name or UID is sent from this
                // method.
                _umxLockingConnection.Client.StartUSBUpdateFW(force, fileSize);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    // This 404 text is the same one SendDataForUpdateFW uses.
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                if (e.InnerException.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                // Unmatched endpoint errors go to HandleException here, as in the start-upload
                // methods, instead of being rethrown as in the chunk senders.
                _umxLockingConnection.HandleException(e);
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                if (e.Message.Contains("406"))
                {
                    throw new DeviceInvalidOperationException("Invalid firmware file.");
                }
                _umxLockingConnection.HandleException(e);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }

        #endregion

        #endregion Config

        /// <summary>
        /// Copies every field of a ConfigData, including title, into a Config entity.
        /// </summary>
        private Config ConvertConfigData(ConfigData configData)
        {
            // Every field is copied regardless of type, so the val fields that do not match the
            // stored type keep whatever the ConfigData held.
            Config entity = new Config();
            entity.title = configData.title;
            entity.valString = configData.valString;
            entity.valInt = configData.valInt;
            entity.valFloat = configData.valFloat;
            entity.valBool = configData.valBool;
            // The returned entity is new on each call, and the source ConfigData is left as it
            // was.
            return entity;
        }

        /// <summary>
        /// Maps each DeviceProperties value to the dotted key the device uses. Keys are case
        /// sensitive as written, and a few use prefixes other than launcher.
        /// </summary>
        private String GetPropertyKey(DeviceProperties property)
        {
            // A direct lookup with no computation; DeviceProperties.NETWORK_SERVER_PORT, for
            // instance, returns launcher.network.server.port.
            switch (property)
            {
                case DeviceProperties.DEVICE_HIDDEN_CAMERATYPE:
                    return "launcher.device.hidden.cameratype";
                case DeviceProperties.DEVICE_HIDDEN_NOTICESTIMEOUT:
                    return "launcher.device.hidden.noticestimeout";
                case DeviceProperties.DEVICE_HIDDEN_RECOGNITIONRESTART:
                    return "launcher.device.hidden.recognitionrestart";
                case DeviceProperties.DEVICE_HIDDEN_AUTORESTART:
                    return "launcher.device.hidden.autorestart";
                case DeviceProperties.DEVICE_HIDDEN_DEBUG:
                    return "launcher.device.hidden.debug";
                case DeviceProperties.DEVICE_BIO_SECURITYLEVEL:
                    return "launcher.device.bio.securitylevel";
                case DeviceProperties.UMX_CAMERA_ENROL_MINIMUMUSABLEIRISAREA:
                    return "umx.camera.enrol.MinimumUsableIrisArea";
                case DeviceProperties.UMX_IRIS_RECOG_EYEMATCHTHRESHOLD:
                    return "umx.iris.recog.EyeMatchThreshold";
                case DeviceProperties.DEVICE_BIO_IRIS_MINDISTANCE:
                    return "launcher.device.bio.iris.mindistance";
                case DeviceProperties.DEVICE_BIO_IRIS_FASTRECOGMODE:
                    return "launcher.device.bio.iris.fastrecogmode";
                // Recognition and enrolment each have their own eitherEye key, differing only in
                // the recog or enrol segment.
                case DeviceProperties.UMX_CAMERA_RECOG_EITHEREYE:
                    return "umx.camera.recog.eitherEye";
                case DeviceProperties.UMX_CAMERA_ENROL_EITHEREYE:
                    return "umx.camera.enrol.eitherEye";
                case DeviceProperties.DEVICE_VOLUME_DEVICEVOLUME:
                    return "launcher.device.volume.devicevolume";
                case DeviceProperties.DEVICE_VOLUME_MICVOLUME:
                    return "launcher.device.volume.micvolume";
                case DeviceProperties.DEVICE_DOOR_RELAY:
                    return "launcher.device.door.relay";
                case DeviceProperties.DEVICE_DOOR_DRIVENEVENT:
                    return "launcher.device.door.drivenevent";
                case DeviceProperties.DEVICE_DOOR_DURATION:
                    return "launcher.device.door.duration";
                case DeviceProperties.DEVICE_DOOR_RTE:
                    return "launcher.device.door.rte";
                case DeviceProperties.DEVICE_DOOR_RTETYPE:
                    return "launcher.device.door.rtetype";
                case DeviceProperties.DEVICE_DOOR_DOORSENSOR:
                    return "launcher.device.door.doorsensor";
                case DeviceProperties.DEVICE_DOOR_DOORSENSORTYPE:
                    return "launcher.device.door.doorsensortype";
                case DeviceProperties.DEVICE_DOOR_HELPOPENPERIOD:
                    return "launcher.device.door.helpopenperiod";
                case DeviceProperties.DEVICE_DOOR_LOCKTIME:
                    return "launcher.device.door.locktime";
                case DeviceProperties.DEVICE_DOOR_UNLOCKTIME:
                    return "launcher.device.door.unlocktime";
                case DeviceProperties.DEVICE_DOOR_TAMPER:
                    return "launcher.device.door.tamper";
                case DeviceProperties.DEVICE_INTERPHONE_ENABLE:
                    return "launcher.device.interphone.enable";
                case DeviceProperties.DEVICE_INTERPHONE_IPADDRESS:
                    return "launcher.device.interphone.ipaddress";
                case DeviceProperties.DEVICE_CAMERA_POWERLINEFREQUENCY:
                    return "launcher.device.camera.powerlinefrequency";
                case DeviceProperties.DEVICE_THERMALSENSOR_ENABLE:
                    return "launcher.device.thermalsensor.enable";
                // The high and low alarm keys differ only by the extra low segment:
                // alarm.temperature versus alarm.low.temperature.
                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_TEMPERATURE:
                    return "launcher.device.thermalsensor.alarm.temperature";
                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_LOW_TEMPERATURE:
                    return "launcher.device.thermalsensor.alarm.low.temperature";
                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_ACTION:
                    return "launcher.device.thermalsensor.alarm.action";
                case DeviceProperties.DEVICE_THERMALSENSOR_DISPLAY_TEMP:
                    return "launcher.device.thermalsensor.display.temp";
                case DeviceProperties.DEVICE_THERMALSENSOR_EYERECT_XAXIS:
                    return "launcher.device.thermalsensor.eyerect.xaxis";
                case DeviceProperties.DEVICE_THERMALSENSOR_EYERECT_YAXIS:
                    return "launcher.device.thermalsensor.eyerect.yaxis";
                case DeviceProperties.DEVICE_THERMALSENSOR_MASK_DETECTION:
                    return "launcher.device.thermalsensor.mask.detection";
                case DeviceProperties.DEVICE_THERMALSENSOR_TEMPERATURE_UNIT:
                    return "launcher.device.thermalsensor.temperature.unit";
                case DeviceProperties.DEVICE_THERMALSENSOR_BYPASS_MODE:
                    return "launcher.device.thermalsensor.bypass.mode";
                case DeviceProperties.DEVICE_THERMALSENSOR_IMAGE_LOG:
                    return "launcher.device.thermalsensor.image.log";
                case DeviceProperties.DEVICE_THERMALSENSOR_CONTACT_INFO:
                    return "launcher.device.thermalsensor.contact.info";
                // launcher.display.screensaver is a key of its own and also the prefix of the use
                // and waittime keys, so each of the three enum values maps to a distinct string.
                case DeviceProperties.DISPLAY_SCREENSAVER:
                    return "launcher.display.screensaver";
                case DeviceProperties.DISPLAY_SCREENSAVER_USE:
                    return "launcher.display.screensaver.use";
                case DeviceProperties.DISPLAY_SCREENSAVER_WAITTIME:
                    return "launcher.display.screensaver.waittime";
                case DeviceProperties.NETWORK_TCPIP_LANTYPE:
                    return "launcher.network.tcpip.lantype";
                case DeviceProperties.NETWORK_TCPIP_DHCP:
                    return "launcher.network.tcpip.dhcp";
                case DeviceProperties.NETWORK_TCPIP_IPADDRESS:
                    return "launcher.network.tcpip.ipaddress";
                case DeviceProperties.NETWORK_TCPIP_GATEWAY:
                    return "launcher.network.tcpip.gateway";
                case DeviceProperties.NETWORK_TCPIP_SUBNET:
                    return "launcher.network.tcpip.subnet";
                // The static settings put an underscore inside the last segment, as in
                // static_ipaddress, and are separate keys from the plain ipaddress, gateway and
                // subnet entries above.
                case DeviceProperties.NETWORK_TCPIP_STATIC_IPADDRESS:
                    return "launcher.network.tcpip.static_ipaddress";
                case DeviceProperties.NETWORK_TCPIP_STATIC_SUBNET:
                    return "launcher.network.tcpip.static_subnet";
                case DeviceProperties.NETWORK_TCPIP_STATIC_GATEWAY:
                    return "launcher.network.tcpip.static_gateway";
                case DeviceProperties.NETWORK_SERVER_USESERVER:
                    return "launcher.network.server.useserver";
                case DeviceProperties.NETWORK_SERVER_SERVERIP:
                    return "launcher.network.server.serverip";
                case DeviceProperties.NETWORK_SERVER_PORT:
                    return "launcher.network.server.port";
                case DeviceProperties.NETWORK_SERIAL_RS485PC:
                    return "launcher.network.serial.rs485pc";
                case DeviceProperties.NETWORK_SERIAL_RS485NET:
                    return "launcher.network.serial.rs485net";
                case DeviceProperties.NETWORK_SERIAL_RS232:
                    return "launcher.network.serial.rs232";
                case DeviceProperties.NETWORK_USBMEMORY_ENABLE:
                    return "launcher.network.usbmemory.enable";
                case DeviceProperties.NETWORK_WIEGAND_SET_FORMAT:
                    return "launcher.network.wiegand.set.format";
                case DeviceProperties.NETWORK_WIEGAND_IN_PULSE_WIDTH:
                    return "launcher.network.wiegand.in.pulse.width";
                case DeviceProperties.NETWORK_WIEGAND_IN_PULSE_INTERVAL:
                    return "launcher.network.wiegand.in.pulse.interval";
                case DeviceProperties.NETWORK_WIEGAND_OUT_PULSE_WIDTH:
                    return "launcher.network.wiegand.out.pulse.width";
                case DeviceProperties.NETWORK_WIEGAND_OUT_PULSE_INTERVAL:
                    return "launcher.network.wiegand.out.pulse.interval";
                case DeviceProperties.NETWORK_WIEGAND_BITS:
                    return "launcher.network.wiegand.bits";
                case DeviceProperties.NETWORK_WIEGAND_FAC_BITS:
                    return "launcher.network.wiegand.fac.bits";
                case DeviceProperties.NETWORK_WIEGAND_FAC_CODE:
                    return "launcher.network.wiegand.fac.code";
                case DeviceProperties.NETWORK_WIEGAND_EXTEND_BITS_MAP:
                    return "launcher.network.wiegand.extend.bits.map";
                case DeviceProperties.NETWORK_WIEGAND_EXTEND_BITS_PARITY_MAP:
                    return "launcher.network.wiegand.extend.bits.parity.map";
                case DeviceProperties.NETWORK_WIEGAND_EXTEND_HID1000_TYPE:
                    return "launcher.network.wiegand.extend.hid1000.type";
                // This HTTPS setting is the only key here under the umxNetLib prefix.
                case DeviceProperties.NETWORK_RESTNET_HTTPS:
                    return "umxNetLib.restnet.https";
                case DeviceProperties.NETWORK_DIAMETER:
                    return "launcher.network.diameter";
                case DeviceProperties.DISPLAY_VOICEINSTRUCTION:
                    return "launcher.display.voiceinstruction";
                case DeviceProperties.DISPLAY_CENTRALTIMEDISPLAY:
                    return "launcher.display.centraltimedisplay";
                case DeviceProperties.DISPLAY_MENUTIMEOUT:
                    return "launcher.display.menutimeout";
                case DeviceProperties.DISPLAY_POPUPTIME:
                    return "launcher.display.popuptime";
                case DeviceProperties.DISPLAY_BACKLIGHTTIMEOUT:
                    return "launcher.display.backlighttimeout";
                case DeviceProperties.DISPLAY_DATEDISPLAY:
                    return "launcher.display.datedisplay";
                case DeviceProperties.DISPLAY_LANGUAGE:
                    return "launcher.display.language";
                case DeviceProperties.AUTH_MODE_START:
                    return "launcher.auth.mode.start";
                case DeviceProperties.AUTH_MODE_COMBI_STEP1:
                    return "launcher.auth.mode.combi.step1";
                case DeviceProperties.AUTH_TA_ENABLE:
                    return "launcher.auth.ta.enable";
                case DeviceProperties.AUTH_TAMODE_MODE:
                    return "launcher.auth.tamode.mode";
                case DeviceProperties.AUTH_TAMODE_VALUE:
                    return "launcher.auth.tamode.value";
                case DeviceProperties.AUTH_TA_MANUAL:
                    return "launcher.auth.ta.manual";
                case DeviceProperties.MODE_OPERATION_INDIVIDUALMODE:
                    return "launcher.mode.operation.individualmode";
                case DeviceProperties.MODE_OPERATION_DUALAUTHENTICATION:
                    return "launcher.mode.operation.dualauthentication";
                case DeviceProperties.MODE_OPERATION_MATCHTIMEOUT:
                    return "launcher.mode.operation.matchtimeout";
                // Case order has no effect; DEVICE_HIDDEN_SITE sits apart from the other hidden
                // keys but maps the same way.
                case DeviceProperties.DEVICE_HIDDEN_SITE:
                    return "launcher.device.hidden.site";
                // rs232net is a separate key from rs232, which is listed with the other serial
                // settings.
                case DeviceProperties.NETWORK_SERIAL_RS232NET:
                    return "launcher.network.serial.rs232net";
                // The deviceinfo keys are plain config keys like the rest; GetConfigString with
                // these enum values reads them under the type name string.
                case DeviceProperties.DEVICE_DEVICEINFO_MODEL:
                    return "launcher.device.deviceinfo.model";
                case DeviceProperties.DEVICE_DEVICEINFO_MAC:
                    return "launcher.device.deviceinfo.mac";
                case DeviceProperties.DEVICE_DEVICEINFO_FIRMWAREFILE:
                    return "launcher.device.deviceinfo.firmwarefile";
                case DeviceProperties.DEVICE_DEVICEINFO_KERNELVERSION:
                    return "launcher.device.deviceinfo.kernelversion";
                case DeviceProperties.DEVICE_DEVICEINFO_HWVERSION:
                    return "launcher.device.deviceinfo.hwversion";
                case DeviceProperties.DEVICE_DEVICEINFO_BOOTVERSION:
                    return "launcher.device.deviceinfo.bootversion";
                case DeviceProperties.DEVICE_DEVICEINFO_ROOTVERSION:
                    return "launcher.device.deviceinfo.rootversion";
                case DeviceProperties.DEVICE_DEVICEINFO_RECOVERYVERSION:
                    return "launcher.device.deviceinfo.recoveryversion";
                case DeviceProperties.DEVICE_DEVICEINFO_APPLICATIONVERSION:
                    return "launcher.device.deviceinfo.applicationversion";
                case DeviceProperties.DEVICE_DEVICEINFO_FPGAVERSION:
                    return "launcher.device.deviceinfo.fpgaversion";
                case DeviceProperties.DEVICE_HIDDEN_FACEALGORITHMVERSION:
                    return "launcher.device.hidden.facealgorithmversion";
                case DeviceProperties.DEVICE_HIDDEN_RFIDVERSION:
                    return "launcher.device.hidden.rfidversion";
                // Any value not listed yields an empty key rather than an exception.
                default:
                    // An integer cast to DeviceProperties that names no member also reaches here,
                    // because C# enums accept such values; the empty string then goes to the
                    // device as the key.
                    return "";
             }
        }
    }
}
