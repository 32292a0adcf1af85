/*
 * Handles the main window's commands. Ribbon and menu clicks open workbench editors through
 * workbenchManager, create, open and save projects through projectManager, and pass export,
 * import, help and licence actions to AppManager. Query editors are chosen by provider type or by
 * file extension, and a MongoDB provider gets its own LINQ and collection controls. ButtonEnabler
 * and EnableButtons match the ribbon to the connection and licence state, using the shared
 * enableStatus and isEnabled flags so that a later per-provider pass can narrow the result. The
 * dock tab handlers track the active and previous workbench items, so closing a tab returns focus
 * to the earlier one, and they dispose the controls of closed tabs.
 */
using DevComponents.DotNetBar;
using Cymevio.Common.Framework;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Gui;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Logic.Win.GridFS;
using Cymevio.Database.Core;
using Cymevio.Database.Query;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Query.Engine.Linq;
using Cymevio.Database.Shared.QueryBuilder;
using Cymevio.Database.Shared.Win;
using Cymevio.Database.Shared.Win.MapReduce;
using Cymevio.Database.Shared.Win.Search;
using Cymevio.Database.Shared.Win.Search.Mongo;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Framework.Data;
using Cymevio.Framework.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Cymevio.Database.Main
{
    /// <summary>
    /// User interface of the database manager.
    /// </summary>
    public partial class MainFrame : RibbonForm, IProjectService, Cymevio.Common.Framework.Services.IProjectStorageService, IConnectionService, IMainService, IDataService, IService, IReportService, IFrameworkServiceProvider, IProgressBarService, IEditorService, IFileSystem
    {
        /// <summary>
        /// Opens a LINQ to EF editor with the given title and content. btnLinqToEF_Click passes two
        /// empty strings for a fresh editor.
        /// </summary>
        private void AddLinqToEFQueryEditor(string title, string content)
        {
            workbenchManager.AddQueryEditor(this, typeof(LinqToEFQueryControl), "LINQtoEF ", "LINQ", title, content, Resources.Lamda_16x162);
        }

        #region IMainService implementation

        /// <summary>
        /// Creates the engine from the factory and hands it to the overload below, so both entry
        /// points end with the same linqEngine and queryEngine pair.
        /// </summary>
        public virtual void InitScriptEngine(ScriptEngineType engineType, ScriptLanguage lang, bool initQueryEngine)
        {
            linqEngine = LinqEngineFactory.CreateEngine(engineType, lang);
            InitScriptEngine(linqEngine, lang, initQueryEngine);
        }

        public virtual void InitScriptEngine(Cymevio.Database.Query.Engine.Linq.IScriptEngine linqEngine, ScriptLanguage lang, bool initQueryEngine)
        {
            this.linqEngine = linqEngine;
            // The new ScriptLanguageManager is built around Provider as it is at this moment,
            // together with the engine just stored.
            queryEngine = new ScriptLanguageManager(Provider, linqEngine, lang);
            // With initQueryEngine false, queryEngine is created but Init is not called, so the
            // caller must initialize it before use.
            if (initQueryEngine)
            {
                queryEngine.Init();
            }
        }

        private void AddLinqToDSQueryEditor(string title, string content)
        {
            // A MongoDB connection gets the MongoDB LINQ control. Any other provider, or no
            // provider at all, falls back to the LINQ to DataSet control.
            if (Program.Connection.Provider != null && (Program.Connection.Provider.ProviderType == ProviderType.MongoDB))
            {
                workbenchManager.AddQueryEditor(this, typeof(LinqToMongoDBControl), "LINQtoMongoDB", "LINQ", title, content, Resources.Lamda_16x162);
            }
            else
            {
                workbenchManager.AddQueryEditor(this, typeof(LinqToDSQueryControl), "LINQtoDS ", "LINQ", title, content, Resources.Lamda_16x162);
            }
        }

        public void AddSqlQueryEditor(string sqlCmd)
        {
            // With no provider this does nothing and shows no message, unlike IsConnected, which
            // tells the user to connect.
            if (Program.Connection.Provider != null)
            {
               workbenchManager.AddQueryEditor(this, typeof(SqlQueryControl), "SQL Query ", "SQL", "", sqlCmd, Resources.sql_script_new16);
            }
        }

        public void AddJsonQueryEditor(string sqlCmd)
        {
            if (Program.Connection.Provider != null)
            {
                workbenchManager.AddQueryEditor(this, typeof(JsonQueryControl), "JSON Query ", "JSON", string.Empty, sqlCmd, Resources.sql_script_new16);
            }
        }

        /// <summary>
        /// Opens a file in the editor that matches its extension, using the full path as the tab
        /// title. A file with any other extension is read, but no editor is opened.
        /// </summary>
        private void AddQueryEditor(string filePath)
        {
            string title = filePath;
            // The whole file is read before the extension is checked, so a missing or unreadable
            // path throws here even when no editor would match.
            string content = File.ReadAllText(filePath);

            if (filePath.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(SqlQueryControl), "SQL Query ", "SQL", title, content, Resources.sql_script_new16);
            }
            else if (filePath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(JsonQueryControl), "JSON Query ", "JSON", title, content, Resources.sql_script_new16);
            }
            else if (filePath.EndsWith(".csLMonscript", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(LinqToMongoDBControl), "LINQtoMongo ", "LINQ", title, content, Resources.Lamda_16x162);
            }
            else if (filePath.EndsWith(".csLEFscript", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(LinqToEFQueryControl), "LINQtoEF ", "LINQ", title, content, Resources.Lamda_16x162);
            }
            else if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(LinqToDSQueryControl), "LINQtoDS ", "LINQ", title, content, Resources.Lamda_16x162);
            }
        }

        /// <summary>
        /// Handles content already held in memory. Only .sql and .json are handled, and any other
        /// ext opens nothing. For example, ".SQL" still matches the first branch because the
        /// comparison ignores case.
        /// </summary>
        private void AddQueryEditor(string title, string content, string ext)
        {
            if (ext.Equals(".sql", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(SqlQueryControl), "SQL Query ", "SQL", title, content, Resources.sql_script_new16);
            }
            else if (ext.Equals(".json", StringComparison.OrdinalIgnoreCase))
            {
                workbenchManager.AddQueryEditor(this, typeof(JsonQueryControl), "JSON Query ", "JSON", title, content, Resources.sql_script_new16);
            }
        }
       
        #endregion

        #region Ribbon newly added

        private void btnUserManager_Click(object sender, EventArgs e)
        {
            // Each ribbon handler in this region opens an editor through CreateEditor with a
            // control type, icon, key and caption. The boolean and the final optional argument
            // differ from one editor to the next.
            workbenchManager.CreateEditor(typeof(UserManagerControl), this, Resources.User, "UserManager", Resources.UserManager, false, null);
        }

        private void btnReports_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(ReportManagerControl), this, Resources.Reports_16x16, "Reports", Resources.Reports, false, null);
        }

        private void btnMapReduce_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(MapReduceControl), this, Resources.MapReduce16, "MapReduce", "Map Reduce", true, null);
        }

        private void btnGridFS_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(GFSManagerControl), this, Resources.GridFS_16, "GridFSManager", "GridFS Manager", false, null);
        }

        private void biQueryBuilder_Click(object sender, EventArgs e)
        {
            // One QueryBuilderControl serves both builders. Only the caption and the final "SQL"
            // or "JSON" argument tell this handler apart from the JSON one below.
            workbenchManager.CreateEditor(typeof(QueryBuilderControl), this, Resources.sql_query, "QueryBuilder", "SQL Builder", false, "SQL");
        }

        private void biJsonQueryBuilder_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(QueryBuilderControl), this, Resources.sql_query, "QueryBuilder", "JSON Builder", false, "JSON");
        }

        private void miConsole_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(ConsoleManagerControl), this, null, "Console", "Console Manager", false, null);
        }

        private void btnMongoQuery_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(MongoQueryControl), this, Resources.FindHS, "Mongo Query", "Mongo Query", true, null);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            // GetUniqueFileName derives a new name from "DataSearch", "Searches" and ".dsearch".
            // That name is both the tab caption and the editor's final argument.
            string title = projectManager.GetUniqueFileName("DataSearch", "Searches", ".dsearch");
            workbenchManager.CreateEditor(typeof(SearchControl), this, Resources.Datasource_Search_16, "SearchEngine", title, true, title);
        }

        private void btnReplace_Click(object sender, EventArgs e)
        {
            // Uses the same naming scheme as the search editor, with "Editor", "Editors" and
            // ".bulkedit".
            string title = projectManager.GetUniqueFileName("Editor", "Editors", ".bulkedit");
            workbenchManager.CreateEditor(typeof(BulkEditControl), this, Resources.Edit, "BulkEdit", title, true, title);
        }

        private void miFullTextSearch_Click(object sender, EventArgs e)
        {
            workbenchManager.CreateEditor(typeof(FullTextSearchControl), this, Resources.FindHS, "FullTextSearchEngine", "Full-Text Search", true, null);
        }

        private void biDatabases_Click(object sender, EventArgs e)
        {
            PopulateDatabases();
        }

        public void PopulateDatabases()
        {
            // The cast assumes CreateEditor returns the DatabaseManagerControl it was asked for.
            // Provider is dereferenced without a check, so this needs a connected provider.
            DatabaseManagerControl ctrl = (DatabaseManagerControl)workbenchManager.CreateEditor(typeof(DatabaseManagerControl), this, Resources.db16, "DatabaseManager", "Database Manager", false, null);
            ctrl.AddItems(Program.Connection.Provider.Databases);
        }

        private void btnRelations_Click(object sender, EventArgs e)
        {
            string title = projectManager.GetUniqueFileName("Relations", "Diagrams", ".erd");
            // EntityDesigner receives the current provider and AppManager after creation. Like
            // PopulateDatabases, it needs a connected provider.
            EntityDesigner w = (EntityDesigner)workbenchManager.CreateEditor(typeof(EntityDesigner), this, Resources.RelationshipsHS, "Entities", title, false, title);
            w.AddItems(Program.Connection.Provider, AppManager);
        }

        private void btnHomePage_Click(object sender, EventArgs e)
        {
            // Any exception raised while starting the browser process is shown in an error dialog
            // and does not leave the click handler.
            try
            {
                System.Diagnostics.Process.Start("http://www.dbtools-vendor.example");
            }
            catch (Exception ex)
            {
                AppManager.ShowErrorDialog(ex);
            }
        }

        private void ShowOptionsDialog()
        {
            // The using block disposes the modal dialog once ShowDialog returns.
            using (OptionsDialog opDialog = new OptionsDialog())
            {
                opDialog.ShowDialog(this);
            }
        }

        private void miAbout_Click(object sender, EventArgs e)
        {
            ShowAboutDialog();
        }

        private void ShowAboutDialog()
        {
            AppManager.ShowAboutDialog(this);
        }

        #endregion

        #region Project Manager 

        public bool NewProject()
        {
            // The project status check runs before the setup dialog, so a Cancel there aborts with
            // false before anything else happens.
            if (projectManager.CheckProjectStatus() == DialogResult.Cancel)
            {
                return false;
            }
            DialogResult result = ProjectSetupDialog.Show(this, this, AppManager, false, settings.LastSelectedDatabaseEngine);
            if (result == DialogResult.OK)
            {
                // The engine chosen in the dialog is remembered for the next setup. The project
                // the dialog made current is then loaded through OpenProject, which runs the
                // status check again.
                settings.LastSelectedDatabaseEngine = ProjectSetupDialog.lastSelectedItem;
                OpenProject(ProjectManager.CurrentProject.ProjectFullPath);
                return true;
            }
            return false;
        }

        public void OpenProject()
        {
            // Only the first selected path is used. A null or empty result is ignored.
            string[] pathFiles = GuiUtil.OpenFile(this, filter, false);
            if (pathFiles != null && pathFiles.Length > 0)
            {
                OpenProject(pathFiles[0]);
            }
        }

        public bool OpenProject(string projectFile)
        {
            try
            {
                // A null or empty path creates the default project and switches to it, so later
                // checks never see an empty path from this branch.
                if (string.IsNullOrEmpty(projectFile))
                {
                    projectManager.CreateNewProject(ProjectManager.DefaultProjectFile);
                    projectFilePath = ProjectManager.DefaultProjectFile;
                    projectFile = ProjectManager.DefaultProjectFile;
                }
                // A missing file shows an error and opens the project selector with the previous
                // projectFilePath. The selector does not change projectFile, so the next check
                // returns false while that file is still absent.
                if (!File.Exists(projectFile))
                {
                    AppManager.ShowErrorDialog("Could not find the project file:" + projectFile);
                    AppManager.OpenProjectSelector(this, projectFilePath);
                }
                if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
                {
                    return false;
                }
                if (projectManager.CheckProjectStatus() == DialogResult.Cancel)
                {
                    return false;
                }
                // The wait cursor and the loading label stay in place during ReadProject. The
                // label changes to the path only on success and otherwise keeps the loading text.
                Cursor.Current = Cursors.WaitCursor;
                lbProject.Text = "Loading project...";
                bool success = projectManager.ReadProject(projectFile);
                if (success)
                {
                    lbProject.Text = projectFile;
                }
                Cursor.Current = Cursors.Default;
                return success;
            }
            catch (Exception ex)
            {
                // Any exception is shown as its full text, and the open is reported as failed.
                MessageBox.Show(ex.ToString());
                return false;
            }
        }

        public void SaveAsProject()
        {
            string pathFile = GuiUtil.SaveFile(this, "dmproj", filterSave);
            if (pathFile != null && pathFile.Length > 0)
            {
                Cursor.Current = Cursors.WaitCursor;
                // The status label switches to the new path, and the project control is notified
                // only after SaveProject returns.
                projectManager.SaveProject(pathFile);
                lbProject.Text = pathFile;
                Cursor.Current = Cursors.Default;
                // Only a path chosen in the dialog saves the project.
                projectControl.ProjectSaved();
            }
        }

        public void SaveProject()
        {
            // Saves to the current project, then tells the project control that the save has
            // happened.
            projectManager.SaveProject();
            projectControl.ProjectSaved();
        }

        public void EditProject()
        {
            EditProject(this);
        }

        public void EditProject(Form parent)
        {
            // Passes true where NewProject passes false. The selected engine is stored whatever
            // the dialog result, while NewProject stores it only on OK.
            ProjectSetupDialog.Show(parent, this, AppManager, true, settings.LastSelectedDatabaseEngine);
            settings.LastSelectedDatabaseEngine = ProjectSetupDialog.lastSelectedItem;
        }

        #endregion

        #region Storage manager


        public List<DbObject> GetItemsFromProject(DbObjectCategory category, bool refresh)
        {
            return projectManager.GetFiles(category, refresh);
        }

        public void StoreFileToProject(string dir, string fileName, Stream stream)
        {
            // Storage errors are not caught here and reach the caller, unlike LoadFileFromProject.
            projectManager.StoreFile(dir,fileName, stream);
        }

        public Stream LoadFileFromProject(string dir, string fileName)
        {
            try
            {
                // A load failure is shown in an error dialog and yields null, so callers must
                // handle a null stream.
                return projectManager.LoadFile(dir, fileName);
            }
            catch (Exception ex)
            {
                AppManager.ShowErrorDialog(ex);
            }
            return null;
        }

        #endregion

        #region Event handler

        private void btnNewProject_Click(object sender, EventArgs e)
        {
            NewProject();
        }

        private void btnFile_Click(object sender, EventArgs e)
        {

        }

        private void btnSqlQuery_Click(object sender, EventArgs e)
        {
            // Empty content opens a blank SQL editor. The same applies to the JSON and LINQ
            // handlers below.
            AddSqlQueryEditor(string.Empty);
        }

        private void btnJsonQuery_Click(object sender, EventArgs e)
        {
            AddJsonQueryEditor(string.Empty);
        }

        private void btnLinqToEF_Click(object sender, EventArgs e)
        {
            AddLinqToEFQueryEditor(string.Empty, string.Empty);
        }

        private void btnLinqQuery_Click(object sender, EventArgs e)
        {
            AddLinqToDSQueryEditor(string.Empty, string.Empty);
        }

        private void btnOpenProject_Click(object sender, EventArgs e)
        {
            OpenProject();
        }

        private void btnEditProject_Click(object sender, EventArgs e)
        {
            EditProject();
        }

        private void btnSaveProject_Click(object sender, EventArgs e)
        {
            SaveProject();
        }

        private void btnSaveAsProject_Click(object sender, EventArgs e)
        {
            SaveAsProject();
        }

        private void miSQLScriptExport_Click(object sender, EventArgs e)
        {
            AppManager.SqlExport(this);
        }

        private void miImport_Click(object sender, EventArgs e)
        {
            AppManager.CsvImport(this);
        }

        private void miOptions_Click(object sender, EventArgs e)
        {
            ShowOptionsDialog();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            // If Exit throws, it is called once more, and an exception from that second call
            // propagates.
            try
            {
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception)
            {
                System.Windows.Forms.Application.Exit();
            }
        }

        private void miOpenSqlFile_Click(object sender, EventArgs e)
        {
            // The filter offers SQL files and all files. The first chosen file is opened through
            // OpenSQLFile under a wait cursor.
            string[] fs = GuiUtil.OpenFile(this, "SQL File (*.sql)|*.sql|All files (*.*)|*.*", false);
            if (fs.Length > 0)
            {
                Cursor.Current = Cursors.WaitCursor;
                OpenSQLFile(fs[0]);
                Cursor.Current = Cursors.Default;
            }
        }

        private void biHelp_Click(object sender, EventArgs e)
        {
            AppManager.HelpContent();
        }

        private void biActivation_Click(object sender, EventArgs e)
        {
           AppManager.Activation();
        }

        private void biCheck_Click(object sender, EventArgs e)
        {
            AppManager.UpdateCheck();
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as exit: a failed Restart is tried once more, and a second failure
                // propagates.
                System.Windows.Forms.Application.Restart();
            }
            catch (Exception)
            {
                System.Windows.Forms.Application.Restart();
            }
        }

        private void miReportBug_Click(object sender, EventArgs e)
        {
            using (SupportDialog opDialog = new SupportDialog())
            {
                opDialog.ShowDialog(this);
            }
        }

        private void miFeedback_Click(object sender, EventArgs e)
        {
            Feedback();
        }

        private void miMaintenance_Click(object sender, EventArgs e)
        {
            AppManager.Maintenance(workbenchManager, this);
        }

        private void miTableManager_Click(object sender, EventArgs e)
        {
            // A MongoDB provider lists its collections under the Collections category. Every other
            // case, including no provider, lists tables.
            if (Program.Connection.Provider != null && Program.Connection.Provider.ProviderType == ProviderType.MongoDB)
                PopulateDbObjects(new DbObjectCategory("Collections", DbObjectType.Collection, Resources.Collection), null, false);
            else
                PopulateDbObjects(new DbObjectCategory("Tables", DbObjectType.Table, Resources.table16), null, false);
        }

        private void miViewManager_Click(object sender, EventArgs e)
        {
            PopulateDbObjects(new DbObjectCategory("Views", DbObjectType.View, Resources.view16), null, false);
        }

        private void miProcManager_Click(object sender, EventArgs e)
        {
            PopulateDbObjects(new DbObjectCategory("Procedures", DbObjectType.Procedure, Resources.procedure16), null, false);
        }

        private void miBulkImport_Click(object sender, EventArgs e)
        {
            AppManager.BulkImport(this);
        }

        #endregion

        #region Recent Files

        public void InitRecentFiles()
        {
            // Reads the list from the end, so the last entry is numbered 1. For example, files A,
            // B, C appear as "1 C", "2 B", "3 A".
            List<ProjectFile> files = Program.appSettings.ProjectSettings.RecentFiles;
            int projectIndex = 1;
            for (int j = files.Count; j > 0; j--)
            {
                ProjectFile projFile = files[j - 1];
                BaseItem projBI = new ButtonItem(projFile.FilePath);
                projBI.Text = projectIndex + " " + projFile.FilePath;
                // The ProjectFile is kept in Tag so that the shared click handler knows which path
                // to open.
                projBI.Tag = projFile;
                projBI.Click += new EventHandler(miOpenProject_Click);
                galleryContainerFiles.SubItems.Add(projBI);
                projectIndex++;
            }
        }

        private void miOpenProject_Click(object sender, EventArgs e)
        {
            // Both casts use as, so the handler relies on sender being one of the gallery items
            // built in InitRecentFiles.
            BaseItem button = sender as BaseItem;
            ProjectFile p = button.Tag as ProjectFile;
            OpenProject(p.FilePath);
        }

        #endregion

        private void miDataExport_Click(object sender, EventArgs e)
        {
            AppManager.DataExport(this);
        }

        /// <summary>
        /// Unlike ValidateConnection, this also tells the user to connect when there is no
        /// provider.
        /// </summary>
        private bool IsConnected()
        {
            if (Program.Connection.Provider == null)
            {
                AppManager.ShowErrorDialog("Please connect to a database engine.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validae the connection
        /// </summary>
        private bool ValidateConnection()
        {
            if (Program.Connection.Provider == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Enable/Disable to required buttons
        /// </summary>
        public void ButtonEnabler()
        {
            // enableStatus remembers the last state passed to EnableButtons, so the bulk update
            // runs only when the provider appears or disappears, not on every call.
            if (Program.Connection == null || Program.Connection.Provider == null)
            {
                if (enableStatus)
                {
                    EnableButtons(false);
                    enableStatus = false;
                }
            }
            else if (!enableStatus)
            {
                EnableButtons(true);
                enableStatus = true;
            }

            // The provider checks below read Program.Connection, so a null connection stops here
            // once the buttons have been disabled.
            if (Program.Connection == null)
            {
                return;
            }

            // Each line combines the licence flag isEnabled with a provider capability, overriding
            // what EnableButtons set. For example, with a non-enterprise licence and TrialVersion
            // false, isEnabled is false, so the user manager stays off even if the provider
            // supports users.
            biUserManager.Enabled = isEnabled && Program.Connection.Provider != null && Program.Connection.Provider.SupportUser;
            miMaintenance.Enabled = isEnabled && Program.Connection.Provider != null && Program.Connection.Provider.SupportMaintenance;
            btnProcedures.Enabled = isEnabled && Program.Connection.Provider != null && Program.Connection.Provider.SupportProcedure;
            btnViews.Enabled = isEnabled && Program.Connection.Provider != null && Program.Connection.Provider.SupportView;
            // LINQ to EF ignores isEnabled and depends only on the provider's SupportsLINQToEF
            // flag.
            btnLinqToEF.Enabled = Program.Connection.Provider != null && Program.Connection.Provider.SupportsLINQToEF;
            btnBackupManager.Enabled = isEnabled && Program.Connection.Provider != null && Program.Connection.Provider.SupportsBackup;
            // Lays out the home panel again after the enabled states change.
            ribbonPanelHome.PerformLayout();
        }

        private void EnableButtons(bool enableItems)
        {
            // The log shows isEnabled as it was before the reassignment below.
            log.Debug("IsEnabled:" + isEnabled + " IsEnterpriseLicense:" + LicenseManager.IsEnterpriseLicense + " IsLicensed:" + LicenseManager.IsLicensed);
            // There are two levels. enableTSButtons follows the connection alone, while isEnabled
            // also needs an enterprise licence or TrialVersion. For example, a connection with
            // neither gives enableTSButtons true and isEnabled false, so the SQL editor is on but
            // SQL export is off.
            bool enableTSButtons = enableItems;
            isEnabled = enableItems;

            if (enableItems)
            {
                enableTSButtons = true;
                if (!LicenseManager.IsEnterpriseLicense)
                {
                    isEnabled = LicenseManager.TrialVersion;
                }
            }

            //SQL buttons
            btnSQLEditor.Enabled = enableTSButtons;
            miSQLExport.Enabled = isEnabled;

            //Shell buttons
            btnShell.Enabled = enableTSButtons;
            //LINQ buttons
            btnLinqToDS.Enabled = enableTSButtons;

            //Project buttons
            miPackageExport.Enabled = isEnabled;
            miPackageImport.Enabled = isEnabled;

            //DB object buttons
            btnDatabases.Enabled = enableTSButtons;
            btnTables.Enabled = enableTSButtons;
            // Views, procedures, backup, maintenance and the user manager are set here from
            // isEnabled alone. ButtonEnabler narrows them by provider support afterwards, so it
            // has to run after this.
            btnViews.Enabled = isEnabled;
            btnProcedures.Enabled = isEnabled;
            btnReports.Enabled = isEnabled;
            btnEntities.Enabled = isEnabled;
            btnBackupManager.Enabled = isEnabled;
            miMaintenance.Enabled = isEnabled;
            biHostInfo.Enabled = isEnabled;

            //IIMPORT buttons
            miBulkImport.Enabled = isEnabled;
            btnXmlImport.Enabled = isEnabled;
            btnCsvImport.Enabled = isEnabled;
            btnExcelImport.Enabled = isEnabled;
            btnDataImportFromConn.Enabled = isEnabled;

            //Search Buttons
            btnAdvSearch.Enabled = isEnabled;
            btnFindReplace.Enabled = isEnabled;
            btnFullTextSearch.Enabled = isEnabled;

            //JSON buttons
            btnJSONEditor.Enabled = enableTSButtons;
            btnJSONBuilder.Enabled = enableTSButtons;
            btnGridFS.Enabled = isEnabled;
            btnMongoQuery.Enabled = isEnabled;
            btnMapReduce.Enabled = isEnabled;
            btnMapReduce.Enabled = isEnabled;

            //Data buttons
            miDataExport.Enabled = isEnabled;

            //Query builder
            btnQueryBuilder.Enabled = enableTSButtons;
            btnLinqToDS.Enabled = enableTSButtons;

            //Code factory
            miCodeFactory.Enabled = isEnabled;
            biUserManager.Enabled = isEnabled;

            btnLinqToDS.Enabled = enableTSButtons;
            // LINQ to EF follows the connection here. ButtonEnabler then sets it again from
            // SupportsLINQToEF.
            btnLinqToEF.Enabled = enableTSButtons;

            btnMonitor.Enabled = isEnabled;

            // Without a connection or provider the Mongo tab and the Tables/LINQ captions keep
            // whatever values they had last.
            if (Program.Connection == null || Program.Connection.Provider == null)
            {
                return;
            }

            // MongoDB shows its own ribbon tab and relabels the Tables and LINQ buttons for
            // collections. Other providers hide the tab and restore the relational captions.
            if (Program.Connection.Provider.ProviderType == ProviderType.MongoDB)
            {
                ribbonTabItemMongoDB.Visible = true;
                btnTables.Image = Resources.Collection_24;
                btnTables.Text = "Collections";
                btnTables.Tooltip = "Collections";
                btnLinqToDS.Text = "LINQ";
                btnLinqToDS.Tooltip = " LINQ to MongoDB";
            }
            else
            {
                ribbonTabItemMongoDB.Visible = false;
                btnTables.Image = Resources.table_24_h;
                btnTables.Text = "Tables";
                btnTables.Tooltip = "Tables";
                btnLinqToDS.Text = "LINQtoDS";
                btnLinqToDS.Tooltip = " LINQ to Dataset";
            }
        }

        #region Docking container events

        private void workBench_DockTabClosed(object sender, DockTabClosingEventArgs e)
        {
            // Only a close that goes ahead disposes the hosted control and the dock item, and the
            // Control reference is cleared before the item is disposed.
            if (!e.Cancel)
            {
                if (e.DockContainerItem.Control != null)
                {
                    if (e.DockContainerItem.Control != null)
                    {
                        e.DockContainerItem.Control.Dispose();
                    }
                    e.DockContainerItem.Control = null;
                }
                e.DockContainerItem.Dispose();
            }
        }

        private void workBench_DockTabClosing(object sender, DockTabClosingEventArgs e)
        {
            // workbenchManager handles the event first and may cancel it. Focus moves back to the
            // previous item only if the close goes ahead and that item is not disposed.
            workbenchManager.workBench_DockTabClosing(sender, e);

            if (!e.Cancel)
            {
                if (lastWorkbenchItem != null && !lastWorkbenchItem.IsDisposed)
                {
                    workBench.SelectedDockContainerItem = lastWorkbenchItem;
                }
            }
        }

        private void workBench_DockTabChange(object sender, DockTabChangeEventArgs e)
        {
            DockContainerItem dcheader = (DockContainerItem)e.NewTab;
            // The new tab's control gets focus only when it is a BaseWorkControl.
            BaseWorkControl bwc = dcheader.Control as BaseWorkControl;
            if ((bwc) != null)
            {
                bwc.SetFocus();
            }
            
            // lastWorkbenchItem takes the previous activeItem so that a close can return to it. On
            // the first change it is set to the new tab itself. For example, switching to A, then
            // B, then C leaves activeItem as C and lastWorkbenchItem as B.
            if (lastWorkbenchItem == null)
            {
                lastWorkbenchItem = dcheader;
            }
            else
            {
                lastWorkbenchItem = activeItem;
            }
            activeItem = dcheader;
        }
        #endregion

        /// <summary>
        ///     Sets the gui style
        /// </summary>
        private void GetGuiStyle()
        {
            // Only three style names are mapped, and any other value leaves AppGuiStyle and
            // TabStripStyle unchanged. "OfficeXP" maps to the Office2000 bar style.
            switch (Program.appSettings.GeneralSettings.StandartAppStyle)
            {
                case "OfficeXP":
                    {
                        AppGuiStyle = eDotNetBarStyle.Office2000;
                        TabStripStyle = eTabStripStyle.RoundHeader;
                        break;
                    }
                case "Office2003":
                    {
                        AppGuiStyle = eDotNetBarStyle.Office2003;
                        TabStripStyle = eTabStripStyle.OneNote;
                        break;
                    }
                case "VS2005":
                    {
                        AppGuiStyle = eDotNetBarStyle.VS2005;
                        TabStripStyle = eTabStripStyle.VS2005Document;
                        break;
                    }
            }

        }

        #region Set status

        private void SetStatusInfo(ConnectionData cd)
        {
            // conData keeps the connection whose details are shown in the status bar.
            conData = cd;
            // Needs a provider. Its CurrentDatabaseName goes into the database label and into the
            // window title, built as connection/database - product name.
            lbDatabase.Text = Resources.Db + Program.Connection.Provider.CurrentDatabaseName;
            lbConnection.Text = Resources.Connected + cd.ConnectionName;
            this.Text = cd.ConnectionName + "/" + Program.Connection.Provider.CurrentDatabaseName + " - " + System.Windows.Forms.Application.ProductName;
        }

        private void ClearStatusInfo()
        {
            // The labels fall back to their resource prefixes alone, and the title to the product
            // name.
            lbDatabase.Text = Resources.Db;
            lbConnection.Text = Resources.Connected;
            this.Text = System.Windows.Forms.Application.ProductName;
        }

        #endregion

    }
}
