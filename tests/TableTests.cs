/*
 * Drives the running program's table manager tab against a throwaway SQLite file, and drives
 * TableManager directly against MySQL and PostgreSQL. TableTestUtil.Start creates the file with
 * three tables, starts the main frame, connects and waits for the table list. Later helpers reach
 * private controls and handlers by reflection and answer modal dialogs from Application.Idle. Sql
 * writes through its own connection, so the program's list shows those changes only after an
 * update or refresh. Each test closes the frame in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Cymevio.Database.Core.Database.Table;
using Cymevio.Database.Logic.Sql;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Framework.Services;
using Xunit;

namespace DatabaseManager.Tests
{
    // Starts the program on a fresh SQLite file, connected, with its Tables tab open.
    static class TableTestUtil
    {
        /// <summary>
        /// Set by Start and read by every helper and by each test's finally block. One frame at a
        /// time is enough because the assembly attribute in TestUtil turns off parallel test runs.
        /// </summary>
        public static MainFrame Frame;
        /// <summary>
        /// Path of the current test's SQLite file. Sql connects to it, so Start assigns it before
        /// running its first script.
        /// </summary>
        public static string Db;

        public static TableManagerControl Start()
        {
            // A new file name on each call, so no test sees another test's tables.
            Db = Path.Combine(Path.GetTempPath(), "tbl-" + Guid.NewGuid().ToString("N") + ".db");
            // The tests rely on this seed data. customers has 3 rows (Cy has no city) and the
            // index ix_name, orders has 12 rows with qty 1 to 12, and zeta is empty. In name order
            // the list shows customers, orders, zeta.
            Sql("CREATE TABLE customers (id INTEGER PRIMARY KEY, name TEXT NOT NULL, city TEXT);" +
                "INSERT INTO customers (name, city) VALUES ('Ann','Oslo'),('Bob','Rome'),('Cy',NULL);" +
                "CREATE INDEX ix_name ON customers (name);" +
                "CREATE TABLE orders (id INTEGER PRIMARY KEY, qty INT);" + string.Concat(Enumerable.Range(1, 12).Select(i => "INSERT INTO orders (qty) VALUES (" + i + ");")) +
                "CREATE TABLE zeta (a TEXT);");
            Program.Connection = new Cymevio.Framework.Data.ConnectionData();
            Frame = Program.CreateMainFrame(new string[0]);
            Frame.OpenProject(null);
            Program.CloseSplashScreen();
            // Connecting brings up one modal form, which is answered with its Continue button, and
            // Modal then checks that exactly that one step ran. The Pump inside open keeps
            // messages flowing until the Tables tab exists and its list has items.
            Modal(() => {
                Frame.Show();
                Frame.Connect(Db);
                Pump(() => Tables() != null && List(Tables()).Items.Count > 0);
            }, trial => Press(trial, "Continue"));
            return Tables();
        }

        /// <summary>
        /// Opens and closes a connection of its own on every call and returns the scalar result of
        /// the statement text.
        /// </summary>
        public static object Sql(string sql)
        {
            using (var p = new Cymevio.Database.Provider.SQLite.SQLiteProvider())
            {
                p.Connect("Data Source=" + Db, false);
                return p.ExecuteScalar(sql);
            }
        }

        /// <summary>
        /// Converts the count to a long whatever numeric type the provider returns. The table name
        /// is inserted into the SQL unquoted.
        /// </summary>
        public static long Count(string table) => Convert.ToInt64(Sql("SELECT COUNT(*) FROM " + table));

        /// <summary>
        /// Polls done for up to 20 seconds, handling pending messages and sleeping 10 ms between
        /// checks. The final assert fails the test if time runs out first.
        /// </summary>
        public static void Pump(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            Assert.True(done());
        }

        /// <summary>
        /// Returns null until the Tables tab has been created, which is what Start's wait checks
        /// for.
        /// </summary>
        public static TableManagerControl Tables() => TestUtil.Find<TableManagerControl>(Frame).FirstOrDefault();

        /// <summary>
        /// Returns the text of the first child control of the SqlQueryControl found last in control
        /// order.
        /// </summary>
        public static string Editor() => TestUtil.Find<SqlQueryControl>(Frame).Last().Controls.Cast<Control>().First().Text;

        // The server explorer's Tables folder (expanded) has a node for the table.
        public static bool InTree(string name)
        {
            // Flattens the nodes of every tree view in the server explorer. First throws when no
            // node is titled Tables.
            var nodes = TestUtil.Find<TreeView>(Frame.serverControl).SelectMany(t => Nodes(t.Nodes)).ToList();
            // Expands the folder only when it is collapsed, so its child nodes are present for the
            // search below.
            if (!nodes.First(n => n.Text == "Tables").IsExpanded) nodes.First(n => n.Text == "Tables").Expand();
            return Nodes(nodes.First(n => n.Text == "Tables").Nodes).Any(n => n.Text == name);
        }

        /// <summary>
        /// Depth-first order, with each node listed before its descendants.
        /// </summary>
        public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        /// <summary>
        /// Reads an instance field, public or private, by name, such as the designer's listView,
        /// tbFilter or propertyGrid. A misspelled name makes GetField return null, and the call
        /// throws.
        /// </summary>
        public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Calls the handler the way the control itself would, with o as the sender and empty event
        /// arguments.
        /// </summary>
        public static void Click(object o, string handler) => Invoke(o, handler, o, EventArgs.Empty);

        /// <summary>
        /// The overload is chosen from the runtime types of args, so no argument may be null.
        /// </summary>
        public static void Invoke(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);

        public static ListView List(TableManagerControl t) => Get<ListView>(t, "listView");

        /// <summary>
        /// Item texts in the list's current display order, which reflects sorting and filtering.
        /// </summary>
        public static string[] Names(TableManagerControl t) => List(t).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        public static ListViewItem Select(TableManagerControl t, params string[] names)
        {
            // Selects exactly the named items and clears the others. SelectedItems[0] throws when
            // no name matched.
            foreach (ListViewItem i in List(t).Items) i.Selected = names.Contains(i.Text);
            return List(t).SelectedItems[0];
        }

        // Runs open(); each step answers the next modal form that comes to the top, later ones are closed.
        public static void Modal(Action open, params Action<Form>[] steps)
        {
            Form last = null;
            int n = 0;
            // Runs whenever the message loop goes idle, including inside a modal dialog's own
            // loop, and looks only at the last visible modal form in OpenForms.
            EventHandler idle = (s, e) => {
                var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                // A form still on top is not answered twice. A form that returns to the top after
                // a later one closed differs from last, so the next step receives it; the
                // new-table test relies on this.
                if (f == null || f == last) return;
                last = f;
                // Forms beyond the given steps are closed so that open() can return.
                if (n < steps.Length) steps[n++](f); else f.Close();
            };
            Application.Idle += idle;
            // open() blocks while a modal form is up, so the handler is attached first and removed
            // however open() ends.
            try { open(); } finally { Application.Idle -= idle; }
            // Fails when fewer forms appeared than steps were given.
            Assert.Equal(steps.Length, n);
        }

        /// <summary>
        /// Matches a button by its text with &amp; mnemonics removed, so "&amp;OK" counts as "OK".
        /// Throws when no button matches.
        /// </summary>
        public static void Press(Form f, string text) => TestUtil.Find<Button>(f).First(b => b.Text.Replace("&", "") == text).PerformClick();
    }

    // Shows nothing: an error fails the test that caused it.
    class TableThrowingMessages : IMessageService
    {
        /// <summary>
        /// Errors and warnings become exceptions, so a failure inside TableManager surfaces in the
        /// server theory as a thrown exception.
        /// </summary>
        public void ShowErrorDialog(string msg) => throw new Exception(msg);
        public void ShowErrorDialog(Exception exp) => throw exp;
        public void ShowErrorDialog(string msg, Exception exp) => throw exp;
        public void ShowErrorDialog(Form parent, string msg, Exception exp) => throw exp;
        public void ShowWarningDialog(string msg) => throw new Exception(msg);
        public void ShowWarningDialog(string msg, string reason) => throw new Exception(msg);
        /// <summary>
        /// Information messages are ignored and every question is answered Yes, so confirmations go
        /// ahead.
        /// </summary>
        public void ShowInfoDialog(string msg) { }
        public DialogResult ShowQuestionDialog(string msg) => DialogResult.Yes;
    }

    public class TableTests
    {
        [Fact]
        public void ListShowsCountsSizesFiltersSortsAndReloads()
        {
            var t = TableTestUtil.Start();
            try
            {
                var list = TableTestUtil.List(t);
                // The list starts sorted by name.
                Assert.Equal(new[] { "customers", "orders", "zeta" }, TableTestUtil.Names(t));
                // Item 1 is orders, whose 12 rows appear in the count column. The size column ends
                // in KB.
                Assert.Equal("12", list.Items[1].SubItems[1].Text);
                Assert.EndsWith("KB", list.Items[1].SubItems[2].Text);
                // Clicking the count column sorts by row count (zeta 0, customers 3, orders 12).
                // Either direction is accepted for the first click, and the second click must
                // reverse it.
                TableTestUtil.Invoke(t, "listView_ColumnClick", list, new ColumnClickEventArgs(1));
                var byRows = TableTestUtil.Names(t);
                Assert.Contains(string.Join(",", byRows), new[] { "zeta,customers,orders", "orders,customers,zeta" });
                TableTestUtil.Invoke(t, "listView_ColumnClick", list, new ColumnClickEventArgs(1));
                Assert.Equal(Enumerable.Reverse(byRows), TableTestUtil.Names(t));
                // Setting the filter text filters immediately, and "ORD" matches orders regardless
                // of case.
                TableTestUtil.Get<DevComponents.DotNetBar.TextBoxItem>(t, "tbFilter").Text = "ORD";
                Assert.Equal(new[] { "orders" }, TableTestUtil.Names(t));
                // Clearing the filter brings back all three tables for the view switch and the
                // selection below.
                TableTestUtil.Get<DevComponents.DotNetBar.TextBoxItem>(t, "tbFilter").Text = "";
                TableTestUtil.Click(t, "btnLargeIcon_Click");
                Assert.Equal(View.LargeIcon, list.View);

                // The row is added through another connection, so zeta still shows 0 until its
                // info is updated.
                TableTestUtil.Sql("INSERT INTO zeta VALUES ('x')");
                var zeta = TableTestUtil.Select(t, "zeta");
                // Selecting an item shows that same DbTable's Properties object in the property
                // grid.
                Assert.Same(((DbTable)zeta.Tag).Properties, TableTestUtil.Get<DevComponents.DotNetBar.AdvPropertyGrid>(t, "propertyGrid").SelectedObject);
                // Updating table info recounts the selected table on the same ListViewItem.
                TableTestUtil.Click(t, "updateTableInfoToolStripMenuItem_Click");
                Assert.Equal("1", zeta.SubItems[1].Text);
                TableTestUtil.Sql("INSERT INTO zeta VALUES ('y')");
                TableTestUtil.Click(t, "btnRefresh_Click");
                // After the refresh, zeta is found again by its text rather than through the
                // earlier item, and it shows both inserted rows.
                Assert.Equal("2", TableTestUtil.List(t).Items.Cast<ListViewItem>().First(i => i.Text == "zeta").SubItems[1].Text);
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Fact]
        public void NewTableRefusesEmptyNameThenCreatesTable()
        {
            var t = TableTestUtil.Start();
            try
            {
                // Pressing OK with an empty name raises a warning. Once the warning is dismissed
                // the new-table form is on top again and counts as a new form for Modal, so the
                // third step fills it in.
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnNew_Click"),
                    f => TableTestUtil.Press(f, "OK"),
                    w => TableTestUtil.Press(w, "OK"),
                    f => {
                        TestUtil.Find<TextBox>(f).First().Text = "people";
                        // Grid cells are name, type, length, nullable, primary key and default.
                        // Here id is a non-null INTEGER key and name is a nullable VARCHAR(50)
                        // defaulting to 'none'.
                        TestUtil.Find<DataGridView>(f).First().Rows.Add("id", "INTEGER", "", false, true, "");
                        TestUtil.Find<DataGridView>(f).First().Rows.Add("name", "VARCHAR", "50", true, false, "'none'");
                        TableTestUtil.Press(f, "OK");
                    });
                // Only id is supplied, so the column default fills in name.
                TableTestUtil.Sql("INSERT INTO people (id) VALUES (1)");
                Assert.Equal("none", TableTestUtil.Sql("SELECT name FROM people"));
                Assert.Contains("people", TableTestUtil.Names(t));
                // The Tables folder, not yet expanded, loads the others with the new table.
                Assert.True(TableTestUtil.InTree("people") && TableTestUtil.InTree("customers"));
                // Once loaded, it is given the next new table.
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnNew_Click"), f => {
                    TestUtil.Find<TextBox>(f).First().Text = "pets";
                    TestUtil.Find<DataGridView>(f).First().Rows.Add("id", "INTEGER", "", false, true, "");
                    TableTestUtil.Press(f, "OK");
                });
                Assert.True(TableTestUtil.InTree("pets"));
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Fact]
        public void TemplateOpensInSqlEditorWithTableName()
        {
            var t = TableTestUtil.Start();
            try
            {
                // Points the template folder at Scripts next to the tests folder. Src returns this
                // file's compile-time path, and the two GetDirectoryName calls strip the file name
                // and the tests folder.
                Program.appSettings.GeneralSettings.TemplateFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Src())), "Scripts");
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnItemFromTemplate_Click"), f => {
                    // The template dialog offers new_table as the default name. Replacing it with
                    // people yields a quoted "people" in the generated CREATE TABLE.
                    TestUtil.Find<TextBox>(f).First(x => x.Text == "new_table").Text = "people";
                    TableTestUtil.Press(f, "OK");
                });
                Assert.StartsWith("CREATE TABLE \"people\"", TableTestUtil.Editor());
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        // Changing a type and dropping a column is more than SQLite's ALTER TABLE does: the table is rebuilt.
        [Fact]
        public void EditTableRebuildsKeepingRowsAndIndex()
        {
            var t = TableTestUtil.Start();
            try
            {
                // The view reading customers and the foreign key from customers.city to
                // cities.name are added before the edit, so the rebuild has to keep both working.
                TableTestUtil.Sql("CREATE VIEW v AS SELECT name FROM customers");
                TableTestUtil.Sql("CREATE TABLE cities (name TEXT PRIMARY KEY)");
                Program.Connection.Provider.AddForeignKey("fk_city", "customers", new[] { "city" }, "cities", new[] { "name" });
                // The ListViewItem is kept so the test can check that it is renamed in place.
                var item = TableTestUtil.Select(t, "customers");
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnEdit_Click"), f => {
                    var g = TestUtil.Find<DataGridView>(f).First();
                    // The grid opens with the existing columns in table order; the blank new row
                    // is skipped.
                    Assert.Equal(new[] { "id", "name", "city" }, g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
                    // Renames the table to clients and city (row 2) to town, changes name's type
                    // to VARCHAR, and appends a non-null INTEGER score defaulting to 0.
                    TestUtil.Find<TextBox>(f).First().Text = "clients";
                    g.Rows[2].Cells[0].Value = "town";
                    g.Rows[1].Cells[1].Value = "VARCHAR";
                    g.Rows.Add("score", "INTEGER", "", false, false, "0");
                    TableTestUtil.Press(f, "OK");
                });
                Assert.Equal("clients", item.Name);
                // Rows, values, the index and the view all survive. Bob keeps Rome under town,
                // existing row 1 gets the default 0 for score, ix_name now belongs to clients, and
                // v still returns 3 rows.
                Assert.Equal(3L, TableTestUtil.Count("clients"));
                Assert.Equal("Rome", TableTestUtil.Sql("SELECT town FROM clients WHERE name = 'Bob'"));
                Assert.Equal(0L, TableTestUtil.Sql("SELECT score FROM clients WHERE id = 1"));
                Assert.Equal("ix_name", TableTestUtil.Sql("SELECT name FROM sqlite_master WHERE type = 'index' AND tbl_name = 'clients'"));
                Assert.Equal(3L, TableTestUtil.Sql("SELECT COUNT(*) FROM v"));
                // The foreign key stays, on the column's new name; with the column dropped it goes too.
                Assert.Equal("town cities name", TableTestUtil.Sql("SELECT \"from\" || ' ' || \"table\" || ' ' || \"to\" FROM pragma_foreign_key_list('clients')"));

                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnEdit_Click"), f => {
                    // Row 2 is town. Removing it drops that column while all 3 rows stay.
                    TestUtil.Find<DataGridView>(f).First().Rows.RemoveAt(2);
                    TableTestUtil.Press(f, "OK");
                });
                Assert.Equal(3L, TableTestUtil.Count("clients"));
                Assert.Equal(0L, TableTestUtil.Sql("SELECT COUNT(*) FROM pragma_table_info('clients') WHERE name = 'town'"));
                Assert.Equal(0L, TableTestUtil.Sql("SELECT COUNT(*) FROM pragma_foreign_key_list('clients')"));

                TableTestUtil.Click(t, "btnSqlEditor_Click");
                // The CREATE statement shown in the SQL editor includes the score column added by
                // the first edit.
                Assert.Contains("\"score\" INTEGER NOT NULL DEFAULT 0", TableTestUtil.Editor());
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Fact]
        public void DropAsksAndDropsEverySelectedTable()
        {
            var t = TableTestUtil.Start();
            try
            {
                // Looking up zeta first loads the Tables folder, so the drop must also remove an
                // existing node.
                Assert.True(TableTestUtil.InTree("zeta"));
                // Both orders and zeta are selected, and a single confirmation covers both drops.
                TableTestUtil.Select(t, "orders", "zeta");
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "btnDelete_Click"), q => TableTestUtil.Press(q, "Yes"));
                Assert.Equal(new[] { "customers" }, TableTestUtil.Names(t));
                Assert.Equal(0L, TableTestUtil.Sql("SELECT COUNT(*) FROM sqlite_master WHERE name IN ('orders', 'zeta')"));
                Assert.False(TableTestUtil.InTree("zeta"));
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Fact]
        public void DeleteDataEmptiesTableAndCopyTableCopiesRows()
        {
            var t = TableTestUtil.Start();
            try
            {
                var orders = TableTestUtil.Select(t, "orders");
                // After Yes, orders is emptied, and the same item's count cell goes from 12 to 0
                // without a reload.
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "deleteDataToolStripMenuItem_Click"), q => TableTestUtil.Press(q, "Yes"));
                Assert.Equal(0L, TableTestUtil.Count("orders"));
                Assert.Equal("0", orders.SubItems[1].Text);

                TableTestUtil.Select(t, "customers");
                TableTestUtil.Modal(() => TableTestUtil.Click(t, "copyTableToolStripMenuItem_Click"), f => {
                    // The copy dialog proposes the source name with _copy appended. Accepting
                    // creates customers_copy with all 3 rows and adds it to the list.
                    Assert.Equal("customers_copy", TestUtil.Find<TextBox>(f).First().Text);
                    TableTestUtil.Press(f, "OK");
                });
                Assert.Equal(3L, TableTestUtil.Count("customers_copy"));
                Assert.Contains("customers_copy", TableTestUtil.Names(t));
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Fact]
        public void CreateSqlPutsStatementsWithRealColumnsOnClipboard()
        {
            var t = TableTestUtil.Start();
            try
            {
                TableTestUtil.Select(t, "customers");
                TableTestUtil.Click(t, "iNSERTToolStripMenuItem_Click");
                // The statements quote names, list the table's actual columns, use @ parameters
                // and end lines with CRLF. UPDATE sets only the non-key columns, and both UPDATE
                // and DELETE filter on the primary key id.
                Assert.Equal("INSERT INTO \"customers\" (\"id\", \"name\", \"city\")\r\nVALUES (@id, @name, @city)", Clipboard.GetText());
                TableTestUtil.Click(t, "uPDATEToolStripMenuItem_Click");
                Assert.Equal("UPDATE \"customers\"\r\nSET \"name\" = @name, \"city\" = @city\r\nWHERE \"id\" = @id", Clipboard.GetText());
                TableTestUtil.Click(t, "dELETEToolStripMenuItem1_Click");
                Assert.Equal("DELETE FROM \"customers\"\r\nWHERE \"id\" = @id", Clipboard.GetText());
                TableTestUtil.Click(t, "tableDefinitionToolStripMenuItem_Click");
                // The definition starts the way the statement in Start was written, without
                // quotes.
                Assert.StartsWith("CREATE TABLE customers", Clipboard.GetText());
            }
            finally { TestUtil.Close(TableTestUtil.Frame); }
        }

        [Theory]
        [InlineData(0, true, "a,b,c")]
        [InlineData(0, false, "c,b,a")]
        [InlineData(1, true, "b,c,a")]
        [InlineData(1, false, "a,c,b")]
        [InlineData(2, true, "c,a,b")]
        [InlineData(2, false, "b,a,c")]
        public void ComparerSortsNamesAlphabeticallyAndCountsAndSizesAsNumbers(int column, bool ascending, string expected)
        {
            // Rows and sizes are chosen so that numeric and text order differ; as text, 100 sorts
            // before 2 and 9. Ascending by rows gives b(2), c(9), a(100). Ascending by size gives
            // c(3), a(20), b(1000). Descending reverses each.
            var items = new[] { Item("a", 100, 20), Item("c", 9, 3), Item("b", 2, 1000) }.ToList();
            items.Sort(new TableManagerComparer(column, ascending, column == 0).Compare);
            Assert.Equal(expected, string.Join(",", items.Select(i => i.Text)));
        }

        /// <summary>
        /// The caller's source path, filled in at compile time. The template test uses it to find
        /// the Scripts folder.
        /// </summary>
        static string Src([CallerFilePath] string path = "") => path;

        static ListViewItem Item(string name, long rows, long size)
        {
            var t = new DbTable { Name = name, CountAsNumber = rows, Size = size };
            // The cells show the DbTable's formatted Count and DataSize, while the Tag carries the
            // DbTable itself with its numeric values.
            return new ListViewItem(new[] { name, t.Count, t.DataSize }) { Tag = t };
        }

        public static IEnumerable<object[]> Servers()
        {
            // User, password and hosts come from environment variables, falling back to dmtest and
            // the local machine. Both servers use the database dmtest.
            string user = Environment.GetEnvironmentVariable("DM_DB_USER") ?? "dmtest", pw = Environment.GetEnvironmentVariable("DM_DB_PASSWORD") ?? "dmtest";
            yield return new object[] { ProviderType.MySqlMono, "Server=" + (Environment.GetEnvironmentVariable("DM_MYSQL_HOST") ?? "127.0.0.1") + ";User ID=" + user + ";Password=" + pw + ";Database=dmtest" };
            yield return new object[] { ProviderType.PostgreNpg, "Host=" + (Environment.GetEnvironmentVariable("DM_PG_HOST") ?? "127.0.0.1") + ";Username=" + user + ";Password=" + pw + ";Database=dmtest" };
        }

        // The servers alter columns in place: rename, type, nullability, default, a new column and a new key.
        [Theory]
        [MemberData(nameof(Servers))]
        public void ServerCreateAlterSqlAndDrop(ProviderType type, string connection)
        {
            using (var p = ProviderFactory.CreateProvider(type))
            {
                p.Connect(connection, true);
                var tm = new TableManager(p, new TableThrowingMessages());
                // A random 8-character hex suffix keeps this table apart from tables left by other
                // runs.
                string name = "tt_" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // code uses the provider's own entry for varchar from DataTypes.
                var table = tm.CreateTable(name, new List<ColumnDef> {
                    new ColumnDef { Name = "code", Type = p.DataTypes[Array.IndexOf(p.DataTypes, "varchar")], Length = "10", Nullable = false },
                    new ColumnDef { Name = "qty", Type = "integer" } });
                try
                {
                    Assert.Contains(table, p.CurrentDatabase[DbObjectType.Table]);
                    p.ExecuteCommand("INSERT INTO " + p.Quote(name) + " VALUES ('a', 5)");
                    var cols = p.GetColumnDefs(name);
                    // code becomes the primary key. qty is renamed to amount and made a non-null
                    // bigint defaulting to 7. A text note and a decimal(10,2) price are added, and
                    // AlterTable also renames the table with an x suffix.
                    cols[0].PrimaryKey = true;
                    cols[1].Name = "amount"; cols[1].Type = "bigint"; cols[1].Nullable = false; cols[1].Default = "7";
                    cols.Add(new ColumnDef { Name = "note", Type = "text" });
                    cols.Add(new ColumnDef { Name = "price", Type = "decimal", Length = "10,2" });
                    Assert.True(tm.AlterTable(table, name + "x", cols));
                    // Only code is supplied, so amount takes its default of 7, and the sum is 5 +
                    // 7 = 12.
                    p.ExecuteCommand("INSERT INTO " + p.Quote(name + "x") + " (code) VALUES ('b')");
                    Assert.Equal(12L, Convert.ToInt64(p.ExecuteScalar("SELECT SUM(amount) FROM " + p.Quote(name + "x"))));
                    var now = p.GetColumnDefs(name + "x");
                    // Only code is a key, and price keeps its precision and scale as the length
                    // 10,2.
                    Assert.Equal(new[] { true, false, false, false }, now.Select(c => c.PrimaryKey));
                    Assert.Equal("10,2", now[3].Length);
                    // UPDATE SQL built from the same table object uses the new table name and sets
                    // amount first, since amount is the first non-key column.
                    Assert.StartsWith("UPDATE " + p.Quote(name + "x") + "\r\nSET " + p.Quote("amount"), SqlCreatorFactory.GetTableSql(p, SqlStatement.Update, table));
                }
                finally { Assert.True(tm.DropDbObject(table)); }
                // After the finally drops the table, it must be gone from the current database's
                // table list.
                Assert.DoesNotContain(table, p.CurrentDatabase[DbObjectType.Table]);
            }
        }
    }
}
