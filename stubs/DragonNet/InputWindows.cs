// Stand-in for the property grid library's cell editors (input windows: text, expression text, check box, drop-down list,
// buttons), Windows Forms controls that read their value from the row data and write edits back to it.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DragonNet.Common;

namespace DragonNet.Common
{
    // What handles a cell's mouse and key messages for a kind of input window.
    public interface IInputWindowSink
    {
        /// <summary>
        /// Cell editors on Windows Forms controls that read and write values through the row data.
        /// Idle cells are painted by PaintCell from Display values, images and text attributes.
        /// HandleMessage starts text editing on a double click, typed character or F2, raises a
        /// button event for a click in a text cell's right-hand 22-pixel button strips, toggles
        /// check boxes on a click or space, and starts list editing on a click, F2 or F4.
        /// EndEdit(true) writes text only when it changed and is editable; check boxes and lists
        /// write on each change, their loading flags keeping LoadValue from writing.
        /// </summary>
        void Message(ref TIWMsg msg);
    }
}

namespace DragonNet
{
    // The editor of one cell. The panel paints idle cells through PaintCell and shows the window itself while editing.
    public class InputWindow : UserControl
    {
        private bool mEditing;

        protected InputWindow(TIWCreate createStruct)
        {
            CreateStruct = createStruct ?? new TIWCreate();
            BackColor = SystemColors.Window;
        }

        public TIWCreate CreateStruct { get; private set; }
        public Data RowData { get { return CreateStruct.Data; } }
        public WndPropertyPanel.WndPropertyPanel Panel { get { return CreateStruct.Panel; } }
        public int ColumnID { get { return CreateStruct.ColumnID; } }
        public bool IsEditing { get { return mEditing; } }

        public event EventHandler<TIWEvent> ElementEvent;

        protected TIWValueArgs ValueArgs(ValueContext context, ElementId id = ElementId.MainControl)
        {
            return new TIWValueArgs(CreateStruct) { ValueContext = context, ControlID = id, InputWindow = this };
        }

        public bool CellEnabled { get { return RowData == null || RowData.IsEnabled(new TIWEnabledAttributes(CreateStruct) { ControlID = ElementId.MainControl }); } }
        public bool CanEdit { get { return CellEnabled && (Panel == null || !Panel.ReadOnly); } }

        // Painting of the cell while it is not being edited: images, then the display text.
        public virtual void PaintCell(Graphics g, Rectangle r, bool selected)
        {
            PaintImagesAndText(g, r, selected, RowData != null ? RowData.GetStringValue(ValueArgs(ValueContext.Display)) : "");
        }

        protected Rectangle PaintImagesAndText(Graphics g, Rectangle r, bool selected, string text)
        {
            if (RowData == null)
                return r;
            TIWImageArgs ia = new TIWImageArgs { Panel = Panel, Row = CreateStruct.Row, ColumnID = ColumnID, ControlID = ElementId.Image };
            RowData.GetImages(ia);
            if (ia.ImageList != null)
                foreach (int i in ia.ImageIndices)
                    if (i >= 0 && i < ia.ImageList.Images.Count && r.Width > 16)
                    {
                        g.DrawImage(ia.ImageList.Images[i], r.X + 1, r.Y + (r.Height - 16) / 2, 16, 16);
                        r = new Rectangle(r.X + 18, r.Y, r.Width - 18, r.Height);
                    }
            TIWTextAttributes ta = new TIWTextAttributes { Panel = Panel, Row = CreateStruct.Row, ColumnID = ColumnID, ControlID = ElementId.MainControl };
            RowData.GetTextAttributes(ta);
            Color c = !CellEnabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : ta.color;
            TextRenderer.DrawText(g, text ?? "", Font, r, c, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            return r;
        }

        // The panel calls these around an edit.
        public void BeginEdit()
        {
            mEditing = true;
            LoadValue();
        }

        public void EndEdit(bool commit)
        {
            if (!mEditing)
                return;
            if (commit)
                CommitValue();
            mEditing = false;
        }

        public virtual void LoadValue() { }

        public virtual bool CommitValue() { return true; }

        // Asks the panel to close this editor (it then calls EndEdit).
        protected void RequestEndEdit(bool commit)
        {
            if (Panel != null)
                Panel.EndEditing(commit);
            else
                EndEdit(commit);
        }

        protected internal virtual void HandleMessage(ref TIWMsg msg)
        {
            TextInputWindow.GetSink().Message(ref msg);
        }

        protected void RaiseEvent(EventType type, object eventData, ElementId id)
        {
            TIWEvent e = new TIWEvent { Panel = Panel, Row = CreateStruct.Row, ColumnID = ColumnID, ControlID = id, Event = type, EventData = eventData, InputWindow = this };
            ElementEvent?.Invoke(this, e);
            RowData?.InputWindowEvent(e);
        }
    }

