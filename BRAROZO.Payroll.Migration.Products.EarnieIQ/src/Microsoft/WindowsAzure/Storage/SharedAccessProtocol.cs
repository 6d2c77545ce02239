namespace Microsoft.WindowsAzure.Storage
{
    /// <summary>
    /// Defines the HTTP-level protocols permitted with Shared Access Signature.
    /// </summary>
    public enum SharedAccessProtocol
    {
        /// <summary>
        /// HTTPS only.
        /// </summary>
        HttpsOnly = 1,

        /// <summary>
        /// HTTPS and HTTP.
        /// </summary>
        HttpsOrHttp
    }
}
