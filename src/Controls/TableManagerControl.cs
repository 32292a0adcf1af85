/*
 * Lists the current database's tables with row count, size and catalog columns beside a property
 * grid, and sends toolbar and context-menu actions on the selection to the provider, a
 * TableManager and the inherited main service. InitEditor must run before use. It builds the
 * TableManager, enables actions from the provider's Support flags and subscribes to the database's
 * table collection, whose added and removed events keep the rows current. AddItems rebuilds the
 * whole list, optionally filtered by the filter box text, and selection changes drive Enabler and
 * the property grid. Most actions use the first selected table through GetSelectedTable. Delete
 * and SQL export act on every selected row, and EditTable refuses more than one. Dispose drops the
 * collection subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Cymevio.Database.Logic.Gui.Helpers;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Gui;
using Cymevio.Database.Core.Database.Table;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Logic.Sql;
using Cymevio.Database.Logic.Win.Table;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Logic.Win.Relation;
using Cymevio.Database.Logic.Gui.Snippet;
using Cymevio.Database.Logic.Win.Index;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Framework.Data;
using Cymevio.Database.Logic.Win.Trigger;

namespace Cymevio.Database.Main.Controls
{
    public class TableManagerControl : BaseWorkControl
    {
        #region Declarations

        /// <summary>
        /// Created in InitEditor from the provider and ims; drop, delete-data, copy and template
        /// actions go through it, so those handlers need InitEditor to have run.
        /// </summary>
        private TableManager tableManager;
        /// <summary>
        /// The table collection whose events this control handles; kept so ReleaseTables can detach
        /// from the same instance it attached to.
        /// </summary>
        private Cymevio.Database.Provider.Data.DbObjectCollection<DbObject> tables;
        /// <summary>
        /// True only while InitEditor runs; read by panelRight_SizeChanged.
        /// </summary>
        bool initEditorShield;
        /// <summary>
        /// The row opened by EditTable, kept in a field so tsf_OnAlterTable can rename it while the
        /// edit dialog is still open.
        /// </summary>
        private ListViewItem editItem;
        private IContainer components;
        private ColumnHeader chName;
        public ImageList imageList;
        public DevComponents.DotNetBar.Controls.ListViewEx listView;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem deleteDataToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem showReportToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripMenuItem exportAsCsvHtmlXmlToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem exportAsSQLToolStripMenuItem;
        private ImageList imageListLarge;
        private DevComponents.DotNetBar.AdvPropertyGrid propertyGrid;
        private ToolStripMenuItem copyTableToolStripMenuItem;
        private ToolStripMenuItem createSQLToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem viewDataToolStripMenuItem;
        private ToolStripMenuItem advantageDbViewToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem sELECTToolStripMenuItem;
        private ToolStripMenuItem iNSERTToolStripMenuItem;
        private ToolStripMenuItem uPDATEToolStripMenuItem;
        private ToolStripMenuItem dELETEToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem tableDefinitionToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private DevComponents.DotNetBar.Bar bar1;
        private DevComponents.DotNetBar.ButtonItem btnNewTable;
        private DevComponents.DotNetBar.ButtonItem buttonItem2;
        private DevComponents.DotNetBar.ButtonItem btnItemFromTemplate;
        private DevComponents.DotNetBar.ButtonItem btnEdit;
        private DevComponents.DotNetBar.ButtonItem btnDelete;
        private DevComponents.DotNetBar.ButtonItem btnDataView;
        private DevComponents.DotNetBar.ButtonItem btnIndexes;
        private DevComponents.DotNetBar.ButtonItem btnTriggers;
        private DevComponents.DotNetBar.LabelItem lbItems;
        private DevComponents.DotNetBar.ButtonItem buttonItem7;
        private DevComponents.DotNetBar.ButtonItem buttonItem8;
        private DevComponents.DotNetBar.ButtonItem Large;
        private ColumnHeader colCount;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private Panel panelRight;
        private ToolStripMenuItem updateTableInfoToolStripMenuItem;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.DotNetBar.ButtonItem btnRefresh;
        private DevComponents.DotNetBar.ButtonItem btnColumnManager;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tableEditorToolStripMenuItem;
        private ToolStripMenuItem columnManagerToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem indexManagerToolStripMenuItem;
        private ColumnHeader chSize;
        private ColumnHeader chCatalog;
        private DevComponents.DotNetBar.TextBoxItem tbFilter;
        private DevComponents.DotNetBar.ButtonItem btnEditWithEditor;
        private DevComponents.DotNetBar.ButtonItem btnSqlEditor;
        private DevComponents.DotNetBar.ButtonItem btnRelation;
        private ToolStripMenuItem editDataToolStripMenuItem;
        private DevComponents.DotNetBar.ButtonItem btnEditData;
        private ToolStripSeparator toolStripSeparator8;
        private DevComponents.DotNetBar.ButtonItem btnExport;
        private DevComponents.DotNetBar.Controls.DataGridViewX propertyDataGrid;
        private ToolStripSeparator toolStripSeparator10;
        /// <summary>
        /// Initial comparer installed in InitEditor; the first column header click replaces it with
        /// a new TableManagerComparer.
        /// </summary>
        private ListViewSorter Sorter = new ListViewSorter();
 

        #endregion


        #region [ Constructor ]

        public TableManagerControl()
        {
            InitializeComponent();
            // Overrides the Details view set in InitializeComponent with the view stored in
            // Program.ListView.
            listView.View = Program.ListView;           
        }

        #endregion


        #region [ Methods ]

        /// <summary>
        /// The hint argument is only passed on to the base class. The buttons are first enabled
        /// from the provider's Support flags, then Enabler adjusts the toolbar for the current
        /// selection.
        /// </summary>
        public override void InitEditor(DatabaseProvider provider, Form parentForm, Cymevio.Framework.Services.IFrameworkServiceProvider ifsp, object hint)
        {
            initEditorShield = true;

            base.InitEditor(provider, parentForm, ifsp, hint);
            listView.SmallImageList = imageList;
            listView.LargeImageList = imageListLarge;
            listView.ListViewItemSorter = Sorter;

            // Copy table is both hidden and disabled when the provider cannot copy tables, while
            // the other unsupported actions stay visible but disabled.
            copyTableToolStripMenuItem.Visible = provider.SupportsCopyTable;

            tableManager = new TableManager(provider, ims);

            btnNewTable.Enabled = provider.SupportNewTable;
            btnRelation.Enabled = provider.SupportRelations;
            btnDelete.Enabled = provider.SupportDropTable;
            btnEdit.Enabled = provider.SupportEditTable;
            tableEditorToolStripMenuItem.Enabled = provider.SupportEditTable;
            btnIndexes.Enabled = provider.SupportIndexes;
            indexManagerToolStripMenuItem.Enabled = provider.SupportIndexes;
            btnTriggers.Enabled = provider.SupportTriggers;
            deleteDataToolStripMenuItem.Enabled = provider.SupportDropTable;
            copyTableToolStripMenuItem.Enabled = provider.SupportsCopyTable;
            deleteToolStripMenuItem.Enabled = provider.SupportDropTable;


            base.SortItems(listView);
          
            // When the provider supports table editing and nothing is selected yet, Enabler
            // disables the table-specific toolbar buttons that were just enabled above; otherwise
            // the Support flags set above remain in force.
            Enabler();

            // From here on, added or removed tables in the current database update this list
            // without a full reload. The handlers stay attached until the control is disposed or
            // set up again.
            initEditorShield = false;

            // subscribe to changed events so we know when we have to update
            ReleaseTables();
            // ReleaseTables above detaches any earlier subscription first, so calling InitEditor
            // twice does not attach the handlers twice. The collection is then read fresh from the
            // current database.
            tables = provider.CurrentDatabase[DbObjectType.Table];
            tables.OnItemAdded += new Cymevio.Database.Provider.Data.ChangedEventHandler<DbObject>(TableManagerControl_OnItemAdded);
            tables.OnItemRemoved += new Cymevio.Database.Provider.Data.ChangedEventHandler<DbObject>(TableManagerControl_OnItemRemoved);
        }

        // Leaves the table list's events, so a closed control is neither told of changes nor kept alive.
        private void ReleaseTables()
        {
            if (tables != null)
            {
                // A new delegate for the same method and target compares equal to the one added in
                // InitEditor, so this removes that handler.
                tables.OnItemAdded -= new Cymevio.Database.Provider.Data.ChangedEventHandler<DbObject>(TableManagerControl_OnItemAdded);
                tables.OnItemRemoved -= new Cymevio.Database.Provider.Data.ChangedEventHandler<DbObject>(TableManagerControl_OnItemRemoved);
                tables = null;
            }
        }

        /// <summary>
        /// This runs when the database's table collection raises OnItemRemoved. The table is gone
        /// already, so only its row is removed, selected or not.
        /// </summary>
        void TableManagerControl_OnItemRemoved(object sender, Cymevio.Database.Provider.Data.BaseCollectionEventArgs<DbObject> e)
        {
            // Rows are matched by reference on Tag, so a row is found only while its Tag is the
            // same object the collection raised. The break stops after the first match, which also
            // keeps the loop from going on through a collection it has just changed.
            foreach (ListViewItem item in listView.Items)
            {
                if (item.Tag == e.Item)
                {
                    listView.Items.Remove(item);
                    break;
                }
            }
        }

        void TableManagerControl_OnItemAdded(object sender, Cymevio.Database.Provider.Data.BaseCollectionEventArgs<DbObject> e)
        {
            // The cast expects the collection to raise only DbTable items; any other DbObject
            // would throw InvalidCastException here.
            AddItem((DbTable)e.Item);
        }

        public override void SetFocus()
        {
            listView.Focus();
        }

        /// <summary>
        /// Returns null on an empty selection. With several rows selected, only the first entry of
        /// SelectedItems is returned.
        /// </summary>
        public ListViewItem GetSelectedItem()
        {
            if (listView.SelectedItems.Count == 0)
                return null;
            return listView.SelectedItems[0];    
        }

        private DbTable GetSelectedTable()
        {
            ListViewItem lvi = GetSelectedItem();
            if (lvi == null)
                return null;

            // Returns null when the Tag is not a DbTable. Callers treat that the same as having no
            // selection.
            return lvi.Tag as DbTable;
        }

        public void AddItem(ListViewItem item)
        {
            listView.Items.Add(item);
        }

        /// <summary>
        /// Adds all items to list.
        /// </summary>
        public void AddItems()
        {
            // An empty filter adds every table. SelectFirstItem then runs on the complete list.
            AddItems("");
            SelectFirstItem(listView);
        }

        /// <summary>
        /// Clears and refills the list from provider.CurrentDatabase on every call, inside
        /// BeginUpdate and EndUpdate so the view redraws once. The finally block also refreshes the
        /// count label when the loop throws.
        /// </summary>
        public void AddItems(string filter)
        {
            try
            {
                listView.BeginUpdate();
                listView.Items.Clear();

                var enableFilter = filter.Length>0;

                foreach (Cymevio.Database.Provider.Data.DbTable td in provider.CurrentDatabase[DbObjectType.Table])
                {
                    if (enableFilter)
                    {
                        // Case-insensitive substring match on the name, for example filter "ord"
                        // keeps "Orders" and "order_items" but drops "Customers".
                        if (td.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            AddItem(td);
                        }
                    }
                    else
                    {
                        AddItem(td);
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
                RefreshItemsLabel();
            }
        }

        /// <summary>
        /// The subitems must stay in the order row count, size, catalog to match the column
        /// headers. The comparer and updateTableInfo index into them by position.
        /// </summary>
        public void AddItem(DbTable tableData)
        {
            // Image index 0 is the only image in each of the two image lists. The item Name is the
            // table name, which propertiesToolStripMenuItem_Click passes on as the display name.
            ListViewItem item = new ListViewItem(tableData.Name, 0);
            item.Name = tableData.Name;
            item.Tag = tableData;
            item.SubItems.Add(tableData.Count.ToString());
            item.SubItems.Add(tableData.DataSize);
            item.SubItems.Add(tableData.Catalog);

            listView.Items.Add(item);
        }

        public void RefreshItemsLabel()
        {
            // Counts the rows actually shown, so after filtering it reports the filtered number,
            // for example "3 Item(s)".
            lbItems.Text = listView.Items.Count + " Item(s)";
        }

        /// <summary>
        /// The grid shows only the first selected table. It shows the table's Properties object
        /// when there is one, otherwise the DbObject itself. BringToFront puts the grid above
        /// propertyDataGrid, which shares panelRight.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            Enabler();
            if (listView.SelectedItems.Count > 0)
            {
                DbObject tableData = (DbObject)listView.SelectedItems[0].Tag;

                if (tableData.Properties != null)
                {
                    propertyGrid.BringToFront();
                    propertyGrid.SelectedObject = tableData.Properties;
                }
                else
                {
                    propertyGrid.BringToFront();
                    propertyGrid.SelectedObject = tableData;
                }
            }
            else
            {
                propertyGrid.SelectedObject = null;
            }
        }

        /// <summary>
        /// Only the toolbar buttons are touched here. The context menu items keep the states
        /// InitEditor gave them.
        /// </summary>
        private void Enabler()
        {
            // When the provider cannot edit tables, the buttons keep the states InitEditor set
            // from the Support flags, whatever the selection.
            if (!provider.SupportEditTable)
                return;

            // With no selection, every action that needs a table is disabled. Any selection,
            // including several items, enables them all, but for those the provider does not
            // support. Handlers that need exactly one table still check for it themselves.
            if (listView.SelectedItems.Count == 0)
            {
                btnDelete.Enabled = false;
                btnEdit.Enabled = false;
                btnDataView.Enabled = false;
                btnColumnManager.Enabled = false;
                btnIndexes.Enabled = false;
                btnTriggers.Enabled = false;
                btnExport.Enabled = false;
                return;
            }

            
            btnDelete.Enabled = provider.SupportDropTable;
            btnEdit.Enabled = true;
            btnDataView.Enabled = true;
            btnColumnManager.Enabled = true;
            btnIndexes.Enabled = provider.SupportIndexes;
            btnTriggers.Enabled = provider.SupportTriggers;
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Shared by double-click, Enter, the view button and both view menu items. UseExisting and
        /// NewWindow are passed on unchanged to mainService.SelectData with the first selected
        /// table.
        /// </summary>
        private void DbView(DataViewType viewType)
        {
            // When CheckFreeVersion returns true, the action is skipped. The same guard opens most
            // of the other actions below.
            if (iapp.CheckFreeVersion())
                return;

            DbTable td = GetSelectedTable();
            if (td == null)
                return;

            mainService.SelectData(td.Name, viewType, td);
        }

        /// <summary>
        /// Remove selected item from list and db.
        /// </summary>
        private void RemoveItem()
        {
            if (listView.SelectedItems.Count == 0)
                return;

            if (ims.ShowQuestionDialog("Do you really want to delete selected tables?") == DialogResult.Yes)
            {
                listView.BeginUpdate();
                foreach (ListViewItem item in listView.SelectedItems)
                {
                    RemoveItem(item.Tag as DbTable);
                }
                listView.EndUpdate();

                RefreshTableList();
            }
        }

        /// <summary>
        /// The row is removed and mainService is notified only when DropDbObject reports success,
        /// so a table that fails to drop keeps its row. The row is looked up among the selected
        /// items only.
        /// </summary>
        private void RemoveItem(DbObject dbObject)
        {
            var tableData = dbObject as DbTable;

            if (tableManager.DropDbObject(tableData))
            {
                // notify
                mainService.DropDbObject(tableData);

                foreach (ListViewItem item in listView.SelectedItems)
                {
                    if (item.Tag == tableData)
                    {
                        listView.Items.Remove(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Create new table
        /// </summary>
        private void NewTableItem()
        {
            if (iapp.CheckFreeVersion())
                return;

            using (TableSetupForm frm = new TableSetupForm(Resources.TableNew, ims, Program.Connection.Provider))
            {
                frm.OnAddTable += tableSetup_OnAddTable;
                frm.ShowDialog(this);
            }
        }

        #endregion


        #region [ Events ]

        protected virtual void btnLargeIcon_Click(object sender, EventArgs e)
        {
            listView.View = System.Windows.Forms.View.LargeIcon;
        }

        protected virtual void btnSmallIcon_Click(object sender, EventArgs e)
        {
            listView.View = System.Windows.Forms.View.SmallIcon;
        }

        private void btnDetails_Click(object sender, EventArgs e)
        {
            listView.View = System.Windows.Forms.View.Details;
        }

        /// <summary>
        /// Reads the column layout as a DataTable from the connection's provider and shows it in a
        /// modal ColumnInfoForm titled with the table name.
        /// </summary>
        private void btnColumns_Click(object sender, EventArgs e)
        {
            DbTable td = GetSelectedTable();
            if (td == null)
                return;
          
            DataTable dt=Program.Connection.Provider.GetTableColumnInfo(td.Name);
            using (ColumnInfoForm frm = new ColumnInfoForm(td.Name))
            {
                frm.PopulateData(dt);
                
                frm.ShowDialog(this);
            }
        }

        private void btnIndexes_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            DbTable td = GetSelectedTable();
            if (td == null)
                return;

            // The wait cursor covers only the opening of the Index Manager workbench control,
            // which receives the table name.
            Cursor.Current = Cursors.WaitCursor;

            mainService.AddWorkbenchControl<IndexManagerControl>(null, Resources.indexes16, "IndexManager", "Index Manager", false, td.Name);
            Cursor.Current = Cursors.Default;
        }      

        protected void btnNew_Click(object sender, EventArgs e)
        {
            NewTableItem();
        }

        void tableSetup_OnAddTable(DbTable tableData)
        {
            mainService.AddDbObject(tableData);
        }

        /// <summary>
        /// Raised by the edit dialog while it is open. It renames the edited row's Name and Text
        /// when the table was renamed, so later lookups by item Name find it.
        /// </summary>
        private void tsf_OnAlterTable(string tableName)
        {
            if (editItem.Text != tableName)
            {
                // exisint item name differ from new name? set item name
                editItem.Name = tableName;

                // update item text
                editItem.Text = tableName;
            }
        }

        protected void listView_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            DbView(DataViewType.UseExisting);
        }

        protected void btnEdit_Click(Object sender, EventArgs e)
        {
            EditTable();
        }

        /// <summary>
        /// Editing needs exactly one selected row; more than one shows a warning instead. Any
        /// exception from loading or from the dialog is shown through ims rather than propagated.
        /// </summary>
        public void EditTable()
        {
            // cancel if non selected
            if (listView.SelectedItems.Count == 0)
                return;

            if (listView.SelectedItems.Count > 1)
            {
                ims.ShowWarningDialog("You have selected more than one table. Please select only one table to edit.");
                return;
            }

            try
            {
                editItem = listView.SelectedItems[0];

                using (TableSetupForm frm = new TableSetupForm(Resources.TableEdit, ims, Program.Connection.Provider))
                {
                    var td = editItem.Tag as Cymevio.Database.Provider.Data.DbTable;

                    // force lazy loading
                    provider.LoadDbTable(td, false);

                    // set edit mode
                    frm.EditTable(td);
                    frm.OnAlterTable += tsf_OnAlterTable;

                    frm.ShowDialog(this);

                    // update item props
                    editItem.Tag = frm.currentDbTable;
                    // These run once the dialog closes, whatever the dialog result, so Tag and
                    // Text always take the dialog's currentDbTable.
                    editItem.Text = frm.currentDbTable.Name;
                }
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }

        protected void btnDelete_Click(Object sender, EventArgs e)
        {
            RemoveItem();
        }

        protected void btnView_Click(Object sender, EventArgs e)
        {
            DbView(DataViewType.UseExisting);
        }

        private void advantageDataViewMenuItem_Click(object sender, EventArgs e)
        {
            DbView(DataViewType.NewWindow);
        }

        protected void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ListViewItem item = GetSelectedItem();

            if (item == null)
                return;

            mainService.ShowProperties("Table", item.Tag, item.Name);
        }

        protected void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewTableItem();
        }

        protected void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveItem();
        }

        private void editTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditTable();
        }

        /// <summary>
        /// Deletes the rows of the first selected table after confirmation. It then reuses the
        /// update-info handler, which acts on the same first selected row, to refresh the count and
        /// size columns.
        /// </summary>
        private void deleteDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            DialogResult r = ims.ShowQuestionDialog(Resources.DeleteData);
            if (r == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                tableManager.DeleteData(table);
                updateTableInfoToolStripMenuItem_Click(sender, e);

                Cursor.Current = Cursors.Default;
            }
        }

        private void showReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            // A table without Properties has nothing to report. Otherwise the DataTable behind
            // Properties.Data is shown under the title "Tables".
            if (table.Properties == null)
                return;

            mainService.ShowReport(table.Properties.Data.Table, "Tables");
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each assignment can raise SelectedIndexChanged, so Enabler and the property grid may
            // update once per row.
            foreach (ListViewItem item in listView.Items)
            {
                item.Selected = true;
            }
        }

        private void exportAsCsvHtmlXmlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            // Exports only the first selected table; the toolbar export button is wired to this
            // handler too.
            DataExportDialog.Show(Program.Connection.Provider, null, table, ims);
        }

        private void exportAsSQLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            if (listView.SelectedItems.Count == 0)
                return;

            // Unlike the CSV export, every selected row is collected. A Tag that is not a DbObject
            // becomes a null entry.
            List<DbObject> tables = new List<DbObject>(listView.SelectedItems.Count);
            foreach (ListViewItem item in listView.SelectedItems)
            {
                tables.Add(item.Tag as Cymevio.Database.Provider.Data.DbObject);
            }

            using (SQLExportDialog dlg = new SQLExportDialog(ims, provider, tables, Program.appSettings.SqlExportSettings))
            {
                dlg.ShowDialog(this);
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshTableList();
        }

        /// <summary>
        /// Does not rebuild this list directly. It asks mainService to repopulate the Tables
        /// category, forcing the reload through the last argument.
        /// </summary>
        private void RefreshTableList()
        {
            mainService.PopulateDbObjects(
                new DbObjectCategory("Tables", DbObjectType.Table,
                Resources.table16), null, true);
        }

        private void listView_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                // Enter arrives as the carriage-return character, which is Keys.Enter's value. It
                // opens the data view just as a double-click does.
                case (char)Keys.Enter:
                    DbView(DataViewType.UseExisting);
                    break;
            }
        }

        private void btnTriggers_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            DbTable td = GetSelectedTable();
            if (td == null)
                return;

            Cursor.Current = Cursors.WaitCursor;

            // Opens the Triggers workbench control for the table name, with the wait cursor set
            // only around that call.
            mainService.AddWorkbenchControl<TriggerManagerControl>(null, Resources.Table_Trigger, "Triggers", "Triggers", false, td.Name);
            Cursor.Current = Cursors.Default;
        }

        private void copyTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            // Loads the table's details before the copy dialog reads them.
            provider.LoadDbTable(table, false);
            using (TableCopyDialog frm = new TableCopyDialog(table, tableManager, ims))
            {
                frm.ShowDialog(this);
            }
        }

        private void createSQLToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// show table constraints
        /// </summary>

        private void tableConstraintsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;


            var dt = provider.GetTableConstraints(table);

            using (var frm = new TableConstraintsForm())
            {
                frm.SetData(dt);
                frm.ShowDialog(this);
            }
        }

        private void selectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetSqlCode(SqlStatement.Select);
        }

        private void iNSERTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetSqlCode(SqlStatement.Insert);
        }

        private void uPDATEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GetSqlCode(SqlStatement.Update);
        }

        private void dELETEToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            GetSqlCode(SqlStatement.Delete);
        }

        /// <summary>
        /// Gets the sql code for table.
        /// </summary>
        private void GetSqlCode(SqlStatement stmt)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            try
            {
                string s = SqlCreatorFactory.GetTableSql(provider, stmt, table);
                CopyToClipboard(s);
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }

        private void tableDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            try
            {
                // Copies the provider's definition text for the table to the clipboard instead of
                // building a statement.
                string s = provider.GetTableDefinition(table);
                CopyToClipboard(s);
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
        }

        private void btnItemFromTemplate_Click(object sender, EventArgs e)
        {            
            // Returns the chosen snippet's text; the snippet folder is the SQL "Table" folder,
            // filtered to *.sql files.
            string tbl =  TemplateManager.ShowSnippetManager(this.ifsp, provider, ims, tableManager, this, 
                ApplicationManager.GetSnippetPath(Framework.Query.QueryType.SQL, "Table"), "*.sql", DbObjectType.Table);

            // An empty result means no snippet was chosen; any other text opens in a new SQL query
            // control.
            if (tbl != string.Empty)
            {
               mainService.AddQueryControl<SqlQueryControl>(null, "SQL", "Table", tbl);
            }
        }

        /// <summary>
        /// Re-reads the first selected table's statistics through the provider and rewrites its row
        /// in place. Sub-items 1 and 2 are the row count and size in the order AddItem adds them,
        /// and the catalog at index 3 is left as it was. The property grid then shows the table
        /// object itself, not its Properties.
        /// </summary>
        private void updateTableInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count == 0)
                return;

            var item = listView.SelectedItems[0];
            var selectedTable=item.Tag as DbTable;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                provider.UpdateTableInfo(selectedTable);
                item.Tag = selectedTable;
                propertyGrid.SelectedObject = selectedTable;

                listView.BeginUpdate();
                item.SubItems[1].Text = selectedTable.Count;
                item.SubItems[2].Text = selectedTable.DataSize;
           
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
            }
            finally
            {
                listView.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
           
        }

        private void panelRight_SizeChanged(object sender, EventArgs e)
        {
            if (initEditorShield)
                return;
        }

        /// <summary>
        /// Reads the first selected row directly instead of through GetSelectedTable, then opens
        /// the Column Manager for that table's name.
        /// </summary>
        private void btnColumnManager_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            if (listView.SelectedItems.Count == 0)
                return;

            var selectedTable = listView.SelectedItems[0].Tag as DbTable;


            Cursor.Current = Cursors.WaitCursor;


            mainService.AddWorkbenchControl<ColumnManagerControl>(null, Resources.columns_16, "ColumnManager", "Column Manager",
                false, selectedTable.Name);

            Cursor.Current = Cursors.Default;
        }

        private void tbFilter_TextChanged(object sender, EventArgs e)
        {
            // Every text change rebuilds the whole list from the database collection with the new
            // filter.
            AddItems(tbFilter.Text);
        }

        private void btnSqlEditor_Click(object sender, EventArgs e)
        {
            DbTable table = GetSelectedTable();
            if (table == null)
                return;

            // Loads the table's details first. When Definition is empty, the table's ToString text
            // is opened in the SQL editor instead.
            provider.LoadDbTable(table, false);

            string definition = table.Definition == string.Empty ? table.ToString() : table.Definition;
            mainService.AddQueryControl<SqlQueryControl>(null, "SQL", "Table", definition);
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // isAlphabetic is passed as the comparer's alphabetic flag: column 0 is compared as
            // text and columns 1 and 2 by number. Columns 1 and 2 share the isRowsAscending flag,
            // so clicking one reverses the direction the next click on the other uses.
            bool isAscending = true;
            bool isAlphabetic = true;

            switch (e.Column)
            {
                case 0:
                    TableManagerComparer.isNameAscending = !TableManagerComparer.isNameAscending;
                    isAscending = TableManagerComparer.isNameAscending;
                    break;
                case 1:
                    TableManagerComparer.isRowsAscending = !TableManagerComparer.isRowsAscending;
                    isAscending = TableManagerComparer.isRowsAscending;
                    isAlphabetic = false;
                    break;
                case 2:
                    isAlphabetic = false;
                    TableManagerComparer.isRowsAscending = !TableManagerComparer.isRowsAscending;
                    isAscending = TableManagerComparer.isRowsAscending;
                    break;
                   
                default:
                    isAscending = !isAscending;
                    break;
            }

            // We always want the ListViewItemSorter to be 
            // a new instance of the comparer, as if we 
            // reuse the Comparer, we cannot guarantee 
            // that the ItemComparer will be triggered to compare 
            // the items. It's a new reference on the comparer in all cases.
            // i.e. it's equal to new ListViewItemComparer(...);
            ((ListView) sender).ListViewItemSorter = new TableManagerComparer(e.Column, isAscending, isAlphabetic);


            ((ListView) sender).Sort();
        }

        /// <summary>
        /// Unlike the other manager controls, the Relation Manager receives the DbTable object
        /// rather than its name.
        /// </summary>
        private void btnRelation_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            DbTable dbTable = GetSelectedTable();
      

            Cursor.Current = Cursors.WaitCursor;

            mainService.AddWorkbenchControl<RelationManagerControl>(null, Resources.table_relationship, "RelationManager", "Relation Manager", false, dbTable) ;
            Cursor.Current = Cursors.Default;
        }

        private void editDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (iapp.CheckFreeVersion())
                return;

            var td = GetSelectedTable();
            if (td == null)
                return;

            // For a table named Orders, the tab title becomes "Editing (Orders)...".
            var title = "Editing (" + td.Name + ")...";

            Cursor.Current = Cursors.WaitCursor;

            mainService.AddWorkbenchControl<AdvancedDataEditor>(null, Resources.edit_table_structure16, "DataEditor", title, false, td.Name);
            Cursor.Current = Cursors.Default;
        }

        private void btnNewTable_Click(object sender, EventArgs e)
        {

        }

        #endregion

        #region [ Designer ]

        /// <summary>
        /// Detaches from the table collection before the designer components are disposed, so a
        /// disposed control is no longer called by that collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseTables();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column headers are added in the order name, count, size, catalog, matching the
        /// sub-items AddItem creates. Several menu items and buttons share handlers. The table
        /// editor menu item and the editor sub-button use btnEdit_Click. The view menu item and
        /// data view button use btnView_Click. The export button uses the CSV export handler, and
        /// the edit data button uses the edit data menu handler. The new-table and edit toolbar
        /// buttons have no Click handlers of their own and act only through their sub-items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableManagerControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.listView = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.colCount = new System.Windows.Forms.ColumnHeader();
            this.chSize = new System.Windows.Forms.ColumnHeader();
            this.chCatalog = new System.Windows.Forms.ColumnHeader();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advantageDbViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.createSQLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sELECTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iNSERTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uPDATEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dELETEToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.tableDefinitionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.editDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tableEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.columnManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.indexManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportAsCsvHtmlXmlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportAsSQLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.showReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.updateTableInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.propertyGrid = new DevComponents.DotNetBar.AdvPropertyGrid();
            this.bar1 = new DevComponents.DotNetBar.Bar();
            this.btnNewTable = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
            this.btnItemFromTemplate = new DevComponents.DotNetBar.ButtonItem();
            this.btnEdit = new DevComponents.DotNetBar.ButtonItem();
            this.btnEditWithEditor = new DevComponents.DotNetBar.ButtonItem();
            this.btnSqlEditor = new DevComponents.DotNetBar.ButtonItem();
            this.btnDelete = new DevComponents.DotNetBar.ButtonItem();
            this.btnRefresh = new DevComponents.DotNetBar.ButtonItem();
            this.btnColumnManager = new DevComponents.DotNetBar.ButtonItem();
            this.btnRelation = new DevComponents.DotNetBar.ButtonItem();
            this.btnIndexes = new DevComponents.DotNetBar.ButtonItem();
            this.btnTriggers = new DevComponents.DotNetBar.ButtonItem();
            this.btnDataView = new DevComponents.DotNetBar.ButtonItem();
            this.btnEditData = new DevComponents.DotNetBar.ButtonItem();
            this.btnExport = new DevComponents.DotNetBar.ButtonItem();
            this.lbItems = new DevComponents.DotNetBar.LabelItem();
            this.tbFilter = new DevComponents.DotNetBar.TextBoxItem();
            this.buttonItem7 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem8 = new DevComponents.DotNetBar.ButtonItem();
            this.Large = new DevComponents.DotNetBar.ButtonItem();
            this.panelRight = new System.Windows.Forms.Panel();
            this.propertyDataGrid = new DevComponents.DotNetBar.Controls.DataGridViewX();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).BeginInit();
            this.panelRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // listView
            // 
            // 
            // 
            // 
            this.listView.Border.Class = "ListViewBorder";
            this.listView.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.colCount,
            this.chSize,
            this.chCatalog});
            this.listView.ContextMenuStrip = this.contextMenu;
            this.listView.DisabledBackColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.listView, "listView");
            this.listView.FullRowSelect = true;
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
            // colCount
            // 
            resources.ApplyResources(this.colCount, "colCount");
            // 
            // chSize
            // 
            resources.ApplyResources(this.chSize, "chSize");
            // 
            // chCatalog
            // 
            resources.ApplyResources(this.chCatalog, "chCatalog");
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewDataToolStripMenuItem,
            this.advantageDbViewToolStripMenuItem,
            this.toolStripSeparator11,
            this.createSQLToolStripMenuItem,
            this.copyTableToolStripMenuItem,
            this.toolStripSeparator9,
            this.editDataToolStripMenuItem,
            this.toolStripSeparator8,
            this.tableEditorToolStripMenuItem,
            this.toolStripSeparator10,
            this.columnManagerToolStripMenuItem,
            this.indexManagerToolStripMenuItem,
            this.toolStripSeparator5,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator6,
            this.exportToolStripMenuItem,
            this.toolStripSeparator4,
            this.deleteDataToolStripMenuItem,
            this.toolStripSeparator3,
            this.showReportToolStripMenuItem,
            this.toolStripSeparator1,
            this.updateTableInfoToolStripMenuItem,
            this.toolStripSeparator7,
            this.selectAllToolStripMenuItem,
            this.toolStripSeparator2,
            this.refreshToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            // 
            // viewDataToolStripMenuItem
            // 
            this.viewDataToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.DataView_16;
            this.viewDataToolStripMenuItem.Name = "viewDataToolStripMenuItem";
            resources.ApplyResources(this.viewDataToolStripMenuItem, "viewDataToolStripMenuItem");
            this.viewDataToolStripMenuItem.Click += new System.EventHandler(this.btnView_Click);
            // 
            // advantageDbViewToolStripMenuItem
            // 
            this.advantageDbViewToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.DataView_16;
            this.advantageDbViewToolStripMenuItem.Name = "advantageDbViewToolStripMenuItem";
            resources.ApplyResources(this.advantageDbViewToolStripMenuItem, "advantageDbViewToolStripMenuItem");
            this.advantageDbViewToolStripMenuItem.Click += new System.EventHandler(this.advantageDataViewMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // createSQLToolStripMenuItem
            // 
            this.createSQLToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sELECTToolStripMenuItem,
            this.iNSERTToolStripMenuItem,
            this.uPDATEToolStripMenuItem,
            this.dELETEToolStripMenuItem1,
            this.toolStripSeparator12,
            this.tableDefinitionToolStripMenuItem});
            this.createSQLToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.sql_script_new16;
            this.createSQLToolStripMenuItem.Name = "createSQLToolStripMenuItem";
            resources.ApplyResources(this.createSQLToolStripMenuItem, "createSQLToolStripMenuItem");
            this.createSQLToolStripMenuItem.Click += new System.EventHandler(this.createSQLToolStripMenuItem_Click);
            // 
            // sELECTToolStripMenuItem
            // 
            this.sELECTToolStripMenuItem.Name = "sELECTToolStripMenuItem";
            resources.ApplyResources(this.sELECTToolStripMenuItem, "sELECTToolStripMenuItem");
            this.sELECTToolStripMenuItem.Click += new System.EventHandler(this.selectToolStripMenuItem_Click);
            // 
            // iNSERTToolStripMenuItem
            // 
            this.iNSERTToolStripMenuItem.Name = "iNSERTToolStripMenuItem";
            resources.ApplyResources(this.iNSERTToolStripMenuItem, "iNSERTToolStripMenuItem");
            this.iNSERTToolStripMenuItem.Click += new System.EventHandler(this.iNSERTToolStripMenuItem_Click);
            // 
            // uPDATEToolStripMenuItem
            // 
            this.uPDATEToolStripMenuItem.Name = "uPDATEToolStripMenuItem";
            resources.ApplyResources(this.uPDATEToolStripMenuItem, "uPDATEToolStripMenuItem");
            this.uPDATEToolStripMenuItem.Click += new System.EventHandler(this.uPDATEToolStripMenuItem_Click);
            // 
            // dELETEToolStripMenuItem1
            // 
            this.dELETEToolStripMenuItem1.Name = "dELETEToolStripMenuItem1";
            resources.ApplyResources(this.dELETEToolStripMenuItem1, "dELETEToolStripMenuItem1");
            this.dELETEToolStripMenuItem1.Click += new System.EventHandler(this.dELETEToolStripMenuItem1_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // tableDefinitionToolStripMenuItem
            // 
            this.tableDefinitionToolStripMenuItem.Name = "tableDefinitionToolStripMenuItem";
            resources.ApplyResources(this.tableDefinitionToolStripMenuItem, "tableDefinitionToolStripMenuItem");
            this.tableDefinitionToolStripMenuItem.Click += new System.EventHandler(this.tableDefinitionToolStripMenuItem_Click);
            // 
            // copyTableToolStripMenuItem
            // 
            this.copyTableToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.CopyHS;
            this.copyTableToolStripMenuItem.Name = "copyTableToolStripMenuItem";
            resources.ApplyResources(this.copyTableToolStripMenuItem, "copyTableToolStripMenuItem");
            this.copyTableToolStripMenuItem.Click += new System.EventHandler(this.copyTableToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // editDataToolStripMenuItem
            // 
            this.editDataToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.edit_table_structure16;
            this.editDataToolStripMenuItem.Name = "editDataToolStripMenuItem";
            resources.ApplyResources(this.editDataToolStripMenuItem, "editDataToolStripMenuItem");
            this.editDataToolStripMenuItem.Click += new System.EventHandler(this.editDataToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // tableEditorToolStripMenuItem
            // 
            this.tableEditorToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.edit16;
            this.tableEditorToolStripMenuItem.Name = "tableEditorToolStripMenuItem";
            resources.ApplyResources(this.tableEditorToolStripMenuItem, "tableEditorToolStripMenuItem");
            this.tableEditorToolStripMenuItem.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // columnManagerToolStripMenuItem
            // 
            this.columnManagerToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.columns_16;
            this.columnManagerToolStripMenuItem.Name = "columnManagerToolStripMenuItem";
            resources.ApplyResources(this.columnManagerToolStripMenuItem, "columnManagerToolStripMenuItem");
            this.columnManagerToolStripMenuItem.Click += new System.EventHandler(this.btnColumnManager_Click);
            // 
            // indexManagerToolStripMenuItem
            // 
            this.indexManagerToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.indexes16;
            this.indexManagerToolStripMenuItem.Name = "indexManagerToolStripMenuItem";
            resources.ApplyResources(this.indexManagerToolStripMenuItem, "indexManagerToolStripMenuItem");
            this.indexManagerToolStripMenuItem.Click += new System.EventHandler(this.btnIndexes_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.delete_16;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportAsCsvHtmlXmlToolStripMenuItem,
            this.exportAsSQLToolStripMenuItem});
            this.exportToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.export_data24_h;
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
            // 
            // exportAsCsvHtmlXmlToolStripMenuItem
            // 
            this.exportAsCsvHtmlXmlToolStripMenuItem.Name = "exportAsCsvHtmlXmlToolStripMenuItem";
            resources.ApplyResources(this.exportAsCsvHtmlXmlToolStripMenuItem, "exportAsCsvHtmlXmlToolStripMenuItem");
            this.exportAsCsvHtmlXmlToolStripMenuItem.Click += new System.EventHandler(this.exportAsCsvHtmlXmlToolStripMenuItem_Click);
            // 
            // exportAsSQLToolStripMenuItem
            // 
            this.exportAsSQLToolStripMenuItem.Name = "exportAsSQLToolStripMenuItem";
            resources.ApplyResources(this.exportAsSQLToolStripMenuItem, "exportAsSQLToolStripMenuItem");
            this.exportAsSQLToolStripMenuItem.Click += new System.EventHandler(this.exportAsSQLToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // deleteDataToolStripMenuItem
            // 
            this.deleteDataToolStripMenuItem.Name = "deleteDataToolStripMenuItem";
            resources.ApplyResources(this.deleteDataToolStripMenuItem, "deleteDataToolStripMenuItem");
            this.deleteDataToolStripMenuItem.Click += new System.EventHandler(this.deleteDataToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // showReportToolStripMenuItem
            // 
            this.showReportToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.Reports_16x16;
            this.showReportToolStripMenuItem.Name = "showReportToolStripMenuItem";
            resources.ApplyResources(this.showReportToolStripMenuItem, "showReportToolStripMenuItem");
            this.showReportToolStripMenuItem.Click += new System.EventHandler(this.showReportToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // updateTableInfoToolStripMenuItem
            // 
            this.updateTableInfoToolStripMenuItem.Name = "updateTableInfoToolStripMenuItem";
            resources.ApplyResources(this.updateTableInfoToolStripMenuItem, "updateTableInfoToolStripMenuItem");
            this.updateTableInfoToolStripMenuItem.Click += new System.EventHandler(this.updateTableInfoToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.select16_h;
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
            this.refreshToolStripMenuItem.Image = global::Cymevio.Database.Main.Resources.refresh_16x16;
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            resources.ApplyResources(this.refreshToolStripMenuItem, "refreshToolStripMenuItem");
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "table_24.gif");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "table_16.gif");
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.GridLinesColor = System.Drawing.Color.DarkGray;
            this.propertyGrid.Name = "propertyGrid";
            // 
            // bar1
            // 
            resources.ApplyResources(this.bar1, "bar1");
            this.bar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNewTable,
            this.btnEdit,
            this.btnDelete,
            this.btnRefresh,
            this.btnColumnManager,
            this.btnRelation,
            this.btnIndexes,
            this.btnTriggers,
            this.btnDataView,
            this.btnEditData,
            this.btnExport,
            this.lbItems,
            this.tbFilter,
            this.buttonItem7,
            this.buttonItem8,
            this.Large});
            this.bar1.Name = "bar1";
            this.bar1.Stretch = true;
            this.bar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.bar1.TabStop = false;
            // 
            // btnNewTable
            // 
            this.btnNewTable.AutoCheckOnClick = true;
            this.btnNewTable.AutoExpandOnClick = true;
            this.btnNewTable.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnNewTable.Image = global::Cymevio.Database.Main.Resources.new_document16;
            this.btnNewTable.Name = "btnNewTable";
            this.btnNewTable.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem2,
            this.btnItemFromTemplate});
            resources.ApplyResources(this.btnNewTable, "btnNewTable");
            // 
            // buttonItem2
            // 
            this.buttonItem2.Name = "buttonItem2";
            resources.ApplyResources(this.buttonItem2, "buttonItem2");
            this.buttonItem2.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnItemFromTemplate
            // 
            this.btnItemFromTemplate.BeginGroup = true;
            this.btnItemFromTemplate.Name = "btnItemFromTemplate";
            resources.ApplyResources(this.btnItemFromTemplate, "btnItemFromTemplate");
            this.btnItemFromTemplate.Click += new System.EventHandler(this.btnItemFromTemplate_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.AutoExpandOnClick = true;
            this.btnEdit.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnEdit.Image = global::Cymevio.Database.Main.Resources.edit16;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnEditWithEditor,
            this.btnSqlEditor});
            resources.ApplyResources(this.btnEdit, "btnEdit");
            // 
            // btnEditWithEditor
            // 
            this.btnEditWithEditor.Name = "btnEditWithEditor";
            resources.ApplyResources(this.btnEditWithEditor, "btnEditWithEditor");
            this.btnEditWithEditor.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnSqlEditor
            // 
            this.btnSqlEditor.BeginGroup = true;
            this.btnSqlEditor.Name = "btnSqlEditor";
            resources.ApplyResources(this.btnSqlEditor, "btnSqlEditor");
            this.btnSqlEditor.Click += new System.EventHandler(this.btnSqlEditor_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.BeginGroup = true;
            this.btnDelete.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnDelete.Image = global::Cymevio.Database.Main.Resources.delete_16;
            this.btnDelete.Name = "btnDelete";
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.BeginGroup = true;
            this.btnRefresh.Image = global::Cymevio.Database.Main.Resources.refresh_16x16;
            this.btnRefresh.Name = "btnRefresh";
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnColumnManager
            // 
            this.btnColumnManager.BeginGroup = true;
            this.btnColumnManager.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnColumnManager.Image = global::Cymevio.Database.Main.Resources.columns_16;
            this.btnColumnManager.Name = "btnColumnManager";
            resources.ApplyResources(this.btnColumnManager, "btnColumnManager");
            this.btnColumnManager.Click += new System.EventHandler(this.btnColumnManager_Click);
            // 
            // btnRelation
            // 
            this.btnRelation.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnRelation.Image = global::Cymevio.Database.Main.Resources.table_relationship;
            this.btnRelation.Name = "btnRelation";
            resources.ApplyResources(this.btnRelation, "btnRelation");
            this.btnRelation.Click += new System.EventHandler(this.btnRelation_Click);
            // 
            // btnIndexes
            // 
            this.btnIndexes.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnIndexes.Image = global::Cymevio.Database.Main.Resources.indexes16;
            this.btnIndexes.Name = "btnIndexes";
            resources.ApplyResources(this.btnIndexes, "btnIndexes");
            this.btnIndexes.Click += new System.EventHandler(this.btnIndexes_Click);
            // 
            // btnTriggers
            // 
            this.btnTriggers.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnTriggers.Image = global::Cymevio.Database.Main.Resources.Table_Trigger;
            this.btnTriggers.Name = "btnTriggers";
            resources.ApplyResources(this.btnTriggers, "btnTriggers");
            this.btnTriggers.Click += new System.EventHandler(this.btnTriggers_Click);
            // 
            // btnDataView
            // 
            this.btnDataView.BeginGroup = true;
            this.btnDataView.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnDataView.Image = global::Cymevio.Database.Main.Resources.DataView_16;
            this.btnDataView.Name = "btnDataView";
            resources.ApplyResources(this.btnDataView, "btnDataView");
            this.btnDataView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // btnEditData
            // 
            this.btnEditData.BeginGroup = true;
            this.btnEditData.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnEditData.Image = global::Cymevio.Database.Main.Resources.edit_table_structure16;
            this.btnEditData.Name = "btnEditData";
            resources.ApplyResources(this.btnEditData, "btnEditData");
            this.btnEditData.Click += new System.EventHandler(this.editDataToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.BeginGroup = true;
            this.btnExport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnExport.Image = global::Cymevio.Database.Main.Resources.export_data16_h;
            this.btnExport.Name = "btnExport";
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Click += new System.EventHandler(this.exportAsCsvHtmlXmlToolStripMenuItem_Click);
            // 
            // lbItems
            // 
            this.lbItems.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.lbItems.Name = "lbItems";
            resources.ApplyResources(this.lbItems, "lbItems");
            // 
            // tbFilter
            // 
            this.tbFilter.BeginGroup = true;
            this.tbFilter.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.TextBoxWidth = 100;
            this.tbFilter.WatermarkColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(this.tbFilter, "tbFilter");
            this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
            // 
            // buttonItem7
            // 
            this.buttonItem7.BeginGroup = true;
            this.buttonItem7.Image = global::Cymevio.Database.Main.Resources.application_view_detail;
            this.buttonItem7.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.buttonItem7.Name = "buttonItem7";
            resources.ApplyResources(this.buttonItem7, "buttonItem7");
            this.buttonItem7.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // buttonItem8
            // 
            this.buttonItem8.Image = global::Cymevio.Database.Main.Resources.application_view_icons;
            this.buttonItem8.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.buttonItem8.Name = "buttonItem8";
            resources.ApplyResources(this.buttonItem8, "buttonItem8");
            this.buttonItem8.Click += new System.EventHandler(this.btnSmallIcon_Click);
            // 
            // Large
            // 
            this.Large.Image = global::Cymevio.Database.Main.Resources.application_view_tile;
            this.Large.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.Large.Name = "Large";
            resources.ApplyResources(this.Large, "Large");
            this.Large.Click += new System.EventHandler(this.btnLargeIcon_Click);
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.propertyGrid);
            this.panelRight.Controls.Add(this.propertyDataGrid);
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.SizeChanged += new System.EventHandler(this.panelRight_SizeChanged);
            // 
            // propertyDataGrid
            // 
            this.propertyDataGrid.AllowUserToAddRows = false;
            this.propertyDataGrid.AllowUserToDeleteRows = false;
            this.propertyDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.propertyDataGrid.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.propertyDataGrid, "propertyDataGrid");
            this.propertyDataGrid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(215)))), ((int)(((byte)(229)))));
            this.propertyDataGrid.Name = "propertyDataGrid";
            this.propertyDataGrid.ReadOnly = true;
            this.propertyDataGrid.RowHeadersVisible = false;
            // 
            // expandableSplitter1
            // 
            this.expandableSplitter1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            resources.ApplyResources(this.expandableSplitter1, "expandableSplitter1");
            this.expandableSplitter1.ExpandableControl = this.panelRight;
            this.expandableSplitter1.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.ExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(151)))), ((int)(((byte)(61)))));
            this.expandableSplitter1.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(184)))), ((int)(((byte)(94)))));
            this.expandableSplitter1.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitter1.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitter1.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotExpandLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.expandableSplitter1.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207)))));
            this.expandableSplitter1.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255)))));
            this.expandableSplitter1.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Style = DevComponents.DotNetBar.eSplitterStyle.Style2007;
            this.expandableSplitter1.TabStop = false;
            // 
            // TableManagerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.bar1);
            this.Name = "TableManagerControl";
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).EndInit();
            this.panelRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyDataGrid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
