using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Gui;
using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Query.Editor
{
    // Text editor tab for "SQL", "JSON" and "LINQ" documents; saves itself to CurrentFile.
    public class BaseQueryControl : BaseWorkControl, IQueryEditor
    {
        protected readonly TextBox editor;
        protected TabControl results;

        public BaseQueryControl()
        {
            editor = AddChild(new TextBox { Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both });
            editor.TextChanged += (s, e) => ContentChanged = true;
        }

        public bool ContentChanged { get; set; }

        public string CurrentFile { get; set; } = "";

        protected virtual string FileExt
        {
            get { return ".sql"; }
        }

        // The extension under which the project stores the script; the project reads LINQ scripts by their own.
        protected virtual string ProjectExt
        {
            get { return FileExt; }
        }

        public override void Init(Form parent, DatabaseProvider provider, DockContainerItem docItem, IFrameworkServiceProvider ifsp, string filePath, string content)
        {
            base.Init(parent, provider, docItem, ifsp, filePath, content);
            CurrentFile = filePath ?? "";
            editor.Text = content ?? "";
            ContentChanged = false;
        }

        public virtual void OnConnection(DatabaseProvider provider)
        {
            this.provider = provider;
        }

        // Adds a Run / Save / Save As bar above the editor and a results pane below it; F5 runs, Ctrl+S saves.
        protected void AddRunPane()
        {
            results = new TabControl { Dock = DockStyle.Bottom, Height = 250 };
            Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            Controls.Add(results);
            var tools = new ToolStrip();
            tools.Items.Add("Run (F5)", null, (s, e) => RunEditor());
            tools.Items.Add("Save", null, (s, e) => SaveEditor());
            tools.Items.Add("Save As", null, (s, e) => Save(true));
            Controls.Add(tools);
            editor.KeyDown += (s, e) => {
                if (e.KeyCode == Keys.F5) RunEditor();
                else if (e.Control && e.KeyCode == Keys.S) SaveEditor();
            };
        }

        // Runs the selection, or all the text when nothing is selected; an error shows in Messages and the text stays.
        public void RunEditor()
        {
            string text = editor.SelectionLength > 0 ? editor.SelectedText : editor.Text;
            results.TabPages.Clear();
            if (provider == null)
            {
                ShowMessage("There is no connection: connect to a database to run this.");
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                ShowMessage(Execute(text));
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            results.SelectedIndex = 0;
            editor.Focus();
        }

        // Runs text, shows its results with ShowResult and returns the message to show.
        protected virtual string Execute(string text)
        {
            return "";
        }

        protected void ShowResult(DataTable table, string title)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = table };
            grid.DataError += (s, e) => e.ThrowException = false;
            AddPage(title + " (" + table.Rows.Count + ")", grid);
        }

        protected void ShowMessage(string text)
        {
            AddPage("Messages", new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text });
        }

        protected void AddPage(string title, Control c)
        {
            var page = new TabPage(title);
            page.Controls.Add(c);
            results.TabPages.Add(page);
        }

        public void SaveEditor()
        {
            Save(false);
        }

        // A project path ("../Scripts/x.sql") goes back into the project. A generated name ("SQL Query 3") or Save As opens the
        // location dialog (project folder or disk); with no connection there is no project storage, so a file dialog.
        protected void Save(bool saveAs)
        {
            string filter = "Script File (*" + FileExt + ")|*" + FileExt;
            string file = saveAs ? "" : CurrentFile;
            string dir = file.Length == 0 ? "" : Path.GetDirectoryName(file) ?? "";
            if (dir.Length == 0 && provider == null)
            {
                file = GuiUtil.SaveFile(FileExt, filter);
                if (file.Length == 0)
                {
                    return;
                }
                dir = Path.GetDirectoryName(file);
            }
            if (dir.Length == 0 || dir.StartsWith(".."))
            {
                string name = dir.Length == 0 ? Path.GetFileNameWithoutExtension(CurrentFile) + ProjectExt : file;
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(editor.Text)))
                {
                    file = ifsp.GetService<IFileSystem>().Save(ModuleName ?? "Scripts", name, filter, ms).Replace('\\', '/');
                }
                if (dir.Length == 0 && file == name)
                {
                    return;
                }
            }
            else
            {
                File.WriteAllText(file, editor.Text);
            }
            CurrentFile = file;
            if (docItem != null)
            {
                docItem.Text = Path.GetFileName(file);
            }
            ContentChanged = false;
        }
    }

    // Base of the LINQ script editors; keeps the main window, which holds the script engine.
    public class BaseScriptEditor : BaseQueryControl
    {
        protected Form parentForm;

        public override void Init(Form parent, DatabaseProvider provider, DockContainerItem docItem, IFrameworkServiceProvider ifsp, string filePath, string content)
        {
            parentForm = parent;
            base.Init(parent, provider, docItem, ifsp, filePath, content);
        }
    }
}
