/*
 * Implements the NCheck device API interface as a thin HTTP client built on Refit. Every method
 * follows one pattern: it packs its parameters into an object array, asks the shared request
 * builder for a delegate keyed by the method's name and parameter types, invokes that delegate
 * with the stored HttpClient, and casts the returned object to the Task type the interface
 * declares. The builder and client are supplied once through the constructor and shared by every
 * call, and the class holds no other instance state. Each static Type array records one method's
 * parameter signature, so the builder can pick the matching interface method, including between
 * overloads that share a name.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace Refit.Implementation {
[DebuggerNonUserCode]
[ExcludeFromCodeCoverage]
[EditorBrowsable(EditorBrowsableState.Never)]
static partial class Generated {
[DebuggerNonUserCode]
[ExcludeFromCodeCoverage]
[EditorBrowsable(EditorBrowsableState.Never)]
partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI {
    /// <summary>
    /// Every request is sent through this client, which is passed unchanged as the first argument
    /// to each request delegate. The class never disposes it, so its lifetime stays with whoever
    /// constructed this object.
    /// </summary>
    public HttpClient Client { get; }
    /// <summary>
    /// Refit builder that turns an interface method name plus parameter types into a delegate that
    /// sends the request and returns the reply. Routes, verbs and body formats are resolved there,
    /// not in this class.
    /// </summary>
    readonly IRequestBuilder requestBuilder;

    /// <summary>
    /// Neither argument is checked for null here, so a null builder would only surface as a
    /// NullReferenceException on the first API call, not at construction.
    /// </summary>
    public NCheckCoreServiceINCheckDeviceAPI(HttpClient client, IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <summary>
    /// Parameter signature for registerEvent, one entry per parameter in declaration order. It must
    /// stay in step with the arguments array and the interface declaration, or the lookup will not
    /// resolve to this method.
    /// </summary>
    static readonly Type[] ______typeParameters = new[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> registerEvent(global::NCheck.Core.Model.RegisterEventData registerEventDat)
    {
        // Values go in the same order as the Type array, because the builder maps them to the
        // request by position.
        var arguments = new object[] { registerEventDat };
        // The lookup key is the literal method name plus the signature. Renaming the interface
        // method without updating this string breaks the call at run time, not at compile time.
        var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent", ______typeParameters);
        // The delegate returns object, so the cast must name exactly the Task type the interface
        // declares, or it throws InvalidCastException. ConfigureAwait(false) lets the continuation
        // run without returning to the caller's synchronization context.
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// registerEvent1 has the same single-parameter signature as registerEvent. The two are told
    /// apart only by the name string given to the builder.
    /// </summary>
    static readonly Type[] ______typeParameters0 = new[] { typeof(global::NCheck.Core.Model.RegisterEventData) };
    public async Task<string> registerEvent1(global::NCheck.Core.Model.RegisterEventData registerEventDat)
    {
        var arguments = new object[] { registerEventDat };
        var func = requestBuilder.BuildRestResultFuncForMethod("registerEvent1", ______typeParameters0);
        // This call yields a bare string rather than an NCheckResponse wrapper, so the cast
        // targets Task<string>.
        return await ((Task<string>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// The two ByteArrayPart entries describe the image and template parameters, which Refit sends
    /// as multipart content parts.
    /// </summary>
    static readonly Type[] ______typeParameters1 = new[] { typeof(global::NCheck.Core.Model.PeripheralType), typeof(ByteArrayPart), typeof(ByteArrayPart) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> enrollbiometric(global::NCheck.Core.Model.PeripheralType modality, ByteArrayPart image, ByteArrayPart template)
    {
        // The order modality, image, template must line up with the three types above. The two
        // ByteArrayPart values share a type, so swapping them would still match the signature but
        // would send each part in the other's slot.
        var arguments = new object[] { modality, image, template };
        var func = requestBuilder.BuildRestResultFuncForMethod("enrollbiometric", ______typeParameters1);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters2 = new[] { typeof(long) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> enrollBiometricFromUnidentified(long unidentified_event_id)
    {
        // The long is boxed into the object array. The typeof(long) entry above is what identifies
        // this signature.
        var arguments = new object[] { unidentified_event_id };
        var func = requestBuilder.BuildRestResultFuncForMethod("enrollBiometricFromUnidentified", ______typeParameters2);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// A parameterless method is identified by an empty array, not by null.
    /// </summary>
    static readonly Type[] ______typeParameters3 = new Type[0];
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseContent>> getLicense()
    {
        // With no parameters, the delegate receives an empty argument array.
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("getLicense", ______typeParameters3);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseContent>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters4 = new[] { typeof(global::NCheck.Core.Model.LicenseView) };
    /// <summary>
    /// The same LicenseView type is sent and returned, so the cast uses
    /// NCheckResponse&lt;LicenseView&gt;.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>> updateLicense(global::NCheck.Core.Model.LicenseView licenseView)
    {
        var arguments = new object[] { licenseView };
        var func = requestBuilder.BuildRestResultFuncForMethod("updateLicense", ______typeParameters4);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters5 = new Type[0];
    /// <summary>
    /// The payload is typed only as object, so callers get an untyped value inside the response
    /// wrapper.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<object>> releaseLicense()
    {
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("releaseLicense", ______typeParameters5);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters6 = new[] { typeof(long), typeof(global::NCheck.Core.Model.UnIdentifiedIdData) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<object>> setUnIdentifiedIdData(long id, global::NCheck.Core.Model.UnIdentifiedIdData unidentifiedIdData)
    {
        // The id comes first and the data object second, matching the long-then-UnIdentifiedIdData
        // signature.
        var arguments = new object[] { id, unidentifiedIdData };
        var func = requestBuilder.BuildRestResultFuncForMethod("setUnIdentifiedIdData", ______typeParameters6);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters7 = new[] { typeof(long), typeof(global::NCheck.Core.Model.EventIdData) };
    /// <summary>
    /// Same shape as setUnIdentifiedIdData, but the second argument is an EventIdData, so it has a
    /// separate signature array and name.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<object>> setEventlogIdData(long id, global::NCheck.Core.Model.EventIdData eventIdData)
    {
        var arguments = new object[] { id, eventIdData };
        var func = requestBuilder.BuildRestResultFuncForMethod("setEventlogIdData", ______typeParameters7);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// The FileInfoPart entry marks the image as a file part rather than a byte-array part.
    /// </summary>
    static readonly Type[] ______typeParameters8 = new[] { typeof(FileInfoPart) };
    /// <summary>
    /// The payload is a List, which may hold any number of IdentifiedPersonView entries, including
    /// none.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>> identifyUsersInGroup(FileInfoPart image)
    {
        var arguments = new object[] { image };
        var func = requestBuilder.BuildRestResultFuncForMethod("identifyUsersInGroup", ______typeParameters8);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<System.Collections.Generic.List<global::NCheck.Core.Model.IdentifiedPersonView>>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// Seven entries, with double appearing twice for lat and lon. Swapping those two arguments
    /// would still match the signature yet put each value in the other's slot.
    /// </summary>
    static readonly Type[] ______typeParameters9 = new[] { typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string), typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData>), typeof(global::NCheck.Core.Model.ErrorEventType) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<object>> recordUnidentifiedEventlog(global::System.DateTime time, int timezone, double lat, double lon, string address, global::System.Collections.Generic.List<global::NCheck.Core.Model.UnIdentifiedIdData> unidentifiedIdData, global::NCheck.Core.Model.ErrorEventType unidentifiedtype)
    {
        var arguments = new object[] { time, timezone, lat, lon, address, unidentifiedIdData, unidentifiedtype };
        var func = requestBuilder.BuildRestResultFuncForMethod("recordUnidentifiedEventlog", ______typeParameters9);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<object>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// First of two recordEventlog overloads. Both pass the same name string, so this four-entry
    /// array (string, long, DateTime, int) is what makes the builder select this overload rather
    /// than the seven-entry one below.
    /// </summary>
    static readonly Type[] ______typeParameters10 = new[] { typeof(string), typeof(long), typeof(global::System.DateTime), typeof(int) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(string peripheral_code, long personId, global::System.DateTime time, int timezone)
    {
        var arguments = new object[] { peripheral_code, personId, time, timezone };
        var func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", ______typeParameters10);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters11 = new[] { typeof(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData>), typeof(long), typeof(global::System.DateTime), typeof(int), typeof(double), typeof(double), typeof(string) };
    /// <summary>
    /// Second recordEventlog overload. Its signature starts with List&lt;EventIdData&gt; and has
    /// seven entries, which separates it from the string-first overload despite the identical name.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>> recordEventlog(global::System.Collections.Generic.List<global::NCheck.Core.Model.EventIdData> eventIdData, long personId, global::System.DateTime time, int timezone, double lat, double lon, string bypass)
    {
        var arguments = new object[] { eventIdData, personId, time, timezone, lat, lon, bypass };
        // The name matches the overload above, so only ______typeParameters11 steers this lookup.
        var func = requestBuilder.BuildRestResultFuncForMethod("recordEventlog", ______typeParameters11);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.EventReport>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters12 = new[] { typeof(int), typeof(int), typeof(string) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>> getGroupUsers(int pagenumber, int pagesize, string search)
    {
        // A null search value is stored in the array as null. The paging values are passed through
        // without any range check here, so zero or negative numbers reach the builder unchanged.
        var arguments = new object[] { pagenumber, pagesize, search };
        var func = requestBuilder.BuildRestResultFuncForMethod("getGroupUsers", ______typeParameters12);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// from and to are two adjacent DateTime entries, and sort and property two adjacent strings.
    /// Their order must match the interface, since the types alone cannot catch a swap.
    /// </summary>
    static readonly Type[] ______typeParameters13 = new[] { typeof(long), typeof(global::System.DateTime), typeof(global::System.DateTime), typeof(int), typeof(int), typeof(string), typeof(string) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Reports.EventLogView>>> getEventViewUser(long person_id, global::System.DateTime from, global::System.DateTime to, int pagenumber, int pagesize, string sort, string property)
    {
        var arguments = new object[] { person_id, from, to, pagenumber, pagesize, sort, property };
        var func = requestBuilder.BuildRestResultFuncForMethod("getEventViewUser", ______typeParameters13);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Reports.EventLogView>>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters14 = new Type[0];
    /// <summary>
    /// The payload is a plain long, wrapped in NCheckResponse&lt;long&gt;.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<long>> deleteLastEventlog()
    {
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("deleteLastEventlog", ______typeParameters14);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<long>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters15 = new Type[0];
    /// <summary>
    /// getDevice and getDeviceView share the parameterless shape but return different payload
    /// types, so each has its own cast.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>> getDevice()
    {
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("getDevice", ______typeParameters15);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters16 = new Type[0];
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>> getDeviceView()
    {
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("getDeviceView", ______typeParameters16);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters17 = new[] { typeof(global::NCheck.Core.Model.Device) };
    /// <summary>
    /// A Device is sent but a DeviceView comes back, so the cast names the DeviceView response
    /// type.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>> updateDevice(global::NCheck.Core.Model.Device device)
    {
        var arguments = new object[] { device };
        var func = requestBuilder.BuildRestResultFuncForMethod("updateDevice", ______typeParameters17);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters18 = new Type[0];
    /// <summary>
    /// Parameterless like getDevice, and it also returns a Device payload.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>> unRegisterUserDevice()
    {
        var arguments = new object[0];
        var func = requestBuilder.BuildRestResultFuncForMethod("unRegisterUserDevice", ______typeParameters18);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters19 = new[] { typeof(int) };
    /// <summary>
    /// A single int argument is boxed into the array against the typeof(int) entry.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PingView>> getDeviceUpdates(int events_to_sync)
    {
        var arguments = new object[] { events_to_sync };
        var func = requestBuilder.BuildRestResultFuncForMethod("getDeviceUpdates", ______typeParameters19);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PingView>>)func(Client, arguments)).ConfigureAwait(false);
    }


    /// <summary>
    /// DateTime and long come first, then two ints for page number and page size. Those two ints
    /// must keep their order, since swapping them still matches the signature.
    /// </summary>
    static readonly Type[] ______typeParameters20 = new[] { typeof(global::System.DateTime), typeof(long), typeof(int), typeof(int) };
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>> getUpdatedPersons(global::System.DateTime update_after, long person_id, int page_number, int page_size)
    {
        var arguments = new object[] { update_after, person_id, page_number, page_size };
        var func = requestBuilder.BuildRestResultFuncForMethod("getUpdatedPersons", ______typeParameters20);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.Person>>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters21 = new[] { typeof(string), typeof(bool), typeof(bool) };
    /// <summary>
    /// The two bool flags sit next to each other, so their order decides which one reaches which
    /// request parameter.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>> getPersonUpdates(string system_id, bool include_auth_image, bool include_auth_template)
    {
        var arguments = new object[] { system_id, include_auth_image, include_auth_template };
        var func = requestBuilder.BuildRestResultFuncForMethod("getPersonUpdates", ______typeParameters21);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PersonUpdateData>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters22 = new[] { typeof(string) };
    /// <summary>
    /// getUserThumbnail and getPersonThumbnail share a one-string signature but differ in payload:
    /// byte[] here, string in the next method. The cast must follow each declaration.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<byte[]>> getUserThumbnail(string system_id)
    {
        var arguments = new object[] { system_id };
        var func = requestBuilder.BuildRestResultFuncForMethod("getUserThumbnail", ______typeParameters22);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<byte[]>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters23 = new[] { typeof(string) };
    /// <summary>
    /// The payload here is a string, unlike the byte[] returned by getUserThumbnail for the same
    /// input type.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<string>> getPersonThumbnail(string system_id)
    {
        var arguments = new object[] { system_id };
        var func = requestBuilder.BuildRestResultFuncForMethod("getPersonThumbnail", ______typeParameters23);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<string>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters24 = new[] { typeof(string) };
    /// <summary>
    /// Same one-string shape and string payload as getPersonThumbnail, told apart only by the name
    /// string.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<string>> getAuthImage(string system_id)
    {
        var arguments = new object[] { system_id };
        var func = requestBuilder.BuildRestResultFuncForMethod("getAuthImage", ______typeParameters24);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<string>>)func(Client, arguments)).ConfigureAwait(false);
    }


    static readonly Type[] ______typeParameters25 = new[] { typeof(global::System.DateTime) };
    /// <summary>
    /// Takes only a DateTime and returns a SyncUpdatedEventlogsView payload, following the same
    /// build, invoke and cast sequence as every other method.
    /// </summary>
    public async Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.SyncUpdatedEventlogsView>> getPersonEventlogUpdates(global::System.DateTime update_after)
    {
        var arguments = new object[] { update_after };
        var func = requestBuilder.BuildRestResultFuncForMethod("getPersonEventlogUpdates", ______typeParameters25);
        return await ((Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.SyncUpdatedEventlogsView>>)func(Client, arguments)).ConfigureAwait(false);
    }
}
}
}
