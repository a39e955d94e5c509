// Stand-in for the property grid library's argument types, ids and enums (input window kinds, value contexts, element ids, events).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DragonNet
{
    public enum InputWindowType
    {
        IWT_NONE = 0, None = 0, InputWindow_None = 0,
        IWT_Text = 1, InPlaceEditable = 1,
        IWT_CheckBox = 2,
        IWT_ItemComboBox = 3,
        IWT_ExpressionEdit = 4
    }

    // Why a value is asked for: painting, the text an editor starts with, the text being committed, a description, a header.
    public enum ValueContext
    {
        Display = 0,
        Edit = 1, EditText = 1,
        ValCntxt_EditInitialString = 2,
        Description = 3,
        ValCntxt_EditHeaderString = 4
    }

    // The parts of a cell's input window: its main control, buttons, images; second-line parts have ids in TIWIDs' range.
    public enum ElementId
    {
        None = 0,
        MainControl = 1,
        kButton1 = 2, NAME_BUTTON_0 = 2,
        kButton2 = 3, NAME_BUTTON_1 = 3,
        NAME_BUTTON_9 = 11,
        EXTRA_BUTTON = 12,
        Image = 13,
        Id_ExpressionColumns = 20,
        Id_TtxExpressionButton = 21,
        Id_TxtEvaluateButton = 22,
        SecondLineMin = 0x100,
        SecondLineMax = 0x1FF
    }

    public static class TIWIDs
    {
        public const ElementId TIWIDs_SecondLineMin = ElementId.SecondLineMin;
        public const ElementId TIWIDs_SecondLineMax = ElementId.SecondLineMax;
    }

    public enum ElementStates : short { Element_Visible = 1, Element_Locked = 2 }

    public enum EventType { MouseUp, MouseButtonUp = MouseUp, ValueChanged }

    public enum InsertionType { None = 0, InsertType_None = 0, Insert = 1, InsertType_New = 1, InsertType_Context = 2 }

    public enum TIWMsgKind { Click, DoubleClick, KeyDown, Char }

    public class ValuePair
    {
        public ValuePair(string text, int value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }
        public int Value { get; private set; }
        public override string ToString() { return Text; }
    }

    // What an input window is created for: the panel, the row's data, the row, the column and the cell's place.
    public class TIWCreate
    {
        public WndPropertyPanel.WndPropertyPanel Panel { get; set; }
        public Data Data { get; set; }
        public int Row { get; set; }
        public int ColumnID { get; set; }
    }

    public class TIWCellArgs
    {
        public TIWCellArgs() { }
        public TIWCellArgs(TIWCreate create)
        {
            if (create == null)
                return;
            Panel = create.Panel;
            Row = create.Row;
            ColumnID = create.ColumnID;
        }

        public WndPropertyPanel.WndPropertyPanel Panel { get; set; }
        public int Row { get; set; }
        public int ColumnID { get; set; }
        public ElementId ControlID { get; set; }
        public ElementId ctlId { get { return ControlID; } set { ControlID = value; } }
        // The input window that asks, or null when the panel asks for painting.
        public InputWindow InputWindow { get; set; }
    }

    public class TIWValueArgs : TIWCellArgs
    {
        public TIWValueArgs() { }
        public TIWValueArgs(TIWCreate create) : base(create) { ValueContext = ValueContext.Display; }
        public TIWValueArgs(int row, int columnId, ValueContext context) { Row = row; ColumnID = columnId; ValueContext = context; }
        public ValueContext ValueContext { get; set; }
    }

    public class TIWEnabledAttributes : TIWCellArgs
    {
        public TIWEnabledAttributes() { }
        public TIWEnabledAttributes(TIWCreate create) : base(create) { }
    }

    public class TIWTextAttributes : TIWCellArgs
    {
        public TIWTextAttributes() { color = SystemColors.WindowText; }
        public Color color { get; set; }
    }

    public class TIWImageArgs : TIWCellArgs
    {
        public TIWImageArgs() { ImageIndices = new List<int>(); }
        public ImageList ImageList { get; set; }
        public List<int> ImageIndices { get; private set; }
    }

    public class TIWEvent : TIWCellArgs
    {
        public EventType Event { get; set; }
        public object EventData { get; set; }
    }

    // A mouse or key message for a cell; a handler sets StartEditing to have the panel open the cell's editor.
    public struct TIWMsg
    {
        public TIWMsgKind Kind;
        public WndPropertyPanel.WndPropertyPanel Panel;
        public Data Data;
        public int Row;
        public int ColumnID;
        public Keys Key;
        public char Char;
        public Point Location;
        public bool StartEditing;
        public bool Handled;
    }

    public class TIWEditorArgs
    {
        public TIWEditorArgs(bool editable, bool multiline)
        {
            Editable = editable;
            Multiline = multiline;
        }

        public bool Editable { get; set; }
        public bool Multiline { get; set; }
    }

    public class TIWExpressionEditArgs : TIWEditorArgs
    {
        public TIWExpressionEditArgs(object context, bool editable, bool multiline) : base(editable, multiline)
        {
            Context = context;
        }

        public object Context { get; set; }
    }

    // The parts a window shows: image and text states and the number of buttons (or a button state).
    public class TIWElementArgs
    {
        public TIWElementArgs(int image, int text, int buttons)
        {
            Image = image;
            Text = text;
            Buttons = buttons;
        }

        public int Image { get; set; }
        public int Text { get; set; }
        public int Buttons { get; set; }
    }

    public class TIWDropListArgs
    {
        public TIWDropListArgs(ValuePair[] items)
        {
            Items = items ?? new ValuePair[0];
        }

        public ValuePair[] Items { get; private set; }
    }

    public class InsertionAttributes
    {
        public int Row { get; set; }
        public IDataObject DataObject { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int row, Keys modifierKeys)
        {
            Row = row;
            ModifierKeys = modifierKeys;
        }

        public int Row { get; private set; }
        public Keys ModifierKeys { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class PrepareContextMenuEventArgs : EventArgs
    {
        public PrepareContextMenuEventArgs(int row, int columnId, ContextMenu menu)
        {
            EventRow = row;
            EventColumnId = columnId;
            ContextMenu = menu;
        }

        public int EventRow { get; private set; }
        public int EventColumnId { get; private set; }
        public ContextMenu ContextMenu { get; set; }
    }

    public delegate void PrepareContextMenuEventHandler(object sender, PrepareContextMenuEventArgs e);
}
