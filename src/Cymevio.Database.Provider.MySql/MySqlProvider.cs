/*
 * Specializes DatabaseProvider for MySQL. It supplies the connection, identifier quoting, literal
 * escaping, and the catalog queries the base runs to list databases, tables, views, routines,
 * triggers, indexes, columns, constraints, users and sizes. Object-level queries filter on
 * DATABASE(), so their results follow the connection's current database. Queries with @p0 take one
 * value from the base; the trigger, index and foreign key queries treat a NULL @p0 as every table.
 * Drop and definition text for indexes, routines, triggers and foreign keys is built from the
 * fields those queries return, such as tbl_name, type, timing and event.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Cymevio.Database.Provider.Data;
using MySqlConnector;

namespace Cymevio.Database.Provider.MySql
{
    // MySQL and MariaDB through MySqlConnector; catalog queries read information_schema of the current database.
    public class MySqlProvider : DatabaseProvider
    {
        public MySqlProvider() { ProviderType = ProviderType.MySqlMono; }

        // User variables (@x) in the user's SQL are the server's, not unbound parameters.
        protected override DbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(new MySqlConnectionStringBuilder(connectionString) { AllowUserVariables = true }.ConnectionString);
        }
        public override bool SupportMaintenance
        {
            get { return true; }
        }
        public override bool SupportsBackup
        {
            get { return true; }
        }
        public override string[] DataTypes
        {
            get { return new[] { "int", "bigint", "smallint", "tinyint", "varchar", "char", "text", "longtext", "decimal", "double", "float", "date", "datetime", "timestamp", "blob" }; }
        }
        public override IEnumerable<string> AlterColumnSql(string table, ColumnDef old, ColumnDef now)
        {
            // MODIFY COLUMN restates the whole column under its current name, so every attribute
            // has to come from now.
            return new[] { "ALTER TABLE " + Quote(table) + " MODIFY COLUMN " + now.Sql(this) };
        }
        public override string DropPrimaryKeySql(string table)
        {
            return "ALTER TABLE " + Quote(table) + " DROP PRIMARY KEY";
        }
        public override string Quote(string name)
        {
            // Backticks inside a name are doubled, so a`b becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }
        public override string AsText(string column)
        {
            // CAST AS CHAR gives any column's value as text.
            return "CAST(" + Quote(column) + " AS CHAR)";
        }
        public override string Literal(object v)
        {
            // Backslashes are doubled after the base has built the literal, because MySQL treats a
            // backslash in a string literal as an escape by default.
            return base.Literal(v).Replace("\\", "\\\\");
        }
        protected override int DefaultPort
        {
            get { return 3306; }
        }
        // Accounts are listed as user@host; a name without a host is an account for any host.
        protected override string Account(string name)
        {
            // The last @ splits user from host. For example, bob@% gives `bob`@`%`, and a plain
            // bob gives `bob`.
            int at = name.LastIndexOf('@');
            return at < 0 ? Quote(name) : Quote(name.Substring(0, at)) + "@" + Quote(name.Substring(at + 1));
        }
        public override string GetTableDefinition(DbTable table)
        {
            // SHOW CREATE TABLE returns the name in column 0 and the statement in column 1.
            return Convert.ToString(ExecuteQuery("SHOW CREATE TABLE " + Quote(table.Name)).Rows[0][1]);
        }
        protected override string DatabasesSql
        {
            get { return "SELECT SCHEMA_NAME AS name, DEFAULT_CHARACTER_SET_NAME AS charset, DEFAULT_COLLATION_NAME AS collation FROM information_schema.SCHEMATA ORDER BY SCHEMA_NAME"; }
        }
        protected override string TablesSql
        {
            get
            {
                // InnoDB's TABLE_ROWS is only an estimate, so it is reported as NULL; other
                // engines keep it. size is data plus index bytes.
                return "SELECT TABLE_NAME AS name, TABLE_SCHEMA AS `schema`, IF(ENGINE = 'InnoDB', NULL, TABLE_ROWS) AS `rows`, DATA_LENGTH + INDEX_LENGTH AS size, ENGINE AS engine, " +
                    "CREATE_TIME AS created, TABLE_COLLATION AS collation, TABLE_COMMENT AS comment FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME";
            }
        }
        protected override string ViewsSql
        {
            get
            {
                // VIEW_DEFINITION holds only the SELECT, so a CREATE VIEW header is put in front
                // of it.
                return "SELECT TABLE_NAME AS name, CONCAT('CREATE VIEW `', TABLE_NAME, '` AS ', VIEW_DEFINITION) AS definition, IS_UPDATABLE AS updatable, DEFINER AS definer " +
                    "FROM information_schema.VIEWS WHERE TABLE_SCHEMA = DATABASE() ORDER BY TABLE_NAME";
            }
        }
        protected override string ProceduresSql
        {
            get
            {
                // arguments lists each parameter as mode, name and type, in order. Position 0, a
                // function's return value, is left out. Procedures and functions share this list
                // and are told apart by type.
                return "SELECT ROUTINE_NAME AS name, ROUTINE_TYPE AS type, CREATED AS created, LAST_ALTERED AS altered, DEFINER AS definer, " +
                    "(SELECT GROUP_CONCAT(CONCAT_WS(' ', p.PARAMETER_MODE, p.PARAMETER_NAME, p.DTD_IDENTIFIER) ORDER BY p.ORDINAL_POSITION SEPARATOR ', ') " +
                    "FROM information_schema.PARAMETERS p WHERE p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.SPECIFIC_NAME AND p.ORDINAL_POSITION > 0) AS arguments " +
                    "FROM information_schema.ROUTINES r WHERE ROUTINE_SCHEMA = DATABASE() ORDER BY ROUTINE_NAME";
            }
        }
        protected override string TriggersSql
        {
            get
            {
                // A NULL @p0 lists every trigger in the database; otherwise only those on that
                // table are listed.
                return "SELECT TRIGGER_NAME AS name, EVENT_OBJECT_TABLE AS tbl_name, ACTION_TIMING AS timing, EVENT_MANIPULATION AS event, ACTION_STATEMENT AS definition " +
                    "FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = DATABASE() AND (@p0 IS NULL OR EVENT_OBJECT_TABLE = @p0) ORDER BY TRIGGER_NAME";
            }
        }
        protected override string IndexesSql
        {
            get
            {
                // Gives one row per index, with its columns joined in key order; MIN(NON_UNIQUE)
                // is 0 for a unique index. Grouping by table as well keeps same-named indexes,
                // such as PRIMARY, apart.
                return "SELECT INDEX_NAME AS name, TABLE_NAME AS tbl_name, MIN(NON_UNIQUE) AS non_unique, GROUP_CONCAT(COLUMN_NAME ORDER BY SEQ_IN_INDEX) AS columns " +
                    "FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND (@p0 IS NULL OR TABLE_NAME = @p0) GROUP BY TABLE_NAME, INDEX_NAME ORDER BY INDEX_NAME";
            }
        }
        protected override string ColumnsSql
        {
            get
            {
                // pk compares COLUMN_KEY with 'PRI' and comes back as 1 or 0.
                return "SELECT COLUMN_NAME AS name, COLUMN_TYPE AS type, COLUMN_KEY = 'PRI' AS pk, IS_NULLABLE AS nullable, COLUMN_DEFAULT AS default_value, " +
                    "EXTRA AS extra, COLUMN_COMMENT AS comment FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0 ORDER BY ORDINAL_POSITION";
            }
        }
        protected override string ConstraintsSql
        {
            get
            {
                // The LEFT JOIN keeps constraints without key columns as a row with null column
                // fields. A multi-column key gives one row per column.
                return "SELECT tc.CONSTRAINT_NAME AS name, tc.CONSTRAINT_TYPE AS constraint_type, k.COLUMN_NAME AS column_name, k.REFERENCED_TABLE_NAME AS ref_table, " +
                    "k.REFERENCED_COLUMN_NAME AS ref_column FROM information_schema.TABLE_CONSTRAINTS tc LEFT JOIN information_schema.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA " +
                    "AND k.CONSTRAINT_NAME = tc.CONSTRAINT_NAME AND k.TABLE_NAME = tc.TABLE_NAME WHERE tc.TABLE_SCHEMA = DATABASE() AND tc.TABLE_NAME = @p0 ORDER BY tc.CONSTRAINT_NAME, k.ORDINAL_POSITION";
            }
        }
        protected override string UsersSql
        {
            // name uses the same user@host form that Account splits again.
            get { return "SELECT CONCAT(User, '@', Host) AS name, User AS user, Host AS host FROM mysql.user ORDER BY User, Host"; }
        }
        protected override string TableSizeSql
        {
            get { return "SELECT DATA_LENGTH + INDEX_LENGTH FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0"; }
        }
        protected override string DatabaseSizeSql
        {
            // Takes the schema in @p0, so any database can be sized. SUM gives NULL for a database
            // with no tables.
            get { return "SELECT SUM(DATA_LENGTH + INDEX_LENGTH) FROM information_schema.TABLES WHERE TABLE_SCHEMA = @p0"; }
        }
        protected override string ForeignKeysSql
        {
            get
            {
                // Gives one row per foreign key, with its columns and referenced columns joined in
                // matching order. With a table in @p0, keys from or to that table match.
                return "SELECT CONSTRAINT_NAME AS name, TABLE_NAME AS tbl_name, GROUP_CONCAT(COLUMN_NAME ORDER BY ORDINAL_POSITION) AS columns, " +
                    "REFERENCED_TABLE_NAME AS ref_table, GROUP_CONCAT(REFERENCED_COLUMN_NAME ORDER BY ORDINAL_POSITION) AS ref_columns FROM information_schema.KEY_COLUMN_USAGE " +
                    "WHERE TABLE_SCHEMA = DATABASE() AND REFERENCED_TABLE_NAME IS NOT NULL AND (@p0 IS NULL OR TABLE_NAME = @p0 OR REFERENCED_TABLE_NAME = @p0) " +
                    "GROUP BY CONSTRAINT_NAME, TABLE_NAME, REFERENCED_TABLE_NAME ORDER BY CONSTRAINT_NAME";
            }
        }
        public override void DropForeignKey(DbObject fk)
        {
            // DROP FOREIGN KEY needs the owning table, which comes from the row's tbl_name.
            ExecuteCommand("ALTER TABLE " + Quote(Prop(fk, "tbl_name")) + " DROP FOREIGN KEY " + Quote(fk.Name));
        }
        // Routines are dropped and shown by their type (PROCEDURE or FUNCTION); indexes belong to their table.
        public override string GetDropSql(DbObject o)
        {
            return o.DbObjectType == DbObjectType.Index ? base.GetDropSql(o) + " ON " + Quote(Prop(o, "tbl_name"))
                : o.DbObjectType == DbObjectType.Procedure ? "DROP " + Prop(o, "type") + " " + Quote(o.Name) : base.GetDropSql(o);
        }
        public override string GetDefinition(DbObject o)
        {
            // SHOW CREATE PROCEDURE or FUNCTION returns the statement in column 2. A trigger's
            // CREATE TRIGGER is rebuilt from its row, whose definition field is only the body from
            // ACTION_STATEMENT.
            return o.DbObjectType == DbObjectType.Procedure ? Convert.ToString(ExecuteQuery("SHOW CREATE " + Prop(o, "type") + " " + Quote(o.Name)).Rows[0][2])
                : o.DbObjectType == DbObjectType.Trigger ? "CREATE TRIGGER " + Quote(o.Name) + " " + Prop(o, "timing") + " " + Prop(o, "event") + " ON " + Quote(Prop(o, "tbl_name")) +
                    " FOR EACH ROW\n" + Prop(o, "definition") : base.GetDefinition(o);
        }
    }
}
