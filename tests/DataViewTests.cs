/*
 * Tests of the data views that open table and view data in workbench tabs: paging, editing and
 * saving, the advanced view, every view type, switching objects and read-only properties. Open
 * builds dv_t with 25 rows, dv_t2 and the view dv_v, then starts the program with a page size of
 * 10, so dv_t pages hold 10, 10 and 5 rows. The helpers reach the frame's private workBench bar by
 * reflection and find tabs by name. Each test closes the frame in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Logic.Win.Table;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Shared.Win.DataView;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar;
using Xunit;

namespace DatabaseManager.Tests
{
    static class DataViewTestUtil
    {
        /// <summary>
        /// Flags for finding the frame's non-public instance field.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // Makes dv_t (ids 1..25), dv_t2 (3 rows) and the view dv_v, then connects the program as a user would.
        public static MainFrame Open(string kind)
        {
            var p = TestUtil.OpenDb(kind, "dv-", out var cd, out var file);
            // Everything is dropped first so a reused database starts clean; the view goes first
            // because it selects from dv_t.
            foreach (string sql in new[] { "DROP VIEW IF EXISTS dv_v", "DROP TABLE IF EXISTS dv_t", "DROP TABLE IF EXISTS dv_t2",
                "CREATE TABLE dv_t (id INTEGER PRIMARY KEY, name VARCHAR(20))", "CREATE TABLE dv_t2 (k INTEGER PRIMARY KEY)",
                "CREATE VIEW dv_v AS SELECT id, name FROM dv_t", "INSERT INTO dv_t2 (k) VALUES (1), (2), (3)" })
                p.ExecuteCommand(sql);
            // Parameters @p0 and @p1 take each id and a name of the form "n1" through "n25".
            for (int i = 1; i <= 25; i++) p.ExecuteCommand("INSERT INTO dv_t (id, name) VALUES (@p0, @p1)", i, "n" + i);
            p.Dispose();
            // The callback sets the paging count to 10, which the page assertions below rely on.
            return TestUtil.StartConnected(kind, cd, file, _ => Program.appSettings.GeneralSettings.SqlPagingCount = 10);
        }

        // The Tables manager as the server tree opens it, with one table selected.
        public static TableManagerControl Tables(MainFrame frame, string table)
        {
            // The Tables category is opened as the server tree opens it, which places a
            // TableManagerControl in the frame.
            frame.PopulateDbObjects(new DbObjectCategory("Tables", DbObjectType.Table, null), null, false);
            var tmc = TestUtil.Find<TableManagerControl>(frame).First();
            // Reading Handle creates the list view's window before the selection below is set on
            // its items.
            _ = tmc.listView.Handle;
            // Every item is set, so only the named table ends up selected and any earlier
            // selection is cleared.
            foreach (ListViewItem i in tmc.listView.Items) i.Selected = (i.Tag as DbTable)?.Name == table;
            return tmc;
        }

        /// <summary>
        /// GetField returns null if the field is missing, and GetValue then throws.
        /// </summary>
        public static Bar Workbench(MainFrame frame) => (Bar)typeof(MainFrame).GetField("workBench", Any).GetValue(frame);
        /// <summary>
        /// Single demands exactly one tab with that name, which is how the tests check that tabs
        /// are reused.
        /// </summary>
        public static DockContainerItem Tab(MainFrame frame, string name) => Workbench(frame).Items.OfType<DockContainerItem>().Single(i => i.Name == name);
        public static T View<T>(MainFrame frame, string name) where T : Control => Assert.IsAssignableFrom<T>(Tab(frame, name).Control);

        // Runs act; each modal form it opens is handed to look and closed.
        public static void Modal(Action act, Action<Form> look)
        {
            // Application.Idle also fires inside a modal dialog's message loop, so each open modal
            // form is handed to look and closed there.
            EventHandler idle = (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { look(f); f.Close(); }
            };
            Application.Idle += idle;
            // The handler is removed even when act throws, so later tests are not affected by it.
            try { act(); } finally { Application.Idle -= idle; }
        }

        public static object Scalar(string sql) => Program.Connection.Provider.ExecuteScalar(sql);
        /// <summary>
        /// Convert.ToInt64 accepts the int or long that different providers return.
        /// </summary>
        public static long[] Ids(DataTable dt, string col = "id") => dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[col])).ToArray();
    }

    public class DataViewTests
    {
        [Theory, InlineData("sqlite"), InlineData("mariadb")]
        public void ViewDataShowsPagesWithShortLastPageAndReusesItsTab(string kind)
        {
            var frame = DataViewTestUtil.Open(kind);
            try
            {
                var tmc = DataViewTestUtil.Tables(frame, "dv_t");
                TestUtil.Click(tmc, "btnView_Click");
                var view = DataViewTestUtil.View<DefaultDataView>(frame, "dv_t");
                // With 10 rows per page, 25 rows give pages 1..10, 11..20 and 21..25, so LastPage
                // is 3.
                Assert.Equal(Enumerable.Range(1, 10).Select(i => (long)i), DataViewTestUtil.Ids(view.Table));
                Assert.Equal(25, view.TotalRows);
                Assert.Equal(3, view.LastPage);
                Assert.True(view.Editable);
                view.GoTo(view.LastPage);
                Assert.Equal(new long[] { 21, 22, 23, 24, 25 }, DataViewTestUtil.Ids(view.Table));
                // A page past the end is clamped to the last page.
                view.GoTo(99);
                Assert.Equal(3, view.CurrentPage);
                view.GoTo(2);
                Assert.Equal(11, DataViewTestUtil.Ids(view.Table)[0]);

                // Viewing the same table again reuses its tab instead of adding a second one.
                TestUtil.Click(tmc, "btnView_Click");
                Assert.Single(DataViewTestUtil.Workbench(frame).Items.OfType<DockContainerItem>(), i => i.Name == "dv_t");
                Assert.Equal("Data (dv_t)", DataViewTestUtil.Tab(frame, "dv_t").Text);
            }
            finally { TestUtil.Close(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mariadb")]
        public void EditDataSavesEditInsertAndDeleteAndKeepsTheGridOnError(string kind)
        {
            var frame = DataViewTestUtil.Open(kind);
            try
            {
                TestUtil.Click(DataViewTestUtil.Tables(frame, "dv_t"), "editDataToolStripMenuItem_Click");
                var view = TestUtil.Find<AdvancedDataEditor>(frame).Single().View;
                var dt = view.Table;
                // Row 1 is edited, row 2 deleted and id 100 added, and all three go in one save;
                // TotalRows stays 25 because one row is removed and one added.
                dt.Rows[0]["name"] = "changed";
                dt.Rows[1].Delete();
                dt.Rows.Add(100, "new");
                Assert.True(view.SaveData());
                Assert.Equal("changed", DataViewTestUtil.Scalar("SELECT name FROM dv_t WHERE id = 1"));
                Assert.Equal(0L, Convert.ToInt64(DataViewTestUtil.Scalar("SELECT COUNT(*) FROM dv_t WHERE id = 2")));
                Assert.Equal("new", DataViewTestUtil.Scalar("SELECT name FROM dv_t WHERE id = 100"));
                Assert.Equal(25, view.TotalRows);

                // Id 1 already exists, so this save fails and a single AdvancedMessageDialog is
                // shown.
                view.Table.Rows.Add(1, "duplicate key");
                view.Table.Rows[2]["name"] = "kept";
                var shown = new List<Form>();
                DataViewTestUtil.Modal(() => Assert.False(view.SaveData()), shown.Add);
                Assert.IsType<AdvancedMessageDialog>(Assert.Single(shown));
                // Both pending changes stay in the table after the failure, and the name of id 4
                // remains n4 in the database.
                Assert.Equal(2, view.Table.GetChanges().Rows.Count);
                Assert.Equal("n4", DataViewTestUtil.Scalar("SELECT name FROM dv_t WHERE id = 4"));
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void AdvancedViewShowsTheRowsFieldsAndTheColumnsSummary()
        {
            var frame = DataViewTestUtil.Open("sqlite");
            try
            {
                TestUtil.Click(DataViewTestUtil.Tables(frame, "dv_t"), "advantageDataViewMenuItem_Click");
                var view = DataViewTestUtil.View<AdvancedDataView>(frame, "dv_t");
                var grid = TestUtil.Find<DataGridView>(view).Single();
                // Column 1 of grid row 2 is the name of id 3, which the fields list shows as n3.
                grid.CurrentCell = grid[1, 2];
                var lists = TestUtil.Find<ListView>(view).ToList();
                Assert.Contains(lists[0].Items.Cast<ListViewItem>(), i => i.Text == "name" && i.SubItems[1].Text == "n3");
                var summary = lists[1].Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                // The summary covers the 10 names on page 1. Compared as strings, "n10" sorts
                // between "n1" and "n2", so Min is n1 and Max is n9.
                Assert.Equal("10", summary["Distinct"]);
                Assert.Equal("n1", summary["Min"]);
                Assert.Equal("n9", summary["Max"]);
                view.GoTo(3);
                Assert.Equal(5, view.Table.Rows.Count);
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void EveryDataViewTypeNameBuildsItsViewAndTreesPage()
        {
            var frame = DataViewTestUtil.Open("sqlite");
            try
            {
                var table = Program.Connection.Provider.CurrentDatabase[DbObjectType.Table].Single(t => t.Name == "dv_t");
                foreach (string name in Enum.GetNames(typeof(DataViewType)))
                {
                    frame.SelectData("dv_t", (DataViewType)Enum.Parse(typeof(DataViewType), name), table);
                    // Tree names map to TreeDataView, except TreeSuperDataView, which maps to
                    // TreeAdvancedDataView. JsonViewer also maps to TreeDataView, SuperDataView,
                    // NewWindow and AGrid map to AdvancedDataView, and every other name maps to
                    // DefaultDataView.
                    var expected = name == "TreeSuperDataView" ? typeof(TreeAdvancedDataView) : name.Contains("Tree") || name == "JsonViewer" ? typeof(TreeDataView)
                        : name == "SuperDataView" || name == "NewWindow" || name == "AGrid" ? typeof(AdvancedDataView) : typeof(DefaultDataView);
                    Assert.Equal(expected, DataViewTestUtil.Tab(frame, "dv_t").Control.GetType());
                }
                frame.SelectData("dv_t", DataViewType.Tree, table);
                var tree = DataViewTestUtil.View<TreeDataView>(frame, "dv_t");
                // Each row is one node per page, and each node has a child for each column,
                // formatted as "column: value".
                Assert.Equal(10, tree.Tree.Nodes.Count);
                Assert.Equal(new[] { "id: 1", "name: n1" }, tree.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                tree.GoTo(tree.LastPage);
                Assert.Equal(5, tree.Tree.Nodes.Count);
                Assert.Equal("id: 21", tree.Tree.Nodes[0].Nodes[0].Text);
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void SwitchingObjectOpensTheSiblingTableInTheSameTab()
        {
            var frame = DataViewTestUtil.Open("sqlite");
            try
            {
                TestUtil.Click(DataViewTestUtil.Tables(frame, "dv_t"), "btnView_Click");
                var view = DataViewTestUtil.View<DefaultDataView>(frame, "dv_t");
                var combo = TestUtil.Find<ToolStrip>(view).Single().Items.OfType<ToolStripComboBox>().Single();
                // Choosing dv_t2 in the view's toolbar combo loads it into the same control,
                // renames the tab and drops the dv_t tab.
                combo.SelectedItem = combo.Items.Cast<DbObject>().Single(o => o.Name == "dv_t2");
                var tab = DataViewTestUtil.Tab(frame, "dv_t2");
                Assert.Same(view, tab.Control);
                Assert.Equal("Data (dv_t2)", tab.Text);
                Assert.Equal(new long[] { 1, 2, 3 }, DataViewTestUtil.Ids(view.Table, "k"));
                Assert.DoesNotContain(DataViewTestUtil.Workbench(frame).Items.OfType<DockContainerItem>(), i => i.Name == "dv_t");
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void ViewOfADatabaseViewIsReadOnlyAndUnpaged()
        {
            var frame = DataViewTestUtil.Open("sqlite");
            try
            {
                var p = Program.Connection.Provider;
                // The view list is reloaded before dv_v is looked up in the current database.
                p.LoadViewList(true);
                frame.SelectData("dv_v", DataViewType.UseExisting, p.CurrentDatabase[DbObjectType.View].Single(v => v.Name == "dv_v"));
                var view = DataViewTestUtil.View<DefaultDataView>(frame, "dv_v");
                Assert.False(view.Editable);
                Assert.True(TestUtil.Find<DataGridView>(view).Single().ReadOnly);
                // All 25 rows arrive on one page despite the paging count of 10.
                Assert.Equal(25, view.Table.Rows.Count);
                Assert.Equal(1, view.LastPage);
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void PropertiesShowTheObjectReadOnly()
        {
            var frame = DataViewTestUtil.Open("sqlite");
            try
            {
                var p = Program.Connection.Provider;
                p.LoadTableList(true);
                var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(frame.serverControl).Single();
                // The properties command runs for both a table node and a category node added to
                // the server tree.
                foreach (DbObject obj in new DbObject[] { p.CurrentDatabase[DbObjectType.Table].Single(t => t.Name == "dv_t"), new DbObjectCategory("Tables", DbObjectType.Table, null) })
                {
                    var node = new DevComponents.AdvTree.Node(obj.Name) { Tag = obj };
                    tree.Nodes.Add(node);
                    tree.SelectedNode = node;
                    PropertyDescriptorCollection props = null;
                    object shown = null;
                    string title = null;
                    DataViewTestUtil.Modal(() => TestUtil.Click(frame.serverControl, "propertiesToolStripMenuItem_Click"), f =>
                    {
                        title = f.Text;
                        // The form must be a PropertyForm, and the object shown in its property
                        // grid is the one inspected.
                        shown = TestUtil.Find<PropertyGrid>(Assert.IsType<PropertyForm>(f)).Single().SelectedObject;
                        props = TypeDescriptor.GetProperties(shown);
                    });
                    Assert.Equal(obj.Name, title);
                    Assert.True(props.Count > 0);
                    Assert.All(props.Cast<PropertyDescriptor>(), d => Assert.True(d.IsReadOnly));
                    // Concatenating with "" turns a null definition into a string before Contains
                    // checks it.
                    if (obj is DbTable) Assert.Contains("CREATE TABLE", props["definition"].GetValue(shown) + "");
                }
            }
            finally { TestUtil.Close(frame); }
        }
    }
}
