namespace Microsoft.WindowsAzure.Storage.Auth
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Asynchronously obtains a new token together with the frequency at which it should be renewed.
    /// </summary>
    public delegate Task<NewTokenAndFrequency> RenewTokenFuncAsync(object state, CancellationToken cancellationToken);
}
