// Stand-in for the diagram library's view control (GoView, GoOverview, GoToolManager), a Windows Forms UserControl painting with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Northwoods.Go
{
    [Flags]
    public enum GoViewDisableKeys
    {
        None = 0,
        ArrowMove = 1,
        ArrowScroll = 2,
        Delete = 4,
        SelectAll = 8,
        CancelMode = 16,
        Home = 32,
        CtrlDownNormalResize = 64,
        CtrlUpResetToBounds = 128,
        Tab = 256,
        ShiftTab = 512,
        All = 1023
    }

    public class GoInputEventArgs : EventArgs
    {
        public MouseEventArgs MouseEventArgs { get; set; }
        public MouseButtons Buttons { get; set; }
        public Keys Key { get; set; }
        public Keys Modifiers { get; set; }
        public bool DoubleClick { get; set; }
        public Point ViewPoint { get; set; }
        public PointF DocPoint { get; set; }
        public int Delta { get; set; }
        public bool Shift { get { return (Modifiers & Keys.Shift) != 0; } }
        public bool Control { get { return (Modifiers & Keys.Control) != 0; } }
    }

    public interface IGoTool
    {
        GoView View { get; }
        void DoMouseDown();
        void DoMouseMove();
        void DoMouseUp();
        void DoMouseWheel();
        void DoKeyDown();
    }

    // The standard tool: click selects, drag moves movable selected objects, double click reaches OnDoubleClick, keys move and select.
    public class GoToolManager : IGoTool
    {
        private PointF mDragStart;
        private bool mDragging;
        private bool mMoved;

        public GoToolManager(GoView view)
        {
            View = view;
        }

        public GoView View { get; private set; }
        public GoInputEventArgs LastInput { get { return View.LastInput; } }

        public virtual void DoMouseDown()
        {
            GoInputEventArgs e = LastInput;
            if (e.MouseEventArgs == null || e.MouseEventArgs.Button != MouseButtons.Left)
                return;
            GoDocument doc = View.Document;
            if (e.DoubleClick)
            {
                for (GoObject o = doc.PickObject(e.DocPoint, false); o != null; o = o.Parent)
                    if (o.OnDoubleClick(e, View))
                        break;
                return;
            }
            for (GoObject o = doc.PickObject(e.DocPoint, false); o != null; o = o.Parent)
                if (o.OnSingleClick(e, View))
                    return;
            GoObject sel = View.AllowSelect ? doc.PickObject(e.DocPoint, true) : null;
            // A press on empty space only clears the selection: this stub has no rubber-band
            // selection. In the library, dragging from the background selects the objects inside
            // the drawn box.
            if (sel == null)
            {
                if (!e.Control && !e.Shift)
                    View.Selection.Clear();
                return;
            }
            if (e.Control)
                View.Selection.Toggle(sel);
            else if (!View.Selection.Contains(sel))
                View.Selection.Select(sel);
            mDragging = View.AllowMove && doc.AllowMove;
            mMoved = false;
            mDragStart = e.DocPoint;
        }

        public virtual void DoMouseMove()
        {
            GoInputEventArgs e = LastInput;
            if (!mDragging || e.MouseEventArgs == null || e.MouseEventArgs.Button != MouseButtons.Left)
                return;
            // Objects move on the first nonzero motion, with no drag threshold and no Control-drag
            // copy. The library's dragging tool waits for the system drag size and copies the
            // selection when Control is held.
            float dx = e.DocPoint.X - mDragStart.X, dy = e.DocPoint.Y - mDragStart.Y;
            if (dx == 0 && dy == 0)
                return;
            View.MoveSelection(dx, dy);
            mDragStart = e.DocPoint;
            mMoved = true;
        }

        public virtual void DoMouseUp()
        {
            if (mDragging && mMoved && View.Document != null)
                View.Document.IsModified = true;
            mDragging = false;
        }

        public virtual void DoMouseWheel()
        {
            GoInputEventArgs e = LastInput;
            if (e.Control)
                View.RescaleWithCenter(View.DocScale * (e.Delta > 0 ? 1.1f : 1 / 1.1f), e.DocPoint);
            else
                View.DocPosition = new PointF(View.DocPosition.X, View.DocPosition.Y - e.Delta / 2f / View.DocScale);
        }

        public virtual void DoKeyDown()
        {
            GoInputEventArgs e = LastInput;
            GoViewDisableKeys off = View.DisableKeys;
            // Only the arrow keys, Ctrl+A, Delete, Escape and Home do anything here. Return and
            // End are accepted as input keys but then ignored. The library's view also handles
            // clipboard and undo keys such as Ctrl+C, Ctrl+V and Ctrl+Z.
            switch (e.Key)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    if ((off & GoViewDisableKeys.ArrowMove) == 0 && View.Selection.Count > 0 && View.AllowMove)
                    {
                        float step = e.Control ? View.ArrowMoveLarge : View.ArrowMoveSmall;
                        View.MoveSelection(e.Key == Keys.Left ? -step : e.Key == Keys.Right ? step : 0, e.Key == Keys.Up ? -step : e.Key == Keys.Down ? step : 0);
                    }
                    else if ((off & GoViewDisableKeys.ArrowScroll) == 0)
                    {
                        float step = 20 / View.DocScale;
                        View.DocPosition = new PointF(View.DocPosition.X + (e.Key == Keys.Left ? -step : e.Key == Keys.Right ? step : 0),
                            View.DocPosition.Y + (e.Key == Keys.Up ? -step : e.Key == Keys.Down ? step : 0));
                    }
                    break;
                case Keys.A:
                    if (e.Control && (off & GoViewDisableKeys.SelectAll) == 0 && View.AllowSelect)
                        foreach (GoObject o in View.Document)
                            if (o.CanSelect() && o.CanView())
                                View.Selection.Add(o);
                    break;
                case Keys.Delete:
                    if ((off & GoViewDisableKeys.Delete) == 0 && View.AllowDelete && View.Document.AllowDelete)
                        foreach (GoObject o in View.Selection)
                            if (o.Deletable)
                            {
                                View.Selection.Remove(o);
                                o.Remove();
                            }
                    break;
                case Keys.Escape:
                    if ((off & GoViewDisableKeys.CancelMode) == 0)
                        View.Selection.Clear();
                    break;
                case Keys.Home:
                    if ((off & GoViewDisableKeys.Home) == 0)
                        View.DocPosition = View.Document.ComputeBounds().Location;
                    break;
            }
        }
    }

    public class GoView : UserControl
    {
        private GoDocument mDocument;
        private float mDocScale = 1f;
        private PointF mDocPosition;
        private int mUpdateCount;
        private IGoTool mTool, mDefaultTool;
        // Mono's ToolTip shows a tip only while the control's own form is the active form, which a view in an MDI child
        // form never is there (the MDI parent is): ShowAlways skips that check.
        private readonly ToolTip mToolTip = new ToolTip { ShowAlways = true };
        private string mShownToolTip;
        private bool mPressed;

        public GoView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
            Selection = new GoSelection(this);
            LastInput = new GoInputEventArgs();
            AllowSelect = AllowMove = AllowEdit = AllowDelete = AllowCopy = AllowDragOut = AllowInsert = AllowLink = true;
            BoundingHandlePenWidth = 1f;
            PrimarySelectionColor = Color.Chartreuse;
            SecondarySelectionColor = Color.Cyan;
            NoFocusSelectionColor = Color.Gainsboro;
            ArrowMoveSmall = 1;
            ArrowMoveLarge = 10;
            ShowsNegativeCoordinates = true;
            mHScroll.Visible = mVScroll.Visible = false;
            mHScroll.Scroll += (s, e) => { if (!mSyncingBars) DocPosition = new PointF(e.NewValue / DocScale, DocPosition.Y); };
            mVScroll.Scroll += (s, e) => { if (!mSyncingBars) DocPosition = new PointF(DocPosition.X, e.NewValue / DocScale); };
            Controls.Add(mHScroll);
            Controls.Add(mVScroll);
        }

        private readonly HScrollBar mHScroll = new HScrollBar();
        private readonly VScrollBar mVScroll = new VScrollBar();
        private bool mSyncingBars;

        // Scroll bars cover the union of the document's contents and the shown part.
        private void UpdateScrollBars()
        {
            if (mDocument == null || this is GoOverview)
                return;
            mSyncingBars = true;
            try
            {
                RectangleF b = mDocument.ComputeBounds();
                RectangleF ext = DocExtent;
                RectangleF all = b.IsEmpty ? ext : RectangleF.Union(b, ext);
                bool h = b.Width > ext.Width + 0.5f || b.Left < ext.Left - 0.5f || b.Right > ext.Right + 0.5f;
                bool v = b.Height > ext.Height + 0.5f || b.Top < ext.Top - 0.5f || b.Bottom > ext.Bottom + 0.5f;
                h &= !b.IsEmpty;
                v &= !b.IsEmpty;
                int bw = SystemInformation.VerticalScrollBarWidth, bh = SystemInformation.HorizontalScrollBarHeight;
                mHScroll.SetBounds(0, ClientSize.Height - bh, Math.Max(0, ClientSize.Width - (v ? bw : 0)), bh);
                mVScroll.SetBounds(ClientSize.Width - bw, 0, bw, Math.Max(0, ClientSize.Height - (h ? bh : 0)));
                SetBar(mHScroll, h, all.Left, all.Right, ext.Width, DocPosition.X);
                SetBar(mVScroll, v, all.Top, all.Bottom, ext.Height, DocPosition.Y);
            }
            finally
            {
                mSyncingBars = false;
            }
        }

        private void SetBar(ScrollBar bar, bool show, float min, float max, float page, float value)
        {
            bar.Visible = show;
            if (!show)
                return;
            int lo = (int)Math.Floor(min * DocScale), hi = (int)Math.Ceiling(max * DocScale), large = Math.Max(1, (int)(page * DocScale));
            bar.Minimum = lo;
            bar.Maximum = Math.Max(lo, hi);
            bar.LargeChange = large;
            bar.SmallChange = Math.Max(1, large / 10);
            bar.Value = Math.Max(lo, Math.Min(Math.Max(lo, hi - large + 1), (int)Math.Round(value * DocScale)));
        }

        public GoSelection Selection { get; private set; }
        public GoInputEventArgs LastInput { get; private set; }
        public bool IsPrinting { get; private set; }
        public GoViewDisableKeys DisableKeys { get; set; }
        public float BoundingHandlePenWidth { get; set; }
        public Color PrimarySelectionColor { get; set; }
        public Color SecondarySelectionColor { get; set; }
        public Color NoFocusSelectionColor { get; set; }
        public bool AllowSelect { get; set; }
        public bool AllowMove { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowCopy { get; set; }
        public bool AllowDragOut { get; set; }
        public bool AllowInsert { get; set; }
        public bool AllowLink { get; set; }
        public float ArrowMoveSmall { get; set; }
        public float ArrowMoveLarge { get; set; }
        public bool ShowsNegativeCoordinates { get; set; }

        internal event EventHandler ViewChanged;

        internal void RaiseObjectGotSelection(GoObject obj) { Invalidate(); }
        internal void RaiseObjectLostSelection(GoObject obj) { Invalidate(); }

        public virtual GoDocument CreateDocument()
        {
            return new GoDocument();
        }

        public GoDocument Document
        {
            get
            {
                if (mDocument == null)
                    Document = CreateDocument();
                return mDocument;
            }
            set
            {
                if (mDocument == value)
                    return;
                if (mDocument != null)
                {
                    mDocument.Changed -= OnDocumentChanged;
                    mDocument.ObjectRemoved -= OnDocumentObjectRemoved;
                }
                Selection.Clear();
                mDocument = value;
                if (mDocument != null)
                {
                    mDocument.Changed += OnDocumentChanged;
                    mDocument.ObjectRemoved += OnDocumentObjectRemoved;
                }
                OnViewChanged();
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e) { OnViewChanged(); }
        private void OnDocumentObjectRemoved(GoObject obj) { Selection.Remove(obj); }

        internal void OnViewChanged()
        {
            if (mUpdateCount > 0)
                return;
            Invalidate();
            ViewChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual IGoTool CreateDefaultTool()
        {
            return new GoToolManager(this);
        }

        public IGoTool DefaultTool { get { return mDefaultTool ?? (mDefaultTool = CreateDefaultTool()); } set { mDefaultTool = value; } }
        public IGoTool Tool { get { return mTool ?? DefaultTool; } set { mTool = value; } }

        public virtual float DocScale
        {
            get { return mDocScale; }
            set
            {
                float v = Math.Max(0.01f, Math.Min(100f, value));
                if (v == mDocScale)
                    return;
                mDocScale = v;
                OnViewChanged();
            }
        }

        public virtual PointF DocPosition
        {
            get { return mDocPosition; }
            set
            {
                PointF min = mDocument != null ? mDocument.TopLeft : PointF.Empty;
                PointF v = ShowsNegativeCoordinates ? value : new PointF(Math.Max(Math.Min(0, min.X), value.X), Math.Max(Math.Min(0, min.Y), value.Y));
                if (v == mDocPosition)
                    return;
                mDocPosition = v;
                OnViewChanged();
            }
        }

        public SizeF DocExtentSize
        {
            get
            {
                int w = ClientSize.Width - (mVScroll.Visible ? mVScroll.Width : 0), h = ClientSize.Height - (mHScroll.Visible ? mHScroll.Height : 0);
                return new SizeF(Math.Max(1, w) / DocScale, Math.Max(1, h) / DocScale);
            }
        }
        public RectangleF DocExtent { get { return new RectangleF(DocPosition, DocExtentSize); } }
        public PointF DocExtentCenter { get { RectangleF r = DocExtent; return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2); } }

        public Point ConvertDocToView(PointF p)
        {
            return new Point((int)Math.Round((p.X - DocPosition.X) * DocScale), (int)Math.Round((p.Y - DocPosition.Y) * DocScale));
        }

        public Rectangle ConvertDocToView(RectangleF r)
        {
            Point a = ConvertDocToView(r.Location);
            return new Rectangle(a, new Size((int)Math.Round(r.Width * DocScale), (int)Math.Round(r.Height * DocScale)));
        }

        public PointF ConvertViewToDoc(Point p)
        {
            return new PointF(p.X / DocScale + DocPosition.X, p.Y / DocScale + DocPosition.Y);
        }

        public RectangleF ConvertViewToDoc(Rectangle r)
        {
            return new RectangleF(ConvertViewToDoc(r.Location), new SizeF(r.Width / DocScale, r.Height / DocScale));
        }

        public virtual void RescaleWithCenter(float newscale, PointF docCenter)
        {
            BeginUpdate();
            DocScale = newscale;
            SizeF s = DocExtentSize;
            DocPosition = new PointF(docCenter.X - s.Width / 2, docCenter.Y - s.Height / 2);
            EndUpdate();
        }

        public void ScrollRectangleToVisible(RectangleF r)
        {
            RectangleF ext = DocExtent;
            if (ext.Contains(r))
                return;
            float x = ext.X, y = ext.Y;
            if (r.Width > ext.Width || r.X < ext.X)
                x = r.X - 10 / DocScale;
            else if (r.Right > ext.Right)
                x = r.Right - ext.Width + 10 / DocScale;
            if (r.Height > ext.Height || r.Y < ext.Y)
                y = r.Y - 10 / DocScale;
            else if (r.Bottom > ext.Bottom)
                y = r.Bottom - ext.Height + 10 / DocScale;
            DocPosition = new PointF(x, y);
        }

        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        internal void EndUpdateQuiet()
        {
            if (mUpdateCount > 0)
                mUpdateCount--;
        }

        public void EndUpdate()
        {
            if (mUpdateCount > 0 && --mUpdateCount == 0)
                OnViewChanged();
        }

        public GoObject PickObject(PointF docPoint, bool selectableOnly)
        {
            return Document.PickObject(docPoint, selectableOnly);
        }

        internal void MoveSelection(float dx, float dy)
        {
            foreach (GoObject o in Selection)
                if (o.CanMove() && !(o is IGoLink))
                    o.Position = new PointF(o.Position.X + dx, o.Position.Y + dy);
        }

        // Painting: every visible object that meets the shown part of the document, at the view's scale, then the selection boxes.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mUpdateCount > 0)
                return;
            UpdateScrollBars();
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            GraphicsState st = g.Save();
            g.ScaleTransform(DocScale, DocScale);
            g.TranslateTransform(-DocPosition.X, -DocPosition.Y);
            PaintObjects(g, Document, DocExtent, false);
            Color c = Focused ? PrimarySelectionColor : NoFocusSelectionColor;
            // Each selected object gets only a plain box, or small squares at a stroke's points.
            // No resize handles are drawn or dragged here, unlike the library, which gives a
            // selected resizable object grab handles for its resizing tool.
            using (Pen pen = new Pen(c, BoundingHandlePenWidth / DocScale))
                foreach (KeyValuePair<GoObject, GoObject> h in Selection.Handles)
                {
                    if (!h.Key.CanView())
                        continue;
                    if (h.Key is GoStroke s)
                    {
                        float hs = 3 / DocScale;
                        for (int i = 0; i < s.PointsCount; i++)
                            if (s.Style != GoStrokeStyle.Bezier || i == 0 || i == s.PointsCount - 1)
                                g.DrawRectangle(pen, s.GetPoint(i).X - hs, s.GetPoint(i).Y - hs, 2 * hs, 2 * hs);
                        continue;
                    }
                    RectangleF r = h.Key.Bounds;
                    g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
            g.Restore(st);
        }

        internal void PaintObjects(Graphics g, IEnumerable<GoObject> objs, RectangleF clip, bool printing)
        {
            bool wasPrinting = IsPrinting;
            IsPrinting = printing;
            try
            {
                foreach (GoObject o in objs)
                {
                    if (!o.Visible || (printing && !o.Printable))
                        continue;
                    RectangleF b = o.Bounds;
                    b.Inflate(4, 4);
                    if (clip.IsEmpty || b.IntersectsWith(clip))
                        o.Paint(g, this);
                }
            }
            finally
            {
                IsPrinting = wasPrinting;
            }
        }

        private void SetInput(MouseEventArgs e, bool doubleClick)
        {
            LastInput = new GoInputEventArgs
            {
                MouseEventArgs = e,
                Buttons = e.Button,
                Modifiers = Control.ModifierKeys,
                DoubleClick = doubleClick,
                ViewPoint = e.Location,
                DocPoint = ConvertViewToDoc(e.Location),
                Delta = e.Delta
            };
        }

        // Mono counts clicks on until the view sees a release, which a dialog that a double click opens takes: a press after
        // a press never released here is no double click.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            SetInput(e, e.Clicks >= 2 && !mPressed);
            mPressed = true;
            Tool.DoMouseDown();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetInput(e, false);
            Tool.DoMouseMove();
            if (e.Button == MouseButtons.None)
                UpdateToolTip(LastInput.DocPoint);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mPressed = false;
            SetInput(e, false);
            Tool.DoMouseUp();
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            SetInput(e, false);
            Tool.DoMouseWheel();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Return:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            LastInput = new GoInputEventArgs { Key = e.KeyCode, Modifiers = e.Modifiers, DocPoint = LastInput.DocPoint, ViewPoint = LastInput.ViewPoint };
            Tool.DoKeyDown();
        }

        private void UpdateToolTip(PointF docPoint)
        {
            string tip = null;
            for (GoObject o = Document.PickObject(docPoint, false); o != null && tip == null; o = o.Parent)
                tip = o.GetToolTip(this);
            if (tip != mShownToolTip)
            {
                mShownToolTip = tip;
                mToolTip.SetToolTip(this, tip ?? "");
            }
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        // External drag and drop: the hooks decide the effect and perform the drop.
        protected override void OnDragEnter(DragEventArgs e) { base.OnDragEnter(e); DoExternalDrag(e); }
        protected override void OnDragOver(DragEventArgs e) { base.OnDragOver(e); DoExternalDrag(e); }
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            IGoCollection dropped = DoExternalDrop(e);
            if (dropped != null && dropped != Selection)
            {
                Selection.Clear();
                foreach (GoObject o in dropped)
                    Selection.Add(o);
            }
        }

        protected virtual void DoExternalDrag(DragEventArgs evt)
        {
            evt.Effect = evt.Data.GetDataPresent(typeof(GoObject)) && AllowInsert ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected virtual IGoCollection DoExternalDrop(DragEventArgs evt)
        {
            if (!AllowInsert || !evt.Data.GetDataPresent(typeof(GoObject)))
                return null;
            GoObject obj = (GoObject)evt.Data.GetData(typeof(GoObject));
            obj.SetSpotLocation(GoObject.Middle, ConvertViewToDoc(PointToClient(new Point(evt.X, evt.Y))));
            Document.Add(obj);
            Selection.Select(obj);
            return Selection;
        }

        // Picture of a set of objects at the view's scale.
        public Bitmap GetBitmapFromCollection(IGoCollection coll)
        {
            RectangleF b = GoDocument.ComputeBounds(coll, false);
            b.Inflate(4, 4);
            int w = Math.Max(1, (int)Math.Ceiling(b.Width * DocScale)), h = Math.Max(1, (int)Math.Ceiling(b.Height * DocScale));
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(BackColor);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.ScaleTransform(DocScale, DocScale);
                g.TranslateTransform(-b.X, -b.Y);
                PaintObjects(g, coll, RectangleF.Empty, false);
            }
            return bmp;
        }

        // Printing: the printable objects spread over as many pages as they need, each page decorated.
        public virtual void Print()
        {
            using (PrintDocument pd = CreatePrintDocument())
                if (PrintShowDialog(pd) == DialogResult.OK)
                    pd.Print();
        }

        public virtual void PrintPreview()
        {
            using (PrintDocument pd = CreatePrintDocument())
                PrintPreviewShowDialog(pd);
        }

        private PrintDocument CreatePrintDocument()
        {
            PrintDocument pd = new PrintDocument();
            int page = 0;
            pd.BeginPrint += (s, e) => page = 0;
            pd.PrintPage += (s, e) =>
            {
                RectangleF b = GoDocument.ComputeBounds(Document, true);
                Rectangle m = e.MarginBounds;
                int hpmax = Math.Max(1, (int)Math.Ceiling(b.Width / Math.Max(1, m.Width)));
                int vpmax = Math.Max(1, (int)Math.Ceiling(b.Height / Math.Max(1, m.Height)));
                int hp = page % hpmax, vp = page / hpmax;
                Graphics g = e.Graphics;
                GraphicsState st = g.Save();
                g.SetClip(m);
                g.TranslateTransform(m.X - b.X - hp * m.Width, m.Y - b.Y - vp * m.Height);
                PaintObjects(g, Document, new RectangleF(b.X + hp * m.Width, b.Y + vp * m.Height, m.Width, m.Height), true);
                g.Restore(st);
                PrintDecoration(g, e, hp, hpmax, vp, vpmax);
                page++;
                e.HasMorePages = page < hpmax * vpmax;
            };
            return pd;
        }

        protected virtual void PrintDecoration(Graphics g, PrintPageEventArgs e, int hpnum, int hpmax, int vpnum, int vpmax)
        {
        }

        protected virtual DialogResult PrintShowDialog(PrintDocument pd)
        {
            using (PrintDialog dlg = new PrintDialog())
            {
                dlg.Document = pd;
                return dlg.ShowDialog(this);
            }
        }

        protected virtual void PrintPreviewShowDialog(PrintDocument pd)
        {
            using (PrintPreviewDialog dlg = new PrintPreviewDialog())
            {
                dlg.Document = pd;
                dlg.ShowDialog(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mToolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    // A small view of another view's document with a box showing (and moving) the part that view shows.
    public class GoOverview : GoView
    {
        private GoView mObserved;
        private bool mDraggingBox;
        private PointF mGrab;

        public GoOverview()
        {
            AllowSelect = AllowMove = AllowDelete = AllowEdit = AllowInsert = AllowLink = false;
        }

        public GoView Observed
        {
            get { return mObserved; }
            set
            {
                if (mObserved != null)
                    mObserved.ViewChanged -= OnObservedViewChanged;
                mObserved = value;
                if (mObserved != null)
                {
                    mObserved.ViewChanged += OnObservedViewChanged;
                    Document = mObserved.Document;
                }
                Invalidate();
            }
        }

        private void OnObservedViewChanged(object sender, EventArgs e)
        {
            if (mObserved != null && Document != mObserved.Document)
                Document = mObserved.Document;
            Invalidate();
        }

        public RectangleF OverviewRect { get { return mObserved != null ? mObserved.DocExtent : RectangleF.Empty; } }

        // The overview starts at the top-left of the document's contents.
        protected override void OnPaint(PaintEventArgs e)
        {
            if (mObserved != null && !mDraggingBox)
            {
                RectangleF b = Document.ComputeBounds();
                if (!b.IsEmpty)
                {
                    BeginUpdate();
                    DocPosition = new PointF(b.X - 10, b.Y - 10);
                    EndUpdateQuiet();
                }
            }
            base.OnPaint(e);
            if (mObserved == null)
                return;
            Rectangle r = ConvertDocToView(OverviewRect);
            using (Pen p = new Pen(Color.Magenta, 2))
                e.Graphics.DrawRectangle(p, r);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (mObserved != null && e.Button == MouseButtons.Left)
            {
                PointF d = ConvertViewToDoc(e.Location);
                RectangleF box = OverviewRect;
                if (!box.Contains(d))
                    mObserved.DocPosition = new PointF(d.X - box.Width / 2, d.Y - box.Height / 2);
                mGrab = new PointF(d.X - mObserved.DocPosition.X, d.Y - mObserved.DocPosition.Y);
                mDraggingBox = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mDraggingBox && mObserved != null)
            {
                PointF d = ConvertViewToDoc(e.Location);
                mObserved.DocPosition = new PointF(d.X - mGrab.X, d.Y - mGrab.Y);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mDraggingBox = false;
            base.OnMouseUp(e);
        }
    }
}
