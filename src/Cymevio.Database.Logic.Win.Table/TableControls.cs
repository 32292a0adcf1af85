using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main.Controls;

namespace Cymevio.Database.Logic.Win.Table
{
    // Columns of one table (hint: table name).
    public class ColumnManagerControl : CommonObjectManager { }

    // Editable data grid of one table (hint: table name).
    public class AdvancedDataEditor : BaseWorkControl
    {
        protected readonly DataGridView dataGrid;

        public AdvancedDataEditor()
        {
            dataGrid = AddChild(new DataGridView());
        }
    }
}
