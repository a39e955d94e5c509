/*
 * A modal options dialog that edits two kinds of settings. General options are read from and
 * written back to the shared ConfigFile, but only when OK is pressed. UI configuration options
 * (tabbed MDI mode, the UI lock and its per-feature lock flags) are pushed into MainForm and the
 * LayoutManager the moment a box is toggled. The constructor snapshots those live values, and the
 * Closed handler puts the snapshot back unless mOkDone was set by OK. Saved layouts are listed
 * from LayoutManager into a list box, and the list's indices are used to reach entries of
 * layoutInfoArray.
 */
using System;
using System.Windows.Forms;
using NationalInstruments;
using NationalInstruments.TestStand.TSUtils;
using Infragistics.Win.UltraWinTabControl;
using System.Collections;

namespace SeqEdit
{
    /// <summary>
    /// The caller passes in the LayoutManager and ConfigFile, and the dialog changes both in place;
    /// it holds no settings of its own apart from the rollback snapshot fields.
    /// </summary>
    public class SeqEditOptionsDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Also read by the FormClosing lambda in the constructor, which refuses an OK close until
        /// this is true, and by SeqEditOptionsDlg_Closed, which rolls back live UI changes only
        /// while it is still false.
        /// </summary>
        private bool mOkDone = false;		// Flag is set when the Ok button is clicked.

        // These tab controls were code-generated using the Infragistics UltraTabControl designer.
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        /// <summary>
        /// Its ActiveTab.Index picks the help topic in helpBtn_Click: index 0 is the general tab
        /// and index 1 is the UI configuration tab.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl mainTabCtrl;

