namespace Microsoft.WindowsAzure.Storage.Blob
{
    using System;

    /// <summary>
    /// Specifies which details to include when listing blobs.
    /// </summary>
    [Flags]
    public enum BlobListingDetails
    {
        /// <summary>
        /// Current-state only.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Returns blob snapshots.
        /// </summary>
        Snapshots = 0x1,

        /// <summary>
        /// Returns blob metadata.
        /// </summary>
        Metadata = 0x2,

        /// <summary>
        /// Returns uncommitted blocks.
        /// </summary>
        UncommittedBlobs = 0x4,

        /// <summary>
        /// Retrieves copy properties.
        /// </summary>
        Copy = 0x8,

        /// <summary>
        /// Retrieves soft deleted blobs.
        /// </summary>
        Deleted = 0x10,

        /// <summary>
        /// Returns all options.
        /// </summary>
        All = 0x1F,
    }
}
