namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies a block search mode for blocklists.
    /// </summary>
    public enum BlockSearchMode
    {
        /// <summary>
        /// Specifies committed blocks should be searched.
        /// </summary>
        Committed,

        /// <summary>
        /// Specifies uncommitted blocks should be searched.
        /// </summary>
        Uncommitted,

        /// <summary>
        /// Specifies latest blocks should be searched.
        /// </summary>
        Latest
    }
}
