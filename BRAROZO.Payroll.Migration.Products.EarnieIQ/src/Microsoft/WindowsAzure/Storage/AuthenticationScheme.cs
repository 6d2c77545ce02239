namespace Microsoft.WindowsAzure.Storage
{
    /// <summary>
    /// Indicates the authentication scheme to use to sign a request to Azure Storage.
    /// </summary>
    public enum AuthenticationScheme
    {
        /// <summary>
        /// Share Key Lite Authentication Scheme
        /// </summary>
        SharedKeyLite = 0,

        /// <summary>
        /// Share Key Authentication Scheme
        /// </summary>
        SharedKey = 1,

        /// <summary>
        /// Share Signature Token Authentication Scheme
        /// </summary>
        Token = 2
    }
}
