/*
 * Starts the WinForms application: Main turns on visual styles, runs the message loop on the
 * window that CreateMainFrame builds, and saves appSettings once that loop returns.
 * CreateMainFrame shows a small splash form first, loads the settings into the static appSettings,
 * and gives the new main window a ConfigManager and an optional project path. SetStatusInfo writes
 * to the splash only until CloseSplashScreen closes it and clears the field; after that it returns
 * at once. GetService forwards to the main window and gives null before one is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Logic;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Main
{
    public static class Program
    {
        // Starts empty (no provider): MainFrame reads Connection.Provider before any connect.
        public static ConnectionData Connection = new ConnectionData();
        public static AppSettings appSettings;
        public static View ListView = View.Details;
        private static MainFrame mainFrame;
        private static Form splash;
        private static Label splashLabel;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateMainFrame(args));
            // Runs only after the main window closes, so settings changed during the session are
            // saved; if Run throws, this line is never reached.
            ConfigManager.SaveSettings(appSettings);
        }

        // Loads the settings behind a splash window and builds the main window; args[0] may name a project file.
        public static MainFrame CreateMainFrame(string[] args)
        {
            splashLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            splash = new Form { FormBorderStyle = FormBorderStyle.FixedToolWindow, ControlBox = false, ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen, Size = new Size(360, 100), Text = Application.ProductName };
            splash.Controls.Add(splashLabel);
            splash.Show();
            SetStatusInfo("Loading settings...");
            appSettings = ConfigManager.LoadSettings();
            // Replaces Connection with a new empty instance each time a main window is built.
            Connection = new ConnectionData();
            mainFrame = new MainFrame();
            mainFrame.configManager = new ConfigManager();
            // Only the first argument is used; any further ones are ignored.
            if (args != null && args.Length > 0) mainFrame.ProjectFilePath = args[0];
            return mainFrame;
        }

        public static void SetStatusInfo(string msg)
        {
            if (splash == null) return;
            splashLabel.Text = msg;
            // No message loop runs yet while CreateMainFrame works, so Refresh is what paints the
            // new text at once.
            splash.Refresh();
        }

        public static void CloseSplashScreen()
        {
            if (splash != null) splash.Close();
            splash = null;
        }

        public static T GetService<T>() where T : class
        {
            return mainFrame == null ? null : mainFrame.GetService<T>();
        }
    }
}
