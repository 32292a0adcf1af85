/*
 * Adapts the shared provider to PostgreSQL through Npgsql. It supplies the connection, the catalog
 * queries the base class runs to fill its lists and editors, and the SQL where PostgreSQL differs:
 * roles for users, hex bytea literals, schema-qualified names, and functions dropped and read by
 * their argument lists. Most catalog queries hide the system schemas through one shared filter.
 * Those that take a table read it from @p0 as text, and NULL means all tables. Every connection it
 * creates feeds server notices into one list that only the caller empties. Passwords are quoted by
 * the server, so user commands cost an extra query on a working connection.
 */
using System.Collections.Generic;
using System.Data.Common;
using Cymevio.Database.Provider.Data;
using Npgsql;

namespace Cymevio.Database.Provider.Postgre
{
    // PostgreSQL through Npgsql; user schemas of the current database, tables named with their schema.
    public class PostgreProvider : DatabaseProvider
    {
        /// <summary>
        /// Spliced directly after a schema column, so each query must place a column name right
        /// before it. The spaces at both ends let it join the surrounding SQL text without extra
        /// padding.
        /// </summary>
        private const string UserSchema = " NOT IN ('pg_catalog', 'information_schema') ";

        public PostgreProvider() { ProviderType = ProviderType.PostgreNpg; }

        // The server's notices (VACUUM VERBOSE and the like) since the caller last cleared the list.
        public List<string> Notices { get; } = new List<string>();

