using System.Data.OleDb;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.ProductAPI;

namespace BRAROZO.Payroll.Migration.Products.EldaFen.Services
{
    class BusinessWorkingDays
    {
        public bool Sunday { get; }
        public bool Monday { get; }
        public bool Tuesday { get; }
        public bool Wednesday { get; }
        public bool Thursday { get; }
        public bool Friday { get; }
        public bool Saturday { get; }

        /// <summary>
        /// Properties are get only and set just here, so an instance cannot change after it is
        /// read.
        /// </summary>
        private BusinessWorkingDays()
        {

        }
        /// <summary>
        /// The string needs at least eight characters, or Substring throws
        /// ArgumentOutOfRangeException, and a null value throws NullReferenceException. Index 0 is
        /// never read.
        /// </summary>
        public BusinessWorkingDays(string databaseValue)
        {
            //database stores the values like this: “YYYYYYYY”
            // 'Y' means that day is on a working week, 'N' indicates the day is not on a working week
            // In the above case Mon - Sun are all working days

            //1 (index) is sunday, the following characters are Monday to Saturday
            Sunday = databaseValue.Substring(1, 1) == "Y";
            // Only an upper case 'Y' counts as working, so 'y', 'N' or any other character marks
            // the day as not worked.
            Monday = databaseValue.Substring(2, 1) == "Y";
            Tuesday = databaseValue.Substring(3, 1) == "Y";
            Wednesday = databaseValue.Substring(4, 1) == "Y";
            Thursday = databaseValue.Substring(5, 1) == "Y";
            Friday = databaseValue.Substring(6, 1) == "Y";
            Saturday = databaseValue.Substring(7, 1) == "Y";
        }
    }
}
