using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Main.Controls.Maintenance
{
    // Engine-specific maintenance tab ("Maintenance"); the derived classes pick the engine.
    public class MaintenanceControl : BaseWorkControl
    {
        protected readonly DataGridView resultGrid;

        public MaintenanceControl()
        {
            resultGrid = AddChild(new DataGridView { ReadOnly = true, AllowUserToAddRows = false });
        }
    }

    public class MySqlControl : MaintenanceControl { }
    public class SQLiteControl : MaintenanceControl { }
    public class PostgreControl : MaintenanceControl { }
}
