// Stand-in for the property grid library's panel (DragonNet.WndPropertyPanel): a Windows Forms control that shows a tree of
// row data as rows of cells under a column header, with selection, focus cell, in-place editors, context menu and dragging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DragonNet.HeaderManager;

namespace DragonNet
{
    // The selected rows of a panel, by row index.
    public class RowSelection : ICollection<int>
    {
        private readonly SortedSet<int> mRows = new SortedSet<int>();
        private readonly WndPropertyPanel.WndPropertyPanel mPanel;

        internal RowSelection(WndPropertyPanel.WndPropertyPanel panel) { mPanel = panel; }

        public int Count { get { return mRows.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsAnyRowSelected { get { return mRows.Count > 0; } }
        public bool MultipleRowsSelected { get { return mRows.Count > 1; } }
        public int FirstSelectedRow { get { return mRows.Count > 0 ? mRows.Min : -1; } }
        public int LastSelectedRow { get { return mRows.Count > 0 ? mRows.Max : -1; } }

        public bool IsRowSelected(int row) { return mRows.Contains(row); }
        public bool Contains(int row) { return mRows.Contains(row); }
        public IList<int> CreateOrderedIndexList() { return new List<int>(mRows); }

        // A row the panel does not show is not selected.
        public void Add(int row)
        {
            if (row >= 0 && (mPanel == null || row < mPanel.GetNumberOfLines()) && mRows.Add(row))
                Changed();
        }

        public void AddRange(int first, int last)
        {
            bool any = false;
            for (int r = Math.Max(0, first); r <= last; r++)
                any |= mRows.Add(r);
            if (any)
                Changed();
        }

        public bool Remove(int row)
        {
            if (!mRows.Remove(row))
                return false;
            Changed();
            return true;
        }

        public void Clear()
        {
            if (mRows.Count == 0)
                return;
            mRows.Clear();
            Changed();
        }

        // Drops the rows at or past the given count.
        public void TrimExcessIndices(int count)
        {
            if (mRows.RemoveWhere(r => r >= count) > 0)
                Changed();
        }

        public void SetRowHilite(int row, bool hilite) { SetRowHilite(row, hilite, true); }

        public void SetRowHilite(int row, bool hilite, bool notify)
        {
            bool changed = hilite ? row >= 0 && mRows.Add(row) : mRows.Remove(row);
            if (changed)
            {
                if (notify)
                    Changed();
                else
                    mPanel?.Invalidate();
            }
        }

        public void CopyTo(int[] array, int arrayIndex) { mRows.CopyTo(array, arrayIndex); }
        public IEnumerator<int> GetEnumerator() { return new List<int>(mRows).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private void Changed()
        {
            mPanel?.OnSelectionChanged();
        }
    }
}

namespace DragonNet.WndPropertyPanel
{
    public class AutoUpdate : IDisposable
    {
        private WndPropertyPanel mPanel;
        public AutoUpdate(WndPropertyPanel panel) { mPanel = panel; mPanel?.BeginUpdate(); }
        public void Dispose() { mPanel?.EndUpdate(); mPanel = null; }
    }

    // Suspends painting and keeps the scroll position while the contents are rebuilt.
    public class AutoFreezeUpdate : IDisposable
    {
        private WndPropertyPanel mPanel;
        private readonly Point mScroll;
        public AutoFreezeUpdate(WndPropertyPanel panel) { mPanel = panel; if (panel != null) { mScroll = panel.ScrollPosition; panel.BeginUpdate(); } }
        public void Dispose() { if (mPanel != null) { mPanel.ScrollPosition = mScroll; mPanel.EndUpdate(); mPanel = null; } }
    }

    // While one is alive no panel paints; the panels paint once the last one is disposed.
    public class AutoWMPaintReentrancyGuard : IDisposable
    {
        internal static int sCount;
        private bool mDisposed;
        public AutoWMPaintReentrancyGuard() { sCount++; }
        public void Dispose()
        {
            if (mDisposed)
                return;
            mDisposed = true;
            if (--sCount == 0)
                WndPropertyPanel.InvalidateAll();
        }
    }

    public class WndPropertyPanel : Control
    {
        public class AutoUpdate : DragonNet.WndPropertyPanel.AutoUpdate { public AutoUpdate(WndPropertyPanel panel) : base(panel) { } }
        public class AutoFreezeUpdate : DragonNet.WndPropertyPanel.AutoFreezeUpdate { public AutoFreezeUpdate(WndPropertyPanel panel) : base(panel) { } }
        public class AutoWMPaintReentrancyGuard : DragonNet.WndPropertyPanel.AutoWMPaintReentrancyGuard { }

        private static readonly List<WeakReference> sPanels = new List<WeakReference>();
        private const int GlyphWidth = 16;
        private Data mRoot;
        private List<Data> mRows;
        private Dictionary<Data, int> mRowIndex;
        private readonly Dictionary<Tuple<Data, int>, InputWindow> mWindows = new Dictionary<Tuple<Data, int>, InputWindow>();
        private InputWindow mEditor;
        private int mUpdateCount, mTopRow, mFocusRow = -1, mFocusColumn;
        private readonly VScrollBar mVScroll = new VScrollBar();
        private int mResizeColumn = -1, mResizeStartX, mResizeStartWidth;
        private Point mDragStart;
        private bool mMayDrag;
        private int mHoverRow = -1;
        private DateTime mHoverSince;
        private ColumnHeaderStyle mHeaderStyle = ColumnHeaderStyle.Nonclickable;

        public bool mDisableHoverExpandOnDrag;

        public WndPropertyPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Columns = new ColumnCollection();
            Columns.Changed += (s, e) => { DestroyInputWindows(); FitFirstColumn(); Invalidate(); };
            SelectedRows = new RowSelection(this);
            mVScroll.Dock = DockStyle.Right;
            mVScroll.Visible = false;
            mVScroll.ValueChanged += (s, e) => { if (mTopRow != mVScroll.Value) { EndEditing(true); mTopRow = mVScroll.Value; Invalidate(); } };
            Controls.Add(mVScroll);
            lock (sPanels)
                sPanels.Add(new WeakReference(this));
        }

        internal static void InvalidateAll()
        {
            lock (sPanels)
            {
                sPanels.RemoveAll(w => !w.IsAlive);
                foreach (WeakReference w in sPanels)
                    (w.Target as WndPropertyPanel)?.Invalidate();
            }
        }

        public ColumnCollection Columns { get; private set; }
        public RowSelection SelectedRows { get; private set; }
        public bool MultiSelect { get; set; } = true;
        public bool AutomaticStateHandling { get; set; }
        // The first column takes the width the other columns leave.
        public bool AutoSizeFirstColumn { get { return mAutoSizeFirstColumn; } set { mAutoSizeFirstColumn = value; FitFirstColumn(); } }
        private bool mAutoSizeFirstColumn;
        public ContextMenu RowContextMenu { get; set; }
        public ColumnHeaderStyle HeaderStyle { get { return mHeaderStyle; } set { mHeaderStyle = value; Invalidate(); } }

        private bool mReadOnly;
        public bool ReadOnly
        {
            get { return mReadOnly; }
            set { if (mReadOnly != value) { mReadOnly = value; EndEditing(true); Invalidate(); } }
        }

        public event ItemDragEventHandler ItemDrag;
        public event PrepareContextMenuEventHandler PrepareContextMenu;
        public event SelectionChangedEventHandler SelectedRowChanging;
        public event SelectionChangedEventHandler SelectedRowChanged;
        public event EventHandler FocusCellChanged;

        // ---- rows

        public Data RootObject
        {
            get { return mRoot; }
            set
            {
                if (mRoot == value)
                    return;
                List<string> expanded = AutomaticStateHandling && mRoot != null ? ExpandedPaths(mRoot, "") : null;
                DestroyInputWindows();
                if (mRoot != null)
                    mRoot.mPanel = null;
                mRoot = value;
                if (mRoot != null)
                {
                    mRoot.mPanel = this;
                    mRoot.Expand();
                    if (expanded != null)
                        RestorePaths(mRoot, "", new HashSet<string>(expanded));
                }
                RowsChanged();
                // The rows are counted only when there is a selection or focus to keep in range: a new root
                // need not answer before its owner has filled it.
                if (SelectedRows.Count > 0)
                    SelectedRows.TrimExcessIndices(GetNumberOfLines());
                if (mFocusRow >= 0 && mFocusRow >= GetNumberOfLines())
                    mFocusRow = GetNumberOfLines() - 1;
            }
        }

        private static List<string> ExpandedPaths(Data d, string path)
        {
            List<string> r = new List<string>();
            foreach (Data c in d.GetCreatedChildren())
                if (c.IsExpanded())
                {
                    string p = path + "/" + c.Identifier;
                    r.Add(p);
                    r.AddRange(ExpandedPaths(c, p));
                }
            return r;
        }

        private static void RestorePaths(Data d, string path, HashSet<string> paths)
        {
            for (int i = 0; i < d.GetNumChildren(); i++)
            {
                Data c = d.GetChild(i);
                string p = path + "/" + (c != null ? c.Identifier : "");
                if (c != null && paths.Contains(p))
                {
                    c.Expand();
                    RestorePaths(c, p, paths);
                }
            }
        }

        // Called when rows were added, removed, expanded or collapsed.
        public void RowsChanged()
        {
            mRows = null;
            mRowIndex = null;
            DestroyInputWindows();
            Invalidate();
        }

        private List<Data> Rows
        {
            get
            {
                if (mRows == null)
                {
                    mRows = new List<Data>();
                    mRowIndex = new Dictionary<Data, int>();
                    if (mRoot != null)
                        AddRows(mRoot);
                }
                return mRows;
            }
        }

        private void AddRows(Data parent)
        {
            for (int i = 0; i < parent.GetNumChildren(); i++)
            {
                Data c = parent.GetChild(i);
                if (c == null)
                    continue;
                if (!mRowIndex.ContainsKey(c))
                    mRowIndex[c] = mRows.Count;
                mRows.Add(c);
                if (c.IsExpanded())
                    AddRows(c);
            }
        }

        public int GetNumberOfLines() { return Rows.Count; }

        public Data GetRowData(int row)
        {
            List<Data> rows = Rows;
            return row >= 0 && row < rows.Count ? rows[row] : null;
        }

        public int GetRowOfData(Data data)
        {
            int r;
            List<Data> rows = Rows;
            return data != null && mRowIndex.TryGetValue(data, out r) ? r : -1;
        }

        public void SelectSingleRow(int row)
        {
            SelectedRows.Clear();
            SelectedRows.Add(row);
            SetFocusCell(row, mFocusColumn);
        }

        // The expansion of the rows below the root, by identifier, and its restoring.
        public NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState GetCurrentExpandedState()
        {
            return new NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState(mRoot);
        }

        public void RestoreExpandedState(NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState state)
        {
            if (state == null || mRoot == null)
                return;
            BeginUpdate();
            try
            {
                state.RestoreExpandedState(mRoot);
            }
            finally
            {
                EndUpdate();
            }
        }

        public Data FirstSelectedItem { get { return GetRowData(SelectedRows.FirstSelectedRow); } }

        // ---- geometry

        public int RowHeight { get { return Math.Max(18, Font.Height + 6); } }
        private int HeaderHeight { get { return mHeaderStyle == ColumnHeaderStyle.None ? 0 : Math.Max(20, Font.Height + 6); } }
        private int VisibleRowCount { get { return Math.Max(1, (ClientSize.Height - HeaderHeight) / RowHeight); } }
        private int ScrollX { get; set; }

        // X is the horizontal offset in pixels, Y the first row shown.
        public Point ScrollPosition
        {
            get { return new Point(ScrollX, mTopRow); }
            set
            {
                EndEditing(true);
                ScrollX = Math.Max(0, value.X);
                mTopRow = Math.Max(0, Math.Min(value.Y, Math.Max(0, GetNumberOfLines() - 1)));
                Invalidate();
            }
        }

        public int GetRowFromPoint(Point p) { return GetRowFromPoint(p.Y); }

        public int GetRowFromPoint(int y)
        {
            if (y < HeaderHeight)
                return -1;
            int row = (y - HeaderHeight) / RowHeight + mTopRow;
            return row < GetNumberOfLines() ? row : -1;
        }

        private int GetColumnIndexFromX(int x)
        {
            int left = -ScrollX;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Visible)
                    continue;
                if (x >= left && x < left + Columns[i].Width)
                    return i;
                left += Columns[i].Width;
            }
            return -1;
        }

