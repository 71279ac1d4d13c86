/*
 * Serves admin requests against a local database, each public method opening its own
 * LocalDbContext on the path from DbHelper.GetCurrentDbPath and wrapping the outcome in an
 * NCheckResponse with a status code and description. The constructor takes client info, settings
 * and the licensing and biometric services from the Prism container. The service type in settings
 * (Standalone, Cloud or OnPremises) decides how a delete is marked and how a login is checked.
 * Deletes, logins and logouts also write AuditLog rows under the fixed user name "Admin", and
 * event lookups load related rows eagerly with Include, then trim close-match lists to accepted
 * entries before returning them.
 */
using BCrypt.Net;
using CsvHelper.Configuration;
using CsvHelper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Set once in the constructor and read by the methods below to find the database and to
        /// choose the service-type branch.
        /// </summary>
        ClientInfo _clientInfo;
        Settings _Settings;
        ILicensingService _LicensingService;
        IBiometricService _BiometricService;

        private static readonly ILogger _logger = LoggerManager.GetLogger(typeof(NCheckStandaloneAdminService));
        /// <summary>
        /// Resolves everything through Prism's static ContainerLocator, so the container must exist
        /// and hold registrations for ClientInfo, INCheckSettings, ILicensingService and
        /// IBiometricService before this service is created; a missing registration makes Resolve
        /// throw here rather than later.
        /// </summary>
        public NCheckStandaloneAdminService()
        {
            var container = ContainerLocator.Container;
            _clientInfo = container.Resolve<ClientInfo>();
            _Settings = container.Resolve<INCheckSettings>().Settings;
            _LicensingService = container.Resolve<ILicensingService>();
            _BiometricService = container.Resolve<IBiometricService>();
        }



        /// <summary>
        /// Picks DBPath when the service type is Standalone and DBPathOffline for every other
        /// service type.
        /// </summary>
        string dbPath()
        {
            string path = "";
            path = _clientInfo.DBPath;
            if (_Settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
            {
                path = _clientInfo.DBPathOffline;
            }
            return path;
        }

        /// <summary>
        /// Soft-deletes a person by setting IsDeleted instead of removing the row, then records an
        /// audit entry; returns USER_NOT_AVAILABLE with a null ReturnValue when no person has the
        /// given id.
        /// </summary>
        public NCheckResponse<Person> DeletePerson(long personId)
        {


            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {


                // A tracked query, so the flag changes made below are written by the following
                // SaveChanges without an explicit Update call.
                var person = dbContext.People.FirstOrDefault(x => x.PersonID == personId);
                if (person != null)
                {
                    // For Cloud and OnPremises the row is also stamped with a UTC ModifiedAt and
                    // its SyncStatus set to PENDING; Standalone only sets the flag.
                    if (_Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud ||
                _Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises)
                    {
                        person.IsDeleted = true;
                        person.ModifiedAt = DateTime.UtcNow;
                        person.SyncStatus = SyncStatus.PENDING;
                    }
                    else
                    {
                        person.IsDeleted = true;
                    }
                }
                // Runs even when no person was found, in which case there is nothing to save; the
                // delete is committed here, before the audit row exists, so a failure in the audit
                // step below leaves the delete in place.
                dbContext.SaveChanges();


                if (person != null)
                {
                    var auditLog = new AuditLog();
                    auditLog.AuditAction = AuditAction.DELETE_PERSON;
                    auditLog.CreatedAt = DateTime.Now;
                    auditLog.ModifiedAt = DateTime.Now;
                    auditLog.Description = "Deleted person";
                    auditLog.Username = "Admin";
                    // A serialization failure is only logged, and the audit row is still saved
                    // with BeforeAction left unset.
                    try
                    {
                        var serializer = new JsonSerializer();
                        // ByteArrayConverter is passed so byte-array properties on the person go
                        // through that converter when serialized.
                        string jsonp = JsonConvert.SerializeObject(person, new ByteArrayConverter());
                        auditLog.BeforeAction = jsonp;
                    }
                    catch (Exception e)
                    {

                        _logger.Error(e);
                    }
                    dbContext.AuditLogs.Add(auditLog);
                    dbContext.SaveChanges();
                }

                // The returned person is the tracked entity after the change, so its IsDeleted is
                // already true.
                return new NCheckResponse<Person>()
                {
                    StatusCode = person != null ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.USER_NOT_AVAILABLE,
                    ReturnValue = person,
                    StatusDescription = person != null ? "User is deleted." : "User is not found.",
                };
            }
        }

        /// <summary>
        /// Reads a person and its active authentication data without change tracking; reports
        /// SUCCESS even when the id is unknown, so callers must check ReturnValue for null.
        /// </summary>
        public NCheckResponse<Person> GetPerson(long personId)
        {

            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {

                var person = dbContext.People.AsNoTracking().Where(x => x.PersonID == personId).FirstOrDefault();
                // Loaded with a second query, not Include, so entries with IsDeleted set are left
                // out; it runs even when the person is missing, and its result is then discarded.
                var autData = dbContext.AuthenticationData.AsNoTracking().Where(x => x.PersonID == personId && x.IsDeleted == false).ToList();
                if (person != null)
                {
                    person.AuthenticationData = autData;
                }

                return new NCheckResponse<Person>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = person,
                    StatusDescription = "get person is successfull",
                };
            }
        }
        /// <summary>
        /// Loads one unidentified event with its person, id data and close matches (each with its
        /// person); a missing id gives ERROR with a null value, and database exceptions are not
        /// caught here.
        /// </summary>
        public NCheckResponse<UnIdentifiedEventLog> GetUnidentifiedEvent(long id)
        {

            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {
                var record = dbContext.UnidentifiedEventLogs.Include(x => x.Person).
                    Include(x => x.UnIdentifiedIdData).Include(x => x.CloseMatchData).ThenInclude(x => x.Person)
                    .Where(x => x.UnIdentifiedEventLogID == id).FirstOrDefault();


                if (record == null)
                {
                    return new NCheckResponse<UnIdentifiedEventLog>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = null,
                        StatusDescription = "get unidentified event log is failed",
                    };
                }





                // Replaces the loaded collection with only the accepted close matches, so the
                // caller never sees rejected or undecided ones; an empty or null collection is
                // left as it is.
                if (record.CloseMatchData != null && record.CloseMatchData.Count > 0)
                {
                    var closeMatch = record.CloseMatchData.Where(x => x.Accepted == true).ToList();
                    record.CloseMatchData = closeMatch;
                }

                return new NCheckResponse<UnIdentifiedEventLog>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = record,
                    StatusDescription = "get unidentified event log is successfull",
                };
            }

        }


        /// <summary>
        /// Same shape as GetUnidentifiedEvent but for EventLogs, with EventLogData and CloseMatches
        /// included.
        /// </summary>
        public NCheckResponse<EventLog> GetEventLog(long id)
        {

            // Any exception is turned into the same ERROR response as a missing record, without
            // logging, so callers cannot tell the two cases apart.
            try
            {
                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {

                    var record = dbContext.EventLogs.Include(x => x.Person)
                        .Include(x => x.EventLogData).Include(x => x.CloseMatches).ThenInclude(x => x.Person)
                        .Where(x => x.EventLogID == id).FirstOrDefault();
                    if (record == null)
                    {
                        return new NCheckResponse<EventLog>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = null,
                            StatusDescription = "get event log is failed",
                        };
                    }

                    // Keeps only close matches whose Accepted is true; for example three loaded
                    // matches with one accepted leave a list of one.
                    if (record.CloseMatches != null && record.CloseMatches.Count > 0)
                    {
                        var closeMatch = record.CloseMatches.Where(x => x.Accepted == true).ToList();
                        record.CloseMatches = closeMatch;

                    }

                    return new NCheckResponse<EventLog>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = record,
                        StatusDescription = "get event log is successfull",
                    };
                }
            }
            catch (Exception)
            {

                return new NCheckResponse<EventLog>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "get event log is failed",
                };
            }

        }

        /// <summary>
        /// Finds the first person whose EmployeeCode equals the given code exactly and loads all of
        /// their authentication data; SUCCESS is returned with a null value when nothing matches.
        /// </summary>
        public NCheckResponse<NCheck.Core.Model.Person> FindPersonByEmployeeCode(string employeeCode)
        {
            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {

                var person = dbContext.People.Include("AuthenticationData").Where(x => x.EmployeeCode == employeeCode)
                    .FirstOrDefault();

                // Fills DefaultAthuenticationData with the first loaded entry, in whatever order
                // the query returned them; a person with no entries keeps that property untouched.
                if (person != null && person.AuthenticationData != null && person.AuthenticationData.Count > 0)
                {
                    person.DefaultAthuenticationData = person.AuthenticationData[0];
                }

                return new NCheckResponse<Person>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = person,
                    StatusDescription = "get person is successfull",
                };
            }
        }





        /// <summary>
        /// Checks admin credentials in a way that depends on the service type; every successful
        /// path writes a LOGIN audit row before returning true, and every failure returns false
        /// with ERROR.
        /// </summary>
        public NCheckResponse<bool> LogIn(string userName, string password)
        {


            try
            {

                // Standalone checks against the local OAuth2Users table, Cloud and OnPremises
                // against a stored device setting, and any other service type fails straight away.
                if (_Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
                {
                    using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                    {
                        // When the setting allows an empty password, the supplied user name and
                        // password are not examined at all.
                        if (_Settings.IsEmptyPasswordAllow == true)
                        {
                            dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                            {
                                AuditAction = AuditAction.LOGIN,
                                Description = "Successfully logged in",
                                Username = "Admin",
                                CreatedAt = DateTime.Now,
                                ModifiedAt = DateTime.Now
                            });
                            dbContext.SaveChanges();
                            return new NCheckResponse<bool>()
                            {
                                ReturnValue = true,
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Log in success",
                            };
                        }

                        // Matches user names case-insensitively by lowering both sides, so "Admin"
                        // and "admin" find the same row; a null userName throws and ends in the
                        // catch below.
                        var oAuthUser = dbContext.OAuth2Users
                            .FirstOrDefault(x => x.UserName.ToLower() == userName.ToLower());

                        // The entered password is checked against the stored value through
                        // PasswordHelper.ValidatePassword; an unknown user and a wrong password
                        // give the same failure response.
                        if (oAuthUser != null && PasswordHelper.ValidatePassword(password, oAuthUser.Password))
                        {
                            dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                            {
                                AuditAction = AuditAction.LOGIN,
                                Description = "Successfully logged in",
                                Username = "Admin",
                                CreatedAt = DateTime.Now,
                                ModifiedAt = DateTime.Now
                            });
                            dbContext.SaveChanges();
                            return new NCheckResponse<bool>()
                            {

                                ReturnValue = true,
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Log in success",
                            };
                        }
                        else
                        {
                            return new NCheckResponse<bool>()
                            {

                                ReturnValue = false,
                                StatusCode = NCheckResponseStatus.ERROR,
                                StatusDescription = "Log in failed",
                            };
                        }

                    }

                }
                else if (_Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud ||
                   _Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises)

                {
                    using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                    {

                        // Reads the PASSWORD key from the device settings; when there is no such
                        // entry, or its Value is null, login succeeds without comparing anything.
                        var configpassword = DeviceSettingsUtils.GetValueFor(ServiceSettingKey.PASSWORD);
                        if (configpassword == null)
                        {
                            dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                            {
                                AuditAction = AuditAction.LOGIN,
                                Description = "Successfully logged in",
                                Username = "Admin",
                                CreatedAt = DateTime.Now,
                                ModifiedAt = DateTime.Now
                            });
                            dbContext.SaveChanges();
                            return new NCheckResponse<bool>()
                            {
                                ReturnValue = true,
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Log in success",
                            };
                        }

                        if (configpassword.Value == null)
                        {
                            dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                            {
                                AuditAction = AuditAction.LOGIN,
                                Description = "Successfully logged in",
                                Username = "Admin",
                                CreatedAt = DateTime.Now,
                                ModifiedAt = DateTime.Now
                            });
                            dbContext.SaveChanges();
                            return new NCheckResponse<bool>()
                            {
                                ReturnValue = true,
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Log in success",
                            };
                        }

                        // An exact, case-sensitive string comparison of the entered password with
                        // the stored value.
                        if (configpassword.Value == password)
                        {
                            dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                            {
                                AuditAction = AuditAction.LOGIN,
                                Description = "Successfully logged in",
                                Username = "Admin",
                                CreatedAt = DateTime.Now,
                                ModifiedAt = DateTime.Now
                            });
                            dbContext.SaveChanges();
                            return new NCheckResponse<bool>()
                            {
                                ReturnValue = true,
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Log in success",
                            };
                        }

                    }

                    // Reached only when a stored password exists and differs from the one entered.
                    return new NCheckResponse<bool>()
                    {

                        ReturnValue = false,
                        StatusCode = NCheckResponseStatus.ERROR,
                        StatusDescription = "Log in failed",
                    };

                }
                else
                {
                    return new NCheckResponse<bool>()
                    {

                        ReturnValue = false,
                        StatusCode = NCheckResponseStatus.ERROR,
                        StatusDescription = "Log in failed",
                    };
                }
            }
            catch (Exception e)
            {
                // Any exception from the settings, the database or the password check is logged
                // and reported as an ordinary failed login.
                _logger.Error(e);
                return new NCheckResponse<bool>()
                {

                    ReturnValue = false,
                    StatusCode = NCheckResponseStatus.ERROR,
                    StatusDescription = "Log in failed",
                };
            }





        }

        /// <summary>
        /// Always writes a LOGOUT audit row under "Admin"; it keeps no session state, so it
        /// succeeds whether or not a login happened.
        /// </summary>
        public NCheckResponse<bool> Logout()
        {
            try
            {
                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    dbContext.AuditLogs.Add(new NCheck.Core.Model.AuditLog()
                    {
                        AuditAction = AuditAction.LOGOUT,
                        Description = "Successfully logged out",
                        Username = "Admin",
                        CreatedAt = DateTime.Now,
                        ModifiedAt = DateTime.Now
                    });

                    dbContext.SaveChanges();

                    return new NCheckResponse<bool>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = true,
                        StatusDescription = "Successfully logged out",
                    };
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while logging out",
                };
            }

        }
        /// <summary>
        /// Pages through people filtered by a prefix and sorted either by employee code or by name;
        /// a null orderBy throws, because Equals is called on it directly.
        /// </summary>
        public NCheckResponse<List<Person>> SearchPeople(int start, int size, string stratWith, string orderBy, string orderDir)
        {

            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {


                // The query is built up step by step and runs only at ToList in the response, so
                // filter, sort and paging all reach the database as one query.
                IQueryable<Person> records = dbContext.People;

                //sorting by employee ID
                if (orderBy.Equals("employeecode", StringComparison.CurrentCultureIgnoreCase))
                {

                    // For employee-code sorting, stratWith is treated as one prefix of
                    // EmployeeCode, commas included.
                    if (!string.IsNullOrEmpty(stratWith))
                    {
                        records = records.Where(x => x.EmployeeCode.StartsWith(stratWith));
                    }

                    // Only "desc" in any casing sorts descending; any other value, including null,
                    // sorts ascending.
                    if (string.Equals(orderDir, "desc", StringComparison.CurrentCultureIgnoreCase))
                    {
                        records = records.OrderByDescending(x => x.EmployeeCode);
                    }
                    else
                    {
                       records = records.OrderBy(x => x.EmployeeCode);
                    }

                }
                else
                {


                    // For name sorting, a comma splits stratWith into a first-name prefix and a
                    // last-name prefix.
                    if (!string.IsNullOrEmpty(stratWith))
                    {

                        // For example "Ann,Sm" gives FirstName starting with "Ann" and LastName
                        // starting with "Sm"; "Ann,Sm,Lee" ignores "Lee"; "Ann," gives an empty
                        // last-name prefix that matches every last name; "Ann" alone filters only
                        // FirstName.
                        var startWiths = new List<string>(stratWith.Split(new char[] { ',' }));
                        if (startWiths.Count > 1)
                        {
                            records = records.Where(x => x.FirstName.StartsWith(startWiths[0]) && x.LastName.StartsWith(startWiths[1]));
                        }
                        else
                        {
                            records = records.Where(x => x.FirstName.StartsWith(stratWith));
                        }

                    }

                    // The direction applies to FirstName only; LastName is always ascending within
                    // equal first names.
                    if (string.Equals(orderDir, "desc", StringComparison.CurrentCultureIgnoreCase))
                    {
                        records = records.OrderByDescending(x => x.FirstName).ThenBy(x1 => x1.LastName);
                    }
                    else
                    {
                        records = records.OrderBy(x => x.FirstName).ThenBy(x1 => x1.LastName);
                    }


                }

                // Paging applies only when size is positive, so size 0 returns every match; a
                // negative start counts as 0, and start 20 with size 10 returns the 21st to 30th
                // matches in sorted order.
                if (size > 0)
                {
                  records = records.Skip(start > 0 ? start : 0).Take(size);
                }


                return new NCheckResponse<List<Person>>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = records.ToList(),
                    StatusDescription = "Search user is successfull.",
                };
            }
        }


        /// <summary>
        /// Returns unidentified id data whose event's local time falls on any day from fromDate to
        /// toDate, optionally limited to certain subtypes; errors are logged and give ERROR with a
        /// null list.
        /// </summary>
        public  NCheckResponse<List<UnIdentifiedIdData>> GetUnIdentifiedIdData(DateTime fromDate, DateTime toDate, List<PeripheralType?> modality = null)
        {
            try
            {

                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {



                    // Only the Date parts are compared, so both ends are inclusive whole days
                    // whatever the time of day passed in; a null modality applies no subtype
                    // filter, while an empty list matches nothing.
                    var response = dbContext.UnIdentifiedIdData.Include("UnIdentifiedEventLog").Include("Peripheral").Where(x =>
                       x.UnIdentifiedEventLog.timeLocal.Date >= fromDate.Date
          && x.UnIdentifiedEventLog.timeLocal.Date <= toDate.Date
          && (modality == null || modality.Contains(x.IdDataSubType))).ToList();




                    // An empty list, not null, is returned with SUCCESS when nothing falls in the
                    // range.
                    return new NCheckResponse<List<UnIdentifiedIdData>>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = response,
                        StatusDescription = "Un identified data successfully retrieved.",
                    };

                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheckResponse<List<UnIdentifiedIdData>>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Failed to retrive un identified data",
                };


            }
        }
    }
}
