// Stand-in for the Jet engine: the parts of Jet's SQL the products use, turned into SQLite in one
// place, and the Jet functions they call registered as SQLite functions.
using Mono.Data.Sqlite;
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
            foreach (var function in new[] { typeof(IIf), typeof(CDate), typeof(DateSerial), typeof(DateAdd), typeof(Left), typeof(Len), typeof(UCase), typeof(Now) })
                SqliteFunction.RegisterFunction(function);
            _registered = true;
        }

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
            foreach (var (text, quoted) in Segments(sql))
            {
                if (quoted)
                {
                    result.Append(text);
                    continue;
                }
                var plain = Regex.Replace(text, @"#(\d[\d/\-: ]*)#", m => $"'{FromDate(DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture))}'");
                plain = Regex.Replace(plain, @"\bMOD\b", "%", RegexOptions.IgnoreCase);
                plain = Regex.Replace(plain, @"\bLEFT\s*\(", "JET_LEFT(", RegexOptions.IgnoreCase);
                result.Append(plain.Replace("\\", "/"));
            }
            return Limits(result.ToString().TrimEnd().TrimEnd(';'));
        }

        /// <summary>
        /// Each SELECT TOP n, of the statement or of a subquery in brackets, ends instead in LIMIT n.
        /// </summary>
        private static string Limits(string sql)
        {
            Match match;
            while ((match = Regex.Match(sql, @"\bSELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
            {
                var limit = " LIMIT " + match.Groups[2].Value;
                var before = sql.Substring(0, match.Index).TrimEnd();
                var rest = "SELECT " + match.Groups[1].Value + sql.Substring(match.Index + match.Length);
                if (!before.EndsWith("("))
                {
                    sql = before + (before.Length > 0 ? " " : "") + rest + limit;
                    continue;
                }
                var depth = 1;
                var end = 0;
                while (end < rest.Length && depth > 0)
                {
                    if (rest[end] == '(') depth++;
                    else if (rest[end] == ')') depth--;
                    end++;
                }
                sql = before + rest.Substring(0, end - 1) + limit + rest.Substring(end - 1);
            }
            return sql;
        }

        private static System.Collections.Generic.IEnumerable<(string text, bool quoted)> Segments(string sql)
        {
            var start = 0;
            while (start < sql.Length)
            {
                var quote = sql.IndexOf('\'', start);
                if (quote < 0)
                {
                    yield return (sql.Substring(start), false);
                    yield break;
                }
                yield return (sql.Substring(start, quote - start), false);
                var end = quote + 1;
                while (end < sql.Length && (sql[end] != '\'' || (end + 1 < sql.Length && sql[end + 1] == '\'')))
                    end += sql[end] == '\'' ? 2 : 1;
                yield return (sql.Substring(quote, Math.Min(end + 1, sql.Length) - quote), true);
                start = end + 1;
            }
        }

        internal static DateTime? ToDate(object value)
        {
            if (value == null || value is DBNull)
                return null;
            if (value is DateTime date)
                return date;
            if (value is string text)
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        internal static string FromDate(DateTime? value) => value?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        [SqliteFunction(Name = "IIF", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class IIf : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] != null && !(args[0] is DBNull) && Convert.ToDouble(args[0], CultureInfo.InvariantCulture) != 0 ? args[1] : args[2];
        }

        [SqliteFunction(Name = "CDATE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CDate : SqliteFunction
        {
            public override object Invoke(object[] args) => FromDate(ToDate(args[0]));
        }

        [SqliteFunction(Name = "DATESERIAL", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateSerial : SqliteFunction
        {
            public override object Invoke(object[] args) => FromDate(new DateTime(Convert.ToInt32(args[0]), 1, 1).AddMonths(Convert.ToInt32(args[1]) - 1).AddDays(Convert.ToInt32(args[2]) - 1));
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                var date = ToDate(args[2]);
                if (date == null)
                    return null;
                var number = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "yyyy": return FromDate(date.Value.AddYears((int)number));
                    case "q": return FromDate(date.Value.AddMonths(3 * (int)number));
                    case "m": return FromDate(date.Value.AddMonths((int)number));
                    case "ww": return FromDate(date.Value.AddDays(7 * number));
                    case "h": return FromDate(date.Value.AddHours(number));
                    case "n": return FromDate(date.Value.AddMinutes(number));
                    case "s": return FromDate(date.Value.AddSeconds(number));
                    default: return FromDate(date.Value.AddDays(number));
                }
            }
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
            public override object Invoke(object[] args) => FromDate(DateTime.Now);
        }
    }
}
