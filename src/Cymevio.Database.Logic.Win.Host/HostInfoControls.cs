using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Win.Host
{
    // "Datasource" tab; InitEditor is not called on this path, so PopulateData stores provider and services.
    public class BaseHostInfoControl : BaseWorkControl
    {
        protected readonly ListView infoList;

        public BaseHostInfoControl()
        {
            // Columns are "Property" and "Value"; ServerInfoControl later moves this same list
            // onto its first tab.
            infoList = AddList("Property", "Value");
        }

        public virtual void PopulateData(DatabaseProvider provider, ApplicationManager app)
        {
            this.provider = provider;
            ims = app;
            iapp = app;
            // Cleared first so that calling PopulateData again refreshes the rows instead of
            // appending a second copy of each.
            infoList.Items.Clear();
            AddInfo("Provider", provider.ProviderType.ToString());
            AddInfo("Server", provider.ServerInfo);
            AddInfo("Database", provider.CurrentDatabaseName);
            long size = provider.GetDatabaseSize(provider.CurrentDatabaseName);
            // A negative size means none is known and adds no row; otherwise the raw byte count is
            // shown, e.g. 2048 gives "2048 bytes".
            if (size >= 0) AddInfo("Database size", size + " bytes");
            // One row per category: its name, and the count of objects the provider returns for it
            // with no parent object.
            foreach (DbObjectCategory c in provider.GetSchemaObjects())
                AddInfo(c.Name, provider.GetDbObjects(c, null).Count.ToString());
        }

        protected void AddInfo(string name, string value)
        {
            // A null value becomes an empty cell so every row keeps both columns.
            infoList.Items.Add(new ListViewItem(new[] { name, value ?? "" }));
        }
    }

    // The file and what its pragmas report.
    public class SQLiteHostInfoForm : BaseHostInfoControl
    {
        public override void PopulateData(DatabaseProvider provider, ApplicationManager app)
        {
            base.PopulateData(provider, app);
            string file = Convert.ToString(provider.ExecuteScalar("SELECT file FROM pragma_database_list WHERE name = 'main'"));
            AddInfo("File", file);
            // An empty path, as for an in-memory database, fails File.Exists, so no file size row
            // is added.
            if (File.Exists(file)) AddInfo("File size", new FileInfo(file).Length + " bytes");
            DataRow r = provider.ExecuteQuery("SELECT sqlite_version() AS \"SQLite version\", e.encoding AS \"Encoding\", ps.page_size AS \"Page size\", pc.page_count AS \"Pages\", " +
                "f.freelist_count AS \"Free pages\", j.journal_mode AS \"Journal mode\", a.auto_vacuum AS \"Auto vacuum\", u.user_version AS \"User version\" FROM pragma_encoding e, " +
                "pragma_page_size ps, pragma_page_count pc, pragma_freelist_count f, pragma_journal_mode j, pragma_auto_vacuum a, pragma_user_version u").Rows[0];
            // The quoted column aliases become the row labels, e.g. "Page size", in the select
            // order.
            foreach (DataColumn c in r.Table.Columns) AddInfo(c.ColumnName, Convert.ToString(r[c]));
        }
    }
    public class OdbcHostInfoForm : BaseHostInfoControl { }
    public class CommonDataSourceInfoControl : BaseHostInfoControl { }
    public class FireBirdServerInfoForm : BaseHostInfoControl { }
    public class OracleHostInfoControl : BaseHostInfoControl { }
    public class SqlServerHostInfoForm : BaseHostInfoControl { }
    public class IngresHostInfoControl : BaseHostInfoControl { }
    public class DB2HostInfoForm : BaseHostInfoControl { }
    public class InformixHostInfoControl : BaseHostInfoControl { }
    public class EffiProzHostInfoForm : BaseHostInfoControl { }
    public class NuoDbHostInfoForm : BaseHostInfoControl { }
}
