/*
 * Sends device API calls over HTTP through Refit. Each method puts its parameters into an object
 * array in declaration order. It then asks the shared requestBuilder for a request function,
 * chosen by method name plus a parameter type array, and runs that function with the shared
 * Client. The result is awaited as the Task type the method declares. Every method reads
 * requestBuilder and Client, so both must be set before any call. The recordEventlog overloads are
 * told apart only by the type array given with the name.
 */
namespace Refit.Implementation
{
    /// <inheritdoc />
    internal static partial class Generated
    {
        /// <inheritdoc cref="global::NCheck.Core.Service.INCheckDeviceAPI" />
        private partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> registerEvent(
                global::NCheck.Core.Model.RegisterEventData registerEventDat)
            {
                // The array order must match the interface parameter order, because the request
                // function binds arguments by position; a null registerEventDat still takes its
                // slot.
                var ______arguments = new object[] { registerEventDat };
                // The stored type array together with the name picks which interface method to
                // build; Refit returns a function of an HTTP client and an argument array, whose
                // result is an object holding the running task.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("registerEvent", ______typeParameters37);

                try
                {
                    // The cast must name the exact Task type the method declares, or it raises
                    // InvalidCastException; ConfigureAwait(false) lets the continuation resume
                    // without the caller's synchronization context.
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    // Failures from sending the request or reading its response reach the caller
                    // here rather than being swallowed.
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<string> registerEvent1(
                global::NCheck.Core.Model.RegisterEventData registerEventDat)
            {
                var ______arguments = new object[] { registerEventDat };
                // Same lookup as registerEvent but under the name registerEvent1, whose response
                // is read as a plain string instead of an NCheckResponse of EventReport.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("registerEvent1", ______typeParameters38);

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<string>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> guardRecordEventlog(
                global::System.Nullable<long> event_id, 
                global::System.Nullable<long> error_event_id, 
                global::System.Nullable<long> person_id, 
                global::NCheck.Core.Model.EventType event_type)
            {
                // Nullable ids without a value are stored as null in the array, so a missing id
                // reaches Refit as null, not zero; event_type is boxed as its enum value.
                var ______arguments = new object[] { event_id, error_event_id, person_id, event_type };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("guardRecordEventlog", ______typeParameters72);

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>> identifyUsersInGroup(
                global::Refit.FileInfoPart image)
            {
                // The image part is the only argument, so the array holds exactly one element in
                // the position Refit expects.
                var ______arguments = new object[] { image };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("identifyUsersInGroup", ______typeParameters44);

                try
                {
                    // The response is awaited as a list of IdentifiedPersonView inside
                    // NCheckResponse; the cast fails if the built function returns any other task
                    // type.
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> recordUnidentifiedEventlog(
                global::System.DateTime time, 
                int timezone, 
                double lat, 
                double lon, 
                string address, 
                global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData> unidentifiedIdData, 
                global::NCheck.Core.Model.ErrorEventType unidentifiedtype)
            {
                // All seven values go in declaration order; the unidentifiedIdData list is one
                // element of the array, not spread out, and lat and lon are boxed as doubles.
                var ______arguments = new object[] { time, timezone, lat, lon, address, unidentifiedIdData, unidentifiedtype };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("recordUnidentifiedEventlog", ______typeParameters45);

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(
                string peripheral_code, 
                long personId, 
                global::System.DateTime time, 
                int timezone)
            {
                var ______arguments = new object[] { peripheral_code, personId, time, timezone };
                // This recordEventlog overload takes a peripheral code; its type array, which
                // differs from the one the seven-parameter overload passes, selects it under the
                // shared name.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", ______typeParameters46);

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(
                global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData> eventIdData, 
                long personId, 
                global::System.DateTime time, 
                int timezone, 
                double lat, 
                double lon, 
                string bypass)
            {
                var ______arguments = new object[] { eventIdData, personId, time, timezone, lat, lon, bypass };
                // Same method name as the previous overload, so only this different stored type
                // array tells Refit which recordEventlog signature to build.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", ______typeParameters47);

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> releaseLicense()
            {
                // Array.Empty returns a shared cached empty array, so a call with no parameters
                // allocates no argument array.
                var ______arguments = global::System.Array.Empty<object>();
                // An empty type array selects the parameterless releaseLicense signature.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("releaseLicense", global::System.Array.Empty<global::System.Type>());

                try
                {
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> recordEventlog(
                long id, 
                global::NCheck.Core.Model.EventIdData eventIdData)
            {
                // The id comes first and eventIdData second, matching the type order given in the
                // lookup below.
                var ______arguments = new object[] { id, eventIdData };
                // The lookup uses the name setEventlogIdData with the types long and EventIdData
                // written inline, so the request is built from the interface method registered
                // under that name and signature.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("setEventlogIdData", new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.EventIdData) });

                try
                {
                    // The response body is awaited as NCheckResponse of object, so callers get the
                    // wrapper without a typed payload.
                    return
                        await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments))
                            .ConfigureAwait(false);
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
