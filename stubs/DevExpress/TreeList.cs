// Stand-in for the third-party tree list control (DevExpress.XtraTreeList): a Windows Forms control that paints rows with columns, check boxes and expand glyphs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    public class ObjectInfoArgs
    {
        public ObjectState State { get; set; }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private bool mVisible = true;
        private int mWidth = 150;

        internal TreeList Owner { get; set; }
        public int AbsoluteIndex { get; internal set; }
        public string Caption { get; set; }
        public bool Visible { get { return mVisible; } set { mVisible = value; Owner?.Invalidate(); } }
        public int VisibleIndex { get; set; }
        public int Width { get { return mWidth; } set { mWidth = Math.Max(10, value); Owner?.Invalidate(); } }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly List<TreeListColumn> mColumns = new List<TreeListColumn>();
        private readonly TreeList mOwner;

        internal TreeListColumnCollection(TreeList owner) { mOwner = owner; }

        public int Count { get { return mColumns.Count; } }
        public TreeListColumn this[int index] { get { return mColumns[index]; } }

        public TreeListColumn Add()
        {
            // Columns.Add() here gives a column that is already visible, with VisibleIndex equal
            // to its position. In DevExpress, a column added this way stays hidden (VisibleIndex
            // -1) until Visible is set to true.
            TreeListColumn c = new TreeListColumn { Owner = mOwner, AbsoluteIndex = mColumns.Count, VisibleIndex = mColumns.Count };
            mColumns.Add(c);
            mOwner.Invalidate();
            return c;
        }

        internal List<TreeListColumn> VisibleColumns()
        {
            List<TreeListColumn> r = mColumns.FindAll(c => c.Visible);
            r.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
            return r;
        }

        public IEnumerator<TreeListColumn> GetEnumerator() { return mColumns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly List<object> mValues = new List<object>();
        private bool mExpanded, mChecked, mVisible = true;

        internal TreeListNode(TreeList owner, TreeListNode parent, object[] values, object tag)
        {
            TreeList = owner;
            ParentNode = parent;
            Tag = tag;
            Nodes = new TreeListNodes(owner, this);
            if (values != null)
                mValues.AddRange(values);
        }

        public TreeList TreeList { get; private set; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; private set; }
        public object Tag { get; set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public bool Visible { get { return mVisible; } set { mVisible = value; TreeList.Invalidate(); } }
        public bool Checked { get { return mChecked; } set { mChecked = value; TreeList.Invalidate(); } }
        /// <summary>
        /// This stub keeps only a checked flag, so setting CheckState.Indeterminate stores Checked
        /// and reads back as Checked. DevExpress keeps the indeterminate state as its own third
        /// value.
        /// </summary>
        public CheckState CheckState { get { return mChecked ? CheckState.Checked : CheckState.Unchecked; } set { Checked = value != CheckState.Unchecked; } }

        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                if (mExpanded == value)
                    return;
                mExpanded = value;
                TreeList.OnExpandedChanged(this);
            }
        }

        public object GetValue(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < mValues.Count ? mValues[columnIndex] : null;
        }

        public void SetValue(int columnIndex, object value)
        {
            while (mValues.Count <= columnIndex)
                mValues.Add(null);
            mValues[columnIndex] = value;
            TreeList.Invalidate();
        }

        public string GetDisplayText(int columnIndex)
        {
            object v = GetValue(columnIndex);
            return v == null ? "" : v.ToString();
        }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> mNodes = new List<TreeListNode>();
        private readonly TreeList mOwner;

        internal TreeListNodes(TreeList owner, TreeListNode parent)
        {
            mOwner = owner;
            ParentNode = parent;
        }

        public TreeListNode ParentNode { get; private set; }
        public int Count { get { return mNodes.Count; } }
        public TreeListNode this[int index] { get { return mNodes[index]; } }
        public IEnumerator<TreeListNode> GetEnumerator() { return ((IEnumerable<TreeListNode>)mNodes.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal void Add(TreeListNode node)
        {
            mNodes.Add(node);
            mOwner.Invalidate();
        }

        public void Remove(TreeListNode node)
        {
            if (mNodes.Remove(node))
                mOwner.OnNodeRemoved(node);
        }

        public void RemoveAt(int index)
        {
            Remove(mNodes[index]);
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; private set; }
    }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; CanCheck = true; }
        public CheckState PrevState { get; private set; }
        public CheckState State { get; set; }
        public bool CanCheck { get; set; }
    }
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        /// <summary>
        /// These args carry only the newly focused node. DevExpress's FocusedNodeChangedEventArgs
        /// also exposes the previously focused node as OldNode.
        /// </summary>
        public FocusedNodeChangedEventArgs(TreeListNode node) : base(node) { }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
    }

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class CustomDrawNodeCheckBoxEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCheckBoxEventArgs(TreeListNode node, Graphics g, Rectangle bounds) : base(node) { Graphics = g; Bounds = bounds; ObjectArgs = new ObjectInfoArgs(); }
        public Graphics Graphics { get; private set; }
        public Rectangle Bounds { get; private set; }
        public ObjectInfoArgs ObjectArgs { get; private set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);

    public enum HitInfoType { None, Row, Button, NodeCheckBox, Cell, Column }

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public HitInfoType HitInfoType { get; internal set; }
    }

    /// <summary>
    /// Neither option is read anywhere in this stub, and no in-place editor is ever opened. In
    /// DevExpress, with Editable true, cells can be edited in place.
    /// </summary>
    public class TreeListOptionsBehavior { public bool Editable { get; set; } = true; public bool ImmediateEditor { get; set; } = true; }
    /// <summary>
    /// EnableColumnMenu is never read here, and right-clicking a column header shows nothing.
    /// DevExpress shows its column header menu when this is true.
    /// </summary>
    public class TreeListOptionsMenu { public bool EnableColumnMenu { get; set; } = true; }
    public class TreeListOptionsSelection { public bool EnableAppearanceFocusedCell { get; set; } = true; }
    public class TreeListOptionsView
    {
        public bool ShowCheckBoxes { get; set; }
        public bool ShowHorzLines { get; set; } = true;
        /// <summary>
        /// ShowIndicator is never read, and no indicator column is painted at the left. DevExpress
        /// draws one by default, since the default is true.
        /// </summary>
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumns { get; set; } = true;
    }
    /// <summary>
    /// These look-and-feel settings are stored but never read. Painting in this stub always uses
    /// system colors, unlike DevExpress, where they choose the skin or theme.
    /// </summary>
    public class UserLookAndFeel { public bool UseDefaultLookAndFeel { get; set; } = true; public bool UseWindowsXPTheme { get; set; } }

    public class TreeListResourceCache
    {
        public int LevelWidth { get { return 18; } }
        public Brush TreeLineBrush { get { return SystemBrushes.ControlDark; } }
    }

    public class TreeListViewInfo
    {
        public TreeListResourceCache RC { get; } = new TreeListResourceCache();
    }

    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly TreeList mOwner;
        internal TreeListMultiSelection(TreeList owner) { mOwner = owner; }
        /// <summary>
        /// Selection here can only ever be the focused node, so Count is 0 or 1. DevExpress keeps a
        /// separate list that can hold many nodes when multi-select is enabled.
        /// </summary>
        public int Count { get { return mOwner.FocusedNode != null ? 1 : 0; } }
        public TreeListNode this[int index] { get { if (index != 0 || mOwner.FocusedNode == null) throw new ArgumentOutOfRangeException("index"); return mOwner.FocusedNode; } }
        public IEnumerator<TreeListNode> GetEnumerator() { if (mOwner.FocusedNode != null) yield return mOwner.FocusedNode; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TreeList : Control, ISupportInitialize
    {
        private const int HeaderHeight = 20;
        private TreeListNode mFocusedNode;
        private int mUpdateCount, mTopRow;
        private readonly VScrollBar mScroll = new VScrollBar();

        public TreeList()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            mScroll.Dock = DockStyle.Right;
            mScroll.Visible = false;
            mScroll.ValueChanged += (s, e) => { mTopRow = mScroll.Value; Invalidate(); };
            Controls.Add(mScroll);
        }

        public TreeListNodes Nodes { get; private set; }
        public TreeListColumnCollection Columns { get; private set; }
        public TreeListMultiSelection Selection { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public TreeListViewInfo ViewInfo { get; } = new TreeListViewInfo();

        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event NodeEventHandler AfterExpand;
        public event CheckNodeEventHandler BeforeCheckNode;
        public event NodeEventHandler AfterCheckNode;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }
        public void BeginUpdate() { mUpdateCount++; }
        public void EndUpdate() { if (mUpdateCount > 0 && --mUpdateCount == 0) Invalidate(); }
        public void BeginUnboundLoad() { BeginUpdate(); }
        public void EndUnboundLoad() { EndUpdate(); }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            return AppendNode(nodeData, parentNode, null);
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            TreeListNode n = new TreeListNode(this, parentNode, nodeData as object[] ?? new[] { nodeData }, tag);
            (parentNode != null ? parentNode.Nodes : Nodes).Add(n);
            return n;
        }

        public TreeListNode FocusedNode
        {
            get { return mFocusedNode; }
            set
            {
                if (mFocusedNode == value)
                    return;
                mFocusedNode = value;
                for (TreeListNode p = value != null ? value.ParentNode : null; p != null; p = p.ParentNode)
                    p.Expanded = true;
                ScrollToFocused();
                Invalidate();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(value));
            }
        }

        public void CheckAll()
        {
            foreach (TreeListNode n in AllNodes(Nodes, false))
                n.Checked = true;
        }

        // Expands the nodes above the level so those of the level are shown; level 0 shows the roots only.
        public void ExpandToLevel(int level)
        {
            foreach (TreeListNode n in AllNodes(Nodes, false))
                n.Expanded = n.Level < level;
        }

        public void MoveNextVisible()
        {
            List<TreeListNode> rows = VisibleRows();
            int i = rows.IndexOf(mFocusedNode);
            if (i + 1 < rows.Count)
                FocusedNode = rows[i + 1];
        }

        public void MovePrevVisible()
        {
            List<TreeListNode> rows = VisibleRows();
            int i = rows.IndexOf(mFocusedNode);
            if (i > 0)
                FocusedNode = rows[i - 1];
        }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            TreeListHitInfo hi = new TreeListHitInfo();
            int top = OptionsView.ShowColumns ? HeaderHeight : 0;
            if (pt.Y < top)
            {
                hi.HitInfoType = HitInfoType.Column;
                hi.Column = ColumnAt(pt.X);
                return hi;
            }
            List<TreeListNode> rows = VisibleRows();
            int row = (pt.Y - top) / RowHeight + mTopRow;
            if (row < 0 || row >= rows.Count)
                return hi;
            TreeListNode n = rows[row];
            hi.Node = n;
            hi.Column = ColumnAt(pt.X);
            int indent = n.Level * ViewInfo.RC.LevelWidth;
            if (pt.X >= indent && pt.X < indent + ViewInfo.RC.LevelWidth)
                hi.HitInfoType = n.HasChildren ? HitInfoType.Button : HitInfoType.Row;
            else if (OptionsView.ShowCheckBoxes && pt.X >= indent + ViewInfo.RC.LevelWidth && pt.X < indent + 2 * ViewInfo.RC.LevelWidth)
                hi.HitInfoType = HitInfoType.NodeCheckBox;
            else
                hi.HitInfoType = HitInfoType.Cell;
            return hi;
        }

        private int RowHeight { get { return Math.Max(18, Font.Height + 4); } }

        private TreeListColumn ColumnAt(int x)
        {
            int left = 0;
            foreach (TreeListColumn c in Columns.VisibleColumns())
            {
                if (x >= left && x < left + c.Width)
                    return c;
                left += c.Width;
            }
            return null;
        }

        internal static IEnumerable<TreeListNode> AllNodes(TreeListNodes nodes, bool shownOnly)
        {
            foreach (TreeListNode n in nodes)
            {
                if (shownOnly && !n.Visible)
                    continue;
                yield return n;
                if (!shownOnly || n.Expanded)
                    foreach (TreeListNode c in AllNodes(n.Nodes, shownOnly))
                        yield return c;
            }
        }

        internal List<TreeListNode> VisibleRows()
        {
            return new List<TreeListNode>(AllNodes(Nodes, true));
        }

        internal void OnExpandedChanged(TreeListNode node)
        {
            Invalidate();
            if (node.Expanded)
                AfterExpand?.Invoke(this, new NodeEventArgs(node));
            else
            {
                for (TreeListNode f = mFocusedNode; f != null; f = f.ParentNode)
                    if (f.ParentNode == node)
                    {
                        FocusedNode = node;
                        break;
                    }
            }
        }

        internal void OnNodeRemoved(TreeListNode node)
        {
            for (TreeListNode f = mFocusedNode; f != null; f = f.ParentNode)
                if (f == node)
                {
                    FocusedNode = null;
                    break;
                }
            Invalidate();
        }

        // A check box toggled by the user: BeforeCheckNode may refuse it, AfterCheckNode reports it.
        private void ToggleCheck(TreeListNode n)
        {
            CheckState prev = n.CheckState;
            CheckNodeEventArgs e = new CheckNodeEventArgs(n, prev, prev == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            BeforeCheckNode?.Invoke(this, e);
            if (!e.CanCheck)
                return;
            n.CheckState = e.State;
            AfterCheckNode?.Invoke(this, new NodeEventArgs(n));
        }

        private void ScrollToFocused()
        {
            int i = VisibleRows().IndexOf(mFocusedNode);
            if (i < 0)
                return;
            int shown = Math.Max(1, (ClientSize.Height - (OptionsView.ShowColumns ? HeaderHeight : 0)) / RowHeight);
            if (i < mTopRow)
                mTopRow = i;
            else if (i >= mTopRow + shown)
                mTopRow = i - shown + 1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            TreeListHitInfo hi = CalcHitInfo(e.Location);
            // A click on the column header gives a hit with no node, so it does nothing here.
            // DevExpress sorts by the clicked column by default.
            if (hi.Node == null)
                return;
            if (e.Button == MouseButtons.Left && hi.HitInfoType == HitInfoType.Button)
                hi.Node.Expanded = !hi.Node.Expanded;
            else if (e.Button == MouseButtons.Left && hi.HitInfoType == HitInfoType.NodeCheckBox)
                ToggleCheck(hi.Node);
            FocusedNode = hi.Node;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeListHitInfo hi = CalcHitInfo(e.Location);
            if (hi.Node != null && hi.HitInfoType == HitInfoType.Cell && hi.Node.HasChildren)
                hi.Node.Expanded = !hi.Node.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (mScroll.Visible)
                mScroll.Value = Math.Max(0, Math.Min(mScroll.Maximum - mScroll.LargeChange + 1, mScroll.Value - Math.Sign(e.Delta) * 3));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                // Left and Right are accepted as input keys, but OnKeyDown ignores them. In
                // DevExpress they collapse and expand the focused node.
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            switch (e.KeyCode)
            {
                case Keys.Down: MoveNextVisible(); break;
                case Keys.Up: MovePrevVisible(); break;
                case Keys.Space:
                    if (mFocusedNode != null && OptionsView.ShowCheckBoxes)
                        ToggleCheck(mFocusedNode);
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mUpdateCount > 0)
                return;
            Graphics g = e.Graphics;
            List<TreeListColumn> cols = Columns.VisibleColumns();
            int y = 0, lw = ViewInfo.RC.LevelWidth;
            if (OptionsView.ShowColumns)
            {
                int x = 0;
                foreach (TreeListColumn c in cols)
                {
                    Rectangle r = new Rectangle(x, 0, c.Width, HeaderHeight);
                    g.FillRectangle(SystemBrushes.Control, r);
                    g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    TextRenderer.DrawText(g, c.Caption ?? "", Font, r, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    x += c.Width;
                }
                y = HeaderHeight;
            }
            List<TreeListNode> rows = VisibleRows();
            int rh = RowHeight, shown = Math.Max(1, (ClientSize.Height - y) / rh);
            mScroll.Visible = rows.Count > shown;
            if (mScroll.Visible)
            {
                mScroll.Maximum = rows.Count - 1;
                mScroll.LargeChange = shown;
                mTopRow = Math.Min(mTopRow, Math.Max(0, rows.Count - shown));
            }
            else
                mTopRow = 0;
            for (int i = mTopRow; i < rows.Count && y < ClientSize.Height; i++, y += rh)
            {
                TreeListNode n = rows[i];
                bool focused = n == mFocusedNode;
                Rectangle rowRect = new Rectangle(0, y, ClientSize.Width, rh);
                if (focused)
                    g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.Control, rowRect);
                int indent = n.Level * lw;
                if (n.HasChildren)
                {
                    Rectangle gb = new Rectangle(indent + lw / 2 - 4, y + rh / 2 - 4, 8, 8);
                    g.FillRectangle(SystemBrushes.Window, gb);
                    g.DrawRectangle(SystemPens.ControlDark, gb);
                    g.DrawLine(SystemPens.ControlText, gb.X + 2, gb.Y + 4, gb.Right - 2, gb.Y + 4);
                    if (!n.Expanded)
                        g.DrawLine(SystemPens.ControlText, gb.X + 4, gb.Y + 2, gb.X + 4, gb.Bottom - 2);
                }
                int textLeft = indent + lw;
                if (OptionsView.ShowCheckBoxes)
                {
                    Rectangle cb = new Rectangle(textLeft, y, lw, rh);
                    CustomDrawNodeCheckBoxEventArgs ce = new CustomDrawNodeCheckBoxEventArgs(n, g, cb);
                    CustomDrawNodeCheckBox?.Invoke(this, ce);
                    if (!ce.Handled)
                    {
                        bool disabled = (ce.ObjectArgs.State & ObjectState.Disabled) != 0;
                        CheckBoxState st = n.Checked ? (disabled ? CheckBoxState.CheckedDisabled : CheckBoxState.CheckedNormal) : (disabled ? CheckBoxState.UncheckedDisabled : CheckBoxState.UncheckedNormal);
                        CheckBoxRenderer.DrawCheckBox(g, new Point(cb.X + 2, cb.Y + (rh - 13) / 2), st);
                    }
                    textLeft += lw;
                }
                int left = 0;
                foreach (TreeListColumn c in cols)
                {
                    int cx = c == cols[0] ? textLeft : left;
                    Rectangle cr = new Rectangle(cx, y, Math.Max(0, left + c.Width - cx), rh);
                    AppearanceObject ap = new AppearanceObject { ForeColor = focused && Focused ? SystemColors.HighlightText : ForeColor, BackColor = Color.Empty, Font = Font };
                    NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(n, c, ap));
                    if (!ap.BackColor.IsEmpty)
                        using (Brush b = new SolidBrush(ap.BackColor))
                            g.FillRectangle(b, cr);
                    TextRenderer.DrawText(g, n.GetDisplayText(c.AbsoluteIndex), ap.Font ?? Font, cr, ap.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                    left += c.Width;
                }
                if (OptionsView.ShowHorzLines)
                    g.DrawLine(SystemPens.ControlLight, 0, y + rh - 1, ClientSize.Width, y + rh - 1);
            }
        }
    }
}
