namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies the encryption mode applied to a blob.
    /// </summary>
    internal enum BlobEncryptionMode
    {
        /// <summary>
        /// No encryption.
        /// </summary>
        None = 0,

        /// <summary>
        /// The whole blob is encrypted.
        /// </summary>
        FullBlob = 1,
    }
}
