/*
 * Turns a provider kind or a database file path into a provider object. A path is first matched by
 * extension against a case-insensitive table. A matched file goes to a FileProvider or through the
 * kind-based switch. An unmatched file is checked for the SQLite header before an exception is
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cymevio.Common.IO;
using Cymevio.Database.Provider.DataFiles;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Database.Provider.MySql;
using Cymevio.Database.Provider.Postgre;
using Cymevio.Database.Provider.SQLite;
using Microsoft.Data.Sqlite;

namespace Cymevio.Database.Provider
{
    public static class ProviderFactory
    {
        /// <summary>
        /// Keys keep the leading dot so they match Path.GetExtension output, and the comparer makes
        /// ".DB" equal ".db".
        /// </summary>
        private static readonly Dictionary<string, ProviderType> fileTypes = new Dictionary<string, ProviderType>(StringComparer.OrdinalIgnoreCase) {
            [".db"] = ProviderType.SqlitePCL, [".db3"] = ProviderType.SqlitePCL, [".sqlite"] = ProviderType.SqlitePCL,
            [".sqlite3"] = ProviderType.SqlitePCL, [".s3db"] = ProviderType.SqlitePCL, [".sl3"] = ProviderType.SqlitePCL,
            [".accdb"] = ProviderType.Access, [".accde"] = ProviderType.Access, [".mdb"] = ProviderType.Access, [".mde"] = ProviderType.Access,
            [".properties"] = ProviderType.EffiProz, [".dbc"] = ProviderType.Dbf, [".dbf"] = ProviderType.Dbf, [".dbase"] = ProviderType.Dbase,
            [".csv"] = ProviderType.OleDb, [".shp"] = ProviderType.ESRISHAPE, [".xml"] = ProviderType.XmlDb, [".xsd"] = ProviderType.XmlDb,
            [".xlsx"] = ProviderType.Excel2007, [".xls"] = ProviderType.Excel2007, [".xlsb"] = ProviderType.Excel2007, [".xlsm"] = ProviderType.Excel2007,
        };

        public static DatabaseProvider CreateProvider(ProviderType type)
        {
            // MySqlMono, MySql and MariaDb all share MySqlProvider, and both Postgre kinds share
            // PostgreProvider; every other kind throws, including Access, Excel2007 and the other
            // file kinds.
            switch (type)
            {
                case ProviderType.SqlitePCL: return new SQLiteProvider();
                case ProviderType.MySqlMono: case ProviderType.MySql: case ProviderType.MariaDb: return new MySqlProvider();
                case ProviderType.PostgreNpg: case ProviderType.PostgreLive: return new PostgreProvider();
                case ProviderType.MongoDb: return new MongoProvider();
                default: throw new NotSupportedException("There is no " + type + " provider in this version of Database Manager. Connections can be made to SQLite, MySQL, MariaDB and PostgreSQL databases.");
            }
        }

        // Picks the provider by the file's extension; a file of unknown extension is opened as SQLite when its header says so.
        public static DatabaseProvider CreateProvider(string databaseFile)
        {
            // A null or empty path yields a SQLite provider with no file checked.
            if (string.IsNullOrEmpty(databaseFile)) return CreateProvider(ProviderType.SqlitePCL);
            ProviderType type;
            // For example, "Sales.XLSX" maps to Excel2007; if DataFile.CanRead is false, the
            // switch throws because Excel2007 has no case.
            if (fileTypes.TryGetValue(Path.GetExtension(databaseFile), out type)) return DataFile.CanRead(databaseFile) ? new FileProvider(type) : CreateProvider(type);
            if (IsSQLiteFile(databaseFile)) return CreateProvider(ProviderType.SqlitePCL);
            throw new NotSupportedException("No provider opens the file '" + Path.GetFileName(databaseFile) + "'.");
        }

        public static string GetConnectionString(string filePath)
        {
            return new SqliteConnectionStringBuilder { DataSource = filePath }.ToString();
        }

        private static bool IsSQLiteFile(string path)
        {
            // A missing file gives false rather than letting File.OpenRead throw, so the caller
            // raises its own NotSupportedException; files under 16 bytes also give false.
            if (!File.Exists(path)) return false;
            var head = new byte[16];
            using (var fs = File.OpenRead(path))
                return fs.Read(head, 0, 16) == 16 && Encoding.ASCII.GetString(head) == "SQLite format 3\0";
        }
    }
}
