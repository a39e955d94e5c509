// Stand-in for the UI library's shared basics (appearances, defaultable booleans, drawing and DPI settings, value lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Shared
{
    public class PropChangeInfo
    {
        public PropChangeInfo(object source, object propId, PropChangeInfo trigger)
        {
            Source = source;
            PropId = propId;
            Trigger = trigger;
        }

        public object Source { get; }
        public object PropId { get; }
        public PropChangeInfo Trigger { get; }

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

    public abstract class KeyedSubObjectBase
    {
        public string Key { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Key ?? base.ToString(); }
    }

    // A keyed list: items are found by index or by key.
    public class KeyedCollection<T> : IEnumerable<T>, IEnumerable where T : class
    {
        protected readonly List<T> mItems = new List<T>();
        private readonly Func<T, string> mKeyOf;

        public KeyedCollection(Func<T, string> keyOf) { mKeyOf = keyOf; }

        public int Count { get { return mItems.Count; } }
        public T this[int index] { get { return mItems[index]; } }
        public T this[string key]
        {
            get
            {
                T item = Find(key);
                if (item == null)
                    throw new KeyNotFoundException("Key not found: " + key);
                return item;
            }
        }

        protected T Find(string key)
        {
            foreach (T item in mItems)
            {
                if (string.Equals(mKeyOf(item), key, StringComparison.Ordinal))
                    return item;
            }
            return null;
        }

        public bool Exists(string key) { return Find(key) != null; }
        public bool Contains(T item) { return mItems.Contains(item); }
        public int IndexOf(T item) { return mItems.IndexOf(item); }
        public int IndexOf(string key) { T item = Find(key); return item == null ? -1 : mItems.IndexOf(item); }
        public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
        public T[] ToArray() { return mItems.ToArray(); }
    }
}

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default = 0, True = 1, False = 2 }
    public enum UIElementBorderStyle { Default, None, Solid, Inset, Raised, Etched, Dashed, Dotted, InsetSoft, RaisedSoft, Rounded1, Rounded1Etched, Rounded3, Rounded4, Rounded4Thick, TwoColor, WindowsVista, Rounded }
    public enum ScaleImage { Default, Never, OnlyWhenNeeded, Always }
    public enum InfragisticsDpiAwareness { Unaware = 0, PerMonitor = 1, SystemAware = 2 }
    public enum HAlign { Default, Left, Center, Right }
    public enum VAlign { Default, Top, Middle, Bottom }
    public enum ImageBackgroundStyle { Default, Centered, Stretched, Tiled }
    public enum UIElementButtonStyle { Default, Flat, Button, Button3D, PopupBorderless, Borderless }

    public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(Infragistics.Shared.PropChangeInfo changeInfo) { ChangeInfo = changeInfo; }
        public Infragistics.Shared.PropChangeInfo ChangeInfo { get; }
    }

    public static class DrawUtility
    {
        public static bool UseGDIPlusTextRendering { get; set; }
    }

    public static class DpiUtilities
    {
        public static InfragisticsDpiAwareness MaxInfragisticsDpiAwareness { get; set; }
    }

    public static class DefaultableBooleans
    {
        public static bool Resolve(DefaultableBoolean value, bool defaultValue)
        {
            return value == DefaultableBoolean.Default ? defaultValue : value == DefaultableBoolean.True;
        }
    }

    public class FontData
    {
        public string Name { get; set; }
        public float SizeInPoints { get; set; }
        public DefaultableBoolean Bold { get; set; }
        public DefaultableBoolean Italic { get; set; }
        public DefaultableBoolean Underline { get; set; }

        // The font this data describes on top of a base font (the base when nothing is set).
        public Font Resolve(Font baseFont)
        {
            if (baseFont == null)
                baseFont = Control.DefaultFont;
            FontStyle style = baseFont.Style;
            if (Bold != DefaultableBoolean.Default) style = Bold == DefaultableBoolean.True ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            if (Italic != DefaultableBoolean.Default) style = Italic == DefaultableBoolean.True ? style | FontStyle.Italic : style & ~FontStyle.Italic;
            if (Underline != DefaultableBoolean.Default) style = Underline == DefaultableBoolean.True ? style | FontStyle.Underline : style & ~FontStyle.Underline;
            string name = string.IsNullOrEmpty(Name) ? baseFont.Name : Name;
            float size = SizeInPoints > 0 ? SizeInPoints : baseFont.SizeInPoints;
            if (name == baseFont.Name && size == baseFont.SizeInPoints && style == baseFont.Style)
                return baseFont;
            return new Font(name, size, style);
        }
    }

    public class Appearance
    {
        private readonly FontData mFontData = new FontData();

        public Appearance() { }
        public Appearance(string key) { Key = key; }

        public string Key { get; set; }
        // Image, image path or image list index, as the callers hand it.
        public object Image { get; set; }
        public Image ImageBackground { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public int BorderSize { get; set; } = -1;
        public HAlign TextHAlign { get; set; }
        public VAlign TextVAlign { get; set; }
        public FontData FontData { get { return mFontData; } }
        public event EventHandler Changed;

        internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        // The image this appearance shows: an Image, or an index into the given list.
        public Image GetImage(ImageList list)
        {
            if (Image is Image img)
                return img;
            if (Image is int index && list != null && index >= 0 && index < list.Images.Count)
                return list.Images[index];
            if (Image is string key && list != null && list.Images.ContainsKey(key))
                return list.Images[key];
            return null;
        }

        public void ApplyTo(Control control)
        {
            if (!ForeColor.IsEmpty) control.ForeColor = ForeColor;
            if (!BackColor.IsEmpty) control.BackColor = BackColor;
            if (!string.IsNullOrEmpty(mFontData.Name) || mFontData.SizeInPoints > 0)
                control.Font = mFontData.Resolve(control.Font);
        }
    }

    public class AppearancesCollection : Infragistics.Shared.KeyedCollection<Appearance>
    {
        public AppearancesCollection() : base(a => a.Key) { }
        public Appearance Add(string key) { Appearance a = new Appearance(key); mItems.Add(a); return a; }
    }

    public class ValueListItem
    {
        public ValueListItem() { }
        public ValueListItem(object dataValue) { DataValue = dataValue; }
        public ValueListItem(object dataValue, string displayText) { DataValue = dataValue; DisplayText = displayText; }

        public object DataValue { get; set; }
        private string mDisplayText;
        public string DisplayText { get { return mDisplayText ?? DataValue?.ToString() ?? ""; } set { mDisplayText = value; } }
        public object Tag { get; set; }
        public Appearance Appearance { get; } = new Appearance();
        public override string ToString() { return DisplayText; }
    }

    public class ValueListItemsCollection : IEnumerable<ValueListItem>, IEnumerable
    {
        private readonly List<ValueListItem> mItems = new List<ValueListItem>();
        internal event EventHandler Changed;

        public int Count { get { return mItems.Count; } }
        public ValueListItem this[int index] { get { return mItems[index]; } }
        public ValueListItem Add(ValueListItem item) { mItems.Add(item); Changed?.Invoke(this, EventArgs.Empty); return item; }
        public ValueListItem Add(object dataValue) { return Add(new ValueListItem(dataValue)); }
        public ValueListItem Add(object dataValue, string displayText) { return Add(new ValueListItem(dataValue, displayText)); }
        public void Insert(int index, ValueListItem item) { mItems.Insert(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        public void Remove(ValueListItem item) { mItems.Remove(item); Changed?.Invoke(this, EventArgs.Empty); }
        public void RemoveAt(int index) { mItems.RemoveAt(index); Changed?.Invoke(this, EventArgs.Empty); }
        public void Clear() { mItems.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
        public int IndexOf(ValueListItem item) { return mItems.IndexOf(item); }
        public IEnumerator<ValueListItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    public class ValueList
    {
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
        public int MaxDropDownItems { get; set; } = 8;
        public ScaleImage ScaleItemImage { get; set; }
        public int SelectedIndex { get; set; } = -1;
        public ValueListItem SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < ValueListItems.Count ? ValueListItems[SelectedIndex] : null; }
            set { SelectedIndex = value == null ? -1 : ValueListItems.IndexOf(value); }
        }

        public ValueListItem FindByDataValue(object dataValue)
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
    public enum DrawPhase { None = 0, BeforeDrawFocus = 1, BeforeDrawElement = 2, AfterDrawElement = 4 }

    public class UIElement
    {
        public UIElement(Rectangle rect) { Rect = rect; }
        public Rectangle Rect { get; set; }
    }

    public class UIElementDrawParams
    {
        public UIElementDrawParams(Graphics graphics, UIElement element) { Graphics = graphics; Element = element; }
        public Graphics Graphics { get; }
        public UIElement Element { get; }
    }

    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    // A control that occupies a docking edge of a form (the dock manager keeps panes inside it).
    public interface IDockingArea
    {
    }
}
