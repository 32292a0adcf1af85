/*
 * Reads a data file into a DataSet and imports each of its tables into a newly named SQLite memory
 * database, which the inherited provider then serves with editing, new, drop, copy, relation and
 * maintenance support switched off. Calling Connect again replaces the earlier memory database,
 * and Dispose releases the base provider before the held connection.
 */
using System;
using System.Data;
using System.IO;
using Cymevio.Common.IO;
using Cymevio.Database.Logic.Sql;
using Cymevio.Database.Provider.SQLite;
using Microsoft.Data.Sqlite;

namespace Cymevio.Database.Provider.DataFiles
{
    // A CSV, Excel or XML/XSD file opened read-only as a database: its tables are loaded into an in-memory SQLite
    // database (kept alive by one open connection) that the SQLite provider then shows and queries.
    public class FileProvider : SQLiteProvider
    {
        private SqliteConnection memory;
        private string file = "";

        public FileProvider(ProviderType type) { ProviderType = type; }

        public override bool SupportDataEdit
        {
            get { return false; }
        }
        public override bool SupportNewTable
        {
            get { return false; }
        }
        public override bool SupportDropTable
        {
            get { return false; }
        }
        public override bool SupportEditTable
        {
            get { return false; }
        }
        public override bool SupportsCopyTable
        {
            get { return false; }
        }
        public override bool SupportRelations
        {
            get { return false; }
        }
        public override bool SupportMaintenance
        {
            get { return false; }
        }
        public override string GetHostInformation()
        {
            return Path.GetFileName(file);
        }

        // connectionString names the file as its Data Source.
        public override void Connect(string connectionString, bool open)
        {
            file = new SqliteConnectionStringBuilder(connectionString).DataSource;
            DataSet ds = DataFile.Read(file);
            if (memory != null) memory.Dispose();
            // A new random name on each Connect keeps files apart, and the shared cache lets the
            // base provider's own connection reach the same memory database.
            string mem = new SqliteConnectionStringBuilder { DataSource = "file" + Guid.NewGuid().ToString("N"), Mode = SqliteOpenMode.Memory, Cache = SqliteCacheMode.Shared }.ToString();
            memory = new SqliteConnection(mem);
            // This connection is opened first and held open, because a shared memory database is
            // deleted when its last connection closes.
            memory.Open();
            base.Connect(mem, open);
            // The tables are imported through this provider, so the import can only run after
            // base.Connect has connected it.
            foreach (DataTable t in ds.Tables) SqlScript.Import(this, t.TableName, t);
            ServerInfo = file;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (memory != null) memory.Dispose();
            memory = null;
        }
    }
}
