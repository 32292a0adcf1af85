using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using Cymevio.Database.Main;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Provider
{
    // Does the ADO.NET work for every provider; a subclass gives its connection and the SQL where its database differs.
    // The catalog queries return columns by name: "name" always, plus "schema", "rows", "size", "definition", "type", "pk" where they apply.
    // Parameters are written @p0, @p1 ...; for triggers and indexes @p0 is the table, or NULL for all of the database.
    public abstract class DatabaseProvider : IDisposable
    {
        protected DbConnection connection;
        protected string connectionString;
        private DatabaseData currentDatabase;
        private readonly Dictionary<Guid, DataSelectResult> results = new Dictionary<Guid, DataSelectResult>();

        public ProviderType ProviderType { get; set; }
        public int NumberOfTablesToLoad { get; set; }
        public ConnectionData ConnectionData { get; set; }
        public string ServerInfo { get; protected set; } = "";
        public List<DbObject> Databases { get; } = new List<DbObject>();
        public DatabaseData CurrentDatabase => currentDatabase ??= new DatabaseData(connection?.Database ?? "");
        public string CurrentDatabaseName => CurrentDatabase.Name;

        public virtual bool SupportDataEdit => true;
        public virtual bool SupportPaging => true;
        public virtual bool SupportUser => UsersSql != null;
        public virtual bool SupportMaintenance => false;
        public virtual bool SupportProcedure => ProceduresSql != null;
        public virtual bool SupportView => ViewsSql != null;
        public virtual bool SupportsLINQToEF => false;
        public virtual bool SupportsBackup => false;
        public virtual bool SupportsCopyTable => true;
        public virtual bool SupportNewTable => true;
        public virtual bool SupportRelations => true;
        public virtual bool SupportDropTable => true;
        public virtual bool SupportEditTable => true;
        public virtual bool SupportIndexes => IndexesSql != null;
        public virtual bool SupportTriggers => TriggersSql != null;

        protected abstract DbConnection CreateConnection(string connectionString);
        protected virtual string DatabaseKeyword => "Database";
        protected virtual string DatabasesSql => null;
        protected virtual string TablesSql => null;
        protected virtual string ViewsSql => null;
        protected virtual string ProceduresSql => null;
        protected virtual string TriggersSql => null;
        protected virtual string IndexesSql => null;
        protected virtual string ColumnsSql => null;
        protected virtual string ConstraintsSql => null;
        protected virtual string UsersSql => null;
        protected virtual string TableSizeSql => null;
        public virtual string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
        protected virtual string FullName(DbObject obj) => Quote(obj.Name);
        protected virtual string PageSql(string sql, int offset, int limit) => sql + " LIMIT " + limit + " OFFSET " + offset;

        #region Connection
        protected DbConnection Conn => connection ?? throw new InvalidOperationException("There is no open connection.");

        public virtual void Connect(string connectionString, bool open)
        {
            connection?.Dispose();
            this.connectionString = connectionString;
            connection = CreateConnection(connectionString);
            if (!open) return;
            connection.Open();
            ServerInfo = connection.DataSource + " " + connection.ServerVersion;
        }

        // SSH tunnels are not available; the caller goes on with a direct connection.
        public virtual bool SSHConnect(string sshConnectionString, string hostName) => false;
        public void ForceOpenConnection() { if (Conn.State != ConnectionState.Open) Conn.Open(); }
        public void ForceCloseConnection() => connection?.Close();
        public void Disconnect() => connection?.Close();
        public virtual void Dispose()
        {
            connection?.Dispose();
            connection = null;
            results.Clear();
        }
        public virtual string GetHostInformation() => connection?.DataSource ?? "";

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
            for (int i = 0; i < args.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        public int ExecuteCommand(string sql, params object[] args) => Run(c => { using (var cmd = Command(c, sql, args)) return cmd.ExecuteNonQuery(); });
        public object ExecuteScalar(string sql, params object[] args) => Run(c => { using (var cmd = Command(c, sql, args)) return cmd.ExecuteScalar(); });
        public DataTable ExecuteQuery(string sql, params object[] args) =>
            Run(c => { using (var cmd = Command(c, sql, args)) using (var r = cmd.ExecuteReader()) return Read(r); });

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
                var types = rows.Select(v => v[i]).Where(x => x != DBNull.Value).Select(x => x.GetType()).Distinct().Take(2).ToList();
                string name = r.GetName(i), col = name;
                for (int n = 1; dt.Columns.Contains(col); n++) col = name + n;
                dt.Columns.Add(col, types.Count == 1 ? types[0] : types.Count > 1 ? typeof(object) : declared[i] ?? typeof(object));
            }
            dt.BeginLoadData();
            foreach (var v in rows) dt.Rows.Add(v);
            dt.EndLoadData();
            dt.AcceptChanges();
            return dt;
        }

        protected static string Str(DataRow r, string col) => r.Table.Columns.Contains(col) ? Convert.ToString(r[col]) : "";
        protected static bool IsKey(DataRow r)
        {
            object v = r.Table.Columns.Contains("pk") ? r["pk"] : DBNull.Value;
            return v is bool b ? b : v != DBNull.Value && Convert.ToInt64(v) > 0;
        }
        #endregion

        #region Databases
        public void LoadDatabaseList(bool refresh)
        {
            if (Databases.Count > 0 && !refresh) return;
            var names = DatabasesSql == null ? new List<string> { Conn.Database }
                : ExecuteQuery(DatabasesSql).Rows.Cast<DataRow>().Select(r => Str(r, "name")).ToList();
            var old = Databases.OfType<DatabaseData>().ToList();
            Databases.Clear();
            foreach (var n in names) Databases.Add(old.FirstOrDefault(d => d.Name == n) ?? new DatabaseData(n));
            // Chosen as the server tree chooses: the saved default database, else the connection's, else the first.
            if (currentDatabase == null || !Databases.Contains(currentDatabase))
            {
                var pick = FindDatabase(ConnectionData?.DefaultDatabase) ?? FindDatabase(Conn.Database) ?? Databases.FirstOrDefault() as DatabaseData;
                if (pick != null) ChangeDatabase(pick.Name);
            }
        }

        public void RefreshDatabaseList() => LoadDatabaseList(true);

        private DatabaseData FindDatabase(string name) =>
            Databases.OfType<DatabaseData>().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public virtual void ChangeDatabase(string dbName)
        {
            currentDatabase = FindDatabase(dbName) ?? new DatabaseData(dbName);
            if (DatabaseKeyword == null || connection == null || connection.Database == dbName) return;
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
        public List<DbObject> GetDbObjects(DbObject item, DbObject parent) => GetDbObjects(item, parent, false);

        // Children of a folder node; parent is the table for the folders under a table. Other nodes have none.
        public virtual List<DbObject> GetDbObjects(DbObject item, DbObject parent, bool refresh)
        {
            if (!(item is DbObjectCategory)) return new List<DbObject>();
            string table = (parent as DbTable)?.Name;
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

        public void LoadTableList(bool refresh)
        {
            var list = CurrentDatabase[DbObjectType.Table];
            if (TablesSql == null || (list.Count > 0 && !refresh)) return;
            Run(c => {
                var tables = new List<DbObject>();
                foreach (DataRow r in ExecuteQuery(TablesSql).Rows)
                {
                    var t = new DbTable { Name = Str(r, "name"), Schema = Str(r, "schema"), Definition = Str(r, "definition"), Catalog = CurrentDatabaseName,
                        Image = Resources.table16, Properties = new DbProperties(r), ParentData = CurrentDatabase };
                    if (long.TryParse(Str(r, "rows"), out long rows)) t.CountAsNumber = rows;
                    else if (NumberOfTablesToLoad <= 0 || tables.Count < NumberOfTablesToLoad) t.CountAsNumber = CountRows(t);
                    if (long.TryParse(Str(r, "size"), out long size)) t.Size = size;
                    t.SubItems.Add(new DbObjectCategory("Columns", DbObjectType.ColumnList, Resources.columns_16));
                    if (SupportIndexes) t.SubItems.Add(new DbObjectCategory("Indexes", DbObjectType.Index, Resources.indexes16));
                    if (SupportTriggers) t.SubItems.Add(new DbObjectCategory("Triggers", DbObjectType.Trigger, Resources.trigger16));
                    tables.Add(t);
                }
                list.Clear();
                list.AddRange(tables);
                return 0;
            });
        }

        public void LoadViewList(bool refresh) => LoadList(DbObjectType.View, refresh, ViewsSql, Resources.view16, null);
        public List<DbObject> GetProcedureList(bool refresh) => LoadList(DbObjectType.Procedure, refresh, ProceduresSql, Resources.procedure16, null);

        // Lists of the whole database are cached on it; lists of one table are not.
        private List<DbObject> LoadList(DbObjectType type, bool refresh, string sql, Image img, string table)
        {
            var list = table == null ? CurrentDatabase[type] : new DbObjectCollection<DbObject>();
            if (sql == null || (table == null && list.Count > 0 && !refresh)) return list;
            var items = ExecuteQuery(sql, table).Rows.Cast<DataRow>().Select(r => {
                DbObject o = type == DbObjectType.View ? new DbView { Definition = Str(r, "definition") } : new DbObject();
                o.Name = Str(r, "name"); o.DbObjectType = type; o.Image = img; o.Catalog = CurrentDatabaseName;
                o.Properties = new DbProperties(r); o.ParentData = CurrentDatabase;
                return o;
            }).ToList();
            list.Clear();
            list.AddRange(items);
            return list;
        }

        private List<DbObject> GetColumns(string table) =>
            GetTableColumnInfo(table).Rows.Cast<DataRow>().Select(r => new DbObject {
                Name = Str(r, "name"), DisplayText = Str(r, "name") + " (" + Str(r, "type") + ")", DbObjectType = DbObjectType.ColumnList,
                Image = IsKey(r) ? Resources.key_yellow : Resources.Column_16, Properties = new DbProperties(r), Catalog = CurrentDatabaseName
            }).ToList<DbObject>();

        public DataTable GetTableColumnInfo(string table) => ColumnsSql == null ? new DataTable() : ExecuteQuery(ColumnsSql, table);
        public DataTable GetTableConstraints(DbTable table) => ConstraintsSql == null ? new DataTable() : ExecuteQuery(ConstraintsSql, table.Name);

        // The catalog's text when there is one, else CREATE TABLE made from the column list.
        public virtual string GetTableDefinition(DbTable table)
        {
            if (!string.IsNullOrEmpty(table.Definition)) return table.Definition;
            var cols = GetTableColumnInfo(table.Name).Rows.Cast<DataRow>().ToList();
            var parts = cols.Select(r => Quote(Str(r, "name")) + " " + Str(r, "type")).ToList();
            var keys = cols.Where(IsKey).Select(r => Quote(Str(r, "name"))).ToList();
            if (keys.Count > 0) parts.Add("PRIMARY KEY (" + string.Join(", ", keys) + ")");
            return "CREATE TABLE " + FullName(table) + " (\n  " + string.Join(",\n  ", parts) + "\n)";
        }

        // Fills what the table editors need: its columns and definition.
        public void LoadDbTable(DbTable table, bool refresh)
        {
            if (table.Columns != null && !refresh) return;
            table.Columns = GetTableColumnInfo(table.Name);
            if (refresh || table.Definition.Length == 0) table.Definition = GetTableDefinition(table);
        }

        public void UpdateTableInfo(DbTable table)
        {
            table.CountAsNumber = CountRows(table);
            if (TableSizeSql != null)
                try { table.Size = Convert.ToInt64(ExecuteScalar(TableSizeSql, table.Name)); } catch (Exception) { }
        }

        protected long CountRows(DbTable table) => Convert.ToInt64(ExecuteScalar("SELECT COUNT(*) FROM " + FullName(table)));

        public string GetViewDefinition(DbView view)
        {
            if (view.Definition.Length == 0) LoadViewList(true);
            var found = CurrentDatabase[DbObjectType.View].OfType<DbView>().FirstOrDefault(v => v.Name == view.Name);
            return found != null && found.Definition.Length > 0 ? found.Definition : view.Definition;
        }

        public virtual string GetProcedureCallSnytax(string procName) => "CALL " + Quote(procName) + "()";
        #endregion

        #region Data
        public virtual string GetSelectCmd(string name, DbObject obj) => "SELECT * FROM " + (obj is DbTable || obj is DbView ? FullName(obj) : Quote(name));

        public DataSelectResult LoadData(string name, int page, int limit) => LoadData(name, GetSelectCmd(name, null), page, limit);
        public DataSelectResult LoadData(string name, string sql) => Select(new DataSelectResult { Name = name, Sql = sql });
        public DataSelectResult LoadData(string name, string sql, int page, int limit) => Select(new DataSelectResult { Name = name, Sql = sql, Page = Math.Max(page, 1), Limit = limit });
        // Another page of an earlier result, found by its Id.
        public DataSelectResult LoadData(Guid id, int page)
        {
            var r = results[id];
            r.Page = Math.Max(page, 1);
            return Select(r);
        }

        protected virtual DataSelectResult Select(DataSelectResult r)
        {
            string sql = r.Sql.Trim().TrimEnd(';');
            r.Data = ExecuteQuery(r.Limit > 0 ? PageSql(sql, (r.Page - 1) * r.Limit, r.Limit) : sql);
            results[r.Id] = r;
            return r;
        }

        // Writes the edits of a result's DataTable back to its table, by primary key (or by all old values when it has none).
        public int UpdateData(Guid id, DataTable data)
        {
            var result = results[id];
            var changes = data.GetChanges();
            if (changes == null) return 0;
            var keys = GetTableColumnInfo(result.Name).Rows.Cast<DataRow>().Where(IsKey).Select(r => Str(r, "name")).Where(changes.Columns.Contains).ToList();
            if (keys.Count == 0) keys = changes.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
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
            string P(object v) { args.Add(v); return "@p" + (args.Count - 1); }
            string Where() => " WHERE " + string.Join(" AND ", keys.Select(k => row[k, DataRowVersion.Original] == DBNull.Value
                ? Quote(k) + " IS NULL" : Quote(k) + " = " + P(row[k, DataRowVersion.Original])));
            string sql;
            if (row.RowState == DataRowState.Added)
            {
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
