// Stand-in for the StrongBox COM component (AXSSTRONGBOXCOM2Lib) that Lanviria creates to decrypt the
// IROS password: the members Lanviria calls. The component is licensed: this stand-in can check no
// licence key, so it accepts none, and every member that works refuses as an unlicensed component does.
using System.Runtime.InteropServices;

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

        public axsStrongBoxCryptMode Mode { get; set; }
        public axsStrongBoxHash Hash { get; set; }
        public axsStrongBoxCryptAlgorithm Algorithm { get; set; }
        public axsStrongBoxEncoding Encoding { get; set; }

        public void License(string licenceKey)
        {
            throw new COMException("The StrongBox component is not licensed on this machine.", NotLicensed);
        }

        public void Reset() => Unlicensed();

        public void SetPassphrase(string passphrase, int keyBits) => Unlicensed();

        public void ProcessMemoryToMemory(ref object input, out object output, axsStrongBoxDirection direction)
        {
            output = null;
            Unlicensed();
        }

        public void ConvertMemoryToString(ref object memory, out string text)
        {
            text = null;
            Unlicensed();
        }

        private static void Unlicensed()
        {
            throw new COMException("The StrongBox component is not licensed.", NotLicensed);
        }
    }
}
