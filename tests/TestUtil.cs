using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DatabaseManager.Tests
{
    static class TestUtil
    {
        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t) yield return t;
                foreach (var d in Find<T>(c)) yield return d;
            }
        }
    }
}
