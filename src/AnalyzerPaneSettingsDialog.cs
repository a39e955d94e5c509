/*
 * A settings dialog for the sequence analyzer, split into two tiers. The first tier holds two
 * application-wide options, the before-executing analysis flag in the config file and the
 * analyzer's sequence-file cache; these are enabled only when the user has the ConfigApp
 * privilege. The second tier holds four options of the current analyzer project, enabled only when
 * the analyzer document can be edited. Initialize loads every control and captures the project and
 * its editability, and mOKButton_Click later reads those same fields to write the values back.
 */
using System;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace SeqEdit
{
    public partial class AnalyzerPaneSettingsDialog : Form
    {
        #region Private Member Variables
        /// <summary>
        /// Captured once in InitializeProjectControls; the OK handler writes project options only
        /// when this is true.
        /// </summary>
        private bool                    mProjectIsEditable;
        private Project                 mCurrentProject;
        #endregion

        #region Constructor, Initialization, Finalization

        /// <summary>
        /// Constructor - required by the designer
        /// </summary>
        public AnalyzerPaneSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call after construction and before showing, since it fills every control from the live
        /// settings and sets the fields that the OK handler uses.
        /// </summary>
        public void Initialize()
        {
            AnalyzerUI.Utilities.LocalizeStrings(this, "SEQEDIT_ANALYSIS_SETTINGS_DIALOG");
            AnalyzerUI.Utilities.LocalizeStrings(mGroupBox, "ANALYZER_PROJECT_OPTIONS_CONTROL");

            mAnalyzeBeforeRunningCheckBox.Checked = MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting;
            mCacheSequenceFilesCheckBox.Checked = AnalyzerUI.Utilities.Analyzer.CacheSequenceFiles;

            // Control the enabling of controls based on user privileges
            bool hasConfigPrivilege = MainForm.GetTSEngine().CurrentUserHasPrivilege("ConfigApp");
            mAnalyzeBeforeRunningCheckBox.Enabled = hasConfigPrivilege;
            mCacheSequenceFilesCheckBox.Enabled = hasConfigPrivilege;
            mRuleEditorButton.Enabled = hasConfigPrivilege;

            InitializeProjectControls();
        }

        private void InitializeProjectControls()
        {
            AnalyzerDocument analyzerDoc = MainForm.GetMainForm().AnalyzerDocument;
            mCurrentProject = analyzerDoc.AnalyzerManager.Project;

            // Set the project path
            string projectPath = mCurrentProject.Path;
            // An empty project path falls back to the document's display name, so the read-only
            // box is never left blank.
            mProjectPathTextBox.Text = (projectPath.Length == 0) ? analyzerDoc.FileHolder.DisplayName : projectPath;

            mProjectIsEditable = analyzerDoc.CanEdit;
            mAnalyzeSkippedStepsCheckBox.Enabled = mProjectIsEditable;
            mAnalyzeSubsequencesCheckBox.Enabled = mProjectIsEditable;
            mAnalyzeModelsCheckBox.Enabled = mProjectIsEditable;
            mAutoSaveCheckBox.Enabled = mProjectIsEditable;

            // Values are loaded even when the controls are disabled, so a read-only project still
            // shows its current settings.
            mAnalyzeSkippedStepsCheckBox.Checked = mCurrentProject.AnalyzeSkippedSteps;
            mAnalyzeSubsequencesCheckBox.Checked = mCurrentProject.AnalyzeFilesCalledBySequenceCalls;
            mAnalyzeModelsCheckBox.Checked = mCurrentProject.AnalyzeModelFiles;
            mAutoSaveCheckBox.Checked = mCurrentProject.AutoSave;
        }
        #endregion

        #region Event Handlers
        private void mOKButton_Click(object sender, EventArgs e)
        {
            // Application-wide values are always written; without the privilege the boxes stay
            // disabled, so they write back the values that were loaded.
            MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting = mAnalyzeBeforeRunningCheckBox.Checked;
            AnalyzerUI.Utilities.Analyzer.CacheSequenceFiles = mCacheSequenceFilesCheckBox.Checked;

            if (mProjectIsEditable)
            {
                mCurrentProject.AnalyzeSkippedSteps = mAnalyzeSkippedStepsCheckBox.Checked;
                mCurrentProject.AnalyzeFilesCalledBySequenceCalls = mAnalyzeSubsequencesCheckBox.Checked;
                mCurrentProject.AnalyzeModelFiles = mAnalyzeModelsCheckBox.Checked;
                mCurrentProject.AutoSave = mAutoSaveCheckBox.Checked;
            }
        }

        private void AnalyzerPaneSettingsDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AnalyzerUI.Utilities.DisplayHelpTopic(NationalInstruments.TestStand.TSUtils.TSHelpManager.HelpIDs.AnalysisSettingsDialog);
        }

        private void mRuleEditorButton_Click(object sender, EventArgs e)
        {
            MainForm.GetMainForm().DisplayRuleEditorDialog();
        }
        #endregion
    }
}
