namespace Microsoft.WindowsAzure.Storage
{
    using System;

    /// <summary>
    /// Defines the services accessible with the account SAS.
    /// </summary>
    [Flags]
    public enum SharedAccessAccountServices
    {
        /// <summary>
        /// No services.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Blobs service.
        /// </summary>
        Blob = 0x1,

        /// <summary>
        /// File service.
        /// </summary>
        File = 0x2,

        /// <summary>
        /// Queues service.
        /// </summary>
        Queue = 0x4,

        /// <summary>
        /// Tables service.
        /// </summary>
        Table = 0x8,
    }
}
