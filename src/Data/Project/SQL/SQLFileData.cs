/*
 * A project file entry stored as its own serialised type; its ItemType stays File.
 */
namespace Cymevio.Database.Main.Data.Project.SQL
{
    public class SQLFileData : FileData { }
}
