/*
 * Console tab holding one multi-line text box with both scroll bars, and nothing else.
 */
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Main.Controls
{
    public class ConsoleManagerControl : BaseWorkControl
    {
        public ConsoleManagerControl()
        {
            AddChild(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both });
        }
    }
}
