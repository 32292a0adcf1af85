using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Validator;

using Cymevio.Framework.Services;

using Cymevio.Database.Query;
using Cymevio.Database.Shared.Win;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Provider.Data;


using Cymevio.Database.Provider;

using Cymevio.Common.Gui;


using Cymevio.Common.Framework.Controls;


using Cymevio.Database.Main.Data;

using Application = System.Windows.Forms.Application;
using Cymevio.Database.Shared.Win.DataView;
using DataViewType = Cymevio.Database.Main.Visualizer.DataViewType;

namespace Cymevio.Database.Main.Controls
{
	/// <summary>
	/// Keeps the docked workspace tabs in mainBar and in dockItems. Editor tabs are named "SQL",
	/// "JSON" or "LINQ" and only live in mainBar. Data views and other controls are also kept in
	/// dockItems so the bulk close methods can find them.
	/// </summary>
	public class WorkbenchManager : Cymevio.Database.Main.Logic.IWorkbenchService, Cymevio.Database.Query.IEditorService
    {
        public ApplicationManager AppManager = null;
        public IApplicationService iapp = null;
        public Cymevio.Database.Monitoring.AnimationHelper AnimaHelper = null;
        public IFrameworkServiceProvider ifsp = null;
        public DevComponents.DotNetBar.Bar mainBar = null;
        public Cymevio.Database.Main.Service.IDataService DataService = null;
        public System.Windows.Forms.Form MainForm;
        public Cymevio.Framework.Services.IMessageService messageService;
        /// <summary>
        /// Holds only tabs added through AddControl and AddDataViewEditor. Query editors from
        /// AddQueryEditor are never added, so CloseAllItems and CloseAllItemsOnDatabaseChange never
        /// touch them.
        /// </summary>
        List<DevComponents.DotNetBar.DockContainerItem> dockItems = new List<DevComponents.DotNetBar.DockContainerItem>();

        /// <summary>
        /// This number is appended to the title of an unsaved editor and grows with each one, so
        /// "Query" gives "Query1", then "Query2". It is never reset, so names are not reused while
        /// this instance lives.
        /// </summary>
        public int documentCounter = 1;

        public WorkbenchManager()
        {
        }

        public IMessageService MessageService
        {
            get { return messageService; }
            set { messageService = value; }
        }

        #region Tool methods to create elements
        /// <summary>
        /// Requires that type derive from BaseWorkControl and that Program.Connection be set. Any
        /// other type makes the as-cast yield null, and InitEditor then throws.
        /// </summary>
        Cymevio.Common.Framework.Controls.BaseWorkControl CreateEditor(Type type, Form parentForm, object hint)
        {
            Cymevio.Common.Framework.Controls.BaseWorkControl baseEditor = Activator.CreateInstance(type) as Cymevio.Common.Framework.Controls.BaseWorkControl;
            baseEditor.InitEditor(Program.Connection.Provider, parentForm, ifsp, hint);
            return baseEditor;
        }

        /// <summary>
        /// When canAddMore is false and a tab with this name exists, it is selected and given the
        /// current provider, and no new control is made. This keeps single-instance tools from
        /// getting duplicate tabs.
        /// </summary>
        public Cymevio.Common.Framework.Controls.BaseWorkControl CreateEditor(Type type, Form parentForm, Image img,
            string name, string title, bool canAddMore, object hint)
        {
            Cymevio.Common.Framework.Controls.BaseWorkControl baseEditor = null;

            if (!canAddMore && mainBar.Items.Contains(name))
            {
                DockContainerItem item = (DockContainerItem)mainBar.Items[name];
                mainBar.SelectedDockContainerItem = item;
                baseEditor = item.Control as Cymevio.Common.Framework.Controls.BaseWorkControl;
                baseEditor.provider = Program.Connection.Provider;
                return baseEditor;
            }

            baseEditor = CreateEditor(type, parentForm, hint);

            // The control starts hidden so VisibleChanged fires when the tab is shown and moves
            // focus into it. It is hidden again after AddControl because selecting the tab there
            // may have made it visible.
            baseEditor.Visible = false;

            AddControl(baseEditor, parentForm, img, name, title, canAddMore);
            baseEditor.Visible = false;
            // The handler is removed before it is added so a control that passes through here
            // twice never gets two focus handlers.
            baseEditor.VisibleChanged -= new EventHandler(baseEditor_VisibleChanged);
            baseEditor.VisibleChanged += new EventHandler(baseEditor_VisibleChanged);
            return baseEditor;
        }

