// Stand-in for SQL Server's engine: SQLite (Microsoft.Data.Sqlite) holds the databases loaded from the command line;
// the SQL Server catalog names and quotes that the import wizards send are translated to SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace TalraRo.Stubs.TdsServer
{
    public class SqliteEngine
    {
        public const string Master = "master";

        private readonly Dictionary<string, string> databases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SqliteConnection> keepers = new List<SqliteConnection>();

        /// <summary>Each .sql file is run into an in-memory database, each other file is opened as a SQLite database.</summary>
        public SqliteEngine(IEnumerable<string> files)
        {
            SQLitePCL.Batteries_V2.Init();
            foreach (var file in files)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (string.Equals(Path.GetExtension(file), ".sql", StringComparison.OrdinalIgnoreCase))
                {
                    databases[name] = new SqliteConnectionStringBuilder { DataSource = "tds-" + name, Mode = SqliteOpenMode.Memory, Cache = SqliteCacheMode.Shared }.ToString();
                    var keeper = new SqliteConnection(databases[name]);
                    keeper.Open();
                    using (var command = keeper.CreateCommand())
                    {
                        command.CommandText = File.ReadAllText(file);
                        command.ExecuteNonQuery();
                    }
                    keepers.Add(keeper);
                }
                else
                {
                    databases[name] = new SqliteConnectionStringBuilder { DataSource = Path.GetFullPath(file) }.ToString();
                }
            }
        }

        public bool Exists(string database)
        {
            return string.Equals(database, Master, StringComparison.OrdinalIgnoreCase) || databases.ContainsKey(database);
        }

        /// <summary>
        /// Opens a session's connection with SQL Server's catalog beside the data: sysdatabases lists the databases,
        /// INFORMATION_SCHEMA_TABLES and _VIEWS (what INFORMATION_SCHEMA.TABLES and .VIEWS become) the tables and views of schema dbo.
        /// </summary>
        public SqliteConnection Open(string database)
        {
            var connection = new SqliteConnection(databases.TryGetValue(database, out var connectionString) ? connectionString : "Data Source=:memory:");
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = @"CREATE TEMP TABLE sysdatabases (name TEXT, dbid INTEGER);
CREATE TEMP VIEW INFORMATION_SCHEMA_TABLES AS SELECT 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME,
  CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%';
CREATE TEMP VIEW INFORMATION_SCHEMA_VIEWS AS SELECT 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME FROM main.sqlite_master WHERE type = 'view';";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO sysdatabases (name, dbid) VALUES ($name, $dbid)";
                var name = command.Parameters.Add("$name", SqliteType.Text);
                var dbid = command.Parameters.Add("$dbid", SqliteType.Integer);
                foreach (var item in new[] { Master }.Concat(databases.Keys).Select((x, i) => new { x, i }))
                {
                    name.Value = item.x;
                    dbid.Value = item.i + 1;
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }

        /// <summary>
        /// SQL Server to SQLite: SET FMTONLY ON/OFF (a schema-only read) is dropped and reported, INFORMATION_SCHEMA.X becomes
        /// INFORMATION_SCHEMA_X, the schema dbo is dropped from names ([dbo].[T] is [T]) and SELECT TOP n becomes LIMIT n.
        /// </summary>
        public static string Translate(string sql, out bool schemaOnly)
        {
            const RegexOptions options = RegexOptions.IgnoreCase;
            schemaOnly = Regex.IsMatch(sql, @"\bSET\s+FMTONLY\s+ON\b", options);
            sql = Regex.Replace(sql, @"\bSET\s+FMTONLY\s+(ON|OFF)\s*;?", " ", options);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.(\w+)", "INFORMATION_SCHEMA_$1", options);
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.(?=[\[""\w])", "", options);
            var top = Regex.Match(sql, @"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", options);
            if (top.Success)
            {
                sql = "SELECT " + top.Groups[1].Value + sql.Substring(top.Length).TrimEnd(' ', ';', '\t', '\r', '\n') + " LIMIT " + top.Groups[2].Value;
            }
            return sql;
        }
    }
}
