/*
 * Pulls passes, rosters and tasks from the remote NCheck service and applies them to the local
 * database, one kind of record per method. Each method resolves the settings and the service
 * registered as NCheckRemoteService from the Prism container, and returns false at once if that
 * service or the registration info is missing. It then fetches the updates for syncDate and opens
 * a LocalDbContext with one transaction around all its writes. A record marked deleted removes the
 * local row with the same SystemId, and any other record updates that row in place or adds a new
 * one. Failures are logged, the transaction is rolled back and false is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Prism.Ioc;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

using NCheck.Core.Service;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;

using NCheckDatabase;
using System.Linq.Expressions;
using NCheckDatabase.Utils;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]        
        private bool SyncPassesFromCentral(DateTime syncDate)
        {
            // The settings and the remote service are resolved on every call rather than kept in
            // fields, so each sync uses whatever the container holds at that moment.
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            INCheckService admin = ContainerLocator.Container.Resolve<INCheckService>(@"NCheckRemoteService");

            // This early exit happens before anything is logged or fetched, so a client without
            // registration info gets false with no log line.
            if (admin == null || settings.RegistrationInfo == null)
                return false;

            logger.Info(String.Format("Synchronizing pass from server to client, starting from {0:s}", syncDate));

            Boolean result = true;

            try
            {
                // The response is checked for null, for a non-success status and for a null list
                // only after the local context and transaction are open. Any of these cases
                // commits an empty transaction and returns false.
                NCheckResponse<List<Pass>> updatedPasses = admin.GetPassUpdates(syncDate);

                using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (IDbContextTransaction transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            if (updatedPasses != null && updatedPasses.StatusCode == NCheckResponseStatus.SUCCESS && updatedPasses.ReturnValue != null)
                            {
                                foreach (Pass pass in updatedPasses.ReturnValue)
                                {
                                    // Eager-loading the assignments with their persons and the id
                                    // data puts the existing children in memory. The RemoveAll
                                    // calls further down compare against these loaded lists, not
                                    // against the database.
                                    Pass dbPass = context.Passes.Include("PassAssignments.Person").Include("PassIdData").FirstOrDefault(x => x.SystemId == pass.SystemId);

                                    if (pass.DeletedAt.HasValue)
                                    {
                                        if (dbPass != null)
                                        {
                                            // Dependent id data and assignment rows for the same
                                            // SystemId are marked for removal before the pass
                                            // itself, so the following SaveChanges deletes
                                            // children and parent together.
                                            context.PassIdData.RemoveRange(context.PassIdData.Where(x => x.Pass.SystemId == pass.SystemId));
                                            context.PassAssignments.RemoveRange(context.PassAssignments.Where(x => x.Pass.SystemId == pass.SystemId));

                                            context.Remove(dbPass);
                                        }

                                        // This SaveChanges runs even when no local pass existed,
                                        // in which case it has nothing of its own to write.
                                        context.SaveChanges();
                                    }
                                    else
                                    {
                                        if (dbPass == null)
                                        {
                                            // A new pass gets empty child lists so the merge steps
                                            // below can add to them. Add returns an EntityEntry,
                                            // and its Entity is the tracked instance that the
                                            // remaining steps edit.
                                            dbPass = context.Passes.Add(new Pass()
                                            {
                                                SystemId = pass.SystemId,
                                                PassIdData = new List<PassIdData>(),
                                                PassAssignments = new List<PassAssignment>()

                                            }).Entity;
                                        }

                                        dbPass.PassCode = pass.PassCode;
                                        dbPass.CreatedAt = pass.CreatedAt;
                                        dbPass.DeletedAt = pass.DeletedAt;
                                        dbPass.ModifiedAt = pass.ModifiedAt;

                                        // Saving the scalar fields first inserts a new pass before
                                        // its children are touched.
                                        context.SaveChanges();

                                        if (dbPass.PassIdData == null)
                                            dbPass.PassIdData = new List<PassIdData>();

                                        // Drops local id data that has no server entry with the
                                        // same PassIdType and Data. For example, with local
                                        // entries (A,"1") and (B,"2") and a server list holding
                                        // only (A,"1"), just (B,"2") is removed. If the server
                                        // list is null, nothing is removed.
                                        dbPass.PassIdData.RemoveAll(currentPersonData => pass.PassIdData != null && !pass.PassIdData.Any(serverPersonData => serverPersonData.PassIdType == currentPersonData.PassIdType && serverPersonData.Data == currentPersonData.Data));

                                        if(pass.PassIdData != null)
                                        {
                                            pass.PassIdData.ForEach(serverPersonData =>
                                            {
                                                // A match needs both PassIdType and Data to be
                                                // equal. An entry whose Data changed on the server
                                                // is therefore not updated in place: it was dropped
                                                // above and is added here as the server's own
                                                // object.
                                                PassIdData currentPersonData = dbPass.PassIdData.FirstOrDefault(x => x.PassIdType == serverPersonData.PassIdType && x.Data == serverPersonData.Data);

                                                if (currentPersonData == null)
                                                {
                                                    dbPass.PassIdData.Add(serverPersonData);
                                                }
                                                else
                                                {
                                                    currentPersonData.Data = serverPersonData.Data;
                                                }
                                            });
                                        }

                                        context.SaveChanges();

                                        if (dbPass.PassAssignments == null)
                                            dbPass.PassAssignments = new List<PassAssignment>();

                                        // Assignments are matched only by SystemId. Local ones
                                        // missing from the server list are removed, and a null
                                        // server list keeps them all.
                                        dbPass.PassAssignments.RemoveAll(currentPersonData => pass.PassAssignments != null && !pass.PassAssignments.Any(serverPersonData => serverPersonData.SystemId == currentPersonData.SystemId));

                                        if(pass.PassAssignments != null)
                                        {
                                            pass.PassAssignments.ForEach(serverPersonData =>
                                            {
                                                // Each server assignment is merged by
                                                // SyncPassAssignment against the tracked pass in the
                                                // same context, so its writes join this transaction.
                                                SyncPassAssignment(context, dbPass, serverPersonData);
                                            });
                                        }

                                        context.Passes.ToList();
                                        
                                        context.SaveChanges();

                                        context.Passes.ToList();
                                    }
                                }
                            }
                            else
                            {
                                result = false;
                            }

                            // Commit is reached both after a full merge and when the response was
                            // unusable. In the second case result is already false and no changes
                            // were made.
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            result = false;

                            logger.Error("Offline update user groups failed");
                            logger.Error(ex);

                            // Rolling back undoes every SaveChanges made in this call, including
                            // passes that were merged before the failing one, so a pass sync
                            // applies all of its changes or none.
                            transaction.Rollback();
                        }
                    }
                }

                logger.Info("Write person updates to database finished");
            }
            catch (Exception ex)
            {
                // This outer handler covers failures in the remote call and in opening the
                // database or the transaction, where there is nothing to roll back.
                result = false;

                logger.Error(ex);
            }

            logger.Info(String.Format("Synchronizing passes from server to client finished", syncDate));

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]        
        Boolean SyncRostersFromCentral(DateTime syncDate)
        {

            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            INCheckService admin = ContainerLocator.Container.Resolve<INCheckService>(@"NCheckRemoteService");

            if (admin == null || settings.RegistrationInfo == null)
                return false;

            logger.Info(String.Format("Synchronizing rosters from server to client"));

            Boolean result = true;

            try
            {
                // The empty response made here is replaced by the service result on the next line.
                // If the service returns null, the status check below throws inside the inner try,
                // and that path rolls back and returns false.
                NCheckResponse<List<Roster>> updatedRosters = new NCheckResponse<List<Roster>>();

                updatedRosters = admin.GetUpdatedRosters(syncDate);

                using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (IDbContextTransaction transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            // A non-success status logs the server's description and skips all
                            // writes. The transaction is still committed with nothing in it.
                            if (updatedRosters.StatusCode != NCheckResponseStatus.SUCCESS)
                            {
                                result = false;
                                logger.Error(updatedRosters.StatusDescription);
                            }
                            else if (updatedRosters.ReturnValue != null)
                            {
                                foreach (Roster serverRoster in updatedRosters.ReturnValue)
                                {

                                    // A non-null DeletedDate marks a deleted roster. If there is
                                    // no local copy, the record is simply skipped.
                                    if (serverRoster.DeletedDate != null)
                                    {
                                        var roster = context.Rosters.Where(x => x.SystemId == serverRoster.SystemId).FirstOrDefault();
                                        if (roster != null)
                                        {
                                            context.Rosters.Remove(roster);
                                        }
                                    }
                                    else
                                    {
                                        var roster = context.Rosters.Where(x => x.SystemId == serverRoster.SystemId).FirstOrDefault();
                                        if (roster != null)
                                        {
                                            // Every server field is copied onto the tracked
                                            // roster, and the change is written by the single
                                            // SaveChanges after the loop.
                                            roster.CreatedAt = serverRoster.CreatedAt;
                                            roster.DeletedDate = serverRoster.DeletedDate;
                                            roster.EndDate = serverRoster.EndDate;
                                            roster.ModifiedAt = serverRoster.ModifiedAt;
                                            roster.Repetition = serverRoster.Repetition;
                                            roster.RosterName = serverRoster.RosterName;
                                            roster.RosterType = serverRoster.RosterType;
                                            roster.StartDate = serverRoster.StartDate;
                                            roster.SystemId = serverRoster.SystemId;
                                            roster.RosterCreator = serverRoster.RosterCreator;
                                        }
                                        else
                                        {
                                            // New rosters are tied to the first customer in the
                                            // local table. If that table is empty, FirstOrDefault
                                            // returns null, the CustomerID access throws, and the
                                            // whole roster batch is rolled back.
                                            context.Rosters.Add(new Roster() { CreatedAt = serverRoster.CreatedAt, DeletedDate = serverRoster.DeletedDate, EndDate = serverRoster.EndDate, ModifiedAt = serverRoster.ModifiedAt, Repetition = serverRoster.Repetition, RosterName = serverRoster.RosterName, RosterType = serverRoster.RosterType, StartDate = serverRoster.StartDate, SystemId = serverRoster.SystemId, RosterCreator = serverRoster.RosterCreator, CustomerID = context.Customers.FirstOrDefault().CustomerID });
                                        }
                                    }
                                }
                                // Rosters are saved once for the whole batch, unlike tasks, which
                                // are saved after each record. Either way the shared transaction
                                // decides whether anything is kept.
                                context.SaveChanges();
                            }
                            else
                            {
                                result = false;
                            }
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            result = false;

                            logger.Error("Offline update rosters failed");
                            logger.Error(ex);

                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;

                logger.Error(ex);
            }

            logger.Info(String.Format("Synchronizing rosters from server to client finished"));

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]        
        Boolean SyncTasksFromCentral(DateTime syncDate)
        {
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            INCheckService admin = ContainerLocator.Container.Resolve<INCheckService>(@"NCheckRemoteService");

            if (admin == null || settings.RegistrationInfo == null)
                return false;

            logger.Info(String.Format("Synchronizing tasks from server to client"));

            Boolean result = true;

            try
            {
                NCheckResponse<List<Shift>> updatedTasks = new NCheckResponse<List<Shift>>();

                updatedTasks = admin.GetUpdatedTasks(syncDate);

                using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (IDbContextTransaction transaction = context.Database.BeginTransaction())
                    {

                        try
                        {
                            if (updatedTasks.StatusCode != NCheckResponseStatus.SUCCESS)
                            {
                                result = false;
                                logger.Error(updatedTasks.StatusDescription);
                            }
                            else if (updatedTasks.ReturnValue != null)
                            {
                                foreach (Shift serverTask in updatedTasks.ReturnValue)
                                {
                                    // Only an IsDeleted value of true takes the delete branch.
                                    // Every other value is treated as a live task and upserted.
                                    if (serverTask.IsDeleted == true)
                                    {
                                        var task = context.Tasks.Where(x => x.SystemId == serverTask.SystemId).FirstOrDefault();
                                        if (task != null)
                                        {
                                            context.Tasks.Remove(task);
                                        }
                                    }
                                    else
                                    {
                                        var task = context.Tasks.Where(x => x.SystemId == serverTask.SystemId).FirstOrDefault();
                                        if (task != null)
                                        {
                                            // The update copies each listed field from the server
                                            // task. The key fields TaskID and CustomerID are not
                                            // in the list and keep their local values.
                                            task.CheckinEnd = serverTask.CheckinEnd;
                                            task.CheckinStart = serverTask.CheckinStart;
                                            task.CreatedAt = serverTask.CreatedAt;
                                            task.Description = serverTask.Description;
                                            task.EndTimeSeconds = serverTask.EndTimeSeconds;
                                            task.IsDeleted = serverTask.IsDeleted;
                                            task.LimitOT = serverTask.LimitOT;
                                            task.MaxOT = serverTask.MaxOT;
                                            task.ModifiedAt = serverTask.ModifiedAt;
                                            task.Name = serverTask.Name;
                                            task.OTEnd = serverTask.OTEnd;
                                            task.OTStart = serverTask.OTStart;
                                            task.redLine = serverTask.redLine;
                                            task.RedlineEnabled = serverTask.RedlineEnabled;
                                            task.RestrictCheckin = serverTask.RestrictCheckin;
                                            task.RestrictCheckout = serverTask.RestrictCheckout;
                                            task.RestrictOT = serverTask.RestrictOT;
                                            task.StartTimeSeconds = serverTask.StartTimeSeconds;
                                            task.WorkHours = serverTask.WorkHours;
                                            task.СheckoutEnd = serverTask.СheckoutEnd;
                                            task.СheckoutStart = serverTask.СheckoutStart;
                                        }
                                        else
                                        {
                                            // The server's task object itself is added. It is
                                            // first given the first local customer's id, which
                                            // throws inside the try if no customer exists. TaskID
                                            // is set to 0 so the server's key value is not carried
                                            // into the local table.
                                            serverTask.CustomerID = context.Customers.FirstOrDefault().CustomerID;
                                            serverTask.TaskID = 0;
                                            context.Tasks.Add(serverTask);
                                        }
                                    }
                                    // Saving after each task means a later failure still loses the
                                    // earlier tasks, because the rollback below undoes every save
                                    // made in this transaction.
                                    context.SaveChanges();
                                }
                            }
                            else
                            {
                                result = false;
                            }
                            // As with rosters, a non-success status or a null list still commits,
                            // with result left false.
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            result = false;

                            logger.Error("Offline update tasks failed");
                            logger.Error(ex);

                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;

                logger.Error(ex);
            }

            logger.Info(String.Format("Synchronizing tasks from server to client finished"));

            // True only when the service answered with success, the list was non-null, and every
            // write and the commit completed without an exception.
            return result;
        }
    }
}
