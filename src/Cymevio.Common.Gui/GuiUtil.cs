/*
 * Wraps OpenFileDialog and SaveFileDialog in one call each. The shorter overloads fill in filter
 * index 1 and, for opening, an empty default extension. The SaveFile overload without an owner
 * shows its dialog without one.
 */
using System.Windows.Forms;

namespace Cymevio.Common.Gui
{
    // File dialogs; a cancelled dialog gives an empty array or an empty string, never null.
    public static class GuiUtil
    {
        public static string[] OpenFile(IWin32Window owner, string filter, bool multiSelect)
        {
            return OpenFile(owner, filter, 1, "", multiSelect);
        }

        public static string[] OpenFile(IWin32Window owner, string filter, string lastExt, bool multiSelect)
        {
            return OpenFile(owner, filter, 1, lastExt, multiSelect);
        }

        public static string[] OpenFile(IWin32Window owner, string filter, int filterIndex, string ext, bool multiSelect)
        {
            // FilterIndex counts from 1, so 1 selects the first filter pair; a null extension
            // becomes an empty one.
            using (var dlg = new OpenFileDialog { Filter = filter, FilterIndex = filterIndex, DefaultExt = ext ?? "", Multiselect = multiSelect })
            {
                // With multiSelect false, FileNames still holds the one chosen path.
                return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.FileNames : new string[0];
            }
        }

        public static string SaveFile(IWin32Window owner, string defaultExt, string filter)
        {
            // AddExtension appends defaultExt when the user types a name without an extension.
            using (var dlg = new SaveFileDialog { Filter = filter, DefaultExt = defaultExt, AddExtension = true })
            {
                return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.FileName : "";
            }
        }

        public static string SaveFile(string defaultExt, string filter)
        {
            return SaveFile(null, defaultExt, filter);
        }
    }
}
