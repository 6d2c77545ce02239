/*
 * Builds a fresh temporary folder of SQLite files and plain text files from a JSON file under the
 * output's Data folder, and returns that folder's path. Build substitutes the folder path into the
 * JSON text and then creates one database per entry of "files". For each database it creates every
 * table of the schema the entry names and inserts the entry's rows through Execute. The "texts"
 * files are written last.
 */
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BRAROZO.Payroll.Migration.Tests
{
    /// <summary>
    /// Builds the SQLite files that stand for a product's databases from a file of Data/: each table
    /// with its columns (a column "name:TYPE" declares its type), each row with its values and '0' in
    /// the columns it leaves out; and the plain files of its "texts".
    /// </summary>
    public static class SourceDatabases
    {
        public static string Build(string dataFile)
        {
            // A GUID in the folder name gives each call its own folder. Backslashes become forward
            // slashes because the path is pasted into JSON text, where a backslash would start an
            // escape.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(dataFile) + "-" + Guid.NewGuid()).Replace('\\', '/');
            // The "{folder}" tokens are replaced in the raw text before parsing, so any value in
            // the data file can name paths inside the new folder.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", dataFile)).Replace("{folder}", folder));
            foreach (var file in ((JObject)data["files"]).Properties())
            {
                var path = Path.Combine(folder, file.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var connection = new SqliteConnection($"Data Source={path};Version=3"))
                {
                    connection.Open();
                    foreach (var table in ((JObject)data["schemas"][(string)file.Value["schema"]]).Properties())
                    {
                        // A table's columns come either as a JSON array or as one space-separated
                        // string; "id:INTEGER name" gives ["id:INTEGER", "name"].
                        var declared = table.Value is JArray list ? list.Select(c => (string)c).ToArray() : ((string)table.Value).Split(' ');
                        var columns = declared.Select(c => c.Split(':')[0]).ToArray();
                        // A column without ":" gets a null type, which interpolates as nothing, so
                        // that example creates "[id] INTEGER, [name] ", an untyped SQLite column.
                        Execute(connection, $"CREATE TABLE [{table.Name}] ({string.Join(", ", declared.Select(c => $"[{c.Split(':')[0]}] {c.Split(':').Skip(1).FirstOrDefault()}"))})");
                        // A missing "rows" object, or no rows for this table, leaves the table
                        // empty. A column absent from a row gets the string "0", while an explicit
                        // JSON null becomes SQL NULL in Execute.
                        foreach (JObject row in (JArray)file.Value["rows"]?[table.Name] ?? new JArray())
                            Execute(connection, $"INSERT INTO [{table.Name}] ({string.Join(", ", columns.Select(c => $"[{c}]"))}) VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})",
                                columns.Select(c => row.TryGetValue(c, out var value) ? ((JValue)value).Value : "0").ToArray());
                    }
                }
            }
            // "texts" is optional; when it is missing, the null-conditional call yields no
            // entries.
            foreach (var text in ((JObject)data["texts"])?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, text.Name)));
                File.WriteAllText(Path.Combine(folder, text.Name), (string)text.Value, Encoding.GetEncoding("ISO-8859-1"));
            }
            return folder;
        }

        private static void Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }
    }
}
