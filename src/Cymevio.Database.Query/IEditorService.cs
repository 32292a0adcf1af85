using System.Windows.Forms;
using Cymevio.Common.Framework.Settings;
using Cymevio.Framework.Query;

namespace Cymevio.Database.Query
{
    /// <summary>
    /// What an editor asks of its host: paths, settings and the form it belongs to.
    /// </summary>
    public interface IEditorService
    {
        string AppPath { get; }
        EditorSettings EditorSettings { get; }
        string GetSnippetPath(QueryType qtype, string name);
        Form ParentFrame { get; }
    }
}
