using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml.Xsl;

using DevComponents.DotNetBar;

using Cymevio.Common.Framework.Services;
using Cymevio.Database.Core;
using Cymevio.Database.Query;
using Cymevio.Database.Main.Service;

namespace Cymevio.Database.Main {  
  /// <summary>
  /// Database explorer manager main form
  /// </summary>
  public partial class MainFrame : DevComponents.DotNetBar.RibbonForm, IProjectService, IProjectStorageService,
    IConnectionService, IMainService, IDataService, IService, Cymevio.Framework.Services.IReportService,
    Cymevio.Framework.Services.IFrameworkServiceProvider, Cymevio.Framework.Services.IProgressBarService,
    IEditorService, Cymevio.Framework.Services.IFileSystem {

    /// <summary>
    /// Layout stays suspended and init open until the end, so add new controls between those calls.
    /// The fill dock site is added first because WinForms docks the last-added control first.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      AnimatorNS.Animation animation1 = new AnimatorNS.Animation();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
      this.dockContainerItem3 = new DevComponents.DotNetBar.DockContainerItem();
      this.panelDockContainer3 = new DevComponents.DotNetBar.PanelDockContainer();
      this.dockContainerItem4 = new DevComponents.DotNetBar.DockContainerItem();
      this.panelDockContainer4 = new DevComponents.DotNetBar.PanelDockContainer();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.dockContainerItem5 = new DevComponents.DotNetBar.DockContainerItem();
      this.AppCommandTheme = new DevComponents.DotNetBar.Command(this.components);
      this.barStatus = new DevComponents.DotNetBar.Bar();
      this.lbProject = new DevComponents.DotNetBar.LabelItem();
      this.lbConnection = new DevComponents.DotNetBar.LabelItem();
      this.lbDatabase = new DevComponents.DotNetBar.LabelItem();
      this.dotNetBarManager = new DevComponents.DotNetBar.DotNetBarManager(this.components);
      this.dockSite4 = new DevComponents.DotNetBar.DockSite();
      this.dockSite9 = new DevComponents.DotNetBar.DockSite();
      this.workBench = new DevComponents.DotNetBar.Bar();
      this.contextMenuBar1 = new DevComponents.DotNetBar.ContextMenuBar();
      this.btnTabContext = new DevComponents.DotNetBar.ButtonItem();
      this.btnTabClose = new DevComponents.DotNetBar.ButtonItem();
      this.btnTabCloseAll = new DevComponents.DotNetBar.ButtonItem();
      this.dockSiteRight = new DevComponents.DotNetBar.DockSite();
      this.bar3 = new DevComponents.DotNetBar.Bar();
      this.panelDockContainer1 = new DevComponents.DotNetBar.PanelDockContainer();
      this.dockContainerItem1 = new DevComponents.DotNetBar.DockContainerItem();
      this.dockContainerItem6 = new DevComponents.DotNetBar.DockContainerItem();
      this.dockSite2 = new DevComponents.DotNetBar.DockSite();
      this.dockSite8 = new DevComponents.DotNetBar.DockSite();
      this.dockSite5 = new DevComponents.DotNetBar.DockSite();
      this.dockSite6 = new DevComponents.DotNetBar.DockSite();
      this.dockSite7 = new DevComponents.DotNetBar.DockSite();
      this.dockSite3 = new DevComponents.DotNetBar.DockSite();
      this.buttonFile = new DevComponents.DotNetBar.Office2007StartButton();
      this.miSaveAsProject = new DevComponents.DotNetBar.ButtonItem();
      this.miRecentProjects = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem5 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem6 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem3 = new DevComponents.DotNetBar.ButtonItem();
      this.miBulkImport = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem21 = new DevComponents.DotNetBar.ButtonItem();
      this.miPackageImport = new DevComponents.DotNetBar.ButtonItem();
      this.miPackageExport = new DevComponents.DotNetBar.ButtonItem();
      this.miBackup = new DevComponents.DotNetBar.ButtonItem();
      this.btnBackupManager = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem4 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem19 = new DevComponents.DotNetBar.ButtonItem();
      this.miMaintenance = new DevComponents.DotNetBar.ButtonItem();
      this.miCodeFactory = new DevComponents.DotNetBar.ButtonItem();
      this.miXmlToXmlDB = new DevComponents.DotNetBar.ButtonItem();
      this.biUserManager = new DevComponents.DotNetBar.ButtonItem();
      this.biHostInfo = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem7 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem8 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem9 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem10 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem11 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem12 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem13 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem16 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem17 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem18 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem20 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem33 = new DevComponents.DotNetBar.ButtonItem();
      this.colorPickerDropDown1 = new DevComponents.DotNetBar.ColorPickerDropDown();
      this.buttonItem24 = new DevComponents.DotNetBar.ButtonItem();
      this.mibtnFeedback = new DevComponents.DotNetBar.ButtonItem();
      this.miAbout = new DevComponents.DotNetBar.ButtonItem();
      this.miActivate = new DevComponents.DotNetBar.ButtonItem();
      this.miLicInfo = new DevComponents.DotNetBar.ButtonItem();
      this.miCheckUpdate = new DevComponents.DotNetBar.ButtonItem();
      this.miHomepage = new DevComponents.DotNetBar.ButtonItem();
      this.miSQLExport = new DevComponents.DotNetBar.ButtonItem();
      this.miDataExport = new DevComponents.DotNetBar.ButtonItem();
      this.btnMapReduce = new DevComponents.DotNetBar.ButtonItem();
      this.btnReports = new DevComponents.DotNetBar.ButtonItem();
      this.btnEntities = new DevComponents.DotNetBar.ButtonItem();
      this.btnMonitor = new DevComponents.DotNetBar.ButtonItem();
      this.btnMongoQuery = new DevComponents.DotNetBar.ButtonItem();
      this.btnGridFS = new DevComponents.DotNetBar.ButtonItem();
      this.btnQueryBuilder = new DevComponents.DotNetBar.ButtonItem();
      this.btnShell = new DevComponents.DotNetBar.ButtonItem();
      this.btnLinqToDS = new DevComponents.DotNetBar.ButtonItem();
      this.btnLinqToEF = new DevComponents.DotNetBar.ButtonItem();
      this.btnJSONEditor = new DevComponents.DotNetBar.ButtonItem();
      this.btnSQLEditor = new DevComponents.DotNetBar.ButtonItem();
      this.btnOpenDb = new DevComponents.DotNetBar.ButtonItem();
      this.btnConnect = new DevComponents.DotNetBar.ButtonItem();
      this.btnDatabases = new DevComponents.DotNetBar.ButtonItem();
      this.btnTables = new DevComponents.DotNetBar.ButtonItem();
      this.btnViews = new DevComponents.DotNetBar.ButtonItem();
      this.btnProcedures = new DevComponents.DotNetBar.ButtonItem();
      this.dockContainerItem2 = new DevComponents.DotNetBar.DockContainerItem();
      this.panelDockContainer5 = new DevComponents.DotNetBar.PanelDockContainer();
      this.buttonChangeStyle = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleMobile2014 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleMetro = new DevComponents.DotNetBar.ButtonItem();
      this.RibbonStateCommand = new DevComponents.DotNetBar.Command(this.components);
      this.buttonStyleOffice2010Blue = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleOffice2010Silver = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleOffice2010Black = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleVS2010 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem62 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleOffice2007Blue = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleOffice2007Black = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleOffice2007Silver = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem60 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonVS2012Light = new DevComponents.DotNetBar.ButtonItem();
      this.buttonStyleCustom = new DevComponents.DotNetBar.ColorPickerDropDown();
      this.styleManager1 = new DevComponents.DotNetBar.StyleManager(this.components);
      this.ribbonControl1 = new DevComponents.DotNetBar.RibbonControl();
      this.ribbonPanelHome = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBarSQL = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonBarHome = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonBarObjects = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonPanelImport = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBar2 = new DevComponents.DotNetBar.RibbonBar();
      this.btnSettings = new DevComponents.DotNetBar.ButtonItem();
      this.ribbonBarMain = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonBarAdmin = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonBarTools = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonPanelHelp = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBarHelp = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonPanel2 = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBar1 = new DevComponents.DotNetBar.RibbonBar();
      this.btnFindReplace = new DevComponents.DotNetBar.ButtonItem();
      this.btnFullTextSearch = new DevComponents.DotNetBar.ButtonItem();
      this.btnAdvSearch = new DevComponents.DotNetBar.ButtonItem();
      this.ribbonPanelExport = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBarImport = new DevComponents.DotNetBar.RibbonBar();
      this.btnXmlImport = new DevComponents.DotNetBar.ButtonItem();
      this.btnCsvImport = new DevComponents.DotNetBar.ButtonItem();
      this.btnExcelImport = new DevComponents.DotNetBar.ButtonItem();
      this.btnDataImportFromConn = new DevComponents.DotNetBar.ButtonItem();
      this.ribbonBarExport = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonBarPackage = new DevComponents.DotNetBar.RibbonBar();
      this.ribbonPanelMongoDB = new DevComponents.DotNetBar.RibbonPanel();
      this.ribbonBarMongoDB = new DevComponents.DotNetBar.RibbonBar();
      this.btnJSONBuilder = new DevComponents.DotNetBar.ButtonItem();
      this.ribbonBarMongo = new DevComponents.DotNetBar.RibbonBar();
      this.applicationButton1 = new DevComponents.DotNetBar.ApplicationButton();
      this.itemContainer1 = new DevComponents.DotNetBar.ItemContainer();
      this.itemContainer2 = new DevComponents.DotNetBar.ItemContainer();
      this.itemContainerFile = new DevComponents.DotNetBar.ItemContainer();
      this.buttonItem27 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem28 = new DevComponents.DotNetBar.ButtonItem();
      this.buttonItem29 = new DevComponents.DotNetBar.ButtonItem();
      this.galleryContainerFiles = new DevComponents.DotNetBar.GalleryContainer();
      this.labelItem8 = new DevComponents.DotNetBar.LabelItem();
      this.ribbonTabItemHome = new DevComponents.DotNetBar.RibbonTabItem();
      this.ribbonTabItemMongoDB = new DevComponents.DotNetBar.RibbonTabItem();
      this.ribbonTabItemExpImp = new DevComponents.DotNetBar.RibbonTabItem();
      this.ribbonTabItemData = new DevComponents.DotNetBar.RibbonTabItem();
      this.ribbonTabItemTools = new DevComponents.DotNetBar.RibbonTabItem();
      this.ribbonTabItemHelp = new DevComponents.DotNetBar.RibbonTabItem();
      this.switchButtonItem1 = new DevComponents.DotNetBar.SwitchButtonItem();
      this.buttonItem39 = new DevComponents.DotNetBar.ButtonItem();
      this.animator1 = new AnimatorNS.Animator(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.barStatus)).BeginInit();
      this.dockSite9.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.workBench)).BeginInit();
      this.workBench.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.contextMenuBar1)).BeginInit();
      this.dockSiteRight.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bar3)).BeginInit();
      this.bar3.SuspendLayout();
      this.ribbonControl1.SuspendLayout();
      this.ribbonPanelHome.SuspendLayout();
      this.ribbonPanelImport.SuspendLayout();
      this.ribbonPanelHelp.SuspendLayout();
      this.ribbonPanel2.SuspendLayout();
      this.ribbonPanelExport.SuspendLayout();
      this.ribbonPanelMongoDB.SuspendLayout();
      this.SuspendLayout();
      // 
      // dockContainerItem3
      // 
      this.dockContainerItem3.Control = this.panelDockContainer3;
      this.dockContainerItem3.Name = "dockContainerItem3";
      resources.ApplyResources(this.dockContainerItem3, "dockContainerItem3");
      // 
      // panelDockContainer3
      // 
      this.animator1.SetDecoration(this.panelDockContainer3, AnimatorNS.DecorationType.None);
      this.panelDockContainer3.DisabledBackColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.panelDockContainer3, "panelDockContainer3");
      this.panelDockContainer3.Name = "panelDockContainer3";
      this.panelDockContainer3.Style.Alignment = System.Drawing.StringAlignment.Center;
      this.panelDockContainer3.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
      this.panelDockContainer3.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
      this.panelDockContainer3.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
      this.panelDockContainer3.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.panelDockContainer3.Style.GradientAngle = 90;
      // 
      // dockContainerItem4
      // 
      this.dockContainerItem4.Control = this.panelDockContainer4;
      this.dockContainerItem4.Name = "dockContainerItem4";
      resources.ApplyResources(this.dockContainerItem4, "dockContainerItem4");
      // 
      // panelDockContainer4
      // 
      this.panelDockContainer4.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.animator1.SetDecoration(this.panelDockContainer4, AnimatorNS.DecorationType.None);
      this.panelDockContainer4.DisabledBackColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.panelDockContainer4, "panelDockContainer4");
      this.panelDockContainer4.Name = "panelDockContainer4";
      this.panelDockContainer4.Style.Alignment = System.Drawing.StringAlignment.Center;
      this.panelDockContainer4.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
      this.panelDockContainer4.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.panelDockContainer4.Style.GradientAngle = 90;
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList.Images.SetKeyName(0, "sql_script_new24.gif");
      // 
      // dockContainerItem5
      // 
      this.dockContainerItem5.Name = "dockContainerItem5";
      resources.ApplyResources(this.dockContainerItem5, "dockContainerItem5");
      // 
      // AppCommandTheme
      // 
      this.AppCommandTheme.Name = "AppCommandTheme";
      this.AppCommandTheme.Executed += new System.EventHandler(this.AppCommandTheme_Executed);
      // 
      // barStatus
      // 
      resources.ApplyResources(this.barStatus, "barStatus");
      this.barStatus.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
      this.barStatus.BarType = DevComponents.DotNetBar.eBarType.StatusBar;
      this.barStatus.CanCustomize = false;
      this.barStatus.CanDockLeft = false;
      this.barStatus.CanDockRight = false;
      this.barStatus.CanDockTop = false;
      this.animator1.SetDecoration(this.barStatus, AnimatorNS.DecorationType.None);
      this.barStatus.DockedBorderStyle = DevComponents.DotNetBar.eBorderType.SingleLine;
      this.barStatus.Images = this.imageList;
      this.barStatus.ImageSize = DevComponents.DotNetBar.eBarImageSize.Large;
      this.barStatus.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.lbProject,
            this.lbConnection,
            this.lbDatabase});
      this.barStatus.Name = "barStatus";
      this.barStatus.Stretch = true;
      this.barStatus.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
      this.barStatus.TabStop = false;
      // 
      // lbProject
      // 
      this.lbProject.Name = "lbProject";
      resources.ApplyResources(this.lbProject, "lbProject");
      // 
      // lbConnection
      // 
      this.lbConnection.Image = Resources.connect16;
      this.lbConnection.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
      this.lbConnection.Name = "lbConnection";
      resources.ApplyResources(this.lbConnection, "lbConnection");
      // 
      // lbDatabase
      // 
      this.lbDatabase.Image = Resources.db16;
      this.lbDatabase.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
      this.lbDatabase.Name = "lbDatabase";
      resources.ApplyResources(this.lbDatabase, "lbDatabase");
      // 
      // dotNetBarManager
      // 
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.F1);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlA);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlV);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlX);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlZ);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlY);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.Del);
      this.dotNetBarManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.Ins);
      this.dotNetBarManager.BottomDockSite = this.dockSite4;
      this.dotNetBarManager.EnableFullSizeDock = false;
      this.dotNetBarManager.FillDockSite = this.dockSite9;
      this.dotNetBarManager.LeftDockSite = this.dockSiteRight;
      this.dotNetBarManager.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.dotNetBarManager.ParentForm = this;
      this.dotNetBarManager.RightDockSite = this.dockSite2;
      this.dotNetBarManager.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.dotNetBarManager.ToolbarBottomDockSite = this.dockSite8;
      this.dotNetBarManager.ToolbarLeftDockSite = this.dockSite5;
      this.dotNetBarManager.ToolbarRightDockSite = this.dockSite6;
      this.dotNetBarManager.ToolbarTopDockSite = this.dockSite7;
      this.dotNetBarManager.TopDockSite = this.dockSite3;
      this.dotNetBarManager.DockTabChange += new DevComponents.DotNetBar.DotNetBarManager.DockTabChangeEventHandler(this.dotNetBarManager_DockTabChange);
      this.dotNetBarManager.BarClosing += new DevComponents.DotNetBar.DotNetBarManager.BarClosingEventHandler(this.dotNetBarManager_BarClosing);
      // 
      // dockSite4
      // 
      this.dockSite4.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite4, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite4, "dockSite4");
      this.dockSite4.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
      this.dockSite4.Name = "dockSite4";
      this.dockSite4.TabStop = false;
      // 
      // dockSite9
      // 
      this.dockSite9.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.dockSite9.BackgroundImagePosition = DevComponents.DotNetBar.eBackgroundImagePosition.BottomRight;
      this.dockSite9.Controls.Add(this.workBench);
      this.animator1.SetDecoration(this.dockSite9, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite9, "dockSite9");
      this.dockSite9.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer(new DevComponents.DotNetBar.DocumentBaseContainer[] {
            new DevComponents.DotNetBar.DocumentBarContainer(this.workBench, 659, 517)}, DevComponents.DotNetBar.eOrientation.Horizontal);
      this.dockSite9.Name = "dockSite9";
      this.dockSite9.TabStop = false;
      // 
      // workBench
      // 
      resources.ApplyResources(this.workBench, "workBench");
      this.workBench.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this.workBench.AlwaysDisplayDockTab = true;
      this.workBench.BackgroundImagePosition = DevComponents.DotNetBar.eBackgroundImagePosition.BottomRight;
      this.workBench.BarType = DevComponents.DotNetBar.eBarType.DockSiteDocumentBar;
      this.workBench.CanCustomize = false;
      this.workBench.CanDockBottom = false;
      this.workBench.CanDockLeft = false;
      this.workBench.CanDockRight = false;
      this.workBench.CanDockTop = false;
      this.workBench.CanHide = true;
      this.workBench.CanUndock = false;
      this.workBench.CloseSingleTab = true;
      this.contextMenuBar1.SetContextMenuEx(this.workBench, this.btnTabContext);
      this.workBench.Controls.Add(this.contextMenuBar1);
      this.animator1.SetDecoration(this.workBench, AnimatorNS.DecorationType.None);
      this.workBench.DockedBorderStyle = DevComponents.DotNetBar.eBorderType.SingleLine;
      this.workBench.DockTabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
      this.workBench.DockTabCloseButtonVisible = true;
      this.workBench.ImageSize = DevComponents.DotNetBar.eBarImageSize.Large;
      this.workBench.ImagesLarge = this.imageList;
      this.workBench.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
      this.workBench.Name = "workBench";
      this.workBench.Stretch = true;
      this.workBench.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.workBench.TabNavigation = true;
      this.workBench.TabStop = false;
      this.workBench.DockTabChange += new DevComponents.DotNetBar.DotNetBarManager.DockTabChangeEventHandler(this.workBench_DockTabChange);
      this.workBench.DockTabClosing += new DevComponents.DotNetBar.DockTabClosingEventHandler(this.workBench_DockTabClosing);
      this.workBench.DockTabClosed += new DevComponents.DotNetBar.DockTabClosingEventHandler(this.workBench_DockTabClosed);
      // 
      // contextMenuBar1
      // 
      this.animator1.SetDecoration(this.contextMenuBar1, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.contextMenuBar1, "contextMenuBar1");
      this.contextMenuBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnTabContext});
      this.contextMenuBar1.Name = "contextMenuBar1";
      this.contextMenuBar1.Stretch = true;
      this.contextMenuBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010VisualStudio;
      this.contextMenuBar1.TabStop = false;
      // 
      // btnTabContext
      // 
      this.btnTabContext.AutoExpandOnClick = true;
      this.btnTabContext.Name = "btnTabContext";
      this.btnTabContext.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnTabClose,
            this.btnTabCloseAll});
      resources.ApplyResources(this.btnTabContext, "btnTabContext");
      // 
      // btnTabClose
      // 
      this.btnTabClose.Name = "btnTabClose";
      resources.ApplyResources(this.btnTabClose, "btnTabClose");
      this.btnTabClose.Click += new System.EventHandler(this.btnTabClose_Click);
      // 
      // btnTabCloseAll
      // 
      this.btnTabCloseAll.BeginGroup = true;
      this.btnTabCloseAll.Name = "btnTabCloseAll";
      resources.ApplyResources(this.btnTabCloseAll, "btnTabCloseAll");
      this.btnTabCloseAll.Click += new System.EventHandler(this.btnTabCloseAll_Click);
      // 
      // dockSiteRight
      // 
      this.dockSiteRight.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.dockSiteRight.Controls.Add(this.bar3);
      this.animator1.SetDecoration(this.dockSiteRight, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSiteRight, "dockSiteRight");
      this.dockSiteRight.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer(new DevComponents.DotNetBar.DocumentBaseContainer[] {
            new DevComponents.DotNetBar.DocumentBarContainer(this.bar3, 312, 517)}, DevComponents.DotNetBar.eOrientation.Horizontal);
      this.dockSiteRight.Name = "dockSiteRight";
      this.dockSiteRight.TabStop = false;
      this.dockSiteRight.DockChanged += new System.EventHandler(this.dockSiteRight_DockChanged);
      this.dockSiteRight.SizeChanged += new System.EventHandler(this.dockSiteRight_SizeChanged);
      // 
      // bar3
      // 
      resources.ApplyResources(this.bar3, "bar3");
      this.bar3.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this.bar3.AutoSyncBarCaption = true;
      this.bar3.Controls.Add(this.panelDockContainer1);
      this.bar3.Controls.Add(this.panelDockContainer4);
      this.animator1.SetDecoration(this.bar3, AnimatorNS.DecorationType.None);
      this.bar3.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Caption;
      this.bar3.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.dockContainerItem1,
            this.dockContainerItem6});
      this.bar3.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
      this.bar3.Name = "bar3";
      this.bar3.SelectedDockTab = 0;
      this.bar3.Stretch = true;
      this.bar3.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.bar3.TabStop = false;
      // 
      // panelDockContainer1
      // 
      this.panelDockContainer1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.animator1.SetDecoration(this.panelDockContainer1, AnimatorNS.DecorationType.None);
      this.panelDockContainer1.DisabledBackColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.panelDockContainer1, "panelDockContainer1");
      this.panelDockContainer1.Name = "panelDockContainer1";
      this.panelDockContainer1.Style.Alignment = System.Drawing.StringAlignment.Center;
      this.panelDockContainer1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
      this.panelDockContainer1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.panelDockContainer1.Style.GradientAngle = 90;
      // 
      // dockContainerItem1
      // 
      this.dockContainerItem1.Control = this.panelDockContainer1;
      this.dockContainerItem1.Image = Resources.DbHost;
      this.dockContainerItem1.Name = "dockContainerItem1";
      resources.ApplyResources(this.dockContainerItem1, "dockContainerItem1");
      // 
      // dockContainerItem6
      // 
      this.dockContainerItem6.Control = this.panelDockContainer4;
      this.dockContainerItem6.Icon = ((System.Drawing.Icon)(resources.GetObject("dockContainerItem6.Icon")));
      this.dockContainerItem6.Name = "dockContainerItem6";
      resources.ApplyResources(this.dockContainerItem6, "dockContainerItem6");
      // 
      // dockSite2
      // 
      this.dockSite2.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite2, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite2, "dockSite2");
      this.dockSite2.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
      this.dockSite2.Name = "dockSite2";
      this.dockSite2.TabStop = false;
      // 
      // dockSite8
      // 
      this.dockSite8.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite8, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite8, "dockSite8");
      this.dockSite8.Name = "dockSite8";
      this.dockSite8.TabStop = false;
      // 
      // dockSite5
      // 
      this.dockSite5.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite5, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite5, "dockSite5");
      this.dockSite5.Name = "dockSite5";
      this.dockSite5.TabStop = false;
      // 
      // dockSite6
      // 
      this.dockSite6.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite6, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite6, "dockSite6");
      this.dockSite6.Name = "dockSite6";
      this.dockSite6.TabStop = false;
      // 
      // dockSite7
      // 
      this.dockSite7.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite7, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite7, "dockSite7");
      this.dockSite7.Name = "dockSite7";
      this.dockSite7.TabStop = false;
      // 
      // dockSite3
      // 
      this.dockSite3.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
      this.animator1.SetDecoration(this.dockSite3, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.dockSite3, "dockSite3");
      this.dockSite3.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
      this.dockSite3.Name = "dockSite3";
      this.dockSite3.TabStop = false;
      // 
      // buttonFile
      // 
      this.buttonFile.AutoExpandOnClick = true;
      this.buttonFile.CanCustomize = false;
      this.buttonFile.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Standard;
      this.buttonFile.ImageFixedSize = new System.Drawing.Size(16, 16);
      this.buttonFile.ImagePaddingHorizontal = 0;
      this.buttonFile.ImagePaddingVertical = 1;
      this.buttonFile.Name = "buttonFile";
      this.buttonFile.ShowSubItems = false;
      resources.ApplyResources(this.buttonFile, "buttonFile");
      // 
      // miSaveAsProject
      // 
      this.miSaveAsProject.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miSaveAsProject.Image = Resources.save_as;
      this.miSaveAsProject.Name = "miSaveAsProject";
      resources.ApplyResources(this.miSaveAsProject, "miSaveAsProject");
      this.miSaveAsProject.Click += new System.EventHandler(this.btnSaveAsProject_Click);
      // 
      // miRecentProjects
      // 
      this.miRecentProjects.BeginGroup = true;
      this.miRecentProjects.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miRecentProjects.Name = "miRecentProjects";
      resources.ApplyResources(this.miRecentProjects, "miRecentProjects");
      // 
      // buttonItem5
      // 
      this.buttonItem5.BeginGroup = true;
      this.buttonItem5.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem5.Image = Resources.refresh_16x16;
      this.buttonItem5.Name = "buttonItem5";
      resources.ApplyResources(this.buttonItem5, "buttonItem5");
      this.buttonItem5.Click += new System.EventHandler(this.btnRestart_Click);
      // 
      // buttonItem6
      // 
      this.buttonItem6.BeginGroup = true;
      this.buttonItem6.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem6.Image = Resources.exit;
      this.buttonItem6.Name = "buttonItem6";
      resources.ApplyResources(this.buttonItem6, "buttonItem6");
      this.buttonItem6.Click += new System.EventHandler(this.miExit_Click);
      // 
      // buttonItem2
      // 
      this.buttonItem2.Name = "buttonItem2";
      resources.ApplyResources(this.buttonItem2, "buttonItem2");
      // 
      // buttonItem3
      // 
      this.buttonItem3.Name = "buttonItem3";
      resources.ApplyResources(this.buttonItem3, "buttonItem3");
      // 
      // miBulkImport
      // 
      this.miBulkImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miBulkImport.Image = Resources.sql_script_open16;
      this.miBulkImport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miBulkImport.Name = "miBulkImport";
      resources.ApplyResources(this.miBulkImport, "miBulkImport");
      this.miBulkImport.Click += new System.EventHandler(this.miBulkImport_Click);
      // 
      // buttonItem21
      // 
      this.buttonItem21.Name = "buttonItem21";
      resources.ApplyResources(this.buttonItem21, "buttonItem21");
      // 
      // miPackageImport
      // 
      this.miPackageImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miPackageImport.Image = Resources.PackageImport;
      this.miPackageImport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miPackageImport.Name = "miPackageImport";
      resources.ApplyResources(this.miPackageImport, "miPackageImport");
      this.miPackageImport.Click += new System.EventHandler(this.biPackageImport_Click);
      // 
      // miPackageExport
      // 
      this.miPackageExport.BeginGroup = true;
      this.miPackageExport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miPackageExport.Image = Resources.PackageExport;
      this.miPackageExport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miPackageExport.Name = "miPackageExport";
      resources.ApplyResources(this.miPackageExport, "miPackageExport");
      this.miPackageExport.Click += new System.EventHandler(this.biPackageExport_Click);
      // 
      // miBackup
      // 
      this.miBackup.Name = "miBackup";
      resources.ApplyResources(this.miBackup, "miBackup");
      // 
      // btnBackupManager
      // 
      this.btnBackupManager.BeginGroup = true;
      this.btnBackupManager.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnBackupManager.Image = Resources.Backup24;
      this.btnBackupManager.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnBackupManager.Name = "btnBackupManager";
      resources.ApplyResources(this.btnBackupManager, "btnBackupManager");
      this.btnBackupManager.Click += new System.EventHandler(this.btnBackupManager_Click);
      // 
      // buttonItem4
      // 
      this.buttonItem4.Name = "buttonItem4";
      this.buttonItem4.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem19});
      resources.ApplyResources(this.buttonItem4, "buttonItem4");
      // 
      // buttonItem19
      // 
      this.buttonItem19.BeginGroup = true;
      this.buttonItem19.Image = Resources.tooloptions;
      this.buttonItem19.Name = "buttonItem19";
      resources.ApplyResources(this.buttonItem19, "buttonItem19");
      this.buttonItem19.Click += new System.EventHandler(this.miOptions_Click);
      // 
      // miMaintenance
      // 
      this.miMaintenance.BeginGroup = true;
      this.miMaintenance.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miMaintenance.Image = Resources.Toolbox1;
      this.miMaintenance.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miMaintenance.Name = "miMaintenance";
      resources.ApplyResources(this.miMaintenance, "miMaintenance");
      this.miMaintenance.Click += new System.EventHandler(this.miMaintenance_Click);
      // 
      // miCodeFactory
      // 
      this.miCodeFactory.BeginGroup = true;
      this.miCodeFactory.Icon = ((System.Drawing.Icon)(resources.GetObject("miCodeFactory.Icon")));
      this.miCodeFactory.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miCodeFactory.Name = "miCodeFactory";
      resources.ApplyResources(this.miCodeFactory, "miCodeFactory");
      this.miCodeFactory.Click += new System.EventHandler(this.btnCodeFactory_Click);
      // 
      // miXmlToXmlDB
      // 
      this.miXmlToXmlDB.BeginGroup = true;
      this.miXmlToXmlDB.Image = Resources.ImportXMLHS;
      this.miXmlToXmlDB.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miXmlToXmlDB.Name = "miXmlToXmlDB";
      resources.ApplyResources(this.miXmlToXmlDB, "miXmlToXmlDB");
      this.miXmlToXmlDB.Click += new System.EventHandler(this.miXmlToXmlDB_Click);
      // 
      // biUserManager
      // 
      this.biUserManager.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.biUserManager.Image = Resources.users16_h;
      this.biUserManager.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.biUserManager.Name = "biUserManager";
      resources.ApplyResources(this.biUserManager, "biUserManager");
      this.biUserManager.Click += new System.EventHandler(this.btnUserManager_Click);
      // 
      // biHostInfo
      // 
      this.biHostInfo.BeginGroup = true;
      this.biHostInfo.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.biHostInfo.Image = Resources.DatabaseServer24;
      this.biHostInfo.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.biHostInfo.Name = "biHostInfo";
      resources.ApplyResources(this.biHostInfo, "biHostInfo");
      this.biHostInfo.Click += new System.EventHandler(this.btnHost_Click);
      // 
      // buttonItem7
      // 
      this.buttonItem7.AutoExpandOnClick = true;
      this.buttonItem7.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
      this.buttonItem7.Name = "buttonItem7";
      this.buttonItem7.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem8,
            this.buttonItem9,
            this.buttonItem10,
            this.buttonItem11,
            this.buttonItem12,
            this.buttonItem13,
            this.buttonItem16,
            this.buttonItem17,
            this.buttonItem18,
            this.buttonItem20,
            this.buttonItem33,
            this.colorPickerDropDown1});
      resources.ApplyResources(this.buttonItem7, "buttonItem7");
      // 
      // buttonItem8
      // 
      this.buttonItem8.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem8, "buttonItem8");
      this.buttonItem8.Name = "buttonItem8";
      this.buttonItem8.OptionGroup = "style";
      // 
      // buttonItem9
      // 
      this.buttonItem9.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem9, "buttonItem9");
      this.buttonItem9.Name = "buttonItem9";
      this.buttonItem9.OptionGroup = "style";
      // 
      // buttonItem10
      // 
      this.buttonItem10.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem10, "buttonItem10");
      this.buttonItem10.Name = "buttonItem10";
      this.buttonItem10.OptionGroup = "style";
      // 
      // buttonItem11
      // 
      this.buttonItem11.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem11, "buttonItem11");
      this.buttonItem11.Name = "buttonItem11";
      this.buttonItem11.OptionGroup = "style";
      // 
      // buttonItem12
      // 
      this.buttonItem12.Checked = true;
      this.buttonItem12.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem12, "buttonItem12");
      this.buttonItem12.Name = "buttonItem12";
      this.buttonItem12.OptionGroup = "style";
      // 
      // buttonItem13
      // 
      this.buttonItem13.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem13, "buttonItem13");
      this.buttonItem13.Name = "buttonItem13";
      this.buttonItem13.OptionGroup = "style";
      // 
      // buttonItem16
      // 
      this.buttonItem16.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem16, "buttonItem16");
      this.buttonItem16.Name = "buttonItem16";
      this.buttonItem16.OptionGroup = "style";
      // 
      // buttonItem17
      // 
      this.buttonItem17.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem17, "buttonItem17");
      this.buttonItem17.Name = "buttonItem17";
      this.buttonItem17.OptionGroup = "style";
      // 
      // buttonItem18
      // 
      this.buttonItem18.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem18, "buttonItem18");
      this.buttonItem18.Name = "buttonItem18";
      this.buttonItem18.OptionGroup = "style";
      // 
      // buttonItem20
      // 
      this.buttonItem20.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem20, "buttonItem20");
      this.buttonItem20.Name = "buttonItem20";
      this.buttonItem20.OptionGroup = "style";
      // 
      // buttonItem33
      // 
      this.buttonItem33.BeginGroup = true;
      this.buttonItem33.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem33.Name = "buttonItem33";
      this.buttonItem33.OptionGroup = "style";
      this.buttonItem33.SubItemsExpandWidth = 24;
      resources.ApplyResources(this.buttonItem33, "buttonItem33");
      // 
      // colorPickerDropDown1
      // 
      this.colorPickerDropDown1.BeginGroup = true;
      this.colorPickerDropDown1.Command = this.AppCommandTheme;
      this.colorPickerDropDown1.Name = "colorPickerDropDown1";
      resources.ApplyResources(this.colorPickerDropDown1, "colorPickerDropDown1");
      this.colorPickerDropDown1.SelectedColorChanged += new System.EventHandler(this.buttonStyleCustom_SelectedColorChanged);
      this.colorPickerDropDown1.ColorPreview += new DevComponents.DotNetBar.ColorPreviewEventHandler(this.buttonStyleCustom_ColorPreview);
      this.colorPickerDropDown1.ExpandChange += new System.EventHandler(this.buttonStyleCustom_ExpandChange);
      // 
      // buttonItem24
      // 
      this.buttonItem24.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem24.Image = Resources.Help;
      this.buttonItem24.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.buttonItem24.Name = "buttonItem24";
      resources.ApplyResources(this.buttonItem24, "buttonItem24");
      this.buttonItem24.Click += new System.EventHandler(this.biHelp_Click);
      // 
      // mibtnFeedback
      // 
      this.mibtnFeedback.Image = Resources.bug;
      this.mibtnFeedback.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.mibtnFeedback.Name = "mibtnFeedback";
      resources.ApplyResources(this.mibtnFeedback, "mibtnFeedback");
      this.mibtnFeedback.Click += new System.EventHandler(this.mibtnFeedback_Click);
      // 
      // miAbout
      // 
      this.miAbout.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miAbout.Image = Resources.info;
      this.miAbout.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miAbout.Name = "miAbout";
      resources.ApplyResources(this.miAbout, "miAbout");
      this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
      // 
      // miActivate
      // 
      this.miActivate.BeginGroup = true;
      this.miActivate.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miActivate.Image = Resources.key_yellow;
      this.miActivate.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miActivate.Name = "miActivate";
      resources.ApplyResources(this.miActivate, "miActivate");
      this.miActivate.Click += new System.EventHandler(this.biActivation_Click);
      // 
      // miLicInfo
      // 
      this.miLicInfo.Image = Resources.key_yellow;
      this.miLicInfo.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miLicInfo.Name = "miLicInfo";
      resources.ApplyResources(this.miLicInfo, "miLicInfo");
      this.miLicInfo.Click += new System.EventHandler(this.miLicInfo_Click);
      // 
      // miCheckUpdate
      // 
      this.miCheckUpdate.BeginGroup = true;
      this.miCheckUpdate.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miCheckUpdate.Image = Resources.agt_reload;
      this.miCheckUpdate.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miCheckUpdate.Name = "miCheckUpdate";
      resources.ApplyResources(this.miCheckUpdate, "miCheckUpdate");
      this.miCheckUpdate.Click += new System.EventHandler(this.biCheck_Click);
      // 
      // miHomepage
      // 
      this.miHomepage.BeginGroup = true;
      this.miHomepage.Image = Resources.gohome;
      this.miHomepage.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miHomepage.Name = "miHomepage";
      resources.ApplyResources(this.miHomepage, "miHomepage");
      this.miHomepage.Click += new System.EventHandler(this.btnHomePage_Click);
      // 
      // miSQLExport
      // 
      this.miSQLExport.BeginGroup = true;
      this.miSQLExport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miSQLExport.Image = Resources.sql_script_new16;
      this.miSQLExport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miSQLExport.Name = "miSQLExport";
      resources.ApplyResources(this.miSQLExport, "miSQLExport");
      this.miSQLExport.Click += new System.EventHandler(this.miSQLScriptExport_Click);
      // 
      // miDataExport
      // 
      this.miDataExport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.miDataExport.Image = Resources.export_data16_h;
      this.miDataExport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.miDataExport.Name = "miDataExport";
      resources.ApplyResources(this.miDataExport, "miDataExport");
      this.miDataExport.Click += new System.EventHandler(this.miDataExport_Click);
      // 
      // btnMapReduce
      // 
      this.btnMapReduce.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnMapReduce.Image = Resources.MapReduce16;
      this.btnMapReduce.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnMapReduce.Name = "btnMapReduce";
      resources.ApplyResources(this.btnMapReduce, "btnMapReduce");
      this.btnMapReduce.Click += new System.EventHandler(this.btnMapReduce_Click);
      // 
      // btnReports
      // 
      this.btnReports.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnReports.Image = Resources.Reports_Column_Chart_24;
      this.btnReports.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnReports.Name = "btnReports";
      resources.ApplyResources(this.btnReports, "btnReports");
      this.btnReports.Click += new System.EventHandler(this.btnReports_Click);
      // 
      // btnEntities
      // 
      this.btnEntities.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnEntities.Image = Resources.RelationshipsHS;
      this.btnEntities.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnEntities.Name = "btnEntities";
      resources.ApplyResources(this.btnEntities, "btnEntities");
      this.btnEntities.Click += new System.EventHandler(this.btnRelations_Click);
      // 
      // btnMonitor
      // 
      this.btnMonitor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnMonitor.Image = Resources.DatabaseMonitor24;
      this.btnMonitor.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnMonitor.Name = "btnMonitor";
      resources.ApplyResources(this.btnMonitor, "btnMonitor");
      this.btnMonitor.Click += new System.EventHandler(this.btnMonitor1_Click);
      // 
      // btnMongoQuery
      // 
      this.btnMongoQuery.Image = Resources.FindHS;
      this.btnMongoQuery.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnMongoQuery.Name = "btnMongoQuery";
      resources.ApplyResources(this.btnMongoQuery, "btnMongoQuery");
      this.btnMongoQuery.Click += new System.EventHandler(this.btnMongoQuery_Click);
      // 
      // btnGridFS
      // 
      this.btnGridFS.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnGridFS.Image = Resources.GridFS_16;
      this.btnGridFS.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnGridFS.Name = "btnGridFS";
      resources.ApplyResources(this.btnGridFS, "btnGridFS");
      this.btnGridFS.Click += new System.EventHandler(this.btnGridFS_Click);
      // 
      // btnQueryBuilder
      // 
      this.btnQueryBuilder.BeginGroup = true;
      this.btnQueryBuilder.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnQueryBuilder.Image = Resources.SqlQueryBuilder16;
      this.btnQueryBuilder.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnQueryBuilder.Name = "btnQueryBuilder";
      resources.ApplyResources(this.btnQueryBuilder, "btnQueryBuilder");
      this.btnQueryBuilder.Click += new System.EventHandler(this.biQueryBuilder_Click);
      // 
      // btnShell
      // 
      this.btnShell.Image = Resources.console24;
      this.btnShell.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnShell.Name = "btnShell";
      resources.ApplyResources(this.btnShell, "btnShell");
      this.btnShell.Click += new System.EventHandler(this.btnShell_Click);
      // 
      // btnLinqToDS
      // 
      this.btnLinqToDS.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnLinqToDS.Image = Resources.Lamda_16x162;
      this.btnLinqToDS.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnLinqToDS.Name = "btnLinqToDS";
      resources.ApplyResources(this.btnLinqToDS, "btnLinqToDS");
      this.btnLinqToDS.Click += new System.EventHandler(this.btnLinqQuery_Click);
      // 
      // btnLinqToEF
      // 
      this.btnLinqToEF.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnLinqToEF.Image = Resources.Datasource_Objects;
      this.btnLinqToEF.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnLinqToEF.Name = "btnLinqToEF";
      resources.ApplyResources(this.btnLinqToEF, "btnLinqToEF");
      this.btnLinqToEF.Click += new System.EventHandler(this.btnLinqToEF_Click);
      // 
      // btnJSONEditor
      // 
      this.btnJSONEditor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnJSONEditor.Image = Resources.Database_SQL_Script_24;
      this.btnJSONEditor.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnJSONEditor.Name = "btnJSONEditor";
      resources.ApplyResources(this.btnJSONEditor, "btnJSONEditor");
      this.btnJSONEditor.Click += new System.EventHandler(this.btnJsonQuery_Click);
      // 
      // btnSQLEditor
      // 
      this.btnSQLEditor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      resources.ApplyResources(this.btnSQLEditor, "btnSQLEditor");
      this.btnSQLEditor.Image = Resources.Datasource_SQL_Script_24;
      this.btnSQLEditor.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnSQLEditor.Name = "btnSQLEditor";
      this.btnSQLEditor.Click += new System.EventHandler(this.btnSqlQuery_Click);
      // 
      // btnOpenDb
      // 
      this.btnOpenDb.Image = Resources.DatabaseOpen_24;
      this.btnOpenDb.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnOpenDb.Name = "btnOpenDb";
      resources.ApplyResources(this.btnOpenDb, "btnOpenDb");
      this.btnOpenDb.Click += new System.EventHandler(this.btnOpenDb_Click);
      // 
      // btnConnect
      // 
      this.btnConnect.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnConnect.Image = Resources.connect24;
      this.btnConnect.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnConnect.Name = "btnConnect";
      resources.ApplyResources(this.btnConnect, "btnConnect");
      this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
      // 
      // btnDatabases
      // 
      this.btnDatabases.BeginGroup = true;
      this.btnDatabases.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnDatabases.Image = Resources.Databases_24;
      this.btnDatabases.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnDatabases.Name = "btnDatabases";
      resources.ApplyResources(this.btnDatabases, "btnDatabases");
      this.btnDatabases.Click += new System.EventHandler(this.biDatabases_Click);
      // 
      // btnTables
      // 
      this.btnTables.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnTables.Image = Resources.table24;
      this.btnTables.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnTables.Name = "btnTables";
      resources.ApplyResources(this.btnTables, "btnTables");
      this.btnTables.Click += new System.EventHandler(this.miTableManager_Click);
      // 
      // btnViews
      // 
      this.btnViews.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnViews.Image = Resources.view24_h;
      this.btnViews.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnViews.Name = "btnViews";
      resources.ApplyResources(this.btnViews, "btnViews");
      this.btnViews.Click += new System.EventHandler(this.miViewManager_Click);
      // 
      // btnProcedures
      // 
      this.btnProcedures.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnProcedures.Image = Resources.procedure24_h;
      this.btnProcedures.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnProcedures.Name = "btnProcedures";
      resources.ApplyResources(this.btnProcedures, "btnProcedures");
      this.btnProcedures.Click += new System.EventHandler(this.miProcManager_Click);
      // 
      // dockContainerItem2
      // 
      this.dockContainerItem2.Name = "dockContainerItem2";
      resources.ApplyResources(this.dockContainerItem2, "dockContainerItem2");
      // 
      // panelDockContainer5
      // 
      this.panelDockContainer5.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
      this.animator1.SetDecoration(this.panelDockContainer5, AnimatorNS.DecorationType.None);
      this.panelDockContainer5.DisabledBackColor = System.Drawing.Color.Empty;
      resources.ApplyResources(this.panelDockContainer5, "panelDockContainer5");
      this.panelDockContainer5.Name = "panelDockContainer5";
      this.panelDockContainer5.Style.Alignment = System.Drawing.StringAlignment.Center;
      this.panelDockContainer5.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
      this.panelDockContainer5.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.panelDockContainer5.Style.GradientAngle = 90;
      // 
      // buttonChangeStyle
      // 
      this.buttonChangeStyle.AutoExpandOnClick = true;
      this.buttonChangeStyle.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
      this.buttonChangeStyle.Name = "buttonChangeStyle";
      this.buttonChangeStyle.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonStyleMobile2014,
            this.buttonStyleMetro,
            this.buttonStyleOffice2010Blue,
            this.buttonStyleOffice2010Silver,
            this.buttonStyleOffice2010Black,
            this.buttonStyleVS2010,
            this.buttonItem62,
            this.buttonStyleOffice2007Blue,
            this.buttonStyleOffice2007Black,
            this.buttonStyleOffice2007Silver,
            this.buttonItem60,
            this.buttonVS2012Light,
            this.buttonStyleCustom});
      resources.ApplyResources(this.buttonChangeStyle, "buttonChangeStyle");
      // 
      // buttonStyleMobile2014
      // 
      this.buttonStyleMobile2014.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleMobile2014, "buttonStyleMobile2014");
      this.buttonStyleMobile2014.Name = "buttonStyleMobile2014";
      // 
      // buttonStyleMetro
      // 
      this.buttonStyleMetro.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleMetro, "buttonStyleMetro");
      this.buttonStyleMetro.Name = "buttonStyleMetro";
      this.buttonStyleMetro.OptionGroup = "style";
      // 
      // RibbonStateCommand
      // 
      this.RibbonStateCommand.Name = "RibbonStateCommand";
      this.RibbonStateCommand.Executed += new System.EventHandler(this.RibbonStateCommand_Executed);
      // 
      // buttonStyleOffice2010Blue
      // 
      this.buttonStyleOffice2010Blue.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2010Blue, "buttonStyleOffice2010Blue");
      this.buttonStyleOffice2010Blue.Name = "buttonStyleOffice2010Blue";
      this.buttonStyleOffice2010Blue.OptionGroup = "style";
      // 
      // buttonStyleOffice2010Silver
      // 
      this.buttonStyleOffice2010Silver.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2010Silver, "buttonStyleOffice2010Silver");
      this.buttonStyleOffice2010Silver.Name = "buttonStyleOffice2010Silver";
      this.buttonStyleOffice2010Silver.OptionGroup = "style";
      // 
      // buttonStyleOffice2010Black
      // 
      this.buttonStyleOffice2010Black.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2010Black, "buttonStyleOffice2010Black");
      this.buttonStyleOffice2010Black.Name = "buttonStyleOffice2010Black";
      this.buttonStyleOffice2010Black.OptionGroup = "style";
      // 
      // buttonStyleVS2010
      // 
      this.buttonStyleVS2010.Checked = true;
      this.buttonStyleVS2010.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleVS2010, "buttonStyleVS2010");
      this.buttonStyleVS2010.Name = "buttonStyleVS2010";
      this.buttonStyleVS2010.OptionGroup = "style";
      // 
      // buttonItem62
      // 
      this.buttonItem62.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem62, "buttonItem62");
      this.buttonItem62.Name = "buttonItem62";
      this.buttonItem62.OptionGroup = "style";
      // 
      // buttonStyleOffice2007Blue
      // 
      this.buttonStyleOffice2007Blue.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2007Blue, "buttonStyleOffice2007Blue");
      this.buttonStyleOffice2007Blue.Name = "buttonStyleOffice2007Blue";
      this.buttonStyleOffice2007Blue.OptionGroup = "style";
      // 
      // buttonStyleOffice2007Black
      // 
      this.buttonStyleOffice2007Black.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2007Black, "buttonStyleOffice2007Black");
      this.buttonStyleOffice2007Black.Name = "buttonStyleOffice2007Black";
      this.buttonStyleOffice2007Black.OptionGroup = "style";
      // 
      // buttonStyleOffice2007Silver
      // 
      this.buttonStyleOffice2007Silver.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonStyleOffice2007Silver, "buttonStyleOffice2007Silver");
      this.buttonStyleOffice2007Silver.Name = "buttonStyleOffice2007Silver";
      this.buttonStyleOffice2007Silver.OptionGroup = "style";
      // 
      // buttonItem60
      // 
      this.buttonItem60.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonItem60, "buttonItem60");
      this.buttonItem60.Name = "buttonItem60";
      this.buttonItem60.OptionGroup = "style";
      // 
      // buttonVS2012Light
      // 
      this.buttonVS2012Light.Command = this.AppCommandTheme;
      resources.ApplyResources(this.buttonVS2012Light, "buttonVS2012Light");
      this.buttonVS2012Light.Name = "buttonVS2012Light";
      // 
      // buttonStyleCustom
      // 
      this.buttonStyleCustom.BeginGroup = true;
      this.buttonStyleCustom.Command = this.AppCommandTheme;
      this.buttonStyleCustom.Name = "buttonStyleCustom";
      resources.ApplyResources(this.buttonStyleCustom, "buttonStyleCustom");
      this.buttonStyleCustom.SelectedColorChanged += new System.EventHandler(this.buttonStyleCustom_SelectedColorChanged);
      this.buttonStyleCustom.ColorPreview += new DevComponents.DotNetBar.ColorPreviewEventHandler(this.buttonStyleCustom_ColorPreview);
      this.buttonStyleCustom.ExpandChange += new System.EventHandler(this.buttonStyleCustom_ExpandChange);
      // 
      // styleManager1
      // 
      this.styleManager1.ManagerStyle = DevComponents.DotNetBar.eStyle.Windows7Blue;
      this.styleManager1.MetroColorParameters = new DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(163)))), ((int)(((byte)(26))))));
      // 
      // ribbonControl1
      // 
      this.ribbonControl1.BackgroundImage = Resources.ribbonControl1_BackgroundImage;
      this.ribbonControl1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonControl1.CaptionVisible = true;
      this.ribbonControl1.Controls.Add(this.ribbonPanelHome);
      this.ribbonControl1.Controls.Add(this.ribbonPanelImport);
      this.ribbonControl1.Controls.Add(this.ribbonPanelHelp);
      this.ribbonControl1.Controls.Add(this.ribbonPanel2);
      this.ribbonControl1.Controls.Add(this.ribbonPanelExport);
      this.ribbonControl1.Controls.Add(this.ribbonPanelMongoDB);
      this.animator1.SetDecoration(this.ribbonControl1, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonControl1, "ribbonControl1");
      this.ribbonControl1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.applicationButton1,
            this.ribbonTabItemHome,
            this.ribbonTabItemMongoDB,
            this.ribbonTabItemExpImp,
            this.ribbonTabItemData,
            this.ribbonTabItemTools,
            this.ribbonTabItemHelp,
            this.buttonChangeStyle,
            this.switchButtonItem1});
      this.ribbonControl1.KeyTipsFont = new System.Drawing.Font("Tahoma", 7F);
      this.ribbonControl1.Name = "ribbonControl1";
      this.ribbonControl1.QuickToolbarItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem39});
      this.ribbonControl1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonControl1.SystemText.MaximizeRibbonText = resources.GetString("ribbonControl1.SystemText.MaximizeRibbonText");
      this.ribbonControl1.SystemText.MinimizeRibbonText = resources.GetString("ribbonControl1.SystemText.MinimizeRibbonText");
      this.ribbonControl1.SystemText.QatAddItemText = resources.GetString("ribbonControl1.SystemText.QatAddItemText");
      this.ribbonControl1.SystemText.QatCustomizeMenuLabel = resources.GetString("ribbonControl1.SystemText.QatCustomizeMenuLabel");
      this.ribbonControl1.SystemText.QatCustomizeText = resources.GetString("ribbonControl1.SystemText.QatCustomizeText");
      this.ribbonControl1.SystemText.QatDialogAddButton = resources.GetString("ribbonControl1.SystemText.QatDialogAddButton");
      this.ribbonControl1.SystemText.QatDialogCancelButton = resources.GetString("ribbonControl1.SystemText.QatDialogCancelButton");
      this.ribbonControl1.SystemText.QatDialogCaption = resources.GetString("ribbonControl1.SystemText.QatDialogCaption");
      this.ribbonControl1.SystemText.QatDialogCategoriesLabel = resources.GetString("ribbonControl1.SystemText.QatDialogCategoriesLabel");
      this.ribbonControl1.SystemText.QatDialogOkButton = resources.GetString("ribbonControl1.SystemText.QatDialogOkButton");
      this.ribbonControl1.SystemText.QatDialogPlacementCheckbox = resources.GetString("ribbonControl1.SystemText.QatDialogPlacementCheckbox");
      this.ribbonControl1.SystemText.QatDialogRemoveButton = resources.GetString("ribbonControl1.SystemText.QatDialogRemoveButton");
      this.ribbonControl1.SystemText.QatPlaceAboveRibbonText = resources.GetString("ribbonControl1.SystemText.QatPlaceAboveRibbonText");
      this.ribbonControl1.SystemText.QatPlaceBelowRibbonText = resources.GetString("ribbonControl1.SystemText.QatPlaceBelowRibbonText");
      this.ribbonControl1.SystemText.QatRemoveItemText = resources.GetString("ribbonControl1.SystemText.QatRemoveItemText");
      this.ribbonControl1.TabGroupHeight = 14;
      // 
      // ribbonPanelHome
      // 
      this.ribbonPanelHome.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanelHome.Controls.Add(this.ribbonBarSQL);
      this.ribbonPanelHome.Controls.Add(this.ribbonBarHome);
      this.ribbonPanelHome.Controls.Add(this.ribbonBarObjects);
      this.animator1.SetDecoration(this.ribbonPanelHome, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanelHome, "ribbonPanelHome");
      this.ribbonPanelHome.Name = "ribbonPanelHome";
      this.ribbonPanelHome.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelHome.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelHome.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBarSQL
      // 
      this.ribbonBarSQL.AutoOverflowEnabled = true;
      this.ribbonBarSQL.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarSQL.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarSQL.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarSQL, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarSQL, "ribbonBarSQL");
      this.ribbonBarSQL.DragDropSupport = true;
      this.ribbonBarSQL.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnLinqToDS,
            this.btnLinqToEF,
            this.btnQueryBuilder,
            this.btnShell,
            this.btnSQLEditor});
      this.ribbonBarSQL.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarSQL.Name = "ribbonBarSQL";
      this.ribbonBarSQL.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarSQL.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarSQL.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarSQL.TitleVisible = false;
      // 
      // ribbonBarHome
      // 
      this.ribbonBarHome.AutoOverflowEnabled = true;
      this.ribbonBarHome.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHome.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHome.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarHome, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarHome, "ribbonBarHome");
      this.ribbonBarHome.DragDropSupport = true;
      this.ribbonBarHome.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnReports,
            this.btnEntities,
            this.btnBackupManager,
            this.btnMonitor,
            this.biHostInfo});
      this.ribbonBarHome.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarHome.Name = "ribbonBarHome";
      this.ribbonBarHome.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarHome.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHome.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHome.TitleVisible = false;
      // 
      // ribbonBarObjects
      // 
      this.ribbonBarObjects.AutoOverflowEnabled = true;
      this.ribbonBarObjects.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarObjects.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarObjects.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarObjects, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarObjects, "ribbonBarObjects");
      this.ribbonBarObjects.DragDropSupport = true;
      this.ribbonBarObjects.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnOpenDb,
            this.btnConnect,
            this.btnDatabases,
            this.btnTables,
            this.btnViews,
            this.btnProcedures});
      this.ribbonBarObjects.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarObjects.Name = "ribbonBarObjects";
      this.ribbonBarObjects.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarObjects.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarObjects.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarObjects.TitleVisible = false;
      // 
      // ribbonPanelImport
      // 
      this.ribbonPanelImport.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanelImport.Controls.Add(this.ribbonBar2);
      this.ribbonPanelImport.Controls.Add(this.ribbonBarMain);
      this.ribbonPanelImport.Controls.Add(this.ribbonBarAdmin);
      this.ribbonPanelImport.Controls.Add(this.ribbonBarTools);
      this.animator1.SetDecoration(this.ribbonPanelImport, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanelImport, "ribbonPanelImport");
      this.ribbonPanelImport.Name = "ribbonPanelImport";
      this.ribbonPanelImport.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelImport.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelImport.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBar2
      // 
      this.ribbonBar2.AutoOverflowEnabled = true;
      this.ribbonBar2.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar2.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBar2, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBar2, "ribbonBar2");
      this.ribbonBar2.DragDropSupport = true;
      this.ribbonBar2.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnSettings});
      this.ribbonBar2.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBar2.Name = "ribbonBar2";
      this.ribbonBar2.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBar2.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar2.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar2.TitleVisible = false;
      // 
      // btnSettings
      // 
      this.btnSettings.BeginGroup = true;
      this.btnSettings.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnSettings.Image = Resources.settings_16;
      this.btnSettings.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnSettings.Name = "btnSettings";
      this.btnSettings.SubItemsExpandWidth = 14;
      resources.ApplyResources(this.btnSettings, "btnSettings");
      this.btnSettings.Click += new System.EventHandler(this.miOptions_Click);
      // 
      // ribbonBarMain
      // 
      this.ribbonBarMain.AutoOverflowEnabled = true;
      this.ribbonBarMain.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMain.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMain.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarMain, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarMain, "ribbonBarMain");
      this.ribbonBarMain.DragDropSupport = true;
      this.ribbonBarMain.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miMaintenance});
      this.ribbonBarMain.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarMain.Name = "ribbonBarMain";
      this.ribbonBarMain.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarMain.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMain.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMain.TitleVisible = false;
      // 
      // ribbonBarAdmin
      // 
      this.ribbonBarAdmin.AutoOverflowEnabled = true;
      this.ribbonBarAdmin.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarAdmin.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarAdmin.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarAdmin, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarAdmin, "ribbonBarAdmin");
      this.ribbonBarAdmin.DragDropSupport = true;
      this.ribbonBarAdmin.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.biUserManager});
      this.ribbonBarAdmin.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarAdmin.Name = "ribbonBarAdmin";
      this.ribbonBarAdmin.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarAdmin.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarAdmin.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarAdmin.TitleVisible = false;
      // 
      // ribbonBarTools
      // 
      this.ribbonBarTools.AutoOverflowEnabled = true;
      this.ribbonBarTools.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarTools.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarTools.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarTools, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarTools, "ribbonBarTools");
      this.ribbonBarTools.DragDropSupport = true;
      this.ribbonBarTools.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miXmlToXmlDB,
            this.miCodeFactory});
      this.ribbonBarTools.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarTools.Name = "ribbonBarTools";
      this.ribbonBarTools.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarTools.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarTools.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarTools.TitleVisible = false;
      // 
      // ribbonPanelHelp
      // 
      this.ribbonPanelHelp.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanelHelp.Controls.Add(this.ribbonBarHelp);
      this.animator1.SetDecoration(this.ribbonPanelHelp, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanelHelp, "ribbonPanelHelp");
      this.ribbonPanelHelp.Name = "ribbonPanelHelp";
      this.ribbonPanelHelp.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelHelp.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelHelp.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBarHelp
      // 
      this.ribbonBarHelp.AutoOverflowEnabled = true;
      this.ribbonBarHelp.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHelp.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHelp.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarHelp, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarHelp, "ribbonBarHelp");
      this.ribbonBarHelp.DragDropSupport = true;
      this.ribbonBarHelp.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miHomepage,
            this.miLicInfo,
            this.miCheckUpdate,
            this.miActivate,
            this.buttonItem24,
            this.mibtnFeedback,
            this.miAbout});
      this.ribbonBarHelp.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarHelp.Name = "ribbonBarHelp";
      this.ribbonBarHelp.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarHelp.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHelp.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarHelp.TitleVisible = false;
      // 
      // ribbonPanel2
      // 
      this.ribbonPanel2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanel2.Controls.Add(this.ribbonBar1);
      this.animator1.SetDecoration(this.ribbonPanel2, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanel2, "ribbonPanel2");
      this.ribbonPanel2.Name = "ribbonPanel2";
      this.ribbonPanel2.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanel2.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanel2.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBar1
      // 
      this.ribbonBar1.AutoOverflowEnabled = true;
      this.ribbonBar1.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar1.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBar1, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBar1, "ribbonBar1");
      this.ribbonBar1.DragDropSupport = true;
      this.ribbonBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnFindReplace,
            this.btnFullTextSearch,
            this.btnAdvSearch});
      this.ribbonBar1.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBar1.Name = "ribbonBar1";
      this.ribbonBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBar1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar1.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBar1.TitleVisible = false;
      // 
      // btnFindReplace
      // 
      this.btnFindReplace.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnFindReplace.Image = Resources.Edit_Find_Replace_24;
      this.btnFindReplace.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnFindReplace.Name = "btnFindReplace";
      resources.ApplyResources(this.btnFindReplace, "btnFindReplace");
      this.btnFindReplace.SubItemsExpandWidth = 14;
      this.btnFindReplace.Click += new System.EventHandler(this.btnReplace_Click);
      // 
      // btnFullTextSearch
      // 
      this.btnFullTextSearch.BeginGroup = true;
      this.btnFullTextSearch.Image = Resources.search_b;
      this.btnFullTextSearch.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnFullTextSearch.Name = "btnFullTextSearch";
      resources.ApplyResources(this.btnFullTextSearch, "btnFullTextSearch");
      this.btnFullTextSearch.Click += new System.EventHandler(this.miFullTextSearch_Click);
      // 
      // btnAdvSearch
      // 
      this.btnAdvSearch.BeginGroup = true;
      this.btnAdvSearch.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnAdvSearch.Image = Resources.Datasource_Search_24;
      this.btnAdvSearch.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnAdvSearch.Name = "btnAdvSearch";
      resources.ApplyResources(this.btnAdvSearch, "btnAdvSearch");
      this.btnAdvSearch.SubItemsExpandWidth = 14;
      this.btnAdvSearch.Click += new System.EventHandler(this.btnSearch_Click);
      // 
      // ribbonPanelExport
      // 
      this.ribbonPanelExport.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanelExport.Controls.Add(this.ribbonBarImport);
      this.ribbonPanelExport.Controls.Add(this.ribbonBarExport);
      this.ribbonPanelExport.Controls.Add(this.ribbonBarPackage);
      this.animator1.SetDecoration(this.ribbonPanelExport, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanelExport, "ribbonPanelExport");
      this.ribbonPanelExport.Name = "ribbonPanelExport";
      this.ribbonPanelExport.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelExport.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelExport.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBarImport
      // 
      this.ribbonBarImport.AutoOverflowEnabled = true;
      this.ribbonBarImport.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarImport.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarImport.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarImport, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarImport, "ribbonBarImport");
      this.ribbonBarImport.DragDropSupport = true;
      this.ribbonBarImport.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miBulkImport,
            this.btnXmlImport,
            this.btnCsvImport,
            this.btnExcelImport,
            this.btnDataImportFromConn});
      this.ribbonBarImport.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarImport.Name = "ribbonBarImport";
      this.ribbonBarImport.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarImport.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarImport.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarImport.TitleVisible = false;
      // 
      // btnXmlImport
      // 
      this.btnXmlImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnXmlImport.Image = Resources.XMLFileHS;
      this.btnXmlImport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnXmlImport.Name = "btnXmlImport";
      this.btnXmlImport.SubItemsExpandWidth = 14;
      resources.ApplyResources(this.btnXmlImport, "btnXmlImport");
      this.btnXmlImport.Click += new System.EventHandler(this.btnImportXml_Click);
      // 
      // btnCsvImport
      // 
      this.btnCsvImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnCsvImport.Image = Resources.IconCSV16;
      this.btnCsvImport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnCsvImport.Name = "btnCsvImport";
      this.btnCsvImport.SubItemsExpandWidth = 14;
      resources.ApplyResources(this.btnCsvImport, "btnCsvImport");
      this.btnCsvImport.Click += new System.EventHandler(this.btnImportCsv_Click);
      // 
      // btnExcelImport
      // 
      this.btnExcelImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnExcelImport.Image = Resources.IconExcel16;
      this.btnExcelImport.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnExcelImport.Name = "btnExcelImport";
      this.btnExcelImport.SubItemsExpandWidth = 14;
      resources.ApplyResources(this.btnExcelImport, "btnExcelImport");
      this.btnExcelImport.Click += new System.EventHandler(this.btnExcelImport_Click);
      // 
      // btnDataImportFromConn
      // 
      this.btnDataImportFromConn.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnDataImportFromConn.Image = Resources.ImportData;
      this.btnDataImportFromConn.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnDataImportFromConn.Name = "btnDataImportFromConn";
      this.btnDataImportFromConn.SubItemsExpandWidth = 14;
      resources.ApplyResources(this.btnDataImportFromConn, "btnDataImportFromConn");
      this.btnDataImportFromConn.Click += new System.EventHandler(this.btnDataImportFromConn_Click);
      // 
      // ribbonBarExport
      // 
      this.ribbonBarExport.AutoOverflowEnabled = true;
      this.ribbonBarExport.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarExport.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarExport.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarExport, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarExport, "ribbonBarExport");
      this.ribbonBarExport.DragDropSupport = true;
      this.ribbonBarExport.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miSQLExport,
            this.miDataExport});
      this.ribbonBarExport.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarExport.Name = "ribbonBarExport";
      this.ribbonBarExport.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarExport.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarExport.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarExport.TitleVisible = false;
      // 
      // ribbonBarPackage
      // 
      this.ribbonBarPackage.AutoOverflowEnabled = true;
      this.ribbonBarPackage.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarPackage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarPackage.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarPackage, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarPackage, "ribbonBarPackage");
      this.ribbonBarPackage.DragDropSupport = true;
      this.ribbonBarPackage.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.miPackageExport,
            this.miPackageImport});
      this.ribbonBarPackage.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarPackage.Name = "ribbonBarPackage";
      this.ribbonBarPackage.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarPackage.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarPackage.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarPackage.TitleVisible = false;
      // 
      // ribbonPanelMongoDB
      // 
      this.ribbonPanelMongoDB.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonPanelMongoDB.Controls.Add(this.ribbonBarMongoDB);
      this.ribbonPanelMongoDB.Controls.Add(this.ribbonBarMongo);
      this.animator1.SetDecoration(this.ribbonPanelMongoDB, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonPanelMongoDB, "ribbonPanelMongoDB");
      this.ribbonPanelMongoDB.Name = "ribbonPanelMongoDB";
      this.ribbonPanelMongoDB.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelMongoDB.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonPanelMongoDB.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // ribbonBarMongoDB
      // 
      this.ribbonBarMongoDB.AutoOverflowEnabled = true;
      this.ribbonBarMongoDB.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongoDB.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongoDB.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarMongoDB, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarMongoDB, "ribbonBarMongoDB");
      this.ribbonBarMongoDB.DragDropSupport = true;
      this.ribbonBarMongoDB.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnJSONBuilder,
            this.btnJSONEditor});
      this.ribbonBarMongoDB.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarMongoDB.Name = "ribbonBarMongoDB";
      this.ribbonBarMongoDB.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarMongoDB.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongoDB.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongoDB.TitleVisible = false;
      // 
      // btnJSONBuilder
      // 
      this.btnJSONBuilder.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.btnJSONBuilder.Image = Resources.jsonedit_16;
      this.btnJSONBuilder.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
      this.btnJSONBuilder.Name = "btnJSONBuilder";
      resources.ApplyResources(this.btnJSONBuilder, "btnJSONBuilder");
      this.btnJSONBuilder.SubItemsExpandWidth = 14;
      this.btnJSONBuilder.Click += new System.EventHandler(this.biJsonQueryBuilder_Click);
      // 
      // ribbonBarMongo
      // 
      this.ribbonBarMongo.AutoOverflowEnabled = true;
      this.ribbonBarMongo.BackgroundMouseOverStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongo.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongo.ContainerControlProcessDialogKey = true;
      this.animator1.SetDecoration(this.ribbonBarMongo, AnimatorNS.DecorationType.None);
      resources.ApplyResources(this.ribbonBarMongo, "ribbonBarMongo");
      this.ribbonBarMongo.DragDropSupport = true;
      this.ribbonBarMongo.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnMongoQuery,
            this.btnMapReduce,
            this.btnGridFS});
      this.ribbonBarMongo.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
      this.ribbonBarMongo.Name = "ribbonBarMongo";
      this.ribbonBarMongo.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
      this.ribbonBarMongo.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongo.TitleStyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.ribbonBarMongo.TitleVisible = false;
      // 
      // applicationButton1
      // 
      this.applicationButton1.AutoExpandOnClick = true;
      this.applicationButton1.CanCustomize = false;
      this.applicationButton1.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Standard;
      this.applicationButton1.Image = Resources.Datasource_Objects;
      this.applicationButton1.ImagePaddingHorizontal = 0;
      this.applicationButton1.ImagePaddingVertical = 0;
      this.applicationButton1.Name = "applicationButton1";
      this.applicationButton1.ShowSubItems = false;
      this.applicationButton1.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer1});
      resources.ApplyResources(this.applicationButton1, "applicationButton1");
      // 
      // itemContainer1
      // 
      this.itemContainer1.BackgroundStyle.Class = "RibbonFileMenuContainer";
      this.itemContainer1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.itemContainer1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
      this.itemContainer1.Name = "itemContainer1";
      this.itemContainer1.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer2});
      this.itemContainer1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // itemContainer2
      // 
      this.itemContainer2.BackgroundStyle.Class = "RibbonFileMenuTwoColumnContainer";
      this.itemContainer2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.itemContainer2.ItemSpacing = 0;
      this.itemContainer2.Name = "itemContainer2";
      this.itemContainer2.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainerFile,
            this.galleryContainerFiles});
      this.itemContainer2.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // itemContainerFile
      // 
      this.itemContainerFile.BackgroundStyle.Class = "RibbonFileMenuColumnOneContainer";
      this.itemContainerFile.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.itemContainerFile.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
      this.itemContainerFile.MinimumSize = new System.Drawing.Size(120, 0);
      this.itemContainerFile.Name = "itemContainerFile";
      this.itemContainerFile.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem27,
            this.buttonItem28,
            this.buttonItem29,
            this.miSaveAsProject,
            this.miRecentProjects,
            this.buttonItem5,
            this.buttonItem6});
      this.itemContainerFile.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // buttonItem27
      // 
      this.buttonItem27.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem27.Image = ((System.Drawing.Image)(resources.GetObject("buttonItem27.Image")));
      this.buttonItem27.Name = "buttonItem27";
      this.buttonItem27.SubItemsExpandWidth = 24;
      resources.ApplyResources(this.buttonItem27, "buttonItem27");
      this.buttonItem27.Click += new System.EventHandler(this.btnNewProject_Click_1);
      // 
      // buttonItem28
      // 
      this.buttonItem28.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem28.Image = ((System.Drawing.Image)(resources.GetObject("buttonItem28.Image")));
      this.buttonItem28.Name = "buttonItem28";
      this.buttonItem28.SubItemsExpandWidth = 24;
      resources.ApplyResources(this.buttonItem28, "buttonItem28");
      this.buttonItem28.Click += new System.EventHandler(this.btnOpenProject_Click);
      // 
      // buttonItem29
      // 
      this.buttonItem29.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
      this.buttonItem29.Image = ((System.Drawing.Image)(resources.GetObject("buttonItem29.Image")));
      this.buttonItem29.Name = "buttonItem29";
      this.buttonItem29.SubItemsExpandWidth = 24;
      resources.ApplyResources(this.buttonItem29, "buttonItem29");
      this.buttonItem29.Click += new System.EventHandler(this.btnSaveProject_Click);
      // 
      // galleryContainerFiles
      // 
      this.galleryContainerFiles.BackgroundStyle.Class = "RibbonFileMenuColumnTwoContainer";
      this.galleryContainerFiles.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.galleryContainerFiles.DefaultSize = new System.Drawing.Size(250, 58);
      this.galleryContainerFiles.EnableGalleryPopup = false;
      this.galleryContainerFiles.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
      this.galleryContainerFiles.MinimumSize = new System.Drawing.Size(180, 240);
      this.galleryContainerFiles.MultiLine = false;
      this.galleryContainerFiles.Name = "galleryContainerFiles";
      this.galleryContainerFiles.PopupUsesStandardScrollbars = false;
      this.galleryContainerFiles.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labelItem8});
      this.galleryContainerFiles.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      // 
      // labelItem8
      // 
      this.labelItem8.BorderSide = DevComponents.DotNetBar.eBorderSide.Bottom;
      this.labelItem8.BorderType = DevComponents.DotNetBar.eBorderType.Etched;
      this.labelItem8.CanCustomize = false;
      this.labelItem8.ForeColor = System.Drawing.SystemColors.ControlText;
      this.labelItem8.Name = "labelItem8";
      this.labelItem8.PaddingBottom = 2;
      this.labelItem8.PaddingTop = 2;
      this.labelItem8.Stretch = true;
      resources.ApplyResources(this.labelItem8, "labelItem8");
      // 
      // ribbonTabItemHome
      // 
      this.ribbonTabItemHome.Checked = true;
      this.ribbonTabItemHome.Name = "ribbonTabItemHome";
      this.ribbonTabItemHome.Panel = this.ribbonPanelHome;
      resources.ApplyResources(this.ribbonTabItemHome, "ribbonTabItemHome");
      // 
      // ribbonTabItemMongoDB
      // 
      this.ribbonTabItemMongoDB.Name = "ribbonTabItemMongoDB";
      this.ribbonTabItemMongoDB.Panel = this.ribbonPanelMongoDB;
      resources.ApplyResources(this.ribbonTabItemMongoDB, "ribbonTabItemMongoDB");
      // 
      // ribbonTabItemExpImp
      // 
      this.ribbonTabItemExpImp.Name = "ribbonTabItemExpImp";
      this.ribbonTabItemExpImp.Panel = this.ribbonPanelExport;
      resources.ApplyResources(this.ribbonTabItemExpImp, "ribbonTabItemExpImp");
      // 
      // ribbonTabItemData
      // 
      this.ribbonTabItemData.Name = "ribbonTabItemData";
      this.ribbonTabItemData.Panel = this.ribbonPanel2;
      resources.ApplyResources(this.ribbonTabItemData, "ribbonTabItemData");
      // 
      // ribbonTabItemTools
      // 
      this.ribbonTabItemTools.Name = "ribbonTabItemTools";
      this.ribbonTabItemTools.Panel = this.ribbonPanelImport;
      resources.ApplyResources(this.ribbonTabItemTools, "ribbonTabItemTools");
      // 
      // ribbonTabItemHelp
      // 
      this.ribbonTabItemHelp.Name = "ribbonTabItemHelp";
      this.ribbonTabItemHelp.Panel = this.ribbonPanelHelp;
      resources.ApplyResources(this.ribbonTabItemHelp, "ribbonTabItemHelp");
      // 
      // switchButtonItem1
      // 
      this.switchButtonItem1.ButtonHeight = 20;
      this.switchButtonItem1.ButtonWidth = 62;
      this.switchButtonItem1.Command = this.RibbonStateCommand;
      this.switchButtonItem1.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
      this.switchButtonItem1.Margin.Bottom = 2;
      this.switchButtonItem1.Margin.Left = 4;
      this.switchButtonItem1.Name = "switchButtonItem1";
      resources.ApplyResources(this.switchButtonItem1, "switchButtonItem1");
      // 
      // buttonItem39
      // 
      this.buttonItem39.Image = Resources.save;
      this.buttonItem39.Name = "buttonItem39";
      resources.ApplyResources(this.buttonItem39, "buttonItem39");
      this.buttonItem39.Click += new System.EventHandler(this.btnSaveProject_Click);
      // 
      // animator1
      // 
      this.animator1.AnimationType = AnimatorNS.AnimationType.VertSlide;
      this.animator1.Cursor = null;
      animation1.AnimateOnlyDifferences = true;
      animation1.BlindCoeff = ((System.Drawing.PointF)(resources.GetObject("animation1.BlindCoeff")));
      animation1.LeafCoeff = 0F;
      animation1.MaxTime = 1F;
      animation1.MinTime = 0F;
      animation1.MosaicCoeff = ((System.Drawing.PointF)(resources.GetObject("animation1.MosaicCoeff")));
      animation1.MosaicShift = ((System.Drawing.PointF)(resources.GetObject("animation1.MosaicShift")));
      animation1.MosaicSize = 0;
      animation1.Padding = new System.Windows.Forms.Padding(0);
      animation1.RotateCoeff = 0F;
      animation1.RotateLimit = 0F;
      animation1.ScaleCoeff = ((System.Drawing.PointF)(resources.GetObject("animation1.ScaleCoeff")));
      animation1.SlideCoeff = ((System.Drawing.PointF)(resources.GetObject("animation1.SlideCoeff")));
      animation1.TimeCoeff = 0F;
      animation1.TransparencyCoeff = 0F;
      this.animator1.DefaultAnimation = animation1;
      // 
      // MainFrame
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
      this.Controls.Add(this.dockSite9);
      this.Controls.Add(this.dockSite2);
      this.Controls.Add(this.dockSiteRight);
      this.Controls.Add(this.ribbonControl1);
      this.Controls.Add(this.barStatus);
      this.Controls.Add(this.dockSite3);
      this.Controls.Add(this.dockSite4);
      this.Controls.Add(this.dockSite5);
      this.Controls.Add(this.dockSite6);
      this.Controls.Add(this.dockSite7);
      this.Controls.Add(this.dockSite8);
      this.animator1.SetDecoration(this, AnimatorNS.DecorationType.None);
      this.Name = "MainFrame";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrame_Closing);
      this.Load += new System.EventHandler(this.MainFrame_Loading);
      this.Shown += new System.EventHandler(this.MainFrame_Shown);
      ((System.ComponentModel.ISupportInitialize)(this.barStatus)).EndInit();
      this.dockSite9.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.workBench)).EndInit();
      this.workBench.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.contextMenuBar1)).EndInit();
      this.dockSiteRight.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.bar3)).EndInit();
      this.bar3.ResumeLayout(false);
      this.ribbonControl1.ResumeLayout(false);
      this.ribbonControl1.PerformLayout();
      this.ribbonPanelHome.ResumeLayout(false);
      this.ribbonPanelImport.ResumeLayout(false);
      this.ribbonPanelHelp.ResumeLayout(false);
      this.ribbonPanel2.ResumeLayout(false);
      this.ribbonPanelExport.ResumeLayout(false);
      this.ribbonPanelMongoDB.ResumeLayout(false);
      this.ResumeLayout(false);

    }

  } // end of class
}
