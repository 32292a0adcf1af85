/*
 * Exercises import and export end to end on SQLite, MariaDB and PostgreSQL by driving the real
 * MainFrame through its private click handlers. Each modal dialog that appears is answered with
 * Fill or Pick. ImportExportTestUtil builds connection data from environment variables with local
 * defaults, and seeds table ie_t from Values. It also reads any table back as pipe-separated text,
 * so that the result can be compared with Expected. A typical test seeds the data, opens a
 * connected frame, runs an export and the matching import, and closes the frame in a finally
 * block. The texts returned by Modal are searched for the counts and messages the program
 * reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using Xunit;
using U = DatabaseManager.Tests.ImportExportTestUtil;

namespace DatabaseManager.Tests
{
    static class ImportExportTestUtil
    {
        /// <summary>
        /// Lets reflection reach the private connectionWorker field of ApplicationManager.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static string Env(string n, string d) => Environment.GetEnvironmentVariable(n) ?? d;
        /// <summary>
        /// Returns a fresh name in the temp directory on each call, so runs do not share files;
        /// nothing is created on disk here.
        /// </summary>
        public static string Temp(string ext) => Path.Combine(Path.GetTempPath(), "ie-" + Guid.NewGuid().ToString("N") + ext);

        /// <summary>
        /// Any kind other than "mariadb" or "pg" gets SQLite on a new temp file. The server kinds
        /// read host, user and password from the DM_ variables, fall back to local defaults, and
        /// both use database dmtest. ConnectionName is set to the kind, which the tests later use
        /// to pick a connection by name.
        /// </summary>
        public static ConnectionData Cd(string kind)
        {
            string user = Env("DM_DB_USER", "dmtest"), pw = Env("DM_DB_PASSWORD", "dmtest"), file = Temp(".db");
            return kind == "mariadb" ? new ConnectionData { ConnectionName = kind, ProviderType = ProviderType.MariaDb, DefaultDatabase = "dmtest",
                    ConnectionString = "Server=" + Env("DM_MYSQL_HOST", "127.0.0.1") + ";User ID=" + user + ";Password=" + pw + ";Database=dmtest" }
                : kind == "pg" ? new ConnectionData { ConnectionName = kind, ProviderType = ProviderType.PostgreNpg, DefaultDatabase = "dmtest",
                    ConnectionString = "Host=" + Env("DM_PG_HOST", "127.0.0.1") + ";Username=" + user + ";Password=" + pw + ";Database=dmtest" }
                : new ConnectionData { ConnectionName = kind, ProviderType = ProviderType.SQLite, DatabaseFile = file, ConnectionString = ProviderFactory.GetConnectionString(file) };
        }

        public static DatabaseProvider Provider(ConnectionData cd)
        {
            // SQLite providers are created from the file path, the others from the provider type;
            // the returned provider is already connected and is disposed by its callers.
            var p = cd.ProviderType == ProviderType.SQLite ? ProviderFactory.CreateProvider(cd.DatabaseFile) : ProviderFactory.CreateProvider(cd.ProviderType);
            p.Connect(cd.ConnectionString, true);
            return p;
        }

        // Values a CSV file and an SQL script must carry: the delimiter, quotes, line breaks, a backslash, NULL.
        public static readonly object[][] Values = {
            new object[] { 1, "a,b; c", 1.5 }, new object[] { 2, "say \"hi\" it's", -2.25 }, new object[] { 3, "line1\r\nline2", 0.0 },
            new object[] { 4, "back\\slash\\", null }, new object[] { 5, null, 3.0 } };

        // Makes table ie_t with Values (dropping the named tables first) in the database of cd.
        public static void Setup(ConnectionData cd, params string[] drop)
        {
            using (var p = Provider(cd))
            {
                // The named tables are dropped first and ie_t last, so each test starts from the
                // same five rows whatever an earlier run left behind.
                foreach (var t in drop.Concat(new[] { "ie_t" })) p.ExecuteCommand("DROP TABLE IF EXISTS " + p.Quote(t));
                p.ExecuteCommand("CREATE TABLE ie_t (id INTEGER PRIMARY KEY, name VARCHAR(50), amount REAL)");
                // Each Values row binds its three items to @p0, @p1 and @p2 in order.
                foreach (var v in Values) p.ExecuteCommand("INSERT INTO ie_t (id, name, amount) VALUES (@p0, @p1, @p2)", v);
            }
        }

        // A table's rows as text, in id order; NULL reads as "" (a CSV file does not tell them apart).
        public static string Rows(ConnectionData cd, string table)
        {
            using (var p = Provider(cd))
                return string.Join("\n", p.ExecuteQuery("SELECT * FROM " + p.Quote(table)).Rows.Cast<DataRow>()
                    .Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v is string || v is DBNull ? v : Convert.ToDouble(v), CultureInfo.InvariantCulture))))
                    .OrderBy(s => int.Parse(s.Split('|')[0])));
        }

        /// <summary>
        /// Formats Values the same way Rows formats a table: a null formats as empty, so row 5
        /// reads "5||3". That matches a NULL, or an empty string, read back by Rows.
        /// </summary>
        public static string Expected => string.Join("\n", Values.Select(v => string.Join("|", v.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)))));

        // The program connected to cd, with the other connections in its project.
        public static MainFrame Open(ConnectionData cd, params ConnectionData[] others)
        {
            var frame = Program.CreateMainFrame(new string[0]);
            // Opens an empty project first, so the other connections can be added to it.
            frame.OpenProject(null);
            Program.CloseSplashScreen();
            foreach (var o in others) frame.projectControl.AddConnection(o);
            // With no cd the frame comes back unconnected; the Open Db test relies on this for its
            // file kinds.
            if (cd == null) return frame;
            if (cd.ProviderType == ProviderType.SQLite) frame.Connect(cd.DatabaseFile); else frame.Connect(cd);
            Wait(frame);
            return frame;
        }

        public static void Wait(MainFrame frame)
        {
            // The worker field is private, so it is read through reflection with the Any flags.
            var worker = (BackgroundWorker)typeof(ApplicationManager).GetField("connectionWorker", Any).GetValue(frame.AppManager);
            var until = DateTime.Now.AddSeconds(20);
            // Pumps the message loop until the connection worker is idle and Program.Connection
            // reports connected, or until 20 seconds pass. The final DoEvents lets queued
            // completion work run, and the assertion then fails the test if no provider came up.
            do Application.DoEvents(); while ((worker.IsBusy || Program.Connection?.IsConnected != true) && DateTime.Now < until);
            Application.DoEvents();
            Assert.NotNull(Program.Connection?.Provider);
        }

        // Fills a dialog: its text boxes in order, the combo box choices in order, checks only the named tables; then OK.
        public static Action<Form> Fill(string[] boxes, string[] combos = null, params string[] tables) => f => {
            // Read-only boxes are skipped, so boxes[i] lands in the i-th editable text box in
            // control order.
            var tb = TestUtil.Find<TextBox>(f).Where(t => !t.ReadOnly).ToList();
            for (int i = 0; i < boxes.Length; i++) tb[i].Text = boxes[i];
            var cb = TestUtil.Find<ComboBox>(f).ToList();
            // A null entry leaves that combo box as it is. A choice that is not found makes
            // FindStringExact return -1, which clears the selection.
            for (int i = 0; i < (combos?.Length ?? 0); i++) if (combos[i] != null) cb[i].SelectedIndex = cb[i].FindStringExact(combos[i]);
            foreach (var list in TestUtil.Find<CheckedListBox>(f))
                for (int i = 0; i < list.Items.Count && tables.Length > 0; i++) list.SetItemChecked(i, tables.Contains(list.GetItemText(list.Items[i])));
            TestUtil.Find<Button>(f).First(b => b.Text == "OK").PerformClick();
        };

        // The system file dialog: the path typed into it, then Open.
        public static Action<Form> Pick(string path) => f => {
            // The path goes into the first combo box with DropDown style, which serves as the
            // dialog's editable file-name box.
            TestUtil.Find<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            // '&' is removed before comparing, because a button's text can carry an accelerator
            // marker.
            TestUtil.Find<Button>(f).First(b => b.Text.Replace("&", "") == "Open").PerformClick();
        };
    }

    public class ImportExportTests
    {
        // Export › SQL export writes the table's script; Bulk import runs it on the emptied database and rebuilds the rows.
        [Theory, InlineData("sqlite"), InlineData("mariadb"), InlineData("pg")]
        public void SqlExportScriptRebuildsRowsThroughBulkImport(string kind)
        {
            var cd = U.Cd(kind);
            U.Setup(cd);
            string script = U.Temp(".sql");
            var frame = U.Open(cd);
            try
            {
                // The export dialog gets the script path and has only ie_t checked. The returned
                // texts are what the dialogs showed.
                var texts = TestUtil.Modal(() => TestUtil.Click(frame, "miSQLScriptExport_Click"), U.Fill(new[] { script }, null, "ie_t"));
                Assert.Contains("1 table(s) exported", string.Join(" ", texts));
                // A separate provider drops the table, so the import has to rebuild it from the
                // script alone.
                using (var p = U.Provider(cd)) p.ExecuteCommand("DROP TABLE ie_t");
                texts = TestUtil.Modal(() => TestUtil.Click(frame, "miBulkImport_Click"), U.Fill(new[] { script }));
                // The script from this export must run all six of its statements without failure,
                // and the rebuilt rows must match Expected.
                Assert.Contains("6 of 6 statement(s) ran", string.Join(" ", texts));
                Assert.Equal(U.Expected, U.Rows(cd, "ie_t"));
            }
            finally { TestUtil.Close(frame); }
        }

        [Fact]
        public void BulkImportReportsFailedStatementAndRunsTheRest()
        {
            var cd = U.Cd("sqlite");
            string script = U.Temp(".sql");
            // The script has four statements. The comment line and the block comment hold
            // semicolons that must not split anything, the ';--' literal hides both markers inside
            // quotes, and the last statement has no closing semicolon. Only the INSERT into nosuch
            // fails, so 3 of 4 run.
            File.WriteAllText(script, "CREATE TABLE b1 (x TEXT);\n-- a comment; not a statement\nINSERT INTO nosuch VALUES (1);\nINSERT INTO b1 VALUES (';--');\n/* ; */ INSERT INTO b1 VALUES ('b')");
            U.Setup(cd);
            var frame = U.Open(cd);
            try
            {
                var texts = string.Join(" ", TestUtil.Modal(() => TestUtil.Click(frame, "miBulkImport_Click"), U.Fill(new[] { script })));
                Assert.Contains("3 of 4 statement(s) ran. 1 failed", texts);
                Assert.Contains("nosuch", texts);
                // SQLite compares text byte by byte, and ';' sorts before 'b', giving ";--" then
                // "b". This shows that the statements after the failed one were still run.
                Assert.Equal(";--\nb", string.Join("\n", U.Provider(cd).ExecuteQuery("SELECT x FROM b1 ORDER BY x").Rows.Cast<DataRow>().Select(r => r[0])));
            }
            finally { TestUtil.Close(frame); }
        }

        // The Tables manager's Export writes ie_t.csv; CSV import reads it back into a new table with the same values.
        [Theory, InlineData("sqlite"), InlineData("mariadb"), InlineData("pg")]
        public void CsvExportAndImportKeepCommasQuotesAndLineBreaks(string kind)
        {
            var cd = U.Cd(kind);
            U.Setup(cd, "ie_t2");
            // The export writes into a directory and names the file after the table, so the CSV
            // path is known in advance as ie_t.csv in the temp directory.
            string dir = Path.GetDirectoryName(U.Temp("")), csv = Path.Combine(dir, "ie_t.csv");
            var frame = U.Open(cd);
            try
            {
                // Populating the Tables category brings up the TableManagerControl that the export
                // acts on.
                frame.PopulateDbObjects(new Cymevio.Database.Provider.Data.DbObjectCategory("Tables", Cymevio.Database.Provider.Data.DbObjectType.Table, null), null, false);
                var tmc = TestUtil.Find<TableManagerControl>(frame).First();
                _ = tmc.listView.Handle;
                // Only ie_t is selected, so the export writes that table alone.
                foreach (ListViewItem i in tmc.listView.Items) i.Selected = i.Text == "ie_t";
                TestUtil.Modal(() => TestUtil.Click(tmc, "exportAsCsvHtmlXmlToolStripMenuItem_Click"), U.Fill(new[] { dir }, new[] { "CSV" }));
                // Pick answers the file dialog with the CSV path. The next handler then checks the
                // preview grid, types the new table name ie_t2, and presses OK with nothing else
                // changed.
                var texts = TestUtil.Modal(() => TestUtil.Click(frame, "btnImportCsv_Click"), U.Pick(csv), f => {
                    Assert.Equal(3, TestUtil.Find<DataGridView>(f).Single().Rows.Count);
                    TestUtil.Find<ComboBox>(f).Single().Text = "ie_t2";
                    U.Fill(new string[0])(f);
                });
                Assert.Contains("1 table(s) with 5 row(s) imported", string.Join(" ", texts));
                // ie_t2 must equal Expected, so the delimiter, quotes, CRLF and backslashes all
                // survive the CSV round trip.
                Assert.Equal(U.Expected, U.Rows(cd, "ie_t2"));
            }
            finally { TestUtil.Close(frame); }
        }

        // Export to database (server tree) copies ie_t into another connection; Import from connection copies it back under a new name.
        [Theory, InlineData("mariadb", "pg"), InlineData("pg", "sqlite"), InlineData("sqlite", "mariadb")]
        public void ExportToDatabaseAndImportFromConnectionCopyTables(string kind, string other)
        {
            var cd = U.Cd(kind);
            var cd2 = U.Cd(other);
            U.Setup(cd, "ie_c");
            // The target connection loses any earlier ie_t, so the export has to create it.
            using (var p = U.Provider(cd2)) p.ExecuteCommand("DROP TABLE IF EXISTS ie_t");
            // cd2 is added to the project, so the export dialog can offer it by its
            // ConnectionName, which is the kind string in other.
            var frame = U.Open(cd, cd2);
            try
            {
                // No text boxes are filled; the first combo box picks the target connection, and
                // only ie_t is checked.
                var texts = TestUtil.Modal(() => TestUtil.Click(frame.serverControl, "exportToDatabaseToolStripMenuItem_Click"), U.Fill(new string[0], new[] { other }, "ie_t"));
                Assert.Contains("1 table(s) with 5 row(s) copied to " + other, string.Join(" ", texts));
                Assert.Equal(U.Expected, U.Rows(cd2, "ie_t"));
                texts = TestUtil.Modal(() => TestUtil.Click(frame, "btnDataImportFromConn_Click"), f => {
                    var list = TestUtil.Find<CheckedListBox>(f).Single();
                    // Selecting ie_t and typing ie_c into the last combo box names the copy. Setup
                    // dropped ie_c, so the import creates it anew.
                    list.SelectedIndex = list.FindStringExact("ie_t");
                    TestUtil.Find<ComboBox>(f).Last().Text = "ie_c";
                    U.Fill(new string[0], null, "ie_t")(f);
                });
                Assert.Contains("1 table(s) with 5 row(s) imported", string.Join(" ", texts));
                // The copy back must carry the same five rows, so the values have survived two
                // different providers.
                Assert.Equal(U.Expected, U.Rows(cd, "ie_c"));
            }
            finally { TestUtil.Close(frame); }
        }

        // Package export writes ie_t to a package; Package import makes the table again from it.
        [Theory, InlineData("sqlite"), InlineData("mariadb"), InlineData("pg")]
        public void PackageExportAndImportRebuildTable(string kind)
        {
            var cd = U.Cd(kind);
            U.Setup(cd);
            string pkg = U.Temp(".dmpkg");
            var frame = U.Open(cd);
            try
            {
                TestUtil.Modal(() => TestUtil.Click(frame, "biPackageExport_Click"), U.Fill(new[] { pkg }, null, "ie_t"));
                // The table is dropped after the export, so Package import must recreate both the
                // schema and the rows from the package.
                using (var p = U.Provider(cd)) p.ExecuteCommand("DROP TABLE ie_t");
                var texts = TestUtil.Modal(() => TestUtil.Click(frame, "biPackageImport_Click"), U.Fill(new[] { pkg }));
                Assert.Contains("1 table(s) with 5 row(s) imported", string.Join(" ", texts));
                Assert.Equal(U.Expected, U.Rows(cd, "ie_t"));
            }
            finally { TestUtil.Close(frame); }
        }

        // Open Db on a CSV file, a workbook (a table a sheet), XML written by Data export, XML made by the XmlDB converter:
        // the file's tables with their rows, read-only. An Access file has no reader: the error says so.
        [Theory, InlineData("csv"), InlineData("xlsx"), InlineData("xml"), InlineData("xmldb"), InlineData("mdb")]
        public void OpenDbShowsTheFileTablesReadOnly(string kind)
        {
            // expected defaults to the temp file's base name with 3 rows, which fits the CSV case;
            // the other kinds overwrite it. The xmldb kind also gets a .xml file name.
            string file = U.Temp("." + kind.Replace("xmldb", "xml")), expected = Path.GetFileNameWithoutExtension(file) + ":3";
            var sqlite = U.Cd("sqlite");
            // Only the xml case needs a connection, because it runs Data export first; every other
            // kind starts from an unconnected frame.
            var frame = U.Open(kind == "xml" ? sqlite : null);
            try
            {
                // An empty file with the .mdb extension is enough to reach the Access error.
                if (kind == "mdb") File.WriteAllText(file, "");
                // The file has three data rows after the header, and its quoted fields hold a
                // comma and a doubled quote.
                if (kind == "csv") File.WriteAllText(file, "id,name\r\n1,Ann\r\n2,\"B,b\"\r\n3,\"C\"\"y\"\r\n");
                if (kind == "xlsx") { Xlsx(file); expected = "people:3 pets:1"; }
                if (kind == "xml")
                {
                    U.Setup(sqlite);
                    TestUtil.Modal(() => TestUtil.Click(frame, "miDataExport_Click"), U.Fill(new[] { Path.GetDirectoryName(file) }, new[] { "XML" }, "ie_t"));
                    // Data export names its output after the table, so file is pointed at ie_t.xml
                    // next to the temp name.
                    file = Path.Combine(Path.GetDirectoryName(file), "ie_t.xml");
                    expected = "ie_t:5";
                }
                if (kind == "xmldb")
                {
                    // The source holds two item elements and one owner, so the converter must
                    // report two tables: item with 2 rows and owner with 1.
                    File.WriteAllText(file + ".src", "<shop><item><id>1</id><name>A</name></item><item><id>2</id></item><owner><name>Z</name></owner></shop>");
                    var made = TestUtil.Modal(() => TestUtil.Click(frame, "miXmlToXmlDB_Click"), U.Fill(new[] { file + ".src", file }));
                    Assert.Contains("2 table(s) written", string.Join(" ", made));
                    expected = "item:2 owner:1";
                }
                var texts = string.Join(" ", TestUtil.Modal(() => TestUtil.Click(frame, "btnOpenDb_Click"), U.Pick(file)));
                // For an Access file the test ends at the error text, before waiting on any
                // connection.
                if (kind == "mdb") { Assert.Contains("no Access provider", texts); return; }
                U.Wait(frame);
                var p = Program.Connection.Provider;
                Assert.False(p.SupportDataEdit);
                p.LoadTableList(true);
                // Lists each table as name:row count in the provider's order, e.g. "people:3
                // pets:1" for the workbook.
                Assert.Equal(expected, string.Join(" ", p.CurrentDatabase[Cymevio.Database.Provider.Data.DbObjectType.Table].Select(t => t.Name + ":" + p.ExecuteScalar("SELECT COUNT(*) FROM " + p.Quote(t.Name)))));
                // The exported XML file is also read through Rows, which passes the file path to
                // ProviderFactory.CreateProvider; its values must match Expected.
                if (kind == "xml") Assert.Equal(U.Expected, U.Rows(new ConnectionData { ProviderType = ProviderType.SQLite, DatabaseFile = file, ConnectionString = ProviderFactory.GetConnectionString(file) }, "ie_t"));
            }
            finally { TestUtil.Close(frame); }
        }

        // A workbook of two sheets (people: 3 rows, pets: 1), written as the Office Open XML parts ExcelDataReader reads.
        static void Xlsx(string file)
        {
            const string ns = "http://schemas.openxmlformats.org/", rel = ns + "officeDocument/2006/relationships";
            // Strings become inline-string cells and other values become plain value cells. For
            // example, Row(1, "Ann") gives a <v>1</v> cell followed by an inlineStr cell holding
            // Ann.
            string Row(params object[] v) => "<row>" + string.Concat(v.Select(x => x is string s ? "<c t=\"inlineStr\"><is><t>" + s + "</t></is></c>" : "<c><v>" + x + "</v></c>")) + "</row>";
            var sheets = new[] { Row("id", "name") + Row(1, "Ann") + Row(2, "Bob") + Row(3, "Cy"), Row("pet") + Row("cat") };
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("[Content_Types].xml", "<Types xmlns=\"" + ns + "package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/xml\"/></Types>");
                zip.AddEntry("xl/workbook.xml", "<workbook xmlns=\"" + ns + "spreadsheetml/2006/main\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"people\" sheetId=\"1\" r:id=\"r1\"/>" +
                    "<sheet name=\"pets\" sheetId=\"2\" r:id=\"r2\"/></sheets></workbook>");
                // The relationship ids r1 and r2 tie the people and pets sheets in workbook.xml to
                // worksheets/sheet1.xml and sheet2.xml.
                zip.AddEntry("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + ns + "package/2006/relationships\">" + string.Concat(Enumerable.Range(1, 2).Select(i =>
                    "<Relationship Id=\"r" + i + "\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet" + i + ".xml\"/>")) + "</Relationships>");
                // sheets[0] goes to sheet1.xml and sheets[1] to sheet2.xml, matching the
                // relationship targets.
                for (int i = 0; i < 2; i++) zip.AddEntry("xl/worksheets/sheet" + (i + 1) + ".xml", "<worksheet xmlns=\"" + ns + "spreadsheetml/2006/main\"><sheetData>" + sheets[i] + "</sheetData></worksheet>");
                zip.Save(file);
            }
        }

        // MongoDB collections are tables to Export to database (MongoDB connected) and to Import from connection (a MongoDB source).
        [Fact]
        public void MongoCollectionsExportToAndImportFromAnotherConnection()
        {
            var server = new MongoServer.Server(0);
            // This test starts its own server and stops it in the finally block.
            server.Start();
            server.Execute("db", MongoDB.Bson.BsonDocument.Parse("{ insert: 'c', documents: [ { _id: 1, name: 'a,b' }, { _id: 2, name: 'x' } ] }"));
            var mongo = new ConnectionData { ConnectionName = "mongo", ProviderType = ProviderType.MongoDb, DefaultDatabase = "db", ConnectionString = "mongodb://127.0.0.1:" + server.Port + "/db" };
            var cd = U.Cd("sqlite");
            U.Setup(cd);
            // The frame connects to mongo, and the project holds both the SQLite connection and
            // mongo, so the dialogs can pick either one by name.
            var frame = U.Open(mongo, cd, mongo);
            try
            {
                // The target combo box picks the connection named sqlite, and collection c is
                // checked as a table.
                var texts = TestUtil.Modal(() => TestUtil.Click(frame.serverControl, "exportToDatabaseToolStripMenuItem_Click"), U.Fill(new string[0], new[] { "sqlite" }, "c"));
                Assert.Contains("1 table(s) with 2 row(s) copied", string.Join(" ", texts));
                // Both _id values format as numbers through Rows, and the comma in "a,b" is kept.
                Assert.Equal("1|a,b\n2|x", U.Rows(cd, "c"));
                // Reconnecting to SQLite makes it the importing side, so mongo can be chosen as
                // the source.
                frame.Connect(cd.DatabaseFile);
                U.Wait(frame);
                texts = TestUtil.Modal(() => TestUtil.Click(frame, "btnDataImportFromConn_Click"), f => {
                    var combos = TestUtil.Find<ComboBox>(f).ToList();
                    combos[0].SelectedIndex = combos[0].FindStringExact("mongo");
                    var list = TestUtil.Find<CheckedListBox>(f).Single();
                    list.SelectedIndex = list.FindStringExact("c");
                    // The second combo box names the new table c2.
                    combos[1].Text = "c2";
                    U.Fill(new string[0], null, "c")(f);
                });
                Assert.Contains("1 table(s) with 2 row(s) imported", string.Join(" ", texts));
                Assert.Equal("1|a,b\n2|x", U.Rows(cd, "c2"));
            }
            finally { TestUtil.Close(frame); server.Stop(); }
        }

        // The file dialog of CSV import cancelled: no import dialog follows.
        [Fact]
        public void CancelledImportFileDialogOpensNothing()
        {
            var frame = U.Open(U.Cd("sqlite"));
            // Modal gets no handlers here, so the file dialog is never answered with a path. The
            // test requires exactly one text back, meaning no import dialog came after it.
            try { Assert.Single(TestUtil.Modal(() => TestUtil.Click(frame, "btnImportCsv_Click"))); }
            finally { TestUtil.Close(frame); }
        }
    }
}
