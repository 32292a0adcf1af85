using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Dialogs
{
    // Asks for what a new database object needs; each object manager adds the fields it reads after OK.
    public class ObjectDialog : BaseDialog
    {
        public ObjectDialog(string title) : base(title) { }

        public TextBox AddText(string label, string value)
        {
            return Edit(label, value);
        }

        public CheckBox AddCheck(string label, bool value)
        {
            return Field(label, new CheckBox { Checked = value });
        }

        public T Add<T>(string label, T control) where T : Control
        {
            return Field(label, control);
        }

        // A choice of the database's tables and the columns of the chosen one to check.
        public CheckedListBox AddColumns(string tableLabel, string columnsLabel, DatabaseProvider provider, string table, out ComboBox tables)
        {
            var combo = tables = Field(tableLabel, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            var cols = Field(columnsLabel, new CheckedListBox { CheckOnClick = true, Height = 80 });
            combo.SelectedIndexChanged += (s, e) => {
                cols.Items.Clear();
                cols.Items.AddRange(provider.GetColumnDefs((string)combo.SelectedItem).Select(c => (object)c.Name).ToArray());
            };
            combo.Items.AddRange(provider.CurrentDatabase[DbObjectType.Table].Select(t => (object)t.Name).ToArray());
            combo.SelectedItem = table;
            return cols;
        }

        public static string[] Checked(CheckedListBox list)
        {
            return list.CheckedItems.Cast<string>().ToArray();
        }
    }
}
