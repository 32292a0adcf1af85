/*
 * Integration tests that drive the program's data tools against a fresh database made for each
 * test: data search, bulk replace, full-text search, the entity diagram, reports, code generation
 * and backups. Start creates the database, then starts the main frame and connects it. Each test
 * wraps its body in try/finally so that Stop closes the frame and drops the server database. The
 * helper keeps the connection, database name and kind in static fields that each Start overwrites,
 * so Exec, Notes and Stop always act on the most recent Start. Modal answers the dialogs an action
 * opens while that action is still running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Shared.Win.Search;
using Cymevio.Framework.Data;
using Xunit;
using C = DatabaseManager.Tests.ConnectTestUtil;
using D = DatabaseManager.Tests.DataToolTestUtil;
using O = DatabaseManager.Tests.ObjectManagerTestUtil;

namespace DatabaseManager.Tests
{
    // The program connected to a database of the test's own: a SQLite file, or a new database on MariaDB ("mysql") or PostgreSQL
    // ("pg"), holding a (id, name) with row 1 'Foo Bar' and c (id, a_id -> a, note) with rows 'big foo', 'small', 'FOOD'.
    static class DataToolTestUtil
    {
        /// <summary>
        /// Connection data from the latest Start. Exec and Notes open their own connections with
        /// it, and Stop repoints it before dropping the database.
        /// </summary>
        static ConnectionData cd;
        /// <summary>
        /// db stays null for SQLite, where the temp file is the whole database; kind picks the
        /// clause Stop adds to DROP DATABASE.
        /// </summary>
        static string db, kind;

        public static MainFrame Start(string kind)
        {
            DataToolTestUtil.kind = kind;
            // A new GUID in the file name keeps each test's path distinct.
            cd = O.Data(kind, Path.Combine(Path.GetTempPath(), "dt-" + Guid.NewGuid().ToString("N") + ".db"));
            // Server databases are named "dt" plus the first 8 hex digits of a new GUID, 10
            // characters in all.
            db = kind == "sqlite" ? null : "dt" + Guid.NewGuid().ToString("N").Substring(0, 8);
            if (db != null)
            {
                // cd does not point at the new database yet, so CREATE DATABASE runs on the
                // connection's original database; the next two lines then switch cd to the new
                // one.
                Exec("CREATE DATABASE " + db);
                cd.DefaultDatabase = db;
                // The builder parses the existing string and replaces only its Database key, so
                // every other setting is kept.
                cd.ConnectionString = new DbConnectionStringBuilder { ConnectionString = cd.ConnectionString, ["Database"] = db }.ConnectionString;
            }
            // Exec splits on '|'. Table a and its row come before c because of c's foreign key,
            // and row 3 of c has a NULL a_id, so it references no row.
            Exec("CREATE TABLE a (id INTEGER PRIMARY KEY, name VARCHAR(40))|CREATE TABLE c (id INTEGER PRIMARY KEY, a_id INTEGER, note VARCHAR(40), FOREIGN KEY (a_id) REFERENCES a (id))" +
                "|INSERT INTO a VALUES (1, 'Foo Bar')|INSERT INTO c VALUES (1, 1, 'big foo'), (2, 1, 'small'), (3, NULL, 'FOOD')");
            var frame = C.Start(cd);
            C.Connect(frame, cd);
            return frame;
        }

        public static void Stop(MainFrame frame)
        {
            // The frame is stopped first so the program's own connection is gone before the drop.
            C.Stop(frame);
            if (db == null) return;
            // PostgreSQL refuses to drop the database a session is connected to, so cd is pointed
            // back at "dmtest"; for pg, WITH (FORCE) also ends any other sessions still open on
            // it.
            cd.ConnectionString = new DbConnectionStringBuilder { ConnectionString = cd.ConnectionString, ["Database"] = "dmtest" }.ConnectionString;
            Exec("DROP DATABASE " + db + (kind == "pg" ? " WITH (FORCE)" : ""));
        }

        public static void Exec(string sql)
        {
            // Each call uses a separate O.Direct connection that is disposed afterwards. The
            // statements run in order, and one that throws stops the rest.
            using (var p = O.Direct(cd))
                foreach (var s in sql.Split('|')) p.ExecuteCommand(s);
        }

        /// <summary>
        /// ORDER BY id keeps the notes in row order, so the tests can compare them by position.
        /// </summary>
        public static string[] Notes() { using (var p = O.Direct(cd)) return p.ExecuteQuery("SELECT note FROM c ORDER BY id").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray(); }

        // Runs act; each modal form that opens meanwhile goes once to answer (from its own message loop, so that answer may open
        // more), and is closed after if still open. Their texts are returned.
        public static List<string> Modal(Action act, Action<Form> answer = null)
        {
            // Forms already handed to answer, so that each one is handled only once even if it
            // stays open across ticks.
            var seen = new List<Form>();
            Exception error = null;
            // A Windows Forms timer ticks on the UI thread, and only while messages are pumped,
            // which here means while act sits in a modal dialog's loop.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                foreach (var f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible && !seen.Contains(x)).ToList())
                {
                    seen.Add(f);
                    // BeginInvoke lets the tick return and runs answer from the modal form's own
                    // loop, so a dialog that answer opens can be caught by a later tick.
                    f.BeginInvoke((Action)(() => {
                        try { answer?.Invoke(f); }
                        catch (Exception ex) { error = error ?? ex; }
                        if (f.Visible) f.Close();
                    }));
                }
            };
            timer.Start();
            try { act(); }
            finally { timer.Dispose(); }
            // The exception is rethrown after act returns and the timer is disposed, so a failed
            // assertion inside answer fails the test.
            if (error != null) throw error;
            // The titles come in the order the forms were found. For example, a preview whose Save
            // opens a file dialog yields two titles.
            return seen.Select(f => f.Text).ToList();
        }

        public static T Open<T>(MainFrame frame, string handler) where T : Control
        {
            // The named handler is invoked on the frame with the frame as sender, and the manager
            // control it opened is then fetched.
            O.Call(frame, handler, frame, EventArgs.Empty);
            return O.Manager<T>(frame);
        }

        /// <summary>
        /// OnClick is invoked directly on the first button whose text matches exactly; First throws
        /// if there is none.
        /// </summary>
        public static void Press(Control c, string text) => O.Call(TestUtil.Find<Button>(c).First(b => b.Text == text), "OnClick", EventArgs.Empty);
        /// <summary>
        /// Only top-level items of each tool strip are searched, not the items of their drop-downs.
        /// </summary>
        public static void Item(Control c, string text) => TestUtil.Find<ToolStrip>(c).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick();
        /// <summary>
        /// Convert.ToString turns null and DBNull cells into empty strings, so every row becomes an
        /// array of plain strings.
        /// </summary>
        public static string[][] Grid(Control c) => TestUtil.Find<DataGridView>(c).First().Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(x => Convert.ToString(x.Value)).ToArray()).ToArray();

        // A file saved in a project folder, opened from the server explorer as a double-click opens it.
        public static T Reopen<T>(MainFrame frame, string folder, string file) where T : Control
        {
            // The path runs from the connection's root node through "Databases" and the current
            // database to the project folder.
            var node = C.Find(frame, C.Tree(frame).Nodes[0].Text, "Databases", Program.Connection.Provider.CurrentDatabaseName, folder);
            node.Expand();
            // Controls of type T that are already open are recorded, so Except can isolate the one
            // the double-click adds; Single fails unless exactly one appears.
            var open = TestUtil.Find<T>(frame).ToList();
            C.DoubleClick(frame, node.Nodes.First(n => n.Text == file));
            return TestUtil.Find<T>(frame).Except(open).Single();
        }
    }

    public class DataToolTests
    {
        [Theory, InlineData("sqlite"), InlineData("mysql"), InlineData("pg")]
        public void SearchListsHitsOfCheckedColumnsAndReopensTheSame(string kind)
        {
            var frame = D.Start(kind);
            try
            {
                // Three columns are checked: a.name, c.note and c.id. "foo" then matches 'Foo
                // Bar', 'big foo' and 'FOOD' regardless of case, while 'small' and the id column
                // give no hit.
                var s = D.Open<SearchControl>(frame, "btnSearch_Click");
                var tree = TestUtil.Find<TreeView>(s).Single();
                foreach (var n in new[] { "a.name", "c.note", "c.id" })
                    tree.Nodes.Cast<TreeNode>().First(t => t.Text == n.Split('.')[0]).Nodes.Cast<TreeNode>().First(x => x.Text == n.Split('.')[1]).Checked = true;
                TestUtil.Find<TextBox>(s).First().Text = "foo";
                D.Press(s, "Search");
                var hits = new[] { "a name id=1 Foo Bar", "c note id=1 big foo", "c note id=3 FOOD" };
                // The rows are sorted before comparing, so the order in which hits are listed does
                // not matter.
                Assert.Equal(hits, D.Grid(s).Select(r => string.Join(" ", r)).OrderBy(x => x));
                // With the first combo entry, "food" leaves only row 3 of c.
                TestUtil.Find<ComboBox>(s).First().SelectedIndex = 0;
                TestUtil.Find<TextBox>(s).First().Text = "food";
                D.Press(s, "Search");
                Assert.Equal("c note id=3 FOOD", string.Join(" ", D.Grid(s).Single()));
                // The second combo entry and "foo" are set before Save, so the reopened search
                // must list the same three hits as the first search.
                TestUtil.Find<ComboBox>(s).First().SelectedIndex = 1;
                TestUtil.Find<TextBox>(s).First().Text = "foo";
                D.Press(s, "Save");
                var again = D.Reopen<SearchControl>(frame, "Searches", "DataSearch1.dsearch");
                Assert.Equal(hits, D.Grid(again).Select(r => string.Join(" ", r)).OrderBy(x => x));
                // Double-clicking the first cell should open a tab named after that cell's value.
                O.Call(TestUtil.Find<DataGridView>(again).First(), "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 0));
                Assert.True(C.Tab(frame, D.Grid(again)[0][0]));
            }
            finally { D.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mysql"), InlineData("pg")]
        public void ReplaceChangesOnlyTheMatchingRowsChosenAndReopens(string kind)
        {
            var frame = D.Start(kind);
            try
            {
                var b = D.Open<BulkEditControl>(frame, "btnReplace_Click");
                // Find with no table chosen, and again with table c chosen but no column checked,
                // shows the same message.
                Assert.Contains("Check the tables or columns to search.", TestUtil.Modal(() => D.Press(b, "Find")).Single());
                var table = TestUtil.Find<ComboBox>(b).First();
                table.SelectedItem = table.Items.Cast<DbTable>().First(t => t.Name == "c");
                Assert.Contains("Check the tables or columns to search.", TestUtil.Modal(() => D.Press(b, "Find")).Single());
                var cols = TestUtil.Find<CheckedListBox>(b).Single();
                cols.SetItemChecked(cols.Items.IndexOf("note"), true);
                var boxes = TestUtil.Find<TextBox>(b).ToList();
                // The first box holds the text to find and the second its replacement.
                boxes[0].Text = "foo";
                boxes[1].Text = "bar";
                D.Press(b, "Find");
                var grid = TestUtil.Find<DataGridView>(b).First();
                // "foo" matches rows 1 ('big foo') and 3 ('FOOD') but not row 2 ('small').
                Assert.Equal(new[] { "1", "3" }, D.Grid(b).Select(r => r[0]).OrderBy(x => x));
                grid.ClearSelection();
                // Only row 3 is selected, so "Replace selected" turns 'FOOD' into 'barD' and
                // leaves 'big foo' alone; the match ignores case and keeps the rest of the text.
                grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value.ToString() == "3").Selected = true;
                Assert.Equal(new[] { "Information" }, D.Modal(() => D.Press(b, "Replace selected")));
                Assert.Equal(new[] { "big foo", "small", "barD" }, D.Notes());
                // "Replace all" then changes row 1 to 'big bar'. Row 3 no longer contains "foo",
                // so the refreshed grid is empty.
                D.Modal(() => D.Press(b, "Replace all"));
                Assert.Equal(new[] { "big bar", "small", "barD" }, D.Notes());
                Assert.Empty(D.Grid(b));
                D.Press(b, "Save");
                var again = D.Reopen<BulkEditControl>(frame, "Editors", "Editor1.bulkedit");
                // The reopened editor restores the table, both texts and the checked column.
                Assert.Equal(new[] { "c", "foo", "bar" }, new[] { TestUtil.Find<ComboBox>(again).First().Text }.Concat(TestUtil.Find<TextBox>(again).Select(t => t.Text)));
                Assert.Equal(new object[] { "note" }, TestUtil.Find<CheckedListBox>(again).Single().CheckedItems.Cast<object>());
            }
            finally { D.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("pg")]
        public void FullTextSearchFindsRowsHoldingEveryWordInTextColumns(string kind)
        {
            var frame = D.Start(kind);
            try
            {
                var s = D.Open<FullTextSearchControl>(frame, "miFullTextSearch_Click");
                var words = TestUtil.Find<TextBox>(s).Single();
                // "foo" hits 'Foo Bar', 'big foo' and 'FOOD'; "1" hits nothing although ids hold
                // 1, since only text columns are searched; "bar  FOO" needs both words in one row,
                // so only 'Foo Bar' remains.
                foreach (var (text, hits) in new[] { ("foo", 3), ("1", 0), ("bar  FOO", 1) })
                {
                    words.Text = text;
                    D.Press(s, "Search");
                    Assert.Equal(hits, D.Grid(s).Length);
                }
                // The grid still holds the result of the last loop pass.
                Assert.Equal("a name id=1 Foo Bar", string.Join(" ", D.Grid(s).Single()));
            }
            finally { D.Stop(frame); }
        }

        [Theory, InlineData("sqlite"), InlineData("mysql")]
        public void EntityDiagramShowsTablesAndKeysAndReopensAsLeft(string kind)
        {
            var frame = D.Start(kind);
            try
            {
                var e = D.Open<EntityDesigner>(frame, "btnRelations_Click");
                var list = TestUtil.Find<CheckedListBox>(e).Single();
                Assert.Equal(new object[] { "a", "c" }, list.Items.Cast<object>());
                // Checking both tables draws one label per table, named after the table.
                list.SetItemChecked(0, true);
                list.SetItemChecked(1, true);
                var boxes = TestUtil.Find<Label>(e).ToList();
                Assert.Equal(2, boxes.Count);
                Assert.Contains("FK a_id", boxes.First(l => l.Name == "c").Text);
                Assert.Contains("PK id", boxes.First(l => l.Name == "a").Text);
                // Each box must be taller than its text as measured, so the label has room beyond
                // the key lines.
                Assert.All(boxes, l => Assert.True(l.Height > TextRenderer.MeasureText(l.Text, l.Font).Height));
                boxes[0].Location = new Point(400, 300);
                var canvas = (Panel)boxes[0].Parent;
                using (var bmp = new Bitmap(canvas.Width, canvas.Height))
                {
                    canvas.DrawToBitmap(bmp, new Rectangle(Point.Empty, canvas.Size));
                    var a = boxes[1].Bounds;
                    // The point midway between the two box centres. For example, with boxes[1] at
                    // (10, 10) sized 100x60 and boxes[0] also 100x60, the centres are (60, 40) and
                    // (450, 330), giving (255, 185), where the line relating the tables must be
                    // black.
                    var mid = new Point((a.Left + a.Width / 2 + 400 + boxes[0].Width / 2) / 2, (a.Top + a.Height / 2 + 300 + boxes[0].Height / 2) / 2);
                    Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(mid.X, mid.Y).ToArgb());
                }
                D.Item(e, "Save");
                var again = D.Reopen<EntityDesigner>(frame, "Diagrams", "Relations1.erd");
                // The reopened diagram must show the same names at the same locations, in the same
                // order.
                Assert.Equal(boxes.Select(l => l.Name + l.Location), TestUtil.Find<Label>(again).Select(l => l.Name + l.Location));
            }
            finally { D.Stop(frame); }
        }

        [Fact]
        public void ReportsRunInAPagedPreviewThatSavesToTheProject()
        {
            var frame = D.Start("sqlite");
            try
            {
                var m = D.Open<ReportManagerControl>(frame, "btnReports_Click");
                Assert.Contains("c Table Table Report", O.Rows(m).Select(r => string.Join(" ", r)));
                O.Select(m, "c");
                // The preview's toolbar item 3 shows the page count. Its "Save..." opens the
                // FileLocationDialog, answered with OK, and the two titles show that this dialog
                // is the one titled "Save File".
                var seen = D.Modal(() => D.Item(m, "Run"), f => {
                    if (f is FileLocationDialog) O.Press(f, "OK");
                    else if (f.Text == "Report - Table Report")
                    {
                        Assert.Equal("Page 1 of 1", TestUtil.Find<ToolStrip>(f).Single().Items[3].Text);
                        D.Item(f, "Save...");
                    }
                });
                Assert.Equal(new[] { "Report - Table Report", "Save File" }, seen);
                // The saved report is read back from the project's Reports folder.
                string text = new StreamReader(frame.LoadFileFromProject("Reports", "Table Report.txt")).ReadToEnd();
                Assert.Contains("Table c", text);
                Assert.Contains("note", text);

                var tables = O.Manager<TableManagerControl>(frame);
                O.Select(tables, "c");
                // The Tables manager's report opens a preview titled "Report - Tables".
                Assert.Equal(new[] { "Report - Tables" }, D.Modal(() => O.Call(tables, "showReportToolStripMenuItem_Click", tables, EventArgs.Empty)));
                var rows = new DataTable();
                rows.Columns.Add("n", typeof(int));
                // 200 rows fill at least three pages, so after Next the counter reads "Page 2 of"
                // a total from 3 to 9.
                for (int i = 0; i < 200; i++) rows.Rows.Add(i);
                D.Modal(() => frame.ShowReport(rows, "Numbers"), f => {
                    var bar = TestUtil.Find<ToolStrip>(f).Single();
                    D.Item(f, "Next");
                    Assert.Matches("^Page 2 of [3-9]$", bar.Items[3].Text);
                });
            }
            finally { D.Stop(frame); }
        }

        [Fact]
        public void CodeFactoryWritesAClassPerChosenTableFromTheShippedTemplate()
        {
            var frame = D.Start("sqlite");
            string dir = Path.Combine(Path.GetTempPath(), "dt-code-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The template folder is found relative to this source file's directory through
                // CallerFilePath, so the test uses the templates kept in the source tree.
                Program.appSettings.GeneralSettings.CodeTemplateFolder = Path.Combine(Path.GetDirectoryName(Here()), "..", "Templates");
                var seen = D.Modal(() => O.Call(frame, "btnCodeFactory_Click", frame, EventArgs.Empty), f => {
                    if (!(f is CodeFactoryDialog)) return;
                    // The last text box takes the output folder, and only table c is checked.
                    TestUtil.Find<TextBox>(f).Last().Text = dir;
                    var list = TestUtil.Find<CheckedListBox>(f).Single();
                    list.SetItemChecked(list.Items.Cast<DbTable>().ToList().FindIndex(t => t.Name == "c"), true);
                    O.Press(f, "Generate");
                });
                Assert.Equal("Information", seen.Last());
                Assert.Equal(new[] { "C.cs" }, Directory.GetFiles(dir).Select(Path.GetFileName));
                string code = File.ReadAllText(Path.Combine(dir, "C.cs"));
                // The class name is capitalised. The INTEGER key maps to long, the nullable a_id
                // to long?, and VARCHAR to string.
                foreach (var line in new[] { "namespace Entities", "public class C", "public long Id { get; set; }", "public long? A_id { get; set; }", "public string Note { get; set; }" })
                    Assert.Contains(line, code);
            }
            finally { D.Stop(frame); }
        }

        /// <summary>
        /// The compiler fills in this file's path at the call site.
        /// </summary>
        static string Here([CallerFilePath] string path = "") => path;

        [Theory, InlineData("sqlite"), InlineData("mysql"), InlineData("pg")]
        public void RestoredBackupBringsBackRowsDeletedAfterIt(string kind)
        {
            var frame = D.Start(kind);
            // A fresh folder per run, so the single backup file and its later deletion can be
            // checked exactly.
            ApplicationManager.BackupPath = Path.Combine(Path.GetTempPath(), "dt-" + Guid.NewGuid().ToString("N")) + "\\Backup";
            try
            {
                Assert.True(C.Enabled(frame, "btnBackupManager"));
                var m = D.Open<BackupManagerControl>(frame, "btnBackupManager_Click");
                D.Item(m, "Backup");
                // The backup list has exactly one row, and its first cell names the file.
                string file = O.Rows(m).Single()[0];
                // Rows of c go before rows of a because of the foreign key, which leaves both
                // tables empty.
                D.Exec("DELETE FROM c WHERE id > 1|UPDATE c SET note = 'changed'|DELETE FROM c WHERE id = 1|DELETE FROM a");
                Assert.Empty(D.Notes());
                O.Select(m, file);
                // Restore shows two dialogs: a question answered Yes and an "Information" dialog,
                // which is left for Modal to close.
                Assert.Equal(2, D.Modal(() => D.Item(m, "Restore"), f => { if (f.Text != "Information") O.Press(f, "Yes"); }).Count);
                Assert.Equal(new[] { "big foo", "small", "FOOD" }, D.Notes());
                D.Modal(() => D.Item(m, "Delete"), f => O.Press(f, "Yes"));
                Assert.Empty(O.Rows(m));
                // Deleting the backup removes both its list row and its file.
                Assert.Empty(Directory.GetFiles(ApplicationManager.BackupPath));
            }
            finally { D.Stop(frame); }
        }
    }
}
