/*
 * Drives the main frame's query editors end to end: SQL, shell, query builder, LINQ to DataSet and
 * LINQ to EF. Each test builds a small table through QueryEditorTestUtil.Open, then reaches
 * private click handlers, fields and controls by reflection. It checks the visible outcome: result
 * tab titles, grid contents, message text and what was written to disk or to the project.
 * QueryEditorTestUtil finds controls by type in the frame's control tree, so the tests depend on
 * member names such as "btnSqlQuery_Click" or "workBench" staying as they are. Every test closes
 * its frame in a finally block, so a failed assertion does not leave the window open for the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Shared.QueryBuilder;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar;
using Xunit;

namespace DatabaseManager.Tests
{
    static class QueryEditorTestUtil
    {
        /// <summary>
        /// Public and non-public instance members are both searched, because the handlers and
        /// fields the tests reach, such as btnSqlQuery_Click, are not part of the frame's public
        /// surface.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // Makes qe_t (ids 1..5, names n1..n5) and connects the program as a user would.
        public static MainFrame Open(string kind)
        {
            // DROP before CREATE lets a table left over from an earlier run be replaced instead of
            // making CREATE fail. The setup provider is disposed before StartConnected, so the
            // program opens its own connection.
            var p = TestUtil.OpenDb(kind, "qe-", out var cd, out var file);
            p.ExecuteCommand("DROP TABLE IF EXISTS qe_t");
            p.ExecuteCommand("CREATE TABLE qe_t (id INTEGER PRIMARY KEY, name VARCHAR(20))");
            p.ExecuteCommand("INSERT INTO qe_t (id, name) VALUES (1, 'n1'), (2, 'n2'), (3, 'n3'), (4, 'n4'), (5, 'n5')");
            p.Dispose();
            return TestUtil.StartConnected(kind, cd, file);
        }

        /// <summary>
        /// With no args, Call picks the first method of that name with two parameters and passes
        /// (o, EventArgs.Empty), the shape of an event handler; for example, Call(frame,
        /// "btnSqlQuery_Click") runs btnSqlQuery_Click(frame, EventArgs.Empty). With args, the
        /// overload is chosen by parameter count only, and a method taking no parameters cannot be
        /// reached this way.
        /// </summary>
        public static object Call(object o, string method, params object[] args) =>
            o.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == (args.Length == 0 ? 2 : args.Length))
                .Invoke(o, args.Length == 0 ? new object[] { o, EventArgs.Empty } : args);

        /// <summary>
        /// Reads a field by name, private ones included. A missing field makes GetField return
        /// null, which ends in a NullReferenceException, and a field of another type fails the
        /// cast.
        /// </summary>
        public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);

        /// <summary>
        /// Returns the last control of that type that TestUtil.Find yields; the tests use this to
        /// get the editor that the previous call just opened.
        /// </summary>
        public static T Last<T>(MainFrame frame) where T : Control => TestUtil.Find<T>(frame).Last();

        /// <summary>
        /// Relies on the editor's text box being its first child control.
        /// </summary>
        public static TextBox Editor(Control c) => (TextBox)c.Controls[0];

        /// <summary>
        /// Single throws unless the control holds exactly one TabControl; the page texts are
        /// returned in tab order.
        /// </summary>
        public static string[] Pages(Control c) => TestUtil.Find<TabControl>(c).Single().TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();

        /// <summary>
        /// n picks among the grids in the order Find returns them; for example, n = 1 reads the
        /// second result set in the first test.
        /// </summary>
        public static DataTable Grid(Control c, int n = 0) => (DataTable)TestUtil.Find<DataGridView>(c).ElementAt(n).DataSource;

        /// <summary>
        /// Takes the last tab page, relying on the Messages page always coming after the result
        /// pages, as the first test's expected titles show.
        /// </summary>
        public static string Message(Control c) => TestUtil.Find<TabControl>(c).Single().TabPages.Cast<TabPage>().Last().Controls[0].Text;

        /// <summary>
        /// The workbench bar's DockContainerItems are the open editor tabs, which the closing test
        /// inspects.
        /// </summary>
        public static Bar Workbench(MainFrame frame) => Get<Bar>(frame, "workBench");

        // Runs act and fails if it opened a dialog (which is closed so the test goes on).
        public static void NoDialog(Action act)
        {
            // Application.Idle also fires while a modal dialog runs its own message loop. The
            // handler can therefore record the dialog's title and every control's text, then close
            // it, so that act returns instead of blocking the test. If several dialogs appear,
            // only the last one's text is kept.
            string seen = null;
            EventHandler idle = (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { seen = f.Text + TestUtil.Find<Control>(f).Aggregate("", (a, c) => a + " " + c.Text); f.Close(); } };
            Application.Idle += idle;
            // Unhooking in finally keeps this handler from closing dialogs in later tests, even
            // when act throws.
            try { act(); } finally { Application.Idle -= idle; }
            // The assertion comes after unhooking; on failure it shows the captured dialog text.
            Assert.Null(seen);
        }
    }

    public class QueryEditorTests
    {
        /// <summary>
        /// The same script runs against SQLite, MariaDB and PostgreSQL, so it sticks to SQL that
        /// all three accept.
        /// </summary>
        [Theory, InlineData("sqlite"), InlineData("mariadb"), InlineData("pg")]
        public void SqlEditorRunsAllOrTheSelectionAndAnErrorKeepsTextAndConnection(string kind)
        {
            var frame = QueryEditorTestUtil.Open(kind);
            try
            {
                QueryEditorTestUtil.Call(frame, "btnSqlQuery_Click");
                var sql = QueryEditorTestUtil.Last<SqlQueryControl>(frame);
                var editor = QueryEditorTestUtil.Editor(sql);
                // Two statements give two result tabs, each titled with its row count: ids 1 to 3
                // make "Result 1 (3)", and the single COUNT row makes "Result 2 (1)".
                editor.Text = "SELECT id FROM qe_t WHERE id <= 3; SELECT COUNT(*) AS n FROM qe_t";
                sql.RunEditor();
                Assert.Equal(new[] { "Result 1 (3)", "Result 2 (1)", "Messages" }, QueryEditorTestUtil.Pages(sql));
                // The CLR type of the COUNT value can differ by provider, so it is converted to
                // long before being compared with 5.
                Assert.Equal(5L, Convert.ToInt64(QueryEditorTestUtil.Grid(sql, 1).Rows[0][0]));

                // A failing statement leaves only the Messages page, whose text names the missing
                // table, and the editor text is kept unchanged.
                editor.Text = "SELECT * FROM qe_missing";
                sql.RunEditor();
                Assert.Equal(new[] { "Messages" }, QueryEditorTestUtil.Pages(sql));
                Assert.Contains("qe_missing", QueryEditorTestUtil.Message(sql));
                Assert.Equal("SELECT * FROM qe_missing", editor.Text);

                // id > 3 matches rows 4 and 5, so the message reports 2 affected rows and no
                // result set.
                editor.Text = "UPDATE qe_t SET name = 'x' WHERE id > 3";
                sql.RunEditor();
                Assert.StartsWith("0 result set(s), 2 row(s) affected", QueryEditorTestUtil.Message(sql));

                editor.Text = "SELECT name FROM qe_t WHERE id = 4; SELECT * FROM qe_missing";
                // The selection stops just before the semicolon, so only the first statement runs;
                // the second would fail on the missing table. Getting the 'x' written by the
                // UPDATE above proves that the selection alone was run.
                editor.Select(0, editor.Text.IndexOf(';'));
                sql.RunEditor();
                Assert.Equal("x", QueryEditorTestUtil.Grid(sql).Rows[0][0]);

                // MySQL user variables are the server's, not parameters.
                if (kind != "mariadb") return;
                // The 'x' can only come back if @k survives from the SET to the SELECT, so both
                // statements must reach the server on the same session, with @k passed through as
                // text.
                editor.Text = "SET @k = 4; SELECT name FROM qe_t WHERE id = @k";
                sql.RunEditor();
                Assert.Equal("x", QueryEditorTestUtil.Grid(sql).Rows[0][0]);
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void ProjectScriptIsStoredInTheProjectAndOpensAndSavesBackFromTheServerTree()
        {
            var frame = QueryEditorTestUtil.Open("sqlite");
            try
            {
                QueryEditorTestUtil.Call(frame, "btnSqlQuery_Click");
                var sql = QueryEditorTestUtil.Last<SqlQueryControl>(frame);
                QueryEditorTestUtil.Editor(sql).Text = "SELECT 42";
                // Saving a script that has no file yet opens a name dialog; answering "qe.sql"
                // stores it in the project rather than on disk, as the relative path shows.
                TableTestUtil.Modal(sql.SaveEditor, f => { TestUtil.Find<TextBox>(f).First().Text = "qe.sql"; TableTestUtil.Press(f, "OK"); });
                Assert.Equal("../Scripts/qe.sql", sql.CurrentFile);

                var sc = frame.serverControl;
                var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(sc).First();
                // A local recursive function flattens the tree depth first, so the Scripts node is
                // found at whatever depth it sits.
                IEnumerable<DevComponents.AdvTree.Node> All(DevComponents.AdvTree.NodeCollection nodes) => nodes.SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
                var scripts = All(tree.Nodes).First(n => n.Text == "Scripts");
                // The Scripts node's children are loaded explicitly before the saved script's node
                // is looked up among them.
                QueryEditorTestUtil.Call(sc, "RetrieveDBObjectItems", scripts, true);
                // The double-click handler is invoked with event arguments built around the qe.sql
                // node, as if the user had double-clicked it.
                QueryEditorTestUtil.Call(sc, "mainTreeView_NodeDoubleClick", tree, new DevComponents.AdvTree.TreeNodeMouseEventArgs(scripts.Nodes.Single(n => n.Text == "qe.sql")));
                var opened = QueryEditorTestUtil.Last<SqlQueryControl>(frame);
                Assert.Equal("SELECT 42", QueryEditorTestUtil.Editor(opened).Text);
                QueryEditorTestUtil.Editor(opened).Text = "SELECT 43";
                opened.SaveEditor();
                // The script is read back through LoadFileFromProject, which shows the second save
                // went into the project's Scripts store.
                Assert.Equal("SELECT 43", new StreamReader(frame.LoadFileFromProject("Scripts", "qe.sql")).ReadToEnd());
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void ShellRunsEachLineOnEnterPrintsResultOrErrorAndRecallsHistory()
        {
            var frame = QueryEditorTestUtil.Open("sqlite");
            try
            {
                QueryEditorTestUtil.Call(frame, "btnShell_Click");
                var shell = QueryEditorTestUtil.Last<SqlShellQueryControl>(frame);
                var console = QueryEditorTestUtil.Editor(shell);
                // Type appends at the console's end, then sends Enter through OnKeyDown with the
                // console as sender, as a keypress would.
                void Type(string line) { console.AppendText(line); QueryEditorTestUtil.Call(shell, "OnKeyDown", console, new KeyEventArgs(Keys.Enter)); }
                Type("SELECT name FROM qe_t WHERE id < 3");
                Type("DELETE FROM qe_t WHERE id = 5");
                Type("SELEC oops");
                string[] lines = console.Lines;
                // For each command the console expects: the echoed prompt with the command, a
                // column header, dashes as long as the header, the rows, and a row count line. A
                // DELETE instead prints the number of affected rows.
                Assert.Equal(new[] { "SQL> SELECT name FROM qe_t WHERE id < 3", "name", "----", "n1", "n2", "(2 row(s))",
                    "SQL> DELETE FROM qe_t WHERE id = 5", "1 row(s) affected." }, lines.Take(8));
                // Index 8 is left unchecked; the error line for the misspelled command is expected
                // at index 9.
                Assert.StartsWith("Error: ", lines[9]);
                // Every command, a failing one included, ends with a fresh empty prompt as the
                // last line.
                Assert.Equal("SQL> ", lines.Last());
                // Running commands and their output must not count as an unsaved change.
                Assert.False(shell.ContentChanged);
                // Two Up presses step back from the newest history entry ("SELEC oops") to the
                // DELETE, which then replaces the text after the last prompt.
                QueryEditorTestUtil.Call(shell, "OnKeyDown", console, new KeyEventArgs(Keys.Up));
                QueryEditorTestUtil.Call(shell, "OnKeyDown", console, new KeyEventArgs(Keys.Up));
                Assert.Equal("SQL> DELETE FROM qe_t WHERE id = 5", console.Lines.Last());
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void TabsAskBeforeClosingChangedEditorsAndExitRemembersFiles()
        {
            // A Guid in "N" form gives a fresh temp file name on each run, so runs cannot collide.
            string file = Path.Combine(Path.GetTempPath(), "qe-" + Guid.NewGuid().ToString("N") + ".sql");
            File.WriteAllText(file, "SELECT 1");
            var frame = QueryEditorTestUtil.Open("sqlite");
            try
            {
                var bar = QueryEditorTestUtil.Workbench(frame);
                QueryEditorTestUtil.Call(frame, "AddQueryEditor", file);
                var sql = QueryEditorTestUtil.Last<SqlQueryControl>(frame);
                Assert.Equal(file, sql.CurrentFile);
                QueryEditorTestUtil.Editor(sql).Text = "SELECT 2";
                // Cancel on the save prompt keeps the changed tab open; Yes below saves to the
                // file and then closes the tab.
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "btnTabClose_Click"), f => TableTestUtil.Press(f, "Cancel"));
                Assert.Contains(bar.Items.OfType<DockContainerItem>(), i => i.Control == sql);
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "btnTabClose_Click"), f => TableTestUtil.Press(f, "Yes"));
                Assert.DoesNotContain(bar.Items.OfType<DockContainerItem>(), i => i.Control == sql);
                Assert.Equal("SELECT 2", File.ReadAllText(file));

                // A JSON script from the server tree sits in a "SQL" tab: connecting and disconnecting still reach it.
                var json = (JsonQueryControl)frame.AddQueryControl(typeof(JsonQueryControl), "SQL", "q.json", "../Scripts/q.json", "{}", null);
                // Two editors are reopened before the disconnect: the same file again and a new
                // script with changed text.
                QueryEditorTestUtil.Call(frame, "AddQueryEditor", file);
                QueryEditorTestUtil.Call(frame, "btnSqlQuery_Click");
                QueryEditorTestUtil.Editor(QueryEditorTestUtil.Last<SqlQueryControl>(frame)).Text = "changed";
                frame.Disconnect();
                Assert.Null(json.provider);
                // The new script: Yes, then no file chosen, keeps it open and changed.
                var fresh = TestUtil.Find<SqlQueryControl>(frame).Single(c => c.CurrentFile.StartsWith("SQL Query"));
                QueryEditorTestUtil.Editor(fresh).Text = "SELECT 5";
                // The tab is selected first, so that btnTabClose_Click acts on this editor rather
                // than on another.
                bar.SelectedDockContainerItem = bar.Items.OfType<DockContainerItem>().Single(i => i.Control == fresh);
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "btnTabClose_Click"), f => TableTestUtil.Press(f, "Yes"), f => TableTestUtil.Press(f, "Cancel"));
                Assert.Contains(bar.Items.OfType<DockContainerItem>(), i => i.Control == fresh);
                Assert.True(fresh.ContentChanged);
                // No discards the changes and closes the new script without saving.
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "btnTabClose_Click"), f => TableTestUtil.Press(f, "No"));

                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // Cancel on the exit prompt stops the exit, but by then the last-used list must
                // already hold exactly the file still open from disk.
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "MainFrame_Closing", frame, closing), f => TableTestUtil.Press(f, "Cancel"));
                Assert.True(closing.Cancel);
                Assert.Equal(new[] { file }, Program.appSettings.LastUsedFiles);
                // A save that fails is shown, and the program stays open.
                string dir = Path.Combine(Path.GetTempPath(), "qe-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "gone.sql"), "SELECT 3");
                QueryEditorTestUtil.Call(frame, "AddQueryEditor", Path.Combine(dir, "gone.sql"));
                var gone = TestUtil.Find<SqlQueryControl>(frame).Single(c => c.CurrentFile.EndsWith("gone.sql"));
                QueryEditorTestUtil.Editor(gone).Text = "SELECT 4";
                // The directory is deleted after the file is opened, so saving gone.sql on exit
                // must fail.
                Directory.Delete(dir, true);
                string error = null;
                closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // The third handler collects every control text of the error dialog and closes it.
                // The failed save must cancel the exit and keep the gone.sql tab open.
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "MainFrame_Closing", frame, closing), f => TableTestUtil.Press(f, "No"), f => TableTestUtil.Press(f, "Yes"),
                    f => { error = string.Join(" ", TestUtil.Find<Control>(f).Select(c => c.Text)); f.Close(); });
                Assert.Contains("gone.sql", error);
                Assert.True(closing.Cancel);
                Assert.Contains(bar.Items.OfType<DockContainerItem>(), i => i.Control == gone);
                closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // Answering No lets the exit go ahead, after which no "SQL" tab remains on the
                // workbench.
                TableTestUtil.Modal(() => QueryEditorTestUtil.Call(frame, "MainFrame_Closing", frame, closing), f => TableTestUtil.Press(f, "No"));
                Assert.False(closing.Cancel);
                Assert.DoesNotContain(bar.Items.OfType<DockContainerItem>(), i => i.Name == "SQL");
            }
            finally { TestUtil.Close(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("pg")]
        public void QueryBuilderRunsItsSelectWithTypedValuesAndSendsItToTheEditor(string kind)
        {
            var frame = QueryEditorTestUtil.Open(kind);
            try
            {
                QueryEditorTestUtil.Call(frame, "biQueryBuilder_Click");
                var qb = QueryEditorTestUtil.Last<QueryBuilderControl>(frame);
                var tables = QueryEditorTestUtil.Get<ComboBox>(qb, "tables");
                // The table is chosen through its combo item's ToString, since the items need not
                // be plain strings.
                tables.SelectedItem = tables.Items.Cast<object>().Single(t => t.ToString() == "qe_t");
                var columns = QueryEditorTestUtil.Get<CheckedListBox>(qb, "columns");
                columns.SetItemChecked(columns.Items.IndexOf("name"), true);
                // One condition row gives id >= 3; with descending order on id and a limit of 2,
                // the expected rows are ids 5 and 4, that is n5 then n4.
                QueryEditorTestUtil.Get<DataGridView>(qb, "conditions").Rows.Add("id", ">=", "3");
                QueryEditorTestUtil.Get<ComboBox>(qb, "order").SelectedItem = "id";
                QueryEditorTestUtil.Get<CheckBox>(qb, "descending").Checked = true;
                QueryEditorTestUtil.Get<NumericUpDown>(qb, "limit").Text = "2";
                // NoDialog makes any error dialog raised by the run fail the test instead of
                // blocking it.
                QueryEditorTestUtil.NoDialog(qb.RunQuery);
                var rows = ((DataTable)QueryEditorTestUtil.Get<DataGridView>(qb, "grid").DataSource).Rows;
                Assert.Equal(new object[] { "n5", "n4" }, rows.Cast<DataRow>().Select(r => r[0]));

                // OnClick is invoked directly on the button instead of simulating a mouse click.
                QueryEditorTestUtil.Call(TestUtil.Find<Button>(qb).Single(b => b.Text == "To SQL editor"), "OnClick", EventArgs.Empty);
                string text = QueryEditorTestUtil.Editor(QueryEditorTestUtil.Last<SqlQueryControl>(frame)).Text;
                Assert.StartsWith("SELECT \"name\" FROM ", text);
                // The generated SQL quotes identifiers with double quotes and writes the condition
                // value as the literal '3'.
                Assert.EndsWith("WHERE \"id\" >= '3' ORDER BY \"id\" DESC LIMIT 2", text);
            }
            finally { TestUtil.Close(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mariadb")]
        public void LinqToDataSetRunsOverTablesAndReportsCompileErrorsWithTheirLine(string kind)
        {
            var frame = QueryEditorTestUtil.Open(kind);
            try
            {
                QueryEditorTestUtil.Call(frame, "btnLinqQuery_Click");
                var linq = QueryEditorTestUtil.Last<LinqToDSQueryControl>(frame);
                var editor = QueryEditorTestUtil.Editor(linq);
                // Tables are named directly in the script (qe_t); ids 4 and 5 pass the filter, so
                // the anonymous type's Name column holds n4 and n5.
                editor.Text = "from r in qe_t.AsEnumerable()\nwhere Convert.ToInt32(r[\"id\"]) > 3\nselect new { Name = r.Field<string>(\"name\") };";
                linq.RunEditor();
                Assert.Equal(new[] { "Result (2)", "Messages" }, QueryEditorTestUtil.Pages(linq));
                Assert.Equal(new object[] { "n4", "n5" }, QueryEditorTestUtil.Grid(linq).Rows.Cast<DataRow>().Select(r => r["Name"]));

                editor.Text = "qe_t.Rows.Count +\n  missing";
                linq.RunEditor();
                Assert.Equal(new[] { "Messages" }, QueryEditorTestUtil.Pages(linq));
                Assert.StartsWith("Line 2, column 3: ", QueryEditorTestUtil.Message(linq));
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void LinqToEFStaysDisabledAndItsScriptsSayNoProviderIsAvailable()
        {
            // The .csLEFscript extension makes AddQueryEditor open the file in the LINQ to EF
            // editor.
            string file = Path.Combine(Path.GetTempPath(), "qe-" + Guid.NewGuid().ToString("N") + ".csLEFscript");
            File.WriteAllText(file, "from c in ctx.Customers select c");
            var frame = QueryEditorTestUtil.Open("sqlite");
            try
            {
                Assert.False(QueryEditorTestUtil.Get<ButtonItem>(frame, "btnLinqToEF").Enabled);
                QueryEditorTestUtil.Call(frame, "AddQueryEditor", file);
                var ef = QueryEditorTestUtil.Last<LinqToEFQueryControl>(frame);
                // Running a script reports in Messages that no Entity Framework provider is
                // available, while saving still writes the file.
                ef.RunEditor();
                Assert.StartsWith("No Entity Framework provider is available", QueryEditorTestUtil.Message(ef));
                QueryEditorTestUtil.Editor(ef).Text = "changed";
                ef.SaveEditor();
                Assert.Equal("changed", File.ReadAllText(file));
            }
            finally { TestUtil.Close(frame); }
        }
    }
}
