/*
 * Base for server information views, which wraps the inherited list in a tab control. The
 * constructor moves the list onto a first tab named "Server". PopulateData runs the base rows,
 * adds a "Version" row from the scalar result of VersionSql, then rebuilds one read-only grid tab
 * for each row of Queries. Subclasses supply only these strings; the MySQL and PostgreSQL versions
 * read their catalog and status views.
 */
using System;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Logic.Win.Host
{
    // A database server's info: the base list with the version on its first tab, then one grid tab per query.
    public abstract class ServerInfoControl : BaseHostInfoControl
    {
        private readonly TabControl tabs = new TabControl();

        protected ServerInfoControl()
        {
            // Takes the list out of this control's own children so that it lives only on the first
            // tab page.
            Controls.Remove(infoList);
            tabs.TabPages.Add(new TabPage("Server"));
            tabs.TabPages[0].Controls.Add(infoList);
            AddChild(tabs);
        }

        protected abstract string VersionSql { get; }
        // Tab title and query: settings, databases with their sizes, connections.
        protected abstract string[,] Queries { get; }

        public override void PopulateData(DatabaseProvider provider, ApplicationManager app)
        {
            base.PopulateData(provider, app);
            AddInfo("Version", Convert.ToString(provider.ExecuteScalar(VersionSql)));
            while (tabs.TabPages.Count > 1) tabs.TabPages.RemoveAt(1);
            // Queries is a two-dimensional array: each row is one tab, column 0 its title and
            // column 1 its query; GetLength(0) is the row count, 3 for both subclasses shown. The
            // getter builds a new array on every access.
            for (int i = 0; i < Queries.GetLength(0); i++)
            {
                var page = new TabPage(Queries[i, 0]);
                // Each grid is bound straight to the query's result; AllowUserToAddRows false
                // drops the blank new-row line at the bottom.
                page.Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = provider.ExecuteQuery(Queries[i, 1]) });
                tabs.TabPages.Add(page);
            }
        }
    }

    public class MySQLServerInfoControl : ServerInfoControl
    {
        protected override string VersionSql
        {
            get { return "SELECT VERSION()"; }
        }
        protected override string[,] Queries
        {
            get
            {
                return new[,] {
                    { "Variables", "SHOW GLOBAL VARIABLES" },
                    { "Databases", "SELECT s.SCHEMA_NAME AS name, COUNT(t.TABLE_NAME) AS tables, COALESCE(SUM(t.DATA_LENGTH + t.INDEX_LENGTH), 0) AS size " +
                        "FROM information_schema.SCHEMATA s LEFT JOIN information_schema.TABLES t ON t.TABLE_SCHEMA = s.SCHEMA_NAME GROUP BY s.SCHEMA_NAME ORDER BY s.SCHEMA_NAME" },
                    { "Connections", "SELECT ID AS id, USER AS user, HOST AS host, DB AS db, COMMAND AS command, TIME AS time, STATE AS state, INFO AS query FROM information_schema.PROCESSLIST ORDER BY ID" },
                };
            }
        }
    }

    public class PostgreServerInfoForm : ServerInfoControl
    {
        protected override string VersionSql
        {
            get { return "SELECT version()"; }
        }
        protected override string[,] Queries
        {
            get
            {
                return new[,] {
                    { "Settings", "SELECT name, setting, unit, category, short_desc AS description FROM pg_settings ORDER BY name" },
                    { "Databases", "SELECT datname AS name, pg_get_userbyid(datdba) AS owner, pg_database_size(datname) AS size, pg_size_pretty(pg_database_size(datname)) AS size_text " +
                        "FROM pg_database WHERE NOT datistemplate ORDER BY datname" },
                    { "Connections", "SELECT pid, usename AS user, client_addr::text AS client, datname AS database, state, backend_start, query FROM pg_stat_activity WHERE datname IS NOT NULL ORDER BY pid" },
                };
            }
        }
    }
}
