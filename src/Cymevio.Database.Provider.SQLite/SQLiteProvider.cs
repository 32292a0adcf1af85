using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Cymevio.Database.Provider.Data;
using Microsoft.Data.Sqlite;

namespace Cymevio.Database.Provider.SQLite
{
    // SQLite through Microsoft.Data.Sqlite on the system's libsqlite3. Its one database is "main".
    public class SQLiteProvider : DatabaseProvider
    {
        /// <summary>
        /// SQLitePCL needs its provider set before the first connection opens. A static constructor
        /// does this once per process, ahead of any instance.
        /// </summary>
        static SQLiteProvider() { SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3()); }

        public SQLiteProvider() { ProviderType = ProviderType.SqlitePCL; }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SqliteConnection(connectionString);
        }
        public override bool SupportMaintenance
        {
            get { return true; }
        }
        public override bool SupportAlterColumn
        {
            get { return false; }
        }
        public override bool SupportsBackup
        {
            get { return true; }
        }
        /// <summary>
        /// A backup is a complete database file, not the base class's SQL script.
        /// </summary>
        public override string BackupExtension
        {
            get { return ".db"; }
        }
        // Page by page through SQLite's backup API, from the database into the file or back.
        public override void Backup(string file)
        {
            // The file's connection has pooling off, so disposing it releases the file handle. The
            // provider's connection is the source, and Run opens it for the copy if it was closed.
            Run(c => { using (var f = new SqliteConnection("Data Source=" + file + ";Pooling=False")) ((SqliteConnection)c).BackupDatabase(f); return 0; });
        }
        public override void Restore(string file)
        {
            // Here the file is the source, so it is opened first, read-only. Its pages replace the
            // content of the provider's current database.
            Run(c => { using (var f = new SqliteConnection("Data Source=" + file + ";Mode=ReadOnly;Pooling=False")) { f.Open(); f.BackupDatabase((SqliteConnection)c); } return 0; });
        }
        public override string[] DataTypes
        {
            // SQLite's storage classes plus common names it accepts and maps onto them.
            get { return new[] { "INTEGER", "TEXT", "REAL", "NUMERIC", "BLOB", "VARCHAR", "BOOLEAN", "DATE", "DATETIME" }; }
        }
        public override string GetHostInformation()
        {
            // Only the file name of the data source: data/shop.db gives shop.db, and with no
            // connection the result is "".
            return System.IO.Path.GetFileName(connection == null ? "" : connection.DataSource ?? "");
        }
        protected override string DatabaseKeyword
        {
            // null makes ChangeDatabase only swap the CurrentDatabase object, and it turns
            // SupportCreateDatabase off.
            get { return null; }
        }
        protected override string DatabasesSql
        {
            // Attached databases are left out, so the list holds main alone.
            get { return "SELECT name FROM pragma_database_list WHERE name = 'main'"; }
        }
        protected override string TablesSql
        {
            get
            {
                // size sums the pages dbstat reports under the table's own name, so its indexes,
                // listed under their own names, are not counted. Internal sqlite_ tables are
                // hidden. With no rows column, LoadTableList counts rows itself.
                return "SELECT name, sql AS definition, type, tbl_name, rootpage, (SELECT SUM(pgsize) FROM dbstat WHERE dbstat.name = m.name) AS size " +
                    "FROM sqlite_master m WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name";
            }
        }
        protected override string ViewsSql
        {
            get { return "SELECT name, sql AS definition FROM sqlite_master WHERE type = 'view' ORDER BY name"; }
        }
        protected override string TriggersSql
        {
            // @p0 appears twice but binds one parameter. NULL lists every trigger.
            get { return "SELECT name, tbl_name, sql AS definition FROM sqlite_master WHERE type = 'trigger' AND (@p0 IS NULL OR tbl_name = @p0) ORDER BY name"; }
        }
        protected override string IndexesSql
        {
            // Automatic indexes named sqlite_autoindex_… are left out; they back UNIQUE and
            // PRIMARY KEY constraints and have no SQL text.
            get { return "SELECT name, tbl_name, sql AS definition FROM sqlite_master WHERE type = 'index' AND name NOT LIKE 'sqlite_%' AND (@p0 IS NULL OR tbl_name = @p0) ORDER BY name"; }
        }
        protected override string ColumnsSql
        {
            // pk is the column's position in the primary key, with 0 for non-key columns, which
            // IsKey reads as "above 0". notnull is 1 or 0, and GetColumnDefs checks for this
            // column before nullable.
            get { return "SELECT name, type, pk, \"notnull\", dflt_value AS default_value, cid FROM pragma_table_info(@p0)"; }
        }
        protected override string ConstraintsSql
        {
            get
            {
                return "SELECT 'PRIMARY KEY' AS constraint_type, name AS column_name, NULL AS ref_table, NULL AS ref_column FROM pragma_table_info(@p0) WHERE pk > 0 " +
                    "UNION ALL SELECT 'FOREIGN KEY', \"from\", \"table\", \"to\" FROM pragma_foreign_key_list(@p0) " +
                    "UNION ALL SELECT CASE origin WHEN 'u' THEN 'UNIQUE' ELSE 'INDEX' END, name, NULL, NULL FROM pragma_index_list(@p0) WHERE origin <> 'pk'";
            }
        }
        protected override string TableSizeSql
        {
            get { return "SELECT SUM(pgsize) FROM dbstat WHERE name = @p0"; }
        }
        protected override string DatabaseSizeSql
        {
            // page_count times page_size is the file's size in bytes: 250 pages of 4096 give
            // 1,024,000. The WHERE only consumes @p0, so any non-null name returns main's size.
            get { return "SELECT page_count * page_size FROM pragma_page_count, pragma_page_size WHERE @p0 IS NOT NULL"; }
        }
        protected override string ForeignKeysSql
        {
            get
            {
                return "SELECT m.name || '_fk' || f.id AS name, m.name AS tbl_name, group_concat(f.\"from\") AS columns, f.\"table\" AS ref_table, " +
                    "group_concat(f.\"to\") AS ref_columns, f.on_update, f.on_delete FROM sqlite_master m, pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND (@p0 IS NULL OR m.name = @p0 OR f.\"table\" = @p0) " +
                    "GROUP BY m.name, f.id ORDER BY 1";
            }
        }

        // ALTER TABLE cannot change foreign keys: the table is made again from its changed CREATE TABLE text.
        public override void AddForeignKey(string name, string table, IEnumerable<string> cols, string refTable, IEnumerable<string> refCols)
        {
            // The new constraint is appended after the existing columns and constraints, so it
            // comes last in the rebuilt CREATE TABLE.
            Rebuild(table, parts => parts.Add(" CONSTRAINT " + Quote(name) + " FOREIGN KEY (" + Cols(cols) + ") REFERENCES " + Quote(refTable) + " (" + Cols(refCols) + ")"));
        }

        // A table constraint goes whole; a column's REFERENCES clause is cut from the column.
        public override void DropForeignKey(DbObject fk)
        {
            // Bare makes the comparisons blind to spacing, quoting and case. Columns "a,b" and
            // ref_table "Parent" give cols = a,b and refs = referencesparent.
            string cols = Bare(Prop(fk, "columns")), refs = "references" + Bare(Prop(fk, "ref_table"));
            Rebuild(Prop(fk, "tbl_name"), parts => {
                // First a table constraint is tried. FOREIGN KEY ("a", "b") REFERENCES "Parent"
                // ("x", "y") bares to text containing foreignkey(a,b)referencesparent. Contains
                // also lets a CONSTRAINT name stand before it.
                int i = parts.FindIndex(p => Bare(p).Contains("foreignkey(" + cols + ")" + refs));
                if (i >= 0) { parts.RemoveAt(i); return; }
                // Otherwise a column definition is tried: its first word, bared, must equal cols,
                // and it must mention the reference, as in parent_id INTEGER REFERENCES
                // Parent(id). A composite key's cols holds a comma, so only a single-column key
                // can match here.
                i = parts.FindIndex(p => Bare(p.Trim().Split(' ', '\t', '\r', '\n')[0]) == cols && Bare(p).Contains(refs));
                // Throwing inside the delegate leaves Rebuild before it builds or runs any
                // statement, so the table is untouched.
                if (i < 0) throw new InvalidOperationException("The foreign key is not in the table's definition.");
                // Everything from REFERENCES to the end of the part is cut, including any clause
                // written after it. The name and type before it stay.
                parts[i] = parts[i].Substring(0, parts[i].IndexOf("REFERENCES", StringComparison.OrdinalIgnoreCase));
            });
        }

        private static string Bare(string s)
        {
            // Lower-cases the text and drops whitespace and the characters " ` [ ], so "Parent"
            // (id) and parent(id) compare equal. Single quotes are kept.
            return new string(s.Where(ch => !char.IsWhiteSpace(ch) && "\"`[]".IndexOf(ch) < 0).ToArray()).ToLowerInvariant();
        }

        // The parts of a CREATE TABLE body: the commas outside parentheses and quotes split it.
        private static List<string> Split(string body)
        {
            // Parts keep their own text, leading spaces included. For a INT, b NUMERIC(10,2),
            // CHECK (a > 0) they are "a INT", " b NUMERIC(10,2)" and " CHECK (a > 0)". The commas
            // inside the parentheses do not split.
            var parts = new List<string>();
            int depth = 0, start = 0;
            // Only one quote is open at a time, closed by the same character, or by ] when it
            // opened with [. A doubled quote inside a string closes and reopens it, leaving the
            // state as before.
            char quote = '\0';
            for (int i = 0; i < body.Length; i++)
            {
                char ch = body[i];
                if (quote != '\0') { if (ch == quote) quote = '\0'; }
                else if ("'\"`[".IndexOf(ch) >= 0) quote = ch == '[' ? ']' : ch;
                else if (ch == '(') depth++;
                else if (ch == ')') depth--;
                else if (ch == ',' && depth == 0) { parts.Add(body.Substring(start, i - start)); start = i + 1; }
            }
            // The text after the last comma is the final part, so a body with no top-level comma
            // gives one part.
            parts.Add(body.Substring(start));
            return parts;
        }

        // The table is made again from its CREATE TABLE parts as change leaves them, with all its columns.
        private void Rebuild(string table, Action<List<string>> change)
        {
            // The table must exist. With no row, sql is "", both IndexOf calls give -1, and
            // Substring throws. The body runs from the first ( to the last ), so trailing options
            // such as WITHOUT ROWID are appended again unchanged.
            string sql = Convert.ToString(ExecuteScalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", table));
            int a = sql.IndexOf('('), b = sql.LastIndexOf(')');
            var parts = Split(sql.Substring(a + 1, b - a - 1));
            change(parts);
            // The parts are rejoined with the commas that split them. Only the table name changes,
            // to table_rebuild, and "*" copies the columns in their unchanged order.
            Rebuild(table, "CREATE TABLE " + Quote(table + "_rebuild") + " (" + string.Join(",", parts) + ")" + sql.Substring(b + 1), "*");
        }

        // Replaces the table by the one create makes under the name table + "_rebuild", into which the columns cols ("*": all)
        // are copied. Its indexes and triggers are made again, where they still can be; foreign keys are not checked and views
        // not renamed while the table is replaced.
        public void Rebuild(string table, string create, string cols)
        {
            Run(c => {
                string tmp = Quote(table + "_rebuild");
                // The copy, drop and rename run in that order in ExecuteBatch's single
                // transaction. With explicit cols such as "a", "b", the INSERT names them on both
                // sides, so the new table may add or reorder columns.
                var steps = new List<string> { create, "INSERT INTO " + tmp + (cols == "*" ? "" : " (" + cols + ")") + " SELECT " + cols + " FROM " + Quote(table),
                    "DROP TABLE " + Quote(table), "ALTER TABLE " + tmp + " RENAME TO " + Quote(table) };
                // Index and trigger SQL is read before the DROP, since dropping the table removes
                // them from sqlite_master. Automatic indexes have NULL sql and are skipped.
                var extras = ExecuteQuery("SELECT sql FROM sqlite_master WHERE tbl_name = @p0 AND type IN ('index', 'trigger') AND sql IS NOT NULL", table).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
                object fk = ExecuteScalar("PRAGMA foreign_keys");
                ExecuteCommand("PRAGMA foreign_keys = OFF");
                // Legacy mode keeps RENAME TO from rewriting or checking the views and triggers
                // that name tables. Views that named the old table therefore keep that name and
                // resolve again once the copy takes it.
                ExecuteCommand("PRAGMA legacy_alter_table = ON");
                try
                {
                    // A failing step throws before the commit. The transaction is rolled back, and
                    // the original table stays as it was.
                    ExecuteBatch(steps);
                    foreach (string extra in extras)
                    {
                        // Each index or trigger runs alone after the commit. One that fails, such
                        // as a trigger on a column the new table lacks, is skipped without
                        // stopping the rest.
                        try { ExecuteCommand(extra); } catch (SqliteException) { }
                    }
                }
                finally { ExecuteCommand("PRAGMA legacy_alter_table = OFF"); ExecuteCommand("PRAGMA foreign_keys = " + fk); }
                return 0;
            });
        }
    }
}
