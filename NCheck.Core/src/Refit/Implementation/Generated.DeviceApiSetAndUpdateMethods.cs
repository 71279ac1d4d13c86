/*
 * Implements part of the device API interface on top of Refit. Each method packs its arguments
 * into an object array in parameter order. It then asks the shared request builder for a request
 * function, chosen by method name and parameter types. It runs that function against the class's
 * HTTP client and awaits the server's answer as a typed NCheckResponse. Every method reads only
 * the requestBuilder and Client members of this partial class and keeps no state of its own
 * between calls.
 */
namespace Refit.Implementation
{
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Net.Http;
    using global::System.Runtime.CompilerServices;
    using global::System.Threading.Tasks;
    using global::Newtonsoft.Json;

    using global::System.Collections.Generic;
    using global::System;
    using global::Refit;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class Generated
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> setEventlogIdData(long id, global::NCheck.Core.Model.EventIdData eventIdData)
            {
                // The builder binds values by position, so the order must match the interface
                // signature: index 0 carries id and index 1 carries eventIdData.
                var ______arguments = new object[] { id, eventIdData };
                var this_ = this;
                // The method name string must equal the interface method's name, and the type list
                // picks that method by its parameter types. This call sits outside the try, so any
                // failure while building the function reaches the caller directly.
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("setEventlogIdData", ______typeParameters43);
                try
                {
                    // The function returns an untyped value, so the cast fixes it to the exact
                    // task type the interface promises. A mismatch would raise an
                    // InvalidCastException here, inside the try. ConfigureAwait(false) lets the
                    // continuation run without returning to the caller's synchronization context.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Anything thrown while sending or awaiting is thrown again unchanged in type,
                    // so callers handle HTTP and deserialization failures themselves.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> setUnIdentifiedIdData(long id, global::NCheck.Core.Model.UnIdentifiedIdData unidentifiedIdData)
            {
                // Same positional layout as the event-log call: id first, then the unidentified-id
                // payload.
                var ______arguments = new object[] { id, unidentifiedIdData };
                var this_ = this;
                // A different type-parameter list is passed here, since each interface method is
                // looked up by its own parameter types.
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("setUnIdentifiedIdData", ______typeParameters42);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>> unRegisterUserDevice()
            {
                // With no parameters, an empty argument array and an empty type array are enough
                // to describe the call.
                var ______arguments = global::System.Array.Empty<object>();
                var this_ = this;
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("unRegisterUserDevice", global::System.Array.Empty<global::System.Type>());
                try
                {
                    // The awaited result carries the server's Device in an NCheckResponse.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Exceptions from the request are passed on to the caller as they are.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationData>> updateAuthData(bool deleted, string person_system_id, global::NCheck.Core.Model.AuthenticationData authentication_data)
            {
                // Three values in signature order: the deleted flag, the person system id string
                // and the authentication data. Swapping two of them would bind them to the wrong
                // request parts.
                var ______arguments = new object[] { deleted, person_system_id, authentication_data };
                var this_ = this;
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updateAuthData", ______typeParameters64);
                try
                {
                    // Cast target must track the interface's return type whenever the response
                    // model changes.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationData>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Rethrows so the caller sees the failure of the update.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>> updateDevice(global::NCheck.Core.Model.Device device)
            {
                // A single device object is the only argument.
                var ______arguments = new object[] { device };
                var this_ = this;
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updateDevice", ______typeParameters50);
                try
                {
                    // The response model differs from the argument model: a Device goes out and a
                    // DeviceView comes back.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Failures are passed on to the caller unchanged in type.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventLogPairView>> updateEventlog(bool delete, global::NCheck.Core.Model.EventLogPairView eventlogPairView)
            {
                // The delete flag comes before the pair view, matching the interface parameter
                // order.
                var ______arguments = new object[] { delete, eventlogPairView };
                var this_ = this;
                // Name and type list together identify the single-eventlog update, separate from
                // the list-based updateEventlogs.
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updateEventlog", ______typeParameters66);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventLogPairView>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Exceptions are passed on to the caller.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>> updateEventlogs(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView> syncEventlogs)
            {
                // The whole list travels as one argument, so an empty list is still sent as a
                // single request.
                var ______arguments = new object[] { syncEventlogs };
                var this_ = this;
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updateEventlogs", ______typeParameters68);
                try
                {
                    // The result is a list of per-item sync responses wrapped in one
                    // NCheckResponse.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Failures from the batch call are passed on to the caller.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>> updateLicense(global::NCheck.Core.Model.LicenseView licenseView)
            {
                // The license view is both the argument and the response type.
                var ______arguments = new object[] { licenseView };
                var this_ = this;
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updateLicense", ______typeParameters41);
                try
                {
                    // Awaited without returning to the caller's context, like every other call
                    // here.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Exceptions are passed on to the caller.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>> updatePerson(global::NCheck.Core.Model.Person person)
            {
                var ______arguments = new object[] { person };
                var this_ = this;
                // This method builds its type list inline rather than using a shared field; the
                // one Person type must match the interface signature.
                var ______func = this_.requestBuilder.BuildRestResultFuncForMethod("updatePerson", new global::System.Type[] { typeof(global::NCheck.Core.Model.Person) });
                try
                {
                    // The cast fixes the result to a Person wrapped in an NCheckResponse.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>>)______func(this_.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Rethrows any failure from sending or awaiting the person update.
                    throw ex;
                }
            }
        }
    }
}
