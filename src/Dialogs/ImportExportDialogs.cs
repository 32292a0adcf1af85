/*
 * Dialogs that move tables between the connected database and files, packages or the project's
 * other connections. TransferDialog supplies the shared pieces: the checked table list, file and
 * choice fields, opening another connection and reading a package. Each subclass lays out its
 * fields in its constructor and does its whole job in Commit, which the base dialog calls on OK,
 * so an exception there is shown and the dialog stays open. Rows are read and written through
 * SqlScript and DataFile; two dialogs only show a notice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Common.Gui;
using Cymevio.Common.IO;
using Cymevio.Database.Logic.Sql;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Compress;
using Cymevio.Framework.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Dialogs
{
    // What the import and export dialogs share: a checked list of tables, file fields, the project's other connections.
    // The job runs on OK; an error keeps the dialog open.
    public class TransferDialog : BaseDialog
    {
        public const string PackageFilter = "Database Package (*.dmpkg)|*.dmpkg";
        protected readonly IMessageService ims;
        protected readonly DatabaseProvider provider;
        /// <summary>
        /// Set by TableList, or by a subclass that builds its own list. Chosen reads it, so it must
        /// exist before Commit.
        /// </summary>
        protected CheckedListBox tables;

        public TransferDialog(string title, IMessageService ims, DatabaseProvider provider) : base(title)
        {
            this.ims = ims;
            this.provider = provider;
        }

        // The database's tables (and its collections when asked); the named ones (all when null) are checked.
        protected void TableList(ICollection<string> names, bool collections = false)
        {
            tables = Fill(new CheckedListBox { CheckOnClick = true, IntegralHeight = false });
            provider.LoadTableList(false);
            var all = provider.CurrentDatabase[DbObjectType.Table].Concat(collections ? provider.CurrentDatabase[DbObjectType.Collection] : new List<DbObject>()).ToList();
            // A requested name the database does not list is still shown, as a bare DbTable with
            // only its name, so a preselected object stays in the list.
            all.AddRange((names ?? new string[0]).Where(n => !all.Any(t => t.Name == n)).Select(n => new DbTable { Name = n }));
            foreach (var t in all) tables.Items.Add(t, names == null || names.Contains(t.Name));
        }

        protected List<DbObject> Chosen
        {
            // Returns the items checked at the moment of the call, in list order; callers cast or
            // filter them to the kinds they handle.
            get { return tables.CheckedItems.Cast<DbObject>().ToList(); }
        }

        // mode 0: a file to open, 1: a file to save, 2: a folder.
        protected TextBox FileField(string label, string filter, int mode)
        {
            var box = new TextBox { Dock = DockStyle.Fill };
            var browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
            // The box is only filled when a path was picked, so cancelling the browser leaves the
            // typed text as it was.
            browse.Click += (s, e) => {
                string f;
                if (mode == 2)
                    using (var d = new FolderBrowserDialog()) f = d.ShowDialog(this) == DialogResult.OK ? d.SelectedPath : "";
                else f = mode == 1 ? GuiUtil.SaveFile(this, "", filter) : GuiUtil.OpenFile(this, filter, false).FirstOrDefault();
                if (!string.IsNullOrEmpty(f)) box.Text = f;
            };
            // The box and button share a panel sized to the box's preferred height, so the pair
            // takes one field row. The box is added first, so the right-docked button is laid out
            // before the box fills the rest.
            var row = new Panel { Height = box.PreferredHeight + 2 };
            row.Controls.Add(box);
            row.Controls.Add(browse);
            Field(label, row);
            return box;
        }

        protected static string Need(TextBox box)
        {
            // The thrown message reaches the user through the base dialog's closing handler, which
            // keeps the dialog open.
            if (box.Text.Trim().Length == 0) throw new InvalidOperationException("Choose a file.");
            return box.Text.Trim();
        }

        protected CheckBox Check(string text, bool value)
        {
            return Field("", new CheckBox { Text = text, Checked = value, AutoSize = true });
        }

        protected ComboBox Choice(string label, params object[] items)
        {
            var c = Field(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            c.Items.AddRange(items);
            // The first item is preselected, so SelectedItem is not null whenever there are items.
            if (items.Length > 0) c.SelectedIndex = 0;
            return c;
        }

        // The project's connections other than the current one.
        protected ComboBox Connections(string label)
        {
            var project = ProjectManager.CurrentProject;
            var connections = project == null ? null : project.Connections.AsEnumerable();
            // The current connection is left out by reference comparison. With no project or no
            // other connection the list is empty and SelectedItem stays null, which Open turns
            // into an error.
            var c = Choice(label, (connections ?? new ConnectionData[0]).Where(x => x != (provider == null ? null : provider.ConnectionData)).ToArray());
            c.DisplayMember = "ConnectionName";
            return c;
        }

        // A provider connected as the program connects, the edition check included.
        protected DatabaseProvider Open(ConnectionData cd)
        {
            if (cd == null) throw new InvalidOperationException("The project has no other connection.");
            var am = ims as ApplicationManager;
            // The edition check applies only when the message service is the ApplicationManager.
            if (am != null && !am.CanConnectToProvider(cd.ProviderType))
                throw new Exception("This connection or feature is available only for the Enterprise Edition!");
            // SQLite providers are created from the database file, the others from the provider
            // type.
            var p = cd.ProviderType == ProviderType.SQLite ? ProviderFactory.CreateProvider(cd.DatabaseFile) : ProviderFactory.CreateProvider(cd.ProviderType);
            p.ConnectionData = cd;
            // The returned provider is connected and has its database list loaded. The caller owns
            // it and disposes it, as the callers here do with using or finally.
            p.Connect(cd.ConnectionString, true);
            p.LoadDatabaseList(true);
            return p;
        }

        protected static DataSet ReadPackage(string file)
        {
            var ds = new DataSet();
            // Only the package.xml entry is read, and ReadSchema restores the column definitions
            // the package export wrote.
            using (var s = new IonicZip().ExtractFile(file, "package.xml", "")) ds.ReadXml(s, XmlReadMode.ReadSchema);
            return ds;
        }

        protected void Done(string msg)
        {
            // Restores the cursor that Commit set to wait before the message appears.
            Cursor = Cursors.Default;
            ims.ShowInfoDialog(msg);
        }
    }

    public class SQLExportDialog : TransferDialog
    {
        private readonly SqlExportSettings settings;
        private readonly TextBox file;
        private readonly CheckBox schema, data, drop;

        public SQLExportDialog(IMessageService ims, DatabaseProvider provider, List<DbObject> objects, SqlExportSettings settings) : base("SQL Export", ims, provider)
        {
            this.settings = settings;
            file = FileField("Script file", "SQL File (*.sql)|*.sql", 1);
            schema = Check("Schema (CREATE TABLE)", settings.ExportSchema);
            data = Check("Data (INSERT)", settings.ExportData);
            drop = Check("DROP TABLE before CREATE", settings.DropTables);
            // Null entries are dropped from the preselection, and a null list checks every table.
            TableList(objects == null ? null : objects.Where(o => o != null).Select(o => o.Name).ToList());
        }

        protected override bool Commit()
        {
            string path = Need(file);
            var list = Chosen.OfType<DbTable>().ToList();
            // The settings take the choices before the file is written, so they are kept even when
            // writing throws.
            settings.ExportSchema = schema.Checked;
            settings.ExportData = data.Checked;
            settings.DropTables = drop.Checked;
            Cursor = Cursors.WaitCursor;
            using (var w = new StreamWriter(path)) SqlScript.Write(provider, list, schema.Checked, data.Checked, drop.Checked, w);
            Done(list.Count + " table(s) exported to " + path + ".");
            return true;
        }
    }

    // Rows of tables to CSV, HTML or XML files (one a table, in a folder), or tables with their rows into another connection.
    public class DataExportDialog : TransferDialog
    {
        private readonly TextBox folder;
        private readonly ComboBox format, target;
        private readonly CheckBox replace;

        /// <summary>
        /// One class serves both modes. toDatabase gives a target connection and a replace option;
        /// otherwise it gives a folder and a format. The fields of the other mode stay null, and
        /// Commit tells the modes apart by target.
        /// </summary>
        private DataExportDialog(DatabaseProvider provider, IMessageService ims, string table, bool toDatabase) : base(toDatabase ? "Export to Database" : "Data Export", ims, provider)
        {
            if (toDatabase)
            {
                target = Connections("Target connection");
                replace = Check("Replace tables that exist", false);
            }
            else
            {
                folder = FileField("Folder", null, 2);
                format = Choice("Format", "CSV", "HTML", "XML");
            }
            // A given table or collection name is the only one checked, and collections are listed
            // too.
            TableList(table == null ? null : new[] { table }, true);
        }

        private static void Run(IWin32Window owner, DatabaseProvider provider, IMessageService ims, string table, bool toDatabase)
        {
            // Every Show overload ends here; the dialog is modal and is disposed when it closes.
            using (var d = new DataExportDialog(provider, ims, table, toDatabase)) d.ShowDialog(owner);
        }

        public static void Show(Form parent, DatabaseProvider provider, IMessageService ims)
        {
            Run(parent, provider, ims, null, false);
        }

        public static void Show(Form parent, DatabaseProvider provider, IMessageService ims, bool toDatabase)
        {
            Run(parent, provider, ims, null, toDatabase);
        }

        public static void Show(DatabaseProvider provider, Form parent, DbTable table, IMessageService ims)
        {
            Run(parent, provider, ims, table == null ? null : table.Name, false);
        }

        public static void Show(DatabaseProvider provider, IMessageService ims, Form parent, string collection, bool edit)
        {
            Run(parent, provider, ims, collection, false);
        }

        protected override bool Commit()
        {
            var list = Chosen;
            long rows = 0;
            Cursor = Cursors.WaitCursor;
            if (target != null)
            {
                var cd = (ConnectionData)target.SelectedItem;
                using (var p = Open(cd))
                    foreach (var t in list)
                    {
                        var dt = SqlScript.ReadTable(provider, t);
                        // With replace checked the target table is dropped first, so the import
                        // does not meet the old table.
                        if (replace.Checked) p.ExecuteCommand("DROP TABLE IF EXISTS " + p.Quote(t.Name));
                        // rows sums the counts Import returns, for the summary message.
                        rows += SqlScript.Import(p, t.Name, dt);
                    }
                Done(list.Count + " table(s) with " + rows + " row(s) copied to " + cd.ConnectionName + ".");
                return true;
            }
            // The extension is the chosen format in lower case, so HTML gives .html. Each file is
            // named after its table with invalid characters removed.
            string dir = Need(folder), ext = "." + format.Text.ToLowerInvariant();
            foreach (var t in list)
            {
                var dt = SqlScript.ReadTable(provider, t);
                rows += dt.Rows.Count;
                DataFile.Write(dt, Path.Combine(dir, FileUtility.RemoveInvalidChars(t.Name) + ext));
            }
            Done(list.Count + " table(s) with " + rows + " row(s) exported to " + dir + ".");
            return true;
        }
    }

    // A package is a zip file holding package.xml: the tables as a DataSet with its schema.
    public class PackageExportDialog : TransferDialog
    {
        private readonly PackageExportSettings settings;
        private readonly TextBox file;
        private readonly CheckBox data;

        public PackageExportDialog(IMessageService ims, DatabaseProvider provider, List<DbObject> objects, PackageExportSettings settings) : base("Package Export", ims, provider)
        {
            this.settings = settings;
            file = FileField("Package file", PackageFilter, 1);
            data = Check("Include data", settings.IncludeData);
            TableList(objects == null ? null : objects.Where(o => o != null).Select(o => o.Name).ToList());
        }

        protected override bool Commit()
        {
            string path = Need(file);
            settings.IncludeData = data.Checked;
            Cursor = Cursors.WaitCursor;
            var ds = new DataSet("Package");
            foreach (var t in Chosen)
            {
                var dt = SqlScript.ReadTable(provider, t);
                // Clear removes the rows but keeps the columns, so without data the package
                // carries only the schema.
                if (!data.Checked) dt.Clear();
                ds.Tables.Add(dt);
            }
            using (var ms = new MemoryStream())
            {
                ds.WriteXml(ms, XmlWriteMode.WriteSchema);
                // The stream is rewound so the zip writer reads the XML from its start.
                ms.Position = 0;
                // An existing package is deleted first so the new zip holds only this entry;
                // File.Delete does nothing when the file is absent.
                File.Delete(path);
                new IonicZip().SaveFile(path, "package.xml", "", ms);
            }
            Done(ds.Tables.Count + " table(s) written to " + path + ".");
            return true;
        }
    }

    public class PackageImportDialog : TransferDialog
    {
        private readonly TextBox file;

        public PackageImportDialog(DatabaseProvider provider, IMessageService ims) : base("Package Import", ims, provider)
        {
            file = FileField("Package file", PackageFilter, 0);
            Memo("The package's tables are made in the connected database (a table that exists gets the rows added).");
        }

        protected override bool Commit()
        {
            // The package is read before the wait cursor is set, so an empty path or unreadable
            // file fails with the normal cursor.
            var ds = ReadPackage(Need(file));
            Cursor = Cursors.WaitCursor;
            long rows = 0;
            foreach (DataTable t in ds.Tables) rows += SqlScript.Import(provider, t.TableName, t);
            // The table list is reloaded so tables made by the import appear.
            provider.LoadTableList(true);
            Done(ds.Tables.Count + " table(s) with " + rows + " row(s) imported.");
            return true;
        }
    }

    public class DataImportDialog : BaseDialog
    {
        public DataImportDialog(DatabaseProvider provider, IMessageService ims) : base("CSV Import", false)
        {
            NotAvailable("Import a CSV file into a table.");
        }
    }

    // The tables of a file (or of another connection of the project when the file is ""), each mapped to a new or
    // existing table: the target table and, for each source column, the target column (blank: not imported).
    public class TableImportDialog : TransferDialog
    {
        private readonly IProgressBarService ips;
        /// <summary>
        /// Editable combo: a typed name that is not in the list stands for a new table.
        /// </summary>
        private readonly ComboBox targetTable;
        private readonly DataGridView grid;
        /// <summary>
        /// For each source table, the mapping shown in the grid: a read-only source column and an
        /// editable target column, one row per source column.
        /// </summary>
        private readonly Dictionary<DataTable, DataTable> maps = new Dictionary<DataTable, DataTable>();
        /// <summary>
        /// The table whose mapping the grid shows. It is null while Select switches tables, so the
        /// target-name handler does not remap.
        /// </summary>
        private DataTable current;
        /// <summary>
        /// The connection the source tables came from; it is null for a file source, and then
        /// Commit imports the loaded rows.
        /// </summary>
        private ConnectionData source;

        public TableImportDialog(DatabaseProvider provider, string selectedFile, IMessageService ims, IProgressBarService ips) : base("Data Import", ims, provider)
        {
            this.ips = ips;
            ClientSize = new System.Drawing.Size(720, 460);
            ComboBox connections = null;
            if (string.IsNullOrEmpty(selectedFile)) connections = Connections("Source connection");
            else Field("File", new Label { Text = selectedFile, AutoSize = true });
            provider.LoadTableList(false);
            targetTable = Field("Target table", new ComboBox());
            targetTable.Items.AddRange(provider.CurrentDatabase[DbObjectType.Table].Select(t => t.Name).ToArray());
            grid = Fill(new DataGridView { AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill });
            // The source list docks left and is added after the filled grid, so it is laid out
            // first and the grid takes the rest.
            tables = new CheckedListBox { CheckOnClick = true, Dock = DockStyle.Left, Width = 180, IntegralHeight = false };
            content.Controls.Add(tables);
            tables.SelectedIndexChanged += (s, e) => Select(tables.SelectedItem as DataTable);
            // Changing the target name remaps the shown table's columns, but only when the name
            // really changed, so showing a table again keeps its edited mapping.
            targetTable.TextChanged += (s, e) => { if (current != null && current.ExtendedProperties["target"] as string != targetTable.Text) Map(current, targetTable.Text); };
            if (connections == null) Load(DataFile.Read(selectedFile));
            else
            {
                // Picking another connection reloads the source tables and discards the mappings
                // made so far.
                connections.SelectedIndexChanged += (s, e) => LoadFrom((ConnectionData)connections.SelectedItem);
                LoadFrom(connections.SelectedItem as ConnectionData);
            }
        }

        // The columns of the connection's tables, from their first row; the rows are read on import.
        private void LoadFrom(ConnectionData cd)
        {
            source = cd;
            if (cd == null) return;
            // A connection or read failure is shown, and the table list keeps its earlier content.
            try
            {
                using (var p = Open(cd))
                {
                    p.LoadTableList(true);
                    var ds = new DataSet();
                    foreach (var t in p.CurrentDatabase[DbObjectType.Table].Concat(p.CurrentDatabase[DbObjectType.Collection]))
                    {
                        // Each table keeps its DbObject under "table", so Commit can read all its
                        // rows later.
                        var dt = (DataTable)p.LoadData(t.Name, p.GetSelectCmd(t.Name, t), 1, 1).Data;
                        dt.TableName = t.Name;
                        dt.ExtendedProperties["table"] = t;
                        ds.Tables.Add(dt);
                    }
                    Load(ds);
                }
            }
            catch (Exception ex) { ims.ShowErrorDialog(ex); }
        }

        private void Load(DataSet ds)
        {
            // Clearing maps along with the list drops the mappings of the previous source.
            tables.Items.Clear();
            maps.Clear();
            foreach (DataTable t in ds.Tables)
            {
                var map = new DataTable();
                map.Columns.Add("Source column").ReadOnly = true;
                map.Columns.Add("Target column");
                foreach (DataColumn c in t.Columns) map.Rows.Add(c.ColumnName, "");
                maps[t] = map;
                // Every source table starts mapped to a table of its own name, and Map fills the
                // target columns from that.
                Map(t, t.TableName);
                tables.Items.Add(t, true);
            }
            tables.DisplayMember = "TableName";
            // Selecting the first entry raises SelectedIndexChanged, which shows its mapping.
            if (tables.Items.Count > 0) tables.SelectedIndex = 0;
        }

        private void Select(DataTable t)
        {
            // current is cleared before targetTable.Text is set, so the TextChanged handler
            // ignores this change.
            current = null;
            targetTable.Text = (t == null ? null : t.ExtendedProperties["target"] as string) ?? "";
            grid.DataSource = t == null ? null : maps[t];
            current = t;
        }

        // A new table takes the source's column names; an existing one its columns of the same names.
        private void Map(DataTable t, string target)
        {
            t.ExtendedProperties["target"] = target;
            // The target counts as existing when the database's table list holds it, ignoring
            // case; only then are its column definitions fetched.
            var existing = targetTable.Items.Cast<string>().Any(n => string.Equals(n, target, StringComparison.OrdinalIgnoreCase))
                ? provider.GetColumnDefs(target).Select(c => c.Name).ToList() : null;
            // Example: source columns Id and Note against an existing table with ID and Name map
            // to ID and blank, and a blank column is not imported. For a new table, Id maps to Id.
            foreach (DataRow r in maps[t].Rows)
                r[1] = existing == null ? r[0] : existing.FirstOrDefault(n => string.Equals(n, (string)r[0], StringComparison.OrdinalIgnoreCase)) ?? "";
        }

        protected override bool Commit()
        {
            // Ends a pending cell edit so a target column still being typed is in the mapping.
            grid.EndEdit();
            var list = tables.CheckedItems.Cast<DataTable>().ToList();
            long rows = 0;
            // The source connection is opened once for all tables, before the progress bar starts,
            // and is disposed in finally.
            var from = source == null ? null : Open(source);
            ips.Start(null, Text, "Importing...", this);
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var o = list[i].ExtendedProperties["table"] as DbObject;
                    // Tables from a connection are read in full here; tables from a file are
                    // imported as loaded.
                    var t = o != null ? SqlScript.ReadTable(from, o) : list[i];
                    var target = (string)list[i].ExtendedProperties["target"];
                    var pairs = maps[list[i]].Rows.Cast<DataRow>().Where(r => { var s = r[1] as string; return s != null && s.Trim().Length > 0; }).ToList();
                    // Only mapped columns are kept, in mapping order, and each is renamed to its
                    // trimmed target name.
                    var data = t.DefaultView.ToTable(false, pairs.Select(r => (string)r[0]).ToArray());
                    foreach (var r in pairs) data.Columns[(string)r[0]].ColumnName = ((string)r[1]).Trim();
                    // Gives the position of each source key column among the mapped pairs, which
                    // matches its column position in data; -1 marks a key column that was not
                    // mapped.
                    var keys = t.PrimaryKey.Select(k => pairs.FindIndex(r => (string)r[0] == k.ColumnName)).ToList();
                    // The key is carried over only when every key column was mapped; for example,
                    // key Id at pair 0 becomes data.Columns[0].
                    if (keys.Count > 0 && !keys.Contains(-1)) data.PrimaryKey = keys.Select(k => data.Columns[k]).ToArray();
                    // Percent done before this table: with 3 tables the bar shows 0, 33 and 66.
                    ips.StatusInfo(i * 100 / list.Count, "Importing " + t.TableName + "...");
                    rows += SqlScript.Import(provider, target, data);
                }
            }
            finally
            {
                // The bar stops and the source is disposed even when an import throws.
                ips.Stop();
                if (from != null) from.Dispose();
            }
            provider.LoadTableList(true);
            Done(list.Count + " table(s) with " + rows + " row(s) imported.");
            return true;
        }
    }

    public class XmlImportDialog : BaseDialog
    {
        public XmlImportDialog(DatabaseProvider provider, IMessageService ims) : base("XML Import", false)
        {
            NotAvailable("Import XML/XSD schema and data.");
        }
    }

    // Runs a script file statement by statement; failed statements are listed and the rest run.
    public class BulkSqlImportDialog : TransferDialog
    {
        private readonly IProgressBarService ips;
        private readonly TextBox file;

        public BulkSqlImportDialog(DatabaseProvider provider, IMessageService ims, IProgressBarService ips) : base("Bulk SQL Import", ims, provider)
        {
            this.ips = ips;
            file = FileField("SQL script", "SQL File (*.sql)|*.sql|All files (*.*)|*.*", 0);
            Memo("The statements of the script run one by one against the database " + provider.CurrentDatabaseName + ". A statement that fails is reported and the others run.");
        }

        protected override bool Commit()
        {
            // Need and the file read run before the progress bar starts, so a missing file fails
            // without it.
            var statements = SqlScript.Split(provider, File.ReadAllText(Need(file)));
            List<string> failed;
            ips.Start(null, Text, "Running " + statements.Count + " statement(s)...", this);
            try { failed = SqlScript.Run(provider, statements, n => ips.StatusInfo(n, n + " %")); }
            finally { ips.Stop(); }
            provider.LoadTableList(true);
            string msg = (statements.Count - failed.Count) + " of " + statements.Count + " statement(s) ran.";
            // At most ten failures are listed, separated by blank lines; with 12 failures the list
            // ends after 10 with a line of "...".
            if (failed.Count == 0) ims.ShowInfoDialog(msg);
            else ims.ShowWarningDialog(msg + " " + failed.Count + " failed:", string.Join("\r\n\r\n", failed.Take(10)) + (failed.Count > 10 ? "\r\n..." : ""));
            // The dialog closes even when statements failed, since the warning already reports
            // them.
            return true;
        }
    }
}