    // A text editor, optionally with images and buttons (their clicks reach the row data as input window events).
    public class TextInputWindow : InputWindow
    {
        private sealed class TextSink : IInputWindowSink
        {
            public void Message(ref TIWMsg msg)
            {
                if (msg.Kind == TIWMsgKind.DoubleClick || msg.Kind == TIWMsgKind.Char || (msg.Kind == TIWMsgKind.KeyDown && msg.Key == Keys.F2))
                    msg.StartEditing = true;
            }
        }

        private static readonly IInputWindowSink sSink = new TextSink();
        protected readonly TextBox mTextBox = new TextBox();
        private string mLoaded = "";

        public TextInputWindow(TIWCreate createStruct, TIWEditorArgs editorArgs) : this(createStruct, editorArgs, null)
        {
        }

        public TextInputWindow(TIWCreate createStruct, TIWEditorArgs editorArgs, TIWElementArgs elements) : base(createStruct)
        {
            EditorArgs = editorArgs ?? new TIWEditorArgs(true, false);
            Elements = elements;
            mTextBox.BorderStyle = BorderStyle.None;
            mTextBox.Multiline = EditorArgs.Multiline;
            mTextBox.Dock = DockStyle.Fill;
            mTextBox.KeyDown += OnTextKeyDown;
            Leave += (s, e) => { if (IsEditing) RequestEndEdit(true); };
            Controls.Add(mTextBox);
            int buttons = elements != null ? Math.Max(0, Math.Min(elements.Buttons, 4)) : 0;
            for (int i = buttons - 1; i >= 0; i--)
            {
                ElementId id = ElementId.kButton1 + i;
                Button b = new Button { Dock = DockStyle.Right, Width = 22, Text = "...", Tag = id, FlatStyle = FlatStyle.System };
                b.MouseUp += (s, e) => RaiseEvent(EventType.MouseUp, e, id);
                Controls.Add(b);
            }
        }

        public static IInputWindowSink GetSink() { return sSink; }

        public TIWEditorArgs EditorArgs { get; private set; }
        public TIWElementArgs Elements { get; private set; }
        public TextBox TextBox { get { return mTextBox; } }
        public override string Text { get { return mTextBox.Text; } set { mTextBox.Text = value; } }

        public override void LoadValue()
        {
            mLoaded = RowData != null ? RowData.GetStringValue(ValueArgs(ValueContext.ValCntxt_EditInitialString)) ?? "" : "";
            mTextBox.Text = mLoaded;
            mTextBox.ReadOnly = !EditorArgs.Editable || !CanEdit;
            mTextBox.SelectAll();
            ActiveControl = mTextBox;
        }

