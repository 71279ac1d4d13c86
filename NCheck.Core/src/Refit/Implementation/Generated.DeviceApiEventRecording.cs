/*
 * Implements the device API interface by turning each of its methods into an HTTP request through
 * Refit. Every method takes the same three steps. It packs its parameters into an object array in
 * declaration order, asks the shared requestBuilder for the request function matching the method
 * name and parameter types, then calls that function with Client and awaits the task, cast to the
 * interface's return type. The methods share only Client and requestBuilder and need no order of
 * calls among themselves.
 */
namespace Refit.Implementation
{
    /// <summary>
    /// Auto-generated Implementation of <see cref="global::NCheck.Core.Service.INCheckDeviceAPI" />.
    /// </summary>
    internal static partial class Generated
    {
        partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>> updatePerson(global::NCheck.Core.Model.Person person)
            {
                // Boxes the single Person into the argument array; its position must match the
                // position of its type in the Type array passed to the builder on the next line.
                var arguments = new object[] { person };
                // The name together with the Type array selects the interface method whose
                // declaration describes the request. A name or type list that matches no interface
                // method leaves the builder nothing to build for.
                var func = requestBuilder.BuildRestResultFuncForMethod("updatePerson", new global::System.Type[] { typeof(global::NCheck.Core.Model.Person) });

                try
                {
                    // The function returns an untyped object that is in fact a task. The cast must
                    // name exactly the interface's return type, or it fails with
                    // InvalidCastException. ConfigureAwait(false) lets the continuation run
                    // without returning to a captured synchronization context.
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    // Exceptions raised while sending or awaiting the request reach the caller,
                    // and no error is turned into a response value. The builder call sits outside
                    // the try.
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> updateUnidentifiedEventlog(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView unidentifiedData)
            {
                var arguments = new object[] { unidentifiedData };
                var func = requestBuilder.BuildRestResultFuncForMethod("updateUnidentifiedEventlog", new global::System.Type[] { typeof(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView) });

                try
                {
                    // Follows the same pattern as updatePerson, but the payload type is object, so
                    // the cast names NCheckResponse<object>.
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> guardRecordEventlog(global::System.Nullable<long> event_id, global::System.Nullable<long> error_event_id, global::System.Nullable<long> person_id, global::NCheck.Core.Model.EventType event_type)
            {
                // Boxing a Nullable<long> that has no value yields null, so an absent event_id,
                // error_event_id or person_id enters the array as null. event_type is boxed as its
                // enum value.
                var arguments = new object[] { event_id, error_event_id, person_id, event_type };
                // The Type array lists the types in parameter order. The argument array is matched
                // to the parameters by position, so swapping two long? values there would send
                // each under the other's parameter.
                var func = requestBuilder.BuildRestResultFuncForMethod("guardRecordEventlog", new global::System.Type[] { typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::NCheck.Core.Model.EventType) });

                try
                {
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>> identifyUsersInGroup(global::Refit.FileInfoPart image)
            {
                // The image is a Refit FileInfoPart and goes into the array like any other
                // argument. How it is placed in the request is left to the builder.
                var arguments = new object[] { image };
                var func = requestBuilder.BuildRestResultFuncForMethod("identifyUsersInGroup", new global::System.Type[] { typeof(global::Refit.FileInfoPart) });

                try
                {
                    // The payload is a list of IdentifiedPersonView, so the cast spells out the
                    // full nested generic type.
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(string peripheral_code, long personId, global::System.DateTime time, int timezone)
            {
                var arguments = new object[] { peripheral_code, personId, time, timezone };
                // Two interface methods share the name recordEventlog, so only the Type array
                // tells them apart. This one passes string, long, DateTime and int. The overload
                // below starts with List<EventIdData> and adds double, double and string, seven
                // types in all.
                var func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", new global::System.Type[] { typeof(string), typeof(long), typeof(global::System.DateTime), typeof(int) });

                try
                {
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData> eventIdData, long personId, global::System.DateTime time, int timezone, double lat, double lon, string bypass)
            {
                // personId, time, timezone, lat and lon are value types and are boxed into the
                // array, so they are never null, unlike eventIdData and bypass.
                var arguments = new object[] { eventIdData, personId, time, timezone, lat, lon, bypass };
                var func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData>), typeof(long), typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string) });

                try
                {
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> recordUnidentifiedEventlog(global::System.DateTime time, int timezone, double lat, double lon, string address, global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData> unidentifiedIdData, global::NCheck.Core.Model.ErrorEventType unidentifiedtype)
            {
                // Holds seven arguments in parameter order; unidentifiedtype is an ErrorEventType
                // enum boxed as its value.
                var arguments = new object[] { time, timezone, lat, lon, address, unidentifiedIdData, unidentifiedtype };
                var func = requestBuilder.BuildRestResultFuncForMethod("recordUnidentifiedEventlog", new global::System.Type[] { typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string), typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData>), typeof(global::NCheck.Core.Model.ErrorEventType) });

                try
                {
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<string> registerEvent1(global::NCheck.Core.Model.RegisterEventData registerEventDat)
            {
                // registerEvent1 and registerEvent take the same RegisterEventData argument and
                // differ only in name and in what their task yields.
                var arguments = new object[] { registerEventDat };
                var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent1", new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) });

                try
                {
                    // The task yields a plain string rather than an NCheckResponse, so the raw
                    // string is returned as is.
                    var __result = await ((global::System.Threading.Tasks.Task<string>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> registerEvent(global::NCheck.Core.Model.RegisterEventData registerEventDat)
            {
                var arguments = new object[] { registerEventDat };
                // The function is fetched from the builder on every call; this class keeps none
                // between calls.
                var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent", new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) });

                try
                {
                    // Casts to NCheckResponse<EventReport>, the same result type as
                    // guardRecordEventlog and both recordEventlog overloads.
                    var __result = await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
                    return __result;
                }
                catch (global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
