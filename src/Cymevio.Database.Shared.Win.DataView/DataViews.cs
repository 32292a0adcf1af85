using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MongoDB.Bson;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Main.Data.Settings;

namespace Cymevio.Database.Shared.Win.DataView
{
    // Data grid of one page of a table or view, with the select command and row count below it.
    public class DefaultDataView : UserControl
    {
        protected readonly DataGridView grid = new() { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        protected readonly Label status = new() { Dock = DockStyle.Bottom, Height = 22, AutoEllipsis = true };
        protected readonly DatabaseProvider provider;
        protected readonly DbObject current;

        public Guid DataAdapterId { get; set; }

        public DefaultDataView(IApplicationService iapp, DatabaseProvider provider, DockContainerItem tab, IFrameworkServiceProvider ifsp,
            bool supportsPaging, int pageSize, DbObject current, List<DbObject> siblingObjects)
        {
            this.provider = provider;
            this.current = current;
            Controls.Add(grid);
            Controls.Add(status);
        }

        public void PopulateData(DataTable dt, string selectCmd, bool editable, int page, int pageSize)
        {
            grid.DataSource = dt;
            status.Text = (dt?.Rows.Count ?? 0) + " rows, page " + page + "   " + selectCmd;
        }
    }

    // The grid with a side panel that lists the fields of the current row.
    public class AdvancedDataView : DefaultDataView
    {
        private readonly TextBox detail = new() { Dock = DockStyle.Right, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

        public AdvancedDataView(IApplicationService iapp, DatabaseProvider provider, DockContainerItem tab, IFrameworkServiceProvider ifsp,
            VisualizerSettings settings, int pageSize, eDotNetBarStyle style, bool supportsPaging, int dockWidth, DbObject current, List<DbObject> siblingObjects)
            : base(iapp, provider, tab, ifsp, supportsPaging, pageSize, current, siblingObjects)
        {
            detail.Width = Math.Max(dockWidth, 220);
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(detail);
            grid.CurrentCellChanged += (s, e) =>
            {
                var sb = new StringBuilder();
                if (grid.CurrentRow?.DataBoundItem is DataRowView r)
                    foreach (DataColumn c in r.Row.Table.Columns) sb.Append(c.ColumnName).Append(": ").Append(r[c.ColumnName]).Append("\r\n");
                detail.Text = sb.ToString();
            };
        }
    }

    // Document tree of raw data: BSON documents, DataTables, dictionaries and lists.
    public class TreeDataView : UserControl
    {
        protected readonly TreeView tree = new() { Dock = DockStyle.Fill, HideSelection = false };
        protected readonly Label status = new() { Dock = DockStyle.Bottom, Height = 22, AutoEllipsis = true };
        protected readonly DatabaseProvider provider;

        public TreeDataView(DatabaseProvider provider, IFrameworkServiceProvider ifsp, bool supportsPaging, bool licensed)
        {
            this.provider = provider;
            Controls.Add(tree);
            Controls.Add(status);
        }

        public void PopulateData(object data, string name, bool editable, int page, int pageSize)
        {
            tree.BeginUpdate();
            tree.Nodes.Clear();
            int n = 0;
            if (data is DataTable dt) foreach (DataRow r in dt.Rows) Add(tree.Nodes, "[" + n++ + "]", r);
            else if (data is IEnumerable e && data is not string && data is not BsonDocument) foreach (object o in e) Add(tree.Nodes, "[" + n++ + "]", o);
            else if (data != null) { Add(tree.Nodes, name, data); n = 1; }
            tree.EndUpdate();
            status.Text = name + ": " + n + " items, page " + page;
        }

        private static void Add(TreeNodeCollection nodes, string name, object v)
        {
            if (v is BsonValue b && !b.IsBsonDocument && !b.IsBsonArray) v = b.IsBsonNull ? null : b.ToString();
            var node = nodes.Add(name);
            node.Tag = v;
            int i = 0;
            switch (v)
            {
                case BsonDocument d: foreach (BsonElement el in d) Add(node.Nodes, el.Name, el.Value); break;
                case DataRow r: foreach (DataColumn c in r.Table.Columns) Add(node.Nodes, c.ColumnName, r[c]); break;
                case IDictionary m: foreach (DictionaryEntry en in m) Add(node.Nodes, en.Key + "", en.Value); break;
                case IEnumerable l when v is not string: foreach (object o in l) Add(node.Nodes, "[" + i++ + "]", o); break;
                default: node.Text = name + ": " + (v is DBNull || v == null ? "null" : v); break;
            }
        }
    }

    // The tree with a side panel that shows the selected value in full.
    public class TreeAdvancedDataView : TreeDataView
    {
        private readonly TextBox detail = new() { Dock = DockStyle.Right, Width = 260, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        public TreeAdvancedDataView(DatabaseProvider provider, IFrameworkServiceProvider ifsp, bool supportsPaging, bool licensed)
            : base(provider, ifsp, supportsPaging, licensed)
        {
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(detail);
            tree.AfterSelect += (s, e) => detail.Text = e.Node.Tag is DataRow r ? string.Join("\r\n", r.ItemArray) : e.Node.Tag + "";
        }
    }
}
