// Stand-in for the diagram library's base objects (GoObject, GoGroup, observers, spots), built on GDI+.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Northwoods.Go
{
    public interface IGoCollection : IEnumerable<GoObject>
    {
        int Count { get; }
        bool Contains(GoObject obj);
    }

    public class GoObject
    {
        public const int NoSpot = 0, Middle = 1, MiddleCenter = 1, TopLeft = 2, TopRight = 4, BottomRight = 8, BottomLeft = 16,
            MiddleTop = 32, TopCenter = 32, MiddleRight = 64, RightCenter = 64, MiddleBottom = 128, BottomCenter = 128,
            MiddleLeft = 256, LeftCenter = 256;
        public const int ChangedBounds = 1001, ChangedVisible = 1003, ChangedPrintable = 1004, ChangedPen = 1005, ChangedBrush = 1006;
        public static readonly RectangleF NullRect = RectangleF.Empty;

        private RectangleF mBounds;
        private bool mVisible = true, mPrintable = true;
        private List<GoObject> mObservers;
        internal GoGroup mParent;
        internal GoLayer mLayer;

        public GoObject()
        {
            Selectable = Movable = Deletable = Editable = Resizable = Reshapable = AutoRescales = true;
        }

        public virtual RectangleF Bounds
        {
            get { return mBounds; }
            set
            {
                RectangleF old = mBounds;
                if (old == value)
                    return;
                mBounds = value;
                Changed(ChangedBounds, 0, null, old, 0, null, value);
            }
        }
        public PointF Position { get { return Bounds.Location; } set { Bounds = new RectangleF(value, Bounds.Size); } }
        public virtual PointF Location { get { return Position; } set { Position = value; } }
        public SizeF Size { get { return Bounds.Size; } set { Bounds = new RectangleF(Bounds.Location, value); } }
        public float Width { get { return Bounds.Width; } set { Size = new SizeF(value, Bounds.Height); } }
        public float Height { get { return Bounds.Height; } set { Size = new SizeF(Bounds.Width, value); } }
        public PointF Center { get { return GetSpotLocation(Middle); } }

        public bool Visible
        {
            get { return mVisible; }
            set { if (mVisible != value) { mVisible = value; Changed(ChangedVisible, 0, !value, NullRect, 0, value, NullRect); } }
        }
        public bool Printable
        {
            get { return mPrintable; }
            set { if (mPrintable != value) { mPrintable = value; Changed(ChangedPrintable, 0, !value, NullRect, 0, value, NullRect); } }
        }
        /// <summary>
        /// These flags are plain auto-properties here, so setting one raises no Changed. The
        /// library's GoObject setters report each change through Changed with a hint of its own.
        /// </summary>
        public bool Selectable { get; set; }
        public bool Movable { get; set; }
        public bool Deletable { get; set; }
        public bool Editable { get; set; }
        public bool Resizable { get; set; }
        public bool Reshapable { get; set; }
        public bool AutoRescales { get; set; }
        public bool SkipsUndoManager { get; set; }
        public int PartID { get; set; }

        public GoGroup Parent { get { return mParent; } }
        public GoObject TopLevelObject { get { GoObject o = this; while (o.mParent != null) o = o.mParent; return o; } }
        public GoLayer Layer { get { return TopLevelObject.mLayer; } }
        public GoDocument Document { get { GoLayer l = Layer; return l != null ? l.Document : null; } }

        public bool CanView() { return mVisible && (mParent == null || mParent.CanView()); }
        public bool CanPrint() { return mVisible && mPrintable && (mParent == null || mParent.CanPrint()); }
        public bool CanSelect() { return Selectable && (Document == null || Document.AllowSelect); }
        public bool CanMove() { return Movable && (Document == null || Document.AllowMove); }

        public void Remove()
        {
            if (mParent != null)
                mParent.Remove(this);
            else if (mLayer != null)
                mLayer.Remove(this);
        }

        public PointF GetSpotLocation(int spot)
        {
            RectangleF r = Bounds;
            float l = r.X, c = r.X + r.Width / 2, rt = r.Right, t = r.Y, m = r.Y + r.Height / 2, b = r.Bottom;
            switch (spot)
            {
                case TopLeft: return new PointF(l, t);
                case TopRight: return new PointF(rt, t);
                case BottomRight: return new PointF(rt, b);
                case BottomLeft: return new PointF(l, b);
                case MiddleTop: return new PointF(c, t);
                case MiddleRight: return new PointF(rt, m);
                case MiddleBottom: return new PointF(c, b);
                case MiddleLeft: return new PointF(l, m);
                default: return new PointF(c, m);
            }
        }

        public void SetSpotLocation(int spot, PointF p)
        {
            PointF cur = GetSpotLocation(spot);
            RectangleF r = Bounds;
            Bounds = new RectangleF(r.X + p.X - cur.X, r.Y + p.Y - cur.Y, r.Width, r.Height);
        }

        public void AddObserver(GoObject obj)
        {
            if (mObservers == null)
                mObservers = new List<GoObject>();
            if (obj != null && !mObservers.Contains(obj))
                mObservers.Add(obj);
        }

        public void RemoveObserver(GoObject obj)
        {
            if (mObservers != null)
                mObservers.Remove(obj);
        }

        public virtual void Changed(int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            if (mObservers != null)
                foreach (GoObject o in mObservers.ToArray())
                    o.OnObservedChanged(this, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if (mParent != null)
                mParent.OnChildChanged(this, subhint);
            GoDocument doc = Document;
            if (doc != null)
                doc.RaiseChanged();
        }

        protected virtual void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
        }

        public virtual bool ContainsPoint(PointF p)
        {
            RectangleF r = Bounds;
            r.Inflate(0.5f, 0.5f);
            return r.Contains(p);
        }

        // The deepest visible object at the point; the document walks up to a selectable one when asked.
        public virtual GoObject Pick(PointF p)
        {
            // Pick takes only the point here. The library's Pick also takes a selectableOnly flag
            // and does that filtering itself.
            return CanView() && ContainsPoint(p) ? this : null;
        }

        public virtual void Paint(Graphics g, GoView view)
        {
        }

        public virtual string GetToolTip(GoView view)
        {
            return null;
        }

        public virtual bool OnSingleClick(GoInputEventArgs evt, GoView view)
        {
            return false;
        }

        public virtual bool OnDoubleClick(GoInputEventArgs evt, GoView view)
        {
            return false;
        }

        public virtual void AddSelectionHandles(GoSelection sel, GoObject selectedObj)
        {
            sel.SetHandle(this, selectedObj);
        }

        public virtual void RemoveSelectionHandles(GoSelection sel)
        {
            sel.SetHandle(this, null);
        }

        internal virtual void OnLayerChanged(GoLayer oldLayer, GoLayer newLayer)
        {
        }
    }

    // An object made of child objects; its bounds are the union of its children and moving it moves them.
    public class GoGroup : GoObject, IGoCollection
    {
        private readonly List<GoObject> mChildren = new List<GoObject>();
        private bool mInLayout;
        internal bool mMoving;

        public int Count { get { return mChildren.Count; } }
        public bool Contains(GoObject obj) { return mChildren.Contains(obj); }
        public IEnumerator<GoObject> GetEnumerator() { return ((IEnumerable<GoObject>)mChildren.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public virtual void Add(GoObject obj)
        {
            if (obj == null || mChildren.Contains(obj))
                return;
            if (obj.mParent != null)
                obj.mParent.Remove(obj);
            else if (obj.mLayer != null)
                obj.mLayer.Remove(obj);
            mChildren.Add(obj);
            obj.mParent = this;
            RunLayout(obj);
            Changed(ChangedBounds, 0, null, NullRect, 0, null, NullRect);
        }

        public virtual bool Remove(GoObject obj)
        {
            if (obj == null || !mChildren.Remove(obj))
                return false;
            obj.mParent = null;
            Changed(ChangedBounds, 0, null, NullRect, 0, null, NullRect);
            return true;
        }

        public override RectangleF Bounds
        {
            get
            {
                bool any = false;
                RectangleF u = RectangleF.Empty;
                foreach (GoObject c in mChildren)
                {
                    RectangleF b = c.Bounds;
                    u = any ? RectangleF.Union(u, b) : b;
                    any = true;
                }
                return any ? u : base.Bounds;
            }
            set
            {
                RectangleF old = Bounds;
                if (old == value)
                    return;
                if (mChildren.Count == 0)
                {
                    base.Bounds = value;
                    return;
                }
                MoveChildren(old, value);
                Changed(ChangedBounds, 0, null, old, 0, null, value);
            }
        }

        protected virtual void MoveChildren(RectangleF old, RectangleF value)
        {
            bool sameSize = Math.Abs(old.Width - value.Width) < 0.01f && Math.Abs(old.Height - value.Height) < 0.01f;
            float sx = old.Width > 0 ? value.Width / old.Width : 1, sy = old.Height > 0 ? value.Height / old.Height : 1;
            mMoving = true;
            try
            {
                foreach (GoObject c in mChildren)
                {
                    RectangleF b = c.Bounds;
                    // Every child is moved and scaled in proportion here, whatever its
                    // AutoRescales says. The library's group rescales only the children whose
                    // AutoRescales is true and just moves the others.
                    if ((old.Width <= 0 || old.Height <= 0) && b == old)
                        c.Bounds = value;
                    else if (sameSize)
                        c.Bounds = new RectangleF(b.X + value.X - old.X, b.Y + value.Y - old.Y, b.Width, b.Height);
                    else
                        c.Bounds = new RectangleF(value.X + (b.X - old.X) * sx, value.Y + (b.Y - old.Y) * sy, b.Width * sx, b.Height * sy);
                }
            }
            finally
            {
                mMoving = false;
            }
            if (!sameSize)
                RunLayout(null);
        }

        internal void OnChildChanged(GoObject child, int subhint)
        {
            if (subhint == ChangedBounds && !mMoving)
                RunLayout(child);
        }

        protected void RunLayout(GoObject child)
        {
            if (mInLayout)
                return;
            mInLayout = true;
            try
            {
                LayoutChildren(child);
            }
            finally
            {
                mInLayout = false;
            }
        }

        public virtual void LayoutChildren(GoObject childchanged)
        {
        }

        public override bool ContainsPoint(PointF p)
        {
            foreach (GoObject c in mChildren)
                if (c.CanView() && c.ContainsPoint(p))
                    return true;
            return false;
        }

        public override GoObject Pick(PointF p)
        {
            if (!CanView())
                return null;
            for (int i = mChildren.Count - 1; i >= 0; i--)
            {
                GoObject hit = mChildren[i].Pick(p);
                if (hit != null)
                    return hit;
            }
            return null;
        }

        public override void Paint(Graphics g, GoView view)
        {
            foreach (GoObject c in mChildren)
                if (c.Visible && (view == null || !view.IsPrinting || c.Printable))
                    c.Paint(g, view);
        }

        internal override void OnLayerChanged(GoLayer oldLayer, GoLayer newLayer)
        {
            foreach (GoObject c in mChildren)
                c.OnLayerChanged(oldLayer, newLayer);
        }
    }
}
