namespace dralavia.sme.common
{
    /// <summary>
    /// One version of the encryption that EncryptionProvider picks by number: set up with a key and
    /// vector, then encrypts or decrypts text.
    /// </summary>
    public interface iEncryptor
    {
        void Initialise(string Key, string Vector);
        string Decrypt(string CipherText);
        string Encrypt(string PlainText);
    }
}
