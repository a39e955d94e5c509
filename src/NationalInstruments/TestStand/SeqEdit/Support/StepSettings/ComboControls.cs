// The step settings' bound combo boxes: a choice list over the engine-style combo box that shows the specifier's value and commits the user's pick, and the list of the sequence's steps for goto targets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.Controls;
using NationalInstruments.TestStand.Interop.Controls.Ax;
using ControlsComboBoxItem = NationalInstruments.TestStand.Interop.Controls.TSComboBoxItem;
using NationalInstruments.TestStand.SeqEdit.Support.UI;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// A list item that can be marked as a heading, so it cannot be picked. Every constructor
    /// starts it as selectable.
    /// </summary>
    public class TSComboBoxItem : ControlsComboBoxItem
    {
        // An item given only its text stands for that text: picking it commits the text.
        public TSComboBoxItem(string text) : base(text, text) { IsSelectable = true; }
        /// <summary>
        /// The value is what a pick commits, and the text is what the list shows.
        /// </summary>
        public TSComboBoxItem(string text, object value) : base(text, value) { IsSelectable = true; }
        public TSComboBoxItem(string text, object value, int imageIndex) : base(text, value, imageIndex) { IsSelectable = true; }

        // Whether the user may pick the item (headings may not).
        public bool IsSelectable { get; set; }

        /// <summary>
        /// Anything that formats items through ToString shows the display text.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    // Orders combo box items by their text.
    public class TSComboBoxItemTextComparer : IComparer<TSComboBoxItem>, IComparer
    {
        public int Compare(TSComboBoxItem x, TSComboBoxItem y)
        {
            // A null item sorts as null text, which string.Compare places before any string. Case
            // is ignored, so "abc" and "ABC" compare equal.
            return string.Compare(x == null ? null : x.Text, y == null ? null : y.Text, StringComparison.CurrentCultureIgnoreCase);
        }

        int IComparer.Compare(object x, object y)
        {
            // Objects that are not combo box items become null, so they compare equal to each
            // other and sort first.
            return Compare(x as TSComboBoxItem, y as TSComboBoxItem);
        }
    }

    /// <summary>
    /// Combo box bound to a property through PropertyBinding. It shows the common value and commits
    /// the user's pick as one undoable edit, with itself as the undo location. mRefreshing mutes
    /// the Changed event while code changes the box, and mModified marks a user edit that has not
    /// been committed yet.
    /// </summary>
    public class TSComboBox : AxTSComboBox, IPropertyBindable, IUndoControl, ICommittingControl
    {
        // Turns typed text into the value the property takes.
        public class ComboBoxValueConverter
        {
            public virtual object ConvertComboBoxTextToPropertyValue(string comboText)
            {
                // By default the typed text is committed unchanged. Subclasses override this to
                // parse it.
                return comboText;
            }
        }

        private readonly PropertyBinding mBinding;
        /// <summary>
        /// True while code changes the index, text or items, so OnItemChanged ignores the Changed
        /// events that follow.
        /// </summary>
        private bool mRefreshing;
        /// <summary>
        /// Set by a user change or SetControlText, and cleared by Commit, RefreshControlValue and
        /// ShowText.
        /// </summary>
        private bool mModified;
        /// <summary>
        /// Set by RefreshControlValue when the selected objects hold different values.
        /// </summary>
        private bool mHasMultipleValues;
        private bool mReadOnly;
        private object mUnspecifiedValue;
        private string mUnspecifiedValueText = "";
        /// <summary>
        /// Never null: the setter replaces null with a converter that passes text through.
        /// </summary>
        private ComboBoxValueConverter mValueConverter = new ComboBoxValueConverter();

        public TSComboBox()
        {
            mBinding = new PropertyBinding(this);
            CaseSensitive = true;
            Changed += OnItemChanged;
            // Raises this control's DropDown, with this control as sender, whenever the inner list
            // opens.
            InnerComboBox.DropDown += delegate(object sender, EventArgs e)
            {
                if (DropDown != null)
                {
                    DropDown(this, e);
                }
            };
        }

        // The Windows Forms combo box the engine-style box is built on.
        private ComboBox InnerComboBox
        {
            get
            {
                // Searches the child controls on every access, and throws if none of them is a
                // ComboBox.
                foreach (Control control in Controls)
                {
                    ComboBox comboBox = control as ComboBox;
                    if (comboBox != null)
                    {
                        return comboBox;
                    }
                }
                throw new InvalidOperationException("The combo box has no list.");
            }
        }

        // An index set by code is shown, not committed; only the user's pick commits.
        public new int SelectedIndex
        {
            get { return base.SelectedIndex; }
            set
            {
                // Saves and restores the flag rather than clearing it, so a call made during a
                // refresh leaves mRefreshing true for the rest of that refresh.
                bool refreshing = mRefreshing;
                mRefreshing = true;
                base.SelectedIndex = value;
                mRefreshing = refreshing;
            }
        }

        // Raised when the list opens.
        public event EventHandler DropDown;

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

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                mReadOnly = value;
                mBinding.ReadOnly = value;
                // DropDownList blocks typing, so only list picks remain. DropDown allows typed
                // text again.
                InnerComboBox.DropDownStyle = value ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }

        // Whether typed text must match an item's case to select it.
        [DefaultValue(true)]
        public bool CaseSensitive { get; set; }

        // The property value that means "nothing chosen"; it shows UnspecifiedValueText.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object UnspecifiedValue
        {
            get { return mUnspecifiedValue; }
            set { mUnspecifiedValue = value; }
        }

        [DefaultValue("")]
        public string UnspecifiedValueText
        {
            get { return mUnspecifiedValueText; }
            set { mUnspecifiedValueText = value ?? ""; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ComboBoxValueConverter ValueConverter
        {
            get { return mValueConverter; }
            set { mValueConverter = value ?? new ComboBoxValueConverter(); }
        }

        [Browsable(false)]
        public bool HasMultipleValues
        {
            get { return mHasMultipleValues; }
        }

        [Browsable(false)]
        public object SelectedItemValue
        {
            get { return SelectedValue; }
        }

        public bool IsModified
        {
            get { return mModified; }
        }

        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mBinding.Initialize(translator, controlData);
        }

        // Fills the list from choice items (EnumerationItem or combo box items).
        public void Initialize(IEnumerable items)
        {
            // Any Changed event raised while the list is rebuilt is ignored, so filling the list
            // commits nothing.
            mRefreshing = true;
            try
            {
                Items.Clear();
                foreach (object item in items)
                {
                    // An EnumerationItem becomes its display text with its enum value. A combo box
                    // item is added as given. Any other item shows its ToString and commits
                    // itself. Null items are skipped.
                    EnumerationItem enumItem = item as EnumerationItem;
                    ControlsComboBoxItem comboItem = item as ControlsComboBoxItem;
                    if (enumItem != null)
                    {
                        Items.InsertItem(-1, new TSComboBoxItem(enumItem.DisplayText, enumItem.EnumValue));
                    }
                    else if (comboItem != null)
                    {
                        Items.InsertItem(-1, comboItem);
                    }
                    else if (item != null)
                    {
                        Items.InsertItem(-1, new TSComboBoxItem(item.ToString(), item));
                    }
                }
            }
            finally
            {
                mRefreshing = false;
            }
        }

        public void Initialize(ImageList imageList)
        {
            ImageList = imageList;
        }

        // Replaces each item's text (a resource symbol) with its translation in the category.
        public void Localize(string resourceStringCategory)
        {
            // The binding's translator is preferred. Without one, the engine looks the text up as
            // a resource symbol, with the text itself as the fallback. With neither, the text
            // stays unchanged.
            ITranslator translator = mBinding.EffectiveTranslator;
            Engine engine = EnumerationInfoHelper.Engine;
            for (int i = 0; i < Items.Count; i++)
            {
                ControlsComboBoxItem item = Items[i];
                if (translator != null)
                {
                    item.Text = translator.Translate(item.Text, resourceStringCategory);
                }
                else if (engine != null)
                {
                    object found;
                    item.Text = engine.GetResourceString(resourceStringCategory, item.Text, item.Text, out found);
                }
            }
            // Repaints the box and its child controls so the new texts show.
            Invalidate(true);
        }

        // The index of the item with the text, or -1.
        public int FindItem(string text)
        {
            // Returns the first match. Example: with CaseSensitive true, "pass" does not find an
            // item shown as "Pass".
            StringComparison comparison = CaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            for (int i = 0; i < Items.Count; i++)
            {
                if (string.Equals(Items[i].Text, text, comparison))
                {
                    return i;
                }
            }
            return -1;
        }

        // The width that shows the widest item, its image and the drop-down button.
        public int GetPreferredWidth()
        {
            int width = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                width = Math.Max(width, TextRenderer.MeasureText(Items[i].Text, Font).Width);
            }
            if (ImageList != null)
            {
                // Example: widest text 120 px, 16-pixel images and a 17-pixel scroll bar give 120
                // + 18 + 17 + 8 = 163.
                width += ImageList.ImageSize.Width + 2;
            }
            return width + SystemInformation.VerticalScrollBarWidth + 8;
        }

        private int IndexOfValue(object value)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Uses object.Equals, so the value must have the same type as well: an int 1 does
                // not match an item whose value is the long 1.
                if (Equals(Items[i].Value, value))
                {
                    return i;
                }
            }
            return -1;
        }

        // Shows the value the selected objects share.
        public void RefreshControlValue()
        {
            bool editable;
            // The binding reports both the value and whether the objects differ or can be edited.
            object value = mBinding.ReadValue(out mHasMultipleValues, out editable);
            mRefreshing = true;
            try
            {
                // Different values leave no item selected. A shared value missing from the list
                // also leaves none and shows as text.
                int index = mHasMultipleValues ? -1 : IndexOfValue(value);
                SelectedIndex = index;
                if (index < 0)
                {
                    // The unspecified text covers different values, null and UnspecifiedValue. Any
                    // other value shows as text in the current culture. Example: a value of 3 with
                    // no matching item shows "3".
                    bool unspecified = mHasMultipleValues || value == null || Equals(value, mUnspecifiedValue);
                    Text = unspecified ? mUnspecifiedValueText : Convert.ToString(value, CultureInfo.CurrentCulture);
                }
                // An unbound box stays enabled, so it can be used on its own.
                Enabled = editable || mBinding.Specifier == null;
                mBinding.ApplyEnabled(editable);
                // A refresh drops any pending user edit without committing it.
                mModified = false;
            }
            finally
            {
                mRefreshing = false;
            }
        }

        // Selects the value and commits it; false when the commit was refused.
        public bool SetControlValue(object value)
        {
            // Selection changes made here are muted. The value passed in is then committed as is,
            // not the item's value and not the converted text.
            mRefreshing = true;
            int index = IndexOfValue(value);
            SelectedIndex = index;
            if (index < 0)
            {
                Text = Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            mRefreshing = false;
            return Commit(value);
        }

        // Shows text without committing it.
        internal void ShowText(string text)
        {
            // Clears mModified, so the text shown is never committed unless the user changes it.
            mRefreshing = true;
            int index = FindItem(text);
            SelectedIndex = index;
            if (index < 0)
            {
                Text = text ?? "";
            }
            mRefreshing = false;
            mModified = false;
        }

        // Puts text in the box as if typed, and commits it.
        public bool SetControlText(string text)
        {
            // Marking the box modified sends the text through CommitIfModified. Text that matches
            // an item commits that item's value, and any other text goes through ValueConverter.
            mRefreshing = true;
            int index = FindItem(text);
            SelectedIndex = index;
            if (index < 0)
            {
                Text = text ?? "";
            }
            mRefreshing = false;
            mModified = true;
            return CommitIfModified();
        }

        private bool Commit(object value)
        {
            // Cleared first, so the box counts as not modified whether or not the commit succeeds.
            mModified = false;
            // An unbound box only raises CommittedValue and reports success.
            if (mBinding.Specifier == null)
            {
                if (CommittedValue != null)
                {
                    CommittedValue(this, EventArgs.Empty);
                }
                return true;
            }
            // The binding commits with this box as the undo control and passes on both events. A
            // refusal re-reads the property, so the box shows the real value again.
            bool done = mBinding.Commit(value, this, CommittingValue, CommittedValue);
            if (!done)
            {
                RefreshControlValue();
            }
            return done;
        }

        public bool CommitIfModified()
        {
            if (!mModified)
            {
                return true;
            }
            // The value is chosen in this order: the selected item's value, then the value of an
            // item whose text matches (following CaseSensitive), then the converter's result.
            // Example: typed "Fail" matching an item "Fail" whose value is 2 commits 2.
            if (SelectedIndex >= 0)
            {
                return Commit(SelectedItem.Value);
            }
            int index = FindItem(Text);
            return Commit(index >= 0 ? Items[index].Value : mValueConverter.ConvertComboBoxTextToPropertyValue(Text));
        }

        private void OnItemChanged(object sender, _TSComboBoxEvents_ChangedEvent e)
        {
            // Ignores changes made by code.
            if (mRefreshing)
            {
                return;
            }
            TSComboBoxItem selected = SelectedItem as TSComboBoxItem;
            // Picking a heading re-shows the property's value and commits nothing.
            if (selected != null && !selected.IsSelectable)
            {
                RefreshControlValue();
                return;
            }
            // A change that leaves no item selected only marks the box modified. The commit waits
            // for Enter or for focus to leave. Picking an item commits at once.
            mModified = true;
            if (SelectedIndex >= 0)
            {
                CommitIfModified();
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            // A pending edit is committed before focus moves on.
            CommitIfModified();
            base.OnLeave(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter is consumed only when there is a pending edit. Otherwise the key goes on to
            // normal handling.
            if (keyData == Keys.Enter && mModified)
            {
                CommitIfModified();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        string IUndoControl.CommandDescription
        {
            // The undo item shows the binding's translated description.
            get { return mBinding.TranslatedCommandDescription; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            // Undo and redo both return to this box, which is why HasDistinctRedoLocation is
            // false.
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }
    }

    // The steps of the selected step's sequence, by name, for choosing a goto target.
    public class StepListComboBox : TSComboBox
    {
        /// <summary>
        /// Step type names compared by List.Contains, which is exact and case-sensitive.
        /// </summary>
        private readonly List<string> mExcludedStepTypes = new List<string>();

        // Steps of these types are left out of the list.
        public void ExcludeStepType(string stepTypeName)
        {
            // Adding a name that is already listed does nothing.
            if (!mExcludedStepTypes.Contains(stepTypeName))
            {
                mExcludedStepTypes.Add(stepTypeName);
            }
        }

        // Lists the steps of the sequence that holds the first selected step, setup to cleanup.
        public void SetContents(StepCollection selectedSteps)
        {
            List<TSComboBoxItem> items = new List<TSComboBoxItem>();
            // Only the first selected step's sequence is used. A null or empty collection leaves
            // the list empty.
            Sequence sequence = (selectedSteps == null || selectedSteps.Count == 0) ? null : selectedSteps[0].Sequence;
            if (sequence != null)
            {
                // Steps are listed group by group in the order setup, main, cleanup, and by index
                // within each group. Each item's text and value are both the step name, so two
                // steps with the same name give equal values and IndexOfValue selects the first.
                foreach (StepGroups group in new StepGroups[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
                {
                    int count = sequence.GetNumSteps(group);
                    for (int i = 0; i < count; i++)
                    {
                        Step step = sequence.GetStep(i, group);
                        if (!mExcludedStepTypes.Contains(step.StepTypeName))
                        {
                            items.Add(new TSComboBoxItem(step.Name, step.Name));
                        }
                    }
                }
            }
            // Replaces the whole list, with changes muted, so filling it commits nothing.
            Initialize(items);
        }
    }
}
