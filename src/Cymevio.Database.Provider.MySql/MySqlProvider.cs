using System;
using System.Data.Common;
using Cymevio.Database.Provider.Data;
using MySqlConnector;

namespace Cymevio.Database.Provider.MySql
{
    // MySQL and MariaDB through MySqlConnector; catalog queries read information_schema of the current database.
    public class MySqlProvider : DatabaseProvider
    {
        public MySqlProvider() { ProviderType = ProviderType.MySqlMono; }

        protected override DbConnection CreateConnection(string connectionString) => new MySqlConnection(connectionString);
        public override bool SupportMaintenance => true;
        public override string Quote(string name) => "`" + name.Replace("`", "``") + "`";
        public override string GetTableDefinition(DbTable table) => Convert.ToString(ExecuteQuery("SHOW CREATE TABLE " + Quote(table.Name)).Rows[0][1]);
        protected override string DatabasesSql => "SELECT SCHEMA_NAME AS name, DEFAULT_CHARACTER_SET_NAME AS charset, DEFAULT_COLLATION_NAME AS collation FROM information_schema.SCHEMATA ORDER BY SCHEMA_NAME";
        protected override string TablesSql => "SELECT TABLE_NAME AS name, TABLE_SCHEMA AS `schema`, TABLE_ROWS AS `rows`, DATA_LENGTH + INDEX_LENGTH AS size, ENGINE AS engine, " +
            "CREATE_TIME AS created, TABLE_COLLATION AS collation, TABLE_COMMENT AS comment FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME";
        protected override string ViewsSql => "SELECT TABLE_NAME AS name, CONCAT('CREATE VIEW `', TABLE_NAME, '` AS ', VIEW_DEFINITION) AS definition, IS_UPDATABLE AS updatable, DEFINER AS definer " +
            "FROM information_schema.VIEWS WHERE TABLE_SCHEMA = DATABASE() ORDER BY TABLE_NAME";
        protected override string ProceduresSql => "SELECT ROUTINE_NAME AS name, ROUTINE_TYPE AS type, CREATED AS created, LAST_ALTERED AS altered, DEFINER AS definer " +
            "FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() ORDER BY ROUTINE_NAME";
        protected override string TriggersSql => "SELECT TRIGGER_NAME AS name, EVENT_OBJECT_TABLE AS tbl_name, ACTION_TIMING AS timing, EVENT_MANIPULATION AS event, ACTION_STATEMENT AS definition " +
            "FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = DATABASE() AND (@p0 IS NULL OR EVENT_OBJECT_TABLE = @p0) ORDER BY TRIGGER_NAME";
        protected override string IndexesSql => "SELECT INDEX_NAME AS name, TABLE_NAME AS tbl_name, MIN(NON_UNIQUE) AS non_unique, GROUP_CONCAT(COLUMN_NAME ORDER BY SEQ_IN_INDEX) AS columns " +
            "FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND (@p0 IS NULL OR TABLE_NAME = @p0) GROUP BY TABLE_NAME, INDEX_NAME ORDER BY INDEX_NAME";
        protected override string ColumnsSql => "SELECT COLUMN_NAME AS name, COLUMN_TYPE AS type, COLUMN_KEY = 'PRI' AS pk, IS_NULLABLE AS nullable, COLUMN_DEFAULT AS default_value, " +
            "EXTRA AS extra, COLUMN_COMMENT AS comment FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0 ORDER BY ORDINAL_POSITION";
        protected override string ConstraintsSql => "SELECT tc.CONSTRAINT_NAME AS name, tc.CONSTRAINT_TYPE AS constraint_type, k.COLUMN_NAME AS column_name, k.REFERENCED_TABLE_NAME AS ref_table, " +
            "k.REFERENCED_COLUMN_NAME AS ref_column FROM information_schema.TABLE_CONSTRAINTS tc LEFT JOIN information_schema.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA " +
            "AND k.CONSTRAINT_NAME = tc.CONSTRAINT_NAME AND k.TABLE_NAME = tc.TABLE_NAME WHERE tc.TABLE_SCHEMA = DATABASE() AND tc.TABLE_NAME = @p0 ORDER BY tc.CONSTRAINT_NAME, k.ORDINAL_POSITION";
        protected override string UsersSql => "SELECT CONCAT(User, '@', Host) AS name, User AS user, Host AS host FROM mysql.user ORDER BY User, Host";
        protected override string TableSizeSql => "SELECT DATA_LENGTH + INDEX_LENGTH FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0";
    }
}
