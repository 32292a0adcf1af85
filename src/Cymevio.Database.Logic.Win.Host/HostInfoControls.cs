using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Logic.Win.Host
{
    // "Datasource" tab; InitEditor is not called on this path, so PopulateData stores provider and services.
    public class BaseHostInfoControl : BaseWorkControl
    {
        protected readonly ListView infoList;

        public BaseHostInfoControl()
        {
            infoList = AddList("Property", "Value");
        }

        public virtual void PopulateData(DatabaseProvider provider, ApplicationManager app)
        {
            this.provider = provider;
            ims = app;
            iapp = app;
            infoList.Items.Clear();
            AddInfo("Provider", provider.ProviderType.ToString());
            AddInfo("Server", provider.ServerInfo);
            AddInfo("Database", provider.CurrentDatabaseName);
        }

        protected void AddInfo(string name, string value)
        {
            infoList.Items.Add(new ListViewItem(new[] { name, value ?? "" }));
        }
    }

    public class MySQLServerInfoControl : BaseHostInfoControl { }
    public class PostgreServerInfoForm : BaseHostInfoControl { }
    public class SQLiteHostInfoForm : BaseHostInfoControl { }
    public class OdbcHostInfoForm : BaseHostInfoControl { }
    public class CommonDataSourceInfoControl : BaseHostInfoControl { }
    public class FireBirdServerInfoForm : BaseHostInfoControl { }
    public class OracleHostInfoControl : BaseHostInfoControl { }
    public class SqlServerHostInfoForm : BaseHostInfoControl { }
    public class MongoHostInfoForm : BaseHostInfoControl { }
    public class IngresHostInfoControl : BaseHostInfoControl { }
    public class DB2HostInfoForm : BaseHostInfoControl { }
    public class InformixHostInfoControl : BaseHostInfoControl { }
    public class EffiProzHostInfoForm : BaseHostInfoControl { }
    public class NuoDbHostInfoForm : BaseHostInfoControl { }
}
