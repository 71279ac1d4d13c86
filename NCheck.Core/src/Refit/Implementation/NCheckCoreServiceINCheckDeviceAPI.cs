/*
 * Implements the device API interface by turning each call into an HTTP request through Refit's
 * request builder and the shared Client. Every method follows the same path: it packs its
 * parameters into an object array in declaration order, asks requestBuilder for the request
 * function registered under the method's own name and parameter types, invokes that function with
 * Client and the arguments, and casts the returned task to the interface's response type. The
 * methods keep no state of their own; requestBuilder and Client are shared by all calls. Any
 * exception is caught and thrown again, so it reaches the caller with its original type.
 */
#pragma warning disable
namespace Refit.Implementation
{
    static partial class Generated
    {
        partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>registerEvent(global::NCheck.Core.Model.RegisterEventData registerEventDat)
            {
                // The array is positional: element 0 is bound to the first interface parameter, so
                // the order here must match the method signature or the payload would land in the
                // wrong slot.
                var ______arguments = new object[] { registerEventDat };
                // The name string must equal the interface method's name, since the builder finds
                // the request definition by it together with the parameter type list passed
                // alongside.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("registerEvent", ______typeParameters);
                try
                {
                    // The function returns an untyped object, and this cast recovers the task
                    // whose result type matches the interface's return type. ConfigureAwait(false)
                    // lets the continuation resume without the caller's synchronization context.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Rethrows the caught exception object itself, so request, response-parsing
                    // and cast failures all reach the caller as their original exception types.
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>releaseLicense()
            {
                // With no parameters the array is empty and the lookup below passes an empty type
                // list, so it resolves only to a parameterless interface method of this name.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("releaseLicense", global::System.Array.Empty<global::System.Type>());
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>setEventlogIdData(long id, global::NCheck.Core.Model.EventIdData eventIdData)
            {
                // The id comes first and the body object second, matching the signature order; an
                // id such as 42 reaches the request function boxed as a long.
                var ______arguments = new object[] { id, eventIdData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("setEventlogIdData", ______typeParameters5);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>setUnIdentifiedIdData(long id, global::NCheck.Core.Model.UnIdentifiedIdData unidentifiedIdData)
            {
                // Same two-slot layout as setEventlogIdData: the id is boxed at index 0 and the
                // unidentified-ID payload sits at index 1.
                var ______arguments = new object[] { id, unidentifiedIdData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("setUnIdentifiedIdData", ______typeParameters4);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>>unRegisterUserDevice()
            {
                // Parameterless like releaseLicense, but the awaited task carries a Device result
                // rather than an untyped object.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("unRegisterUserDevice", global::System.Array.Empty<global::System.Type>());
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationData>>updateAuthData(bool deleted, string person_system_id, global::NCheck.Core.Model.AuthenticationData authentication_data)
            {
                // Three slots in signature order: the deleted flag, the person system id string
                // and the authentication data. A null string or data object is stored as a null
                // element and left for the request function to handle.
                var ______arguments = new object[] { deleted, person_system_id, authentication_data };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateAuthData", ______typeParameters26);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationData>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>>updateDevice(global::NCheck.Core.Model.Device device)
            {
                // The Device passed in and the DeviceView returned are different types; the cast
                // below succeeds only if the request function produces a task of that DeviceView
                // response type.
                var ______arguments = new object[] { device };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateDevice", ______typeParameters12);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventLogPairView>>updateEventlog(bool delete, global::NCheck.Core.Model.EventLogPairView eventlogPairView)
            {
                // The delete flag is boxed at index 0, ahead of the pair view, mirroring the
                // signature.
                var ______arguments = new object[] { delete, eventlogPairView };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateEventlog", ______typeParameters28);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventLogPairView>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>syncEventlog(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView> syncEventlogs)
            {
                // The whole list occupies one element of the argument array rather than being
                // spread across slots, so even an empty list is passed as a single argument.
                var ______arguments = new object[] { syncEventlogs };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("syncEventlog", ______typeParameters43);
                try
                {
                    // The result nests a list inside the response wrapper, so the cast must name
                    // the full generic type exactly as the interface declares it.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // As in every method here, a failure from building, sending or casting ends in
                    // this catch and is thrown on to the caller.
                    throw ex;
                }
            }
        }
    }
}
#pragma warning restore
