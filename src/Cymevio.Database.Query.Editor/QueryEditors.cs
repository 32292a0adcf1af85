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

        public BaseQueryControl()
        {
            editor = AddChild(new TextBox { Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both });
            editor.TextChanged += (s, e) => ContentChanged = true;
        }

        public bool ContentChanged { get; set; }

        public string CurrentFile { get; protected set; } = "";

        protected virtual string FileExt => ".sql";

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

        // A project path ("../Scripts/x.sql") goes back into the project; a generated name ("SQL Query 3") asks for a file.
        public void SaveEditor()
        {
            string filter = "Script File (*" + FileExt + ")|*" + FileExt;
            string dir = Path.GetDirectoryName(CurrentFile) ?? "";
            if (dir.StartsWith(".."))
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(editor.Text)))
                {
                    ifsp.GetService<IFileSystem>().Save(ModuleName ?? "Scripts", CurrentFile, filter, ms);
                }
            }
            else
            {
                if (dir.Length == 0)
                {
                    string file = GuiUtil.SaveFile(FileExt, filter);
                    if (string.IsNullOrEmpty(file))
                    {
                        return;
                    }
                    CurrentFile = file;
                    if (docItem != null)
                    {
                        docItem.Text = Path.GetFileName(file);
                    }
                }
                File.WriteAllText(CurrentFile, editor.Text);
            }
            ContentChanged = false;
        }
    }

    public class BaseScriptEditor : BaseQueryControl
    {
    }

    public class SqlQueryControl : BaseQueryControl
    {
    }

    public class SqlShellQueryControl : BaseQueryControl
    {
    }

    public class JsonQueryControl : BaseQueryControl
    {
        protected override string FileExt => ".json";
    }

    public class LinqToDSQueryControl : BaseScriptEditor
    {
        protected override string FileExt => ".cs";
    }

    public class LinqToEFQueryControl : BaseScriptEditor
    {
        protected override string FileExt => ".csLEFscript";
    }

    public class LinqToMongoDBControl : BaseScriptEditor
    {
        protected override string FileExt => ".csLMonscript";
    }
}
