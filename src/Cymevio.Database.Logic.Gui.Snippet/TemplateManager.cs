/*
 * Shows the template files that match pattern in folder, sorted by path, in a modal dialog that
 * previews the selected file and asks for an object name. On OK it returns the file's text with
 * every "{table}" replaced by the trimmed name passed through provider.Quote. Cancel returns an
 * empty string, and so do an empty or missing folder (after an info dialog) and any exception
 * (after an error dialog).
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Core.Database.Table;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Logic.Gui.Snippet
{
    // Lets the user pick a template file from a folder and name the object; returns the template's text with
    // {table} replaced by the quoted name, or "" when nothing was chosen.
    public static class TemplateManager
    {
        public static string ShowSnippetManager(IFrameworkServiceProvider ifsp, DatabaseProvider provider, IMessageService ims,
            TableManager manager, Control owner, string folder, string pattern, DbObjectType objectType)
        {
            // A missing folder counts as having no matches, so GetFiles is never called on it.
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).OrderBy(f => f).ToArray() : new string[0];
            if (files.Length == 0)
            {
                ims.ShowInfoDialog("No " + objectType + " templates found in " + folder);
                return string.Empty;
            }
            try
            {
                using (var dlg = new SnippetDialog(objectType + " Templates", files))
                    return dlg.ShowDialog(owner) == DialogResult.OK ? File.ReadAllText(dlg.SelectedFile).Replace("{table}", provider.Quote(dlg.ObjectName.Text.Trim())) : string.Empty;
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
                return string.Empty;
            }
        }

        private class SnippetDialog : Form
        {
            private readonly ListBox list = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
            private readonly TextBox preview = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9f) };
            private readonly string[] files;
            public readonly TextBox ObjectName = new TextBox { Dock = DockStyle.Top, Text = "new_table" };

            public SnippetDialog(string title, string[] files)
            {
                this.files = files;
                Text = title;
                ClientSize = new Size(640, 400);
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                // Docking lays out the last-added control first: the buttons take the bottom, the
                // label and then the name box take the top, the list takes the left, and the
                // preview, added first, fills the rest.
                Controls.AddRange(new Control[] { preview, list, ObjectName, new Label { Dock = DockStyle.Top, Text = "Name:" }, buttons });
                AcceptButton = ok;
                CancelButton = cancel;
                list.Items.AddRange(files.Select(Path.GetFileNameWithoutExtension).ToArray());
                // Setting SelectedIndex below fires this handler, so the first template is
                // previewed when the dialog opens; files is never empty here, because the caller
                // returns early otherwise.
                list.SelectedIndexChanged += (s, e) => preview.Text = File.ReadAllText(SelectedFile);
                // Setting DialogResult closes the modal form, so a double-click acts like OK.
                list.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; };
                list.SelectedIndex = 0;
            }

            public string SelectedFile
            {
                // With no selection the index is -1, and the first file is used.
                get { return files[Math.Max(0, list.SelectedIndex)]; }
            }
        }
    }
}
