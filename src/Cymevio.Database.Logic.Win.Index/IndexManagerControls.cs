/*
 * Lists indexes through TableObjectManager, set up for index objects with four display columns.
 * Cells turns each index's catalog properties into row text, taking the column list from the
 * definition text when the catalog gives none. "New index" opens a dialog of name, table, columns
 * and uniqueness, asks the provider to create the index, then reloads. "Drop" hands the object to
 * DropObject.
 */
using System;
using System.Windows.Forms;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Win.Index
{
    // Indexes of one table (hint: table name), or of the database: their columns and uniqueness.
    public class IndexManagerControl : TableObjectManager
    {
        public IndexManagerControl() : base(DbObjectType.Index, "Name", "Table", "Columns", "Unique")
        {
            AddAction("New index", NewIndex);
            AddAction("Drop", o => DropObject(o, false));
        }

        // From the catalog's columns where it has them, else from the CREATE INDEX text.
        protected override string[] Cells(DbObject o)
        {
            string def = Prop(o, "definition"), cols = Prop(o, "columns"), nonUnique = Prop(o, "non_unique");
            // Finds the parenthesised column list after " ON ": e.g. "CREATE UNIQUE INDEX ix ON t
            // (a, b)" gives the '(' after ON and the last ')', so cols becomes "a, b".
            int on = def.IndexOf(" ON ", StringComparison.OrdinalIgnoreCase), a = on < 0 ? -1 : def.IndexOf('(', on), b = def.LastIndexOf(')');
            // Used only when the catalog has no columns and both parentheses were found in order;
            // otherwise cols stays as it was.
            if (cols.Length == 0 && a >= 0 && b > a)
                cols = def.Substring(a + 1, b - a - 1);
            // A non_unique value of "0" means unique and any other value means not; when the value
            // is empty, a "CREATE UNIQUE" prefix of the definition decides.
            bool unique = nonUnique.Length > 0 ? nonUnique == "0" : def.StartsWith("CREATE UNIQUE", StringComparison.OrdinalIgnoreCase);
            return new[] { o.Name, Prop(o, "tbl_name"), cols, unique ? "Yes" : "No" };
        }

        private void NewIndex()
        {
            using (var d = new ObjectDialog("New index"))
            {
                var name = d.AddText("Name", "");
                ComboBox tables;
                var cols = d.AddColumns("Table", "Columns", provider, FirstTable, out tables);
                // The table picker is locked when the manager is bound to one table.
                tables.Enabled = table == null;
                var unique = d.AddCheck("Unique", false);
                if (d.ShowDialog(this) != DialogResult.OK)
                    return;
                provider.CreateIndex(name.Text, (string)tables.SelectedItem, ObjectDialog.Checked(cols), unique.Checked);
                Reload();
            }
        }
    }
}
