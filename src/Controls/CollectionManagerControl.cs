/*
 * A WinForms work control that lists the collections of the current database in a grouped list
 * view, with a property grid beside it showing the properties of the selected collection.
 * InitEditor must run before the action handlers, because it creates the collection manager and
 * the typed Mongo provider they use. Toolbar buttons and context menu items share handlers, which
 * funnel into a few helpers: DbView opens a data view through mainService, DeleteItem drops
 * collections and NewCollectionItem creates one. AddItems rebuilds the list from
 * provider.CurrentDatabase, optionally narrowed by the filter box text. Many actions return early
 * when iapp.CheckFreeVersion() returns true or when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Cymevio.Common.Framework.Controls;

using Cymevio.Database.Logic.Win;
using Cymevio.Database.Core.Collection;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider.Mongo.Data;
using Cymevio.Database.Provider;
using Cymevio.Database.Core.Database;
using Cymevio.Database.Shared;
using Cymevio.Database.Logic.Win.Index;
using Cymevio.Database.Logic.Win.GridFS;
using Cymevio.Common.Framework;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Database.Logic.Report;

namespace Cymevio.Database.Main.Controls
{
    /// <summary>
    /// The list view, toolbar bar1 and context menu are created in InitializeComponent, which also
    /// wires them to the handlers further down.
    /// </summary>
    public class CollectionManagerControl : BaseWorkControl
    {
        #region Designer Generated Code

        /// <summary>
        /// Container that owns the context menu and both image lists; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader chName;
        /// <summary>
        /// Holds a single keyed image, so every list item uses image index 0 in small views.
        /// </summary>
        public System.Windows.Forms.ImageList imageList;
        /// <summary>
        /// Its two groups are loaded from resources: AddItem puts plain collections in Groups[1]
        /// and every other collection type in Groups[0]. The column order is name, count, size.
        /// </summary>
        public DevComponents.DotNetBar.Controls.ListViewEx listView;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ImageList imageListLarge;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem viewDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private DevComponents.DotNetBar.Bar bar1;
        private DevComponents.DotNetBar.ButtonItem buttonItem4;
        private DevComponents.DotNetBar.ButtonItem buttonItem5;
        private DevComponents.DotNetBar.ButtonItem buttonItem6;
        private DevComponents.DotNetBar.ButtonItem buttonItem7;
        /// <summary>
        /// Shows the current item count; RefreshItemsLabel rewrites it.
        /// </summary>
        private DevComponents.DotNetBar.LabelItem lbItems;
        private DevComponents.DotNetBar.ButtonItem buttonItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem8;
        private DevComponents.DotNetBar.ButtonItem Large;
        private DevComponents.DotNetBar.ButtonItem btnIndexes;
        private System.Windows.Forms.ToolStripMenuItem viewReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportDataToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader chCount;
        private System.Windows.Forms.ColumnHeader colSize;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem tableViewToolStripMenuItem;
        private DevComponents.DotNetBar.ButtonItem btnTableView;
        private System.Windows.Forms.ToolStripMenuItem advantageTableViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem indexManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// Every text change rebuilds the whole list through AddItems(string).
        /// </summary>
        private DevComponents.DotNetBar.TextBoxItem tbFilter;
        private System.Windows.Forms.ToolStripMenuItem dropAllIndexesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reIndexToolStripMenuItem;
        /// <summary>
        /// Shows the Properties object of the first selected collection, or nothing when the
        /// selection is empty.
        /// </summary>
        private DevComponents.DotNetBar.AdvPropertyGrid propertyGrid;

        /// <summary>
        /// Disposes the components container only on an explicit dispose (disposing is true), then
        /// lets the base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Several handlers are shared here: delete, refresh, tree view, table view and index
        /// manager are each reached from both a toolbar button and a menu item. Layout stays
        /// suspended until every control is configured.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectionManagerControl));
            this.listView = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chCount = new System.Windows.Forms.ColumnHeader();
            this.colSize = new System.Windows.Forms.ColumnHeader();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tableViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advantageTableViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.indexManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dropAllIndexesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reIndexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.exportDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.bar1 = new DevComponents.DotNetBar.Bar();
            this.buttonItem7 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem4 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem5 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem6 = new DevComponents.DotNetBar.ButtonItem();
            this.btnTableView = new DevComponents.DotNetBar.ButtonItem();
            this.btnIndexes = new DevComponents.DotNetBar.ButtonItem();
            this.lbItems = new DevComponents.DotNetBar.LabelItem();
            this.tbFilter = new DevComponents.DotNetBar.TextBoxItem();
            this.buttonItem1 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem8 = new DevComponents.DotNetBar.ButtonItem();
            this.Large = new DevComponents.DotNetBar.ButtonItem();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.panelRight = new System.Windows.Forms.Panel();
            this.propertyGrid = new DevComponents.DotNetBar.AdvPropertyGrid();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).BeginInit();
            this.panelRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Border.Class = "ListViewBorder";
            this.listView.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chCount,
            this.colSize});
            this.listView.ContextMenuStrip = this.contextMenu;
            this.listView.DisabledBackColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.listView, "listView");
            this.listView.FullRowSelect = true;
            this.listView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listView.Groups"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listView.Groups1")))});
            this.listView.LargeImageList = this.imageListLarge;
            this.listView.Name = "listView";
            this.listView.SmallImageList = this.imageList;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listView_KeyPress);
            this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDoubleClick);
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chCount
            // 
            resources.ApplyResources(this.chCount, "chCount");
            // 
            // colSize
            // 
            resources.ApplyResources(this.colSize, "colSize");
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewDataToolStripMenuItem,
            this.toolStripSeparator4,
            this.tableViewToolStripMenuItem,
            this.advantageTableViewToolStripMenuItem,
            this.toolStripSeparator3,
            this.indexManagerToolStripMenuItem,
            this.dropAllIndexesToolStripMenuItem,
            this.reIndexToolStripMenuItem,
            this.toolStripSeparator5,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator9,
            this.exportDataToolStripMenuItem,
            this.viewReportToolStripMenuItem,
            this.toolStripSeparator1,
            this.selectAllToolStripMenuItem,
            this.toolStripSeparator2,
            this.refreshToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            // 
            // viewDataToolStripMenuItem
            // 
            this.viewDataToolStripMenuItem.Image = Resources.tree16;
            this.viewDataToolStripMenuItem.Name = "viewDataToolStripMenuItem";
            resources.ApplyResources(this.viewDataToolStripMenuItem, "viewDataToolStripMenuItem");
            this.viewDataToolStripMenuItem.Click += new System.EventHandler(this.btnView_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // tableViewToolStripMenuItem
            // 
            this.tableViewToolStripMenuItem.Image = Resources.DataView_16;
            this.tableViewToolStripMenuItem.Name = "tableViewToolStripMenuItem";
            resources.ApplyResources(this.tableViewToolStripMenuItem, "tableViewToolStripMenuItem");
            this.tableViewToolStripMenuItem.Click += new System.EventHandler(this.btnTableView_Click);
            // 
            // advantageTableViewToolStripMenuItem
            // 
            this.advantageTableViewToolStripMenuItem.Image = Resources.DataView_16;
            this.advantageTableViewToolStripMenuItem.Name = "advantageTableViewToolStripMenuItem";
            resources.ApplyResources(this.advantageTableViewToolStripMenuItem, "advantageTableViewToolStripMenuItem");
            this.advantageTableViewToolStripMenuItem.Click += new System.EventHandler(this.advantageTableViewToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // indexManagerToolStripMenuItem
            // 
            this.indexManagerToolStripMenuItem.Image = Resources.indexes16;
            this.indexManagerToolStripMenuItem.Name = "indexManagerToolStripMenuItem";
            resources.ApplyResources(this.indexManagerToolStripMenuItem, "indexManagerToolStripMenuItem");
            this.indexManagerToolStripMenuItem.Click += new System.EventHandler(this.btnIndexes_Click);
            // 
            // dropAllIndexesToolStripMenuItem
            // 
            this.dropAllIndexesToolStripMenuItem.Name = "dropAllIndexesToolStripMenuItem";
            resources.ApplyResources(this.dropAllIndexesToolStripMenuItem, "dropAllIndexesToolStripMenuItem");
            this.dropAllIndexesToolStripMenuItem.Click += new System.EventHandler(this.dropAllIndexesToolStripMenuItem_Click);
            // 
            // reIndexToolStripMenuItem
            // 
            this.reIndexToolStripMenuItem.Name = "reIndexToolStripMenuItem";
            resources.ApplyResources(this.reIndexToolStripMenuItem, "reIndexToolStripMenuItem");
            this.reIndexToolStripMenuItem.Click += new System.EventHandler(this.reIndexToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = Resources.delete_16;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // exportDataToolStripMenuItem
            // 
            this.exportDataToolStripMenuItem.Image = Resources.export_data16_h;
            this.exportDataToolStripMenuItem.Name = "exportDataToolStripMenuItem";
            resources.ApplyResources(this.exportDataToolStripMenuItem, "exportDataToolStripMenuItem");
            this.exportDataToolStripMenuItem.Click += new System.EventHandler(this.exportDataToolStripMenuItem_Click);
            // 
            // viewReportToolStripMenuItem
            // 
            this.viewReportToolStripMenuItem.Image = Resources.Reports_16x16;
            this.viewReportToolStripMenuItem.Name = "viewReportToolStripMenuItem";
            resources.ApplyResources(this.viewReportToolStripMenuItem, "viewReportToolStripMenuItem");
            this.viewReportToolStripMenuItem.Click += new System.EventHandler(this.viewReportToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Image = Resources.select16_h;
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Image = Resources.refresh_16x16;
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            resources.ApplyResources(this.refreshToolStripMenuItem, "refreshToolStripMenuItem");
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "Datasource List_24.png");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Datasource List.png");
            // 
            // bar1
            // 
            resources.ApplyResources(this.bar1, "bar1");
            this.bar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem7,
            this.buttonItem4,
            this.buttonItem5,
            this.buttonItem6,
            this.btnTableView,
            this.btnIndexes,
            this.lbItems,
            this.tbFilter,
            this.buttonItem1,
            this.buttonItem8,
            this.Large});
            this.bar1.Name = "bar1";
            this.bar1.Stretch = true;
            this.bar1.Style = (DevComponents.DotNetBar.eDotNetBarStyle)8;
            this.bar1.TabStop = false;
            // 
            // buttonItem7
            // 
            this.buttonItem7.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem7.Image = Resources.new_document16;
            this.buttonItem7.Name = "buttonItem7";
            resources.ApplyResources(this.buttonItem7, "buttonItem7");
            this.buttonItem7.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // buttonItem4
            // 
            this.buttonItem4.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem4.Image = Resources.delete_16;
            this.buttonItem4.Name = "buttonItem4";
            resources.ApplyResources(this.buttonItem4, "buttonItem4");
            this.buttonItem4.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // buttonItem5
            // 
            this.buttonItem5.BeginGroup = true;
            this.buttonItem5.Image = Resources.refresh_16x16;
            this.buttonItem5.Name = "buttonItem5";
            resources.ApplyResources(this.buttonItem5, "buttonItem5");
            this.buttonItem5.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // buttonItem6
            // 
            this.buttonItem6.BeginGroup = true;
            this.buttonItem6.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem6.Image = Resources.tree16;
            this.buttonItem6.Name = "buttonItem6";
            resources.ApplyResources(this.buttonItem6, "buttonItem6");
            this.buttonItem6.Click += new System.EventHandler(this.btnView_Click);
            // 
            // btnTableView
            // 
            this.btnTableView.BeginGroup = true;
            this.btnTableView.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnTableView.Image = Resources.DataView_16;
            this.btnTableView.Name = "btnTableView";
            resources.ApplyResources(this.btnTableView, "btnTableView");
            this.btnTableView.Click += new System.EventHandler(this.btnTableView_Click);
            // 
            // btnIndexes
            // 
            this.btnIndexes.BeginGroup = true;
            this.btnIndexes.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnIndexes.Image = Resources.indexes16;
            this.btnIndexes.Name = "btnIndexes";
            resources.ApplyResources(this.btnIndexes, "btnIndexes");
            this.btnIndexes.Click += new System.EventHandler(this.btnIndexes_Click);
            // 
            // lbItems
            // 
            this.lbItems.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.lbItems.Name = "lbItems";
            resources.ApplyResources(this.lbItems, "lbItems");
            // 
            // tbFilter
            // 
            this.tbFilter.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.TextBoxWidth = 80;
            this.tbFilter.WatermarkColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(this.tbFilter, "tbFilter");
            this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
            // 
            // buttonItem1
            // 
            this.buttonItem1.BeginGroup = true;
            this.buttonItem1.Image = Resources.application_view_detail;
            this.buttonItem1.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.buttonItem1.Name = "buttonItem1";
            resources.ApplyResources(this.buttonItem1, "buttonItem1");
            this.buttonItem1.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // buttonItem8
            // 
            this.buttonItem8.Image = Resources.application_view_icons;
            this.buttonItem8.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.buttonItem8.Name = "buttonItem8";
            resources.ApplyResources(this.buttonItem8, "buttonItem8");
            this.buttonItem8.Click += new System.EventHandler(this.btnSmallIcon_Click);
            // 
            // Large
            // 
            this.Large.Image = Resources.application_view_tile;
            this.Large.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.Large.Name = "Large";
            resources.ApplyResources(this.Large, "Large");
            this.Large.Click += new System.EventHandler(this.btnLargeIcon_Click);
            // 
            // expandableSplitter1
            // 
            this.expandableSplitter1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.BackColor2SchemePart = (DevComponents.DotNetBar.eColorSchemePart)53;
            this.expandableSplitter1.BackColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)51;
            resources.ApplyResources(this.expandableSplitter1, "expandableSplitter1");
            this.expandableSplitter1.ExpandableControl = this.panelRight;
            this.expandableSplitter1.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.ExpandFillColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)53;
            this.expandableSplitter1.ExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.ExpandLineColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)40;
            this.expandableSplitter1.GripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.GripDarkColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)40;
            this.expandableSplitter1.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.GripLightColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)0;
            this.expandableSplitter1.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(151)))), ((int)(((byte)(61)))));
            this.expandableSplitter1.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(184)))), ((int)(((byte)(94)))));
            this.expandableSplitter1.HotBackColor2SchemePart = (DevComponents.DotNetBar.eColorSchemePart)35;
            this.expandableSplitter1.HotBackColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)34;
            this.expandableSplitter1.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotExpandFillColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)53;
            this.expandableSplitter1.HotExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.HotExpandLineColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)40;
            this.expandableSplitter1.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotGripDarkColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)53;
            this.expandableSplitter1.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.HotGripLightColorSchemePart = (DevComponents.DotNetBar.eColorSchemePart)0;
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Style = (DevComponents.DotNetBar.eSplitterStyle)2;
            this.expandableSplitter1.TabStop = false;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.propertyGrid);
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.SizeChanged += new System.EventHandler(this.panelRight_SizeChanged);
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.GridLinesColor = System.Drawing.Color.WhiteSmoke;
            this.propertyGrid.Name = "propertyGrid";
            // 
            // CollectionManagerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.bar1);
            this.Name = "CollectionManagerControl";
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).EndInit();
            this.panelRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Large icon mode draws its images from imageListLarge.
        /// </summary>
        protected virtual void btnLargeIcon_Click(object sender, EventArgs e)
        {
            listView.View = View.LargeIcon;
        }

        protected virtual void btnSmallIcon_Click(object sender, EventArgs e)
        {
            // The toolbar button wired here switches to List mode, not SmallIcon mode.
            listView.View = View.List;
        }
        #endregion


        private void btnDetails_Click(object sender, EventArgs e)
        {
            // Details is the only mode that shows the count and size columns, whose headers drive
            // listView_ColumnClick sorting.
            listView.View = View.Details;
        }

        protected void btnNew_Click(object sender, EventArgs e)
        {
            NewCollectionItem();
        }

        /// <summary>
        /// Adds the item without calling RefreshItemsLabel, so the count label is not updated here.
        /// </summary>
        private void tableSetup_OnAddTable(CollectionData collectionData)
        {
            AddItem(collectionData);
        }

        /// <summary>
        /// Opens the tree view of the selected collection; DbView does nothing when no item is
        /// selected.
        /// </summary>
        protected void listView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DbView(DataViewType.Tree);
        }

        private void btnView_Click(object sender, EventArgs e)
        {
            DbView(DataViewType.Tree);
        }
        protected void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListViewItem item = GetSelectedItem();
            if (item != null)
                this.mainService.ShowProperties("Collection", item.Tag, item.Name);
        }

        protected void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewCollectionItem();
        }

        protected void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteItem();
        }

        private void showReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The free-version check comes before the selection lookup, so it runs even when
            // nothing is selected.
            if (this.iapp.CheckFreeVersion())
                return;

            CollectionData data = GetSelectedTable();
            if (data == null)
                return;

            ReportData report = ReportFactory.GetReport(Program.Connection.Provider.ProviderType, DbObjectType.Collection);
            // Stops when the factory finds no report for this provider type.
            if (report == null)
                return;

            mainService.ShowReport(report, data.Name);
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each selection change raises SelectedIndexChanged, so the property grid ends up
            // showing SelectedItems[0].
            foreach (ListViewItem item in listView.Items)
            {
                item.Selected = true;
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshTableList();
        }
        
        private void RefreshTableList()
        {
            // Asks the main service to repopulate the "Collections" category, using the table
            // icon.
            mainService.PopulateDbObjects(new DbObjectCategory("Collections", DbObjectType.Collection, Resources.table16), null, true);
        }

        private void listView_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as a carriage return char in KeyPress.
            if (e.KeyChar == '\r') //enter
            {
                DbView(DataViewType.Tree);
            }
        }

        private void treeDataViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbView(DataViewType.Tree);
        }

        private void btnTableView_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            DbView(DataViewType.Table);
        }

        private void advantageTableViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            DbView(DataViewType.AGrid);
        }

        private void btnIndexes_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;

            CollectionData data = GetSelectedTable();
            if (data == null)
                return;

            // The selected collection name is passed as the hint for the index manager.
            mainService.AddWorkbenchControl<MongoIndexManagerControl>(null, Resources.indexes16, "IndexManager", "Index Manager", false, data.Name);
        }

        private void viewReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;

            CollectionData data = GetSelectedTable();
            if (data == null)
                return;

            // The report is looked up by the connection's provider type and the collection object
            // type.
            ReportData report = ReportFactory.GetReport(Program.Connection.Provider.ProviderType, DbObjectType.Collection);
            mainService.ShowReport(report, data.Name);
        }

        private void exportDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            CollectionData data = GetSelectedTable();
            if (data == null)
                return;
            // Opens the export dialog preset to the selected collection name.
            DataExportDialog.Show(provider, ims, null, data.Name, false);
        }

        private void btnGridFS_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            // Stays empty when nothing is selected; the GridFS manager still opens in that case.
            string tableName = "";
            CollectionData data = GetSelectedTable();
            if (data != null)
            {
                tableName = data.Name;
            }
            int count = Program.appSettings.GeneralSettings.SqlPagingCount;
            // Hint order is index 0 the collection name, index 1 the paging count from general
            // settings.
            List<object> hints = new List<object>();
            hints.Add(tableName);
            hints.Add(count);
            mainService.AddWorkbenchControl<GFSManagerControl>(null, Resources.GridFS_16, "GridFSManager", "GridFS Manager", false, hints);
        }

        private void panelRight_SizeChanged(object sender, EventArgs e)
        {
        }

        private void tbFilter_TextChanged(object sender, EventArgs e)
        {
            // Unlike AddItems(), this does not select the first item after the rebuild.
            AddItems(tbFilter.Text);
        }

        /// <summary>
        /// The sort direction is chosen by the header text. Name and Count flip static flags on
        /// CollectionManagerComparer, so clicking Count twice in a row reverses the direction each
        /// time. Any other header, such as the size column, always sorts with ascending set to
        /// false.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            bool ascending = true;
            // The text must match "Name" or "Count" exactly; a header text set differently in
            // resources falls to the default branch.
            string columnName = ((ListView)sender).Columns[e.Column].Text;
            switch (columnName)
            {
                case "Name":
                    CollectionManagerComparer.isNameAscending = !CollectionManagerComparer.isNameAscending;
                    ascending = CollectionManagerComparer.isNameAscending;
                    break;
                case "Count":
                    CollectionManagerComparer.isRowsAscending = !CollectionManagerComparer.isRowsAscending;
                    ascending = CollectionManagerComparer.isRowsAscending;
                    break;
                default:
                    // ascending starts true, so this branch always yields false.
                    ascending = !ascending;
                    break;

            }
            listView.ListViewItemSorter = new CollectionManagerComparer(e.Column, ascending, true);
            listView.Sort();
        }

        private void dropAllIndexesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            CollectionData tableData = GetSelectedTable();
            if (tableData == null)
                return;
            try
            {
                // The provider's result text is shown as information; any exception is shown in an
                // error dialog and does not propagate.
                ims.ShowInfoDialog(mongoProvider.DropAllIndexes(tableData));
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }

        private void reIndexToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            CollectionData tableData = GetSelectedTable();
            if (tableData == null)
                return;
            try
            {
                // Same pattern as dropping indexes: the result text goes to an info dialog,
                // exceptions to an error dialog.
                ims.ShowInfoDialog(mongoProvider.ReIndex(tableData));
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }
        
        private void editDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbView(DataViewType.Edit);
        }

        /// <summary>
        /// Null until InitEditor runs; used to create and drop collections.
        /// </summary>
        private CollectionManager tableManager;
        /// <summary>
        /// The same object as provider, cast in InitEditor; the index actions need it.
        /// </summary>
        private MongoProvider mongoProvider;

        public CollectionManagerControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The starting view mode comes from the program-wide setting.
            listView.View = Program.ListView;
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, Framework.Services.IFrameworkServiceProvider ifsp, object hint)
        {
            // Base setup runs first, then the manager and typed provider are built from the
            // provider passed in.
            base.InitEditor(provider, parentForm, ifsp, hint);
            listView.SmallImageList = imageList;
            listView.LargeImageList = imageListLarge;
            tableManager = new CollectionManager(provider, ims);
            // Replaces ifsp with the service from Program rather than the argument.
            this.ifsp = Program.GetService<Framework.Services.IFrameworkServiceProvider>();
            // A direct cast, so InitEditor throws InvalidCastException for a provider that is not
            // a MongoProvider.
            mongoProvider = (MongoProvider)provider;
            Enabler();
        }

        public ListViewItem GetSelectedItem()
        {
            if (listView.SelectedItems.Count != 0)
            {
                // With a multi-selection, only the first selected item is returned.
                return listView.SelectedItems[0];
            }
            return null;
        }
        private CollectionData GetSelectedTable()
        {
            ListViewItem item = GetSelectedItem();
            if (item == null)
                return null;
            // The as cast yields null when Tag holds something other than CollectionData, so
            // callers treat that like no selection.
            return item.Tag as CollectionData;
        }

        public void ClearItems()
        {
            listView.Items.Clear();
        }
        /// <summary>
        /// adds all collections of the current database to the list view
        /// </summary>
        public void AddItems()
        {
            AddItems("");
            // The full, unfiltered rebuild also selects the first item; the filtered path does
            // not.
            SelectFirstItem(listView);
        }

        public void AddItems(string filter)
        {
            // BeginUpdate/EndUpdate suppress repainting while the list is cleared and refilled.
            listView.BeginUpdate();
            listView.Items.Clear();

            // An empty filter lists every collection.
            bool filtered = filter.Length > 0;
            // Each element of the collection list is cast to CollectionData.
            // Any other object type in that list would throw an invalid cast here.
            foreach (CollectionData table in provider.CurrentDatabase[DbObjectType.Collection])
            {
                if (filtered)
                {
                    // Case-insensitive substring match: filter "log" keeps "AuditLog" and skips
                    // "users".
                    if (table.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) == -1)
                        continue;
                    AddItem(table);
                }
                else
                {
                    AddItem(table);
                }
            }
            listView.EndUpdate();
            RefreshItemsLabel();
        }

        public void AddItem(CollectionData colData)
        {
            // Image index 0 is the only image. The key is set to the collection name, which
            // DeleteItem later passes to DropDbObject.
            ListViewItem item = new ListViewItem(colData.Name, 0);
            item.Name = colData.Name;
            item.Tag = colData;
            // The count and storage size subitems must stay in the same order as the chCount and
            // colSize headers. They come before the group: under Mono an item in a group of a
            // shown list throws when it gets sub-items before it is in the list.
            item.SubItems.Add(colData.Count);
            item.SubItems.Add(colData.StorageSize);
            // Only CollectionType.Collection goes to the second group; any other type goes to the
            // first.
            if (colData.CollectionType == CollectionType.Collection)
                item.Group = listView.Groups[1];
            else
                item.Group = listView.Groups[0];
            listView.Items.Add(item);
        }
         
        public void RefreshItemsLabel()
        {
            // With three items the label reads "3 Item(s)".
            lbItems.Text = listView.Items.Count + " Item(s)";
        }

       
        #region LIST VIEW

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            Enabler();
            if (listView.SelectedItems.Count > 0)
            {
                // Uses a direct cast, so Tag must hold a CollectionData at this point.
                propertyGrid.SelectedObject = ((CollectionData)listView.SelectedItems[0].Tag).Properties;
            }
            else
            {
                propertyGrid.SelectedObject = null;
            }
        }
        #endregion

        private void Enabler()
        {
            int count = listView.SelectedItems.Count;
        }

        private void DbView(DataViewType viewType)
        {
            if (this.iapp.CheckFreeVersion())
                return;
            CollectionData data = GetSelectedTable();
            if (data == null)
                return;
            // Shared by the tree, table, grid and edit entry points. The main service receives the
            // collection name, the view type and the data object.
            mainService.SelectData(data.Name, viewType, data);
        }

        private void DeleteItem()
        {
            // With no selection, no confirmation dialog is shown.
            if (listView.SelectedItems.Count == 0)
                return;
            DialogResult result = ims.ShowQuestionDialog("Do you really want to delete selected items?");
            if (result == DialogResult.Yes)
            {
                listView.BeginUpdate();
                foreach (ListViewItem item in listView.SelectedItems)
                {
                    CollectionData table = item.Tag as CollectionData;
                    // Collections before the system one in selection order may already be dropped;
                    // the list is still refreshed afterwards.
                    if (table.IsSystemCollection)
                    {
                        ims.ShowErrorDialog("Could not delete the system collection:" + table.Name);
                        break; // wont delete any more collection
                    }
                    // Only a successful drop removes the row and notifies the main service; a
                    // false result leaves the item listed.
                    if (tableManager.DropDbObject(item.Name))
                    {
                        listView.Items.Remove(item);
                        mainService.DropDbObject(table);
                    }
                }
                listView.EndUpdate();
                // Runs after the loop ends normally and also after an early break.
                RefreshTableList();
            }
        }
        private void NewCollectionItem()
        {
            try
            {
                // The using block disposes the setup form whether or not the user confirms.
                using (CollectionSetupForm setup = new CollectionSetupForm(tableManager, provider, ims))
                {
                    if (setup.ShowDialog(this) == DialogResult.OK)
                    {
                        string name = setup.CollectionName;
                        // Built only from the name the dialog returned.
                        CollectionData tableData = new CollectionData(name, provider);
                        tableData.Name = name;
                        AddItem(tableData);
                        // Needed because AddItem does not update the count label.
                        RefreshItemsLabel();
                        mainService.AddDbObject(tableData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, item creation or notification is reported here
                // rather than thrown to the caller.
                ims.ShowErrorDialog(ex);
                return;
            }
        }
    }
}
