/*
 * Merges one incoming pass assignment into a pass's assignment collection, resolving the person
 * locally by employee code. Nothing is saved here, so the changes stay tracked until the caller
 * saves.
 */
using System;
using System.Linq;
using System.Timers;
using System.Xaml;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheckDatabase;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Regions;
using PassAssignment = NCheck.Core.Model.PassAssignment;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// kod do syncowania danych
        /// </summary>
        private void SyncPassAssignment(LocalDbContext context, Pass dbPass, PassAssignment x)
        {
            // A SystemId match wins; without a SystemId, only rows that also lack one match, by
            // the same employee code and ValidFrom.
            var dbAssignment = dbPass.PassAssignments.FirstOrDefault(xdb => x.SystemId != null
                ? x.SystemId.Equals(xdb.SystemId)
                : xdb.SystemId == null && xdb.Person != null && xdb.Person.EmployeeCode == x.Person.EmployeeCode && xdb.ValidFrom == x.ValidFrom);
            // The local person, not the incoming one, is attached, so the assignment points at an
            // entity this context knows.
            var person = context.People.FirstOrDefault(p => p.EmployeeCode.Equals(x.Person.EmployeeCode));
            if (person != null)
            {
                if (dbAssignment == null)
                {
                    dbPass.PassAssignments.Add(new PassAssignment
                    {
                        Person = person,
                        SystemId = x.SystemId,
                        ValidFrom = x.ValidFrom,
                        ValidTo = x.ValidTo,
                        CreatedAt = x.CreatedAt,
                        ModifiedAt = x.ModifiedAt,
                        DeletedAt = x.DeletedAt
                    });
                    return;
                }

                // SystemId is left as stored; every other field is overwritten, including
                // DeletedAt.
                dbAssignment.Person = person;
                dbAssignment.ValidFrom = x.ValidFrom;
                dbAssignment.ValidTo = x.ValidTo;
                dbAssignment.CreatedAt = x.CreatedAt;
                dbAssignment.ModifiedAt = x.ModifiedAt;
                dbAssignment.DeletedAt = x.DeletedAt;
                return;
            }

            // Reached only when no local person exists; the pass's assignments stay unchanged.
            logger.Error(string.Format("Pass is assigned to unknown person ({0})", x.Person.EmployeeCode));
        }
    }
}