        /// <summary>
        /// Moves focus to the first child control when a tab's control becomes visible. A control
        /// with no children is left alone.
        /// </summary>
        void baseEditor_VisibleChanged(object sender, EventArgs e)
        {
            if (((UserControl)sender).Visible && ((UserControl)sender).Controls.Count > 0)
            {
                ((UserControl)sender).Controls[0].Focus();
            }
        }

        /// <summary>
        /// Duplicate check is the same as in CreateEditor. When it hits, the passed control is not
        /// added, and the caller keeps its own unused instance.
        /// </summary>
        public void AddControl(Cymevio.Common.Framework.Controls.BaseWorkControl baseEditor, Form parentForm, Image img, string name, 
            string title, bool canAddMore)
        {
            if (!canAddMore && mainBar.Items.Contains(name))
            {
                DockContainerItem item = (DockContainerItem)mainBar.Items[name];
                mainBar.SelectedDockContainerItem = item;
                baseEditor = item.Control as Cymevio.Common.Framework.Controls.BaseWorkControl;
                baseEditor.provider = Program.Connection.Provider;
                return;
            }

            DockContainerItem docItem = new DockContainerItem(name, title);
            docItem.AccessibleRole = System.Windows.Forms.AccessibleRole.Document;
            docItem.Image = img;
            docItem.Control = baseEditor;
            // The link back lets the control reach its own tab.
            baseEditor.docItem = docItem;

            mainBar.Items.Add(docItem);
            this.dockItems.Add(docItem);
            if (!mainBar.Visible)
            {
                mainBar.Visible = true;
            }
            mainBar.SelectedDockContainerItem = docItem;
            mainBar.RecalcLayout();
        }

        /// <summary>
        /// A non-empty filePath names the tab after the file, so "C:\q\a.sql" gives "a.sql". With
        /// an empty path the generated name also becomes filePath, so CurrentFile is non-empty even
        /// for a new script. filePath must not be null.
        /// </summary>
        public Cymevio.Common.Framework.Controls.BaseWorkControl AddQueryEditor(Form parent, Type editorType, string title,
            string queryType, string filePath, string content, Image img)
        {
            string name = "";
            if (filePath.Length > 0)
            {
                name = Path.GetFileName(filePath);
            }
            else
            {
                name = title + documentCounter;
                ++documentCounter;
                filePath = name;
            }

            Cymevio.Common.Framework.Controls.BaseWorkControl baseEditor = (Cymevio.Common.Framework.Controls.BaseWorkControl)Activator.CreateInstance(editorType);
            baseEditor.ModuleName = "Scripts";
            // The item's Name is queryType, so every editor of one kind shares a Name. That is why
            // the close and save code tests Name against "SQL", "JSON" and "LINQ", and why this
            // method skips the duplicate check.
            DockContainerItem docContainer = new DockContainerItem(queryType, name);
            docContainer.Image = img;
            docContainer.AccessibleRole = System.Windows.Forms.AccessibleRole.Document;
            baseEditor.Init(parent, Program.Connection == null ? null : Program.Connection.Provider, docContainer, ifsp, filePath, content);
            baseEditor.Dock = DockStyle.Fill;
            baseEditor.BorderStyle = BorderStyle.None;
            docContainer.Control = baseEditor;
            mainBar.Items.Add(docContainer);
            baseEditor.VisibleChanged -= new EventHandler(baseEditor_VisibleChanged);
            baseEditor.VisibleChanged += new EventHandler(baseEditor_VisibleChanged);
            if (!mainBar.Visible)
            {
                mainBar.Visible = true;
            }
            mainBar.SelectedDockContainerItem = docContainer;
            mainBar.RecalcLayout();

            return baseEditor;
        }

