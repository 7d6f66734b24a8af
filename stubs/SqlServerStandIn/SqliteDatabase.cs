// STAND-IN for SQL Server: runs SQL batches and stored procedures on a SQLite file.
// "CREATE PROCEDURE name AS body" keeps the body (SQLite statements using @parameters)
// in the table sys_procedures; a call runs the body with the call's parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum ColumnType { Int, BigInt, Bit, DateTime, Float, NVarChar, VarBinary }

    public class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<ColumnType> Types = new List<ColumnType>();
        public List<object[]> Rows = new List<object[]>();
    }

    public class SqliteDatabase
    {
        private static readonly Regex CreateProcedure = new Regex(@"^\s*CREATE\s+PROC(?:EDURE)?\s+\[?(\w+)\]?\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SchemaPrefix = new Regex(@"\[dbo\]\.|\bdbo\.", RegexOptions.IgnoreCase);
        private static readonly Regex ParameterName = new Regex(@"@\w+");
        private readonly SqliteConnection connection;

        public SqliteDatabase(string file)
        {
            connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            Execute("CREATE TABLE IF NOT EXISTS sys_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT NOT NULL)", null);
        }

        /// <summary>Runs a script whose batches are separated by lines holding GO.</summary>
        public void RunScript(string script)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length > 0)
                {
                    ExecuteBatch(batch, null);
                }
            }
        }

        public List<ResultSet> ExecuteBatch(string sql, IDictionary<string, object> parameters, out int affected)
        {
            Match match = CreateProcedure.Match(sql);
            if (match.Success)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["@name"] = match.Groups[1].Value;
                values["@body"] = match.Groups[2].Value;
                affected = 0;
                // The body is only stored, never checked, and it replaces any procedure of the
                // same name. SQL Server compiles the body and refuses to create a procedure whose
                // name already exists.
                Execute("INSERT OR REPLACE INTO sys_procedures (name, body) VALUES (@name, @body)", values);
                return new List<ResultSet>();
            }

            // Apart from dropping dbo prefixes, the text goes to SQLite unchanged, so T-SQL that
            // SQLite cannot parse fails here even where SQL Server would run it.
            return Execute(SchemaPrefix.Replace(sql, string.Empty), parameters, out affected);
        }

        public List<ResultSet> ExecuteBatch(string sql, IDictionary<string, object> parameters)
        {
            int affected;
            return ExecuteBatch(sql, parameters, out affected);
        }

        public List<ResultSet> ExecuteProcedure(string name, IDictionary<string, object> parameters, out int affected)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values["@name"] = SchemaPrefix.Replace(name, string.Empty).Trim('[', ']');
            List<ResultSet> found = Execute("SELECT body FROM sys_procedures WHERE name = @name", values);
            if (found[0].Rows.Count == 0)
            {
                throw new SqliteException("Could not find stored procedure '" + name + "'.");
            }

            return Execute((string)found[0].Rows[0][0], parameters, out affected);
        }

        private List<ResultSet> Execute(string sql, IDictionary<string, object> parameters)
        {
            int affected;
            return Execute(sql, parameters, out affected);
        }

        private List<ResultSet> Execute(string sql, IDictionary<string, object> parameters, out int affected)
        {
            List<ResultSet> results = new List<ResultSet>();
            // All sessions share this one connection, so their statements and any open transaction
            // interleave, whereas SQL Server gives each connection its own session.
            lock (connection)
            {
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (string name in ParameterName.Matches(sql).Cast<Match>().Select(m => m.Value).Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        // A parameter that the SQL names but the caller did not pass binds as
                        // NULL, while SQL Server reports an error for a procedure parameter that
                        // is not supplied and has no default.
                        object value = null;
                        if (parameters != null)
                        {
                            value = parameters.Where(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
                        }

                        command.Parameters.Add(new SqliteParameter(name, ToSqlite(value)));
                    }

                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                results.Add(Read(reader));
                            }
                        }
                        while (reader.NextResult());
                        affected = reader.RecordsAffected;
                    }
                }
            }

            return results;
        }

        private static object ToSqlite(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff");
            }

            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }

            return value;
        }

        private static ResultSet Read(SqliteDataReader reader)
        {
            ResultSet result = new ResultSet();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }

                result.Rows.Add(row);
            }

            for (int i = 0; i < reader.FieldCount; i++)
            {
                result.Names.Add(reader.GetName(i));
                object sample = result.Rows.Select(r => r[i]).FirstOrDefault(v => v != null);
                result.Types.Add(TypeOf(reader.GetDataTypeName(i), sample));
            }

            return result;
        }

        /// <summary>The SQL Server type of a column: from its declared type, else from its first value.</summary>
        private static ColumnType TypeOf(string declared, object sample)
        {
            string type = (declared ?? string.Empty).ToUpperInvariant();
            if (type.Contains("BIT") || type.Contains("BOOL")) return ColumnType.Bit;
            if (type.Contains("BIGINT")) return ColumnType.BigInt;
            if (type.Contains("INT")) return ColumnType.Int;
            if (type.Contains("DATE") || type.Contains("TIME")) return ColumnType.DateTime;
            if (type.Contains("CHAR") || type.Contains("TEXT") || type.Contains("CLOB")) return ColumnType.NVarChar;
            if (type.Contains("BLOB") || type.Contains("BINARY") || type.Contains("IMAGE")) return ColumnType.VarBinary;
            if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB")) return ColumnType.Float;
            if (sample is long) return (long)sample > int.MaxValue || (long)sample < int.MinValue ? ColumnType.BigInt : ColumnType.Int;
            if (sample is int || sample is short || sample is byte) return ColumnType.Int;
            if (sample is double || sample is float || sample is decimal) return ColumnType.Float;
            if (sample is bool) return ColumnType.Bit;
            if (sample is DateTime) return ColumnType.DateTime;
            if (sample is byte[]) return ColumnType.VarBinary;
            return ColumnType.NVarChar;
        }
    }
}
