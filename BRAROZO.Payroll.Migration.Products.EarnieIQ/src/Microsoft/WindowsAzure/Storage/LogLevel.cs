namespace Microsoft.WindowsAzure.Storage
{
    /// <summary>
    /// Specifies the verbosity of logging.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// No log messages will be output.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Only error log messages will be output.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Only warning and error log messages will be output.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// Informational, warning, and error log messages will be output.
        /// </summary>
        Informational = 3,

        /// <summary>
        /// All logging messages will be output.
        /// </summary>
        Verbose = 4,
    }
}
