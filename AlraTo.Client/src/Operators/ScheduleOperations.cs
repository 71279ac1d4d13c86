/*
 * Wraps the connection client's schedule calls: schedule times (start and end time plus an
 * operation mode), schedule infos, special days, the device schedule setting and a delete-all.
 * Each public method calls CheckConnection, then the matching client method with the connection's
 * LockUID. The private Convert helpers translate between the entity types and the packet types,
 * writing enums as "0", "1" or "2" strings. Reads and deletes choose an all, by-ID or
 * by-ID-and-index call from the -1 defaults of id and idx. Failures go to the connection's
 * HandleException, except that every add and update and every delete but DeleteAllSchedule first
 * turns a "404" in the error message into a DeviceInvalidOperationException.
 */
using System;
using System.Collections.Generic;
using AlraTo.Client.Entities;
using AlraTo.Client.Packets.Schedule;
using AlraTo.Client.Packets;
using AlraTo.Client.Exceptions;

namespace AlraTo.Client.Operators
{
    /// <summary>
    /// Holds no state of its own besides the connection stored by the constructor, so every method
    /// reads the client and LockUID from that one shared object.
    /// </summary>
    internal class ScheduleOperations : OperationsBase
    {
        /// <summary>
        /// Stores the connection in _umxLockingConnection; every method below reads both Client and
        /// LockUID from it, so it has to be assigned before any call.
        /// </summary>
        public ScheduleOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Returns the converted schedule times, or an empty list if the client returns no items.
        /// If an exception is handled without being rethrown, the list holds whatever was converted
        /// before the failure.
        /// </summary>
        public List<ScheduleTime> GetScheduleTime(int id = -1, int idx = -1)
        {
            List<ScheduleTime> retdata = new List<ScheduleTime>();
            try
            {
                CheckConnection();
                CommonCollectionResponseData<ScheduleTypeData> res;
                // -1 is the "not given" value for both arguments. With both left at -1 every
                // schedule type is read.
                if (id == -1 && idx == -1)
                {
                    res = _umxLockingConnection.Client.GetScheduleTypes(_umxLockingConnection.LockUID);
                }
                else
                {
                    // With only id given, all entries of that ID are read. Once idx is set, the
                    // ID-and-index call is used whatever id holds, so GetScheduleTime(-1, 3) sends
                    // id -1 with index 3.
                    if (idx == -1)
                    {
                        res = _umxLockingConnection.Client.GetScheduleTypeByID(_umxLockingConnection.LockUID, id);
                    }
                    else
                    {
                        res = _umxLockingConnection.Client.GetScheduleTypeByIdx(_umxLockingConnection.LockUID, id, idx);
                    }
                }

                // Items are converted in response order, so the returned list keeps the device's
                // order.
                foreach (ScheduleTypeData data in res.Items)
                {
                    retdata.Add(ConvertScheduleType(data));
                }
                
            }
            catch (Exception ex)
            {
                // Every failure, including one thrown by CheckConnection, is passed here; nothing
                // in this method turns it into a 404 message.
                _umxLockingConnection.HandleException(ex);               
            }

            // Returned even after a handled failure, so callers cannot tell an empty result from a
            // failed read by the list alone.
            return retdata;
        }

