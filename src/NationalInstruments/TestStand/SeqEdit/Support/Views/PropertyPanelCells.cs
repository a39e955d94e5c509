// The editor's property panel cells: what one column shows for a row's property source, and the binders that edit a
// property of that source in place with the step settings controls (text, expression, check box, combo box).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Handed to ControlCreated handlers once, when a cell's input window first makes its editor;
    /// the property source is that row's.
    /// </summary>
    public class ControlCreatedEventArgs : EventArgs
    {
        public ControlCreatedEventArgs(Control control, IPropertySource propertySource)
        {
            Control = control;
            PropertySource = propertySource;
        }

        public Control Control { get; private set; }
        public IPropertySource PropertySource { get; private set; }
    }

    // How an expression cell checks its text: empty allowed, when errors are checked, the types it must evaluate to, extra constants.
    public class ExpressionEvaluationArgs
    {
        public ExpressionEvaluationArgs()
        {
            // By default an empty expression passes and errors are checked with
            // ErrorCheck_Evaluate; no evaluation types or extra constants are set.
            AllowEmpty = true;
            ErrorCheck = ErrorCheck.ErrorCheck_Evaluate;
        }

        public bool AllowEmpty { get; set; }
        public ErrorCheck ErrorCheck { get; set; }
        public EvaluationTypes ValidEvaluationTypes { get; set; }
        public PropertyObject[] AdditionalConstants { get; set; }

        public ExpressionEvaluationArgs Clone()
        {
            // MemberwiseClone is shallow. The clone has its own flags, but it shares the
            // ValidEvaluationTypes object and the AdditionalConstants array with the original, so
            // a handler that changes their contents changes them for every row.
            return (ExpressionEvaluationArgs)MemberwiseClone();
        }
    }

    /// <summary>
    /// Handlers change EvaluationArgs in place. It is a copy made for this row, so changes to its
    /// own properties stay with this row.
    /// </summary>
    public class GetEvaluationArgsEventArgs : EventArgs
    {
        public GetEvaluationArgsEventArgs(IPropertySource propertySource, ExpressionEvaluationArgs evaluationArgs)
        {
            PropertySource = propertySource;
            EvaluationArgs = evaluationArgs;
        }

        public IPropertySource PropertySource { get; private set; }
        public ExpressionEvaluationArgs EvaluationArgs { get; private set; }
    }

    // A button of a cell (a second-line or trailing button); clicking it runs the binder's OnButtonClick, which may edit through it.
    public class PropertyPanelCellButton : IUndoControl
    {
        /// <summary>
        /// Made for each button click by MessageItem and handed to OnButtonClick; the row and the
        /// command description come from that click.
        /// </summary>
        public PropertyPanelCellButton(PropertyPanelControl panel, ElementId buttonId, int row, string commandDescription)
        {
            PropertyPanelControl = panel;
            ButtonId = buttonId;
            Row = row;
            CommandDescription = commandDescription;
        }

        public PropertyPanelControl PropertyPanelControl { get; private set; }
        public ElementId ButtonId { get; private set; }
        public int Row { get; private set; }
        public string CommandDescription { get; set; }

        public bool HasDistinctRedoLocation
        {
            // Undo and redo return to the same row, so there is no separate redo location.
            get { return false; }
        }

        public LocationSpec GetUndoLocation()
        {
            // The location is the grid plus the row index, so undoing an edit made through the
            // button selects that row again.
            LocationSpec location = new LocationSpec(PropertyPanelControl);
            location.AppendLocation(new int[] { Row });
            return location;
        }

        public LocationSpec GetRedoLocation()
        {
            return GetUndoLocation();
        }
    }

    // The cell of a column: answers the panel for one row's property source.
    public class PropertyPanelCell
    {
        public PropertyPanelCell()
        {
            // The base IsEnabled returns this flag for every row.
            Enabled = true;
        }

        // The panel the cell is shown in (set when a manager takes the cell).
        public PropertyPanelControl PropertyPanelControl { get; set; }

        public bool Enabled { get; set; }

        public virtual InputWindow CreateInputWindow(TIWCreate createStruct, IPropertySource propertySource)
        {
            // Gives no window by default; a cell that should show text or be edited overrides
            // this.
            return null;
        }

        public virtual void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
        {
        }

        public virtual string GetStringValue(TIWValueArgs args, IPropertySource propertySource)
        {
            return "";
        }

        public virtual bool SetStringValue(TIWValueArgs args, string value, IPropertySource propertySource)
        {
            // Refuses every value, so the panel keeps the old text.
            return false;
        }

        public virtual bool IsEnabled(TIWEnabledAttributes args, IPropertySource propertySource)
        {
            return Enabled;
        }

        public virtual void GetImages(TIWImageArgs args, IPropertySource propertySource)
        {
        }

        public virtual void GetTextAttributes(TIWTextAttributes args, IPropertySource propertySource)
        {
        }

        public virtual void InputWindowEvent(TIWEvent iwEvent, IPropertySource propertySource, DragonNet.Data rowData)
        {
        }

        // Painting of the cell while no editor is open.
        public virtual void PaintCell(Graphics g, Rectangle r, bool selected, InputWindow window, IPropertySource propertySource)
        {
            // Only a PropertyPanelInputWindow can paint text; for any other window nothing is
            // drawn. The text comes from GetStringValue with new args built from the window's
            // create struct, so a subclass changes what is shown by overriding that method.
            PropertyPanelInputWindow host = window as PropertyPanelInputWindow;
            if (host != null)
                host.PaintText(g, r, selected, GetStringValue(new TIWValueArgs(window.CreateStruct), propertySource));
        }
    }

    // A fixed text (TestData, "use default value" ...).
    public class LabelPropertyPanelCell : PropertyPanelCell
    {
        public LabelPropertyPanelCell()
        {
            // Starts as "", so a label with no text shows an empty cell rather than null.
            Label = "";
        }

        public string Label { get; set; }

        public override string GetStringValue(TIWValueArgs args, IPropertySource propertySource)
        {
            return Label;
        }

        public override InputWindow CreateInputWindow(TIWCreate createStruct, IPropertySource propertySource)
        {
            // The window paints the label. Since this cell is not a binder, LoadValue makes no
            // editor and the cell can't be edited.
            return new PropertyPanelInputWindow(createStruct, this, propertySource);
        }
    }

    // The input window of a cell: paints through its cell and, while editing, hosts the editor control its binder made.
    public class PropertyPanelInputWindow : InputWindow, ITestStandControlData
    {
        /// <summary>
        /// Bound to one cell and one row's source for its whole life.
        /// </summary>
        private readonly PropertyPanelCell mCell;
        private readonly IPropertySource mPropertySource;
        /// <summary>
        /// Null until LoadValue first runs for a binder cell; it stays null for other cells.
        /// </summary>
        private Control mEditor;

        public PropertyPanelInputWindow(TIWCreate createStruct, PropertyPanelCell cell, IPropertySource propertySource)
            : base(createStruct)
        {
            mCell = cell;
            mPropertySource = propertySource;
        }

        public PropertyPanelCell Cell
        {
            get { return mCell; }
        }

        public IPropertySource PropertySource
        {
            get { return mPropertySource; }
        }

        public Control Editor
        {
            get { return mEditor; }
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected)
        {
            // Painting is left to the cell, so each cell type draws itself; the window passes only
            // itself and its source.
            mCell.PaintCell(g, r, selected, this, mPropertySource);
        }

        internal void PaintText(Graphics g, Rectangle r, bool selected, string text)
        {
            PaintImagesAndText(g, r, selected, text);
        }

        public override void LoadValue()
        {
            PropertyPanelCellBinder binder = mCell as PropertyPanelCellBinder;
            // Cells that are not binders have no editor, so loading does nothing.
            if (binder == null)
                return;
            if (mEditor == null)
            {
                // Built once and reused on later loads. A binder that returns null leaves the
                // window without an editor, and the next LoadValue tries again.
                mEditor = binder.CreateEditor(this, mPropertySource);
                if (mEditor == null)
                    return;
                mEditor.Dock = DockStyle.Fill;
                Controls.Add(mEditor);
                // Each control type declares its own CommittedValue event, so the handler is
                // attached through the matching cast. Any other editor commits without repainting
                // the cell.
                if (mEditor is TSTextBox)
                    ((TSTextBox)mEditor).CommittedValue += Editor_CommittedValue;
                else if (mEditor is TSExprTextBox)
                    ((TSExprTextBox)mEditor).CommittedValue += Editor_CommittedValue;
                else if (mEditor is TSCheckBox)
                    ((TSCheckBox)mEditor).CommittedValue += Editor_CommittedValue;
                else if (mEditor is TSComboBox)
                    ((TSComboBox)mEditor).CommittedValue += Editor_CommittedValue;
                mEditor.KeyDown += Editor_KeyDown;
                // Handlers run after the editor is docked, added and wired, so they see it in
                // place.
                binder.OnControlCreated(new ControlCreatedEventArgs(mEditor, mPropertySource));
            }
            // Runs on every load, not only the first, so a reused editor shows the current value
            // and editability.
            binder.LoadEditor(mEditor, mPropertySource);
            // Focuses the editor so typing goes into it.
            ActiveControl = mEditor;
        }

        public override bool CommitValue()
        {
            ICommittingControl committing = mEditor as ICommittingControl;
            // Having no editor, or an editor that is not an ICommittingControl, counts as
            // committed. Otherwise the editor decides, writing only when its text changed.
            return committing == null || committing.CommitIfModified();
        }

        private void Editor_CommittedValue(object sender, EventArgs e)
        {
            // Repaints just this cell, so the committed value shows once the editor closes.
            if (Panel != null)
                Panel.InvalidateProperty(CreateStruct.Row, ColumnID);
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                // Escape reloads the editor from the source, throwing away typed text, then ends
                // without committing. The cast holds because only binder cells get an editor.
                if (mEditor is ICommittingControl)
                    ((PropertyPanelCellBinder)mCell).LoadEditor(mEditor, mPropertySource);
                RequestEndEdit(false);
            }
            else if (e.KeyCode == Keys.Enter && !(mEditor is ComboBox && ((ComboBox)mEditor).DroppedDown))
            {
                // Enter ends with a commit, except while a combo box list is open, where Enter is
                // left to pick the item.
                e.Handled = true;
                RequestEndEdit(true);
            }
        }

        protected override void HandleMessage(ref TIWMsg msg)
        {
            // Mouse and key messages go to the cell, which may start editing or run a button.
            mCell.MessageItem(ref msg, mPropertySource);
        }

        // The editor control finds the row's source here, and the engine and form of the settings panel that holds the grid.
        IPropertySource ITestStandControlData.PropertySource
        {
            get { return mPropertySource; }
        }

        Engine ITestStandControlData.Engine
        {
            get
            {
                // Walks up from the grid to the nearest StepSettingsPanel and uses its engine.
                // Returns null when the window has no grid or the grid is not inside such a panel.
                for (Control c = Panel; c != null; c = c.Parent)
                    if (c is StepSettingsPanel)
                        return ((StepSettingsPanel)c).Engine;
                return null;
            }
        }

        Form ITestStandControlData.ParentForm
        {
            // Prefers the grid's form, and falls back to the window's own form when there is no
            // grid.
            get { return Panel != null ? Panel.FindForm() : FindForm(); }
        }
    }

    // A cell that shows and edits one property (the specifier) of the row's source; edits are undoable under the command description.
    public class PropertyPanelCellBinder : PropertyPanelCell
    {
        public delegate void ControlCreatedEventHandler(object sender, ControlCreatedEventArgs e);

        public PropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
        {
            // HighlightNonDefaultValues starts true and Elements stays null, so a new binder shows
            // text with no buttons.
            PropertySpecifier = propertySpecifier;
            CommandDescription = commandDescription;
            HighlightNonDefaultValues = true;
        }

        public IPropertySpecifier PropertySpecifier { get; set; }
        public string CommandDescription { get; set; }
        public bool HighlightNonDefaultValues { get; set; }

        // The images, text and number of trailing buttons of the cell (null: text only).
        public TIWElementArgs Elements { get; set; }

        public event ControlCreatedEventHandler ControlCreated;

        protected internal virtual void OnControlCreated(ControlCreatedEventArgs e)
        {
            // Called by the input window once per editor, after the editor is wired. Overrides
            // should call this base so ControlCreated handlers still run.
            if (ControlCreated != null)
                ControlCreated(this, e);
        }

        protected IPropertyValueAccessor GetPropertyAccessor(IPropertySource propertySource)
        {
            // Null when either the source or the specifier is missing. Every read and write below
            // treats null as no value and not editable.
            return propertySource != null && PropertySpecifier != null ? propertySource.GetPropertyAccessor(PropertySpecifier) : null;
        }

        protected string TranslatedCommandDescription
        {
            get
            {
                // A null or empty description passes through; otherwise the panel translates it
                // when there is one.
                if (string.IsNullOrEmpty(CommandDescription))
                    return CommandDescription;
                return PropertyPanelControl != null ? PropertyPanelControl.Translate(CommandDescription) : CommandDescription;
            }
        }

        // The text of the property: its value as text ("" when the selected objects differ).
        protected virtual string GetText(IPropertySource propertySource, bool getDisplayText)
        {
            // getDisplayText is not used here. A missing accessor or a null value gives "", and
            // other values are formatted in the current culture, so 1.5 shows as "1,5" under a
            // culture with a decimal comma.
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            object value = accessor != null ? accessor.Value : null;
            return value != null ? Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) : "";
        }

        public override string GetStringValue(TIWValueArgs args, IPropertySource propertySource)
        {
            // The Display context asks for display text; any other context asks for the raw text.
            return GetText(propertySource, args.ValueContext == ValueContext.Display);
        }

        public override bool SetStringValue(TIWValueArgs args, string value, IPropertySource propertySource)
        {
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            // Returns false without writing when there is no accessor or it is read-only.
            // Otherwise the write is recorded for undo under the translated command description,
            // and its result is passed back.
            return accessor != null && accessor.IsEditable && accessor.SetValue(value, new NamedUndoControl(TranslatedCommandDescription));
        }

        public override bool IsEnabled(TIWEnabledAttributes args, IPropertySource propertySource)
        {
            // Rows without a source are disabled; editability is checked separately by IsEditable.
            return Enabled && propertySource != null;
        }

        public bool IsEditable(IPropertySource propertySource)
        {
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            // A read-only panel makes every cell read-only even when the accessor is editable; a
            // cell that is not yet in a panel asks only the accessor.
            return accessor != null && accessor.IsEditable && (PropertyPanelControl == null || !PropertyPanelControl.ReadOnly);
        }

        // Values that differ from the property's default are shown in bold.
        public override void GetTextAttributes(TIWTextAttributes args, IPropertySource propertySource)
        {
            if (!HighlightNonDefaultValues)
                return;
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            // The HotTrack color is set only when there is a default, the selected objects share
            // one value, and that value differs by Equals. Equals on boxed values also compares
            // types, so an Int32 1 and a Double 1.0 count as different.
            if (accessor != null && accessor.DefaultValue != null && accessor.HasCommonValue && !Equals(accessor.Value, accessor.DefaultValue))
                args.color = SystemColors.HotTrack;
        }

        public override InputWindow CreateInputWindow(TIWCreate createStruct, IPropertySource propertySource)
        {
            return new PropertyPanelInputWindow(createStruct, this, propertySource);
        }

        // Double click, F2 or typing opens the editor; a click on a trailing button runs the button.
        public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
        {
            // A negative button count is treated as zero.
            int buttons = Elements != null ? Math.Max(0, Elements.Buttons) : 0;
            if (msg.Kind == TIWMsgKind.Click && buttons > 0 && msg.Panel != null)
            {
                Rectangle cell = msg.Panel.GetCellBounds(msg.Row, msg.Panel.Columns.IndexOfId(msg.ColumnID));
                int fromRight = cell.Right - msg.Location.X;
                // Buttons fill the right end of the cell. Example: with Right = 200 and two
                // buttons they span fromRight 0 to 39. A click at X = 190 gives fromRight 10, and
                // X = 200 gives 0, so both are hits; X = 160 gives 40, which is not a hit.
                if (fromRight >= 0 && fromRight < buttons * ButtonWidth)
                {
                    // Buttons are numbered left to right. With two buttons, fromRight 10 gives 10
                    // / 20 = 0, so kButton1 + 1 (kButton2, the rightmost); fromRight 30 gives 1,
                    // so kButton1.
                    ElementId id = ElementId.kButton1 + (buttons - 1 - fromRight / ButtonWidth);
                    // Tied to the grid that sent the message, or to the binder's panel when that
                    // grid is not a PropertyPanelControl.
                    PropertyPanelCellButton button = new PropertyPanelCellButton(msg.Panel as PropertyPanelControl ?? PropertyPanelControl, id, msg.Row, TranslatedCommandDescription);
                    OnButtonClick(button, msg.Panel.GetCellInputWindow(msg.Row, msg.ColumnID), propertySource, msg.Data, msg.Location);
                    // Marked handled and returned, so a button click never also starts editing.
                    msg.Handled = true;
                    return;
                }
            }
            // Editing starts only when the row is editable. A plain click outside the buttons does
            // not start it.
            if (msg.Kind == TIWMsgKind.DoubleClick || msg.Kind == TIWMsgKind.Char || (msg.Kind == TIWMsgKind.KeyDown && msg.Key == Keys.F2))
                msg.StartEditing = IsEditable(propertySource);
        }

        /// <summary>
        /// Width in pixels of each trailing button. Painting, hit tests and tool tips all use it,
        /// so they stay aligned.
        /// </summary>
        internal const int ButtonWidth = 20;

        protected virtual void OnButtonClick(PropertyPanelCellButton button, InputWindow inputWindow, IPropertySource propertySource, DragonNet.Data rowData, Point mousePosition)
        {
        }

        protected virtual string GetButtonToolTip(ElementId buttonId, IPropertySource propertySource)
        {
            return "";
        }

        // The tool tip of the button under a point of the cell, or null when the point is on no button.
        internal string GetToolTip(Rectangle cell, Point point, IPropertySource propertySource)
        {
            // The same mapping as MessageItem. Example: with three buttons, a point 5 pixels left
            // of the right edge gives 5 / 20 = 0, so kButton1 + 2, which is kButton3.
            int buttons = Elements != null ? Math.Max(0, Elements.Buttons) : 0;
            int fromRight = cell.Right - point.X;
            if (buttons == 0 || fromRight < 0 || fromRight >= buttons * ButtonWidth)
                return null;
            return GetButtonToolTip(ElementId.kButton1 + (buttons - 1 - fromRight / ButtonWidth), propertySource);
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected, InputWindow window, IPropertySource propertySource)
        {
            int buttons = Elements != null ? Math.Max(0, Elements.Buttons) : 0;
            // The text is narrowed to leave room for the buttons; Math.Max keeps the width at 0
            // when the cell is narrower than the buttons.
            Rectangle text = new Rectangle(r.X, r.Y, Math.Max(0, r.Width - buttons * ButtonWidth), r.Height);
            base.PaintCell(g, text, selected, window, propertySource);
            for (int i = 0; i < buttons; i++)
            {
                // Button i is drawn from where the text ends, 19 pixels wide and inset one pixel
                // top and bottom. i = 0 is kButton1, which matches the hit test.
                Rectangle br = new Rectangle(text.Right + i * ButtonWidth, r.Y + 1, ButtonWidth - 1, r.Height - 2);
                ButtonRenderer.DrawButton(g, br, PushButtonState.Normal);
                // Each button's image is asked for through GetImages with that button's id.
                TIWImageArgs ia = new TIWImageArgs { Panel = window.Panel, Row = window.CreateStruct.Row, ColumnID = window.ColumnID, ControlID = ElementId.kButton1 + i };
                GetImages(ia, propertySource);
                // Only the first index is drawn, and only when it is inside the image list; it is
                // drawn at 16 by 16, centered in the button.
                if (ia.ImageList != null && ia.ImageIndices.Count > 0 && ia.ImageIndices[0] >= 0 && ia.ImageIndices[0] < ia.ImageList.Images.Count)
                    g.DrawImage(ia.ImageList.Images[ia.ImageIndices[0]], br.X + (br.Width - 16) / 2, br.Y + (br.Height - 16) / 2, 16, 16);
            }
        }

        // The editor control of the cell; bound to the specifier, the row's source and the command description.
        protected internal virtual Control CreateEditor(PropertyPanelInputWindow host, IPropertySource propertySource)
        {
            // The default editor is a plain text box; subclasses return other controls.
            TSTextBox textBox = new TSTextBox();
            Bind(textBox, host);
            return textBox;
        }

        // Binds a step settings control to the specifier; the host hands it the row's source.
        protected void Bind(Control control, PropertyPanelInputWindow host)
        {
            // Without a panel the controls are initialized with a null translator.
            ITranslator translator = PropertyPanelControl != null ? PropertyPanelControl.Translator : null;
            string description = CommandDescription ?? "";
            // Each control type is set up through its own cast. A control of any other type gets
            // no command description or initialization, only the specifier below.
            if (control is TSTextBox)
            {
                TSTextBox textBox = (TSTextBox)control;
                textBox.CommandDescription = description;
                textBox.HighlightNonDefaultValues = HighlightNonDefaultValues;
                // The host is handed in as the control's data, so the control reads the row's
                // source, engine and parent form from the input window.
                textBox.Initialize(translator, host);
            }
            else if (control is TSExprTextBox)
            {
                TSExprTextBox exprTextBox = (TSExprTextBox)control;
                exprTextBox.CommandDescription = description;
                exprTextBox.HighlightNonDefaultValues = HighlightNonDefaultValues;
                exprTextBox.Initialize(translator, host);
            }
            else if (control is TSCheckBox)
            {
                TSCheckBox checkBox = (TSCheckBox)control;
                checkBox.CommandDescription = description;
                checkBox.HighlightNonDefaultValues = HighlightNonDefaultValues;
                checkBox.Initialize(translator, host);
            }
            else if (control is TSComboBox)
            {
                TSComboBox comboBox = (TSComboBox)control;
                comboBox.CommandDescription = description;
                comboBox.HighlightNonDefaultValues = HighlightNonDefaultValues;
                comboBox.Initialize(translator, host);
            }
            // The specifier is set after Initialize, for every bindable control, including types
            // not matched above.
            IPropertyBindable bindable = control as IPropertyBindable;
            if (bindable != null)
                bindable.PropertySpecifier = PropertySpecifier;
        }

        // Shows the current value in the editor.
        protected internal virtual void LoadEditor(Control editor, IPropertySource propertySource)
        {
            IPropertyBindable bindable = editor as IPropertyBindable;
            // Controls that are not bindable keep whatever value they already had; only their
            // enabled state is set.
            if (bindable != null)
                bindable.RefreshControlValue();
            // Enabled follows IsEditable, so a read-only panel or a read-only accessor gives a
            // disabled editor.
            editor.Enabled = IsEditable(propertySource);
        }
    }

    public class TextBoxPropertyPanelCellBinder : PropertyPanelCellBinder
    {
        public class Properties
        {
            public Properties()
            {
                // Each binder gets its own Properties with new editor args, so changing one
                // binder's settings leaves the others alone.
                EditorArgs = new TIWEditorArgs(true, false);
            }

            // A label shows the value and never opens an editor.
            public bool IsLabel { get; set; }
            public TIWEditorArgs EditorArgs { get; set; }
        }

        private readonly Properties mTextBoxProperties = new Properties();

        public TextBoxPropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
        }

        public Properties TextBoxProperties
        {
            get { return mTextBoxProperties; }
        }

        public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
        {
            base.MessageItem(ref msg, propertySource);
            // Runs after the base, so the base's button handling still works for labels; only the
            // start of editing is withdrawn.
            if (mTextBoxProperties.IsLabel || !mTextBoxProperties.EditorArgs.Editable)
                msg.StartEditing = false;
        }

        protected internal override Control CreateEditor(PropertyPanelInputWindow host, IPropertySource propertySource)
        {
            TSTextBox textBox = new TSTextBox();
            // Multiline is taken from the editor args each time an editor is made.
            textBox.Multiline = mTextBoxProperties.EditorArgs.Multiline;
            Bind(textBox, host);
            return textBox;
        }
    }

    // An expression cell: its editor checks the expression against the panel's context with the evaluation args, which
    // handlers of GetEvaluationArgs may adjust for each row.
    public class ExprTextBoxPropertyPanelCellBinder : TextBoxPropertyPanelCellBinder
    {
        public delegate void GetEvaluationArgsEventHandler(object sender, GetEvaluationArgsEventArgs e);

        public class ExprProperties
        {
            public ExprProperties()
            {
                EvaluationArgs = new ExpressionEvaluationArgs();
                Style = ExpressionEditStyles.ExpressionEditStyle_Edit;
            }

            public ExpressionEditStyles Style { get; set; }
            public IEnumerable ComboBoxItems { get; set; }
            public ExpressionEvaluationArgs EvaluationArgs { get; private set; }
        }

        private readonly ExprProperties mExprTextBoxProperties = new ExprProperties();

        public ExprTextBoxPropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
        }

        public ExprProperties ExprTextBoxProperties
        {
            get { return mExprTextBoxProperties; }
        }

        public event GetEvaluationArgsEventHandler GetEvaluationArgs;

        // The evaluation args for a row: the binder's own, as the handlers adjust them.
        public ExpressionEvaluationArgs GetRowEvaluationArgs(IPropertySource propertySource)
        {
            // Cloned so handlers change this row's copy and the binder's own args stay as set.
            // Handlers run in subscription order, and each sees the changes of the ones before it.
            ExpressionEvaluationArgs args = mExprTextBoxProperties.EvaluationArgs.Clone();
            if (GetEvaluationArgs != null)
                GetEvaluationArgs(this, new GetEvaluationArgsEventArgs(propertySource, args));
            return args;
        }

        // Checks the expression of a row: empty when not allowed, then its syntax and names in the panel's context.
        protected virtual TSError CheckExpression(IPropertySource propertySource, ExpressionEvaluationArgs evaluationArgs, Expression expression, out string errorMessage)
        {
            errorMessage = "";
            string text = expression != null ? expression.Text : "";
            // Whitespace-only text counts as empty. Example: "   " with AllowEmpty false returns
            // TS_Err_ExpressionError with a message; with AllowEmpty true it passes before
            // ErrorCheck is even looked at.
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
            {
                if (evaluationArgs.AllowEmpty)
                    return TSError.TS_OK;
                errorMessage = "The expression is empty.";
                return TSError.TS_Err_ExpressionError;
            }
            // With ErrorCheck_None only the empty test applies.
            if (evaluationArgs.ErrorCheck == ErrorCheck.ErrorCheck_None)
                return TSError.TS_OK;
            PropertyObject context = PropertyPanelControl != null ? PropertyPanelControl.Context : null;
            // Without a panel context the expression can't be evaluated, so it passes.
            if (context == null)
                return TSError.TS_OK;
            try
            {
                context.Evaluate(text);
                return TSError.TS_OK;
            }
            catch (Exception e)
            {
                // Any exception from evaluation becomes an expression error, with its message
                // handed back.
                errorMessage = e.Message;
                return TSError.TS_Err_ExpressionError;
            }
        }

        // The error of a row's expression, or TS_OK.
        public TSError CheckExpression(IPropertySource propertySource, out string errorMessage)
        {
            // The row's raw text is checked with this row's evaluation args.
            Expression expression = new Expression { Text = GetText(propertySource, false) };
            return CheckExpression(propertySource, GetRowEvaluationArgs(propertySource), expression, out errorMessage);
        }

        public override void GetTextAttributes(TIWTextAttributes args, IPropertySource propertySource)
        {
            // The base runs first, so the red set here replaces the non-default color. It runs
            // each time the grid asks for text attributes, so every such request evaluates the
            // expression again.
            base.GetTextAttributes(args, propertySource);
            string error;
            if (propertySource != null && CheckExpression(propertySource, out error) != TSError.TS_OK)
                args.color = Color.Red;
        }

        protected internal override Control CreateEditor(PropertyPanelInputWindow host, IPropertySource propertySource)
        {
            TSExprTextBox exprTextBox = new TSExprTextBox();
            // The editor gets this row's args, after the GetEvaluationArgs handlers have adjusted
            // them, and the panel's context.
            ExpressionEvaluationArgs args = GetRowEvaluationArgs(propertySource);
            exprTextBox.Context = PropertyPanelControl != null ? PropertyPanelControl.Context : null;
            exprTextBox.AllowEmpty = args.AllowEmpty;
            exprTextBox.ErrorCheck = args.ErrorCheck;
            exprTextBox.Style = mExprTextBoxProperties.Style;
            // Evaluation types are passed on only when they are set.
            if (args.ValidEvaluationTypes != null)
                exprTextBox.SetValidEvaluationTypes(args.ValidEvaluationTypes);
            // Each item's string form becomes both the shown text and the value text, with the
            // item itself attached.
            if (mExprTextBoxProperties.ComboBoxItems != null)
                foreach (object item in mExprTextBoxProperties.ComboBoxItems)
                    exprTextBox.ComboBoxItems.Insert(-1, Convert.ToString(item), Convert.ToString(item), item);
            Bind(exprTextBox, host);
            return exprTextBox;
        }
    }

    // A check box cell: a click (or the space bar) flips the value at once, as one undoable edit.
    public class CheckBoxPropertyPanelCellBinder : PropertyPanelCellBinder
    {
        public CheckBoxPropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
        }

        private bool? GetChecked(IPropertySource propertySource)
        {
            // Returns null, drawn as the mixed state, when there is no accessor or the value can't
            // be read as a Boolean.
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            bool value;
            if (accessor == null || !accessor.TryGetValue<bool>(out value))
                return null;
            return value;
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected, InputWindow window, IPropertySource propertySource)
        {
            bool? value = GetChecked(propertySource);
            bool enabled = IsEditable(propertySource);
            // One of six states, from the value (checked, unchecked or mixed) and whether the row
            // is editable.
            CheckBoxState state = value == null ? (enabled ? CheckBoxState.MixedNormal : CheckBoxState.MixedDisabled)
                : value.Value ? (enabled ? CheckBoxState.CheckedNormal : CheckBoxState.CheckedDisabled)
                : (enabled ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled);
            // The box sits 3 pixels from the left and is centered vertically for a 13-pixel glyph;
            // in a cell 21 pixels high its top is 4 pixels down.
            CheckBoxRenderer.DrawCheckBox(g, new Point(r.X + 3, r.Y + (r.Height - 13) / 2), state);
        }

        public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
        {
            // Only a click or the space bar opens the editor, and the message is always marked
            // handled. The base MessageItem is not called, so double click, F2 and trailing
            // buttons do nothing here.
            if (msg.Kind == TIWMsgKind.Click || (msg.Kind == TIWMsgKind.Char && msg.Char == ' '))
            {
                msg.StartEditing = IsEditable(propertySource);
                msg.Handled = true;
            }
        }

        protected internal override Control CreateEditor(PropertyPanelInputWindow host, IPropertySource propertySource)
        {
            TSCheckBox checkBox = new TSCheckBox();
            // The text is cleared so only the box shows.
            checkBox.Text = "";
            Bind(checkBox, host);
            return checkBox;
        }

        // Opening the editor is the click: the box flips and commits.
        protected internal override void LoadEditor(Control editor, IPropertySource propertySource)
        {
            // The base sets the value and enabled state first; the flip happens only when the box
            // is enabled.
            base.LoadEditor(editor, propertySource);
            TSCheckBox checkBox = editor as TSCheckBox;
            if (checkBox != null && checkBox.Enabled)
            {
                bool? value = GetChecked(propertySource);
                // A mixed value counts as false, so it becomes checked.
                checkBox.SetControlValue(!(value ?? false));
            }
        }

        public override string GetStringValue(TIWValueArgs args, IPropertySource propertySource)
        {
            bool? value = GetChecked(propertySource);
            // Fixed English "True" and "False", not translated; a mixed value gives "".
            return value == null ? "" : value.Value ? "True" : "False";
        }
    }

    // A drop-down cell: the items are TSComboBoxItem or EnumerationItem objects; choosing one sets the value.
    public class ComboBoxPropertyPanelCellBinder : PropertyPanelCellBinder
    {
        public class Properties
        {
            /// <summary>
            /// When null, the drop-down offers an empty list.
            /// </summary>
            public IEnumerable ComboBoxItems { get; set; }
        }

        private readonly Properties mComboBoxProperties = new Properties();

        public ComboBoxPropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
        }

        public Properties ComboBoxProperties
        {
            get { return mComboBoxProperties; }
        }

        // A manager whose rows show the edited value elsewhere too: it refreshes once a choice is committed.
        protected PropertyArrayPropertyPanelManager RowsToRefresh { get; set; }

        protected internal override void OnControlCreated(ControlCreatedEventArgs e)
        {
            TSComboBox comboBox = e.Control as TSComboBox;
            if (comboBox != null && RowsToRefresh != null)
            {
                // The manager is read once, when the editor is made; each committed choice in that
                // editor then asks it for a delayed refresh.
                PropertyArrayPropertyPanelManager manager = RowsToRefresh;
                comboBox.CommittedValue += (s, args) => manager.DelayRefresh();
            }
            base.OnControlCreated(e);
        }

        // The items the drop-down offers for a row.
        protected virtual IEnumerable GetComboBoxItems(IPropertySource propertySource)
        {
            // A new empty array is returned when no items are set, so callers never get null.
            return mComboBoxProperties.ComboBoxItems ?? new object[0];
        }

        // The display text of the item that holds the row's value.
        protected override string GetText(IPropertySource propertySource, bool getDisplayText)
        {
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            object value = accessor != null ? accessor.Value : null;
            if (value == null)
                return "";
            // The first matching item wins. A TSComboBoxItem is compared by its Value, or by its
            // Text when Value is null, and shows its translated Text; an EnumerationItem shows its
            // DisplayName. With no match, the raw value is formatted in the current culture.
            foreach (object item in GetComboBoxItems(propertySource))
            {
                TSComboBoxItem comboItem = item as TSComboBoxItem;
                EnumerationItem enumItem = item as EnumerationItem;
                if (comboItem != null && ValuesMatch(comboItem.Value ?? comboItem.Text, value))
                    return Translate(comboItem.Text);
                if (enumItem != null && ValuesMatch(enumItem.EnumValue, value))
                    return enumItem.DisplayName;
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
        }

        private string Translate(string text)
        {
            return PropertyPanelControl != null ? PropertyPanelControl.Translate(text) : text;
        }

        private static bool ValuesMatch(object itemValue, object value)
        {
            if (Equals(itemValue, value))
                return true;
            if (itemValue == null || value == null)
                return false;
            // Strings are left out here, so a string on either side is decided by the text
            // comparison. Example: an enum member whose value is 2 and a stored Double 2.0 both
            // become 2 and match.
            if ((itemValue is Enum || itemValue is IConvertible) && (value is Enum || value is IConvertible) && !(itemValue is string) && !(value is string))
            {
                try
                {
                    return Convert.ToInt64(itemValue) == Convert.ToInt64(value);
                }
                catch (InvalidCastException)
                {
                }
                catch (FormatException)
                {
                }
            }
            // Values that could not be compared as numbers are compared as text, ignoring case, so
            // "Yes" matches "yes".
            return string.Equals(Convert.ToString(itemValue), Convert.ToString(value), StringComparison.OrdinalIgnoreCase);
        }

        public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
        {
            // A single click opens the editor, unlike text cells, and F4 does too. There is no
            // trailing-button handling.
            if (msg.Kind == TIWMsgKind.Click || msg.Kind == TIWMsgKind.DoubleClick || (msg.Kind == TIWMsgKind.KeyDown && (msg.Key == Keys.F2 || msg.Key == Keys.F4)))
                msg.StartEditing = IsEditable(propertySource);
        }

        public override void PaintCell(Graphics g, Rectangle r, bool selected, InputWindow window, IPropertySource propertySource)
        {
            // 16 pixels are kept at the right for the arrow.
            Rectangle text = new Rectangle(r.X, r.Y, Math.Max(0, r.Width - 16), r.Height);
            base.PaintCell(g, text, selected, window, propertySource);
            // A triangle 8 pixels wide and 4 high, centered 11 pixels in from the right edge and
            // just above the middle; it is gray when the row is not editable.
            int x = r.Right - 11, y = r.Y + r.Height / 2 - 1;
            g.FillPolygon(IsEditable(propertySource) ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
        }

        protected internal override Control CreateEditor(PropertyPanelInputWindow host, IPropertySource propertySource)
        {
            TSComboBox comboBox = new TSComboBox();
            // The items are loaded before Bind, so they are in place when the control initializes.
            comboBox.Initialize(GetComboBoxItems(propertySource));
            Bind(comboBox, host);
            return comboBox;
        }
    }

    // A combo box whose items come from the parameters of the array the manager shows (enumeration types and data types).
    // The enumeration type of an enum parameter: the types offered plus the one the row names; the parameter rows refresh
    // after a change, since the type decides the parameter's values.
    public class EnumEnumTypeComboBoxPropertyPanelCellBinder : ComboBoxPropertyPanelCellBinder
    {
        public EnumEnumTypeComboBoxPropertyPanelCellBinder(PropertyArrayPropertyPanelManager manager, IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
            RowsToRefresh = manager;
        }

        protected override IEnumerable GetComboBoxItems(IPropertySource propertySource)
        {
            // The configured items are copied on each call, so the row's added value never joins
            // the binder's own list.
            ArrayList items = new ArrayList();
            if (ComboBoxProperties.ComboBoxItems != null)
                foreach (object item in ComboBoxProperties.ComboBoxItems)
                    items.Add(item);
            IPropertyValueAccessor accessor = GetPropertyAccessor(propertySource);
            // Only a string value can be added.
            string current = accessor != null ? accessor.Value as string : null;
            // Example: with items "Color" and "Shape" and a row value of "size", a third item
            // "size" is offered; a row value of "color" matches case-insensitively and adds
            // nothing.
            if (!string.IsNullOrEmpty(current) && !ContainsText(items, current))
                items.Add(new TSComboBoxItem(current));
            return items;
        }

        /// <summary>
        /// Compares each item's string form, which for a TSComboBoxItem is whatever its ToString
        /// gives.
        /// </summary>
        private static bool ContainsText(IEnumerable items, string text)
        {
            foreach (object item in items)
                if (string.Equals(Convert.ToString(item), text, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }

    // The data type of an enum parameter; the parameter rows refresh after a change.
    public class EnumDataTypeComboBoxPropertyPanelCellBinder : ComboBoxPropertyPanelCellBinder
    {
        public EnumDataTypeComboBoxPropertyPanelCellBinder(PropertyArrayPropertyPanelManager manager, IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
            // Only sets RowsToRefresh; the items and the matching are those of the base combo box.
            RowsToRefresh = manager;
        }
    }

    // A label with an image and buttons (the parameter description with its error and type buttons).
    public class VariableImageTextButtonPropertyPanelCellBinder : TextBoxPropertyPanelCellBinder
    {
        public VariableImageTextButtonPropertyPanelCellBinder(IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
            // Never opens an editor. The base button handling still runs, so trailing buttons
            // still work.
            TextBoxProperties.IsLabel = true;
        }
    }

    // The name of a parameter row, shown in the parameters panel it is given.
    public class ParameterNameCellBinder : TextBoxPropertyPanelCellBinder
    {
        public ParameterNameCellBinder(PropertyPanelControl parametersControl, IPropertySpecifier propertySpecifier, string commandDescription)
            : base(propertySpecifier, commandDescription)
        {
            // Set at construction, so translation and the expression context come from the given
            // panel.
            PropertyPanelControl = parametersControl;
        }
    }

    // Whether a parameter is logged with the step's results: a Boolean "Log" of the parameter object.
    public class LogCellBinder : CheckBoxPropertyPanelCellBinder
    {
        private const string LogLookup = "Log";

        private static IPropertySpecifier CreateLogSpecifier()
        {
            // A missing "Log" reads as false. Setting it creates the property when it is missing
            // and stores the value converted to Boolean.
            return new DelegatePropertySpecifier<PropertyObject>(LogLookup,
                po => po.Exists(LogLookup, 0) && po.GetValBoolean(LogLookup, 0),
                (po, value) => po.SetValBoolean(LogLookup, (int)PropertyOptions.PropOption_InsertIfMissing, Convert.ToBoolean(value)),
                po => false,
                po => true);
        }

        public LogCellBinder()
            : base(CreateLogSpecifier(), "CHANGE_LOG")
        {
            // Not highlighted when it differs from the default.
            HighlightNonDefaultValues = false;
        }
    }
}
