/*
 * Declares the single call through which other code asks the workbench to change its title.
 */
using System.Windows.Forms;

namespace Cymevio.Database.Main.Logic
{
    public interface IWorkbenchService
    {
        void ChangeTitle(string title);
    }
}
