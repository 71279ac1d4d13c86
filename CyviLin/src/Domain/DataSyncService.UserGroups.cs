/*
 * Pulls user groups and group memberships changed since a given time from a remote service and
 * applies them to the local database. Each method resolves the settings and the
 * "NCheckRemoteService" service from the container and fetches the changes. It then opens a
 * context on the current local database path and applies every returned item inside one
 * transaction, saving after each item. Both methods return true only when the fetch succeeded and
 * every item was applied; any exception rolls the transaction back and yields false. Memberships
 * whose group code is not yet stored locally are skipped, so running the group sync first lets
 * memberships of new groups land.
 */
using NCheck.Core.LoggerUtil;
using Prism.Ioc;
using System;
using System.Runtime.CompilerServices;
using NCheck.Core.Service;
using NCheck.Core.Model;
using NCheckDatabase.Utils;
using System.Linq;
using NCheckDatabase;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;


namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// Mirrors server group changes into the local UserGroups table: deleted groups are removed
        /// together with their roster items, and other groups are inserted or updated, always
        /// matched by GroupCode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SyncUserGroupsFromServer(DateTime since)
        {
            Settings settings = ((IContainerProvider)ContainerLocator.Container).Resolve<INCheckSettings>().Settings;
            INCheckService iNCheckService = ((IContainerProvider)ContainerLocator.Container).Resolve<INCheckService>("NCheckRemoteService");
            // Without a remote service or registration info nothing is fetched or logged, and the
            // caller gets false.
            if (iNCheckService == null || settings.RegistrationInfo == null)
            {
                return false;
            }

            logger.Info("Synchronizing user groups from server to client");
            // Starts true and is only ever set to false, so a single failure anywhere makes the
            // whole run report failure.
            bool result = true;

            try
            {
                // The fetch happens before the local context exists, so a throwing service call
                // lands in the outer catch with no transaction to roll back.
                NCheckResponse<List<UserGroup>> updatedGroups = iNCheckService.GetUpdatedGroups(since);

                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction transaction = localDbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            // A failed status or a null list still reaches Commit below,
                            // committing an empty transaction, but the method reports false.
                            if (updatedGroups != null && updatedGroups.StatusCode == NCheckResponseStatus.SUCCESS && updatedGroups.ReturnValue != null)
                            {
                                foreach (UserGroup userGroup in updatedGroups.ReturnValue)
                                {
                                    // A non-null DeletedDate is how the server marks a group as
                                    // deleted.
                                    DateTime? deletedDate = userGroup.DeletedDate;
                                    if (deletedDate != null)
                                    {
                                        UserGroup group = (from x in localDbContext.UserGroups
                                                           where x.GroupCode == userGroup.GroupCode
                                                           select x).FirstOrDefault();
                                        // A deletion for a group that was never stored locally is
                                        // a no-op.
                                        if (group != null)
                                        {
                                            // Roster items pointing at the group are removed in
                                            // the same SaveChanges as the group itself, so none is
                                            // left referring to a missing group.
                                            List<RosterItem> source2 = (from x in localDbContext.RosterItems.Include("UserGroup")
                                                                        where x.UserGroupID != null && x.UserGroupID.Value == @group.UserGroupID
                                                                        select x).ToList();
                                            if (source2 != null)
                                            {
                                                localDbContext.RosterItems.RemoveRange(source2);
                                            }

                                            localDbContext.Remove(group);
                                        }
                                    }
                                    else
                                    {
                                        var userGroup2 = (from x in localDbContext.UserGroups
                                                          where x.GroupCode == userGroup.GroupCode
                                                          select x).FirstOrDefault();
                                        if (userGroup2 == null)
                                        {
                                            // New groups are attached to the first customer row
                                            // found locally, not to a customer from the server
                                            // record.
                                            var customer = (from z in localDbContext.Customers
                                                            select z).FirstOrDefault();
                                            long customerId = customer.CustomerID;
                                            userGroup2 = new UserGroup
                                            {
                                                CustomerID = customerId,
                                                GroupCode = userGroup.GroupCode,
                                                Description = userGroup.Description,
                                                DeletedDate = null,
                                                CreatedAt = userGroup.CreatedAt,
                                                ModifiedAt = userGroup.ModifiedAt
                                            };
                                            localDbContext.UserGroups.Add(userGroup2);
                                        }
                                        else
                                        {
                                            // Only description and timestamps are refreshed; the
                                            // local CustomerID and UserGroupID stay as they were.
                                            userGroup2.Description = userGroup.Description;
                                            userGroup2.CreatedAt = userGroup.CreatedAt;
                                            userGroup2.ModifiedAt = userGroup.ModifiedAt;
                                        }
                                    }
                                    // Saving per item lets later lookups by GroupCode see earlier
                                    // items. For example, if the same code arrives twice in one
                                    // batch, the first inserts the group and the second updates
                                    // that row instead of adding a duplicate.
                                    localDbContext.SaveChanges();
                                }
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
                            logger.Error("Offline update user groups failed");
                            logger.Error(ex);
                            // Rollback discards every item already saved in this run, so a failure
                            // part-way leaves the local groups exactly as before.
                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                // Catches failures outside the transaction, such as the service call or opening
                // the local database.
                logger.Error(ex);
            }

            logger.Info("Synchronizing user groups from server to client finished");
            return result;
        }

        /// <summary>
        /// Mirrors server membership changes into UserGroupPeople, linking a local person, found by
        /// SystemId, to a local group, found by GroupCode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SyncUserGroupMembershipsFromServer(DateTime since)
        {
            Settings settings = ((IContainerProvider)ContainerLocator.Container).Resolve<INCheckSettings>().Settings;
            INCheckService iNCheckService = ((IContainerProvider)ContainerLocator.Container).Resolve<INCheckService>("NCheckRemoteService");
            if (iNCheckService == null || settings.RegistrationInfo == null)
            {
                return false;
            }

            logger.Info("Synchronizing user group memberships from server to client");
            bool result = true;

            try
            {
                NCheckResponse<List<SyncMembershipView>> updatedMemberships = iNCheckService.GetUpdatedMemberships(since);

                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction transaction = localDbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            if (updatedMemberships != null && updatedMemberships.StatusCode == NCheckResponseStatus.SUCCESS && updatedMemberships.ReturnValue != null)
                            {
                                foreach (SyncMembershipView syncMembershipView in updatedMemberships.ReturnValue)
                                {
                                    Person person = (from x in localDbContext.People
                                                     where x.SystemId == syncMembershipView.PersonSystemId
                                                     select x).FirstOrDefault();
                                    UserGroup userGroup = (from x in localDbContext.UserGroups
                                                           where x.GroupCode == syncMembershipView.GroupCode
                                                           select x).FirstOrDefault();
                                    // A membership is skipped without error when either side is
                                    // missing locally; nothing is saved for it.
                                    if (person != null && userGroup != null)
                                    {
                                        // At most one existing link is considered; it is matched
                                        // on the local PersonID and UserGroupID.
                                        UserGroupPerson userGroupPerson = (from x in localDbContext.UserGroupPeople.Include("UserGroup").Include("Person")
                                                                           where x.Person.PersonID == person.PersonID && x.UserGroupID == userGroup.UserGroupID
                                                                           select x).FirstOrDefault();
                                        // The server ends a membership by its end date; one without an end date, or ending later, stays.
                                        bool ended = syncMembershipView.EndDate != default(DateTime) && syncMembershipView.EndDate <= DateTime.Now;
                                        // Only two cases change data: an existing link with an
                                        // ended membership is removed, and a missing link with an
                                        // active membership is added. For example, an EndDate of
                                        // yesterday removes an existing link, while an active
                                        // membership that is already linked, or an ended one that
                                        // is not linked, changes nothing.
                                        if (userGroupPerson != null && ended)
                                        {
                                            localDbContext.Remove(userGroupPerson);
                                        }
                                        else if (userGroupPerson == null && !ended)
                                        {
                                            UserGroupPerson userGroupPerson2 = new UserGroupPerson();
                                            userGroupPerson2.PersonID = person.PersonID;
                                            userGroupPerson2.UserGroupID = userGroup.UserGroupID;
                                            // StartDate records when this client created the link
                                            // in UTC, not a start date from the server.
                                            userGroupPerson2.StartDate = DateTime.UtcNow;
                                            localDbContext.UserGroupPeople.Add(userGroupPerson2);
                                        }

                                        // Runs even when neither branch changed anything; in that
                                        // case there is simply nothing to write.
                                        localDbContext.SaveChanges();
                                    }
                                }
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
                            logger.Error("Offline update user group membership failed");
                            logger.Error(ex);
                            // As with groups, all memberships applied earlier in this run are
                            // undone, so the table is left as it was before the sync.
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

            logger.Info("Synchronizing user group memberships from server to client finished");
            return result;
        }
    }
}
