using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DatabaseManager.Tests
{
    static class TestUtil
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        // The program keeps its settings, default project and trial date in the user's application data:
        // every test run gets a fresh folder for it.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dmtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        }

        static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) ?? def;

        // A provider on the local MariaDB ("mariadb") or PostgreSQL ("pg") test database, or on a new SQLite file.
        public static DatabaseProvider OpenDb(string kind, string prefix, out ConnectionData cd, out string file)
        {
            string user = Env("DM_DB_USER", "dmtest"), pw = Env("DM_DB_PASSWORD", "dmtest");
            file = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + ".db");
            cd = kind == "mariadb"
                ? new ConnectionData { ProviderType = ProviderType.MariaDb, DefaultDatabase = "dmtest", ConnectionString = "Server=" + Env("DM_MYSQL_HOST", "127.0.0.1") + ";User ID=" + user + ";Password=" + pw + ";Database=dmtest" }
                : kind == "pg" ? new ConnectionData { ProviderType = ProviderType.PostgreNpg, DefaultDatabase = "dmtest", ConnectionString = "Host=" + Env("DM_PG_HOST", "127.0.0.1") + ";Username=" + user + ";Password=" + pw + ";Database=dmtest" }
                : null;
            var p = cd == null ? ProviderFactory.CreateProvider(file) : ProviderFactory.CreateProvider(cd.ProviderType);
            p.Connect(cd?.ConnectionString ?? ProviderFactory.GetConnectionString(file), true);
            return p;
        }

        // Starts the program with the default project and connects it as a user would.
        public static MainFrame StartConnected(string kind, ConnectionData cd, string file, Action<MainFrame> beforeConnect = null)
        {
            var frame = Program.CreateMainFrame(new string[0]);
            frame.OpenProject(null);
            Program.CloseSplashScreen();
            beforeConnect?.Invoke(frame);
            if (cd == null) frame.Connect(file);
            else { cd.ConnectionName = kind; frame.Connect(cd); }
            var worker = (BackgroundWorker)typeof(ApplicationManager).GetField("connectionWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frame.AppManager);
            var until = DateTime.Now.AddSeconds(20);
            do Application.DoEvents(); while ((worker.IsBusy || Program.Connection == null || !Program.Connection.IsConnected) && DateTime.Now < until);
            Application.DoEvents();
            Assert.NotNull(Program.Connection?.Provider);
            return frame;
        }

        // Starts the MongoDB stand-in on a free port, runs the given JSON commands on database db, and starts the program connected to it.
        public static MainFrame StartMongo(MongoServer.Server server, string db, params string[] commands) => StartMongo(server, db, null, commands);

        public static MainFrame StartMongo(MongoServer.Server server, string db, Action<MainFrame> beforeConnect, params string[] commands)
        {
            server.Start();
            foreach (string c in commands) server.Execute(db, MongoDB.Bson.BsonDocument.Parse(c));
            Program.Connection = new ConnectionData();
            return StartConnected("mongo", new ConnectionData { ProviderType = ProviderType.MongoDb, DefaultDatabase = db, ConnectionString = "mongodb://127.0.0.1:" + server.Port + "/" + db }, null, beforeConnect);
        }

        public static void Close(MainFrame frame)
        {
            frame.Disconnect();
            frame.Dispose();
        }

        // Calls an event handler of target as (null, EventArgs.Empty).
        public static void Click(object target, string handler) => target.GetType().GetMethod(handler, Any).Invoke(target, new object[] { null, EventArgs.Empty });

        // Runs open(); each modal window is handed to the next step, one beyond them is closed. Returns every window's text
        // with its controls' texts and its string fields (a message box keeps its text in a field).
        // On a timer: Mono raises no Application.Idle in a dialog opened within Application.DoEvents.
        public static List<string> Modal(Action open, params Action<Form>[] steps)
        {
            var seen = new List<Form>();
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) => {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !seen.Contains(f)).ToList())
                    {
                        seen.Add(f);
                        texts.Add(f.Text + ": " + string.Join(" ", Find<Control>(f).Select(c => c.Text)) + " " + string.Join(" ",
                            f.GetType().GetFields(Any | BindingFlags.DeclaredOnly).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
                        // Later, not in the tick: a dialog the step opens needs the timer to tick again.
                        var step = seen.Count <= steps.Length ? steps[seen.Count - 1] : x => x.Close();
                        f.BeginInvoke((Action)(() => step(f)));
                    }
                };
                timer.Start();
                open();
            }
            return texts;
        }

        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t) yield return t;
                foreach (var d in Find<T>(c)) yield return d;
            }
        }
    }
}
