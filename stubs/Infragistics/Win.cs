// Stand-in for the UI library's shared basics (property change info, appearances, defaultable booleans, drawing and DPI settings, value lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Shared
{
    // One property change; a change caused by another keeps it as its trigger.
    public class PropChangeInfo
    {
        internal PropChangeInfo(object source, object propId, PropChangeInfo trigger)
        {
            Source = source;
            PropId = propId;
            Trigger = trigger;
        }

        public object Source { get; }
        internal object PropId { get; }
        internal PropChangeInfo Trigger { get; }

        public PropChangeInfo FindPropId(object propId)
        {
            for (PropChangeInfo p = this; p != null; p = p.Trigger)
            {
                if (Equals(p.PropId, propId))
                    return p;
            }
            return null;
        }
    }
}

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default = 0, True = 1, False = 2 }
    public enum UIElementBorderStyle { Default, Rounded4 = 13 }
    public enum ScaleImage { Default, Always = 3 }
    public enum InfragisticsDpiAwareness { Unaware = 0 }
    public enum AlphaBlendMode { Optimized }

    public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(Infragistics.Shared.PropChangeInfo changeInfo) { ChangeInfo = changeInfo; }
        public Infragistics.Shared.PropChangeInfo ChangeInfo { get; }
    }

    public static class DrawUtility
    {
        /// <summary>
        /// This value is only stored in the stub and nothing reads it. In the library it switches
        /// the controls' text drawing between GDI+ and GDI.
        /// </summary>
        public static bool UseGDIPlusTextRendering { get; set; }
    }

    public static class DpiUtilities
    {
        public static InfragisticsDpiAwareness MaxInfragisticsDpiAwareness { get; set; }
    }

    public class FontData
    {
        internal FontData() { }
        public string Name { get; set; }
        public float SizeInPoints { get; set; }
    }

    public class Appearance
    {
        internal Appearance() { }
        // Image, image name or image list index, as the callers hand it.
        public object Image { get; set; }
        public Image ImageBackground { get; set; }
        public Color ForeColor { get; set; }
        public FontData FontData { get; } = new FontData();

        // The image this appearance shows: an Image, or an index or key into the given list.
        internal Image GetImage(ImageList list)
        {
            if (Image is Image img)
                return img;
            if (Image is int index && list != null && index >= 0 && index < list.Images.Count)
                return list.Images[index];
            if (Image is string key && list != null && list.Images.ContainsKey(key))
                return list.Images[key];
            return null;
        }
    }

    public class ValueListItem
    {
        private string mDisplayText;

        public object DataValue { get; set; }
        public string DisplayText { get { return mDisplayText ?? DataValue?.ToString() ?? ""; } set { mDisplayText = value; } }
        public Appearance Appearance { get; } = new Appearance();
        public override string ToString() { return DisplayText; }
    }

    public class ValueListItemsCollection : IEnumerable<ValueListItem>, IEnumerable
    {
        private readonly List<ValueListItem> mItems = new List<ValueListItem>();
        internal ValueListItemsCollection() { }
        internal Action Changed;

        public int Count { get { return mItems.Count; } }
        public ValueListItem this[int index] { get { return mItems[index]; } }
        public ValueListItem Add(ValueListItem item) { mItems.Add(item); Changed?.Invoke(); return item; }
        public void Clear() { mItems.Clear(); Changed?.Invoke(); }
        internal int IndexOf(ValueListItem item) { return mItems.IndexOf(item); }
        public IEnumerator<ValueListItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    public class ValueList
    {
        internal ValueList() { }
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
        public int MaxDropDownItems { get; set; } = 8;
        public ScaleImage ScaleItemImage { get; set; }
        internal int SelectedIndex { get; set; } = -1;

        internal ValueListItem FindByDataValue(object dataValue)
        {
            foreach (ValueListItem item in ValueListItems)
            {
                if (Equals(item.DataValue, dataValue))
                    return item;
            }
            return null;
        }
    }

    // Drawing hook of the library's controls: a filter is asked before each drawing phase.
    [Flags]
    public enum DrawPhase { None = 0, BeforeDrawFocus = 1 }

    public class UIElement
    {
        internal UIElement(Rectangle rect) { Rect = rect; }
        public Rectangle Rect { get; }
        public Control Control { get; internal set; }
    }

    // The element that draws a whole control: its background in the control's back color.
    public class ControlUIElementBase : UIElement
    {
        internal ControlUIElementBase(Control control) : base(control.ClientRectangle) { Control = control; }

        /// <summary>
        /// This only fills the invalid part of the client area with the back color, and it ignores
        /// doubleBuffer and alphaBlendMode. The library's Draw paints the element and all its child
        /// elements.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle invalidRect, bool doubleBuffer, AlphaBlendMode alphaBlendMode)
        {
            using (SolidBrush brush = new SolidBrush(Control.BackColor))
                graphics.FillRectangle(brush, Rectangle.Intersect(invalidRect, Control.ClientRectangle));
        }
    }

    public class UIElementDrawParams
    {
        internal UIElementDrawParams(Graphics graphics, UIElement element) { Graphics = graphics; Element = element; }
        public Graphics Graphics { get; }
        public UIElement Element { get; }
    }

    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

}
