// The step settings' contracts between the panels, their host and their controls: translation, the host's data, find and go-to locations, committing and binding controls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public interface ITranslator
    {
        string ResourceStringCategory { get; }
        string Translate(string text);
        string Translate(string text, string resourceStringCategory);
    }

    // Translates from its own category first and falls back to the translator it wraps.
    public class ControlTranslator : ITranslator
    {
        private readonly string mCategory;
        private readonly ITranslator mBaseTranslator;

        public ControlTranslator(string resourceStringCategory, ITranslator baseTranslator)
        {
            mCategory = resourceStringCategory;
            mBaseTranslator = baseTranslator;
        }

        public string ResourceStringCategory
        {
            get { return mCategory; }
        }

        public string Translate(string text)
        {
            if (mBaseTranslator == null)
            {
                return text;
            }
            string translated = mBaseTranslator.Translate(text, mCategory);
            return (translated == text) ? mBaseTranslator.Translate(text) : translated;
        }

        public string Translate(string text, string resourceStringCategory)
        {
            return (mBaseTranslator == null) ? text : mBaseTranslator.Translate(text, resourceStringCategory);
        }
    }

    public interface ITestStandControlData
    {
        Engine Engine { get; }
        Form ParentForm { get; }
        IPropertySource PropertySource { get; }
    }

    public interface ISupportsFindLocation
    {
        LocationSpec FindLocation(string lookupString, PropertyObjectElements element);
    }

    public interface ISupportsGotoChild
    {
        object GetChildLocation(Stack childControls);
        Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength);
    }

    // A control that holds an edit until it commits it.
    public interface ICommittingControl
    {
        event EventHandler CommittedValue;
        bool IsModified { get; }
        bool CommitIfModified();
    }

    // A control that shows and edits one property through a specifier.
    public interface IPropertyBindable
    {
        IPropertySpecifier PropertySpecifier { get; set; }
        IPropertySource PropertySource { get; }
        void RefreshControlValue();
    }

    public interface IStepTypeEditPanelSpecification
    {
        string IconName { get; }
        string TextExpr { get; }
        StepSettingsPanel CreatePanel();
    }

    // A tab of the step type pages: the panel it shows, its icon and its text expression.
    public abstract class StepTypeEditPanelTabInfo : IStepTypeEditPanelSpecification
    {
        private readonly string mIconName;
        private readonly string mTextExpr;

        protected StepTypeEditPanelTabInfo()
        {
        }

        protected StepTypeEditPanelTabInfo(string iconName, string textExpr)
        {
            mIconName = iconName;
            mTextExpr = textExpr;
        }

        public virtual string IconName
        {
            get { return mIconName; }
        }

        public virtual string TextExpr
        {
            get { return mTextExpr; }
        }

        public abstract StepSettingsPanel CreatePanel();
    }

    // A tab that can say whether it shows while several steps are selected.
    public abstract class StepTypeEditPanelTabInfoEx : StepTypeEditPanelTabInfo
    {
        private readonly bool mShowOnMultiSelect;

        protected StepTypeEditPanelTabInfoEx(bool showOnMultiSelect)
        {
            mShowOnMultiSelect = showOnMultiSelect;
        }

        protected StepTypeEditPanelTabInfoEx(string iconName, string textExpr, bool showOnMultiSelect)
            : base(iconName, textExpr)
        {
            mShowOnMultiSelect = showOnMultiSelect;
        }

        public virtual bool ShowOnMultiSelect
        {
            get { return mShowOnMultiSelect; }
        }
    }
}
