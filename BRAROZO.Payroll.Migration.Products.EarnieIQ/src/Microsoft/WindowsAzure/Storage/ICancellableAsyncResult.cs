namespace Microsoft.WindowsAzure.Storage
{
    using System;

    /// <summary>
    /// Represents the state of an asynchronous operation that supports cancellation.
    /// </summary>
    public interface ICancellableAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Cancels the asynchronous operation.
        /// </summary>
        void Cancel();
    }
}
