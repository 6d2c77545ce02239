/*
 * Helpers for Lanviria data: decrypting stored Base64 ciphertext with a licensed StrongBox
 * Rijndael decryptor, joining a tax code from its parts, and an enumeration of worker statuses.
 */
using System;
using System.Runtime.InteropServices;
using AXSSTRONGBOXCOM2Lib;
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Lanviria
{
    public static class Utils
    {
        public static string Decrypt(string input)
        {
            string result = "";
            // Null, empty or whitespace input skips decryption and returns an empty string.
            if (!string.IsNullOrWhiteSpace(input))
            {
                // A fresh decryptor is built on every call, so no state is shared between calls.
                var box = SetupRijndaelDecryptor();
                object cipherText = input;
                object plainText;
                box.ProcessMemoryToMemory(ref cipherText,
                    out plainText,
                    axsStrongBoxDirection.sbdDecrypt);

                // The decrypted output is passed back in as input so it can be converted to a
                // string.
                cipherText = plainText;
                box.ConvertMemoryToString(ref cipherText,
                    out result);
            }

            return result;
        }

        private static axsStrongBox SetupRijndaelDecryptor()
        {
            axsStrongBox box = new axsStrongBoxClass();
            box.License(
                CommonUtils
                    .GetAppSettingsValueFromConfig("x.LanviriaDecryptorLicence")); //secret Licence to enable encryptor use
            box.Reset();

            // These mode, hash, algorithm and encoding settings and the passphrase must match
            // those used when the values were encrypted, or the output will not be the original
            // text.
            box.Mode = axsStrongBoxCryptMode.sbcmECB;
            box.Hash = axsStrongBoxHash.sbhMD5;
            box.Algorithm = axsStrongBoxCryptAlgorithm.sbcaRijndael;
            box.Encoding = axsStrongBoxEncoding.sbeBase64;
            const string key = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123456789abcedefghijklmnopqrstuvwxyz";
            box.SetPassphrase(key, 256);
            return box;
        }

        public static string FormatTaxCode(string taxCode_prefix, string taxCode_Number, string taxCode_Suffix)
        {
            // A prefix containing BR or NT is returned alone, with the number and suffix dropped;
            // otherwise the three trimmed parts are joined, so ("", "1257", "L") gives "1257L". A
            // null prefix throws on Trim.
            var taxCode = taxCode_prefix.Trim();

            if (!taxCode.Contains("BR") && !taxCode.Contains("NT"))
            {
                taxCode = taxCode + taxCode_Number.Trim() + taxCode_Suffix.Trim();
            }

            return taxCode;
        }

        public enum LanviRiaAEWorkerStatus
        {
            NotSet = 0,
            Excluded = 1,
            EligibleJobHolder = 2,
            NonEligibleJobHolder = 3,
            EntitledWorker = 4
        }
    }
}
