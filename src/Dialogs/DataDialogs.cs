using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Core.Database.Table;
using Cymevio.Database.Core.Collection;

namespace Cymevio.Database.Main.Dialogs
{
    public class SQLExportDialog : BaseDialog
    {
        public SQLExportDialog(IMessageService ims, DatabaseProvider provider, List<DbObject> objects, SqlExportSettings settings) : base("SQL Export", false)
            => NotAvailable("Export schema and data as an SQL script.");
    }

    public class PackageExportDialog : BaseDialog
    {
        public PackageExportDialog(IMessageService ims, DatabaseProvider provider, List<DbObject> objects, PackageExportSettings settings) : base("Package Export", false)
            => NotAvailable("Export database objects and data to a package.");
    }

    public class PackageImportDialog : BaseDialog
    {
        public PackageImportDialog(DatabaseProvider provider, IMessageService ims) : base("Package Import", false)
            => NotAvailable("Import a package into the connected database.");
    }

    public class DataExportDialog : BaseDialog
    {
        private DataExportDialog(string what) : base("Data Export", false) => NotAvailable("Export " + what + " to files or into another connection.");

        private static void Run(IWin32Window owner, string what)
        {
            using var d = new DataExportDialog(what);
            d.ShowDialog(owner);
        }

        public static void Show(Form parent, DatabaseProvider provider, IMessageService ims) => Run(parent, "the data of the database");
        public static void Show(Form parent, DatabaseProvider provider, IMessageService ims, bool toDatabase) => Run(parent, "the data of the database");
        public static void Show(DatabaseProvider provider, Form parent, DbTable table, IMessageService ims) => Run(parent, "table " + table?.Name);
        public static void Show(DatabaseProvider provider, IMessageService ims, Form parent, string collection, bool edit) => Run(parent, "collection " + collection);
    }

    public class DataImportDialog : BaseDialog
    {
        public DataImportDialog(DatabaseProvider provider, IMessageService ims) : base("CSV Import", false)
            => NotAvailable("Import a CSV file into a table.");
    }

    public class DataImportDialog2 : BaseDialog
    {
        public DataImportDialog2(DatabaseProvider provider, string selectedFile, IMessageService ims, IProgressBarService ips) : base("Data Import", false)
            => NotAvailable("Import data from " + (string.IsNullOrEmpty(selectedFile) ? "another connection" : selectedFile) + " into tables.");
    }

    public class XmlImportDialog : BaseDialog
    {
        public XmlImportDialog(DatabaseProvider provider, IMessageService ims) : base("XML Import", false)
            => NotAvailable("Import XML/XSD schema and data.");
    }

    public class BulkSqlImportDialog : BaseDialog
    {
        public BulkSqlImportDialog(DatabaseProvider provider, IMessageService ims, IProgressBarService ips) : base("Bulk SQL Import", false)
            => NotAvailable("Run a large SQL script file against the database.");
    }

    public class CodeFactoryDialog : BaseDialog
    {
        public CodeFactoryDialog(DatabaseProvider provider, ApplicationManager app, string codeTemplateFolder) : base("Code Factory", false)
            => NotAvailable("Generate source code from the schema with the templates in " + codeTemplateFolder + ".");
    }

    // Table designer; edit mode shows the table's columns.
    public class TableSetupForm : BaseDialog
    {
        private readonly DatabaseProvider provider;
        public DbTable currentDbTable;

        public TableSetupForm(string title, IMessageService ims, DatabaseProvider provider) : base(title, false) => this.provider = provider;

        public void EditTable(DbTable table)
        {
            currentDbTable = table;
            Text += " - " + table.Name;
            Grid(provider.GetTableColumnInfo(table.Name));
        }

        protected override void OnLoad(System.EventArgs e)
        {
            if (currentDbTable == null) NotAvailable("Create a new table.");
            base.OnLoad(e);
        }
    }

    public class TableCopyDialog : BaseDialog
    {
        public TableCopyDialog(DbTable table, TableManager tableManager, IMessageService ims) : base("Copy Table", false)
            => NotAvailable("Copy table " + table?.Name + " under a new name.");
    }

    public class ColumnInfoForm : BaseDialog
    {
        public ColumnInfoForm(string tableName) : base("Columns - " + tableName, false) { }
        public void PopulateData(DataTable dt) => Grid(dt);
    }

    public class TableConstraintsForm : BaseDialog
    {
        public TableConstraintsForm() : base("Table Constraints", false) { }
        public void SetData(object data) => Grid(data);
    }

    public class CollectionSetupForm : BaseDialog
    {
        public string CollectionName { get; private set; } = "";

        public CollectionSetupForm(CollectionManager manager, DatabaseProvider provider, IMessageService ims) : base("New Collection", false)
            => NotAvailable("Create a collection.");
    }
}
