/*
 * Two ways to show a message: a Close-only dialog showing the message, exception and details as
 * scrollable text, and a standard warning box.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Cymevio.Database.Main.Dialogs
{
    // Error box with the exception and provider details below the message.
    public class AdvancedMessageDialog : BaseDialog
    {
        private AdvancedMessageDialog() : base("Error", false) { }

        public static void ShowErrorDialog(Form owner, string msg, Exception exp, string details)
        {
            using (var d = new AdvancedMessageDialog())
            {
                // Bare \n becomes \r\n for the text box, and the \r\r this makes from an existing
                // \r\n is folded back, so "a\r\nb" stays "a\r\nb".
                d.Memo((msg + "\r\n\r\n" + exp + "\r\n" + details).Replace("\n", "\r\n").Replace("\r\r", "\r"));
                d.ShowDialog(owner);
            }
        }
    }

    public static class WarningMessageBox
    {
        public static void Show(Form owner, string msg, string reason)
        {
            MessageBox.Show(owner, string.IsNullOrEmpty(reason) ? msg : msg + "\n\n" + reason, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
