using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Shared.Win.Search
{
    // Base of the search tabs: a result grid.
    public class BaseSearchControl : BaseWorkControl
    {
        protected readonly DataGridView resultGrid;

        public BaseSearchControl()
        {
            resultGrid = AddChild(new DataGridView { ReadOnly = true, AllowUserToAddRows = false });
        }
    }

    // Value search across tables (.dsearch).
    public class SearchControl : BaseSearchControl { }

    // Find & replace over data (.bulkedit).
    public class BulkEditControl : BaseSearchControl { }

    public class FullTextSearchControl : BaseSearchControl { }
}
