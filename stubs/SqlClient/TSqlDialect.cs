// Stand-in for SQL Server: the parts of T-SQL the products send, turned into SQLite in one place.
// Other databases of the server folder are attached as they are named; the T-SQL functions they call
// are registered as SQLite functions; a batch (DECLARE, SET, SELECT @v =, IF ... BEGIN ... END) runs
// statement by statement and its last SELECT is what the command reads.
using Mono.Data.Sqlite;
using StandIns.Sqlite;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    internal static class TSqlDialect
    {
        private static bool _registered;
        private const string Keywords = @"DECLARE|SET|IF|BEGIN|END|SELECT";
        private static readonly char[] Separators = { ' ', '\t', '\r', '\n', ';' };

        public static void Register()
        {
            if (_registered)
                return;
            foreach (var function in new[] { typeof(SqliteDialect.DateAdd), typeof(GetDate), typeof(DateFromParts), typeof(TSqlConvert), typeof(DateToTaxYear) })
                SqliteFunction.RegisterFunction(function);
            _registered = true;
        }

        /// <summary>
        /// A batch runs up to its last SELECT, which comes back with the batch's variables in it.
        /// </summary>
        public static string Translate(string sql, SqlConnection connection)
        {
            sql = Columns(sql);
            if (!Regex.IsMatch(sql, @"^\s*DECLARE\b", RegexOptions.IgnoreCase))
                return Statement(sql, connection);
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            return Run(sql, connection, variables, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)) ?? "SELECT NULL WHERE 0";
        }

        /// <summary>
        /// db..table and db.dbo.table name a table of another database of the folder (attached when first
        /// named, main when it is the connection's own); dbo. is dropped; ISNULL( is IFNULL(, N'' plain text,
        /// the interval of DATEADD and the type of CONVERT quoted for the registered functions.
        /// </summary>
        private static string Statement(string sql, SqlConnection connection)
        {
            var result = new StringBuilder();
            foreach (var (text, quoted) in SqliteDialect.Segments(sql))
            {
                if (quoted)
                {
                    result.Append(text);
                    continue;
                }
                var plain = Regex.Replace(text, @"(?:\[(?<db>[^\]]+)\]|\b(?<db>\w+))\s*\.\s*(?:\[?dbo\]?)?\s*\.", m => Database(m.Groups["db"].Value, connection) + ".");
                plain = Regex.Replace(plain, @"\[?\bdbo\]?\.", "", RegexOptions.IgnoreCase);
                plain = Regex.Replace(plain, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
                plain = Regex.Replace(plain, @"\bDATEADD\s*\(\s*(\w+)\s*,", "DATEADD('$1',", RegexOptions.IgnoreCase);
                plain = Regex.Replace(plain, @"\bCONVERT\s*\(\s*(\w+)\s*(\(\s*\d+\s*\))?\s*,", "TSQL_CONVERT('$1',", RegexOptions.IgnoreCase);
                result.Append(Regex.Replace(plain, @"\bN$", ""));
            }
            return SqliteDialect.Limits(NestedJoins(result.ToString().TrimEnd().TrimEnd(';')));
        }

        /// <summary>
        /// A JOIN whose ON comes after a second JOIN (JOIN a JOIN b ON inner ON outer) joins a to b first:
        /// SQLite needs that in brackets, JOIN (a JOIN b ON inner) ON outer.
        /// </summary>
        private static string NestedJoins(string sql) =>
            Regex.Replace(sql, @"\bJOIN\s+(?<first>\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s+(?:AS\s+)?\w+|\w+(?:\s+AS\s+\w+)?)\s+(?<kind>(?:LEFT\s+|INNER\s+)?JOIN)\s+(?<second>\w+)\s+ON\s+(?<inner>(?:(?!\bJOIN\b).)+?)\s+ON\b",
                "JOIN (${first} ${kind} ${second} ON ${inner}) ON", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static string Database(string name, SqlConnection connection)
        {
            if (name.Equals(connection.Catalog, StringComparison.OrdinalIgnoreCase))
                return "main";
            using (var list = new SqliteCommand("PRAGMA database_list", connection.Inner))
            using (var reader = list.ExecuteReader())
                while (reader.Read())
                    if (name.Equals(reader.GetString(1), StringComparison.OrdinalIgnoreCase))
                        return $"[{name}]";
            var file = Path.Combine(connection.Folder, name + ".db");
            if (!File.Exists(file))
                throw new SqlException($"Database '{name}' does not exist.");
            using (var attach = new SqliteCommand($"ATTACH DATABASE @file AS [{name}]", connection.Inner))
            {
                attach.Parameters.AddWithValue("@file", file);
                attach.ExecuteNonQuery();
            }
            return $"[{name}]";
        }

        /// <summary>
        /// sys.columns WHERE Name = col AND Object_ID = Object_ID(table) reads the table's columns as SQLite
        /// lists them. A query that names a column its table lacks fails whatever branch it stands in, as on
        /// the server.
        /// </summary>
        private static string Columns(string sql) =>
            Regex.Replace(sql, @"\bsys\.columns\s+WHERE\s+Name\s*=\s*(N?'\w+'|@\w+)\s+AND\s+Object_ID\s*=\s*Object_ID\s*\(\s*(N?'\w+'|@\w+)\s*\)",
                "pragma_table_info($2) WHERE name = $1 COLLATE NOCASE", RegexOptions.IgnoreCase);

        /// <summary>
        /// Runs the statements of a batch (or of a BEGIN ... END block) and gives back its plain SELECT,
        /// the rest of the batch, with the variables' values in place. A value set to a variable is
        /// converted to the type it was declared with.
        /// </summary>
        private static string Run(string batch, SqlConnection connection, Dictionary<string, object> variables, Dictionary<string, string> types)
        {
            var rest = batch.Trim();
            while (rest.Length > 0)
            {
                Match match;
                if ((match = Regex.Match(rest, @"^DECLARE\s+@(\w+)\s+(\w+)(\s*\(\s*\d+\s*\))?\s*;?", RegexOptions.IgnoreCase)).Success)
                {
                    variables[match.Groups[1].Value] = null;
                    types[match.Groups[1].Value] = match.Groups[2].Value;
                }
                else if ((match = Regex.Match(rest, @"^SET\s+@(\w+)\s*=\s*", RegexOptions.IgnoreCase)).Success)
                {
                    var expression = Next(rest, match.Length);
                    variables[match.Groups[1].Value] = ToType(types[match.Groups[1].Value], Scalar("SELECT " + expression, connection, variables));
                    rest = rest.Substring(match.Length + expression.Length).TrimStart(Separators);
                    continue;
                }
                else if ((match = Regex.Match(rest, @"^SELECT\s+(TOP\s+\d+\s+)?@(\w+)\s*=\s*", RegexOptions.IgnoreCase)).Success)
                {
                    var statement = Next(rest, match.Length);
                    variables[match.Groups[2].Value] = ToType(types[match.Groups[2].Value], Scalar("SELECT " + match.Groups[1].Value + statement, connection, variables, true));
                    rest = rest.Substring(match.Length + statement.Length).TrimStart(Separators);
                    continue;
                }
                else if ((match = Regex.Match(rest, @"^IF\s+", RegexOptions.IgnoreCase)).Success)
                {
                    var condition = Regex.Match(rest.Substring(match.Length), @"^(.+?)\s*\b(BEGIN|SELECT|SET)\b", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                    var body = rest.Substring(match.Length + condition.Length).TrimStart();
                    var block = Regex.IsMatch(body, @"^BEGIN\b", RegexOptions.IgnoreCase) ? Block(body) : body.Substring(0, Next(body, 0).Length);
                    rest = body.Substring(block.Length).TrimStart(Separators);
                    if (Convert.ToInt64(Scalar($"SELECT CASE WHEN {condition} THEN 1 ELSE 0 END", connection, variables)) == 1)
                    {
                        var inner = block.StartsWith("BEGIN", StringComparison.OrdinalIgnoreCase) ? block.Substring(5, block.Length - 8) : block;
                        var select = Run(inner, connection, variables, types);
                        if (select != null)
                            return select;
                    }
                    continue;
                }
                else
                    return Statement(WithValues(rest, variables), connection);
                rest = rest.Substring(match.Length).TrimStart(Separators);
            }
            return null;
        }

        /// <summary>
        /// The text from start up to the next statement: a line (or ';') that begins with a keyword,
        /// outside brackets and quotes.
        /// </summary>
        private static string Next(string text, int start)
        {
            var depth = 0;
            var quoted = false;
            for (var i = start; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'') quoted = !quoted;
                if (quoted) continue;
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ';' && depth == 0) return text.Substring(start, i - start);
                else if (c == '\n' && depth == 0 && Regex.IsMatch(text.Substring(i + 1), $@"^\s*({Keywords})\b", RegexOptions.IgnoreCase))
                    return text.Substring(start, i - start);
            }
            return text.Substring(start);
        }

        /// <summary>
        /// BEGIN ... END, with the blocks nested inside it.
        /// </summary>
        private static string Block(string text)
        {
            var depth = 0;
            foreach (Match word in Regex.Matches(text, @"\b(BEGIN|END)\b", RegexOptions.IgnoreCase))
            {
                depth += word.Value.Equals("BEGIN", StringComparison.OrdinalIgnoreCase) ? 1 : -1;
                if (depth == 0)
                    return text.Substring(0, word.Index + word.Length);
            }
            return text;
        }

        /// <summary>
        /// The value of the statement (of its last row where it assigns a variable), NULL where none.
        /// </summary>
        private static object Scalar(string sql, SqlConnection connection, Dictionary<string, object> variables, bool lastRow = false)
        {
            sql = Statement(WithValues(sql, variables), connection);
            using (var command = new SqliteCommand(sql, connection.Inner))
            using (var reader = command.ExecuteReader())
            {
                object value = null;
                while (reader.Read())
                {
                    value = reader.GetValue(0);
                    if (!lastRow)
                        break;
                }
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// The statement with each of the batch's variables replaced by its value.
        /// </summary>
        private static string WithValues(string sql, Dictionary<string, object> variables) =>
            Regex.Replace(sql, @"@(\w+)", m => variables.ContainsKey(m.Groups[1].Value) ? Literal(variables[m.Groups[1].Value]) : m.Value);

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case string text: return "'" + text.Replace("'", "''") + "'";
                case DateTime date: return "'" + SqliteDialect.FromDate(date) + "'";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args) => SqliteDialect.FromDate(DateTime.Now);
        }

        /// <summary>
        /// dbo.fn_DateToTaxYear, a function of the company databases the products read: the year in
        /// which the tax year of the date starts (on 6 April).
        /// </summary>
        [SqliteFunction(Name = "fn_DateToTaxYear", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class DateToTaxYear : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                var date = SqliteDialect.ToDate(args[0]);
                return date == null ? (object)null : date.Value < new DateTime(date.Value.Year, 4, 6) ? date.Value.Year - 1 : date.Value.Year;
            }
        }

        [SqliteFunction(Name = "DATEFROMPARTS", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateFromParts : SqliteFunction
        {
            public override object Invoke(object[] args) => SqliteDialect.FromDate(new DateTime(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), Convert.ToInt32(args[2])));
        }

        /// <summary>
        /// A value in a T-SQL type: text for the character types, a whole number for the integer ones,
        /// a date for the date ones.
        /// </summary>
        private static object ToType(string type, object value)
        {
            if (value == null || value is DBNull)
                return null;
            type = type.ToLowerInvariant();
            if (type.Contains("char"))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.Contains("int") || type == "bit")
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (type.Contains("date"))
                return SqliteDialect.FromDate(SqliteDialect.ToDate(value));
            return value;
        }

        /// <summary>
        /// CONVERT(type, value).
        /// </summary>
        [SqliteFunction(Name = "TSQL_CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class TSqlConvert : SqliteFunction
        {
            public override object Invoke(object[] args) => ToType(Convert.ToString(args[0]), args[1]);
        }
    }
}
