/*
 * Loads database connection settings from a file holding XOR-scrambled tag=value lines. Open
 * splits the path into folder and file name, File_ReadContents turns the bytes into a string,
 * EncryptString unscrambles the whole text, and File_Parse splits it into lines, unscrambles each
 * recognised value a second time and stores the results. EncryptString XORs each character with a
 * keystream from Random seeded only by the input length, so applying it twice returns the input,
 * which is why the same method decodes. Stored settings are replaced only when a file yields both
 * a server and a user name.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels
{
    public class T2s
    {
        /// <summary>
        /// Only the first '=' on a line splits it, so a value may itself contain '='.
        /// </summary>
        protected const string CONST_TAG_VALUE_DELIM = "=";

        /// <summary>
        /// Selects which half of a full path Filename_Part returns.
        /// </summary>
        public enum enmFilePart
        {
            eFilename = 1,
            eFileLocation = 2
        }

        private string _dataSourceName = string.Empty;
        private string _server = string.Empty;
        private string _database = string.Empty;
        private string _loginName = string.Empty;
        private string _loginPassword = string.Empty;
        private string _portNumber = string.Empty;
        private string _filename = string.Empty;
        private string _fileLocation = string.Empty;
        private string _encryptedConnection = string.Empty;
        private string _p2Database = string.Empty;

        public string ServerName
        {
            get { return _server; }
            set { _server = value; }
        }

        public string DatabaseName
        {
            get { return _database; }
            set { _database = value; }
        }

        public string P2DatabaseName
        {
            get { return _p2Database; }
            set { _p2Database = value; }
        }

        public string LoginName
        {
            get { return _loginName; }
            set { _loginName = value; }
        }

        public string LoginPassword
        {
            get { return _loginPassword; }
            set { _loginPassword = value; }
        }

        public string PortNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }

        /// <summary>
        /// Does not reset the P2 database or encrypted-connection fields; its only caller assigns
        /// every field right after, so nothing stale survives a successful parse.
        /// </summary>
        private void Clear()
        {
            _dataSourceName = string.Empty;
            _server = string.Empty;
            _database = string.Empty;
            _loginName = string.Empty;
            _loginPassword = string.Empty;
            _fileLocation = string.Empty;
            _filename = string.Empty;
            _portNumber = string.Empty;
        }

        /// <summary>
        /// Returns false, keeping whatever settings an earlier Open stored, when the file yields no
        /// server or no user name.
        /// </summary>
        public bool Open(string strFileNameAndLocation)
        {
            return File_Open(Filename_Part(strFileNameAndLocation, enmFilePart.eFilename),
                Filename_Part(strFileNameAndLocation, enmFilePart.eFileLocation));
        }

        private bool File_Open(string strFilename, string strFileLocation)
        {
            string sFile;

            // The text is unscrambled as a whole here, seeded by its full length; each value is
            // unscrambled again in File_Parse, seeded by that value's own length.
            sFile = File_ReadContents(Path.Combine(strFileLocation, strFilename));
            sFile = EncryptString(sFile);
            return File_Parse(sFile, strFileLocation, strFilename);
        }

        /// <summary>
        /// Takes the full path that File_Open combines, not just a folder.
        /// </summary>
        private string File_ReadContents(string strFileLocation)
        {
            string sFile = "";
            int Length;
            int x;
            BinaryReader b = new BinaryReader(File.OpenRead(strFileLocation), Encoding.ASCII);

            Length = Convert.ToInt32(b.BaseStream.Length);
            b.BaseStream.Seek(0, SeekOrigin.Begin);
            // All but the final two bytes are read, and each byte becomes the character with the
            // same code, 0 to 255.
            byte[] barrData = b.ReadBytes(Length - 2);
            for (x = 0; x <= (Length - 3); x++)
            {
                sFile += Strings.ChrW((int) barrData[x]).ToString();
            }
            b.Close();

            return sFile;
        }

        private bool File_Parse(string strIn, string strFileLocation, string strFilename)
        {
            bool boolReturnValue = false;
            string strServer = string.Empty;
            string strDatabase = string.Empty;
            string strUserName = string.Empty;
            string strPassword = string.Empty;
            string strDataSource = string.Empty;
            string strPortNumber = string.Empty;
            string strP2Database = string.Empty;
            string strEncryptedConnection = string.Empty;
            string strTagValue;
            string[] arrTagValue;
            string strTag;

            // The text is split on CR LF pairs; tags are matched without regard to case by
            // upper-casing, values keep their case, unknown tags are skipped and a repeated tag
            // keeps its last value.
            string[] arr = Strings.Split(strIn, "\r\n");
            for (int y = 0; y <= (arr.Length - 1); y++)
            {
                arrTagValue = Strings.Split(arr[y], CONST_TAG_VALUE_DELIM, 2);
                strTag = arrTagValue[0].ToUpper();

                switch (strTag)
                {
                    case "SERVER":
                        strServer = EncryptString(arrTagValue[1]);
                        break;

                    case "DATABASENAME":
                        strDatabase = EncryptString(arrTagValue[1]);
                        break;

                    case "USERNAME":
                        strUserName = EncryptString(arrTagValue[1]);
                        break;

                    case "PASSWORD":
                        strPassword = EncryptString(arrTagValue[1]);
                        break;

                    case "DATASOURCENAME":
                        strDataSource = EncryptString(arrTagValue[1]);
                        break;

                    case "PORTNUMBER":
                        strPortNumber = EncryptString(arrTagValue[1]);
                        break;

                    case "P2DATABASENAME":
                        strP2Database = EncryptString(arrTagValue[1]);
                        break;

                    case "ENCRYPTEDCONNECTION":
                        strEncryptedConnection = EncryptString(arrTagValue[1]);
                        break;
                }
            }

            // Both server and user name must be non-empty after unscrambling; otherwise no field
            // is touched.
            if (strServer.Length > 0 && strUserName.Length > 0)
            {
                Clear();
                _filename = strFilename;
                _fileLocation = strFileLocation;
                _server = strServer;
                _database = strDatabase;
                _loginName = strUserName;
                _loginPassword = strPassword;
                _dataSourceName = strDataSource;
                _portNumber = strPortNumber;
                _p2Database = strP2Database;
                _encryptedConnection = strEncryptedConnection;

                boolReturnValue = true;
            }

            return boolReturnValue;
        }

        /// <summary>
        /// Only the low byte of each character changes because the keystream is taken modulo 256.
        /// Example: a one-character input seeds with 1, whose first value is 66, so 'A' (65)
        /// becomes 65 XOR 66 = 3, and 3 turns back into 'A'.
        /// </summary>
        private string EncryptString(string strIn)
        {
            string strOut = string.Empty;
            Random oEncrypt = new Random();
            int Length = strIn.Length;
            int intChar;
            int intRandom;

            oEncrypt.Seed = Length;

            for (int x = 0; x <= (Length - 1); x++)
            {
                intChar = Convert.ToInt32(strIn[x]);
                intRandom = oEncrypt.GetNextValueInSequence() % 256;
                strOut += ((char) (intChar ^ intRandom)).ToString();
            }

            oEncrypt = null;

            return strOut;
        }

        /// <summary>
        /// Example: C:\data\t2.dat has its last separator at index 7, giving file name t2.dat from
        /// Substring(8) and location C:\data. A path with no separator, or whose only separator is
        /// first, yields an empty string for either part.
        /// </summary>
        private string Filename_Part(string strFileIn, enmFilePart enmFilePart)
        {
            string strOut = string.Empty;
            int intPos = strFileIn.LastIndexOfAny(new[] { '\\', '/' });

            if (intPos > 0)
            {
                if (enmFilePart == enmFilePart.eFilename)
                {
                    strOut = strFileIn.Substring(strFileIn.Length - (strFileIn.Length - intPos - 1));
                }
                else
                {
                    strOut = strFileIn.Substring(0, intPos);
                }
            }

            return strOut;
        }
    }
}
