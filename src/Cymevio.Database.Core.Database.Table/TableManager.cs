using System;
using System.Collections.Generic;
using System.Linq;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.SQLite;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Core.Database.Table
{
    // Table operations run through the provider; failures are reported through ims.
    public class TableManager
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;

        public TableManager(DatabaseProvider provider, IMessageService ims)
        {
            this.provider = provider;
            this.ims = ims;
        }

        private DbObjectCollection<DbObject> Tables
        {
            get { return provider.CurrentDatabase[DbObjectType.Table]; }
        }

        private string Q(string name)
        {
            return provider.Quote(name);
        }

        // The cached list forgets the table without raising OnItemRemoved: the list that dropped it removes its own row.
        public bool DropDbObject(DbTable table)
        {
            if (table == null || !Run("DROP TABLE " + Q(table.Name)))
                return false;
            ((List<DbObject>)Tables).Remove(table);
            return true;
        }

        public void DeleteData(DbTable table)
        {
            Run("DELETE FROM " + Q(table.Name));
        }

        // Returns the new table, added to the database's table list (which tells the open lists), or null.
        public DbTable CreateTable(string name, List<ColumnDef> columns)
        {
            return Run(CreateSql(name, columns)) ? Added(name) : null;
        }

        public bool CopyTable(DbTable table, string newName, bool withData)
        {
            var cols = provider.GetColumnDefs(table.Name);
            string names = string.Join(", ", cols.Select(c => Q(c.Name)));
            var sql = new List<string> { CreateSql(newName, cols) };
            if (withData)
                sql.Add("INSERT INTO " + Q(newName) + " (" + names + ") SELECT " + names + " FROM " + Q(table.Name));
            if (!Run(sql.ToArray()))
                return false;
            Added(newName);
            return true;
        }

        // Columns keep their database name in OldName; a column without one is new, a database column missing is dropped.
        // Where the provider cannot alter columns (SQLite), the provider rebuilds the table under its old column names with its
        // rows copied over, the foreign keys on kept columns and its indexes and triggers made again; then columns and table are renamed.
        public bool AlterTable(DbTable table, string newName, List<ColumnDef> columns)
        {
            var old = provider.GetColumnDefs(table.Name);
            var kept = columns.Where(c => c.OldName != null).ToList();
            var added = columns.Where(c => c.OldName == null).ToList();
            var dropped = old.Where(o => !kept.Any(c => c.OldName == o.Name)).ToList();
            var changed = kept.Where(c => !c.SameAs(old.First(o => o.Name == c.OldName))).ToList();
            bool keyChanged = !old.Where(o => o.PrimaryKey).Select(o => o.Name).SequenceEqual(kept.Where(c => c.PrimaryKey).Select(c => c.OldName)) || added.Any(c => c.PrimaryKey);
            string alter = "ALTER TABLE " + Q(table.Name) + " ";
            var renames = kept.Where(c => c.Name != c.OldName).Select(c => alter + "RENAME COLUMN " + Q(c.OldName) + " TO " + Q(c.Name)).ToList();
            string rename = newName != table.Name ? alter + "RENAME TO " + Q(newName) : null;
            var sql = new List<string>();
            if (!provider.SupportAlterColumn && (dropped.Count > 0 || changed.Count > 0 || keyChanged || added.Any(c => !c.Nullable && c.Default.Length == 0)))
            {
                string from = string.Join(", ", kept.Select(c => Q(c.OldName)));
                // Each foreign key whose columns the table keeps is made again; the renames below carry it to their new names.
                var fks = new List<string>();
                foreach (DbObject k in provider.GetForeignKeys(table.Name))
                {
                    string cols = DatabaseProvider.Prop(k, "columns"), refCols = DatabaseProvider.Prop(k, "ref_columns");
                    if (DatabaseProvider.Prop(k, "tbl_name") == table.Name && cols.Split(',').All(f => kept.Any(c => c.OldName == f)))
                        fks.Add("FOREIGN KEY (" + Cols(cols) + ") REFERENCES " + Q(DatabaseProvider.Prop(k, "ref_table")) + (refCols.Length > 0 ? " (" + Cols(refCols) + ")" : "")
                            + " ON UPDATE " + DatabaseProvider.Prop(k, "on_update") + " ON DELETE " + DatabaseProvider.Prop(k, "on_delete"));
                }
                try
                {
                    ((SQLiteProvider)provider).Rebuild(table.Name, CreateSql(table.Name + "_rebuild", columns.Select(c => c.OldName == null ? c : c.As(c.OldName)).ToList(), fks.ToArray()), from);
                }
                catch (Exception ex)
                {
                    ims.ShowErrorDialog(ex);
                    return false;
                }
                sql = renames;
            }
            else
            {
                if (keyChanged && old.Any(o => o.PrimaryKey))
                    sql.Add(provider.DropPrimaryKeySql(table.Name));
                sql.AddRange(dropped.Select(o => alter + "DROP COLUMN " + Q(o.Name)));
                sql.AddRange(renames);
                foreach (var c in changed)
                    sql.AddRange(provider.AlterColumnSql(table.Name, old.First(o => o.Name == c.OldName), c));
                sql.AddRange(added.Select(c => alter + "ADD COLUMN " + c.Sql(provider)));
                if (keyChanged && columns.Any(c => c.PrimaryKey))
                    sql.Add(alter + "ADD PRIMARY KEY (" + string.Join(", ", columns.Where(c => c.PrimaryKey).Select(c => Q(c.Name))) + ")");
            }
            sql.Add(rename);
            if (!Run(sql.Where(x => x != null).ToArray()))
                return false;
            table.Name = newName;
            table.Definition = "";
            provider.LoadTableList(true);
            provider.LoadDbTable(table, true);
            return true;
        }

        // constraints: table constraints put after the columns and the primary key.
        private string CreateSql(string name, List<ColumnDef> columns, params string[] constraints)
        {
            var parts = columns.Select(c => c.Sql(provider)).ToList();
            var keys = columns.Where(c => c.PrimaryKey).Select(c => Q(c.Name)).ToList();
            if (keys.Count > 0)
                parts.Add("PRIMARY KEY (" + string.Join(", ", keys) + ")");
            parts.AddRange(constraints);
            return "CREATE TABLE " + Q(name) + " (\n  " + string.Join(",\n  ", parts) + "\n)";
        }

        // A comma-separated list of column names, each quoted.
        private string Cols(string names)
        {
            return string.Join(", ", names.Split(',').Select(Q));
        }

        // Reloads the list (keeping its objects) and announces the new table through OnItemAdded.
        private DbTable Added(string name)
        {
            provider.LoadTableList(true);
            var t = Tables.OfType<DbTable>().FirstOrDefault(x => x.Name == name) ?? provider.NewDbTable(name, "");
            ((List<DbObject>)Tables).Remove(t);
            Tables.Add(t);
            return t;
        }

        private bool Run(params string[] sql)
        {
            try
            {
                provider.ExecuteBatch(sql);
                return true;
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
                return false;
            }
        }
    }
}
