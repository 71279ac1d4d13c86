/*
 * Implements the device API interface on top of Refit, turning each interface method into an HTTP
 * call through a shared request builder and client. Every method follows the same sequence. It
 * packs its parameters into an object array in declaration order, then asks the request builder
 * for a function keyed by method name and parameter types. It invokes that function with the
 * client and the arguments, and casts the returned object to the interface's task type. Failures
 * propagate unchanged to the caller.
 */
#nullable disable

#pragma warning disable
namespace Refit.Implementation {
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Refit;

[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::RefitInternalGenerated.PreserveAttribute]
[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
static partial class Generated
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::RefitInternalGenerated.PreserveAttribute]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
    {
        
        /// <summary>
        /// Takes no parameters, so an empty argument array and an empty type array select the
        /// parameterless method definition.
        /// </summary>
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseContent>> getLicense()
        {
            var ______arguments = new object[] {  };
            // The request builder resolves the method by name plus parameter types, so the type
            // array must match the interface signature exactly or the lookup targets the wrong
            // method.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getLicense", new Type[] {  });
try
{
    // The function returns a plain object, and the cast to the exact response task type must match
    // the interface's return type. ConfigureAwait(false) lets the continuation resume without the
    // caller's synchronization context.
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseContent>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    // A bare throw rethrows the same exception with its original stack trace, so HTTP and
    // deserialization errors reach the caller exactly as the request builder raised them.
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>> getPassUpdates(global::System.DateTime update_after)
        {
            // The DateTime is boxed into the argument array, and the request builder decides how
            // it is written into the request.
            var ______arguments = new object[] { update_after };
            // Rather than building a new array on each call, this passes a shared Type array field
            // describing the single DateTime parameter.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getPassUpdates", ______typeParameters69);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.SyncUpdatedEventlogsView>> getPersonEventlogUpdates(global::System.DateTime update_after)
        {
            var ______arguments = new object[] { update_after };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getPersonEventlogUpdates", ______typeParameters57);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.SyncUpdatedEventlogsView>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>>> getPersonEventlogViewUpdates(global::System.DateTime update_after)
        {
            // Same shape as the other update queries, but this one yields a list of eventlog views
            // instead of a single aggregated view.
            var ______arguments = new object[] { update_after };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getPersonEventlogViewUpdates", ______typeParameters67);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> getPersonThumbnail(string system_id)
        {
            // The system_id is passed through as given. Any check for null or empty values happens
            // outside this method.
            var ______arguments = new object[] { system_id };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getPersonThumbnail", ______typeParameters55);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>> getPersonUpdates(string system_id, bool include_auth_image, bool include_auth_template)
        {
            // The three values must stay in this order, because the request builder binds
            // arguments by position to the interface parameters system_id, include_auth_image and
            // include_auth_template.
            var ______arguments = new object[] { system_id, include_auth_image, include_auth_template };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getPersonUpdates", ______typeParameters53);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> getResource()
        {
            var ______arguments = new object[] {  };
            // Parameterless like getLicense, so its arguments and parameter types are both empty
            // arrays.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getResource", new Type[] {  });
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>> getUpdatedGroups(global::System.DateTime update_after)
        {
            // Like the other timestamp queries, the single update_after argument sits at index
            // zero, matching the one-entry type array passed below.
            var ______arguments = new object[] { update_after };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedGroups", ______typeParameters61);
try
{
    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>>)______func(Client, ______arguments)).ConfigureAwait(false);
}
catch(Exception ex)
{
    throw;
}
        }
        
        
    }
}
}
#pragma warning restore
#nullable enable
