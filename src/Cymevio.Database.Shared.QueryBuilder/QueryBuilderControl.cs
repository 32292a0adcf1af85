using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Shared.QueryBuilder
{
    // Visual query builder (hint: "SQL" or "JSON"). SQL: table, columns, conditions, order and limit make a SELECT.
    public class QueryBuilderControl : BaseWorkControl
    {
        static readonly string[] Operators = { "=", "<>", "<", "<=", ">", ">=", "LIKE", "IS NULL", "IS NOT NULL" };
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        readonly TextBox sqlText = new TextBox { Dock = DockStyle.Top, Height = 60, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        readonly DataGridView conditions = new DataGridView { Dock = DockStyle.Top, Height = 120 };
        readonly CheckedListBox columns = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
        readonly ComboBox tables = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        readonly ComboBox order = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        readonly CheckBox descending = new CheckBox { Text = "Descending", AutoSize = true };
        readonly NumericUpDown limit = new NumericUpDown { Maximum = 1000000, Width = 80 };
        readonly DataGridViewComboBoxColumn conditionColumn = new DataGridViewComboBoxColumn { HeaderText = "Column", Width = 180 };
        Dictionary<string, Type> types = new Dictionary<string, Type>();

        public QueryBuilderControl()
        {
            grid.DataError += (s, e) => e.ThrowException = false;
            conditions.Columns.Add(conditionColumn);
            var op = new DataGridViewComboBoxColumn { HeaderText = "Operator", Width = 100 };
            op.Items.AddRange(Operators);
            conditions.Columns.Add(op);
            conditions.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Value", Width = 200 });
            conditions.DataError += (s, e) => e.ThrowException = false;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            var run = new Button { Text = "Run", AutoSize = true };
            var send = new Button { Text = "To SQL editor", AutoSize = true };
            run.Click += (s, e) => RunQuery();
            send.Click += (s, e) => mainService.AddSqlQueryEditor(BuildSql(null));
            foreach (Control c in new Control[] { new Label { Text = "Table", AutoSize = true }, tables, new Label { Text = "Order by", AutoSize = true }, order,
                descending, new Label { Text = "Limit", AutoSize = true }, limit, run, send })
            {
                bar.Controls.Add(c);
            }
            Controls.AddRange(new Control[] { grid, sqlText, conditions, columns, bar });
            tables.SelectedIndexChanged += (s, e) => LoadColumns();
            EventHandler changed = (s, e) => sqlText.Text = BuildSql(null);
            order.SelectedIndexChanged += changed;
            descending.CheckedChanged += changed;
            limit.TextChanged += changed;
            columns.ItemCheck += (s, e) => { if (IsHandleCreated) BeginInvoke(changed, s, e); };
            conditions.CellValueChanged += (s, e) => changed(s, e);
            conditions.RowsRemoved += (s, e) => changed(s, e);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            if ("JSON".Equals(hint))
            {
                return;
            }
            provider.LoadTableList(false);
            tables.Items.AddRange(provider.CurrentDatabase[DbObjectType.Table].OfType<DbTable>().ToArray());
            if (tables.Items.Count > 0)
            {
                tables.SelectedIndex = 0;
            }
        }

        // The table's columns with their types, read from an empty select.
        void LoadColumns()
        {
            var t = (DbTable)tables.SelectedItem;
            var dt = provider.ExecuteQuery(provider.GetSelectCmd(t.Name, t) + " WHERE 1 = 0");
            types = dt.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => c.DataType);
            var names = types.Keys.ToArray();
            conditions.Rows.Clear();
            conditionColumn.Items.Clear();
            conditionColumn.Items.AddRange(names);
            columns.Items.Clear();
            columns.Items.AddRange(names);
            order.Items.Clear();
            order.Items.Add("");
            order.Items.AddRange(names);
            order.SelectedIndex = 0;
            sqlText.Text = BuildSql(null);
        }

        // With args the condition values become parameters (@p0, ...) typed like their column; without, quoted literals for the editor.
        public string BuildSql(List<object> args)
        {
            var t = tables.SelectedItem as DbTable;
            if (t == null)
            {
                return "";
            }
            var picked = columns.CheckedItems.Cast<string>().Select(provider.Quote).ToList();
            string sql = "SELECT " + (picked.Count == 0 ? "*" : string.Join(", ", picked)) + provider.GetSelectCmd(t.Name, t).Substring("SELECT *".Length);
            var where = new List<string>();
            foreach (DataGridViewRow r in conditions.Rows)
            {
                string col = r.Cells[0].Value as string, op = r.Cells[1].Value as string;
                if (r.IsNewRow || col == null || op == null)
                {
                    continue;
                }
                string text = Convert.ToString(r.Cells[2].Value);
                where.Add(provider.Quote(col) + " " + op + (op.EndsWith("NULL") ? "" : " " + (args == null ? "'" + text.Replace("'", "''") + "'" : Param(args, Value(col, op, text)))));
            }
            if (where.Count > 0)
            {
                sql += " WHERE " + string.Join(" AND ", where);
            }
            if (order.SelectedIndex > 0)
            {
                sql += " ORDER BY " + provider.Quote((string)order.SelectedItem) + (descending.Checked ? " DESC" : "");
            }
            // Text, not Value: typed digits reach Value only when the box loses focus.
            if (int.TryParse(limit.Text, out int n) && n > 0)
            {
                sql += " LIMIT " + n;
            }
            return sql;
        }

        static string Param(List<object> args, object value)
        {
            args.Add(value);
            return "@p" + (args.Count - 1);
        }

        object Value(string col, string op, string text)
        {
            if (op != "LIKE" && types.TryGetValue(col, out var type) && type != typeof(object) && type != typeof(string))
            {
                try
                {
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
            }
            return text;
        }

        public void RunQuery()
        {
            var args = new List<object>();
            string sql = BuildSql(args);
            if (sql.Length == 0)
            {
                return;
            }
            try
            {
                grid.DataSource = provider.ExecuteQuery(sql, args.ToArray());
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }
    }
}
