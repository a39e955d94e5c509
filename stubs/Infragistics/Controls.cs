// Stand-in for the UI library's smaller controls: check editor (on CheckBox), label (on Label), status bar (on StatusStrip) and explorer bar (groups and items on a TreeView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraToggleEditorBase : CheckBox
    {
        internal UltraToggleEditorBase() { }
        public bool UseMnemonics { get { return UseMnemonic; } set { UseMnemonic = value; } }
    }

    public class UltraCheckEditor : UltraToggleEditorBase
    {
    }
}

namespace Infragistics.Win.Misc
{
    public class UltraLabel : Label
    {
    }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    public enum PanelSizingMode { Default, Adjustable = 2, Spring = 4 }

    public class UltraStatusPanel
    {
        internal readonly ToolStripStatusLabel mLabel = new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleLeft, BorderSides = ToolStripStatusLabelBorderSides.Left };
        private PanelSizingMode mSizing;
        private int mMinWidth;

        public string Key { get; set; }
        public string Text { get { return mLabel.Text; } set { mLabel.Text = value; } }

        public int MinWidth
        {
            get { return mMinWidth; }
            set { mMinWidth = value; if (mLabel.Width < value) { mLabel.AutoSize = false; mLabel.Width = value; } }
        }

        public PanelSizingMode SizingMode
        {
            get { return mSizing; }
            set { mSizing = value; mLabel.Spring = value == PanelSizingMode.Spring; }
        }
    }

    public class StatusPanelsCollection
    {
        private readonly List<UltraStatusPanel> mList = new List<UltraStatusPanel>();
        private readonly UltraStatusBar mBar;
        internal StatusPanelsCollection(UltraStatusBar bar) { mBar = bar; }

        public UltraStatusPanel this[string key] { get { return mList.Find(p => p.Key == key); } }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (UltraStatusPanel p in panels)
            {
                mList.Add(p);
                mBar.Items.Add(p.mLabel);
            }
        }
    }

    public class UltraStatusBar : StatusStrip
    {
        public UltraStatusBar() { Panels = new StatusPanelsCollection(this); SizingGrip = false; }

        public StatusPanelsCollection Panels { get; }
        /// <summary>
        /// WrapText is only stored and never read, so panel text does not wrap as it does in the
        /// library's status bar.
        /// </summary>
        public bool WrapText { get; set; }
    }
}

namespace Infragistics.Win.UltraWinExplorerBar
{
    public enum AnimationSpeed { Default, Medium = 2 }
    public enum ItemDragStyle { Default, Enabled }
    public enum GroupStyle { Default, ExplorerBarWithPresetGroupContainerAppearance = 4 }
    public enum ItemHotTrackStyle { Default, HotTrackingWithTextColorChange = 3 }

