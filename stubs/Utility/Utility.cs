// Stand-in for the vendor's Utility library: form localization through the engine's resource strings and MDI window tiling.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.Utility
{
    public class Localizer
    {
        private readonly Engine mEngine;

        public Localizer(Engine engine)
        {
            mEngine = engine;
        }

        // The designer texts of the form's controls are resource symbols of the category; each is replaced by its string.
        // The form's own caption is translated only when localizeCaption is true.
        public void LocalizeForm(Form form, string category, bool localizeCaption)
        {
            string caption = form.Text;
            MiscUtil.Translate(mEngine, category, form);
            if (!localizeCaption)
                form.Text = caption;
        }
    }

    public class Tiler
    {
        // Tiles the forms in a grid of near-square cells that fills the area, row by row.
        public void TileWindows(IList<Form> forms, Rectangle area)
        {
            int count = forms.Count;
            if (count == 0)
                return;
            int columns = (int)Math.Ceiling(Math.Sqrt(count));
            int rows = (int)Math.Ceiling(count / (double)columns);
            for (int i = 0; i < count; i++)
            {
                int row = i / columns;
                int column = i % columns;
                int columnsInRow = row == rows - 1 ? count - row * columns : columns;
                int width = area.Width / columnsInRow;
                int height = area.Height / rows;
                Form form = forms[i];
                if (form.WindowState != FormWindowState.Normal)
                    form.WindowState = FormWindowState.Normal;
                form.Bounds = new Rectangle(area.X + column * width, area.Y + row * height, width, height);
            }
        }
    }
}
