/*
 * These three list tabs cover the server's databases and the current database's views and
 * procedures. Each one builds its rows from the provider. The database tab refreshes the project
 * list and refills from provider.Databases. The view and procedure tabs pass Reload to
 * mainService.PopulateDbObjects and do not fill the list themselves. Creating and editing open SQL
 * query editors filled with the provider's template or definition text. Dropping goes through the
 * base's confirmed Drop or DropObject.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Core.Database;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Controls
{
    // The server's databases with their sizes: create, drop (not the current one), make current; the server explorer follows.
    public class DatabaseManagerControl : CommonObjectManager
    {
        /// <summary>
        /// These items are kept so that AddItems can enable them only when the provider supports
        /// creating databases.
        /// </summary>
        private readonly ToolStripItem[] serverActions;

        public DatabaseManagerControl() : base("Name", "Size", "Current")
        {
            serverActions = new[] { AddAction("New database", NewDatabase), AddAction("Drop", DropDatabase) };
            // The cast requires parentForm to be a MainFrame; the main frame's server control
            // switches the current database.
            AddAction("Make current", o => ((MainFrame)parentForm).serverControl.ChangeDatabase(o.Name));
        }

        public void AddItems(List<DbObject> databases)
        {
            // The enabled state is set again from SupportCreateDatabase on every fill.
            foreach (var a in serverActions)
                a.Enabled = provider.SupportCreateDatabase;
            FillItems(databases);
        }

        protected override string[] Cells(DbObject o)
        {
            // Each row runs one size query; a negative size shows an empty cell, and any other
            // size is formatted by DbTable's DataSize.
            long size = provider.GetDatabaseSize(o.Name);
            return new[] { o.Name, size < 0 ? "" : new DbTable { Size = size }.DataSize, o.Name == provider.CurrentDatabaseName ? "Yes" : "" };
        }

        protected override void Reload()
        {
            ifsp.GetService<IProjectService>().RefreshList();
            AddItems(provider.Databases);
        }

        private void NewDatabase()
        {
            using (var d = new ObjectDialog("New database"))
            {
                var name = d.AddText("Name", "");
                // The list is refreshed only when the dialog is confirmed and CreateDatabase
                // reports success.
                if (d.ShowDialog(this) == DialogResult.OK && new DatabaseManager(provider, ims).CreateDatabase(name.Text))
                    Reload();
            }
        }

        private void DropDatabase(DbObject o)
        {
            // This check runs before Drop, so the current database never reaches the drop
            // confirmation.
            if (o.Name == provider.CurrentDatabaseName)
                ims.ShowWarningDialog("The current database cannot be dropped.");
            else
                Drop(o, () => new DatabaseManager(provider, ims).DropDatabase(o.Name));
        }
    }

    public class ViewManagerControl : CommonObjectManager
    {
        public ViewManagerControl() : base("Name", "Definition")
        {
            // Open is passed as a method group, so View data and a double-click both select the
            // view's data.
            AddAction("View data", Open);
            // The cast relies on every row being a DbView, since AddItems fills the list only with
            // views.
            AddAction("Edit", o => mainService.EditView((DbView)o));
            AddAction("New view", () => {
                // The template gets the first table's name, or null in a database without tables.
                var first = provider.CurrentDatabase[DbObjectType.Table].FirstOrDefault();
                mainService.AddSqlQueryEditor(provider.GetTemplate(DbObjectType.View, first == null ? null : first.Name));
            });
            AddAction("Drop", o => DropObject(o, true));
        }

        public void AddItems()
        {
            FillItems(provider.CurrentDatabase[DbObjectType.View]);
        }

        protected override string[] Cells(DbObject o)
        {
            // Newlines become spaces so a definition that spans several lines fits in one cell.
            return new[] { o.Name, ((DbView)o).Definition.Replace('\n', ' ') };
        }

        protected override void Open(DbObject o)
        {
            mainService.SelectData(o.Name, DataViewType.UseExisting, o);
        }

        protected override void Reload()
        {
            mainService.PopulateDbObjects(new DbObjectCategory("Views", DbObjectType.View, Resources.view16), null, true);
        }
    }

    // Procedures and functions; IProcedureService is its contract.
    public class ProcedureManagerControl : CommonObjectManager, IProcedureService
    {
        public ProcedureManagerControl() : base("Name", "Type", "Arguments")
        {
            AddAction("Run", o => SelectProcedure(o.Name, Prop(o, "arguments")));
            AddAction("Edit", o => EditProcedure(o.Name));
            AddAction("New procedure", NewProcedure);
            AddAction("Drop", o => DropObject(o, true));
        }

        public void AddItems()
        {
            FillItems(provider.CurrentDatabase[DbObjectType.Procedure]);
        }

        protected override string[] Cells(DbObject o)
        {
            // The type and result properties are joined into one cell.
            return new[] { o.Name, Prop(o, "type") + Prop(o, "result"), Prop(o, "arguments") };
        }

        protected override void Reload()
        {
            mainService.PopulateDbObjects(new DbObjectCategory("Procedures", DbObjectType.Procedure, Resources.procedure16), null, true);
        }

        public void NewProcedure()
        {
            mainService.AddSqlQueryEditor(provider.GetTemplate(DbObjectType.Procedure, null));
        }

        // The selected one, or the first of that name.
        public void EditProcedure(string procedureName)
        {
            var selected = SelectedObject;
            // When the selected row has this name it wins, so among several procedures of one name
            // the selected one is edited; otherwise the first one with that name is used.
            var o = (selected == null ? null : selected.Name) == procedureName ? selected : provider.CurrentDatabase[DbObjectType.Procedure].FirstOrDefault(p => p.Name == procedureName);
            // A name that matches no procedure does nothing.
            if (o != null)
                mainService.AddSqlQueryEditor(provider.GetDefinition(o));
        }

        public void SelectProcedure(string procedureName, string arguments)
        {
            mainService.SelectProcedure(procedureName);
        }
    }
}
