/*
 * Integration tests for the program against live MariaDB/MySQL and PostgreSQL servers, and an SSH
 * server for tunnelling. Hosts and accounts come from environment variables. ServerDbTestUtil
 * builds connection strings and ConnectionData, opens separate providers for setup and checks, and
 * starts the frame and connects it through its own connect path. It waits on the
 * ApplicationManager's connect events until a final status arrives. The tests then drive the
 * server tree, host info, maintenance, user manager and connection dialog by reflection and button
 * clicks. They compare what the UI shows with what a direct provider reads back.
 * PagingRowCountsAndQuotedNames uses only a direct provider and no frame.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win.Host;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Controls.Maintenance;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar;
using Xunit;
using DevComponents.AdvTree;
using static DatabaseManager.Tests.ServerDbTestUtil;

namespace DatabaseManager.Tests
{
    // MariaDB and PostgreSQL on this machine, reached through DM_MYSQL_HOST, DM_PG_HOST, DM_DB_USER and DM_DB_PASSWORD;
    // the SSH tests through DM_SSH_HOST, DM_SSH_USER and DM_SSH_PASSWORD (defaults 127.0.0.1 / dmtest / dmtest).
    static class ServerDbTestUtil
    {
        public static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? (name.EndsWith("HOST") ? "127.0.0.1" : "dmtest");
        /// <summary>
        /// PostgreNpg is the only PostgreSQL type; MySqlMono and MariaDb both take the MySQL-style
        /// keys and host variable.
        /// </summary>
        public static bool Pg(ProviderType pt) => pt == ProviderType.PostgreNpg;
        public static string Host(ProviderType pt) => Env(Pg(pt) ? "DM_PG_HOST" : "DM_MYSQL_HOST");

        public static string ConnectionString(ProviderType pt, string host, string user, string password, bool database = true)
        {
            // The key names differ by driver: Host and Username for PostgreSQL, Server and User ID
            // for MySQL.
            var b = new DbConnectionStringBuilder { [Pg(pt) ? "Host" : "Server"] = host, [Pg(pt) ? "Username" : "User ID"] = user, ["Password"] = password };
            if (database) b["Database"] = "dmtest";
            if (Pg(pt)) b["Pooling"] = false;
            return b.ConnectionString;
        }

        /// <summary>
        /// A password can be passed in, which the wrong-password test uses; otherwise
        /// DM_DB_PASSWORD is used.
        /// </summary>
        public static ConnectionData Data(ProviderType pt, string password = null) => new ConnectionData {
            ConnectionName = pt.ToString(), ProviderType = pt, HostName = Host(pt), DefaultDatabase = "dmtest",
            ConnectionString = ConnectionString(pt, Host(pt), Env("DM_DB_USER"), password ?? Env("DM_DB_PASSWORD")) };

        // A provider of its own, for setting up and checking what the program did. A new MySQL user has no database to use.
        public static DatabaseProvider Direct(ProviderType pt, string user = null, string password = null)
        {
            var p = ProviderFactory.CreateProvider(pt);
            // The database key is left out only for a named MySQL user. For example,
            // Direct(MySqlMono, "p5user", pw) connects without a database, while PostgreSQL and
            // the default account always get dmtest.
            p.Connect(ConnectionString(pt, Host(pt), user ?? Env("DM_DB_USER"), password ?? Env("DM_DB_PASSWORD"), user == null || Pg(pt)), true);
            return p;
        }

        // Connects as the project explorer does and waits for the end; returns the progress messages, then the dialogs' texts.
        public static List<string> Connect(MainFrame frame, ConnectionData cd)
        {
            var messages = new List<string>();
            bool done = false;
            // Each event's exception message, or else its status text, is recorded; any status
            // other than Continue marks the connect as finished.
            ApplicationManager.ConnectionEventHandler h = (step, status, msg, ex) => {
                messages.Add(ex?.Message ?? msg);
                done |= status != ApplicationManager.ConnectionStatus.Continue;
            };
            frame.AppManager.OnConnect += h;
            var seen = TestUtil.Modal(() => {
                frame.Connect(cd);
                // Messages are pumped every 10 ms for at most 30 seconds, because the connect
                // reports back through the UI thread.
                for (var end = DateTime.Now.AddSeconds(30); !done && DateTime.Now < end; System.Threading.Thread.Sleep(10)) Application.DoEvents();
                // A few extra pumps let the work queued after the final status run, such as the
                // error dialog, so TestUtil.Modal can capture it.
                for (int i = 0; i < 10; i++) Application.DoEvents();
            });
            frame.AppManager.OnConnect -= h;
            // The handler is removed before asserting, so a timeout does not leave it attached to
            // the frame.
            Assert.True(done, "The connect did not end.");
            return messages.Concat(seen).ToList();
        }

        public static MainFrame Connected(ProviderType pt, string setupSql = null)
        {
            if (setupSql != null)
                using (var p = Direct(pt)) foreach (var sql in setupSql.Split(';')) p.ExecuteCommand(sql);
            var frame = Start();
            // Showing the frame raises a dialog, which is answered Continue before the connect
            // starts.
            TestUtil.Modal(() => frame.Show(), f => AppTestUtil.Press(f, "Continue"));
            Connect(frame, Data(pt));
            Assert.NotNull(Program.Connection?.Provider);
            return frame;
        }

        // A frame as the program starts it, with Program.Connection as a new process has it.
        public static MainFrame Start()
        {
            // Program.Connection is static and shared by every test in the process, so it is reset
            // to a new ConnectionData first.
            Program.Connection = new ConnectionData();
            return AppTestUtil.Start();
        }

        // The tab's control stays hidden under the DotNetBar stand-in, where PerformClick does nothing.
        public static void Click(Control tab, string button) => AppTestUtil.Call(TestUtil.Find<Button>(tab).Single(b => b.Text == button), "OnClick", EventArgs.Empty);

        /// <summary>
        /// Single throws unless exactly one control of that type is in the frame.
        /// </summary>
        public static T Tab<T>(MainFrame frame) => TestUtil.Find<Control>(frame).OfType<T>().Single();

        public static void Set(Form f, string label, object value)
        {
            var all = TestUtil.Find<Control>(f).ToList();
            // The input is taken to be the control that follows its label in the order Find
            // returns them.
            var c = all[all.FindIndex(x => x is Label && x.Text == label) + 1];
            // The value type must match the control: bool for a check box, an item for a combo
            // box, and a string otherwise.
            if (c is CheckBox cb) cb.Checked = (bool)value;
            else if (c is ComboBox combo) combo.SelectedItem = value;
            else c.Text = (string)value;
        }
    }

    public class ServerDbTests
    {
        /// <summary>
        /// A space, a double quote and a backtick make the name need quoting in both MySQL and
        /// PostgreSQL.
        /// </summary>
        const string Odd = "p5 \"odd`name";

        [Theory]
        [InlineData(ProviderType.MySqlMono, "mysql", "SELECT DATABASE()")]
        [InlineData(ProviderType.PostgreNpg, "postgres", "SELECT current_database()")]
        public void ConnectListsEveryDatabaseAndMakesAnotherCurrent(ProviderType pt, string other, string currentSql)
        {
            var frame = Connected(pt);
            try
            {
                var provider = Program.Connection.Provider;
                Assert.Equal("dmtest", provider.CurrentDatabaseName);
                // The databases are the grandchildren of the tree's first root node, collected one
                // level below its children.
                var databases = TestUtil.Find<AdvTree>(frame.serverControl).First().Nodes[0].Nodes.Cast<Node>()
                    .SelectMany(n => n.Nodes.Cast<Node>()).ToList();
                Assert.Contains(databases, n => n.Name == "dmtest");
                Assert.NotNull(Tab<TableManagerControl>(frame));
                Assert.True(AppTestUtil.Get<BaseItem>(frame, "biUserManager").Enabled);
                Assert.True(AppTestUtil.Get<BaseItem>(frame, "miMaintenance").Enabled);

                var node = databases.First(n => n.Name == other);
                // The parameter types are given explicitly, to pick the ChangeDatabase overload
                // that takes a tree node.
                frame.serverControl.GetType().GetMethod("ChangeDatabase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { node.GetType() }, null)
                    .Invoke(frame.serverControl, new object[] { node });
                Assert.Equal(other, provider.CurrentDatabaseName);
                // The current database is also checked on the server itself, not only in the
                // provider's own state.
                Assert.Equal(other, provider.ExecuteScalar(currentSql));
                Assert.EndsWith(other, AppTestUtil.Get<BaseItem>(frame, "lbDatabase").Text);
            }
            finally { TestUtil.Close(frame); }
        }

        // The connection dialog stores the SSH fields; the connect then goes through the tunnel to the database host as the
        // SSH server sees it. With a wrong SSH password the tunnel fails, and the connect goes on directly.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SshConnectionGoesThroughTheTunnelOrOnWithout(bool sshWorks)
        {
            var frame = Start();
            try
            {
                string dbHost = Host(ProviderType.MySqlMono);
                TestUtil.Modal(() => frame.AddConnection(frame), f => {
                    Set(f, "Connection name", "Tunnel");
                    Set(f, "Provider", ProviderType.MySqlMono);
                    Set(f, "Host", dbHost);
                    Set(f, "User", Env("DM_DB_USER"));
                    Set(f, "Password", Env("DM_DB_PASSWORD"));
                    Set(f, "Database", "dmtest");
                    Set(f, "Use SSH tunnel", true);
                    Set(f, "SSH host", Env("DM_SSH_HOST"));
                    Set(f, "SSH user", Env("DM_SSH_USER"));
                    Set(f, "SSH password", sshWorks ? Env("DM_SSH_PASSWORD") : "wrong");
                    AppTestUtil.Press(f, "OK");
                });
                var cd = ProjectManager.CurrentProject.Connections.Last();
                Assert.True(cd.UseSSH);
                // The stored SSH settings are host, port, user and password joined by '|', with
                // port 22 filled in.
                Assert.Equal(string.Join("|", Env("DM_SSH_HOST"), "22", Env("DM_SSH_USER"), sshWorks ? Env("DM_SSH_PASSWORD") : "wrong"), cd.SSHConnectionString);

                var messages = Connect(frame, cd);
                Assert.Contains(sshWorks ? "Connection to SSH host was successfully." : "Connection to SSH host failed.", messages);
                var provider = Program.Connection.Provider;
                Assert.NotNull(provider);
                Assert.Equal("dmtest", provider.ExecuteScalar("SELECT DATABASE()"));
                // Through the tunnel the connection goes to the tunnel's local port, not to the server's own.
                var used = new DbConnectionStringBuilder { ConnectionString = AppTestUtil.Get<string>(provider, "connectionString") };
                // True only when the connection string carries a Port that differs from the port
                // the server reports, meaning the connection went to the tunnel's local end.
                Assert.Equal(sshWorks, used.ContainsKey("Port") && Convert.ToString(used["Port"]) != Convert.ToString(provider.ExecuteScalar("SELECT @@port")));
            }
            finally { TestUtil.Close(frame); }
        }

        [Theory]
        [InlineData(ProviderType.MariaDb, typeof(MySQLServerInfoControl), "Variables")]
        [InlineData(ProviderType.PostgreNpg, typeof(PostgreServerInfoForm), "Settings")]
        public void HostInfoShowsVersionSettingsDatabaseSizesAndConnections(ProviderType pt, Type type, string settings)
        {
            var frame = Connected(pt);
            try
            {
                // The handler is called with a null sender, as it does not need one here.
                AppTestUtil.Call(frame, "btnHost_Click", null, EventArgs.Empty);
                var info = Tab<ServerInfoControl>(frame);
                Assert.IsType(type, info);
                var pages = TestUtil.Find<TabPage>(info).ToList();
                Assert.Equal(new[] { "Server", settings, "Databases", "Connections" }, pages.Select(p => p.Text));
                var version = TestUtil.Find<ListView>(pages[0]).Single().Items.Cast<ListViewItem>().Single(i => i.Text == "Version").SubItems[1].Text;
                Assert.Contains(Convert.ToString(Program.Connection.Provider.ExecuteScalar(Pg(pt) ? "SHOW server_version" : "SELECT VERSION()")), version);
                DataTable Grid(int i) => (DataTable)TestUtil.Find<DataGridView>(pages[i]).Single().DataSource;
                // More than 50 rows is taken as proof that the full server settings list was
                // loaded.
                Assert.True(Grid(1).Rows.Count > 50);
                var db = Grid(2).Rows.Cast<DataRow>().Single(r => (string)r["name"] == "dmtest");
                Assert.True(Convert.ToInt64(db["size"]) >= 0);
                // The connections page must show at least the test's own session, under the
                // configured user.
                Assert.Contains(Grid(3).Rows.Cast<DataRow>(), r => Convert.ToString(r["user"]) == Env("DM_DB_USER"));
            }
            finally { TestUtil.Close(frame); }
        }

        static void Select(ListView list, string item)
        {
            // The selection is cleared first so exactly one item is selected; the user manager
            // acts on the selected user.
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().Single(i => i.Text == item).Selected = true;
            Assert.Equal(item, list.SelectedItems.Cast<ListViewItem>().Single().Text);
        }

        [Theory]
        [InlineData(ProviderType.MariaDb, "CHECK|OPTIMIZE|ANALYZE|REPAIR", "Table", "Op", "Msg_text")]
        [InlineData(ProviderType.PostgreNpg, "VACUUM|ANALYZE|REINDEX", "table", "command", "message")]
        public void MaintenanceRunsEachCommandOnTheCheckedTablesAndShowsTheAnswer(ProviderType pt, string commands, string table, string op, string message)
        {
            var frame = Connected(pt, "DROP TABLE IF EXISTS p5maint;CREATE TABLE p5maint (id int PRIMARY KEY, v varchar(10))");
            try
            {
                AppTestUtil.Call(frame, "miMaintenance_Click", null, EventArgs.Empty);
                var control = Tab<TableMaintenanceControl>(frame);
                // Clicking a command with no table checked shows one dialog asking to check the
                // tables.
                var texts = TestUtil.Modal(() => Click(control, commands.Split('|')[0]));
                Assert.Contains("Check the tables", texts.Single());
                var list = TestUtil.Find<CheckedListBox>(control).Single();
                list.SetItemChecked(list.Items.Cast<object>().ToList().FindIndex(t => t.ToString() == "p5maint"), true);
                var grid = TestUtil.Find<DataGridView>(control).Single();
                foreach (string c in commands.Split('|'))
                {
                    // Each command runs with no dialog and replaces the grid with the server's
                    // answer.
                    Assert.Empty(TestUtil.Modal(() => Click(control, c)));
                    var answer = ((DataTable)grid.DataSource).Rows.Cast<DataRow>().ToList();
                    Assert.NotEmpty(answer);
                    Assert.All(answer, r => {
                        // EndsWith allows a table name that carries a database prefix, as MySQL's
                        // answer gives it.
                        Assert.EndsWith("p5maint", (string)r[table]);
                        // The operation column is upper-cased before it is compared with the
                        // command.
                        Assert.Equal(c, ((string)r[op]).ToUpper());
                        Assert.NotEmpty((string)r[message]);
                    });
                }
            }
            finally { TestUtil.Close(frame); }
        }

        [Theory]
        [InlineData(ProviderType.MySqlMono, "p5user@%")]
        [InlineData(ProviderType.PostgreNpg, "p5user")]
        public void UserManagerCreatesChangesPasswordAndDropsAUser(ProviderType pt, string listed)
        {
            var frame = Connected(pt);
            try
            {
                // A user left over from an earlier run is dropped first, so creating it can
                // succeed.
                using (var p = Direct(pt))
                    p.ExecuteCommand(Pg(pt) ? "DROP ROLE IF EXISTS p5user" : "DROP USER IF EXISTS p5user");
                AppTestUtil.Call(frame, "btnUserManager_Click", null, EventArgs.Empty);
                var control = Tab<UserManagerControl>(frame);
                var list = TestUtil.Find<ListView>(control).Single();
                List<string> Users() => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                // MySQL lists accounts as user@host, PostgreSQL as the role name alone.
                Assert.Contains(Pg(pt) ? "dmtest" : "dmtest@127.0.0.1", Users());
                void Press(string button, Action<Form> fill) => TestUtil.Modal(() => Click(control, button), fill);
                Action<Form> Fill(string user, string password, string confirm) => f => {
                    // Never touch another account than the test's own.
                    if (user != null) Set(f, "User", user);
                    else Assert.Equal(listed, TestUtil.Find<TextBox>(f).First().Text);
                    Set(f, "Password", password);
                    Set(f, "Confirm password", confirm);
                    AppTestUtil.Press(f, "OK");
                    // Mismatched passwords must keep the dialog open; the test then closes it
                    // itself.
                    if (password != confirm) { Assert.True(f.Visible); f.Close(); }
                };

                // Passwords containing ' and " check that the statements quote them; the first
                // attempt has mismatched passwords and must not create the user.
                Press("New User...", Fill("p5user", "first'pw", "other"));
                Assert.DoesNotContain(listed, Users());
                Press("New User...", Fill("p5user", "first'pw", "first'pw"));
                Assert.Contains(listed, Users());
                // Logging in directly as the new user proves the password was set as typed.
                using (var p = Direct(pt, "p5user", "first'pw")) Assert.Equal(1, Convert.ToInt32(p.ExecuteScalar("SELECT 1")));

                Select(list, listed);
                Press("Change Password...", Fill(null, "second\"pw", "second\"pw"));
                using (var p = Direct(pt, "p5user", "second\"pw")) Assert.Equal(1, Convert.ToInt32(p.ExecuteScalar("SELECT 1")));

                Select(list, listed);
                // Closing the confirmation without Yes must leave the user in place.
                Press("Drop User", f => f.Close());
                Assert.Contains(listed, Users());
                Select(list, listed);
                Press("Drop User", f => AppTestUtil.Press(f, "Yes"));
                Assert.DoesNotContain(listed, Users());
            }
            finally { TestUtil.Close(frame); }
        }

        // Row counts are exact (InnoDB's own count is an estimate); pages hold the right rows; a name that needs quoting works.
        [Theory]
        [InlineData(ProviderType.MySqlMono)]
        [InlineData(ProviderType.PostgreNpg)]
        public void PagingRowCountsAndQuotedNames(ProviderType pt)
        {
            using (var p = Direct(pt))
            {
                string t = p.Quote(Odd);
                p.ExecuteCommand("DROP TABLE IF EXISTS " + t);
                p.ExecuteCommand("CREATE TABLE " + t + " (" + p.Quote("id x") + " int PRIMARY KEY, v varchar(10))" + (Pg(pt) ? "" : " ENGINE=InnoDB"));
                // 25 rows with ids 1 to 25 are inserted through the parameters @p0 and @p1.
                for (int i = 1; i <= 25; i++) p.ExecuteCommand("INSERT INTO " + t + " VALUES (@p0, @p1)", i, "v" + i);
                // The table list is reloaded so the new table and its row count are present.
                p.LoadTableList(true);
                var table = p.CurrentDatabase[Cymevio.Database.Provider.Data.DbObjectType.Table].OfType<Cymevio.Database.Provider.Data.DbTable>().Single(x => x.Name == Odd);
                Assert.Equal(25, table.CountAsNumber);
                // Page 3 of 10 rows, ordered by the first column, holds ids 21 to 25: 5 rows.
                var page = p.LoadData(Odd, p.GetSelectCmd(Odd, table) + " ORDER BY 1", 3, 10);
                Assert.Equal(new[] { 21, 22, 23, 24, 25 }, ((DataTable)page.Data).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["id x"])));
                // The page is reloaded by its Id: page 2 holds the full 10 rows.
                Assert.Equal(10, ((DataTable)p.LoadData(page.Id, 2).Data).Rows.Count);
                var data = (DataTable)p.LoadData(page.Id, 3).Data;
                data.Rows[0]["v"] = "changed";
                // Only the first row of page 3 (id 21) was changed, so exactly one row is written
                // back.
                Assert.Equal(1, p.UpdateData(page.Id, data));
                Assert.Equal("changed", p.ExecuteScalar("SELECT v FROM " + t + " WHERE " + p.Quote("id x") + " = 21"));
                Assert.Contains("id x", p.GetTableDefinition(table));
                p.ExecuteCommand("DROP TABLE " + t);
            }
        }

        [Theory]
        [InlineData(ProviderType.MySqlMono, "Access denied")]
        [InlineData(ProviderType.PostgreNpg, "password authentication failed")]
        public void WrongPasswordEndsInTheErrorDialogNotAHang(ProviderType pt, string error)
        {
            var frame = Start();
            try
            {
                var start = DateTime.Now;
                var messages = Connect(frame, Data(pt, "wrong"));
                // Fifteen seconds is the bound past which a failed login counts as a hang.
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(15));
                // The error status, then the error dialog.
                Assert.Equal(2, messages.Count(m => m.Contains(error)));
                // After the failed login no provider is set.
                Assert.Null(Program.Connection?.Provider);
            }
            finally { TestUtil.Close(frame); }
        }
    }
}
