/*
 * Adds per-table maintenance for server engines on top of MaintenanceControl's command buttons.
 * Each button first requires at least one ticked table. It then calls the derived Run once per
 * ticked table, in list order, and merges those results into the one table the grid shows. The
 * MySQL variant returns the rows the server answers with. The PostgreSQL variant collects the
 * provider's notices.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Postgre;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Controls.Maintenance
{
    // Runs a command on each checked table of the current database; the grid shows the server's messages.
    public abstract class TableMaintenanceControl : MaintenanceControl
    {
        protected readonly CheckedListBox tables = new CheckedListBox { Dock = DockStyle.Left, Width = 220, CheckOnClick = true };

        protected TableMaintenanceControl(params string[] commands)
        {
            Controls.Add(tables);
            foreach (string c in commands)
                AddCommand(c, () => {
                    // This exception's message is what the error dialog shows.
                    if (tables.CheckedItems.Count == 0) throw new InvalidOperationException("Check the tables to run " + c + " on.");
                    var result = new DataTable();
                    // Merge takes the columns of the first result and appends the rows of later
                    // results, so results of the same shape stack up.
                    foreach (DbTable t in tables.CheckedItems) result.Merge(Run(c, t));
                    return result;
                });
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            provider.LoadTableList(false);
            // The checklist holds the table objects themselves, which lets the checked items be
            // cast back to DbTable.
            tables.Items.AddRange(provider.CurrentDatabase[DbObjectType.Table].ToArray());
        }

        protected abstract DataTable Run(string command, DbTable table);
    }

    public class MySqlControl : TableMaintenanceControl
    {
        public MySqlControl() : base("CHECK", "OPTIMIZE", "ANALYZE", "REPAIR") { }

        // Each answers with rows of Table, Op, Msg_type and Msg_text.
        protected override DataTable Run(string command, DbTable table)
        {
            // The provider quotes the table name.
            return provider.ExecuteQuery(command + " TABLE " + provider.Quote(table.Name));
        }
    }

    public class PostgreControl : TableMaintenanceControl
    {
        public PostgreControl() : base("VACUUM", "ANALYZE", "REINDEX") { }

        // These return no rows: the answer is the notices the server sends for VERBOSE.
        protected override DataTable Run(string command, DbTable table)
        {
            // The cast requires a PostgreProvider; clearing the notices first keeps earlier
            // tables' messages out of this table's rows.
            var notices = ((PostgreProvider)provider).Notices;
            notices.Clear();
            // Only REINDEX needs the TABLE keyword; all three commands get the quoted schema and
            // name, e.g. REINDEX (VERBOSE) TABLE schema.table.
            provider.ExecuteCommand(command + " (VERBOSE) " + (command == "REINDEX" ? "TABLE " : "") + provider.Quote(table.Schema) + "." + provider.Quote(table.Name));
            var dt = new DataTable();
            dt.Columns.Add("table");
            dt.Columns.Add("command");
            dt.Columns.Add("message");
            foreach (string n in notices) dt.Rows.Add(table.Name, command, n);
            return dt;
        }
    }
}
