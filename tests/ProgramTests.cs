/*
 * Runs the program in-process with its output captured, through a helper that the product test
 * classes share. Its own tests check the product listing and the refusal of an unknown product
 * name.
 */
using System.IO;
using Xunit;

namespace BRAROZO.Payroll.Migration.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Program.Run writes to the given writer, so the exit code comes back together with the
        /// whole output as one string.
        /// </summary>
        internal static (int exitCode, string output) Run(params string[] args)
        {
            var output = new StringWriter();
            var exitCode = Program.Run(args, output);
            return (exitCode, output.ToString());
        }

        [Fact]
        public void ProductsListsTheProductsBesideTheProgram()
        {
            var (exitCode, output) = Run("products");
            Assert.Equal(0, exitCode);
            // Splitting on CR and LF and dropping empty entries makes the check match a whole
            // line, not a substring.
            Assert.Contains("FlexiPay", output.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void UnknownProductIsRefused()
        {
            var (exitCode, output) = Run("companies", "--product", "Nothing");
            Assert.Equal(1, exitCode);
            // An unknown product ends with exit code 1 and a message naming it.
            Assert.Contains("No source product named 'Nothing'", output);
        }
    }
}
