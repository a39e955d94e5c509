// Stand-in for the vendor's cell tool tip: asks its owner what to show under the mouse and shows it in a Windows Forms ToolTip.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.TSUtils
{
    public class TSToolTip : Component
    {
        [Flags]
        public enum TSToolTipFlags
        {
            None = 0,
            Default = 0,
            CenterVerticalTextWithIcon = 1,
            Allow_Tooltip = 2,
            Allow_Tooltip_To_Become_New_Tip = 4
        }

        public class LabelValuePair
        {
            public LabelValuePair(string label, string value)
            {
                Label = label;
                Value = value;
            }

            public string Label { get; set; }

            public string Value { get; set; }
        }

        public delegate bool QueryHasToolTipDelegate(Point location, out Rectangle areaToFit, out string tipText, out TSToolTipFlags toolTipFlags);

        public delegate bool QueryHasToolTipDelegate2(Point location, out Rectangle areaToFit, out List<LabelValuePair> tipTextValues, out TSToolTipFlags toolTipFlags);

        private readonly Control mControl;
        private readonly QueryHasToolTipDelegate mQuery;
        private readonly QueryHasToolTipDelegate2 mQuery2;
        private readonly ToolTip mToolTip = new ToolTip();
        private Rectangle mShownArea = Rectangle.Empty;

        public TSToolTip(Control control, IContainer container, QueryHasToolTipDelegate query)
            : this(control, container)
        {
            mQuery = query;
        }

        public TSToolTip(Control control, IContainer container, QueryHasToolTipDelegate2 query)
            : this(control, container)
        {
            mQuery2 = query;
        }

        private TSToolTip(Control control, IContainer container)
        {
            mControl = control;
            HorizTextPadding = 2;
            mVertTextPadding = 1;
            if (container != null)
                container.Add(this);
            control.MouseMove += OnControlMouseMove;
            control.MouseLeave += OnControlMouseLeave;
        }

        public int HorizTextPadding { get; set; }

        private int mVertTextPadding;

        public int HorizOffset { get; set; }

        public string CurrentText { get; private set; }

        // Pads the text so one line of the control's font sits centered in a cell of the given height.
        public void SetVerticalPaddingBasedOnOneLineCellHeight(int cellHeight, bool centerText, bool includeBorder)
        {
            int textHeight = mControl.Font.Height;
            int padding = centerText ? Math.Max(0, (cellHeight - textHeight) / 2) : 0;
            mVertTextPadding = includeBorder ? padding + 1 : padding;
        }

        public void Hide()
        {
            mToolTip.Hide(mControl);
            mShownArea = Rectangle.Empty;
            CurrentText = null;
        }

        // Asks the owner for the tip at a point of the control; shows it, or hides a shown tip when there is none.
        public void UpdateTip(Point location)
        {
            Rectangle area;
            string text;
            TSToolTipFlags flags;
            if (!Query(location, out area, out text, out flags) || string.IsNullOrEmpty(text))
            {
                if (CurrentText != null)
                    Hide();
                return;
            }
            if (area == mShownArea && text == CurrentText)
                return;
            mShownArea = area;
            CurrentText = text;
            // Under Mono the tip is a window of its own that takes the presses, so it lies just below the area, not over it.
            mToolTip.Show(text, mControl, area.X + HorizOffset + HorizTextPadding, area.Bottom + mVertTextPadding);
        }

        private bool Query(Point location, out Rectangle area, out string text, out TSToolTipFlags flags)
        {
            if (mQuery != null)
                return mQuery(location, out area, out text, out flags);
            List<LabelValuePair> values;
            text = null;
            if (!mQuery2(location, out area, out values, out flags) || values == null || values.Count == 0)
                return false;
            StringBuilder sb = new StringBuilder();
            foreach (LabelValuePair pair in values)
            {
                if (sb.Length > 0)
                    sb.AppendLine();
                sb.Append(string.IsNullOrEmpty(pair.Label) ? pair.Value : pair.Label + " " + pair.Value);
            }
            text = sb.ToString();
            return true;
        }

        private void OnControlMouseMove(object sender, MouseEventArgs e)
        {
            UpdateTip(e.Location);
        }

        // The pointer moved onto the tip window leaves the control too: the tip goes, so the control gets the mouse back.
        private void OnControlMouseLeave(object sender, EventArgs e)
        {
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mControl.MouseMove -= OnControlMouseMove;
                mControl.MouseLeave -= OnControlMouseLeave;
                mToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
