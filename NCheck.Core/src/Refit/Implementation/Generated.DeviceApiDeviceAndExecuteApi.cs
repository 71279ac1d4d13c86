/*
 * Implements the NCheck device service interface through Refit. Each method packs its parameters
 * into an object array in signature order. It then asks the shared requestBuilder for a request
 * function, keyed by the interface method name and a parameter-type array, and invokes that
 * function with the shared Client. The returned untyped task is cast to the exact response type
 * the interface declares and awaited. The methods share only requestBuilder and Client, and
 * nothing in them needs to be called in any particular order.
 */
namespace Refit.Implementation;

/// <inheritdoc />
internal static partial class Generated
{
    partial class NCheckCoreServiceINCheckDeviceAPI : global::NCheck.Core.Service.INCheckDeviceAPI
    {
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> executeAPI(string path, string requestBody)
        {
            // The array follows the interface parameter order, path first and then requestBody,
            // because the built function pairs values with parameters by position rather than by
            // name.
            var ______arguments = new object[] { path, requestBody };
            // The name literal together with the type-parameter field selects the interface
            // method, so the literal must keep matching the interface member name exactly.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("executeAPI", ______typeParameters32, null );
            try
            {
                // The function returns an untyped value, so this cast must equal the interface's
                // return type exactly or an InvalidCastException is raised. ConfigureAwait(false)
                // lets the continuation run without returning to any captured synchronization
                // context.
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                // Any exception raised while building or awaiting the request reaches the caller
                // as the same exception object.
                throw ex;
            }
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> executeGetAPI(string path)
        {
            // Same pattern as executeAPI with a single value, so this one-entry array and its
            // type-parameter field must stay in step with the one-parameter signature.
            var ______arguments = new object[] { path };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("executeGetAPI", ______typeParameters33, null );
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
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>> getAuthImage(string system_id)
        {
            var ______arguments = new object[] { system_id };
            // system_id is the only argument, and the awaited payload is typed as a string rather
            // than a model object.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getAuthImage", ______typeParameters18, null );
            try
            {
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<string>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Device>> getDevice()
        {
            var ______arguments = new object[] {  };
            // A parameterless method passes an empty Type array, so the lookup can match only a
            // getDevice overload that takes no parameters.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getDevice", global::System.Array.Empty<global::System.Type>(), null );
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
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RestrictedLocation>>> getDeviceRestrictedLocations()
        {
            var ______arguments = new object[] {  };
            // The payload is a list inside NCheckResponse, and the cast below must name that
            // nested generic type exactly.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getDeviceRestrictedLocations", global::System.Array.Empty<global::System.Type>(), null );
            try
            {
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.RestrictedLocation>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.ServiceSetting>>> getDeviceSettings()
        {
            var ______arguments = new object[] {  };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getDeviceSettings", global::System.Array.Empty<global::System.Type>(), null );
            try
            {
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.ServiceSetting>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PingView>> getDeviceUpdates(int events_to_sync)
        {
            // events_to_sync is boxed into the array as an int, and its type must agree with what
            // the type-parameter field describes for the lookup to find this method.
            var ______arguments = new object[] { events_to_sync };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getDeviceUpdates", ______typeParameters13, null );
            try
            {
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PingView>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                throw ex;
            }
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.DeviceView>> getDeviceView()
        {
            var ______arguments = new object[] {  };
            // Like getDevice, this call sends no arguments and differs only in the method name and
            // the response type it casts to.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getDeviceView", global::System.Array.Empty<global::System.Type>(), null );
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
        public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Reports.EventLogView>>> getEvents(long person_id, global::System.DateTime from, global::System.DateTime to, int pagenumber, int pagesize, string sort, string property)
        {
            // Seven values in signature order, for example person_id 42, a from and to DateTime
            // range, pagenumber 1, pagesize 20, then sort and property. Swapping pagenumber and
            // pagesize here would compile without complaint because both are int, yet it would
            // send the wrong paging values.
            var ______arguments = new object[] { person_id, from, to, pagenumber, pagesize, sort, property };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("getEvents", ______typeParameters34, null );
            try
            {
                // The cast nests PageData of EventLogView inside NCheckResponse, and it has to
                // stay identical to the interface return type.
                return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.PageData<global::NCheck.Core.Reports.EventLogView>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }
            catch(global::System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
