namespace Microsoft.WindowsAzure.Storage
{
    /// <summary>
    /// Specifies a location at which to target a request.
    /// </summary>
    public enum StorageLocation
    {
        /// <summary>
        /// The primary location for an account.
        /// </summary>
        Primary = 0,

        /// <summary>
        /// The secondary location for an account.
        /// </summary>
        Secondary = 1,
    }
}
