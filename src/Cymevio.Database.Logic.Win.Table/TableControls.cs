/*
 * Edits one table's columns. Load first fetches full column definitions into defs, then runs the
 * base load, and Cells finds each row's definition by name. Adding and altering share the
 * EditColumn dialog, which builds a new ColumnDef and passes the table's whole column list, with
 * that column replaced or appended, to TableManager.AlterTable. Dropping runs ALTER TABLE ... DROP
 * COLUMN directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cymevio.Database.Core.Database.Table;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Win.Table
{
    // Columns of one table (hint: table name): added and altered through the table manager, which rebuilds the table
    // where ALTER TABLE cannot make the change; dropped by ALTER TABLE.
    public class ColumnManagerControl : TableObjectManager
    {
        /// <summary>
        /// Definitions from the last Load, in the provider's order; Cells and EditColumn both look
        /// columns up here.
        /// </summary>
        private List<ColumnDef> defs = new List<ColumnDef>();

        public ColumnManagerControl() : base(DbObjectType.ColumnList, "Name", "Type", "Length", "Nullable", "Key", "Default")
        {
            // Adding needs a bound table; with none the action does nothing.
            AddAction("Add column", () => { if (table != null) EditColumn(null); });
            AddAction("Alter column", EditColumn);
            AddAction("Drop column", o => Drop(o, () => provider.ExecuteCommand("ALTER TABLE " + provider.Quote(table) + " DROP COLUMN " + provider.Quote(o.Name))));
        }

        protected override List<DbObject> Load()
        {
            // defs must be filled before base.Load, because building the rows calls Cells, which
            // reads defs; with no table it is empty.
            defs = table == null ? new List<ColumnDef>() : provider.GetColumnDefs(table);
            return base.Load();
        }

        private ColumnDef Def(DbObject o)
        {
            // First throws when the row's name is not in defs.
            return defs.First(c => c.Name == o.Name);
        }

        protected override string[] Cells(DbObject o)
        {
            var c = Def(o);
            return new[] { c.Name, c.Type, c.Length, c.Nullable ? "YES" : "NO", c.PrimaryKey ? "PK" : "", c.Default };
        }

        private void Alter(List<ColumnDef> columns)
        {
            // The bound table must be in the cached table list, or First throws.
            var t = provider.CurrentDatabase[DbObjectType.Table].OfType<DbTable>().First(x => x.Name == table);
            new TableManager(provider, ims).AlterTable(t, table, columns);
        }

        private void EditColumn(DbObject o)
        {
            var old = o == null ? new ColumnDef() : Def(o);
            using (var d = new ObjectDialog(o == null ? "Add column" : "Alter column"))
            {
                var name = d.AddText("Name", old.Name);
                var type = d.AddText("Type", old.FullType);
                var nullable = d.AddCheck("Nullable", old.Nullable);
                var dflt = d.AddText("Default", old.Default);
                if (d.ShowDialog(this) != DialogResult.OK)
                    return;
                // Splits a type with one parenthesised part, e.g. "varchar(50)" into "varchar" and
                // "50", or "decimal(10,2)" into "decimal" and "10,2"; "integer" fails to match, so
                // it becomes the whole type with an empty length.
                var m = Regex.Match(type.Text.Trim(), @"^([^(]*)\(([^)]*)\)$");
                // OldName is copied from the edited definition, and a new column keeps the null
                // default; PrimaryKey is carried over because the dialog does not edit it.
                var c = new ColumnDef { Name = name.Text, OldName = old.OldName, Type = m.Success ? m.Groups[1].Value.Trim() : type.Text.Trim(), Length = m.Success ? m.Groups[2].Value : "",
                    Nullable = nullable.Checked, Default = dflt.Text, PrimaryKey = old.PrimaryKey };
                // Matching uses reference equality: an altered column replaces its own entry in
                // place, while for an add the fresh ColumnDef is in no list, so nothing is
                // replaced and c is appended at the end.
                Alter(defs.Select(x => x == old ? c : x).Concat(o == null ? new[] { c } : new ColumnDef[0]).ToList());
                Reload();
            }
        }
    }
}
