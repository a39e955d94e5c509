// Stand-in for the vendor's border renderer: paints a control's border either the original way or in the theme's grid-line color.
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;

namespace NationalInstruments.TestStand.TSUtils.ThemeServices
{
    public enum RenderOptions
    {
        OriginalBorder,
        ThemedBorder
    }

    public sealed class BorderRenderer : IDisposable
    {
        private readonly Control mControl;
        private readonly bool mRedrawOnResize;
        private RenderOptions mRenderOptions;

        public BorderRenderer(Control control, RenderOptions renderOptions, bool redrawOnResize)
        {
            mControl = control;
            mRenderOptions = renderOptions;
            mRedrawOnResize = redrawOnResize;
            control.Paint += OnPaint;
            control.Resize += OnResize;
        }

        public RenderOptions RenderOptions
        {
            get { return mRenderOptions; }
            set
            {
                if (mRenderOptions != value)
                {
                    mRenderOptions = value;
                    mControl.Invalidate();
                }
            }
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            if (mRenderOptions != RenderOptions.ThemedBorder)
                return;
            Rectangle r = mControl.ClientRectangle;
            using (Pen pen = new Pen(UITheme.GridLineColor))
                e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        private void OnResize(object sender, EventArgs e)
        {
            if (mRedrawOnResize == false && mRenderOptions == RenderOptions.ThemedBorder)
                mControl.Invalidate();
        }

        public void Dispose()
        {
            mControl.Paint -= OnPaint;
            mControl.Resize -= OnResize;
        }
    }
}
