/*
 * Shows one database connection as a lazily loaded tree: a host node, the server's category
 * folders, the database nodes under the first category, schema and project folders under the
 * current database, and the objects inside them. PopulateServerObjects builds the tree in one
 * open-connection session and sets the shared state: provider, CurrentTreeNode, currentDbName,
 * ConnectedTreeNode and IsConnected. After that, expanding a node runs RetrieveDBObjectItems, and
 * refresh or a double-click runs ShowDbObjects, to fetch children from the provider or the project
 * service. Connect and disconnect requests go to the project service, while OnDisconnect,
 * ChangeDatabase and the Add/Drop/Delete methods update the tree. InitEditor must run before any
 * of these, because it supplies projectService.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

using DevComponents.AdvTree;

using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Core.Database;
using Cymevio.Database.Logic.Report;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Shared;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Main.Controls
{
    // Main control...
    public class ServerControl : BaseWorkControl
    {
        /// <summary>
        /// Holds the context menus and the image list created with it, so that Dispose can release
        /// them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip cmsConn;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStripMenuItem collapseAllToolStripMenuItem;
        /// <summary>
        /// Context menu given to every database node by AddDatabaseNode.
        /// </summary>
        private ContextMenuStrip cmsDatabase;
        private ToolStripMenuItem collapseAllToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// The only tree in the control. Its ImageList is imageList, so every numeric ImageIndex in
        /// this class indexes into that list.
        /// </summary>
        private DevComponents.AdvTree.AdvTree mainTreeView;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private ToolStripMenuItem collapseToolStripMenuItem;
        private DevComponents.DotNetBar.Bar bar1;
        private DevComponents.DotNetBar.ButtonItem btnConnect;
        private DevComponents.DotNetBar.ButtonItem btnDisconnect;
        /// <summary>
        /// Default context menu for folder nodes and for objects that are not tables.
        /// </summary>
        private ContextMenuStrip cmsCommon;
        private ToolStripMenuItem refreshItemsToolStripMenuItem;
        private ToolStripMenuItem expandAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Context menu for DbTable nodes built by CreateNode and for all nodes added through
        /// AddDbObject.
        /// </summary>
        private ContextMenuStrip cmsTable;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem expandToolStripMenuItem;
        private ToolStripMenuItem collapseToolStripMenuItem1;
        private ToolStripMenuItem exportToDatabaseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        /// <summary>
        /// Several numbered items share handlers with the named ones: 1 refreshes, 2 expands, 3
        /// collapses all descendants, 4 copies, and 5 and 6 show properties. Changing one of those
        /// handlers therefore changes every menu that uses it.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem toolStripMenuItem5;

        #region Disposal
        /// <summary>
        /// Releases the container's menus and image list only on an explicit dispose, then lets the
        /// base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null if InitializeComponent never ran, so the check avoids a null
            // dereference.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Generated Code
        /// <summary>
        /// Designer layout. ApplyResources supplies texts, sizes and positions from the resource
        /// file. The tree's BeforeExpand drives lazy loading, and its node double-click opens or
        /// switches items. Dragging nodes out is disabled, but dropping onto the tree is allowed
        /// and handled in DragOver.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerControl));
            this.cmsConn = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.collapseAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.cmsDatabase = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exportToDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.collapseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.expandAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.collapseAllToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mainTreeView = new DevComponents.AdvTree.AdvTree();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.bar1 = new DevComponents.DotNetBar.Bar();
            this.btnConnect = new DevComponents.DotNetBar.ButtonItem();
            this.btnDisconnect = new DevComponents.DotNetBar.ButtonItem();
            this.cmsCommon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsTable = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.expandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsConn.SuspendLayout();
            this.cmsDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).BeginInit();
            this.cmsCommon.SuspendLayout();
            this.cmsTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmsConn
            // 
            this.cmsConn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.toolStripSeparator4,
            this.collapseAllToolStripMenuItem});
            this.cmsConn.Name = "treeContextMenu";
            resources.ApplyResources(this.cmsConn, "cmsConn");
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.connect16;
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            resources.ApplyResources(this.connectToolStripMenuItem, "connectToolStripMenuItem");
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.disconnect16;
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            resources.ApplyResources(this.disconnectToolStripMenuItem, "disconnectToolStripMenuItem");
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // collapseAllToolStripMenuItem
            // 
            this.collapseAllToolStripMenuItem.Name = "collapseAllToolStripMenuItem";
            resources.ApplyResources(this.collapseAllToolStripMenuItem, "collapseAllToolStripMenuItem");
            this.collapseAllToolStripMenuItem.Click += new System.EventHandler(this.btnCollapseAll_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "disconnect16.gif");
            this.imageList.Images.SetKeyName(1, "connect16.gif");
            this.imageList.Images.SetKeyName(2, "db24_d.gif");
            this.imageList.Images.SetKeyName(3, "db16.gif");
            this.imageList.Images.SetKeyName(4, "FolderClosed.ico");
            this.imageList.Images.SetKeyName(5, "PrimaryKeyIndex.png");
            this.imageList.Images.SetKeyName(6, "file_16x16.gif");
            this.imageList.Images.SetKeyName(7, "Folder Star.ico");
            this.imageList.Images.SetKeyName(8, "table_16_h.gif");
            this.imageList.Images.SetKeyName(9, "Column_16.png");
            this.imageList.Images.SetKeyName(10, "view16.gif");
            this.imageList.Images.SetKeyName(11, "procedure16.gif");
            this.imageList.Images.SetKeyName(12, "indexes16.png");
            this.imageList.Images.SetKeyName(13, "server_connect.png");
            this.imageList.Images.SetKeyName(14, "DbHost.png");
            this.imageList.Images.SetKeyName(15, "db_16x16.ico");
            this.imageList.Images.SetKeyName(16, "db_16x16.ico");
            this.imageList.Images.SetKeyName(17, "key-yellow.png");
            this.imageList.Images.SetKeyName(18, "db16_d.gif");
            this.imageList.Images.SetKeyName(19, "db16_2.ico");
            this.imageList.Images.SetKeyName(20, "db16_h.gif");
            this.imageList.Images.SetKeyName(21, "db_16.gif");
            this.imageList.Images.SetKeyName(22, "table16.gif");
            this.imageList.Images.SetKeyName(23, "view16.gif");
            this.imageList.Images.SetKeyName(24, "db16.gif");
            this.imageList.Images.SetKeyName(25, "db_16_d.gif");
            this.imageList.Images.SetKeyName(26, "Table Trigger.png");
            this.imageList.Images.SetKeyName(27, "pk.png");
            this.imageList.Images.SetKeyName(28, "fk.png");
            this.imageList.Images.SetKeyName(29, "Datasource List.png");
            this.imageList.Images.SetKeyName(30, "Database_16.png");
            this.imageList.Images.SetKeyName(31, "DatabaseActive_16.png");
            // 
            // cmsDatabase
            // 
            this.cmsDatabase.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToDatabaseToolStripMenuItem,
            this.toolStripSeparator6,
            this.collapseToolStripMenuItem,
            this.toolStripSeparator1,
            this.expandAllToolStripMenuItem,
            this.toolStripMenuItem6});
            this.cmsDatabase.Name = "cmsDatabase";
            resources.ApplyResources(this.cmsDatabase, "cmsDatabase");
            // 
            // exportToDatabaseToolStripMenuItem
            // 
            this.exportToDatabaseToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.export_data16_h;
            this.exportToDatabaseToolStripMenuItem.Name = "exportToDatabaseToolStripMenuItem";
            resources.ApplyResources(this.exportToDatabaseToolStripMenuItem, "exportToDatabaseToolStripMenuItem");
            this.exportToDatabaseToolStripMenuItem.Click += new System.EventHandler(this.exportToDatabaseToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // collapseToolStripMenuItem
            // 
            this.collapseToolStripMenuItem.Name = "collapseToolStripMenuItem";
            resources.ApplyResources(this.collapseToolStripMenuItem, "collapseToolStripMenuItem");
            this.collapseToolStripMenuItem.Click += new System.EventHandler(this.collapseToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            resources.ApplyResources(this.expandAllToolStripMenuItem, "expandAllToolStripMenuItem");
            this.expandAllToolStripMenuItem.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Image = global::Cymevio.Database.Main.Resources.PropertiesHS;
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            this.toolStripMenuItem6.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // collapseAllToolStripMenuItem1
            // 
            this.collapseAllToolStripMenuItem1.Name = "collapseAllToolStripMenuItem1";
            resources.ApplyResources(this.collapseAllToolStripMenuItem1, "collapseAllToolStripMenuItem1");
            this.collapseAllToolStripMenuItem1.Click += new System.EventHandler(this.collapseAllToolStripMenuItem1_Click);
            // 
            // mainTreeView
            // 
            this.mainTreeView.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.mainTreeView.AllowDrop = true;
            this.mainTreeView.AntiAlias = false;
            this.mainTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.mainTreeView.BackgroundStyle.Class = "TreeBorderKey";
            this.mainTreeView.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            resources.ApplyResources(this.mainTreeView, "mainTreeView");
            this.mainTreeView.DragDropEnabled = false;
            this.mainTreeView.DragDropNodeCopyEnabled = false;
            this.mainTreeView.ImageIndex = 0;
            this.mainTreeView.ImageList = this.imageList;
            this.mainTreeView.LicenseKey = "YOUR-ADVTREE-LICENSE-KEY";
            this.mainTreeView.Name = "mainTreeView";
            this.mainTreeView.NodesConnector = this.nodeConnector1;
            this.mainTreeView.NodeSpacing = 1;
            this.mainTreeView.NodeStyle = this.elementStyle1;
            this.mainTreeView.PathSeparator = ";";
            this.mainTreeView.Styles.Add(this.elementStyle1);
            this.mainTreeView.BeforeExpand += new AdvTreeNodeCancelEventHandler(this.mainTreeView1_BeforeExpand);
            this.mainTreeView.BeforeNodeDragStart += new AdvTreeNodeCancelEventHandler(this.mainTreeView_BeforeNodeDragStart);
            this.mainTreeView.NodeDoubleClick += new TreeNodeMouseEventHandler(this.mainTreeView_NodeDoubleClick);
            this.mainTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.mainTreeView_DragDrop);
            this.mainTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.mainTreeView_DragEnter);
            this.mainTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.mainTreeView_DragOver);
            // 
            // nodeConnector1
            // 
            this.nodeConnector1.LineColor = System.Drawing.SystemColors.ControlText;
            // 
            // elementStyle1
            // 
            this.elementStyle1.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // bar1
            // 
            this.bar1.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            resources.ApplyResources(this.bar1, "bar1");
            this.bar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnConnect,
            this.btnDisconnect});
            this.bar1.Name = "bar1";
            this.bar1.Stretch = true;
            this.bar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.bar1.TabStop = false;
            // 
            // btnConnect
            // 
            this.btnConnect.Image = global::Cymevio.Database.Main.Resources.connect16;
            this.btnConnect.Name = "btnConnect";
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Image = global::Cymevio.Database.Main.Resources.disconnect16;
            this.btnDisconnect.Name = "btnDisconnect";
            resources.ApplyResources(this.btnDisconnect, "btnDisconnect");
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisConnect_Click);
            // 
            // cmsCommon
            // 
            this.cmsCommon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshItemsToolStripMenuItem,
            this.toolStripSeparator8,
            this.toolStripMenuItem4,
            this.toolStripSeparator9,
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem5});
            this.cmsCommon.Name = "cmsRefresh";
            resources.ApplyResources(this.cmsCommon, "cmsCommon");
            // 
            // refreshItemsToolStripMenuItem
            // 
            this.refreshItemsToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.refresh_16x16;
            this.refreshItemsToolStripMenuItem.Name = "refreshItemsToolStripMenuItem";
            resources.ApplyResources(this.refreshItemsToolStripMenuItem, "refreshItemsToolStripMenuItem");
            this.refreshItemsToolStripMenuItem.Click += new System.EventHandler(this.refreshItemsToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Image = global::Cymevio.Database.Main.Resources.CopyHS;
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Click += new System.EventHandler(this.expandToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Click += new System.EventHandler(this.collapseToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Image = global::Cymevio.Database.Main.Resources.PropertiesHS;
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            this.toolStripMenuItem5.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // cmsTable
            // 
            this.cmsTable.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator3,
            this.expandToolStripMenuItem,
            this.collapseToolStripMenuItem1,
            this.toolStripSeparator7,
            this.toolStripMenuItem1,
            this.propertiesToolStripMenuItem});
            this.cmsTable.Name = "cmsTable";
            resources.ApplyResources(this.cmsTable, "cmsTable");
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.CopyHS;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // expandToolStripMenuItem
            // 
            this.expandToolStripMenuItem.Name = "expandToolStripMenuItem";
            resources.ApplyResources(this.expandToolStripMenuItem, "expandToolStripMenuItem");
            this.expandToolStripMenuItem.Click += new System.EventHandler(this.expandToolStripMenuItem_Click);
            // 
            // collapseToolStripMenuItem1
            // 
            this.collapseToolStripMenuItem1.Name = "collapseToolStripMenuItem1";
            resources.ApplyResources(this.collapseToolStripMenuItem1, "collapseToolStripMenuItem1");
            this.collapseToolStripMenuItem1.Click += new System.EventHandler(this.collapseToolStripMenuItem1_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = global::Cymevio.Database.Main.Resources.refresh_16x16;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Click += new System.EventHandler(this.refreshItemsToolStripMenuItem_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.PropertiesHS;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            resources.ApplyResources(this.propertiesToolStripMenuItem, "propertiesToolStripMenuItem");
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // ServerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainTreeView);
            this.Controls.Add(this.bar1);
            this.Name = "ServerControl";
            this.cmsConn.ResumeLayout(false);
            this.cmsDatabase.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).EndInit();
            this.cmsCommon.ResumeLayout(false);
            this.cmsTable.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Attributes...
        /// <summary>
        /// Name of the database marked current. PopulateServerObjects sets it from the node's Text,
        /// and ChangeDatabase sets it from the node's Name.
        /// </summary>
        private string currentDbName = string.Empty;
        private Cymevio.Database.Core.Database.DatabaseManager dbManager;
        /// <summary>
        /// Obtained in InitEditor and null before that. Connecting, double-clicking and populating
        /// all depend on it.
        /// </summary>
        private IProjectService projectService;
        /// <summary>
        /// The database node marked current. ChangeDatabase compares against it and clears its
        /// children before switching, so it must be set before any switch.
        /// </summary>
        private CustomTreeNode currentTreeNode;
        /// <summary>
        /// Set by PopulateDatabaseObjectNames to the last Table or Collection folder node it
        /// builds.
        /// </summary>
        private DevComponents.AdvTree.Node tablesFolderNode;
        /// <summary>
        /// The first category folder under the host, whose children are the database nodes. It
        /// stays null until a connect succeeds, and OnDisconnect and ChangeDatabase(string) do
        /// nothing while it is null.
        /// </summary>
        public Node ConnectedTreeNode;
        /// <summary>
        /// While true, RetrieveDBObjectItems returns at once without loading anything.
        /// </summary>
        private bool retrievingShield;
        /// <summary>
        /// Set true at the end of a successful PopulateServerObjects, and set false on a failed
        /// populate or in OnDisconnect.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Plain accessor. Callers swap the node images and update currentDbName themselves.
        /// </summary>
        public CustomTreeNode CurrentTreeNode
        {
            get
            {
                return currentTreeNode;
            }
            set
            {
                currentTreeNode= value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds only the designer controls. The provider and the services arrive later through
        /// InitEditor.
        /// </summary>
        public ServerControl()
        {
            InitializeComponent();
        }
        #endregion

        #region IEditor methods
        /// <summary>
        /// Both toolbar buttons start disabled. Connect is enabled only by CreateNewProject, and
        /// Disconnect only by a successful PopulateServerObjects.
        /// </summary>
        public override void InitEditor(Cymevio.Database.Provider.DatabaseProvider provider, Form parentForm, Cymevio.Framework.Services.IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            btnDisconnect.Enabled = false;
            btnConnect.Enabled = false;
            this.dbManager = new Cymevio.Database.Core.Database.DatabaseManager(null, ims);
            this.projectService = ifsp.GetService<IProjectService>();
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Removes every node, the host included. IsConnected, ConnectedTreeNode and
        /// CurrentTreeNode keep their values.
        /// </summary>
        public void Clear()
        {
            mainTreeView.Nodes.Clear();
            mainTreeView.Refresh();
        }
        #region Node Events
        /// <summary>
        /// Takes one of two paths. Items with an editor type and a parent are opened from project
        /// storage. Any other DbObject node is handled by its type: a database becomes current, a
        /// connection is connected, and a folder is loaded.
        /// </summary>
        private void mainTreeView_NodeDoubleClick(object sender, TreeNodeMouseEventArgs e)
        {
            // The host node carries its connection data, or nothing after a failed connect.
            DbObject dbdata = e.Node.Tag as DbObject;

            // A node that qualifies here must have a parent whose Tag is a DbObjectCategory, or
            // the cast below throws.
            if (dbdata != null && dbdata.EditorType != null && e.Node.Parent != null)
            {
                DbObjectCategory folderData = (DbObjectCategory)e.Node.Parent.Tag;
                // A null stream means the project has no such file, and the double-click does
                // nothing.
                Stream st = projectService.LoadFileFromProject(folderData.Name, dbdata.Name);
                if (st == null)
                {
                    return;
                }
                // For example, folder "Queries" and item "a.sql" give "../Queries/a.sql".
                string filename = "../" + folderData.Name + "/" + dbdata.Name;
                if (dbdata.EditorType.IsSubclassOf(typeof(BaseQueryControl)))
                {
                    // For Code Editor
                    string val = "";
                    // Rewinds the stream so the whole file is read, whatever position the loader
                    // left it at.
                    st.Position = 0;
                    // Disposing the reader also closes the loaded stream, so the query text is
                    // held only in val.
                    using (StreamReader sr = new StreamReader(st, Encoding.UTF8))
                    {
                        val = sr.ReadToEnd();
                    }
                    this.mainService.AddQueryControl(dbdata.EditorType, "SQL", dbdata.Name, filename, val, folderData.Image);
                }
                else
                {
                    // Other editors receive the open stream and read it themselves through
                    // OpenFile.
                    BaseWorkControl control = mainService.AddWorkbenchControl(dbdata.EditorType, Program.Connection.Provider, dbdata.Image, dbdata.Name, dbdata.Name, true, dbdata);
                    control.OpenFile(filename, st);
                }
            }
            else
            {

                DbObject clickedDBObject = e.Node.Tag as DbObject;

                if (clickedDBObject == null)
                {
                    return;
                }
                try
                {
                    bool state;
                    switch (clickedDBObject.DbObjectType)
                    {
                        // Acts on the selected node, not on e.Node, so the double-clicked node is
                        // assumed to be selected. The cast requires a CustomTreeNode, which
                        // AddDatabaseNode creates.
                        case DbObjectType.Database:
                            //change database objects
                            ChangeDatabase((CustomTreeNode)mainTreeView.SelectedNode);
                            break;
                        case DbObjectType.Connection:
                            this.projectService.Connect();
                            break;
                        default:
                            // state is true when the node already has children, and ShowDbObjects
                            // then skips the reload and runs only project population. For example,
                            // a Tables folder with 12 loaded children is not fetched again.
                            state = mainTreeView.SelectedNode.Nodes.Count > 0;
                            ShowDbObjects(clickedDBObject, mainTreeView.SelectedNode, state, false);
                            break;

                    }

                }
                catch (Exception ex)
                {
                    // Errors from switching, connecting or loading are shown in a dialog and do
                    // not escape the event handler.
                    ims.ShowErrorDialog(ex);
                }
            }
        }
        /// <summary>
        /// Collapses only the current database node, not the whole tree. Nothing happens before a
        /// database is current.
        /// </summary>
        private void btnCollapseAll_Click(object sender, EventArgs e)
        {
            if (currentTreeNode != null)
                currentTreeNode.Collapse();
        }
        /// <summary>
        /// Collapses the selected node one level. Unlike the other handlers, it has no null check,
        /// so a node must be selected.
        /// </summary>
        private void collapseAllToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            mainTreeView.SelectedNode.Collapse();

        }
        private void CollapseAll()
        {
            this.mainTreeView.CollapseAll();
        }
        /// <summary>
        /// Collapses the selected node together with all of its descendants.
        /// </summary>
        private void collapseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            node.CollapseAll();
        }
        /// <summary>
        /// Expands the selected node and all of its descendants.
        /// </summary>
        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            node.ExpandAll();
        }
        private void connectMenuItem_Click(object sender, EventArgs e)
        {
            this.projectService.Connect();
        }
        private void disconnectMenuItem_Click(object sender, EventArgs e)
        {
            this.Disconnect();
        }

        /// <summary>
        /// The click point is in tree client coordinates, which GetNodeAt and Show both use. The
        /// node under the pointer is selected first, so the menu's handlers act on it. If no
        /// CustomTreeNode is under the pointer, the current selection is used.
        /// </summary>
        private void mainTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                CustomTreeNode node = this.mainTreeView.GetNodeAt(p) as CustomTreeNode ?? this.mainTreeView.SelectedNode as CustomTreeNode;
                if (node != null)
                {
                    this.mainTreeView.SelectedNode = node;
                    this.cmsCommon.Show(this.mainTreeView, p);
                }
            }
        }
        #endregion

        #region Tree events
        /// <summary>
        /// Fills the node just before it opens, never forcing a refresh.
        /// </summary>
        private void mainTreeView1_BeforeExpand(object sender, AdvTreeNodeCancelEventArgs e)
        {
            this.RetrieveDBObjectItems(e.Node, false);
        }

        /// <summary>
        /// Project folders reload on every call through ShowDbObjects. Any other node loads only
        /// while it has no children, so an already filled node is left as it is even when refresh
        /// is true.
        /// </summary>
        private void RetrieveDBObjectItems(Node treenode, bool refresh)
        {
            if (this.retrievingShield)
            {
                return;
            }
            if (treenode == null)
            {
                return;
            }
            DbObject parent = null;
            if (treenode.Parent != null)
            {
                parent = treenode.Parent.Tag as DbObject;
            }
            DbObject dbdata = treenode.Tag as DbObject;
            DbObject parentFolder = dbdata;
            // A category folder is queried in the context of its parent object. For example, a
            // Tables folder under database "Sales" calls GetDbObjects(tablesFolder, salesDb). An
            // object node is its own context.
            if (dbdata is DbObjectCategory)
            {
                parentFolder = parent;
            }
            if (dbdata != null && dbdata.DbObjectType == DbObjectType.ProjectFolder)
            {
                this.ShowDbObjects(dbdata, treenode, false, refresh);
                return;
            }
            if (dbdata != null && treenode.Nodes.Count == 0)
            {
                // The parent object is recorded on the node's data before the provider reads it.
                dbdata.ParentData = parent;
                treenode.Nodes.Clear();
                // Runs synchronously on the UI thread, so a slow provider blocks the tree while it
                // loads.
                List<DbObject> dbobjs = provider.GetDbObjects(dbdata, parentFolder);

                foreach (DbObject dbobj in dbobjs)
                {
                    treenode.Nodes.Add(CreateNode(dbobj));
                }

            }
        }

        /// <summary>
        /// Creates the tree node of a database object, with its sub-items one level deep.
        /// </summary>
        private Node CreateNode(DbObject dbobj)
        {
            Node node = new Node(dbobj.Name);
            node.Tag = dbobj;
            node.Name = dbobj.Name;
            node.Text = dbobj.DisplayText;
            node.Image = dbobj.Image;
            // Tables get cmsTable, which offers copy, expand, collapse, refresh and properties.
            // All other objects get cmsCommon.
            if (dbobj is DbTable)
            {
                node.ContextMenu = cmsTable;
            }
            else
            {
                node.ContextMenu = cmsCommon;
            }
            // Without child items the expand arrow is hidden, so the user cannot open the node to
            // trigger a load.
            node.ExpandVisibility = dbobj.HasChildItems ? eNodeExpandVisibility.Visible : eNodeExpandVisibility.Hidden;

            // Each sub-item becomes an always-expandable folder node using the image list's
            // FolderClosed.ico entry. Its contents load on first expand, with this object as the
            // parent context. A table with Columns and Indexes sub-items, for example, gets two
            // such folders.
            foreach (DbObject childObj in dbobj.SubItems)
            {
                Node childnode = new Node(childObj.Name);
                childnode.Name = childObj.Name;
                childnode.ImageIndex = 4;
                childnode.ImageIndex = 4;
                childnode.Tag = childObj;
                childnode.ContextMenu = cmsCommon;
                childnode.ExpandVisibility = eNodeExpandVisibility.Visible;
                node.Nodes.Add(childnode);
            }
            return node;
        }

        /// <summary>
        /// For use after the tree is populated.  Creates a new tree node for the object
        /// under the given parent.
        /// </summary>
        private void AddDbObject(Node parent, DbObject dbData)
        {
            // create a new node and set its tag
            Node node = new Node(dbData.Name);
            node.Tag = dbData;
            node.Text = dbData.DisplayText;
            node.Image = dbData.Image;
            // Always uses the table menu, whatever the object's type. AddDbObjectData calls this
            // only for Tables folders.
            node.ContextMenu = cmsTable;
            node.ExpandVisibility = dbData.HasChildItems ? eNodeExpandVisibility.Visible : eNodeExpandVisibility.Hidden;
            parent.Nodes.Add(node);
            // create child nodes
            foreach (DbObject csubitem in dbData.SubItems)
            {
                // These sub-folder nodes get no context menu, unlike the ones CreateNode builds.
                Node ccolnode = new Node(csubitem.Name);
                ccolnode.ImageIndex = 4;
                ccolnode.ImageIndex = 4;
                ccolnode.Tag = csubitem;
                ccolnode.ExpandVisibility = eNodeExpandVisibility.Visible;
                node.Nodes.Add(ccolnode);
            }
        }
        /// <summary>
        /// Reloads a category folder. Non-category data returns at once, so refreshing an
        /// individual object does nothing. The folder's parent node supplies the context object, so
        /// parentNode must have a parent.
        /// </summary>
        private void ShowDbObjects(DbObject dbdata, Node parentNode, bool showOnlyItems, bool refresh)
        {
            DbObjectCategory folderData = dbdata as DbObjectCategory;

            if (folderData == null)
            {
                return;
            }
            Node rootNode = parentNode.Parent;
            DbObject Parentdata = rootNode.Tag as DbObject;
            DbObjectType type = dbdata.DbObjectType;
            if (!showOnlyItems)
            {
                // Project folders list the project's files, and other folders ask the provider,
                // passing refresh through.
                List<DbObject> objs = new List<DbObject>();

                //for folders
                if (folderData.DbObjectType == DbObjectType.ProjectFolder)
                {
                    objs= this.projectService.GetItemsFromProject(folderData, refresh);
                }
                else
                {
                    objs = provider.GetDbObjects(dbdata, Parentdata, refresh);
                }
                // Clears only after the fetch has succeeded, so a fetch that throws leaves the old
                // children in place.
                parentNode.Nodes.Clear();
                foreach (DbObject obj in objs)
                {
                    if (folderData.DbObjectType != DbObjectType.ProjectFolder)
                    {
                        parentNode.Nodes.Add(CreateNode(obj));
                        continue;
                    }
                    // Project items become plain nodes with no context menu, sub-folders or expand
                    // arrow. Double-clicking them opens the file.
                    Node node = new Node();
                    node.Name = obj.Name;
                    node.Text = obj.Name;
                    node.Image = obj.Image;
                    node.Tag = obj;
                    parentNode.Nodes.Add(node);
                }
            }

            //populate Project Objects...
            projectService.PopulateDbObjects(folderData, Parentdata, refresh);
        }

        #endregion

        #region Populate methods

        /// <summary>
        /// Builds the tree for one connection. The host node is added first, so it stays visible
        /// even if connecting fails. The connection is opened once, then the server categories (two
        /// levels), the databases, the current database's folders and its project objects are
        /// filled in. On success it returns true. On failure it resets the host node and rethrows
        /// to the caller.
        /// </summary>
        public bool PopulateServerObjects(ConnectionData cd)
        {            
            // From here on, this control's lookups use the connection's provider.
            this.provider = cd.Provider;
            CustomTreeNode conn = new CustomTreeNode(cd.ConnectionName, CustomTreeNode.NodeType.Host);

            conn.Image = cd.Image;
            conn.Text = cd.ConnectionName;
            conn.Tag = cd;
            this.mainTreeView.Nodes.Add(conn);
            try
            {
                this.provider.ForceOpenConnection();
                this.mainTreeView.BeginUpdate();
                this.mainTreeView.Cursor = Cursors.AppStarting;

                // Replaces the plain connection name with one built from the server's host
                // information.
                conn.Text = cd.GetConnectionName(provider.GetHostInformation());

                foreach (DbObjectCategory dbroot in this.provider.GetServerObjects())
                {                    
                    CustomTreeNode node = new CustomTreeNode(dbroot.Name, dbroot.DbObjectType);
                    node.ContextMenu = cmsDatabase;
                    node.Name = dbroot.Name;
                    node.Text = dbroot.Name;
                    node.ImageIndex = 4;
                    node.ImageIndex = 4;
                    node.ContextMenu = cmsCommon;
                    node.Tag = dbroot;
                    node.ExpandVisibility = eNodeExpandVisibility.Visible;
                    conn.Nodes.Add(node);
                    foreach (DbObjectCategory subroot in dbroot.SubItems)
                    {
                        CustomTreeNode snode = new CustomTreeNode(subroot.Name, subroot.DbObjectType);
                        snode.Name = subroot.Name;
                        snode.Text = subroot.Name;
                        snode.ImageIndex = 4;
                        snode.ImageIndex = 4;
                        snode.Tag = subroot;
                        snode.ContextMenu = cmsCommon;
                        snode.ExpandVisibility = eNodeExpandVisibility.Visible;
                        node.Nodes.Add(snode);                        
                    }

                }                
                // The first server category is taken as the databases folder. RefreshList and
                // ConnectedTreeNode rely on the same position.
                CustomTreeNode databaseRootNode = (CustomTreeNode)conn.Nodes[0];

                this.PopulateDatabases(databaseRootNode, this.provider.Databases);

                string currentDBName = cd.DefaultDatabase;
                if (currentDBName.Length == 0)
                {
                    // An empty default database falls back to the database the provider currently
                    // reports.
                    currentDBName = this.provider.CurrentDatabaseName;
                }
                // The name match ignores case, so "sales" finds a node named "Sales".
                CustomTreeNode currentDatabaseNode = FindNode(databaseRootNode, currentDBName) as CustomTreeNode;
                if (currentDatabaseNode == null)
                    currentDatabaseNode = databaseRootNode.Nodes[0] as CustomTreeNode;
                currentDatabaseNode.ImageIndex = 15;
                currentDatabaseNode.ImageExpandedIndex = 15;
                this.CurrentTreeNode = currentDatabaseNode;
                this.currentDbName = currentDatabaseNode.Text;

                // The folders must exist under the current database before the project service
                // fills in its objects.
                this.PopulateDatabaseObjectNames(currentDatabaseNode);
                // The provider type is read from Program.Connection, not from cd. MongoDB gets a
                // Collections folder, and every other provider a Tables folder.
                if (Program.Connection.Provider.ProviderType == ProviderType.MongoDB)
                {
                    this.projectService.PopulateDbObjects(new DbObjectCategory("Collections", DbObjectType.Collection, Resources.Collection), currentDatabaseNode.Tag as DbObject, false);
                }
                else
                {
                    DbObjectCategory tableFolderData = new DbObjectCategory("Tables", DbObjectType.Table, Resources.table16);
                    this.projectService.PopulateDbObjects(tableFolderData, currentDatabaseNode.Tag as DbObject, false);
                }

                conn.Expand();
                databaseRootNode.Expand();

                this.ConnectedTreeNode = databaseRootNode;
                this.IsConnected = true;
                this.btnDisconnect.Enabled = true;
                return true;
            }
            catch (Exception)
            {
                // On failure the host keeps only the text "Host", with no tag and no children.
                // ConnectedTreeNode keeps its previous value, and the exception reaches the
                // caller.
                conn.Text = "Host";
                conn.Tag = null;
                conn.Nodes.Clear();
                this.IsConnected = false;
                throw;
            }
            finally
            {
                // Runs on both paths. It ends the batch update, restores the cursor and closes the
                // connection that was opened for this population.
                this.mainTreeView.EndUpdate();
                this.mainTreeView.Cursor = Cursors.Default;
                this.provider.ForceCloseConnection();

            }
        }

        /// <summary>
        /// Adds one folder node per schema category, followed by the project's categories.
        /// ChangeDatabase treats the first folder as the tables folder, so the provider's schema
        /// order matters.
        /// </summary>
        private void PopulateDatabaseObjectNames(Node rootNode)
        {
            //Get server specific information
            List<DbObjectCategory> items = this.provider.GetSchemaObjects();

            //Get Project Specific information.. Tables, Views, StoreProcedure etc
            List<DbObjectCategory> objList = this.projectService.GetProjectNames();
            foreach (DbObjectCategory folder in objList)
            {
                // Project folders are appended after the schema folders, so the schema folders
                // keep the first positions.
                items.Add(folder);
            }
            foreach (DbObjectCategory folderData in items)
            {
                // The context is the provider's current database, not the node being filled.
                folderData.ParentData = provider.CurrentDatabase;
                Node node = new Node(folderData.Name);
                node.Name = folderData.Name;
                node.Text = folderData.Name;
                node.ContextMenu = cmsCommon;
                node.ImageIndex = 4;
                node.ImageIndex = 4;
                node.Tag = folderData;
                node.ExpandVisibility = eNodeExpandVisibility.Visible;
                rootNode.Nodes.Add(node);
                // Table and Collection folders are remembered in tablesFolderNode. If both kinds
                // occur, the later one wins.
                if (folderData.DbObjectType == DbObjectType.Table || folderData.DbObjectType == DbObjectType.Collection)
                {
                    tablesFolderNode = node;
                }
                // Only project categories get their sub-folders up front, and only one level deep.
                if (folderData.DbObjectType == DbObjectType.Project)
                {
                    foreach (DbObjectCategory subfolderData in folderData.SubItems)
                    {
                        Node subnode = new Node(subfolderData.Name);
                        subnode.Name = subfolderData.Name;
                        subnode.Text = subfolderData.Name;
                        subnode.ImageIndex = 4;
                        subnode.ImageIndex = 4;
                        subnode.Tag = subfolderData;
                        subnode.ExpandVisibility = eNodeExpandVisibility.Visible;
                        node.Nodes.Add(subnode);
                    }

                }
            }
            rootNode.Expand();
        }
        /// <summary>
        /// Searches only the direct children, comparing Name case-insensitively. It returns the
        /// first match, or null.
        /// </summary>
        private Node FindNode(Node parent, string name)
        {
            foreach (Node node in parent.Nodes)
            {
                if (node.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return node;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Only asks the project service to disconnect. The tree itself changes in OnDisconnect.
        /// </summary>
        public void Disconnect()
        {
            projectService.Disconnect();
        }
        /// <summary>
        /// Removes the host node whose Tag is this exact ConnectionData instance, but only while
        /// data reports itself connected. A control that has never connected ignores the call.
        /// </summary>
        public void OnDisconnect(ConnectionData data)
        {
            if (this.ConnectedTreeNode == null)
            {
                return;
            }
            Node connectedNode = null;
            if (data.IsConnected)
            {
                foreach (Node node in mainTreeView.Nodes)
                {
                    // Compares references, so an equal but separate ConnectionData object does not
                    // match.
                    if (node.Tag == data)
                    {
                        data.IsConnected = false;
                        this.IsConnected = false;
                        node.Nodes.Clear();
                        this.btnDisconnect.Enabled = false;
                        connectedNode = node;
                    }
                }
            }
            // The node is removed after the loop, because changing mainTreeView.Nodes inside the
            // foreach would break its enumeration.
            if (connectedNode != null)
            {
                this.mainTreeView.Nodes.Remove(connectedNode);
            }
        }
        /// <summary>
        /// Every list entry must be a DatabaseData, or the foreach cast throws. Each entry's type
        /// is forced to Database before its node is built.
        /// </summary>
        public void PopulateDatabases(Node rootNode, List<DbObject> dbList)
        {
            foreach (DatabaseData dbi in dbList)
            {
                dbi.DbObjectType = DbObjectType.Database;

                AddDatabaseNode(rootNode, dbi);
            }
        }
        // The Database Manager's "Make current": as a double-click on the database's node.
        public void ChangeDatabase(string dbName)
        {
            // An unknown name, or a call made before any connect, changes nothing.
            if (ConnectedTreeNode != null)
            {
                CustomTreeNode node = FindNode(ConnectedTreeNode, dbName) as CustomTreeNode;
                if (node != null)
                    ChangeDatabase(node);
            }
        }
        /// <summary>
        /// Switches the current database. The old current node loses its folders, the project
        /// service is told the new name, and the new node gets fresh folders with its first folder
        /// loaded and expanded. Exceptions propagate, and the double-click handler shows them.
        /// </summary>
        private void ChangeDatabase(CustomTreeNode node)
        {
            if (this.CurrentTreeNode == node)
                return;
            try
            {
                this.mainTreeView.Cursor = Cursors.AppStarting;
                this.mainTreeView.BeginUpdate();
                // Only the current database keeps folder children. This is what lets
                // AddDbObjectData reach just the current database.
                this.CurrentTreeNode.Nodes.Clear();
                currentDbName = node.Name;
                projectService.ChangeDatabase(currentDbName);

                this.PopulateDatabaseObjectNames(node);
                // Relies on the first folder being the tables folder, as
                // PopulateDatabaseObjectNames orders them.
                Node tableNode = node.Nodes[0];
                // The folder is new and empty, so RetrieveDBObjectItems loads it with the database
                // as context.
                this.RetrieveDBObjectItems(tableNode, true);
                DbObjectCategory tableFolder = (DbObjectCategory)tableNode.Tag;
                this.projectService.PopulateDbObjects(tableFolder, null, false);
                // The old current node takes index 15 and the new one index 16.
                this.CurrentTreeNode.ImageIndex = 15;
                this.CurrentTreeNode.ImageExpandedIndex = 15;
                node.ImageIndex = 16;
                node.ImageExpandedIndex = 16;
                node.Expand();
                tableNode.Expand();
                // Assigned last, so the image swap above still reaches the previous node.
                CurrentTreeNode = node;
            }
            finally
            {
                this.mainTreeView.EndUpdate();
                this.mainTreeView.Cursor = Cursors.Default;
                this.mainTreeView.Cursor = null;
            }
        }
        /// <summary>
        /// Walks host, category, database and folder levels. In each database it stops at the first
        /// folder tagged with a Table type, and adds the object there only if that folder is
        /// already loaded. Every node at the fourth level must carry a DbObject tag, or the cast
        /// throws.
        /// </summary>
        public void AddDbObjectData(DbObject dbobj)
        {
            foreach (Node host in mainTreeView.Nodes) foreach (Node rootNode in host.Nodes)
            {
                foreach (Node dbNode in rootNode.Nodes)
                {
                    foreach (Node childNode in dbNode.Nodes)
                    {
                        if (((DbObject)childNode.Tag).DbObjectType == DbObjectType.Table)
                        {
                            // A folder not loaded yet loads the new table with the rest when it is expanded.
                            if (childNode.Nodes.Count > 0)
                                this.AddDbObject(childNode, dbobj);
                            // Stops after the first tables folder, loaded or not, so the object is
                            // never added twice in one database.
                            break;
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Searches each host's categories in turn for a node tagged with this exact object. It
        /// stops scanning a host's categories once DropDbObjectRec reports a removal.
        /// </summary>
        public void DropDbObject(DbObject dbobj)
        {
            Node deleteNode = null;
            foreach (Node conn_node in mainTreeView.Nodes)
            {
                foreach (Node node in conn_node.Nodes)
                {
                    if (this.DropDbObjectRec(dbobj, node))
                    {
                        break;
                    }
                }


            }
            if (deleteNode != null)
            {
                deleteNode.Remove();
            }

        }
        /// <summary>
        /// Looks for a direct child tagged with the same object, recurses into every child, and
        /// removes the direct match only after both loops, so no collection is changed while it is
        /// being enumerated. The result reports only a match among mnode's own children.
        /// </summary>
        private bool DropDbObjectRec(DbObject dbobj, Node mnode)
        {
            Node deleteNode = null;
            foreach (Node node in mnode.Nodes)
            {
                if (node.Tag == dbobj)
                {
                    deleteNode = node;
                    break;
                }
            }
            foreach (Node node in mnode.Nodes)
            {
                if (this.DropDbObjectRec(dbobj, node))
                {
                    break;
                }
            }
            if (deleteNode != null)
            {
                deleteNode.Remove();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Database nodes are CustomTreeNodes, so the database double-click cast and ViewProperties
        /// work on them. Each node carries the DatabaseData as its Tag.
        /// </summary>
        private void AddDatabaseNode(Node rootNode, DatabaseData dbi)
        {
            CustomTreeNode node = new CustomTreeNode(dbi.Name, DbObjectType.Database);
            node.ContextMenu = cmsDatabase;
            node.Name = dbi.Name;
            node.Text = dbi.Name;
            node.ImageIndex = 15;
            node.ImageIndex = 15;
            node.Tag = dbi;
            rootNode.Nodes.Add(node);
        }
        /// <summary>
        /// Asks the project service to disconnect, enables Connect, and empties the tree.
        /// </summary>
        public void CreateNewProject()
        {
            this.Disconnect();
            this.btnConnect.Enabled = true;
            this.mainTreeView.Nodes.Clear();
        }
        #endregion
        #region Toolbar button events
        private void btnConnect_Click(object sender, EventArgs e)
        {
            projectService.Connect();
        }
        private void btnDisConnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }
        /// <summary>
        /// Adds the node beside the current database, under the databases folder, and registers it
        /// in the connection's database list. A database must be current, or the Parent access
        /// throws.
        /// </summary>
        public void AddDatabaseNode(DatabaseData dbi)
        {
            AddDatabaseNode(this.CurrentTreeNode.Parent, dbi);
            Program.Connection.Provider.Databases.Add(dbi);
        }


        /// <summary>
        /// Adds a node at the top level, next to any host nodes.
        /// </summary>
        public void AddNode(Node node)
        {
            this.mainTreeView.Nodes.Add(node);
        }
        /// <summary>
        /// The database nodes sit in the category folders under each host. FindNode only looks
        /// one level down and returns null on no match.
        /// </summary>
        public void DeleteDatabaseNode(DatabaseData dbData)
        {
            foreach (Node host in mainTreeView.Nodes) foreach (Node rootNode in host.Nodes)
            {
                // Removes at most one match per category, the first case-insensitive name match.
                Node dbNode = this.FindNode(rootNode, dbData.Name);
                if (dbNode != null)
                    dbNode.Remove();
            }
        }

        /// <summary>
        /// The caller chooses the type and the image. The node gets no context menu and no expand
        /// setting.
        /// </summary>
        public void AddDbObjectData(Node parentNode, DbObject dbData, DbObjectType nodeType, int imgIndex)
        {
            // create a new node and set its tag
            CustomTreeNode node = new CustomTreeNode(dbData.Name, nodeType);
            node.Tag = dbData;
            node.Name = dbData.Name;
            node.ImageIndex = imgIndex;
            node.ImageIndex = imgIndex;
            parentNode.Nodes.Add(node);
        }
        /// <summary>
        /// Removes the first direct child whose tag name equals the given name exactly, case
        /// included. It breaks at once, because the collection has just been changed.
        /// </summary>
        private void DeleteNode(Node parentNode, DbObject dbdata)
        {
            foreach (Node node in parentNode.Nodes)
            {
                if (node.Tag != null)
                {
                    DbObject tag = node.Tag as DbObject;
                    if (tag.Name == dbdata.Name)
                    {
                        parentNode.Nodes.Remove(node);
                        break;
                    }
                }
            }
        }
        #endregion
        #region Context menu events

        /// <summary>
        /// Plain Node objects, such as schema folders and objects from CreateNode, are ignored.
        /// Only CustomTreeNodes carry a TreeNodeType.
        /// </summary>
        public void ViewProperties()
        {
            CustomTreeNode node = this.mainTreeView.SelectedNode as CustomTreeNode;
            if (node == null)
            {
                return;
            }

            mainService.ShowProperties(node.TreeNodeType.ToString(), node.Tag, node.Name);
        }
        public void ViewReport()
        {
            CustomTreeNode node = this.mainTreeView.SelectedNode as CustomTreeNode;

            if (node == null)
            {
                return;
            }
            // The report is chosen by the connection's provider type together with the node type.
            ReportData data = ReportFactory.GetReport(Program.Connection.Provider.ProviderType, node.TreeNodeType);
            this.mainService.ShowReport(data, node.Name);
        }

        /// <summary>
        /// Shared by cmsCommon and cmsTable, and it needs a selected node. Only category folders
        /// reload, because ShowDbObjects returns at once for anything else.
        /// </summary>
        private void refreshItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            this.ShowDbObjects((DbObject)node.Tag, node, false, true);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            this.RefreshList();
        }
        #endregion
        /// <summary>
        /// Brings the databases folder in line with the provider's refreshed list: missing names
        /// are added and names no longer listed are removed. For example, if the provider lists
        /// Sales and HR and the tree has Sales and Old, HR is added and Old removed.
        /// </summary>
        public void RefreshList()
        {
            if (this.mainTreeView.Nodes.Count == 0)
                return;

            Cursor.Current = Cursors.WaitCursor;
            DatabaseProvider provider = Program.Connection.Provider;

            // The databases folder is the first child of the first host, the position
            // PopulateServerObjects gives it.
            Node r = this.mainTreeView.Nodes[0].Nodes[0];
            try
            {
                provider.RefreshDatabaseList();

                List<string> nodes = new List<string>();

                foreach (DatabaseData dbi in provider.Databases)
                {
                    Node node = FindNode(r, dbi.Name);

                    // FindNode returns null when the name is absent, and Contains(null) is false,
                    // so the node is added.
                    if (!r.Nodes.Contains(node))
                    {
                        this.AddDatabaseNode(r, dbi);
                    }
                    nodes.Add(dbi.Name);
                }
                List<string> deletedNodes = new List<string>();

                foreach (Node node in r.Nodes)
                {
                    // This membership test is case-sensitive, while the FindNode lookups ignore
                    // case.
                    if (!nodes.Contains(node.Name))
                    {
                        deletedNodes.Add(node.Name);
                    }
                }
                // Nodes are removed after the scan, so r.Nodes is not changed while it is being
                // enumerated.
                foreach (string name in deletedNodes)
                {
                    Node node = this.FindNode(r, name);

                    if (node != null)
                    {
                        r.Nodes.Remove(node);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are shown in a dialog, and the cursor is restored afterwards either
                // way.
                this.ims.ShowErrorDialog(e);
            }
            Cursor.Current = Cursors.Default;
        }
        #region Drag and drop
        private void mainTreeView_DragDrop(object sender, DragEventArgs e)
        {

        }

        private void mainTreeView_DragEnter(object sender, DragEventArgs e)
        {

        }

        private void mainTreeView_BeforeNodeDragStart(object sender, AdvTreeNodeCancelEventArgs e)
        {

        }

        private void mainTreeView_DragOver(object sender, DragEventArgs e)
        {
            // Only a WinForms TreeNode payload allows a drop. The node under the pointer is then
            // selected and a copy is offered.
            AdvTree tree = (AdvTree)sender;
            e.Effect = DragDropEffects.None;
            if (e.Data.GetData(typeof(TreeNode)) != null)
            {
                Point p = new Point(e.X, e.Y);
                // Drag coordinates arrive in screen space and must be converted before GetNodeAt
                // can use them.
                p = tree.PointToClient(p);
                Node nodeOver = tree.GetNodeAt(p);
                if (nodeOver != null)
                {
                    e.Effect = DragDropEffects.Copy;
                    tree.SelectedNode = nodeOver;
                }
            }
        }

        #endregion

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            // Copies the displayed text, which for objects is DisplayText rather than Name.
            this.CopyToClipboard(node.Text);
        }

        private void expandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            node.Expand();
        }

        /// <summary>
        /// Collapses one level, unlike collapseToolStripMenuItem_Click, which also collapses every
        /// descendant.
        /// </summary>
        private void collapseToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            node.Collapse();
        }

        private void exportToDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When CheckFreeVersion returns true, the export dialog is not opened.
            if (iapp.CheckFreeVersion())
            {
                return;
            }
            // The export uses this control's provider, the one set by the last
            // PopulateServerObjects.
            DataExportDialog.Show(base.ParentForm, this.provider, this.ims, true);
        }
        /// <summary>
        /// View Properties...
        /// </summary>
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = this.mainTreeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            // Shared by three menus. It shows the object's Properties when it has them, and
            // otherwise the DbObject itself.
            DbObject tag = node.Tag as DbObject;

            // The form is disposed once the modal dialog closes.
            using (PropertyForm frm = new PropertyForm())
            {
                frm.SetTitle(tag.Name);
                if (tag.Properties != null)
                    frm.SetObject(tag.Properties);
                else
                    frm.SetObject(tag);

                frm.ShowDialog(this);
            }
        }
    }
}
