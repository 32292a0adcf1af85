/*
 * Lists foreign keys in the table-object grid. Load replaces the base loading with the provider's
 * foreign-key query for the bound table, and Cells reads five catalog properties for each row.
 * "New relation" picks a source table and columns and a referenced table and columns in one
 * dialog, calls AddForeignKey and reloads. "Drop" hands the whole object to DropForeignKey.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Win.Relation
{
    // Foreign keys from and to one table (hint: the DbTable), or all of the database's when there is none.
    public class RelationManagerControl : TableObjectManager
    {
        public RelationManagerControl() : base(DbObjectType.Table, "Name", "Table", "Columns", "Referenced table", "Referenced columns")
        {
            AddAction("New relation", NewRelation);
            AddAction("Drop", o => Drop(o, () => provider.DropForeignKey(o)));
        }

        protected override List<DbObject> Load()
        {
            // A null table is passed through unchanged to the provider.
            return provider.GetForeignKeys(table);
        }

        protected override string[] Cells(DbObject o)
        {
            return new[] { o.Name, Prop(o, "tbl_name"), Prop(o, "columns"), Prop(o, "ref_table"), Prop(o, "ref_columns") };
        }

        private void NewRelation()
        {
            using (var d = new ObjectDialog("New relation"))
            {
                var name = d.AddText("Name", "");
                ComboBox from;
                var cols = d.AddColumns("Table", "Columns", provider, FirstTable, out from);
                ComboBox to;
                // Both pickers start at FirstTable, and the referenced table is chosen on its own,
                // so a table can reference itself.
                var refCols = d.AddColumns("Referenced table", "Referenced columns", provider, FirstTable, out to);
                if (d.ShowDialog(this) != DialogResult.OK)
                    return;
                // The table names come from the combo boxes' selected items, and the columns are
                // the ones checked under each.
                provider.AddForeignKey(name.Text, (string)from.SelectedItem, ObjectDialog.Checked(cols), (string)to.SelectedItem, ObjectDialog.Checked(refCols));
                Reload();
            }
        }
    }
}
