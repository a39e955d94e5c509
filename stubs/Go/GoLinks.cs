// Stand-in for the diagram library's nodes, ports and links (GoNode, GoTextNode, GoPort, GoStroke, GoLink, GoLabeledLink), drawn with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Northwoods.Go
{
    public enum GoStrokeStyle { Line, Bezier }
    public enum GoLinkAdjustingStyle { Calculate, Scale }

    public interface IGoPort
    {
        GoObject GoObject { get; }
        IGoNode Node { get; }
        IList<IGoLink> Links { get; }
    }

    public interface IGoLink
    {
        GoObject GoObject { get; }
        IGoPort FromPort { get; set; }
        IGoPort ToPort { get; set; }
        IGoNode FromNode { get; }
        IGoNode ToNode { get; }
    }

    public interface IGoNode
    {
        GoObject GoObject { get; }
        IList<IGoNode> Sources { get; }
        IList<IGoNode> Destinations { get; }
        IList<IGoLink> Links { get; }
        IList<IGoLink> SourceLinks { get; }
        IList<IGoLink> DestinationLinks { get; }
    }

    public class GoPort : GoShape, IGoPort
    {
        public const int ChangedAddedLink = 1709, ChangedRemovedLink = 1710;
        private readonly List<IGoLink> mLinks = new List<IGoLink>();

        public GoPort()
        {
            Selectable = false;
            Movable = false;
            Pen = null;
            EndSegmentLength = 10;
            Size = new SizeF(6, 6);
        }

        public GoObject GoObject { get { return this; } }
        public IGoNode Node { get { for (GoObject o = Parent; o != null; o = o.Parent) if (o is IGoNode n) return n; return null; } }
        public IList<IGoLink> Links { get { return mLinks.ToArray(); } }
        public int LinksCount { get { return mLinks.Count; } }
        public float EndSegmentLength { get; set; }
        // The side of its node the port sits on (a spot), which gives the direction links leave it.
        public int Spot { get; set; }

        internal void AddLink(IGoLink link)
        {
            if (mLinks.Contains(link))
                return;
            mLinks.Add(link);
            Changed(ChangedAddedLink, 0, null, NullRect, 0, link, NullRect);
        }

        internal void RemoveLink(IGoLink link)
        {
            if (mLinks.Remove(link))
                Changed(ChangedRemovedLink, 0, link, NullRect, 0, null, NullRect);
        }

        public override void Changed(int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.Changed(subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if (subhint == ChangedBounds)
                foreach (IGoLink l in mLinks.ToArray())
                    if (l is GoLink gl)
                        gl.CalculateStroke();
                    else if (l is GoLabeledLink ll)
                        ll.CalculateStroke();
        }

        internal PointF Direction
        {
            get
            {
                switch (Spot)
                {
                    case MiddleLeft: return new PointF(-1, 0);
                    case MiddleRight: return new PointF(1, 0);
                    case MiddleTop: return new PointF(0, -1);
                    case MiddleBottom: return new PointF(0, 1);
                    default: return PointF.Empty;
                }
            }
        }

        /// <summary>
        /// Ports are never drawn in this stub, whatever their pen or brush, unlike the library's
        /// port, which draws its shape according to its Style.
        /// </summary>
        public override void Paint(Graphics g, GoView view)
        {
        }
    }

    public class GoNode : GoGroup, IGoNode
    {
        public GoObject GoObject { get { return this; } }

        public IList<GoPort> Ports
        {
            get
            {
                List<GoPort> ports = new List<GoPort>();
                foreach (GoObject o in this)
                    if (o is GoPort p)
                        ports.Add(p);
                return ports;
            }
        }

        private bool OwnsPort(IGoPort p) { return p != null && p.Node == this; }

        public IList<IGoLink> Links
        {
            get
            {
                List<IGoLink> all = new List<IGoLink>();
                foreach (GoPort p in Ports)
                    foreach (IGoLink l in p.Links)
                        if (!all.Contains(l))
                            all.Add(l);
                return all;
            }
        }

        public IList<IGoLink> SourceLinks { get { return Links.FindAll(l => OwnsPort(l.ToPort)); } }
        public IList<IGoLink> DestinationLinks { get { return Links.FindAll(l => OwnsPort(l.FromPort)); } }

        public IList<IGoNode> Sources
        {
            get
            {
                List<IGoNode> nodes = new List<IGoNode>();
                foreach (IGoLink l in SourceLinks)
                    if (l.FromNode != null && !nodes.Contains(l.FromNode))
                        nodes.Add(l.FromNode);
                return nodes;
            }
        }

        public IList<IGoNode> Destinations
        {
            get
            {
                List<IGoNode> nodes = new List<IGoNode>();
                foreach (IGoLink l in DestinationLinks)
                    if (l.ToNode != null && !nodes.Contains(l.ToNode))
                        nodes.Add(l.ToNode);
                return nodes;
            }
        }

        // Removing a node from its document removes the links attached to it.
        internal override void OnLayerChanged(GoLayer oldLayer, GoLayer newLayer)
        {
            base.OnLayerChanged(oldLayer, newLayer);
            if (newLayer == null)
                foreach (IGoLink l in Links)
                    l.GoObject.Remove();
        }
    }

    internal static class ListExtensions
    {
        public static IList<T> FindAll<T>(this IList<T> list, Predicate<T> match)
        {
            List<T> r = new List<T>();
            foreach (T t in list)
                if (match(t))
                    r.Add(t);
            return r;
        }
    }

    public class GoTextNode : GoNode
    {
        private SizeF mTopLeftMargin = new SizeF(4, 2), mBottomRightMargin = new SizeF(4, 2);
        private bool mAutoResizes = true;

        public GoTextNode()
        {
            Background = new GoRectangle();
            Background.Selectable = false;
            Label = new GoText();
            Label.Selectable = false;
            Label.Alignment = Middle;
            Add(Background);
            Add(Label);
            LeftPort = AddPort(MiddleLeft);
            RightPort = AddPort(MiddleRight);
            TopPort = AddPort(MiddleTop);
            BottomPort = AddPort(MiddleBottom);
            Background.Size = new SizeF(40, 20);
            RunLayout(null);
        }

        private GoPort AddPort(int spot)
        {
            GoPort p = new GoPort();
            p.Spot = spot;
            Add(p);
            return p;
        }

        public GoRectangle Background { get; private set; }
        public GoText Label { get; private set; }
        public GoPort LeftPort { get; private set; }
        public GoPort RightPort { get; private set; }
        public GoPort TopPort { get; private set; }
        public GoPort BottomPort { get; private set; }
        public string Text { get { return Label.Text; } set { Label.Text = value; } }
        public Brush Brush { get { return Background.Brush; } set { Background.Brush = value; } }
        public Pen Pen { get { return Background.Pen; } set { Background.Pen = value; } }
        public SizeF TopLeftMargin { get { return mTopLeftMargin; } set { mTopLeftMargin = value; RunLayout(null); } }
        public SizeF BottomRightMargin { get { return mBottomRightMargin; } set { mBottomRightMargin = value; RunLayout(null); } }
        public bool AutoResizes { get { return mAutoResizes; } set { mAutoResizes = value; RunLayout(null); } }

        // The node's bounds are its background; ports, labels and handles are laid out around it.
        public override RectangleF Bounds
        {
            get { return Background != null ? Background.Bounds : base.Bounds; }
            set { base.Bounds = value; }
        }

        protected override void MoveChildren(RectangleF old, RectangleF value)
        {
            if (Math.Abs(old.Width - value.Width) < 0.01f && Math.Abs(old.Height - value.Height) < 0.01f)
            {
                base.MoveChildren(old, value);
                return;
            }
            mMoving = true;
            try
            {
                foreach (GoObject c in this)
                    if (c != Background && !(c is GoPort) && c != Label)
                        c.Position = new PointF(c.Position.X + value.X - old.X, c.Position.Y + value.Y - old.Y);
                Background.Bounds = value;
            }
            finally
            {
                mMoving = false;
            }
            RunLayout(null);
        }

        public override void LayoutChildren(GoObject childchanged)
        {
            if (Background == null || Label == null)
                return;
            RectangleF bg = Background.Bounds;
            if (mAutoResizes)
            {
                SizeF ls = Label.AutoResizes ? Label.MeasureText() : Label.Size;
                bg = new RectangleF(bg.X, bg.Y, ls.Width + mTopLeftMargin.Width + mBottomRightMargin.Width, ls.Height + mTopLeftMargin.Height + mBottomRightMargin.Height);
                Background.Bounds = bg;
                Label.Bounds = new RectangleF(bg.X + mTopLeftMargin.Width, bg.Y + mTopLeftMargin.Height, ls.Width, ls.Height);
            }
            else
            {
                Label.Bounds = new RectangleF(bg.X + mTopLeftMargin.Width, bg.Y + mTopLeftMargin.Height,
                    Math.Max(0, bg.Width - mTopLeftMargin.Width - mBottomRightMargin.Width), Math.Max(0, bg.Height - mTopLeftMargin.Height - mBottomRightMargin.Height));
            }
            foreach (GoPort p in new[] { LeftPort, RightPort, TopPort, BottomPort })
                if (p != null)
                    p.SetSpotLocation(Middle, Background.GetSpotLocation(p.Spot));
        }
    }

    public class GoStroke : GoShape
    {
        private readonly List<PointF> mPoints = new List<PointF>();
        private bool mHighlight;

        public GoStroke()
        {
            Style = GoStrokeStyle.Line;
        }

        public GoStrokeStyle Style { get; set; }
        public float Curviness { get; set; }
        public bool ToArrow { get; set; }
        public bool FromArrow { get; set; }
        public Pen HighlightPen { get; set; }
        public bool Highlight { get { return mHighlight; } set { if (mHighlight != value) { mHighlight = value; Changed(ChangedPen, 0, null, NullRect, 0, null, NullRect); } } }
        public virtual float PickMargin { get { return 3f; } }
        public int PointsCount { get { return mPoints.Count; } }
        public PointF GetPoint(int i) { return mPoints[i]; }

        public void AddPoint(float x, float y) { AddPoint(new PointF(x, y)); }
        public void AddPoint(PointF p) { RectangleF old = Bounds; mPoints.Add(p); Changed(ChangedBounds, 0, null, old, 0, null, Bounds); }
        public void ClearPoints() { mPoints.Clear(); }

        protected void SetPoints(IList<PointF> pts)
        {
            RectangleF old = Bounds;
            mPoints.Clear();
            mPoints.AddRange(pts);
            Changed(ChangedBounds, 0, null, old, 0, null, Bounds);
        }

        protected bool IsCurved { get { return Style == GoStrokeStyle.Bezier && mPoints.Count == 4; } }

        // The drawn line as a polyline (curves are sampled).
        protected List<PointF> Polyline()
        {
            if (!IsCurved)
                return new List<PointF>(mPoints);
            List<PointF> r = new List<PointF>();
            PointF a = mPoints[0], b = mPoints[1], c = mPoints[2], d = mPoints[3];
            for (int i = 0; i <= 20; i++)
            {
                float t = i / 20f, u = 1 - t;
                r.Add(new PointF(u * u * u * a.X + 3 * u * u * t * b.X + 3 * u * t * t * c.X + t * t * t * d.X,
                    u * u * u * a.Y + 3 * u * u * t * b.Y + 3 * u * t * t * c.Y + t * t * t * d.Y));
            }
            return r;
        }

        public PointF MidPoint
        {
            get
            {
                List<PointF> pl = Polyline();
                if (pl.Count == 0)
                    return Center;
                float total = 0;
                for (int i = 1; i < pl.Count; i++)
                    total += Dist(pl[i - 1], pl[i]);
                float half = total / 2;
                for (int i = 1; i < pl.Count; i++)
                {
                    float d = Dist(pl[i - 1], pl[i]);
                    if (d >= half && d > 0)
                        return new PointF(pl[i - 1].X + (pl[i].X - pl[i - 1].X) * half / d, pl[i - 1].Y + (pl[i].Y - pl[i - 1].Y) * half / d);
                    half -= d;
                }
                return pl[pl.Count - 1];
            }
        }

        private static float Dist(PointF a, PointF b) { return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }

        public override RectangleF Bounds
        {
            get
            {
                if (mPoints.Count == 0)
                    return base.Bounds;
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (PointF p in mPoints)
                {
                    x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y);
                }
                return new RectangleF(x0, y0, x1 - x0, y1 - y0);
            }
            set
            {
                if (mPoints.Count == 0)
                {
                    base.Bounds = value;
                    return;
                }
                RectangleF old = Bounds;
                float sx = old.Width > 0 ? value.Width / old.Width : 1, sy = old.Height > 0 ? value.Height / old.Height : 1;
                for (int i = 0; i < mPoints.Count; i++)
                    mPoints[i] = new PointF(value.X + (mPoints[i].X - old.X) * sx, value.Y + (mPoints[i].Y - old.Y) * sy);
                Changed(ChangedBounds, 0, null, old, 0, null, value);
            }
        }

        public override bool ContainsPoint(PointF p)
        {
            List<PointF> pl = Polyline();
            float margin = PickMargin + (Pen != null ? Pen.Width / 2 : 0);
            for (int i = 1; i < pl.Count; i++)
            {
                PointF a = pl[i - 1], b = pl[i];
                float dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
                float t = len > 0 ? Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len)) : 0;
                if (Dist(p, new PointF(a.X + t * dx, a.Y + t * dy)) <= margin)
                    return true;
            }
            return false;
        }

        public override void Paint(Graphics g, GoView view)
        {
            if (mPoints.Count < 2)
                return;
            if (mHighlight && HighlightPen != null)
                DrawLine(g, HighlightPen);
            if (Pen != null)
            {
                DrawLine(g, Pen);
                List<PointF> pl = Polyline();
                if (ToArrow)
                    DrawArrow(g, pl[pl.Count - 2], pl[pl.Count - 1]);
                if (FromArrow)
                    DrawArrow(g, pl[1], pl[0]);
            }
        }

        private void DrawLine(Graphics g, Pen pen)
        {
            if (IsCurved)
                g.DrawBezier(pen, mPoints[0], mPoints[1], mPoints[2], mPoints[3]);
            else
                g.DrawLines(pen, mPoints.ToArray());
        }

        private void DrawArrow(Graphics g, PointF from, PointF tip)
        {
            float d = Dist(from, tip);
            if (d <= 0)
                return;
            // Arrowheads have a fixed size here, 8 plus the pen width long and 3 plus the pen
            // width to each side; the library sizes them from the stroke's arrow length, width and
            // shaft length settings.
            float len = 8 + Pen.Width, wid = 3 + Pen.Width;
            float ux = (tip.X - from.X) / d, uy = (tip.Y - from.Y) / d;
            PointF bas = new PointF(tip.X - ux * len, tip.Y - uy * len);
            PointF[] tri = { tip, new PointF(bas.X - uy * wid, bas.Y + ux * wid), new PointF(bas.X + uy * wid, bas.Y - ux * wid) };
            using (Brush b = new SolidBrush(Pen.Color))
                g.FillPolygon(b, tri);
        }
    }

    public class GoLink : GoStroke, IGoLink
    {
        private GoPort mFromPort, mToPort;

        public GoLink()
        {
            Selectable = true;
        }

        public GoObject GoObject { get { return Parent as GoLabeledLink ?? (GoObject)this; } }
        internal IGoLink Outer { get { return Parent as GoLabeledLink ?? (IGoLink)this; } }
        public IGoPort FromPort { get { return mFromPort; } set { SetPort(ref mFromPort, value); } }
        public IGoPort ToPort { get { return mToPort; } set { SetPort(ref mToPort, value); } }
        public IGoNode FromNode { get { return mFromPort != null ? mFromPort.Node : null; } }
        public IGoNode ToNode { get { return mToPort != null ? mToPort.Node : null; } }
        public bool Orthogonal { get; set; }
        /// <summary>
        /// AvoidsNodes, AdjustingStyle, Relinkable and DragsNode are only stored in this stub and
        /// change nothing; in the library AvoidsNodes routes orthogonal links around nodes and
        /// Relinkable lets the user reconnect a link's ends.
        /// </summary>
        public bool AvoidsNodes { get; set; }
        public GoLinkAdjustingStyle AdjustingStyle { get; set; }
        public bool Relinkable { get; set; }
        public bool DragsNode { get; set; }
        public bool HighlightWhenSelected { get; set; }

        public override void AddSelectionHandles(GoSelection sel, GoObject selectedObj)
        {
            if (HighlightWhenSelected)
                Highlight = true;
            else
                base.AddSelectionHandles(sel, selectedObj);
        }

        public override void RemoveSelectionHandles(GoSelection sel)
        {
            if (HighlightWhenSelected)
                Highlight = false;
            base.RemoveSelectionHandles(sel);
        }

        private void SetPort(ref GoPort field, IGoPort value)
        {
            GoPort p = value as GoPort;
            if (field == p)
                return;
            GoPort other = field == mFromPort ? mToPort : mFromPort;
            if (field != null && field != other)
                field.RemoveLink(Outer);
            field = p;
            if (p != null)
                p.AddLink(Outer);
            CalculateStroke();
        }

        internal override void OnLayerChanged(GoLayer oldLayer, GoLayer newLayer)
        {
            foreach (GoPort p in new[] { mFromPort, mToPort })
                if (p != null)
                {
                    if (newLayer == null)
                        p.RemoveLink(Outer);
                    else
                        p.AddLink(Outer);
                }
        }

        // Routes the stroke between the two ports: straight ends leaving each port's side, then a curve, a line or right angles.
        public virtual void CalculateStroke()
        {
            if (mFromPort == null || mToPort == null)
                return;
            PointF p0 = mFromPort.Center, p3 = mToPort.Center;
            PointF d0 = mFromPort.Direction, d3 = mToPort.Direction;
            float s0 = mFromPort.EndSegmentLength, s3 = mToPort.EndSegmentLength;
            List<PointF> pts = new List<PointF>();
            if (mFromPort == mToPort)
            {
                if (d0.IsEmpty)
                    d0 = new PointF(1, 0);
                float l = Math.Max(Math.Max(s0 * 2, Curviness * 2), 30);
                PointF n = new PointF(-d0.Y, d0.X);
                pts.Add(p0);
                pts.Add(new PointF(p0.X + d0.X * l + n.X * l / 2, p0.Y + d0.Y * l + n.Y * l / 2));
                pts.Add(new PointF(p0.X + d0.X * l - n.X * l / 2, p0.Y + d0.Y * l - n.Y * l / 2));
                pts.Add(p3);
                if (Orthogonal || Style != GoStrokeStyle.Bezier)
                    pts = new List<PointF> { p0, pts[1], pts[2], p3 };
                SetPoints(pts);
                return;
            }
            PointF a = new PointF(p0.X + d0.X * s0, p0.Y + d0.Y * s0), b = new PointF(p3.X + d3.X * s3, p3.Y + d3.Y * s3);
            if (Orthogonal)
            {
                pts.Add(p0);
                pts.Add(a);
                if (d0.Y == 0)
                {
                    float mx = (a.X + b.X) / 2;
                    pts.Add(new PointF(mx, a.Y));
                    pts.Add(new PointF(mx, b.Y));
                }
                else
                {
                    float my = (a.Y + b.Y) / 2;
                    pts.Add(new PointF(a.X, my));
                    pts.Add(new PointF(b.X, my));
                }
                pts.Add(b);
                pts.Add(p3);
            }
            else if (Style == GoStrokeStyle.Bezier)
            {
                // Curviness is ignored here except for a link from a port back to itself, so every
                // Bezier link between two ports gets the same bend; in the library Curviness sets
                // how far a Bezier link bows.
                float dist = (float)Math.Sqrt((p3.X - p0.X) * (p3.X - p0.X) + (p3.Y - p0.Y) * (p3.Y - p0.Y));
                float k = Math.Max(Math.Max(s0, s3), dist / 3);
                pts.Add(p0);
                pts.Add(new PointF(p0.X + d0.X * k, p0.Y + d0.Y * k));
                pts.Add(new PointF(p3.X + d3.X * k, p3.Y + d3.Y * k));
                pts.Add(p3);
            }
            else
            {
                pts.Add(p0);
                if (!d0.IsEmpty) pts.Add(a);
                if (!d3.IsEmpty) pts.Add(b);
                pts.Add(p3);
            }
            SetPoints(pts);
        }

    }

    // A link drawn by a real link child, with an optional label in its middle.
    public class GoLabeledLink : GoGroup, IGoLink
    {
        /// <summary>
        /// This stub has only a middle label; the library's labeled link also has FromLabel and
        /// ToLabel at its two ends.
        /// </summary>
        private GoObject mMidLabel;
        private bool mMidLabelCentered;

        public GoLabeledLink()
        {
            RealLink = CreateRealLink();
            Add(RealLink);
        }

        public virtual GoLink CreateRealLink()
        {
            return new GoLink();
        }

        public GoLink RealLink { get; private set; }
        public GoObject GoObject { get { return this; } }
        public IGoPort FromPort { get { return RealLink.FromPort; } set { RealLink.FromPort = value; } }
        public IGoPort ToPort { get { return RealLink.ToPort; } set { RealLink.ToPort = value; } }
        public IGoNode FromNode { get { return RealLink.FromNode; } }
        public IGoNode ToNode { get { return RealLink.ToNode; } }
        public Pen Pen { get { return RealLink.Pen; } set { RealLink.Pen = value; } }
        public Pen HighlightPen { get { return RealLink.HighlightPen; } set { RealLink.HighlightPen = value; } }
        public bool Highlight { get { return RealLink.Highlight; } set { RealLink.Highlight = value; } }
        public bool Orthogonal { get { return RealLink.Orthogonal; } set { RealLink.Orthogonal = value; } }
        public GoStrokeStyle Style { get { return RealLink.Style; } set { RealLink.Style = value; } }
        public float Curviness { get { return RealLink.Curviness; } set { RealLink.Curviness = value; } }
        public bool ToArrow { get { return RealLink.ToArrow; } set { RealLink.ToArrow = value; } }
        public bool FromArrow { get { return RealLink.FromArrow; } set { RealLink.FromArrow = value; } }
        public bool AvoidsNodes { get { return RealLink.AvoidsNodes; } set { RealLink.AvoidsNodes = value; } }
        public GoLinkAdjustingStyle AdjustingStyle { get { return RealLink.AdjustingStyle; } set { RealLink.AdjustingStyle = value; } }
        public bool Relinkable { get { return RealLink.Relinkable; } set { RealLink.Relinkable = value; } }
        public bool DragsNode { get { return RealLink.DragsNode; } set { RealLink.DragsNode = value; } }
        public bool HighlightWhenSelected { get { return RealLink.HighlightWhenSelected; } set { RealLink.HighlightWhenSelected = value; } }

        public GoObject MidLabel
        {
            get { return mMidLabel; }
            set
            {
                if (mMidLabel == value)
                    return;
                if (mMidLabel != null)
                    Remove(mMidLabel);
                mMidLabel = value;
                if (value != null)
                    Add(value);
                PositionLabel();
            }
        }

        public bool MidLabelCentered { get { return mMidLabelCentered; } set { mMidLabelCentered = value; PositionLabel(); } }

        public void CalculateStroke()
        {
            RealLink.CalculateStroke();
            PositionLabel();
        }

        public override void LayoutChildren(GoObject childchanged)
        {
            if (childchanged == null || childchanged == RealLink)
                PositionLabel();
        }

        private void PositionLabel()
        {
            if (mMidLabel == null || RealLink.PointsCount < 2)
                return;
            PointF mid = RealLink.MidPoint;
            if (mMidLabelCentered)
                mMidLabel.SetSpotLocation(Middle, mid);
            else
                mMidLabel.SetSpotLocation(BottomLeft, new PointF(mid.X + 2, mid.Y - 2));
        }

        public override void AddSelectionHandles(GoSelection sel, GoObject selectedObj)
        {
            RealLink.AddSelectionHandles(sel, this);
        }

        public override void RemoveSelectionHandles(GoSelection sel)
        {
            RealLink.RemoveSelectionHandles(sel);
        }

        internal override void OnLayerChanged(GoLayer oldLayer, GoLayer newLayer)
        {
            RealLink.OnLayerChanged(oldLayer, newLayer);
        }
    }
}
