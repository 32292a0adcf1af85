/*
 * Table dialogs that hand their input to TableManager or only show data. TableSetupForm turns the
 * grid rows into ColumnDef objects on OK, then creates or alters the table and raises OnAddTable
 * or OnAlterTable on success. EditTable fills the grid and switches the form to alter mode.
 * TableCopyDialog passes a name and the data flag to CopyTable, and ColumnInfoForm and
 * TableConstraintsForm only pass their data to Grid.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Core.Database.Table;

namespace Cymevio.Database.Main.Dialogs
{
    // Table designer: the table name and a grid of columns. A new table is created on OK; in edit mode the
    // table is altered to match the grid (a row keeps its database column name in Tag).
    public class TableSetupForm : BaseDialog
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;
        private readonly TextBox name;
        private readonly DataGridView grid;
        /// <summary>
        /// Shared by every row, so AddColumn can extend its items with types read from the
        /// database.
        /// </summary>
        private readonly DataGridViewComboBoxColumn types = new DataGridViewComboBoxColumn { HeaderText = "Type" };
        /// <summary>
        /// Null means create mode; EditTable or a successful create sets it.
        /// </summary>
        public DbTable currentDbTable;
        public event Action<DbTable> OnAddTable;
        public event Action<string> OnAlterTable;

        public TableSetupForm(string title, IMessageService ims, DatabaseProvider provider) : base(title)
        {
            this.provider = provider;
            this.ims = ims;
            ClientSize = new Size(640, 400);
            name = Edit("Table name", "");
            grid = Fill(new DataGridView());
            types.Items.AddRange(provider.DataTypes);
            // Column order fixes the cell indexes used below: 0 name, 1 type, 2 length, 3
            // nullable, 4 primary key, 5 default.
            grid.Columns.AddRange(new DataGridViewTextBoxColumn { HeaderText = "Name" }, types, new DataGridViewTextBoxColumn { HeaderText = "Length" },
                new DataGridViewCheckBoxColumn { HeaderText = "Nullable" }, new DataGridViewCheckBoxColumn { HeaderText = "Primary key" }, new DataGridViewTextBoxColumn { HeaderText = "Default (SQL)" });
            grid.CellBeginEdit += (s, e) => {
                var r = grid.Rows[e.RowIndex];
                // A row without a type gets the first provider type, nullable on and primary key
                // off when its first edit starts.
                if (r.Cells[1].Value == null) { r.Cells[1].Value = provider.DataTypes[0]; r.Cells[3].Value = true; r.Cells[4].Value = false; }
            };
        }

        /// <summary>
        /// Called before showing; it turns OK into an alter of this table.
        /// </summary>
        public void EditTable(DbTable table)
        {
            currentDbTable = table;
            Text += " - " + table.Name;
            name.Text = table.Name;
            foreach (var c in provider.GetColumnDefs(table.Name))
                AddColumn(c.Name, c.Type, c.Length, c.Nullable, c.PrimaryKey, c.Default).Tag = c.Name;
        }

        public DataGridViewRow AddColumn(string column, string type, string length, bool nullable, bool key, string dflt)
        {
            // A combo cell's value must be among its items, so an unknown type is added first.
            if (!types.Items.Contains(type))
                types.Items.Add(type);
            // Rows.Add returns the new row's index.
            return grid.Rows[grid.Rows.Add(column, type, length, nullable, key, dflt)];
        }

        private static string Cell(DataGridViewRow r, int i)
        {
            // Convert.ToString gives "" for a null cell, so empty cells read as empty strings.
            return Convert.ToString(r.Cells[i].Value).Trim();
        }

        protected override bool Commit()
        {
            // Commits a cell still being edited so its value is included.
            grid.EndEdit();
            // The new-row placeholder and rows with a blank name are skipped; rows added in the
            // grid have no Tag, so OldName is null.
            var cols = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && Cell(r, 0).Length > 0).Select(r => new ColumnDef {
                Name = Cell(r, 0), OldName = r.Tag as string, Type = Cell(r, 1), Length = Cell(r, 2),
                Nullable = r.Cells[3].Value is bool && (bool)r.Cells[3].Value, PrimaryKey = r.Cells[4].Value is bool && (bool)r.Cells[4].Value, Default = Cell(r, 5) }).ToList();
            string table = name.Text.Trim();
            if (table.Length == 0 || cols.Count == 0)
            {
                ims.ShowWarningDialog(table.Length == 0 ? "Please enter a table name." : "Please add at least one column.");
                return false;
            }
            // A fresh manager is used for each commit.
            var manager = new TableManager(provider, ims);
            if (currentDbTable == null)
            {
                // A null result counts as failure: no event is raised and Commit returns false.
                currentDbTable = manager.CreateTable(table, cols);
                if (currentDbTable != null && OnAddTable != null)
                    OnAddTable(currentDbTable);
                return currentDbTable != null;
            }
            if (!manager.AlterTable(currentDbTable, table, cols))
                return false;
            // Listeners get the possibly renamed table name.
            if (OnAlterTable != null)
                OnAlterTable(table);
            return true;
        }
    }

    // Copies a table's columns, and its rows when asked, under a new name.
    public class TableCopyDialog : BaseDialog
    {
        private readonly DbTable table;
        private readonly TableManager manager;
        private readonly TextBox name;
        private readonly CheckBox data = new CheckBox { Text = "Copy data", Checked = true };

        public TableCopyDialog(DbTable table, TableManager tableManager, IMessageService ims) : base("Copy Table")
        {
            this.table = table;
            manager = tableManager;
            ClientSize = new Size(400, 130);
            name = Edit("New name", table.Name + "_copy");
            Field("", data);
        }

        protected override bool Commit()
        {
            // A blank name returns false before CopyTable is called.
            return name.Text.Trim().Length > 0 && manager.CopyTable(table, name.Text.Trim(), data.Checked);
        }
    }

    public class ColumnInfoForm : BaseDialog
    {
        public ColumnInfoForm(string tableName) : base("Columns - " + tableName, false) { }

        public void PopulateData(DataTable dt)
        {
            Grid(dt);
        }
    }

    public class TableConstraintsForm : BaseDialog
    {
        public TableConstraintsForm() : base("Table Constraints", false) { }

        public void SetData(object data)
        {
            Grid(data);
        }
    }
}
