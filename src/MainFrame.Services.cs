/*
 * Acts as the main window and as the service object that controls, editors and managers receive,
 * providing connections, data viewing, reports, property dialogs, settings lookup and file
 * opening. The constructor and InitApplication wire the application, project and workbench
 * managers to each other and dock the server and project controls. Connecting runs in two phases:
 * DoConnect drops any current connection, creates a provider, stores it in the shared
 * Program.Connection and asks AppManager to connect, and AppManager_OnConnect then reports
 * progress and, on success, fills the server tree and editors. Disconnect undoes that shared
 * state, and the closing handler saves window settings and the list of open files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Cymevio.Common;
using Cymevio.Common.Framework;
using Cymevio.Common.Framework.Connection;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Framework.Services;
using Cymevio.Database.Logic.Report;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Logic.Win.Host;
using Cymevio.Database.Logic.Win.Table;
using Cymevio.Database.Logic.Win.Trigger;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Framework.Data;
using Cymevio.Framework.Query;
using Cymevio.Framework.Services;
using DevComponents.DotNetBar;
using ServiceInterface=Cymevio.Database.Main.Service;
using PropertyForm=Cymevio.Database.Logic.Win.PropertyForm;
using ProjectManager=Cymevio.Database.Main.Logic.ProjectManager;
using Cymevio.Database.Main.Data.Settings;
using System.Xml.Serialization;
using Cymevio.Database.Logic.Property;
using Cymevio.Database.Logic.Win.Index;
using Cymevio.Common.IO;
using Cymevio.Common.Gui;
using Cymevio.Database.Main.Data;
using Cymevio.Database.Provider.Mongo.Data;

namespace Cymevio.Database.Main
{
  public partial class MainFrame : RibbonForm,
    ServiceInterface.IProjectService,
      IProjectStorageService,
    IConnectionService,       
    ServiceInterface.IMainService,
    ServiceInterface.IDataService,
    ServiceInterface.IService,
    Cymevio.Framework.Services.IReportService,
    Cymevio.Framework.Services.IFrameworkServiceProvider,
    IProgressBarService ,
    Cymevio.Database.Query.IEditorService ,
    IFileSystem 
  {

    /// <summary>
    /// Created when the field is initialised so that InitApplication can wire AppManager, the form
    /// and the dock bar into it before any editor is opened.
    /// </summary>
    private WorkbenchManager workbenchManager = new WorkbenchManager();
    private ConnectionManager conManager = new ConnectionManager();
    private bool enableStatus = true;
    ProgressBarManager pbm = new ProgressBarManager();
    DevComponents.DotNetBar.eStyle m_BaseStyle = DevComponents.DotNetBar.eStyle.Office2010Silver;
    /// <summary>
    /// Settings are read first because InitApplication takes the window size, style and dock side
    /// from them, and layout is suspended so the controls are laid out once at the end.
    /// </summary>
    public MainFrame()
    {
      settings = Program.appSettings.GeneralSettings;
      SuspendLayout();

      InitializeComponent();
      Text = Application.ProductName;
      InitApplication();

      AnimaHelper = new AnimationHelper(this.animator1);
      workbenchManager.AnimaHelper = AnimaHelper;
      // AppManager only exists after InitApplication, so the shared animation helper can only be
      // handed to it here.
      AppManager.AnimaHelper = AnimaHelper;
      ResumeLayout(false);
    }

    /// <summary>
    /// The order matters: AppManager must exist before ProjectManager, which receives it, and the
    /// workbench needs both plus this form before the controls that use it are built.
    /// </summary>
    void InitApplication()
    {
      DevComponents.DotNetBar.StyleManager.ChangeStyle(settings.AppStyle,settings.AppColor);

      Program.SetStatusInfo("Loading Application Manager...");
      // The projectManager field is assigned only on the next line, so the new manager is passed
      // to AppManager again right after it is created.
      AppManager = new ApplicationManager(this, projectManager, workbenchManager, Program.appSettings);
      projectManager = new ProjectManager(this, AppManager);      
      AppManager.projectManager = projectManager;
      workbenchManager.AppManager = AppManager;         
      workbenchManager.ifsp = this;     
      workbenchManager.MainForm = this;
      workbenchManager.iapp = AppManager;

      Program.SetStatusInfo("Loading Controls...");
      serverControl = new ServerControl();      
      // The form is passed in two of the service slots, so the server tree calls back into this
      // class.
      serverControl.InitEditor(null,this,this,null);
      projectControl = new ProjectControl(this, this);      

      serverControl.Dock = DockStyle.Fill;
      dockContainerItem1.Control = serverControl;
      projectControl.Dock = DockStyle.Fill;
      dockContainerItem6.Control = projectControl;
      workbenchManager.mainBar = workBench;


      Height = settings.AppHeight;
      Width = settings.AppWidth;     
      // The explorer is never narrower than 300: a stored 250 gives 300, and 420 stays 420.
      dockSiteRight.Width = settings.ExplorerWidth > 300 ? settings.ExplorerWidth : 300;
      // Only the exact text "Right" docks the explorer right; any other stored value docks it
      // left.
      if (settings.DockStyle.Equals("Right"))
      {
        dockSiteRight.Dock = DockStyle.Right;
      }
      else {
        dockSiteRight.Dock = DockStyle.Left;
      }     

      InitRecentFiles(); 
    }   
    
    /// <summary>
    /// Picks a load path by object kind: collections in table or JSON view load page 1 and use the
    /// provider's edit and paging flags; views load without paging and are read-only; everything
    /// else loads page 1 with the generated command. The wait cursor is reset in the finally block,
    /// and load errors go to the error dialog.
    /// </summary>
    public void SelectData(string name, DataViewType gridView, DbObject dbData)
    {
      Cursor.Current = Cursors.WaitCursor;
      string sqlcmd = Program.Connection.Provider.GetSelectCmd(name, dbData);
      // The configured paging count is used as the page size for the first page.
      int limit = Program.appSettings.GeneralSettings.SqlPagingCount;
      try
      {
        DatabaseProvider prov = Program.Connection.Provider;
        bool conEdit = prov.SupportDataEdit;
        if (dbData is CollectionData)
        {
          if (gridView == DataViewType.TableViewer || gridView == DataViewType.JsonViewer)
          {
            DataSelectResult dtResult = prov.LoadData(name, 1, limit);
            workbenchManager.AddDataViewEditor(dtResult, sqlcmd, 1, false, name, conEdit, limit, prov.SupportPaging, gridView, dbData, prov.CurrentDatabase[DbObjectType.Collection].ToList());
            return;
          }          
        }
        if (dbData is DbView)
        {
          DataSelectResult dtResult = prov.LoadData(name, sqlcmd);
          workbenchManager.AddDataViewEditor(dtResult, sqlcmd, 1, false, name, false, limit, false, gridView, dbData, prov.CurrentDatabase[DbObjectType.View].ToList());
          return;
        }

       
        
        // The sibling objects of the same kind are handed to the editor along with the data.
        List<DbObject> lstDbObjects = new List<DbObject>();
        if (dbData is CollectionData)
          lstDbObjects = prov.CurrentDatabase[DbObjectType.Collection].ToList();
        else
          lstDbObjects = prov.CurrentDatabase[DbObjectType.Table].ToList();

        DataSelectResult dtResult2 = prov.LoadData(name, sqlcmd, 1, limit);
        workbenchManager.AddDataViewEditor(
         dtResult2,
         sqlcmd,
         1,
         false,
         name,
         conEdit,
         limit,
         prov.SupportPaging,
         gridView,
         dbData,
         lstDbObjects
       );
      }
      catch (Exception ex)
      {
        AppManager.ShowErrorDialog(ex);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }
    
    /// <summary>
    /// A report needs a DataSet, so a table that has none is placed in a new one named after the
    /// title; adding it sets dt.DataSet, which is then passed on with titles enabled.
    /// </summary>
    public void ShowReport(DataTable dt,string title) {
      if (dt.DataSet == null)
      {
        DataSet ds = new DataSet(title);
        ds.Tables.Add(dt);
      }     
      AppManager.ShowReport(dt.DataSet,true);
    }
    public void ShowReport(DataSet data,bool addTitle)
    {
      AppManager.ShowReport(data, addTitle);
    }

    public void ShowReport(object obj,object hintobj) {
      // The "as" cast turns anything that is not ReportData into null before it reaches
      // AppManager.
      AppManager.ShowReport(obj as ReportData,hintobj);
    }
    public DatabaseProvider Provider{
      get {
        return Program.Connection.Provider;
      }
    }

    /// <summary>
    /// Message and application services both resolve to AppManager and storage to configManager;
    /// any other type is cast from this form, so an interface the form does not implement comes
    /// back null.
    /// </summary>
    public T GetService<T>() where T : class
    {
      if (typeof(T) == typeof(IMessageService))
      {
        return this.AppManager as T;
      }
      else if (typeof(T) == typeof(IApplicationService))
      {
        return this.AppManager as T;
      }
      else if (typeof(T) == typeof(IStorageService))
      {
        return this.configManager as T;
      }
      else 
      { 
        return this as T;
      }
    }

    /// <summary>
    /// Since T is a class, an unrecognised settings type returns null.
    /// </summary>
    public T GetSettings<T>() where T : class
    {
      if (typeof(T) == typeof(GeneralSettings))
      {
        return settings as T;
      }
      else if (typeof(T) == typeof(VisualizerSettings))
      {
        return ApplicationManager.appSettings.VisSettings as T;
      }
      else if(typeof(T) == typeof(SqlExportSettings))
      {
        return ApplicationManager.appSettings.SqlExportSettings as T;
      }
      else if (typeof(T) == typeof(IFrameworkServiceProvider))
      {
        return this as T;
      }
      return default(T);
    }
    /// <summary>
    /// Always returns a new empty dictionary.
    /// </summary>
    public Dictionary<string, string> GetSettings() {
      return new Dictionary<string, string>();
    }

    /// <summary>
    /// Shows the object in a modal property dialog that is disposed when it closes.
    /// </summary>
    public void ShowProperties(object obj)
    {
      Cursor.Current = Cursors.WaitCursor;
      using (PropertyForm pf = new PropertyForm())  {
        pf.SetObject(obj);
        pf.ShowDialog(this);
      }
      Cursor.Current = Cursors.Default; 
    }
    /// <summary>
    /// A null or empty name returns with no dialog.
    /// </summary>
    public void ShowProperties(string proType, object obj, string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return;
      }
      Cursor.Current = Cursors.WaitCursor;
      // The property manager is created on first use and reused after that.
      if (pm == null)
      {
        pm = new ObjectPropertyManager();
      }
      BasePropertyContainer pc = pm.GetPropertyContainer(Program.Connection.Provider, proType, obj, name);
      // When no specialised container exists for this object, the plain object is shown instead.
      if (pc == null)
      {
        this.ShowProperties(obj);
        return;
      }
      using (PropertyForm pf = new PropertyForm())
      {
        pf.SetObject(pc);
        pf.ShowDialog(this);
      }
      Cursor.Current = Cursors.Default; 
    }
    

      #region IProjectService
    public string ProjectFilePath
    {
      get { return projectFilePath; }
      set { projectFilePath = value; }
    }

    public ProjectData ProjectCurrent
    {
      get
      {
        return ProjectManager.CurrentProject;
      }
      set
      {
        ProjectManager.CurrentProject = value;
      }
    }


    #endregion

    #region IConnectionService

    /// <summary>
    /// A null result means the dialog produced no connection, so the project is marked changed only
    /// when one was added.
    /// </summary>
    public void AddConnection(Control parent)
    {
      ConnectionData cd = conManager.AddConnection(parent, ApplicationManager.Providers);
      if (cd == null)
      {
        return;
      }
      projectControl.AddConnection(cd);
      ProjectCurrent.IsChanged = true;
    }

    public void EditConnection(Control parent, ConnectionData condata)
    {
      // A false result means nothing was edited, so the tree and the project's changed flag stay
      // as they are.
      if (!conManager.EditConnection(parent, condata, ApplicationManager.Providers))
      {
        return;
      }
      projectControl.ConnectionEdited(condata);
      ProjectCurrent.IsChanged = true;
    }

    public void RemoveConnection(ConnectionData condata) {
      projectControl.RemoveConnection(condata);
      ProjectCurrent.IsChanged = true;
    }

    #endregion

    #region IServerService implementation

    // Database management features
    public bool AddDbObject(DbObject dbobj) {
      // Only the server tree is updated, and the result is always true.
      serverControl.AddDbObjectData(dbobj);
      return true;
    }

    /// <summary>
    /// Project files are removed by category and file name; other objects get a DROP built from the
    /// enum name and object name, e.g. a Table named Orders gives "DROP Table Orders". Exceptions
    /// from that command are discarded, so the tree node is removed and true is returned either
    /// way.
    /// </summary>
    public bool DropDbObject(DbObject dbobj)
    {
      if (dbobj.DbObjectType == DbObjectType.File)
      {
        projectManager.DropFile(dbobj.ParentCategory.Name, dbobj.Name);
      }
      else
      {
        try
        {
          Program.Connection.Provider.ExecuteCommand("DROP " + dbobj.DbObjectType + " " + dbobj.Name);
        }
        catch (Exception) {            
        }

      }
      serverControl.DropDbObject(dbobj);
      return true;
    }

    public BaseWorkControl AddWorkbenchControl(Type editorType,DatabaseProvider provider,Image img, String name, string title, bool canAddMore, Object hint)
    {
      // Every AddWorkbenchControl overload creates the editor through the workbench with this form
      // as its service provider.
      return workbenchManager.CreateEditor(editorType, this, img, name, title, canAddMore, hint);
    }
    public T AddWorkbenchControl<T>(Image img, String name, string title, bool canAddMore, Object hint) where T : class
    {
      return workbenchManager.CreateEditor(typeof(T),this,img,name,title,canAddMore,hint) as T;      
    }

    public T AddWorkbenchControl<T>(DatabaseProvider provider, Image img, String name, string title, bool canAddMore, Object hint) where T : class
    {
      return workbenchManager.CreateEditor(typeof(T), this, img, name, title, canAddMore, hint) as T;
    }

    /// <summary>
    /// SQL query editors always get the built-in script icon, and the empty file path opens the
    /// content as an unsaved query.
    /// </summary>
    public void AddQueryControl<T>(Image img, string queryType, string title, string content) where T : class
    {
      if (typeof(T) == typeof(SqlQueryControl))
      {
        img = Resources.sql_script_new16;
      }
      workbenchManager.AddQueryEditor(this, typeof(T), title, queryType, "", content, img); 
    }

    public BaseWorkControl  AddQueryControl(Type controlType, string queryType, string title, string filePath, string content, Image img) 
    {
      return workbenchManager.AddQueryEditor(this,controlType, title, queryType, filePath, content, img); 
    }

    /// <summary>
    /// Returns four fixed project categories, all of type File.
    /// </summary>
    public List<DbObjectCategory> GetProjectNames()
    {
      return new List<DbObjectCategory>() {
        new DbObjectCategory("Scripts", "DbScript" ,DbObjectType.File , Resources.SQL_Script_16x16), 
        new DbObjectCategory("Diagrams", "DbDiagram" ,DbObjectType.File , Resources.RelationshipsHS), 
        new DbObjectCategory("Searches", "DbSearch" ,DbObjectType.File , Resources.Datasource_Search_16), 
        new DbObjectCategory("Editors", "DbBulkEdit" ,DbObjectType.File , Resources.BulkEdit16)        
      };
    }
    /// <summary>
    /// Folders are ignored. The other kinds have the provider reload their list (forced when
    /// refresh is true) and then open a manager editor that cannot be opened twice and fill it.
    /// </summary>
    public void PopulateDbObjects(DbObjectCategory category, DbObject parent, bool refresh)
    {
      if (category.DbObjectType == DbObjectType.Folder) {
        return;
      }
      try
      {
        switch (category.DbObjectType)
        {
          case DbObjectType.Table:
            Program.Connection.Provider.LoadTableList(refresh);
            TableManagerControl tc = (TableManagerControl)workbenchManager.CreateEditor(typeof(TableManagerControl), this, Resources.table16,
                "Tables", Resources.Tables, false, null);
            tc.AddItems(); 
            break;
          case DbObjectType.Collection:
            Program.Connection.Provider.LoadTableList(refresh);
            CollectionManagerControl collc = (CollectionManagerControl)workbenchManager.CreateEditor(typeof(CollectionManagerControl), this, Resources.Collection,
                "Collections", "Collections", false, null);
            collc.AddItems(); 
            break;
          case DbObjectType.View:
            Program.Connection.Provider.LoadViewList(refresh);
            ViewManagerControl vc = (ViewManagerControl)workbenchManager.CreateEditor(typeof(ViewManagerControl), this, Resources.view16, "Views",
                Resources.Views, false, null);
            vc.AddItems();
            break;
          case DbObjectType.Procedure:
            Program.Connection.Provider.GetProcedureList(refresh);
            ProcedureManagerControl procc = (ProcedureManagerControl)workbenchManager.CreateEditor(typeof(ProcedureManagerControl), this,
               Resources.procedure16, "Procedures", Resources.Procedures, false, null);
            procc.AddItems();
            break;
          case DbObjectType.User:           
            UserManagerControl uc = (UserManagerControl)workbenchManager.CreateEditor(typeof(UserManagerControl), this, Resources.User,
                "Users", "Users", false, null);
            uc.PopulateUsers();
            break;
          // Triggers, indexes and columns take the parent object's name as their hint, so these
          // categories need a non-null parent.
          case DbObjectType.Trigger:
            TriggerManagerControl trc = (TriggerManagerControl)workbenchManager.CreateEditor(typeof(TriggerManagerControl), this,
                Resources.trigger16, "Triggers", "Triggers", false, parent.Name);            
            break;            
          case DbObjectType.Index:
            // MongoDB sources get their own index manager.
            if (this.Provider.ProviderType == ProviderType.MongoDataSource)
            {
              MongoIndexManagerControl imc = (MongoIndexManagerControl)workbenchManager.CreateEditor(typeof(MongoIndexManagerControl), this,
                Resources.indexes16, "Indexes", "Indexes", false, parent.Name);
            }
            else
            {
              IndexManagerControl imc = (IndexManagerControl)workbenchManager.CreateEditor(typeof(IndexManagerControl), this,
                Resources.indexes16, "Indexes", "Indexes", false, parent.Name);
            }            
            break;
          case DbObjectType.ColumnList:
            ColumnManagerControl cmc = (ColumnManagerControl)workbenchManager.CreateEditor(typeof(ColumnManagerControl), this,
                Resources.columns_16, "Columns", "Columns", false, parent.Name);
            break;
          default:
            CommonObjectManager rmc = (CommonObjectManager)workbenchManager.CreateEditor(typeof(CommonObjectManager), this, category.Image,
                category.Name, category.Name, false, null);
            // File categories list the project's files, and any other kind lists the current
            // database's objects of that type.
            if (category.DbObjectType == DbObjectType.File)
            {
              List<DbObject> lList =  GetItemsFromProject(category, false);
              rmc.AddItems(category, lList);           
            }
            else {
              List<DbObject> lList = Program.Connection.Provider.CurrentDatabase.DbObjects[category.DbObjectType];
              rmc.AddItems(category, lList);
            }
            
            break;
        }
      }
      catch (Exception ex)
      {        
        AppManager.ShowErrorDialog(ex);
      }

    }

    /// <summary>
    /// Turns the view definition into an ALTER script: every "CREATE" (case-sensitive) becomes
    /// "ALTER" and every comma is followed by a newline, so "CREATE VIEW v AS SELECT a,b" becomes
    /// "ALTER VIEW v AS SELECT a,\nb".
    /// </summary>
    public void EditView(DbView viewData)
    {
      string viewcmd = Program.Connection.Provider.GetViewDefinition(viewData);
      viewcmd = viewcmd.Replace("CREATE", "ALTER").Replace(",", ",\n");
      AddSqlQueryEditor(viewcmd);
    }


    public void SelectProcedure(string procedureName)
    {
      AddSqlQueryEditor(Program.Connection.Provider.GetProcedureCallSyntax(procedureName));
    }

    /// <summary>
    /// Open editors are closed because they were built against the previous database, and the
    /// project files listed for it are forgotten.
    /// </summary>
    public void ChangeDatabase(string dbName)    
    {      
      // The provider switches first; open editors and project files are then dropped and the
      // status bar shows the new name.
      Program.Connection.Provider.ChangeDatabase(dbName);
      workbenchManager.CloseAllItemsOnDatabaseChange();
      projectManager.CleanFiles();
      SetDatabaseStatus(dbName);
    }

#endregion

    #region ISqlMain
    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool OpenFileDb()
    {
      return true;
    }

    #endregion

    /// <summary>
    /// A cancelled or empty selection does nothing; .sql, .json and .cs files open in a query
    /// editor, matched without regard to case, and any other file is opened as an SQLite database.
    /// </summary>
    public void OpenFile() {
      // open a common file;
      string[] files = GuiUtil.OpenFile(this, filterFileDB, Program.appSettings.LastUsedExtension, false);
      if (files == null || files.Length == 0)
      {
        return;
      }
      string file = files[0];
      string ext = Path.GetExtension(file);
      if (ext.Equals(".sql",StringComparison.OrdinalIgnoreCase) ||ext.Equals(".json",StringComparison.OrdinalIgnoreCase) || ext.Equals(".cs", StringComparison.OrdinalIgnoreCase))
      {
        AddQueryEditor(file);
      }
      else {
        Connect(file);
      }     
      
    }
    
    /// <summary>
    /// Connect a Sqlite database.
    /// </summary>
    /// <param name="fileFullPath"></param>
    /// <returns></returns>
    public bool Connect(string fileFullPath) {
      // Builds an SQLite connection from the file path alone and returns true whatever the
      // connection outcome.
      ConnectionData cd = new ConnectionData();
      cd.DatabaseFile = fileFullPath;
      cd.ConnectionString = ProviderFactory.GetConnectionString(fileFullPath);
      cd.ProviderType = ProviderType.SQLite;
      Connect(cd);
      return true;
    }
    /// <summary>
    /// Connect a database by asking a user to select one from a list of connections.
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
      // The dialog lists the current project's connections; the result is true whether or not one
      // was chosen.
      using (ConnectDialog cdlg = new ConnectDialog(this, ProjectManager.CurrentProject.Connections,this,this.AppManager)) {
        cdlg.PopulateConnections();
        cdlg.ShowDialog(this);
      }
      return true;
    }

    /// <summary>
    /// Connect a database using a ConnectionData.
    /// </summary>
    /// <param name="cd"></param>
    /// <returns></returns>
    public bool Connect(ConnectionData cd) {
      // The progress display is started before DoConnect, which stops it through its error path or
      // through AppManager_OnConnect; this method returns true even when DoConnect fails.
      string msg = string.Format(Resources.Connecting, cd.ConnectionName);
      this.Start(null, msg, msg,this);
      this.Activate();
      DoConnect(cd);      
      return true;
    }

    public bool DoConnect(ConnectionData cd) {
      /// this is the root method that established a database connection.
      if (cd == null)
      {
        return false;
      }
      // Kept on the form because AppManager_OnConnect reads it when the connection finishes.
      this.cd = cd;
      try
      {
        // Any current connection is closed before a new provider replaces it in
        // Program.Connection.
        Disconnect();
        if (!AppManager.CanConnectToProvider(cd.ProviderType)) {
          throw new Exception("This connection or feature is available only for the Enterprise Edition!");
        }
        DatabaseProvider pvd ;
        // Providers are chosen in this order: a WCF type, then SQLite by its file path, then the
        // plain provider type.
        if (cd.WcfProviderType == ProviderType.Wcf)
        {
          pvd = Cymevio.Database.Provider.ProviderFactory.CreateProvider(cd.WcfProviderType);
        }
        else if (cd.ProviderType == ProviderType.SQLite)
        {
          pvd = Cymevio.Database.Provider.ProviderFactory.CreateProvider(cd.DatabaseFile);
        }
        else
        {
          pvd = Cymevio.Database.Provider.ProviderFactory.CreateProvider(cd.ProviderType);
        }
        // The provider's type is set from the connection afterwards, so a provider built for WCF
        // reports the connection's own database type.
        pvd.ProviderType = cd.ProviderType;
        pvd.NumberOfTablesToLoad = settings.NumberOfTablesToLoadSchema;
        cd.Provider = pvd; 
        Program.Connection = cd; // careful
        Program.Connection.Provider = pvd;
        // Removing the handler before adding it keeps a single subscription when DoConnect runs
        // more than once.
        AppManager.OnConnect -= AppManager_OnConnect;       
        AppManager.OnConnect += AppManager_OnConnect;
        // The connection result arrives through OnConnect, so true here means the connection was
        // started, not that it succeeded.
        AppManager.ConnectToHost(cd,pvd);
      }
      catch (Exception ex)
      {
        OnConnectionError(ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Stops the progress display, shows the error and releases the provider, setting it to null so
    /// later checks see no open provider while Program.Connection itself stays set.
    /// </summary>
    private void OnConnectionError(Exception exp)
    {
      this.Stop();
      AppManager.ShowErrorDialog(exp);
      if (Program.Connection != null && Program.Connection.Provider != null) {
        Program.Connection.Provider.Dispose();
        Program.Connection.Provider.Disconnect();
        Program.Connection.Provider = null;
      }
    }
    /// <summary>
    /// Progress steps pass through to the status bar and keep the handler subscribed; both Finished
    /// and Error unsubscribe it.
    /// </summary>
    void AppManager_OnConnect(int step, ApplicationManager.ConnectionStatus status, string msg, Exception conexp)
    {
      if (status == ApplicationManager.ConnectionStatus.Finished)
      {
        try
        {
          // Finished moves through 10, 60, 80, 90 and 100 percent while the server tree,
          // IntelliSense and buttons are set up; an exception in any step goes to
          // OnConnectionError.
          StatusInfo(10, msg);
          StatusInfo(60, Resources.RetrievingDbInfo);
          serverControl.PopulateServerObjects(this.cd);

          StatusInfo(80, "Loading IntelliSense...");
          workbenchManager.OnConnection(Program.Connection.Provider);

          StatusInfo(90, Resources.PopulateDb);
          Program.Connection.Provider.ForceCloseConnection();
          ButtonEnabler();
          // Program.Connection is set back to the stored connection data before the project tree
          // marks it connected.
          Program.Connection = this.cd;
          projectControl.SetConnectedNode(this.cd);
          StatusInfo(100, Resources.Finished);
          SetStatusInfo(cd);
          bar3.SelectedDockContainerItem = dockContainerItem1; 
          Stop();
        }
        catch (Exception ex)
        {
          OnConnectionError(ex);
        }
        AppManager.OnConnect -= AppManager_OnConnect;
        Cursor.Current = Cursors.Default;
        return;
      }
      else if (status == ApplicationManager.ConnectionStatus.Error)
      {
        // Reports 50 percent with the message, then passes the exception to OnConnectionError.
        StatusInfo(50, msg);
        OnConnectionError(conexp);
        AppManager.OnConnect -= AppManager_OnConnect;
        return;
      }
      StatusInfo(step, msg);
    }
    /// <summary>
    /// Does nothing when there is no connection or no provider.
    /// </summary>
    public void Disconnect() {
      //close main connection and resources
      if (Program.Connection == null || Program.Connection.Provider == null)
      {
        return;
      }
      Program.Connection.Provider.Disconnect();
      Program.Connection.Provider.Dispose();
      // The server tree gets the connection before it is cleared, and IntelliSense is reset by
      // passing null.
      serverControl.OnDisconnect(Program.Connection);
      workbenchManager.CloseItemsOnDisConnect();
      workbenchManager.OnConnection(null);
      // The provider is cleared before ButtonEnabler, and IsConnected is set to false before the
      // project tree is updated, so both show the disconnected state.
      Program.Connection.Provider = null;       
      
      ButtonEnabler();
      Program.Connection.IsConnected = false;
      projectControl.SetConnectedNode(Program.Connection);
      Program.Connection = null;
      ClearStatusInfo();
      //We have to close all script and the db connection.
      projectManager.CleanFiles();     
      AppManager.OnConnect -= AppManager_OnConnect;
      Program.Connection = null;
    }

    /// <summary>
    /// A missing file shows an error; otherwise the content and its extension go to the query
    /// editor.
    /// </summary>
    public void OpenSQLFile(string filePath)
    {
      if (!File.Exists(filePath))
      {
        AppManager.ShowErrorDialog(Resources.FileOpenFailed);
        return;
      }
      try
      {        
        string content = FileUtility.ReadFile(filePath);
        string ext = Path.GetExtension(filePath);
        AddQueryEditor(filePath, content,ext);
      }
      catch (Exception ex)
      {
        AppManager.ShowErrorDialog(ex);
      }
    }

    #region Event Handlers
    public void RefreshList() 
    {
      serverControl.RefreshList();
    }
    #endregion


    public string GetTemplatePath(QueryType qtype,string dboName) 
    {

      return ApplicationManager.GetSnippetPath(qtype,dboName);
    }

    /// <summary>
    /// Selects the server tab on load and sets the buttons for the current connection state.
    /// </summary>
    private void MainFrame_Loading(object sender, EventArgs e)
    {
      bar3.SelectedDockTab = bar3.Items.IndexOf(dockContainerItem1);
      bar3.RecalcLayout();
      ButtonEnabler();
    }

    /// <summary>
    /// After the splash closes and the license is checked, the project opens and the files from the
    /// last session reopen; the connection dialog appears only if a project path was given and that
    /// project opened.
    /// </summary>
    private void MainFrame_Shown(object sender, EventArgs e)
    {
      Program.CloseSplashScreen();
      CheckExpirationDaysLockAndExit();
      bool projectOpened = this.OpenProject(projectFilePath);
      bool isLicesned = LicenseManager.IsLicensed;
      foreach (string fullpath in Program.appSettings.LastUsedFiles)
      {
        AddQueryEditor(fullpath);
      }
      
      if(!string.IsNullOrEmpty(projectFilePath))
      {
        if (projectOpened)
        {
          Connect();
        }
      }
    }

    /// <summary>
    /// isExit stops this handler from running twice, and each cancel path resets it so a later
    /// close attempt runs again.
    /// </summary>
    private void MainFrame_Closing(object sender, FormClosingEventArgs e)
    {
      if (isExit) {
        return;
      }
      isExit = true;
      if (projectManager.CheckProjectStatus() == DialogResult.Cancel) {
        e.Cancel = true;
        isExit = false;
        return;
      }
      AppClosing = true;      
      // The recent-file list is rebuilt from the open editors, keeping only files that still exist
      // on disk.
      AppManager.Disconnect();
      ///Clear a recent file list
      Program.appSettings.LastUsedFiles.Clear();
      foreach (string file in this.workbenchManager.GetAllFileItems())
      {
        if(File.Exists(file)){
          Program.appSettings.LastUsedFiles.Add(file);
        }
      }

      // A true result cancels closing, and the window size, style and dock side are saved only
      // when closing goes ahead.
      if (workbenchManager.CloseAllItemsOnAppClosing())
      {
        e.Cancel = true;
        isExit = false;
        return;
      }
      settings.AppHeight = Height;
      settings.AppWidth = Width;
      settings.AppStyle = DevComponents.DotNetBar.StyleManager.Style;
      settings.AppColor = DevComponents.DotNetBar.StyleManager.ColorTint;
      settings.DockStyle = dockSiteRight.Dock.ToString();
      Program.appSettings.ProjectSettings.NoteRecentFiles(ProjectManager.CurrentProject.ProjectFullPath);
    }

    /// <summary>
    /// Only LicenseStatus.Licensed returns true. A running trial shows the trial window with
    /// false, and any status not listed shows it with true.
    /// </summary>
    public bool CheckExpirationDaysLockAndExit() {
      // TrialModeFinished goes to the free-version check instead of the trial window.
      if (LicenseManager.License == LicenseStatus.Licensed)
      {
        return true;
      }
      else if (LicenseManager.License == LicenseStatus.TrialModeFinished)
      {
        AppManager.CheckFreeVersion();
        return false;
      }
      else if (LicenseManager.License == LicenseStatus.TrialMode)
      {
        AppManager.ShowTrialWindow(false);
        return false;
      }
      AppManager.ShowTrialWindow(true);
      return false;
    }
    private void updateCheck_OnUpdate(Version currentVer, Version newVer, bool update)
    {
      // The update dialog appears only when update is true.
      if (update)
      {
        using (UpdateInfoForm uif = new UpdateInfoForm())
        {
          uif.SetInfo(currentVer, newVer);
          uif.ShowDialog(this);
        }
      }
    }
    #region IMainService Members


    /// <summary>
    /// An unsaved project shows its path with "*" appended, so "demo.proj" becomes "demo.proj*".
    /// </summary>
    public void ProjectChanged(bool isChanged)
    {
      if (isChanged) {
        lbProject.Text = ProjectCurrent.ProjectFullPath + "*";
      }
      else {
        lbProject.Text = ProjectCurrent.ProjectFullPath;
      }
    }
    public void ShowHelp(string helpId)
    {
      Help.ShowHelp(this, helpId);
    }
    #endregion

    private void btnHost_Click(object sender, EventArgs e)
    {
      // The host information control opens as a Datasource tab that cannot be opened twice.
      workbenchManager.AddControl(AppManager.ShowHostInfo(), this, Resources.server_16x16, "Datasource", "Datasource", false);
    }
  }
}
