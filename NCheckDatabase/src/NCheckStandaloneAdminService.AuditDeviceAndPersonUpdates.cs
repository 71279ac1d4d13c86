/*
 * Administers a local database for a standalone service: it re-runs biometric extraction, reads
 * audit logs, stored people and service settings, upserts settings, registers or refreshes the
 * single device row with its peripherals, and inserts or modifies people with an audit entry.
 * Every method that reaches the database opens its own LocalDbContext on the path DbHelper gives
 * for the current client and disposes it before returning, except UpdatePeripherals, which works
 * on the context passed in. ReExtractBiometrics, GetAuditLogs, GetAllAuthData and the two settings
 * methods catch exceptions and answer with an ERROR status. UpdateDevice and UpdatePerson have no
 * such catch, and UpdatePerson returns validation statuses before touching the data. UpdateDevice
 * needs UpdatePeripherals to run on its context before its single save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using Newtonsoft.Json;


namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// This method permits to re extract the biometric data.
        /// Test Case: call the method when biometric data independently modified in database or when biometric data are missing
        /// Expected test result: biometric data could be extracted and inserted in database.
        /// </summary>
        /// <returns></returns>
        public NCheckResponse<bool> ReExtractBiometrics()
        {
            // Any exception stops the loop and gives an ERROR response with ReturnValue false.
            // People already processed keep their saved changes, since each person is saved
            // separately.
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // Only finger, iris and face records are passed on. Other modalities stored in
                    // AuthenticationData are left out of the extraction.
                    List<BiometricType> biometricModalities = new List<BiometricType>
                    {
                        BiometricType.FINGER, BiometricType.IRIS, BiometricType.FACE
                    };
                    // The person IDs are materialized with ToList first, so the loop does not
                    // enumerate an open query while SaveChanges writes through the same context.
                    foreach (var pId in dbContext.People.Select(x => x.PersonID).ToList())
                    {
                        // Records are loaded and handed over one person at a time, so a person
                        // with no biometric rows yields an empty list passed to Extract.
                        List<AuthenticationData> selectedData = dbContext.AuthenticationData.Where(x => x.PersonID == pId && biometricModalities.Contains(x.Modality)).ToList();
                        _BiometricService.Extract(selectedData);
                        // Saving per person writes whatever the context tracks as changed up to
                        // this point, before the next person's records are loaded.
                        dbContext.SaveChanges();
                    }
                }

                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = true,
                    StatusDescription = "Reextraction successfull"
                };
            }
            catch (Exception)
            {
                _logger.Error("Error occurred while exracting");
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while exracting"
                };
            }

        }
        /// <summary>
        /// This method permits to retrieve the list of audit logs.
        /// Test Case: call the method to retrieve audit logs.
        /// Expected test result: audit logs are inserted in audit logs table when system is used and retireved correctly.
        /// </summary>
        /// <returns></returns>
        public NCheckResponse<List<AuditLog>> GetAuditLogs(DateTime startDate, DateTime endDate, string auditAction)
        {
            try
            {
                List<AuditLog> auditLogs = new List<AuditLog>();
                AuditAction action = default(AuditAction);
                // fAction is true when no action filter applies. That happens for a null string or
                // one Enum.TryParse rejects, such as lowercase add_person, because the parse is
                // case-sensitive. A valid name like ADD_PERSON sets action and takes the filtered
                // branch.
                var fAction = auditAction == null || !Enum.TryParse(auditAction, out action);

                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    if (fAction)
                    {
                        // Comparing only the .Date parts makes both bounds whole-day and
                        // inclusive. With start and end on the same day, every entry of that day
                        // matches whatever its time, and the time parts of startDate and endDate
                        // are ignored.
                        auditLogs = dbContext.AuditLogs.Where(x => (x.CreatedAt.Date >= startDate.Date && x.CreatedAt.Date <= endDate.Date)).ToList();
                    }
                    else
                    {
                        auditLogs = dbContext.AuditLogs.Where(x => (x.CreatedAt.Date >= startDate.Date && x.CreatedAt.Date <= endDate.Date && x.AuditAction == action)).ToList();
                    }


                }

                // An empty list, not null, is returned when nothing matches. Null appears only in
                // the error response.
                return new NCheckResponse<List<AuditLog>>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = auditLogs,
                    StatusDescription = "Retireved audit logs successfully"
                };
            }
            catch (Exception)
            {
                _logger.Error("Error occurred while exracting");
                return new NCheckResponse<List<AuditLog>>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Error occurred while getting audit logs"
                };
            }
        }
        /// <summary>
        /// This method permits to retrieve the list of authentication data.
        /// Test Case: call the method to retrieve authentication data.
        /// Expected test result: authentication data is retireved correctly.
        /// </summary>
        /// <returns></returns>
        public NCheckResponse<List<Person>> GetAllAuthData()
        {
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {

                    // AuthenticationData and PassAssignments are loaded eagerly because the
                    // context is disposed on return, so these collections could not be filled
                    // afterward. Deeper navigations, such as each assignment's Pass, are not
                    // included.
                    var persons = dbContext.People.Include("AuthenticationData").Include("PassAssignments").ToList();

                    return new NCheckResponse<List<Person>>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        StatusDescription = "Auth data retrieved successfully",
                        ReturnValue = persons
                    };

                }
            }
            catch (Exception)
            {
                return new NCheckResponse<List<Person>>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    StatusDescription = $"Failed to get Auth data ",
                    ReturnValue = null
                };
            }
        }

        /// <summary>
        /// This method permits to update or insert a new service configuration
        /// Test Case: call the method when you want to update/insert the device configuration.
        /// Expected test result: Device configuration are retrieved.
        /// </summary>
        /// <returns></returns>
        public NCheckResponse<ServiceSetting> UpdateDeviceConguration(ServiceSetting config)
        {
            try
            {
                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // Settings are matched by Key. If several rows share a key, only the first one
                    // found gets the new value.
                    var serviceSetting = localDbContext.ServiceSettings.Where(x => x.Key == config.Key).FirstOrDefault();
                    if (serviceSetting != null)
                    {
                        serviceSetting.Value = config.Value;
                    }
                    else
                    {
                        // A missing key becomes a new row holding the caller's Key and Value.
                        localDbContext.ServiceSettings.Add(new ServiceSetting
                        {
                            Key = config.Key,
                            Value = config.Value
                        });
                    }
                    localDbContext.SaveChanges();
                    // The caller's config object is returned as given, not the row that was stored
                    // or updated.
                    return new NCheckResponse<ServiceSetting>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = config,
                        StatusDescription = "Updated device configuration"

                    };
                }
            }
            catch (Exception)
            {
                _logger.Error("Error occurred while updating device configuration");
                return new NCheckResponse<ServiceSetting>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Error occurred while updating device configuration"
                };
            }
        }
        /// <summary>
        /// This method permits to retrieve device configuration.
        /// Test Case: call the method to get the device configuration.
        /// Expected test result: Device configuration are retrieved.
        /// </summary>
        /// <returns></returns>
        public NCheckResponse<List<ServiceSetting>> GetDeviceConfigurations()
        {
            try
            {
                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // All service settings come back in one list. An empty table gives a SUCCESS
                    // response with an empty list.
                    var serviceSettings = localDbContext.ServiceSettings.ToList();
                    if (serviceSettings != null)
                    {
                        return new NCheckResponse<List<ServiceSetting>>()
                        {
                            StatusCode = NCheckResponseStatus.SUCCESS,
                            ReturnValue = serviceSettings,
                            StatusDescription = "Successfully retrieved device configurations"
                        };
                    }
                    _logger.Error("Error occurred while getting device configurations");
                    return new NCheckResponse<List<ServiceSetting>>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = null,
                        StatusDescription = "Error occurred while getting device configurations"
                    };

                }
            }
            catch (Exception)
            {
                _logger.Error("Error occurred while getting device configurations");
                return new NCheckResponse<List<ServiceSetting>>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Error occurred while getting device configurations"
                };
            }
        }
        /// <summary>
        /// Public entry point that always applies full updates, including description, status,
        /// blocked flag and peripheral name and status.
        /// </summary>
        public NCheckResponse<DeviceView> UpdateDevice(Device device)
        {
            return UpdateDevice(device, true);
        }

        /// <summary>
        /// This method allows to update the device information.
        /// Test Case: when device configuration is updated in admin center the data will be synced by CLI 
        /// Expected test result: when device configuration is updated in admin center the data will be synced by CLI.
        /// </summary>
        protected NCheckResponse<DeviceView> UpdateDevice(Device device, bool update)
        {

            using LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null);
            // The connection is opened explicitly so it stays open for the rest of this context's
            // lifetime. EnsureCreated then builds the schema when the database does not exist yet.
            localDbContext.Database.OpenConnection();
            localDbContext.Database.EnsureCreated();
            // Settings and restricted locations are read before any change and returned as read.
            // Only locations with no PersonID are included, each with its Person and UserGroup
            // navigations.
            var serviceSettings = localDbContext.ServiceSettings.ToList();
            // Only the first device row is read, so the database is treated as holding one device.
            // The same first row is read again after saving.
            Device dbDevice = localDbContext.Devices.Include("DefaultConfiguration").FirstOrDefault();
            var restrictedLocation = localDbContext.RestrictedLocation.Include("Person").Include("UserGroup").Where(x => x.PersonID == null).ToList();
            var customer = localDbContext.Customers.FirstOrDefault();
            // Without any customer row nothing is written. The response carries ERROR, the stored
            // device (null when none exists) and the settings.
            if (customer != null)
            {
                if (dbDevice == null)
                {
                    // The caller's object gets DeviceID -1, while a new row is built from its
                    // fields and bound to the first customer's ID.
                    device.DeviceID = -1;
                    dbDevice = localDbContext.Devices.Add(new Device
                    {
                        DeviceCode = device.DeviceCode,
                        Description = device.Description,
                        Status = device.Status,
                        Blocked = device.Blocked,
                        CustomerID = customer.CustomerID,
                        Application = device.Application,
                        AppVersion = device.AppVersion,
                        HardwareId = device.HardwareId,
                        NetworkId = device.NetworkId,
                        OperatingSystem = device.OperatingSystem,
                        OsVersion = device.OsVersion

                    }).Entity;
                }
                else
                {
                    // With update false, the description, status and blocked flag kept in the
                    // database win. Hardware, network, app and OS fields are refreshed in both
                    // cases.
                    if (update)
                    {
                        dbDevice.Description = device.Description;
                        dbDevice.Status = device.Status;
                        dbDevice.Blocked = device.Blocked;
                    }
                    dbDevice.HardwareId = device.HardwareId;
                    dbDevice.NetworkId = device.NetworkId;
                    dbDevice.AppVersion = device.AppVersion;
                    dbDevice.OperatingSystem = device.OperatingSystem;
                    dbDevice.OsVersion = device.OsVersion;

                }
                // Peripherals are reconciled on the same context before the single SaveChanges, so
                // device and peripheral changes are written together.
                List<Peripheral> connectedPeripherals = UpdatePeripherals(localDbContext, dbDevice, device.Peripherals, update);
                localDbContext.SaveChanges();
                // The returned device is a fresh projection of the first device row. Its
                // Peripherals are replaced by the list UpdatePeripherals returned, which is null
                // when the caller sent no peripheral list.
                var deviceInfo = localDbContext.Devices.Include("DefaultConfiguration").Select(x => new Device()
                {
                    DeviceID = x.DeviceID,
                    DeviceCode = x.DeviceCode,
                    Description = x.Description,
                    Status = x.Status,
                    Blocked = x.Blocked,
                    CustomerID = x.CustomerID,
                    Application = x.Application,
                    AppVersion = x.AppVersion,
                    HardwareId = x.HardwareId,
                    NetworkId = x.NetworkId,
                    OperatingSystem = x.OperatingSystem,
                    OsVersion = x.OsVersion,
                    Peripherals = connectedPeripherals,
                    DefaultConfiguration = x.DefaultConfiguration
                }).FirstOrDefault();
                // When the stored device has no default configuration, the one from the
                // registration settings fills in. This affects only the response, as nothing is
                // saved afterward.
                if (deviceInfo.DefaultConfiguration == null)
                {
                    deviceInfo.DefaultConfiguration = _Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration;
                }
                return new NCheckResponse<DeviceView>()
                {
                    ReturnValue =
                    new DeviceView()
                    {
                        Device = deviceInfo,
                        ServiceSettings = serviceSettings,
                        RestrictedLocation = restrictedLocation
                    },
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "SUCCESS"
                   
                };
            }
            else
            {
                return new NCheckResponse<DeviceView>()
                {
                    ReturnValue = new DeviceView()
                    {
                        Device = dbDevice,
                        ServiceSettings = serviceSettings
                    },
                    StatusCode = NCheckResponseStatus.ERROR,
                    StatusDescription = "Customer data is not avilable in the database"
                };
            }
        }
        /// <summary>
        /// This method allows to update or create the device peripherals.
        /// Test Case: call the method to update or create the device peripheral.
        /// Expected test result: the device peripheral is updated or inserted in db.
        /// </summary>
        private List<Peripheral> UpdatePeripherals(LocalDbContext dbContext, Device device, List<Peripheral> peritherals, bool update = false)
        {
            // Returns null without changes when either argument is null. An empty list still marks
            // every stored peripheral as disconnected and returns an empty list.
            if (device != null && peritherals != null)
            {
                var dbPeripherals = dbContext.Peripherals.Where(x => x.DeviceID == device.DeviceID).ToList();
                // Every stored peripheral of this device starts as disconnected, so any peripheral
                // the caller does not list stays disconnected after the save.
                var connectedPeripherals = dbPeripherals.Where(x => x.IsConnected == true).ToList();
                if (connectedPeripherals != null)
                {
                    foreach (var pheripheral in connectedPeripherals)
                    {
                        pheripheral.IsConnected = false;
                    }
                }
                List<Peripheral> peripherals = new List<Peripheral>();
                foreach (var p in peritherals)
                {
                    // A stored peripheral is matched on name plus type, searched in the list
                    // loaded before the loop. Two incoming entries with the same new name and type
                    // therefore each add a row.
                    var dbPeripheral = dbPeripherals.FirstOrDefault(x => x.PeripheralName == p.PeripheralName && x.PeripheralType == p.PeripheralType);
                    if (dbPeripheral == null)
                    {
                        // New rows link through the Device navigation rather than an ID, so they
                        // also attach to a device added in this same context and not yet saved.
                        dbPeripheral = dbContext.Peripherals.Add(new Peripheral
                        {
                            PeripheralCode = p.PeripheralCode,
                            Device = device,
                            IsConnected = p.IsConnected,
                            PeripheralName = p.PeripheralName,
                            PeripheralType = p.PeripheralType,
                            Status = p.Status
                        }).Entity;
                    }
                    else
                    {
                        // Connection state always follows the input. Name and status change only
                        // when update is true, and since matching already requires equal names,
                        // only the status can actually differ.
                        dbPeripheral.IsConnected = p.IsConnected;
                        if (update)
                        {
                            dbPeripheral.PeripheralName = p.PeripheralName;
                            dbPeripheral.Status = p.Status;
                        }
                    }
                    // The list keeps the input order and holds the tracked entities rather than
                    // the caller's objects.
                    peripherals.Add(dbPeripheral);
                }

                return peripherals;
            }
            return null;
        }

        /// <summary>
        /// This method allows to update or insert user in local database. When insert user is generated automatically passcode, and logs are added.
        /// Test Case: call the method to update or insert a new user 
        /// Expected test result: user is updated or inserted correctly with generated passcode, audit/audit data logs are inserted
        /// </summary>
        public NCheckResponse<Person> UpdatePerson(Person person)
        {
            // The audit entry uses local time and a fixed username, while the person timestamps
            // set below use UTC.
            AuditLog auditLog = new AuditLog();
            auditLog.CreatedAt = DateTime.Now;
            auditLog.ModifiedAt = DateTime.Now;
            auditLog.Username = "Admin";

            // Checks run in the order first name, last name, employee code. The first failure
            // returns its status without opening the database.
            if (String.IsNullOrEmpty(person.FirstName))
            {
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.FIRST_NAME_EMPTY,
                    ReturnValue = null,
                    StatusDescription = "First name is empty."
                };
            }
            if (String.IsNullOrEmpty(person.LastName))
            {
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.LAST_NAME_EMPTY,
                    ReturnValue = null,
                    StatusDescription = "Last name is empty."
                };
            }
            if (String.IsNullOrEmpty(person.EmployeeCode))
            {
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.INVALID_EMPCODE,
                    ReturnValue = null,
                    StatusDescription = "Empty employee codes are not allowed."
                };
            }
            using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
            {
                // The employee code must not belong to another person. Excluding the same PersonID
                // lets a person be saved again with its own code.
                var personByEmpCode = dbContext.People.Where(x => x.EmployeeCode == person.EmployeeCode && x.PersonID != person.PersonID).FirstOrDefault();

                if (personByEmpCode != null)
                {
                    return new NCheckResponse<Person>
                    {
                        StatusCode = NCheckResponseStatus.INVALID_EMPCODE,
                        ReturnValue = null,
                        StatusDescription = "Employee code already assigned."
                    };

                }



                if (!string.IsNullOrEmpty(person.EMail))
                {
                    //Hard coded query for case insensitive comparison.
                    var peopleWithEMail = dbContext.People.FromSqlRaw("SELECT * from person Where email={0} COLLATE NOCASE", person.EMail).FirstOrDefault();

                    if (peopleWithEMail != null && peopleWithEMail.PersonID != person.PersonID)
                    {
                        return new NCheckResponse<Person>
                        {
                            StatusCode = NCheckResponseStatus.EMAIL_ALREADY_TAKEN,
                            ReturnValue = null,
                            StatusDescription = "EMail already assigned."
                        };

                    }

                }

                Person dbPerson = null;
                // A PersonID of zero or less, or one not found in the table, leads to inserting a
                // new person rather than failing.
                if (person.PersonID > 0)
                {
                    dbPerson = dbContext.People.Where(x => x.PersonID == person.PersonID).FirstOrDefault();
                }
                if (dbPerson == null)
                {
                    // A new person gets a default pass assignment valid from now. Its pass carries
                    // three ID entries, RFID, finger and face, each holding the employee code.
                    dbPerson = dbContext.People.Add(new Person
                    {
                        SystemId = null,
                        CreatedAt = DateTime.UtcNow,
                        PassAssignments = new List<PassAssignment>
                        {
                            new PassAssignment
                            {
                                ValidFrom = DateTime.Now,
                                Pass = new Pass
                                {
                                    PassCode = "Default user pass",
                                    PassIdData = new List<PassIdData>
                                    {
                                        new PassIdData
                                        {
                                            PassIdType = PeripheralType.RFID,
                                            Data = person.EmployeeCode
                                        },
                                        new PassIdData
                                        {
                                            PassIdType = PeripheralType.FINGER,
                                            Data = person.EmployeeCode
                                        },
                                        new PassIdData
                                        {
                                            PassIdType = PeripheralType.FACE,
                                            Data = person.EmployeeCode
                                        }
                                    }
                                }
                            }
                        }

                    }).Entity;
                    auditLog.AuditAction = AuditAction.ADD_PERSON;
                    auditLog.Description = "Added person";

                }
                else
                {
                    // The state before changes is serialized only for an existing person. A
                    // serialization error is logged, and BeforeAction stays unset while the update
                    // goes on.
                    try
                    {
                        var json = new JsonSerializer();
                        var jsonPerson = JsonConvert.SerializeObject(dbPerson, new ByteArrayConverter());
                        auditLog.BeforeAction = jsonPerson;
                    }
                    catch (Exception es)
                    {
                        _logger.Error(es);
                    }

                    auditLog.AuditAction = AuditAction.MODIFY_PERSON;
                    auditLog.Description = "Modified person";
                }

                // These fields are copied for new and existing people alike. SystemId and pass
                // assignments are left as they are for an existing person.
                dbPerson.FirstName = person.FirstName;
                dbPerson.LastName = person.LastName;
                dbPerson.CustomerID = person.CustomerID;
                dbPerson.EmployeeCode = person.EmployeeCode;
                dbPerson.thumbnail = person.thumbnail;
                dbPerson.EMail = person.EMail;
                dbPerson.Telephone = person.Telephone;
                dbPerson.Address1 = person.Address1;
                dbPerson.Address2 = person.Address2;
                dbPerson.City = person.City;
                dbPerson.Country = person.Country;
                dbPerson.State = person.State;
                dbPerson.ZipCode = person.ZipCode;
                // ModifiedAt and SyncStatus PENDING are set on every call, whether the person is
                // new or modified.
                dbPerson.ModifiedAt = DateTime.UtcNow;
                dbPerson.SyncStatus = SyncStatus.PENDING;
                // Saving the person first means AfterAction serializes the state as it stands
                // after that save.
                dbContext.SaveChanges();
                try
                {
                    var json = new JsonSerializer();
                    var jsonPerson = JsonConvert.SerializeObject(dbPerson, new ByteArrayConverter());
                    auditLog.AfterAction = jsonPerson;
                }
                catch (Exception es)
                {
                    _logger.Error(es);
                }
                // The audit entry goes in a second save. With no catch in this method, a failure
                // there propagates after the person is already saved.
                dbContext.AuditLogs.Add(auditLog);
                dbContext.SaveChanges();
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = dbPerson,
                    StatusDescription = "User is updated."
                };
            }
        }
    }


}
