/*
 * Encrypts and decrypts strings under a numbered scheme. EncryptionProvider asks EncryptionAdaptor
 * for the encryptor matching a version (0 returns text unchanged, 1 reverses it, 2 uses DES, 3
 * uses TripleDES), calls Initialise with the key and vector, and then calls Encrypt or Decrypt.
 * The DES and TripleDES encryptors pass the key and vector strings through EncryptionAdaptor,
 * which stretches or cuts them to fixed byte lengths, and both encryptors exchange ciphertext as
 * Base64. Each call builds a fresh encryptor, so calls share no state. EncryptionWrapper forwards
 * the same operations through instance members for COM callers.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace dralavia.sme.common
{
    [ComVisibleAttribute(true)]
    public class EncryptionProvider
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private EncryptionProvider()
        {
        }

        /// <summary>
        /// Equals the highest version EncryptorByVersion maps, which selects TripleDESEncriptor.
        /// </summary>
        private const int _LastestVersion = 3;
        public static int LastestVersion
        {
            get
            {
                return _LastestVersion;
            }
        }

        public static string DecryptByVersion(int Version, string Key, string Vector, string CipherText)
        {
            // An unknown version makes the adaptor return null, so the next line then throws
            // NullReferenceException.
            iEncryptor _Encryptor = EncryptionAdaptor.EncryptorByVersion(Version);
            // Initialise must run before Decrypt, because the DES-based encryptors read the key
            // and vector stored here.
            _Encryptor.Initialise(Key, Vector);
            return _Encryptor.Decrypt(CipherText);
        }

        public static string EncryptByVersion(int Version, string Key, string Vector, string PlainText)
        {
            // Mirrors DecryptByVersion; the version passed here must match the one later used to
            // decrypt.
            iEncryptor _Encryptor = EncryptionAdaptor.EncryptorByVersion(Version);
            _Encryptor.Initialise(Key, Vector);
            return _Encryptor.Encrypt(PlainText);
        }
    }

    /// <summary>
    /// Version 1 ignores the key and vector and reverses the text, so Encrypt and Decrypt are the
    /// same operation and applying it twice restores the input.
    /// </summary>
    internal class ReverseTextEncriptor : iEncryptor
    {
        public void Initialise(string Key, string Vector)
        {
        }

        public string Decrypt(string CipherText)
        {
            return ReverseText(CipherText);
        }

        public string Encrypt(string PlainText)
        {
            return ReverseText(PlainText);
        }

        private string ReverseText(string value)
        {
            string _temp = "";
            // Appends characters from last to first: "abc" gives "cba", and an empty string stays
            // empty. A null value throws NullReferenceException on value.Length.
            for (int i = value.Length - 1; i >= 0; --i)
                _temp += value.Substring(i, 1);
            return _temp;
        }
    }

    /// <summary>
    /// Version 2 uses DES in the provider's default mode and padding, with an 8-byte key and an
    /// 8-byte IV built from strings by EncryptionAdaptor.
    /// </summary>
    internal class DESEncriptor : iEncryptor
    {
        /// <summary>
        /// Sizes are in bits; BuildKey and BuildVI divide them by 8, giving 8-character strings
        /// that ASCII encodes to 8 bytes.
        /// </summary>
        private const int _keySize = 64;
        private const int _viSize = 64;

        private int KeySize
        {
            get
            {
                return _keySize;
            }
        }
        private int VISize
        {
            get
            {
                return _viSize;
            }
        }

        private string _key = "";
        private string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private string _vector = "";
        private string Vector
        {
            get { return _vector; }
            set { _vector = value; }
        }

        public void Initialise(string Key, string Vector)
        {
            this.Key = Key;
            this.Vector = Vector;
        }

        public string Decrypt(string CipherText)
        {
            DESCryptoServiceProvider _crypt = new DESCryptoServiceProvider();
            // ASCII encoding maps each character to one byte, so the 8-character string becomes
            // exactly the 8-byte DES key; non-ASCII characters become '?'.
            _crypt.Key = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildKey(Key, KeySize));
            // With a null or empty vector the IV is not derived from the vector, and the
            // provider's own IV stays in place.
            if (!string.IsNullOrEmpty(Vector))
                _crypt.IV = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildVI(Vector, VISize));

            // create decryptor over an in-memory stream
            MemoryStream _msIn = new MemoryStream(Convert.FromBase64String(CipherText));
            // Decryption runs as the reader pulls bytes through this stream; malformed Base64 has
            // already failed with FormatException while the source stream was built.
            CryptoStream _cs = new CryptoStream(_msIn,
            _crypt.CreateDecryptor(), CryptoStreamMode.Read);

            // read back decrypted value
            StreamReader _rdr = new StreamReader(_cs);
            // StreamReader decodes the plaintext bytes as UTF-8 by default, matching the
            // StreamWriter that Encrypt uses.
            return _rdr.ReadToEnd();
        }

        public string Encrypt(string PlainText)
        {
            DESCryptoServiceProvider _crypt = new DESCryptoServiceProvider();
            _crypt.Key = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildKey(Key, KeySize));
            if (!string.IsNullOrEmpty(Vector))
                _crypt.IV = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildVI(Vector, VISize));

            // create encryptor to an in-memory stream
            MemoryStream _msIn = new MemoryStream();
            CryptoStream _cs = new CryptoStream(_msIn,
            _crypt.CreateEncryptor(), CryptoStreamMode.Write);

            // write to encryptor
            StreamWriter _sw = new StreamWriter(_cs);
            _sw.Write(PlainText);
            // This flush pushes the buffered characters into the CryptoStream. FlushFinalBlock
            // then pads and writes the last block; without it, the final partial block would be
            // missing.
            _sw.Flush();
            _cs.FlushFinalBlock();
            // GetBuffer returns the whole internal array, which can be longer than the data, so
            // the Base64 conversion is limited to Length bytes.
            _sw.Flush();

            // return encrypted value as a base64 string
            return System.Convert.ToBase64String(_msIn.GetBuffer(), 0, (int)_msIn.Length);
        }
    }

    /// <summary>
    /// Version 0 ignores the key and vector and returns the text unchanged in both directions.
    /// </summary>
    internal class PlainTextEncriptor : iEncryptor
    {
        public void Initialise(string Key, string Vector)
        {
        }

        public string Decrypt(string CipherText)
        {
            return CipherText;
        }

        public string Encrypt(string PlainText)
        {
            return PlainText;
        }
    }

    /// <summary>
    /// Version 3 uses TripleDES and is built the same way as DESEncriptor, but with a 24-byte key.
    /// </summary>
    internal class TripleDESEncriptor : iEncryptor
    {
        /// <summary>
        /// 192 bits gives a 24-character key string; the 64-bit IV stays 8 characters, the
        /// TripleDES block size.
        /// </summary>
        private const int _keySize = 192;
        private const int _viSize = 64;

        private int KeySize
        {
            get
            {
                return _keySize;
            }
        }
        private int VISize
        {
            get
            {
                return _viSize;
            }
        }

        private string _key = "";
        private string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private string _vector = "";
        private string Vector
        {
            get { return _vector; }
            set { _vector = value; }
        }

        public void Initialise(string Key, string Vector)
        {
            this.Key = Key;
            this.Vector = Vector;
        }

        public string Decrypt(string CipherText)
        {
            TripleDESCryptoServiceProvider _crypt = new TripleDESCryptoServiceProvider();
            // Example: the key "abcdefghij" is repeated to 30 characters and then cut to the first
            // 24.
            _crypt.Key = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildKey(Key, KeySize));
            if (!string.IsNullOrEmpty(Vector))
                _crypt.IV = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildVI(Vector, VISize));

            // create decryptor over an in-memory stream
            MemoryStream _msIn = new MemoryStream(Convert.FromBase64String(CipherText));
            CryptoStream _cs = new CryptoStream(_msIn,
            _crypt.CreateDecryptor(), CryptoStreamMode.Read);

            // read back decrypted value
            StreamReader _rdr = new StreamReader(_cs);
            return _rdr.ReadToEnd();
        }

        public string Encrypt(string PlainText)
        {
            TripleDESCryptoServiceProvider _crypt = new TripleDESCryptoServiceProvider();
            _crypt.Key = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildKey(Key, KeySize));
            if (!string.IsNullOrEmpty(Vector))
                _crypt.IV = System.Text.Encoding.ASCII.GetBytes(EncryptionAdaptor.BuildVI(Vector, VISize));

            // create encryptor to an in-memory stream
            MemoryStream _msIn = new MemoryStream();
            CryptoStream _cs = new CryptoStream(_msIn,
            _crypt.CreateEncryptor(), CryptoStreamMode.Write);

            // write to encryptor
            StreamWriter _sw = new StreamWriter(_cs);
            _sw.Write(PlainText);
            _sw.Flush();
            // As in the DES version, FlushFinalBlock must follow the writer flush so that all of
            // the text is encrypted before padding is added.
            _cs.FlushFinalBlock();
            _sw.Flush();

            // return encrypted value as a base64 string
            return System.Convert.ToBase64String(_msIn.GetBuffer(), 0, (int)_msIn.Length);
        }
    }

    internal class EncryptionAdaptor
    {
        /// <summary>
        /// Replacement that BuildKey uses when the partial key is empty.
        /// </summary>
        private static string SubstituteKey
        {
            get { return "##00000000-0000-0000-0000-000000000000##"; }
        }

        public static string BuildKey(string PartialKey, int KeyBitLength)
        {
            string _result = PartialKey;
            // Repeats PartialKey until the length reaches KeyBitLength / 8: with 64 bits, "abc"
            // grows to "abcabcabc" and is cut to "abcabcab". An empty key cannot grow, so the
            // substitute string is used instead; a null key throws NullReferenceException on
            // _result.Length.
            while (_result.Length < (KeyBitLength / 8))
                _result = (PartialKey?.Length == 0 ? SubstituteKey : (_result + PartialKey));

            // Keys longer than needed are cut, so only their first 8 or 24 characters count.
            return _result.Substring(0, KeyBitLength / 8);
        }

        public static string BuildVI(string PartialVI, int KeyBitLength)
        {
            string _result = PartialVI;
            // Short vectors are padded on the left with spaces, and long ones are cut to their
            // first characters: at 64 bits, "xyz" becomes five spaces followed by "xyz".
            _result = _result.PadLeft(KeyBitLength / 8, ' ');
            return _result.Substring(0, KeyBitLength / 8);
        }

        public static iEncryptor EncryptorByName(string Name)
        {
            // Matching is case-sensitive; only "plaintext" is recognised, and any other name
            // returns null.
            switch (Name)
            {
                case "plaintext": return new PlainTextEncriptor();
                default: return null;
            }
        }

        public static iEncryptor EncryptorByVersion(int Version)
        {
            // Changing a mapping changes which algorithm existing version numbers select. Unknown
            // versions return null.
            switch (Version)
            {
                case 0: return new PlainTextEncriptor();
                case 1: return new ReverseTextEncriptor();
                case 2: return new DESEncriptor();
                case 3: return new TripleDESEncriptor();
                default: return null;
            }
        }
    }

    /// <summary>
    /// Instance wrapper for COM callers, which cannot reach static members; each member forwards
    /// unchanged to EncryptionProvider.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class EncryptionWrapper
    {
        /// <summary>
        /// The public parameterless constructor lets COM create instances.
        /// </summary>
        public EncryptionWrapper()
        {
        }

        public System.Int32 LatestVersion
        {
            get
            {
                return EncryptionProvider.LastestVersion;
            }
        }

        public string DecryptByVersion(System.Int32 Version, string Key, string Vector, string CipherText)
        {
            return EncryptionProvider.DecryptByVersion(Version, Key, Vector, CipherText);
        }

        public string EncryptByVersion(System.Int32 Version, string Key, string Vector, string PlainText)
        {
            return EncryptionProvider.EncryptByVersion(Version, Key, Vector, PlainText);
        }
    }
}
