/*
 * Shows query results in WinForms views that share paging. PagedDataView holds the page number,
 * page size and row total, clamps navigation, and asks a subclass to LoadPage. DefaultDataView
 * binds one page of a DataTable to a grid, adds rows and saves edits through the provider's data
 * adapter id, and can switch its tab to a sibling object; AdvancedDataView adds record and
 * column-summary panels. TreeDataView renders rows, BSON documents, dictionaries and lists as
 * nested nodes, and TreeAdvancedDataView shows the selected node in a text panel. PopulateData
 * seeds a view, and GoTo or SaveData reload pages through the provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MongoDB.Bson;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Main.Data.Settings;

namespace Cymevio.Database.Shared.Win.DataView
{
    // A view with a toolbar (first / previous / next / last page) over its body and a status line below it.
    public abstract class PagedDataView : UserControl
    {
        protected readonly ToolStrip bar = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        protected readonly Label status = new Label() { Dock = DockStyle.Bottom, Height = 22, AutoEllipsis = true };
        protected readonly DatabaseProvider provider;
        protected readonly IMessageService ims;
        protected readonly bool paging;
        private readonly ToolStripLabel pageInfo = new ToolStripLabel();
        private readonly ToolStripButton[] nav;
        /// <summary>
        /// Pages count from 1; a pageSize of 0 makes LastPage 1.
        /// </summary>
        protected int page = 1, pageSize;
        /// <summary>
        /// Set by Count; with paging it is never below the rows on the current page.
        /// </summary>
        protected long total;

        /// <summary>
        /// The body is added first, so subclasses find it at Controls[0]. Because WinForms docks
        /// the last added control first, the bar takes the top, the status line the bottom, and the
        /// body fills between them.
        /// </summary>
        protected PagedDataView(DatabaseProvider provider, IFrameworkServiceProvider ifsp, bool supportsPaging, Control body)
        {
            this.provider = provider;
            ims = ifsp == null ? null : ifsp.GetService<IMessageService>();
            paging = supportsPaging;
            body.Dock = DockStyle.Fill;
            Controls.Add(body);
            Controls.Add(status);
            Controls.Add(bar);
            // UpdateBar addresses these buttons by index: 0 and 1 go back, 2 and 3 go forward.
            nav = new[] { Button("First", () => GoTo(1)), Button("Previous", () => GoTo(page - 1)), Button("Next", () => GoTo(page + 1)), Button("Last", () => GoTo(LastPage)) };
            bar.Items.Add(pageInfo);
        }

        public int CurrentPage
        {
            get { return page; }
        }

        public long TotalRows
        {
            get { return total; }
        }

        public int LastPage
        {
            // Ceiling division: 101 rows at 50 per page give (101 + 49) / 50 = 3; 0 rows still
            // give 1.
            get { return paging && pageSize > 0 ? (int)Math.Max(1, (total + pageSize - 1) / pageSize) : 1; }
        }

        protected ToolStripButton Button(string text, Action click)
        {
            var b = new ToolStripButton(text);
            b.Click += (s, e) => click();
            bar.Items.Add(b);
            return b;
        }

        // Loads page p (kept between 1 and the last page); a database error shows and leaves the view as it was.
        public void GoTo(int p)
        {
            // Example: GoTo(0) loads page 1, and GoTo(9) with LastPage 3 loads page 3.
            p = Math.Min(Math.Max(p, 1), LastPage);
            try
            {
                LoadPage(p);
                // The page number changes only after LoadPage succeeds, so a failure keeps the old
                // number.
                page = p;
            }
            catch (Exception ex) { if (ims != null) ims.ShowErrorDialog(ex); }
            // The bar refreshes even after a failure.
            UpdateBar();
        }

        protected abstract void LoadPage(int p);

        /// <summary>
        /// rows is the count on the loaded page. With paging, the provider counts the whole select
        /// and the larger number wins; if that count fails, rows stays as the total.
        /// </summary>
        protected void Count(string sql, int rows)
        {
            total = rows;
            if (paging)
                try { total = Math.Max(provider.CountData(sql), rows); } catch (Exception) { }
        }

        protected void UpdateBar()
        {
            foreach (var b in nav) b.Visible = paging;
            nav[0].Enabled = nav[1].Enabled = page > 1;
            nav[2].Enabled = nav[3].Enabled = page < LastPage;
            // Example: "Page 2 of 3 (101 rows)", or "40 rows" without paging.
            pageInfo.Text = paging ? "Page " + page + " of " + LastPage + " (" + total + " rows)" : total + " rows";
        }
    }

    // Data grid of one page of a table or view, editable when the provider allows it, with its sibling objects to switch to.
    public class DefaultDataView : PagedDataView
    {
        protected readonly DataGridView grid;
        private readonly IApplicationService iapp;
        private readonly DockContainerItem tab;
        private readonly ToolStripButton save, add;
        private readonly ToolStripComboBox objects = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private DbObject current;
        private string selectCmd;
        private bool editable;

        /// <summary>
        /// Identifies the provider's adapter for loading pages and saving; Guid.Empty turns editing
        /// off.
        /// </summary>
        public Guid DataAdapterId { get; set; }

        public DataTable Table
        {
            get { return grid.DataSource as DataTable; }
        }

        public bool Editable
        {
            get { return editable; }
        }

        public DefaultDataView(IApplicationService iapp, DatabaseProvider provider, DockContainerItem tab, IFrameworkServiceProvider ifsp,
            bool supportsPaging, int pageSize, DbObject current, List<DbObject> siblingObjects)
            : base(provider, ifsp, supportsPaging, new DataGridView())
        {
            // Controls[0] is the DataGridView handed to the base constructor, which added it
            // first.
            grid = (DataGridView)Controls[0];
            grid.DataError += (s, e) => status.Text = e.Exception.Message;
            this.iapp = iapp;
            this.tab = tab;
            this.current = current;
            this.pageSize = pageSize;
            // New rows come from this button: Mono's grid fails when the user types into its own new-row line.
            add = Button("Add row", () => { Table.Rows.Add(Table.NewRow()); grid.CurrentCell = grid[0, grid.Rows.Count - 1]; });
            save = Button("Save", () => SaveData());
            // Without a tab or siblings there is no object switcher, and SwitchTo, which renames
            // the tab, is never reached.
            if (tab == null || siblingObjects == null || siblingObjects.Count == 0) return;
            bar.Items.Add(new ToolStripSeparator());
            bar.Items.Add(objects);
            objects.Items.AddRange(siblingObjects.ToArray());
            // Set before the handler is attached, so the initial selection does not trigger a
            // switch.
            objects.SelectedItem = current;
            objects.SelectedIndexChanged += (s, e) =>
            {
                var o = objects.SelectedItem as DbObject;
                // Reselecting the current object, which SwitchTo itself does at its end, is
                // ignored.
                if (o != null && o != this.current) SwitchTo(o);
            };
        }

        public void PopulateData(DataTable dt, string selectCmd, bool editable, int page, int pageSize)
        {
            this.selectCmd = selectCmd;
            // Editing needs all four conditions: the caller's request, provider support, a
            // provider and a non-empty adapter id.
            this.editable = editable && provider != null && provider.SupportDataEdit && DataAdapterId != Guid.Empty;
            this.page = page;
            this.pageSize = pageSize;
            // Counting before Show lets UpdateBar, called from Show, see the new total.
            Count(selectCmd, dt == null ? 0 : dt.Rows.Count);
            Show(dt);
        }

        private void Show(DataTable dt)
        {
            grid.DataSource = dt;
            grid.ReadOnly = !editable;
            // Always off; the Add row button replaces the grid's own new-row line.
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = add.Visible = save.Visible = editable;
            status.Text = (dt == null ? 0 : dt.Rows.Count) + " rows shown   " + selectCmd;
            UpdateBar();
        }

        /// <summary>
        /// Reloads through the same adapter; GoTo has already clamped p.
        /// </summary>
        protected override void LoadPage(int p)
        {
            Show((DataTable)provider.LoadData(DataAdapterId, p).Data);
        }

        // Writes the grid's edits, new and deleted rows to the table, then reloads the page.
        // A database error shows and leaves the grid as the user left it.
        public bool SaveData()
        {
            if (!editable || Table == null) return false;
            // Commits the pending cell edit and then the row edit, so the DataTable holds them
            // before UpdateData reads it.
            grid.EndEdit();
            var context = BindingContext;
            if (context != null) context[Table].EndCurrentEdit();
            try
            {
                provider.UpdateData(DataAdapterId, Table);
            }
            catch (Exception ex)
            {
                if (ims != null) ims.ShowErrorDialog(ex);
                return false;
            }
            // Recounts, then reloads the page through GoTo, which clamps the page number if
            // deletions shrank the total.
            Count(selectCmd, Table.Rows.Count);
            GoTo(page);
            return true;
        }

        // Opens another table (or collection) of the list in this tab.
        public void SwitchTo(DbObject o)
        {
            try
            {
                // Loads the first page (or everything, without paging) before any state changes,
                // so a failure leaves the tab on the old object.
                string sql = provider.GetSelectCmd(o.Name, o);
                var r = paging ? provider.LoadData(o.Name, sql, 1, pageSize) : provider.LoadData(o.Name, sql);
                current = o;
                tab.Name = o.Name;
                tab.Text = (iapp == null ? null : iapp.FormatDataViewTitle(o.Name)) ?? o.Name;
                DataAdapterId = r.Id;
                // editable carries over from the view's current state and is checked again in
                // PopulateData.
                PopulateData((DataTable)r.Data, sql, editable, 1, pageSize);
            }
            catch (Exception ex) { if (ims != null) ims.ShowErrorDialog(ex); }
            // Puts the switcher back on the current object, which after a failure is the previous
            // one; the handler ignores it because it equals current.
            objects.SelectedItem = current;
        }
    }

    // The grid with side panels (per VisualizerSettings): the selected row's fields and a summary of the selected column's values on this page.
    public class AdvancedDataView : DefaultDataView
    {
        private readonly ListView fields = List("Field", "Value"), summary = List("Column", "Value");

        public AdvancedDataView(IApplicationService iapp, DatabaseProvider provider, DockContainerItem tab, IFrameworkServiceProvider ifsp,
            VisualizerSettings settings, int pageSize, eDotNetBarStyle style, bool supportsPaging, int dockWidth, DbObject current, List<DbObject> siblingObjects)
            : base(iapp, provider, tab, ifsp, supportsPaging, pageSize, current, siblingObjects)
        {
            // The side panel is at least 200 wide.
            var side = new TabControl { Dock = DockStyle.Right, Width = Math.Max(dockWidth, 200) };
            if (settings == null || settings.ShowRecordPanel) AddPage(side, "Record", fields);
            if (settings == null || settings.ShowColumnSummary) AddPage(side, "Column", summary);
            // With both panels off there is no splitter and no selection handler.
            if (side.TabPages.Count == 0) return;
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(side);
            // Moves the bar to the back of the z-order, which WinForms docks first, so it spans
            // the grid and the side panel.
            bar.SendToBack();
            grid.CurrentCellChanged += (s, e) => ShowCurrent();
        }

        private static ListView List(params string[] cols)
        {
            var l = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
            foreach (var c in cols) l.Columns.Add(c, 110);
            return l;
        }

        private static void AddPage(TabControl side, string text, Control c)
        {
            var p = new TabPage(text);
            p.Controls.Add(c);
            side.TabPages.Add(p);
        }

        private static void Fill(ListView l, IEnumerable<string[]> items)
        {
            l.BeginUpdate();
            l.Items.Clear();
            foreach (var i in items) l.Items.Add(new ListViewItem(i));
            l.EndUpdate();
        }

        private void ShowCurrent()
        {
            var currentRow = grid.CurrentRow;
            var rowView = currentRow == null ? null : currentRow.DataBoundItem as DataRowView;
            var row = rowView == null ? null : rowView.Row;
            var dt = Table;
            if (dt == null) return;
            // One line per column of the current row; no current row clears the list.
            Fill(fields, row == null ? new string[0][] : dt.Columns.Cast<DataColumn>().Select(c => new[] { c.ColumnName, Str(row[c]) }));
            var cell = grid.CurrentCell;
            int ci = cell == null ? -1 : cell.ColumnIndex;
            // DataPropertyName maps the grid column back to its DataTable column; an unbound or
            // unknown column clears the summary.
            string name = ci >= 0 ? grid.Columns[ci].DataPropertyName : null;
            Fill(summary, name != null && dt.Columns.Contains(name) ? Summary(dt.Columns[name]) : new string[0][]);
        }

        private static string Str(object v)
        {
            // Both null and DBNull show as "(null)".
            return v == null || v is DBNull ? "(null)" : Convert.ToString(v);
        }

        // Count, nulls, distinct values, lowest and highest, then the most frequent values.
        public static IEnumerable<string[]> Summary(DataColumn c)
        {
            // Deleted rows are skipped, because a DataRow throws when its deleted values are read
            // this way.
            var all = c.Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => r[c]).ToList();
            var vals = all.Where(v => !(v is DBNull)).ToList();
            var list = new List<string[]> { new[] { c.ColumnName, c.DataType.Name }, new[] { "Rows", all.Count + "" },
                new[] { "Null", all.Count - vals.Count + "" }, new[] { "Distinct", vals.Distinct().Count() + "" } };
            // Min and Max need every value to be the same IComparable type, because comparing
            // values of mixed types would throw.
            if (vals.Count > 0 && vals.All(v => v is IComparable && v.GetType() == vals[0].GetType()))
            {
                list.Add(new[] { "Min", Str(vals.Min()) });
                list.Add(new[] { "Max", Str(vals.Max()) });
            }
            // Example: 3, 3, 7 and DBNull give Rows 4, Null 1, Distinct 2, Min 3, Max 7, then "3"
            // 2× and "7" 1×, capped at ten entries.
            list.AddRange(vals.GroupBy(v => v).OrderByDescending(g => g.Count()).Take(10).Select(g => new[] { Str(g.Key), g.Count() + "×" }));
            return list;
        }
    }

    // Expandable tree of rows or documents: a row's columns, a document's nested fields and arrays; paged by object name.
    public class TreeDataView : PagedDataView
    {
        protected readonly TreeView tree;
        private string name;
        /// <summary>
        /// The number of top-level nodes last built, which Count uses as the rows on the page.
        /// </summary>
        private int shown;

        public TreeDataView(DatabaseProvider provider, IFrameworkServiceProvider ifsp, bool supportsPaging, bool licensed)
            : base(provider, ifsp, supportsPaging, new TreeView { HideSelection = false })
        {
            tree = (TreeView)Controls[0];
        }

        public TreeView Tree
        {
            get { return tree; }
        }

        public void PopulateData(object data, string name, bool editable, int page, int pageSize)
        {
            this.name = name;
            this.page = page;
            this.pageSize = pageSize;
            Show(data);
            // Counts after Show, because Show sets shown; the select command is built from the
            // name alone.
            Count(provider == null ? null : provider.GetSelectCmd(name, null), shown);
            UpdateBar();
        }

        protected override void LoadPage(int p)
        {
            // Pages are loaded by object name and page size, not by an adapter id.
            Show(provider.LoadData(name, p, pageSize).Data);
        }

        private void Show(object data)
        {
            tree.BeginUpdate();
            tree.Nodes.Clear();
            int n = 0;
            var dt = data as DataTable;
            var e = data as IEnumerable;
            // Rows and list items become nodes "[0]", "[1]", and so on. A BsonDocument is
            // enumerable but becomes one node under the object name, and so does a string.
            if (dt != null) foreach (DataRow r in dt.Rows) Add(tree.Nodes, "[" + n++ + "]", r);
            else if (e != null && !(data is string) && !(data is BsonDocument)) foreach (object o in e) Add(tree.Nodes, "[" + n++ + "]", o);
            else if (data != null) { Add(tree.Nodes, name, data); n = 1; }
            tree.EndUpdate();
            shown = n;
            status.Text = name + ": " + n + " items shown";
        }

        private static void Add(TreeNodeCollection nodes, string name, object v)
        {
            var b = v as BsonValue;
            // Scalar BSON values become strings (BsonNull becomes null), so they end as leaves
            // below.
            if (b != null && !b.IsBsonDocument && !b.IsBsonArray) v = b.IsBsonNull ? null : b.ToString();
            var node = nodes.Add(name);
            // The Tag keeps the value for the detail panel.
            node.Tag = v;
            int i = 0;
            var d = v as BsonDocument;
            var r = v as DataRow;
            var m = v as IDictionary;
            var l = v as IEnumerable;
            // Branches in order: document elements, row columns, dictionary entries, then other
            // enumerables except strings and byte arrays, else a leaf "name: value". Example:
            // {a:1,b:[2,3]} gives "a: 1" and "b" with "[0]: 2" and "[1]: 3".
            if (d != null) foreach (BsonElement el in d) Add(node.Nodes, el.Name, el.Value);
            else if (r != null) foreach (DataColumn c in r.Table.Columns) Add(node.Nodes, c.ColumnName, r[c]);
            else if (m != null) foreach (DictionaryEntry en in m) Add(node.Nodes, en.Key + "", en.Value);
            else if (l != null && !(v is string) && !(v is byte[])) foreach (object o in l) Add(node.Nodes, "[" + i++ + "]", o);
            else node.Text = name + ": " + (v is DBNull || v == null ? "null" : v);
        }
    }

    // The tree with a side panel that shows the selected node's path and value in full.
    public class TreeAdvancedDataView : TreeDataView
    {
        private readonly TextBox detail = new TextBox() { Dock = DockStyle.Right, Width = 260, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        public TreeAdvancedDataView(DatabaseProvider provider, IFrameworkServiceProvider ifsp, bool supportsPaging, bool licensed)
            : base(provider, ifsp, supportsPaging, licensed)
        {
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(detail);
            tree.AfterSelect += (s, e) =>
            {
                var r = e.Node.Tag as DataRow;
                var bv = e.Node.Tag as BsonValue;
                // FullPath joins node texts from the root, and a leaf's text already contains its
                // value. A row lists its columns, a document or array shows as JSON, and anything
                // else, including scalars that Add stored as strings, shows as text.
                detail.Text = e.Node.FullPath + "\r\n\r\n" + (r != null
                    ? string.Join("\r\n", r.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ": " + r[c]))
                    : bv != null ? bv.ToJson() : e.Node.Tag + "");
            };
        }
    }
}
