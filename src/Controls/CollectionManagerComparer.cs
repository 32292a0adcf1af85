/*
 * Sorts the rows of a ListView of collections, either by the text of one column or, for column 1,
 * by the numeric count held in each row's Tag as CollectionData. The column and direction are
 * fixed when the comparer is built, and every call to Compare uses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo.Data;

namespace Cymevio.Database.Main.Controls
{
    public class CollectionManagerComparer : IComparer
    {
        private bool isAscending;

        public readonly int Column;
        public readonly bool Alphabetic;
        public static bool isNameAscending = true;
        public static bool isRowsAscending = true;

        public CollectionManagerComparer(int columnIndex, bool isAscending, bool alphabetic)
        {
            Column = columnIndex;
            // Only column 1 compares numerically by count; every other column compares subitem
            // text.
            Alphabetic = columnIndex != 1 ? true : false;
            this.isAscending = isAscending;
        }

        public int Compare(object x, object y)
        {
            ListViewItem lvix = (ListViewItem)x;
            ListViewItem lviy = (ListViewItem)y;

            if (Alphabetic)
            {
                var val1 = lvix.SubItems[Column].Text;
                var val2 = lviy.SubItems[Column].Text;

                // Descending order is made by swapping the operands, not by negating the result.
                if (isAscending) return val1.CompareTo(val2);
                else return val2.CompareTo(val1);
            }
            else
            {
                // Numeric mode expects each row's Tag to hold a CollectionData.
                var val1 = lvix.Tag as CollectionData;
                var val2 = lviy.Tag as CollectionData;

                // Example: counts 5 and 3 give 1 when ascending; when descending, 3 against 5
                // returns 1 through the next line, 5 against 3 falls through to -1, and equal
                // counts give 0 either way.
                if (isAscending && val1.CountAsNumber > val2.CountAsNumber) return 1;
                if (!isAscending && val1.CountAsNumber < val2.CountAsNumber) return 1;
                if (val1.CountAsNumber == val2.CountAsNumber) return 0;
                else return -1;
            }
        }
    }
}
