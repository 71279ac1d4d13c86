/*
 * Implements the device API's data queries as Refit request stubs that follow one fixed pattern.
 * Each method packs its parameters into an object array, asks the shared requestBuilder for a
 * delegate bound to the interface method of the same name, and runs that delegate against
 * this.Client. The delegate builds and sends the request and returns a task for the deserialized
 * NCheckResponse, which the method casts to its declared type and awaits. Six of the queries pass
 * an update_after timestamp through unchanged, and getUpdatedPersons also sends paging values. The
 * methods set no fields themselves, so this code needs no particular call order.
 */
namespace Refit.Implementation
{
    internal static partial class Generated
    {
        partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>> getPersonUpdates(string system_id, bool include_auth_image = false, bool include_auth_template = false)
            {
                // The array is positional and must keep the interface's parameter order, because
                // Refit maps each slot to the parameter at the same index. The two bool flags are
                // boxed and sent even when left at their false defaults.
                var ______arguments = new object[] { system_id, include_auth_image, include_auth_template };
                // The name and the type array in ______typeParameters15 together select which
                // interface method's request description the delegate is built from, so both must
                // match the getPersonUpdates declaration.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getPersonUpdates", ______typeParameters15);
                try
                {
                    // The delegate's result is cast to the exact task type, so a mismatch with the
                    // interface's return type would throw InvalidCastException here.
                    // ConfigureAwait(false) lets the continuation run without returning to the
                    // caller's synchronization context.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // A bare throw rethrows with the original stack trace, so failures from
                    // building, sending or deserializing the request reach the caller unchanged.
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> getResource()
            {
                // With no parameters the argument array is empty, and the empty Type array on the
                // next line matches a parameterless getResource.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getResource", new global::System.Type[] { });
                try
                {
                    // The payload is typed as a string inside NCheckResponse, so any structure in
                    // it is left to the caller to interpret.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>> getUpdatedGroups(global::System.DateTime update_after)
            {
                // The DateTime is boxed into the single argument slot, and the request builder
                // decides how it is written into the request.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedGroups", ______typeParameters23);
                try
                {
                    // The result wraps a List of UserGroup, and the cast must name that exact
                    // generic type for the await to succeed.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncMembershipView>>> getUpdatedMemberships(global::System.DateTime update_after)
            {
                // Same shape as getUpdatedGroups, but it is bound through ______typeParameters24
                // and yields SyncMembershipView items.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedMemberships", ______typeParameters24);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncMembershipView>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>> getUpdatedPersons(global::System.DateTime update_after, long person_id = -1, int page_number = 0, int page_size = 100)
            {
                // Defaults are sent as ordinary values: calling getUpdatedPersons(t) produces the
                // arguments {t, -1L, 0, 100}. person_id is a boxed long, so the request builder
                // sees the Int64 type, not an int.
                var ______arguments = new object[] { update_after, person_id, page_number, page_size };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedPersons", ______typeParameters14);
                try
                {
                    // Unlike the list queries, this one returns a PageData of Person, so callers
                    // page by raising page_number while keeping page_size fixed.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RosterItem>>> getUpdatedRosterItems(global::System.DateTime update_after)
            {
                // Only update_after is sent. The roster-item lookup is bound through
                // ______typeParameters22.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedRosterItems", ______typeParameters22);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RosterItem>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Roster>>> getUpdatedRosters(global::System.DateTime update_after)
            {
                // Identical pattern, with the method name and ______typeParameters21 selecting the
                // getUpdatedRosters description.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedRosters", ______typeParameters21);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Roster>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Shift>>> getUpdatedTasks(global::System.DateTime update_after)
            {
                // The name getUpdatedTasks is bound here, but the awaited result is a List of
                // Shift, as the cast below shows.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedTasks", ______typeParameters20);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Shift>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCode("Refit", "5.2.3+5397514b175b93f7989db35ceeaca3ab3c82cb62")]
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<byte[]>> GetSystemConfigBinary(string system_id = default(string))
            {
                // When system_id is omitted it is null, so the array holds a single null entry.
                // How that null is rendered in the request is left to the request builder.
                var ______arguments = new object[] { system_id };
                // The Type array is built inline with typeof(string) to match the single string
                // parameter, so changing that parameter's type means changing this array too.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetSystemConfigBinary", new global::System.Type[] { typeof(string) });
                try
                {
                    // The configuration comes back as a byte array wrapped in NCheckResponse, and
                    // it is not decoded here.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<byte[]>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // As in the other methods, the exception is rethrown as is, with no logging or
                    // wrapping.
                    throw;
                }
            }
        }
    }
}
