/*
 * The list shows each object of the current database for which the provider type has a report.
 * Reload loads tables, views and procedures first. It then takes the database itself plus the
 * objects of each listed type, keeping those for which ReportFactory returns a report. Run and a
 * double-click both show that report.
 */
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Logic.Report;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Controls
{
    // The reports there are for the objects of the current database; Run (or a double-click) shows the chosen one.
    public class ReportManagerControl : CommonObjectManager
    {
        /// <summary>
        /// Database stands for the current database object itself, not for a list of its children.
        /// </summary>
        private static readonly DbObjectType[] types = { DbObjectType.Database, DbObjectType.Table, DbObjectType.View, DbObjectType.Procedure, DbObjectType.Collection };

        public ReportManagerControl() : base("Object", "Type", "Report")
        {
            AddAction("Run", Open);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            Try(Reload);
        }

        private ReportData Report(DbObject o)
        {
            // The report is looked up again for every cell and open; objects without one are
            // filtered out in Reload, so Cells and Open never get null here.
            return ReportFactory.GetReport(provider.ProviderType, o.DbObjectType);
        }

        protected override void Reload()
        {
            provider.LoadTableList(false);
            provider.LoadViewList(false);
            provider.GetProcedureList(false);
            FillItems(types.SelectMany(t => t == DbObjectType.Database ? new DbObject[] { provider.CurrentDatabase } : provider.CurrentDatabase[t].ToArray()).Where(o => Report(o) != null));
        }

        protected override string[] Cells(DbObject o)
        {
            return new[] { o.Name, o.DbObjectType.ToString(), Report(o).ReportName };
        }

        protected override void Open(DbObject o)
        {
            mainService.ShowReport(Report(o), o.Name);
        }
    }
}
