#pragma warning disable
namespace Refit.Implementation
{
    static partial class Generated
    {
        partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <summary>
            /// Explicit interface implementation, so it is reachable only through an
            /// INCheckDeviceAPI reference, not through the class type itself.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<byte[]>> global::NCheck.Core.Service.INCheckDeviceAPI.GetUserThumbnail(string system_id)
            {
                // The array holds the arguments in the same order as the method's parameters; keep
                // that order in step if the parameter list changes.
                object?[]? argsArray = new object?[] { system_id };
                try
                {
                    // The string key and the type-parameter field select which request description
                    // is built; each method in this class passes its own key.
                    var __func = requestBuilder.BuildRestResultFuncForMethod("getUserThumbnail", ______typeParameters16, null);
                    // The callable returns object, so the cast must name exactly the declared Task
                    // type, or it throws InvalidCastException before any await.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<byte[]>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    // Any exception from building, casting or awaiting the call reaches the caller
                    // through this catch.
                    throw ex;
                }
            }
            /// <summary>
            /// Returns one page of report rows, with the page chosen by pagenumber and pagesize.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>> global::NCheck.Core.Service.INCheckDeviceAPI.GetWorkedHourReport(global::System.DateTime from, global::System.DateTime to, string group_type, int group_type_multiply, long shift_id, int pagenumber, int pagesize)
            {
                // Value-type arguments are boxed into the array; for example, pagenumber 1 and
                // pagesize 20 occupy indices 5 and 6 of this seven-slot array.
                object?[]? argsArray = new object?[] { from, to, group_type, group_type_multiply, shift_id, pagenumber, pagesize };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourReport", ______typeParameters35, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Model.ReportView>>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Takes the timezone as an int and passes it through as is, with no conversion here.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>> global::NCheck.Core.Service.INCheckDeviceAPI.GetWorkedHourSummary(int timezone)
            {
                object?[]? argsArray = new object?[] { timezone };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("getWorkedHourSummary", ______typeParameters36, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceReportSummary>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Takes no parameters, so its argument array is empty.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<long>> global::NCheck.Core.Service.INCheckDeviceAPI.DeleteLastEventlog()
            {
                object?[]? argsArray = new object?[] { };
                try
                {
                    // With no parameters, an empty Type array is passed in the second position,
                    // where the other methods pass a type-parameter field.
                    var __func = requestBuilder.BuildRestResultFuncForMethod("deleteLastEventlog", global::System.Array.Empty<global::System.Type>(), null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<long>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Takes only the unidentified event id; the response carries an AuthenticationError
            /// payload type, the same as EnrollBiometric.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.EnrollBiometricFromUnidentified(long unidentified_event_id)
            {
                object?[]? argsArray = new object?[] { unidentified_event_id };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("enrollBiometricFromUnidentified", ______typeParameters40, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// The image and the template are passed as Refit ByteArrayPart values, alongside the
            /// modality.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>> global::NCheck.Core.Service.INCheckDeviceAPI.EnrollBiometric(global::NCheck.Core.Model.PeripheralType modality, global::Refit.ByteArrayPart image, global::Refit.ByteArrayPart template)
            {
                // The modality enum is boxed at index 0, followed by image at index 1 and template
                // at index 2.
                object?[]? argsArray = new object?[] { modality, image, template };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("enrollbiometric", ______typeParameters39, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.AuthenticationError>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Both the path and the request body are plain strings, and the response payload is
            /// typed only as object.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.ExecuteAPI(string path, string requestBody)
            {
                object?[]? argsArray = new object?[] { path, requestBody };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("executeAPI", ______typeParameters70, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Like ExecuteAPI but without a request body, so its argument array has a single slot.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> global::NCheck.Core.Service.INCheckDeviceAPI.ExecuteGetAPI(string path)
            {
                object?[]? argsArray = new object?[] { path };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("executeGetAPI", ______typeParameters71, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Takes a system_id like GetUserThumbnail, but its payload is a string rather than a
            /// byte array.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> global::NCheck.Core.Service.INCheckDeviceAPI.GetAuthImage(string system_id)
            {
                object?[]? argsArray = new object?[] { system_id };
                try
                {
                    var __func = requestBuilder.BuildRestResultFuncForMethod("getAuthImage", ______typeParameters56, null);
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)__func(Client, argsArray)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
#pragma warning restore