        /// <summary>
        /// Sends all given schedule times in one AddScheduleTypes request and returns the device's
        /// reply converted back. A null datas makes the Count read throw, and that exception
        /// reaches the general handler.
        /// </summary>
        public List<ScheduleTime> AddScheduleTimes(List<ScheduleTime> datas)
        {
            List<ScheduleTime> retdata = new List<ScheduleTime>();
            try
            {
                CheckConnection();              
                ScheduleTypeDataEx schedultypedataex = new ScheduleTypeDataEx();
                // ItemSize and the Items array length are both datas.Count, so an empty list sends
                // a request with zero items.
                schedultypedataex.ItemSize = datas.Count;
                schedultypedataex.Items = new ScheduleTypeData[schedultypedataex.ItemSize];
                for (int i = 0; i < schedultypedataex.ItemSize; i++)
                {
                    // Operation is encoded inline: an enum value of 0 becomes "0", Lock becomes
                    // "1", and any other value becomes "2". ConvertScheduleTypeData instead leaves
                    // Operation unset for values outside those three.
                    schedultypedataex.Items[i] = new ScheduleTypeData()
                    {
                        Index = datas[i].Index,
                        ID = datas[i].ID,
                        StartTime = datas[i].StartTime,
                        EndTime = datas[i].EndTime,
                        Operation = ((int)datas[i].Operation == 0 ? "0" : (datas[i].Operation == Schedule_Operation_Mode.Lock ? "1" : "2"))
                    };
                }

                // The reply's items are the stored entries, so the returned list comes from the
                // device's answer and not from the input list.
                CommonCollectionResponseData<ScheduleTypeData> res = _umxLockingConnection.Client.AddScheduleTypes(_umxLockingConnection.LockUID, schedultypedataex);
                // A null reply is treated as "nothing added" and gives an empty list rather than
                // an exception.
                if (res != null)
                {                    
                    foreach (ScheduleTypeData data in res.Items)
                    {
                        retdata.Add(ConvertScheduleType(data));                        
                    }
                }
            }
            catch(System.ServiceModel.ProtocolException ex)
            {
                // The 404 check is a text search on the message. On a match the new exception is
                // thrown from inside the catch block, so HandleException is skipped for that case.
                if(ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                // For this exception type the 404 text is looked for in InnerException's message,
                // not in the outer one.
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                // The USB path reports 404 in the exception's own message, so it is checked the
                // same way as the protocol case.
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                // Catches everything else, including exceptions from CheckConnection and from
                // building the request.
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Sends one schedule time in an update request, converted with ConvertScheduleTypeData;
        /// the ID and Index in the message identify which entry was not found.
        /// </summary>
        public void UpdateScheduleTime(ScheduleTime data)
        {
            try
            {
                CheckConnection();
                // Nothing from the client's reply is read, so success is signalled only by the
                // absence of an exception.
                _umxLockingConnection.Client.UpdateScheduleType(_umxLockingConnection.LockUID, ConvertScheduleTypeData(data));
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Scheudle ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Scheudle ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Uses the same -1 rules as GetScheduleTime: both -1 deletes every schedule type, only id
        /// deletes one ID, and id with idx deletes one entry.
        /// </summary>
        public void DeleteScheduleTime(int id = -1, int idx = -1)
        {
            try
            {
                CheckConnection();
                
                // Calling with no arguments removes all schedule types, so passing -1 by mistake
                // for both clears the whole table.
                if(id == -1 && idx == -1)
                {
                    _umxLockingConnection.Client.DeleteScheduleTypes(_umxLockingConnection.LockUID);
                }
                else
                {
                    if(idx == -1)
                    {
                        _umxLockingConnection.Client.DeleteScheduleTypeByID(_umxLockingConnection.LockUID, id);
                    }
                    else
                    {
                        _umxLockingConnection.Client.DeleteScheduleTypeByIdx(_umxLockingConnection.LockUID, id, idx);
                    }
                }
               
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                // The delete paths catch no ProtocolException of their own, so that type reaches
                // the general catch and is handed to HandleException even when its message
                // contains 404.
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule Type ID:{0}, IDX:{1} does not exist", id, idx));
                _umxLockingConnection.HandleException(ex);
            }            
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule Type ID:{0}, IDX:{1} does not exist", id, idx));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Reads schedule infos with the same all, by-ID and by-ID-and-index choice as
        /// GetScheduleTime, converting each item with ConvertScheduleInfo.
        /// </summary>
        public List<Schedule> GetScheduleInfo(int id = -1, int idx = -1)
        {
            List<Schedule> retdata = new List<Schedule>();
            try
            {
                CheckConnection();
                CommonCollectionResponseData<ScheduleInfoData> res;
                // Both arguments at -1 select the full list; GetScheduleInfo(4) reads ID 4 and
                // GetScheduleInfo(4, 1) reads entry 1 of ID 4.
                if (id == -1 && idx == -1)
                {
                    res = _umxLockingConnection.Client.GetScheduleInfos(_umxLockingConnection.LockUID);
                }
                else
                {
                    if (idx == -1)
                    {
                        res = _umxLockingConnection.Client.GetScheduleInfoByID(_umxLockingConnection.LockUID, id);
                    }
                    else
                    {
                        res = _umxLockingConnection.Client.GetScheduleInfoByIdx(_umxLockingConnection.LockUID, id, idx);
                    }
                }

                foreach (ScheduleInfoData data in res.Items)
                {
                    retdata.Add(ConvertScheduleInfo(data));
                }
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Builds one ScheduleInfoDataEx from the list and returns what the device answers,
        /// converted back; an empty list sends zero items.
        /// </summary>
        public List<Schedule> AddScheduleInfos(List<Schedule> datas)
        {
            List<Schedule> retdata = new List<Schedule>();
            try
            {
                CheckConnection();

                ScheduleInfoDataEx scheduleinfodata = new ScheduleInfoDataEx();
                scheduleinfodata.ItemSize = datas.Count;
                scheduleinfodata.Items = new ScheduleInfoData[scheduleinfodata.ItemSize];
                // Type and Condition are folded to two strings: 0 becomes "0" and any other enum
                // value becomes "1", so a Condition of 2 is sent as "1" and read back as 1.
                for (int i = 0; i < scheduleinfodata.ItemSize; i++)
                    scheduleinfodata.Items[i] = new ScheduleInfoData()
                    {
                       ID = datas[i].ID,
                       Index = datas[i].Index,
                       ScheduleTime = datas[i].ScheduleTime,
                       Type = ((int)datas[i].Type == 0 ? "0" : "1"),
                       Condition = ((int)datas[i].Condition == 0 ? "0" : "1"),
                       RepeatDay = datas[i].RepeatDay,
                       StartDate = datas[i].StartDate
                    };

                // The whole batch goes in a single call, so a failure reported by the device
                // applies to the request as a whole.
                CommonCollectionResponseData<ScheduleInfoData> res = _umxLockingConnection.Client.AddScheduleInfos(_umxLockingConnection.LockUID, scheduleinfodata);
                if (res != null)
                {
                    foreach (ScheduleInfoData data in res.Items)
                    {
                        retdata.Add(ConvertScheduleInfo(data));
                    }                  
                }
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule info does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Scheudle info does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Scheudle info does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Converts the schedule with ConvertScheduleInfoData and sends it as an update; a 404 is
        /// reported with the schedule's ID and Index.
        /// </summary>
        public void UpdateScheduleInfo(Schedule data)
        {
            try
            {
                CheckConnection();
                // The conversion happens inside the try, so an exception while converting also
                // reaches the catch blocks below.
                _umxLockingConnection.Client.UpdateScheduleInfo(_umxLockingConnection.LockUID, ConvertScheduleInfoData(data));
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", data.ID, data.Index));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Deletes schedule infos; id and idx follow the same -1 rules as DeleteScheduleTime, and
        /// both at -1 removes every schedule info.
        /// </summary>
        public void DeleteScheduleInfo(int id = -1, int idx = -1)
        {
            try
            {
                CheckConnection();
                // Both -1 selects the delete-all call. Setting only idx still takes the indexed
                // call with id -1.
                if (id == -1 && idx == -1)
                {
                    _umxLockingConnection.Client.DeleteScheduleInfos(_umxLockingConnection.LockUID);
                }
                else
                {
                    if (idx == -1)
                    {
                        _umxLockingConnection.Client.DeleteScheduleInfoByID(_umxLockingConnection.LockUID, id);
                    }
                    else
                    {
                        _umxLockingConnection.Client.DeleteScheduleInfoByIdx(_umxLockingConnection.LockUID, id, idx);
                    }
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", id, idx));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Schedule ID:{0}, IDX:{1} does not exist", id, idx));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Reads every special day for the device in one call, with no filter.
        /// </summary>
        public List<SpecialDay> GetSpecialdayInfos()
        {
            List<SpecialDay> retdata = new List<SpecialDay>();
            try
            {
                CheckConnection();
                // Items is read without a null check on the reply, so an empty reply must still
                // carry an item collection.
                CommonCollectionResponseData<SpecialDayData> res = _umxLockingConnection.Client.GetSpecialDays(_umxLockingConnection.LockUID);

                foreach (SpecialDayData data in res.Items)
                {
                    retdata.Add(ConvertSpecialday(data));
                }
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Reads special days for one type and uuid; the date argument narrows the read to one day
        /// when it is given.
        /// </summary>
        public List<SpecialDay> GetSpecialdayInfo(string type, string uuid, string date = "")
        {
            List<SpecialDay> retdata = new List<SpecialDay>();
            try
            {
                CheckConnection();
                CommonCollectionResponseData<SpecialDayData> res;
                // A null date is treated the same as the default empty string, so both take the
                // call without a date.
                if (String.IsNullOrEmpty(date))
                {
                    res = _umxLockingConnection.Client.GetSpecialDay(_umxLockingConnection.LockUID, type, uuid);
                }
                else
                    res = _umxLockingConnection.Client.GetSpecialDayByDate(_umxLockingConnection.LockUID, type, uuid, date);


                foreach (SpecialDayData data in res.Items)
                    retdata.Add(ConvertSpecialday(data));
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Builds a SpecialDayDataEx from the list and returns the device's reply converted back.
        /// Type is sent as "0" for enum value 0 and "1" for any other value.
        /// </summary>
        public List<SpecialDay> AddSpecialdayInfos(List<SpecialDay> datas)
        {
            List<SpecialDay> retdata = new List<SpecialDay>();
            try
            {
                CheckConnection();

                SpecialDayDataEx specialday = new SpecialDayDataEx();
                specialday.ItemSize = datas.Count;
                specialday.Items = new SpecialDayData[specialday.ItemSize];

                // Date is copied into the packet's Day and ScheduleTI into ScheduleType; the
                // reverse helpers map these pairs back the same way.
                for (int i = 0; i < specialday.ItemSize; i++)
                    specialday.Items[i] = new SpecialDayData()
                    {
                        Type = (int)datas[i].Type == 0 ? "0" : "1",
                        UserID = datas[i].UserID,
                        Day = datas[i].Date,
                        ScheduleType = datas[i].ScheduleTI,
                    };

                // Unlike the other add methods, the reply is used without a null check before
                // Items is read.
                CommonCollectionResponseData<SpecialDayData> res = _umxLockingConnection.Client.AddSpecialDays(_umxLockingConnection.LockUID, specialday);

                foreach (SpecialDayData data in res.Items)
                    retdata.Add(ConvertSpecialday(data));
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Schedule type does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Sends one special day converted with ConvertSpecialdayData; a 404 is reported with the
        /// day's UserID.
        /// </summary>
        public void UpdateSpecialdayInfo(SpecialDay data)
        {
            try
            {
                CheckConnection();
                // Only the converted packet is sent. The reply is not read, so success is known
                // only by the absence of an exception.
                _umxLockingConnection.Client.UpdateSpecialDay(_umxLockingConnection.LockUID, ConvertSpecialdayData(data));
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("SpcialDay UUID:{0} does not exist", data.UserID));
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("SpcialDay UUID:{0} does not exist", data.UserID));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("SpcialDay UUID:{0} does not exist", data.UserID));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Deletes the special days of one type and uuid, or only the one on the given date when
        /// date is non-empty.
        /// </summary>
        public void DeleteSpecialdayInfo(string type, string uuid, string date = "")
        {
            try
            {
                CheckConnection();                
                // Null and empty date both select the call without a date, which targets every
                // date of that type and uuid.
                if (String.IsNullOrEmpty(date))
                {
                    _umxLockingConnection.Client.DeleteSpecialDay(_umxLockingConnection.LockUID, type, uuid);
                }
                else
                    _umxLockingConnection.Client.DeleteSpecialDayByDate(_umxLockingConnection.LockUID, type, uuid, date);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("SpecialDay UUID:{0} does not exist", uuid));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("SpecialDay UUID:{0} does not exist", uuid));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Passes the schedule number straight to the client without conversion; a 404 becomes a
        /// DeviceInvalidOperationException.
        /// </summary>
        public void UpdateDeviceSchedule(int schedule)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.UpdateDeviceSchedule(_umxLockingConnection.LockUID, schedule);
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                // The protocol path's message omits the schedule number, while the other two paths
                // include it.
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException("Device Schedule does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Device Schedule ID:{0} does not exist", schedule));
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(String.Format("Device Schedule ID:{0} does not exist", schedule));
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Issues the client's delete-all call; it has no 404 translation, so every failure goes to
        /// HandleException.
        /// </summary>
        public void DeleteAllSchedule()
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteAllSchedule(_umxLockingConnection.LockUID);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }


        /// <summary>
        /// Copies the packet fields into a new ScheduleTime. Index, ID, StartTime and EndTime are
        /// taken as they are.
        /// </summary>
        private ScheduleTime ConvertScheduleType(ScheduleTypeData data)
        {
            ScheduleTime type = new ScheduleTime();

            type.Index = data.Index;
            type.ID = data.ID;
            type.StartTime = data.StartTime;
            type.EndTime = data.EndTime;
            // "0" maps to Unlock, "1" to Lock and "2" to Operation; any other string leaves
            // Operation at the default value of a new ScheduleTime.
            if (data.Operation == "0")
                type.Operation = Schedule_Operation_Mode.Unlock;
            else if (data.Operation == "1")
                type.Operation = Schedule_Operation_Mode.Lock;
            else if (data.Operation == "2")
                type.Operation = Schedule_Operation_Mode.Operation;
            return type;
        }

        /// <summary>
        /// Reverse of ConvertScheduleType, used by UpdateScheduleTime to build the packet sent to
        /// the client.
        /// </summary>
        private ScheduleTypeData ConvertScheduleTypeData(ScheduleTime data)
        {
            ScheduleTypeData type = new ScheduleTypeData();

            type.Index = data.Index;
            type.ID = data.ID;
            type.StartTime = data.StartTime;
            type.EndTime = data.EndTime;
            // The first test compares the numeric value 0, the others compare named members. A
            // value that is none of the three leaves the packet's Operation at its default.
            if ((int)data.Operation == 0)
                type.Operation = "0";
            else if (data.Operation == Schedule_Operation_Mode.Lock)
                type.Operation = "1";
            else if (data.Operation == Schedule_Operation_Mode.Operation)
                type.Operation = "2";
            return type;
        }

        /// <summary>
        /// Builds a Schedule from a packet, decoding the two string flags and copying the remaining
        /// fields.
        /// </summary>
        private Schedule ConvertScheduleInfo(ScheduleInfoData data)
        {
            Schedule info = new Schedule();

            // Any string other than "0", including null, decodes to 1, so "5" and "1" give the
            // same Condition.
            info.Condition = (Schedule_Repeat_Type)(data.Condition == "0" ? 0 : 1);
            info.ID = data.ID;
            info.RepeatDay = data.RepeatDay;
            info.ScheduleTime = data.ScheduleTime;
            info.Index = data.Index;
            info.StartDate = data.StartDate;
            info.Type = (Schedule_Type)(data.Type == "0" ? 0 : 1);
            
            return info;
        }

        /// <summary>
        /// Reverse of ConvertScheduleInfo, used by UpdateScheduleInfo. Only enum value 0 encodes as
        /// "0".
        /// </summary>
        private ScheduleInfoData ConvertScheduleInfoData(Schedule data)
        {
            ScheduleInfoData info = new ScheduleInfoData();

            // Every non-zero Condition becomes "1", so values above 1 do not survive a round trip
            // through the device.
            info.Condition = (int)data.Condition == 0 ? "0" : "1";
            info.ID = data.ID;
            info.RepeatDay = data.RepeatDay;
            info.ScheduleTime = data.ScheduleTime;
            info.Index = data.Index;
            info.StartDate = data.StartDate;
            info.Type = (int)data.Type == 0 ? "0" : "1"; 

            return info;
        }

        /// <summary>
        /// Builds a SpecialDay from a packet: Day becomes Date and ScheduleType becomes ScheduleTI.
        /// </summary>
        private SpecialDay ConvertSpecialday(SpecialDayData data)
        {
            SpecialDay specialday = new SpecialDay();

            // Decoded like the schedule Type: "0" gives 0 and any other string gives 1, cast to
            // Schedule_Type.
            specialday.Type = (Schedule_Type)(data.Type == "0" ? 0 : 1);
            specialday.UserID = data.UserID;
            specialday.Date = data.Day;
            specialday.ScheduleTI = data.ScheduleType;

            return specialday;
        }

        /// <summary>
        /// Reverse of ConvertSpecialday, used by UpdateSpecialdayInfo to build the packet.
        /// </summary>
        private SpecialDayData ConvertSpecialdayData(SpecialDay data)
        {
            SpecialDayData specialday = new SpecialDayData();

            // Only enum value 0 is sent as "0"; every other value is sent as "1".
            specialday.Type = (int)data.Type == 0 ? "0" : "1";
            specialday.UserID = data.UserID;
            specialday.Day = data.Date;
            specialday.ScheduleType = data.ScheduleTI;
                    
            return specialday;
        }

        /// <summary>
        /// Reads schedule types through the client's _Demo call for the given sti_idx and converts
        /// each item with ConvertScheduleType.
        /// </summary>
        public List<ScheduleTime> GetScheduleType_Demo(int sti_idx)
        {
            List<ScheduleTime> retdata = new List<ScheduleTime>();
            try
            {
                CheckConnection();
                
                // Items is read without a null check, and every failure goes to HandleException
                // with no 404 translation.
                CommonCollectionResponseData<ScheduleTypeData> res = _umxLockingConnection.Client.GetScheduleType_Demo(_umxLockingConnection.LockUID, sti_idx);                

                foreach (ScheduleTypeData data in res.Items)
                {
                    retdata.Add(ConvertScheduleType(data));                    
                }

            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }

            return retdata;
        }

        /// <summary>
        /// Deletes one schedule type through the client's _Demo call by index alone; a 404 is
        /// reported with that index.
        /// </summary>
        public void DeleteScheduleTime_Demo(int idx)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteScheduleType_Demo(_umxLockingConnection.LockUID, idx);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(("Schedule Type IDX " + idx) + " does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(("Schedule Type IDX " + idx) + " does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }

        /// <summary>
        /// Deletes a schedule info through the _Demo calls. id is required, and idx of -1 selects
        /// the call that takes only the id.
        /// </summary>
        public void DeleteScheduleInfo_Demo(int id, int idx = -1)
        {
            try
            {
                CheckConnection();
                // Only idx is tested here. There is no all-entries branch, since id has no
                // default.
                if (idx == -1)
                {
                    _umxLockingConnection.Client.DeleteScheduleInfo_Demo(_umxLockingConnection.LockUID, id);
                }
                else
                {
                    _umxLockingConnection.Client.DeleteScheduleInfoByIdx_Demo(_umxLockingConnection.LockUID, id, idx);
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                // The message shows idx, so a delete made with only the id reports "IDX -1".
                if (ex.InnerException.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(("Schedule IDX " + idx) + " does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (UsbConditionException ex)
            {
                if (ex.Message.Contains("404"))
                    throw new DeviceInvalidOperationException(("Schedule IDX " + idx) + " does not exist");
                _umxLockingConnection.HandleException(ex);
            }
            catch (Exception ex)
            {
                _umxLockingConnection.HandleException(ex);
            }
        }
    }
}
