namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies the behavior when deleting a blob.
    /// </summary>
    public enum DeleteSnapshotsOption
    {
        /// <summary>
        /// <para>Specifies that only the blob should be deleted.</para>
        /// </summary>
        None,

        /// <summary>
        /// <para>Specifies that the blob and any associated snapshots should be deleted.</para>
        /// </summary>
        IncludeSnapshots,

        /// <summary>
        /// <para>Specifies that only the snapshots should be deleted.</para>
        /// </summary>
        DeleteSnapshotsOnly
    }
}
