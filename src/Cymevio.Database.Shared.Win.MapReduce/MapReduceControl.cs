using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Shared.Win.MapReduce
{
    // MongoDB map-reduce script tab.
    public class MapReduceControl : BaseWorkControl
    {
        public MapReduceControl()
        {
            AddChild(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both });
        }
    }
}
