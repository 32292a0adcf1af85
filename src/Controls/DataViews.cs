/*
 * Defines three named view modes for code in the controls namespace to choose between.
 */
using System.Windows.Forms;

namespace Cymevio.Database.Main.Controls
{
    public enum DataViews
    {
        Default,
        Tree,
        Super
    }

}
