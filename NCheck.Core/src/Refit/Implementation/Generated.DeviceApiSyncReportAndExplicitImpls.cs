/*
 * Implements the INCheckDeviceAPI contract as a thin proxy. Each method boxes its parameters into
 * an object array in declaration order. It then asks the shared requestBuilder for a function
 * matched by method name and parameter type list, runs that function against Client, and casts the
 * returned object to the Task type the interface declares before awaiting it. No method keeps
 * state of its own; all of them share requestBuilder and Client, so every request detail comes
 * from what the builder resolves for each name. The members from registerEvent onward are explicit
 * interface implementations, reachable only through an INCheckDeviceAPI reference. Warnings are
 * disabled for the whole file and restored after the namespace closes.
 */
#pragma warning disable
namespace Refit.Implementation {
using NCheck.Core.Model;
using NCheck.Core.Service;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Refit;

/// <inheritdoc />
internal static partial class Generated
{
    partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
    {
        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Shift>>> getUpdatedTasks(global::System.DateTime update_after)
        {
            // The built function reads arguments by position, so this array must list them in
            // exactly the order the interface method declares its parameters; here the single
            // DateTime is boxed into slot 0.
            var arguments = new object[] { update_after };
            // The name together with the Type array picks out one interface method for the builder
            // to describe. If the interface changes a parameter type, this array has to change
            // with it or the lookup no longer matches.
            var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedTasks", new global::System.Type[] { typeof(global::System.DateTime) });

            // The function hands back a plain object. The cast to this exact Task type is what
            // gives the caller a typed result, and any mismatch with the interface's return type
            // surfaces as an InvalidCastException at call time.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Shift>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Roster>>> getUpdatedRosters(global::System.DateTime update_after)
        {
            // Same shape as getUpdatedTasks; only the method name and the element type of the
            // returned list differ, and update_after again sits alone at index 0.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedRosters", new global::System.Type[] { typeof(global::System.DateTime) });

            // The awaited result is a list of Roster wrapped in NCheckResponse, so the cast must
            // name List<Roster> exactly.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Roster>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RosterItem>>> getUpdatedRosterItems(global::System.DateTime update_after)
        {
            // update_after is the only argument, so the array has one element and the type list
            // one entry.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedRosterItems", new global::System.Type[] { typeof(global::System.DateTime) });

            // Cast to the RosterItem list matches the declared return type; a different element
            // type here would fail the cast.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RosterItem>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.ServiceSetting>>> getDeviceSettings()
        {
            // An empty argument array goes with a parameterless method; there is nothing to bind
            // into the request.
            var arguments = new object[] {  };
            // The empty Type array restricts the lookup to a getDeviceSettings overload with no
            // parameters.
            var func = requestBuilder.BuildRestResultFuncForMethod("getDeviceSettings", new global::System.Type[] {  });

            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.ServiceSetting>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RestrictedLocation>>> getDeviceRestrictedLocations()
        {
            // No arguments are passed, mirroring getDeviceSettings.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("getDeviceRestrictedLocations", new global::System.Type[] {  });

            // The payload type is a list of RestrictedLocation, so the cast names that list inside
            // NCheckResponse.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RestrictedLocation>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>> getUpdatedGroups(global::System.DateTime update_after)
        {
            // One DateTime argument, matching the single typeof(DateTime) entry on the next line.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedGroups", new global::System.Type[] { typeof(global::System.DateTime) });

            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.UserGroup>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncMembershipView>>> getUpdatedMemberships(global::System.DateTime update_after)
        {
            // update_after is boxed as the only argument for the membership query.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedMemberships", new global::System.Type[] { typeof(global::System.DateTime) });

            // The result element type is SyncMembershipView, which the cast must repeat exactly.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncMembershipView>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.Person>> updatePerson(global::NCheck.Core.Model.Person person)
        {
            // The Person is stored in the array by reference, and the builder's function only
            // reads it when invoked below.
            var arguments = new object[] { person };
            var func = requestBuilder.BuildRestResultFuncForMethod("updatePerson", new global::System.Type[] { typeof(global::NCheck.Core.Model.Person) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.Person>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationData>> updateAuthData(bool deleted, string person_system_id, global::NCheck.Core.Model.AuthenticationData authentication_data)
        {
            // The two arrays line up slot by slot: index 0 is the bool deleted, 1 the string
            // person_system_id, 2 the AuthenticationData. Reordering one without the other would
            // bind values to the wrong parameters.
            var arguments = new object[] { deleted, person_system_id, authentication_data };
            var func = requestBuilder.BuildRestResultFuncForMethod("updateAuthData", new global::System.Type[] { typeof(bool), typeof(string), typeof(global::NCheck.Core.Model.AuthenticationData) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationData>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<object>> updateUnidentifiedEventlog(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView unidentifiedData)
        {
            var arguments = new object[] { unidentifiedData };
            var func = requestBuilder.BuildRestResultFuncForMethod("updateUnidentifiedEventlog", new global::System.Type[] { typeof(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView) });

            // NCheckResponse is written with its namespace here, but it names the same type as the
            // shorter spelling in the signature.
            return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.EventLogPairView>> updateEventlog(bool delete, global::NCheck.Core.Model.EventLogPairView eventlogPairView)
        {
            // The delete flag comes before the pair view in both arrays, following the parameter
            // order.
            var arguments = new object[] { delete, eventlogPairView };
            var func = requestBuilder.BuildRestResultFuncForMethod("updateEventlog", new global::System.Type[] { typeof(bool), typeof(global::NCheck.Core.Model.EventLogPairView) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.EventLogPairView>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>>> getPersonEventlogViewUpdates(global::System.DateTime update_after)
        {
            // Like the other update_after queries, a single DateTime is passed and the result is a
            // list.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getPersonEventlogViewUpdates", new global::System.Type[] { typeof(global::System.DateTime) });

            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>> updateEventlogs(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView> syncEventlogs)
        {
            // The whole list is one argument, so the array holds a single element rather than one
            // per event.
            var arguments = new object[] { syncEventlogs };
            // The type entry is the closed generic List<SyncEventlogView>, which must match the
            // interface parameter exactly for the lookup to succeed.
            var func = requestBuilder.BuildRestResultFuncForMethod("updateEventlogs", new global::System.Type[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView>) });

            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>> getPassUpdates(global::System.DateTime update_after)
        {
            // update_after alone selects the pass changes to fetch; the pattern is identical to
            // the other timestamp queries.
            var arguments = new object[] { update_after };
            var func = requestBuilder.BuildRestResultFuncForMethod("getPassUpdates", new global::System.Type[] { typeof(global::System.DateTime) });

            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.Pass>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<string>> getResource()
        {
            // Parameterless call whose payload is typed as a string.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("getResource", new global::System.Type[] {  });

            return await ((Task<NCheckResponse<string>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<object>> getHealth()
        {
            // No arguments; the payload type is object, so callers get an untyped value and must
            // inspect it themselves.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("getHealth", new global::System.Type[] {  });

            return await ((Task<NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<object>> executeAPI(string path, string requestBody)
        {
            // path and requestBody are both strings, so the type list cannot tell them apart; only
            // their order in this array decides which is which.
            var arguments = new object[] { path, requestBody };
            var func = requestBuilder.BuildRestResultFuncForMethod("executeAPI", new global::System.Type[] { typeof(string), typeof(string) });

            return await ((Task<NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<object>> executeGetAPI(string path)
        {
            // The single path string is the only argument, matching the one typeof(string) entry.
            var arguments = new object[] { path };
            var func = requestBuilder.BuildRestResultFuncForMethod("executeGetAPI", new global::System.Type[] { typeof(string) });

            return await ((Task<NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.EventReport>> guardRecordEventlog(long? event_id, long? error_event_id, long? person_id, global::NCheck.Core.Model.EventType event_type)
        {
            // A null long? boxes to a null reference in the array, while typeof(long?) in the type
            // list keeps the signature distinct from one taking plain long.
            var arguments = new object[] { event_id, error_event_id, person_id, event_type };
            var func = requestBuilder.BuildRestResultFuncForMethod("guardRecordEventlog", new global::System.Type[] { typeof(long?), typeof(long?), typeof(long?), typeof(global::NCheck.Core.Model.EventType) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.EventReport>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>> getWorkedHourReport(global::System.DateTime from, global::System.DateTime to, string group_type, int group_type_multiply, long shift_id, int pagenumber, int pagesize)
        {
            // Seven arguments by position: 0 from, 1 to, 2 group_type, 3 group_type_multiply, 4
            // shift_id, 5 pagenumber, 6 pagesize. shift_id is boxed as a long and the other
            // numbers as int, matching the type list.
            var arguments = new object[] { from, to, group_type, group_type_multiply, shift_id, pagenumber, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourReport", new global::System.Type[] { typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(string), typeof(int), typeof(long), typeof(int), typeof(int) });

            // The payload is a nested generic, PageData of ReportView, and the cast must name both
            // levels exactly.
            return await ((Task<NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>>) func(Client, arguments));
        }

        /// <inheritdoc />
        public async Task<NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>> getWorkedHourSummary(int timezone)
        {
            // timezone is an int and is passed as the sole argument.
            var arguments = new object[] { timezone };
            var func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourSummary", new global::System.Type[] { typeof(int) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<global::NCheck.Core.Model.EventReport>> global::NCheck.Core.Service.INCheckDeviceAPI.registerEvent(global::NCheck.Core.Model.RegisterEventData registerEventDat)
        {
            // From here on, members are written with interface-qualified names. Code holding the
            // concrete class cannot call them directly and must go through INCheckDeviceAPI.
            var arguments = new object[] { registerEventDat };
            var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent", new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.EventReport>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<string> global::NCheck.Core.Service.INCheckDeviceAPI.registerEvent1(global::NCheck.Core.Model.RegisterEventData registerEventDat)
        {
            // Takes the same RegisterEventData as registerEvent, but the builder is keyed by the
            // name registerEvent1, so it resolves a different interface method.
            var arguments = new object[] { registerEventDat };
            var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent1", new global::System.Type[] { typeof(global::NCheck.Core.Model.RegisterEventData) });

            // This is the only method whose result is cast to Task<string> instead of an
            // NCheckResponse wrapper.
            return await ((Task<string>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.enrollbiometric(global::NCheck.Core.Model.PeripheralType modality, global::Refit.ByteArrayPart image, global::Refit.ByteArrayPart template)
        {
            // image and template are both ByteArrayPart, so only their positions (1 and 2, after
            // modality at 0) keep them apart.
            var arguments = new object[] { modality, image, template };
            var func = requestBuilder.BuildRestResultFuncForMethod("enrollbiometric", new global::System.Type[] { typeof(global::NCheck.Core.Model.PeripheralType), typeof(global::Refit.ByteArrayPart), typeof(global::Refit.ByteArrayPart) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.enrollBiometricFromUnidentified(long unidentified_event_id)
        {
            // The single long id is boxed as the only argument.
            var arguments = new object[] { unidentified_event_id };
            var func = requestBuilder.BuildRestResultFuncForMethod("enrollBiometricFromUnidentified", new global::System.Type[] { typeof(long) });

            return await ((Task<NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<LicenseContent>> global::NCheck.Core.Service.INCheckDeviceAPI.getLicense()
        {
            // Parameterless; the payload type is LicenseContent.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("getLicense", new global::System.Type[] {  });

            return await ((Task<NCheckResponse<LicenseContent>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<LicenseView>> global::NCheck.Core.Service.INCheckDeviceAPI.updateLicense(LicenseView licenseView)
        {
            // The LicenseView is both the only argument and the payload type of the response.
            var arguments = new object[] { licenseView };
            var func = requestBuilder.BuildRestResultFuncForMethod("updateLicense", new global::System.Type[] { typeof(LicenseView) });

            return await ((Task<NCheckResponse<LicenseView>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.releaseLicense()
        {
            // No arguments; the object payload leaves interpretation of the reply to the caller.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("releaseLicense", new global::System.Type[] {  });

            return await ((Task<NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.setUnIdentifiedIdData(long id, global::NCheck.Core.Model.UnIdentifiedIdData unidentifiedIdData)
        {
            // id comes first and the UnIdentifiedIdData second, in the same order as the types on
            // the next line.
            var arguments = new object[] { id, unidentifiedIdData };
            var func = requestBuilder.BuildRestResultFuncForMethod("setUnIdentifiedIdData", new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.UnIdentifiedIdData) });

            return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.setEventlogIdData(long id, global::NCheck.Core.Model.EventIdData eventIdData)
        {
            // Same shape as setUnIdentifiedIdData, with EventIdData in the second slot.
            var arguments = new object[] { id, eventIdData };
            var func = requestBuilder.BuildRestResultFuncForMethod("setEventlogIdData", new global::System.Type[] { typeof(long), typeof(global::NCheck.Core.Model.EventIdData) });

            return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>) func(Client, arguments));
        }

        /// <inheritdoc />
        async Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>> global::NCheck.Core.Service.INCheckDeviceAPI.identifyUsersInGroup(global::Refit.FileInfoPart image)
        {
            // FileInfoPart is Refit's wrapper for sending a file as a multipart part; it is the
            // only argument.
            var arguments = new object[] { image };
            var func = requestBuilder.BuildRestResultFuncForMethod("identifyUsersInGroup", new global::System.Type[] { typeof(global::Refit.FileInfoPart) });

            // The result is a list of IdentifiedPersonView inside NCheckResponse, which the cast
            // repeats exactly.
            return await ((Task<NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>>) func(Client, arguments));
        }
    }
}
}
#pragma warning restore
