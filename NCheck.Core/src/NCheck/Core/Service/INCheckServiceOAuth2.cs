/*
 * Extends the service contract with an API binding that also exposes its REST operations.
 */
using Spring.Rest.Client;
using Spring.Social;

namespace NCheck.Core.Service
{
    public interface INCheckServiceOAuth2 : INCheckService, IApiBinding
    {
        IRestOperations RestOperations { get; }
    }
}
