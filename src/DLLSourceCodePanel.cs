using System;
using System.Windows.Forms;

using NationalInstruments;
using NationalInstruments.TestStand;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.Controls;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;

using Path = System.IO.Path;
using TSComboBoxItem = NationalInstruments.TestStand.SeqEdit.Support.TSComboBoxItem;

namespace SeqEdit
{
    public partial class DLLSourceCodePanel : StepSettingsPanel, IHelpSupport
    {

        public DLLSourceCodePanel()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Make sure all of the edit controls don't show custom colors for non-default values
            mSourceFilePath.HighlightNonDefaultValues = false;
            // Non-default highlighting is turned off for all three paths so a set path is drawn
            // like an empty one.
            mProjectFilePath.HighlightNonDefaultValues = false;
            mSolutionFilePath.HighlightNonDefaultValues = false;

            // Set the PropertySpecifier on the controls so that the control's value will be set 
            // when the RefreshContents is called.        
            mCodeCreationTargetComboBox.PropertySpecifier = DllModuleCollection.CodeCreationTargetSpecifier;
            // Specifiers must be set before RefreshContents runs, since RefreshControlValue reads
            // the step property through them.
            mSourceFilePath.PropertySpecifier = CommonCModuleCollection.SourceFilePathSpecifier;
            mProjectFilePath.PropertySpecifier = CommonCModuleCollection.ProjectFilePathSpecifier;
            mSolutionFilePath.PropertySpecifier = CommonCModuleCollection.WorkspaceFilePathSpecifier;

            // Setup the source file control.
            mSourceFilePath.FileDialogOptions.DefaultExt = "cpp"; // do not localize
            mSourceFilePath.FileDialogOptions.Filter = Translator.Translate("STEP_CFG_DLG_DLL_SRC_MODULE_BROWSE_DLG_FILTER");
            mSourceFilePath.FileDialogOptions.Title = Translator.Translate("BROWSE_SOURCE_FILE_TITLE");
            // Specify the workspace files we want to include in the browser dialog.
            mSourceFilePath.AddWorkspaceFiles = true;
            // Only .cpp and .c files from the workspace are offered when browsing for source.
            mSourceFilePath.WorkspaceFilter = "cpp, c"; // do not localize
            
            // Setup the project file path browse button
            mProjectFilePath.FileDialogOptions.DefaultExt = "vcproj"; // do not localize
            mProjectFilePath.FileDialogOptions.Filter = Translator.Translate("STEP_CFG_DLG_DLL_PROJ_MODULE_BROWSE_DLG_FILTER");
            mProjectFilePath.FileDialogOptions.Title = Translator.Translate("BROWSE_PROJECT_FILE_TITLE");
            // Specify the workspace files we want to include in the browser dialog.
            mProjectFilePath.AddWorkspaceFiles = true;
            // Both project formats, vcproj and vcxproj, are listed, though vcproj stays the
            // default extension.
            mProjectFilePath.WorkspaceFilter = "vcproj, vcxproj"; // do not localize

            // Set up the solution file path browse button
            mSolutionFilePath.FileDialogOptions.DefaultExt = "sln"; // do not localize
            mSolutionFilePath.FileDialogOptions.Filter = Translator.Translate("STEP_CFG_DLG_DLL_SLN_MODULE_BROWSE_DLG_FILTER");
            mSolutionFilePath.FileDialogOptions.Title = Translator.Translate("BROWSE_SOLUTION_FILE_TITLE");
            // Specify the workspace files we want to include in the browser dialog.
            mSolutionFilePath.AddWorkspaceFiles = true;
            mSolutionFilePath.WorkspaceFilter = "sln"; // do not localize

            // Setup the code creation target combo box list items   
            mCodeCreationTargetComboBox.Items.InsertItem(-1, new TSComboBoxItem(Translator.Translate("CREATE_CODE_TYPE_TEXT_FILE"), DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_TXT_FILE));
            // Index -1 appends, so the list order is text file first, then Visual Studio.
            mCodeCreationTargetComboBox.Items.InsertItem(-1, new TSComboBoxItem(Translator.Translate("CREATE_CODE_TYPE_VISUAL_STUDIO"), DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_DEVENV_FILE));
        }

        protected override void RegisterForGotoLocation() 
        {
            // Register the controls in the editor for go to properties.
            this.RegisterControlForGotoLocation(mCodeCreationTargetComboBox);
            this.RegisterControlForGotoLocation(mSourceFilePath); 
            this.RegisterControlForGotoLocation(mProjectFilePath); 
            this.RegisterControlForGotoLocation(mSolutionFilePath);
        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // Update the template location on the code edit controls.
            mSourceFilePath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;
            // The sequence file is updated on every refresh, not just new selections, so relative
            // paths resolve against the current file.
            mProjectFilePath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;
            mSolutionFilePath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;

            // If the panel is being initialized or a new selection has been made in the editor then
            // the panel is filled with new settings from the selected editor properties.
            if ((refreshReason & (RefreshReasons.Initializing | RefreshReasons.NewSelection)) != 0)
            {             
                // Values are reloaded only on initialization or a new selection; other refresh
                // reasons keep what the user is editing.
                mCodeCreationTargetComboBox.RefreshControlValue();
                mSourceFilePath.RefreshControlValue();
                mProjectFilePath.RefreshControlValue();
                mSolutionFilePath.RefreshControlValue();

                // Runs after the combo box refresh so visibility follows the newly loaded target.
                this.UpdateControlStates();
            }
        }

        CommonCModuleCollection CommonCModules
        {
            get
            {
                // The cast assumes every selected step's modules are C-style modules.
                return (CommonCModuleCollection) this.SelectedSteps.Modules;
            }
        }

        StepDllModuleSettingsCtrl ModuleSettingsCtrl
        {
            get
            {
                // The cast assumes this panel is hosted by a StepDllModuleSettingsCtrl.
                return (StepDllModuleSettingsCtrl)this.StepSettingsForm.OwningSettingsPanel;
            }
        }

        private void UpdateControlStates()
        {
            // Update visibility based on the value of the combobox.
            object selectedItem = mCodeCreationTargetComboBox.SelectedValue;
            // With no selection the target falls back to the text file, which hides the project
            // and solution paths.
            DllCodeCreationTargets codeCreationTarget = selectedItem != null ? (DllCodeCreationTargets)selectedItem : DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_TXT_FILE;
            // Project and solution paths only apply when code is created in Visual Studio files.
            mProjectFilePath.Visible = codeCreationTarget == DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_DEVENV_FILE;
            mSolutionFilePath.Visible = codeCreationTarget == DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_DEVENV_FILE;
        }

        private void mCodeCreationTargetComboBox_CommittedValue(object sender, EventArgs e)
        {
            this.UpdateControlStates();
            // The owning module settings panel is refreshed too, since it depends on the chosen
            // target.
            this.ModuleSettingsCtrl.RefreshContents();
        }

        // IHelpSupport implementation
        public string HelpFilePath
        {
            get
            {
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9310;
            }
        }

        private void mSourceFilePath_CommittedValue(object sender, EventArgs e)
        {
            // The edit-code tooltips name the source file, so they are rebuilt whenever it
            // changes.
            ModuleSettingsCtrl.UpdateEditCodeToolTips();
        }
    }
}
