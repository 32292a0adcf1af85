/*
 * A ConnectionData is edited through a modal form and written back only when the entry is complete
 * and confirmed. The form lays out its rows top to bottom. Server rows and file rows share
 * positions, and one group or the other shows depending on whether the chosen provider opens a
 * file. Fill reads the stored connection string back into the fields, either as a mongodb URI or
 * as key-value pairs. Save checks the required fields and then rebuilds the connection string in
 * the form the provider expects.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;

namespace Cymevio.Common.Framework.Connection
{
    // Adds and edits connections through a dialog that builds the provider's connection string.
    public class ConnectionManager
    {
        public ConnectionData AddConnection(Control parent, List<ProviderType> providers)
        {
            var cd = new ConnectionData();
            // The dialog fills the new object; on cancel the object is dropped and null is
            // returned.
            return EditConnection(parent, cd, providers) ? cd : null;
        }

        public bool EditConnection(Control parent, ConnectionData data, List<ProviderType> providers)
        {
            using (var dlg = new ConnectionDialog(data, providers))
                return dlg.ShowDialog(parent) == DialogResult.OK;
        }
    }

    internal class ConnectionDialog : Form
    {
        /// <summary>
        /// These providers open a file rather than a server; the list decides which rows show and
        /// how the connection string is built.
        /// </summary>
        private static readonly ProviderType[] fileProviders = { ProviderType.SqlitePCL, ProviderType.Access, ProviderType.Excel2007, ProviderType.Dbf, ProviderType.Dbase, ProviderType.SqlCe, ProviderType.XmlDb, ProviderType.XmlDbWin32, ProviderType.ESRISHAPE };
        private readonly ConnectionData data;
        private readonly TextBox name = new TextBox(), host = new TextBox(), port = new TextBox(), user = new TextBox(), password = new TextBox { UseSystemPasswordChar = true }, database = new TextBox(), file = new TextBox();
        private readonly TextBox sshHost = new TextBox(), sshPort = new TextBox(), sshUser = new TextBox(), sshPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly CheckBox useSsh = new CheckBox();
        private readonly ComboBox provider = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly List<Control> serverRows = new List<Control>(), fileRows = new List<Control>();
        /// <summary>
        /// This is the top of the next row; Row advances it by 28 pixels.
        /// </summary>
        private int y = 12;
        /// <summary>
        /// This holds the previous provider's default port, so a port the user typed survives a
        /// change of provider.
        /// </summary>
        private string lastDefault = "";

        public ConnectionDialog(ConnectionData data, List<ProviderType> providers)
        {
            this.data = data;
            Text = "Connection";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // A stored connection's provider is added even when the offered list lacks it, so it
            // can still be selected; Distinct removes it when it is already offered.
            provider.Items.AddRange(providers.Concat(string.IsNullOrEmpty(data.ConnectionString) ? new ProviderType[0] : new[] { data.ProviderType }).Distinct().Cast<object>().ToArray());
            Row("Connection name", name, null);
            Row("Provider", provider, null);
            Row("Host", host, serverRows);
            Row("Port", port, serverRows);
            Row("User", user, serverRows);
            Row("Password", password, serverRows);
            Row("Database", database, serverRows);
            // The file row reuses the Host row's position (12 + 2 × 28 = 68), since only one of
            // the two groups is visible at a time.
            int fileY = y = 68;
            Row("Database file", file, fileRows);
            file.Width -= 34;
            // The browse button sits to the right of the shortened file box, on the same row.
            var browse = new Button { Text = "...", Location = new Point(file.Right + 4, fileY - 1), Width = 30 };
            browse.Click += (s, e) => {
                using (var ofd = new OpenFileDialog { FileName = file.Text })
                    if (ofd.ShowDialog(this) == DialogResult.OK)
                        file.Text = ofd.FileName;
            };
            Controls.Add(browse);
            fileRows.Add(browse);
            // The SSH rows go below the five server rows (68 + 5 × 28 = 208).
            y = 68 + 5 * 28;
            Row("Use SSH tunnel", useSsh, serverRows);
            Row("SSH host", sshHost, serverRows);
            Row("SSH port", sshPort, serverRows);
            Row("SSH user", sshUser, serverRows);
            Row("SSH password", sshPassword, serverRows);
            y += 8;
            // OK and Cancel sit 8 pixels below the last row, and the client height follows from y.
            var ok = new Button { Text = "OK", Location = new Point(206, y) };
            var cancel = new Button { Text = "Cancel", Location = new Point(290, y), DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own: Save sets OK only when validation passes, so a
            // failed check keeps the dialog open.
            ok.Click += (s, e) => Save();
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(378, y + 36);
            // The handler is attached before Fill, so selecting the stored provider there also
            // sets row visibility and the port.
            provider.SelectedIndexChanged += (s, e) => {
                bool isFile = IsFile;
                serverRows.ForEach(c => c.Visible = !isFile);
                fileRows.ForEach(c => c.Visible = isFile);
                // An empty port, or the previous provider's default, takes this provider's default.
                if (port.Text.Length == 0 || port.Text == lastDefault)
                    port.Text = DefaultPort(Selected);
                // This is remembered for the next change, e.g. switching MySQL to PostgreSQL turns
                // an untouched 3306 into 5432, while a typed 3307 stays.
                lastDefault = DefaultPort(Selected);
            };
            Fill(data);
        }

        private ProviderType Selected
        {
            // With no selection this gives default(ProviderType), the enum's zero value.
            get { return provider.SelectedItem == null ? default(ProviderType) : (ProviderType)provider.SelectedItem; }
        }

        private bool IsFile
        {
            get { return fileProviders.Contains(Selected); }
        }

        private void Row(string caption, Control input, List<Control> group)
        {
            // The label sits 3 pixels lower to line up with the input's text; every input starts
            // at x 120 and is 246 wide.
            var label = new Label { Text = caption, Location = new Point(12, y + 3), AutoSize = true };
            input.Location = new Point(120, y);
            input.Width = 246;
            Controls.Add(label);
            Controls.Add(input);
            // Group lists let the provider handler show or hide label and input together; rows
            // without a group always show.
            if (group != null) group.AddRange(new[] { label, input });
            y += 28;
        }

        private void Fill(ConnectionData cd)
        {
            name.Text = cd.ConnectionName;
            provider.SelectedItem = cd.ProviderType;
            // A provider that is not in the list leaves no selection, so the first provider is
            // chosen.
            if (provider.SelectedIndex < 0 && provider.Items.Count > 0)
                provider.SelectedIndex = 0;
            file.Text = cd.DatabaseFile;
            useSsh.Checked = cd.UseSSH;
            // The SSH text is host|port|user|password; the three extra bars ensure at least four
            // parts, e.g. "h|2222" gives h, 2222, "" and "".
            string[] ssh = ((cd.SSHConnectionString ?? "") + "|||").Split('|');
            sshHost.Text = ssh[0];
            sshPort.Text = ssh[1].Length > 0 ? ssh[1] : "22";
            sshUser.Text = ssh[2];
            sshPassword.Text = ssh[3];
            string cs = cd.ConnectionString ?? "";
            Uri uri;
            // A mongodb string is read as a URI, and its credentials are unescaped, mirroring the
            // escaping in BuildConnectionString.
            if (cs.StartsWith("mongodb://", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(cs, UriKind.Absolute, out uri))
            {
                host.Text = uri.Host;
                // Uri.Port is -1 when this scheme's URI gives no port, which leaves the box empty.
                port.Text = uri.Port > 0 ? uri.Port.ToString() : "";
                string[] info = uri.UserInfo.Split(new[] { ':' }, 2);
                user.Text = Uri.UnescapeDataString(info[0]);
                password.Text = info.Length > 1 ? Uri.UnescapeDataString(info[1]) : "";
                // The path after the host is the database name, with the slashes removed.
                database.Text = uri.AbsolutePath.Trim('/');
                return;
            }
            var b = new DbConnectionStringBuilder();
            // An unparsable string leaves the builder empty, so the fields below come out empty.
            try { b.ConnectionString = cs; } catch (ArgumentException) { }
            // The first key present wins, in the order Server, Host, Data Source.
            string server = Value(b, "Server", "Host", "Data Source");
            if (IsFile)
                file.Text = string.IsNullOrEmpty(file.Text) ? server : file.Text;
            else
            {
                // A server value of "host,port" is split at the comma, e.g. "db,1433" gives host
                // db and port 1433; an explicit Port key takes precedence.
                string[] hp = server.Split(',');
                host.Text = hp[0];
                string p = Value(b, "Port");
                // With neither present, the port keeps the value set by the provider handler.
                port.Text = p != null && p.Length > 0 ? p : hp.Length > 1 ? hp[1] : port.Text;
            }
            user.Text = Value(b, "User ID", "Username", "User", "Uid");
            password.Text = Value(b, "Password", "Pwd");
            database.Text = Value(b, "Database", "Initial Catalog");
            if (database.Text.Length == 0)
                database.Text = cd.DefaultDatabase ?? "";
        }

        private static string Value(DbConnectionStringBuilder b, params string[] keys)
        {
            object v;
            foreach (string k in keys)
                if (b.TryGetValue(k, out v))
                    return Convert.ToString(v);
            // The method never returns null: a missing key gives an empty string.
            return "";
        }

        private static string DefaultPort(ProviderType pt)
        {
            switch (pt)
            {
                case ProviderType.MySql: case ProviderType.MySqlMono: case ProviderType.MariaDb: return "3306";
                case ProviderType.PostgreNpg: case ProviderType.PostgreLive: return "5432";
                case ProviderType.MongoDb: return "27017";
                case ProviderType.SqlServerSqlClient: case ProviderType.SqlAzure: return "1433";
                // Other providers have no default, so the port box is cleared on a change only if
                // it still held the last default.
                default: return "";
            }
        }

        private void Save()
        {
            // The checks run in order: name, provider, then the file for file providers or the
            // host otherwise; only the first missing item is reported.
            string missing = name.Text.Trim().Length == 0 ? "a connection name" : provider.SelectedItem == null ? "a provider"
                : IsFile ? (file.Text.Trim().Length == 0 ? "a database file" : null) : host.Text.Trim().Length == 0 ? "a host" : null;
            if (missing != null)
            {
                MessageBox.Show(this, "Please enter " + missing + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ProviderType pt = Selected;
            data.ConnectionName = name.Text.Trim();
            data.ProviderType = pt;
            // Fields belonging to the other group are stored empty, so the saved data matches the
            // chosen kind of provider.
            data.DatabaseFile = IsFile ? file.Text.Trim() : "";
            data.HostName = IsFile ? "" : host.Text.Trim();
            data.DefaultDatabase = IsFile ? "" : database.Text.Trim();
            data.ConnectionString = BuildConnectionString(pt);
            data.UseSSH = !IsFile && useSsh.Checked;
            // The SSH fields are saved as host|port|user|password, the order in which Fill splits
            // them back.
            data.SSHConnectionString = string.Join("|", sshHost.Text.Trim(), sshPort.Text.Trim(), sshUser.Text, sshPassword.Text);
            DialogResult = DialogResult.OK;
        }

        private string BuildConnectionString(ProviderType pt)
        {
            if (pt == ProviderType.SqlitePCL)
                return ProviderFactory.GetConnectionString(file.Text.Trim());
            var b = new DbConnectionStringBuilder();
            if (IsFile)
            {
                // Other file providers put the file path in Data Source.
                b["Data Source"] = file.Text.Trim();
                return b.ConnectionString;
            }
            string h = host.Text.Trim(), p = port.Text.Trim(), db = database.Text.Trim();
            if (pt == ProviderType.MongoDb)
                return "mongodb://" + (user.Text.Length > 0 ? Uri.EscapeDataString(user.Text) + ":" + Uri.EscapeDataString(password.Text) + "@" : "")
                    + h + (p.Length > 0 ? ":" + p : "") + "/" + Uri.EscapeDataString(db);
            // pg selects PostgreSQL key names and ms selects SQL Server key names; other server
            // providers get Server, Port, User ID and Database.
            bool pg = pt == ProviderType.PostgreNpg || pt == ProviderType.PostgreLive, ms = pt == ProviderType.SqlServerSqlClient || pt == ProviderType.SqlAzure;
            if (ms)
                b["Data Source"] = p.Length > 0 ? h + "," + p : h;
            else
            {
                b[pg ? "Host" : "Server"] = h;
                if (p.Length > 0)
                    b["Port"] = p;
            }
            // Credentials are written only when a user is given, and then the password is written
            // even when it is empty.
            if (user.Text.Length > 0)
            {
                b[pg ? "Username" : "User ID"] = user.Text;
                b["Password"] = password.Text;
            }
            if (db.Length > 0)
                b[ms ? "Initial Catalog" : "Database"] = db;
            return b.ConnectionString;
        }
    }
}
