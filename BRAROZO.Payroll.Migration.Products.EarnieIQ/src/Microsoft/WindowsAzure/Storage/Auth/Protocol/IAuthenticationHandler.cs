namespace Microsoft.WindowsAzure.Storage.Auth.Protocol
{
    using System.Net;

    /// <summary>
    /// Defines a service authentication handler.
    /// </summary>
    public interface IAuthenticationHandler
    {
        /// <summary>
        /// Signs the request.
        /// </summary>
        /// <param name="request"><para>The HTTP request to sign.</para></param>
        /// <param name="operationContext"><para>The operation context for the request.</para></param>    
        void SignRequest(HttpWebRequest request, OperationContext operationContext);
    }
}
