// The step settings' bound Windows Forms controls (label, button, check box, text box, expression box, panels, error provider): each shows the value of its specifier and commits the user's edit.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support.UI;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class TSLabel : Label
    {
        // Replaces the text (a resource symbol) with its translation.
        public void Translate(ITranslator translator)
        {
            if (translator != null && !string.IsNullOrEmpty(Text))
            {
                Text = translator.Translate(Text);
            }
        }
    }

    /// <summary>
    /// A button with its own tool tip and undo description; as an undo control it names itself as
    /// both the undo and the redo location.
    /// </summary>
    public class TSButton : Button, IUndoControl
    {
        /// <summary>
        /// The button owns this ToolTip and releases it in Dispose.
        /// </summary>
        private readonly ToolTip mToolTip = new ToolTip();
        /// <summary>
        /// Never null, because the setter turns null into "". Translate can therefore read Length
        /// without a null check.
        /// </summary>
        private string mToolTipText = "";

        [DefaultValue("")]
        public string CommandDescription { get; set; }

        public string ToolTipText
        {
            get { return mToolTipText; }
            set
            {
                // SetToolTip runs on every set, so the tip that is shown always matches the field,
                // and null clears it to "".
                mToolTipText = value ?? "";
                mToolTip.SetToolTip(this, mToolTipText);
            }
        }

        /// <summary>
        /// Each call sends the current text, tool tip and description to the translator, so a
        /// second call translates text that is already translated. A null translator leaves
        /// everything as it is.
        /// </summary>
        public void Translate(ITranslator translator)
        {
            if (translator == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Text))
            {
                Text = translator.Translate(Text);
            }
            if (mToolTipText.Length > 0)
            {
                // This goes through the ToolTipText setter rather than the field, so the
                // translated text also reaches the ToolTip.
                ToolTipText = translator.Translate(mToolTipText);
            }
            if (!string.IsNullOrEmpty(CommandDescription))
            {
                CommandDescription = translator.Translate(CommandDescription);
            }
        }

        string IUndoControl.CommandDescription
        {
            // Only null falls back to the button's Text. With CommandDescription null and Text
            // "Browse" the result is "Browse"; with CommandDescription "" the result stays "".
            get { return CommandDescription ?? Text; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            // Undo and redo both point at the button itself, so there is no separate redo place.
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The owned ToolTip is disposed only on explicit disposal; a finalizer call (disposing
            // false) runs only the base.
            if (disposing)
            {
                mToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Shows a bound boolean property and writes each user toggle through the PropertyBinding. The
    /// mRefreshing flag separates changes the code makes from changes the user makes, so showing a
    /// value never commits it.
    /// </summary>
    public class TSCheckBox : CheckBox, IPropertyBindable, IUndoControl
    {
        private readonly PropertyBinding mBinding;
        /// <summary>
        /// True while the control sets its own Checked state, so OnCheckedChanged does not treat
        /// that as a user edit.
        /// </summary>
        private bool mRefreshing;

        public TSCheckBox()
        {
            // The binding is made once for this control; the bindable properties below only
            // forward to it.
            mBinding = new PropertyBinding(this);
        }

        /// <summary>
        /// These events are not raised here directly; they are handed to mBinding.Commit on every
        /// commit so the binding can use them.
        /// </summary>
        public event EventHandler CommittedValue;
        public event CancelEventHandler CommittingValue;

        /// <summary>
        /// Hidden from the designer and not written into designer code, so the specifier is set
        /// only at run time.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPropertySpecifier PropertySpecifier
        {
            get { return mBinding.Specifier; }
            set { mBinding.Specifier = value; }
        }

        [Browsable(false)]
        public IPropertySource PropertySource
        {
            get { return mBinding.Source; }
        }

        [DefaultValue("")]
        public string CommandDescription
        {
            get { return mBinding.CommandDescription; }
            set { mBinding.CommandDescription = value; }
        }

        public Control Label
        {
            get { return mBinding.Label; }
            set { mBinding.Label = value; }
        }

        [DefaultValue(true)]
        public bool HighlightNonDefaultValues
        {
            get { return mBinding.HighlightNonDefaultValues; }
            set { mBinding.HighlightNonDefaultValues = value; }
        }

        // Whether the bound property can be edited for all selected objects.
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                // False while the binding has no accessor, for example before a specifier is set.
                IPropertyValueAccessor accessor = mBinding.Accessor;
                return accessor != null && accessor.IsEditable;
            }
        }

        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mBinding.Initialize(translator, controlData);
        }

        // Shows the common value; an indeterminate box when the objects differ.
        public void RefreshControlValue()
        {
            bool multiple;
            bool editable;
            // ReadValue reports whether the selected objects disagree (multiple) and whether the
            // property can be edited.
            object value = mBinding.ReadValue(out multiple, out editable);
            mRefreshing = true;
            try
            {
                // ThreeState is on only while the values differ, so the indeterminate box can be
                // shown. The first user change in OnCheckedChanged turns it off again.
                ThreeState = multiple;
                // A null value shows as unchecked. Convert.ToBoolean also accepts numbers, so 0
                // gives Unchecked and 1 gives Checked.
                CheckState = multiple ? CheckState.Indeterminate : (Convert.ToBoolean(value ?? false) ? CheckState.Checked : CheckState.Unchecked);
                Enabled = editable;
                mBinding.ApplyEnabled(editable);
            }
            finally
            {
                // The finally block clears the flag even if the refresh throws; otherwise no later
                // click would ever commit.
                mRefreshing = false;
            }
        }

        // Shows the value and commits it; false when the commit was refused.
        public bool SetControlValue(bool value)
        {
            // Setting Checked raises OnCheckedChanged. The flag stops that handler from
            // committing, because the explicit Commit below does it once.
            mRefreshing = true;
            Checked = value;
            mRefreshing = false;
            bool done = mBinding.Commit(value, this, CommittingValue, CommittedValue);
            // When the commit is refused, the control reads the stored value again, so it stops
            // showing the rejected one.
            if (!done)
            {
                RefreshControlValue();
            }
            return done;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // Nothing is committed during a refresh or while the box has no specifier.
            if (!mRefreshing && mBinding.Specifier != null)
            {
                // After the user picks a value there is one value again, so the indeterminate step
                // is removed from the click cycle.
                ThreeState = false;
                if (!mBinding.Commit(Checked, this, CommittingValue, CommittedValue))
                {
                    RefreshControlValue();
                }
            }
        }

        string IUndoControl.CommandDescription
        {
            // The undo text is the binding's translated description, not the raw
            // CommandDescription.
            get { return mBinding.TranslatedCommandDescription; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }
    }

    /// <summary>
    /// A bound text box that edits text or numbers, or shows one property of an object value.
    /// Typing only marks it modified. CommitIfModified writes the value when Enter is pressed in a
    /// single-line box, when focus leaves, or from SetControlValue. Escape throws away pending
    /// edits by reading the value again.
    /// </summary>
    public class TSTextBox : TextBox, IPropertyBindable, IUndoControl, ICommittingControl
    {
        private readonly PropertyBinding mBinding;
        private bool mRefreshing;
        /// <summary>
        /// True after an edit that is not yet committed; cleared by RefreshControlValue and at the
        /// start of a commit.
        /// </summary>
        private bool mModified;
        /// <summary>
        /// Filled by RefreshControlValue from ReadValue. While it is true and nothing is edited,
        /// the text is empty and Value is null.
        /// </summary>
        private bool mHasMultipleValues;
        /// <summary>
        /// The raw value from the last read, kept so that a display-property box can return the
        /// object rather than its text.
        /// </summary>
        private object mValue;

        public TSTextBox()
        {
            mBinding = new PropertyBinding(this);
        }

        public event EventHandler CommittedValue;
        public event CancelEventHandler CommittingValue;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPropertySpecifier PropertySpecifier
        {
            get { return mBinding.Specifier; }
            set { mBinding.Specifier = value; }
        }

        [Browsable(false)]
        public IPropertySource PropertySource
        {
            get { return mBinding.Source; }
        }

        [DefaultValue("")]
        public string CommandDescription
        {
            get { return mBinding.CommandDescription; }
            set { mBinding.CommandDescription = value; }
        }

        public Control Label
        {
            get { return mBinding.Label; }
            set { mBinding.Label = value; }
        }

        [DefaultValue(true)]
        public bool HighlightNonDefaultValues
        {
            get { return mBinding.HighlightNonDefaultValues; }
            set { mBinding.HighlightNonDefaultValues = value; }
        }

        // Whether the text is a number, parsed by NumericType.
        [DefaultValue(false)]
        public bool Numeric { get; set; }

        /// <summary>
        /// ParseNumber checks only for NumericType.Int; every other setting parses as double.
        /// </summary>
        public NumericType NumericType { get; set; }

        // A .NET format string for numbers; null shows them plainly.
        [DefaultValue(null)]
        public string NumericFormat { get; set; }

        // The property of the value object to show (for example "Name").
        [DefaultValue(null)]
        public string DisplayProperty { get; set; }

        // The type of the value the property holds.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Type PropertyType { get; set; }

        [Browsable(false)]
        public bool HasMultipleValues
        {
            get { return mHasMultipleValues; }
        }

        // The value shown: a number for numeric boxes, the object for display-property boxes, else
        // the text; null when the objects differ or the text is not a number.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get
            {
                // Once the user has typed into a box with differing values, the typed text is used
                // instead of null.
                if (mHasMultipleValues && !mModified)
                {
                    return null;
                }
                // An unedited display-property box returns the stored object, because its text
                // shows only one property of it.
                if (DisplayProperty != null && !mModified)
                {
                    return mValue;
                }
                // With NumericType Int, "12" gives the int 12, while "1.5" and "abc" give null
                // because the integer parse fails.
                return Numeric ? ParseNumber(Text) : Text;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayString
        {
            get { return Text; }
            set
            {
                // Text set here by the code does not mark the box as modified.
                mRefreshing = true;
                Text = value ?? "";
                mRefreshing = false;
            }
        }

        public bool IsModified
        {
            get { return mModified; }
        }

        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mBinding.Initialize(translator, controlData);
        }

        /// <summary>
        /// Parses with the current culture. Integer style allows white space and a sign but no
        /// decimal point or group separator, so "1,000" gives null for Int. Float style allows a
        /// decimal point and an exponent, so "2.5e3" gives 2500.0. Null is the "not a number"
        /// result that CommitIfModified refuses.
        /// </summary>
        private object ParseNumber(string text)
        {
            if (NumericType == NumericType.Int)
            {
                int intValue;
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out intValue) ? (object)intValue : null;
            }
            double doubleValue;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleValue) ? (object)doubleValue : null;
        }

        private string Format(object value)
        {
            // Null, and a value that cannot be shown, display as empty text.
            if (value == null)
            {
                return "";
            }
            if (DisplayProperty != null)
            {
                // Reflection looks up a public instance property with that name on the runtime
                // type. For DisplayProperty "Name" and an object whose Name is "Init", the box
                // shows "Init". If there is no such property, the object's ToString is used.
                System.Reflection.PropertyInfo property = value.GetType().GetProperty(DisplayProperty);
                return (property == null) ? value.ToString() : Convert.ToString(property.GetValue(value, null), CultureInfo.CurrentCulture);
            }
            if (Numeric && value is IFormattable)
            {
                // With NumericFormat "F2", 3.14159 shows as "3.14" in a culture that uses a point.
                return string.IsNullOrEmpty(NumericFormat) ? ((IFormattable)value).ToString(null, CultureInfo.CurrentCulture) : ((IFormattable)value).ToString(NumericFormat, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public void RefreshControlValue()
        {
            bool editable;
            // ReadValue writes the multiple-values flag straight into the field.
            mValue = mBinding.ReadValue(out mHasMultipleValues, out editable);
            mRefreshing = true;
            try
            {
                Text = mHasMultipleValues ? "" : Format(mValue);
                // Display-property boxes stay read-only: their text is one property of an object,
                // and a commit would write the text itself.
                ReadOnly = !editable || DisplayProperty != null;
                mBinding.ApplyEnabled(editable);
                // A refresh drops any pending edit.
                mModified = false;
            }
            finally
            {
                mRefreshing = false;
            }
        }

        public bool SetControlValue(object value)
        {
            // The value goes through Format and later through ParseNumber, so the stored number is
            // the one that was shown. With NumericFormat "F0", 2.4 shows as "2" and 2 is
            // committed. The box is marked modified even when the text is unchanged, so the commit
            // always runs.
            DisplayString = Format(value);
            mModified = true;
            return CommitIfModified();
        }

        // Writes the typed text to the selected objects; a number that does not parse is refused.
        public bool CommitIfModified()
        {
            if (!mModified)
            {
                // When nothing has been typed since the last refresh, this counts as success
                // without writing anything.
                return true;
            }
            object value = Numeric ? ParseNumber(Text) : (object)Text;
            // A number that does not parse, such as "abc" in an Int box, puts back the stored
            // value. The typed text is lost and false is returned.
            if (value == null)
            {
                RefreshControlValue();
                return false;
            }
            // The flag is cleared before Commit, so a nested CommitIfModified reached while the
            // commit runs (for example from a committing handler) returns at once.
            mModified = false;
            bool done = mBinding.Commit(value, this, CommittingValue, CommittedValue);
            // The refresh runs whether or not the commit succeeded, so the text shows what the
            // objects now hold, formatted.
            RefreshControlValue();
            return done;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Only text the code did not set marks the box as modified.
            if (!mRefreshing)
            {
                mModified = true;
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            // The commit runs before base.OnLeave raises Leave, so Leave handlers see the stored
            // value.
            CommitIfModified();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits only in a single-line box; in a multiline box it is left to insert a
            // new line. Escape with pending edits restores the stored value. Marking the key
            // handled does not keep base.OnKeyDown from raising KeyDown.
            if (e.KeyCode == Keys.Enter && !Multiline)
            {
                CommitIfModified();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape && mModified)
            {
                RefreshControlValue();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        string IUndoControl.CommandDescription
        {
            get { return mBinding.TranslatedCommandDescription; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }
    }

    // The items an expression box offers in its drop-down: display text and the expression it stands for.
    public class ExprComboBoxItem
    {
        public string Text;
        public string Expression;
        /// <summary>
        /// Caller data carried with the item; nothing here reads it.
        /// </summary>
        public object Data;
        public object Icon;

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A list of drop-down items that raises Changed after every Clear or Insert. Enumeration uses
    /// the ArrayList's enumerator, so changing the list while enumerating it throws.
    /// </summary>
    public class ExprComboBoxItems : IEnumerable
    {

        private readonly ArrayList mItems = new ArrayList();

        public event EventHandler Changed;

        public int Count
        {
            get { return mItems.Count; }
        }

        public ExprComboBoxItem this[int index]
        {
            // An index outside 0..Count-1 throws from the ArrayList.
            get { return (ExprComboBoxItem)mItems[index]; }
        }

        public void Clear()
        {
            mItems.Clear();
            OnChanged();
        }

        // Inserts the expression at index (-1 appends), shown as text.
        public ExprComboBoxItem Insert(int index, string expression, string text, object data)
        {
            ExprComboBoxItem item = new ExprComboBoxItem();
            item.Text = text;
            item.Expression = expression;
            item.Data = data;
            // An index that is out of range appends. With 3 items, both Insert(-1, ...) and
            // Insert(7, ...) place the new item at 3, while Insert(0, ...) puts it at the front.
            mItems.Insert((index < 0 || index > mItems.Count) ? mItems.Count : index, item);
            OnChanged();
            return item;
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>
    /// An expression edit bound to a property as a string. The edit's Change event is the only sign
    /// of an edit. mRefreshing blocks marking the box modified during refreshes and DisplayString.
    /// mSettingText marks any code assignment to Text, so UserChange is not raised even though the
    /// box still counts as modified. A commit works as in TSTextBox, except that a box with no
    /// specifier only raises CommittedValue.
    /// </summary>
    public class TSExprTextBox : AxExpressionEdit, IPropertyBindable, IUndoControl, ICommittingControl
    {
        private readonly PropertyBinding mBinding;
        private bool mRefreshing;
        /// <summary>
        /// Set around every assignment through Text. Unlike mRefreshing, it does not stop mModified
        /// from being set.
        /// </summary>
        private bool mSettingText;
        private bool mModified;
        private bool mHasMultipleValues;
        /// <summary>
        /// The read-only choice made by the code. A refresh may also set base.ReadOnly when the
        /// property is not editable. The dialog and the menu check only this field.
        /// </summary>
        private bool mReadOnly;
        private string mUnspecifiedValueText = "";
        private ExprComboBoxItems mComboBoxItems = new ExprComboBoxItems();
        /// <summary>
        /// Created on the first right click, reused afterwards, and disposed with the control.
        /// </summary>
        private ContextMenuStrip mItemsMenu;

        public TSExprTextBox()
        {
            mBinding = new PropertyBinding(this);
            // Hooked for the control's whole lifetime; OnChange turns each change into mModified
            // and, for user edits, UserChange.
            Change += OnChange;
        }

        public event EventHandler CommittedValue;
        public event CancelEventHandler CommittingValue;

        // Raised when the user, not the program, changes the text.
        public event EventHandler UserChange;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPropertySpecifier PropertySpecifier
        {
            get { return mBinding.Specifier; }
            set { mBinding.Specifier = value; }
        }

        [Browsable(false)]
        public IPropertySource PropertySource
        {
            get { return mBinding.Source; }
        }

        [DefaultValue("")]
        public string CommandDescription
        {
            get { return mBinding.CommandDescription; }
            set { mBinding.CommandDescription = value; }
        }

        public Control Label
        {
            get { return mBinding.Label; }
            set { mBinding.Label = value; }
        }

        [DefaultValue(true)]
        public bool HighlightNonDefaultValues
        {
            get { return mBinding.HighlightNonDefaultValues; }
            set { mBinding.HighlightNonDefaultValues = value; }
        }

        // Whether an empty expression is accepted.
        [DefaultValue(false)]
        public bool AllowEmpty { get; set; }

        // The text shown while the objects have different values or none.
        [DefaultValue("")]
        public string UnspecifiedValueText
        {
            get { return mUnspecifiedValueText; }
            set { mUnspecifiedValueText = value ?? ""; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayString
        {
            get { return Text; }
            set
            {
                mRefreshing = true;
                Text = value ?? "";
                mRefreshing = false;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExprComboBoxItems ComboBoxItems
        {
            get { return mComboBoxItems; }
            // Null is replaced by an empty list, so OnMouseUp can always read Count.
            set { mComboBoxItems = value ?? new ExprComboBoxItems(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EvaluationTypes ValidEvaluationTypes { get; private set; }

        /// <summary>
        /// This hides the base property. Code that sets ReadOnly through a base-typed reference
        /// changes only base.ReadOnly and leaves mReadOnly as it was.
        /// </summary>
        public new bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                mReadOnly = value;
                base.ReadOnly = value;
            }
        }

        public bool IsModified
        {
            get { return mModified; }
        }

        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mBinding.Initialize(translator, controlData);
        }

        public void SetValidEvaluationTypes(EvaluationTypes evaluationTypes)
        {
            ValidEvaluationTypes = evaluationTypes;
        }

        // Shows the button with the id, adding it when missing.
        public void SetCustomIcon(string iconName, int buttonId)
        {
            // Looks the button up by id and inserts a new one for that id when the lookup returns
            // null; either way the button is made visible.
            ExpressionEditButton button = Buttons.GetItem(buttonId, SpecifyExpressionEditButton.eSE_ButtonByID) ?? Buttons.Insert(-1, buttonId);
            button.Visible = true;
        }

        // For a box not bound to a specifier: shows the unspecified text when the values differ.
        public void SetHasMultipleValuesForUnboundedControl(bool hasMultipleValues)
        {
            // False only stores the flag and leaves the shown text as it is.
            mHasMultipleValues = hasMultipleValues;
            if (hasMultipleValues)
            {
                DisplayString = mUnspecifiedValueText;
            }
        }

        // Lets the user edit the expression in a larger box; the result is committed.
        public void DisplayPreconditionsBuilderDialog(string title)
        {
            // A dialog built in code; the using blocks dispose the form and its three controls.
            // Differing values start the dialog with empty text, not the unspecified text. OK in a
            // read-only box commits nothing, and the result of SetControlValue is ignored.
            using (Form dialog = new Form())
            using (TextBox box = new TextBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                dialog.Text = title;
                // The layout keeps 8-pixel margins: the box ends at 8+404=412 of the 420-pixel
                // width, and Cancel ends at 337+75=412. OK ends at 331, which leaves a 6-pixel
                // gap. Only the box is anchored, so the buttons stay put when the dialog is
                // resized.
                dialog.ClientSize = new Size(420, 200);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                box.Multiline = true;
                box.ScrollBars = ScrollBars.Vertical;
                box.SetBounds(8, 8, 404, 150);
                box.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                box.Text = mHasMultipleValues ? "" : Text;
                box.ReadOnly = mReadOnly;
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(256, 166, 75, 25);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(337, 166, 75, 25);
                dialog.Controls.Add(box);
                dialog.Controls.Add(ok);
                dialog.Controls.Add(cancel);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK && !mReadOnly)
                {
                    SetControlValue(box.Text);
                }
            }
        }

        public void RefreshControlValue()
        {
            bool editable;
            // ReadValue runs even without a specifier, but an unbound box then returns without
            // touching its text. It keeps whatever was set through DisplayString.
            object value = mBinding.ReadValue(out mHasMultipleValues, out editable);
            if (mBinding.Specifier == null)
            {
                return;
            }
            IPropertySource source = mBinding.Source;
            // Context is filled only while it is null, from the first source that has an edit
            // manager. The cast gives null when the edit context is not a PropertyObject.
            if (source != null && source.EditManager != null && Context == null)
            {
                Context = source.EditManager.EditContext as PropertyObject;
            }
            mRefreshing = true;
            try
            {
                // Invariant culture keeps a decimal point in the expression text whatever the
                // user's locale, so 1.5 becomes "1.5". A null value becomes "".
                Text = mHasMultipleValues ? mUnspecifiedValueText : Convert.ToString(value, CultureInfo.InvariantCulture);
                // base.ReadOnly is set rather than this.ReadOnly, so mReadOnly keeps the code's
                // own choice.
                base.ReadOnly = mReadOnly || !editable;
                mBinding.ApplyEnabled(editable);
                mModified = false;
            }
            finally
            {
                mRefreshing = false;
            }
        }

        public bool SetControlValue(string value)
        {
            // DisplayString turns null into "", and the box is marked modified so the commit
            // always runs.
            DisplayString = value;
            mModified = true;
            return CommitIfModified();
        }

        public bool CommitIfModified()
        {
            if (!mModified)
            {
                return true;
            }
            // Text made only of white space counts as empty. It is refused only when AllowEmpty is
            // false, the control's ErrorCheck is anything but NoError, and a specifier is bound.
            // For example, "  " then restores the stored text and returns false.
            if (!AllowEmpty && Text.Trim().Length == 0 && ErrorCheck != ErrorCheck.NoError && mBinding.Specifier != null)
            {
                RefreshControlValue();
                return false;
            }
            mModified = false;
            // A box with no specifier has nothing to write, so it only raises CommittedValue.
            // CommittingValue is not raised, so such a commit cannot be cancelled.
            if (mBinding.Specifier == null)
            {
                if (CommittedValue != null)
                {
                    CommittedValue(this, EventArgs.Empty);
                }
                return true;
            }
            // The text is committed as a string, then read back so the box shows what was stored.
            bool done = mBinding.Commit(Text, this, CommittingValue, CommittedValue);
            RefreshControlValue();
            return done;
        }

        // Text the program sets is not a user change.
        public override string Text
        {
            get { return base.Text; }
            set
            {
                // OnChange reads this flag while the assignment runs. The finally block clears it
                // even if the base setter throws, which would otherwise suppress UserChange for
                // good.
                mSettingText = true;
                try
                {
                    base.Text = value;
                }
                finally
                {
                    mSettingText = false;
                }
            }
        }

        private void OnChange(object sender, EventArgs e)
        {
            // A refresh or DisplayString changes nothing here. A plain Text assignment marks the
            // box modified but raises no UserChange. Typing does both.
            if (mRefreshing)
            {
                return;
            }
            mModified = true;
            if (UserChange != null && !mSettingText)
            {
                UserChange(this, EventArgs.Empty);
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            CommitIfModified();
            base.OnLeave(e);
        }

        // Offers the drop-down items on a right click; picking one sets its expression.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The menu opens only on the right button, only when there are items, and only when
            // mReadOnly is false.
            if (e.Button != MouseButtons.Right || mComboBoxItems.Count == 0 || mReadOnly)
            {
                return;
            }
            if (mItemsMenu == null)
            {
                mItemsMenu = new ContextMenuStrip();
            }
            // Rebuilt on every click, so the menu always matches the current items.
            mItemsMenu.Items.Clear();
            foreach (ExprComboBoxItem item in mComboBoxItems)
            {
                // A local copy per pass gives each delegate its own item; in older C# versions the
                // foreach variable was shared between passes.
                ExprComboBoxItem chosen = item;
                // The item's Expression is used, or its Text when Expression is null, and it is
                // committed at once through SetControlValue.
                mItemsMenu.Items.Add(item.Text, null, delegate { SetControlValue(chosen.Expression ?? chosen.Text); });
            }
            mItemsMenu.Show(this, e.Location);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter commits but is still passed to the base, so the key is not swallowed here.
            // Escape only reverts when there are pending edits.
            if (keyData == Keys.Enter)
            {
                CommitIfModified();
            }
            if (keyData == Keys.Escape && mModified)
            {
                RefreshControlValue();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            // The menu exists only after the first right click.
            if (disposing && mItemsMenu != null)
            {
                mItemsMenu.Dispose();
            }
            base.Dispose(disposing);
        }

        string IUndoControl.CommandDescription
        {
            get { return mBinding.TranslatedCommandDescription; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }
    }

    // A bordered holder that sizes one child control (a text box) to fill it.
    public class TSTextBoxContainer : Panel
    {
        /// <summary>
        /// Setting a new child adds it if needed; setting null only clears this reference.
        /// </summary>
        private Control mChildControl;

        public TSTextBoxContainer()
        {
            // The panel draws the 3D border, which is why the child text box's own border is
            // removed below and only one border shows.
            BorderStyle = BorderStyle.Fixed3D;
        }

        public Control ChildControl
        {
            get { return mChildControl; }
            set
            {
                mChildControl = value;
                if (value != null)
                {
                    // The parent check keeps a child that is already inside from being added a
                    // second time.
                    if (value.Parent != this)
                    {
                        Controls.Add(value);
                    }
                    value.Dock = DockStyle.Fill;
                    TextBoxBase textBox = value as TextBoxBase;
                    if (textBox != null)
                    {
                        textBox.BorderStyle = BorderStyle.None;
                    }
                }
            }
        }
    }

    // A panel that draws a one-pixel border around its single child.
    public class AddCustomBorderContainer : Panel
    {
        private Control mChildControl;

        public AddCustomBorderContainer()
        {
            // The one-pixel padding keeps the docked child inside the border that OnPaint draws
            // along the edge of the client area, so the child does not cover it.
            Padding = new Padding(1);
        }

        public Control ChildControl
        {
            get { return mChildControl; }
            set
            {
                mChildControl = value;
                if (value != null)
                {
                    if (value.Parent != this)
                    {
                        Controls.Add(value);
                    }
                    value.Dock = DockStyle.Fill;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws solid one-pixel lines in ControlDark along the client area's edge, after the
            // base has painted.
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    public class TSPanel : Panel
    {
    }

    public class TSGroupBox : GroupBox
    {
    }

    public class TSSplitContainer : SplitContainer
    {
    }

    public class TSTableLayoutPanel : TableLayoutPanel
    {
    }

    public class TSFlowLayoutPanel : FlowLayoutPanel
    {
        public TSFlowLayoutPanel()
        {
        }

        /// <summary>
        /// Registers the panel with a designer container so it is disposed with it; a null
        /// container throws NullReferenceException.
        /// </summary>
        public TSFlowLayoutPanel(IContainer container)
        {
            container.Add(this);
        }
    }

    // An error provider whose icon can be pressed; the press acts for the control it blinks beside.
    public class TSErrorProvider : ErrorProvider, IUndoControl
    {
        /// <summary>
        /// Holds the controls that have a non-empty message. A control's presence here means its
        /// MouseDown is hooked exactly once.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Control, string> mErrors = new System.Collections.Generic.Dictionary<Control, string>();
        private ITranslator mTranslator;

        public TSErrorProvider()
        {
        }

        public TSErrorProvider(IContainer container)
            : base(container)
        {
        }

        public event EventHandler Press;

        [DefaultValue(null)]
        public string ControlName { get; set; }

        // Milliseconds between blinks.
        [DefaultValue(250)]
        public int BlinkingRate
        {
            // Forwards to the base BlinkRate.
            get { return BlinkRate; }
            set { BlinkRate = value; }
        }

        [DefaultValue("")]
        public string CommandDescription { get; set; }

        public void Initialize(ITranslator translator)
        {
            mTranslator = translator;
        }

        // Shows the message beside the control; with resetOnTextChange it goes away when the
        // control's text changes.
        public void SetError(Control control, string value, bool resetOnTextChange)
        {
            // The base SetError runs first. TextChanged is always unhooked, so the handler never
            // stacks up. Calling SetError(c, "Bad", true) twice leaves one MouseDown and one
            // TextChanged hook, and typing in c then clears the message and both hooks.
            SetError(control, value);
            control.TextChanged -= OnControlTextChanged;
            // An empty message removes the entry and its MouseDown hook; a control that was never
            // registered is left alone.
            if (string.IsNullOrEmpty(value))
            {
                if (mErrors.Remove(control))
                {
                    control.MouseDown -= OnControlMouseDown;
                }
                return;
            }
            // The handler is added only with the first message, so repeated messages do not add it
            // again.
            if (!mErrors.ContainsKey(control))
            {
                control.MouseDown += OnControlMouseDown;
            }
            mErrors[control] = value;
            if (resetOnTextChange)
            {
                control.TextChanged += OnControlTextChanged;
            }
        }

        private void OnControlTextChanged(object sender, EventArgs e)
        {
            // Clears the message with false, so TextChanged is not hooked again.
            SetError((Control)sender, "", false);
        }

        // The undo control for an action started from the icon beside the control.
        public IUndoControl GetBlinkingControl(Control control)
        {
            // Returns a new wrapper on each call. Its description comes from this provider and its
            // undo and redo locations are the given control.
            return new BlinkingControl(this, control);
        }

        private void OnControlMouseDown(object sender, MouseEventArgs e)
        {
            // Only a left double-click (Clicks == 2) raises Press. The sender is the provider, so
            // the control that was clicked is not passed on.
            if (e.Button == MouseButtons.Left && e.Clicks == 2 && Press != null)
            {
                Press(this, EventArgs.Empty);
            }
        }

        string IUndoControl.CommandDescription
        {
            // Null gives "" and "" stays "". Without a translator the text is returned as it is,
            // so "Fix" stays "Fix"; otherwise it is translated on every read.
            get { return (mTranslator == null || string.IsNullOrEmpty(CommandDescription)) ? (CommandDescription ?? "") : mTranslator.Translate(CommandDescription); }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            // The provider is a component, not a control, so it names no location of its own;
            // GetBlinkingControl supplies one.
            return null;
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return null;
        }

        /// <summary>
        /// Pairs the provider's undo description with the location of one control, so undo and redo
        /// return to that control.
        /// </summary>
        private class BlinkingControl : IUndoControl
        {
            private readonly TSErrorProvider mProvider;
            private readonly Control mControl;

            public BlinkingControl(TSErrorProvider provider, Control control)
            {
                mProvider = provider;
                mControl = control;
            }

            public string CommandDescription
            {
                get { return ((IUndoControl)mProvider).CommandDescription; }
            }

            public bool HasDistinctRedoLocation
            {
                get { return false; }
            }

            public LocationSpec GetUndoLocation()
            {
                return new LocationSpec(mControl);
            }

            public LocationSpec GetRedoLocation()
            {
                return new LocationSpec(mControl);
            }
        }
    }
}
