// Stand-in for the StrongBox COM component (AXSSTRONGBOXCOM2Lib) that Lanviria creates to decrypt the
// IROS password: the members Lanviria calls, doing what their names and its settings say (Rijndael
// over a hashed passphrase, in the chosen mode, with the text encoded as chosen). The component is
// licensed: this stand-in can check no licence key, so it accepts none, and every use before a
// licence is accepted fails as an unlicensed component does.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace AXSSTRONGBOXCOM2Lib
{
    public enum axsStrongBoxDirection { sbdEncrypt, sbdDecrypt }

    public enum axsStrongBoxCryptMode { sbcmECB, sbcmCBC }

    public enum axsStrongBoxHash { sbhMD5, sbhSHA1 }

    public enum axsStrongBoxCryptAlgorithm { sbcaRijndael }

    public enum axsStrongBoxEncoding { sbeNone, sbeBase64 }

    public interface axsStrongBox
    {
        axsStrongBoxCryptMode Mode { get; set; }
        axsStrongBoxHash Hash { get; set; }
        axsStrongBoxCryptAlgorithm Algorithm { get; set; }
        axsStrongBoxEncoding Encoding { get; set; }
        void License(string licenceKey);
        void Reset();
        void SetPassphrase(string passphrase, int keyBits);
        void ProcessMemoryToMemory(ref object input, out object output, axsStrongBoxDirection direction);
        void ConvertMemoryToString(ref object memory, out string text);
    }

    public class axsStrongBoxClass : axsStrongBox
    {
        private const int NotLicensed = unchecked((int)0x80040112);
        private bool _licensed;
        private byte[] _key;

        public axsStrongBoxCryptMode Mode { get; set; }
        public axsStrongBoxHash Hash { get; set; }
        public axsStrongBoxCryptAlgorithm Algorithm { get; set; }
        public axsStrongBoxEncoding Encoding { get; set; }

        public void License(string licenceKey)
        {
            throw new COMException("The StrongBox component is not licensed on this machine.", NotLicensed);
        }

        public void Reset()
        {
            CheckLicence();
            _key = null;
        }

        /// <summary>
        /// The key is the passphrase hashed, and hashed again with the digest before it, until it
        /// holds keyBits bits.
        /// </summary>
        public void SetPassphrase(string passphrase, int keyBits)
        {
            CheckLicence();
            using (HashAlgorithm hash = Hash == axsStrongBoxHash.sbhMD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
            {
                var key = new MemoryStream();
                var digest = new byte[0];
                while (key.Length < keyBits / 8)
                {
                    var text = System.Text.Encoding.UTF8.GetBytes(passphrase);
                    digest = hash.ComputeHash(Concat(digest, text));
                    key.Write(digest, 0, digest.Length);
                }
                _key = new byte[keyBits / 8];
                Array.Copy(key.ToArray(), _key, _key.Length);
            }
        }

        public void ProcessMemoryToMemory(ref object input, out object output, axsStrongBoxDirection direction)
        {
            CheckLicence();
            using (var rijndael = new RijndaelManaged { Key = _key, Mode = Mode == axsStrongBoxCryptMode.sbcmECB ? CipherMode.ECB : CipherMode.CBC, IV = new byte[16] })
            {
                if (direction == axsStrongBoxDirection.sbdDecrypt)
                {
                    var cipher = input is string text ? (Encoding == axsStrongBoxEncoding.sbeBase64 ? Convert.FromBase64String(text) : System.Text.Encoding.Default.GetBytes(text)) : (byte[])input;
                    output = Transform(rijndael.CreateDecryptor(), cipher);
                }
                else
                {
                    var plain = input is string text ? System.Text.Encoding.Default.GetBytes(text) : (byte[])input;
                    var cipher = Transform(rijndael.CreateEncryptor(), plain);
                    output = Encoding == axsStrongBoxEncoding.sbeBase64 ? (object)Convert.ToBase64String(cipher) : cipher;
                }
            }
        }

        public void ConvertMemoryToString(ref object memory, out string text)
        {
            CheckLicence();
            text = memory as string ?? System.Text.Encoding.Default.GetString((byte[])memory);
        }

        private void CheckLicence()
        {
            if (!_licensed)
                throw new COMException("The StrongBox component is not licensed.", NotLicensed);
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (transform)
                return transform.TransformFinalBlock(data, 0, data.Length);
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            var all = new byte[first.Length + second.Length];
            first.CopyTo(all, 0);
            second.CopyTo(all, first.Length);
            return all;
        }
    }
}
