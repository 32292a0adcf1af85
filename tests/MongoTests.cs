/*
 * Exercises the Mongo parts of MainFrame end to end: the connection tree and labels, the
 * Collections manager, paged document views and saved edits, the index manager, export and report,
 * and host information. The callback given to StartMongo runs MainFrame_Loading on the frame and
 * sets the paging count to 10, and the constructor then requires an open connection. Private
 * fields and handlers are reached through reflection, while Cmd and Count query the server
 * directly to confirm what the UI actions changed. Modal scripts the chain of modal windows that
 * an action opens, one step per window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win.Host;
using Cymevio.Database.Logic.Win.Index;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo.Data;
using Cymevio.Database.Shared.Win.DataView;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar;
using MongoDB.Bson;
using Xunit;

namespace DatabaseManager.Tests
{
    // Each test starts its own MongoDB stand-in (stubs/MongoServer) on a free port, fills database "shop"
    // (people: 25 documents, orders, system.js) and connects the program to it.
    public class MongoTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        readonly MongoServer.Server server = new MongoServer.Server(0);
        MainFrame frame;

        public MongoTests()
        {
            frame = TestUtil.StartMongo(server, "shop", f => {
                typeof(MainFrame).GetMethod("MainFrame_Loading", Any).Invoke(f, new object[] { f, EventArgs.Empty });
                // This is a global setting; with 10 per page, the 25 people fill pages of 10, 10
                // and 5.
                Program.appSettings.GeneralSettings.SqlPagingCount = 10;
            },
                "{ insert: 'people', documents: [" + string.Join(",", Enumerable.Range(1, 25).Select(i => "{ name: 'p" + i + "', n: " + i + ", addr: { city: 'c" + i % 3 + "' } }")) + "] }",
                "{ insert: 'orders', documents: [ { item: 'a' } ] }",
                "{ insert: 'system.js', documents: [ { _id: 'f', value: 1 } ] }");
            // Assert.True on a bool? fails on null, so a missing connection also fails the test.
            Assert.True(Program.Connection?.IsConnected);
        }

        public void Dispose()
        {
            frame.Disconnect();
            frame.Dispose();
            server.Stop();
        }

        BsonDocument Cmd(string json) => server.Execute("shop", BsonDocument.Parse(json));
        long Count(string filter) => Cmd("{ count: 'people', query: " + filter + " }")["n"].ToInt64();
        /// <summary>
        /// Looks only on the runtime type, not on its base types.
        /// </summary>
        static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
        /// <summary>
        /// Mnemonic markers are stripped, so "&amp;Yes" matches "Yes".
        /// </summary>
        static void Press(Form f, string text) => TestUtil.Find<Button>(f).First(b => b.Text.Replace("&", "") == text).PerformClick();
        static string[] Texts(ListView l) => l.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        /// <summary>
        /// Single fails if no tab, or more than one tab, carries the name.
        /// </summary>
        T Tab<T>(string name) => (T)(object)Get<Bar>(frame, "workBench").Items.OfType<DockContainerItem>().Single(i => i.Name == name).Control;

        // The Collections manager with the named collections selected.
        CollectionManagerControl Manager(params string[] select)
        {
            var cm = TestUtil.Find<CollectionManagerControl>(frame).Single();
            Select(cm.listView, select);
            return cm;
        }

        static void Select(ListView l, params string[] names)
        {
            // Reading Handle creates the native list view before the selection is set.
            _ = l.Handle;
            // Every item that is not named is deselected, and names without a matching item are
            // ignored.
            foreach (var i in l.Items.Cast<ListViewItem>().ToList()) i.Selected = names.Contains(i.Text);
        }

        // Runs open(); each step answers the next modal window on top, posted from a timer so that a window the step opens is seen too.
        // Returns each window's text (a message box keeps it in a field); a window beyond the steps is closed and fails the test.
        static List<string> Modal(Action open, params Action<Form>[] steps)
        {
            var texts = new List<string>();
            Form last = null;
            Exception failed = null;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) => {
                    var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                    // Only the previous window is skipped. A dialog that comes back on top after
                    // its message box closes therefore counts as a new window and takes the next
                    // step.
                    if (f == null || f == last) return;
                    last = f;
                    // Collects the texts of the child controls, plus the string fields declared on
                    // the form's own class.
                    texts.Add(f.Text + ": " + string.Join(" ", TestUtil.Find<Control>(f).Select(c => c.Text).Concat(f.GetType().GetFields(Any | BindingFlags.DeclaredOnly)
                        .Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f)))));
                    // texts has already been appended, so Count - 1 is this window's step; windows
                    // beyond the steps are closed.
                    var step = texts.Count <= steps.Length ? steps[texts.Count - 1] : x => x.Close();
                    // The step is posted so that it runs after this Tick returns. If it throws,
                    // the window is closed so that open() can return, and the exception is
                    // rethrown below.
                    f.BeginInvoke((Action)(() => { try { step(f); } catch (Exception ex) { failed = ex; f.Close(); } }));
                };
                timer.Start();
                open();
            }
            if (failed != null) throw failed;
            // Fewer windows than steps fail here, and so do extra windows; the collected texts
            // become the failure message.
            Assert.True(steps.Length == texts.Count, string.Join("\n", texts));
            return texts;
        }

        [Fact]
        public void ConnectShowsDatabasesCollectionsAndTheMongoTab()
        {
            Assert.True(Get<RibbonTabItem>(frame, "ribbonTabItemMongoDB").Visible);
            Assert.Equal("Collections", Get<ButtonItem>(frame, "btnTables").Text);
            Assert.Contains("mongo", Get<LabelItem>(frame, "lbConnection").Text);
            Assert.Contains("shop", Get<LabelItem>(frame, "lbDatabase").Text);
            var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(frame.serverControl).Single();
            // The database nodes sit two levels below the first root node.
            Assert.Equal(new[] { "admin", "shop" }, tree.Nodes[0].Nodes[0].Nodes.Cast<DevComponents.AdvTree.Node>().Select(n => n.Text));
            Assert.Equal(new[] { "orders", "people", "system.js" }, Texts(Manager().listView));

            // Switching the database changes the provider, the database label and the collections
            // listed.
            frame.serverControl.ChangeDatabase("admin");
            Assert.Equal("admin", Program.Connection.Provider.CurrentDatabaseName);
            Assert.Contains("admin", Get<LabelItem>(frame, "lbDatabase").Text);
            Assert.Equal(new[] { "system.version" }, Texts(Manager().listView));
        }

        [Fact]
        public void CollectionsManagerCreatesDropsFiltersAndCounts()
        {
            var cm = Manager();
            // SubItems[1] holds the document count.
            Assert.Equal("25", cm.listView.Items["people"].SubItems[1].Text);
            // The filter box is laid out at its width; typing in it filters.
            _ = Get<Bar>(cm, "bar1").Handle;
            // The filter's ToolStripItem is read from the ts field of BaseItem, and setting its
            // text drives the filter.
            var filter = (ToolStripItem)typeof(BaseItem).GetField("ts", Any).GetValue(Get<TextBoxItem>(cm, "tbFilter"));
            Assert.Equal(80, filter.Bounds.Width);
            // PEO matches people, so the filter ignores case.
            filter.Text = "PEO";
            Assert.Equal(new[] { "people" }, Texts(cm.listView));
            filter.Text = "";

            // An empty name and a taken one are refused; the dialog stays open for another name.
            Action<Form> name(string n) => f => { TestUtil.Find<TextBox>(f).Single().Text = n; Press(f, "OK"); };
            // The name dialog comes up three times: "" is refused and its message closed, "people"
            // is refused as taken and its message closed, and then "orders2" is accepted.
            Modal(() => TestUtil.Click(cm, "btnNew_Click"), name(""), f => f.Close(), name("people"), f => f.Close(), name("orders2"));
            Assert.Contains("orders2", Texts(cm.listView));
            Assert.Single(Cmd("{ listCollections: 1, filter: { name: 'orders2' } }")["cursor"]["firstBatch"].AsBsonArray);

            Manager("orders2", "orders");
            // One Yes drops both selected collections.
            Modal(() => TestUtil.Click(cm, "deleteToolStripMenuItem_Click"), f => Press(f, "Yes"));
            Assert.Equal(new[] { "people", "system.js" }, Texts(cm.listView));
            Manager("system.js");
            // system.js is refused after the confirmation; the second window carries the reason,
            // and the collection stays on the server.
            var texts = Modal(() => TestUtil.Click(cm, "deleteToolStripMenuItem_Click"), f => Press(f, "Yes"), f => f.Close());
            Assert.Contains("system collection", texts[1]);
            Assert.Equal(new[] { "people", "system.js" }, Cmd("{ listCollections: 1 }")["cursor"]["firstBatch"].AsBsonArray.Select(d => d["name"].AsString));

            // Counts follow inserts and deletes made elsewhere once the list is refreshed.
            Cmd("{ insert: 'people', documents: [ {}, {}, {}, {}, {} ] }");
            TestUtil.Click(cm, "btnRefresh_Click");
            Assert.Equal("30", cm.listView.Items["people"].SubItems[1].Text);
            // The five new documents have no n, so deleting n <= 10 with limit 0 removes only
            // p1..p10: 25 + 5 - 10 = 20.
            Cmd("{ delete: 'people', deletes: [ { q: { n: { $lte: 10 } }, limit: 0 } ] }");
            TestUtil.Click(cm, "btnRefresh_Click");
            Assert.Equal("20", cm.listView.Items["people"].SubItems[1].Text);
        }

        [Fact]
        public void DocumentsOpenPagedInTheViewsAndEditsAreSaved()
        {
            var cm = Manager("people");
            TestUtil.Click(cm, "btnView_Click");
            var tree = Tab<TreeDataView>("people");
            Assert.Equal(3, tree.LastPage);
            var ids = new List<string>();
            for (int p = 1; p <= 3; p++)
            {
                tree.GoTo(p);
                // Across the three pages, each of the 25 documents turns up with its own _id.
                ids.AddRange(tree.Tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Cast<TreeNode>().Single(c => c.Text.StartsWith("_id:")).Text));
            }
            Assert.Equal(25, ids.Distinct().Count());

            TestUtil.Click(cm, "btnTableView_Click");
            var grid = Tab<DefaultDataView>("people");
            Assert.Equal(10, grid.Table.Rows.Count);
            grid.Table.Rows[0]["name"] = "changed";
            // Setting addr to DBNull removes the field from that document, so 24 documents keep
            // addr.
            grid.Table.Rows[1]["addr"] = DBNull.Value;
            Assert.True(grid.SaveData());
            Assert.Equal(1, Count("{ name: 'changed' }"));
            Assert.Equal(24, Count("{ addr: { $exists: true } }"));

            TestUtil.Click(cm, "advantageTableViewToolStripMenuItem_Click");
            Assert.Equal(10, Tab<AdvancedDataView>("people").Table.Rows.Count);
        }

        [Fact]
        public void IndexManagerCreatesAndDropsIndexesAndUniqueRefusesDuplicates()
        {
            var cm = Manager("people");
            TestUtil.Click(cm, "btnIndexes_Click");
            var im = Tab<MongoIndexManagerControl>("IndexManager");
            var list = TestUtil.Find<ListView>(im).Single();
            Action<string> act = text => TestUtil.Find<ToolStrip>(im).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
            Assert.Equal(new[] { "_id_" }, Texts(list));

            Modal(() => act("New index"), f => {
                var fields = TestUtil.Find<CheckedListBox>(f).Single();
                Assert.Contains("addr.city", fields.Items.Cast<string>());
                fields.SetItemChecked(fields.Items.IndexOf("name"), true);
                // The only CheckBox outside the field list is ticked, and after OK the index shows
                // unique: True.
                TestUtil.Find<CheckBox>(f).Single(c => !(c.Parent is CheckedListBox)).Checked = true;
                Press(f, "OK");
            });
            Assert.Equal(new[] { "_id_", "name_1" }, Texts(list));
            Assert.Equal(new[] { "name_1", "{ \"name\" : 1 }", "unique: True" }, list.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

            // A new document with a taken name is refused.
            TestUtil.Click(cm, "btnTableView_Click");
            var grid = Tab<DefaultDataView>("people");
            // p2 is already a name, so the unique index refuses the insert: SaveData returns
            // false, its error window is closed and the count stays 25.
            var row = grid.Table.NewRow();
            row["name"] = "p2";
            grid.Table.Rows.Add(row);
            Modal(() => Assert.False(grid.SaveData()), f => f.Close());
            Assert.Equal(25, Count("{}"));

            Select(list, "name_1");
            Modal(() => act("Drop"), f => Press(f, "Yes"));
            Assert.Equal(new[] { "_id_" }, Texts(list));

            // Indexes made directly on the server appear in a new tab named "Indexes", in the
            // order the server lists them.
            Cmd("{ createIndexes: 'people', indexes: [ { key: { n: -1 }, name: 'n_-1' }, { key: { 'addr.city': 1 }, name: 'city' } ] }");
            frame.PopulateDbObjects(new DbObjectCategory("Indexes", DbObjectType.Index, null), new CollectionData("people", Program.Connection.Provider), false);
            Assert.Equal(new[] { "_id_", "n_-1", "city" }, Texts(TestUtil.Find<ListView>(Tab<MongoIndexManagerControl>("Indexes")).Single()));
            // Rebuild counts all three indexes, and drop-all removes the two that are not _id_.
            Assert.Contains("Rebuilt 3 index(es)", Modal(() => TestUtil.Click(cm, "reIndexToolStripMenuItem_Click"), f => f.Close())[0]);
            Assert.Contains("Dropped 2 index(es)", Modal(() => TestUtil.Click(cm, "dropAllIndexesToolStripMenuItem_Click"), f => f.Close())[0]);
            Assert.Single(Cmd("{ listIndexes: 'people' }")["cursor"]["firstBatch"].AsBsonArray);
        }

        [Fact]
        public void ExportAndReportWriteTheCollectionsDocuments()
        {
            var cm = Manager("people");
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mongo-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            // The first editable TextBox takes the folder path, and the second window reports the
            // row count.
            var done = Modal(() => TestUtil.Click(cm, "exportDataToolStripMenuItem_Click"), f => { TestUtil.Find<TextBox>(f).First(t => !t.ReadOnly).Text = dir; Press(f, "OK"); }, f => f.Close());
            Assert.Contains("25 row(s)", done[1]);
            var lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(dir, "people.csv"));
            // The file holds a header plus one line per document. The nested addr is written as
            // JSON with its quotes doubled, and p7 is in c1 because 7 % 3 is 1.
            Assert.Equal(26, lines.Length);
            Assert.Contains(lines, l => l.Contains("p7") && l.Contains("{ \"\"city\"\" : \"\"c1\"\" }"));

            Action<Form> item(string text) => f => TestUtil.Find<ToolStrip>(f).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
            // In the report window, Save... is clicked, the save dialog is confirmed and the
            // report window is closed.
            Modal(() => TestUtil.Click(cm, "viewReportToolStripMenuItem_Click"), item("Save..."), f => Press(f, "OK"), f => f.Close());
            string report = new System.IO.StreamReader(frame.LoadFileFromProject("Reports", "Collection Report.txt")).ReadToEnd();
            Assert.Contains("Documents", report);
            // The trailing space stops p1 from being found inside p10..p19.
            Assert.All(Enumerable.Range(1, 25), i => Assert.Contains("p" + i + " ", report));
        }

        [Fact]
        public void HostInfoShowsBuildStatusDatabasesAndStatistics()
        {
            TestUtil.Click(frame, "btnHost_Click");
            var info = Tab<MongoHostInfoForm>("Datasource");
            // Property rows are keyed by name, and ToDictionary throws if a name repeats.
            var props = TestUtil.Find<ListView>(info).First().Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
            Assert.Equal(MongoServer.Server.Version, props["Version"]);
            Assert.Contains("\"current\"", props["Connections"]);
            Assert.True(TimeSpan.Parse(props["Uptime"]) >= TimeSpan.Zero);
            var grids = TestUtil.Find<DataGridView>(info).Select(g => (DataTable)g.DataSource).ToList();
            Assert.Equal(new[] { "admin", "shop" }, grids[0].Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.True(grids[0].Rows.Cast<DataRow>().All(r => Convert.ToInt64(r["sizeOnDisk"]) > 0));
            // shop holds 25 people, one order and one system.js document, which makes 27 objects.
            Assert.Equal(27L, Convert.ToInt64(grids[1].Rows[0]["objects"]));
            Assert.Equal("shop", grids[1].Rows[0]["db"]);
        }
    }
}
