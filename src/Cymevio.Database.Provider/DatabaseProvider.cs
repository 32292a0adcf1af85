/*
 * Carries out the ADO.NET work for every database provider. This covers the connection with an
 * optional SSH tunnel, positional-parameter commands, catalog lists cached on the current
 * DatabaseData, table design, user commands, backup, and paged data editing. A subclass supplies
 * CreateConnection and overrides the SQL properties; a null query leaves that list unloaded and,
 * for several kinds, hides the feature. The Execute helpers all go through Run, which opens a
 * closed connection for one call, so nested calls share a single open session. Each query result
 * is kept by Id, which paging and UpdateData read back later. Connect must run before any query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using Cymevio.Database.Main;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Data;
using Renci.SshNet;

namespace Cymevio.Database.Provider
{
    // Does the ADO.NET work for every provider; a subclass gives its connection and the SQL where its database differs.
    // The catalog queries return columns by name: "name" always, plus "schema", "rows", "size", "definition", "type", "pk" where they apply.
    // Parameters are written @p0, @p1 ...; for triggers and indexes @p0 is the table, or NULL for all of the database.
    public abstract class DatabaseProvider : IDisposable
    {
        /// <summary>
        /// Replaced by Connect and disposed by Dispose. Conn is the accessor that throws while it
        /// is null.
        /// </summary>
        protected DbConnection connection;
        /// <summary>
        /// The string actually in use. With a tunnel, Connect points it at the tunnel's local end,
        /// and ChangeDatabase rewrites its database key.
        /// </summary>
        protected string connectionString;
        /// <summary>
        /// Made lazily by CurrentDatabase and replaced by ChangeDatabase. Its per-type lists are
        /// the cache every Load method fills.
        /// </summary>
        private DatabaseData currentDatabase;
        /// <summary>
        /// Each Select stores its result here under its Id, so later pages and UpdateData find the
        /// query and table again. Only Dispose removes entries, all at once.
        /// </summary>
        protected readonly Dictionary<Guid, DataSelectResult> results = new Dictionary<Guid, DataSelectResult>();
        /// <summary>
        /// Set together with tunnel by SSHConnect and cleared by CloseTunnel. While tunnel is set,
        /// Connect sends the connection through its local end.
        /// </summary>
        private SshClient ssh;
        private ForwardedPortLocal tunnel;

        public ProviderType ProviderType { get; set; }
        /// <summary>
        /// How many tables get a COUNT(*) when the catalog gives no row count; zero or less counts
        /// every table.
        /// </summary>
        public int NumberOfTablesToLoad { get; set; }
        public ConnectionData ConnectionData { get; set; }
        public string ServerInfo { get; protected set; } = "";
        public List<DbObject> Databases { get; } = new List<DbObject>();
        public DatabaseData CurrentDatabase
        {
            get
            {
                // Before any ChangeDatabase, the name comes from the connection, or is "" with
                // none. The object is then kept, so a later Connect does not rename it.
                if (currentDatabase == null) currentDatabase = new DatabaseData(connection == null ? "" : connection.Database ?? "");
                return currentDatabase;
            }
        }
        public string CurrentDatabaseName
        {
            get { return CurrentDatabase.Name; }
        }

        public virtual bool SupportDataEdit
        {
            get { return true; }
        }
        public virtual bool SupportPaging
        {
            get { return true; }
        }
        /// <summary>
        /// SupportUser, SupportProcedure, SupportView, SupportIndexes and SupportTriggers follow
        /// whether the matching query is non-null, so a subclass usually only supplies the SQL.
        /// </summary>
        public virtual bool SupportUser
        {
            get { return UsersSql != null; }
        }
        public virtual bool SupportMaintenance
        {
            get { return false; }
        }
        public virtual bool SupportProcedure
        {
            get { return ProceduresSql != null; }
        }
        public virtual bool SupportView
        {
            get { return ViewsSql != null; }
        }
        public virtual bool SupportsLINQToEF
        {
            get { return false; }
        }
        public virtual bool SupportsBackup
        {
            get { return false; }
        }
        public virtual bool SupportsCopyTable
        {
            get { return true; }
        }
        public virtual bool SupportNewTable
        {
            get { return true; }
        }
        public virtual bool SupportRelations
        {
            get { return true; }
        }
        public virtual bool SupportDropTable
        {
            get { return true; }
        }
        public virtual bool SupportEditTable
        {
            get { return true; }
        }
        public virtual bool SupportIndexes
        {
            get { return IndexesSql != null; }
        }
        public virtual bool SupportTriggers
        {
            get { return TriggersSql != null; }
        }

        /// <summary>
        /// Connect opens what this returns when asked, and it is handed the string already
        /// rewritten for any SSH tunnel.
        /// </summary>
        protected abstract DbConnection CreateConnection(string connectionString);
        protected virtual string DatabaseKeyword
        {
            // The connection-string key ChangeDatabase rewrites. A provider returning null cannot
            // switch databases this way.
            get { return "Database"; }
        }
        protected virtual string HostKeyword
        {
            // The key Connect overwrites with the tunnel's local host.
            get { return "Server"; }
        }
        protected virtual int DefaultPort
        {
            // The database port SSHConnect forwards to when the connection string has no Port.
            get { return 0; }
        }
        protected virtual string DatabasesSql
        {
            // With null, LoadDatabaseList lists only the connection's own database.
            get { return null; }
        }
        protected virtual string TablesSql
        {
            get { return null; }
        }
        protected virtual string ViewsSql
        {
            get { return null; }
        }
        protected virtual string ProceduresSql
        {
            get { return null; }
        }
        protected virtual string TriggersSql
        {
            get { return null; }
        }
        protected virtual string IndexesSql
        {
            get { return null; }
        }
        protected virtual string ColumnsSql
        {
            get { return null; }
        }
        protected virtual string ConstraintsSql
        {
            get { return null; }
        }
        protected virtual string UsersSql
        {
            get { return null; }
        }
        protected virtual string TableSizeSql
        {
            get { return null; }
        }
        public virtual string Quote(string name)
        {
            // Embedded double quotes are doubled: a"b becomes "a""b".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
        protected virtual string FullName(DbObject obj)
        {
            return Quote(obj.Name);
        }
        protected virtual string PageSql(string sql, int offset, int limit)
        {
            // offset counts the rows to skip, so page 3 with limit 50 arrives as offset 100.
            return sql + " LIMIT " + limit + " OFFSET " + offset;
        }

        #region Connection
        protected DbConnection Conn
        {
            get
            {
                if (connection == null) throw new InvalidOperationException("There is no open connection.");
                return connection;
            }
        }

        public virtual void Connect(string connectionString, bool open)
        {
            // The previous connection is disposed first, cutting off anyone still using it.
            // SSHConnect must come before Connect for the tunnel to be used. With open false, the
            // connection is only created, Run opens it per call, and ServerInfo keeps its earlier
            // value.
            if (connection != null) connection.Dispose();
            this.connectionString = connectionString;
            if (tunnel != null)
            {
                var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
                b[HostKeyword] = tunnel.BoundHost;
                b["Port"] = tunnel.BoundPort;
                this.connectionString = b.ConnectionString;
            }
            connection = CreateConnection(this.connectionString);
            if (!open) return;
            connection.Open();
            ServerInfo = connection.DataSource + " " + connection.ServerVersion;
        }

        // sshConnectionString is "host|port|user|password". The tunnel forwards a local port to hostName at the database's
        // port, and Connect then goes through it. A failed tunnel is logged and gives false: the caller connects directly.
        public virtual bool SSHConnect(string sshConnectionString, string hostName)
        {
            CloseTunnel();
            // Appending ||| guarantees at least four parts. A bare "host" yields empty port, user
            // and password instead of an index error, and an unparsable port becomes 22.
            var p = (sshConnectionString + "|||").Split('|');
            try
            {
                int sshPort;
                ssh = new SshClient(p[0], int.TryParse(p[1], out sshPort) ? sshPort : 22, p[2], p[3]);
                ssh.Connect();
                // The database port comes from the saved ConnectionData string, not the string
                // later given to Connect. Without a numeric Port it falls back to DefaultPort,
                // e.g. 5432 for PostgreSQL.
                var b = new DbConnectionStringBuilder { ConnectionString = ConnectionData == null ? "" : ConnectionData.ConnectionString ?? "" };
                object port;
                int dbPort;
                // Local port 0 lets the system choose a free port, which Connect reads back as
                // BoundPort.
                tunnel = new ForwardedPortLocal("127.0.0.1", 0, hostName, (uint)(int.TryParse(b.TryGetValue("Port", out port) ? port.ToString() : "", out dbPort) ? dbPort : DefaultPort));
                ssh.AddForwardedPort(tunnel);
                tunnel.Start();
                return true;
            }
            catch (Exception ex)
            {
                log4net.LogManager.GetLogger(GetType()).Error("SSH tunnel to " + p[0] + " failed: " + ex.Message, ex);
                CloseTunnel();
                return false;
            }
        }

        private void CloseTunnel()
        {
            // Nulling tunnel is what makes the next Connect go direct.
            if (ssh != null) ssh.Dispose();
            ssh = null;
            tunnel = null;
        }

        /// <summary>
        /// Keeping the connection open means later Run calls neither open nor close it per command.
        /// ForceCloseConnection and Disconnect both only close it, keeping the object for reuse.
        /// </summary>
        public void ForceOpenConnection() { if (Conn.State != ConnectionState.Open) Conn.Open(); }
        public void ForceCloseConnection()
        {
            if (connection != null) connection.Close();
        }
        public void Disconnect()
        {
            if (connection != null) connection.Close();
        }
        public virtual void Dispose()
        {
            // Clearing results means any later LoadData or UpdateData by an old Id throws
            // KeyNotFoundException.
            if (connection != null) connection.Dispose();
            connection = null;
            results.Clear();
            CloseTunnel();
        }
        public virtual string GetHostInformation()
        {
            return connection == null ? "" : connection.DataSource ?? "";
        }

        // Runs work on the connection, opening it for the call when it is closed.
        protected T Run<T>(Func<DbConnection, T> work)
        {
            var con = Conn;
            bool wasOpen = con.State == ConnectionState.Open;
            if (!wasOpen) con.Open();
            try { return work(con); }
            finally { if (!wasOpen) con.Close(); }
        }

        protected DbCommand Command(DbConnection con, string sql, object[] args)
        {
            var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            // Arguments bind by position to @p0, @p1 …, with null sent as DBNull: ("x", null)
            // gives @p0 = 'x' and @p1 = NULL. The caller disposes the command.
            for (int i = 0; i < args.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        public int ExecuteCommand(string sql, params object[] args)
        {
            return Run(c => { using (var cmd = Command(c, sql, args)) return cmd.ExecuteNonQuery(); });
        }
        public object ExecuteScalar(string sql, params object[] args)
        {
            return Run(c => { using (var cmd = Command(c, sql, args)) return cmd.ExecuteScalar(); });
        }
        public DataTable ExecuteQuery(string sql, params object[] args)
        {
            return Run(c => { using (var cmd = Command(c, sql, args)) using (var r = cmd.ExecuteReader()) return Read(r); });
        }

        // Runs SQL as the user typed it (one or more statements): the result sets it returns, and the rows the others changed.
        public List<DataTable> ExecuteSql(string sql, out int affected)
        {
            int n = -1;
            var list = Run(c => {
                using (var cmd = Command(c, sql, new object[0]))
                using (var r = cmd.ExecuteReader())
                {
                    var l = new List<DataTable>();
                    // The do/while reads the first result before asking for the next. Only results
                    // with columns become tables, so an UPDATE between two SELECTs adds none.
                    // RecordsAffected is taken after every result has been consumed.
                    do if (r.FieldCount > 0) l.Add(Read(r)); while (r.NextResult());
                    n = r.RecordsAffected;
                    return l;
                }
            });
            affected = n;
            return list;
        }

        // Column types come from the values read; columns holding mixed types are typed object.
        protected static DataTable Read(DbDataReader r)
        {
            var dt = new DataTable();
            var declared = new Type[r.FieldCount];
            for (int i = 0; i < r.FieldCount; i++)
                try { declared[i] = r.GetFieldType(i); } catch (Exception) { declared[i] = typeof(object); }
            var rows = new List<object[]>();
            while (r.Read())
            {
                var v = new object[r.FieldCount];
                r.GetValues(v);
                rows.Add(v);
            }
            for (int i = 0; i < declared.Length; i++)
            {
                // Take(2) stops after two distinct types: exactly one wins, and two mean object. A
                // SQLite column holding 1 and 'a' becomes object, while an all-NULL column keeps
                // the declared type.
                var types = rows.Select(v => v[i]).Where(x => x != DBNull.Value).Select(x => x.GetType()).Distinct().Take(2).ToList();
                string name = r.GetName(i), col = name;
                // Duplicate names, as from a join selecting id three times, become id, id1 and
                // id2.
                for (int n = 1; dt.Columns.Contains(col); n++) col = name + n;
                dt.Columns.Add(col, types.Count == 1 ? types[0] : types.Count > 1 ? typeof(object) : declared[i] ?? typeof(object));
            }
            // Loading and then AcceptChanges leaves every row Unchanged, so GetChanges later sees
            // only the user's edits.
            dt.BeginLoadData();
            foreach (var v in rows) dt.Rows.Add(v);
            dt.EndLoadData();
            dt.AcceptChanges();
            return dt;
        }

        protected static string Str(DataRow r, string col)
        {
            // A missing column and DBNull both read as "", so catalog queries may leave optional
            // columns out.
            return r.Table.Columns.Contains(col) ? Convert.ToString(r[col]) : "";
        }
        protected static bool IsKey(DataRow r)
        {
            object v = r.Table.Columns.Contains("pk") ? r["pk"] : DBNull.Value;
            // Accepts a boolean pk, as PostgreSQL's, or a number above 0, as SQLite's key
            // position, e.g. 2 for the second key column. A missing column or NULL means not a
            // key.
            return v is bool ? (bool)v : v != DBNull.Value && Convert.ToInt64(v) > 0;
        }
        #endregion

        #region Databases
        public void LoadDatabaseList(bool refresh)
        {
            // A filled list is kept unless refresh is asked. Databases already loaded are reused
            // by exact name, keeping their cached lists; new names get an empty DatabaseData.
            if (Databases.Count > 0 && !refresh) return;
            var names = DatabasesSql == null ? new List<string> { Conn.Database }
                : ExecuteQuery(DatabasesSql).Rows.Cast<DataRow>().Select(r => Str(r, "name")).ToList();
            var old = Databases.OfType<DatabaseData>().ToList();
            Databases.Clear();
            foreach (var n in names) Databases.Add(old.FirstOrDefault(d => d.Name == n) ?? new DatabaseData(n));
            // Chosen as the server tree chooses: the saved default database, else the connection's, else the first.
            if (currentDatabase == null || !Databases.Contains(currentDatabase))
            {
                // Names match here without regard to case. ChangeDatabase also reconnects where
                // the provider has a DatabaseKeyword.
                var pick = FindDatabase(ConnectionData == null ? null : ConnectionData.DefaultDatabase) ?? FindDatabase(Conn.Database) ?? Databases.FirstOrDefault() as DatabaseData;
                if (pick != null) ChangeDatabase(pick.Name);
            }
        }

        public void RefreshDatabaseList()
        {
            LoadDatabaseList(true);
        }

        private DatabaseData FindDatabase(string name)
        {
            return Databases.OfType<DatabaseData>().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public virtual void ChangeDatabase(string dbName)
        {
            // currentDatabase switches even when nothing reconnects, so the cached lists follow
            // the chosen name.
            currentDatabase = FindDatabase(dbName) ?? new DatabaseData(dbName);
            if (DatabaseKeyword == null || connection == null || connection.Database == dbName) return;
            // The rewritten string keeps any tunnel host and port. The same connection object is
            // closed, repointed, and reopened only if it was open before.
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            b[DatabaseKeyword] = dbName;
            connectionString = b.ConnectionString;
            bool open = connection.State == ConnectionState.Open;
            connection.Close();
            connection.ConnectionString = connectionString;
            if (open) connection.Open();
        }

        public virtual List<DbObjectCategory> GetServerObjects()
        {
            var list = new List<DbObjectCategory> { new DbObjectCategory("Databases", DbObjectType.Folder, Resources.db16) };
            // Users appear only for providers with a users query.
            if (SupportUser) list.Add(new DbObjectCategory("Users", DbObjectType.User, Resources.User));
            return list;
        }

        // A new list on every call: the caller appends the project folders. Tables come first.
        public virtual List<DbObjectCategory> GetSchemaObjects()
        {
            var list = new List<DbObjectCategory> { new DbObjectCategory("Tables", DbObjectType.Table, Resources.table16) };
            if (SupportView) list.Add(new DbObjectCategory("Views", DbObjectType.View, Resources.view16));
            if (SupportProcedure) list.Add(new DbObjectCategory("Procedures", DbObjectType.Procedure, Resources.procedure16));
            if (SupportTriggers) list.Add(new DbObjectCategory("Triggers", DbObjectType.Trigger, Resources.trigger16));
            if (SupportIndexes) list.Add(new DbObjectCategory("Indexes", DbObjectType.Index, Resources.indexes16));
            return list;
        }
        #endregion

        #region Schema objects
        public List<DbObject> GetDbObjects(DbObject item, DbObject parent)
        {
            return GetDbObjects(item, parent, false);
        }

        // Children of a folder node; parent is the table for the folders under a table. Other nodes have none.
        public virtual List<DbObject> GetDbObjects(DbObject item, DbObject parent, bool refresh)
        {
            // Tables, views, procedures and users fill the database's cache, and the switch falls
            // through to a copy of it, so changing the copy leaves the cache alone. Triggers,
            // indexes and columns return straight from their query, per table when parent is one.
            // Whole-database trigger and index folders get the cached list itself.
            if (!(item is DbObjectCategory)) return new List<DbObject>();
            var parentTable = parent as DbTable;
            string table = parentTable == null ? null : parentTable.Name;
            switch (item.DbObjectType)
            {
                case DbObjectType.Table: LoadTableList(refresh); break;
                case DbObjectType.View: LoadViewList(refresh); break;
                case DbObjectType.Procedure: GetProcedureList(refresh); break;
                case DbObjectType.User: LoadList(DbObjectType.User, refresh, UsersSql, Resources.User, null); break;
                case DbObjectType.Trigger: return LoadList(DbObjectType.Trigger, refresh, TriggersSql, Resources.trigger16, table);
                case DbObjectType.Index: return LoadList(DbObjectType.Index, refresh, IndexesSql, Resources.indexes16, table);
                case DbObjectType.ColumnList: return table == null ? new List<DbObject>() : GetColumns(table);
                default: return new List<DbObject>();
            }
            return new List<DbObject>(CurrentDatabase[item.DbObjectType]);
        }

        public virtual void LoadTableList(bool refresh)
        {
            var list = CurrentDatabase[DbObjectType.Table];
            if (TablesSql == null || (list.Count > 0 && !refresh)) return;
            // One Run keeps the connection open for the catalog query and every COUNT(*).
            Run(c => {
                var tables = new List<DbObject>();
                foreach (DataRow r in ExecuteQuery(TablesSql).Rows)
                {
                    // A reload keeps the objects the lists and the tree already hold.
                    var t = list.OfType<DbTable>().FirstOrDefault(x => x.Name == Str(r, "name") && x.Schema == Str(r, "schema")) ?? NewDbTable(Str(r, "name"), Str(r, "schema"));
                    // Columns is reset so LoadDbTable reads them again. A catalog without a
                    // definition column leaves Definition empty, which makes GetTableDefinition
                    // build one.
                    t.Definition = Str(r, "definition"); t.Properties = new DbProperties(r); t.Columns = null;
                    long rows;
                    // A rows column wins. Otherwise only the first NumberOfTablesToLoad tables are
                    // counted: with 20, the 21st onward keep whatever count they already had.
                    if (long.TryParse(Str(r, "rows"), out rows)) t.CountAsNumber = rows;
                    else if (NumberOfTablesToLoad <= 0 || tables.Count < NumberOfTablesToLoad) t.CountAsNumber = CountRows(t);
                    long size;
                    if (long.TryParse(Str(r, "size"), out size)) t.Size = size;
                    tables.Add(t);
                }
                // The list is swapped only after every row has been read, so a failing query
                // leaves the old list in place.
                list.Clear();
                list.AddRange(tables);
                return 0;
            });
        }

        public DbTable NewDbTable(string name, string schema)
        {
            // Every table gets a Columns folder, and Indexes and Triggers folders only where the
            // provider lists them. GetDbObjects later takes this table as parent for those
            // folders.
            var t = new DbTable { Name = name, Schema = schema, Catalog = CurrentDatabaseName, Image = Resources.table16, ParentData = CurrentDatabase };
            t.SubItems.Add(new DbObjectCategory("Columns", DbObjectType.ColumnList, Resources.columns_16));
            if (SupportIndexes) t.SubItems.Add(new DbObjectCategory("Indexes", DbObjectType.Index, Resources.indexes16));
            if (SupportTriggers) t.SubItems.Add(new DbObjectCategory("Triggers", DbObjectType.Trigger, Resources.trigger16));
            return t;
        }

        public void LoadViewList(bool refresh)
        {
            LoadList(DbObjectType.View, refresh, ViewsSql, Resources.view16, null);
        }
        public List<DbObject> GetProcedureList(bool refresh)
        {
            return LoadList(DbObjectType.Procedure, refresh, ProceduresSql, Resources.procedure16, null);
        }

        // Lists of the whole database are cached on it; lists of one table are not.
        private List<DbObject> LoadList(DbObjectType type, bool refresh, string sql, Image img, string table)
        {
            // With a table, @p0 is its name. With null, @p0 is NULL, which the trigger and index
            // queries read as every table.
            var list = table == null ? CurrentDatabase[type] : new DbObjectCollection<DbObject>();
            // A cached whole-database list returns at once unless refresh; an empty one is always
            // queried again.
            if (sql == null || (table == null && list.Count > 0 && !refresh)) return list;
            var items = ExecuteQuery(sql, table).Rows.Cast<DataRow>().Select(r => {
                // Only views get their own type, carrying the definition. Every object keeps its
                // whole catalog row in Properties, where Prop later reads schema, arguments or
                // tbl_name.
                DbObject o = type == DbObjectType.View ? new DbView { Definition = Str(r, "definition") } : new DbObject();
                o.Name = Str(r, "name"); o.DbObjectType = type; o.Image = img; o.Catalog = CurrentDatabaseName;
                o.Properties = new DbProperties(r); o.ParentData = CurrentDatabase;
                return o;
            }).ToList();
            list.Clear();
            list.AddRange(items);
            return list;
        }

        private List<DbObject> GetColumns(string table)
        {
            // DisplayText shows name and type, e.g. id (integer); key columns get the key image.
            return GetTableColumnInfo(table).Rows.Cast<DataRow>().Select(r => new DbObject {
                Name = Str(r, "name"), DisplayText = Str(r, "name") + " (" + Str(r, "type") + ")", DbObjectType = DbObjectType.ColumnList,
                Image = IsKey(r) ? Resources.key_yellow : Resources.Column_16, Properties = new DbProperties(r), Catalog = CurrentDatabaseName
            }).ToList();
        }

        public DataTable GetTableColumnInfo(string table)
        {
            // Without a columns query, callers get an empty table rather than an error.
            return ColumnsSql == null ? new DataTable() : ExecuteQuery(ColumnsSql, table);
        }
        public DataTable GetTableConstraints(DbTable table)
        {
            return ConstraintsSql == null ? new DataTable() : ExecuteQuery(ConstraintsSql, table.Name);
        }

        // The catalog's text when there is one, else CREATE TABLE made from the column list.
        public virtual string GetTableDefinition(DbTable table)
        {
            if (!string.IsNullOrEmpty(table.Definition)) return table.Definition;
            var cols = GetColumnDefs(table.Name);
            var parts = cols.Select(c => c.Sql(this)).ToList();
            // Key columns come in the query's column order: a and b both keyed give PRIMARY KEY
            // ("a", "b"), added after the column definitions.
            var keys = cols.Where(c => c.PrimaryKey).Select(c => Quote(c.Name)).ToList();
            if (keys.Count > 0) parts.Add("PRIMARY KEY (" + string.Join(", ", keys) + ")");
            return "CREATE TABLE " + FullName(table) + " (\n  " + string.Join(",\n  ", parts) + "\n)";
        }

        // Fills what the table editors need: its columns and definition.
        public void LoadDbTable(DbTable table, bool refresh)
        {
            // Nothing is read when columns are loaded and no refresh is asked. On refresh,
            // GetTableDefinition still returns a non-empty Definition as it stands, so only an
            // empty one is built from the columns.
            if (table.Columns != null && !refresh) return;
            table.Columns = GetTableColumnInfo(table.Name);
            if (refresh || table.Definition.Length == 0) table.Definition = GetTableDefinition(table);
        }

        public void UpdateTableInfo(DbTable table)
        {
            // Errors from the count reach the caller, while a failing size query is swallowed and
            // the old size kept.
            table.CountAsNumber = CountRows(table);
            if (TableSizeSql != null)
                try { table.Size = Convert.ToInt64(ExecuteScalar(TableSizeSql, table.Name)); } catch (Exception) { }
        }

        protected long CountRows(DbTable table)
        {
            // FullName makes the count schema-qualified where the provider qualifies tables.
            return Convert.ToInt64(ExecuteScalar("SELECT COUNT(*) FROM " + FullName(table)));
        }

        public string GetViewDefinition(DbView view)
        {
            // An empty definition reloads the view list from the catalog and looks the view up by
            // name. If that also has none, the passed view's empty text is returned.
            if (view.Definition.Length == 0) LoadViewList(true);
            var found = CurrentDatabase[DbObjectType.View].OfType<DbView>().FirstOrDefault(v => v.Name == view.Name);
            return found != null && found.Definition.Length > 0 ? found.Definition : view.Definition;
        }

        public virtual string GetProcedureCallSyntax(string procName)
        {
            return "CALL " + Quote(procName) + "()";
        }
        #endregion

        #region Users
        // The user manager's statements: {0} is the account as Account quotes it, {1} the password as Password gives it.
        protected virtual string CreateUserSql
        {
            get { return "CREATE USER {0} IDENTIFIED BY {1}"; }
        }
        protected virtual string ChangePasswordSql
        {
            get { return "ALTER USER {0} IDENTIFIED BY {1}"; }
        }
        protected virtual string DropUserSql
        {
            get { return "DROP USER {0}"; }
        }
        protected virtual string Account(string name)
        {
            return Quote(name);
        }
        // The password as the parameter @p0; a database whose statement takes no parameters gives a literal the server quoted.
        protected virtual string Password(string password)
        {
            return "@p0";
        }

        public void CreateUser(string name, string password)
        {
            UserCommand(CreateUserSql, name, password);
        }
        public void ChangePassword(string name, string password)
        {
            UserCommand(ChangePasswordSql, name, password);
        }
        public void DropUser(string name)
        {
            UserCommand(DropUserSql, name, null);
        }

        private void UserCommand(string sql, string name, string password)
        {
            // For DropUser, password is null: {1} is left empty and no arguments are bound.
            // Otherwise the password also goes as @p0, whether or not the statement uses it, so
            // CreateUser with app and pw gives CREATE USER "app" IDENTIFIED BY @p0 here. Clearing
            // the users list makes the next expand query it again.
            ExecuteCommand(string.Format(sql, Account(name), password == null ? "" : Password(password)), password == null ? new object[0] : new object[] { password });
            CurrentDatabase[DbObjectType.User].Clear();
        }
        #endregion

        #region Table design
        // Column types the table designer offers.
        public virtual string[] DataTypes
        {
            get { return new[] { "integer", "bigint", "smallint", "serial", "varchar", "char", "text", "numeric", "real", "double precision", "boolean", "date", "timestamp", "bytea" }; }
        }
        // False where ALTER TABLE can only rename and add columns: the table manager rebuilds the table for other changes.
        public virtual bool SupportAlterColumn
        {
            get { return true; }
        }

        public List<ColumnDef> GetColumnDefs(string table)
        {
            return GetTableColumnInfo(table).Rows.Cast<DataRow>().Select(r => {
                // Type text like varchar(50) splits into Type varchar and Length 50, and
                // numeric(10,2) into numeric and 10,2. Text without parentheses stays whole with
                // an empty Length.
                var m = System.Text.RegularExpressions.Regex.Match(Str(r, "type"), @"^([^(]*)\(([^)]*)\)$");
                string def = Str(r, "default_value");
                return new ColumnDef { Name = Str(r, "name"), OldName = Str(r, "name"), Type = m.Success ? m.Groups[1].Value.Trim() : Str(r, "type"), Length = m.Success ? m.Groups[2].Value : "",
                    PrimaryKey = IsKey(r), Nullable = r.Table.Columns.Contains("notnull") ? Str(r, "notnull") == "0" : Str(r, "nullable") != "NO",
                    Default = def.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? "" : def };
            }).ToList();
        }

        // Changes a column (already under its new name) to its new type, nullability and default.
        public virtual IEnumerable<string> AlterColumnSql(string table, ColumnDef old, ColumnDef now)
        {
            // Each changed aspect gives its own statement, and an unchanged column gives none. int
            // to bigint yields ALTER TABLE "t" ALTER COLUMN "c" TYPE bigint USING "c"::bigint.
            // Types compare regardless of case, defaults exactly.
            string t = "ALTER TABLE " + Quote(table) + " ALTER COLUMN " + Quote(now.Name);
            if (!string.Equals(old.FullType, now.FullType, StringComparison.OrdinalIgnoreCase)) yield return t + " TYPE " + now.FullType + " USING " + Quote(now.Name) + "::" + now.FullType;
            if (old.Nullable != now.Nullable) yield return t + (now.Nullable ? " DROP NOT NULL" : " SET NOT NULL");
            if (old.Default != now.Default) yield return t + (now.Default.Length > 0 ? " SET DEFAULT " + now.Default : " DROP DEFAULT");
        }

        public virtual string DropPrimaryKeySql(string table)
        {
            // null when no constraint row is a PRIMARY KEY, meaning there is nothing to drop.
            // Otherwise the constraint's name comes from its name column.
            var pk = GetTableConstraints(new DbTable { Name = table }).Rows.Cast<DataRow>().FirstOrDefault(r => Str(r, "constraint_type") == "PRIMARY KEY");
            return pk == null ? null : "ALTER TABLE " + Quote(table) + " DROP CONSTRAINT " + Quote(Str(pk, "name"));
        }

        // Runs the statements in one transaction.
        public void ExecuteBatch(IEnumerable<string> statements)
        {
            Run(c => {
                using (var tx = c.BeginTransaction())
                {
                    // Commit runs only after every statement succeeds. A failing one throws, and
                    // disposing the uncommitted transaction rolls all of them back.
                    foreach (string sql in statements)
                        using (var cmd = Command(c, sql, new object[0])) { cmd.Transaction = tx; cmd.ExecuteNonQuery(); }
                    tx.Commit();
                    return 0;
                }
            });
        }
        #endregion

        #region Object managers
        // @p0 is a database name.
        protected virtual string DatabaseSizeSql
        {
            get { return null; }
        }
        // Foreign keys from and to table @p0 (all when NULL): name, tbl_name, columns, ref_table, ref_columns.
        protected virtual string ForeignKeysSql
        {
            get { return null; }
        }
        public bool SupportCreateDatabase
        {
            // Only a provider that can switch databases by connection string offers creating one.
            get { return DatabaseKeyword != null; }
        }
        public virtual void DropDatabase(string name)
        {
            ExecuteCommand("DROP DATABASE " + Quote(name));
        }

        public static string Prop(DbObject o, string col)
        {
            // A null object, missing Properties or a missing column all give "".
            return o == null || o.Properties == null ? "" : Str(o.Properties.Data, col);
        }

        // Bytes, or -1 where the database does not tell.
        public long GetDatabaseSize(string db)
        {
            try
            {
                // -1 covers a missing query, a NULL result and any database error. Other
                // exceptions, such as a failed conversion, still reach the caller.
                if (DatabaseSizeSql == null) return -1;
                object v = ExecuteScalar(DatabaseSizeSql, db);
                return v != null && v != DBNull.Value ? Convert.ToInt64(v) : -1;
            }
            catch (DbException) { return -1; }
        }

        public List<DbObject> GetForeignKeys(string table)
        {
            // A null table lists every foreign key. Each object keeps its row, whose tbl_name and
            // ref_table drive Backup's table order and DropForeignKey.
            return ForeignKeysSql == null ? new List<DbObject>() :
                ExecuteQuery(ForeignKeysSql, table).Rows.Cast<DataRow>().Select(r => new DbObject { Name = Str(r, "name"), Image = Resources.table_relationship,
                    Properties = new DbProperties(r), Catalog = CurrentDatabaseName }).ToList();
        }

        public virtual string GetDefinition(DbObject o)
        {
            var v = o as DbView;
            return v != null ? GetViewDefinition(v) : Prop(o, "definition");
        }
        public virtual string GetDropSql(DbObject o)
        {
            // DROP plus the upper-cased type name, as in DROP TABLE "t"; the name is not
            // schema-qualified here.
            return "DROP " + o.DbObjectType.ToString().ToUpperInvariant() + " " + Quote(o.Name);
        }

        // What the SQL editor opens for a new view, procedure or trigger (on table).
        public virtual string GetTemplate(DbObjectType type, string table)
        {
            if (type == DbObjectType.View) return "CREATE VIEW " + Quote("new_view") + " AS\nSELECT * FROM " + Quote(table ?? "table_name");
            if (type == DbObjectType.Procedure) return "CREATE PROCEDURE " + Quote("new_procedure") + "()\nBEGIN\n  SELECT 1;\nEND";
            // Any type other than view and procedure gets this trigger template, which needs a
            // table name.
            return "CREATE TRIGGER " + Quote(table + "_trigger") + " AFTER INSERT ON " + Quote(table) + "\nFOR EACH ROW\nBEGIN\n  \nEND";
        }

        protected string Cols(IEnumerable<string> cols)
        {
            // Quotes and comma-joins the names: a and b give "a", "b".
            return string.Join(", ", cols.Select(Quote));
        }
        public void CreateIndex(string name, string table, IEnumerable<string> cols, bool unique)
        {
            ExecuteCommand("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Quote(name) + " ON " + Quote(table) + " (" + Cols(cols) + ")");
        }
        public virtual void AddForeignKey(string name, string table, IEnumerable<string> cols, string refTable, IEnumerable<string> refCols)
        {
            ExecuteCommand("ALTER TABLE " + Quote(table) + " ADD CONSTRAINT " + Quote(name) + " FOREIGN KEY (" + Cols(cols) + ") REFERENCES " + Quote(refTable) + " (" + Cols(refCols) + ")");
        }
        public virtual void DropForeignKey(DbObject fk)
        {
            // Drops by constraint name on the table held in the key's tbl_name property.
            ExecuteCommand("ALTER TABLE " + Quote(Prop(fk, "tbl_name")) + " DROP CONSTRAINT " + Quote(fk.Name));
        }
        #endregion

        #region Data
        // A value written into SQL text, for scripts: strings quoted, binary data as X'hex', dates in ISO form.
        public virtual string Literal(object v)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (v == null || v == DBNull.Value) return "NULL";
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            var a = v as byte[];
            if (a != null) return "X'" + BitConverter.ToString(a).Replace("-", "") + "'";
            // The F digits write only a non-zero fraction, so a whole second gets none.
            if (v is DateTime) return "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", inv) + "'";
            // R writes doubles so they read back as the same value, and the invariant culture
            // keeps the dot as decimal separator.
            if (v is double || v is float) return ((IFormattable)v).ToString("R", inv);
            var code = Type.GetTypeCode(v.GetType());
            // TypeCode SByte through Decimal covers the integer types, float, double and decimal,
            // which are written bare. Anything else, char and Guid included, is quoted with inner
            // quotes doubled, so it's becomes 'it''s'.
            return code >= TypeCode.SByte && code <= TypeCode.Decimal ? Convert.ToString(v, inv) : "'" + Convert.ToString(v, inv).Replace("'", "''") + "'";
        }

        // Inserts the rows into table in one transaction; the columns are data's, by name.
        public int InsertRows(string table, DataTable data)
        {
            return Run(c => {
                var cols = data.Columns.Cast<DataColumn>();
                // One INSERT text is built for all rows, with parameters named by column ordinal:
                // columns a and b give VALUES (@p0, @p1), and each row's ItemArray binds in the
                // same order. The row count is returned, not the summed affected counts.
                string sql = "INSERT INTO " + Quote(table) + " (" + Cols(cols.Select(x => x.ColumnName)) + ") VALUES (" + string.Join(", ", cols.Select(x => "@p" + x.Ordinal)) + ")";
                using (var tx = c.BeginTransaction())
                {
                    foreach (DataRow r in data.Rows)
                        using (var cmd = Command(c, sql, r.ItemArray)) { cmd.Transaction = tx; cmd.ExecuteNonQuery(); }
                    tx.Commit();
                    return data.Rows.Count;
                }
            });
        }

        public virtual string GetSelectCmd(string name, DbObject obj)
        {
            // Tables and views go through FullName. Anything else, including the null object
            // LoadData passes, has its name quoted as a single identifier.
            return "SELECT * FROM " + (obj is DbTable || obj is DbView ? FullName(obj) : Quote(name));
        }
        // A column's value as text, for the searches' LIKE.
        public virtual string AsText(string column)
        {
            return "CAST(" + Quote(column) + " AS TEXT)";
        }
        // The backup manager's file of the database, and the database put back from one. Here a script (the SQL export's) that
        // makes the tables missing, empties them and inserts their rows, the tables in the order their foreign keys need.
        public virtual string BackupExtension
        {
            get { return ".sql"; }
        }
        public virtual void Backup(string file)
        {
            LoadTableList(true);
            var fks = GetForeignKeys(null);
            var tables = CurrentDatabase[DbObjectType.Table].OfType<DbTable>().ToList();
            var order = new List<DbTable>();
            // A table is ready when each key it holds points at itself, at a table already placed,
            // or at a table outside the list. With orders referencing customers, customers is
            // placed first.
            Func<DbTable, bool> Ready = t => fks.All(k => Prop(k, "tbl_name") != t.Name || Prop(k, "ref_table") == t.Name || order.Any(o => o.Name == Prop(k, "ref_table")) || tables.All(x => x.Name != Prop(k, "ref_table")));
            while (order.Count < tables.Count)
            {
                var next = tables.Except(order).Where(Ready).ToList();
                // When no table is ready, as with two tables referencing each other, all the rest
                // are placed at once in list order. This also ends the loop.
                order.AddRange(next.Count > 0 ? next : tables.Except(order).ToList());
            }
            var schema = new System.IO.StringWriter();
            Cymevio.Database.Logic.Sql.SqlScript.Write(this, order, true, false, false, schema);
            using (var w = new System.IO.StreamWriter(file))
            {
                // A CREATE TABLE at a line start gains IF NOT EXISTS unless it already has IF, so
                // restoring onto existing tables keeps them.
                w.Write(System.Text.RegularExpressions.Regex.Replace(schema.ToString(), @"^CREATE TABLE (?!IF )", "CREATE TABLE IF NOT EXISTS ", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                // Deletes run in reverse order, tables that hold keys before the tables they
                // reference. The second script then follows in forward order.
                foreach (var t in Enumerable.Reverse(order))
                    w.WriteLine("DELETE FROM " + Quote(t.Name) + ";");
                Cymevio.Database.Logic.Sql.SqlScript.Write(this, order, false, true, false, w);
            }
        }
        public virtual void Restore(string file)
        {
            // The file is split into statements and run by SqlScript. The failures it collects are
            // joined into a single exception after the run.
            var failed = Cymevio.Database.Logic.Sql.SqlScript.Run(this, Cymevio.Database.Logic.Sql.SqlScript.Split(this, System.IO.File.ReadAllText(file)), null);
            if (failed.Count > 0)
                throw new InvalidOperationException(string.Join("\n", failed));
        }

        public DataSelectResult LoadData(string name, int page, int limit)
        {
            return LoadData(name, GetSelectCmd(name, null), page, limit);
        }
        public DataSelectResult LoadData(string name, string sql)
        {
            return Select(new DataSelectResult { Name = name, Sql = sql });
        }
        public DataSelectResult LoadData(string name, string sql, int page, int limit)
        {
            // Page is at least 1, so page 0 reads the first page. A limit of 0 or less turns
            // paging off in Select.
            return Select(new DataSelectResult { Name = name, Sql = sql, Page = Math.Max(page, 1), Limit = limit });
        }
        // Another page of an earlier result, found by its Id.
        public DataSelectResult LoadData(Guid id, int page)
        {
            // The stored result's Page changes in place, and its SQL and limit run again. An
            // unknown Id throws KeyNotFoundException.
            var r = results[id];
            r.Page = Math.Max(page, 1);
            return Select(r);
        }

        // Rows the whole select command returns, for the data views' last page.
        public virtual long CountData(string sql)
        {
            // The trailing semicolon is removed so the command fits the subquery: SELECT * FROM t;
            // becomes SELECT COUNT(*) FROM (SELECT * FROM t) t.
            return Convert.ToInt64(ExecuteScalar("SELECT COUNT(*) FROM (" + sql.Trim().TrimEnd(';') + ") t"));
        }

        protected virtual DataSelectResult Select(DataSelectResult r)
        {
            string sql = r.Sql.Trim().TrimEnd(';');
            // Page 3 with limit 50 asks PageSql for offset 100 and limit 50.
            r.Data = ExecuteQuery(r.Limit > 0 ? PageSql(sql, (r.Page - 1) * r.Limit, r.Limit) : sql);
            // Stored, or stored again, under its Id, replacing the earlier data.
            results[r.Id] = r;
            return r;
        }

        // Writes the edits of a result's DataTable back to its table, by primary key (or by all old values when it has none).
        public virtual int UpdateData(Guid id, DataTable data)
        {
            var result = results[id];
            var changes = data.GetChanges();
            if (changes == null) return 0;
            // Key columns come from the table's column info, keeping only those present in the
            // edited data. With none, every column of the data goes into the WHERE.
            var keys = GetTableColumnInfo(result.Name).Rows.Cast<DataRow>().Where(IsKey).Select(r => Str(r, "name")).Where(changes.Columns.Contains).ToList();
            if (keys.Count == 0) keys = changes.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            // All changed rows go in one transaction. AcceptChanges runs only after the commit, so
            // a failure keeps the edits pending.
            int count = Run(c => {
                using (var tx = c.BeginTransaction())
                {
                    int n = 0;
                    foreach (DataRow row in changes.Rows) n += ApplyRow(c, tx, result.Name, row, keys);
                    tx.Commit();
                    return n;
                }
            });
            data.AcceptChanges();
            return count;
        }

        private int ApplyRow(DbConnection con, DbTransaction tx, string table, DataRow row, List<string> keys)
        {
            var cols = row.Table.Columns.Cast<DataColumn>().ToList();
            var args = new List<object>();
            // P appends a value and returns its placeholder, so numbering follows the order the
            // SQL text is built: SET values first, then WHERE values.
            Func<object, string> P = v => { args.Add(v); return "@p" + (args.Count - 1); };
            // Rows are matched on their original values, with IS NULL where one was NULL, since =
            // NULL never matches.
            Func<string> Where = () => " WHERE " + string.Join(" AND ", keys.Select(k => row[k, DataRowVersion.Original] == DBNull.Value
                ? Quote(k) + " IS NULL" : Quote(k) + " = " + P(row[k, DataRowVersion.Original])));
            string sql;
            if (row.RowState == DataRowState.Added)
            {
                // Inserts leave out NULL columns, so the table's defaults apply to them.
                cols = cols.Where(x => row[x] != DBNull.Value).ToList();
                sql = "INSERT INTO " + Quote(table) + " (" + string.Join(", ", cols.Select(x => Quote(x.ColumnName))) + ") VALUES (" + string.Join(", ", cols.Select(x => P(row[x]))) + ")";
            }
            else if (row.RowState == DataRowState.Deleted)
                sql = "DELETE FROM " + Quote(table) + Where();
            else
                sql = "UPDATE " + Quote(table) + " SET " + string.Join(", ", cols.Select(x => Quote(x.ColumnName) + " = " + P(row[x]))) + Where();
            using (var cmd = Command(con, sql, args.ToArray()))
            {
                cmd.Transaction = tx;
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
