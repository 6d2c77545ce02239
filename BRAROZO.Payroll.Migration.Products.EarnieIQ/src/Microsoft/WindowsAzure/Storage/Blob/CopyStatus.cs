namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies the copy status of a container.
    /// </summary>
    public enum CopyStatus
    {
        /// <summary>
        /// Invalid value; this is the default for <see cref="CopyState"/>, but should never be returned.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// The copy is pending.
        /// </summary>
        Pending,

        /// <summary>
        /// The copy was successful.
        /// </summary>
        Success,

        /// <summary>
        /// The copy was aborted.
        /// </summary>
        Aborted,

        /// <summary>
        /// The copy failed.
        /// </summary>
        Failed,
    }
}
