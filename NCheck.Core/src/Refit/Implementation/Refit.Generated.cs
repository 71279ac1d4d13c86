/*
 * Implements the device and token REST interfaces by handing every call to a Refit request
 * builder. Each method puts its parameters into an object array in declaration order. It then asks
 * the builder for a request function keyed by method name and parameter types, runs it with the
 * shared HttpClient, and casts the returned task to the interface's result type. The token client
 * gets its HttpClient and builder once through its constructor and reuses them for every call.
 * Errors from sending or reading a reply reach the awaiting caller.
 */
namespace Refit.Implementation
{
    internal static partial class Generated
    {
        private partial  class NCheckCoreServiceINCheckDeviceAPI
            : global::NCheck.Core.Service.INCheckDeviceAPI
        {
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>> updateEventlogs(global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogView> syncEventlogs)
            {
                // The array order must match the interface parameter order, because the builder
                // maps arguments to the request by position.
                var ______arguments = new object[] { syncEventlogs };
                // The method name and the type array together tell the builder which interface
                // method to build a request for. A name that differs from the interface method, or
                // a type list that does not match its parameters, leaves no method to match.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateEventlogs", ______typeParameters30);
                try
                {
                    // The function returns an untyped object, so the cast must name exactly the
                    // result type the interface declares. ConfigureAwait(false) lets the rest of
                    // the method run without returning to the caller's synchronization context,
                    // such as the WPF dispatcher.
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::System.Collections.Generic.List<global::NCheck.Core.Model.SyncEventlogResponseView>>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    // Any failure is thrown on to the awaiting caller, for example Refit's
                    // ApiException for a non-success status. It is neither logged nor swallowed
                    // here.
                    throw ______ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>> updateLicense(global::NCheck.Core.Model.LicenseView licenseView)
            {
                // A single licence view is the only argument, and the server's reply comes back
                // wrapped in NCheckResponse.
                var ______arguments = new object[] { licenseView };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateLicense", ______typeParameters3);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.LicenseView>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    throw ______ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>> updatePerson(global::NCheck.Core.Model.Person person)
            {
                var ______arguments = new object[] { person };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updatePerson", ______typeParameters25);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<global::NCheck.Core.Model.Person>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    throw ______ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>> updateUnidentifiedEventlog(global::NCheck.Core.Model.SyncUnIdentifiedEventlogView unidentifiedData)
            {
                // The reply data is typed as object, so callers must inspect or convert it
                // themselves.
                var ______arguments = new object[] { unidentifiedData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("updateUnidentifiedEventlog", ______typeParameters27);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Model.NCheckResponse<object>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    throw ______ex;
                }
            }
            
        }
    }
}
namespace Refit.Implementation
{
    internal static partial class Generated
    {
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [global::InternalMarkers.ProxyMarkerAttribute]
        private partial  class NCheckCoreServiceITokenService
            : global::NCheck.Core.Service.ITokenService
        {
        /// <summary>
        /// These are the parameter types of GetToken, a string followed by a string-to-string
        /// dictionary, used to pick the matching method. The public method uses this array, and the
        /// explicit interface method uses the copy below, which has the same contents.
        /// </summary>
        static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::System.String), typeof(global::System.Collections.Generic.Dictionary<global::System.String, global::System.String>) };
        static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.String), typeof(global::System.Collections.Generic.Dictionary<global::System.String, global::System.String>) };
            /// <summary>
            /// Every call from this instance goes through this client, so its base address and
            /// handlers apply to all token requests.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
        
        readonly IRequestBuilder requestBuilder;
        
            /// <inheritdoc />
            public NCheckCoreServiceITokenService(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::NCheck.Core.Service.AccessToken> GetToken(global::System.String authorization, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> data)
            {
                // The authorization value must come first and the data dictionary second, matching
                // GetToken's parameter order.
                var ______arguments = new object[] { authorization, data };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetToken", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Service.AccessToken>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    throw ______ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::NCheck.Core.Service.AccessToken> global::NCheck.Core.Service.ITokenService.GetToken(global::System.String authorization, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> data)
            {
                // Calls made through an ITokenService reference land here, not in the public
                // method above. Both use the same name and the same parameter types, so either
                // path builds the same request.
                var ______arguments = new object[] { authorization, data };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetToken", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::NCheck.Core.Service.AccessToken>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ______ex)
                {
                    throw ______ex;
                }
            }
            
        }
    }
}
namespace InternalMarkers
{
    /// <summary>
    /// This attribute marks the token client class. It may be placed on almost any kind of member.
    /// Its two public flags stay false wherever it is applied without setting them, as on that
    /// class.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    sealed class ProxyMarkerAttribute : global::System.Attribute
    {
        public bool HideFromTools;
        public bool SkipAnalysis;
    }
}
