namespace Microsoft.WindowsAzure.Storage.Blob
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Specifies the metadata to return for an individual container.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags", Justification = "Needed to support bitwise operators.")]
    [Flags]
    public enum ContainerListingDetails
    {
        /// <summary>
        /// No additional details.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Retrieve container metadata only.
        /// </summary>
        Metadata = 0x1,

        /// <summary>
        /// Retrieve all metadata of the given container. Currently, Retrieving All Metadata is the same as retrieving container metadata. 
        /// </summary>
        All = 0x1,
    }
}
