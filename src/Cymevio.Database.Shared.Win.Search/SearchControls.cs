/*
 * Search tabs that query the provider's tables with generated SQL. BaseSearchControl wraps each
 * table's select in a subquery, filters it with lower-cased text LIKE patterns passed as
 * parameters, and collects matches into a shared hits table. SearchControl adds a hit for each
 * checked column. BulkEditControl shows the matching rows of one table and writes replacements
 * back with one UPDATE per row. FullTextSearchControl needs every word to appear in one text
 * column. SearchControl and BulkEditControl save their inputs as SearchData XML in a project
 * folder and rerun their search when such a file is opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Serialization;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Shared.Win.Search
{
    // A saved search (.dsearch, columns as "table.column") or find & replace (.bulkedit).
    public class SearchData
    {
        /// <summary>
        /// Replace and Table are filled only by the find-and-replace tab.
        /// </summary>
        public string Value = "", Replace = "", Table = "";
        /// <summary>
        /// The mode box's index (0 Equals, 1 Contains, 2 Starts with); Load assigns it to
        /// SelectedIndex, so a value outside 0..2 throws.
        /// </summary>
        public int Mode = 1;
        public List<string> Columns = new List<string>();
    }

    // Base of the search tabs: inputs above a grid. Values match as text, ignoring case; a row of the grid opens its table's data.
    public class BaseSearchControl : BaseWorkControl
    {
        protected readonly DataGridView resultGrid;
        protected readonly FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        protected readonly TextBox valueBox = new TextBox { Width = 200 };
        protected readonly ComboBox modeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Hits list used by SearchControl and FullTextSearchControl with text columns Table,
        /// Column, Key and Value; AddHits appends to it, and each search clears it first.
        /// </summary>
        protected readonly DataTable hits = new DataTable("Hits");
        // The tab's file: a new name, or "../Folder/name" once saved or opened.
        protected string file = "";

        public BaseSearchControl()
        {
            resultGrid = AddChild(new DataGridView { ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect });
            Controls.Add(bar);
            modeBox.Items.AddRange(new object[] { "Equals", "Contains", "Starts with" });
            modeBox.SelectedIndex = 1;
            foreach (var c in new[] { "Table", "Column", "Key", "Value" })
                hits.Columns.Add(c);
            // A header double-click has RowIndex -1, and the check before TableOfRow turns that
            // into no match; a row opens data only when its table name equals a loaded table's
            // name.
            resultGrid.CellDoubleClick += (s, e) => Try(() => {
                var t = Tables().FirstOrDefault(x => e.RowIndex >= 0 && x.Name == TableOfRow(e.RowIndex));
                if (t != null) mainService.SelectData(t.Name, DataViewType.UseExisting, t);
            });
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            // A string hint names the tab's file; any other hint leaves the name empty.
            file = hint as string ?? "";
        }

        protected virtual string TableOfRow(int row)
        {
            // Reads the "Table" cell of the hits grid; BulkEditControl overrides this because its
            // grid holds the table's own columns.
            return Convert.ToString(resultGrid.Rows[row].Cells["Table"].Value);
        }

        protected T AddInput<T>(string label, T c) where T : Control
        {
            bar.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(3, 7, 0, 0) });
            bar.Controls.Add(c);
            return c;
        }

        protected void AddButton(string text, Action click)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => Try(click);
            bar.Controls.Add(b);
        }

        protected List<DbTable> Tables()
        {
            // Reloads the object list on every call, then keeps only the DbTable entries of the
            // Table group.
            provider.LoadTableList(false);
            return provider.CurrentDatabase[DbObjectType.Table].OfType<DbTable>().ToList();
        }

        protected List<string> Keys(DbTable t)
        {
            // Names of the primary-key columns in the order the provider returns them; empty for a
            // table without a key.
            return provider.GetColumnDefs(t.Name).Where(c => c.PrimaryKey).Select(c => c.Name).ToList();
        }

        protected static string Text(object v)
        {
            // Invariant culture keeps numbers and dates as the same text whatever the user's
            // locale, both for showing and for the regex matching in Replace.
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        // LIKE's pattern for a value that the text equals (mode 0), contains (1) or starts with (2); '!' escapes.
        protected static string Like(string value, int mode)
        {
            // Lower-cases the value and puts ! before each !, % or _. E.g. Like("50%_Off", 2)
            // gives "50!%!_off%", Like("a", 1) gives "%a%", and mode 0 adds no wildcard.
            return (mode == 1 ? "%" : "") + Regex.Replace(value.ToLowerInvariant(), "[!%_]", "!$0") + (mode > 0 ? "%" : "");
        }

        // The rows of t where one of cols is like every pattern.
        protected DataTable Find(DbTable t, string select, IEnumerable<string> cols, params string[] patterns)
        {
            // The table's own select becomes subquery q, so the filter applies to whatever
            // GetSelectCmd returns. Pattern i binds to @pi. E.g. columns A and B with two patterns
            // give (LOWER(A) LIKE @p0 ESCAPE '!' AND LOWER(A) LIKE @p1 ESCAPE '!') OR the same for
            // B.
            return provider.ExecuteQuery("SELECT " + select + " FROM (" + provider.GetSelectCmd(t.Name, t) + ") q WHERE " + string.Join(" OR ", cols.Select(c =>
                "(" + string.Join(" AND ", patterns.Select((p, i) => "LOWER(" + provider.AsText(c) + ") LIKE @p" + i + " ESCAPE '!'")) + ")")), patterns);
        }

        // One hit per row where column col matches: its key and its text.
        protected void AddHits(DbTable t, string col, params string[] patterns)
        {
            var keys = Keys(t);
            // Selects the key columns followed by col as text, so in each row the first keys.Count
            // fields are the key and the field at index keys.Count is the matched value.
            var rows = Find(t, string.Join(", ", keys.Select(provider.Quote).Concat(new[] { provider.AsText(col) })), new[] { col }, patterns);
            foreach (DataRow r in rows.Rows)
                hits.Rows.Add(t.Name, col, string.Join(", ", keys.Select((k, i) => k + "=" + Text(r[i]))), r[keys.Count]);
        }

        // Stores the tab in the project folder under its file name.
        protected void Save(string folder, SearchData data)
        {
            // Only the file-name part is kept, so a tab opened from elsewhere is written into
            // folder under the same name.
            string name = Path.GetFileName(file);
            using (var ms = SerializationUtility.SerializeXml<SearchData>(data))
                ifsp.GetService<IFileSystem>().Save(folder, name, ms);
            file = "../" + folder + "/" + name;
        }

        public override void OpenFile(string filePath, Stream data)
        {
            // The path is stored before the data is read, so a later Save reuses its name.
            file = filePath;
            Try(() => Load(SerializationUtility.DeserializeXml<SearchData>(data)));
        }

        protected virtual void Load(SearchData d)
        {
            valueBox.Text = d.Value;
            modeBox.SelectedIndex = d.Mode;
        }
    }

    // Searches a value in the checked columns of the tables; every hit is listed.
    public class SearchControl : BaseSearchControl
    {
        /// <summary>
        /// Table nodes carry their DbTable in Tag, and their children are column nodes.
        /// </summary>
        private readonly TreeView tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Left, Width = 220 };

        public SearchControl()
        {
            Controls.Add(tree);
            AddInput("Find", valueBox);
            bar.Controls.Add(modeBox);
            AddButton("Search", Search);
            // Checked columns are saved as parent text "." child text, the same form Load compares
            // against the rebuilt tree.
            AddButton("Save", () => Save("Searches", new SearchData { Value = valueBox.Text, Mode = modeBox.SelectedIndex, Columns = Checked.Select(n => n.Parent.Text + "." + n.Text).ToList() }));
            resultGrid.DataSource = hits;
            tree.AfterCheck += (s, e) => {
                // User checks on a table node cascade to its columns. Setting a child raises
                // AfterCheck with Action Unknown, which this test ignores, so the cascade does not
                // recurse.
                if (e.Action != TreeViewAction.Unknown)
                    foreach (TreeNode n in e.Node.Nodes) n.Checked = e.Node.Checked;
            };
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            Try(() => {
                foreach (var t in Tables())
                    tree.Nodes.Add(new TreeNode(t.Name, provider.GetColumnDefs(t.Name).Select(c => new TreeNode(c.Name)).ToArray()) { Tag = t });
            });
        }

        private IEnumerable<TreeNode> Checked
        {
            // Only column nodes are returned, so a checked table node with no checked children
            // adds nothing.
            get { return tree.Nodes.Cast<TreeNode>().SelectMany(t => t.Nodes.Cast<TreeNode>()).Where(n => n.Checked).ToList(); }
        }

        private void Search()
        {
            hits.Clear();
            // The warning does not stop the method; with nothing checked the loop simply adds no
            // hits.
            if (!Checked.Any())
                ims.ShowWarningDialog("Check the tables or columns to search.");
            foreach (TreeNode n in Checked)
                AddHits((DbTable)n.Parent.Tag, n.Text, Like(valueBox.Text, modeBox.SelectedIndex));
        }

        protected override void Load(SearchData d)
        {
            base.Load(d);
            foreach (TreeNode t in tree.Nodes)
                foreach (TreeNode n in t.Nodes) n.Checked = d.Columns.Contains(t.Text + "." + n.Text);
            // Loading reruns the search, so an opened search shows its hits at once.
            Search();
        }
    }

    // Finds a value in the checked columns of a table, shows those rows, and replaces it in all of them or in the selected ones.
    public class BulkEditControl : BaseSearchControl
    {
        private readonly ComboBox tableBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly CheckedListBox columns = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
        private readonly TextBox replaceBox = new TextBox { Width = 150 };
        /// <summary>
        /// The last Find result, which Replace reads and keys on; null until the first Find.
        /// </summary>
        private DataTable rows;

        public BulkEditControl()
        {
            Controls.Add(columns);
            AddInput("Table", tableBox);
            AddInput("Find", valueBox);
            bar.Controls.Add(modeBox);
            AddInput("Replace with", replaceBox);
            AddButton("Find", Find);
            AddButton("Replace selected", () => Replace(true));
            AddButton("Replace all", () => Replace(false));
            AddButton("Save", () => Save("Editors", new SearchData { Value = valueBox.Text, Mode = modeBox.SelectedIndex, Replace = replaceBox.Text, Table = tableBox.Text, Columns = Cols }));
            // Choosing a table refills the column list, which drops any earlier checks.
            tableBox.SelectedIndexChanged += (s, e) => Try(() => {
                columns.Items.Clear();
                columns.Items.AddRange(provider.GetColumnDefs(tableBox.Text).Select(c => c.Name).ToArray());
            });
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            // The items are the DbTable objects themselves, which the Table property casts back.
            Try(() => tableBox.Items.AddRange(Tables().ToArray()));
        }

        private DbTable Table
        {
            get { return (DbTable)tableBox.SelectedItem; }
        }

        private List<string> Cols
        {
            get { return columns.CheckedItems.Cast<string>().ToList(); }
        }

        protected override string TableOfRow(int row)
        {
            // All rows come from the one selected table, so every grid row opens that table.
            return Table.Name;
        }

        private void Find()
        {
            if (Table == null || Cols.Count == 0)
            {
                ims.ShowWarningDialog("Check the tables or columns to search.");
                return;
            }
            // Selects every column so the grid holds whole rows for Replace to read and build its
            // WHERE from.
            rows = Find(Table, "*", Cols, Like(valueBox.Text, modeBox.SelectedIndex));
            resultGrid.DataSource = rows;
        }

        // Each row where a checked column matches gets one UPDATE of the matching columns, found by its key (all its values without one).
        private void Replace(bool selected)
        {
            if (rows == null)
                return;
            int mode = modeBox.SelectedIndex, n = 0;
            // Mirrors the chosen mode with a case-insensitive regex; e.g. value "ab" gives "^ab$"
            // for Equals, "ab" for Contains and "^ab" for Starts with.
            var match = new Regex((mode == 1 ? "" : "^") + Regex.Escape(valueBox.Text) + (mode == 0 ? "$" : ""), RegexOptions.IgnoreCase);
            var keys = Keys(Table);
            if (keys.Count == 0)
                keys = rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var target = selected ? resultGrid.SelectedRows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem).Row) : rows.Rows.Cast<DataRow>();
            // The target rows are copied to a list before any update runs.
            foreach (DataRow r in target.ToList())
            {
                // Only checked columns whose non-null text matches are set; e.g. Contains "ab"
                // matches "xABy".
                var set = Cols.Where(c => r[c] != DBNull.Value && match.IsMatch(Text(r[c]))).ToList();
                if (set.Count == 0)
                    continue;
                var args = new List<object>();
                // P appends a value to args and returns its parameter name, so the k-th value
                // added is @p(k-1); SET values come first, then the non-null key values.
                Func<object, string> P = v => { args.Add(v); return "@p" + (args.Count - 1); };
                // Every match is replaced, and the lambda returns the text literally so $ is not a
                // group reference. The result is converted back to the column's DataType, e.g.
                // "1"→"2" on an int of 10 gives "20", then 20. Text that will not convert throws,
                // after earlier rows have already been updated.
                string sql = "UPDATE " + provider.Quote(Table.Name) + " SET " + string.Join(", ", set.Select(c => provider.Quote(c) + " = " +
                    P(Convert.ChangeType(match.Replace(Text(r[c]), m => replaceBox.Text), rows.Columns[c].DataType, CultureInfo.InvariantCulture)))) +
                    " WHERE " + string.Join(" AND ", keys.Select(k => provider.Quote(k) + (r[k] == DBNull.Value ? " IS NULL" : " = " + P(r[k]))));
                // n sums what ExecuteCommand returns for each statement.
                n += provider.ExecuteCommand(sql, args.ToArray());
            }
            // Rerunning Find refreshes the grid from the database, so rows that no longer match
            // drop out.
            Find();
            ims.ShowInfoDialog(n + " row(s) updated.");
        }

        protected override void Load(SearchData d)
        {
            base.Load(d);
            replaceBox.Text = d.Replace;
            // Setting SelectedItem raises SelectedIndexChanged, which refills the column list, so
            // the saved checks can only be applied after this line.
            tableBox.SelectedItem = tableBox.Items.Cast<DbTable>().FirstOrDefault(t => t.Name == d.Table);
            for (int i = 0; i < columns.Items.Count; i++)
                columns.SetItemChecked(i, d.Columns.Contains(columns.Items[i]));
            // Loading reruns Find, which shows the matching rows, or the warning when no table or
            // column is left.
            Find();
        }
    }

    // Searches words in every text column of every table: a hit holds all of them.
    public class FullTextSearchControl : BaseSearchControl
    {
        /// <summary>
        /// A column counts as text when its type name contains one of these words, ignoring case;
        /// e.g. VARCHAR(50), NTEXT and jsonb match, INTEGER does not.
        /// </summary>
        private static readonly Regex textType = new Regex("char|text|clob|json|xml|string", RegexOptions.IgnoreCase);

        public FullTextSearchControl()
        {
            AddInput("Words", valueBox);
            AddButton("Search", Search);
            resultGrid.DataSource = hits;
        }

        private void Search()
        {
            hits.Clear();
            // Splits on any whitespace and makes each word a contains pattern; e.g. "red car"
            // gives "%red%" and "%car%", both of which one column value must hold.
            var words = valueBox.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(w => Like(w, 1)).ToArray();
            // Blank input searches nothing rather than matching every row.
            if (words.Length > 0)
                foreach (var t in Tables())
                    foreach (var c in provider.GetColumnDefs(t.Name).Where(c => textType.IsMatch(c.Type)))
                        AddHits(t, c.Name, words);
        }
    }
}
