/*
 * GetReport(ProviderType, DbObjectType) returns a key-value ReportData for the reportable types,
 * and its GetReportDataSet builds the report's DataSet. That method finds the named object on the
 * provider and adds its properties row. It then adds a table's column info, the current database's
 * table list or a collection's documents, depending on the object type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Report
{
    // Reports exist for single database objects; they show the object's properties and, for tables, its columns, for collections, their documents.
    public static class ReportFactory
    {
        private static readonly DbObjectType[] reportable = { DbObjectType.Database, DbObjectType.Table, DbObjectType.View, DbObjectType.Collection, DbObjectType.Procedure };

        public static ReportData GetReport(ProviderType providerType, DbObjectType objectType)
        {
            if (!reportable.Contains(objectType))
                return null;
            return new ReportData { ObjectType = objectType, ReportName = objectType + " Report", IsKeyValueReport = true };
        }

        // Stored report layouts live in the Reports folder beside the program.
        public static byte[] GetReport(string reportFileName)
        {
            // The whole file is read; ReadAllBytes throws when the file does not exist.
            return File.ReadAllBytes(Path.Combine(Application.StartupPath, "Reports", reportFileName));
        }
    }

    public class ReportData
    {
        public string ReportFileName { get; set; } = string.Empty;
        public string ReportName { get; set; } = string.Empty;
        public bool IsKeyValueReport { get; set; }
        public DbObjectType ObjectType { get; set; }

        // hint is the object's name.
        public DataSet GetReportDataSet(DatabaseProvider provider, object hint)
        {
            string name = Convert.ToString(hint);
            IEnumerable<DbObject> objects;
            if (ObjectType == DbObjectType.Database)
                objects = provider.Databases;
            else
            {
                var database = provider.CurrentDatabase;
                // Other types come from the current database's list for that type; with no current
                // database nothing is found.
                objects = database == null ? null : database[ObjectType];
            }
            // Names must match exactly, case included, and the first match is used.
            DbObject obj = objects == null ? null : objects.FirstOrDefault(o => o.Name == name);
            var ds = new DataSet(name);
            DataRow row = obj == null || obj.Properties == null ? null : obj.Properties.Data;
            if (row != null)
            {
                // Clone copies only the schema, so ImportRow adds just this object's row, to a
                // table named for example "Table orders".
                DataTable props = row.Table.Clone();
                props.TableName = ObjectType + " " + name;
                props.ImportRow(row);
                ds.Tables.Add(props);
            }
            if (ObjectType == DbObjectType.Table)
            {
                DataTable cols = provider.GetTableColumnInfo(name);
                // A DataTable can belong to only one DataSet, so a table the provider already
                // keeps in one is copied before it is added.
                if (cols.DataSet != null)
                    cols = cols.Copy();
                cols.TableName = "Columns";
                ds.Tables.Add(cols);
            }
            // A database's report lists its tables when it is the current one.
            if (ObjectType == DbObjectType.Database && name == provider.CurrentDatabaseName)
            {
                provider.LoadTableList(false);
                // After the list is reloaded, the whole DataTable that holds the first table's
                // properties row is copied and added as "Tables".
                DbObject first = provider.CurrentDatabase[DbObjectType.Table].FirstOrDefault();
                DataTable tables = first == null || first.Properties == null ? null : first.Properties.Data.Table.Copy();
                if (tables != null)
                {
                    tables.TableName = "Tables";
                    ds.Tables.Add(tables);
                }
            }
            if (ObjectType == DbObjectType.Collection)
            {
                // The provider's select command for the collection is run, and its result is added
                // as "Documents".
                DataTable docs = provider.ExecuteQuery(provider.GetSelectCmd(name, obj));
                docs.TableName = "Documents";
                ds.Tables.Add(docs);
            }
            // With no table at all, an error is raised instead of returning an empty report.
            if (ds.Tables.Count == 0)
                throw new InvalidOperationException("No report data found for " + ObjectType + " '" + name + "'.");
            return ds;
        }
    }
}
