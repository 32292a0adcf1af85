using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Cymevio.Database.Provider.SQLite
{
    // SQLite through Microsoft.Data.Sqlite on the system's libsqlite3. Its one database is "main".
    public class SQLiteProvider : DatabaseProvider
    {
        static SQLiteProvider() { SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3()); }

        public SQLiteProvider() { ProviderType = ProviderType.SqlitePCL; }

        protected override DbConnection CreateConnection(string connectionString) => new SqliteConnection(connectionString);
        public override bool SupportMaintenance => true;
        public override string GetHostInformation() => System.IO.Path.GetFileName(connection?.DataSource ?? "");
        protected override string DatabaseKeyword => null;
        protected override string DatabasesSql => "SELECT name FROM pragma_database_list WHERE name = 'main'";
        protected override string TablesSql => "SELECT name, sql AS definition, type, tbl_name, rootpage FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name";
        protected override string ViewsSql => "SELECT name, sql AS definition FROM sqlite_master WHERE type = 'view' ORDER BY name";
        protected override string TriggersSql => "SELECT name, tbl_name, sql AS definition FROM sqlite_master WHERE type = 'trigger' AND (@p0 IS NULL OR tbl_name = @p0) ORDER BY name";
        protected override string IndexesSql => "SELECT name, tbl_name, sql AS definition FROM sqlite_master WHERE type = 'index' AND name NOT LIKE 'sqlite_%' AND (@p0 IS NULL OR tbl_name = @p0) ORDER BY name";
        protected override string ColumnsSql => "SELECT name, type, pk, \"notnull\", dflt_value AS default_value, cid FROM pragma_table_info(@p0)";
        protected override string ConstraintsSql =>
            "SELECT 'PRIMARY KEY' AS constraint_type, name AS column_name, NULL AS ref_table, NULL AS ref_column FROM pragma_table_info(@p0) WHERE pk > 0 " +
            "UNION ALL SELECT 'FOREIGN KEY', \"from\", \"table\", \"to\" FROM pragma_foreign_key_list(@p0) " +
            "UNION ALL SELECT CASE origin WHEN 'u' THEN 'UNIQUE' ELSE 'INDEX' END, name, NULL, NULL FROM pragma_index_list(@p0) WHERE origin <> 'pk'";
        protected override string TableSizeSql => "SELECT SUM(pgsize) FROM dbstat WHERE name = @p0";
    }
}
