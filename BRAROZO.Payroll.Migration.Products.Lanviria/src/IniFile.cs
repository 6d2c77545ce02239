/*
 * Reads string values from an INI-format file through the Windows GetPrivateProfileString API; the
 * constructor fixes the file path, and every Read uses it, with the section defaulting to the
 * executing assembly's name.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace BRAROZO.Payroll.Migration.Products.Lanviria
{
    public class IniFile
    {
        private readonly string Path;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        readonly string EXE = Assembly.GetExecutingAssembly().GetName().Name;

        public IniFile(string configPath = null)
        {
            // With no path given, the file is "<assembly name>.config", resolved against the
            // current working directory.
            Path = new FileInfo(configPath ?? EXE + ".config").FullName.ToString();
        }

        public virtual string Read(string Key, string Section = null)
        {
            var RetVal = new StringBuilder(255);
            // A missing key yields an empty string, and a value longer than 254 characters comes
            // back truncated.
            GetPrivateProfileString(Section ?? EXE, Key, "", RetVal, 255, Path);
            return RetVal.ToString();
        }
    }
}
