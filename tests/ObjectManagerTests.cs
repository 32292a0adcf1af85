/*
 * ObjectManagerTestUtil builds a fresh schema for each test on SQLite, MariaDB or PostgreSQL,
 * connects a MainFrame to it, and drives the object manager tabs through their ListView rows and
 * ToolStrip action texts. Start cleans, creates the objects and waits for the connection; Stop
 * disconnects, disposes the frame and cleans again. Exec and Query go through a separate provider
 * opened on Cd, so each test confirms the UI's changes in the database itself. Cd is static, so
 * these helpers act on the connection of the latest Start, and every '#' in names and SQL becomes
 * S.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win.Index;
using Cymevio.Database.Logic.Win.Relation;
using Cymevio.Database.Logic.Win.Table;
using Cymevio.Database.Logic.Win.Trigger;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Framework.Data;
using Xunit;
using U = DatabaseManager.Tests.ObjectManagerTestUtil;

namespace DatabaseManager.Tests
{
    // A SQLite file or the dmtest database of MariaDB ("mysql") or PostgreSQL ("pg"), with tables a# (id, name) and b# (id, a_id),
    // view v#, trigger t# on a# and, on the servers, procedure p#; # is this run's S.
    static class ObjectManagerTestUtil
    {
        /// <summary>
        /// The first 8 hex digits of a new Guid, fixed for the whole process; a# becomes "a"
        /// followed by those digits.
        /// </summary>
        public static readonly string S = Guid.NewGuid().ToString("N").Substring(0, 8);
        static string Env(string n, string d) => Environment.GetEnvironmentVariable(n) ?? d;

        public static ConnectionData Data(string kind, string file)
        {
            if (kind == "sqlite")
                return new ConnectionData { DatabaseFile = file, ConnectionString = ProviderFactory.GetConnectionString(file), ProviderType = ProviderType.SqlitePCL };
            bool pg = kind == "pg";
            // The key names differ by provider: Host and Username for PostgreSQL, Server and User
            // ID for MySQL. User and password fall back to dmtest, and the database is always
            // dmtest.
            var b = new DbConnectionStringBuilder { [pg ? "Host" : "Server"] = Env(pg ? "DM_PG_HOST" : "DM_MYSQL_HOST", "127.0.0.1"), [pg ? "Username" : "User ID"] = Env("DM_DB_USER", "dmtest"),
                ["Password"] = Env("DM_DB_PASSWORD", "dmtest"), ["Database"] = "dmtest" };
            // Any kind other than "sqlite" and "pg" gets the MySQL provider.
            return new ConnectionData { ConnectionName = "om", ConnectionString = b.ConnectionString, DefaultDatabase = "dmtest", ProviderType = pg ? ProviderType.PostgreNpg : ProviderType.MySqlMono };
        }

        public static DatabaseProvider Direct(ConnectionData cd)
        {
            // A new provider that is separate from the frame's connection; callers dispose it.
            var p = ProviderFactory.CreateProvider(cd.ProviderType);
            p.Connect(cd.ConnectionString, false);
            return p;
        }

        /// <summary>
        /// Statements are separated by '|'. SQLite's trigger fires AFTER and the servers' triggers
        /// fire BEFORE, as the Triggers test expects. PostgreSQL needs the trigger function f#
        /// before t#, so the order within the string matters.
        /// </summary>
        static readonly Dictionary<string, string> Setup = new Dictionary<string, string> {
            ["sqlite"] = "CREATE TRIGGER t# AFTER INSERT ON a# BEGIN UPDATE a# SET name = 'x' WHERE id = NEW.id; END",
            ["mysql"] = "CREATE TRIGGER t# BEFORE INSERT ON a# FOR EACH ROW SET NEW.name = 'x'|CREATE PROCEDURE p#(IN n INT) SELECT 1",
            ["pg"] = "CREATE FUNCTION f#() RETURNS trigger AS 'BEGIN RETURN NEW; END' LANGUAGE plpgsql|CREATE TRIGGER t# BEFORE INSERT ON a# FOR EACH ROW EXECUTE FUNCTION f#()" +
                "|CREATE FUNCTION p#() RETURNS int AS 'SELECT 1' LANGUAGE sql" };

        public static ConnectionData Cd;

        public static MainFrame Start(string kind)
        {
            // The temporary file path is used only for SQLite, so each SQLite run gets a new,
            // empty file.
            Cd = Data(kind, Path.Combine(Path.GetTempPath(), "om-" + Guid.NewGuid().ToString("N") + ".db"));
            // Clean first removes leftovers with these names on a server; for SQLite it returns at
            // once.
            Clean();
            // v# reads a#, so the tables come first, and the kind's trigger and procedure
            // statements run last.
            Exec("CREATE TABLE a# (id INTEGER PRIMARY KEY, name VARCHAR(20))|CREATE TABLE b# (id INTEGER PRIMARY KEY, a_id INTEGER)|CREATE VIEW v# AS SELECT id, name FROM a#|" + Setup[kind]);
            Program.Connection = new ConnectionData();
            var frame = Program.CreateMainFrame(new string[0]);
            frame.OpenProject(null);
            Program.CloseSplashScreen();
            // Connect runs inside Modal, so the first modal window it shows is answered with
            // Continue, and any later ones are recorded and closed.
            Modal(() => { frame.Show(); frame.Connect(Cd); }, trial => Press(trial, "Continue"));
            // Pumps messages for up to 20 seconds until a TableManagerControl exists, which is
            // taken as the sign that connecting has finished.
            for (var end = DateTime.Now.AddSeconds(20); !TestUtil.Find<TableManagerControl>(frame).Any(); Application.DoEvents())
                Assert.True(DateTime.Now < end, "not connected");
            return frame;
        }

        public static void Stop(MainFrame frame)
        {
            // Dispose and Clean still run when Disconnect throws.
            try { frame.Disconnect(); }
            finally { frame.Dispose(); Clean(); }
        }

        static void Clean()
        {
            if (Cd.ProviderType == ProviderType.SqlitePCL) return;
            bool pg = Cd.ProviderType == ProviderType.PostgreNpg;
            // The view goes before its table, and b# goes before a#. On PostgreSQL, dropping a#
            // also removes t#, so f# can be dropped afterwards. A failing statement is skipped so
            // that the rest still run.
            foreach (var sql in ("DROP VIEW IF EXISTS v#|DROP TABLE IF EXISTS b#|DROP TABLE IF EXISTS a#|" + (pg ? "DROP FUNCTION IF EXISTS p#()|DROP FUNCTION IF EXISTS f#()" : "DROP PROCEDURE IF EXISTS p#")).Split('|'))
                try { Exec(sql); } catch (DbException) { }
        }

        public static object Exec(string sql)
        {
            using (var p = Direct(Cd))
            {
                object r = null;
                // '#' becomes S across the whole text before it is split. The result is the scalar
                // of the last statement, such as a COUNT(*) that the tests read.
                foreach (var s in sql.Replace("#", S).Split('|')) r = p.ExecuteScalar(s);
                return r;
            }
        }

        public static DataTable Query(string sql) { using (var p = Direct(Cd)) return p.ExecuteQuery(sql.Replace("#", S)); }

        public static T Manager<T>(MainFrame frame) where T : Control => TestUtil.Find<T>(frame).Last();

        public static void Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);

        public static ListView List(Control m) => TestUtil.Find<ListView>(m).First();

        public static List<string[]> Rows(Control m) =>
            List(m).Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text).ToArray()).ToList();

        /// <summary>
        /// Returns null when no row has that name, which the tests use to prove a drop.
        /// </summary>
        public static string[] Row(Control m, string name) => Rows(m).FirstOrDefault(r => r[0] == name.Replace("#", S));

        public static void Select(Control m, string name)
        {
            foreach (ListViewItem i in List(m).Items) i.Selected = i.Text == name.Replace("#", S);
        }

        public static ToolStripItem Action(Control m, string text) => TestUtil.Find<ToolStrip>(m).First().Items.Cast<ToolStripItem>().First(i => i.Text == text);

        // Clicks an action and answers the modal forms it opens in turn; the others are closed, their text returned.
        public static List<string> Click(Control m, string action, params Action<Form>[] answers) => Modal(() => Action(m, action).PerformClick(), answers);

        public static List<string> Modal(Action act, params Action<Form>[] answers)
        {
            var seen = new List<Form>();
            var texts = new List<string>();
            // A timer, not Application.Idle: Mono raises no Idle in a dialog opened within Application.DoEvents.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                // Every visible modal form is handled on each tick. The list is copied because
                // closing a form changes OpenForms.
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    // A form that is still open on a later tick is closed, so an answer that
                    // leaves its window up cannot stall the test.
                    if (seen.Contains(f)) { f.Close(); continue; }
                    seen.Add(f);
                    // The first windows get the answers in order. Later windows are recorded by
                    // their labels and text boxes and then closed, so Assert.Empty means no
                    // unexpected window appeared and Assert.Single means exactly one.
                    if (seen.Count <= answers.Length) { answers[seen.Count - 1](f); continue; }
                    texts.Add(f.Text + ": " + string.Join(" ", TestUtil.Find<Control>(f).Where(c => c is Label || c is TextBoxBase).Select(c => c.Text)));
                    f.Close();
                }
            };
            timer.Start();
            // act runs, and then the queue is pumped five times. The timer is disposed even if act
            // throws, so its ticks cannot reach later tests.
            try { act(); for (int i = 0; i < 5; i++) Application.DoEvents(); }
            finally { timer.Dispose(); }
            return texts;
        }

        public static void Press(Form f, string text) => TestUtil.Find<Button>(f).First(b => b.Text.Replace("&", "") == text).PerformClick();

        public static Action<Form> Yes => f => Press(f, "Yes");

        // Fills an object dialog: its text boxes in turn, the columns of its column lists (one "a,b" for each list), its check boxes; then OK.
        public static Action<Form> Fill(string[] texts, string[] columns = null, bool check = false) => f => {
            var boxes = TestUtil.Find<TextBox>(f).ToList();
            // Text boxes are filled in the order that TestUtil.Find returns them.
            for (int i = 0; i < texts.Length; i++) boxes[i].Text = texts[i].Replace("#", S);
            var lists = TestUtil.Find<CheckedListBox>(f).ToList();
            // columns needs one entry per CheckedListBox. Each item is checked exactly when its
            // name is in that entry, so "name,id" and "id,name" check the same items.
            for (int k = 0; k < lists.Count; k++)
                for (int i = 0; i < lists[k].Items.Count; i++) lists[k].SetItemChecked(i, columns[k].Split(',').Contains(lists[k].Items[i]));
            // Every CheckBox gets the same state.
            foreach (var c in TestUtil.Find<CheckBox>(f)) c.Checked = check;
            Press(f, "OK");
        };

        /// <summary>
        /// Reads the text of the first text box in each open SQL query tab, to see which scripts
        /// the actions produced.
        /// </summary>
        public static List<string> Editors(MainFrame frame) => TestUtil.Find<SqlQueryControl>(frame).Select(c => TestUtil.Find<TextBoxBase>(c).First().Text).ToList();
    }

    public class ObjectManagerTests
    {
        [Theory, InlineData("sqlite"), InlineData("mysql")]
        public void DatabasesListCreateDropAndMakeCurrent(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                U.Call(frame, "biDatabases_Click", frame, EventArgs.Empty);
                var m = U.Manager<DatabaseManagerControl>(frame);
                string current = Program.Connection.Provider.CurrentDatabaseName;
                // Column 2 marks the current database with Yes, and column 1 must not be empty.
                Assert.Equal("Yes", U.Row(m, current)[2]);
                Assert.NotEqual("", U.Row(m, current)[1]);
                if (kind == "sqlite")
                {
                    // SQLite has no New database action; returning here still runs the finally
                    // block.
                    Assert.False(U.Action(m, "New database").Enabled);
                    return;
                }
                var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(frame.serverControl).First();
                // Database names are read from the Name of the nodes two levels below the first
                // root.
                Func<string[]> treeDbs = () => tree.Nodes[0].Nodes[0].Nodes.Cast<DevComponents.AdvTree.Node>().Select(n => n.Name).ToArray();
                string db = "om" + U.S;
                Assert.Empty(U.Click(m, "New database", U.Fill(new[] { db })));
                Assert.NotNull(U.Row(m, db));
                Assert.Contains(db, treeDbs());

                U.Select(m, current);
                // No answers are given, so the single window that Drop shows for the current
                // database is recorded and closed, and the database is kept.
                Assert.Single(U.Click(m, "Drop"));
                Assert.NotNull(U.Row(m, current));

                U.Select(m, db);
                // Make current moves both the provider and the server tree to db. The test
                // switches back before it drops db.
                U.Click(m, "Make current");
                Assert.Equal(db, Program.Connection.Provider.CurrentDatabaseName);
                Assert.Equal(db, frame.serverControl.CurrentTreeNode.Name);
                frame.serverControl.ChangeDatabase(current);

                U.Call(frame, "biDatabases_Click", frame, EventArgs.Empty);
                m = U.Manager<DatabaseManagerControl>(frame);
                U.Select(m, db);
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                Assert.Null(U.Row(m, db));
                Assert.DoesNotContain(db, treeDbs());
            }
            finally
            {
                // om# is dropped here as well, so a test that stops early leaves no database
                // behind; a DbException is ignored so that Stop still runs.
                try { U.Exec("DROP DATABASE IF EXISTS om#"); } catch (DbException) { }
                U.Stop(frame);
            }
        }

        [Theory, InlineData("sqlite"), InlineData("pg")]
        public void ViewsShowEditNewAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                U.Call(frame, "miViewManager_Click", frame, EventArgs.Empty);
                var m = U.Manager<ViewManagerControl>(frame);
                U.Select(m, "v#");
                // Viewing the data opens a grid and no other window.
                Assert.Empty(U.Click(m, "View data"));
                Assert.NotNull(TestUtil.Find<DataGridView>(frame).FirstOrDefault());
                U.Click(m, "Edit");
                U.Click(m, "New view");
                // Edit and New view leave an ALTER VIEW script for v# and a CREATE VIEW script
                // among the open editors.
                var editors = U.Editors(frame);
                Assert.Contains(editors, e => e.StartsWith("ALTER VIEW") && e.Contains("v" + U.S));
                Assert.Contains(editors, e => e.StartsWith("CREATE VIEW"));
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                Assert.Null(U.Row(m, "v#"));
                // The catalog is queried directly to confirm that the view is gone.
                Assert.Equal(0, U.Query(kind == "pg" ? "SELECT * FROM pg_views WHERE viewname = 'v#'" : "SELECT * FROM sqlite_master WHERE name = 'v#'").Rows.Count);
            }
            finally { U.Stop(frame); }
        }

        [Theory, InlineData("mysql"), InlineData("pg")]
        public void ProceduresRunEditNewAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                U.Call(frame, "miProcManager_Click", frame, EventArgs.Empty);
                var m = U.Manager<ProcedureManagerControl>(frame);
                // Column 2 holds the parameters: "IN n int" on MySQL, from p#(IN n INT), and none
                // on PostgreSQL, where the empty prefix always matches.
                Assert.StartsWith(kind == "pg" ? "" : "IN n int", U.Row(m, "p#")[2]);
                U.Select(m, "p#");
                U.Click(m, "Run");
                U.Click(m, "Edit");
                U.Click(m, "New procedure");
                // The three actions leave a call script (SELECT * FROM the quoted function on
                // PostgreSQL, CALL on MySQL), p#'s CREATE with its body SELECT 1, and a CREATE
                // template containing new_.
                var editors = U.Editors(frame);
                Assert.Contains((kind == "pg" ? "SELECT * FROM \"p#\"()" : "CALL `p#`()").Replace("#", U.S), editors);
                Assert.Contains(editors, e => e.StartsWith("CREATE") && e.Contains("p" + U.S) && e.Contains("SELECT 1"));
                Assert.Contains(editors, e => e.StartsWith("CREATE") && e.Contains("new_"));
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                Assert.Null(U.Row(m, "p#"));
                Assert.Equal(0, U.Query(kind == "pg" ? "SELECT * FROM pg_proc WHERE proname = 'p#'" : "SELECT * FROM information_schema.ROUTINES WHERE ROUTINE_NAME = 'p#'").Rows.Count);
            }
            finally { U.Stop(frame); }
        }

        static T FromTables<T>(MainFrame frame, string handler, string table) where T : Control
        {
            // Selects the table in the first TableManagerControl, runs the named handler and
            // returns the newest manager of type T.
            var tables = TestUtil.Find<TableManagerControl>(frame).First();
            foreach (ListViewItem i in TestUtil.Find<ListView>(tables).First().Items) i.Selected = i.Text == table.Replace("#", U.S);
            U.Call(tables, handler, tables, EventArgs.Empty);
            return U.Manager<T>(frame);
        }

        [Theory, InlineData("sqlite"), InlineData("mysql")]
        public void ColumnsAddAlterAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                var m = FromTables<ColumnManagerControl>(frame, "btnColumnManager_Click", "a#");
                // Cells 0, 2, 3 and 4 of the name row are the name, length 20, nullable YES and an
                // empty key cell; id shows PK instead.
                Assert.Equal(new[] { "name", "20", "YES", "" }, new[] { 0, 2, 3, 4 }.Select(i => U.Row(m, "name")[i]));
                Assert.Equal("PK", U.Row(m, "id")[4]);
                // The dialog's text boxes take the name, type and default, and every check box is
                // ticked.
                Assert.Empty(U.Click(m, "Add column", U.Fill(new[] { "city", "VARCHAR(30)", "'Oslo'" }, check: true)));
                Assert.Equal(new[] { "30", "YES" }, U.Row(m, "city").Skip(2).Take(2));
                U.Select(m, "city");
                // Altering city with the name town renames the column.
                Assert.Empty(U.Click(m, "Alter column", U.Fill(new[] { "town", "VARCHAR(30)", "'Oslo'" }, check: true)));
                Assert.NotNull(U.Row(m, "town"));
                U.Select(m, "town");
                Assert.Empty(U.Click(m, "Drop column", U.Yes));
                Assert.Equal(new[] { "id", "name" }, U.Rows(m).Select(r => r[0]));
                // The provider's own column list confirms that the added column is gone.
                Assert.Equal(new[] { "id", "name" }, Program.Connection.Provider.GetColumnDefs("a" + U.S).Select(c => c.Name));
            }
            finally { U.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("pg")]
        public void IndexesCreateAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                var m = FromTables<IndexManagerControl>(frame, "btnIndexes_Click", "a#");
                // Both columns are checked, whatever order they are named in, and with every check
                // box ticked the last column shows Yes. Quotes are stripped before comparing.
                Assert.Empty(U.Click(m, "New index", U.Fill(new[] { "ix#" }, new[] { "name,id" }, true)));
                Assert.Equal(new[] { "ix" + U.S, "a" + U.S, "id, name", "Yes" }, U.Row(m, "ix#").Select(x => x.Replace("\"", "")));
                U.Select(m, "ix#");
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                Assert.Null(U.Row(m, "ix#"));
                Assert.Equal(0, U.Query(kind == "pg" ? "SELECT * FROM pg_indexes WHERE indexname = 'ix#'" : "SELECT * FROM sqlite_master WHERE name = 'ix#'").Rows.Count);
            }
            finally { U.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mysql"), InlineData("pg")]
        public void TriggersListNewDefinitionAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                var m = FromTables<TriggerManagerControl>(frame, "btnTriggers_Click", "a#");
                // The row cells are name, table, event and timing. SQLite's t# is AFTER and the
                // servers' is BEFORE, as Setup creates them.
                Assert.Equal(new[] { "t" + U.S, "a" + U.S, "INSERT", kind == "sqlite" ? "AFTER" : "BEFORE" }, U.Row(m, "t#"));
                U.Select(m, "t#");
                U.Click(m, "Definition");
                U.Click(m, "New trigger");
                // Definition and New trigger leave t#'s CREATE TRIGGER and a template whose name
                // is a# followed by _trigger.
                var editors = U.Editors(frame);
                Assert.Contains(editors, e => e.StartsWith("CREATE TRIGGER") && e.Contains("t" + U.S));
                Assert.Contains(editors, e => e.Contains("CREATE TRIGGER") && e.Contains("a" + U.S + "_trigger"));
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                // t# was the only trigger on a#, so the list is empty after the drop.
                Assert.Empty(U.Rows(m));
                Assert.Equal(0, U.Query(kind == "pg" ? "SELECT * FROM pg_trigger WHERE tgname = 't#'" : kind == "mysql" ?
                    "SELECT * FROM information_schema.TRIGGERS WHERE TRIGGER_NAME = 't#'" : "SELECT * FROM sqlite_master WHERE name = 't#'").Rows.Count);
            }
            finally { U.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mysql")]
        public void RelationsAddAndDrop(string kind)
        {
            var frame = U.Start(kind);
            try
            {
                var m = FromTables<RelationManagerControl>(frame, "btnRelation_Click", "b#");
                Assert.Empty(U.Rows(m));
                Assert.Empty(U.Click(m, "New relation", f => {
                    // The last ComboBox picks the referenced table a#, and the two column lists
                    // then take a_id and id in turn.
                    TestUtil.Find<ComboBox>(f).Last().SelectedItem = "a" + U.S;
                    U.Fill(new[] { "fk#" }, new[] { "a_id", "id" })(f);
                }));
                var row = Assert.Single(U.Rows(m));
                // row[0] is the relation's name as listed, so the relation is selected by that
                // cell rather than by fk#.
                Assert.Equal(new[] { "b" + U.S, "a_id", "a" + U.S, "id" }, row.Skip(1));
                // A matching pair of rows is inserted before the drop. Afterwards the b# row is
                // still there and the foreign key list is empty, so only the constraint was
                // removed.
                U.Exec("INSERT INTO a# (id, name) VALUES (1, 'x')|INSERT INTO b# (id, a_id) VALUES (1, 1)");
                U.Select(m, row[0]);
                Assert.Empty(U.Click(m, "Drop", U.Yes));
                Assert.Empty(U.Rows(m));
                Assert.Empty(Program.Connection.Provider.GetForeignKeys("b" + U.S));
                Assert.Equal(1L, Convert.ToInt64(U.Exec("SELECT COUNT(*) FROM b#")));
            }
            finally { U.Stop(frame); }
        }

        [Fact]
        public void ProjectFolderListsFilesThatOpenInTheirEditor()
        {
            var frame = U.Start("sqlite");
            try
            {
                // The project file Scripts/q.sql holds SELECT 42, and listing the Scripts category
                // shows it as the manager's only row.
                using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("SELECT 42")))
                    frame.StoreFileToProject("Scripts", "q.sql", ms);
                var scripts = frame.GetProjectNames().First(c => c.Name == "Scripts");
                frame.PopulateDbObjects(scripts, null, false);
                var m = U.Manager<CommonObjectManager>(frame);
                Assert.Equal(new[] { "q.sql" }, U.Rows(m).Select(r => r[0]));
                // Double-clicking the list opens the file's text in a SQL editor.
                U.Call(U.List(m), "OnDoubleClick", EventArgs.Empty);
                Assert.Contains("SELECT 42", U.Editors(frame));
                // Properties opens one window whose text starts with "Properties"; it is recorded
                // and closed.
                Assert.StartsWith("Properties", Assert.Single(U.Click(m, "Properties")));
            }
            finally { U.Stop(frame); }
        }

        // Each manager's actions on the selection do nothing while nothing is selected.
        [Fact]
        public void ActionsOnNothingSelectedDoNothing()
        {
            var frame = U.Start("sqlite");
            try
            {
                // An index is added so that the index manager has a row to leave unselected.
                U.Exec("CREATE INDEX ix# ON a# (name)");
                U.Call(frame, "miViewManager_Click", frame, EventArgs.Empty);
                var managers = new Control[] { U.Manager<ViewManagerControl>(frame), FromTables<IndexManagerControl>(frame, "btnIndexes_Click", "a#"),
                    FromTables<TriggerManagerControl>(frame, "btnTriggers_Click", "a#"), FromTables<ColumnManagerControl>(frame, "btnColumnManager_Click", "a#") };
                foreach (var m in managers)
                {
                    U.List(m).SelectedItems.Clear();
                    // Only the actions present on that manager's toolbar are clicked, and each one
                    // must open no window.
                    foreach (var a in new[] { "Drop", "Drop column", "Edit", "Alter column", "Definition", "Properties" })
                        if (TestUtil.Find<ToolStrip>(m).First().Items.Cast<ToolStripItem>().Any(i => i.Text == a))
                            Assert.Empty(U.Click(m, a));
                }
                Assert.Empty(U.Editors(frame));
                // All five objects remain in sqlite_master, and a# still has its two columns.
                Assert.Equal(5L, Convert.ToInt64(U.Exec("SELECT COUNT(*) FROM sqlite_master WHERE name IN ('v#', 'ix#', 't#', 'a#', 'b#')")));
                Assert.Equal(2, Program.Connection.Provider.GetColumnDefs("a" + U.S).Count);
            }
            finally { U.Stop(frame); }
        }
    }
}
