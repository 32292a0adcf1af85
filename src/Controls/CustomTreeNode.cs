using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Controls
{
    // Explorer tree node: project nodes carry a NodeType, server nodes a DbObjectType.
    public class CustomTreeNode : DevComponents.AdvTree.Node
    {
        public enum NodeType { Project, Connection, CustomFolder, CustomFile, SQLFile, Host }

        public CustomTreeNode(string text, NodeType type) : base(text)
        {
            ExplorerNodeType = type;
        }

        public CustomTreeNode(string text, DbObjectType type) : base(text)
        {
            TreeNodeType = type;
        }

        public NodeType ExplorerNodeType { get; set; }

        public DbObjectType TreeNodeType { get; set; }
    }

    public class DbTreeNode
    {
        // Values are the 1-based filter indexes of ApplicationManager.ImportData's file filter.
        public enum NodeType { None = 0, FileCsv = 7, FileXml = 9, FileExcel = 10 }
    }
}