        private System.Windows.Forms.Button helpBtn;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button deleteLayoutBtn;
        private System.Windows.Forms.Button loadLayoutBtn;
        private System.Windows.Forms.Button saveLayoutBtn;
        private System.Windows.Forms.ComboBox loadLayoutAtStartupCombo;
        /// <summary>
        /// Shared with the main form; the lock checkbox handlers write straight into its
        /// mPersistedSettings, and the Closed handler may replace that object with
        /// mOriginalPersistedSettings.
        /// </summary>
        private LayoutManager layoutManager;
        private ListBox layoutList;
        /// <summary>
        /// Filled by GetLayoutNames in UpdateLayoutNames, in the same order as the entries of
        /// layoutList, so layoutList.SelectedIndex can be used directly as an index into this array
        /// by the load and delete handlers.
        /// </summary>
        private ArrayList layoutInfoArray;
        private TextBox saveLayoutNameTextBox;
        private ConfigFile mConfigFile;
        /// <summary>
        /// Tabbed MDI mode and the UI lock as they stood when the snapshot was taken; restored by
        /// SeqEditOptionsDlg_Closed on cancel.
        /// </summary>
        private bool mOriginalTabbedMDISetting;
        private bool mOriginalUIConfigLockedSetting;
        /// <summary>
        /// Obtained through Clone in SaveOriginalSettingsAndUpdateDependentOptions; on cancel the
        /// Closed handler assigns this object back to layoutManager.mPersistedSettings.
        /// </summary>
        private LayoutManager.AdditionalPersistedSettings mOriginalPersistedSettings;
        private RadioButton mSaveBeforeRunning_AlwaysRadioBtn;
        private RadioButton mSaveBeforeRunning_PromptRadioBtn;
        private RadioButton mSaveBeforeRunning_NeverRadioBtn;
        private RadioButton mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn;
        private RadioButton mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn;
        private RadioButton mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn;
        /// <summary>
        /// Reentrancy guard set for the duration of loadLayoutBtn_Click; the save and delete
        /// handlers also do nothing while it is true.
        /// </summary>
        private bool mLayoutLoadingInProgress;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPaneDraggingCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPaneFloatingCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPaneResizingCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPaneDockingCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPaneClosingCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockPanePinningCheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor tabbedMDICheckbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockUIConfigCheckbox;
        private CheckBox mCloseCompletedExesOnExeStartCheckbox;
        private CheckBox mDisableUserManagerCheckbox;
        private CheckBox mAllowReadOnlyEditingCheckbox;
        private CheckBox mMakeStepNamesUniqueCheckbox;
        private GroupBox mSaveBeforeRunningGroupbox;
        private GroupBox mBackupSeqFilesWhenResavingOlderNewerGroupbox;
        private Label UIConfigDescLabel;
        private CheckBox loadLayoutAtStartupCheckbox;
        private GroupBox mLockDockablePaneFeaturesGroupbox;
        private Label mSavedConfigurationsLabel;
        private GroupBox mConfigurationsGroupbox;
        private GroupBox mLockToolbarFeaturesGroupbox;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor mLockCustomizeToolbarsCheckbox;
        /// <summary>
        /// Maximum is 25 in InitializeComponent and Minimum keeps the NumericUpDown default of 0,
        /// so the MRU sizes read from the config file must lie in 0..25 for the Value assignments
        /// in ReadSettingsFromConfigFile to be accepted.
        /// </summary>
        private NumericUpDown mSequenceFileMRUMaxSize;
        private NumericUpDown mWorkspaceFileMRUMaxSize;
        private Label mSequenceFileMRUMaxSizeLabel;
        private Label mWorkspaceFileMRUMaxSizeLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both parameters are stored before anything else because the helper calls at the end of
        /// the constructor read them.
        /// </summary>
        public SeqEditOptionsDlg(LayoutManager layoutMgrParam, ConfigFile configFileParam)
        {
            layoutManager = layoutMgrParam;
            mConfigFile = configFileParam;

            // Set before InitializeComponent so the controls created there pick up the main form's
            // font as their ambient font.
            this.Font = MainForm.GetMainForm().Font;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Mono closes a modal form as soon as the OK button sets its result; it stays open until OK is done.
            FormClosing += (s, e) => e.Cancel |= DialogResult == DialogResult.OK && !mOkDone;

            //
            // Establish string values in the GUI.
            //

            this.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "CAPTION");
            ((UltraTabControlBase)mainTabCtrl).Tabs[0].Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "GEN_TAB_LBL");
            ((UltraTabControlBase)mainTabCtrl).Tabs[1].Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "UI_CONFIG_TAB_LBL");

            UIConfigDescLabel.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "UI_CONFIG_DESC");
            saveLayoutBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "SAVE_LAYOUT_BTN");
            loadLayoutBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOAD_LAYOUT_BTN");
            deleteLayoutBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "DEL_LAYOUT_BTN");
            loadLayoutAtStartupCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOAD_LAYOUT_AT_STARTUP_CHECKBOX_LBL");
            tabbedMDICheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "TABBED_MDI_CHECKBOX_LBL");

            // Copy string values for common buttons from the string table
            okBtn.Text = MainForm.RString("COMMON_DLG", "OK_BTN_LABEL");
            cancelBtn.Text = MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
            helpBtn.Text = MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");

            mCloseCompletedExesOnExeStartCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "CLOSE_COMPLETED_EXECUTION_DISPLAYS_ON_EXECUTION_START_LABEL");
            mDisableUserManagerCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "HIDE_USER_MANAGER_WND_LABEL");
            mAllowReadOnlyEditingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "ALLOW_EDITING_READ_ONLY_FILES_LABEL");
            mMakeStepNamesUniqueCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "MAKE_UNIQUE_STEP_NAMES_LABEL");
            mSaveBeforeRunningGroupbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "SAVE_BEFORE_RUNNING_LABEL");
            mBackupSeqFilesWhenResavingOlderNewerGroupbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "BACKUP_WHEN_RESAVING_IN_NEWER_FORMAT_LABEL");
            // Both radio groups take their three labels from the same ALWAYS, ASK and NEVER
            // strings.
            mSaveBeforeRunning_AlwaysRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "ALWAYS_OPTION_LABEL");
            mSaveBeforeRunning_PromptRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "ASK_OPTION_LABEL");
            mSaveBeforeRunning_NeverRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "NEVER_OPTION_LABEL");
            mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "ALWAYS_OPTION_LABEL");
            mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "ASK_OPTION_LABEL");
            mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "NEVER_OPTION_LABEL");
            mLockUIConfigCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_UI_CONFIG");
            mLockToolbarFeaturesGroupbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_TOOLBAR_FEATURES_GROUP");
            mLockCustomizeToolbarsCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_TOOLBAR_CUSTOMIZATION");
            mLockDockablePaneFeaturesGroupbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_FEATURES_GROUP");
            mLockPaneDraggingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_DRAGGING");
            mLockPaneFloatingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_FLOATING");
            mLockPaneResizingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_RESIZING");
            mLockPaneDockingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_DOCKING");
            mLockPaneClosingCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_CLOSING");
            mLockPanePinningCheckbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "LOCK_PANE_PINNING");
            mSavedConfigurationsLabel.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "SAVED_CONFIGURATIONS_LABEL");
            mConfigurationsGroupbox.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "CONFIGURATIONS_GROUPBOX_LABEL");
            mSequenceFileMRUMaxSizeLabel.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "SEQ_FILE_MRU_LIST_MAX_SIZE_LABEL");
            mWorkspaceFileMRUMaxSizeLabel.Text = MainForm.RString("SEQEDIT_OPTIONS_DIALOG", "WORKSPACE_FILE_MRU_LIST_MAX_SIZE_LABEL");

            // Must run first: it both records the rollback values and sets the lock checkboxes,
            // whose CheckedChanged handlers write the same values back into MainForm and
            // layoutManager and re-apply them.
            SaveOriginalSettingsAndUpdateDependentOptions();
            // Has to come before ReadSettingsFromConfigFile, which selects the startup layout in
            // the combo by name and can only match once the combo has been filled.
            UpdateLayoutNames();
            ReadSettingsFromConfigFile();
            // Runs after the settings are read so that the enabled states reflect the loaded
            // checkbox values and list selection; the privilege check that follows may then
            // disable everything regardless.
            UpdateDimming();

            // Disable GUI features that the user's privileges don't allow him to use.
            if (!MainForm.GetTSEngine().CurrentUserHasPrivilege("ConfigApp"))
                MakeReadOnly();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base Form disposal releases the child controls; components is only the
            // designer's container.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTabControl.UltraTab generalTab = new Infragistics.Win.UltraWinTabControl.UltraTab(true);
            Infragistics.Win.UltraWinTabControl.UltraTab uiConfigTab = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.mWorkspaceFileMRUMaxSizeLabel = new System.Windows.Forms.Label();
            this.mWorkspaceFileMRUMaxSize = new System.Windows.Forms.NumericUpDown();
            this.mSequenceFileMRUMaxSizeLabel = new System.Windows.Forms.Label();
            this.mSequenceFileMRUMaxSize = new System.Windows.Forms.NumericUpDown();
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox = new System.Windows.Forms.GroupBox();
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn = new System.Windows.Forms.RadioButton();
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn = new System.Windows.Forms.RadioButton();
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn = new System.Windows.Forms.RadioButton();
            this.mSaveBeforeRunningGroupbox = new System.Windows.Forms.GroupBox();
            this.mSaveBeforeRunning_AlwaysRadioBtn = new System.Windows.Forms.RadioButton();
            this.mSaveBeforeRunning_PromptRadioBtn = new System.Windows.Forms.RadioButton();
            this.mSaveBeforeRunning_NeverRadioBtn = new System.Windows.Forms.RadioButton();
            this.mMakeStepNamesUniqueCheckbox = new System.Windows.Forms.CheckBox();
            this.mAllowReadOnlyEditingCheckbox = new System.Windows.Forms.CheckBox();
            this.mDisableUserManagerCheckbox = new System.Windows.Forms.CheckBox();
            this.mCloseCompletedExesOnExeStartCheckbox = new System.Windows.Forms.CheckBox();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.mLockToolbarFeaturesGroupbox = new System.Windows.Forms.GroupBox();
            this.mLockCustomizeToolbarsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mConfigurationsGroupbox = new System.Windows.Forms.GroupBox();
            this.layoutList = new System.Windows.Forms.ListBox();
            this.mSavedConfigurationsLabel = new System.Windows.Forms.Label();
            this.saveLayoutBtn = new System.Windows.Forms.Button();
            this.loadLayoutBtn = new System.Windows.Forms.Button();
            this.loadLayoutAtStartupCheckbox = new System.Windows.Forms.CheckBox();
            this.deleteLayoutBtn = new System.Windows.Forms.Button();
            this.UIConfigDescLabel = new System.Windows.Forms.Label();
            this.loadLayoutAtStartupCombo = new System.Windows.Forms.ComboBox();
            this.saveLayoutNameTextBox = new System.Windows.Forms.TextBox();
            this.mLockDockablePaneFeaturesGroupbox = new System.Windows.Forms.GroupBox();
            this.mLockPanePinningCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockPaneResizingCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockPaneClosingCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockPaneDraggingCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockPaneDockingCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockPaneFloatingCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.tabbedMDICheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mLockUIConfigCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mainTabCtrl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.helpBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mWorkspaceFileMRUMaxSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSequenceFileMRUMaxSize)).BeginInit();
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.SuspendLayout();
            this.mSaveBeforeRunningGroupbox.SuspendLayout();
            this.ultraTabPageControl2.SuspendLayout();
            this.mLockToolbarFeaturesGroupbox.SuspendLayout();
            this.mConfigurationsGroupbox.SuspendLayout();
            this.mLockDockablePaneFeaturesGroupbox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTabCtrl)).BeginInit();
            this.mainTabCtrl.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.mWorkspaceFileMRUMaxSizeLabel);
            this.ultraTabPageControl1.Controls.Add(this.mWorkspaceFileMRUMaxSize);
            this.ultraTabPageControl1.Controls.Add(this.mSequenceFileMRUMaxSizeLabel);
            this.ultraTabPageControl1.Controls.Add(this.mSequenceFileMRUMaxSize);
            this.ultraTabPageControl1.Controls.Add(this.mBackupSeqFilesWhenResavingOlderNewerGroupbox);
            this.ultraTabPageControl1.Controls.Add(this.mSaveBeforeRunningGroupbox);
            this.ultraTabPageControl1.Controls.Add(this.mMakeStepNamesUniqueCheckbox);
            this.ultraTabPageControl1.Controls.Add(this.mAllowReadOnlyEditingCheckbox);
            this.ultraTabPageControl1.Controls.Add(this.mDisableUserManagerCheckbox);
            this.ultraTabPageControl1.Controls.Add(this.mCloseCompletedExesOnExeStartCheckbox);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(452, 450);
            // 
            // mWorkspaceFileMRUMaxSizeLabel
            // 
            this.mWorkspaceFileMRUMaxSizeLabel.AutoSize = true;
            this.mWorkspaceFileMRUMaxSizeLabel.BackColor = System.Drawing.Color.Transparent;
            this.mWorkspaceFileMRUMaxSizeLabel.Location = new System.Drawing.Point(56, 130);
            this.mWorkspaceFileMRUMaxSizeLabel.Name = "mWorkspaceFileMRUMaxSizeLabel";
            this.mWorkspaceFileMRUMaxSizeLabel.Size = new System.Drawing.Size(262, 13);
            this.mWorkspaceFileMRUMaxSizeLabel.TabIndex = 7;
            this.mWorkspaceFileMRUMaxSizeLabel.Text = "WORKSPACE_FILE_MRU_LIST_MAX_SIZE_LABEL";
            // 
            // mWorkspaceFileMRUMaxSize
            // 
            this.mWorkspaceFileMRUMaxSize.Location = new System.Drawing.Point(8, 128);
            this.mWorkspaceFileMRUMaxSize.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.mWorkspaceFileMRUMaxSize.Name = "mWorkspaceFileMRUMaxSize";
            this.mWorkspaceFileMRUMaxSize.Size = new System.Drawing.Size(42, 20);
            this.mWorkspaceFileMRUMaxSize.TabIndex = 5;
            this.mWorkspaceFileMRUMaxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // mSequenceFileMRUMaxSizeLabel
            // 
            this.mSequenceFileMRUMaxSizeLabel.AutoSize = true;
            this.mSequenceFileMRUMaxSizeLabel.BackColor = System.Drawing.Color.Transparent;
            this.mSequenceFileMRUMaxSizeLabel.Location = new System.Drawing.Point(56, 104);
            this.mSequenceFileMRUMaxSizeLabel.Name = "mSequenceFileMRUMaxSizeLabel";
            this.mSequenceFileMRUMaxSizeLabel.Size = new System.Drawing.Size(215, 13);
            this.mSequenceFileMRUMaxSizeLabel.TabIndex = 6;
            this.mSequenceFileMRUMaxSizeLabel.Text = "SEQ_FILE_MRU_LIST_MAX_SIZE_LABEL";
            // 
            // mSequenceFileMRUMaxSize
            // 
            this.mSequenceFileMRUMaxSize.Location = new System.Drawing.Point(8, 102);
            this.mSequenceFileMRUMaxSize.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.mSequenceFileMRUMaxSize.Name = "mSequenceFileMRUMaxSize";
            this.mSequenceFileMRUMaxSize.Size = new System.Drawing.Size(42, 20);
            this.mSequenceFileMRUMaxSize.TabIndex = 4;
            this.mSequenceFileMRUMaxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // mBackupSeqFilesWhenResavingOlderNewerGroupbox
            // 
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Controls.Add(this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Controls.Add(this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Controls.Add(this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Location = new System.Drawing.Point(8, 246);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Name = "mBackupSeqFilesWhenResavingOlderNewerGroupbox";
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Size = new System.Drawing.Size(432, 60);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.TabIndex = 9;
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.TabStop = false;
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.Text = "BACKUP SEQFILES WHEN RESAVING IN OLDER/NEWER FORMAT:";
            // 
            // mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn
            // 
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.AutoSize = true;
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Location = new System.Drawing.Point(13, 28);
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Name = "mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn";
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Size = new System.Drawing.Size(70, 17);
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.TabIndex = 0;
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Text = "ALWAYS";
            this.mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn
            // 
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.AutoSize = true;
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Location = new System.Drawing.Point(296, 28);
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Name = "mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn";
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Size = new System.Drawing.Size(62, 17);
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.TabIndex = 2;
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Text = "NEVER";
            this.mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn
            // 
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.AutoSize = true;
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Location = new System.Drawing.Point(152, 28);
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Name = "mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn";
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Size = new System.Drawing.Size(71, 17);
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.TabIndex = 1;
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Text = "PROMPT";
            this.mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mSaveBeforeRunningGroupbox
            // 
            this.mSaveBeforeRunningGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mSaveBeforeRunningGroupbox.Controls.Add(this.mSaveBeforeRunning_AlwaysRadioBtn);
            this.mSaveBeforeRunningGroupbox.Controls.Add(this.mSaveBeforeRunning_PromptRadioBtn);
            this.mSaveBeforeRunningGroupbox.Controls.Add(this.mSaveBeforeRunning_NeverRadioBtn);
            this.mSaveBeforeRunningGroupbox.Location = new System.Drawing.Point(8, 167);
            this.mSaveBeforeRunningGroupbox.Name = "mSaveBeforeRunningGroupbox";
            this.mSaveBeforeRunningGroupbox.Size = new System.Drawing.Size(432, 60);
            this.mSaveBeforeRunningGroupbox.TabIndex = 8;
            this.mSaveBeforeRunningGroupbox.TabStop = false;
            this.mSaveBeforeRunningGroupbox.Text = "SAVE BEFORE RUNNING:";
            // 
            // mSaveBeforeRunning_AlwaysRadioBtn
            // 
            this.mSaveBeforeRunning_AlwaysRadioBtn.AutoSize = true;
            this.mSaveBeforeRunning_AlwaysRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mSaveBeforeRunning_AlwaysRadioBtn.Location = new System.Drawing.Point(13, 27);
            this.mSaveBeforeRunning_AlwaysRadioBtn.Name = "mSaveBeforeRunning_AlwaysRadioBtn";
            this.mSaveBeforeRunning_AlwaysRadioBtn.Size = new System.Drawing.Size(70, 17);
            this.mSaveBeforeRunning_AlwaysRadioBtn.TabIndex = 0;
            this.mSaveBeforeRunning_AlwaysRadioBtn.Text = "ALWAYS";
            this.mSaveBeforeRunning_AlwaysRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mSaveBeforeRunning_PromptRadioBtn
            // 
            this.mSaveBeforeRunning_PromptRadioBtn.AutoSize = true;
            this.mSaveBeforeRunning_PromptRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mSaveBeforeRunning_PromptRadioBtn.Location = new System.Drawing.Point(152, 27);
            this.mSaveBeforeRunning_PromptRadioBtn.Name = "mSaveBeforeRunning_PromptRadioBtn";
            this.mSaveBeforeRunning_PromptRadioBtn.Size = new System.Drawing.Size(71, 17);
            this.mSaveBeforeRunning_PromptRadioBtn.TabIndex = 1;
            this.mSaveBeforeRunning_PromptRadioBtn.Text = "PROMPT";
            this.mSaveBeforeRunning_PromptRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mSaveBeforeRunning_NeverRadioBtn
            // 
            this.mSaveBeforeRunning_NeverRadioBtn.AutoSize = true;
            this.mSaveBeforeRunning_NeverRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.mSaveBeforeRunning_NeverRadioBtn.Location = new System.Drawing.Point(296, 27);
            this.mSaveBeforeRunning_NeverRadioBtn.Name = "mSaveBeforeRunning_NeverRadioBtn";
            this.mSaveBeforeRunning_NeverRadioBtn.Size = new System.Drawing.Size(62, 17);
            this.mSaveBeforeRunning_NeverRadioBtn.TabIndex = 2;
            this.mSaveBeforeRunning_NeverRadioBtn.Text = "NEVER";
            this.mSaveBeforeRunning_NeverRadioBtn.UseVisualStyleBackColor = false;
            // 
            // mMakeStepNamesUniqueCheckbox
            // 
            this.mMakeStepNamesUniqueCheckbox.AutoSize = true;
            this.mMakeStepNamesUniqueCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mMakeStepNamesUniqueCheckbox.Location = new System.Drawing.Point(8, 79);
            this.mMakeStepNamesUniqueCheckbox.Name = "mMakeStepNamesUniqueCheckbox";
            this.mMakeStepNamesUniqueCheckbox.Size = new System.Drawing.Size(272, 17);
            this.mMakeStepNamesUniqueCheckbox.TabIndex = 3;
            this.mMakeStepNamesUniqueCheckbox.Text = "MAKE STEP NAMES UNIQUE WHEN INSERTING";
            this.mMakeStepNamesUniqueCheckbox.UseVisualStyleBackColor = false;
            // 
            // mAllowReadOnlyEditingCheckbox
            // 
            this.mAllowReadOnlyEditingCheckbox.AutoSize = true;
            this.mAllowReadOnlyEditingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mAllowReadOnlyEditingCheckbox.Location = new System.Drawing.Point(8, 56);
            this.mAllowReadOnlyEditingCheckbox.Name = "mAllowReadOnlyEditingCheckbox";
            this.mAllowReadOnlyEditingCheckbox.Size = new System.Drawing.Size(225, 17);
            this.mAllowReadOnlyEditingCheckbox.TabIndex = 2;
            this.mAllowReadOnlyEditingCheckbox.Text = "ALLOW EDITING OF READ ONLY FILES";
            this.mAllowReadOnlyEditingCheckbox.UseVisualStyleBackColor = false;
            // 
            // mDisableUserManagerCheckbox
            // 
            this.mDisableUserManagerCheckbox.AutoSize = true;
            this.mDisableUserManagerCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mDisableUserManagerCheckbox.Location = new System.Drawing.Point(8, 33);
            this.mDisableUserManagerCheckbox.Name = "mDisableUserManagerCheckbox";
            this.mDisableUserManagerCheckbox.Size = new System.Drawing.Size(161, 17);
            this.mDisableUserManagerCheckbox.TabIndex = 1;
            this.mDisableUserManagerCheckbox.Text = "DISABLE USER MANAGER";
            this.mDisableUserManagerCheckbox.UseVisualStyleBackColor = false;
            // 
            // mCloseCompletedExesOnExeStartCheckbox
            // 
            this.mCloseCompletedExesOnExeStartCheckbox.AutoSize = true;
            this.mCloseCompletedExesOnExeStartCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mCloseCompletedExesOnExeStartCheckbox.Location = new System.Drawing.Point(8, 10);
            this.mCloseCompletedExesOnExeStartCheckbox.Name = "mCloseCompletedExesOnExeStartCheckbox";
            this.mCloseCompletedExesOnExeStartCheckbox.Size = new System.Drawing.Size(243, 17);
            this.mCloseCompletedExesOnExeStartCheckbox.TabIndex = 0;
            this.mCloseCompletedExesOnExeStartCheckbox.Text = "CLOSE COMPLETED EXES ON EXE START";
            this.mCloseCompletedExesOnExeStartCheckbox.UseVisualStyleBackColor = false;
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.mLockToolbarFeaturesGroupbox);
            this.ultraTabPageControl2.Controls.Add(this.mConfigurationsGroupbox);
            this.ultraTabPageControl2.Controls.Add(this.mLockDockablePaneFeaturesGroupbox);
            this.ultraTabPageControl2.Controls.Add(this.tabbedMDICheckbox);
            this.ultraTabPageControl2.Controls.Add(this.mLockUIConfigCheckbox);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(452, 450);
            // 
            // mLockToolbarFeaturesGroupbox
            // 
            this.mLockToolbarFeaturesGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockToolbarFeaturesGroupbox.Controls.Add(this.mLockCustomizeToolbarsCheckbox);
            this.mLockToolbarFeaturesGroupbox.Location = new System.Drawing.Point(40, 58);
            this.mLockToolbarFeaturesGroupbox.Name = "mLockToolbarFeaturesGroupbox";
            this.mLockToolbarFeaturesGroupbox.Size = new System.Drawing.Size(400, 43);
            this.mLockToolbarFeaturesGroupbox.TabIndex = 2;
            this.mLockToolbarFeaturesGroupbox.TabStop = false;
            this.mLockToolbarFeaturesGroupbox.Text = "TOOLBAR/MENU:";
            // 
            // mLockCustomizeToolbarsCheckbox
            // 
            this.mLockCustomizeToolbarsCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockCustomizeToolbarsCheckbox.Location = new System.Drawing.Point(9, 17);
            this.mLockCustomizeToolbarsCheckbox.Name = "mLockCustomizeToolbarsCheckbox";
            this.mLockCustomizeToolbarsCheckbox.Size = new System.Drawing.Size(136, 20);
            this.mLockCustomizeToolbarsCheckbox.TabIndex = 1;
            this.mLockCustomizeToolbarsCheckbox.Text = "CUSTOMIZING";
            this.mLockCustomizeToolbarsCheckbox.UseMnemonics = true;
            this.mLockCustomizeToolbarsCheckbox.CheckedChanged += new System.EventHandler(this.mLockCustomizeToolbarsCheckbox_CheckedChanged);
            // 
            // mConfigurationsGroupbox
            // 
            this.mConfigurationsGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mConfigurationsGroupbox.Controls.Add(this.layoutList);
            this.mConfigurationsGroupbox.Controls.Add(this.mSavedConfigurationsLabel);
            this.mConfigurationsGroupbox.Controls.Add(this.saveLayoutBtn);
            this.mConfigurationsGroupbox.Controls.Add(this.loadLayoutBtn);
            this.mConfigurationsGroupbox.Controls.Add(this.loadLayoutAtStartupCheckbox);
            this.mConfigurationsGroupbox.Controls.Add(this.deleteLayoutBtn);
            this.mConfigurationsGroupbox.Controls.Add(this.UIConfigDescLabel);
            this.mConfigurationsGroupbox.Controls.Add(this.loadLayoutAtStartupCombo);
            this.mConfigurationsGroupbox.Controls.Add(this.saveLayoutNameTextBox);
            this.mConfigurationsGroupbox.Location = new System.Drawing.Point(8, 191);
            this.mConfigurationsGroupbox.Name = "mConfigurationsGroupbox";
            this.mConfigurationsGroupbox.Size = new System.Drawing.Size(432, 250);
            this.mConfigurationsGroupbox.TabIndex = 4;
            this.mConfigurationsGroupbox.TabStop = false;
            this.mConfigurationsGroupbox.Text = "CONFIGURATIONS:";
            // 
            // layoutList
            // 
            this.layoutList.HorizontalScrollbar = true;
            this.layoutList.Location = new System.Drawing.Point(12, 80);
            this.layoutList.Name = "layoutList";
            this.layoutList.Size = new System.Drawing.Size(224, 108);
            this.layoutList.TabIndex = 2;
            this.layoutList.SelectedValueChanged += new System.EventHandler(this.layoutList_SelectedValueChanged);
            // 
            // mSavedConfigurationsLabel
            // 
            this.mSavedConfigurationsLabel.AutoSize = true;
            this.mSavedConfigurationsLabel.BackColor = System.Drawing.Color.Transparent;
            this.mSavedConfigurationsLabel.Location = new System.Drawing.Point(12, 64);
            this.mSavedConfigurationsLabel.Name = "mSavedConfigurationsLabel";
            this.mSavedConfigurationsLabel.Size = new System.Drawing.Size(96, 13);
            this.mSavedConfigurationsLabel.TabIndex = 1;
            this.mSavedConfigurationsLabel.Text = "SAVED CONFIGS:";
            // 
            // saveLayoutBtn
            // 
            this.saveLayoutBtn.Location = new System.Drawing.Point(244, 104);
            this.saveLayoutBtn.Name = "saveLayoutBtn";
            this.saveLayoutBtn.Size = new System.Drawing.Size(173, 23);
            this.saveLayoutBtn.TabIndex = 4;
            this.saveLayoutBtn.Text = "SAVE LAYOUT...";
            this.saveLayoutBtn.Click += new System.EventHandler(this.saveLayoutBtn_Click);
            // 
            // loadLayoutBtn
            // 
            this.loadLayoutBtn.Location = new System.Drawing.Point(244, 136);
            this.loadLayoutBtn.Name = "loadLayoutBtn";
            this.loadLayoutBtn.Size = new System.Drawing.Size(173, 23);
            this.loadLayoutBtn.TabIndex = 5;
            this.loadLayoutBtn.Text = "LOAD LAYOUT";
            this.loadLayoutBtn.Click += new System.EventHandler(this.loadLayoutBtn_Click);
            // 
            // loadLayoutAtStartupCheckbox
            // 
            this.loadLayoutAtStartupCheckbox.AutoSize = true;
            this.loadLayoutAtStartupCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.loadLayoutAtStartupCheckbox.Location = new System.Drawing.Point(12, 197);
            this.loadLayoutAtStartupCheckbox.Name = "loadLayoutAtStartupCheckbox";
            this.loadLayoutAtStartupCheckbox.Size = new System.Drawing.Size(181, 17);
            this.loadLayoutAtStartupCheckbox.TabIndex = 7;
            this.loadLayoutAtStartupCheckbox.Text = "LOAD_LAYOUT_AT_STARTUP";
            this.loadLayoutAtStartupCheckbox.UseVisualStyleBackColor = false;
            this.loadLayoutAtStartupCheckbox.CheckedChanged += new System.EventHandler(this.loadLayoutAtStartupCheckbox_CheckedChanged);
            // 
            // deleteLayoutBtn
            // 
            this.deleteLayoutBtn.Location = new System.Drawing.Point(244, 168);
            this.deleteLayoutBtn.Name = "deleteLayoutBtn";
            this.deleteLayoutBtn.Size = new System.Drawing.Size(173, 23);
            this.deleteLayoutBtn.TabIndex = 6;
            this.deleteLayoutBtn.Text = "DELETE SELECTED...";
            this.deleteLayoutBtn.Click += new System.EventHandler(this.deleteLayoutBtn_Click);
            // 
            // UIConfigDescLabel
            // 
            this.UIConfigDescLabel.BackColor = System.Drawing.Color.Transparent;
            this.UIConfigDescLabel.Location = new System.Drawing.Point(12, 26);
            this.UIConfigDescLabel.Name = "UIConfigDescLabel";
            this.UIConfigDescLabel.Size = new System.Drawing.Size(405, 33);
            this.UIConfigDescLabel.TabIndex = 0;
            this.UIConfigDescLabel.Text = "UICONFIG_DESC";
            // 
            // loadLayoutAtStartupCombo
            // 
            this.loadLayoutAtStartupCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.loadLayoutAtStartupCombo.Location = new System.Drawing.Point(36, 220);
            this.loadLayoutAtStartupCombo.Name = "loadLayoutAtStartupCombo";
            this.loadLayoutAtStartupCombo.Size = new System.Drawing.Size(288, 21);
            this.loadLayoutAtStartupCombo.TabIndex = 8;
            // 
            // saveLayoutNameTextBox
            // 
            this.saveLayoutNameTextBox.Location = new System.Drawing.Point(244, 80);
            this.saveLayoutNameTextBox.Name = "saveLayoutNameTextBox";
            this.saveLayoutNameTextBox.Size = new System.Drawing.Size(173, 20);
            this.saveLayoutNameTextBox.TabIndex = 3;
            // 
            // mLockDockablePaneFeaturesGroupbox
            // 
            this.mLockDockablePaneFeaturesGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPanePinningCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPaneResizingCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPaneClosingCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPaneDraggingCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPaneDockingCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Controls.Add(this.mLockPaneFloatingCheckbox);
            this.mLockDockablePaneFeaturesGroupbox.Location = new System.Drawing.Point(40, 107);
            this.mLockDockablePaneFeaturesGroupbox.Name = "mLockDockablePaneFeaturesGroupbox";
            this.mLockDockablePaneFeaturesGroupbox.Size = new System.Drawing.Size(400, 78);
            this.mLockDockablePaneFeaturesGroupbox.TabIndex = 3;
            this.mLockDockablePaneFeaturesGroupbox.TabStop = false;
            this.mLockDockablePaneFeaturesGroupbox.Text = "DOCKABLE PANES:";
            // 
            // mLockPanePinningCheckbox
            // 
            this.mLockPanePinningCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPanePinningCheckbox.Location = new System.Drawing.Point(257, 43);
            this.mLockPanePinningCheckbox.Name = "mLockPanePinningCheckbox";
            this.mLockPanePinningCheckbox.Size = new System.Drawing.Size(136, 20);
            this.mLockPanePinningCheckbox.TabIndex = 5;
            this.mLockPanePinningCheckbox.Text = "PINNING/UNPINNING";
            this.mLockPanePinningCheckbox.CheckedChanged += new System.EventHandler(this.mLockPanePinningCheckbox_CheckedChanged);
            // 
            // mLockPaneResizingCheckbox
            // 
            this.mLockPaneResizingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPaneResizingCheckbox.Location = new System.Drawing.Point(257, 19);
            this.mLockPaneResizingCheckbox.Name = "mLockPaneResizingCheckbox";
            this.mLockPaneResizingCheckbox.Size = new System.Drawing.Size(136, 20);
            this.mLockPaneResizingCheckbox.TabIndex = 2;
            this.mLockPaneResizingCheckbox.Text = "RESIZING";
            this.mLockPaneResizingCheckbox.CheckedChanged += new System.EventHandler(this.mLockPaneResizingCheckbox_CheckedChanged);
            // 
            // mLockPaneClosingCheckbox
            // 
            this.mLockPaneClosingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPaneClosingCheckbox.Location = new System.Drawing.Point(121, 43);
            this.mLockPaneClosingCheckbox.Name = "mLockPaneClosingCheckbox";
            this.mLockPaneClosingCheckbox.Size = new System.Drawing.Size(136, 20);
            this.mLockPaneClosingCheckbox.TabIndex = 4;
            this.mLockPaneClosingCheckbox.Text = "CLOSING/OPENING";
            this.mLockPaneClosingCheckbox.CheckedChanged += new System.EventHandler(this.mLockPaneClosingCheckbox_CheckedChanged);
            // 
            // mLockPaneDraggingCheckbox
            // 
            this.mLockPaneDraggingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPaneDraggingCheckbox.Location = new System.Drawing.Point(9, 19);
            this.mLockPaneDraggingCheckbox.Name = "mLockPaneDraggingCheckbox";
            this.mLockPaneDraggingCheckbox.Size = new System.Drawing.Size(112, 20);
            this.mLockPaneDraggingCheckbox.TabIndex = 0;
            this.mLockPaneDraggingCheckbox.Text = "DRAGGING";
            this.mLockPaneDraggingCheckbox.CheckedChanged += new System.EventHandler(this.mLockPaneDraggingCheckbox_CheckedChanged);
            // 
            // mLockPaneDockingCheckbox
            // 
            this.mLockPaneDockingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPaneDockingCheckbox.Location = new System.Drawing.Point(9, 43);
            this.mLockPaneDockingCheckbox.Name = "mLockPaneDockingCheckbox";
            this.mLockPaneDockingCheckbox.Size = new System.Drawing.Size(112, 20);
            this.mLockPaneDockingCheckbox.TabIndex = 3;
            this.mLockPaneDockingCheckbox.Text = "DOCKING";
            this.mLockPaneDockingCheckbox.CheckedChanged += new System.EventHandler(this.mLockPaneDockingCheckbox_CheckedChanged);
            // 
            // mLockPaneFloatingCheckbox
            // 
            this.mLockPaneFloatingCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockPaneFloatingCheckbox.Location = new System.Drawing.Point(121, 19);
            this.mLockPaneFloatingCheckbox.Name = "mLockPaneFloatingCheckbox";
            this.mLockPaneFloatingCheckbox.Size = new System.Drawing.Size(136, 20);
            this.mLockPaneFloatingCheckbox.TabIndex = 1;
            this.mLockPaneFloatingCheckbox.Text = "FLOATING";
            this.mLockPaneFloatingCheckbox.CheckedChanged += new System.EventHandler(this.mLockPaneFloatingCheckbox_CheckedChanged);
            // 
            // tabbedMDICheckbox
            // 
            this.tabbedMDICheckbox.BackColor = System.Drawing.Color.Transparent;
            this.tabbedMDICheckbox.Location = new System.Drawing.Point(8, 8);
            this.tabbedMDICheckbox.Name = "tabbedMDICheckbox";
            this.tabbedMDICheckbox.Size = new System.Drawing.Size(288, 20);
            this.tabbedMDICheckbox.TabIndex = 0;
            this.tabbedMDICheckbox.Text = "TABBED MDI MODE";
            this.tabbedMDICheckbox.UseMnemonics = true;
            this.tabbedMDICheckbox.CheckedChanged += new System.EventHandler(this.tabbedMDICheckbox_CheckedChanged);
            // 
            // mLockUIConfigCheckbox
            // 
            this.mLockUIConfigCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.mLockUIConfigCheckbox.Location = new System.Drawing.Point(8, 32);
            this.mLockUIConfigCheckbox.Name = "mLockUIConfigCheckbox";
            this.mLockUIConfigCheckbox.Size = new System.Drawing.Size(368, 20);
            this.mLockUIConfigCheckbox.TabIndex = 1;
            this.mLockUIConfigCheckbox.Text = "LOCK UI CONFIG BY DISABLING THE FOLLOWING:";
            this.mLockUIConfigCheckbox.UseMnemonics = true;
            this.mLockUIConfigCheckbox.CheckedChanged += new System.EventHandler(this.mLockUIConfigCheckbox_CheckedChanged);
            // 
            // mainTabCtrl
            // 
            this.mainTabCtrl.Controls.Add(this.ultraTabSharedControlsPage1);
            this.mainTabCtrl.Controls.Add(this.ultraTabPageControl1);
            this.mainTabCtrl.Controls.Add(this.ultraTabPageControl2);
            this.mainTabCtrl.Location = new System.Drawing.Point(8, 8);
            this.mainTabCtrl.Name = "mainTabCtrl";
            this.mainTabCtrl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.mainTabCtrl.Size = new System.Drawing.Size(456, 476);
            this.mainTabCtrl.TabIndex = 0;
            generalTab.TabPage = this.ultraTabPageControl1;
            generalTab.Text = "GENERAL";
            uiConfigTab.TabPage = this.ultraTabPageControl2;
            uiConfigTab.Text = "UI CONFIG";
            this.mainTabCtrl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            generalTab,
            uiConfigTab});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(452, 450);
            // 
            // helpBtn
            // 
            this.helpBtn.Location = new System.Drawing.Point(8, 499);
            this.helpBtn.Name = "helpBtn";
            this.helpBtn.Size = new System.Drawing.Size(75, 23);
            this.helpBtn.TabIndex = 3;
            this.helpBtn.Text = "HELP";
            this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(312, 499);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = "OK_BTN";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(392, 499);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = "CANCEL";
            // 
            // SeqEditOptionsDlg
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(474, 531);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.helpBtn);
            this.Controls.Add(this.mainTabCtrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SeqEditOptionsDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SEQUENCE EDITOR OPTIONS";
            this.Closed += new System.EventHandler(this.SeqEditOptionsDlg_Closed);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SeqEditOptionsDlg_HelpRequested);
            this.ultraTabPageControl1.ResumeLayout(false);
            this.ultraTabPageControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mWorkspaceFileMRUMaxSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSequenceFileMRUMaxSize)).EndInit();
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.ResumeLayout(false);
            this.mBackupSeqFilesWhenResavingOlderNewerGroupbox.PerformLayout();
            this.mSaveBeforeRunningGroupbox.ResumeLayout(false);
            this.mSaveBeforeRunningGroupbox.PerformLayout();
            this.ultraTabPageControl2.ResumeLayout(false);
            this.mLockToolbarFeaturesGroupbox.ResumeLayout(false);
            this.mConfigurationsGroupbox.ResumeLayout(false);
            this.mConfigurationsGroupbox.PerformLayout();
            this.mLockDockablePaneFeaturesGroupbox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTabCtrl)).EndInit();
            this.mainTabCtrl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Rebuilds both the saved-layout list and the startup combo from LayoutManager, using the
        /// display name of each LayoutInfo. The first entry is selected in both when any layouts
        /// exist; with none, both are left with no selection.
        /// </summary>
        private void UpdateLayoutNames()
        {
            // Fill in the list of layouts in the first tab of the config dialog.
            layoutList.Items.Clear();
            // Clearing the combo discards the current startup choice, so callers that need to keep
            // it (the save and delete handlers) read SelectedItem before calling this method and
            // restore it afterwards.
            loadLayoutAtStartupCombo.Items.Clear();
            // Replaces layoutInfoArray entirely, keeping it in step with the list entries added
            // below.
            layoutManager.GetLayoutNames(out layoutInfoArray);
            foreach (LayoutManager.LayoutInfo info in layoutInfoArray)
            {
                // NOTE:  Currently the compatibility of the persisted settings stored with the layout
                // is not checked when loading a UI config as the configuration to load on startup.
                // It is checked when actually loading the UI configuration on startup, and a warning
                // is displayed if loading the persisted settings is disabled due to incompatibility.
                layoutList.Items.Add(info.displayName);
                loadLayoutAtStartupCombo.Items.Add(info.displayName);
            }
            // Selecting index 0 in layoutList raises SelectedValueChanged, which copies the name
            // into the save text box and refreshes dimming.
            if (layoutInfoArray.Count > 0)
            {
                layoutList.SelectedIndex = 0;
                loadLayoutAtStartupCombo.SelectedIndex = 0;
            }
        }

        // This function saves settings that weren't loaded from the config file, but which can be changed
        // by this dialog in a way that must be undone if the dialog is cancelled.
        // In addition, the function also updates some options in this dialog that depend on those settings.
        private void SaveOriginalSettingsAndUpdateDependentOptions()
        {
            // Reads the live values at the time of the call; this method runs both from the
            // constructor and after a layout is loaded.
            mOriginalTabbedMDISetting = MainForm.GetMainForm().UseTabbedMDIMode;
            mOriginalUIConfigLockedSetting = MainForm.GetMainForm().UIConfigLocked;
            // Because loadLayoutBtn_Click calls this again after a successful load, a later Cancel
            // restores the loaded layout's lock settings, not the ones in effect when the dialog
            // opened.
            mOriginalPersistedSettings = (LayoutManager.AdditionalPersistedSettings)layoutManager.mPersistedSettings.Clone();

            // Assigning Checked raises CheckedChanged only when the value actually changes; when
            // it does, the handler writes the same value back to MainForm or layoutManager.
            tabbedMDICheckbox.Checked = mOriginalTabbedMDISetting;
            mLockUIConfigCheckbox.Checked = mOriginalUIConfigLockedSetting;
            mLockCustomizeToolbarsCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Toolbar_Customization;
            mLockPaneDraggingCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Dragging;
            mLockPaneFloatingCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Floating;
            mLockPaneResizingCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Resizing;
            mLockPaneDockingCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Docking;
            mLockPaneClosingCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Closing;
            mLockPanePinningCheckbox.Checked = mOriginalPersistedSettings.mLockUIConfig_Pane_Pinning;
        }

        /// <summary>
        /// Loads the layout selected in the list through LayoutManager, then re-reads the UI
        /// settings that came with it so that the checkboxes and the rollback snapshot match the
        /// new layout.
        /// </summary>
        private void loadLayoutBtn_Click(object sender, System.EventArgs e)
        {
            // The mLayoutLoadingInProgress member is used to guard against reentering the layout loading code
            // while loading is already in progress. This can happen when a UI configuration is being loaded that
            // uses panes as method and step settings. If the user clicks any pane of the method or step settings
            // tool window while the settings are still being loaded, the UIConfigChanged event of MainForm will
            // try to reload the layout again.
            if (!mLayoutLoadingInProgress)
            {
                // Set before the load begins so that a UIConfigChanged re-entry during loading
                // finds the guard already raised.
                mLayoutLoadingInProgress = true;

                int selection = layoutList.SelectedIndex;
                // SelectedIndex is -1 with nothing selected; UpdateDimming normally disables the
                // button in that case, and this check covers the remaining paths.
                if (selection >= 0)
                {
                    using (new AutoWaitCursor())
                    {
                        // The list index selects the matching LayoutInfo, and its file's full path
                        // is passed to the loader; the settings refresh happens only when the load
                        // reports success.
                        if (layoutManager.LoadLayoutFromFile(((LayoutManager.LayoutInfo)layoutInfoArray[selection]).fileInfo.FullName))
                        {
                            // Update the settings associated with the layout now loaded.
                            SaveOriginalSettingsAndUpdateDependentOptions();
                        }
                    }
                }
                // Cleared once the wait cursor's using block has ended, so that load, save and
                // delete respond again.
                mLayoutLoadingInProgress = false;
            }
        }

        /// <summary>
        /// Saves the current UI layout under the name in the text box, then rebuilds the lists
        /// while keeping the startup choice the user had already made.
        /// </summary>
        private void saveLayoutBtn_Click(object sender, System.EventArgs e)
        {
            if (!mLayoutLoadingInProgress)
            {
                string saveName = saveLayoutNameTextBox.Text;
                // Only the emptiness test uses the trimmed text; the untrimmed name is what is
                // passed on, so "  Mine " is saved with its spaces.
                if (saveName.Trim().Length == 0)
                {
                    MainForm.MsgBox(MainForm.RString("SEQEDIT_DIALOGS", "UI_CONFIG_NAME_CANT_BE_EMPTY"));
                    // Puts focus back in the name box so the user can type a name straight after
                    // the message.
                    saveLayoutNameTextBox.Select();
                    return;
                }

                if (layoutManager.SaveNamedLayout(saveName, LayoutManager.LayoutTypes.UserCreated, false, false))
                {
                    // Captured because UpdateLayoutNames clears the combo and resets its selection
                    // to the first entry.
                    string oldLoadAtStartupSelectedItem = null;
                    if (loadLayoutAtStartupCombo.SelectedItem != null)
                    {
                        oldLoadAtStartupSelectedItem = loadLayoutAtStartupCombo.SelectedItem.ToString();
                    }

                    UpdateLayoutNames();
                    // Selects the new entry by its name, which through SelectedValueChanged also
                    // refreshes the text box and the button dimming.
                    layoutList.SelectedItem = saveName;

                    // Make sure that the selection in the choice to load this layout on
                    // startup remains the same as before the (possible) name change.
                    if (oldLoadAtStartupSelectedItem != null)
                        loadLayoutAtStartupCombo.SelectedItem = oldLoadAtStartupSelectedItem;
                }
            }
        }

        /// <summary>
        /// Keeps the save name box equal to the selected list entry, so clicking Save after picking
        /// an entry passes that entry's name to SaveNamedLayout.
        /// </summary>
        private void layoutList_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // An empty string is used when nothing is selected, for example after the last layout
            // has been deleted.
            saveLayoutNameTextBox.Text = (layoutList.SelectedItem != null ? layoutList.SelectedItem.ToString() : string.Empty);

            UpdateDimming();
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected layout, then picks a neighbouring entry and
        /// restores the startup choice where that layout still exists.
        /// </summary>
        private void deleteLayoutBtn_Click(object sender, System.EventArgs e)
        {
            if (!mLayoutLoadingInProgress)
            {
                int selection = layoutList.SelectedIndex;
                if (selection < 0)
                    return;

                LayoutManager.LayoutInfo infoToDelete = (LayoutManager.LayoutInfo)layoutInfoArray[selection];
                // %1 in the localized message is replaced by the display name of the layout being
                // deleted.
                string msg = MainForm.RString("SEQEDIT_DIALOGS", "DELETE_EXISTING_LAYOUT_MSG").Replace("%1", infoToDelete.displayName);
                if (DialogResult.OK == MessageBox.Show(msg, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.OKCancel))
                {
                    if (layoutManager.DeleteLayout(infoToDelete))
                    {
                        // Read before the rebuild, for the same reason as in saveLayoutBtn_Click.
                        string oldLoadAtStartupSelectedItem = loadLayoutAtStartupCombo.SelectedItem != null ? loadLayoutAtStartupCombo.SelectedItem.ToString() : null;

                        UpdateLayoutNames();
                        // Keeps the same position where possible. Example: deleting index 2 from
                        // three entries leaves two, 2 is not less than 2, so index 1 (the new last
                        // entry) is selected instead.
                        if (selection < layoutList.Items.Count)
                        {
                            layoutList.SelectedIndex = selection;
                        }
                        else
                        {
                            if (layoutList.Items.Count > 0)
                            {
                                layoutList.SelectedIndex = layoutList.Items.Count - 1;
                            }
                            else
                            {
                                // After deleting the only layout the list is already at -1, so
                                // assigning -1 raises no change event; the handler is called
                                // directly so the name box is cleared and Load and Delete are
                                // dimmed.
                                layoutList.SelectedIndex = -1;
                                layoutList_SelectedValueChanged(this, new EventArgs());
                            }
                        }

                        // Restore the selection in the choice to load this configuration on startup
                        // that was present before deletion of a configuration. If the configuration
                        // currently configured to load was the one deleted, disable the option to
                        // load a configuration on startup.
                        loadLayoutAtStartupCombo.SelectedItem = oldLoadAtStartupSelectedItem;
                        // The second test covers the case where the assignment above did not take
                        // effect and the combo still shows an entry picked by UpdateLayoutNames.
                        // Example: the startup layout "B" was deleted, so the names differ and the
                        // startup option is switched off.
                        if (loadLayoutAtStartupCombo.SelectedItem == null
                            || loadLayoutAtStartupCombo.SelectedItem.ToString() != oldLoadAtStartupSelectedItem)
                        {
                            // Unchecking raises loadLayoutAtStartupCheckbox_CheckedChanged, which
                            // dims the combo.
                            loadLayoutAtStartupCheckbox.Checked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the persisted general options into the controls; runs once from the constructor,
        /// after UpdateLayoutNames.
        /// </summary>
        private void ReadSettingsFromConfigFile()
        {
            mCloseCompletedExesOnExeStartCheckbox.Checked = mConfigFile.CloseCompletedExecutionsOnExecutionStart;
            mDisableUserManagerCheckbox.Checked = mConfigFile.HideUserManager;
            mAllowReadOnlyEditingCheckbox.Checked = mConfigFile.AllowEditingReadOnlyFiles;
            mMakeStepNamesUniqueCheckbox.Checked = mConfigFile.MakeStepNamesUnique;
            mSequenceFileMRUMaxSize.Value = mConfigFile.SequenceFileMaxMRUListSize;
            mWorkspaceFileMRUMaxSize.Value = mConfigFile.WorkspaceFileMRUListMaxSize;
            // A value that matches none of the three cases leaves every radio button in the group
            // unchecked; SaveSettingsToConfigFile then falls through to OPTION_NEVER.
            switch (mConfigFile.SaveBeforeRunning)
            {
                case ConfigFile.SaveBeforeRunningOptions.OPTION_ALWAYS:
                    mSaveBeforeRunning_AlwaysRadioBtn.Checked = true;
                    break;
                case ConfigFile.SaveBeforeRunningOptions.OPTION_ASK:
                    mSaveBeforeRunning_PromptRadioBtn.Checked = true;
                    break;
                case ConfigFile.SaveBeforeRunningOptions.OPTION_NEVER:
                    mSaveBeforeRunning_NeverRadioBtn.Checked = true;
                    break;
            }
            // As above, a value not listed here leaves the group empty, and saving then writes
            // BACKUP_NO.
            switch (mConfigFile.BackupWhenSavingInNewerVersion)
            {
                case ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_YES:
                    mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Checked = true;
                    break;
                case ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_PROMPT:
                    mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Checked = true;
                    break;
                case ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_NO:
                    mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Checked = true;
                    break;
            }

            // When no compatible user-created layout of that name exists, the startup checkbox
            // stays unchecked and the combo keeps the first entry selected by UpdateLayoutNames.
            if (layoutManager.CompatibleLayoutExists(mConfigFile.LayoutToLoadAtStartup, LayoutManager.LayoutTypes.UserCreated))
            {
                // Checking the box raises its CheckedChanged handler, which enables the combo
                // through UpdateDimming.
                loadLayoutAtStartupCheckbox.Checked = true;

                // The configuration to load at startup is shown in the combo box of configurations to
                // load on startup, but the combo box is enabled only if loading a configuration at
                // startup is enabled on the second page of the options dialog (this is handled by
                // dimming the combo box in UpdateDimming() if the "load at startup" option is disabled).
                loadLayoutAtStartupCombo.SelectedItem = mConfigFile.LayoutToLoadAtStartup;
            }
        }

        /// <summary>
        /// Writes every general option from the controls back into ConfigFile; called only from
        /// okBtn_Click.
        /// </summary>
        private void SaveSettingsToConfigFile()
        {
            mConfigFile.CloseCompletedExecutionsOnExecutionStart = mCloseCompletedExesOnExeStartCheckbox.Checked;
            mConfigFile.HideUserManager = mDisableUserManagerCheckbox.Checked;
            mConfigFile.AllowEditingReadOnlyFiles = mAllowReadOnlyEditingCheckbox.Checked;
            mConfigFile.MakeStepNamesUnique = mMakeStepNamesUniqueCheckbox.Checked;
            // The cast is exact because the NumericUpDown controls keep the default of zero
            // decimal places.
            mConfigFile.SequenceFileMaxMRUListSize = (int)mSequenceFileMRUMaxSize.Value;
            mConfigFile.WorkspaceFileMRUListMaxSize = (int)mWorkspaceFileMRUMaxSize.Value;

            // Exactly one radio button in each group is expected to be checked; if none is, the
            // final else chooses the last option.
            if (mSaveBeforeRunning_AlwaysRadioBtn.Checked)
                mConfigFile.SaveBeforeRunning = ConfigFile.SaveBeforeRunningOptions.OPTION_ALWAYS;
            else if (mSaveBeforeRunning_PromptRadioBtn.Checked)
                mConfigFile.SaveBeforeRunning = ConfigFile.SaveBeforeRunningOptions.OPTION_ASK;
            else
                mConfigFile.SaveBeforeRunning = ConfigFile.SaveBeforeRunningOptions.OPTION_NEVER;

            if (mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Checked)
                mConfigFile.BackupWhenSavingInNewerVersion = ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_YES;
            else if (mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Checked)
                mConfigFile.BackupWhenSavingInNewerVersion = ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_PROMPT;
            else
                mConfigFile.BackupWhenSavingInNewerVersion = ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_NO;

            // An empty string is stored whenever the option is off or the combo has no selection,
            // such as when no layouts exist.
            if (loadLayoutAtStartupCheckbox.Checked && loadLayoutAtStartupCombo.SelectedItem != null)
                mConfigFile.LayoutToLoadAtStartup = loadLayoutAtStartupCombo.SelectedItem.ToString();
            else
                mConfigFile.LayoutToLoadAtStartup = "";

            // The method name indicates a write that depends on whether values changed; this is
            // the only point where the dialog asks ConfigFile to persist.
            mConfigFile.WriteIfModified();
        }

        // Called when the OK button is pressed
        private void okBtn_Click(object sender, System.EventArgs e)
        {
            SaveSettingsToConfigFile();

            // Set before DialogResult so that the FormClosing lambda lets this close go through
            // and the Closed handler keeps the live UI changes instead of restoring the snapshot.
            mOkDone = true;
            DialogResult = DialogResult.OK;
        }

        // Called when the "Tabbed MDI Mode" checkbox is toggled.
        private void tabbedMDICheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Applied at once so the user sees the effect; the Closed handler restores
            // mOriginalTabbedMDISetting if the dialog is not confirmed with OK.
            MainForm.GetMainForm().UseTabbedMDIMode = tabbedMDICheckbox.Checked;
        }

        /// <summary>
        /// Called from the constructor when the user lacks the ConfigApp privilege. The tab control
        /// and the OK, Cancel and Help buttons stay enabled, so pressing OK writes back the
        /// unchanged values that were loaded.
        /// </summary>
        private void MakeReadOnly()
        {
            // Disable controls
            mCloseCompletedExesOnExeStartCheckbox.Enabled = false;
            mDisableUserManagerCheckbox.Enabled = false;
            mAllowReadOnlyEditingCheckbox.Enabled = false;
            mMakeStepNamesUniqueCheckbox.Enabled = false;
            mSequenceFileMRUMaxSize.Enabled = false;
            mWorkspaceFileMRUMaxSize.Enabled = false;
            mSequenceFileMRUMaxSizeLabel.Enabled = false;
            mWorkspaceFileMRUMaxSizeLabel.Enabled = false;
            mSaveBeforeRunning_AlwaysRadioBtn.Enabled = false;
            mSaveBeforeRunning_PromptRadioBtn.Enabled = false;
            mSaveBeforeRunning_NeverRadioBtn.Enabled = false;
            mBackupSeqFilesWhenResavingOlderNewer_AlwaysRadioBtn.Enabled = false;
            mBackupSeqFilesWhenResavingOlderNewer_PromptRadioBtn.Enabled = false;
            mBackupSeqFilesWhenResavingOlderNewer_NeverRadioBtn.Enabled = false;
            mLockUIConfigCheckbox.Enabled = false;
            mLockCustomizeToolbarsCheckbox.Enabled = false;
            mLockPaneDraggingCheckbox.Enabled = false;
            mLockPaneFloatingCheckbox.Enabled = false;
            mLockPaneResizingCheckbox.Enabled = false;
            mLockPaneDockingCheckbox.Enabled = false;
            mLockPaneClosingCheckbox.Enabled = false;
            mLockPanePinningCheckbox.Enabled = false;
            deleteLayoutBtn.Enabled = false;
            loadLayoutBtn.Enabled = false;
            saveLayoutBtn.Enabled = false;
            loadLayoutAtStartupCheckbox.Enabled = false;
            loadLayoutAtStartupCombo.Enabled = false;
            layoutList.Enabled = false;
            saveLayoutNameTextBox.Enabled = false;
            tabbedMDICheckbox.Enabled = false;

            // Gray out labels
            UIConfigDescLabel.Enabled = false;
            // Labels are disabled only so they look greyed out; they take no input.
            mSavedConfigurationsLabel.Enabled = false;
        }

        /// <summary>
        /// Shows the help topic that belongs to the tab currently shown; an active tab index other
        /// than 0 or 1 shows nothing.
        /// </summary>
        private void helpBtn_Click(object sender, System.EventArgs e)
        {
            if (mainTabCtrl.ActiveTab.Index == 0)
            {
                // Try to show Help that topically applies to the currently-displayed tab
                TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2450);
            }
            else if (mainTabCtrl.ActiveTab.Index == 1)
            {
                // Try to show Help that topically applies to the currently-displayed tab
                TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2451);
            }
        }

        /// <summary>
        /// Called at startup and whenever the lock option, the startup option or the list selection
        /// changes. Disabling a group box greys out its checkboxes but keeps their Checked values,
        /// so locks chosen earlier still apply.
        /// </summary>
        private void UpdateDimming()
        {
            // Gray out apropriate controls depending on UI Lock state
            mLockToolbarFeaturesGroupbox.Enabled = mLockUIConfigCheckbox.Checked;
            mLockDockablePaneFeaturesGroupbox.Enabled = mLockUIConfigCheckbox.Checked;
            loadLayoutAtStartupCombo.Enabled = loadLayoutAtStartupCheckbox.Checked;
            // Load and Delete need a list entry to act on; with an empty list both stay disabled.
            loadLayoutBtn.Enabled = (layoutList.SelectedItem != null);
            deleteLayoutBtn.Enabled = (layoutList.SelectedItem != null);
        }

        /// <summary>
        /// Refreshes the enabled state of the two sub-option groups first, then applies the lock at
        /// once through MainForm; Cancel undoes it in the Closed handler.
        /// </summary>
        private void mLockUIConfigCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateDimming();

            // Call the lock UI config function
            MainForm.GetMainForm().UIConfigLocked = mLockUIConfigCheckbox.Checked;
        }

        #region handle lock UI config sub options toggle

        /// <summary>
        /// Each handler in this region writes one lock flag into layoutManager.mPersistedSettings
        /// and then asks LayoutManager to re-apply the lock state, so the change takes effect
        /// before OK is pressed.
        /// </summary>
        private void mLockCustomizeToolbarsCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Writes to whichever settings object layoutManager currently holds, so after a cancel
            // these edits disappear along with the object the Closed handler replaces.
            layoutManager.mPersistedSettings.mLockUIConfig_Toolbar_Customization = mLockCustomizeToolbarsCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPaneDraggingCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Dragging = mLockPaneDraggingCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPaneFloatingCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Floating = mLockPaneFloatingCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPaneResizingCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Resizing = mLockPaneResizingCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPaneDockingCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Docking = mLockPaneDockingCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPaneClosingCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Closing = mLockPaneClosingCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }

        private void mLockPanePinningCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            layoutManager.mPersistedSettings.mLockUIConfig_Pane_Pinning = mLockPanePinningCheckbox.Checked;
            layoutManager.UpdateForLockUIConfigChange();
        }
        #endregion

        /// <summary>
        /// Runs however the dialog closes: Cancel, Escape (through CancelButton) or the title bar
        /// all leave mOkDone false and trigger the rollback.
        /// </summary>
        private void SeqEditOptionsDlg_Closed(object sender, System.EventArgs e)
        {
            // Restore the original settings in case the dialog is cancelled.
            if (!mOkDone)
            {
                MainForm.GetMainForm().UseTabbedMDIMode = mOriginalTabbedMDISetting;
                MainForm.GetMainForm().UIConfigLocked = mOriginalUIConfigLockedSetting;
                // The snapshot object itself becomes the manager's settings, and the call after it
                // re-applies the restored lock flags.
                layoutManager.mPersistedSettings = mOriginalPersistedSettings;
                layoutManager.UpdateForLockUIConfigChange();
            }
        }

        /// <summary>
        /// Handling F1 here stops the help request from being passed on to parent controls and
        /// sends it to the same tab-based topic choice as the Help button.
        /// </summary>
        private void SeqEditOptionsDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            helpBtn_Click(sender, new System.EventArgs());
        }

        /// <summary>
        /// Only the enabled state of the combo changes here; the chosen startup layout is written
        /// to ConfigFile only when OK is pressed.
        /// </summary>
        private void loadLayoutAtStartupCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDimming();
        }
    }
}
