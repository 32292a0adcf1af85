/*
 * Starts the main frame with one connection added to its project, connects through the frame's
 * private handlers, and checks the server tree, the tabs, the toolbar state, host info,
 * maintenance and paging. Most tests use a SQLite file built fresh for the test; two use a MySQL
 * server named by environment variables. ConnectTestUtil.Run is the pump every UI step goes
 * through. It attaches a timer that answers modal forms and an OnConnect handler, runs an action,
 * and then calls DoEvents until a condition holds or the connect in progress ends, for at most 20
 * seconds. Start shows the frame through Run, and Stop disconnects the frame before disposing it.
 * Tree lookups match each path step by node name or text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win.Host;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls.Maintenance;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.SQLite;
using Cymevio.Framework.Data;
using DevComponents.AdvTree;
using Xunit;
using U = DatabaseManager.Tests.ConnectTestUtil;

namespace DatabaseManager.Tests
{
    static class ConnectTestUtil
    {
        // A SQLite file with tables person (3 rows) and city, a view, an index and a trigger.
        public static string MakeDb(string ext = ".db")
        {
            // Each call gets a unique file. The extension lets tests control how the provider
            // factory classifies the file.
            string file = Path.Combine(Path.GetTempPath(), "ct-" + Guid.NewGuid().ToString("N") + ext);
            var p = ProviderFactory.CreateProvider(ProviderType.SqlitePCL);
            p.Connect(ProviderFactory.GetConnectionString(file), true);
            foreach (string sql in new[] { "CREATE TABLE person(id INTEGER PRIMARY KEY, name TEXT, age INT)", "CREATE TABLE city(code TEXT PRIMARY KEY)",
                "CREATE VIEW adults AS SELECT * FROM person WHERE age >= 18", "CREATE INDEX ix_name ON person(name)",
                "CREATE TRIGGER trg AFTER INSERT ON person BEGIN SELECT 1; END", "INSERT INTO person(name, age) VALUES ('Ann', 30), ('Bob', 12), ('Cy', 45)" })
                p.ExecuteCommand(sql);
            // Disposing the provider closes the file, so later connects can open it.
            p.Dispose();
            return file;
        }

        /// <summary>
        /// Builds connection data named Local for a SQLite file.
        /// </summary>
        public static ConnectionData Sqlite(string file) =>
            new ConnectionData { ConnectionName = "Local", DatabaseFile = file, ConnectionString = ProviderFactory.GetConnectionString(file), ProviderType = ProviderType.SqlitePCL };

        /// <summary>
        /// The environment variables override the defaults. A password argument replaces the
        /// configured one, which lets a test force a failed login.
        /// </summary>
        public static ConnectionData Maria(string password = null) => new ConnectionData { ConnectionName = "Maria", DefaultDatabase = "dmtest", ProviderType = ProviderType.MySqlMono,
            ConnectionString = new DbConnectionStringBuilder { ["Server"] = Env("DM_MYSQL_HOST", "127.0.0.1"), ["User ID"] = Env("DM_DB_USER", "dmtest"),
                ["Password"] = password ?? Env("DM_DB_PASSWORD", "dmtest"), ["Database"] = "dmtest" }.ConnectionString };

        static string Env(string n, string d) => Environment.GetEnvironmentVariable(n) ?? d;

        // The program as a new process starts it, with the connection added to the project the way MainFrame.AddConnection adds it.
        public static MainFrame Start(ConnectionData cd)
        {
            // Program.Connection is static and shared by every test, so each frame starts from a
            // fresh empty ConnectionData.
            Program.Connection = new ConnectionData();
            var frame = Program.CreateMainFrame(new string[0]);
            frame.OpenProject(null);
            Program.CloseSplashScreen();
            if (cd != null) frame.projectControl.AddConnection(cd);
            // With done always true the wait loop runs zero times, so showing the frame costs one
            // DoEvents.
            Run(frame, frame.Show, null, () => true);
            return frame;
        }

        public static void Stop(MainFrame frame)
        {
            frame.Disconnect();
            frame.Dispose();
        }

        public static object F(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        /// <summary>
        /// Picks the overload by the runtime types of the arguments, so a null argument fails in
        /// GetType before any method is found.
        /// </summary>
        public static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
        /// <summary>
        /// The object itself is passed as sender, as the designer wiring of a handler would pass
        /// it.
        /// </summary>
        public static void Click(object o, string handler) => Call(o, handler, o, EventArgs.Empty);

        // Runs the action; every modal form that opens meanwhile goes to onModal (which closes it, else it is closed).
        // Then the events are pumped until done() or the connect in progress ends. A timer, as Mono raises no Idle in DoEvents.
        public static void Run(MainFrame frame, Action action, Action<Form> onModal = null, Func<bool> done = null)
        {
            bool finished = false;
            // Any status other than Continue ends the wait, for a success or a failure alike. |=
            // keeps finished true once it is set.
            ApplicationManager.ConnectionEventHandler h = (s, st, m, e) => finished |= st != ApplicationManager.ConnectionStatus.Continue;
            // A Windows Forms timer ticks on the UI thread, both during DoEvents and inside the
            // nested loop of a modal form.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                {
                    onModal?.Invoke(f);
                    // A form that onModal leaves open is closed, so the modal loop returns to the
                    // caller.
                    if (f.Visible) f.Close();
                }
            };
            frame.AppManager.OnConnect += h;
            timer.Start();
            try
            {
                action();
                // When done is given, it alone decides the end and finished is ignored; otherwise
                // the loop waits for the connect to end. Either way it stops after 20 s, and the
                // test's asserts then report what was reached.
                for (var end = DateTime.Now.AddSeconds(20); !(done?.Invoke() ?? finished) && DateTime.Now < end; System.Threading.Thread.Sleep(5))
                    Application.DoEvents();
                // One more pass handles messages posted by the last step before the caller
                // asserts.
                Application.DoEvents();
            }
            finally
            {
                // The timer is disposed and the handler detached so that neither acts during later
                // steps or tests.
                timer.Dispose();
                frame.AppManager.OnConnect -= h;
            }
        }

        /// <summary>
        /// Connects and returns only when the connect has succeeded or failed, or after 20 s.
        /// </summary>
        public static void Connect(MainFrame frame, ConnectionData cd) => Run(frame, () => frame.Connect(cd));

        // Whether focus comes to rest once the queued events have run. Focus pulled back and forth for ever keeps DoEvents from
        // returning: the thousandth entry into a control ends it with an exception.
        public static bool Settles(MainFrame frame)
        {
            int entered = 0;
            EventHandler count = delegate { if (++entered > 1000) throw new InvalidOperationException("Focus moves without end."); };
            // The controls are listed once, so controls created during the pumping are not
            // counted.
            var controls = TestUtil.Find<Control>(frame).ToList();
            foreach (Control c in controls) c.Enter += count;
            // 200 passes give queued focus changes time to run out. More than 1000 Enter events in
            // that time counts as focus that never settles.
            for (int i = 0; i < 200; i++) Application.DoEvents();
            foreach (Control c in controls) c.Enter -= count;
            return entered <= 1000;
        }

        public static AdvTree Tree(MainFrame frame) => (AdvTree)F(frame.serverControl, "mainTreeView");
        public static Node Find(MainFrame frame, params string[] path)
        {
            Node n = null;
            // The path is walked from the root nodes. Find(frame, host, "Databases", "main") takes
            // the host root, then its Databases child, then main. A name that is not found yields
            // null, and the next step then fails with a NullReferenceException.
            foreach (string name in path) n = (n == null ? Tree(frame).Nodes : n.Nodes).FirstOrDefault(x => x.Name == name || x.Text == name);
            return n;
        }
        /// <summary>
        /// A tab counts as open when the workBench bar holds an item with that name.
        /// </summary>
        public static bool Tab(MainFrame frame, string name) => ((DevComponents.DotNetBar.Bar)F(frame, "workBench")).Items.Contains(name);
        public static bool Enabled(MainFrame frame, string button) => ((DevComponents.DotNetBar.BaseItem)F(frame, button)).Enabled;
        public static string Label(MainFrame frame, string label) => ((DevComponents.DotNetBar.BaseItem)F(frame, label)).Text;

        // As a double-click on the node: it is selected first.
        public static void DoubleClick(MainFrame frame, Node n)
        {
            // The node is selected before the handler runs, as a real double-click selects it
            // first.
            Tree(frame).SelectedNode = n;
            Call(frame.serverControl, "mainTreeView_NodeDoubleClick", Tree(frame), new TreeNodeMouseEventArgs(n));
        }
        public static void Menu(MainFrame frame, Node n, string handler)
        {
            // The node is selected first, as a right-click would select it before the context-menu
            // handler runs.
            Tree(frame).SelectedNode = n;
            Click(frame.serverControl, handler);
        }
    }

    public class ConnectTests
    {
        [Fact]
        public void ConnectFromTheConnectDialogShowsTheHostAndEnablesTheProgram()
        {
            string file = U.MakeDb();
            var frame = U.Start(U.Sqlite(file));
            try
            {
                // Before any connect the table button is off.
                Assert.False(U.Enabled(frame, "btnTables"));
                // The connect dialog lists only the project's connection, and its accept button
                // starts the connect. The pump then waits for the connect to end.
                U.Run(frame, () => U.Click(frame, "btnConnect_Click"), f => {
                    var list = TestUtil.Find<ListBox>(f).Single();
                    Assert.Equal(new[] { "Local" }, list.Items.Cast<ConnectionData>().Select(c => c.ConnectionName));
                    f.AcceptButton.PerformClick();
                });
                var host = U.Tree(frame).Nodes.Single();
                // The host node shows the connection name followed by the file name in
                // parentheses.
                Assert.Equal("Local (" + Path.GetFileName(file) + ")", host.Text);
                var main = U.Find(frame, host.Text, "Databases", "main");
                Assert.Equal(new[] { "Tables", "Views", "Triggers", "Indexes", "Scripts", "Diagrams", "Searches", "Editors" }, main.Nodes.Select(n => n.Text));
                Assert.True(U.Tab(frame, "Tables"));
                Assert.Equal("Local/main - Database Manager", frame.Text);
                Assert.EndsWith("Local", U.Label(frame, "lbConnection"));
                Assert.EndsWith("main", U.Label(frame, "lbDatabase"));
                Assert.True(Program.Connection.IsConnected);
                var projectTree = (AdvTree)U.F(frame.projectControl, "projectTreeView");
                // The connection's node sits three levels down in the project tree and gains the
                // Connected: label.
                Assert.Equal("Local Connected:", projectTree.Nodes[0].Nodes[0].Nodes[0].Text.Trim());
                Assert.True(U.Enabled(frame, "btnTables") && U.Enabled(frame, "miMaintenance") && U.Enabled(frame, "btnViews"));
                // The procedures button stays off for this SQLite connection.
                Assert.False(U.Enabled(frame, "btnProcedures"));

                // The explorer's Project tab, its Server tab, then the [+] of Scripts: focus settles and is not pulled back and forth.
                var explorer = (DevComponents.DotNetBar.Bar)U.F(frame, "bar3");
                // Switches the explorer to the tab at index 1 and back to index 0 before the
                // Scripts node is expanded.
                explorer.SelectedDockTab = 1;
                explorer.SelectedDockTab = 0;
                U.Tree(frame).Focus();
                U.Find(frame, host.Text, "Databases", "main", "Scripts").Expand();
                Assert.True(U.Settles(frame));
            }
            finally { U.Stop(frame); }
        }

        [Theory]
        [InlineData("file", "file is not a database")]
        [InlineData("ext", "No provider opens the file")]
        [InlineData("type", "There is no Access provider")]
        [InlineData("password", "Access denied")]
        public void AFailedConnectShowsTheErrorAndLeavesTheProgramDisconnected(string kind, string message)
        {
            // The ext case uses .xyz, which no provider accepts. The other cases use .db with text
            // in place of a database.
            string file = Path.Combine(Path.GetTempPath(), "ct-" + Guid.NewGuid().ToString("N") + (kind == "ext" ? ".xyz" : ".db"));
            File.WriteAllText(file, "This is a text file and no database, as long as a database header.");
            // The password case needs the MySQL server and uses a wrong password. The type case
            // keeps the file but forces the Access provider.
            var cd = kind == "password" ? U.Maria("wrong") : U.Sqlite(file);
            if (kind == "type") cd.ProviderType = ProviderType.Access;
            // A working connection is made first, so the test also shows that a failed connect
            // leaves nothing of the old one.
            var good = U.Sqlite(U.MakeDb());
            var frame = U.Start(good);
            try
            {
                U.Connect(frame, good);
                Assert.True(U.Enabled(frame, "btnTables"));
                string shown = null;
                // The error dialog's text boxes are joined into one string. The wait ends as soon
                // as the dialog has been seen.
                U.Run(frame, () => frame.Connect(cd), f => shown = string.Join("", TestUtil.Find<TextBox>(f).Select(t => t.Text)), () => shown != null);
                Assert.Contains(message, shown);
                Assert.Contains("Provider:", shown);
                // ?. is used because the connection itself may be null after a failed connect.
                Assert.Null(Program.Connection?.Provider);
                Assert.Empty(U.Tree(frame).Nodes);
                Assert.False(U.Enabled(frame, "btnTables") || U.Enabled(frame, "biHostInfo"));
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void OpenDbOpensScriptsInEditorsAndConnectsDatabaseFiles()
        {
            // The script lies beside the database and has the same base name.
            string db = U.MakeDb(".sqlite"), sql = Path.ChangeExtension(db, ".sql");
            File.WriteAllText(sql, "SELECT 42;");
            var frame = U.Start(null);
            try
            {
                // The open dialog is used twice, first for the script and then for the database.
                foreach (string file in new[] { sql, db })
                    U.Run(frame, () => U.Click(frame, "btnOpenDb_Click"), f => {
                        // The path goes into the dialog's editable combo box. The Open button may
                        // carry an & mnemonic, which is removed before the compare.
                        TestUtil.Find<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        TestUtil.Find<Button>(f).First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    }, file == sql ? () => true : (Func<bool>)null);
                Assert.Contains(TestUtil.Find<Control>(frame), c => c.Text.Contains("SELECT 42;"));
                // A file opened this way shows only the file name in parentheses on its host node.
                Assert.Equal("(" + Path.GetFileName(db) + ")", U.Tree(frame).Nodes.Single().Text.Trim());
                Assert.True(U.Tab(frame, "Tables"));
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void DisconnectClosesTheConnectionsTabsAndAReconnectWorks()
        {
            var cd = U.Sqlite(U.MakeDb());
            var frame = U.Start(cd);
            try
            {
                U.Connect(frame, cd);
                // The query editor opened before the disconnect must still be open afterwards.
                frame.AddSqlQueryEditor("SELECT 1");
                U.Click(frame, "btnHost_Click");
                U.Click(frame.serverControl, "btnDisConnect_Click");
                // After the disconnect no connection is current and the connection data reports
                // not connected.
                Assert.Null(Program.Connection);
                Assert.False(cd.IsConnected);
                Assert.Empty(U.Tree(frame).Nodes);
                Assert.False(U.Tab(frame, "Tables") || U.Tab(frame, "Datasource"));
                Assert.Contains(TestUtil.Find<Control>(frame), c => c.Text == "SELECT 1");
                Assert.Equal("Database Manager", frame.Text);
                Assert.Equal("Connected:", U.Label(frame, "lbConnection").Trim());
                Assert.False(U.Enabled(frame, "btnTables"));

                // The connection node is selected in the project tree, so the menu's connect acts
                // on it.
                var node = ((AdvTree)U.F(frame.projectControl, "projectTreeView")).Nodes[0].Nodes[0].Nodes[0];
                ((AdvTree)U.F(frame.projectControl, "projectTreeView")).SelectedNode = node;
                U.Run(frame, () => U.Click(frame.projectControl, "connectToolStripMenuItem_Click"));
                // The reconnect reuses the same ConnectionData instance.
                Assert.Same(cd, Program.Connection);
                Assert.NotNull(U.Find(frame, U.Tree(frame).Nodes[0].Text, "Databases", "main", "Tables"));
                Assert.True(U.Enabled(frame, "btnTables"));
                // The project menu's disconnect empties the server tree again.
                U.Click(frame.projectControl, "disconnectToolStripMenuItem_Click");
                Assert.Empty(U.Tree(frame).Nodes);
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void BrowseLoadsFoldersOnceAndServesItsMenus()
        {
            var cd = U.Sqlite(U.MakeDb());
            var frame = U.Start(cd);
            try
            {
                U.Connect(frame, cd);
                string host = U.Tree(frame).Nodes[0].Text;
                // The host node holds the connection data: a double-click on it opens nothing.
                U.DoubleClick(frame, U.Tree(frame).Nodes[0]);
                var tables = U.Find(frame, host, "Databases", "main", "Tables");
                // Expanding twice must list the tables once, with no duplicates from the second
                // expand.
                tables.Expand();
                tables.Expand();
                // Tables come in name order, so city comes before person.
                Assert.Equal(new[] { "city", "person" }, tables.Nodes.Select(n => n.Text));
                var columns = U.Find(frame, host, "Databases", "main", "Tables", "person", "Columns");
                columns.Expand();
                // Columns keep their table order and show their declared types.
                Assert.Equal(new[] { "id (INTEGER)", "name (TEXT)", "age (INT)" }, columns.Nodes.Select(n => n.Text));

                U.DoubleClick(frame, U.Find(frame, host, "Databases", "main", "Views"));
                Assert.True(U.Tab(frame, "Views"));
                Assert.Equal(new[] { "adults" }, U.Find(frame, host, "Databases", "main", "Views").Nodes.Select(n => n.Text));

                // The table is created through the provider directly, so the tree shows it only
                // after the refresh.
                Program.Connection.Provider.ExecuteCommand("CREATE TABLE zoo(id INTEGER)");
                U.Menu(frame, tables, "refreshItemsToolStripMenuItem_Click");
                Assert.Equal(new[] { "city", "person", "zoo" }, tables.Nodes.Select(n => n.Text));

                // After the refresh the order is city, person, zoo, so index 1 is person.
                var person = tables.Nodes[1];
                Assert.Same(U.F(frame.serverControl, "cmsTable"), person.ContextMenu);
                Assert.Equal(eNodeExpandVisibility.Visible, person.ExpandVisibility);
                Assert.Contains(person.Nodes, n => n.Text == "Columns");
                U.Menu(frame, person, "copyToolStripMenuItem_Click");
                // Copy puts the table name on the clipboard.
                Assert.Equal("person", Clipboard.GetText());
                object shown = null;
                // The properties dialog holds one PropertyGrid. Its object is taken while the
                // dialog is open, and then the dialog is closed.
                U.Run(frame, () => U.Menu(frame, person, "propertiesToolStripMenuItem_Click"), f => shown = TestUtil.Find<PropertyGrid>(f).Single().SelectedObject, () => true);
                Assert.Equal("person", TypeDescriptor(shown, "name"));
                Assert.Contains("CREATE TABLE person", TypeDescriptor(shown, "definition"));
            }
            finally { U.Stop(frame); }
        }

        /// <summary>
        /// Reads a property through its descriptor, which also works for objects exposing
        /// properties by a custom descriptor. An unknown name gives null and then a
        /// NullReferenceException.
        /// </summary>
        static string TypeDescriptor(object o, string name) => Convert.ToString(System.ComponentModel.TypeDescriptor.GetProperties(o)[name].GetValue(o));

        [Fact]
        public void ChangeDatabaseMakesTheNodeCurrentAndClosesTheOldTabs()
        {
            // Needs the MySQL server with the databases dmtest and sys.
            var cd = U.Maria();
            var frame = U.Start(cd);
            try
            {
                U.Connect(frame, cd);
                var databases = U.Find(frame, U.Tree(frame).Nodes[0].Text, "Databases");
                U.Click(frame, "miViewManager_Click");
                Assert.True(U.Tab(frame, "Views"));
                // Stores a one-byte script in the project under Scripts for the database current
                // at that moment.
                frame.StoreFileToProject("Scripts", "a.sql", new MemoryStream(new byte[] { 65 }));
                var scripts = databases.Nodes.First(n => n.Text == "dmtest").Nodes.First(n => n.Text == "Scripts");
                scripts.Expand();
                // The node of the old database's script is kept to be opened after the switch.
                var stale = scripts.Nodes.Single(n => n.Text == "a.sql");
                var other = databases.Nodes.First(n => n.Text == "sys");
                // A double-click on the sys node makes it the current database.
                U.DoubleClick(frame, other);
                // The project lists the new database's files alone; one of the old database's is not found and opens nothing.
                var otherScripts = other.Nodes.First(n => n.Text == "Scripts");
                otherScripts.Expand();
                Assert.Empty(otherScripts.Nodes);
                var errors = new List<string>();
                // The kept node is double-clicked through the handler without being selected. The
                // one modal form that opens, an error, is recorded and closed.
                U.Run(frame, () => U.Call(frame.serverControl, "mainTreeView_NodeDoubleClick", U.Tree(frame), new TreeNodeMouseEventArgs(stale)), f => errors.Add(f.Text), () => true);
                Assert.Single(errors);
                Assert.Equal("sys", Program.Connection.Provider.CurrentDatabaseName);
                Assert.Same(other, frame.serverControl.CurrentTreeNode);
                // The old database node loses its children.
                Assert.Empty(databases.Nodes.First(n => n.Text == "dmtest").Nodes);
                Assert.Equal("Tables", other.Nodes[0].Text);
                Assert.Contains(other.Nodes[0].Nodes, n => n.Text == "sys_config");
                Assert.False(U.Tab(frame, "Views"));
                Assert.True(U.Tab(frame, "Tables"));
                Assert.Equal("Maria/sys - Database Manager", frame.Text);
                Assert.EndsWith("sys", U.Label(frame, "lbDatabase"));
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void HostInfoShowsTheFileAndItsObjects()
        {
            string file = U.MakeDb();
            var cd = U.Sqlite(file);
            var frame = U.Start(cd);
            try
            {
                U.Connect(frame, cd);
                U.Click(frame, "btnHost_Click");
                // The host info form is a child control of the frame and not a separate window.
                var info = TestUtil.Find<SQLiteHostInfoForm>(frame).Single();
                // Each row maps its first column to its second column.
                var rows = TestUtil.Find<ListView>(info).Single().Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                Assert.Equal(file, rows["File"]);
                // MakeDb creates two tables, person and city, and one view, adults.
                Assert.Equal("2", rows["Tables"]);
                Assert.Equal("1", rows["Views"]);
                // The size is shown in exact bytes and matches the length on disk.
                Assert.Equal(new FileInfo(file).Length + " bytes", rows["File size"]);
                Assert.StartsWith("3.", rows["SQLite version"]);
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void SqliteMaintenanceRunsEachCommandOnTheFile()
        {
            var cd = U.Sqlite(U.MakeDb());
            var frame = U.Start(cd);
            try
            {
                U.Connect(frame, cd);
                Program.Connection.Provider.ExecuteCommand("DELETE FROM person");
                U.Click(frame, "miMaintenance_Click");
                var control = TestUtil.Find<SQLiteControl>(frame).Single();
                var grid = TestUtil.Find<DataGridView>(control).Single();
                // OnClick is called with EventArgs.Empty, which selects the OnClick(EventArgs)
                // overload by its argument type.
                void Press(string text) => U.Call(TestUtil.Find<Button>(control).Single(b => b.Text == text), "OnClick", EventArgs.Empty);
                Press("Integrity check");
                // The integrity check puts its result in the first cell, ok for a sound file.
                Assert.Equal("ok", ((DataTable)grid.DataSource).Rows[0][0]);
                foreach (string c in new[] { "VACUUM", "ANALYZE", "REINDEX" })
                {
                    Press(c);
                    // Each command reports its own name and done in the first two columns.
                    Assert.Equal(new object[] { c, "done" }, ((DataTable)grid.DataSource).Rows[0].ItemArray.Take(2));
                }
                // ANALYZE creates the sqlite_stat1 table in SQLite. COUNT(*) comes back as a
                // 64-bit integer, hence 1L.
                Assert.Equal(1L, Program.Connection.Provider.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'sqlite_stat1'"));
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void PagedSelectReturnsThePagesRows()
        {
            var p = ProviderFactory.CreateProvider(ProviderType.SqlitePCL);
            p.Connect(ProviderFactory.GetConnectionString(U.MakeDb()), false);
            // The table now has five rows in id order: Ann, Bob, Cy, Di, Ed.
            p.ExecuteCommand("INSERT INTO person(name, age) VALUES ('Di', 1), ('Ed', 2)");
            IEnumerable<object> Names(DataSelectResult r) => ((DataTable)r.Data).Rows.Cast<DataRow>().Select(x => x["name"]);
            // Pages are numbered from 1. Page 2 of size 2 holds rows 3 and 4, Cy and Di.
            var page2 = p.LoadData("person", "SELECT * FROM person ORDER BY id;", 2, 2);
            Assert.Equal(new[] { "Cy", "Di" }, Names(page2));
            // Asking for page 3 of the same result by its Id gives row 5, Ed, alone.
            Assert.Equal(new[] { "Ed" }, Names(p.LoadData(page2.Id, 3)));
            // One page of size 10 holds all five rows.
            Assert.Equal(5, Names(p.LoadData("person", 1, 10)).Count());
            Assert.Equal(5, Names(p.LoadData("person", "SELECT * FROM person")).Count());
            p.Dispose();
        }

        [Theory]
        [InlineData(".db", true)]
        [InlineData(".db3", true)]
        [InlineData(".SQLITE", true)]
        [InlineData(".dat", true)]
        [InlineData(".xyz", false)]
        public void TheFactoryPicksTheProviderByFile(string ext, bool sqlite)
        {
            // MakeDb writes a real SQLite file with any extension; .SQLITE shows that the
            // extension test ignores case. For .xyz the file is replaced by text, and the factory
            // then throws.
            string file = U.MakeDb(ext);
            if (!sqlite) File.WriteAllText(file, "text");
            if (sqlite) Assert.IsType<SQLiteProvider>(ProviderFactory.CreateProvider(file));
            else Assert.Throws<NotSupportedException>(() => ProviderFactory.CreateProvider(file));
        }
    }
}
