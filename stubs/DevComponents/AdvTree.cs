// Stand-in for DevComponents DotNetBar (AdvTree) written for this project: a TreeView whose TreeNodes carry Node objects.
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree {
    public enum eNodeExpandVisibility { Auto, Visible, Hidden }

    public class Cell {
        internal Cell(Node parent) { Parent = parent; }
        /// <summary>
        /// Holds only its node: unlike AdvTree's Cell, it has no text, image or other content of
        /// its own.
        /// </summary>
        public Node Parent { get; }
    }
    public class NodeConnector {
        public Color LineColor { get; set; }
    }

    public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);
    public class CellEditEventArgs : EventArgs {
        public CellEditEventArgs(Cell cell, string newText) { Cell = cell; NewText = newText; }
        public Cell Cell { get; }
        public string NewText { get; }
        public bool Cancel { get; set; }
    }
    public delegate void AdvTreeNodeEventHandler(object sender, AdvTreeNodeEventArgs e);
    public class AdvTreeNodeEventArgs : EventArgs {
        public AdvTreeNodeEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }
    public delegate void AdvTreeNodeCancelEventHandler(object sender, AdvTreeNodeCancelEventArgs e);
    public class AdvTreeNodeCancelEventArgs : EventArgs {
        public AdvTreeNodeCancelEventArgs(Node node) { Node = node; }
        public Node Node { get; }
        public bool Cancel { get; set; }
    }
    public delegate void TreeNodeMouseEventHandler(object sender, TreeNodeMouseEventArgs e);
    public class TreeNodeMouseEventArgs : EventArgs {
        public TreeNodeMouseEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    // Children of a node (or the tree's roots), mirrored into the underlying TreeNodeCollection.
    public class NodeCollection : Collection<Node> {
        internal readonly Node Owner;
        readonly TreeNodeCollection tree;
        internal NodeCollection(Node owner, TreeNodeCollection tree) { Owner = owner; this.tree = tree; }
        protected override void InsertItem(int index, Node node) {
            node.Coll?.Remove(node);
            index = Math.Min(index, Count);
            Owner?.DropDummy();
            base.InsertItem(index, node);
            node.Coll = this;
            tree.Insert(index, node.TreeNode);
            node.Attach();
        }
        protected override void RemoveItem(int index) {
            var n = this[index];
            base.RemoveItem(index);
            n.Coll = null;
            n.TreeNode.Remove();
            Owner?.CheckDummy();
        }
        protected override void ClearItems() {
            foreach (var n in this) n.Coll = null;
            base.ClearItems();
            tree.Clear();
            Owner?.CheckDummy();
        }
    }

    public class Node {
        internal readonly TreeNode TreeNode = new TreeNode();
        internal NodeCollection Coll;
        TreeNode dummy;
        Image image;
        eNodeExpandVisibility expandVisibility;
        public Node() { TreeNode.Tag = this; Nodes = new NodeCollection(this, TreeNode.Nodes); }
        public Node(string text) : this() { Text = text; }
        public string Text { get => TreeNode.Text; set => TreeNode.Text = value; }
        public string Name { get => TreeNode.Name; set => TreeNode.Name = value; }
        public object Tag { get; set; }
        public NodeCollection Nodes { get; }
        public Node Parent => Coll?.Owner;
        public Image Image { get => image; set { image = value; Attach(); } }
        public int ImageIndex { get => TreeNode.ImageIndex; set { TreeNode.ImageIndex = value; TreeNode.SelectedImageIndex = value; } }
        /// <summary>
        /// Stored only: AdvTree shows this image while the node is expanded, but here the node
        /// keeps the same image in both states.
        /// </summary>
        public int ImageExpandedIndex { get; set; } = -1;
        public eNodeExpandVisibility ExpandVisibility { get => expandVisibility; set { expandVisibility = value; CheckDummy(); } }
        /// <summary>
        /// Only a ContextMenuStrip or a ContextMenu opens on right-click in this stub (see
        /// OnMouseUp); AdvTree also accepts a DotNetBar menu item, which shows nothing here.
        /// </summary>
        public object ContextMenu { get; set; }
        public bool IsEditing => TreeNode.IsEditing;
        public event EventHandler NodeDoubleClick;
        public void Expand() => TreeNode.Expand();
        public void Collapse() => TreeNode.Collapse();
        public void ExpandAll() => TreeNode.ExpandAll();
        public void CollapseAll() => TreeNode.Collapse(false);
        public void Remove() => Coll?.Remove(this);
        public void BeginEdit() {
            if (TreeNode.TreeView == null) return;
            TreeNode.TreeView.LabelEdit = true;
            TreeNode.BeginEdit();
        }
        internal void OnDoubleClick() => NodeDoubleClick?.Invoke(this, EventArgs.Empty);
        // An empty child stands in for children not loaded yet, so the tree shows an expand glyph.
        internal void DropDummy() { dummy?.Remove(); dummy = null; }
        internal void CheckDummy() {
            if (expandVisibility == eNodeExpandVisibility.Visible && Nodes.Count == 0) { if (dummy == null) TreeNode.Nodes.Add(dummy = new TreeNode()); }
            else DropDummy();
        }
        // Puts Image into the tree's ImageList once the node is in a tree.
        internal void Attach() {
            var tv = TreeNode.TreeView;
            if (tv == null) return;
            if (image != null) {
                var il = tv.ImageList ?? (tv.ImageList = new ImageList());
                string key = "img" + image.GetHashCode();
                if (!il.Images.ContainsKey(key)) il.Images.Add(key, image);
                TreeNode.ImageKey = TreeNode.SelectedImageKey = key;
            }
            foreach (var n in Nodes) n.Attach();
        }
    }

    public class AdvTree : TreeView, ISupportInitialize {
        public AdvTree() { Nodes = new NodeCollection(null, base.Nodes); HideSelection = false; }
        public new NodeCollection Nodes { get; }
        public new Node SelectedNode { get => base.SelectedNode?.Tag as Node; set => base.SelectedNode = value?.TreeNode; }
        public new Node GetNodeAt(Point p) => base.GetNodeAt(p)?.Tag as Node;
        public new Node GetNodeAt(int x, int y) => base.GetNodeAt(x, y)?.Tag as Node;
        /// <summary>
        /// Styles, the NodeStyle properties, NodeSpacing and AntiAlias are stored only: TreeView
        /// draws the nodes as usual, while AdvTree paints them with these settings.
        /// </summary>
        public List<ElementStyle> Styles { get; } = new List<ElementStyle>();
        public ElementStyle NodeStyle { get; set; }
        public ElementStyle NodeStyleMouseOver { get; set; }
        public ElementStyle NodeStyleSelected { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public NodeConnector NodesConnector { get; set; }
        public int NodeSpacing { get; set; }
        public bool AntiAlias { get; set; }
        public bool DragDropEnabled { get; set; } = true;
        public bool DragDropNodeCopyEnabled { get; set; }
        public string LicenseKey { get; set; }
        public new event AdvTreeNodeCancelEventHandler BeforeExpand;
        public event TreeNodeMouseEventHandler NodeDoubleClick;
        public event AdvTreeNodeEventHandler AfterNodeSelect;
        public event CellEditEventHandler AfterCellEdit;
        public event EventHandler NodeDragStart;
        public event AdvTreeNodeCancelEventHandler BeforeNodeDragStart;
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e) {
            base.OnBeforeExpand(e);
            if (!(e.Node.Tag is Node n)) return;
            n.DropDummy();
            var a = new AdvTreeNodeCancelEventArgs(n);
            BeforeExpand?.Invoke(this, a);
            n.CheckDummy();
            e.Cancel = a.Cancel || n.Nodes.Count == 0;
        }
        protected override void OnAfterSelect(TreeViewEventArgs e) {
            base.OnAfterSelect(e);
            AfterNodeSelect?.Invoke(this, new AdvTreeNodeEventArgs(e.Node?.Tag as Node));
        }
        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e) {
            base.OnNodeMouseDoubleClick(e);
            if (!(e.Node.Tag is Node n)) return;
            base.SelectedNode = e.Node;
            NodeDoubleClick?.Invoke(this, new TreeNodeMouseEventArgs(n));
            n.OnDoubleClick();
        }
        protected override void OnMouseUp(MouseEventArgs e) {
            var n = e.Button == MouseButtons.Right ? GetNodeAt(e.X, e.Y) : null;
            if (n != null) SelectedNode = n;
            base.OnMouseUp(e);
            if (n?.ContextMenu is ContextMenuStrip cms) cms.Show(this, e.Location);
            else if (n?.ContextMenu is ContextMenu cm) cm.Show(this, e.Location);
        }
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e) {
            base.OnAfterLabelEdit(e);
            LabelEdit = false;
            if (!(e.Node.Tag is Node n)) return;
            var a = new CellEditEventArgs(new Cell(n), e.Label);
            AfterCellEdit?.Invoke(this, a);
            if (a.Cancel) e.CancelEdit = true;
        }
        protected override void OnItemDrag(ItemDragEventArgs e) {
            base.OnItemDrag(e);
            if (!DragDropEnabled || !((e.Item as TreeNode)?.Tag is Node n)) return;
            var a = new AdvTreeNodeCancelEventArgs(n);
            BeforeNodeDragStart?.Invoke(this, a);
            if (a.Cancel) return;
            NodeDragStart?.Invoke(n, EventArgs.Empty);
            DoDragDrop(e.Item, DragDropEffects.Move | DragDropEffects.Copy);
        }
    }
}
