// What every bound step settings control shares: its specifier, the source of the selected objects, reading the common value and committing an edit as one undoable change.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.TestStand.SeqEdit.Support.UI
{
    /// <summary>
    /// Keeps the per-control state shared by step settings controls. Source and EffectiveTranslator
    /// fall back to the nearest enclosing StepSettingsPanel when Initialize has not set them, and
    /// they walk the parents again on every read.
    /// </summary>
    internal class PropertyBinding
    {
        /// <summary>
        /// The control this binding serves. Its Font is switched to show the default state, the
        /// label copies its Enabled, and it is the sender of the committing and committed events.
        /// </summary>
        private readonly Control mOwner;
        private IPropertySpecifier mSpecifier;
        private ITestStandControlData mControlData;
        private ITranslator mTranslator;
        private Control mLabel;
        private bool mReadOnly;
        private bool mHighlightNonDefaultValues = true;
        /// <summary>
        /// Taken from the owner on the first ShowDefaultState call. Every bold font is built from
        /// it, and clearing bold restores it, so a font set on the owner later is not picked up.
        /// </summary>
        private Font mRegularFont;

        public PropertyBinding(Control owner)
        {
            mOwner = owner;
        }

        public IPropertySpecifier Specifier
        {
            get { return mSpecifier; }
            set { mSpecifier = value; }
        }

        public ITranslator Translator
        {
            get { return mTranslator; }
        }

        public ITestStandControlData ControlData
        {
            get { return mControlData; }
        }

        public Control Label
        {
            get { return mLabel; }
            set { mLabel = value; }
        }

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set { mReadOnly = value; }
        }

        public bool HighlightNonDefaultValues
        {
            get { return mHighlightNonDefaultValues; }
            set { mHighlightNonDefaultValues = value; }
        }

        public string CommandDescription { get; set; }

        /// <summary>
        /// Until this is called, both values stay null and the getters look to the parent panel
        /// instead. Passing null brings that fallback back.
        /// </summary>
        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mTranslator = translator;
            mControlData = controlData;
        }

        // The source is the one the control was initialized with, else that of the panel it is on.
        public IPropertySource Source
        {
            get
            {
                if (mControlData != null)
                {
                    return mControlData.PropertySource;
                }
                // Searches outward and returns the first panel that has TestStandData. A panel
                // without data is passed over, so an outer panel can win. Before the control is
                // parented the result is null.
                for (Control parent = mOwner.Parent; parent != null; parent = parent.Parent)
                {
                    StepSettingsPanel panel = parent as StepSettingsPanel;
                    if (panel != null && panel.TestStandData != null)
                    {
                        return panel.PropertySource;
                    }
                }
                return null;
            }
        }

        public ITranslator EffectiveTranslator
        {
            get
            {
                if (mTranslator != null)
                {
                    return mTranslator;
                }
                // A panel without a translator is passed over, independently of whether it has
                // data.
                for (Control parent = mOwner.Parent; parent != null; parent = parent.Parent)
                {
                    StepSettingsPanel panel = parent as StepSettingsPanel;
                    if (panel != null && panel.Translator != null)
                    {
                        return panel.Translator;
                    }
                }
                return null;
            }
        }

        public IPropertyValueAccessor Accessor
        {
            get
            {
                IPropertySource source = Source;
                // Builds a new accessor on each read. The result is null when there is no source
                // or no specifier, and ReadValue and Commit then treat the control as empty and
                // not editable.
                return (source == null || mSpecifier == null) ? null : source.GetPropertyAccessor(mSpecifier);
            }
        }

        // Reads the value the objects share; hasMultipleValues when they differ.
        public object ReadValue(out bool hasMultipleValues, out bool editable)
        {
            IPropertyValueAccessor accessor = Accessor;
            if (accessor == null)
            {
                hasMultipleValues = false;
                editable = false;
                return null;
            }
            hasMultipleValues = !accessor.HasCommonValue;
            editable = !mReadOnly && accessor.IsEditable;
            object value = hasMultipleValues ? null : accessor.Value;
            // object.Equals copes with nulls. For example, a value of 5 with a default of 5 gives
            // plain text, and a value of 7 gives bold.
            ShowDefaultState(hasMultipleValues || !Equals(value, accessor.DefaultValue));
            return value;
        }

        // Bold text marks a value that differs from the default.
        private void ShowDefaultState(bool nonDefault)
        {
            if (mRegularFont == null)
            {
                mRegularFont = mOwner.Font;
            }
            bool bold = mHighlightNonDefaultValues && nonDefault;
            // The font is replaced only when the bold state changes, so repeated reads do not
            // build new Font objects.
            if (mOwner.Font.Bold != bold)
            {
                mOwner.Font = bold ? new Font(mRegularFont, FontStyle.Bold) : mRegularFont;
            }
        }

        public void ApplyEnabled(bool editable)
        {
            // The label copies the owner's current Enabled, so call this after the owner's Enabled
            // has been set.
            if (mLabel != null)
            {
                mLabel.Enabled = mOwner.Enabled;
            }
        }

        // Asks the listeners, then writes the value to every selected object as one edit.
        public bool Commit(object value, IUndoControl undoControl, CancelEventHandler committing, EventHandler committed)
        {
            IPropertyValueAccessor accessor = Accessor;
            // A read-only binding refuses the commit before any listener is asked.
            if (accessor == null || mReadOnly)
            {
                return false;
            }
            if (committing != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                // Any committing handler that sets Cancel stops the commit, and no value is
                // written.
                committing(mOwner, e);
                if (e.Cancel)
                {
                    return false;
                }
            }
            // undoControl is passed through to the accessor. The committed event is raised only
            // when SetValue reports that the write happened.
            bool done = accessor.SetValue(value, undoControl);
            if (done && committed != null)
            {
                committed(mOwner, EventArgs.Empty);
            }
            return done;
        }

        public string TranslatedCommandDescription
        {
            get
            {
                ITranslator translator = EffectiveTranslator;
                // A null description is treated as empty, and empty text is returned without being
                // translated.
                string description = CommandDescription ?? "";
                return (translator == null || description.Length == 0) ? description : translator.Translate(description);
            }
        }
    }
}
