using BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels;

namespace BRAROZO.Payroll.Migration.Products
{
    /// <summary>
    /// The cipher the GarnoTec and PAYEMaster data use for passwords and limits: each character is
    /// XORed with the next value of the sequence of IPPModels.Random seeded with the text's length, the
    /// scheme T2s uses for its settings file, so the same call encrypts and decrypts.
    /// </summary>
    public static partial class Utils
    {
        public static string StringEncrypt(string text)
        {
            var sequence = new Random { Seed = text.Length };
            var result = new char[text.Length];
            for (var i = 0; i < text.Length; i++)
                result[i] = (char)(text[i] ^ (sequence.GetNextValueInSequence() % 256));
            return new string(result);
        }

        public static string Encrypt(string text, bool caseSensitive = true) => StringEncrypt(caseSensitive ? text : text.ToUpper());

        public static string Decrypt(string text, bool caseSensitive = true)
        {
            var plain = StringEncrypt(text);
            return caseSensitive ? plain : plain.ToUpper();
        }

        /// <summary>
        /// A stored number is XORed with the first value of the sequence seeded with 1.
        /// </summary>
        public static int DecryptCompaniesNumber(int number) => number ^ new Random { Seed = 1 }.GetNextValueInSequence();
    }
}