        protected override DbConnection CreateConnection(string connectionString)
        {
            var c = new NpgsqlConnection(connectionString);
            // Each connection this provider creates gets the handler, so notices from all of them
            // land in the same list as "severity: text". Nothing here ever removes entries.
            c.Notice += (s, e) => Notices.Add(e.Notice.Severity + ": " + e.Notice.MessageText);
            return c;
        }
        /// <summary>
        /// True without overriding Backup or Restore, so the base class's SQL script form is used
        /// with its .sql extension.
        /// </summary>
        public override bool SupportsBackup
        {
            get { return true; }
        }
        protected override string HostKeyword
        {
            // Connect overwrites this connection-string key with the SSH tunnel's local host,
            // because Npgsql names the server Host.
            get { return "Host"; }
        }
        protected override int DefaultPort
        {
            // SSHConnect forwards to this port when the saved connection string has no Port.
            get { return 5432; }
        }
        protected override string CreateUserSql
        {
            // LOGIN makes the new role able to connect, as a user would. {1} receives the already
            // quoted literal from Password, not a parameter.
            get { return "CREATE ROLE {0} LOGIN PASSWORD {1}"; }
        }
        protected override string ChangePasswordSql
        {
            get { return "ALTER ROLE {0} PASSWORD {1}"; }
        }
        protected override string DropUserSql
        {
            get { return "DROP ROLE {0}"; }
        }
        protected override string Password(string password)
        {
            // The server's quote_literal escapes the password, so UserCommand can splice the
            // result into the role statement. For example, it's comes back as 'it''s'. This runs
            // as its own query before the user command.
            return (string)ExecuteScalar("SELECT quote_literal(@p0::text)", password);
        }
        public override bool SupportMaintenance
        {
            get { return true; }
        }
        public override string Literal(object v)
        {
            var a = v as byte[];
            // Byte arrays become PostgreSQL's hex bytea form. BitConverter writes bytes 0x01 and
            // 0xAB as 01-AB, the dashes are stripped, and the result is '\x01AB'::bytea. Every
            // other value takes the base class's form.
            return a != null ? "'\\x" + System.BitConverter.ToString(a).Replace("-", "") + "'::bytea" : base.Literal(v);
        }
        protected override string FullName(DbObject obj)
        {
            var t = obj as DbTable;
            // A table with a schema is written qualified: schema public and table orders give
            // "public"."orders". A table with an empty schema, and any object that is not a table,
            // get only the quoted name. Schema must not be null, since its Length is read.
            return t != null && t.Schema.Length > 0 ? Quote(t.Schema) + "." + Quote(t.Name) : Quote(obj.Name);
        }
        public override string GetProcedureCallSyntax(string procName)
        {
            // Functions are called in FROM so their result columns come back as a result set. The
            // call is written with no arguments.
            return "SELECT * FROM " + Quote(procName) + "()";
        }
        protected override string DatabasesSql
        {
            // Template databases are left out, and names come back sorted. LoadDatabaseList reads
            // only the name column.
            get { return "SELECT datname AS name, pg_encoding_to_char(encoding) AS encoding, datcollate AS collation FROM pg_database WHERE NOT datistemplate ORDER BY datname"; }
        }
        protected override string TablesSql
        {
            get
            {
                // relkind 'r' and 'p' take ordinary and partitioned tables, and TOAST schemas are
                // dropped too. pg_total_relation_size counts the table's indexes and TOAST data
                // with it. There is no rows column, so LoadTableList counts rows with COUNT(*) as
                // far as NumberOfTablesToLoad allows.
                return "SELECT c.relname AS name, n.nspname AS schema, pg_total_relation_size(c.oid) AS size, pg_get_userbyid(c.relowner) AS owner " +
                    "FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind IN ('r', 'p') AND n.nspname" + UserSchema + "AND n.nspname NOT LIKE 'pg_toast%' ORDER BY n.nspname, c.relname";
            }
        }
        protected override string ViewsSql
        {
            get
            {
                // The definition is rebuilt as CREATE VIEW name AS body from information_schema's
                // text, without the schema. quote_ident adds quotes only where the name needs
                // them.
                return "SELECT table_name AS name, table_schema AS schema, 'CREATE VIEW ' || quote_ident(table_name) || ' AS ' || view_definition AS definition " +
                    "FROM information_schema.views WHERE table_schema" + UserSchema + "ORDER BY table_name";
            }
        }
        protected override string ProceduresSql
        {
            get
            {
                // arguments holds the identity argument list, such as "integer, text". GetDropSql
                // and GetDefinition use it to pick one function among overloads that share a name.
                return "SELECT p.proname AS name, n.nspname AS schema, pg_get_function_identity_arguments(p.oid) AS arguments, pg_get_function_result(p.oid) AS result " +
                    "FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname" + UserSchema + "ORDER BY p.proname";
            }
        }
        protected override string TriggersSql
        {
            get
            {
                // Internal triggers, which PostgreSQL makes for constraints, are skipped. The
                // ::text cast gives a NULL parameter a type, and NULL lists the triggers of every
                // table in every schema.
                return "SELECT t.tgname AS name, c.relname AS tbl_name, pg_get_triggerdef(t.oid) AS definition FROM pg_trigger t JOIN pg_class c ON c.oid = t.tgrelid " +
                    "WHERE NOT t.tgisinternal AND (@p0::text IS NULL OR c.relname = @p0::text) ORDER BY t.tgname";
            }
        }
        protected override string IndexesSql
        {
            get
            {
                // indexdef supplies the whole CREATE INDEX statement as the definition. Filtering
                // on tablename alone matches a table of that name in any user schema.
                return "SELECT indexname AS name, tablename AS tbl_name, schemaname AS schema, indexdef AS definition FROM pg_indexes " +
                    "WHERE schemaname" + UserSchema + "AND (@p0::text IS NULL OR tablename = @p0::text) ORDER BY indexname";
            }
        }
        protected override string ColumnsSql
        {
            get
            {
                // type appends the length, as in varchar(50), or for numeric the precision and
                // scale, as in numeric(10,2). A NULL in either concatenation falls through
                // COALESCE to '', so plain types stay bare. pk is a boolean that IsKey accepts.
                // nullable keeps 'YES' or 'NO', which GetColumnDefs reads. A name found in two
                // user schemas returns the columns of both.
                return "SELECT c.column_name AS name, c.data_type || COALESCE('(' || c.character_maximum_length || ')', CASE WHEN c.data_type = 'numeric' THEN '(' || c.numeric_precision || ',' || c.numeric_scale || ')' END, '') AS type, EXISTS (SELECT 1 FROM information_schema.table_constraints tc " +
                    "JOIN information_schema.key_column_usage k ON k.constraint_name = tc.constraint_name AND k.table_schema = tc.table_schema WHERE tc.constraint_type = 'PRIMARY KEY' " +
                    "AND tc.table_name = c.table_name AND tc.table_schema = c.table_schema AND k.column_name = c.column_name) AS pk, c.is_nullable AS nullable, c.column_default AS default_value, " +
                    "c.ordinal_position FROM information_schema.columns c WHERE c.table_name = @p0::text AND c.table_schema" + UserSchema + "ORDER BY c.ordinal_position";
            }
        }
        protected override string ConstraintsSql
        {
            get
            {
                // The key columns join gives one or more rows per constraint. ref_table and
                // ref_column are filled only for foreign keys and stay NULL otherwise.
                // DropPrimaryKeySql reads constraint_type and name from these rows.
                return "SELECT tc.constraint_name AS name, tc.constraint_type, k.column_name, ccu.table_name AS ref_table, ccu.column_name AS ref_column " +
                    "FROM information_schema.table_constraints tc LEFT JOIN information_schema.key_column_usage k ON k.constraint_name = tc.constraint_name AND k.table_schema = tc.table_schema " +
                    "LEFT JOIN information_schema.constraint_column_usage ccu ON ccu.constraint_name = tc.constraint_name AND ccu.table_schema = tc.table_schema AND tc.constraint_type = 'FOREIGN KEY' " +
                    "WHERE tc.table_name = @p0::text AND tc.table_schema" + UserSchema + "ORDER BY tc.constraint_name";
            }
        }
        protected override string UsersSql
        {
            // Roles starting with pg_ are hidden. The backslash escapes the underscore, which LIKE
            // would otherwise treat as any one character. Because this query is non-null,
            // SupportUser is true.
            get { return "SELECT rolname AS name, rolsuper AS superuser, rolcanlogin AS can_login, rolcreatedb AS create_db FROM pg_roles WHERE rolname NOT LIKE 'pg\\_%' ORDER BY rolname"; }
        }
        protected override string TableSizeSql
        {
            // Looked up by name alone; LIMIT 1 keeps one row when several schemas hold a table of
            // that name.
            get { return "SELECT pg_total_relation_size(c.oid) FROM pg_class c WHERE c.relname = @p0::text AND c.relkind IN ('r', 'p') LIMIT 1"; }
        }
        protected override string DatabaseSizeSql
        {
            // Without CONNECT privilege on the database, the CASE yields NULL, which
            // GetDatabaseSize turns into -1.
            get { return "SELECT CASE WHEN has_database_privilege(@p0::text, 'CONNECT') THEN pg_database_size(@p0::text) END"; }
        }
        /// <summary>
        /// {0} is "con" or "conf", selecting conkey/conrelid (the constraint's own columns) or
        /// confkey/confrelid (the referenced columns). WITH ORDINALITY numbers each attnum by its
        /// key position. A key on attnums (3,1), where 3 is c and 1 is a, is therefore listed as
        /// "c,a".
        /// </summary>
        private const string KeyColumns = "(SELECT string_agg(a.attname, ',' ORDER BY k.n) FROM unnest(c.{0}key) WITH ORDINALITY k(num, n) JOIN pg_attribute a ON a.attrelid = c.{0}relid AND a.attnum = k.num)";
        protected override string ForeignKeysSql
        {
            get
            {
                // contype 'f' picks foreign keys. @p0 matches either side, so a table's list shows
                // both the keys it holds and the keys pointing at it.
                return "SELECT c.conname AS name, t.relname AS tbl_name, " + string.Format(KeyColumns, "con") + " AS columns, r.relname AS ref_table, " +
                    string.Format(KeyColumns, "conf") + " AS ref_columns FROM pg_constraint c JOIN pg_class t ON t.oid = c.conrelid JOIN pg_class r ON r.oid = c.confrelid " +
                    "WHERE c.contype = 'f' AND (@p0::text IS NULL OR t.relname = @p0::text OR r.relname = @p0::text) ORDER BY c.conname";
            }
        }
        // Idle pooled connections to the database would keep it from being dropped.
        public override void DropDatabase(string name)
        {
            // ClearAllPools empties every Npgsql pool in the process, not only this database's.
            // The provider's own open connection is not idle, so it stays open to run the DROP.
            // PostgreSQL refuses to drop the database that connection is on.
            NpgsqlConnection.ClearAllPools();
            base.DropDatabase(name);
        }
        private string QualifiedName(DbObject o)
        {
            // The schema is read from the object's catalog row rather than DbTable.Schema, so
            // views, functions and indexes built by LoadList qualify too. Objects with no schema
            // column get the bare quoted name.
            return (Prop(o, "schema").Length > 0 ? Quote(Prop(o, "schema")) + "." : "") + Quote(o.Name);
        }
        // Triggers belong to their table; functions and procedures are named with their arguments.
        public override string GetDropSql(DbObject o)
        {
            // A trigger takes the base form DROP TRIGGER "name" plus ON and its table. Function
            // f(integer, text) in schema s becomes DROP ROUTINE "s"."f"(integer, text), which
            // covers functions and procedures alike. Any other object gets DROP, its upper-cased
            // type and the qualified name, as in DROP VIEW "s"."v".
            return o.DbObjectType == DbObjectType.Trigger ? base.GetDropSql(o) + " ON " + Quote(Prop(o, "tbl_name"))
                : o.DbObjectType == DbObjectType.Procedure ? "DROP ROUTINE " + QualifiedName(o) + "(" + Prop(o, "arguments") + ")"
                : "DROP " + o.DbObjectType.ToString().ToUpperInvariant() + " " + QualifiedName(o);
        }
        public override string GetDefinition(DbObject o)
        {
            // Functions are matched on name, schema and identity arguments together, so each
            // overload gives its own text. pg_get_functiondef returns a full CREATE OR REPLACE
            // statement. With no match, ExecuteScalar gives null and Convert.ToString turns that
            // into "".
            return o.DbObjectType != DbObjectType.Procedure ? base.GetDefinition(o) : System.Convert.ToString(ExecuteScalar(
                "SELECT pg_get_functiondef(p.oid) FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE p.proname = @p0::text AND n.nspname = @p1::text " +
                "AND pg_get_function_identity_arguments(p.oid) = @p2::text", o.Name, Prop(o, "schema"), Prop(o, "arguments")));
        }
        public override string GetTemplate(DbObjectType type, string table)
        {
            // A new procedure opens as a SQL-language function. A trigger needs a trigger function
            // first, so on table orders the template creates orders_trigger_fn returning NEW. It
            // then creates orders_trigger, which calls that function after each inserted row.
            return type == DbObjectType.Procedure ? "CREATE FUNCTION new_function() RETURNS integer AS $$\n  SELECT 1;\n$$ LANGUAGE sql"
                : type == DbObjectType.Trigger ? "CREATE FUNCTION " + Quote(table + "_trigger_fn") + "() RETURNS trigger AS $$\nBEGIN\n  RETURN NEW;\nEND\n$$ LANGUAGE plpgsql;\n\n" +
                    "CREATE TRIGGER " + Quote(table + "_trigger") + " AFTER INSERT ON " + Quote(table) + "\nFOR EACH ROW EXECUTE FUNCTION " + Quote(table + "_trigger_fn") + "()"
                : base.GetTemplate(type, table);
        }
    }
}