    public delegate void ItemClickEventHandler(object sender, ItemEventArgs e);

    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(UltraExplorerBarItem item) { Item = item; }
        public UltraExplorerBarItem Item { get; }
    }

    public class ItemAppearances
    {
        internal ItemAppearances() { }
        public Appearance Appearance { get; } = new Appearance();
    }

    public class UltraExplorerBarItemSettings
    {
        internal UltraExplorerBarItemSettings() { }
        public ItemAppearances AppearancesSmall { get; } = new ItemAppearances();
        public ItemDragStyle AllowDragCopy { get; set; }
        public ItemDragStyle AllowDragMove { get; set; }
        public DefaultableBoolean AllowEdit { get; set; }
        public UIElementBorderStyle HotTrackBorderStyle { get; set; }
        public DefaultableBoolean HotTracking { get; set; }
        public ItemHotTrackStyle HotTrackStyle { get; set; }
    }

    public class UltraExplorerBarGroupSettings
    {
        internal UltraExplorerBarGroupSettings() { }
        public DefaultableBoolean AllowDrag { get; set; }
        public DefaultableBoolean AllowEdit { get; set; }
        public DefaultableBoolean AllowItemDrop { get; set; }
        public DefaultableBoolean AllowItemUncheck { get; set; }
        public GroupStyle Style { get; set; }
    }

    public class UltraExplorerBarItem
    {
        internal UltraExplorerBarGroup mGroup;
        internal TreeNode mNode;
        private string mText = "";
        private string mToolTip;

        public object Tag { get; set; }
        public string Text { get { return mText; } set { mText = value ?? ""; if (mNode != null) mNode.Text = mText; } }
        public string ToolTipText { get { return mToolTip; } set { mToolTip = value; if (mNode != null) mNode.ToolTipText = value ?? ""; } }
        public UltraExplorerBarItemSettings Settings { get; } = new UltraExplorerBarItemSettings();
        public UIElement UIElement { get { return new UIElement(mNode != null && mNode.TreeView != null ? mNode.Bounds : Rectangle.Empty) { Control = mNode?.TreeView }; } }
        public override string ToString() { return Text; }
    }

    public class UltraExplorerBarItemsCollection : IEnumerable<UltraExplorerBarItem>, IEnumerable
    {
        private readonly List<UltraExplorerBarItem> mList = new List<UltraExplorerBarItem>();
        private readonly UltraExplorerBarGroup mGroup;
        internal UltraExplorerBarItemsCollection(UltraExplorerBarGroup group) { mGroup = group; }

        public int Count { get { return mList.Count; } }

        public UltraExplorerBarItem Add(UltraExplorerBarItem item)
        {
            item.mGroup = mGroup;
            mList.Add(item);
            mGroup.mBar?.Rebuild();
            return item;
        }

        public void Remove(UltraExplorerBarItem item)
        {
            if (!mList.Remove(item))
                return;
            item.mGroup = null;
            mGroup.mBar?.Rebuild();
        }
        public IEnumerator<UltraExplorerBarItem> GetEnumerator() { return mList.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraExplorerBarGroup
    {
        internal UltraExplorerBar mBar;
        private string mText = "";
        private bool mVisible = true;

        public UltraExplorerBarGroup() { Items = new UltraExplorerBarItemsCollection(this); }

        public string Key { get; set; }
        public UltraExplorerBarItemsCollection Items { get; }
        public string Text { get { return mText; } set { mText = value ?? ""; mBar?.Rebuild(); } }
        public bool Visible { get { return mVisible; } set { if (mVisible != value) { mVisible = value; mBar?.Rebuild(); } } }
        public override string ToString() { return Text; }
    }

    public class UltraExplorerBarGroupsCollection : IEnumerable<UltraExplorerBarGroup>, IEnumerable
    {
        private readonly List<UltraExplorerBarGroup> mList = new List<UltraExplorerBarGroup>();
        private readonly UltraExplorerBar mBar;
        internal UltraExplorerBarGroupsCollection(UltraExplorerBar bar) { mBar = bar; }

        public UltraExplorerBarGroup this[string key]
        {
            get
            {
                UltraExplorerBarGroup g = mList.Find(x => x.Key == key);
                if (g == null)
                    throw new KeyNotFoundException("Key not found: " + key);
                return g;
            }
        }
        public void AddRange(UltraExplorerBarGroup[] groups)
        {
            foreach (UltraExplorerBarGroup g in groups)
            {
                g.mBar = mBar;
                mList.Add(g);
            }
            mBar.Rebuild();
        }
        public IEnumerator<UltraExplorerBarGroup> GetEnumerator() { return mList.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // Groups are bold top-level nodes of a tree, their items the nodes below them.
    public class UltraExplorerBar : Control, ISupportInitialize
    {
        private readonly TreeView mTree;
        private readonly ImageList mImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private UltraExplorerBarItem mActive;
        private int mUpdate;

        public UltraExplorerBar()
        {
            Groups = new UltraExplorerBarGroupsCollection(this);
            mTree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ShowLines = false, ShowRootLines = false, FullRowSelect = true, ShowNodeToolTips = true, ImageList = mImages, BorderStyle = BorderStyle.None };
            mTree.AfterSelect += (s, e) =>
            {
                if (e.Node?.Tag is UltraExplorerBarItem item)
                {
                    mActive = item;
                    if (e.Action != TreeViewAction.Unknown)
                        ItemClick?.Invoke(this, new ItemEventArgs(item));
                }
            };
            mTree.NodeMouseClick += (s, e) =>
            {
                if (e.Node?.Tag is UltraExplorerBarItem item && e.Node == mTree.SelectedNode && e.Button == MouseButtons.Left)
                    ItemClick?.Invoke(this, new ItemEventArgs(item));
            };
            mTree.MouseUp += (s, e) => OnMouseUp(e);
            mTree.KeyUp += (s, e) => OnKeyUp(e);
            Controls.Add(mTree);
        }

        public UltraExplorerBarGroupsCollection Groups { get; }
        /// <summary>
        /// These settings objects are only stored: Rebuild reads nothing from them, and from an
        /// item's own settings it reads just the small-appearance image. Editing, dragging, item
        /// drop, unchecking, hot tracking and group styles therefore have no effect here, unlike
        /// the library's explorer bar, where they change how groups and items behave.
        /// </summary>
        public UltraExplorerBarGroupSettings GroupSettings { get; } = new UltraExplorerBarGroupSettings();
        public UltraExplorerBarItemSettings ItemSettings { get; } = new UltraExplorerBarItemSettings();
        /// <summary>
        /// These four options are stored and never read, so focus handling, animation speed, group
        /// reordering and the default context menu stay as the plain tree behaves, unlike the
        /// library's explorer bar, which acts on them.
        /// </summary>
        public DefaultableBoolean AcceptsFocus { get; set; }
        public AnimationSpeed AnimationSpeed { get; set; }
        public bool NavigationAllowGroupReorder { get; set; }
        public bool ShowDefaultContextMenu { get; set; }

        public event ItemClickEventHandler ItemClick;

        public UltraExplorerBarItem ActiveItem
        {
            get { return mActive != null && mActive.mGroup != null ? mActive : null; }
            set
            {
                mActive = value;
                if (value?.mNode != null && value.mNode.TreeView == mTree)
                    mTree.SelectedNode = value.mNode;
            }
        }

        public UltraExplorerBarItem ItemFromPoint(Point point)
        {
            TreeNode node = mTree.GetNodeAt(point);
            return node?.Tag as UltraExplorerBarItem;
        }

        void ISupportInitialize.BeginInit() { mUpdate++; }
        void ISupportInitialize.EndInit() { if (mUpdate > 0) mUpdate--; Rebuild(); }

        internal void Rebuild()
        {
            if (mUpdate > 0)
                return;
            mTree.BeginUpdate();
            try
            {
                mTree.Nodes.Clear();
                mImages.Images.Clear();
                foreach (UltraExplorerBarGroup g in Groups)
                {
                    foreach (UltraExplorerBarItem item in g.Items)
                        item.mNode = null;
                    if (!g.Visible)
                        continue;
                    TreeNode gn = new TreeNode(g.Text) { Tag = g, NodeFont = new Font(Font, FontStyle.Bold) };
                    foreach (UltraExplorerBarItem item in g.Items)
                    {
                        TreeNode n = new TreeNode(item.Text) { Tag = item, ToolTipText = item.ToolTipText ?? "" };
                        Image img = item.Settings.AppearancesSmall.Appearance.GetImage(null);
                        if (img != null)
                        {
                            mImages.Images.Add(img);
                            n.ImageIndex = n.SelectedImageIndex = mImages.Images.Count - 1;
                        }
                        item.mNode = n;
                        gn.Nodes.Add(n);
                    }
                    mTree.Nodes.Add(gn);
                    gn.Expand();
                }
                if (mActive?.mNode != null)
                    mTree.SelectedNode = mActive.mNode;
            }
            finally
            {
                mTree.EndUpdate();
            }
        }
    }
}
