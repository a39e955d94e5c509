// Stand-in for the diagram library's simple shapes (GoShape, GoRectangle, GoText, GoImage, GoCollapsibleHandle), drawn with GDI+.
using System;
using System.Drawing;

namespace Northwoods.Go
{
    public class GoShape : GoObject
    {
        private Pen mPen = Pens.Black;
        private Brush mBrush;

        public virtual Pen Pen
        {
            get { return mPen; }
            set { if (mPen != value) { mPen = value; Changed(ChangedPen, 0, null, NullRect, 0, value, NullRect); } }
        }
        public virtual Brush Brush
        {
            get { return mBrush; }
            set { if (mBrush != value) { mBrush = value; Changed(ChangedBrush, 0, null, NullRect, 0, value, NullRect); } }
        }
    }

    public class GoRectangle : GoShape
    {
        public GoRectangle()
        {
            Brush = Brushes.White;
        }

        public override void Paint(Graphics g, GoView view)
        {
            RectangleF r = Bounds;
            if (Brush != null)
                g.FillRectangle(Brush, r);
            if (Pen != null)
                g.DrawRectangle(Pen, r.X, r.Y, r.Width, r.Height);
        }
    }

    /// <summary>
    /// This GoText only draws and measures text. It has no in-place editor, so Editable does
    /// nothing for it, unlike the library's text, which opens a text box for editing.
    /// </summary>
    public class GoText : GoObject
    {
        public const int ChangedText = 1501;
        private static readonly Graphics sMeasure = Graphics.FromImage(new Bitmap(1, 1));
        private string mText = "";
        private static readonly Font sDefaultFont = new Font(FontFamily.GenericSansSerif, 8.25f);
        private Font mFont = sDefaultFont;
        private bool mAutoResizes = true;

        public GoText()
        {
            TextColor = Color.Black;
            BackgroundColor = Color.White;
            TransparentBackground = true;
            Alignment = TopLeft;
            StringTrimming = StringTrimming.None;
            Resizable = false;
        }

        public string Text
        {
            get { return mText; }
            set
            {
                string old = mText;
                mText = value ?? "";
                if (old != mText)
                {
                    Changed(ChangedText, 0, old, NullRect, 0, mText, NullRect);
                    FitSize();
                }
            }
        }
        public Font Font { get { return mFont; } set { if (value != null) { mFont = value; FitSize(); Changed(ChangedText, 0, null, NullRect, 0, null, NullRect); } } }
        public bool Bold { get { return mFont.Bold; } set { Font = new Font(mFont, value ? mFont.Style | FontStyle.Bold : mFont.Style & ~FontStyle.Bold); } }
        public float FontSize { get { return mFont.Size; } set { Font = new Font(mFont.FontFamily, value, mFont.Style); } }
        /// <summary>
        /// These are plain auto-properties here. Changing the colours, clipping, trimming, wrapping
        /// or Alignment raises no Changed, so no view repaints. The library's GoText setters report
        /// each of these changes like Text does.
        /// </summary>
        public Color TextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public bool TransparentBackground { get; set; }
        public bool Clipping { get; set; }
        public StringTrimming StringTrimming { get; set; }
        public bool Multiline { get; set; }
        public int Alignment { get; set; }
        public bool AutoResizes { get { return mAutoResizes; } set { mAutoResizes = value; FitSize(); } }

        public SizeF MeasureText()
        {
            SizeF s;
            lock (sMeasure)
                s = sMeasure.MeasureString(mText.Length == 0 ? " " : mText, mFont);
            return new SizeF((float)Math.Ceiling(s.Width), (float)Math.Ceiling(s.Height));
        }

        // An auto-resizing text takes the size of its string and keeps its alignment spot in place.
        private void FitSize()
        {
            if (!mAutoResizes)
                return;
            SizeF s = MeasureText();
            if (s == Bounds.Size)
                return;
            PointF spot = GetSpotLocation(Alignment);
            Size = s;
            SetSpotLocation(Alignment, spot);
        }

        public override void Paint(Graphics g, GoView view)
        {
            RectangleF r = Bounds;
            if (!TransparentBackground)
                using (Brush b = new SolidBrush(BackgroundColor))
                    g.FillRectangle(b, r);
            using (StringFormat f = new StringFormat())
            using (Brush tb = new SolidBrush(TextColor))
            {
                f.Trimming = StringTrimming;
                if (!Multiline)
                    f.FormatFlags |= StringFormatFlags.NoWrap;
                if (!Clipping)
                    f.FormatFlags |= StringFormatFlags.NoClip;
                int a = Alignment;
                f.Alignment = a == Middle || a == MiddleTop || a == MiddleBottom ? StringAlignment.Center
                    : a == TopRight || a == MiddleRight || a == BottomRight ? StringAlignment.Far : StringAlignment.Near;
                f.LineAlignment = a == Middle || a == MiddleLeft || a == MiddleRight ? StringAlignment.Center
                    : a == BottomLeft || a == MiddleBottom || a == BottomRight ? StringAlignment.Far : StringAlignment.Near;
                g.DrawString(mText, mFont, tb, r, f);
            }
        }
    }

    public class GoImage : GoObject
    {
        private Image mImage;

        public GoImage()
        {
            Alignment = TopLeft;
        }

        public Image Image
        {
            get { return mImage; }
            set { mImage = value; Changed(ChangedBounds, 0, null, NullRect, 0, null, NullRect); }
        }
        public int Alignment { get; set; }

        public override void Paint(Graphics g, GoView view)
        {
            if (mImage != null)
                g.DrawImage(mImage, Bounds);
        }
    }

    public interface IGoCollapsible
    {
        bool Collapsible { get; set; }
        bool IsExpanded { get; }
        void Collapse();
        void Expand();
    }

    // A small box with a plus or minus sign; a click expands or collapses the group it belongs to.
    public class GoCollapsibleHandle : GoRectangle
    {
        public GoCollapsibleHandle()
        {
            Selectable = false;
            Movable = false;
            Size = new SizeF(10, 10);
        }

        public IGoCollapsible FindCollapsible()
        {
            for (GoObject o = Parent; o != null; o = o.Parent)
                if (o is IGoCollapsible c)
                    return c;
            return null;
        }

        public override void Paint(Graphics g, GoView view)
        {
            base.Paint(g, view);
            RectangleF r = Bounds;
            float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            g.DrawLine(Pens.Black, r.X + 2, cy, r.Right - 2, cy);
            IGoCollapsible c = FindCollapsible();
            if (c != null && !c.IsExpanded)
                g.DrawLine(Pens.Black, cx, r.Y + 2, cx, r.Bottom - 2);
        }

        public override bool OnSingleClick(GoInputEventArgs evt, GoView view)
        {
            IGoCollapsible c = FindCollapsible();
            if (c == null || !c.Collapsible)
                return false;
            if (c.IsExpanded)
                c.Collapse();
            else
                c.Expand();
            return true;
        }
    }
}
