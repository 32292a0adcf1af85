/*
 * Editor tab contract: tracks unsaved edits and its file, and saves.
 */
namespace Cymevio.Database.Query.Editor
{
    public interface IQueryEditor
    {
        bool ContentChanged { get; set; }
        string CurrentFile { get; set; }
        void SaveEditor();
    }
}
