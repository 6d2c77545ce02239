namespace Microsoft.WindowsAzure.Storage
{
    using Microsoft.WindowsAzure.Storage.RetryPolicies;

    /// <summary>
    /// A common interface for types of continuation tokens.
    /// </summary>
    public interface IContinuationToken
    {
        /// <summary>
        /// Gets or sets the target location. The first call will start at <see cref="LocationMode.PrimaryThenSecondary"/> 
        /// and subsequent calls will use the value of the token.
        /// </summary>
        /// <value>The target location of the subsequent call.</value>
        StorageLocation? TargetLocation { get; set; }
    }
}
