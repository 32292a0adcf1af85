/*
 * Opens one table's rows in an editable grid. InitEditor finds the table object by the hint name,
 * reads the page size from the general settings (100 when there are none) and creates the data
 * view. It then builds the select command, loads page 1 and fills the view. A failure while
 * loading goes to the error dialog instead of propagating, leaving the view empty.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Shared.Win.DataView;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Logic.Win.Table
{
    // Editing of one table's data in its own tab (hint: table name): the data view's paged, editable grid.
    public class AdvancedDataEditor : BaseWorkControl
    {
        public DefaultDataView View { get; private set; }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            string name = hint as string;
            // A name missing from the cached table list still works, through a new DbTable that
            // carries only that name.
            var table = provider.CurrentDatabase[DbObjectType.Table].FirstOrDefault(t => t.Name == name) ?? new DbTable { Name = name };
            var settings = ifsp.GetSettings<GeneralSettings>();
            int limit = settings == null ? 100 : settings.SqlPagingCount;
            View = AddChild(new DefaultDataView(iapp, provider, null, ifsp, provider.SupportPaging, limit, table, null));
            try
            {
                string sql = provider.GetSelectCmd(name, table);
                // Loads page 1; when the provider cannot page, 0 is passed as the limit in place
                // of the page size.
                var r = provider.LoadData(name, sql, 1, provider.SupportPaging ? limit : 0);
                // The load result's Id is handed to the view, along with the SQL, page 1 and the
                // limit.
                View.DataAdapterId = r.Id;
                View.PopulateData((DataTable)r.Data, sql, true, 1, limit);
            }
            catch (Exception ex) { if (ims != null) ims.ShowErrorDialog(ex); }
        }
    }
}
