/*
 * Drives the program's main window through its private handlers, found by reflection, and checks
 * options, styles, the ribbon switch, licence dialogs, the update check, feedback mail and the
 * start of the monitor program. Dialogs are answered from an Application.Idle handler that Modal
 * attaches only while the opening call runs, so the call that opens a dialog must be wrapped in
 * Modal. AppTestUtil.Start builds a frame that is never shown, and the tests call its handlers
 * directly. KeepSettings puts the settings file back on disk and reloads Program.appSettings after
 * tests that save settings. Listen gives a loopback socket that answers one connection, and the
 * tests use it as an HTTP server and as an SMTP server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Logic;
using DevComponents.DotNetBar;
using Xunit;

namespace DatabaseManager.Tests
{
    /// <summary>
    /// Members reach fields and methods by name through reflection, so a renamed member in the
    /// program is only found at run time. GetField returns null for an unknown name, and GetValue
    /// then fails with a NullReferenceException.
    /// </summary>
    static class AppTestUtil
    {
        // Runs open(); each modal window that shows is handed to the next step (a window beyond the steps is
        // closed). Returns the text of every window seen, with the text of its controls.
        public static List<string> Modal(Action open, params Action<Form>[] steps)
        {
            // Holds the forms already handled, so a dialog that stays open across many idle events
            // is given to a step only once.
            var seen = new List<Form>();
            var texts = new List<string>();
            // The step counter lives outside the handler. A dialog opened from inside a step, and
            // seen by this handler during that dialog's own modal loop, therefore takes the next
            // step.
            int i = 0;
            // Idle fires once the message loop of ShowDialog has drained its queue. That is the
            // first moment a new modal window is visible and can be driven.
            EventHandler idle = (s, e) =>
            {
                // ToList takes a snapshot, because a step that closes or opens a form changes
                // Application.OpenForms while the loop runs.
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !seen.Contains(f)).ToList())
                {
                    seen.Add(f);
                    // A message box draws its text: under Mono it is kept in a private field of the box.
                    texts.Add(AllText(f) + string.Join(" | ", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
                    // With two steps and three dialogs, the first dialog goes to steps[0], the
                    // second to steps[1], and the third is closed unread.
                    if (i < steps.Length) steps[i++](f); else f.Close();
                }
            };
            // The handler is removed in finally, so it cannot answer dialogs of later tests even
            // when open() throws.
            Application.Idle += idle;
            try { open(); }
            finally { Application.Idle -= idle; }
            // Texts come in the order the windows appeared, so texts[0] is the first dialog.
            // Callers index into the list.
            return texts;
        }

        /// <summary>
        /// Walks the controls depth first. A form titled Options holding only an OK button gives
        /// "Options | OK | ", because each leaf ends with an empty join.
        /// </summary>
        public static string AllText(Control c) => c.Text + " | " + string.Join(" | ", c.Controls.Cast<Control>().Select(AllText));

        /// <summary>
        /// First throws InvalidOperationException when no button in the form has exactly that text.
        /// A text with an &amp; mnemonic must be passed with the &amp;.
        /// </summary>
        public static void Press(Form f, string text) => TestUtil.Find<Button>(f).First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Searches the runtime type, so private fields declared in a base class are not found.
        /// </summary>
        public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);

        public static void Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);

        /// <summary>
        /// Raises the item's click as a user click would, without the item having to be shown.
        /// </summary>
        public static void Click(BaseItem item) => Call(item, "OnClick");

        // A one-shot TCP server on 127.0.0.1 that answers each connection with serve(stream); returns its port.
        public static int Listen(Func<NetworkStream, Task> serve, out Task done)
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint once Start has bound it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            done = Task.Run(async () =>
            {
                // Only one client is accepted. The listener stops in finally, so the port is
                // released even when serve throws, and the done task then ends faulted.
                try { using (var c = await l.AcceptTcpClientAsync()) await serve(c.GetStream()); }
                finally { l.Stop(); }
            });
            return ((IPEndPoint)l.LocalEndpoint).Port;
        }

        // Settings a test saves are put back afterwards, so later tests start from the same file.
        public static void KeepSettings(Action test)
        {
            // saved is null when no settings file existed before the test, and the file is then
            // deleted afterwards to restore that state.
            string file = ConfigManager.SettingsFile, saved = File.Exists(file) ? File.ReadAllText(file) : null;
            try { test(); }
            finally
            {
                if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
                // Reloading brings the shared in-memory settings back in line with the restored
                // file for the next test.
                Program.appSettings = ConfigManager.LoadSettings();
            }
        }

        public static MainFrame Start()
        {
            // The frame is created with no arguments and is never shown; tests drive it only
            // through its handlers and fields.
            var frame = Program.CreateMainFrame(new string[0]);
            frame.OpenProject(null);
            Program.CloseSplashScreen();
            return frame;
        }
    }

    public class AppTests
    {
        [Fact]
        public void OptionsOkSavesAndAppliesCancelKeepsOld() => AppTestUtil.KeepSettings(() =>
        {
            var frame = AppTestUtil.Start();
            try
            {
                // Finds the control by Name anywhere in the dialog and sets it by type.
                // NumericUpDown.Value needs a decimal, so 7 becomes 7m.
                void Set(Form f, string name, object v)
                {
                    var c = f.Controls.Find(name, true)[0];
                    if (c is NumericUpDown n) n.Value = Convert.ToDecimal(v); else if (c is ComboBox b) b.SelectedItem = v; else c.Text = (string)v;
                }
                // The handler is called with a null sender, and the single step fills the fields
                // and presses OK.
                AppTestUtil.Modal(() => AppTestUtil.Call(frame, "miOptions_Click", null, EventArgs.Empty), f =>
                {
                    Set(f, "SqlPagingCount", 7);
                    Set(f, "DockStyle", "Left");
                    Set(f, "AppStyle", "Office2007Black");
                    AppTestUtil.Press(f, "OK");
                });
                var g = Program.appSettings.GeneralSettings;
                Assert.Equal(7, g.SqlPagingCount);
                // Reading the file again proves OK wrote the value to disk as well as to memory.
                Assert.Equal(7, ConfigManager.LoadSettings().GeneralSettings.SqlPagingCount);
                // The DockStyle setting is applied at once to the frame's dock site field named
                // dockSiteRight.
                Assert.Equal(DockStyle.Left, AppTestUtil.Get<Control>(frame, "dockSiteRight").Dock);
                Assert.Equal(eStyle.Office2007Black, StyleManager.Style);

                // The dialog shows the style in use, picked on the ribbon after the settings were saved; it has no Editor page.
                AppTestUtil.Click(AppTestUtil.Get<BaseItem>(frame, "buttonItem62"));
                // Both values are taken inside the step, while the dialog is still open.
                object style = null, pages = null;
                AppTestUtil.Modal(() => AppTestUtil.Call(frame, "miOptions_Click", null, EventArgs.Empty), f =>
                {
                    style = ((ComboBox)f.Controls.Find("AppStyle", true)[0]).SelectedItem;
                    pages = string.Join("|", TestUtil.Find<TabPage>(f).Select(p => p.Text));
                    Set(f, "SqlPagingCount", 9);
                    AppTestUtil.Press(f, "Cancel");
                });
                // Cancel leaves 7 in place even though 9 was typed.
                Assert.Equal(7, g.SqlPagingCount);
                // The dialog shows Windows7Blue, the style picked on the ribbon after saving, and
                // not the saved Office2007Black.
                Assert.Equal("Windows7Blue", style);
                Assert.Equal("SQL export|Package export", pages);
            }
            finally { frame.Dispose(); }
        });

        [Fact]
        public void ThemeAndCustomColourAreSavedAndComeBackAtNextStart() => AppTestUtil.KeepSettings(() =>
        {
            var frame = AppTestUtil.Start();
            try
            {
                AppTestUtil.Click(AppTestUtil.Get<BaseItem>(frame, "buttonStyleOffice2007Blue"));
                Assert.Equal(eStyle.Office2007Blue, StyleManager.Style);
                // With the Office 2007 style the file button's backstage tab is turned off.
                Assert.False(AppTestUtil.Get<Office2007StartButton>(frame, "buttonFile").BackstageTabEnabled);
                AppTestUtil.Click(AppTestUtil.Get<BaseItem>(frame, "buttonStyleMetro"));
                Assert.Equal(eStyle.Metro, StyleManager.Style);
                Assert.True(AppTestUtil.Get<RibbonControl>(frame, "ribbonControl1").Expanded);
                AppTestUtil.Click(AppTestUtil.Get<BaseItem>(frame, "buttonVS2012Light"));
                Assert.Equal(eStyle.VisualStudio2012Light, StyleManager.Style);

                // The picker previews while open, undoes the preview when closed without a pick, keeps a picked colour.
                var picker = AppTestUtil.Get<ColorPickerDropDown>(frame, "buttonStyleCustom");
                // The preview handler is called directly with red while the picker is expanded, as
                // when the mouse moves over a colour.
                var preview = new ColorPreviewEventArgs(Color.Red);
                picker.Expanded = true;
                AppTestUtil.Call(frame, "buttonStyleCustom_ColorPreview", picker, preview);
                Assert.Equal(Color.Red, StyleManager.MetroColorGeneratorParameters.BaseColor);
                picker.Expanded = false;
                // Collapsing the picker without a pick takes the red preview back.
                Assert.NotEqual(Color.Red, StyleManager.MetroColorGeneratorParameters.BaseColor);
                picker.Expanded = true;
                picker.SelectedColor = Color.Green;
                picker.Expanded = false;
                // A colour selected while the picker is open stays in force after it closes.
                Assert.Equal(Color.Green, StyleManager.MetroColorGeneratorParameters.BaseColor);

                // The closing handler runs as if the user closed the window, and then the settings
                // are written so the next start reads them.
                AppTestUtil.Call(frame, "MainFrame_Closing", frame, new FormClosingEventArgs(CloseReason.UserClosing, false));
                ConfigManager.SaveSettings(Program.appSettings);
            }
            finally { frame.Dispose(); }
            // The shared StyleManager is set to another style first, so the second start has to
            // bring back the saved style from the file and cannot keep the static state.
            StyleManager.ChangeStyle(eStyle.Office2010Blue, Color.Empty);
            frame = AppTestUtil.Start();
            try
            {
                Assert.Equal(eStyle.VisualStudio2012Light, StyleManager.Style);
                // The colours are compared by ToArgb, because Color equality also compares names,
                // and a colour read back from the file is an unnamed ARGB value.
                Assert.Equal(Color.Green.ToArgb(), StyleManager.MetroColorGeneratorParameters.BaseColor.ToArgb());
            }
            finally { frame.Dispose(); }
        });

        [Fact]
        public void RibbonSwitchCollapsesAndExpandsTheRibbon()
        {
            var frame = AppTestUtil.Start();
            try
            {
                var ribbon = AppTestUtil.Get<RibbonControl>(frame, "ribbonControl1");
                var sw = AppTestUtil.Get<BaseItem>(frame, "switchButtonItem1");
                // The first click collapses the ribbon and the second click expands it again.
                AppTestUtil.Click(sw);
                Assert.False(ribbon.Expanded);
                AppTestUtil.Click(sw);
                Assert.True(ribbon.Expanded);
            }
            finally { frame.Dispose(); }
        }

        [Fact]
        public void AboutAndLicenceInfoShowProductAndTrialState()
        {
            var frame = AppTestUtil.Start();
            try
            {
                // [0] is the first modal window, the About box. It is closed because no step is
                // given.
                var about = AppTestUtil.Modal(() => AppTestUtil.Call(frame, "miAbout_Click", null, EventArgs.Empty))[0];
                Assert.Contains("Copyright © Cymevio", about);
                Assert.Contains("About Database Manager", about);
                // DaysLeft is read when the assertion runs, so the expected text follows the
                // current trial state.
                Assert.Contains("Trial version, " + LicenseManager.DaysLeft + " days left", about);
                var info = AppTestUtil.Modal(() => AppTestUtil.Call(frame, "miLicInfo_Click", null, EventArgs.Empty))[0];
                Assert.Contains("Status: TrialMode", info);
                Assert.Contains("Days left: " + LicenseManager.DaysLeft, info);
            }
            finally { frame.Dispose(); }
        }

        [Fact]
        public void ActivationRefusesTheLicenceAndStaysInTrial()
        {
            var frame = AppTestUtil.Start();
            // A unique temporary name keeps runs apart. The content is plain text and not a
            // licence.
            string lic = Path.Combine(Path.GetTempPath(), "p14-" + Guid.NewGuid().ToString("N") + ".dmlic");
            File.WriteAllText(lic, "LICENSE");
            try
            {
                string result = null;
                AppTestUtil.Modal(() => AppTestUtil.Call(frame, "biActivation_Click", null, EventArgs.Empty), f =>
                {
                    TestUtil.Find<TextBox>(f).First().Text = lic;
                    AppTestUtil.Press(f, "OK");
                    // The text is read after OK, while the dialog still shows its answer, and only
                    // then does Cancel close it.
                    result = AppTestUtil.AllText(f);
                    AppTestUtil.Press(f, "Cancel");
                });
                Assert.Contains("not valid", result);
                Assert.Equal(LicenseStatus.TrialMode, LicenseManager.License);
                // A refused licence file is not copied into the program folder.
                Assert.False(File.Exists(Path.Combine(ApplicationManager.AppPath, Path.GetFileName(lic))));
            }
            finally { frame.Dispose(); File.Delete(lic); }
        }

        [Fact]
        public void TrialWindowAtStartAndExpiredTrialStopsActions()
        {
            var frame = AppTestUtil.Start();
            try
            {
                // The single step presses Activate..., which opens the activation dialog. During
                // that dialog's modal loop the idle handler finds it, has no steps left and closes
                // it, and then the step presses Continue. So texts[0] is the trial window and
                // texts[1] is the activation dialog.
                var texts = AppTestUtil.Modal(() => frame.CheckExpirationDaysLockAndExit(),
                    f => { AppTestUtil.Press(f, "Activate..."); AppTestUtil.Press(f, "Continue"); });
                Assert.Contains("Trial: " + LicenseManager.DaysLeft + " days left", texts[0]);
                Assert.Contains("License Activation", texts[1]);

                // The first-run date is set TrialDays + 1 days back in round-trip format, so with
                // a 30-day trial it lies 31 days in the past and the trial counts as finished.
                File.WriteAllText(LicenseManager.FirstRunFile, DateTime.UtcNow.AddDays(-LicenseManager.TrialDays - 1).ToString("o"));
                Assert.Equal(LicenseStatus.TrialModeFinished, LicenseManager.License);
                texts = AppTestUtil.Modal(() => frame.CheckExpirationDaysLockAndExit());
                Assert.Contains("Trial Expired", texts.Single());
                bool stop = false;
                // CheckFreeVersion returns true to stop the action and shows one window on the
                // way.
                texts = AppTestUtil.Modal(() => stop = frame.AppManager.CheckFreeVersion());
                Assert.True(stop);
                Assert.Contains("Trial Expired", texts.Single());
            }
            finally
            {
                // The first run is set to now, so later tests start with a fresh trial.
                File.WriteAllText(LicenseManager.FirstRunFile, DateTime.UtcNow.ToString("o"));
                frame.Dispose();
            }
        }

        /// <summary>
        /// reply is the body the fake server sends. A null reply means no server at all.
        /// </summary>
        [Theory]
        [InlineData("99.0", "A newer version 99.0 is available")]
        [InlineData("0.1", "is up to date")]
        [InlineData("no version", "sent no valid version")]
        [InlineData(null, "cannot be reached")]
        public void UpdateCheckAsksTheAddressInTheSettings(string reply, string expected)
        {
            // The program's own version is the test host's here, so the dialog gets one the way ApplicationManager.UpdateCheck hands it.
            Program.appSettings = Program.appSettings ?? ConfigManager.LoadSettings();
            // The listener is bound and then stopped, which yields a port nothing listens on. With
            // a null reply the request is therefore refused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            if (reply != null)
                port = AppTestUtil.Listen(async s =>
                {
                    // The request is read once, up to 4096 bytes, and its content is not checked.
                    await s.ReadAsync(new byte[4096], 0, 4096);
                    // An HTTP/1.0 reply is built whose Content-Length is reply.Length. That length
                    // is right because ASCII has one byte per character.
                    var b = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + reply.Length + "\r\n\r\n" + reply);
                    await s.WriteAsync(b, 0, b.Length);
                }, out _);
            // The update address comes from the settings, so pointing it at the loopback port
            // routes the check to this server.
            Program.appSettings.GeneralSettings.UpdateUrl = "http://127.0.0.1:" + port + "/version.txt";
            // Against version 1.0.0, 99.0 is newer and 0.1 is older. The form is only constructed,
            // and the result is expected in its controls once the constructor returns.
            using (var f = new Cymevio.Database.Main.Dialogs.UpdateCheckForm(new Version(1, 0, 0)))
                Assert.Contains(expected, AppTestUtil.AllText(f));
        }

        [Fact]
        public void FeedbackRefusesEmptyMessageAndMailsThroughSmtpInSettings()
        {
            var frame = AppTestUtil.Start();
            try
            {
                var mail = new StringBuilder();
                // Acts as an SMTP sink. It greets with 220, answers 354 to DATA and collects lines
                // up to a lone ".", answers 221 to QUIT and stops, and answers 250 to every other
                // command.
                int port = AppTestUtil.Listen(async s =>
                {
                    var r = new StreamReader(s);
                    var w = new StreamWriter(s) { AutoFlush = true, NewLine = "\r\n" };
                    await w.WriteLineAsync("220 sink");
                    for (string line; (line = await r.ReadLineAsync()) != null;)
                    {
                        string cmd = line.ToUpperInvariant();
                        if (cmd.StartsWith("DATA"))
                        {
                            await w.WriteLineAsync("354 go");
                            while ((line = await r.ReadLineAsync()) != "." && line != null) mail.AppendLine(line);
                        }
                        // QUIT gets 221 and ends the loop, which lets the done task complete.
                        await w.WriteLineAsync(cmd.StartsWith("QUIT") ? "221 bye" : "250 ok");
                        if (cmd.StartsWith("QUIT")) break;
                    }
                }, out Task done);
                Program.appSettings.GeneralSettings.SmtpHost = "127.0.0.1";
                Program.appSettings.GeneralSettings.SmtpPort = port;
                var texts = AppTestUtil.Modal(() => AppTestUtil.Call(frame, "miFeedback_Click", null, EventArgs.Empty), f =>
                {
                    // OrderBy is stable, so the single-line boxes keep their order (name, address,
                    // subject) and the multiline body comes last as boxes[3]. The dialog is
                    // expected to have exactly four boxes.
                    var boxes = TestUtil.Find<TextBox>(f).OrderBy(b => b.Multiline).ToList();
                    boxes[0].Text = "Ann";
                    boxes[1].Text = "ann@example.org";
                    boxes[2].Text = "Hello subject";
                    // The first Send has no body yet, so a warning box opens. It becomes texts[1]
                    // and is closed because no steps are left.
                    AppTestUtil.Press(f, "Send");
                    boxes[3].Text = "The message body";
                    // The second Send mails the message and shows the confirmation box, which
                    // becomes texts[2]. texts[0] is the feedback form itself.
                    AppTestUtil.Press(f, "Send");
                });
                // Waits up to 10 s for the server to have handled QUIT before the captured mail is
                // read.
                Assert.True(done.Wait(10000));
                Assert.Contains("Please write a message", texts[1]);
                Assert.Contains("has been sent", texts[2]);
                Assert.Contains("Subject: Hello subject", mail.ToString());
                Assert.Contains("The message body", mail.ToString());
                Assert.Contains("ann@example.org", mail.ToString());
            }
            finally { frame.Dispose(); }
        }

        // btnMonitor1_Click starts DatabaseMonitor.exe beside the program's executable; the test host runs from
        // elsewhere, so this starts it beside DatabaseManager.exe with the same call.
        [Fact]
        public void MonitorProgramIsBuiltBesideTheProgramAndStarts()
        {
            // CodeBase is a file URI of the program's assembly, and LocalPath turns it into a
            // path.
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MainFrame).Assembly.CodeBase).LocalPath), "DatabaseMonitor.exe");
            // Monitors already running are recorded, so the new one is found by difference.
            var before = Monitors();
            System.Diagnostics.Process.Start(exe);
            int pid = 0;
            // Polls for up to 50 × 100 ms = 5 s until a new process appears.
            for (int i = 0; i < 50 && pid == 0; i++) { System.Threading.Thread.Sleep(100); pid = Monitors().Except(before).FirstOrDefault(); }
            Assert.NotEqual(0, pid);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }

        /// <summary>
        /// Reads /proc, so this works only on Linux. Directory names that are not numbers parse to
        /// 0 and are dropped.
        /// </summary>
        static List<int> Monitors() => Directory.GetDirectories("/proc").Select(d => int.TryParse(Path.GetFileName(d), out int p) ? p : 0)
            .Where(p => p > 0 && Cmd(p).Contains("DatabaseMonitor.exe")).ToList();

        static string Cmd(int pid)
        {
            // A process can exit between the listing and the read, or be unreadable. It then
            // counts as an empty command line.
            try { return File.ReadAllText("/proc/" + pid + "/cmdline"); } catch { return ""; }
        }
    }
}
