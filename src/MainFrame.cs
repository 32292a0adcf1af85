/*
 * Declares the main ribbon window as a partial class whose single instance implements the project,
 * project-storage, connection, main, data, service, report, framework-provider, progress-bar,
 * editor and file-system interfaces, so code holding the form can reach any of those services
 * through it. This part holds no logic apart from Dispose. It declares the managers and controls
 * the window owns, the script and query engine references, the file-dialog filter strings, a few
 * state flags, and the fields for the ribbon, dock and menu items. None of the instance fields
 * shown here has an initializer except the four bool flags, which start false.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Cymevio.Common.Framework.Services;
using Cymevio.Framework.Services;
using DevComponents.DotNetBar;
using Cymevio.Database;
using Cymevio.Database.Query;
using Cymevio.Database.Shared;
using System.Drawing.Drawing2D;
using System.IO;
using Cymevio.Database.Query.Engine.Linq;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Logic.Property;

namespace Cymevio.Database.Main {
    using Cymevio.Database.Main.Logic;
    using Cymevio.Database.Main.Controls;
    using Cymevio.Database.Main.Data.Settings;
    using Cymevio.Database.Query.Engine;

    #region Main Form : MainFrame
    public partial class MainFrame : DevComponents.DotNetBar.RibbonForm, Cymevio.Database.Main.Service.IProjectService, Cymevio.Common.Framework.Services.IProjectStorageService, IConnectionService, Cymevio.Database.Main.Service.IMainService, Cymevio.Database.Main.Service.IDataService, Cymevio.Database.Main.Service.IService, Cymevio.Framework.Services.IReportService, Cymevio.Framework.Services.IFrameworkServiceProvider, Cymevio.Framework.Services.IProgressBarService, Cymevio.Database.Query.IEditorService, Cymevio.Framework.Services.IFileSystem {
        /// <summary>
        /// Private manager reference with no initializer, so it is null until some code of this
        /// class assigns it; other classes cannot reach it through the form the way they can reach
        /// the public AppManager field below.
        /// </summary>
        ProjectManager projectManager;
        /// <summary>
        /// Public, writable fields such as this one, configManager, serverControl, projectControl
        /// and AnimaHelper can be read and also replaced by any code holding the form, so a caller
        /// that swaps one changes what every other user of the form sees.
        /// </summary>
        public ApplicationManager AppManager;
        GeneralSettings settings;
        public ConfigManager configManager;
        public ServerControl serverControl;
        public ProjectControl projectControl;
        public AnimationHelper AnimaHelper;
        /// <summary>
        /// Private property-manager reference, declared without an initializer, so it stays null
        /// until assigned.
        /// </summary>
        ObjectPropertyManager pm;

        #region Constants
        /// <summary>
        /// Uses the FileDialog.Filter format: alternating description and pattern parts joined by
        /// '|', with ';' separating several patterns in one part. Adding or removing an entry must
        /// keep the parts paired, because an odd count makes the Filter setter throw
        /// ArgumentException. FilterIndex is 1-based over these pairs, so reordering them changes
        /// which format a given index picks. The final "*.*" entry lets any file be chosen. Being a
        /// public const, its text is compiled into any assembly that references it, so those
        /// assemblies must be rebuilt to see a change.
        /// </summary>
        public const string filterFileDB = "MS Access (*.accdb;*.accde)|*.accdb;*.accde" +
                                 "|MS Access 2003 (*.mdb;*.mde)|*.mdb;*.mde" +
                                 "|SQLite (*.db3;*.db;*.sqlite)|*db3;*.sqlite;*.db" +
                                 "|EffiProz (*.properties)|*.properties" +
                                 "|FoxPro Database (*.dbc)|*.dbc" +
                                 "|dBASE File (*.dbf;*.dbase)|*.dbf;*.dbase" +
                                 "|CSV File (*.csv)|*.csv" +
                                 "|ESRI ShapeFile (*.shp)|*.shp" +
                                 "|XML-XSD File (*.xml;*.xsd) |*.xml;*.xsd" +
                                 "|MS Excel File (*.xlsx;*.xls;*.xlsb;*.xlsm)|*.xlsx;*.xls;*.xlsb;*.xlsm" +
                                 "|All Files(*) |*.*"
                                 ;
        /// <summary>
        /// Offers two project extensions for choosing a project, while filterSave holds only the
        /// .dmproj entry; both use the same paired description|pattern format as filterDB above.
        /// </summary>
        const string filter = "Project File (*.dmproj)|*.dmproj|Project File (*.dmprj)|*.dmprj";
        const string filterSave = "Project File (*.dmproj)|*.dmproj";
        #endregion

        #region Variables
        string projectFilePath;
        /// <summary>
        /// A separate ConnectionData reference from conData in the Cache region; the two are
        /// distinct fields, so assigning one leaves the other unchanged.
        /// </summary>
        Cymevio.Framework.Data.ConnectionData cd;
        /// <summary>
        /// Both shutdown flags are public and start false, so any code holding the form can set
        /// them; they are independent fields, and setting one does not set the other.
        /// </summary>
        public bool AppClosing = false;
        public bool isExit = false;
        #endregion

        #region Global Query
        /// <summary>
        /// Holds the query script manager; with no initializer it is null until assigned, so
        /// callers reading it before that must allow for null.
        /// </summary>
        public ScriptLanguageManager queryEngine;

        #endregion

        #region MongoDB
        /// <summary>
        /// Typed by the IScriptEngine interface rather than a concrete class, so any implementation
        /// can be assigned; it is null until set.
        /// </summary>
        public IScriptEngine linqEngine;

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Managed components are released only when disposing is true, because during
            // finalization they may already have been collected.
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            // The base form is disposed in both cases and last, after this class's own components,
            // so its handles and child controls are released even when called from a finalizer.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The dock, bar, ribbon and menu fields from here on are declared without initializers, so
        /// each is null until the form's setup assigns it; code touching them before that point
        /// would throw NullReferenceException.
        /// </summary>
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem3;
        private DevComponents.DotNetBar.PanelDockContainer panelDockContainer3;
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem4;
        private DevComponents.DotNetBar.PanelDockContainer panelDockContainer4;
        private System.Windows.Forms.ImageList imageList;
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem5;
        private DevComponents.DotNetBar.Command AppCommandTheme;
        private DevComponents.DotNetBar.Bar barStatus;
        private DevComponents.DotNetBar.LabelItem lbDatabase;
        private DevComponents.DotNetBar.DotNetBarManager dotNetBarManager;
        private DevComponents.DotNetBar.DockSite dockSite4;
        private DevComponents.DotNetBar.DockSite dockSiteRight;
        private DevComponents.DotNetBar.DockSite dockSite2;
        private DevComponents.DotNetBar.DockSite dockSite3;
        private DevComponents.DotNetBar.DockSite dockSite5;
        private DevComponents.DotNetBar.DockSite dockSite6;
        private DevComponents.DotNetBar.DockSite dockSite7;
        private DevComponents.DotNetBar.DockSite dockSite8;
        private DevComponents.DotNetBar.DockSite dockSite9;
        private DevComponents.DotNetBar.Bar workBench;
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem2;
        private DevComponents.DotNetBar.Bar bar3;
        private DevComponents.DotNetBar.PanelDockContainer panelDockContainer1;
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem1;
        private DevComponents.DotNetBar.ButtonItem btnSQLEditor;
        private DevComponents.DotNetBar.PanelDockContainer panelDockContainer5;
        private DevComponents.DotNetBar.DockContainerItem dockContainerItem6;

        /// <summary>
        /// These object buttons are private, whereas most menu items below are internal and so
        /// reachable from other classes in the same assembly.
        /// </summary>
        private DevComponents.DotNetBar.ButtonItem btnDatabases;
        private DevComponents.DotNetBar.ButtonItem btnTables;
        private DevComponents.DotNetBar.ButtonItem btnViews;
        private DevComponents.DotNetBar.ButtonItem btnProcedures;
        private DevComponents.DotNetBar.ButtonItem btnReports;
        private DevComponents.DotNetBar.ButtonItem btnEntities;
        /// <summary>
        /// The internal items from here can be read or changed by any class in this assembly, not
        /// only by this form.
        /// </summary>
        internal DevComponents.DotNetBar.Office2007StartButton buttonFile;
        internal DevComponents.DotNetBar.ButtonItem buttonItem2;
        internal DevComponents.DotNetBar.ButtonItem buttonItem3;
        internal DevComponents.DotNetBar.ButtonItem buttonItem4;
        internal DevComponents.DotNetBar.ButtonItem buttonItem5;
        internal DevComponents.DotNetBar.ButtonItem buttonItem6;
        internal DevComponents.DotNetBar.ButtonItem miSQLExport;
        internal DevComponents.DotNetBar.ButtonItem miBulkImport;
        internal DevComponents.DotNetBar.ButtonItem miMaintenance;
        internal DevComponents.DotNetBar.ButtonItem buttonItem19;
        internal DevComponents.DotNetBar.ButtonItem buttonItem24;
        internal DevComponents.DotNetBar.ButtonItem miActivate;
        internal DevComponents.DotNetBar.ButtonItem miAbout;
        internal DevComponents.DotNetBar.LabelItem lbConnection;
        internal DevComponents.DotNetBar.ButtonItem miHomepage;
        internal DevComponents.DotNetBar.ButtonItem miCheckUpdate;
        internal DevComponents.DotNetBar.ButtonItem miRecentProjects;
        internal DevComponents.DotNetBar.ButtonItem miSaveAsProject;
        internal DevComponents.DotNetBar.ButtonItem miDataExport;
        internal DevComponents.DotNetBar.ButtonItem miPackageExport;
        internal DevComponents.DotNetBar.ButtonItem miPackageImport;
        internal DevComponents.DotNetBar.ContextMenuBar contextMenuBar1;
        internal DevComponents.DotNetBar.ButtonItem btnTabClose;
        internal DevComponents.DotNetBar.ButtonItem btnTabCloseAll;
        /// <summary>
        /// Public, unlike the internal tab-close items beside it, so code outside this assembly can
        /// also reach this tab context button.
        /// </summary>
        public DevComponents.DotNetBar.ButtonItem btnTabContext;
        internal DevComponents.DotNetBar.ButtonItem btnQueryBuilder;
        internal DevComponents.DotNetBar.ButtonItem biUserManager;
        internal DevComponents.DotNetBar.ButtonItem biHostInfo;
        internal DevComponents.DotNetBar.ButtonItem miCodeFactory;
        internal DevComponents.DotNetBar.ButtonItem miXmlToXmlDB;
        internal DevComponents.DotNetBar.ButtonItem btnMapReduce;
        internal DevComponents.DotNetBar.LabelItem lbProject;
        internal DevComponents.DotNetBar.ButtonItem mibtnFeedback;
        internal DevComponents.DotNetBar.ButtonItem btnGridFS;
        internal DevComponents.DotNetBar.ButtonItem buttonItem7;
        internal DevComponents.DotNetBar.ButtonItem buttonItem8;
        internal DevComponents.DotNetBar.ButtonItem buttonItem9;
        internal DevComponents.DotNetBar.ButtonItem buttonItem10;
        internal DevComponents.DotNetBar.ButtonItem buttonItem11;
        internal DevComponents.DotNetBar.ButtonItem buttonItem12;
        internal DevComponents.DotNetBar.ButtonItem buttonItem13;
        internal DevComponents.DotNetBar.ButtonItem buttonItem16;
        internal DevComponents.DotNetBar.ButtonItem buttonItem17;
        internal DevComponents.DotNetBar.ButtonItem buttonItem18;
        private DevComponents.DotNetBar.ButtonItem buttonItem20;
        private DevComponents.DotNetBar.ColorPickerDropDown colorPickerDropDown1;
        private DevComponents.DotNetBar.ButtonItem buttonChangeStyle;
        private DevComponents.DotNetBar.ButtonItem buttonStyleMetro;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2010Blue;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2010Silver;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2010Black;
        private DevComponents.DotNetBar.ButtonItem buttonStyleVS2010;
        private DevComponents.DotNetBar.ButtonItem buttonItem62;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2007Blue;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2007Black;
        private DevComponents.DotNetBar.ButtonItem buttonStyleOffice2007Silver;
        private DevComponents.DotNetBar.ButtonItem buttonItem60;
        private DevComponents.DotNetBar.ColorPickerDropDown buttonStyleCustom;
        /// <summary>
        /// DotNetBar's StyleManager controls the visual style of the library's controls; the style
        /// button fields around it are private to this form.
        /// </summary>
        private DevComponents.DotNetBar.StyleManager styleManager1;
        private DevComponents.DotNetBar.ButtonItem miLicInfo;
        private DevComponents.DotNetBar.ButtonItem buttonItem21;
        private DevComponents.DotNetBar.ButtonItem btnMongoQuery;
        private DevComponents.DotNetBar.ButtonItem btnLinqToEF;
        private DevComponents.DotNetBar.ButtonItem btnLinqToDS;
        private DevComponents.DotNetBar.ButtonItem btnJSONEditor;
        private DevComponents.DotNetBar.ButtonItem miBackup;
        private DevComponents.DotNetBar.ButtonItem btnBackupManager;
        private DevComponents.DotNetBar.ButtonItem btnOpenDb;
        private DevComponents.DotNetBar.ButtonItem btnConnect;
        private DevComponents.DotNetBar.ButtonItem btnShell;
        private DevComponents.DotNetBar.ButtonItem btnMonitor;
        private DevComponents.DotNetBar.RibbonControl ribbonControl1;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanelMongoDB;
        private DevComponents.DotNetBar.RibbonBar ribbonBarMongoDB;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanelHome;
        private DevComponents.DotNetBar.RibbonBar ribbonBarObjects;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemHome;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemMongoDB;
        private DevComponents.DotNetBar.ApplicationButton applicationButton1;
        private DevComponents.DotNetBar.ItemContainer itemContainer1;
        private DevComponents.DotNetBar.ItemContainer itemContainer2;
        private DevComponents.DotNetBar.ItemContainer itemContainerFile;
        private DevComponents.DotNetBar.ButtonItem buttonItem27;
        private DevComponents.DotNetBar.ButtonItem buttonItem28;
        private DevComponents.DotNetBar.ButtonItem buttonItem29;
        private DevComponents.DotNetBar.ButtonItem buttonItem33;
        private DevComponents.DotNetBar.GalleryContainer galleryContainerFiles;
        private DevComponents.DotNetBar.LabelItem labelItem8;
        private DevComponents.DotNetBar.ButtonItem buttonItem39;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanelExport;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanelImport;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemExpImp;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemTools;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanelHelp;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemHelp;
        private DevComponents.DotNetBar.RibbonBar ribbonBarExport;
        private DevComponents.DotNetBar.RibbonBar ribbonBarImport;
        private DevComponents.DotNetBar.RibbonBar ribbonBarTools;
        private DevComponents.DotNetBar.RibbonBar ribbonBarHelp;
        private DevComponents.DotNetBar.RibbonBar ribbonBarHome;
        private DevComponents.DotNetBar.RibbonBar ribbonBarMongo;
        private DevComponents.DotNetBar.RibbonBar ribbonBarPackage;
        private DevComponents.DotNetBar.RibbonBar ribbonBarAdmin;
        private DevComponents.DotNetBar.RibbonBar ribbonBarMain;
        private DevComponents.DotNetBar.SwitchButtonItem switchButtonItem1;
        private DevComponents.DotNetBar.ButtonItem buttonVS2012Light;
        private DevComponents.DotNetBar.Command RibbonStateCommand;
        private DevComponents.DotNetBar.ButtonItem btnDataImportFromConn;
        private DevComponents.DotNetBar.RibbonBar ribbonBarSQL;
        private DevComponents.DotNetBar.RibbonPanel ribbonPanel2;
        private DevComponents.DotNetBar.RibbonTabItem ribbonTabItemData;
        private DevComponents.DotNetBar.RibbonBar ribbonBar1;
        private DevComponents.DotNetBar.ButtonItem btnFindReplace;
        private DevComponents.DotNetBar.ButtonItem btnFullTextSearch;
        private DevComponents.DotNetBar.ButtonItem btnAdvSearch;
        /// <summary>
        /// Animator field from the AnimatorNS namespace, declared without an initializer like the
        /// other control fields.
        /// </summary>
        private AnimatorNS.Animator animator1;
        private DevComponents.DotNetBar.ButtonItem btnXmlImport;
        private DevComponents.DotNetBar.ButtonItem btnCsvImport;
        private DevComponents.DotNetBar.ButtonItem btnJSONBuilder;
        private DevComponents.DotNetBar.ButtonItem btnExcelImport;
        private DevComponents.DotNetBar.ButtonItem buttonStyleMobile2014;
        private DevComponents.DotNetBar.RibbonBar ribbonBar2;
        private DevComponents.DotNetBar.ButtonItem btnSettings;

        #endregion

        /// <summary>
        /// Private flag that starts false; nothing in this part reads or sets it.
        /// </summary>
        bool isEnabled = false;

        /// <summary>
        /// Two separate DockContainerItem references, one named for the active item and one for the
        /// last workbench item; each starts null, and assigning one does not change the other.
        /// </summary>
        DevComponents.DotNetBar.DockContainerItem activeItem;
        DevComponents.DotNetBar.DockContainerItem lastWorkbenchItem;

        /// <summary>
        /// Private selection flag that starts false; nothing shown here changes it.
        /// </summary>
        private bool m_ColorSelected = false;

        #region Cache
        /// <summary>
        /// Second ConnectionData field, placed under the Cache region and distinct from cd above;
        /// it starts null until assigned.
        /// </summary>
        Cymevio.Framework.Data.ConnectionData conData;
        #endregion
    }
    #endregion
}
