/*
 * All object manager tabs derive from this list-and-toolbar base. Each row's cells come from the
 * overridable Cells, and the row carries its DbObject in Tag. Toolbar actions run through Try, and
 * the per-object overload hands them the first selected row's object. Derived tabs override
 * Reload, Open and Cells. The base Reload relists the category that AddItems stored. DropObject
 * runs the provider's drop SQL after a confirmation and then calls Reload. TableObjectManager
 * narrows loading to one table taken from the editor hint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query.Editor;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Controls
{
    // List base of the object managers: one row per DbObject (the object in the row's Tag) under a toolbar of actions.
    // An action on the selection does nothing while nothing is selected; its errors are shown.
    public class CommonObjectManager : BaseWorkControl
    {
        protected readonly ListView listView;
        protected readonly ToolStrip toolBar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        protected Form parentForm;
        /// <summary>
        /// The category is set only by AddItems; while it is null, the base Reload does nothing.
        /// </summary>
        private DbObjectCategory category;

        public CommonObjectManager() : this("Name") { }

        protected CommonObjectManager(params string[] columns)
        {
            listView = AddList(columns);
            Controls.Add(toolBar);
            // A double-click opens the first selected object, and any error is shown through Try.
            listView.DoubleClick += (s, e) => Try(() => { if (SelectedObject != null) Open(SelectedObject); });
            // Actions added later by derived constructors keep the default left alignment, so
            // Refresh and Properties stay at the right end.
            AddAction("Refresh", Reload).Alignment = ToolStripItemAlignment.Right;
            AddAction("Properties", ShowProperties).Alignment = ToolStripItemAlignment.Right;
        }

        protected DbObject SelectedObject
        {
            // Only the first selected row counts; a row whose Tag is not a DbObject gives null.
            get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Tag as DbObject : null; }
        }

        protected ToolStripItem AddAction(string text, Action action)
        {
            // The text also identifies the item: BackupManagerControl finds Properties by this
            // text in order to remove it.
            var item = toolBar.Items.Add(text);
            item.Click += (s, e) => Try(action);
            return item;
        }

        protected ToolStripItem AddAction(string text, Action<DbObject> action)
        {
            // The selection is read when the item is clicked, not when the action is added, so no
            // selection means no call.
            return AddAction(text, () => {
                var o = SelectedObject;
                if (o != null) action(o);
            });
        }

        protected static string Prop(DbObject o, string column)
        {
            return DatabaseProvider.Prop(o, column);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            this.parentForm = parentForm;
        }

        public void AddItems(DbObjectCategory category, List<DbObject> items)
        {
            // The category is remembered so that Reload can list the same category again.
            this.category = category;
            FillItems(items);
        }

        protected virtual string[] Cells(DbObject o)
        {
            return new[] { o.DisplayText };
        }

        protected void FillItems(IEnumerable<DbObject> items)
        {
            // BeginUpdate and EndUpdate keep the list from repainting once for each row added.
            listView.BeginUpdate();
            listView.Items.Clear();
            // A null sequence empties the list instead of throwing.
            foreach (DbObject item in items ?? Enumerable.Empty<DbObject>())
            {
                // Cells is virtual, so a derived tab's column values, including any provider
                // queries they make, are computed once per row here.
                listView.Items.Add(new ListViewItem(Cells(item)) { Tag = item });
            }
            listView.EndUpdate();
            SelectFirstItem(listView);
        }

        public override void SelectFirstItem()
        {
            SelectFirstItem(listView);
        }

        // The category again: project files from the project, other objects from the database.
        protected virtual void Reload()
        {
            // Project files come from the project service and all other objects from the provider;
            // both are passed true as their last argument.
            if (category != null)
                FillItems(category.DbObjectType == DbObjectType.File ? ifsp.GetService<IProjectService>().GetItemsFromProject(category, true) : provider.GetDbObjects(category, null, true));
        }

        protected void ShowProperties(DbObject o)
        {
            mainService.ShowProperties(o.DbObjectType.ToString(), o, o.Name);
        }

        // A project file opens in the editor its EditorType names, as in the server explorer; other objects show their properties.
        protected virtual void Open(DbObject o)
        {
            // The object's own ParentCategory takes precedence over the list's category, so each
            // file is looked up in its own folder.
            DbObjectCategory folder = o.ParentCategory ?? category;
            // An object is shown in properties when it has no editor, or when it has no folder to
            // load it from.
            if (o.EditorType == null || folder == null)
            {
                ShowProperties(o);
                return;
            }
            Stream st = ifsp.GetService<IProjectService>().LoadFileFromProject(folder.Name, o.Name);
            // A file that the project cannot load is passed over without a message.
            if (st == null)
                return;
            // The path is relative to the project, e.g. folder "Queries" and file "a.sql" give
            // "../Queries/a.sql".
            string file = "../" + folder.Name + "/" + o.Name;
            if (o.EditorType.IsSubclassOf(typeof(BaseQueryControl)))
            {
                // Rewinding makes the whole file get read, whatever position the stream was left
                // at.
                st.Position = 0;
                // Query editors get the text decoded as UTF-8, and disposing the reader also
                // closes the stream.
                using (var r = new StreamReader(st, Encoding.UTF8))
                    mainService.AddQueryControl(o.EditorType, "SQL", o.Name, file, r.ReadToEnd(), folder.Image);
            }
            else
            {
                // Other editors receive the open stream itself through OpenFile.
                mainService.AddWorkbenchControl(o.EditorType, provider, o.Image, o.Name, o.Name, true, o).OpenFile(file, st);
            }
        }

        // Asks first, then lists again.
        protected void Drop(DbObject o, Action drop)
        {
            if (ims.ShowQuestionDialog("Do you really want to drop '" + o.Name + "'?") != DialogResult.Yes)
                return;
            // An exception from drop skips the Reload that follows it.
            drop();
            Reload();
        }

        // explorer: the server explorer shows the object and forgets it through DropDbObject, as the Tables manager does.
        protected void DropObject(DbObject o, bool explorer)
        {
            Drop(o, () => {
                // The provider builds the drop SQL for the object's type.
                provider.ExecuteCommand(provider.GetDropSql(o));
                if (explorer) mainService.DropDbObject(o);
            });
        }
    }

    // Objects of one table (the hint: its name or DbTable), or of the whole database when the hint names no table.
    public class TableObjectManager : CommonObjectManager
    {
        private readonly DbObjectType type;
        protected string table;

        protected TableObjectManager(DbObjectType type, params string[] columns) : base(columns)
        {
            this.type = type;
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            DbObject hintObject = hint as DbObject;
            // A DbObject hint gives its Name and a string hint is used as it is; any other hint
            // gives null.
            string name = (hintObject == null ? null : hintObject.Name) ?? hint as string;
            Try(() => {
                // The table list is loaded first so that Tables below reads it.
                provider.LoadTableList(false);
                // A null name, or a name that is not a table of the current database, leaves table
                // null, so objects of the whole database are listed.
                table = Tables.Contains(name) ? name : null;
                Reload();
            });
        }

        protected string[] Tables
        {
            get { return provider.CurrentDatabase[DbObjectType.Table].Select(t => t.Name).ToArray(); }
        }

        protected string FirstTable
        {
            // This is the chosen table, otherwise the first table, or null when the database has
            // no tables.
            get { return table ?? Tables.FirstOrDefault(); }
        }

        protected virtual List<DbObject> Load()
        {
            // A null table asks for the whole database; the category carries only the object type,
            // with an empty name.
            return provider.GetDbObjects(new DbObjectCategory("", type, null), table == null ? null : new DbTable { Name = table }, true);
        }

        protected override void Reload()
        {
            FillItems(Load());
        }
    }
}
