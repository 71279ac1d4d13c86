/*
 * Pulls person changes from a remote service page by page and mirrors them into the local
 * database, returning whether every requested page was handled without error. Each page runs in
 * two phases. First, every listed person gets a thumbnail and a per-person update (authentication,
 * roster, restricted-location and leave data), collected into dictionaries keyed by SystemId. Then
 * each person is written in its own context and transaction, and deleted people are removed
 * together with their dependent rows. After each page the changed people are published through the
 * event aggregator, along with a user count and a progress step; on failure or interruption, the
 * last committed person's ModifiedAt and server PersonID are stored in the offline sync status as
 * a resume point.
 */
using Common.UI;
using Common.UI.EventAggregators;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Action = System.Action;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// The attribute asks the runtime to keep this method as its own call frame rather than
        /// inlining it. Returns false at once when the remote service or registration info is
        /// missing. Otherwise it returns true only if all requested pages were fetched and written,
        /// and false on any failure or interruption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SynchronizePersonUpdateFromServer(DateTime requestEndIterval, long pagenum)
        {
            Settings oSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            // The remote service is resolved by the name "NCheckRemoteService", so the
            // registration under that name handles every remote call below.
            INCheckService oNCheckRemoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            // Without RegistrationInfo the version check further down could not read ServiceInfo,
            // so the method stops before making any request or writing any log entry.
            if ((oNCheckRemoteService == null) || (oSettings.RegistrationInfo == null))
            {
                return false;
            }
            logger.Info("Synchronizing persons from server to client");
            // Starts true and is flipped to false by every failure or interrupt path. It is both
            // the return value and the signal that ends paging after the current page.
            bool serverSyncSucess = true;
            try
            {
                // page counts from 1 and pageCount starts at 0, so the do-while below always makes
                // one request and only keeps going once the server has reported TotalPages.
                int page = 1;
                int pageCount = 0;
                var response = new NCheckResponse<PageData<Person>>();
                do
                {
                    // The resume point starts each page at the method's inputs and moves forward
                    // only as persons commit. If nothing on the page commits, a failure saves the
                    // inputs unchanged.
                    DateTime requestEndDate = requestEndIterval;
                    long requestStartId = pagenum;
                    // Only page changes between iterations. The end-time and pagenum arguments are
                    // the same for every request, and the literal 20 is passed through as given.
                    response = oNCheckRemoteService.GetUpdatedPersons(requestEndIterval, 20, page, pagenum);
                    // A non-success page status ends the loop at once, without touching the
                    // database or saving a resume point.
                    if (response.StatusCode != NCheckResponseStatus.SUCCESS)
                    {
                        logger.Error(response.StatusDescription);
                        serverSyncSucess = false;
                        break;
                    }
                    if (response.ReturnValue != null)
                    {
                        logger.Info("Get person updates from server");
                        // The four dictionaries are rebuilt for each page and keyed by the
                        // person's SystemId. If the same SystemId appears twice on a page, the
                        // later response replaces the earlier one.
                        Dictionary<string, List<AuthenticationData>> authenticationDataAll = new Dictionary<string, List<AuthenticationData>>();
                        Dictionary<string, List<RosterItem>> rosterItemsAll = new Dictionary<string, List<RosterItem>>();
                        Dictionary<string, List<RestrictedLocation>> restricedLocationsAll = new Dictionary<string, List<RestrictedLocation>>();
                        Dictionary<string, List<LeaveAndMission>> leaveAndMissionAll = new Dictionary<string, List<LeaveAndMission>>();
                        foreach (var person in response.ReturnValue.Data)
                        {
                            // A thumbnail failure is not an error: the person keeps whatever
                            // thumbnail came with the page data. A successful response is decoded
                            // from Base64, and a malformed string throws to the outer catch,
                            // ending the whole sync with false.
                            var avatarResponse = oNCheckRemoteService.GetPersonThumbnail(person.SystemId);
                            if (avatarResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                person.thumbnail = Convert.FromBase64String(avatarResponse.ReturnValue);
                            }
                            NCheckResponse<PersonUpdateData> responsePersonUpdate = null;
                            // True when the client fails the server's minimum-version check, or
                            // when the application name equals the STANDARD client's name. It is
                            // passed as the second argument of GetPersonUpdates and also gates
                            // biometric extraction; for example, a compatible STANDARD client
                            // still gets true through the name comparison.
                            var supportDoSynchrocalulation = !clientInfo.IsServerCompetible(oSettings.RegistrationInfo.ServiceInfo.MinClientVersion) || String.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0;
                            if (supportDoSynchrocalulation)
                            {
                                responsePersonUpdate = oNCheckRemoteService.GetPersonUpdates(person.SystemId, true, true);
                            }
                            else
                            {
                                responsePersonUpdate = oNCheckRemoteService.GetPersonUpdates(person.SystemId, false, true);
                            }
                            // When this call fails the person gets no dictionary entries. In the
                            // write phase its own fields are still saved, but the whole
                            // replacement of authentication, roster, leave and restricted-location
                            // data is skipped, so the existing local rows stay.
                            if (responsePersonUpdate.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                var authenticationData = responsePersonUpdate.ReturnValue?.AuthenticationData;
                                if (supportDoSynchrocalulation && authenticationData != null)
                                {
                                    if (biometricService != null)
                                    {
                                        BiometricType[] biometricModalities = { BiometricType.IRIS, BiometricType.FINGER, BiometricType.FACE };
                                        var biometricData = authenticationData?.Where(x => biometricModalities.Contains(x.Modality)).ToList();
                                        // Extraction runs only when at least one entry has IRIS,
                                        // FINGER or FACE modality, and then the whole
                                        // authentication list is passed, not just the biometric
                                        // entries. A list holding only other modalities is stored
                                        // without extraction.
                                        if (biometricData?.Count > 0)
                                        {
                                            biometricService.Extract(authenticationData);
                                        }
                                    }
                                    else
                                    {
                                        // A missing biometric service only logs an error; the
                                        // authentication data is still stored below and later
                                        // written without extraction.
                                        logger.Error("Biometric extractor service is not available");
                                    }
                                }

                                // Authentication data is stored even when null, unlike the three
                                // lists below, because the key's presence is what later enables
                                // the related-data rewrite for this person. A null value ends with
                                // the person's local authentication rows deleted and none added.
                                if (!authenticationDataAll.ContainsKey(person.SystemId))
                                {
                                    authenticationDataAll.Add(person.SystemId, authenticationData);
                                }
                                else
                                {
                                    authenticationDataAll[person.SystemId] = authenticationData;
                                }
                                var rosterItems = responsePersonUpdate.ReturnValue?.RosterItems;
                                // Null roster, restricted-location or leave lists leave no key. In
                                // the write phase this reads as an empty list, so the person's
                                // existing local rows of that kind are still cleared.
                                if (rosterItems != null)
                                {
                                    if (!rosterItemsAll.ContainsKey(person.SystemId))
                                    {
                                        rosterItemsAll.Add(person.SystemId, rosterItems);
                                    }
                                    else
                                    {
                                        rosterItemsAll[person.SystemId] = rosterItems;
                                    }
                                }
                                var restrictedLocations = responsePersonUpdate.ReturnValue?.RestrictedLocations;
                                if (restrictedLocations != null)
                                {
                                    if (!restricedLocationsAll.ContainsKey(person.SystemId))
                                    {
                                        restricedLocationsAll.Add(person.SystemId, restrictedLocations);
                                    }
                                    else
                                    {
                                        restricedLocationsAll[person.SystemId] = restrictedLocations;
                                    }
                                }
                                var leaveAndMissions = responsePersonUpdate.ReturnValue?.LeaveAndMissions;
                                if (leaveAndMissions != null)
                                {
                                    if (!leaveAndMissionAll.ContainsKey(person.SystemId))
                                    {
                                        leaveAndMissionAll.Add(person.SystemId, leaveAndMissions);
                                    }
                                    else
                                    {
                                        leaveAndMissionAll[person.SystemId] = leaveAndMissions;
                                    }
                                }
                            }
                        }

                        logger.Info("Get person updates from server finished");

                        logger.Info("Write person updates to databse");
                        // Collects every person added, changed or deleted on this page, in write
                        // order; this is the list carried by the event published after the loop.
                        List<Person> modifiedPersons = new List<Person>();
                        // Settings are resolved again, so the database path and any resume point
                        // saved on failure both come from the current settings instance rather
                        // than the one read at entry.
                        oSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                        foreach (var serverPerson in response.ReturnValue.Data)
                        {                            
                            // The server PersonID is read first because the insert branch below
                            // overwrites serverPerson.PersonID with 0. This saved value is what
                            // becomes the resume point.
                            var serverPersonId = serverPerson.PersonID;
                            // Each person gets its own context and transaction. A failure
                            // therefore rolls back only that person and leaves earlier persons on
                            // the page committed.
                            using (var localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, oSettings), clientInfo.Application))
                            {
                                using (var transaction = localDbContext.Database.BeginTransaction())
                                { 
                                    // Holds the local primary key of the person being written.
                                    // Every dependent row below is pointed at this key rather than
                                    // at the server's PersonID.
                                    var local_id = (long)0;
                                    try
                                    {
                                        if (serverPerson.IsDeleted)
                                        {
                                            // A deleted person with no local match changes
                                            // nothing, yet the transaction still commits and the
                                            // resume point still advances past it.
                                            var localPerson = localDbContext.People.Where(x => x.SystemId == serverPerson.SystemId)?.FirstOrDefault();
                                            if (localPerson != null)
                                            {
                                                // Dependent rows are removed before the person
                                                // itself: authentication data, event logs,
                                                // unidentified event logs and roster items linked to
                                                // this PersonID.
                                                var personAuthenticationDatas = localDbContext.AuthenticationData.Where(x => x.PersonID == localPerson.PersonID)?.ToList();
                                                if (personAuthenticationDatas != null)
                                                {
                                                    localDbContext.AuthenticationData.RemoveRange(personAuthenticationDatas);
                                                }
                                                var personEventLogs = localDbContext.EventLogs.Where(x => x.PersonID == localPerson.PersonID)?.ToList();
                                                if (personEventLogs != null)
                                                {
                                                    localDbContext.EventLogs.RemoveRange(personEventLogs);
                                                }
                                                var personUnManagedEventLogs = localDbContext.UnidentifiedEventLogs.Where(x => x.PersonID == localPerson.PersonID)?.ToList();
                                                if (personUnManagedEventLogs != null)
                                                {
                                                    localDbContext.UnidentifiedEventLogs.RemoveRange(personUnManagedEventLogs);
                                                }
                                                var rosterItem = localDbContext.RosterItems.Include("Person").Where(x => x.PersonID != null && x.PersonID == localPerson.PersonID)?.ToList();
                                                if (rosterItem != null)
                                                {
                                                    localDbContext.RosterItems.RemoveRange(rosterItem);
                                                }
                                                // IsDeleted is set on the tracked entity before
                                                // removal, so its entry in the published list
                                                // carries true even though its row is gone.
                                                localPerson.IsDeleted = true;
                                                modifiedPersons.Add(localPerson);
                                                localDbContext.People.Remove(localPerson);
                                                // The deletes are saved inside this person's
                                                // transaction and become permanent only at the
                                                // commit further down.
                                                localDbContext.SaveChanges();
                                            }
                                        }
                                        else
                                        {
                                            var localPerson = localDbContext.People.Where(x => x.SystemId == serverPerson.SystemId)?.FirstOrDefault();
                                            // First throws when the Customers table is empty; that
                                            // exception is caught below, which rolls back this
                                            // person and stops the page. Every person and
                                            // restricted location written here gets this first
                                            // customer's ID, whatever the server sent.
                                            var customerId = localDbContext.Customers.First().CustomerID;
                                            if (localPerson != null)
                                            {                                                
                                                // For an existing person, fields are overwritten
                                                // from the server copy and saved right away.
                                                // SyncStatus is not copied on this path, while a new
                                                // insert does copy it.
                                                local_id = localPerson.PersonID;
                                                localPerson.FirstName = serverPerson.FirstName;
                                                localPerson.LastName = serverPerson.LastName;
                                                localPerson.EMail = serverPerson.EMail;
                                                localPerson.Blocked = serverPerson.Blocked;
                                                localPerson.CreatedAt = serverPerson.CreatedAt;
                                                localPerson.ModifiedAt = serverPerson.ModifiedAt;
                                                localPerson.EmployeeCode = serverPerson.EmployeeCode;
                                                localPerson.Telephone = serverPerson.Telephone;
                                                localPerson.Address1 = serverPerson.Address1;
                                                localPerson.Address2 = serverPerson.Address2;
                                                localPerson.City = serverPerson.City;
                                                localPerson.Country = serverPerson.Country;
                                                localPerson.State = serverPerson.State;
                                                localPerson.ZipCode = serverPerson.ZipCode;
                                                localPerson.SystemId = serverPerson.SystemId;
                                                localPerson.IsDeleted = serverPerson.IsDeleted;
                                                localPerson.thumbnail = serverPerson.thumbnail;
                                                localPerson.CustomerID = customerId;
                                                localPerson.RFIDCode = serverPerson.RFIDCode;
                                                localPerson.Barcode = serverPerson.Barcode;
                                                localDbContext.SaveChanges();
                                                modifiedPersons.Add(localPerson);
                                            }
                                            else
                                            {
                                                // These two writes change the server object itself,
                                                // not the new entity. PersonID is zeroed here, which
                                                // is why its original value was captured earlier.
                                                serverPerson.CustomerID = localDbContext.Customers.FirstOrDefault().CustomerID;
                                                serverPerson.PersonID = 0;
                                                // The new entity takes its fields from the server
                                                // object but gets no PersonID, so SaveChanges
                                                // assigns one.
                                                var newPerson = localDbContext.People.Add(new Person
                                                {
                                                    FirstName = serverPerson.FirstName,
                                                    LastName = serverPerson.LastName,
                                                    EMail = serverPerson.EMail,
                                                    Blocked = serverPerson.Blocked,
                                                    CreatedAt = serverPerson.CreatedAt,
                                                    ModifiedAt = serverPerson.ModifiedAt,
                                                    EmployeeCode = serverPerson.EmployeeCode,
                                                    Telephone = serverPerson.Telephone,
                                                    Address1 = serverPerson.Address1,
                                                    Address2 = serverPerson.Address2,
                                                    City = serverPerson.City,
                                                    Country = serverPerson.Country,
                                                    State = serverPerson.State,
                                                    ZipCode = serverPerson.ZipCode,
                                                    SystemId = serverPerson.SystemId,
                                                    IsDeleted = serverPerson.IsDeleted,
                                                    thumbnail = serverPerson.thumbnail,
                                                    RFIDCode = serverPerson.RFIDCode,
                                                    Barcode = serverPerson.Barcode,
                                                    CustomerID = customerId,
                                                    SyncStatus = serverPerson.SyncStatus
                                                }).Entity;
                                                localDbContext.SaveChanges();
                                                // local_id can be read only after the save above has
                                                // assigned the generated key, and every dependent
                                                // row needs it.
                                                local_id = newPerson.PersonID;
                                                modifiedPersons.Add(newPerson);
                                            }

                                            // This block, which runs down to the person's last
                                            // SaveChanges, is entered only when the fetch phase
                                            // got a successful GetPersonUpdates response for this
                                            // SystemId. Otherwise only the person's own fields are
                                            // written.
                                            if (authenticationDataAll.ContainsKey(serverPerson.SystemId))
                                            {
                                            // Replace, not merge: every existing authentication
                                            // row for the local person is removed before the
                                            // server's rows are added.
                                            var personAuthenticationDatas = localDbContext.AuthenticationData.Where(x => x.PersonID == local_id).ToList();
                                            if (personAuthenticationDatas != null && personAuthenticationDatas.Count > 0)
                                            {
                                                localDbContext.AuthenticationData.RemoveRange(personAuthenticationDatas);
                                            }
                                            // Always true inside this block, because the key was
                                            // just found. The lookup then yields this person's
                                            // list, or null, which becomes an empty list.
                                            if (authenticationDataAll.Count > 0)
                                            {
                                                var data = authenticationDataAll.Where(x => x.Key == serverPerson.SystemId).FirstOrDefault();
                                                var personAuthenticationData = new List<AuthenticationData>();
                                                if (data.Value != null)
                                                {
                                                    personAuthenticationData = data.Value;
                                                }
                                                foreach (var authenticationData in personAuthenticationData)
                                                {
                                                    authenticationData.PersonID = local_id;
                                                    // Zeroing the key makes each item insert as a new
                                                    // row with a database-assigned ID, and PersonID ties
                                                    // it to the local person rather than the server one.
                                                    authenticationData.AuthenticationDataID = 0;
                                                    localDbContext.AuthenticationData.Add(authenticationData);
                                                }
                                            }
                                            // Saves the authentication changes before roster work
                                            // starts; everything still sits in the open
                                            // transaction until the commit.
                                            localDbContext.SaveChanges();

                                            // update person roster

                                            var rosterItemPersonGroup = localDbContext.RosterItemPersonGroup.Where(x => x.PersonID == local_id).ToList();
                                            // All roster links of the person are dropped whatever
                                            // the server sent, so a person without roster items on
                                            // the server ends with no links locally.
                                            if (rosterItemPersonGroup != null)
                                            {
                                                foreach (var gr in rosterItemPersonGroup)
                                                {
                                                    localDbContext.RosterItemPersonGroup.Remove(gr);
                                                }
                                            }

                                            // This count covers the whole page, so when no person
                                            // on the page had roster items, nothing is re-added
                                            // for anyone.
                                            if (rosterItemsAll.Count > 0)
                                            {
                                                var data = rosterItemsAll.Where(x => x.Key == serverPerson.SystemId).FirstOrDefault();
                                                var personRosterItems = new List<RosterItem>();
                                                if (data.Value != null)
                                                {
                                                    personRosterItems = data.Value;
                                                }
                                                foreach (var personRosterItem in personRosterItems)
                                                {
                                                    // Clearing the Person reference and setting PersonID
                                                    // detaches each item from the server's person object
                                                    // before it is matched against local rows.
                                                    personRosterItem.Person = null;
                                                    personRosterItem.PersonID = local_id;
                                                }
                                                if (personRosterItems != null)
                                                {
                                                    foreach (var serverRosterData in personRosterItems)
                                                    {
                                                        // Matching uses SystemId for the roster item, its
                                                        // roster and its task; the server's numeric IDs are
                                                        // not used.
                                                        var localRosterItem = localDbContext.RosterItems.Where(x => x.SystemId == serverRosterData.SystemId).FirstOrDefault();
                                                        var localRoster = localDbContext.Rosters.Where(x => x.SystemId == serverRosterData.Roster.SystemId).FirstOrDefault();
                                                        var localTask = localDbContext.Tasks.Where(x => x.SystemId == serverRosterData.Task.SystemId).FirstOrDefault();
                                                        
                                                        // A missing roster item is created only when its
                                                        // roster exists locally. It is saved at once so its
                                                        // generated RosterItemID is available for the link
                                                        // row, and ShiftID stays null if the task is
                                                        // missing.
                                                        if (localRosterItem == null && localRoster != null)
                                                        {
                                                            localRosterItem = localDbContext.RosterItems.Add(new RosterItem
                                                            {
                                                                SystemId = serverRosterData.SystemId,
                                                                ShiftID = localTask?.TaskID,
                                                                RosterID = localRoster.RosterID
                                                            }).Entity;
                                                            localDbContext.SaveChanges();
                                                        }

                                                        // The link row is added only when both roster and
                                                        // task exist locally. For example, a found roster
                                                        // with a missing task creates the roster item with
                                                        // no shift and no link, so the person is not
                                                        // attached to it; a missing roster skips the item
                                                        // entirely.
                                                        if (localRoster != null && localTask != null)
                                                        {
                                                            localRosterItem.RosterID = localRoster.RosterID;
                                                            localRosterItem.ShiftID = localTask.TaskID;
                                                            localRosterItem.DayNumber = serverRosterData.DayNumber;
                                                            RosterItemPersonGroup rosterItemPersonGroupNew = new RosterItemPersonGroup();
                                                            rosterItemPersonGroupNew.RosterItemID = localRosterItem.RosterItemID;
                                                            rosterItemPersonGroupNew.PersonID = local_id;
                                                            localDbContext.RosterItemPersonGroup.Add(rosterItemPersonGroupNew);
                                                            localDbContext.SaveChanges();
                                                        }                                                        
                                                    }
                                                }
                                            }

                                            // update leaveandmission
                                            var personLeaveAndMissions = localDbContext.LeaveAndMissions.Where(x => x.PersonID == local_id).ToList();
                                            // Leave and missions are replaced the same way. All
                                            // local rows for the person are removed, then copies
                                            // of the server entries are added with PersonID set to
                                            // local_id and new keys.
                                            if (personLeaveAndMissions != null)
                                            {
                                                foreach (var gr in personLeaveAndMissions)
                                                {
                                                    localDbContext.LeaveAndMissions.Remove(gr);
                                                }
                                            }
                                            // This is a page-wide count, as for rosters. A person
                                            // without an entry gets an empty list and so ends with
                                            // no leave rows.
                                            if (leaveAndMissionAll.Count > 0)
                                            {
                                                var data = leaveAndMissionAll.Where(x => x.Key == serverPerson.SystemId).FirstOrDefault();
                                                var personLeaveAndMission = new List<LeaveAndMission>();
                                                if (data.Value != null)
                                                {
                                                    personLeaveAndMission = data.Value;
                                                }
                                                if (personLeaveAndMission != null)
                                                {
                                                    foreach (var serverLeaveAndMission in personLeaveAndMission)
                                                    {
                                                        localDbContext.LeaveAndMissions.Add(new LeaveAndMission
                                                        {
                                                            ApprovalStatus = serverLeaveAndMission.ApprovalStatus,
                                                            EndDate = serverLeaveAndMission.EndDate,
                                                            IsDeleted = serverLeaveAndMission.IsDeleted,
                                                            LeaveDays = serverLeaveAndMission.LeaveDays,
                                                            LeavePolicy = serverLeaveAndMission.LeavePolicy,
                                                            PersonID = local_id,
                                                            StartDate = serverLeaveAndMission.StartDate
                                                        });
                                                    }
                                                }
                                            }
                                            localDbContext.SaveChanges();

                                            // update person restricted location

                                            var personRestrictedLocation = localDbContext.RestrictedLocation.Where(x => x.PersonID == local_id).ToList();

                                            // Restricted locations follow the same remove-then-add
                                            // pattern. Each copy is bound to local_id and to the
                                            // first customer's ID instead of the server's values.
                                            if (personRestrictedLocation != null)
                                            {
                                                foreach (var gr in personRestrictedLocation)
                                                {
                                                    localDbContext.RestrictedLocation.Remove(gr);
                                                }
                                            }

                                            if (restricedLocationsAll.Count > 0)
                                            {
                                                // update person restriced locations
                                                var data = restricedLocationsAll.Where(x => x.Key == serverPerson.SystemId).FirstOrDefault();
                                                var personRestrictedLocations = new List<RestrictedLocation>();
                                                if (data.Value != null)
                                                {
                                                    personRestrictedLocations = data.Value;
                                                }
                                                if (personRestrictedLocations != null)
                                                {
                                                    foreach (var serverRestrictedLocation in personRestrictedLocations)
                                                    {
                                                        // Added through the context's generic Add, which
                                                        // places the entity in its set by type.
                                                        localDbContext.Add(new RestrictedLocation
                                                        {
                                                            PersonID = local_id,
                                                            Address = serverRestrictedLocation.Address,
                                                            AllowBypass = serverRestrictedLocation.AllowBypass,
                                                            CreatedAt = serverRestrictedLocation.CreatedAt,
                                                            CustomerID = customerId,
                                                            Description = serverRestrictedLocation.Description,
                                                            Latitude = serverRestrictedLocation.Latitude,
                                                            Longitude = serverRestrictedLocation.Longitude,
                                                            ModifiedAt = serverRestrictedLocation.ModifiedAt,
                                                            Name = serverRestrictedLocation.Name,
                                                            Radius = serverRestrictedLocation.Radius
                                                        });
                                                    }
                                                }
                                            }
                                            localDbContext.SaveChanges();
                                            }
                                        }
                                        // The resume point moves only after all of this person's
                                        // writes succeed. It is set to the person's server
                                        // ModifiedAt and to the server PersonID captured at the
                                        // start, and the commit follows.
                                        requestEndDate = serverPerson.ModifiedAt;
                                        requestStartId = serverPersonId;
                                        transaction.Commit();
                                    }
                                    catch (Exception excep)
                                    {
                                        // Any exception while writing one person rolls back just
                                        // that person and leaves the per-person loop, so later
                                        // persons on the page are not written.
                                        serverSyncSucess = false;
                                        transaction.Rollback();
                                        logger.Error("Offline update person failed");
                                        logger.Error(excep);
                                        // This break leaves only the per-person loop. The page is
                                        // still published, and the check on serverSyncSucess
                                        // further down then saves the resume point and ends
                                        // paging.
                                        break;
                                    }
                                }
                            }                                                        
                        }

                        logger.Info("Write person updates to databse finished");

                        // A fresh context reloads each changed person's authentication rows by
                        // local PersonID, so the published objects carry what was actually stored.
                        // Deleted persons come back with an empty list.
                        using (var localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, oSettings), clientInfo.Application))
                        {
                            foreach (var p in modifiedPersons)
                            {
                                p.AuthenticationData = localDbContext.AuthenticationData.Where(x => x.PersonID == p.PersonID).ToList();
                            }
                        }

                        // The payload's Request is the method's end-time input, and its response
                        // is marked SUCCESS even when the page stopped early. In that case only
                        // persons handled before the failure are in the list.
                        var currentThread = new NCheckDataServicePayload
                        {
                            Operation = NCheckOperation.UPDATE_USERS_ON_SYNC,
                            Request = requestEndIterval,
                            Response = new NCheckResponse<List<Person>>
                            {
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                ReturnValue = modifiedPersons
                            }
                        };

                        eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(currentThread);

                        // pageCount is refreshed from each page's TotalPages, so the loop
                        // condition follows the server's latest count.
                        pageCount = response.ReturnValue.TotalPages;
                        // The user count is published after every page, including a page that
                        // stopped on failure.
                        long? userCount = UserCount();
                        eventAggregator.GetEvent<SyncedUserCountChangeEvent>().Publish(userCount);                        
                        if (pageCount > 1)
                        {
                            // Progress grows by 30 divided by the page count for each page,
                            // summing to 30 over all pages. For example, TotalPages 4 adds 7.5 per
                            // page, while a single page adds nothing.
                            double progressOffset = (double)30 / pageCount;
                            OperationProgress += progressOffset;
                            UpdateUIProgress(OperationProgress);
                        }
                        // page is advanced before the exit checks, so continue goes straight to
                        // the loop test. For example, TotalPages 3 requests pages 1, 2 and 3 and
                        // stops when page reaches 4.
                        page++;
                        // On failure the resume point is stored in the settings' offline sync
                        // status and written back through the settings service.
                        if (!serverSyncSucess)
                        {
                            logger.Info("returning from person update due to update fail");
                            oSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson = requestEndDate;
                            oSettings.OfflineSyncStatus.LastUpdatedPersonId = requestStartId;
                            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = oSettings;
                            break;
                        }

                        // A pending sync request or a timeout also stops after the page, saves the
                        // same resume point and reports false, even though no error occurred. On
                        // full success no resume point is written by this method.
                        if (IsSyncRequestPending || isSyncTimeout)
                        {                            
                            logger.Info("returning from person update due to pending sync or sync time out");
                            oSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson = requestEndDate;
                            oSettings.OfflineSyncStatus.LastUpdatedPersonId = requestStartId;
                            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = oSettings;
                            serverSyncSucess = false;
                            break;
                        }
                        continue;
                    }
                    // Reached only when a successful response has a null ReturnValue. This counts
                    // as failure and stops without saving a resume point.
                    serverSyncSucess = false;
                    break;
                }
                while (page <= pageCount);
            }
            catch (Exception e)
            {
                // Catches exceptions raised outside the per-person transactions, such as those
                // from the remote calls or the fetch phase. No resume point is saved on this path.
                serverSyncSucess = false;
                logger.Error(e);
            }
            logger.Info("Synchronizing persons from server to client finished");

            return serverSyncSucess;
        }
    }
}