        /// <summary>
        /// Reuses the tab whose Name is name if it exists, replacing its control and updating its
        /// title. Otherwise it adds a new tab. An unhandled viewType leaves view null, and the
        /// handler lines then throw.
        /// </summary>
        public void AddDataViewEditor(object data, string msg, int total, bool hasMoreData, string name,
            bool dataEdit, Int32 pagingCount = 100, bool supportsPaging = true, DataViewType viewType = DataViewType.Default, DbObject currentData = null,
            List<DbObject> items = null)
        {
            string title = FormatDataViewTitle(name);
            DockContainerItem es = null;
            UserControl view = null;
            if (!mainBar.Items.Contains(name))
            {
                es = new DockContainerItem("Data", title);
                es.Name = name;
                es.Image = Resources.Table_16;
                es.AccessibleRole = System.Windows.Forms.AccessibleRole.Document;
                mainBar.Items.Add(es);
                dockItems.Add(es);
                if (!mainBar.Visible)
                {
                    mainBar.Visible = true;
                }
            }
            else
            {
                es = mainBar.Items[name] as DockContainerItem;
                es.Text = title;
            }
            // The old view is hidden and disposed before the new one is built, so a reused tab
            // never holds two views.
            if (es.Control != null)
            {
                AnimaHelper.AnimationHide(es.Control);
                es.Control.Dispose();
                es.Control = null;
            }

            if (viewType == DataViewType.DefaultDataView)
            {
                DataTable dt = null;
                Guid id = Guid.Empty;
                // Accepts a DataSelectResult, whose Id is kept for later paging or edits, or a
                // bare DataTable. Any other type leaves dt null.
                if (data is DataSelectResult)
                {
                    DataSelectResult result = (DataSelectResult)data;
                    id = result.Id;
                    dt = (DataTable)result.Data;
                }
                else if (data is DataTable)
                {
                    dt = (DataTable)data;
                }

                // The paging size comes from the general settings, while pagingCount is passed
                // separately to PopulateData.
                DefaultDataView advData = new DefaultDataView(iapp, Program.Connection.Provider, es, ifsp, supportsPaging, Program.appSettings.GeneralSettings.SqlPagingCount, currentData, items);
                advData.DataAdapterId = id;
                advData.PopulateData(dt, msg, dataEdit, 1, pagingCount);
                view = advData;
            }
            else if (viewType == DataViewType.SuperDataView)
            {
                DataTable dt = null;
                Guid id = Guid.Empty;
                if (data is DataSelectResult)
                {
                    DataSelectResult result = (DataSelectResult)data;
                    id = result.Id;
                    dt = (DataTable)result.Data;
                }
                else if (data is DataTable)
                {
                    dt = (DataTable)data;
                }

                Cymevio.Database.Shared.Win.DataView.AdvancedDataView advData = new Cymevio.Database.Shared.Win.DataView.AdvancedDataView(iapp,
                    Program.Connection.Provider, es, ifsp, Program.appSettings.VisSettings, Program.appSettings.GeneralSettings.SqlPagingCount,
                    MainFrame.AppGuiStyle, supportsPaging, Program.appSettings.GeneralSettings.SuperDataViewDockWidth, currentData, items);
                advData.DataAdapterId = id;
                advData.PopulateData(dt, msg, dataEdit, 1, pagingCount);
                view = advData;
            }
            else if (viewType == DataViewType.TreeSuperDataView || viewType == DataViewType.TreeDataView)
            {
                object rawData = null;
                if (data is DataSelectResult)
                {
                    rawData = ((DataSelectResult)data).Data;
                }
                else if (data is DataTable)
                {
                    rawData = data;
                }

                // Tree views take the raw data object, not a DataTable. The title passed to them
                // is name.
                if (viewType == DataViewType.TreeSuperDataView)
                {
                    TreeAdvancedDataView advData = new TreeAdvancedDataView(Program.Connection.Provider, ifsp, supportsPaging, !LicenseManager.TrialVersion);
                    advData.PopulateData(rawData, name, dataEdit, 1, pagingCount);

                    view = advData;
                }
                else
                {
                    TreeDataView treeData = new TreeDataView(Program.Connection.Provider, ifsp, supportsPaging, !LicenseManager.TrialVersion);
                    treeData.PopulateData(rawData, name, dataEdit, 1, pagingCount);
                    view = treeData;
                }
            }
            view.VisibleChanged -= new EventHandler(baseEditor_VisibleChanged);
            view.VisibleChanged += new EventHandler(baseEditor_VisibleChanged);
            // The tab is selected before its control is assigned.
            mainBar.SelectedDockContainerItem = es;
            es.Control = view;
            mainBar.RecalcLayout();
        }
        #endregion

        void DisposeResources()
        {
        }

        public string FormatDataViewTitle(string name)
        {
            return "Data (" + name + ")";
        }

