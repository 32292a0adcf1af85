using System;
using System.Data;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Main.Controls.Maintenance
{
    // Engine-specific maintenance tab ("Maintenance"); the derived classes pick the engine.
    public class MaintenanceControl : BaseWorkControl
    {
        protected readonly DataGridView resultGrid;
        protected readonly FlowLayoutPanel commandBar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };

        public MaintenanceControl()
        {
            resultGrid = AddChild(new DataGridView { ReadOnly = true, AllowUserToAddRows = false });
            Controls.Add(commandBar);
        }

        // A button that runs a command and shows the server's answer in the grid; a failure shows its message.
        protected Button AddCommand(string text, Func<DataTable> run)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => {
                try { resultGrid.DataSource = run(); }
                catch (Exception ex) { ims.ShowErrorDialog(ex); }
            };
            commandBar.Controls.Add(b);
            return b;
        }
    }

    // Integrity check, vacuum, analyze and reindex of the connected file.
    public class SQLiteControl : MaintenanceControl
    {
        public SQLiteControl()
        {
            AddCommand("Integrity check", () => provider.ExecuteQuery("PRAGMA integrity_check"));
            foreach (string c in new[] { "VACUUM", "ANALYZE", "REINDEX" })
                AddCommand(c, () => {
                    long before = provider.GetDatabaseSize("main");
                    provider.ExecuteCommand(c);
                    var dt = new DataTable();
                    foreach (string col in new[] { "command", "result", "size before", "size after" }) dt.Columns.Add(col);
                    dt.Rows.Add(c, "done", before, provider.GetDatabaseSize("main"));
                    return dt;
                });
        }
    }
}
