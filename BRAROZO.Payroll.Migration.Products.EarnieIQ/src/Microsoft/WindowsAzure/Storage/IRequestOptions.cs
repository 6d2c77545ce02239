namespace Microsoft.WindowsAzure.Storage
{
    using Microsoft.WindowsAzure.Storage.RetryPolicies;
    using System;

    /// <summary>
    /// A common interface for types of request options.
    /// </summary>
    public interface IRequestOptions
    {
        /// <summary>
        /// Gets or sets a value indicating the retry policy for the request options.
        /// </summary>
        /// <value>An <see cref="IRetryPolicy" />, as set or constructed by the user.</value>
        IRetryPolicy RetryPolicy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the location mode for the request options.
        /// </summary>
        /// <value>A location mode value.</value>
        LocationMode? LocationMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the server timeout interval for the request options.
        /// </summary>
        /// <value>The timeout, as a <see cref="TimeSpan"/>.</value>
        TimeSpan? ServerTimeout { get; set; }

        /// <summary>
        /// Gets or sets the maximum execution time across all potential retries for the request options.
        /// </summary>
        /// <value>The maximum execution time, as a <see cref="TimeSpan"/>.</value>
        TimeSpan? MaximumExecutionTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the client-side encryption must be used for the blob/entity processed by the request options.
        /// </summary>
        /// <value>Whether the client-side encryption must be used for blob/entities processed by the request options.</value>
        bool? RequireEncryption { get; set; }
    }
}
