/*
 * Declares an internal enumeration with a single member, AES_CBC_256.
 */
namespace Microsoft.WindowsAzure.Storage
{
    using System.Security.Cryptography;

    internal enum EncryptionAlgorithm
    {
        AES_CBC_256
    }
}
