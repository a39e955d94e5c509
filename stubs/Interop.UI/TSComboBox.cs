// Stand-in for the engine's combo box control (items with text, value, image and data), built on a Windows Forms combo box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.UI;

namespace NationalInstruments.TestStand.Interop.Controls
{
    public enum PropertyDisplayLevel
    {
    }

    public class TSComboBoxItem
    {
        public TSComboBoxItem(string text) : this(text, null, -1) { }
        public TSComboBoxItem(string text, object value) : this(text, value, -1) { }

        public TSComboBoxItem(string text, object value, int imageIndex)
        {
            Text = text ?? "";
            Value = value;
            ImageIndex = imageIndex;
        }

        public string Text { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public object ItemData { get; set; }
        public bool HasSeparatorAbove { get; set; }

        public override string ToString() => Text;
    }

    public interface ITSComboBoxItems : IEnumerable
    {
        int Count { get; }
        TSComboBoxItem this[int index] { get; }
        void Clear();
        TSComboBoxItem Insert(int index, string text, int imageIndex, object value);
        void InsertItem(int index, TSComboBoxItem item);
    }

    internal class TSComboBoxItems : ITSComboBoxItems
    {
        private readonly ComboBox mBox;

        internal TSComboBoxItems(ComboBox box)
        {
            mBox = box;
        }

        public int Count => mBox.Items.Count;
        public TSComboBoxItem this[int index] => (TSComboBoxItem)mBox.Items[index];
        public void Clear() => mBox.Items.Clear();

        public TSComboBoxItem Insert(int index, string text, int imageIndex, object value)
        {
            var item = new TSComboBoxItem(text, value, imageIndex);
            InsertItem(index, item);
            return item;
        }

        public void InsertItem(int index, TSComboBoxItem item)
        {
            if (index < 0 || index > mBox.Items.Count) mBox.Items.Add(item);
            else mBox.Items.Insert(index, item);
        }

        public IEnumerator GetEnumerator() => mBox.Items.GetEnumerator();
    }
}

namespace NationalInstruments.TestStand.Interop.Controls.Ax
{
    public class _TSComboBoxEvents_ChangedEvent
    {
        public object newValue;
        public _TSComboBoxEvents_ChangedEvent(object newValue) { this.newValue = newValue; }
    }
    public delegate void _TSComboBoxEvents_ChangedEventHandler(object sender, _TSComboBoxEvents_ChangedEvent e);

    // The combo box's designer state, which a .resx gives as the name of its style (DropDownList: only the rows can be picked).
    [TypeConverter(typeof(Converter))]
    public class TSComboBoxState : AxHost.State
    {
        /// <summary>
        /// A real ActiveX control's state carries its saved properties in the stream. This one
        /// wraps an empty stream, so Style is the only setting it carries into the box.
        /// </summary>
        public TSComboBoxState(ComboBoxStyle style) : base(new MemoryStream(), 1, false, null) { Style = style; }

        public ComboBoxStyle Style { get; }

        public class Converter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
                new TSComboBoxState((ComboBoxStyle)Enum.Parse(typeof(ComboBoxStyle), (string)value));
        }
    }

    public class AxTSComboBox : UIControlBase
    {
        private readonly ComboBox mBox;

        public AxTSComboBox()
        {
            mBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDown, DrawMode = DrawMode.OwnerDrawFixed };
            mBox.DrawItem += DrawItem;
            mBox.PreviewKeyDown += (s, e) => OnPreviewKeyDown(e);
            mBox.SelectedIndexChanged += (s, e) => Changed?.Invoke(this, new _TSComboBoxEvents_ChangedEvent(SelectedValue));
            mBox.TextChanged += (s, e) => { if (mBox.SelectedIndex < 0) Changed?.Invoke(this, new _TSComboBoxEvents_ChangedEvent(mBox.Text)); };
            Controls.Add(mBox);
            Inner = mBox;
            Items = new TSComboBoxItems(mBox);
            Height = mBox.PreferredHeight;
        }

        public event _TSComboBoxEvents_ChangedEventHandler Changed;

        // The designer state sets the box's style; without one it takes typed text.
        public new AxHost.State OcxState
        {
            get => base.OcxState;
            set
            {
                base.OcxState = value;
                if (value is TSComboBoxState state) mBox.DropDownStyle = state.Style;
            }
        }

        public ITSComboBoxItems Items { get; }
        public ImageList ImageList { get; set; }

        public int SelectedIndex
        {
            get => mBox.SelectedIndex;
            set => mBox.SelectedIndex = value;
        }

        public TSComboBoxItem SelectedItem => mBox.SelectedItem as TSComboBoxItem;
        public object SelectedItemData => SelectedItem?.ItemData;

        // The selected item's value; setting it selects the item with that value.
        public object SelectedValue
        {
            get => SelectedItem?.Value;
            set
            {
                for (int i = 0; i < mBox.Items.Count; i++)
                {
                    if (Equals(((TSComboBoxItem)mBox.Items[i]).Value, value))
                    {
                        mBox.SelectedIndex = i;
                        return;
                    }
                }
                mBox.SelectedIndex = -1;
            }
        }

        public override string Text
        {
            get => mBox.Text;
            set => mBox.Text = value ?? "";
        }

        private void DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                var item = mBox.Items[e.Index] as TSComboBoxItem;
                int x = e.Bounds.X;
                if (item != null && ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
                {
                    e.Graphics.DrawImage(ImageList.Images[item.ImageIndex], x, e.Bounds.Y);
                    x += ImageList.ImageSize.Width + 2;
                }
                TextRenderer.DrawText(e.Graphics, mBox.Items[e.Index].ToString(), e.Font, new System.Drawing.Point(x, e.Bounds.Y), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