        public override bool CommitValue()
        {
            if (RowData == null || mTextBox.ReadOnly || mTextBox.Text == mLoaded)
                return true;
            bool ok = RowData.SetStringValue(ValueArgs(ValueContext.Edit), mTextBox.Text);
            if (ok)
                mLoaded = mTextBox.Text;
            return ok;
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = e.SuppressKeyPress = true;
                RequestEndEdit(false);
            }
            else if (e.KeyCode == Keys.Enter && !(EditorArgs.Multiline && e.Control))
            {
                e.Handled = e.SuppressKeyPress = true;
                RequestEndEdit(true);
            }
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected)
        {
            int buttons = Elements != null ? Math.Max(0, Math.Min(Elements.Buttons, 4)) : 0;
            Rectangle text = new Rectangle(r.X, r.Y, Math.Max(0, r.Width - buttons * 22), r.Height);
            base.PaintCell(g, text, selected);
            for (int i = 0; i < buttons; i++)
            {
                Rectangle br = new Rectangle(text.Right + i * 22, r.Y + 1, 21, r.Height - 2);
                ButtonRenderer.DrawButton(g, br, CellEnabled ? PushButtonState.Normal : PushButtonState.Disabled);
                TIWImageArgs ia = new TIWImageArgs { Panel = Panel, Row = CreateStruct.Row, ColumnID = ColumnID, ControlID = ElementId.kButton1 + i };
                RowData?.GetImages(ia);
                if (ia.ImageList != null && ia.ImageIndices.Count > 0 && ia.ImageIndices[0] >= 0 && ia.ImageIndices[0] < ia.ImageList.Images.Count)
                    g.DrawImage(ia.ImageList.Images[ia.ImageIndices[0]], br.X + (br.Width - 16) / 2, br.Y + (br.Height - 16) / 2, 16, 16);
                else
                    TextRenderer.DrawText(g, "...", Font, br, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        // Clicks on a button area of an idle cell reach the row data like clicks on the live buttons.
        protected internal override void HandleMessage(ref TIWMsg msg)
        {
            int buttons = Elements != null ? Math.Max(0, Math.Min(Elements.Buttons, 4)) : 0;
            if (msg.Kind == TIWMsgKind.Click && buttons > 0 && msg.Panel != null)
            {
                Rectangle cell = msg.Panel.GetCellBounds(msg.Row, msg.Panel.Columns.IndexOfId(msg.ColumnID));
                int fromRight = cell.Right - msg.Location.X;
                if (fromRight >= 0 && fromRight < buttons * 22)
                {
                    int i = buttons - 1 - fromRight / 22;
                    RaiseEvent(EventType.MouseUp, new MouseEventArgs(MouseButtons.Left, 1, msg.Location.X, msg.Location.Y, 0), ElementId.kButton1 + i);
                    msg.Handled = true;
                    return;
                }
            }
            base.HandleMessage(ref msg);
        }
    }

    // A text editor for expressions; the context the expression is checked against travels with it.
    public class ExpressionTextInputWindow : TextInputWindow
    {
        public ExpressionTextInputWindow(TIWCreate createStruct, TIWExpressionEditArgs args) : this(createStruct, args, null)
        {
        }

        public ExpressionTextInputWindow(TIWCreate createStruct, TIWExpressionEditArgs args, TIWElementArgs elements)
            : base(createStruct, args ?? new TIWExpressionEditArgs(null, true, false), elements)
        {
        }

        public object Context { get { return ((TIWExpressionEditArgs)EditorArgs).Context; } }
    }

    // A check box cell: a click or the space bar flips the value at once.
    public class CheckBoxInputWindow : InputWindow
    {
        private readonly CheckBox mCheckBox = new CheckBox();

        public CheckBoxInputWindow(TIWCreate createStruct) : base(createStruct)
        {
            mCheckBox.Dock = DockStyle.Fill;
            mCheckBox.CheckedChanged += (s, e) => { if (IsEditing && !mLoading) { Write(mCheckBox.Checked); } };
            Controls.Add(mCheckBox);
        }

        private bool mLoading;

        public bool Checked { get { return RowData != null && RowData.GetNumericValue(ValueArgs(ValueContext.Display)) != 0; } }

        public override void LoadValue()
        {
            mLoading = true;
            mCheckBox.Checked = Checked;
            mCheckBox.Enabled = CanEdit;
            mLoading = false;
        }

        private void Write(bool value)
        {
            if (RowData == null || !CanEdit)
                return;
            RowData.SetNumericValue(ValueArgs(ValueContext.Edit), value ? 1 : 0);
            RaiseEvent(EventType.ValueChanged, value, ElementId.MainControl);
            Panel?.InvalidateProperty(CreateStruct.Row, -1);
        }

        public void Toggle()
        {
            Write(!Checked);
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected)
        {
            bool on = Checked, enabled = CellEnabled;
            CheckBoxState st = on ? (enabled ? CheckBoxState.CheckedNormal : CheckBoxState.CheckedDisabled) : (enabled ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled);
            CheckBoxRenderer.DrawCheckBox(g, new Point(r.X + 3, r.Y + (r.Height - 13) / 2), st);
        }

        protected internal override void HandleMessage(ref TIWMsg msg)
        {
            if (msg.Kind == TIWMsgKind.Click || (msg.Kind == TIWMsgKind.Char && msg.Char == ' '))
            {
                Toggle();
                msg.Handled = true;
            }
        }
    }

    // A drop-down list of named values; choosing one writes its value.
    public class DropDownComboBoxInputWindow : InputWindow
    {
        private readonly ComboBox mCombo = new ComboBox();
        private bool mLoading;

        public DropDownComboBoxInputWindow(TIWCreate createStruct, TIWDropListArgs args) : base(createStruct)
        {
            DropListArgs = args ?? new TIWDropListArgs(null);
            mCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            mCombo.Dock = DockStyle.Fill;
            mCombo.Items.AddRange(DropListArgs.Items);
            mCombo.SelectedIndexChanged += (s, e) =>
            {
                if (!IsEditing || mLoading || !(mCombo.SelectedItem is ValuePair p))
                    return;
                if (RowData != null && CanEdit)
                {
                    RowData.SetObjectValue(ValueArgs(ValueContext.Edit), p.Value);
                    RaiseEvent(EventType.ValueChanged, p.Value, ElementId.MainControl);
                }
            };
            mCombo.DropDownClosed += (s, e) => RequestEndEdit(false);
            mCombo.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter) RequestEndEdit(false); };
            Controls.Add(mCombo);
        }

        public TIWDropListArgs DropListArgs { get; private set; }

        // The item that matches the row's value (by number or by text).
        public ValuePair CurrentItem
        {
            get
            {
                if (RowData == null)
                    return null;
                object v = RowData.GetObjectValue(ValueArgs(ValueContext.Edit));
                string display = RowData.GetStringValue(ValueArgs(ValueContext.Display));
                foreach (ValuePair p in DropListArgs.Items)
                {
                    if (v != null && !(v is string) && IsNumber(v) && Convert.ToInt64(v) == p.Value)
                        return p;
                    if (v is string s && (s == p.Text || s == p.Value.ToString()))
                        return p;
                }
                foreach (ValuePair p in DropListArgs.Items)
                    if (p.Text == display)
                        return p;
                return null;
            }
        }

        private static bool IsNumber(object v) { return v is int || v is long || v is short || v is double || v is float || v is decimal || v is Enum || v is bool; }

        public override void LoadValue()
        {
            mLoading = true;
            mCombo.SelectedItem = CurrentItem;
            mCombo.Enabled = CanEdit;
            mLoading = false;
            ActiveControl = mCombo;
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected)
        {
            ValuePair p = CurrentItem;
            string text = p != null ? p.Text : RowData != null ? RowData.GetStringValue(ValueArgs(ValueContext.Display)) : "";
            Rectangle tr = new Rectangle(r.X, r.Y, Math.Max(0, r.Width - 16), r.Height);
            PaintImagesAndText(g, tr, selected, text);
            int x = r.Right - 11, y = r.Y + r.Height / 2 - 1;
            g.FillPolygon(CellEnabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
        }

        protected internal override void HandleMessage(ref TIWMsg msg)
        {
            if (msg.Kind == TIWMsgKind.Click || msg.Kind == TIWMsgKind.DoubleClick || (msg.Kind == TIWMsgKind.KeyDown && (msg.Key == Keys.F2 || msg.Key == Keys.F4)))
                msg.StartEditing = true;
        }

        public void ShowDropDown()
        {
            if (mCombo.IsHandleCreated && mCombo.Enabled)
                mCombo.DroppedDown = true;
        }
    }
}
