/*
 * Fills the server-info tabs for MongoDB by passing JSON command documents where the SQL servers
 * pass queries. buildInfo gives the version row, and listDatabases, dbStats and serverStatus each
 * get a grid tab. After the base has built everything, serverStatus runs once more so its uptime
 * and connections fields can be added as rows to the first tab's list.
 */
using System;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Logic.Win.Host
{
    // MongoDB server info from its database commands: build, uptime and connections, the databases, the current database's statistics.
    public class MongoHostInfoForm : ServerInfoControl
    {
        protected override string VersionSql
        {
            get { return "{ \"buildInfo\" : 1 }"; }
        }
        protected override string[,] Queries
        {
            get
            {
                return new[,] {
                    { "Databases", "{ \"listDatabases\" : 1 }" },
                    { "Database statistics", "{ \"dbStats\" : 1 }" },
                    { "Server status", "{ \"serverStatus\" : 1 }" },
                };
            }
        }

        public override void PopulateData(DatabaseProvider provider, ApplicationManager app)
        {
            base.PopulateData(provider, app);
            var status = provider.ExecuteQuery("{ \"serverStatus\" : 1 }").Rows[0];
            // Uptime is in seconds and is shown as TimeSpan text, e.g. 90061 becomes "1.01:01:01"
            // (one day, one hour, one minute, one second).
            AddInfo("Uptime", TimeSpan.FromSeconds(Convert.ToDouble(status["uptime"])).ToString());
            AddInfo("Connections", Convert.ToString(status["connections"]));
        }
    }
}
