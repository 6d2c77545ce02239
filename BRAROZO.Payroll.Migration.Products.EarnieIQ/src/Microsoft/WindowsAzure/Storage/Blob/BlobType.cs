namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies the different blob types.
    /// </summary>
    public enum BlobType
    {
        /// <summary>
        /// An invalid blob type.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// A blob type optimized for random read/write operations, and which provides the ability to
        /// write to a range of bytes in the blob.
        /// </summary>
        PageBlob = 1,

        /// <summary>
        /// A blob type optimized for efficient uploads, such as streaming. Block blobs comprise blocks, 
        /// each of which is identified by a block ID.
        /// </summary>
        BlockBlob = 2,

        /// <summary>
        /// A blob type optimized for append operations. Appends a block of data to the end of the blob.
        /// </summary>
        AppendBlob = 3
    }
}
