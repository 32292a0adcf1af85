/*
 * Handles SQL text and table data for a DatabaseProvider. Write emits a script of drops,
 * definitions and literal INSERTs, and Split cuts a script into statements by scanning past
 * quotes, comments and delimiters. Run executes such a list on one forced-open connection and
 * collects the failures. ReadTable, CreateTableSql and Import move a DataTable between databases;
 * Import creates the target table from the data's columns when probing it fails, and converts each
 * value to the target column's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cymevio.Common.IO;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Sql
{
    // SQL scripts (write, split, run) and table data moved between DataTables and databases of any kind.
    public static class SqlScript
    {
        // DROP TABLE (when drop), CREATE TABLE and INSERT statements that rebuild the tables on a database of the same kind.
        public static void Write(DatabaseProvider p, IEnumerable<DbTable> tables, bool schema, bool data, bool drop, TextWriter w)
        {
            foreach (var t in tables)
            {
                w.WriteLine("-- " + t.Name);
                if (drop) w.WriteLine("DROP TABLE IF EXISTS " + p.Quote(t.Name) + ";");
                // The definition is trimmed and any trailing semicolons are removed, so exactly
                // one ends it.
                if (schema) w.WriteLine(p.GetTableDefinition(t).Trim().TrimEnd(';') + ";");
                if (data)
                {
                    var dt = p.ExecuteQuery(p.GetSelectCmd(t.Name, t));
                    string head = "INSERT INTO " + p.Quote(t.Name) + " (" + string.Join(", ", dt.Columns.Cast<DataColumn>().Select(c => p.Quote(c.ColumnName))) + ") VALUES (";
                    // One INSERT is written per row, with each value formatted by p.Literal; the
                    // column list comes from the query result.
                    foreach (DataRow r in dt.Rows) w.WriteLine(head + string.Join(", ", r.ItemArray.Select(p.Literal)) + ");");
                }
                w.WriteLine();
            }
        }

        // The statements of a script, split at ';' (or what a MySQL "DELIMITER x" line sets) outside quotes, comments and
        // $tag$ blocks. Where the database takes \ as an escape in quotes, it is one. Parts holding only comments are dropped.
        public static List<string> Split(DatabaseProvider p, string script)
        {
            // A single backslash quoted without escaping is three characters long; a longer
            // literal means the provider escapes it, so a backslash acts as an escape inside
            // quotes.
            bool backslash = p.Literal("\\").Length > 3;
            var list = new List<string>();
            var sb = new StringBuilder();
            string delim = ";";
            bool code = false;
            for (int i = 0, j; i < script.Length; i = j)
            {
                char c = script[i];
                j = i + 1;
                Match m;
                // The delimiter is tested first at each position, but quoted text, comments and
                // dollar blocks are consumed in one step, so a delimiter inside them is never
                // seen.
                if (string.CompareOrdinal(script, i, delim, 0, delim.Length) == 0)
                {
                    if (code) list.Add(sb.ToString().Trim());
                    sb.Clear();
                    code = false;
                    j = i + delim.Length;
                    continue;
                }
                // A DELIMITER line counts only at the start of a line and before any code in the
                // current part; it sets delim, drops the comments gathered so far and skips the
                // rest of the line.
                if (!code && (i == 0 || script[i - 1] == '\n') && (m = Regex.Match(script.Substring(i, Math.Min(80, script.Length - i)), @"^DELIMITER[ \t]+(\S+)[^\n]*", RegexOptions.IgnoreCase)).Success)
                {
                    delim = m.Groups[1].Value;
                    sb.Clear();
                    j = i + m.Length;
                    continue;
                }
                if (c == '-' && j < script.Length && script[j] == '-') j = End(script, j, "\n");
                else if (c == '/' && j < script.Length && script[j] == '*') { code |= j + 1 < script.Length && script[j + 1] == '!'; j = End(script, j + 1, "*/"); }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    code = true;
                    // In backslash mode a backslash skips the next character, a doubled quote is
                    // an escaped quote, and an unclosed quote runs to the end of the script.
                    while (j < script.Length)
                        if (backslash && script[j] == '\\') j += 2;
                        else if (script[j] != c) j++;
                        else if (j + 1 < script.Length && script[j + 1] == c) j += 2;
                        else break;
                    j = Math.Min(j + 1, script.Length);
                }
                else if (c == '$' && (m = Regex.Match(script.Substring(i, Math.Min(64, script.Length - i)), @"^\$[A-Za-z_]*\$")).Success)
                {
                    code = true;
                    j = End(script, i + m.Length, m.Value);
                }
                else code |= !char.IsWhiteSpace(c);
                sb.Append(script, i, j - i);
            }
            // For example, "SELECT 1; -- x\nSELECT ';'" gives "SELECT 1" and "-- x\nSELECT ';'",
            // with the comment staying with the statement after it.
            if (code) list.Add(sb.ToString().Trim());
            return list;
        }

        private static int End(string s, int from, string end)
        {
            int k = s.IndexOf(end, from, StringComparison.Ordinal);
            return k < 0 ? s.Length : k + end.Length;
        }

        // Runs the statements one by one on one connection; a failed one is listed with its error and the rest run.
        // progress gets the percentage done.
        public static List<string> Run(DatabaseProvider p, IList<string> statements, Action<int> progress)
        {
            var failed = new List<string>();
            // The connection is closed in finally, even if progress throws.
            p.ForceOpenConnection();
            try
            {
                for (int i = 0; i < statements.Count; i++)
                {
                    // A failure is kept as the statement, a new line, and "    -> " followed by
                    // the exception message.
                    try { p.ExecuteCommand(statements[i]); }
                    catch (Exception ex) { failed.Add(statements[i] + "\r\n    -> " + ex.Message); }
                    // Reports the percent done after each statement: three statements report 33,
                    // 66 and 100, and an empty list reports nothing.
                    if (progress != null) progress((i + 1) * 100 / statements.Count);
                }
            }
            finally { p.ForceCloseConnection(); }
            return failed;
        }

        // A table's rows, with its primary key.
        public static DataTable ReadTable(DatabaseProvider p, DbObject t)
        {
            var dt = p.ExecuteQuery(p.GetSelectCmd(t.Name, t));
            dt.TableName = t.Name;
            var keys = p.GetColumnDefs(t.Name).Where(c => c.PrimaryKey).Select(c => dt.Columns[c.Name]).ToArray();
            // Key columns are matched to the result by name; if any of them is missing, no primary
            // key is set.
            if (keys.Length > 0 && !keys.Contains(null)) dt.PrimaryKey = keys;
            return dt;
        }

        // CREATE TABLE for data's columns and primary key, each typed by the first of the database's types that fits its .NET type.
        public static string CreateTableSql(DatabaseProvider p, string table, DataTable data)
        {
            var keys = data.PrimaryKey;
            // Key string columns get varchar(255) and other strings get text; keys is an empty
            // array when no key is set.
            var parts = data.Columns.Cast<DataColumn>().Select(c => p.Quote(c.ColumnName) + " " + TypeName(p, c.DataType, keys.Contains(c))).ToList();
            if (keys.Length > 0) parts.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(c => p.Quote(c.ColumnName))) + ")");
            return "CREATE TABLE " + p.Quote(table) + " (" + string.Join(", ", parts) + ")";
        }

        private static string TypeName(DatabaseProvider p, Type t, bool key)
        {
            string[] pick;
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: pick = new[] { "boolean", "tinyint" }; break;
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: pick = new[] { "integer", "int" }; break;
                case TypeCode.Int64: case TypeCode.UInt32: case TypeCode.UInt64: pick = new[] { "bigint", "integer" }; break;
                case TypeCode.Single: case TypeCode.Double: pick = new[] { "double precision", "double", "real" }; break;
                case TypeCode.Decimal: pick = new[] { "numeric", "decimal(30,10)" }; break;
                case TypeCode.DateTime: pick = new[] { "datetime", "timestamp" }; break;
                default: pick = t == typeof(byte[]) ? new[] { "bytea", "blob" } : key ? new[] { "varchar(255)" } : new[] { "text" }; break;
            }
            var offered = p.DataTypes;
            // The part before '(' is compared case-insensitively with p.DataTypes, and the last
            // candidate is used when none matches: a decimal column gets "numeric" if offered,
            // otherwise "decimal(30,10)".
            return pick.FirstOrDefault(x => offered.Contains(x.Split('(')[0], StringComparer.OrdinalIgnoreCase)) ?? pick.Last();
        }

        // Inserts data's rows into table, made from data's columns when it does not exist. Values are converted to the
        // types of the table's columns (the columns are data's, by name).
        public static int Import(DatabaseProvider p, string table, DataTable data)
        {
            DataTable shape;
            // WHERE 1 = 0 returns only the columns; if that query fails, the table is taken as
            // missing, created from data, and probed again.
            string select = "SELECT * FROM " + p.Quote(table) + " WHERE 1 = 0";
            try { shape = p.ExecuteQuery(select); }
            catch (Exception)
            {
                p.ExecuteCommand(CreateTableSql(p, table, data));
                shape = p.ExecuteQuery(select);
            }
            var rows = new DataTable();
            // A data column missing from the table gets the type object, which leaves its values
            // unconverted.
            var types = data.Columns.Cast<DataColumn>().Select(c => shape.Columns.Contains(c.ColumnName) ? shape.Columns[c.ColumnName].DataType : typeof(object)).ToArray();
            foreach (DataColumn c in data.Columns) rows.Columns.Add(c.ColumnName, typeof(object));
            foreach (DataRow r in data.Rows)
                if (r.RowState != DataRowState.Deleted) rows.Rows.Add(r.ItemArray.Select((v, i) => Convert(v, types[i])).ToArray());
            return p.InsertRows(table, rows);
        }

        private static object Convert(object v, Type t)
        {
            string s = v as string;
            // Empty text becomes DBNull for any non-string column.
            if (v == null || v == DBNull.Value || (s != null && s.Length == 0 && t != typeof(string))) return DBNull.Value;
            if (t == typeof(object) || t.IsInstanceOfType(v)) return v;
            try
            {
                // "0" and "1" are handled here because ChangeType cannot turn them into bool.
                // ChangeType uses the invariant culture, so "1.5" reads as 1.5 in any locale, and
                // a failed conversion returns the value unchanged.
                return t == typeof(string) ? DataFile.Text(v) : t == typeof(Guid) ? Guid.Parse(v.ToString()) : t == typeof(byte[]) ? System.Convert.FromBase64String(v.ToString())
                    : t == typeof(bool) && s != null && (s == "0" || s == "1") ? s == "1" : System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            catch (Exception) { return v; }
        }
    }
}