        /// <summary>
        /// An editor tab asks to save first. A true result from SaveQueryDocument cancels the
        /// close, and only uncancelled tabs are removed.
        /// </summary>
        internal void workBench_DockTabClosing(object sender, DockTabClosingEventArgs e)
        {
            if (e.DockContainerItem.Name == "SQL" || e.DockContainerItem.Name == "JSON"
                || e.DockContainerItem.Name == "LINQ")
            {
                e.Cancel = SaveQueryDocument(e.DockContainerItem, e.DockContainerItem.Name);
            }
            if (!e.Cancel)
            {
                e.RemoveDockTab = true;
            }
        }

        /// <summary>
        /// Returns true when the user picks Cancel, or Yes without the script being saved (no file
        /// chosen), meaning the close must stop. No clears the changed flag so later prompts are
        /// skipped.
        /// </summary>
        public bool SaveQueryDocument(DockContainerItem item, string editorName)
        {
            IQueryEditor queryEditor = item.Control as IQueryEditor;
            if (queryEditor != null)
            {
                if (queryEditor.ContentChanged)
                {
                    DialogResult res = MessageBox.Show(item.Text + " is about to close. Save it?", "Closing", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (res == DialogResult.Yes)
                    {
                        string file = string.Empty;
                        if (queryEditor.CurrentFile.Length > 0)
                        {
                            file = queryEditor.CurrentFile;
                        }
                        else
                        {
                            if (editorName.Equals("SQL"))
                            {
                                file = GuiUtil.SaveFile(".sql", "SQL Script File (*.sql)|*.sql");
                            }
                            else if (editorName.Equals("LINQ"))
                            {
                                file = GuiUtil.SaveFile(".linq", "LINQ Script File (*.linq)|*.linq");
                            }
                            else if (editorName.Equals("JSON"))
                            {
                                file = GuiUtil.SaveFile(".json", "JSON Script File (*.json)|*.json");
                            }
                        }
                        if (file.Length > 0)
                        {
                            // The editor saves to its current file, which is the path chosen in
                            // the dialog. A save it cancels leaves the content changed.
                            queryEditor.CurrentFile = file;
                            queryEditor.SaveEditor();
                            if (queryEditor.ContentChanged)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (res == DialogResult.No)
                    {
                        queryEditor.ContentChanged = false;
                        return false;
                    }
                    else if (res == DialogResult.Cancel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the new provider to every open editor. An SQL tab is a SqlQueryControl or any
        /// other query editor (the server tree opens every project script as "SQL").
        /// </summary>
        public void OnConnection(DatabaseProvider provider)
        {
            foreach (DockContainerItem item in mainBar.Items)
            {
                if (item.Name == "SQL")
                {
                    SqlQueryControl queryControl = item.Control as SqlQueryControl;
                    if (queryControl != null)
                    {
                        queryControl.OnConnection(provider);
                    }
                    else
                    {
                        var shellControl = item.Control as BaseQueryControl;
                        shellControl.OnConnection(provider);
                    }
                }
                else if (item.Name == "JSON")
                {
                    JsonQueryControl jsonControl = item.Control as JsonQueryControl;
                    jsonControl.OnConnection(provider);
                }
                else if (item.Name == "LINQ")
                {
                    var linqControl = item.Control as BaseScriptEditor;
                    linqControl.OnConnection(provider);
                }
            }
        }

        public void closeBarItem()
        {
            CloseItem(mainBar.SelectedDockContainerItem);
        }

        public void closeAllBarItems()
        {
            CloseAllItems(null);
        }

        public void closeAllAppItems()
        {
            CloseAllItems(null);
            CloseAllSQLItems();
        }

        private void closeAllToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            CloseAllItems(null);
        }

        public void CloseAllItems()
        {
            CloseAllItems(null);
        }

        /// <summary>
        /// Closes tracked tabs except the one named "Tables", which is kept as the only entry in
        /// dockItems. Errors from a single close are ignored so the others still close.
        /// </summary>
        public void CloseAllItemsOnDatabaseChange()
        {
            DockContainerItem tablesItem = null;
            foreach (DockContainerItem item in this.dockItems)
            {
                try
                {
                    if (item.Name != "Tables")
                    {
                        mainBar.CloseDockTab(item);
                    }
                    else
                    {
                        tablesItem = item;
                    }
                }
                catch (Exception) { }
            }
            dockItems.Clear();
            if (tablesItem != null)
            {
                dockItems.Add(tablesItem);
            }
        }

        /// <summary>
        /// Closes every tab except the script editors, so unsaved scripts survive a disconnect.
        /// dockItems is cleared after.
        /// </summary>
        public void CloseItemsOnDisConnect()
        {
            List<DockContainerItem> itemsToClose = new List<DockContainerItem>();
            foreach (DockContainerItem item in mainBar.Items)
            {
                if (item.Name != "LINQ" && item.Name != "SQL"
                    && item.Name != "JSON")
                {
                    itemsToClose.Add(item);
                }
            }

            foreach (DockContainerItem item in itemsToClose)
            {
                try
                {
                    mainBar.CloseDockTab(item);
                }
                catch (Exception) { }
            }
            dockItems.Clear();
        }

        /// <summary>
        /// Closes every tracked tab except itemNotClose, then clears the list even for items whose
        /// close failed.
        /// </summary>
        public void CloseAllItems(DockContainerItem itemNotClose)
        {
            foreach (DockContainerItem item in this.dockItems)
            {
                CloseItem(item, itemNotClose);
            }
            dockItems.Clear();
        }

        bool CloseItem(DockContainerItem item, DockContainerItem itemNotClose)
        {
            try
            {
                if (itemNotClose == null)
                {
                    mainBar.CloseDockTab(item);
                    return true;
                }
                else if (item != itemNotClose)
                {
                    mainBar.CloseDockTab(item);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        public bool CloseAllItemsOnAppClosing()
        {
            return CloseAllSQLItems();
        }

        /// <summary>
        /// Prompts for each editor in turn. The first Cancel, or a save that fails, stops the loop
        /// and returns true, leaving the rest open. A snapshot is used because closing changes
        /// mainBar.Items.
        /// </summary>
        bool CloseAllSQLItems()
        {
            List<DockContainerItem> itemsToClean = GetSQLItems();
            
            foreach (var item in itemsToClean.ToArray())
            {
                try
                {
                    var cancel = SaveQueryDocument(item, item.Name);
                    if (cancel == true)
                        return cancel;
                    mainBar.CloseDockTab(item);
                }
                catch (Exception ex)
                {
                    messageService.ShowErrorDialog(ex);
                    return true;
                }
            }           
            return false;
        }

        /// <summary>
        /// Does nothing for null, which covers having no selected tab.
        /// </summary>
        public void CloseItem(DockContainerItem item)
        {
            if (item == null)
            {
                return;
            }
            try
            {
                mainBar.CloseDockTab(item);
                dockItems.Remove(item);
            }
            catch (Exception) { }
        }

        List<DockContainerItem> GetSQLItems()
        {
            List<DockContainerItem> items = new List<DockContainerItem>();
            foreach (DockContainerItem item in mainBar.Items)
            {
                if (item.Name == "SQL" || item.Name == "JSON"
                    || item.Name == "LINQ")
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public List<string> GetAllFileItems()
        {
            List<string> items = new List<string>();
            foreach (DockContainerItem item in mainBar.Items)
            {
                if (item.Name == "SQL" || item.Name == "JSON"
                    || item.Name == "LINQ")
                {
                    IQueryEditor queryEditor = (IQueryEditor)item.Control;
                    items.Add(queryEditor.CurrentFile);
                }
            }
            return items;
        }

        #region IWorkbenchService Members

        public void ChangeTitle(string title)
        {
        }

        #endregion

        #region IWorkbench Members

        public Form ParentFrame
        {
            get { return MainForm; }
        }

        public string AppPath
        {
            get { return ApplicationManager.AppPath; }
        }

        public DevComponents.DotNetBar.eDotNetBarStyle AppGuiStyle
        {
            get
            {
                return MainFrame.AppGuiStyle;
            }
        }

        public DevComponents.DotNetBar.eTabStripStyle TabStripStyle
        {
            get { return MainFrame.TabStripStyle; }
        }

        public Cymevio.Common.Framework.Settings.EditorSettings EditorSettings
        {
            get { return Program.appSettings.EditorSettings; }
        }

        public string GetSnippetPath(Cymevio.Framework.Query.QueryType qtype, string name)
        {
            return ApplicationManager.GetSnippetPath(qtype, name);
        }

        #endregion
    }
}
