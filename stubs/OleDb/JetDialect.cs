// Stand-in for the Jet engine: the parts of Jet's SQL the products use, turned into SQLite in one
// place, and the Jet functions they call registered as SQLite functions.
using Mono.Data.Sqlite;
using StandIns.Sqlite;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal static class JetDialect
    {
        private static bool _registered;

        public static void Register()
        {
            if (_registered)
                return;
            foreach (var function in new[] { typeof(IIf), typeof(CDate), typeof(DateSerial), typeof(SqliteDialect.DateAdd), typeof(Left), typeof(Len), typeof(UCase), typeof(Now) })
                SqliteFunction.RegisterFunction(function);
            _registered = true;
        }

        /// <summary>
        /// Jet opens the Access database file that Data Source names; this stub reads that path as
        /// an SQLite file, turning backslashes into '/', and gives an empty string when the
        /// connection string has no Data Source.
        /// </summary>
        public static string DataSource(string connectionString)
        {
            var source = connectionString.Split(';').Select(part => part.Split(new[] { '=' }, 2))
                .FirstOrDefault(pair => pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase));
            return source?[1].Trim().Replace('\\', '/') ?? string.Empty;
        }

        /// <summary>
        /// SELECT TOP n becomes LIMIT n (in subqueries too), #m/d/yyyy# or #yyyy-mm-dd# a quoted date,
        /// '\' integer division, MOD the remainder and LEFT( the registered JET_LEFT( (LEFT is an SQLite
        /// keyword); text inside quotes is left as it is.
        /// </summary>
        public static string Translate(string sql)
        {
            var result = new StringBuilder();
            foreach (var (text, quoted) in SqliteDialect.Segments(sql))
            {
                if (quoted)
                {
                    result.Append(text);
                    continue;
                }
                var plain = Regex.Replace(text, @"#(\d[\d/\-: ]*)#", m => $"'{SqliteDialect.FromDate(DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture))}'");
                plain = Regex.Replace(plain, @"\bMOD\b", "%", RegexOptions.IgnoreCase);
                plain = Regex.Replace(plain, @"\bLEFT\s*\(", "JET_LEFT(", RegexOptions.IgnoreCase);
                // Every backslash left outside quotes becomes '/', which SQLite divides as whole
                // numbers only when both operands are integers (7.5/2 gives 3.75); Jet's '\'
                // rounds both operands to whole numbers first and gives a whole quotient (7.5\2
                // gives 4).
                result.Append(plain.Replace("\\", "/"));
            }
            return SqliteDialect.Limits(result.ToString().TrimEnd().TrimEnd(';'));
        }

        [SqliteFunction(Name = "IIF", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class IIf : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] != null && !(args[0] is DBNull) && Convert.ToDouble(args[0], CultureInfo.InvariantCulture) != 0 ? args[1] : args[2];
        }

        [SqliteFunction(Name = "CDATE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CDate : SqliteFunction
        {
            public override object Invoke(object[] args) => SqliteDialect.FromDate(SqliteDialect.ToDate(args[0]));
        }

        [SqliteFunction(Name = "DATESERIAL", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateSerial : SqliteFunction
        {
            public override object Invoke(object[] args) => SqliteDialect.FromDate(new DateTime(Convert.ToInt32(args[0]), 1, 1).AddMonths(Convert.ToInt32(args[1]) - 1).AddDays(Convert.ToInt32(args[2]) - 1));
        }

        [SqliteFunction(Name = "JET_LEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Left : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                var text = args[0] == null || args[0] is DBNull ? null : Convert.ToString(args[0], CultureInfo.InvariantCulture);
                return text?.Substring(0, Math.Min(text.Length, Convert.ToInt32(args[1])));
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Len : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] == null || args[0] is DBNull ? (object)null : Convert.ToString(args[0], CultureInfo.InvariantCulture).Length;
        }

        [SqliteFunction(Name = "UCASE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class UCase : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] == null || args[0] is DBNull ? (object)null : Convert.ToString(args[0], CultureInfo.InvariantCulture).ToUpperInvariant();
        }

        [SqliteFunction(Name = "NOW", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class Now : SqliteFunction
        {
            public override object Invoke(object[] args) => SqliteDialect.FromDate(DateTime.Now);
        }
    }
}
