// Stand-in for the UI library's tree control, built on the Windows Forms TreeView (nodes keyed, with data keys, overrides and left images).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinTree
{
    public enum SelectType { Default, Extended = 4, ExtendedAutoDrag }
    public enum NodeDoubleClickAction { Default, ToggleExpansion = 2 }
    public enum TipStyleNode { Default, Hide = 2 }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);
    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);
    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);
    public delegate void ValidateLabelEditEventHandler(object sender, ValidateLabelEditEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node) { TreeNode = node; }
        public UltraTreeNode TreeNode { get; }
    }

    public class CancelableNodeEventArgs : NodeEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node) : base(node) { }
        public bool Cancel { get; set; }
    }

    public class ValidateLabelEditEventArgs : EventArgs
    {
        public ValidateLabelEditEventArgs(UltraTreeNode node, string labelEditText) { Node = node; LabelEditText = labelEditText; }
        public UltraTreeNode Node { get; }
        public string LabelEditText { get; set; }
        public bool Cancel { get; set; }
    }

    public class SelectEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the library's SelectEventArgs, which reports the nodes that became selected,
        /// these arguments carry nothing, so handlers must read the tree's SelectedNodes instead.
        /// </summary>
        public SelectEventArgs() { }
    }

    public class Override
    {
        internal Override() { }
        public DefaultableBoolean LabelEdit { get; set; }
        public SelectType SelectionType { get; set; }
        public NodeDoubleClickAction NodeDoubleClickAction { get; set; }
        /// <summary>
        /// NodeSpacingBefore and NodeSpacingAfter are only stored; nothing in this stub reads them.
        /// The library adds that much space before and after each node.
        /// </summary>
        public int NodeSpacingBefore { get; set; }
        public int NodeSpacingAfter { get; set; }
        public TipStyleNode TipStyleNode { get; set; }
        public Appearance NodeAppearance { get; } = new Appearance();
        public Appearance ExpandedNodeAppearance { get; } = new Appearance();
    }

    public class OverridesCollection
    {
        private readonly Dictionary<int, Override> mLevels = new Dictionary<int, Override>();
        internal OverridesCollection() { }
        public Override this[int level]
        {
            get
            {
                if (!mLevels.TryGetValue(level, out Override o))
                    mLevels[level] = o = new Override();
                return o;
            }
        }
        internal int Count { get { return mLevels.Count; } }
    }

    /// <summary>
    /// This column set is empty in the stub, while the library's holds the columns that a
    /// column-based node layout shows.
    /// </summary>
    public class UltraTreeColumnSet
    {
    }

    public class ColumnSettings
    {
        internal ColumnSettings() { }
        public UltraTreeColumnSet RootColumnSet { get; set; }
    }

    // The images left of a node's text; the first one is the node's image.
    public class LeftImagesCollection
    {
        private readonly List<object> mList = new List<object>();
        private readonly UltraTreeNode mNode;
        internal LeftImagesCollection(UltraTreeNode node) { mNode = node; }

        internal int Count { get { return mList.Count; } }
        internal object this[int index] { get { return mList[index]; } }
        public void Add(object image) { mList.Add(image); mNode.UpdateImage(); }
        public void Clear() { mList.Clear(); mNode.UpdateImage(); }
    }

    public class UltraTreeNode : TreeNode
    {
        public UltraTreeNode() { Override = new Override(); LeftImages = new LeftImagesCollection(this); }
        public UltraTreeNode(string key) : this() { Name = key ?? ""; }
        public UltraTreeNode(string key, string text) : this(key) { Text = text; }

        public object DataKey { get; set; }
        public Override Override { get; }
        public LeftImagesCollection LeftImages { get; }
        public new TreeNodesCollection Nodes { get { return new TreeNodesCollection(base.Nodes); } }
        public new UltraTreeNode Parent { get { return base.Parent as UltraTreeNode; } }
        public new UltraTreeNode NextVisibleNode { get { return base.NextVisibleNode as UltraTreeNode; } }
        private UltraTree Control { get { return TreeView as UltraTree; } }
        public bool IsRootLevelNode { get { return base.Parent == null; } }

        public bool Expanded
        {
            get { return IsExpanded; }
            set { if (value) Expand(); else Collapse(); }
        }

        public bool Selected
        {
            get { return TreeView != null && (TreeView.SelectedNode == this || (Control != null && Control.SelectedNodes.Contains(this))); }
            set
            {
                if (TreeView == null)
                    return;
                if (value)
                {
                    // Selecting by code raises the selection event at once, so the tree's window is made first.
                    if (!TreeView.IsHandleCreated)
                        TreeView.Handle.ToString();
                    TreeView.SelectedNode = this;
                }
                else
                    Control?.SelectedNodes.Remove(this);
            }
        }

        /// <summary>
        /// The scrollHorizontally argument is ignored here, and EnsureVisible decides all
        /// scrolling. The library's overload uses the argument to say whether to scroll sideways
        /// too.
        /// </summary>
        public void BringIntoView(bool scrollHorizontally) { EnsureVisible(); }

        public bool IsAncestorOf(UltraTreeNode node)
        {
            for (TreeNode p = node?.Parent; p != null; p = p.Parent)
            {
                if (p == this)
                    return true;
            }
            return false;
        }

        // The node shows the first left image, or else its node appearance image (expanded or not).
        internal void UpdateImage()
        {
            object image = LeftImages.Count > 0 ? LeftImages[0] : (IsExpanded && Override.ExpandedNodeAppearance.Image != null ? Override.ExpandedNodeAppearance.Image : Override.NodeAppearance.Image);
            if (image is int index)
            {
                ImageIndex = index;
                SelectedImageIndex = index;
            }
            else if (image is string key)
            {
                ImageKey = key;
                SelectedImageKey = key;
            }
            else if (image is Image img && TreeView?.ImageList != null)
            {
                int i = TreeView.ImageList.Images.IndexOf(img);
                if (i < 0)
                {
                    TreeView.ImageList.Images.Add(img);
                    i = TreeView.ImageList.Images.Count - 1;
                }
                ImageIndex = SelectedImageIndex = i;
            }
        }
    }

    public class NodeEnumerator : IEnumerator<UltraTreeNode>
    {
        private readonly List<UltraTreeNode> mList;
        private int mIndex = -1;
        internal NodeEnumerator(IEnumerable<UltraTreeNode> nodes) { mList = nodes.ToList(); }
        public UltraTreeNode Current { get { return mList[mIndex]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++mIndex < mList.Count; }
        void IEnumerator.Reset() { mIndex = -1; }
        void IDisposable.Dispose() { }
    }

    public class TreeNodesCollection : IEnumerable<UltraTreeNode>, IEnumerable
    {
        private readonly TreeNodeCollection mNodes;
        internal TreeNodesCollection(TreeNodeCollection nodes) { mNodes = nodes; }

        public int Count { get { return mNodes.Count; } }
        public UltraTreeNode this[int index] { get { return (UltraTreeNode)mNodes[index]; } }
        public UltraTreeNode this[string key] { get { return mNodes[key] as UltraTreeNode; } }
        public UltraTreeNode Add(UltraTreeNode node) { mNodes.Add(node); node.UpdateImage(); return node; }
        public UltraTreeNode Add(string key, string text) { return Add(new UltraTreeNode(key, text)); }
        public UltraTreeNode Insert(int index, UltraTreeNode node) { mNodes.Insert(index, node); node.UpdateImage(); return node; }
        // Emptied, the tree has no selected node left (Mono's tree would keep the removed one).
        public void Clear()
        {
            TreeView tree = mNodes.Count > 0 ? mNodes[0].TreeView : null;
            mNodes.Clear();
            if (tree != null && tree.SelectedNode != null && tree.SelectedNode.TreeView != tree)
                tree.SelectedNode = null;
        }

        public NodeEnumerator GetEnumerator() { return new NodeEnumerator(mNodes.Cast<UltraTreeNode>()); }
        IEnumerator<UltraTreeNode> IEnumerable<UltraTreeNode>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // The tree's selection: the selected node, plus the nodes added with Ctrl/Shift-click when extended selection is on.
    public class SelectedNodesCollection : IEnumerable<UltraTreeNode>, IEnumerable
    {
        internal readonly List<UltraTreeNode> mList = new List<UltraTreeNode>();
        private readonly UltraTree mTree;
        internal SelectedNodesCollection(UltraTree tree) { mTree = tree; }

        // Nodes taken out of the tree leave its selection.
        private List<UltraTreeNode> Live { get { mList.RemoveAll(n => mTree != null && n.TreeView != mTree); return mList; } }
        public int Count { get { return Live.Count; } }
        public UltraTreeNode this[int index] { get { return Live[index]; } }
        internal bool Contains(UltraTreeNode node) { return mList.Contains(node); }
        internal void Add(UltraTreeNode node) { if (!mList.Contains(node)) { mList.Add(node); mTree?.PaintSelection(node, true); } }
        internal void Remove(UltraTreeNode node) { if (mList.Remove(node)) mTree?.PaintSelection(node, false); }
        public void Clear() { foreach (UltraTreeNode n in mList.ToList()) Remove(n); }
        public IEnumerator<UltraTreeNode> GetEnumerator() { return Live.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraTree : TreeView, System.ComponentModel.ISupportInitialize
    {
        private readonly SelectedNodesCollection mSelected;
        private int mUpdate;

        // The designer's initialization holds drawing back as an update does.
        void System.ComponentModel.ISupportInitialize.BeginInit() { BeginUpdate(); }
        void System.ComponentModel.ISupportInitialize.EndInit() { EndUpdate(); }

        public UltraTree()
        {
            mSelected = new SelectedNodesCollection(this);
            Override = new Override();
            LabelEdit = true;   // edits start only where Override.LabelEdit allows them
        }

        public new TreeNodesCollection Nodes { get { return new TreeNodesCollection(base.Nodes); } }
        public SelectedNodesCollection SelectedNodes { get { return mSelected; } }
        public Override Override { get; }
        public OverridesCollection NodeLevelOverrides { get; } = new OverridesCollection();
        public ColumnSettings ColumnSettings { get; } = new ColumnSettings();
        public string SettingsKey { get; set; }
        public new UltraTreeNode TopNode { get { return base.TopNode as UltraTreeNode; } set { base.TopNode = value; } }

        public UltraTreeNode ActiveNode
        {
            // A node taken out of the tree is no longer its active node (Mono's tree keeps pointing at it).
            get { UltraTreeNode node = SelectedNode as UltraTreeNode; return node != null && node.TreeView == this ? node : null; }
            set { SelectedNode = value; }
        }

        public new event AfterNodeSelectEventHandler AfterSelect;
        public new event AfterNodeChangedEventHandler AfterLabelEdit;
        public new event BeforeNodeChangedEventHandler BeforeLabelEdit;
        public event ValidateLabelEditEventHandler ValidateLabelEdit;
        public event EventHandler SelectionDragStart;

        public new void BeginUpdate() { mUpdate++; base.BeginUpdate(); }
        public new void EndUpdate() { if (mUpdate > 0) mUpdate--; base.EndUpdate(); }

        public UltraTreeNode GetNodeFromPoint(Point point) { return GetNodeAt(point) as UltraTreeNode; }
        public UltraTreeNode GetNodeFromPoint(int x, int y) { return GetNodeAt(x, y) as UltraTreeNode; }

        internal void PaintSelection(UltraTreeNode node, bool selected)
        {
            node.BackColor = selected && node != SelectedNode ? SystemColors.Highlight : Color.Empty;
            node.ForeColor = selected && node != SelectedNode ? SystemColors.HighlightText : Color.Empty;
        }

        private bool ExtendedSelection
        {
            get
            {
                SelectType t = NodeLevelOverrides.Count > 0 && NodeLevelOverrides[0].SelectionType != SelectType.Default ? NodeLevelOverrides[0].SelectionType : Override.SelectionType;
                return t == SelectType.Extended || t == SelectType.ExtendedAutoDrag;
            }
        }

        private bool mCreatingHandle;

        // Windows Forms selects the first node when the tree's window is made; nobody chose it, so no selection event follows.
        protected override void CreateHandle()
        {
            mCreatingHandle = true;
            try { base.CreateHandle(); }
            finally { mCreatingHandle = false; }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (mCreatingHandle)
                return;
            UltraTreeNode node = e.Node as UltraTreeNode;
            bool extend = ExtendedSelection && (ModifierKeys & Keys.Control) != 0;
            if (!extend)
                mSelected.Clear();
            if (node != null)
                mSelected.Add(node);
            AfterSelect?.Invoke(this, new SelectEventArgs());
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            if (Override.LabelEdit != DefaultableBoolean.True)
            {
                e.CancelEdit = true;
                return;
            }
            CancelableNodeEventArgs args = new CancelableNodeEventArgs(e.Node as UltraTreeNode);
            BeforeLabelEdit?.Invoke(this, args);
            e.CancelEdit = args.Cancel;
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (e.Label != null)
            {
                ValidateLabelEditEventArgs v = new ValidateLabelEditEventArgs(node, e.Label);
                ValidateLabelEdit?.Invoke(this, v);
                if (v.Cancel)
                {
                    e.CancelEdit = true;
                    AfterLabelEdit?.Invoke(this, new NodeEventArgs(node));
                    return;
                }
                // The node holds the new text before the handlers read it (Windows Forms would set it only afterwards).
                e.CancelEdit = true;
                if (node != null)
                    node.Text = v.LabelEditText;
            }
            AfterLabelEdit?.Invoke(this, new NodeEventArgs(node));
        }

        // A node shows its expanded image while open.
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            (e.Node as UltraTreeNode)?.UpdateImage();
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            (e.Node as UltraTreeNode)?.UpdateImage();
        }

        private UltraTreeNode mPressedNode;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            mPressedNode = GetNodeFromPoint(e.Location);
            // A click on the selected node begins a label edit only where edits are on: Mono's tree ends a refused edit by
            // running the queued messages in the middle of the click, and one of them may rebuild the nodes under it.
            LabelEdit = Override.LabelEdit == DefaultableBoolean.True;
            base.OnMouseDown(e);
        }

        // A drag takes the node that was pressed (Mono's tree names the node under the pointer once it has moved away).
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(mPressedNode != null ? new ItemDragEventArgs(e.Button, mPressedNode) : e);
            SelectionDragStart?.Invoke(this, EventArgs.Empty);
        }
    }
}
