namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies which blocks to return.
    /// </summary>
    public enum BlockListingFilter
    {
        /// <summary>
        /// Specifies that committed blocks should be returned.
        /// </summary>
        Committed = 0,

        /// <summary>
        /// Specifies that uncommitted blocks should be returned.
        /// </summary>
        Uncommitted,

        /// <summary>
        /// Specifies that all blocks should be returned.
        /// </summary>
        All,
    }
}
