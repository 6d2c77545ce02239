namespace Microsoft.WindowsAzure.Storage.Blob
{
    /// <summary>
    /// Specifies a container access setting.
    /// </summary>
    public enum BlobContainerPublicAccessType
    {
        /// <summary>
        /// Container data is private to the account owner.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Container data can be read by anonymous request, but container metadata is not visible.
        /// </summary>
        Container = 1,

        /// <summary>
        /// Blob data within this container can be read via anonymous request, but container data is not available.
        /// </summary>
        Blob = 2,

        /// <summary>
        /// The container information; used to specify default (off) for uploading a blob to a container.
        /// </summary>
        Unknown = 3
    }
}
