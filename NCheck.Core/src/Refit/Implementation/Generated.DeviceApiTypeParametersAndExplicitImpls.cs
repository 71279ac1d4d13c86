/*
 * Implements the device API interface on top of Refit's request builder. Each member packs its
 * arguments into an object array and asks requestBuilder for the request function stored under the
 * method's name and parameter-type list. It invokes that function with Client and awaits the
 * returned task, cast to the interface's declared result type. The static constructor fills the
 * shared parameter-type arrays once, before any member runs, and the members only read them. Each
 * call depends on its method name, type array and argument order matching one another.
 */
namespace Refit.Implementation {
    internal static partial class Generated {
        private partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI {

            /// <summary>
            /// The static constructor runs once, before the first access to the type, so every call
            /// on every instance reads the same arrays. NoInlining keeps the JIT from folding this
            /// body into a caller.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static NCheckCoreServiceINCheckDeviceAPI () {
                // Each array lists one interface method's parameter types in declaration order.
                // Refit matches the name passed to BuildRestResultFuncForMethod together with this
                // list against the interface's methods. Reordering entries or swapping a type
                // would make the lookup find a different overload or none at all. The unsuffixed
                // array and the one ending in 0 both hold the single RegisterEventData type.
                ______typeParameters = new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
                ______typeParameters0 = new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
                // Three entries, read by enrollbiometric: the modality enum first, then two
                // ByteArrayPart values for image and template. The two identical part types are
                // told apart only by position, so the argument array must keep the same order.
                ______typeParameters1 = new global::System.Type[] { typeof(global::NCheck.Core.Model.PeripheralType), typeof(global::Refit.ByteArrayPart), typeof(global::Refit.ByteArrayPart) };
                // A single long, read by enrollBiometricFromUnidentified for its event id.
                ______typeParameters2 = new global::System.Type[] { typeof(long) };
                ______typeParameters3 = new global::System.Type[] { typeof(global::NCheck.Core.Model.LicenseView) };
                ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.UnIdentifiedIdData) };
                ______typeParameters5 = new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.EventIdData) };
                ______typeParameters6 = new global::System.Type[] { typeof(global::Refit.FileInfoPart) };
                // The list entry is the constructed type List<UnIdentifiedIdData>, not the open
                // generic. Signature matching compares exact types, so a different element type
                // would not match.
                ______typeParameters7 = new global::System.Type[] { typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string), typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData>), typeof(global::NCheck.Core.Model.ErrorEventType) };
                ______typeParameters8 = new global::System.Type[] { typeof(string), typeof(long), typeof(global::System.DateTime), typeof(int) };
                ______typeParameters9 = new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData>), typeof(long), typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string) };
                // A single string, read by executeGetAPI. The arrays ending in 17, 18 and 33 hold
                // the same one-string list.
                ______typeParameters10 = new global::System.Type[] { typeof(int), typeof(int), typeof(string) };
                ______typeParameters11 = new global::System.Type[] { typeof(long), typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(int), typeof(int), typeof(string), typeof(string) };
                ______typeParameters12 = new global::System.Type[] { typeof(global::NCheck.Core.Model.Device) };
                ______typeParameters13 = new global::System.Type[] { typeof(int) };
                ______typeParameters14 = new global::System.Type[] { typeof(global::System.DateTime), typeof(long), typeof(int), typeof(int) };
                ______typeParameters15 = new global::System.Type[] { typeof(string), typeof(bool), typeof(bool) };
                ______typeParameters16 = new global::System.Type[] { typeof(string) };
                ______typeParameters17 = new global::System.Type[] { typeof(string) };
                ______typeParameters18 = new global::System.Type[] { typeof(string) };
                // Six of the arrays in this run hold a single DateTime. getPassUpdates reads the
                // one ending in 19.
                ______typeParameters19 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters20 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters21 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters22 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters23 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters24 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters25 = new global::System.Type[] { typeof(global::NCheck.Core.Model.Person) };
                ______typeParameters26 = new global::System.Type[] { typeof(bool), typeof(string), typeof(global::NCheck.Core.Model.AuthenticationData) };
                ______typeParameters27 = new global::System.Type[] { typeof(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView) };
                ______typeParameters28 = new global::System.Type[] { typeof(bool), typeof(global::NCheck.Core.Model.EventLogPairView) };
                ______typeParameters29 = new global::System.Type[] { typeof(global::System.DateTime) };
                // Read by updateEventlogs. Like the list entry above, it names the exact
                // List<SyncEventlogView> type.
                ______typeParameters30 = new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>) };
                ______typeParameters31 = new global::System.Type[] { typeof(global::System.DateTime) };
                // Two strings, in the order path then requestBody, read by executeAPI.
                ______typeParameters32 = new global::System.Type[] { typeof(string), typeof(string) };
                ______typeParameters33 = new global::System.Type[] { typeof(string) };
                // The three ids are recorded as Nullable<long> rather than long, matching
                // guardRecordEventlog's signature. A plain long here would not match that method.
                ______typeParameters34 = new global::System.Type[] { typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::NCheck.Core.Model.EventType) };
                // Seven entries in the order of getWorkedHourReport's parameters: from, to,
                // group_type, group_type_multiply, shift_id, pagenumber, pagesize. The DateTime
                // pair and the three ints are distinguished only by position.
                ______typeParameters35 = new global::System.Type[] { typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(string), typeof(int), typeof(long), typeof(int), typeof(int) };
                // A single int, read by getWorkedHourSummary.
                ______typeParameters36 = new global::System.Type[] { typeof(int) };
                // From here to the array ending in 74, each array repeats an earlier one in the
                // same order. Array 37 matches the unsuffixed one and 38 matches the one ending in
                // 0. For K from 1 to 36, array K+38 matches array K; for example, 72 repeats 34's
                // nullable ids and event type. The members that follow read only the earlier
                // copies.
                ______typeParameters37 = new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
                ______typeParameters38 = new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
                ______typeParameters39 = new global::System.Type[] { typeof(global::NCheck.Core.Model.PeripheralType), typeof(global::Refit.ByteArrayPart), typeof(global::Refit.ByteArrayPart) };
                ______typeParameters40 = new global::System.Type[] { typeof(long) };
                ______typeParameters41 = new global::System.Type[] { typeof(global::NCheck.Core.Model.LicenseView) };
                ______typeParameters42 = new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.UnIdentifiedIdData) };
                ______typeParameters43 = new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.EventIdData) };
                ______typeParameters44 = new global::System.Type[] { typeof(global::Refit.FileInfoPart) };
                ______typeParameters45 = new global::System.Type[] { typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string), typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData>), typeof(global::NCheck.Core.Model.ErrorEventType) };
                ______typeParameters46 = new global::System.Type[] { typeof(string), typeof(long), typeof(global::System.DateTime), typeof(int) };
                ______typeParameters47 = new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData>), typeof(long), typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string) };
                ______typeParameters48 = new global::System.Type[] { typeof(int), typeof(int), typeof(string) };
                ______typeParameters49 = new global::System.Type[] { typeof(long), typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(int), typeof(int), typeof(string), typeof(string) };
                ______typeParameters50 = new global::System.Type[] { typeof(global::NCheck.Core.Model.Device) };
                ______typeParameters51 = new global::System.Type[] { typeof(int) };
                ______typeParameters52 = new global::System.Type[] { typeof(global::System.DateTime), typeof(long), typeof(int), typeof(int) };
                ______typeParameters53 = new global::System.Type[] { typeof(string), typeof(bool), typeof(bool) };
                ______typeParameters54 = new global::System.Type[] { typeof(string) };
                ______typeParameters55 = new global::System.Type[] { typeof(string) };
                ______typeParameters56 = new global::System.Type[] { typeof(string) };
                ______typeParameters57 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters58 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters59 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters60 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters61 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters62 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters63 = new global::System.Type[] { typeof(global::NCheck.Core.Model.Person) };
                ______typeParameters64 = new global::System.Type[] { typeof(bool), typeof(string), typeof(global::NCheck.Core.Model.AuthenticationData) };
                ______typeParameters65 = new global::System.Type[] { typeof(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView) };
                ______typeParameters66 = new global::System.Type[] { typeof(bool), typeof(global::NCheck.Core.Model.EventLogPairView) };
                ______typeParameters67 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters68 = new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>) };
                ______typeParameters69 = new global::System.Type[] { typeof(global::System.DateTime) };
                ______typeParameters70 = new global::System.Type[] { typeof(string), typeof(string) };
                ______typeParameters71 = new global::System.Type[] { typeof(string) };
                ______typeParameters72 = new global::System.Type[] { typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::System.Nullable<long>), typeof(global::NCheck.Core.Model.EventType) };
                ______typeParameters73 = new global::System.Type[] { typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(string), typeof(int), typeof(long), typeof(int), typeof(int) };
                ______typeParameters74 = new global::System.Type[] { typeof(int) };
            }

            /// <summary>
            /// deleteLastEventlog takes no parameters. It uses Array.Empty for both the arguments
            /// and the type list, which returns a cached empty array rather than allocating one.
            /// The empty type list selects the parameterless method named deleteLastEventlog.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<long>> global::NCheck.Core.Service.INCheckDeviceAPI.deleteLastEventlog() {
                var ______arguments = global::System.Array.Empty<object>();
                var ______func = requestBuilder.BuildRestResultFuncForMethod("deleteLastEventlog", global::System.Array.Empty<global::System.Type>());
                try {
                    // The request function returns object. The cast assumes Refit built a task
                    // whose result is exactly NCheckResponse<long> for this method; any other task
                    // type would raise InvalidCastException here. ConfigureAwait(false) lets the
                    // continuation run without returning to the caller's synchronization context.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<long>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.enrollBiometricFromUnidentified(long unidentified_event_id) {
                // The long id is boxed into the single argument slot. It pairs with the one-long
                // list in typeParameters2, which the request function uses to bind the value.
                var ______arguments = new object[] { unidentified_event_id };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("enrollBiometricFromUnidentified", ______typeParameters2);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.enrollbiometric(global::NCheck.Core.Model.PeripheralType modality, global::Refit.ByteArrayPart image, global::Refit.ByteArrayPart template) {
                // The argument order must mirror typeParameters1: the modality in slot 0, image in
                // slot 1, template in slot 2. Refit binds values by position, so swapping image
                // and template would send each part under the other's parameter.
                var ______arguments = new object[] { modality, image, template };
                // Looking up by name with typeParameters1 identifies this three-parameter
                // signature. The returned function is then applied to the arguments just built.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("enrollbiometric", ______typeParameters1);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.executeAPI(string path, string requestBody) {
                // path goes in slot 0 and requestBody in slot 1, matching the two-string list in
                // typeParameters32. Both are strings, so a swapped order would still pass the type
                // lookup but bind each value to the other parameter.
                var ______arguments = new object[] { path, requestBody };
                // The name executeAPI plus the two-string list selects this method. That lookup
                // distinguishes it from executeGetAPI, which is matched with a one-string list.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("executeAPI", ______typeParameters32);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.executeGetAPI(string path) {
                // A single path string fills the only slot, matching typeParameters16.
                var ______arguments = new object[] { path };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("executeGetAPI", ______typeParameters16);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.getHealth() {
                // getHealth has no parameters, so it uses the same empty arrays as
                // deleteLastEventlog. Its result type is NCheckResponse<object>, and the cast
                // below expects that exact type.
                var ______arguments = global::System.Array.Empty<object>();
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getHealth", global::System.Array.Empty<global::System.Type>());
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> global::NCheck.Core.Service.INCheckDeviceAPI.getResource() {
                // getResource also takes no parameters. Its response is cast to
                // NCheckResponse<string>, so the request function built for this name must produce
                // that task type.
                var ______arguments = global::System.Array.Empty<object>();
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getResource", global::System.Array.Empty<global::System.Type>());
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>> global::NCheck.Core.Service.INCheckDeviceAPI.updateEventlogs(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView> syncEventlogs) {
                // The list is placed into the array as one reference and is not copied. Changes
                // made to it by the caller before the request is sent could therefore appear in
                // what is sent.
                var ______arguments = new object[] { syncEventlogs };
                // typeParameters30 holds the constructed List<SyncEventlogView> type. The awaited
                // result is a list of response views wrapped in NCheckResponse.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateEventlogs", ______typeParameters30);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>> global::NCheck.Core.Service.INCheckDeviceAPI.getPassUpdates(global::System.DateTime update_after) {
                // The DateTime value is boxed into slot 0. It pairs with typeParameters19, one of
                // the single-DateTime arrays.
                var ______arguments = new object[] { update_after };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getPassUpdates", ______typeParameters19);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> global::NCheck.Core.Service.INCheckDeviceAPI.guardRecordEventlog(global::System.Nullable<long> event_id, global::System.Nullable<long> error_event_id, global::System.Nullable<long> person_id, global::NCheck.Core.Model.EventType event_type) {
                // Boxing a Nullable<long> with no value yields a null reference, and one with a
                // value yields a boxed long. For example, event_id = 5 with error_event_id and
                // person_id null gives { 5L, null, null, event_type }. The event type enum is
                // boxed in the last slot.
                var ______arguments = new object[] { event_id, error_event_id, person_id, event_type };
                // typeParameters34 lists Nullable<long> three times and then EventType, in the
                // same positions as the arguments above.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("guardRecordEventlog", ______typeParameters34);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>> global::NCheck.Core.Service.INCheckDeviceAPI.getWorkedHourReport(global::System.DateTime from, global::System.DateTime to, string group_type, int group_type_multiply, long shift_id, int pagenumber, int pagesize) {
                // The seven values follow typeParameters35 position by position. For example,
                // pagenumber = 2 and pagesize = 50 occupy slots 5 and 6 as boxed ints after the
                // boxed shift_id long. Swapping either DateTime or any two ints would still match
                // the types but send the wrong values.
                var ______arguments = new object[] { from, to, group_type, group_type_multiply, shift_id, pagenumber, pagesize };
                // The result is a PageData of ReportView inside NCheckResponse, and the cast below
                // must name that exact nested generic type.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourReport", ______typeParameters35);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>> global::NCheck.Core.Service.INCheckDeviceAPI.getWorkedHourSummary(int timezone) {
                // The timezone int is boxed into the only slot, matching typeParameters36.
                var ______arguments = new object[] { timezone };
                // getWorkedHourSummary is looked up with the one-int list, and the awaited result
                // is a DeviceReportSummary response.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourSummary", ______typeParameters36);
                try {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>>)______func(Client, ______arguments)).ConfigureAwait(false);
                } catch (global::System.Exception ex) {
                    throw ex;
                }
            }
        }
    }
}
