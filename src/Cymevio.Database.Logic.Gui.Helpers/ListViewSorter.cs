/*
 * Compares ListView items by the text of one subitem. When both texts parse as numbers, optionally
 * with a byte unit, they compare numerically; otherwise they compare as case-insensitive
 * current-culture text, and the result is negated for descending order. SortBy sets the column and
 * the direction that Compare reads.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Cymevio.Database.Logic.Gui.Helpers
{
    // Sorts list items by one column: numbers (counts, sizes like "12 KB") numerically, other text alphabetically.
    public class ListViewSorter : IComparer
    {
        private static readonly Regex number = new Regex(@"^\s*([-+]?[\d.,]+)\s*(B|KB|MB|GB|TB)?\s*$", RegexOptions.IgnoreCase);

        public int Column { get; set; }

        public SortOrder Order { get; set; } = SortOrder.Ascending;

        // Clicking the sorted column again reverses the direction; another column starts ascending.
        public void SortBy(int column)
        {
            Order = column == Column && Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            Column = column;
        }

        public int Compare(object x, object y)
        {
            string a = Text(x as ListViewItem), b = Text(y as ListViewItem);
            double na, nb;
            int r = ToNumber(a, out na) && ToNumber(b, out nb) ? na.CompareTo(nb) : string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            return Order == SortOrder.Descending ? -r : r;
        }

        private string Text(ListViewItem item)
        {
            // A missing item, or a column past its subitems, gives empty text, which compares as
            // text.
            return item == null || Column >= item.SubItems.Count ? "" : item.SubItems[Column].Text;
        }

        private static bool ToNumber(string s, out double value)
        {
            value = 0;
            Match m = number.Match(s);
            // Commas are dropped and the rest is parsed with the invariant culture, so "1,234" is
            // 1234; "1.2.3" fits the pattern but fails to parse.
            if (!m.Success || !double.TryParse(m.Groups[1].Value.Replace(",", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            string unit = m.Groups[2].Value.ToUpperInvariant();
            if (unit.Length > 0)
                value *= Math.Pow(1024, Array.IndexOf(new[] { "B", "KB", "MB", "GB", "TB" }, unit));
            return true;
        }
    }
}
