namespace Microsoft.Azure.KeyVault.Core
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Visible to COM, so this signature is also part of a COM contract and changes affect COM
    /// callers.
    /// </summary>
    [ComVisibleAttribute(true)]
    public interface IKeyResolver
    {
        /// <summary>
        /// Resolves a KeyId to an instance of <see cref="IKey"/>.
        /// </summary>
        /// <param name="kid">The Id of the key to resolve.</param>
        /// <param name="token">A CancellationToken.</param>
        /// <returns>An instance of <see cref="IKey"/> that corresponds to the kid provided. 
        /// The property <see cref="IKey.Kid"/> of the resultant key is assigned the value of the kid.</returns>
        Task<IKey> ResolveKeyAsync(string kid, CancellationToken token);
    }
}