        public Rectangle GetCellBounds(int row, int columnIndex)
        {
            int y = HeaderHeight + (row - mTopRow) * RowHeight;
            int left = -ScrollX;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Visible)
                    continue;
                if (i == columnIndex)
                {
                    int indent = i == FirstVisibleColumn ? IndentOf(GetRowData(row)) : 0;
                    return new Rectangle(left + indent, y, Math.Max(0, Columns[i].Width - indent), RowHeight);
                }
                left += Columns[i].Width;
            }
            return Rectangle.Empty;
        }

        private int FirstVisibleColumn { get { for (int i = 0; i < Columns.Count; i++) if (Columns[i].Visible) return i; return -1; } }
        private int IndentOf(Data d) { return d == null ? 0 : (d.Level - 1) * GlyphWidth + GlyphWidth; }

        private void EnsureRowVisible(int row)
        {
            if (row < 0)
                return;
            if (row < mTopRow)
                mTopRow = row;
            else if (row >= mTopRow + VisibleRowCount)
                mTopRow = row - VisibleRowCount + 1;
        }

        // ---- focus, editing and input windows

        public int FocusCellRow
        {
            get { return mFocusRow; }
            set { SetFocusCell(value, mFocusColumn); }
        }

        public int FocusCellColumn { get { return mFocusColumn; } }

        // A row past the last line is kept as given (no row shows the focus), so that a caller reads it back.
        public void SetFocusCell(int row, int column)
        {
            row = Math.Max(-1, row);
            if (row == mFocusRow && column == mFocusColumn)
                return;
            EndEditing(true);
            mFocusRow = row;
            mFocusColumn = Math.Max(0, column);
            EnsureRowVisible(row);
            Invalidate();
            FocusCellChanged?.Invoke(this, EventArgs.Empty);
        }

        public InputWindow GetCellInputWindow(int row, int columnId)
        {
            Data d = GetRowData(row);
            if (d == null)
                return null;
            Tuple<Data, int> key = Tuple.Create(d, columnId);
            InputWindow w;
            if (!mWindows.TryGetValue(key, out w))
            {
                w = d.CreateInputWindow(new TIWCreate { Panel = this, Data = d, Row = row, ColumnID = columnId });
                if (w != null)
                    w.Font = Font;
                mWindows[key] = w;
            }
            return w;
        }

        public InputWindow ActiveInputWindow { get { return mEditor; } }

        // Opens the editor of a cell (column by position); false when the cell has none or the panel is read only.
        public bool StartEditing(int row, int column)
        {
            EndEditing(true);
            if (ReadOnly || column < 0 || column >= Columns.Count)
                return false;
            SetFocusCell(row, column);
            InputWindow w = GetCellInputWindow(row, Columns[column].Id);
            if (w == null || !w.CanEdit)
                return false;
            EnsureRowVisible(row);
            w.Bounds = GetCellBounds(row, column);
            mEditor = w;
            if (!Controls.Contains(w))
                Controls.Add(w);
            w.BeginEdit();
            w.Visible = true;
            w.BringToFront();
            w.Focus();
            if (w is DropDownComboBoxInputWindow combo)
                combo.ShowDropDown();
            return true;
        }

        public void EndEditing(bool commit)
        {
            InputWindow w = mEditor;
            if (w == null)
                return;
            mEditor = null;
            mClosing = w;
            try
            {
                w.EndEdit(commit);
            }
            finally
            {
                mClosing = null;
            }
            if (!w.IsDisposed)
            {
                bool hadFocus = w.ContainsFocus;
                w.Visible = false;
                Controls.Remove(w);
                if (hadFocus)
                    Focus();
                if (!mWindows.ContainsValue(w))
                    w.Dispose();
            }
            Invalidate();
        }

        // The editor being closed is kept alive until its commit has returned.
        private InputWindow mClosing;

        public void DestroyInputWindows()
        {
            EndEditing(true);
            foreach (InputWindow w in mWindows.Values)
                if (w != null && w != mClosing)
                    w.Dispose();
            mWindows.Clear();
        }

        public void RecreateInputWindows()
        {
            bool editing = mEditor != null;
            int row = mFocusRow, col = mFocusColumn;
            DestroyInputWindows();
            if (editing)
                StartEditing(row, col);
            Invalidate();
        }

        public void InvalidateProperty(int row, int columnId)
        {
            if (row < mTopRow || row >= mTopRow + VisibleRowCount + 1)
                return;
            Invalidate(new Rectangle(0, HeaderHeight + (row - mTopRow) * RowHeight, ClientSize.Width, RowHeight));
        }

        public void InvalidateColumn(int columnId)
        {
            Invalidate();
        }

        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        public void EndUpdate()
        {
            if (mUpdateCount > 0 && --mUpdateCount == 0)
            {
                RowsChanged();
                SelectedRows.TrimExcessIndices(GetNumberOfLines());
            }
        }

        public void HandleException(string where, Exception e)
        {
            MessageBox.Show(this, e.Message, where, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal void OnSelectionChanged()
        {
            Invalidate();
            SelectedRowChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedRows.FirstSelectedRow, ModifierKeys));
        }

        private void SendMessage(TIWMsgKind kind, int row, int columnIndex, Keys key, char ch, Point location)
        {
            Data d = GetRowData(row);
            if (d == null || columnIndex < 0 || columnIndex >= Columns.Count)
                return;
            TIWMsg msg = new TIWMsg { Kind = kind, Panel = this, Data = d, Row = row, ColumnID = Columns[columnIndex].Id, Key = key, Char = ch, Location = location };
            d.MessageItem(ref msg);
            // A typed key that opened the editor is its first character, in the text box the editor has focused.
            if (msg.StartEditing && StartEditing(row, columnIndex) && kind == TIWMsgKind.Char)
            {
                Control c = mEditor;
                while (c is ContainerControl cc && cc.ActiveControl != null)
                    c = cc.ActiveControl;
                if (c is TextBoxBase t && !t.ReadOnly)
                {
                    t.Text = ch.ToString();
                    t.SelectionStart = 1;
                }
            }
        }

        // ---- mouse and keys

        private void FitFirstColumn()
        {
            int first = FirstVisibleColumn;
            if (!mAutoSizeFirstColumn || first < 0)
                return;
            int others = 0;
            for (int i = 0; i < Columns.Count; i++)
                if (i != first && Columns[i].Visible)
                    others += Columns[i].Width;
            int w = Math.Max(20, ClientSize.Width - (mVScroll.Visible ? mVScroll.Width : 0) - others);
            if (Columns[first].Width != w)
                Columns[first].Width = w;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FitFirstColumn();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Y < HeaderHeight)
            {
                StartColumnResize(e.X);
                return;
            }
            int row = GetRowFromPoint(e.Y), col = GetColumnIndexFromX(e.X);
            if (row < 0)
                return;
            Data d = GetRowData(row);
            if (e.Button == MouseButtons.Left && col == FirstVisibleColumn && d.GetNumChildren() > 0)
            {
                int glyphRight = GetCellBounds(row, col).X;
                if (e.X >= glyphRight - GlyphWidth && e.X < glyphRight)
                {
                    if (d.IsExpanded()) d.Collapse(); else d.Expand();
                    return;
                }
            }
            Keys mods = ModifierKeys;
            if (e.Button == MouseButtons.Right)
            {
                if (!SelectedRows.Contains(row))
                {
                    SelectedRows.Clear();
                    SelectedRows.Add(row);
                }
            }
            else if (MultiSelect && (mods & Keys.Control) != 0)
                SelectedRows.SetRowHilite(row, !SelectedRows.Contains(row));
            else if (MultiSelect && (mods & Keys.Shift) != 0 && mFocusRow >= 0)
            {
                SelectedRows.Clear();
                SelectedRows.AddRange(Math.Min(mFocusRow, row), Math.Max(mFocusRow, row));
            }
            else if (!(SelectedRows.Count == 1 && SelectedRows.Contains(row)))
            {
                SelectedRows.Clear();
                SelectedRows.Add(row);
            }
            SelectedRowChanging?.Invoke(this, new SelectionChangedEventArgs(row, mods));
            SetFocusCell(row, col < 0 ? mFocusColumn : col);
            if (e.Button == MouseButtons.Right)
            {
                PrepareContextMenuEventArgs pe = new PrepareContextMenuEventArgs(row, col >= 0 ? Columns[col].Id : -1, RowContextMenu);
                PrepareContextMenu?.Invoke(this, pe);
                pe.ContextMenu?.Show(this, e.Location);
                return;
            }
            mMayDrag = e.Button == MouseButtons.Left;
            mDragStart = e.Location;
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
                SendMessage(TIWMsgKind.Click, row, col, Keys.None, '\0', e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int row = GetRowFromPoint(e.Y), col = GetColumnIndexFromX(e.X);
            Data d = GetRowData(row);
            if (d == null || e.Button != MouseButtons.Left)
                return;
            SendMessage(TIWMsgKind.DoubleClick, row, col, Keys.None, '\0', e.Location);
            if (mEditor == null && d.GetNumChildren() > 0)
            {
                if (d.IsExpanded()) d.Collapse(); else d.Expand();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mResizeColumn >= 0)
            {
                Columns[mResizeColumn].Width = Math.Max(10, mResizeStartWidth + e.X - mResizeStartX);
                return;
            }
            if (mMayDrag && e.Button == MouseButtons.Left && SelectedRows.IsAnyRowSelected &&
                (Math.Abs(e.X - mDragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - mDragStart.Y) > SystemInformation.DragSize.Height))
            {
                mMayDrag = false;
                ItemDrag?.Invoke(this, new ItemDragEventArgs(MouseButtons.Left, FirstSelectedItem));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mResizeColumn = -1;
            mMayDrag = false;
            base.OnMouseUp(e);
        }

        private void StartColumnResize(int x)
        {
            int left = -ScrollX;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Visible)
                    continue;
                left += Columns[i].Width;
                if (Math.Abs(x - left) <= 3)
                {
                    mResizeColumn = i;
                    mResizeStartX = x;
                    mResizeStartWidth = Columns[i].Width;
                    return;
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollPosition = new Point(ScrollX, mTopRow - Math.Sign(e.Delta) * 3);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            int row = GetRowFromPoint(PointToClient(new Point(e.X, e.Y)));
            Data d = GetRowData(row);
            if (row != mHoverRow)
            {
                mHoverRow = row;
                mHoverSince = DateTime.Now;
            }
            else if (d != null && !mDisableHoverExpandOnDrag && !d.IsExpanded() && d.GetNumChildren() > 0 && (DateTime.Now - mHoverSince).TotalMilliseconds > 800)
                d.Expand();
            if (d != null)
                d.QueryDragEffect(e);
            else if (mRoot != null)
                mRoot.QueryDragEffect(e);
            base.OnDragOver(e);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            mHoverRow = -1;
            base.OnDragLeave(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Enter:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            int n = GetNumberOfLines();
            Data d = GetRowData(mFocusRow);
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    {
                        int row = Math.Max(0, Math.Min(n - 1, mFocusRow + (e.KeyCode == Keys.Up ? -1 : 1)));
                        if (row < 0)
                            break;
                        if (MultiSelect && e.Shift)
                            SelectedRows.Add(row);
                        else
                        {
                            SelectedRows.Clear();
                            SelectedRows.Add(row);
                        }
                        SelectedRowChanging?.Invoke(this, new SelectionChangedEventArgs(row, e.Modifiers));
                        SetFocusCell(row, mFocusColumn);
                        e.Handled = true;
                        break;
                    }
                case Keys.Left:
                    if (d != null && d.IsExpanded())
                        d.Collapse();
                    else if (d != null && d.GetParentData() != null && d.GetParentData() != mRoot)
                    {
                        int p = GetRowOfData(d.GetParentData());
                        SelectedRows.Clear();
                        SelectedRows.Add(p);
                        SetFocusCell(p, mFocusColumn);
                    }
                    e.Handled = true;
                    break;
                case Keys.Right:
                    if (d != null && !d.IsExpanded() && d.GetNumChildren() > 0)
                        d.Expand();
                    e.Handled = true;
                    break;
                default:
                    SendMessage(TIWMsgKind.KeyDown, mFocusRow, mFocusColumn, e.KeyCode, '\0', Point.Empty);
                    break;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!e.Handled && !char.IsControl(e.KeyChar) && mEditor == null)
            {
                SendMessage(TIWMsgKind.Char, mFocusRow, mFocusColumn, Keys.None, e.KeyChar, Point.Empty);
                e.Handled = true;
            }
        }

        // ---- painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mUpdateCount > 0 || DragonNet.WndPropertyPanel.AutoWMPaintReentrancyGuard.sCount > 0)
                return;
            Graphics g = e.Graphics;
            int hh = HeaderHeight, rh = RowHeight;
            if (hh > 0)
            {
                int left = -ScrollX;
                foreach (Column c in Columns)
                {
                    if (!c.Visible)
                        continue;
                    Rectangle r = new Rectangle(left, 0, c.Width, hh);
                    g.FillRectangle(SystemBrushes.Control, r);
                    g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    TextRenderer.DrawText(g, c.Caption, Font, new Rectangle(r.X + 3, r.Y, r.Width - 6, r.Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                    left += c.Width;
                }
            }
            int count = GetNumberOfLines(), shown = VisibleRowCount;
            mVScroll.Visible = count > shown;
            if (mVScroll.Visible)
            {
                mVScroll.Maximum = Math.Max(0, count - 1);
                mVScroll.LargeChange = shown;
                mTopRow = Math.Min(mTopRow, Math.Max(0, count - shown));
                if (mVScroll.Value != mTopRow)
                    mVScroll.Value = mTopRow;
            }
            else
                mTopRow = 0;
            int first = FirstVisibleColumn;
            for (int row = mTopRow, y = hh; row < count && y < ClientSize.Height; row++, y += rh)
            {
                Data d = GetRowData(row);
                bool selected = SelectedRows.Contains(row);
                if (selected)
                    g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, new Rectangle(0, y, ClientSize.Width, rh));
                for (int ci = 0; ci < Columns.Count; ci++)
                {
                    if (!Columns[ci].Visible)
                        continue;
                    Rectangle cell = GetCellBounds(row, ci);
                    if (ci == first && d.GetNumChildren() > 0)
                    {
                        Rectangle gb = new Rectangle(cell.X - GlyphWidth + 4, y + rh / 2 - 4, 8, 8);
                        g.FillRectangle(SystemBrushes.Window, gb);
                        g.DrawRectangle(SystemPens.ControlDark, gb);
                        g.DrawLine(SystemPens.ControlText, gb.X + 2, gb.Y + 4, gb.Right - 2, gb.Y + 4);
                        if (!d.IsExpanded())
                            g.DrawLine(SystemPens.ControlText, gb.X + 4, gb.Y + 2, gb.X + 4, gb.Bottom - 2);
                    }
                    InputWindow w = GetCellInputWindow(row, Columns[ci].Id);
                    if (w != null && w == mEditor)
                        continue;
                    Rectangle content = new Rectangle(cell.X + 2, cell.Y, Math.Max(0, cell.Width - 4), cell.Height);
                    bool sel = selected && Focused;
                    if (w != null)
                        w.PaintCell(g, content, sel);
                    else
                        PaintPlainCell(g, d, row, Columns[ci].Id, content, sel);
                    if (row == mFocusRow && ci == mFocusColumn && Focused)
                        ControlPaint.DrawFocusRectangle(g, cell);
                }
                g.DrawLine(SystemPens.ControlLight, 0, y + rh - 1, ClientSize.Width, y + rh - 1);
            }
        }

        private void PaintPlainCell(Graphics g, Data d, int row, int columnId, Rectangle r, bool selected)
        {
            TIWImageArgs ia = new TIWImageArgs { Panel = this, Row = row, ColumnID = columnId, ControlID = ElementId.Image };
            d.GetImages(ia);
            if (ia.ImageList != null)
                foreach (int i in ia.ImageIndices)
                    if (i >= 0 && i < ia.ImageList.Images.Count && r.Width > 16)
                    {
                        g.DrawImage(ia.ImageList.Images[i], r.X, r.Y + (r.Height - 16) / 2, 16, 16);
                        r = new Rectangle(r.X + 18, r.Y, r.Width - 18, r.Height);
                    }
            TIWTextAttributes ta = new TIWTextAttributes { Panel = this, Row = row, ColumnID = columnId, ControlID = ElementId.MainControl };
            d.GetTextAttributes(ta);
            bool enabled = d.IsEnabled(new TIWEnabledAttributes { Panel = this, Row = row, ColumnID = columnId, ControlID = ElementId.MainControl });
            Color c = !enabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : ta.color;
            string text = d.GetStringValue(new TIWValueArgs(row, columnId, ValueContext.Display) { Panel = this, ControlID = ElementId.MainControl });
            TextRenderer.DrawText(g, text ?? "", Font, r, c, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DestroyInputWindows();
                if (mRoot != null)
                    mRoot.mPanel = null;
            }
            base.Dispose(disposing);
        }
    }
}
