/*
 * Central controller for the main window of the database manager. It puts message dialogs, report
 * display, progress bars, project open and save, import and export dialogs and licence checks
 * behind the service interfaces it implements, so that controls receive this one object. The
 * constructor must run first: it stores the main form, the project and workbench managers and the
 * settings, some of them in static fields that static helpers such as GetSnippetPath read, and it
 * fills the provider list, creates the workspace and backup folders and wires the background
 * connection worker. ConnectToHost runs DoConnect on that worker; its progress steps arrive
 * through OnConnect as Continue events, followed by one Error or Finished event at step 100. Most
 * dialog, report and maintenance methods act on Program.Connection.Provider, the current
 * connection reached through Program.
 */
namespace Cymevio.Database.Main
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Reflection;

    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Rendering;

    using Cymevio.Common.Gui;
    using Cymevio.Common.Reflection;
    using Cymevio.Framework.Data;
    using Cymevio.Framework.Query;
    using Cymevio.Framework.Services;
    using Cymevio.Database.Main.Data.Settings;
    using Cymevio.Database.Enterprise.Converter.NetDataSet;
    using Cymevio.Database.Logic;
    using Cymevio.Database.Logic.Report;
    using Cymevio.Database.Logic.Win;
    using Cymevio.Database.Logic.Win.Host;
    using Cymevio.Database.Main.Controls;
    using Cymevio.Database.Main.Controls.Maintenance;
    using Cymevio.Database.Main.Dialogs;
    using Cymevio.Database.Main.Logic;
    using Cymevio.Database.Monitoring;
    using Cymevio.Database.Provider;
    using Cymevio.Database.Provider.Data;
    using Cymevio.Database.Reporting;
    using Cymevio.Database.Shared.Win.QueryBuilder.Dialogs;
    using Cymevio.Database.Shared.Win.XmlDB;
    using Cymevio.Database.Query.Editor;

    /// <summary>
    /// Import and export dialogs receive this instance as the message, progress or report service
    /// they need, sometimes twice in one constructor call.
    /// </summary>
    public class ApplicationManager : IMessageService, IReportService,
        IProgressBarService, IApplicationService
    {
        /// <summary>
        /// Empty until an instance is constructed; the constructor sets it to Database
        /// Manager\Backup under the user's Documents folder.
        /// </summary>
        public static string BackupPath = "";
        /// <summary>
        /// The static initializer holds the raw startup folder; the constructor overwrites it with
        /// a trimmed copy.
        /// </summary>
        public static string AppPath = Application.StartupPath;

        /// <summary>
        /// Standard file dialog filter: the text before the '|' is the label and the text after it
        /// is the pattern, so only .dmproj files are offered.
        /// </summary>
        private const string filter = "Project File (*.dmproj)|*.dmproj";

        /// <summary>
        /// Owner window for most dialogs opened through this class.
        /// </summary>
        public Form mainFrame = null;
        private string Scripts = "Scripts";
        /// <summary>
        /// Body text shared by the trial-expired form in CheckFreeVersion and the trial window in
        /// ShowTrialWindow.
        /// </summary>
        private string trialMsg = "Thank you for trying " + Application.ProductName + "!" +
          "\n\nThis is a 30-days trial or free version of " + Application.ProductName + ". " +
          "To make this trial/free information go away, you should purchase a license. " +
          "If you buy this software you will support the future development of this product and also get " +
          "a lot of benefits including support by e-mail and free upgrades." +
          "\n\nOnline Order\n" +
          "To place a secure order for purchasing our product, click to Buy Now button in this dialog or "+
          "visit our order web page directly at http://www.vendor.example" +
          "\n\nAfter the purchase you will receive an E-Mail with a license file and program registration information." +
          "Sincerely yours," +
          "\nExample Vendor" +
          "\nInfo:office@vendor.example" +
          "\nSales:order@vendor.example";

        /// <summary>
        /// A single worker serves every connection attempt; InitConnectionWorker attaches its
        /// handlers once.
        /// </summary>
        private BackgroundWorker connectionWorker = new BackgroundWorker();
        private DataSetConverterManager dataSetConverter = new DataSetConverterManager();
        private ProgressBarManager progBarMan = new ProgressBarManager();
        /// <summary>
        /// Created on first use by either ShowReport overload and reused afterwards.
        /// </summary>
        private ReportManager repManager;

        /// <summary>
        /// Static, so each construction replaces the settings that static helpers like
        /// GetSnippetPath read.
        /// </summary>
        public static AppSettings appSettings = null;
        /// <summary>
        /// InitProviders appends to this list without clearing it, so it holds one full copy of the
        /// entries for each constructed instance.
        /// </summary>
        public static List<ProviderType> Providers = new List<ProviderType>();
        public ProjectManager projectManager = null;
        public WorkbenchManager editorManager = null;
        public AnimationHelper AnimaHelper = null;

        /// <summary>
        /// Set by the constructor and exposed through the WorkSpace property.
        /// </summary>
        private string productWorkSpace = "";

        #region Workers

        #region ConnectionWorker
        /// <summary>
        /// Bundles the connection data and provider into the single argument that RunWorkerAsync
        /// passes to DoWork.
        /// </summary>
        public class WorkItem
        {
            public ConnectionData condata;
            public DatabaseProvider provider;
        }
        #endregion

        #endregion

        #region Public

        public ApplicationManager(Form parent, ProjectManager projManager, WorkbenchManager editorManager, AppSettings appSet)
        {
            mainFrame = parent;
            appSettings = appSet;
            projectManager = projManager;
            this.editorManager = editorManager;

            AppPath = Application.StartupPath;
            // Drops the last four characters of the startup folder; for example C:\Tools\DM\bin
            // becomes C:\Tools\DM. The result is the base for the Scripts, Templates, Code and
            // Manual paths and for the licence activator. A startup path shorter than four
            // characters makes Remove throw.
            AppPath = AppPath.Remove(AppPath.Length - 4, 4);

            // Runs before the folder setup, so the provider list is filled even if a directory
            // call below throws.
            InitProviders();

            // Both folders sit under the user's Documents folder.
            productWorkSpace = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Database Manager\\WorkSpace");
            BackupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Database Manager\\Backup");

            // CreateDirectory also creates the missing parent Database Manager folder, so the
            // second call only needs to add its own leaf.
            if (!Directory.Exists(productWorkSpace))
            {
                Directory.CreateDirectory(productWorkSpace);
            }

            if (!Directory.Exists(BackupPath))
            {
                Directory.CreateDirectory(BackupPath);
            }

            // The folder is reset to AppPath plus "Scripts" when its name is empty or when the
            // folder no longer exists on disk; a folder set in the settings stays. A null value
            // throws on Length. GetSnippetPath depends on this value.
            if (appSettings.GeneralSettings.TemplateFolder.Length == 0 || !Directory.Exists(appSettings.GeneralSettings.TemplateFolder))
            {
                appSettings.GeneralSettings.TemplateFolder = Path.Combine(AppPath, Scripts);
            }

            // The code template folder follows the same fallback rule, with Templates as the
            // default subfolder.
            if (appSettings.GeneralSettings.CodeTemplateFolder.Length == 0 || !Directory.Exists(appSettings.GeneralSettings.CodeTemplateFolder))
            {
                appSettings.GeneralSettings.CodeTemplateFolder = Path.Combine(AppPath, "Templates");
            }

            // Must run only once per instance; running it again would attach a second copy of each
            // handler.
            InitConnectionWorker();

            // Lets the workbench manager show its messages through the dialog methods of this
            // class.
            this.editorManager.MessageService = this;
        }


        /// <summary>
        /// Returns false only when the licence is neither trial nor enterprise and the type is one
        /// of the six listed; any other type, or a trial or enterprise licence, returns true.
        /// </summary>
        public bool CanConnectToProvider(ProviderType pt)
        {         
            if (!LicenseManager.TrialVersion && !LicenseManager.IsEnterpriseLicense)
            {
                switch (pt)
                {
                    case ProviderType.MariaDb:
                    case ProviderType.OracleLive:
                    case ProviderType.Teradata:
                    case ProviderType.Sybase:
                    case ProviderType.Informix:
                    case ProviderType.DB2:
                        return false;
                    default:
                        break;
                }

            }
            return true;


        }

        /// <summary>
        /// Appends the provider types in a fixed order, and code that enumerates Providers sees
        /// them in this order.
        /// </summary>
        private void InitProviders()
        {

            Providers.Add(ProviderType.MongoDb);
            Providers.Add(ProviderType.OracleOdp);
            Providers.Add(ProviderType.SqlServerSqlClient);
            Providers.Add(ProviderType.MariaDb);
            Providers.Add(ProviderType.MySqlMono);
            Providers.Add(ProviderType.PostgreNpg);
            Providers.Add(ProviderType.NuoDb);

            Providers.Add(ProviderType.DB2);
            Providers.Add(ProviderType.Informix);
            Providers.Add(ProviderType.Odp12);
            Providers.Add(ProviderType.OracleLive);

            Providers.Add(ProviderType.FireBird);
            Providers.Add(ProviderType.SqlitePCL);
            Providers.Add(ProviderType.Teradata);
            Providers.Add(ProviderType.Odbc);

            Providers.Add(ProviderType.OleDb);
            Providers.Add(ProviderType.Sybase);

            Providers.Add(ProviderType.Access);
            Providers.Add(ProviderType.Excel2007);

            Providers.Add(ProviderType.Dbf);
            Providers.Add(ProviderType.MySql);
            Providers.Add(ProviderType.PostgreLive);
            Providers.Add(ProviderType.Dbase);
            

            Providers.Add(ProviderType.ESRISHAPE);
            Providers.Add(ProviderType.HSqlDB);
            Providers.Add(ProviderType.SqlCe);
            Providers.Add(ProviderType.XmlDbWin32);
            Providers.Add(ProviderType.XmlDb);

            Providers.Add(ProviderType.Cassandra);
            Providers.Add(ProviderType.CouchDb);
            Providers.Add(ProviderType.Redis);
            Providers.Add(ProviderType.Ingres);
            Providers.Add(ProviderType.EffiProz);
            
            Providers.Add(ProviderType.Neo4j);
            Providers.Add(ProviderType.SqlAzure);
            Providers.Add(ProviderType.RavenDb);
            Providers.Add(ProviderType.Hive);


        }


        #region ConnectionEventHandler
        /// <summary>
        /// step is the 0–100 progress value, status is the phase, msg is the text to show, and exp
        /// is set only for errors.
        /// </summary>
        public delegate void ConnectionEventHandler(int step, ConnectionStatus status, string msg, Exception exp);
        public event ConnectionEventHandler OnConnect;

        /// <summary>
        /// Lets code outside the worker raise OnConnect; a null check skips the call when nobody
        /// has subscribed.
        /// </summary>
        public void FireConnectionEvent(int step, ConnectionStatus status, string msg, Exception exp)
        {
            if (OnConnect != null)
                OnConnect(step, status, msg, exp);
        }
        #endregion

        /// <summary>
        /// Continue marks an intermediate step; Error and Finished each mark the single final event
        /// of an attempt.
        /// </summary>
        public enum ConnectionStatus
        {
            Continue = 1,
            Error = 2,
            Finished = 3
        };

        private void InitConnectionWorker()
        {
            connectionWorker.WorkerReportsProgress = true;
            connectionWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backWorker_RunWorkerCompleted);
            connectionWorker.ProgressChanged += new ProgressChangedEventHandler(backWorker_ProgressChanged);
            connectionWorker.DoWork += new DoWorkEventHandler(backWorker_DoWork);
        }

        #region ConnectionWorker doWorks
        /// <summary>
        /// Runs on a thread-pool thread; an exception thrown by DoConnect is caught by
        /// BackgroundWorker and appears as e.Error in the completed handler.
        /// </summary>
        private void backWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DoConnect(e.Argument as WorkItem, e);
        }

        /// <summary>
        /// UserState is the message string that DoConnect passed to ReportProgress; when the worker
        /// is started from the UI thread, this handler runs there.
        /// </summary>
        private void backWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnConnect(e.ProgressPercentage, ConnectionStatus.Continue, e.UserState.ToString(), null);
        }

        /// <summary>
        /// Raised once per attempt. A thrown exception becomes an Error event carrying its message
        /// and the exception; otherwise a Finished event with an empty message is raised. Both use
        /// step 100.
        /// </summary>
        private void backWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                OnConnect(100, ConnectionStatus.Error, e.Error.Message, e.Error);

            }
            else
                OnConnect(100, ConnectionStatus.Finished, "", null);
        }



        #endregion

        #endregion

        #region Server

        /// <summary>
        /// Returns at once; the outcome arrives only through OnConnect events.
        /// </summary>
        public void ConnectToHost(ConnectionData cd, DatabaseProvider provider)
        {
            WorkItem wi = new WorkItem();

            wi.condata = cd;
            wi.provider = provider;

            // BackgroundWorker throws InvalidOperationException here if a previous attempt is
            // still running.
            connectionWorker.RunWorkerAsync(wi);
        }

        /// <summary>
        /// Called by backWorker_DoWork on the worker thread. It reports steps 10 and 20 for SSH and
        /// 30 and 50 for the database, then marks the connection as connected. The return value is
        /// discarded by the caller; failure is signalled only by an exception.
        /// </summary>
        public bool DoConnect(WorkItem wi, DoWorkEventArgs e)
        {
            ConnectionData cd = wi.condata;
            DatabaseProvider provider = wi.provider;

            provider.ConnectionData = cd;

            if (cd.UseSSH)
            {
                // Shows only the text before the first '|', so "a|b" displays as "a". A string
                // without '|' makes IndexOf return -1, Substring throws, and the attempt ends with
                // an Error event.
                connectionWorker.ReportProgress(10, "Connection to  SSH host: " + cd.SSHConnectionString.Substring(0, cd.SSHConnectionString.IndexOf('|')));
                // A failed SSH connect is only reported; the database connect below still runs.
                if (provider.SSHConnect(cd.SSHConnectionString, cd.HostName)) { 
                    connectionWorker.ReportProgress(20, "Connection to SSH host was successfully."); }
                else {
                    connectionWorker.ReportProgress(20, "Connection to SSH host failed.");
                }
            }
            // An exception from this call or from any later step ends the work, and the completed
            // handler turns it into an Error event.
            provider.Connect(cd.ConnectionString, true);

            connectionWorker.ReportProgress(30, "Connection to '" + cd.DefaultDatabase + "' database was successfully.");

            // Opens the connection explicitly before the database list is loaded through it.
            provider.ForceOpenConnection();

            connectionWorker.ReportProgress(50, "Retrieving database information. Please wait...");

            provider.LoadDatabaseList(true);

            // This is set only after the connect and the database list have both succeeded, so a
            // failed step leaves the flag false.
            cd.IsConnected = true;

            return true;
        }

        /// <summary>
        /// Returns quietly when there is no provider and swallows every exception, including one
        /// from a missing Program.Connection, so a caller can call it at any time.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (Program.Connection.Provider == null)
                    return;

                Program.Connection.Provider.Disconnect();
            }
            catch (Exception) { }
        }

        #endregion


   
        #region Dialogs

        public void ShowAboutDialog(Form parent)
        {
            AssemblyInfo ai = new AssemblyInfo(Assembly.GetExecutingAssembly());
         
            using (AboutDialog about = new AboutDialog())
            {
                about.SetTitle(ai.AssemblyProduct);
                about.SetLogo(Resources.dmlogo2);
                about.SetProductName(Application.ProductName);
                about.SetVersion(Application.ProductVersion);
                about.SetLicenseInfo(LicenseManager.LicenseInfo);
                about.Copyright(ai.AssemblyCopyright);
                about.ShowDialog(parent);
            }
        }

        /// <summary>
        /// The dialog gets this instance as a service, the current provider and the SQL export
        /// settings section, and the using block disposes it after it closes.
        /// </summary>
        public void SqlExport(Form parent)
        {
            using (SQLExportDialog sd = new SQLExportDialog(this, Program.Connection.Provider, null, appSettings.SqlExportSettings))
            {
                sd.ShowDialog(parent);
            }
        }

        public void PackageExport(Form parent)
        {
            using (PackageExportDialog pd = new PackageExportDialog(this, Program.Connection.Provider, null, appSettings.PackageExportSettings))
            {
                pd.ShowDialog(parent);
            }
        }

        /// <summary>
        /// Uses a static Show helper, so nothing is disposed here, unlike the dialogs around it.
        /// </summary>
        public void DataExport(Form parent)
        {
            DataExportDialog.Show(parent,Program.Connection.Provider,this);
        }

        public void CsvImport(Form parent)
        {
            using (DataImportDialog cid = new DataImportDialog(Program.Connection.Provider, this))
            {
                cid.ShowDialog(parent);
            }
        }

        public void PackageImport(Form parent)
        {
            using (PackageImportDialog pid = new PackageImportDialog(Program.Connection.Provider, this))
            {
                pid.ShowDialog(parent);
            }
        }

        public void XsdImport(Form parent)
        {
            using (XmlImportDialog xid = new XmlImportDialog(Program.Connection.Provider, this))
            {
                xid.ShowDialog(parent);
            }
            
        }

        /// <summary>
        /// Shows the selector over the recent files list kept in Program.appSettings.
        /// </summary>
        public void OpenProjectSelector(Form parent,string projectFilePath)
        {
            ProjectSelectorDialog.Show(parent, this, Program.appSettings.ProjectSettings.RecentFiles);
        }

        /// <summary>
        /// This instance is passed twice, once for each service argument the dialog takes.
        /// </summary>
        public void BulkImport(Form parent)
        {
            using (BulkSqlImportDialog bsi = new BulkSqlImportDialog(Program.Connection.Provider, this, this))
            {
                bsi.ShowDialog(parent);
            }
        }

        /// <summary>
        /// Opens the PDF manual under AppPath through the shell; a missing file or missing viewer
        /// is shown in the error dialog.
        /// </summary>
        public void HelpContent()
        {
            try
            {
                System.Diagnostics.Process.Start(AppPath + "\\Manual\\DatabaseManagerManual.pdf");
            }
            catch (Exception exp)
            {
                ShowErrorDialog(exp);
            }
        }

        /// <summary>
        /// The activator works from AppPath, and its file filter accepts .dmlic files.
        /// </summary>
        public void Activation()
        {
            using (LicenseActivator la = new LicenseActivator(AppPath))
            {
                la.SetInfo(ProductName, "Congratulations! Database Manager has been successfully activated!", "License File (*.dmlic)|*.dmlic*");
                la.ShowDialog(mainFrame);
            }
        }

        #endregion

        #region Project

        /// <summary>
        /// Returns false without showing anything if CheckProjectStatus returns Cancel. On OK it
        /// records the engine chosen in the dialog and reopens the project just created through
        /// OpenProject, which also adds it to the recent files.
        /// </summary>
        public bool NewProject(Form parent, IConnectionService ics)
        {
            if (projectManager.CheckProjectStatus() == DialogResult.Cancel)
                return false;

            DialogResult dr = ProjectSetupDialog.Show(parent, ics, this, false, 0);

            if (dr == DialogResult.OK)
            {
                appSettings.GeneralSettings.LastSelectedDatabaseEngine = ProjectSetupDialog.lastSelectedItem;
                OpenProject(ProjectManager.CurrentProject.ProjectFullPath);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns when the user cancels; only the first selected file is opened.
        /// </summary>
        public void OpenProject(Form parent)
        {
            string[] ss = GuiUtil.OpenFile(parent, filter, false);

            if (ss == null || ss.Length == 0)
                return;

            OpenProject(ss[0]);
        }

        /// <summary>
        /// Returns false for a null or empty path without touching the recent list.
        /// </summary>
        public bool OpenProject(string projectFile)
        {
         
            if (string.IsNullOrEmpty(projectFile))
                return false;

            Cursor.Current = Cursors.WaitCursor;

            // The file is noted before reading, so it enters the recent list even when ReadProject
            // fails.
            Program.appSettings.ProjectSettings.NoteRecentFiles(projectFile);
            
            bool res = projectManager.ReadProject(projectFile);

            Cursor.Current = Cursors.Default;


            return res;
        }

        /// <summary>
        /// An empty or cancelled selection saves nothing; the new path joins the recent files only
        /// after the save returns.
        /// </summary>
        public void SaveAsProject(Form parent)
        {
            string path = GuiUtil.SaveFile(parent, "dmproj", filter);

            if (path == null || path.Length == 0)
                return;

            Cursor.Current = Cursors.WaitCursor;
            projectManager.SaveProject(path);
            Program.appSettings.ProjectSettings.NoteRecentFiles(path);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Saves to the path the project manager already holds.
        /// </summary>
        public void SaveProject()
        {
            projectManager.SaveProject();
        }

        /// <summary>
        /// Same setup dialog as NewProject, with its flag set to true; the dialog result is
        /// ignored.
        /// </summary>
        public void EditProject(Form parent, IConnectionService ics)
        {
            ProjectSetupDialog.Show(parent, ics, this, true, 0);
        }

        #endregion

        #region Messages

        /// <summary>
        /// All four overloads append the provider details from GetProviderInfo; the overloads
        /// without a Form use mainFrame as the owner.
        /// </summary>
        public void ShowErrorDialog(string msg)
        {
            AdvancedMessageDialog.ShowErrorDialog(mainFrame, msg, null, GetProviderInfo());
        }


        public void ShowErrorDialog(Form parent, string msg, Exception exp)
        {
            AdvancedMessageDialog.ShowErrorDialog(parent, msg,exp, GetProviderInfo());
        }

        public void ShowErrorDialog(string msg, Exception exp)
        {
            AdvancedMessageDialog.ShowErrorDialog(mainFrame, msg, exp, GetProviderInfo());
        }

        public void ShowErrorDialog(Exception exp)
        {
            AdvancedMessageDialog.ShowErrorDialog(mainFrame, exp.Message, exp, GetProviderInfo());
        }

        /// <summary>
        /// Example result: "\nProvider:MySqlMono:" followed by the server info. Without a
        /// connection or provider it returns just "\nProvider:".
        /// </summary>
        private string GetProviderInfo()
        {
            string msg = "\nProvider:";

            if (Program.Connection != null && Program.Connection.Provider != null)
                msg += Program.Connection.Provider.ProviderType.ToString() + ":" + Program.Connection.Provider.ServerInfo;

            return msg;

        }
        public void ShowInfoDialog(string msg)
        {
            MessageBoxEx.Show(mainFrame, msg, Resources.Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

         /// <summary>
         /// Returns DialogResult.Yes or DialogResult.No, since only those two buttons are shown.
         /// </summary>
         public DialogResult ShowQuestionDialog(string msg)
        {
            return MessageBoxEx.Show(mainFrame, msg, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);            
        }

         /// <summary>
         /// Passes an empty reason to the same warning box as the two-argument overload.
         /// </summary>
         public void ShowWarningDialog(string msg)
         {
             WarningMessageBox.Show(mainFrame, msg, string.Empty);
         }

         public void ShowWarningDialog(string msg, string reason)
         {
             WarningMessageBox.Show(mainFrame, msg, reason);
         }

        #endregion

        #region Version

        /// <summary>
        /// A fixed string, not read from the assembly; it is used in the activation dialog and the
        /// trial window.
        /// </summary>
        public string ProductName
        {
            get
            {
                return "Database Manager";
            }
        }

        public bool TrialExpired()
        {
            return LicenseManager.License == LicenseStatus.TrialModeFinished;
        }

        /// <summary>
        /// Shows the expired form modally only when the trial has finished, then returns true in
        /// exactly that case, so a caller can use the result to stop an action.
        /// </summary>
        public bool CheckFreeVersion()
        {
            if (LicenseManager.License == LicenseStatus.TrialModeFinished)
            {
                TrialExpiredForm tef = new TrialExpiredForm(this);
                tef.SetText(trialMsg);
                tef.SetLogo(Resources.dmlogo2);
                tef.ShowDialog(mainFrame);
            }

            return (LicenseManager.License == LicenseStatus.TrialModeFinished);
        }

        /// <summary>
        /// Shows the days left from LicenseManager next to the trial text.
        /// </summary>
        public void ShowTrialWindow(bool showLicRequest)
        {
            TrialForm tw = new TrialForm(this, showLicRequest);
            tw.SetInfo(Resources.dmlogo2, ProductName, trialMsg, LicenseManager.DaysLeft);
            tw.ShowDialog(mainFrame);
        }
        #endregion

        #region Format

        public string FormatDataViewTitle(string name)
        {
            return editorManager.FormatDataViewTitle(name);
        }

        #endregion

        #region UpdateCheck
        /// <summary>
        /// The Version constructor throws if ProductVersion is not a dotted numeric string.
        /// </summary>
        public void UpdateCheck()
        {
            using (UpdateCheckForm ucf = new UpdateCheckForm(new Version(Application.ProductVersion)))
            {
                ucf.ShowDialog(mainFrame);
            }
        }
        #endregion


        #region Dialogs and Reports

        /// <summary>
        /// Maps the stored scheme name to the enum; matching is case-sensitive, and any other name,
        /// or an empty one, falls back to Blue.
        /// </summary>
        public eOffice2010ColorScheme GetColorSchema()
        {
            switch (Program.appSettings.GeneralSettings.AppColorSchema)
            {
                case "Blue":
                    return eOffice2010ColorScheme.Blue;
                case "Black":
                    return eOffice2010ColorScheme.Black;
                case "VistaGlass":
                    return eOffice2010ColorScheme.VistaGlass;
                case "Silver":
                    return eOffice2010ColorScheme.Silver;
            }

            return eOffice2010ColorScheme.Blue;
        }
        /// <summary>
        /// Picks a host info control for the current provider type, fills it and returns it to the
        /// caller, which must place it on screen. The cursor is reset in the finally block even
        /// when PopulateData throws.
        /// </summary>
        public BaseHostInfoControl ShowHostInfo()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                BaseHostInfoControl ifc = null;

                switch (Program.Connection.Provider.ProviderType)
                {
                    case ProviderType.MySqlMono:
                    case ProviderType.MariaDb:
                        ifc = new MySQLServerInfoControl();
                        break;
                   
                    case ProviderType.PostgreNpg:
                        ifc = new PostgreServerInfoForm();
                        break;

                    case ProviderType.SqlitePCL:
                        ifc = new SQLiteHostInfoForm();
                        break;

                    case ProviderType.Odbc:
                        ifc = new OdbcHostInfoForm();
                        break;

                    // These four types get the same generic control as the default branch.
                    case ProviderType.OleDb:
                     case ProviderType.Js:
                     case ProviderType.Excel2007:
                     case ProviderType.Lucene:
                        ifc = new CommonDataSourceInfoControl();
                        break;

                    case ProviderType.FireBird:
                        ifc = new FireBirdServerInfoForm();
                        break;

                    case ProviderType.OracleOdp:
                        ifc = new OracleHostInfoControl();
                        break;

                    case ProviderType.SqlServerSqlClient:
                        ifc = new SqlServerHostInfoForm();
                        break;

                    case ProviderType.MongoDb:
                        ifc = new MongoHostInfoForm();
                        break;
                    case ProviderType.Ingres:
                        ifc = new IngresHostInfoControl();
                        break;

                    case ProviderType.DB2:
                        ifc = new DB2HostInfoForm();
                        break;

                    case ProviderType.Informix:
                        ifc = new InformixHostInfoControl();
                        break;
                    case ProviderType.EffiProz:
                        ifc = new EffiProzHostInfoForm();
                        break;

                    case ProviderType.NuoDb:
                        ifc = new NuoDbHostInfoForm();
                        break;

                    default:
                        ifc = new CommonDataSourceInfoControl();
                        break;              

                }

                // Every branch assigns ifc, so this call always has a control to fill.
                ifc.PopulateData(Program.Connection.Provider, this);

                return ifc;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Always builds a flat table report with an empty title; the addTitle argument does not
        /// change this. Any failure is shown as an error dialog.
        /// </summary>
        public void ShowReport(DataSet ds, bool addTitle)
        {
            try
            {
                if (repManager == null)
                    repManager = new ReportManager(ConfigManager.reportSettingsPath);

                BaseReport report = Cymevio.Database.Reporting.ReportFactory.CreateReport(typeof(FlatTableReport));

                repManager.ViewReport(report, dataSetConverter.ConvertDataSet(Program.Connection.Provider, ds), mainFrame, "");
            }
            catch (Exception exp)
            {
                ShowErrorDialog(exp);
            }
        }

        /// <summary>
        /// The report manager is created even when rd is null. A null rd only shows an information
        /// message.
        /// </summary>
        public void ShowReport(ReportData rd, object hintobj)
        {
            if (repManager == null)
                repManager = new ReportManager(ConfigManager.reportSettingsPath);

            if (rd == null)
            {
                ShowInfoDialog("Could not find any report for this item.");
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            try
            {                
                DataSet ds = rd.GetReportDataSet(Program.Connection.Provider, hintobj);
                ds = dataSetConverter.ConvertDataSet(Program.Connection.Provider, ds);

                // An empty file name selects the built-in flat table report; otherwise the report
                // bytes are loaded by file name. Two ReportFactory classes in different namespaces
                // are used, so both are fully qualified.
                if (rd.ReportFileName == string.Empty)
                {
                    BaseReport report = Cymevio.Database.Reporting.ReportFactory.CreateReport(typeof(FlatTableReport));
                    report.IsKeyValueReport = rd.IsKeyValueReport;
                    repManager.ViewReport(report, ds, mainFrame, rd.ReportName);
                }
                else
                {
                    byte[] buffer = Cymevio.Database.Logic.Report.ReportFactory.GetReport(rd.ReportFileName);
                    repManager.ViewReport(buffer, ds, mainFrame, rd.ReportName);
                }
            }
            catch (Exception exp)
            {
                ShowErrorDialog(exp);
            }

            // Outside the try block, so the cursor is reset after a caught error as well.
            Cursor.Current = Cursors.Default;
        }

        public void Maintenance(WorkbenchManager editorManager, Form parent)
        {
            // Maintenance views exist only for MySQL/MariaDB, SQLite and PostgreSQL. For any other provider
            // nothing happens and the user gets no message.
            if (Program.Connection.Provider.ProviderType == ProviderType.MySqlMono || Program.Connection.Provider.ProviderType == ProviderType.MariaDb)
            {
                // Each branch opens its control as a workbench editor titled Maintenance.
                editorManager.CreateEditor(typeof(MySqlControl), parent, Resources.Toolbox1, "Maintenance", Resources.Maintenance, false, null);
            }
            else
                if (Program.Connection.Provider.ProviderType == ProviderType.SqlitePCL)
                {
                    editorManager.CreateEditor(typeof(SQLiteControl), parent, Resources.Toolbox1, "Maintenance", Resources.Maintenance, false, null);
                }
                else
                    if (Program.Connection.Provider.ProviderType == ProviderType.PostgreNpg)
                    {
                        editorManager.CreateEditor(typeof(PostgreControl), parent, Resources.Toolbox1, "Maintenance", Resources.Maintenance, false, null);
                    }
        }

        #region XmlToXmlDBConverter
        /// <summary>
        /// The converter form needs no provider and is disposed when it closes.
        /// </summary>
        public void XmlToXmlDBConverter()
        {
            using(XmlDBConverterForm dlg = new XmlDBConverterForm())
            {
                dlg.ShowDialog(mainFrame);
            }
        }
        #endregion
        #endregion

     

        #region QueryBuilder Dialog

        /// <summary>
        /// The builder starts from "SELECT "; on OK the built statement opens in a new SQL query
        /// editor. On cancel nothing is opened.
        /// </summary>
        public void ShowQueryBuilder(IFrameworkServiceProvider ifsp)
        {
            Cursor.Current = Cursors.WaitCursor;

            using (QueryBuilderForm qbf = new QueryBuilderForm(ifsp, Program.Connection.Provider, "SELECT "))
            {
                if (qbf.ShowDialog(mainFrame) == DialogResult.OK)
                {
                    editorManager.AddQueryEditor(mainFrame, typeof(SqlQueryControl), "", "SQL", "", qbf.SqlStatement, Resources.sql_script_new16);
                }
            }
            Cursor.Current = Cursors.Default;
        }


        #endregion

        public void ChangeTitle(string title)
        {
        }

        #region ImportData
        /// <summary>
        /// An empty ext skips the file dialog and passes an empty file name to the import dialog.
        /// Otherwise filterIndex picks the filter entry selected at first, and a cancelled dialog
        /// returns without importing.
        /// </summary>
        public void ImportData(Form parent, string ext, int filterIndex)
        {
            string[] fileNames = null;
            string selectedFile = string.Empty;

            if (ext != string.Empty)
            {

                fileNames = GuiUtil.OpenFile(parent,
                          "MS Access (*.accdb;*.accde)|*.accdb;*.accde" +
                          "|MS Access 2003 (*.mdb;*.mde)|*.mdb;*.mde" +
                          "|SQLite (*.db3;*.db;*.sqlite)|*db3;*.sqlite;*.db" +

                          "|EffiProz (*.properties)|*.properties" +
                          "|FoxPro Database (*.dbc)|*.dbc" +
                          "|dBASE File (*.dbf;*.dbase)|*.dbf;*.dbase" +

                          "|CSV File (*.csv)|*.csv" +
                          "|ESRI ShapeFile (*.shp)|*.shp" +
                          "|XML-XSD File (*.xml;*.xsd) |*.xml;*.xsd" +
                          "|MS Excel File (*.xlsx;*.xls;*.xlsb;*.xlsm)|*.xlsx;*.xls;*.xlsb;*.xlsm"+
                          "|All Files(*) |*.*",
                          filterIndex,
                          ext, false);


                if (fileNames.Length == 0)
                    return;
                selectedFile = fileNames[0];
            }

            // This instance is passed twice, once for each service argument the dialog takes.
            using (TableImportDialog dif = new TableImportDialog(Program.Connection.Provider, selectedFile, this,this))
            {
                dif.ShowDialog(parent);
            }
        }
        #endregion

        #region ProgressBarService
        /// <summary>
        /// The progress bar methods below pass straight to progBarMan.
        /// </summary>
        public void Show(IProgressService cancelService, string title, string msg, Control parent)
        {
            progBarMan.Show(cancelService, title, msg, parent);
        }

        public void Start(IProgressService cancelService, string title, string msg, Form parent)
        {
            progBarMan.Start(cancelService, title, msg, parent);
        }

        public void Start(IProgressService cancelService, string title, string msg)
        {
            progBarMan.Start(cancelService, title, msg);
        }

        public void StatusInfo(int step, string msg)
        {
            progBarMan.StatusInfo(step, msg);
        }

        /// <summary>
        /// Close and Stop have the same effect; both call progBarMan.Stop.
        /// </summary>
        public void Close()
        {
            progBarMan.Stop();
        }

        public void Stop()
        {
            progBarMan.Stop();
        }
        #endregion

        /// <summary>
        /// Builds TemplateFolder\qtype\dboName; for example folder C:\DM\Scripts, qtype X and name
        /// t.sql give C:\DM\Scripts\X\t.sql. It needs a constructed instance, because appSettings
        /// is null before one exists. A rooted dboName makes Path.Combine return dboName alone.
        /// </summary>
        public static string GetSnippetPath(QueryType qtype, string dboName)
        {
            return Path.Combine(appSettings.GeneralSettings.TemplateFolder + "\\" + qtype, dboName);
        }

        /// <summary>
        /// Returns AppPath\Code, so it relies on the constructor having trimmed AppPath.
        /// </summary>
        public static string GetCodePath()
        {
            return Path.Combine(ApplicationManager.AppPath, "Code");
        }


        /// <summary>
        /// Same as Activation.
        /// </summary>
        public void ActivateSoftware()
        {
            Activation();
        }

        #region Properties

        /// <summary>
        /// The folder under Documents that the constructor creates.
        /// </summary>
        public string WorkSpace
        {
            get
            {
                return productWorkSpace;
            }
        }

        public bool IsDemoVersion
        {
            get { return false; }
        }

        /// <summary>
        /// Always false, even when LicenseManager.IsEnterpriseLicense, which CanConnectToProvider
        /// checks, is true.
        /// </summary>
        public bool IsEnterpriseLicense
        {
            get { return false; }
        }

        public bool UseMobileView
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// A null control is ignored. AnimaHelper is not set by the constructor, so the caller must
        /// assign it before passing a control.
        /// </summary>
        public void AnimationHide(Control control)
        {
            if (control != null)
                AnimaHelper.AnimationHide(control);
        }

        public void AnimationShow(Control control)
        {

        }


    }
}
