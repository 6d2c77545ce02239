namespace Microsoft.WindowsAzure.Storage
{
    /// <summary>
    /// Provides an interface for buffer management.
    /// </summary>
    public interface IBufferManager
    {
        /// <summary>
        /// Returns a buffer to the manager.
        /// </summary>
        /// <param name="buffer"><para>An array of bytes to return to the buffer manager.</para></param>
        void ReturnBuffer(byte[] buffer);

        /// <summary>
        /// Requests a buffer of the specified size from the buffer manager.
        /// </summary>
        /// <param name="bufferSize"><para>A size of the buffer.</para></param>
        /// <returns>A requested buffer.</returns>
        byte[] TakeBuffer(int bufferSize);

        /// <summary>
        /// Returns the default buffer size for the buffer manager.
        /// </summary>
        /// <returns>The default buffer size.</returns>
        int GetDefaultBufferSize();
    }
}
