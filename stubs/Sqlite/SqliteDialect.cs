// Stand-in support for the Jet and SQL Server stand-ins: what both dialects share on their way into
// SQLite (quoted text left alone, TOP n as LIMIT n, dates as text) and DATEADD, which both call with
// their own names for the interval.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace StandIns.Sqlite
{
    internal static class SqliteDialect
    {
        /// <summary>
        /// Each SELECT TOP n, of the statement or of a subquery in brackets, ends instead in LIMIT n.
        /// </summary>
        public static string Limits(string sql)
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

        public static IEnumerable<(string text, bool quoted)> Segments(string sql)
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

        public static DateTime? ToDate(object value)
        {
            if (value == null || value is DBNull)
                return null;
            if (value is DateTime date)
                return date;
            if (value is string text)
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Dates come back as text to the whole second, so any fraction of a second is dropped,
        /// whereas SQL Server's DATEADD returns a datetime that keeps it.
        /// </summary>
        public static string FromDate(DateTime? value) => value?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// DATEADD(interval, number, date) with Jet's intervals ('yyyy', 'm', 'd'...) and SQL Server's
        /// (yy, mm, dd, wk...).
        /// </summary>
        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        internal sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                var date = ToDate(args[2]);
                if (date == null)
                    return null;
                var number = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "yyyy": case "yy": case "year": return FromDate(date.Value.AddYears((int)number));
                    case "q": case "qq": case "quarter": return FromDate(date.Value.AddMonths(3 * (int)number));
                    case "m": case "mm": case "month": return FromDate(date.Value.AddMonths((int)number));
                    case "ww": case "wk": case "week": return FromDate(date.Value.AddDays(7 * number));
                    case "h": case "hh": case "hour": return FromDate(date.Value.AddHours(number));
                    case "n": case "mi": case "minute": return FromDate(date.Value.AddMinutes(number));
                    case "s": case "ss": case "second": return FromDate(date.Value.AddSeconds(number));
                    // Any interval not named above, such as SQL Server's ms, adds days here,
                    // whereas SQL Server and Jet raise an error for an interval they do not know.
                    default: return FromDate(date.Value.AddDays(number));
                }
            }
        }
    }
}
