using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Logic.Win.Index
{
    // Indexes of one MongoDB collection (hint: its name): their keys and options; new ones on chosen fields.
    public class MongoIndexManagerControl : CommonObjectManager
    {
        /// <summary>
        /// Set once by InitEditor; every reload, create and drop uses it.
        /// </summary>
        private string collection;

        public MongoIndexManagerControl() : base("Name", "Keys", "Options")
        {
            AddAction("New index", NewIndex);
            // Drop passes both the collection and the index name, since an index is named within
            // its collection.
            AddAction("Drop", o => Drop(o, () => Mongo.DropIndex(collection, o.Name)));
        }

        private MongoProvider Mongo
        {
            // Casts on every use; a provider that is not a MongoProvider throws
            // InvalidCastException here.
            get { return (MongoProvider)provider; }
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            DbObject hintObject = hint as DbObject;
            // A DbObject hint gives its Name; a null Name, or a hint that is not a DbObject, falls
            // back to the hint as a string, and any other hint leaves null.
            collection = (hintObject == null ? null : hintObject.Name) ?? hint as string;
            toolBar.Items.Add(new ToolStripLabel(collection) { Alignment = ToolStripItemAlignment.Right });
            Try(Reload);
        }

        protected override void Reload()
        {
            FillItems(provider.GetDbObjects(new DbObjectCategory("Indexes", DbObjectType.Index, null), new DbObject { Name = collection }, true));
        }

        protected override string[] Cells(DbObject o)
        {
            var row = o.Properties.Data;
            // The v, key, name and ns fields are skipped because name and key have their own
            // columns; null fields are skipped too, e.g. unique=True with a null sparse gives
            // "unique: True".
            var options = row.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "v" && c.ColumnName != "key" && c.ColumnName != "name" && c.ColumnName != "ns" && row[c] != DBNull.Value);
            return new[] { o.Name, Prop(o, "key"), string.Join(", ", options.Select(c => c.ColumnName + ": " + row[c])) };
        }

        private void NewIndex()
        {
            using (var d = new ObjectDialog("New index on " + collection))
            {
                var name = d.AddText("Name", "");
                var fields = d.Add("Fields", new CheckedListBox { CheckOnClick = true, Height = 100 });
                fields.Items.AddRange(Mongo.GetFields(collection).ToArray<object>());
                var order = d.Add("Order", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
                order.Items.AddRange(new object[] { "Ascending", "Descending" });
                order.SelectedIndex = 0;
                var unique = d.AddCheck("Unique", false);
                if (d.ShowDialog(this) != DialogResult.OK)
                    return;
                // SelectedIndex 1 is "Descending", so true means descending; the one order applies
                // to every checked field.
                Mongo.CreateIndex(collection, ObjectDialog.Checked(fields), order.SelectedIndex == 1, unique.Checked, name.Text);
                Reload();
            }
        }
    }
}
