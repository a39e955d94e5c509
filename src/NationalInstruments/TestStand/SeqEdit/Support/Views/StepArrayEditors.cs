// The editor's step array editors: an array of containers in each selected step (custom additional results, sweep
// parameters) shown in a property panel, with buttons that add and remove elements as undoable edits.
using System;
using System.Windows.Forms;
using DragonNet.HeaderManager;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public abstract class StepArrayEditorControl : UserControl
    {
        // One column: the field of the element it edits, its caption, width, default value and whether it holds an expression.
        protected class FieldColumn
        {
            public FieldColumn(string field, string caption, int width, string defaultValue, bool isExpression)
            {
                Field = field;
                Caption = caption;
                Width = width;
                DefaultValue = defaultValue;
                IsExpression = isExpression;
            }

            public string Field;
            public string Caption;
            public int Width;
            public string DefaultValue;
            public bool IsExpression;
        }

        private readonly string mLookupString;
        private readonly FieldColumn[] mFields;
        /// <summary>
        /// The panel's DeleteButton is set to the remove button in the constructor.
        /// </summary>
        private readonly PropertyPanelControlWithAssociatedDeleteButton mPanel = new PropertyPanelControlWithAssociatedDeleteButton();
        private readonly FlowLayoutPanel mButtons = new FlowLayoutPanel();
        private readonly PropertyPanelControlEditButton mAddButton = new PropertyPanelControlEditButton();
        private readonly PropertyPanelControlEditButton mRemoveButton = new PropertyPanelControlEditButton();
        /// <summary>
        /// The manager stays null until Initialize runs. RefreshContents does nothing before then.
        /// </summary>
        private PropertyArrayPropertyPanelManager mManager;
        /// <summary>
        /// The settings panel supplies the selected steps. Without it SelectedSteps is null, and
        /// adding and removing do nothing.
        /// </summary>
        private StepSettingsPanel mSettingsPanel;

        protected StepArrayEditorControl(string lookupString, string addCommand, string removeCommand, params FieldColumn[] fields)
        {
            mLookupString = lookupString;
            mFields = fields;
            mPanel.Dock = DockStyle.Fill;
            mPanel.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            mButtons.Dock = DockStyle.Right;
            mButtons.FlowDirection = FlowDirection.TopDown;
            mButtons.Width = 30;
            foreach (PropertyPanelControlEditButton button in new[] { mAddButton, mRemoveButton })
            {
                button.Size = new System.Drawing.Size(24, 24);
                // Both buttons are tied to the panel they act on.
                button.PropertyPanelControl = mPanel;
                button.UseVisualStyleBackColor = true;
                mButtons.Controls.Add(button);
            }
            mAddButton.Text = "+";
            mAddButton.CommandDescription = addCommand;
            mRemoveButton.Text = "-";
            mRemoveButton.CommandDescription = removeCommand;
            mAddButton.Click += (s, e) => AddResult();
            mRemoveButton.Click += (s, e) => RemoveResults();
            mPanel.DeleteButton = mRemoveButton;
            // The buttons are re-enabled as the selection changes, so removing needs a selected
            // row.
            mPanel.SelectedRowChanged += (s, e) => UpdateButtons();
            Controls.Add(mPanel);
            Controls.Add(mButtons);
        }

        public PropertyPanelControl PropertyPanelControl
        {
            get { return mPanel; }
        }

        // Raised after the elements changed through this control (an edit of a cell, an add or a remove).
        public event EventHandler ElementsChanged;

        protected void OnElementsChanged()
        {
            if (ElementsChanged != null)
                ElementsChanged(this, EventArgs.Empty);
        }

        public string ArrayLookupString
        {
            get { return mLookupString; }
        }

        protected StepCollection SelectedSteps
        {
            get { return mSettingsPanel != null ? mSettingsPanel.SelectedSteps : null; }
        }

        private static IPropertySpecifier FieldSpecifier(string field)
        {
            // Reading a field an element lacks gives "" rather than an error. Writing uses
            // InsertIfMissing, so the field is created on first edit.
            return new DelegatePropertySpecifier<PropertyObject>(field,
                element => element.Exists(field, 0) ? element.GetValString(field, 0) : "",
                (element, value) => element.SetValString(field, (int)PropertyOptions.PropOption_InsertIfMissing, Convert.ToString(value)));
        }

        public void Initialize(StepSettingsPanel settingsPanel)
        {
            mSettingsPanel = settingsPanel;
            // The translator is set before anything below calls Translate, so captions and tool
            // tips come out translated.
            mPanel.Translator = settingsPanel.Translator;
            mAddButton.ToolTipText = mPanel.Translate(mAddButton.CommandDescription);
            mRemoveButton.ToolTipText = mPanel.Translate(mRemoveButton.CommandDescription);
            mManager = new PropertyArrayPropertyPanelManager(mPanel);
            mManager.ArrayLookupString = mLookupString;
            for (int i = 0; i < mFields.Length; i++)
            {
                FieldColumn field = mFields[i];
                // Each column's id is its field index, so GetColumnWidth and SetColumnWidth can
                // find a field's column by index.
                mPanel.Columns.Add(mPanel.Translate(field.Caption), field.Width, true, i);
                // The edit name is built from the field, so field "Name" gives "CHANGE_NAME".
                TextBoxPropertyPanelCellBinder binder = field.IsExpression
                    ? new ExprTextBoxPropertyPanelCellBinder(FieldSpecifier(field.Field), "CHANGE_" + field.Field.ToUpperInvariant())
                    : new TextBoxPropertyPanelCellBinder(FieldSpecifier(field.Field), "CHANGE_" + field.Field.ToUpperInvariant());
                // Each text box the binder creates is hooked as it appears, so a committed cell
                // edit raises ElementsChanged.
                binder.ControlCreated += (s, e) => HookCommit(e.Control);
                mManager.AddColumn(i, binder);
            }
            // Assigning the root also sets it as the panel's root object, which RefreshContents
            // then fills.
            mManager.RootData = new PropertyArrayRootData(mManager);
        }

        private void HookCommit(Control control)
        {
            if (control is TSTextBox)
                ((TSTextBox)control).CommittedValue += (s, e) => OnElementsChanged();
            else if (control is TSExprTextBox)
                ((TSExprTextBox)control).CommittedValue += (s, e) => OnElementsChanged();
        }

        // The width of the column of a field.
        protected int GetColumnWidth(int fieldIndex)
        {
            Column column = mPanel.Columns.GetColumnById(fieldIndex);
            return column != null ? column.Width : mFields[fieldIndex].Width;
        }

        protected void SetColumnWidth(int fieldIndex, int width)
        {
            Column column = mPanel.Columns.GetColumnById(fieldIndex);
            if (column != null && width > 0)
                column.Width = width;
        }

        public void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
        {
            if (mManager == null || SelectedSteps == null)
                return;
            // The panel's context is the edit manager's edit context, or null when there is no
            // edit manager or the context is not a PropertyObject.
            mPanel.Context = SelectedSteps.EditManager != null ? SelectedSteps.EditManager.EditContext as PropertyObject : null;
            // The accessor spans the array at the same path in every selected step.
            mManager.RefreshContents(SelectedSteps.GetPropertyObjectArrayAccessor(mLookupString, null));
            // The panel is read-only with no steps selected, or when the edit manager is
            // read-only. UpdateButtons follows this.
            mPanel.ReadOnly = SelectedSteps.Count == 0 || (SelectedSteps.EditManager != null && SelectedSteps.EditManager.ReadOnly);
            UpdateButtons();
        }

        public void RefreshAppearance()
        {
            mPanel.RecreateInputWindows();
            mPanel.Invalidate();
        }

        private void UpdateButtons()
        {
            mAddButton.Enabled = !mPanel.ReadOnly && SelectedSteps != null && SelectedSteps.Count > 0;
            mRemoveButton.Enabled = !mPanel.ReadOnly && mPanel.SelectedRows.IsAnyRowSelected;
        }

        // Adds an element after the selected one (at the end when none is selected) to every selected step.
        private void AddResult()
        {
            if (SelectedSteps == null)
                return;
            // The insert goes after the last selected row. For example, with rows 1 and 2 selected
            // it goes at 3; with nothing selected and four rows it goes at 4.
            int index = mPanel.SelectedRows.IsAnyRowSelected ? mPanel.SelectedRows.LastSelectedRow + 1 : mPanel.GetNumberOfLines();
            mAddButton.BeforeInvoke(index);
            DelegateMethodSpecifier<PropertyObject> insert = new DelegateMethodSpecifier<PropertyObject>(
                delegate(int i, PropertyObject step, ref object data, object[] args)
                {
                    // A step that lacks the array gets it here before the insert, as a container
                    // property created with the asArray argument set to true.
                    if (!step.Exists(mLookupString, 0))
                        step.NewSubProperty(mLookupString, PropertyValueTypes.PropValType_Container, true, "", 0);
                    PropertyObject array = step.GetPropertyObject(mLookupString, 0);
                    // The position is clamped for each step, so a step with only two elements gets
                    // the new one at 2 when the chosen index is 3.
                    int at = Math.Min((int)args[0], array.GetNumElements());
                    array.InsertElements(at, 1, 0);
                    PropertyObject element = array.GetPropertyObjectByOffset(at, 0);
                    // Every field of the new element gets its column's default, created if
                    // missing, so all columns have a value to show.
                    foreach (FieldColumn field in mFields)
                        element.SetValString(field.Field, (int)PropertyOptions.PropOption_InsertIfMissing, field.DefaultValue ?? "");
                    return true;
                });
            if (SelectedSteps.GetModifyingMethodInvoker(insert).Invoke(mAddButton, index))
            {
                // The rows are rebuilt only after a successful invoke. The new row is then
                // selected, clamped to the last line.
                mManager.Refresh();
                mPanel.SelectSingleRow(Math.Min(index, mPanel.GetNumberOfLines() - 1));
                OnElementsChanged();
            }
            UpdateButtons();
        }

        // Removes the selected elements from every selected step, last first.
        private void RemoveResults()
        {
            if (SelectedSteps == null || !mPanel.SelectedRows.IsAnyRowSelected)
                return;
            // The indices are ordered ascending, so rows[0] is the first selected row and the loop
            // below can run from the end.
            int[] rows = new System.Collections.Generic.List<int>(mPanel.SelectedRows.CreateOrderedIndexList()).ToArray();
            // After removal, the row just before the first removed one is selected. For rows {0,
            // 2} that is row 0.
            int newIndex = Math.Max(0, rows[0] - 1);
            mRemoveButton.BeforeInvoke(newIndex);
            DelegateMethodSpecifier<PropertyObject> remove = new DelegateMethodSpecifier<PropertyObject>(
                delegate(int i, PropertyObject step, ref object data, object[] args)
                {
                    if (!step.Exists(mLookupString, 0))
                        return false;
                    PropertyObject array = step.GetPropertyObject(mLookupString, 0);
                    // Deleting from the highest index down keeps the lower indices valid. For
                    // example, with {1, 3}, deleting 1 first would move old element 3 to 2, and 3
                    // would then hit the wrong element or none.
                    for (int r = rows.Length - 1; r >= 0; r--)
                        if (rows[r] < array.GetNumElements())
                            array.DeleteElements(rows[r], 1, 0);
                    return true;
                });
            if (SelectedSteps.GetModifyingMethodInvoker(remove).Invoke(mRemoveButton))
            {
                mManager.Refresh();
                // Selection is restored only when rows remain, clamped to the last line.
                if (mPanel.GetNumberOfLines() > 0)
                    mPanel.SelectSingleRow(Math.Min(newIndex, mPanel.GetNumberOfLines() - 1));
                OnElementsChanged();
            }
            UpdateButtons();
        }
    }

    // The custom results each selected step records: name, value to log and condition.
    public class AdditionalResultsUserControl : StepArrayEditorControl
    {
        [Serializable]
        public class AdditionalResultsPanelLayout
        {
            /// <summary>
            /// The defaults here equal the widths given to the three columns below.
            /// </summary>
            public int mNameColumnWidth = 160;
            public int mValueColumnWidth = 200;
            public int mConditionColumnWidth = 140;
        }

        public const string CustomResultsLookupString = "TS.AdditionalResults.CustomResults";

        public AdditionalResultsUserControl()
            : base(CustomResultsLookupString, "ADD_RESULT_COMMAND", "REMOVE_RESULT_COMMAND",
                new FieldColumn("Name", "NAME_COLUMN", 160, "\"Result\"", true),
                new FieldColumn("Value", "VALUE_TO_LOG_COLUMN", 200, "", true),
                new FieldColumn("Condition", "CONDITION_COLUMN", 140, "", true))
        {
        }

        public AdditionalResultsPanelLayout GetLayout()
        {
            AdditionalResultsPanelLayout layout = new AdditionalResultsPanelLayout();
            // Indexes 0, 1 and 2 are the name, value and condition columns, in the order the
            // fields are passed to the base constructor.
            layout.mNameColumnWidth = GetColumnWidth(0);
            layout.mValueColumnWidth = GetColumnWidth(1);
            layout.mConditionColumnWidth = GetColumnWidth(2);
            return layout;
        }

        public void SetLayout(AdditionalResultsPanelLayout layout)
        {
            // A null layout leaves the widths unchanged. SetColumnWidth also ignores widths that
            // are zero or less.
            if (layout == null)
                return;
            SetColumnWidth(0, layout.mNameColumnWidth);
            SetColumnWidth(1, layout.mValueColumnWidth);
            SetColumnWidth(2, layout.mConditionColumnWidth);
        }
    }
}
