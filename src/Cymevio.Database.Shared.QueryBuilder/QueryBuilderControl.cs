using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Shared.QueryBuilder
{
    // Visual query builder (hint: "SQL" or "JSON").
    public class QueryBuilderControl : BaseWorkControl
    {
        public QueryBuilderControl()
        {
            AddChild(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both });
        }
    }
}
