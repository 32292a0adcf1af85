/*
 * A WinForms user control that shows one project as a tree of folders, SQL files and database
 * connections, with a property grid for the selected node and a toolbar for project commands. Tree
 * nodes carry their model object in Tag. Each edit to the tree is mirrored into the SubItems list
 * of the FolderData or ProjectData held by the parent node, so the tree and the data stay in step.
 * Project actions, connecting and opening files go to the injected project service, and connection
 * dialogs go to the connection service. PopulateProject must run first, since it creates the
 * project root and the Connections node that most other methods use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cymevio.Database.Logic;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Main.Data;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Framework.Data;
using System.IO;
using Cymevio.Common.Gui;
using Cymevio.Database.Main.Data.Project.SQL;
using DevComponents.AdvTree;

namespace Cymevio.Database.Main.Controls
{
    public class ProjectControl : UserControl
    {
        private IContainer components;
        /// <summary>
        /// Format string for the root node text; CreateProjectTreeNodes passes the project name as
        /// its only argument.
        /// </summary>
        private static string projectFormat = Resources.Project;
        /// <summary>
        /// Suffix shown on a connection node while it is connected. UpdateConnectionNode appends it
        /// and later replaces it with a space, and ConnectionEdited appends it when rebuilding the
        /// text.
        /// </summary>
        private static string connected = Resources.Connected;
        /// <summary>
        /// Context menus are assigned per node type: cmsGeneral on the project root, cmsFolder on
        /// folders, cmsFile on file nodes and connMenuStrip on connections. Their handlers all act
        /// on projectTreeView.SelectedNode, not on the node that opened the menu.
        /// </summary>
        private ContextMenuStrip cmsFile;
        private ToolStripMenuItem removeSQLFileToolStripMenuItem;
        /// <summary>
        /// The image indices used by the node builders follow the key order set in
        /// InitializeComponent: 0 folder, 1 SQL script, 2 connected, 3 disconnected, 4 project.
        /// </summary>
        private ImageList imageList;
        private ContextMenuStrip connMenuStrip;
        private ToolStripMenuItem addConnectionToolStripMenuItem;
        private ToolStripMenuItem removeConnectionToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem disconnectToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem viewPropertiesToolStripMenuItem;
        private ContextMenuStrip cmsConnection;
        private ToolStripMenuItem addConnectionToolStripMenuItem1;
        private ContextMenuStrip cmsGeneral;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem addFileToolStripMenuItem;
        private ContextMenuStrip cmsFolder;
        private ToolStripMenuItem addFolderToolStripMenuItem;
        private ToolStripMenuItem editFolderToolStripMenuItem;
        private ToolStripMenuItem deleteFolderToolStripMenuItem;
        private ToolStripMenuItem addFileToolStripMenuItem1;
        private DevComponents.AdvTree.AdvTree projectTreeView;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.DotNetBar.ElementStyle elementStyle2;
        private DevComponents.DotNetBar.ElementStyle elementStyle3;
        private DevComponents.DotNetBar.AdvPropertyGrid propertyGrid;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem addConnectionToolStripMenuItem2;
        private ToolStripMenuItem addConnectionToolStripMenuItem3;
        private ToolStripSeparator toolStripSeparator7;
        private DevComponents.DotNetBar.Bar bar1;
        private DevComponents.DotNetBar.ButtonItem btnNew;
        private DevComponents.DotNetBar.ButtonItem btnEdit;
        private DevComponents.DotNetBar.ButtonItem btnOpen;
        private DevComponents.DotNetBar.ButtonItem btnSave;
        private DevComponents.DotNetBar.ButtonItem btnSaveAll;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private ToolStripMenuItem editConnectionToolStripMenuItem;
        /// <summary>
        /// Both services are set only by the two-argument constructor; with the parameterless one
        /// they stay null, so the handlers that call them need the two-argument form.
        /// </summary>
        private Service.IProjectService projectService;
        private IConnectionService conService;

        /// <summary>
        /// Root node of the tree, rebuilt by CreateProjectTreeNodes. Its Tag is the ProjectData,
        /// and its text ends with '*' while the project has unsaved changes.
        /// </summary>
        private CustomTreeNode projectNode;
        /// <summary>
        /// Child of the root that receives every connection node created by AddConnection, whatever
        /// parent is passed.
        /// </summary>
        private Node connNode;
        public bool projectOpenShield = false; // Used to block the ProjectStatusChanged event bubble up from the node

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectControl));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.cmsFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeSQLFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.addConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.viewPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsConnection = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addConnectionToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.projectTreeView = new DevComponents.AdvTree.AdvTree();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.elementStyle2 = new DevComponents.DotNetBar.ElementStyle();
            this.elementStyle3 = new DevComponents.DotNetBar.ElementStyle();
            this.propertyGrid = new DevComponents.DotNetBar.AdvPropertyGrid();
            this.cmsGeneral = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addConnectionToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addConnectionToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.addFileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.addFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bar1 = new DevComponents.DotNetBar.Bar();
            this.btnNew = new DevComponents.DotNetBar.ButtonItem();
            this.btnEdit = new DevComponents.DotNetBar.ButtonItem();
            this.btnOpen = new DevComponents.DotNetBar.ButtonItem();
            this.btnSave = new DevComponents.DotNetBar.ButtonItem();
            this.btnSaveAll = new DevComponents.DotNetBar.ButtonItem();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.cmsFile.SuspendLayout();
            this.connMenuStrip.SuspendLayout();
            this.cmsConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.projectTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).BeginInit();
            this.cmsGeneral.SuspendLayout();
            this.cmsFolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "FolderClosed.ico");
            this.imageList.Images.SetKeyName(1, "sql_script_new16_h.gif");
            this.imageList.Images.SetKeyName(2, "connect16_h.gif");
            this.imageList.Images.SetKeyName(3, "disconnect16_h.gif");
            this.imageList.Images.SetKeyName(4, "dmproject.ico");
            // 
            // cmsFile
            // 
            this.cmsFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeSQLFileToolStripMenuItem});
            this.cmsFile.Name = "contextMenuStrip1";
            this.cmsFile.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.cmsFile.ShowImageMargin = false;
            resources.ApplyResources(this.cmsFile, "cmsFile");
            // 
            // removeSQLFileToolStripMenuItem
            // 
            this.removeSQLFileToolStripMenuItem.Name = "removeSQLFileToolStripMenuItem";
            resources.ApplyResources(this.removeSQLFileToolStripMenuItem, "removeSQLFileToolStripMenuItem");
            this.removeSQLFileToolStripMenuItem.Click += new System.EventHandler(this.removeSQLFileToolStripMenuItem_Click);
            // 
            // connMenuStrip
            // 
            this.connMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.toolStripSeparator1,
            this.addConnectionToolStripMenuItem,
            this.editConnectionToolStripMenuItem,
            this.removeConnectionToolStripMenuItem,
            this.toolStripSeparator2,
            this.viewPropertiesToolStripMenuItem});
            this.connMenuStrip.Name = "connMenuStrip";
            resources.ApplyResources(this.connMenuStrip, "connMenuStrip");
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.connect16;
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            resources.ApplyResources(this.connectToolStripMenuItem, "connectToolStripMenuItem");
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.disconnect16;
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            resources.ApplyResources(this.disconnectToolStripMenuItem, "disconnectToolStripMenuItem");
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // addConnectionToolStripMenuItem
            // 
            this.addConnectionToolStripMenuItem.Name = "addConnectionToolStripMenuItem";
            resources.ApplyResources(this.addConnectionToolStripMenuItem, "addConnectionToolStripMenuItem");
            this.addConnectionToolStripMenuItem.Click += new System.EventHandler(this.addConnectionToolStripMenuItem_Click);
            // 
            // editConnectionToolStripMenuItem
            // 
            this.editConnectionToolStripMenuItem.Name = "editConnectionToolStripMenuItem";
            resources.ApplyResources(this.editConnectionToolStripMenuItem, "editConnectionToolStripMenuItem");
            this.editConnectionToolStripMenuItem.Click += new System.EventHandler(this.editConnectionToolStripMenuItem_Click);
            // 
            // removeConnectionToolStripMenuItem
            // 
            this.removeConnectionToolStripMenuItem.Name = "removeConnectionToolStripMenuItem";
            resources.ApplyResources(this.removeConnectionToolStripMenuItem, "removeConnectionToolStripMenuItem");
            this.removeConnectionToolStripMenuItem.Click += new System.EventHandler(this.removeConnectionToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // viewPropertiesToolStripMenuItem
            // 
            this.viewPropertiesToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.PropertiesHS;
            this.viewPropertiesToolStripMenuItem.Name = "viewPropertiesToolStripMenuItem";
            resources.ApplyResources(this.viewPropertiesToolStripMenuItem, "viewPropertiesToolStripMenuItem");
            this.viewPropertiesToolStripMenuItem.Click += new System.EventHandler(this.viewPropertiesToolStripMenuItem_Click);
            // 
            // cmsConnection
            // 
            this.cmsConnection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addConnectionToolStripMenuItem1});
            this.cmsConnection.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cmsConnection, "cmsConnection");
            this.cmsConnection.Click += new System.EventHandler(this.addConnectionToolStripMenuItem_Click);
            // 
            // addConnectionToolStripMenuItem1
            // 
            this.addConnectionToolStripMenuItem1.Name = "addConnectionToolStripMenuItem1";
            resources.ApplyResources(this.addConnectionToolStripMenuItem1, "addConnectionToolStripMenuItem1");
            // 
            // projectTreeView
            // 
            this.projectTreeView.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.projectTreeView.AllowDrop = true;
            this.projectTreeView.AntiAlias = false;
            this.projectTreeView.BackColor = System.Drawing.SystemColors.Window;
            // 
            // 
            // 
            this.projectTreeView.BackgroundStyle.Class = "TreeBorderKey";
            this.projectTreeView.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            resources.ApplyResources(this.projectTreeView, "projectTreeView");
            this.projectTreeView.ImageIndex = 0;
            this.projectTreeView.ImageList = this.imageList;
            this.projectTreeView.LicenseKey = "00000000-0000-0000-0000-000000000000";
            this.projectTreeView.Name = "projectTreeView";
            this.projectTreeView.NodesConnector = this.nodeConnector1;
            this.projectTreeView.NodeSpacing = 1;
            this.projectTreeView.NodeStyle = this.elementStyle1;
            this.projectTreeView.NodeStyleMouseOver = this.elementStyle2;
            this.projectTreeView.NodeStyleSelected = this.elementStyle3;
            this.projectTreeView.PathSeparator = ";";
            this.projectTreeView.Styles.Add(this.elementStyle1);
            this.projectTreeView.Styles.Add(this.elementStyle2);
            this.projectTreeView.Styles.Add(this.elementStyle3);
            this.projectTreeView.AfterCellEdit += new DevComponents.AdvTree.CellEditEventHandler(this.projectTreeView1_AfterCellEdit);
            this.projectTreeView.AfterNodeSelect += new DevComponents.AdvTree.AdvTreeNodeEventHandler(this.projectTreeView1_AfterNodeSelect);
            this.projectTreeView.NodeDragStart += new System.EventHandler(this.projectTreeView1_NodeDragStart);
            this.projectTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.projectTreeView1_DragDrop);
            this.projectTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.projectTreeView1_DragEnter);
            this.projectTreeView.DoubleClick += new System.EventHandler(this.projectTreeView_DoubleClick);
            this.projectTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.projectTreeView_MouseUp);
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
            // elementStyle2
            // 
            this.elementStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(240)))), ((int)(((byte)(226)))));
            this.elementStyle2.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(183)))), ((int)(((byte)(201)))), ((int)(((byte)(151)))));
            this.elementStyle2.BackColorGradientAngle = 90;
            this.elementStyle2.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderBottomWidth = 1;
            this.elementStyle2.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle2.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderLeftWidth = 1;
            this.elementStyle2.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderRightWidth = 1;
            this.elementStyle2.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderTopWidth = 1;
            this.elementStyle2.CornerDiameter = 4;
            this.elementStyle2.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle2.Description = "Green";
            this.elementStyle2.Name = "elementStyle2";
            this.elementStyle2.PaddingBottom = 1;
            this.elementStyle2.PaddingLeft = 1;
            this.elementStyle2.PaddingRight = 1;
            this.elementStyle2.PaddingTop = 1;
            this.elementStyle2.TextColor = System.Drawing.Color.Black;
            // 
            // elementStyle3
            // 
            this.elementStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(232)))));
            this.elementStyle3.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(149)))), ((int)(((byte)(170)))));
            this.elementStyle3.BackColorGradientAngle = 90;
            this.elementStyle3.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderBottomWidth = 1;
            this.elementStyle3.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle3.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderLeftWidth = 1;
            this.elementStyle3.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderRightWidth = 1;
            this.elementStyle3.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderTopWidth = 1;
            this.elementStyle3.CornerDiameter = 4;
            this.elementStyle3.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle3.Description = "Silver";
            this.elementStyle3.Name = "elementStyle3";
            this.elementStyle3.PaddingBottom = 1;
            this.elementStyle3.PaddingLeft = 1;
            this.elementStyle3.PaddingRight = 1;
            this.elementStyle3.PaddingTop = 1;
            this.elementStyle3.TextColor = System.Drawing.Color.Black;
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.GridLinesColor = System.Drawing.Color.WhiteSmoke;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ToolbarVisible = false;
            // 
            // cmsGeneral
            // 
            this.cmsGeneral.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addFileToolStripMenuItem,
            this.toolStripSeparator6,
            this.addToolStripMenuItem,
            this.addConnectionToolStripMenuItem2});
            this.cmsGeneral.Name = "cmsGeneral";
            resources.ApplyResources(this.cmsGeneral, "cmsGeneral");
            // 
            // addFileToolStripMenuItem
            // 
            this.addFileToolStripMenuItem.Name = "addFileToolStripMenuItem";
            resources.ApplyResources(this.addFileToolStripMenuItem, "addFileToolStripMenuItem");
            this.addFileToolStripMenuItem.Click += new System.EventHandler(this.addFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.NewFolderHS;
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addFolderToolStripMenuItem_Click);
            // 
            // addConnectionToolStripMenuItem2
            // 
            this.addConnectionToolStripMenuItem2.Image = global::Cymevio.Database.Main.Resources.connect16;
            this.addConnectionToolStripMenuItem2.Name = "addConnectionToolStripMenuItem2";
            resources.ApplyResources(this.addConnectionToolStripMenuItem2, "addConnectionToolStripMenuItem2");
            this.addConnectionToolStripMenuItem2.Click += new System.EventHandler(this.addConnectionToolStripMenuItem_Click);
            // 
            // cmsFolder
            // 
            this.cmsFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addConnectionToolStripMenuItem3,
            this.toolStripSeparator5,
            this.addFileToolStripMenuItem1,
            this.toolStripSeparator7,
            this.addFolderToolStripMenuItem,
            this.editFolderToolStripMenuItem,
            this.deleteFolderToolStripMenuItem});
            this.cmsFolder.Name = "cmsFolder";
            resources.ApplyResources(this.cmsFolder, "cmsFolder");
            // 
            // addConnectionToolStripMenuItem3
            // 
            this.addConnectionToolStripMenuItem3.Name = "addConnectionToolStripMenuItem3";
            resources.ApplyResources(this.addConnectionToolStripMenuItem3, "addConnectionToolStripMenuItem3");
            this.addConnectionToolStripMenuItem3.Click += new System.EventHandler(this.addConnectionToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // addFileToolStripMenuItem1
            // 
            this.addFileToolStripMenuItem1.Image = global::Cymevio.Database.Main.Resources.sql_script_new16;
            this.addFileToolStripMenuItem1.Name = "addFileToolStripMenuItem1";
            resources.ApplyResources(this.addFileToolStripMenuItem1, "addFileToolStripMenuItem1");
            this.addFileToolStripMenuItem1.Click += new System.EventHandler(this.addFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // addFolderToolStripMenuItem
            // 
            this.addFolderToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.NewFolderHS;
            this.addFolderToolStripMenuItem.Name = "addFolderToolStripMenuItem";
            resources.ApplyResources(this.addFolderToolStripMenuItem, "addFolderToolStripMenuItem");
            this.addFolderToolStripMenuItem.Click += new System.EventHandler(this.addFolderToolStripMenuItem_Click);
            // 
            // editFolderToolStripMenuItem
            // 
            this.editFolderToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.RenameFolderHS;
            this.editFolderToolStripMenuItem.Name = "editFolderToolStripMenuItem";
            resources.ApplyResources(this.editFolderToolStripMenuItem, "editFolderToolStripMenuItem");
            this.editFolderToolStripMenuItem.Click += new System.EventHandler(this.btnEditFolder_Click);
            // 
            // deleteFolderToolStripMenuItem
            // 
            this.deleteFolderToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.DeleteFolderHS;
            this.deleteFolderToolStripMenuItem.Name = "deleteFolderToolStripMenuItem";
            resources.ApplyResources(this.deleteFolderToolStripMenuItem, "deleteFolderToolStripMenuItem");
            this.deleteFolderToolStripMenuItem.Click += new System.EventHandler(this.deleteFolderToolStripMenuItem_Click);
            // 
            // bar1
            // 
            resources.ApplyResources(this.bar1, "bar1");
            this.bar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNew,
            this.btnEdit,
            this.btnOpen,
            this.btnSave,
            this.btnSaveAll});
            this.bar1.Name = "bar1";
            this.bar1.SingleLineColor = System.Drawing.Color.LightGray;
            this.bar1.Stretch = true;
            this.bar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.bar1.TabStop = false;
            // 
            // btnNew
            // 
            this.btnNew.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnNew.Image = global::Cymevio.Database.Main.Resources.new_document16;
            this.btnNew.Name = "btnNew";
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.Click += new System.EventHandler(this.btnNewProject_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnEdit.Image = global::Cymevio.Database.Main.Resources.edit16;
            this.btnEdit.Name = "btnEdit";
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Click += new System.EventHandler(this.btnEditProject_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnOpen.Image = global::Cymevio.Database.Main.Resources.open_document16;
            this.btnOpen.Name = "btnOpen";
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Click += new System.EventHandler(this.btnOpenProject_Click);
            // 
            // btnSave
            // 
            this.btnSave.BeginGroup = true;
            this.btnSave.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnSave.Image = global::Cymevio.Database.Main.Resources.save;
            this.btnSave.Name = "btnSave";
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Click += new System.EventHandler(this.btnSaveProject_Click);
            // 
            // btnSaveAll
            // 
            this.btnSaveAll.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnSaveAll.Image = global::Cymevio.Database.Main.Resources.save_as;
            this.btnSaveAll.Name = "btnSaveAll";
            resources.ApplyResources(this.btnSaveAll, "btnSaveAll");
            this.btnSaveAll.Click += new System.EventHandler(this.btnSaveAsProject_Click);
            // 
            // expandableSplitter1
            // 
            this.expandableSplitter1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandableSplitter1.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            resources.ApplyResources(this.expandableSplitter1, "expandableSplitter1");
            this.expandableSplitter1.ExpandableControl = this.propertyGrid;
            this.expandableSplitter1.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandableSplitter1.ExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemBackground2;
            this.expandableSplitter1.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(151)))), ((int)(((byte)(61)))));
            this.expandableSplitter1.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(184)))), ((int)(((byte)(94)))));
            this.expandableSplitter1.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitter1.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitter1.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandableSplitter1.HotExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandableSplitter1.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemBackground2;
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Style = DevComponents.DotNetBar.eSplitterStyle.Mozilla;
            this.expandableSplitter1.TabStop = false;
            // 
            // ProjectControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.projectTreeView);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.bar1);
            this.Name = "ProjectControl";
            this.cmsFile.ResumeLayout(false);
            this.connMenuStrip.ResumeLayout(false);
            this.cmsConnection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.projectTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).EndInit();
            this.cmsGeneral.ResumeLayout(false);
            this.cmsFolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Construction/Destruction
        /// <summary>
        /// Leaves both services null; Edit, Save and Save As stay disabled until PopulateProject
        /// loads a project.
        /// </summary>
        public ProjectControl()
        {
            InitializeComponent();
            this.btnEdit.Enabled = false;
            this.btnSave.Enabled = false;
            this.btnSaveAll.Enabled = false;
        }

        public ProjectControl(Service.IProjectService ips, IConnectionService cs)
        {
            InitializeComponent();
            // Stores the services used by the toolbar, menu and double-click handlers.
            projectService = ips;
            conService = cs;
            this.btnEdit.Enabled = false;
            this.btnSave.Enabled = false;
            this.btnSaveAll.Enabled = false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: CreateProjectTreeNodes makes projectNode and connNode before
        /// PopulateProjectItems attaches folders, files and connections to them. Only then is the
        /// root expanded and the project buttons enabled.
        /// </summary>
        public void PopulateProject(ProjectData projectData)
        {
            CreateProjectTreeNodes(projectData);
            PopulateProjectItems(projectData);
            projectNode.Expand();
            this.btnEdit.Enabled = true;
            this.btnSave.Enabled = true;
            this.btnSaveAll.Enabled = true;
        }

        private void CreateProjectTreeNodes(ProjectData projectData)
        {
            // Clearing drops any previously shown project; an exception from Clear is ignored so
            // the rebuild still goes ahead.
            try
            {
                projectTreeView.Nodes.Clear();
            }
            catch (Exception)
            {
            }

            projectNode = null;

            if (projectNode == null)
            {
                // The root text is projectFormat with the project name substituted, and its Tag
                // links the root to the ProjectData that holds the top-level SubItems.
                projectNode = new CustomTreeNode(string.Format(projectFormat, projectData.ProjectName), CustomTreeNode.NodeType.Project);
                projectNode.Tag = projectData;
                projectNode.ContextMenu = cmsGeneral;
                projectNode.ImageIndex = 4;
                projectNode.ImageExpandedIndex = 4;

                projectTreeView.Nodes.Add(projectNode);

                // The Connections node has no Tag, so the recursive walks in RemoveConn and
                // UpdateConnectionNode descend into it to find connection nodes.
                connNode = new Node("Connections");
                connNode.Name = "Connections";
                connNode.ImageIndex = 0;
               projectNode.Nodes.Add(connNode);
            }
            else
            {
                projectNode.Name = projectData.ProjectName;
                projectNode.Text = string.Format(projectFormat, projectData.ProjectName);
            }
        }

        /// <summary>
        /// Builds a connection node whose Tag is the ConnectionData and whose double-click connects
        /// to it, then marks the project changed. The node is always placed under connNode;
        /// parentNode, defaulted to the root when null, does not decide placement.
        /// </summary>
        public void AddConnection(Node parentNode, ConnectionData data)
        {
            if (parentNode == null)
            {
                parentNode = projectNode;
            }

            CustomTreeNode node = new CustomTreeNode(data.ConnectionName, CustomTreeNode.NodeType.Connection);
            node.Tag = data;
            node.Image = data.Image;
            node.NodeDoubleClick += new EventHandler(connectionNode_NodeDoubleClick);
            node.ContextMenu = this.connMenuStrip;
            connNode.Nodes.Add(node);
            ProjectStatusChanged();
        }

        /// <summary>
        /// Shows the edited connection's name on its node and marks the project changed.
        /// </summary>
        public void ConnectionEdited(ConnectionData data)
        {
            // Tags are compared by reference, so only the node holding this exact ConnectionData
            // instance is renamed. The connected suffix is kept while the connection is open.
            foreach (Node node in connNode.Nodes)
            {
                if (node.Tag == data)
                {
                    node.Text = data.IsConnected ? data.ConnectionName + connected : data.ConnectionName;
                }
            }
            ProjectStatusChanged();
        }

        /// <summary>
        /// Adds the node and records the connection in two lists: the root ProjectData's SubItems
        /// and the service's current project Connections.
        /// </summary>
        public void AddConnection(ConnectionData data)
        {
            AddConnection(projectNode, data);
            ProjectData p = projectNode.Tag as ProjectData;
            p.SubItems.Add(data);
            projectService.ProjectCurrent.Connections.Add(data);
        }

        private Node GetParentFolder(Node parentNode)
        {
            if (parentNode == null)
            {
                return projectNode;
            }

            Node folderNode = projectNode;
            BaseProjectItem item = parentNode.Tag as BaseProjectItem;

            if (item.ItemType != ProjectItemType.Folder)
            {
                return GetParentFolder(parentNode.Parent);
            }
            else
            {
                folderNode = parentNode;
                if (folderNode == null)
                {
                    folderNode = projectNode;
                }

                return folderNode;
            }
        }

        /// <summary>
        /// Uses the selected node rather than sender, and leaves the connecting to the project
        /// service.
        /// </summary>
        private void connectionNode_NodeDoubleClick(object sender, EventArgs e)
        {
            Node node = projectTreeView.SelectedNode;
            projectService.Connect(node.Tag as ConnectionData);
        }

        /// <summary>
        /// Returns at once before a project has been populated. Otherwise it removes the node
        /// anywhere under the root, closing the connection first if it is open, and drops the data
        /// from the service's current project Connections and SubItems.
        /// </summary>
        public void RemoveConnection(ConnectionData data)
        {
            if (projectNode == null)
            {
                return;
            }

            RemoveConn(projectNode, data);
            projectService.ProjectCurrent.Connections.Remove(data);
            projectService.ProjectCurrent.SubItems.Remove(data);
        }

        /// <summary>
        /// Depth-first search for the node whose Tag is data; any node not tagged with a
        /// ConnectionData, such as the Connections node or a folder, is searched recursively. The
        /// match is stored and removed after the loop, so the Nodes collection is not changed while
        /// it is being enumerated. Only the level where it is found marks the project changed.
        /// </summary>
        private void RemoveConn(Node parentNode, ConnectionData data)
        {
            Node foundNode = null;

            foreach (Node node in parentNode.Nodes)
            {
                if (!(node.Tag is ConnectionData))
                {
                    RemoveConn(node, data);
                }

                ConnectionData nodeData = node.Tag as ConnectionData;
                if (nodeData == data)
                {
                    // An open connection is closed through the service before its node goes away.
                    if (data.IsConnected == true)
                    {
                        projectService.Disconnect();
                    }

                    foundNode = node;
                    break;
                }
            }

            if (foundNode != null)
            {
                foundNode.Remove();
                ProjectStatusChanged();
            }
        }

        /// <summary>
        /// Refreshes the icon and suffix of the node holding data so they match data.IsConnected;
        /// call it after the connection state changes.
        /// </summary>
        public void SetConnectedNode(ConnectionData data)
        {
            UpdateConnectionNode(projectNode, data);
        }

        /// <summary>
        /// Uses the same recursive walk as RemoveConn and stops at the first node whose Tag is this
        /// exact instance.
        /// </summary>
        private void UpdateConnectionNode(Node parentNode, ConnectionData data)
        {
            foreach (Node node in parentNode.Nodes)
            {
                if (!(node.Tag is ConnectionData))
                {
                    UpdateConnectionNode(node, data);
                }

                if (node.Tag == data)
                {
                    // Example: a node reading 'Dev ' after an earlier disconnect is trimmed to
                    // 'Dev' before the suffix is added, so spaces do not pile up. On disconnect
                    // the suffix becomes a single space and the icon switches to index 3.
                    if (data.IsConnected == true)
                    {
                        node.ImageIndex = 2;
                        node.ImageExpandedIndex = 2;
                        node.Text = node.Text.TrimEnd(' ') + connected;
                    }
                    else
                    {
                        node.ImageIndex = 3;
                        node.ImageExpandedIndex = 3;
                        node.Text = node.Text.Replace(connected, " ");
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Flattens the loaded project: everything in Items, Folders and Connections is appended to
        /// SubItems, and those three lists are emptied. Each SubItem then becomes a node under the
        /// root, and folders are filled recursively. Connections are put back into
        /// projectData.Connections as their nodes are made, so afterwards Connections holds the
        /// top-level connections and Items and Folders are empty.
        /// </summary>
        public void PopulateProjectItems(ProjectData projectData)
        {
            foreach (BaseProjectItem item in projectData.Items)
            {
                projectData.SubItems.Add(item);
            }
            projectData.Items.Clear();

            foreach (BaseProjectItem item in projectData.Folders)
            {
                projectData.SubItems.Add(item);
            }
            projectData.Folders.Clear();

            foreach (BaseProjectItem item in projectData.Connections)
            {
                projectData.SubItems.Add(item);
            }
            projectData.Connections.Clear();

            foreach (BaseProjectItem item in projectData.SubItems)
            {
                if (item.ItemType == ProjectItemType.Folder)
                {
                    CustomTreeNode folderNode = AddFolderNode(projectNode, item);
                    PopulateSubProjectItems(folderNode, item as FolderData);
                }
                else if (item.ItemType == ProjectItemType.File)
                {
                    AddFileNode(projectNode, item);
                }
                else if (item.ItemType == ProjectItemType.Connection)
                {
                    AddConnection(projectNode, (ConnectionData)item);
                    projectData.Connections.Add((ConnectionData)item);
                }
            }
        }

        /// <summary>
        /// Recursive step for one folder: its SubItems become child nodes of parentNode.
        /// Connections found here are added to ProjectManager.CurrentProject.Connections, and their
        /// nodes still go under the Connections node.
        /// </summary>
        public void PopulateSubProjectItems(Node parentNode, FolderData itemData)
        {

            foreach (BaseProjectItem item in itemData.SubItems)
            {
                if (item.ItemType == ProjectItemType.Folder)
                {
                    CustomTreeNode folderNode = AddFolderNode(parentNode, item);
                    PopulateSubProjectItems(folderNode, item as FolderData);
                }
                else if (item.ItemType == ProjectItemType.File)
                {
                    AddFileNode(parentNode, item);
                }
                else if (item.ItemType == ProjectItemType.Connection)
                {
                    AddConnection(parentNode, (ConnectionData)item);
                    ProjectManager.CurrentProject.Connections.Add((ConnectionData)item);
                }
            }
        }

        /// <summary>
        /// Expects a FolderData. The folder node uses image 0 and the folder menu, and it is
        /// returned so the caller can fill it.
        /// </summary>
        private CustomTreeNode AddFolderNode(Node parentNode, BaseProjectItem folderItem)
        {
            FolderData data = folderItem as FolderData;
            CustomTreeNode node = new CustomTreeNode(data.FolderName, CustomTreeNode.NodeType.CustomFolder);
            node.Tag = data;
            node.ContextMenu = cmsFolder;
            node.ImageIndex = 0;
            node.ImageExpandedIndex = 0;
            parentNode.Nodes.Add(node);

            return node;
        }

        /// <summary>
        /// Expects a FileData; the node opens its file on double-click through
        /// sqlNode_NodeDoubleClick.
        /// </summary>
        private void AddFileNode(Node parentNode, BaseProjectItem fileItem)
        {
            FileData data = fileItem as FileData;
            CustomTreeNode node = new CustomTreeNode(data.FileName, CustomTreeNode.NodeType.CustomFile);
            node.Tag = data;
            node.ImageIndex = 1;
            node.ImageExpandedIndex = 1;
            node.ContextMenu = cmsFile;
            node.NodeDoubleClick += new EventHandler(sqlNode_NodeDoubleClick);
            parentNode.Nodes.Add(node);
        }

        /// <summary>
        /// Records the file in the parent's data first: in the folder's SubItems when the parent is
        /// a folder, otherwise in the current project's SubItems. Then it builds the node.
        /// </summary>
        public void AddSqlFile(Node parentNode, SQLFileData data)
        {
            FolderData folderData = parentNode.Tag as FolderData;

            if (folderData == null)
            {
                ProjectManager.CurrentProject.SubItems.Add(data);
            }
            else
            {
                folderData.SubItems.Add(data);
            }

            ProjectStatusChanged();
            AddSQLFileNode(parentNode, data);
        }

        /// <summary>
        /// Same node shape as AddFileNode but typed SQLFile, a type the file menu's remove handler
        /// also accepts.
        /// </summary>
        private void AddSQLFileNode(Node parentNode, SQLFileData data)
        {
            CustomTreeNode node = new CustomTreeNode(data.FileName, CustomTreeNode.NodeType.SQLFile);
            node.Tag = data;
            node.ImageIndex = 1;
            node.ImageExpandedIndex = 1;
            node.ContextMenu = this.cmsFile;
            ProjectStatusChanged();

            node.NodeDoubleClick += new EventHandler(sqlNode_NodeDoubleClick);
            parentNode.Nodes.Add(node);
        }

        /// <summary>
        /// Acts on the selected node and ignores nodes that are not CustomTreeNode.
        /// </summary>
        private void sqlNode_NodeDoubleClick(object sender, EventArgs e)
        {
            CustomTreeNode node = projectTreeView.SelectedNode as CustomTreeNode;

            if (node == null)
            {
                return;
            }

            OpenSQLFile(node);
        }

        public void RemoveSQLFile(CustomTreeNode node)
        {
            ProjectStatusChanged();
        }

        private void addSQLFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selectedNode = projectTreeView.SelectedNode;
            AddSQLFile(selectedNode);
        }

        /// <summary>
        /// Shows an open-file dialog with an SQL filter and adds one SQLFileData per chosen path,
        /// named by its file name and keeping the full path for opening later. A cancelled or empty
        /// selection adds nothing.
        /// </summary>
        private void AddSQLFile(Node parentNode)
        {
            string filter = "SQL File (*.sql)|*.sql|All files (*.*)|*.*";
            string[] fileNames = GuiUtil.OpenFile(null, filter, true);

            if (fileNames == null || fileNames.Length == 0) return;

            foreach (string fileName in fileNames)
            {
                SQLFileData data = new SQLFileData();
                data.FileName = Path.GetFileName(fileName);
                data.FullPath = fileName;
                AddSqlFile(parentNode, data);
                ProjectStatusChanged();
            }
        }

        /// <summary>
        /// Removes the file from the data list that owns it, found through the parent node's Tag: a
        /// FolderData or, failing that, the root's ProjectData. Only SQLFile and CustomFile nodes
        /// are handled.
        /// </summary>
        private void removeSQLFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomTreeNode node = projectTreeView.SelectedNode as CustomTreeNode;

            if (node.ExplorerNodeType == CustomTreeNode.NodeType.SQLFile ||
                node.ExplorerNodeType == CustomTreeNode.NodeType.CustomFile)
            {
                FolderData p = node.Parent.Tag as FolderData;
                SQLFileData file = node.Tag as SQLFileData;

                if (p != null)
                {
                    p.SubItems.Remove(file);
                }
                else
                {
                    ProjectData pd = node.Parent.Tag as ProjectData;
                    pd.SubItems.Remove(file);
                }
                ProjectStatusChanged();
                node.Parent.Nodes.Remove(node);
            }

        }

        /// <summary>
        /// The wait cursor covers the open done by the project service.
        /// </summary>
        private void OpenSQLFile(CustomTreeNode node)
        {
            Cursor.Current = Cursors.WaitCursor;
            SQLFileData sqldata = node.Tag as SQLFileData;
            projectService.OpenSQLFile(sqldata.FullPath);
            Cursor.Current = Cursors.Default;
        }

        /****************** Project Operations ***************/
        private void btnNewProject_Click(object sender, EventArgs e)
        {
            // The project is marked changed only when the service reports that a new project was
            // created.
            if (projectService.NewProject())
            {
                ProjectStatusChanged();
            }
        }

        private void btnOpenProject_Click(object sender, EventArgs e)
        {
            projectService.OpenProject();
        }

        private void btnEditProject_Click(object sender, EventArgs e)
        {
            projectService.EditProject();
        }

        private void btnSaveProject_Click(object sender, EventArgs e)
        {
            projectService.SaveProject();
        }

        private void btnSaveAsProject_Click(object sender, EventArgs e)
        {
            projectService.SaveAsProject();
        }

        /// <summary>
        /// Shared by every Add Connection menu item; this control is passed to the connection
        /// service.
        /// </summary>
        private void addConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            conService.AddConnection(this);
        }

        private void editConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node node = projectTreeView.SelectedNode;
            conService.EditConnection(this, node.Tag as ConnectionData);
        }

        /// <summary>
        /// Removes the connection from the current project's lists first. It then searches from the
        /// selected node's parent, which closes the connection if it is open and removes the node.
        /// </summary>
        private void removeConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Node parentNode = projectTreeView.SelectedNode.Parent;
            ConnectionData data = projectTreeView.SelectedNode.Tag as ConnectionData;
            ProjectManager.CurrentProject.Connections.Remove(data);
            ProjectManager.CurrentProject.SubItems.Remove(data);
            RemoveConn(parentNode, data);
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomTreeNode node = projectTreeView.SelectedNode as CustomTreeNode;
            projectService.Connect(node.Tag as ConnectionData);
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            projectService.Disconnect();
        }

        private void viewPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CustomTreeNode node = projectTreeView.SelectedNode as CustomTreeNode;
            projectService.ShowProperties(node.Tag);

        }

        /// <summary>
        /// Marks the project modified only on the first change: once IsChanged is true nothing
        /// happens, so the root gets a single '*'. Example: a root reading 'Sales' becomes 'Sales*'
        /// once, and later edits leave it. Nothing is marked while projectOpenShield is true.
        /// </summary>
        public void ProjectStatusChanged()
        {
            if (projectNode != null)
            {
                if (projectOpenShield == false && ProjectManager.CurrentProject.IsChanged == false)
                {
                    projectNode.Text = projectNode.Text + "*";
                    ProjectManager.CurrentProject.IsChanged = true;
                    projectService.ProjectChanged(true);
                }
            }
        }

        /// <summary>
        /// Reverses ProjectStatusChanged: TrimEnd removes every trailing '*', then the flag is
        /// cleared and the service is told.
        /// </summary>
        public void ProjectSaved()
        {
            if(projectNode != null)
            {
                projectNode.Text = projectNode.Text.TrimEnd('*');
            }

            ProjectManager.CurrentProject.IsChanged = false;
            projectService.ProjectChanged(false);
        }

        /// <summary>
        /// The property grid edits the object in the selected node's Tag directly; a node with no
        /// Tag, such as Connections, shows an empty grid.
        /// </summary>
        private void projectTreeView1_AfterNodeSelect(object sender, DevComponents.AdvTree.AdvTreeNodeEventArgs e)
        {
            if (projectTreeView.SelectedNode != null)
            {
                propertyGrid.SelectedObject = projectTreeView.SelectedNode.Tag;
            }
        }

        private void projectTreeView_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Right-click selects the node under the pointer, because the context menu handlers read
        /// SelectedNode. Over empty space the current selection is kept.
        /// </summary>
        private void projectTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                CustomTreeNode node = this.projectTreeView.GetNodeAt(p) as CustomTreeNode;

                if (node == null)
                {
                    node = this.projectTreeView.SelectedNode as CustomTreeNode;
                }

                if (node != null)
                {
                    this.projectTreeView.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// Node that StartNodeEditing acts on; the folder menu handlers set it from the selection
        /// before calling it.
        /// </summary>
        private Node selectedNode = null;
        /// <summary>
        /// Drag state: NodeDragStart records the dragged node and its item, and DragDrop reads them
        /// to reattach both.
        /// </summary>
        private Node nodeToMove = null;
        private BaseProjectItem itemToMove = null;
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            selectedNode = this.projectTreeView.GetNodeAt(e.X, e.Y);
        }

        /// <summary>
        /// Starts inline renaming of the selected folder; the new name reaches the data in
        /// projectTreeView1_AfterCellEdit.
        /// </summary>
        private void btnEditFolder_Click(object sender, EventArgs e)
        {
            selectedNode = projectTreeView.SelectedNode;
            StartNodeEditing();
        }

        /// <summary>
        /// Refuses a missing selection and the root. Otherwise it opens the editor and copies the
        /// node's current text into FolderName; the edited text is stored later by
        /// projectTreeView1_AfterCellEdit.
        /// </summary>
        private void StartNodeEditing()
        {
            if (selectedNode != null && selectedNode.Parent != null)
            {
                projectTreeView.SelectedNode = selectedNode;

                if (!selectedNode.IsEditing)
                {
                    selectedNode.BeginEdit();
                    ProjectStatusChanged();
                    FolderData folderData = selectedNode.Tag as FolderData;
                    folderData.FolderName = selectedNode.Text;
                }
            }
            else
            {
                DevComponents.DotNetBar.MessageBoxEx.Show("No tree node selected or selected node is a root node.\nEditing of root nodes is not allowed.", "Invalid selection");
            }
        }

        /// <summary>
        /// Validates the inline edit: a blank label, or one containing '@', '.', ',' or '!',
        /// cancels it with a message. A null NewText skips the whole check. An accepted label is
        /// written to the FolderData of the edited cell's node.
        /// </summary>
        private void projectTreeView1_AfterCellEdit(object sender, DevComponents.AdvTree.CellEditEventArgs e)
        {
            if (e.NewText != null)
            {
                if (e.NewText.Length > 0)
                {
                    if (e.NewText.IndexOfAny(new char[] { '@', '.', ',', '!' }) != -1)
                    {
                        e.Cancel = true;
                        DevComponents.DotNetBar.MessageBoxEx.Show("Invalid tree node label.\nThe invalid characters are: '@','.', ',', '!'", "Node Label Edit");
                    }
                }
                else
                {
                    e.Cancel = true;
                    MessageBox.Show("Invalid tree node label.\nThe label cannot be blank", "Node Label Edit");
                }

                if (!e.Cancel)
                {
                    FolderData folderData = e.Cell.Parent.Tag as FolderData;
                    folderData.FolderName = e.NewText;
                    ProjectStatusChanged();
                }
            }
        }

        /// <summary>
        /// Creates a FolderData and its node under the selected node and registers the data in the
        /// parent's folder or project SubItems. It then marks the project changed and opens the new
        /// node for renaming.
        /// </summary>
        private void addFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The name is checked against the children of the node the folder is added to.
            string folderName = GetName(projectTreeView.SelectedNode, "NewFolder", 1);
            Node parentNode = projectTreeView.SelectedNode;

            FolderData folderData = parentNode.Tag as FolderData;

            FolderData data = new FolderData();
            data.FolderName = folderName;

            CustomTreeNode folderNode = new CustomTreeNode(folderName, CustomTreeNode.NodeType.CustomFolder);
            folderNode.ContextMenu = cmsFolder;
            folderNode.Tag = data;
            folderNode.ImageIndex = 0;
            folderNode.ImageExpandedIndex = 0;

            parentNode.Nodes.Add(folderNode);

            if (folderData != null)
            {
                folderData.SubItems.Add(data);
            }
            else
            {
                ProjectData p = parentNode.Tag as ProjectData;
                p.SubItems.Add(data);
            }

            selectedNode = folderNode;
            ProjectStatusChanged();
            StartNodeEditing();
        }

        /// <summary>
        /// Returns name plus the first id that no child of parentNode uses as its text. Example:
        /// with children 'NewFolder1' and 'NewFolder2', ids 1 and 2 match and 'NewFolder3' is
        /// returned. Each retry rescans all children, and a null parent returns name plus id at
        /// once.
        /// </summary>
        private string GetName(Node parentNode, string name, int id)
        {
            string nameTmp = name + id;

            if (parentNode != null)
            {
                foreach (Node node in parentNode.Nodes)
                {
                    if (node.Text == nameTmp)
                    {
                        id++;
                        return GetName(parentNode, name, id);
                    }
                }
            }

            return nameTmp;
        }

        /// <summary>
        /// Adds files under the selected node; AddSqlFile puts them in that node's folder data or
        /// in the project.
        /// </summary>
        private void addFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selectedNode = projectTreeView.SelectedNode;
            AddSQLFile(selectedNode);
        }

        /// <summary>
        /// A No answer aborts. The folder's data is removed from its parent's SubItems (folder or
        /// project), which takes its nested items with it, and then the node is removed.
        /// </summary>
        private void deleteFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(this, "Delete folder from project?", "Delete Folder", MessageBoxButtons.YesNo);
            if (result == DialogResult.No)
            {
                return;
            }

            selectedNode = projectTreeView.SelectedNode;

            FolderData folderNodeTagData = selectedNode.Tag as FolderData;
            FolderData folderData = selectedNode.Parent.Tag as FolderData;

            if (folderData != null)
            {
                folderData.SubItems.Remove(folderNodeTagData);
            }
            else
            {
                ProjectData p = selectedNode.Parent.Tag as ProjectData;
                p.SubItems.Remove(folderNodeTagData);
            }

            this.selectedNode.Parent.Nodes.Remove(this.selectedNode);
            ProjectStatusChanged();
        }

        /// <summary>
        /// Reattaches the item recorded by NodeDragStart to the drop target's data list, a
        /// FolderData or a ProjectData, and moves the node under the target.
        /// </summary>
        private void projectTreeView1_DragDrop(object sender, DragEventArgs e)
        {
            AdvTree t = (AdvTree)sender;
            Point p = new Point(e.X, e.Y);

            p = t.PointToClient(p);

            Node node = t.GetNodeAt(p);

            // e.X and e.Y are screen coordinates, which is why they are converted to client
            // coordinates above. GetNodeAt returns null when the drop lands on empty space: the
            // item then goes back to the parent it was dragged from, and the project node stays.
            if (node == null)
            {
                node = this.nodeToMove.Parent;
                if (node == null)
                {
                    return;
                }
            }
            FolderData folderData = node.Tag as FolderData;
            if (folderData != null)
            {
                folderData.SubItems.Add(this.itemToMove);
            }

            ProjectData projectData = node.Tag as ProjectData;
            if (projectData != null)
            {
                projectData.SubItems.Add(this.itemToMove);
            }

            node.Nodes.Add(this.nodeToMove);
            ProjectStatusChanged();
        }

        /// <summary>
        /// Every drag over the tree is accepted as a move.
        /// </summary>
        private void projectTreeView1_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Detaches the dragged item from its parent's data list at drag start, before the drop
        /// target is known; DragDrop adds it to the target's list. Nodes whose Tag is not a
        /// BaseProjectItem, such as Connections, are recorded, but no data is touched.
        /// </summary>
        private void projectTreeView1_NodeDragStart(object sender, EventArgs e)
        {
            this.nodeToMove = (Node)sender;
            this.itemToMove = this.nodeToMove.Tag as BaseProjectItem;

            if (this.itemToMove == null)
            {
                return;
            }

            Node parentNode = this.nodeToMove.Parent;
            FolderData folderData = parentNode.Tag as FolderData;

            if (folderData != null)
            {
                folderData.SubItems.Remove(this.itemToMove);
                return;
            }

            ProjectData projectData = parentNode.Tag as ProjectData;

            if (projectData != null)
            {
                projectData.SubItems.Remove(this.itemToMove);
            }
        }
        #endregion
    }
}
