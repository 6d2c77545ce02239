namespace Microsoft.WindowsAzure.Storage
{
    using System;

    /// <summary>
    /// Defines the resource types accessible with the account SAS
    /// </summary>
    [Flags]
    public enum SharedAccessAccountResourceTypes
    {
        /// <summary>
        /// No resource types.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Service-level APIs.
        /// </summary>
        Service = 0x1,

        /// <summary>
        /// Container-level and below (File shares and directories).
        /// </summary>
        Container = 0x2,

        /// <summary>
        /// Object-level; for example, Blobs, messages, files.
        /// </summary>
        Object = 0x4,
    }
}
