using System.Collections.Generic;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Controls
{
    // List base of the object managers: one row per DbObject, the object in the row's Tag.
    public class CommonObjectManager : BaseWorkControl
    {
        protected readonly ListView listView;

        public CommonObjectManager()
        {
            listView = AddList("Name");
        }

        public void AddItems(DbObjectCategory category, List<DbObject> items)
        {
            FillItems(items);
        }

        protected void FillItems(IEnumerable<DbObject> items)
        {
            listView.BeginUpdate();
            listView.Items.Clear();
            if (items != null)
            {
                foreach (DbObject item in items)
                {
                    listView.Items.Add(new ListViewItem(item.Name) { Tag = item });
                }
            }
            listView.EndUpdate();
            SelectFirstItem(listView);
        }

        public override void SelectFirstItem()
        {
            SelectFirstItem(listView);
        }
    }

    public class DatabaseManagerControl : CommonObjectManager
    {
        public void AddItems(List<DbObject> databases)
        {
            FillItems(databases);
        }
    }

    public class ViewManagerControl : CommonObjectManager
    {
        public void AddItems()
        {
            FillItems(provider.CurrentDatabase[DbObjectType.View]);
        }
    }

    public class ProcedureManagerControl : CommonObjectManager
    {
        public void AddItems()
        {
            FillItems(provider.CurrentDatabase[DbObjectType.Procedure]);
        }
    }

    public class UserManagerControl : CommonObjectManager
    {
        public void PopulateUsers()
        {
            FillItems(provider.CurrentDatabase[DbObjectType.User]);
        }
    }

    public class BackupManagerControl : BaseWorkControl
    {
        public BackupManagerControl()
        {
            AddList("Backup file");
        }
    }

    public class ReportManagerControl : BaseWorkControl
    {
        public ReportManagerControl()
        {
            AddList("Report");
        }
    }

    public class ConsoleManagerControl : BaseWorkControl
    {
        public ConsoleManagerControl()
        {
            AddChild(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both });
        }
    }
}
