/*
 * Orders ListView items that describe database tables, either by the text of one column or by the
 * row count or size of the table stored in each item's Tag. The sort direction is fixed when the
 * comparer is built.
 */
using System.Collections;
using System.Windows.Forms;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Controls
{

public class TableManagerComparer : IComparer
{
#region Fields

private bool isAscending;
public readonly int Column;
public readonly bool Alphabetic;

#endregion

#region Constructors

public TableManagerComparer ( int columnIndex, bool isAscending, bool alphabetic )
    {
    Column = columnIndex;
    Alphabetic = alphabetic;
    this.isAscending = isAscending;
    }

#endregion

#region Methods

public int Compare ( object x, object y )
    {
    ListViewItem i1 = (ListViewItem) x;
    ListViewItem i2 = (ListViewItem) y;

    DbTable t1 = i1.Tag as DbTable;
    DbTable t2 = i2.Tag as DbTable;

    long t1_count = 0;
    long t2_count = 0;

    // Column 1 compares row counts and column 2 compares sizes. Any other column leaves both
    // values at zero, so a numeric sort treats those items as equal.
    if ( Column == 1 )
        {
        t1_count = t1.CountAsNumber;
        t2_count = t2.CountAsNumber;
        }
    else if ( Column == 2 )
        {
        t1_count = t1.Size;
        t2_count = t2.Size;
        }

    if ( Alphabetic )
        {
        string val = i1.SubItems [ Column ].Text;
        string val2 = i2.SubItems [ Column ].Text;

        if ( isAscending )
            {
            return val.CompareTo ( val2 );
            }

        return val2.CompareTo ( val );
        }
    else
        {
        // For example, ascending with counts 5 and 3 returns 1, while counts 3 and 5 fall through
        // to -1.
        if ( isAscending && t1_count > t2_count )
            return 1;
        if ( !isAscending && t1_count < t2_count )
            return 1;
        if ( t1_count == t2_count )
            return 0;
        }
    return -1;
    }

#endregion

public static bool isNameAscending = true;
public static bool isRowsAscending = true;

}
}
