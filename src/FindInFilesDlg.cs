/*
 * Runs a modal dialog that collects find-in-files settings: the search text, which sequence files
 * to search, and which kinds of elements and objects to match. Two lists of CheckBoxOptionMapEntry
 * pairs tie each check box or radio button to one bit in the config file's search-for and filter
 * option words, so loading and saving walk those lists instead of naming each control. The
 * constructor builds the maps, fills the open-files and adapter combos, loads settings from the
 * ConfigFile, and then sets enabled states through UpdateDimming, which every parent check box and
 * scope radio handler calls again. On OK, the dialog checks any requested regular expression,
 * writes the option bits and text fields back to the ConfigFile, and leaves the chosen open
 * document in the public mSelectedDocToSearch field.
 */
namespace SeqEdit {
	using System;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using NationalInstruments.TestStand.Interop.API;
	using NationalInstruments.TestStand.Interop.Controls.Ax;
	using NationalInstruments.TestStand.Interop.UI;
	using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

	using NationalInstruments.TestStand.TSUtils;
	using NationalInstruments.TestStand.SeqEdit.Support;

	/// <summary>
	/// Dialog state lives in the controls themselves; beyond the designer controls, the only fields
	/// are the ConfigFile it reads and writes, the two option maps, and the document picked on OK.
	/// </summary>
	public class FindInFilesDlg : System.Windows.Forms.Form {
		#region class CheckBoxOptionMapEntry

		/// <summary>
		/// Pairs one control with the option bit it stands for, so one loop can read or set a plain
		/// check box, a radio button or an editor-style check box without knowing which it is.
		/// </summary>
		private class CheckBoxOptionMapEntry {
			/// <summary>
			/// Held as the base Control type; Checked tests the runtime type on every access.
			/// </summary>
			private Control mCtrl;
			/// <summary>
			/// A single-bit mask that is ORed into or cleared from an option word; it is public so
			/// the dialog's loops can test and combine it directly.
			/// </summary>
			public uint mOption;

			public CheckBoxOptionMapEntry(Control ctrl, uint option) {
				mCtrl = ctrl;
				mOption = option;
			}

			/// <summary>
			/// Reads or writes the checked state of whichever of the three supported control kinds
			/// is wrapped.
			/// </summary>
			public bool Checked {
				get {
					if (mCtrl is CheckBox) return ((CheckBox) mCtrl).Checked;
					if (mCtrl is RadioButton) return ((RadioButton) mCtrl).Checked;
					if (mCtrl is Infragistics.Win.UltraWinEditors.UltraCheckEditor)	return ((Infragistics.Win.UltraWinEditors.UltraCheckEditor) mCtrl).Checked;
					// Any other control kind reads as unchecked, so its bit would be cleared on
					// save; every control the constructor puts into the maps is one of the three
					// handled kinds.
					return false;
				}
				// Writes to an unsupported control kind do nothing. Setting a radio button to true
				// lets WinForms uncheck the other radio buttons in the same container.
				set {
					if (mCtrl is CheckBox) ((CheckBox) mCtrl).Checked = value;
					else if (mCtrl is RadioButton) ((RadioButton) mCtrl).Checked =  value;
					else if (mCtrl is Infragistics.Win.UltraWinEditors.UltraCheckEditor) ((Infragistics.Win.UltraWinEditors.UltraCheckEditor) mCtrl).Checked = value;
				}
			}
		}

		#endregion

		#region class OpenedFilesComboItem

		/// <summary>
		/// Entry for the opened-files combo: the combo shows the ToString text, and the OK handler
		/// reads Doc back from the selected item.
		/// </summary>
		private class OpenedFilesComboItem {
			private String mName;
			private DocumentBase mDoc;

			public OpenedFilesComboItem(String name, DocumentBase doc) {
				mName=name;
				mDoc=doc;
			}

			/// <summary>
			/// ComboBox shows items through ToString, so this name is what the user sees in the
			/// list.
			/// </summary>
			public override String ToString() {
				return mName;
			}

			public DocumentBase Doc {
				get {return mDoc;}
			}
		}

		#endregion

		#region GUI Code

		private System.Windows.Forms.Button						mCancelBtn;
		private System.Windows.Forms.Button						mOkBtn;
		private System.Windows.Forms.Button						mHelpBtn;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl 
																mTabCtrl;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage
																ultraTabSharedControlsPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl mSearchForTab;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl mFilterTab;
		private System.Windows.Forms.Button						mRegExprHelpBtn;
		private System.Windows.Forms.ComboBox					mFindStringCombo;
		private System.Windows.Forms.Label						mFindLbl;
		/// <summary>
		/// Hidden auto-sizing label that SizeCheckBoxToContent uses only to measure text; it must
		/// keep AutoSize on so that its Width follows its Text.
		/// </summary>
		private System.Windows.Forms.Label						mLabelForAutoSize;
		private System.Windows.Forms.RadioButton				mOpenedFileRadioBtn;
		private System.Windows.Forms.RadioButton				mAllSeqFileUnderDirRadioBtn;
		private System.Windows.Forms.RadioButton				mSpecificSeqFilesRadioBtn;
		private System.Windows.Forms.RadioButton				mAllSeqFilesInWorkspaceRadioBtn;
		private System.Windows.Forms.RadioButton				mAllOpenSeqFilesRadioBtn;
		private System.Windows.Forms.ComboBox					mOpenedFilesCombo;
		private System.Windows.Forms.ComboBox					mAllSeqFilesUnderDirCombo;
		private TSButton										mBrowseForDirBtn;
		private System.Windows.Forms.Button						mAddFilesBtn;
		private System.Windows.Forms.Button						mRemoveFilesBtn;
		private System.Windows.Forms.Button						mRemoveAllFilesBtn;
		private System.Windows.Forms.ListView					mSpecificSeqFilesListCtrl;
		private System.Windows.Forms.TextBox					mFilterByNameEdit;
		private System.Windows.Forms.TextBox					mFilterByTypeEdit;
		private System.Windows.Forms.Button						mSelectTypesBtn;
		private System.Windows.Forms.Button						mResetToDefaultsBtn;
		private TSComboBox										mAdapterCombobox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mRecursiveSearchCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mUsePane2Checkbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mMatchCaseCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mMatchWholeWordCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mRegExprCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mStringCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mNumberCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mBooleanCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mValuesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mNamesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mCommentsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mBuiltinSeqAndSeqFilePropertiesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mFilterByNameCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mFilterByTypeCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mVariablesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mLocalsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mParametersCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mFileGlobalsCheckbox;
		private Infragistics.Win.Misc.UltraLabel				mAdapterLabel;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mStepsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mCustomStepPropsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mModuleStepPropsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mBuiltinStepPropsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mTypeDefsCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mStepTypesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mCustomTypesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mStandardTypesCheckbox;
		private System.Windows.Forms.GroupBox					mSearchInGroupbox;
		private System.Windows.Forms.GroupBox					mElemToSearchGroupbox;
		private System.Windows.Forms.GroupBox					mValuesGroupbox;
		private System.Windows.Forms.GroupBox					mObjsToSearchGroupbox;
		private System.Windows.Forms.GroupBox					mVariablesGroupbox;
		private System.Windows.Forms.GroupBox					mStepsGroupbox;
		private System.Windows.Forms.GroupBox					mTypeDefsGroupbox;
		private System.Windows.Forms.CheckBox					mAttributesCheckbox;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor
																mTypeNamesCheckbox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Resizes an editor-style check box to fit its current Text, so it has to run after the
		/// localized caption is assigned.
		/// </summary>
		private void SizeCheckBoxToContent(Infragistics.Win.UltraWinEditors.UltraCheckEditor checkBox) {
			// The BackColor/Text property of a checkbox or groupbox will only be transparent if the control uses
			// the standard font. For some operating systems (Windows 98?), this is not the case, so we need to manually size
			// the control to it's contents. The AutoSize property of checkbox/groupbox cannot actually be set to true because
			// it would prevent BackColor from working for all other cases. Word wrap will also not work
			// for a checkbox because it only supports one-line of text.
			mLabelForAutoSize.Text = checkBox.Text;
			// The label supplies the text width, and a fixed 20 pixels is added on top; a caption
			// that measures 80 pixels gives a check box 100 pixels wide.
			checkBox.Width = mLabelForAutoSize.Width + 20;
		}

		#endregion

		/// <summary>
		/// Set by the OK handler to the document chosen in the opened-files combo; it stays null
		/// unless bit 8 of the saved search-for word is set and an item is selected.
		/// </summary>
		public DocumentBase mSelectedDocToSearch;
		/// <summary>
		/// Settings store for the dialog: read once while loading and written in this dialog only
		/// by the OK handler, so Cancel leaves it untouched.
		/// </summary>
		private ConfigFile mConfigFile;

		/// <summary>
		/// Takes the config store that supplies the starting settings and receives the chosen ones
		/// on OK.
		/// </summary>
		public FindInFilesDlg(ConfigFile configFile) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must be stored before UpdateSettingsFromCfgFile runs at the end of the constructor,
			// because every load reads through it.
			mConfigFile = configFile;

			// Search For Options Map
			//    To make it easier to save/recall config file settings, this table maps avaliable search+filter options 
			//    to config file settings and appropreate controls.
			//
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mMatchCaseCheckbox,						ConfigFile.Find_SearchFor_MatchCase));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mMatchWholeWordCheckbox,				ConfigFile.Find_SearchFor_WholeWordOnly));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mRegExprCheckbox,						ConfigFile.Find_SearchFor_RegExpression));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mOpenedFileRadioBtn,					ConfigFile.Find_SearchFor_SelectedFile));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mAllSeqFileUnderDirRadioBtn,			ConfigFile.Find_SearchFor_AllFilesUnderDirectory));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mSpecificSeqFilesRadioBtn,				ConfigFile.Find_SearchFor_FilesOnDisk));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mAllOpenSeqFilesRadioBtn,				ConfigFile.Find_SearchFor_AllOpenFiles));
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mAllSeqFilesInWorkspaceRadioBtn,		ConfigFile.Find_SearchFor_AllFilesInWorkspace));
			// The recursive check box shares the search-for word with the scope radios, so it is
			// loaded and saved in the same pass.
			mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(mRecursiveSearchCheckbox,				ConfigFile.Find_SearchFor_Subsequences));

			// Filter Options Map
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mValuesCheckbox,							ConfigFile.Find_Filter_Values));
			// The filter map drives loading, saving and Reset to Defaults, so a filter control
			// left out of this list is never persisted or reset.
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mStringCheckbox,							ConfigFile.Find_Filter_StringVals));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mNumberCheckbox,							ConfigFile.Find_Filter_NumberVals));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mBooleanCheckbox,							ConfigFile.Find_Filter_BoolVals));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mNamesCheckbox,							ConfigFile.Find_Filter_Names));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mTypeNamesCheckbox,						ConfigFile.Find_Filter_TypeNames));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mCommentsCheckbox,							ConfigFile.Find_Filter_Comments));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mAttributesCheckbox,						ConfigFile.Find_Filter_Attributes));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mVariablesCheckbox,						ConfigFile.Find_Filter_Variables));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mLocalsCheckbox,							ConfigFile.Find_Filter_Locals));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mParametersCheckbox,						ConfigFile.Find_Filter_Parameters));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mFileGlobalsCheckbox,						ConfigFile.Find_Filter_SFGlobals));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mStepsCheckbox,							ConfigFile.Find_Filter_StepsAndStepProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mCustomStepPropsCheckbox,					ConfigFile.Find_Filter_StepCustomProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mModuleStepPropsCheckbox,					ConfigFile.Find_Filter_StepModuleProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mBuiltinStepPropsCheckbox,					ConfigFile.Find_Filter_StepBuiltinProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mTypeDefsCheckbox,							ConfigFile.Find_Filter_TypeDefs));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mStepTypesCheckbox,						ConfigFile.Find_Filter_StepTypes));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mCustomTypesCheckbox,						ConfigFile.Find_Filter_CustomDataTypes));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mStandardTypesCheckbox,					ConfigFile.Find_Filter_StandardDataTypes));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mBuiltinSeqAndSeqFilePropertiesCheckbox,	ConfigFile.Find_Filter_BuiltinSeqAndSeqFileProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mFilterByNameCheckbox,						ConfigFile.Find_Filter_LimitSearchToProps));
			mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(mFilterByTypeCheckbox,						ConfigFile.Find_Filter_LimitSearchToTypes));

			// Replaces the designer's placeholder captions with localized strings; this has to
			// happen before the check boxes are resized below, because sizing measures the current
			// Text.
			this.Text								= MainForm.RString("FIND_DIALOG", "FIND_IN_FILES_TITLE");
			mSearchForTab.Tab.Text					= MainForm.RString("FIND_DIALOG", "SEARCH_FOR_TAB");
			mFilterTab.Tab.Text						= MainForm.RString("FIND_DIALOG", "FILTER_TAB");
			mFindLbl.Text							= MainForm.RString("FIND_DIALOG", "FIND_LABEL");
			mMatchCaseCheckbox.Text					= MainForm.RString("FIND_DIALOG", "MATCH_CASE_LABEL");
			mMatchWholeWordCheckbox.Text			= MainForm.RString("FIND_DIALOG", "WHOLE_WORD_LABEL");
			mRegExprCheckbox.Text					= MainForm.RString("FIND_DIALOG", "REGEXPR_LABEL");
			mElemToSearchGroupbox.Text				= MainForm.RString("FIND_DIALOG", "ELEM_TO_SEARCH_LABEL");
			mNamesCheckbox.Text						= MainForm.RString("FIND_DIALOG", "NAMES_LABEL");
			mTypeNamesCheckbox.Text					= MainForm.RString("FIND_DIALOG", "TYPE_NAMES_LABEL");
			mCommentsCheckbox.Text					= MainForm.RString("FIND_DIALOG", "COMMENTS_LABEL");
			mAttributesCheckbox.Text				= MainForm.RString("FIND_DIALOG", "ATTRIBUTES_LABEL");
			mValuesCheckbox.Text					= MainForm.RString("FIND_DIALOG", "VALUES_LABEL");
			mStringCheckbox.Text					= MainForm.RString("FIND_DIALOG", "STRING_LABEL");
			mNumberCheckbox.Text					= MainForm.RString("FIND_DIALOG", "NUMBER_LABEL");
			mBooleanCheckbox.Text					= MainForm.RString("FIND_DIALOG", "BOOLEAN_LABEL");
			mUsePane2Checkbox.Text					= MainForm.RString("FIND_DIALOG", "USE_RESULT_PANE_2");
			mOkBtn.Text								= MainForm.RString("FIND_DIALOG", "FIND_BTN");
			mCancelBtn.Text							= MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
			mHelpBtn.Text							= MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");
			mOpenedFileRadioBtn.Text				= MainForm.RString("FIND_DIALOG", "SELECTED_FILE_LABEL");
			mAllSeqFileUnderDirRadioBtn.Text		= MainForm.RString("FIND_DIALOG", "FILES_UNDER_DIRECTORY_LABEL");
			mSpecificSeqFilesRadioBtn.Text			= MainForm.RString("FIND_DIALOG", "SPECIFIC_FILES_ON_DISK_LABEL");
			mAllSeqFilesInWorkspaceRadioBtn.Text	= MainForm.RString("FIND_DIALOG", "ALL_FILES_IN_WORKSPACE_LABEL");
			mAllOpenSeqFilesRadioBtn.Text			= MainForm.RString("FIND_DIALOG", "ALL_OPEN_FILES_LABEL");
			mRecursiveSearchCheckbox.Text			= MainForm.RString("FIND_DIALOG", "INC_SUBSEQS_LABEL");
			mAddFilesBtn.Text						= MainForm.RString("FIND_DIALOG", "ADD_FILES_BTN_LBL");
			mRemoveFilesBtn.Text					= MainForm.RString("FIND_DIALOG", "REMOVE_FILES_BTN_LBL");
			mRemoveAllFilesBtn.Text					= MainForm.RString("FIND_DIALOG", "REMOVE_ALL_FILES_BTN_LBL");
			mSearchInGroupbox.Text					= MainForm.RString("FIND_DIALOG", "FILES_GROUP_LABEL");
			mObjsToSearchGroupbox.Text				= MainForm.RString("FIND_DIALOG", "OBJS_TO_SEARCH_LABEL");
			mVariablesCheckbox.Text					= MainForm.RString("FIND_DIALOG", "VARIABLES_LABEL");
			mLocalsCheckbox.Text					= MainForm.RString("FIND_DIALOG", "LOCALS_LABEL");
			mParametersCheckbox.Text				= MainForm.RString("FIND_DIALOG", "PARAMS_LABEL");
			mFileGlobalsCheckbox.Text				= MainForm.RString("FIND_DIALOG", "SFGLOBALS_LABEL");
			mStepsCheckbox.Text						= MainForm.RString("FIND_DIALOG", "STEPS_AND_STEP_PROPS_LABEL");
			mCustomStepPropsCheckbox.Text			= MainForm.RString("FIND_DIALOG", "CUSTOM_PROPS_LABEL");
			mModuleStepPropsCheckbox.Text			= MainForm.RString("FIND_DIALOG", "MODULE_PROPS_LABEL");
			mBuiltinStepPropsCheckbox.Text			= MainForm.RString("FIND_DIALOG", "BUILTIN_PROPS_LABEL");
			mAdapterLabel.Text						= MainForm.RString("FIND_DIALOG", "ADAPTER_LABEL");
			mTypeDefsCheckbox.Text					= MainForm.RString("FIND_DIALOG", "TYPE_DEFS_LABEL");
			mStepTypesCheckbox.Text					= MainForm.RString("FIND_DIALOG", "STEP_TYPES_LABEL");
			mCustomTypesCheckbox.Text				= MainForm.RString("FIND_DIALOG", "CUSTOM_DATA_TYPES_LABEL");
			mStandardTypesCheckbox.Text				= MainForm.RString("FIND_DIALOG", "STD_DATA_TYPES_LABEL");
			mBuiltinSeqAndSeqFilePropertiesCheckbox.Text = MainForm.RString("FIND_DIALOG", "BUILTIN_SEQ_SEQFILE_PROPS_LBL");
			mFilterByNameCheckbox.Text				= MainForm.RString("FIND_DIALOG", "LIMIT_SEARCH_TO_VARS_CHECKBOX_LABEL");
			mFilterByTypeCheckbox.Text				= MainForm.RString("FIND_DIALOG", "LIMIT_SEARCH_TO_TYPES_CHECKBOX_LABEL");
			mSelectTypesBtn.Text					= MainForm.RString("FIND_DIALOG", "LIMIT_SEARCH_TO_TYPES_SELECT_BTN");
			mResetToDefaultsBtn.Text				= MainForm.RString("FIND_DIALOG", "RESET_TO_DEFAULTS");

			// Some checkboxs on the non-explorer version are irregularly formatted
			this.SizeCheckBoxToContent(mRegExprCheckbox);
			this.SizeCheckBoxToContent(mValuesCheckbox);
			this.SizeCheckBoxToContent(mVariablesCheckbox);
			this.SizeCheckBoxToContent(mStepsCheckbox);
			this.SizeCheckBoxToContent(mTypeDefsCheckbox);

			// Places the regex help button flush against the right edge of the regex check box
			// that was just resized, so the button follows the width of the localized caption.
			mRegExprHelpBtn.Left					= mRegExprCheckbox.Right;

			// A single column is needed because the list uses Details view with the header hidden;
			// each file path becomes one item in it.
			mSpecificSeqFilesListCtrl.Columns.Add("", 50, HorizontalAlignment.Left);	// Width will be set in OnCreateControl()
			// The order matters: both combos must be filled before settings load, because loading
			// selects the adapter combo's last item and looks adapters up by index. Dimming runs
			// last so that enabled states match the loaded checks.
			FillSelectedFilesList();
			FillAdapterCombo();
			UpdateSettingsFromCfgFile();
			UpdateDimming();
			// Puts keyboard focus in the search text combo when the dialog opens.
			this.ActiveControl = mFindStringCombo;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// InitializeComponent never assigns components, so it stays null and only the base
			// disposal does work.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindInFilesDlg));
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab(true);
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			this.mSearchForTab = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.mSearchInGroupbox = new System.Windows.Forms.GroupBox();
			this.mOpenedFilesCombo = new System.Windows.Forms.ComboBox();
			this.mOpenedFileRadioBtn = new System.Windows.Forms.RadioButton();
			this.mAllSeqFilesUnderDirCombo = new System.Windows.Forms.ComboBox();
			this.mRecursiveSearchCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mBrowseForDirBtn = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mAllOpenSeqFilesRadioBtn = new System.Windows.Forms.RadioButton();
			this.mAddFilesBtn = new System.Windows.Forms.Button();
			this.mAllSeqFilesInWorkspaceRadioBtn = new System.Windows.Forms.RadioButton();
			this.mRemoveFilesBtn = new System.Windows.Forms.Button();
			this.mSpecificSeqFilesRadioBtn = new System.Windows.Forms.RadioButton();
			this.mRemoveAllFilesBtn = new System.Windows.Forms.Button();
			this.mAllSeqFileUnderDirRadioBtn = new System.Windows.Forms.RadioButton();
			this.mSpecificSeqFilesListCtrl = new System.Windows.Forms.ListView();
			this.mRegExprHelpBtn = new System.Windows.Forms.Button();
			this.mFindStringCombo = new System.Windows.Forms.ComboBox();
			this.mFindLbl = new System.Windows.Forms.Label();
			this.mUsePane2Checkbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mMatchCaseCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mMatchWholeWordCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mRegExprCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mFilterTab = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.mObjsToSearchGroupbox = new System.Windows.Forms.GroupBox();
			this.mTypeDefsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mTypeDefsGroupbox = new System.Windows.Forms.GroupBox();
			this.mStepTypesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mStandardTypesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mCustomTypesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mStepsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mStepsGroupbox = new System.Windows.Forms.GroupBox();
			this.mAdapterLabel = new Infragistics.Win.Misc.UltraLabel();
			this.mCustomStepPropsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mAdapterCombobox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mBuiltinStepPropsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mModuleStepPropsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mVariablesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mVariablesGroupbox = new System.Windows.Forms.GroupBox();
			this.mLocalsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mFileGlobalsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mParametersCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mFilterByTypeCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mFilterByNameCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mSelectTypesBtn = new System.Windows.Forms.Button();
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mFilterByTypeEdit = new System.Windows.Forms.TextBox();
			this.mFilterByNameEdit = new System.Windows.Forms.TextBox();
			this.mElemToSearchGroupbox = new System.Windows.Forms.GroupBox();
			this.mAttributesCheckbox = new System.Windows.Forms.CheckBox();
			this.mValuesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mValuesGroupbox = new System.Windows.Forms.GroupBox();
			this.mStringCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mNumberCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mBooleanCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mNamesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mCommentsCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mResetToDefaultsBtn = new System.Windows.Forms.Button();
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.mOkBtn = new System.Windows.Forms.Button();
			this.mHelpBtn = new System.Windows.Forms.Button();
			this.mTabCtrl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.mLabelForAutoSize = new System.Windows.Forms.Label();
			this.mTypeNamesCheckbox = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.mSearchForTab.SuspendLayout();
			this.mSearchInGroupbox.SuspendLayout();
			this.mFilterTab.SuspendLayout();
			this.mObjsToSearchGroupbox.SuspendLayout();
			this.mTypeDefsGroupbox.SuspendLayout();
			this.mStepsGroupbox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mAdapterCombobox)).BeginInit();
			this.mVariablesGroupbox.SuspendLayout();
			this.mElemToSearchGroupbox.SuspendLayout();
			this.mValuesGroupbox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mTabCtrl)).BeginInit();
			this.mTabCtrl.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSearchForTab
			// 
			this.mSearchForTab.Controls.Add(this.mSearchInGroupbox);
			this.mSearchForTab.Controls.Add(this.mRegExprHelpBtn);
			this.mSearchForTab.Controls.Add(this.mFindStringCombo);
			this.mSearchForTab.Controls.Add(this.mFindLbl);
			this.mSearchForTab.Controls.Add(this.mUsePane2Checkbox);
			this.mSearchForTab.Controls.Add(this.mMatchCaseCheckbox);
			this.mSearchForTab.Controls.Add(this.mMatchWholeWordCheckbox);
			this.mSearchForTab.Controls.Add(this.mRegExprCheckbox);
			this.mSearchForTab.Location = new System.Drawing.Point(-10000, -10000);
			this.mSearchForTab.Name = "mSearchForTab";
			this.mSearchForTab.Size = new System.Drawing.Size(588, 490);
			// 
			// mSearchInGroupbox
			// 
			this.mSearchInGroupbox.BackColor = System.Drawing.Color.Transparent;
			this.mSearchInGroupbox.Controls.Add(this.mOpenedFilesCombo);
			this.mSearchInGroupbox.Controls.Add(this.mOpenedFileRadioBtn);
			this.mSearchInGroupbox.Controls.Add(this.mAllSeqFilesUnderDirCombo);
			this.mSearchInGroupbox.Controls.Add(this.mRecursiveSearchCheckbox);
			this.mSearchInGroupbox.Controls.Add(this.mBrowseForDirBtn);
			this.mSearchInGroupbox.Controls.Add(this.mAllOpenSeqFilesRadioBtn);
			this.mSearchInGroupbox.Controls.Add(this.mAddFilesBtn);
			this.mSearchInGroupbox.Controls.Add(this.mAllSeqFilesInWorkspaceRadioBtn);
			this.mSearchInGroupbox.Controls.Add(this.mRemoveFilesBtn);
			this.mSearchInGroupbox.Controls.Add(this.mSpecificSeqFilesRadioBtn);
			this.mSearchInGroupbox.Controls.Add(this.mRemoveAllFilesBtn);
			this.mSearchInGroupbox.Controls.Add(this.mAllSeqFileUnderDirRadioBtn);
			this.mSearchInGroupbox.Controls.Add(this.mSpecificSeqFilesListCtrl);
			this.mSearchInGroupbox.Location = new System.Drawing.Point(8, 77);
			this.mSearchInGroupbox.Name = "mSearchInGroupbox";
			this.mSearchInGroupbox.Size = new System.Drawing.Size(567, 357);
			this.mSearchInGroupbox.TabIndex = 6;
			this.mSearchInGroupbox.TabStop = false;
			this.mSearchInGroupbox.Text = "SEARCH IN:";
			// 
			// mOpenedFilesCombo
			// 
			this.mOpenedFilesCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mOpenedFilesCombo.Location = new System.Drawing.Point(24, 51);
			this.mOpenedFilesCombo.MaxDropDownItems = 15;
			this.mOpenedFilesCombo.Name = "mOpenedFilesCombo";
			this.mOpenedFilesCombo.Size = new System.Drawing.Size(472, 21);
			this.mOpenedFilesCombo.TabIndex = 5;
			// 
			// mOpenedFileRadioBtn
			// 
			this.mOpenedFileRadioBtn.BackColor = System.Drawing.Color.Transparent;
			this.mOpenedFileRadioBtn.Checked = true;
			this.mOpenedFileRadioBtn.Location = new System.Drawing.Point(16, 19);
			this.mOpenedFileRadioBtn.Name = "mOpenedFileRadioBtn";
			this.mOpenedFileRadioBtn.Size = new System.Drawing.Size(496, 24);
			this.mOpenedFileRadioBtn.TabIndex = 0;
			this.mOpenedFileRadioBtn.TabStop = true;
			this.mOpenedFileRadioBtn.Text = "OPENED FILE:";
			this.mOpenedFileRadioBtn.UseVisualStyleBackColor = false;
			this.mOpenedFileRadioBtn.CheckedChanged += new System.EventHandler(this.mOpenedFileRadioBtn_CheckedChanged);
			// 
			// mAllSeqFilesUnderDirCombo
			// 
			this.mAllSeqFilesUnderDirCombo.Location = new System.Drawing.Point(24, 115);
			this.mAllSeqFilesUnderDirCombo.MaxDropDownItems = 15;
			this.mAllSeqFilesUnderDirCombo.Name = "mAllSeqFilesUnderDirCombo";
			this.mAllSeqFilesUnderDirCombo.Size = new System.Drawing.Size(472, 21);
			this.mAllSeqFilesUnderDirCombo.TabIndex = 6;
			// 
			// mRecursiveSearchCheckbox
			// 
			this.mRecursiveSearchCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mRecursiveSearchCheckbox.Location = new System.Drawing.Point(16, 323);
			this.mRecursiveSearchCheckbox.Name = "mRecursiveSearchCheckbox";
			this.mRecursiveSearchCheckbox.Size = new System.Drawing.Size(496, 20);
			this.mRecursiveSearchCheckbox.TabIndex = 12;
			this.mRecursiveSearchCheckbox.Text = "RECURSIVELY SEARCH SEQFILES";
			this.mRecursiveSearchCheckbox.UseMnemonics = true;
			// 
			// mBrowseForDirBtn
			// 
			this.mBrowseForDirBtn.Image = TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_Browse.ico"];
			this.mBrowseForDirBtn.Location = new System.Drawing.Point(504, 115);
			this.mBrowseForDirBtn.Name = "mBrowseForDirBtn";
			this.mBrowseForDirBtn.Size = new System.Drawing.Size(26, 26);
			this.mBrowseForDirBtn.TabIndex = 7;
			this.mBrowseForDirBtn.Click += new System.EventHandler(this.mBrowseForDirBtn_Click);
			// 
			// mAllOpenSeqFilesRadioBtn
			// 
			this.mAllOpenSeqFilesRadioBtn.BackColor = System.Drawing.Color.Transparent;
			this.mAllOpenSeqFilesRadioBtn.Location = new System.Drawing.Point(16, 291);
			this.mAllOpenSeqFilesRadioBtn.Name = "mAllOpenSeqFilesRadioBtn";
			this.mAllOpenSeqFilesRadioBtn.Size = new System.Drawing.Size(496, 24);
			this.mAllOpenSeqFilesRadioBtn.TabIndex = 4;
			this.mAllOpenSeqFilesRadioBtn.Text = "ALL OPEN SEQFILES";
			this.mAllOpenSeqFilesRadioBtn.UseVisualStyleBackColor = false;
			this.mAllOpenSeqFilesRadioBtn.CheckedChanged += new System.EventHandler(this.mAllOpenSeqFilesRadioBtn_CheckedChanged);
			// 
			// mAddFilesBtn
			// 
			this.mAddFilesBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAddFilesBtn.Location = new System.Drawing.Point(424, 179);
			this.mAddFilesBtn.Name = "mAddFilesBtn";
			this.mAddFilesBtn.Size = new System.Drawing.Size(104, 23);
			this.mAddFilesBtn.TabIndex = 9;
			this.mAddFilesBtn.Text = "ADD...";
			this.mAddFilesBtn.Click += new System.EventHandler(this.mAddFilesBtn_Click);
			// 
			// mAllSeqFilesInWorkspaceRadioBtn
			// 
			this.mAllSeqFilesInWorkspaceRadioBtn.BackColor = System.Drawing.Color.Transparent;
			this.mAllSeqFilesInWorkspaceRadioBtn.Location = new System.Drawing.Point(16, 259);
			this.mAllSeqFilesInWorkspaceRadioBtn.Name = "mAllSeqFilesInWorkspaceRadioBtn";
			this.mAllSeqFilesInWorkspaceRadioBtn.Size = new System.Drawing.Size(496, 24);
			this.mAllSeqFilesInWorkspaceRadioBtn.TabIndex = 3;
			this.mAllSeqFilesInWorkspaceRadioBtn.Text = "ALL SEQFILES IN WORKSPACE";
			this.mAllSeqFilesInWorkspaceRadioBtn.UseVisualStyleBackColor = false;
			this.mAllSeqFilesInWorkspaceRadioBtn.CheckedChanged += new System.EventHandler(this.mAllSeqFilesInWorkspaceRadioBtn_CheckedChanged);
			// 
			// mRemoveFilesBtn
			// 
			this.mRemoveFilesBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoveFilesBtn.Location = new System.Drawing.Point(424, 203);
			this.mRemoveFilesBtn.Name = "mRemoveFilesBtn";
			this.mRemoveFilesBtn.Size = new System.Drawing.Size(104, 23);
			this.mRemoveFilesBtn.TabIndex = 10;
			this.mRemoveFilesBtn.Text = "REMOVE";
			this.mRemoveFilesBtn.Click += new System.EventHandler(this.mRemoveFilesBtn_Click);
			// 
			// mSpecificSeqFilesRadioBtn
			// 
			this.mSpecificSeqFilesRadioBtn.BackColor = System.Drawing.Color.Transparent;
			this.mSpecificSeqFilesRadioBtn.Location = new System.Drawing.Point(16, 147);
			this.mSpecificSeqFilesRadioBtn.Name = "mSpecificSeqFilesRadioBtn";
			this.mSpecificSeqFilesRadioBtn.Size = new System.Drawing.Size(496, 24);
			this.mSpecificSeqFilesRadioBtn.TabIndex = 2;
			this.mSpecificSeqFilesRadioBtn.Text = "SPECIFIC SEQFILES:";
			this.mSpecificSeqFilesRadioBtn.UseVisualStyleBackColor = false;
			this.mSpecificSeqFilesRadioBtn.CheckedChanged += new System.EventHandler(this.mSpecificSeqFilesRadioBtn_CheckedChanged);
			// 
			// mRemoveAllFilesBtn
			// 
			this.mRemoveAllFilesBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRemoveAllFilesBtn.Location = new System.Drawing.Point(424, 227);
			this.mRemoveAllFilesBtn.Name = "mRemoveAllFilesBtn";
			this.mRemoveAllFilesBtn.Size = new System.Drawing.Size(104, 23);
			this.mRemoveAllFilesBtn.TabIndex = 11;
			this.mRemoveAllFilesBtn.Text = "REMOVE ALL";
			this.mRemoveAllFilesBtn.Click += new System.EventHandler(this.mRemoveAllFilesBtn_Click);
			// 
			// mAllSeqFileUnderDirRadioBtn
			// 
			this.mAllSeqFileUnderDirRadioBtn.BackColor = System.Drawing.Color.Transparent;
			this.mAllSeqFileUnderDirRadioBtn.Location = new System.Drawing.Point(16, 83);
			this.mAllSeqFileUnderDirRadioBtn.Name = "mAllSeqFileUnderDirRadioBtn";
			this.mAllSeqFileUnderDirRadioBtn.Size = new System.Drawing.Size(496, 24);
			this.mAllSeqFileUnderDirRadioBtn.TabIndex = 1;
			this.mAllSeqFileUnderDirRadioBtn.Text = "ALL SEQFILE UNDER DIRECTORY:";
			this.mAllSeqFileUnderDirRadioBtn.UseVisualStyleBackColor = false;
			this.mAllSeqFileUnderDirRadioBtn.CheckedChanged += new System.EventHandler(this.mAllSeqFileUnderDirRadioBtn_CheckedChanged);
			// 
			// mSpecificSeqFilesListCtrl
			// 
			this.mSpecificSeqFilesListCtrl.FullRowSelect = true;
			this.mSpecificSeqFilesListCtrl.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mSpecificSeqFilesListCtrl.HideSelection = false;
			this.mSpecificSeqFilesListCtrl.Location = new System.Drawing.Point(24, 179);
			this.mSpecificSeqFilesListCtrl.Name = "mSpecificSeqFilesListCtrl";
			this.mSpecificSeqFilesListCtrl.Size = new System.Drawing.Size(392, 72);
			this.mSpecificSeqFilesListCtrl.TabIndex = 8;
			this.mSpecificSeqFilesListCtrl.UseCompatibleStateImageBehavior = false;
			this.mSpecificSeqFilesListCtrl.View = System.Windows.Forms.View.Details;
			// 
			// mRegExprHelpBtn
			// 
			this.mRegExprHelpBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mRegExprHelpBtn.Location = new System.Drawing.Point(528, 48);
			this.mRegExprHelpBtn.Name = "mRegExprHelpBtn";
			this.mRegExprHelpBtn.Size = new System.Drawing.Size(24, 23);
			this.mRegExprHelpBtn.TabIndex = 5;
			this.mRegExprHelpBtn.Text = "?";
			this.mRegExprHelpBtn.Click += new System.EventHandler(this.mRegExprHelpBtn_Click);
			// 
			// mFindStringCombo
			// 
			this.mFindStringCombo.Location = new System.Drawing.Point(88, 16);
			this.mFindStringCombo.MaxDropDownItems = 15;
			this.mFindStringCombo.Name = "mFindStringCombo";
			this.mFindStringCombo.Size = new System.Drawing.Size(432, 21);
			this.mFindStringCombo.TabIndex = 1;
			// 
			// mFindLbl
			// 
			this.mFindLbl.BackColor = System.Drawing.Color.Transparent;
			this.mFindLbl.Location = new System.Drawing.Point(16, 16);
			this.mFindLbl.Name = "mFindLbl";
			this.mFindLbl.Size = new System.Drawing.Size(72, 23);
			this.mFindLbl.TabIndex = 0;
			this.mFindLbl.Text = "FIND:";
			// 
			// mUsePane2Checkbox
			// 
			this.mUsePane2Checkbox.BackColor = System.Drawing.Color.Transparent;
			this.mUsePane2Checkbox.Location = new System.Drawing.Point(8, 448);
			this.mUsePane2Checkbox.Name = "mUsePane2Checkbox";
			this.mUsePane2Checkbox.Size = new System.Drawing.Size(344, 20);
			this.mUsePane2Checkbox.TabIndex = 7;
			this.mUsePane2Checkbox.Text = "USE FIND RESULTS 2";
			this.mUsePane2Checkbox.UseMnemonics = true;
			// 
			// mMatchCaseCheckbox
			// 
			this.mMatchCaseCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mMatchCaseCheckbox.Location = new System.Drawing.Point(88, 48);
			this.mMatchCaseCheckbox.Name = "mMatchCaseCheckbox";
			this.mMatchCaseCheckbox.Size = new System.Drawing.Size(112, 20);
			this.mMatchCaseCheckbox.TabIndex = 2;
			this.mMatchCaseCheckbox.Text = "MATCH CASE";
			this.mMatchCaseCheckbox.UseMnemonics = true;
			// 
			// mMatchWholeWordCheckbox
			// 
			this.mMatchWholeWordCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mMatchWholeWordCheckbox.Location = new System.Drawing.Point(208, 48);
			this.mMatchWholeWordCheckbox.Name = "mMatchWholeWordCheckbox";
			this.mMatchWholeWordCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mMatchWholeWordCheckbox.TabIndex = 3;
			this.mMatchWholeWordCheckbox.Text = "MATCH WHOLE WORD";
			this.mMatchWholeWordCheckbox.UseMnemonics = true;
			// 
			// mRegExprCheckbox
			// 
			this.mRegExprCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mRegExprCheckbox.Location = new System.Drawing.Point(368, 48);
			this.mRegExprCheckbox.Name = "mRegExprCheckbox";
			this.mRegExprCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mRegExprCheckbox.TabIndex = 4;
			this.mRegExprCheckbox.Text = "REGULAR EXPR";
			this.mRegExprCheckbox.UseMnemonics = true;
			this.mRegExprCheckbox.CheckedChanged += new System.EventHandler(this.mRegExprCheckbox_CheckedChanged);
			// 
			// mFilterTab
			// 
			this.mFilterTab.Controls.Add(this.mObjsToSearchGroupbox);
			this.mFilterTab.Controls.Add(this.mElemToSearchGroupbox);
			this.mFilterTab.Controls.Add(this.mResetToDefaultsBtn);
			this.mFilterTab.Location = new System.Drawing.Point(1, 23);
			this.mFilterTab.Name = "mFilterTab";
			this.mFilterTab.Size = new System.Drawing.Size(588, 490);
			// 
			// mObjsToSearchGroupbox
			// 
			this.mObjsToSearchGroupbox.BackColor = System.Drawing.Color.Transparent;
			this.mObjsToSearchGroupbox.Controls.Add(this.mTypeDefsCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mTypeDefsGroupbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mStepsCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mStepsGroupbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mVariablesCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mVariablesGroupbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mFilterByTypeCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mFilterByNameCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mSelectTypesBtn);
			this.mObjsToSearchGroupbox.Controls.Add(this.mBuiltinSeqAndSeqFilePropertiesCheckbox);
			this.mObjsToSearchGroupbox.Controls.Add(this.mFilterByTypeEdit);
			this.mObjsToSearchGroupbox.Controls.Add(this.mFilterByNameEdit);
			this.mObjsToSearchGroupbox.Location = new System.Drawing.Point(8, 126);
			this.mObjsToSearchGroupbox.Name = "mObjsToSearchGroupbox";
			this.mObjsToSearchGroupbox.Size = new System.Drawing.Size(568, 320);
			this.mObjsToSearchGroupbox.TabIndex = 1;
			this.mObjsToSearchGroupbox.TabStop = false;
			this.mObjsToSearchGroupbox.Text = "OBJECTS TO SEARCH";
			// 
			// mTypeDefsCheckbox
			// 
			this.mTypeDefsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mTypeDefsCheckbox.Location = new System.Drawing.Point(391, 15);
			this.mTypeDefsCheckbox.Name = "mTypeDefsCheckbox";
			this.mTypeDefsCheckbox.Size = new System.Drawing.Size(144, 20);
			this.mTypeDefsCheckbox.TabIndex = 4;
			this.mTypeDefsCheckbox.Text = "TYPE DEFS";
			this.mTypeDefsCheckbox.UseMnemonics = true;
			this.mTypeDefsCheckbox.CheckedChanged += new System.EventHandler(this.mTypeDefsCheckbox_CheckedChanged);
			// 
			// mTypeDefsGroupbox
			// 
			this.mTypeDefsGroupbox.Controls.Add(this.mStepTypesCheckbox);
			this.mTypeDefsGroupbox.Controls.Add(this.mStandardTypesCheckbox);
			this.mTypeDefsGroupbox.Controls.Add(this.mCustomTypesCheckbox);
			this.mTypeDefsGroupbox.Location = new System.Drawing.Point(383, 19);
			this.mTypeDefsGroupbox.Name = "mTypeDefsGroupbox";
			this.mTypeDefsGroupbox.Size = new System.Drawing.Size(173, 160);
			this.mTypeDefsGroupbox.TabIndex = 5;
			this.mTypeDefsGroupbox.TabStop = false;
			// 
			// mStepTypesCheckbox
			// 
			this.mStepTypesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mStepTypesCheckbox.Location = new System.Drawing.Point(17, 19);
			this.mStepTypesCheckbox.Name = "mStepTypesCheckbox";
			this.mStepTypesCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mStepTypesCheckbox.TabIndex = 0;
			this.mStepTypesCheckbox.Text = "STEP TYPES";
			this.mStepTypesCheckbox.UseMnemonics = true;
			// 
			// mStandardTypesCheckbox
			// 
			this.mStandardTypesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mStandardTypesCheckbox.Location = new System.Drawing.Point(17, 67);
			this.mStandardTypesCheckbox.Name = "mStandardTypesCheckbox";
			this.mStandardTypesCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mStandardTypesCheckbox.TabIndex = 2;
			this.mStandardTypesCheckbox.Text = "STANDARD TYPES";
			this.mStandardTypesCheckbox.UseMnemonics = true;
			// 
			// mCustomTypesCheckbox
			// 
			this.mCustomTypesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mCustomTypesCheckbox.Location = new System.Drawing.Point(17, 43);
			this.mCustomTypesCheckbox.Name = "mCustomTypesCheckbox";
			this.mCustomTypesCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mCustomTypesCheckbox.TabIndex = 1;
			this.mCustomTypesCheckbox.Text = "CUST TYPES";
			this.mCustomTypesCheckbox.UseMnemonics = true;
			// 
			// mStepsCheckbox
			// 
			this.mStepsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mStepsCheckbox.Location = new System.Drawing.Point(199, 15);
			this.mStepsCheckbox.Name = "mStepsCheckbox";
			this.mStepsCheckbox.Size = new System.Drawing.Size(120, 20);
			this.mStepsCheckbox.TabIndex = 2;
			this.mStepsCheckbox.Text = "STEPS";
			this.mStepsCheckbox.UseMnemonics = true;
			this.mStepsCheckbox.CheckedChanged += new System.EventHandler(this.mStepsCheckbox_CheckedChanged);
			// 
			// mStepsGroupbox
			// 
			this.mStepsGroupbox.Controls.Add(this.mAdapterLabel);
			this.mStepsGroupbox.Controls.Add(this.mCustomStepPropsCheckbox);
			this.mStepsGroupbox.Controls.Add(this.mAdapterCombobox);
			this.mStepsGroupbox.Controls.Add(this.mBuiltinStepPropsCheckbox);
			this.mStepsGroupbox.Controls.Add(this.mModuleStepPropsCheckbox);
			this.mStepsGroupbox.Location = new System.Drawing.Point(191, 19);
			this.mStepsGroupbox.Name = "mStepsGroupbox";
			this.mStepsGroupbox.Size = new System.Drawing.Size(186, 160);
			this.mStepsGroupbox.TabIndex = 3;
			this.mStepsGroupbox.TabStop = false;
			// 
			// mAdapterLabel
			// 
			this.mAdapterLabel.BackColor = System.Drawing.Color.Transparent;
			this.mAdapterLabel.Location = new System.Drawing.Point(10, 99);
			this.mAdapterLabel.Name = "mAdapterLabel";
			this.mAdapterLabel.Size = new System.Drawing.Size(100, 23);
			this.mAdapterLabel.TabIndex = 3;
			this.mAdapterLabel.Text = "ADAPTER";
			// 
			// mCustomStepPropsCheckbox
			// 
			this.mCustomStepPropsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mCustomStepPropsCheckbox.Location = new System.Drawing.Point(18, 19);
			this.mCustomStepPropsCheckbox.Name = "mCustomStepPropsCheckbox";
			this.mCustomStepPropsCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mCustomStepPropsCheckbox.TabIndex = 0;
			this.mCustomStepPropsCheckbox.Text = "CUSTOM";
			this.mCustomStepPropsCheckbox.UseMnemonics = true;
			// 
			// mAdapterCombobox
			// 
			this.mAdapterCombobox.Location = new System.Drawing.Point(10, 123);
			this.mAdapterCombobox.Name = "mAdapterCombobox";
			this.mAdapterCombobox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mAdapterCombobox.OcxState")));
			this.mAdapterCombobox.Size = new System.Drawing.Size(168, 19);
			this.mAdapterCombobox.TabIndex = 4;
			// 
			// mBuiltinStepPropsCheckbox
			// 
			this.mBuiltinStepPropsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mBuiltinStepPropsCheckbox.Location = new System.Drawing.Point(18, 67);
			this.mBuiltinStepPropsCheckbox.Name = "mBuiltinStepPropsCheckbox";
			this.mBuiltinStepPropsCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mBuiltinStepPropsCheckbox.TabIndex = 2;
			this.mBuiltinStepPropsCheckbox.Text = "BUILTIN";
			this.mBuiltinStepPropsCheckbox.UseMnemonics = true;
			// 
			// mModuleStepPropsCheckbox
			// 
			this.mModuleStepPropsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mModuleStepPropsCheckbox.Location = new System.Drawing.Point(18, 43);
			this.mModuleStepPropsCheckbox.Name = "mModuleStepPropsCheckbox";
			this.mModuleStepPropsCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mModuleStepPropsCheckbox.TabIndex = 1;
			this.mModuleStepPropsCheckbox.Text = "MODULE";
			this.mModuleStepPropsCheckbox.UseMnemonics = true;
			// 
			// mVariablesCheckbox
			// 
			this.mVariablesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mVariablesCheckbox.Location = new System.Drawing.Point(23, 15);
			this.mVariablesCheckbox.Name = "mVariablesCheckbox";
			this.mVariablesCheckbox.Size = new System.Drawing.Size(120, 20);
			this.mVariablesCheckbox.TabIndex = 0;
			this.mVariablesCheckbox.Text = "VARIABLES";
			this.mVariablesCheckbox.UseMnemonics = true;
			this.mVariablesCheckbox.CheckedChanged += new System.EventHandler(this.mVariablesCheckbox_CheckedChanged);
			// 
			// mVariablesGroupbox
			// 
			this.mVariablesGroupbox.Controls.Add(this.mLocalsCheckbox);
			this.mVariablesGroupbox.Controls.Add(this.mFileGlobalsCheckbox);
			this.mVariablesGroupbox.Controls.Add(this.mParametersCheckbox);
			this.mVariablesGroupbox.Location = new System.Drawing.Point(15, 19);
			this.mVariablesGroupbox.Name = "mVariablesGroupbox";
			this.mVariablesGroupbox.Size = new System.Drawing.Size(170, 160);
			this.mVariablesGroupbox.TabIndex = 1;
			this.mVariablesGroupbox.TabStop = false;
			// 
			// mLocalsCheckbox
			// 
			this.mLocalsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mLocalsCheckbox.Location = new System.Drawing.Point(16, 19);
			this.mLocalsCheckbox.Name = "mLocalsCheckbox";
			this.mLocalsCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mLocalsCheckbox.TabIndex = 0;
			this.mLocalsCheckbox.Text = "LOCALS";
			this.mLocalsCheckbox.UseMnemonics = true;
			// 
			// mFileGlobalsCheckbox
			// 
			this.mFileGlobalsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mFileGlobalsCheckbox.Location = new System.Drawing.Point(16, 67);
			this.mFileGlobalsCheckbox.Name = "mFileGlobalsCheckbox";
			this.mFileGlobalsCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mFileGlobalsCheckbox.TabIndex = 2;
			this.mFileGlobalsCheckbox.Text = "FILE GLOBALS";
			this.mFileGlobalsCheckbox.UseMnemonics = true;
			// 
			// mParametersCheckbox
			// 
			this.mParametersCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mParametersCheckbox.Location = new System.Drawing.Point(16, 43);
			this.mParametersCheckbox.Name = "mParametersCheckbox";
			this.mParametersCheckbox.Size = new System.Drawing.Size(136, 20);
			this.mParametersCheckbox.TabIndex = 1;
			this.mParametersCheckbox.Text = "PARAMETERS";
			this.mParametersCheckbox.UseMnemonics = true;
			// 
			// mFilterByTypeCheckbox
			// 
			this.mFilterByTypeCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mFilterByTypeCheckbox.Location = new System.Drawing.Point(15, 259);
			this.mFilterByTypeCheckbox.Name = "mFilterByTypeCheckbox";
			this.mFilterByTypeCheckbox.Size = new System.Drawing.Size(536, 20);
			this.mFilterByTypeCheckbox.TabIndex = 9;
			this.mFilterByTypeCheckbox.Text = "SEARCH ONLY INSTANCES OF THE FOLLOWING TYPES";
			this.mFilterByTypeCheckbox.UseMnemonics = true;
			this.mFilterByTypeCheckbox.CheckedChanged += new System.EventHandler(this.mFilterByTypeCheckbox_CheckedChanged);
			// 
			// mFilterByNameCheckbox
			// 
			this.mFilterByNameCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mFilterByNameCheckbox.Location = new System.Drawing.Point(15, 211);
			this.mFilterByNameCheckbox.Name = "mFilterByNameCheckbox";
			this.mFilterByNameCheckbox.Size = new System.Drawing.Size(536, 20);
			this.mFilterByNameCheckbox.TabIndex = 7;
			this.mFilterByNameCheckbox.Text = "SEARCH ONLY IN NAMED OBJECTS";
			this.mFilterByNameCheckbox.UseMnemonics = true;
			this.mFilterByNameCheckbox.CheckedChanged += new System.EventHandler(this.mFilterByNameCheckbox_CheckedChanged);
			// 
			// mSelectTypesBtn
			// 
			this.mSelectTypesBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSelectTypesBtn.Location = new System.Drawing.Point(463, 283);
			this.mSelectTypesBtn.Name = "mSelectTypesBtn";
			this.mSelectTypesBtn.Size = new System.Drawing.Size(88, 23);
			this.mSelectTypesBtn.TabIndex = 11;
			this.mSelectTypesBtn.Text = "SELECT...";
			this.mSelectTypesBtn.Click += new System.EventHandler(this.mSelectTypesBtn_Click);
			// 
			// mBuiltinSeqAndSeqFilePropertiesCheckbox
			// 
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.Location = new System.Drawing.Point(15, 187);
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.Name = "mBuiltinSeqAndSeqFilePropertiesCheckbox";
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.Size = new System.Drawing.Size(536, 20);
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.TabIndex = 6;
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.Text = "BUILTIN SEQ AND SEQFILE PROPERTIES";
			this.mBuiltinSeqAndSeqFilePropertiesCheckbox.UseMnemonics = true;
			// 
			// mFilterByTypeEdit
			// 
			this.mFilterByTypeEdit.Location = new System.Drawing.Point(31, 283);
			this.mFilterByTypeEdit.Name = "mFilterByTypeEdit";
			this.mFilterByTypeEdit.Size = new System.Drawing.Size(424, 20);
			this.mFilterByTypeEdit.TabIndex = 10;
			// 
			// mFilterByNameEdit
			// 
			this.mFilterByNameEdit.Location = new System.Drawing.Point(31, 235);
			this.mFilterByNameEdit.Name = "mFilterByNameEdit";
			this.mFilterByNameEdit.Size = new System.Drawing.Size(424, 20);
			this.mFilterByNameEdit.TabIndex = 8;
			// 
			// mElemToSearchGroupbox
			// 
			this.mElemToSearchGroupbox.BackColor = System.Drawing.Color.Transparent;
			this.mElemToSearchGroupbox.Controls.Add(this.mTypeNamesCheckbox);
			this.mElemToSearchGroupbox.Controls.Add(this.mAttributesCheckbox);
			this.mElemToSearchGroupbox.Controls.Add(this.mValuesCheckbox);
			this.mElemToSearchGroupbox.Controls.Add(this.mValuesGroupbox);
			this.mElemToSearchGroupbox.Controls.Add(this.mNamesCheckbox);
			this.mElemToSearchGroupbox.Controls.Add(this.mCommentsCheckbox);
			this.mElemToSearchGroupbox.Location = new System.Drawing.Point(8, 13);
			this.mElemToSearchGroupbox.Name = "mElemToSearchGroupbox";
			this.mElemToSearchGroupbox.Size = new System.Drawing.Size(568, 102);
			this.mElemToSearchGroupbox.TabIndex = 0;
			this.mElemToSearchGroupbox.TabStop = false;
			this.mElemToSearchGroupbox.Text = "ELEMENTS TO SEARCH";
			// 
			// mAttributesCheckbox
			// 
			this.mAttributesCheckbox.AutoSize = true;
			this.mAttributesCheckbox.Location = new System.Drawing.Point(10, 63);
			this.mAttributesCheckbox.Name = "mAttributesCheckbox";
			this.mAttributesCheckbox.Size = new System.Drawing.Size(94, 17);
			this.mAttributesCheckbox.TabIndex = 5;
			this.mAttributesCheckbox.Text = "ATTRIBUTES";
			this.mAttributesCheckbox.UseVisualStyleBackColor = true;
			// 
			// mValuesCheckbox
			// 
			this.mValuesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mValuesCheckbox.Location = new System.Drawing.Point(168, 39);
			this.mValuesCheckbox.Name = "mValuesCheckbox";
			this.mValuesCheckbox.Size = new System.Drawing.Size(152, 20);
			this.mValuesCheckbox.TabIndex = 3;
			this.mValuesCheckbox.Text = "VALUES";
			this.mValuesCheckbox.UseMnemonics = true;
			this.mValuesCheckbox.CheckedChanged += new System.EventHandler(this.mValuesCheckbox_CheckedChanged);
			// 
			// mValuesGroupbox
			// 
			this.mValuesGroupbox.Controls.Add(this.mStringCheckbox);
			this.mValuesGroupbox.Controls.Add(this.mNumberCheckbox);
			this.mValuesGroupbox.Controls.Add(this.mBooleanCheckbox);
			this.mValuesGroupbox.Location = new System.Drawing.Point(160, 43);
			this.mValuesGroupbox.Name = "mValuesGroupbox";
			this.mValuesGroupbox.Size = new System.Drawing.Size(396, 44);
			this.mValuesGroupbox.TabIndex = 4;
			this.mValuesGroupbox.TabStop = false;
			// 
			// mStringCheckbox
			// 
			this.mStringCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mStringCheckbox.Location = new System.Drawing.Point(38, 17);
			this.mStringCheckbox.Name = "mStringCheckbox";
			this.mStringCheckbox.Size = new System.Drawing.Size(104, 20);
			this.mStringCheckbox.TabIndex = 0;
			this.mStringCheckbox.Text = "STRING";
			this.mStringCheckbox.UseMnemonics = true;
			// 
			// mNumberCheckbox
			// 
			this.mNumberCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mNumberCheckbox.Location = new System.Drawing.Point(150, 17);
			this.mNumberCheckbox.Name = "mNumberCheckbox";
			this.mNumberCheckbox.Size = new System.Drawing.Size(104, 20);
			this.mNumberCheckbox.TabIndex = 1;
			this.mNumberCheckbox.Text = "NUMBER";
			this.mNumberCheckbox.UseMnemonics = true;
			// 
			// mBooleanCheckbox
			// 
			this.mBooleanCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mBooleanCheckbox.Location = new System.Drawing.Point(262, 17);
			this.mBooleanCheckbox.Name = "mBooleanCheckbox";
			this.mBooleanCheckbox.Size = new System.Drawing.Size(104, 20);
			this.mBooleanCheckbox.TabIndex = 2;
			this.mBooleanCheckbox.Text = "BOOLEAN";
			this.mBooleanCheckbox.UseMnemonics = true;
			// 
			// mNamesCheckbox
			// 
			this.mNamesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mNamesCheckbox.Location = new System.Drawing.Point(10, 15);
			this.mNamesCheckbox.Name = "mNamesCheckbox";
			this.mNamesCheckbox.Size = new System.Drawing.Size(144, 20);
			this.mNamesCheckbox.TabIndex = 0;
			this.mNamesCheckbox.Text = "NAMES";
			this.mNamesCheckbox.UseMnemonics = true;
			// 
			// mCommentsCheckbox
			// 
			this.mCommentsCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mCommentsCheckbox.Location = new System.Drawing.Point(10, 39);
			this.mCommentsCheckbox.Name = "mCommentsCheckbox";
			this.mCommentsCheckbox.Size = new System.Drawing.Size(144, 20);
			this.mCommentsCheckbox.TabIndex = 2;
			this.mCommentsCheckbox.Text = "COMMENTS";
			this.mCommentsCheckbox.UseMnemonics = true;
			// 
			// mResetToDefaultsBtn
			// 
			this.mResetToDefaultsBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mResetToDefaultsBtn.Location = new System.Drawing.Point(8, 459);
			this.mResetToDefaultsBtn.Name = "mResetToDefaultsBtn";
			this.mResetToDefaultsBtn.Size = new System.Drawing.Size(136, 23);
			this.mResetToDefaultsBtn.TabIndex = 2;
			this.mResetToDefaultsBtn.Text = "RESET TO DEFAULTS";
			this.mResetToDefaultsBtn.Click += new System.EventHandler(this.mResetToDefaultsBtn_Click);
			// 
			// mCancelBtn
			// 
			this.mCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelBtn.Location = new System.Drawing.Point(524, 534);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.Size = new System.Drawing.Size(75, 23);
			this.mCancelBtn.TabIndex = 2;
			this.mCancelBtn.Text = "CANCEL";
			// 
			// mOkBtn
			// 
			this.mOkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOkBtn.Location = new System.Drawing.Point(413, 534);
			this.mOkBtn.Name = "mOkBtn";
			this.mOkBtn.Size = new System.Drawing.Size(105, 23);
			this.mOkBtn.TabIndex = 1;
			this.mOkBtn.Text = "OK_BTN";
			this.mOkBtn.Click += new System.EventHandler(this.mOkBtn_Click);
			// 
			// mHelpBtn
			// 
			this.mHelpBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mHelpBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mHelpBtn.Location = new System.Drawing.Point(8, 534);
			this.mHelpBtn.Name = "mHelpBtn";
			this.mHelpBtn.Size = new System.Drawing.Size(75, 23);
			this.mHelpBtn.TabIndex = 3;
			this.mHelpBtn.Text = "HELP";
			this.mHelpBtn.Click += new System.EventHandler(this.mHelpBtn_Click);
			// 
			// mTabCtrl
			// 
			this.mTabCtrl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
			this.mTabCtrl.Controls.Add(this.ultraTabSharedControlsPage1);
			this.mTabCtrl.Controls.Add(this.mSearchForTab);
			this.mTabCtrl.Controls.Add(this.mFilterTab);
			this.mTabCtrl.Location = new System.Drawing.Point(8, 8);
			this.mTabCtrl.Name = "mTabCtrl";
			this.mTabCtrl.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.mTabCtrl.Size = new System.Drawing.Size(592, 516);
			this.mTabCtrl.TabIndex = 0;
			ultraTab1.TabPage = this.mSearchForTab;
			ultraTab1.Text = "SEARCH FOR";
			ultraTab2.TabPage = this.mFilterTab;
			ultraTab2.Text = "FILTER";
			this.mTabCtrl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(588, 490);
			// 
			// mLabelForAutoSize
			// 
			this.mLabelForAutoSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mLabelForAutoSize.AutoSize = true;
			this.mLabelForAutoSize.Location = new System.Drawing.Point(192, 534);
			this.mLabelForAutoSize.Name = "mLabelForAutoSize";
			this.mLabelForAutoSize.Size = new System.Drawing.Size(90, 13);
			this.mLabelForAutoSize.TabIndex = 4;
			this.mLabelForAutoSize.Text = "LabelForAutoSize";
			this.mLabelForAutoSize.Visible = false;
			// 
			// mTypeNamesCheckbox
			// 
			this.mTypeNamesCheckbox.BackColor = System.Drawing.Color.Transparent;
			this.mTypeNamesCheckbox.Location = new System.Drawing.Point(168, 15);
			this.mTypeNamesCheckbox.Name = "mTypeNamesCheckbox";
			this.mTypeNamesCheckbox.Size = new System.Drawing.Size(209, 20);
			this.mTypeNamesCheckbox.TabIndex = 1;
			this.mTypeNamesCheckbox.Text = "TYPE NAMES";
			this.mTypeNamesCheckbox.UseMnemonics = true;
			// 
			// FindInFilesDlg
			// 
			this.AcceptButton = this.mOkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelBtn;
			this.ClientSize = new System.Drawing.Size(610, 566);
			this.Controls.Add(this.mLabelForAutoSize);
			this.Controls.Add(this.mTabCtrl);
			this.Controls.Add(this.mHelpBtn);
			this.Controls.Add(this.mCancelBtn);
			this.Controls.Add(this.mOkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindInFilesDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FIND IN FILES DIALOG";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FindInFilesDlg_HelpRequested);
			this.mSearchForTab.ResumeLayout(false);
			this.mSearchInGroupbox.ResumeLayout(false);
			this.mFilterTab.ResumeLayout(false);
			this.mObjsToSearchGroupbox.ResumeLayout(false);
			this.mObjsToSearchGroupbox.PerformLayout();
			this.mTypeDefsGroupbox.ResumeLayout(false);
			this.mStepsGroupbox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mAdapterCombobox)).EndInit();
			this.mVariablesGroupbox.ResumeLayout(false);
			this.mElemToSearchGroupbox.ResumeLayout(false);
			this.mElemToSearchGroupbox.PerformLayout();
			this.mValuesGroupbox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mTabCtrl)).EndInit();
			this.mTabCtrl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region TS_HelpEngine

		/// <summary>
		/// Sizes the list's only column once the control exists, since fitting a column to its
		/// content needs the native list.
		/// </summary>
		protected override void OnCreateControl() {
			base.OnCreateControl();
			// A width of -1 asks the ListView to fit the column to its widest item, and the next
			// line adds 5 pixels to that computed width. The same two steps follow every add or
			// remove, so the column keeps tracking the longest path.
			mSpecificSeqFilesListCtrl.Columns[0].Width = -1;
			mSpecificSeqFilesListCtrl.Columns[0].Width += 5;
		}

		#endregion

		/// <summary>
		/// Both lists hold CheckBoxOptionMapEntry objects: the first matches the config's
		/// search-for option word and the second its filter option word.
		/// </summary>
		private ArrayList			mCheckBoxSearchForOptionsMap		= new ArrayList();
		private ArrayList			mCheckBoxFilterOptionsMap			= new ArrayList();

		/// <summary>
		/// Copies saved settings into the controls; the constructor calls it once, after both maps
		/// and both combos are populated.
		/// </summary>
		private void UpdateSettingsFromCfgFile() {
			// Search For
			uint searchForOptions = mConfigFile.Find_SearchForOptions;
			// Only sets controls whose bit is on; a clear bit leaves the control at its designer
			// state. If the saved word has only the match-case bit, match case becomes checked and
			// the opened-file radio keeps its designer Checked value. Each assignment raises
			// CheckedChanged, so UpdateDimming may already run several times during this load.
			foreach (CheckBoxOptionMapEntry e in mCheckBoxSearchForOptionsMap) if ((searchForOptions & e.mOption) != 0) e.Checked=true;	 
			// Fills the search text combo from the config's recent-search list; whatever text ends
			// up in it is what OK saves.
			mConfigFile.Find_PopulateComboBoxWithSearchStringMRUList(mFindStringCombo);
			
			// Filter
			uint filterOptions = mConfigFile.Find_FilterOptions;
			// The filter controls follow the same set-only rule as the search-for controls.
			foreach (CheckBoxOptionMapEntry e in mCheckBoxFilterOptionsMap) if ((filterOptions & e.mOption) != 0) e.Checked=true;
			mUsePane2Checkbox.Checked							= mConfigFile.Find_UseFindResults2Pane;

			// Controls that do not use standard controls and need custom handling
			mConfigFile.Find_PopulateComboBoxWithAllSeqFilesUnderDirectoryMRUList(mAllSeqFilesUnderDirCombo);
			// The list starts empty, so after this loop it holds exactly the saved entries in
			// their saved order.
			foreach (String s in mConfigFile.Find_SpecificSeqFilesList) mSpecificSeqFilesListCtrl.Items.Add(s);
			String adapterFilter = mConfigFile.Find_AdapterFilter;			// select adapter or "All"
			// Defaults to the last item, which FillAdapterCombo always makes the all-adapters
			// entry; the loop below overrides it only on a key-name match.
			mAdapterCombobox.SelectedIndex = mAdapterCombobox.Items.Count - 1;
			// Adapters are matched by key name but selected by value, because FillAdapterCombo
			// stored each adapter's engine index as its item value. With three adapters and a
			// saved key that matches adapter 1, SelectedValue becomes 1; if no adapter matches,
			// the all-adapters entry stays selected.
			if (adapterFilter != "") for (int i = 0, total=MainForm.GetTSEngine().NumAdapters; i < total; ++i) {				// select one of the adapters
				NationalInstruments.TestStand.Interop.API.Adapter a = MainForm.GetTSEngine().GetAdapter(i);
				if (adapterFilter == a.KeyName) {
					mAdapterCombobox.SelectedValue = i;
					break;
				}
			}
			// Both edits are restored whatever their check boxes say; UpdateDimming later enables
			// each edit only while its check box is on.
			mFilterByNameEdit.Text = mConfigFile.Find_LimitToNamedProps;
			mFilterByTypeEdit.Text = mConfigFile.Find_LimitToNamedTypes;
		}
		
		/// <summary>
		/// Derives every enabled state from the current check and radio states and keeps no state
		/// of its own, so extra calls do no harm. Whole-word matching is dimmed while regular
		/// expressions are on.
		/// </summary>
		private void UpdateDimming() {
			// Search for
			mMatchWholeWordCheckbox.Enabled					= !mRegExprCheckbox.Checked;
			
			// Filter
			bool parentChecked;
			// Each child control is enabled only while its parent check box is checked. Dimming a
			// child does not change its checked state, so OK still saves that state.
			parentChecked 											= mValuesCheckbox.Checked;					// Update Values and sub-Values dimming
			mStringCheckbox.Enabled 						= parentChecked;
			mNumberCheckbox.Enabled 						= parentChecked;
			mBooleanCheckbox.Enabled 						= parentChecked;
			parentChecked 											= mVariablesCheckbox.Checked;				// Update Variables and sub-Variables dimming
			mLocalsCheckbox.Enabled 						= parentChecked;
			mParametersCheckbox.Enabled 					= parentChecked;
			mFileGlobalsCheckbox.Enabled 					= parentChecked;
			parentChecked 											= mStepsCheckbox.Checked;					// Update Steps and sub-steps dimming
			mCustomStepPropsCheckbox.Enabled 				= parentChecked;
			mBuiltinStepPropsCheckbox.Enabled 				= parentChecked;
			mModuleStepPropsCheckbox.Enabled 				= parentChecked;
			mAdapterLabel.Enabled 							= parentChecked;
			mAdapterCombobox.Enabled 						= parentChecked;
			parentChecked 											= mTypeDefsCheckbox.Checked;				// Update TypeDefs and sub-TypeDefs dimming
			mStepTypesCheckbox.Enabled 						= parentChecked;
			mCustomTypesCheckbox.Enabled 					= parentChecked;
			mStandardTypesCheckbox.Enabled 					= parentChecked;
			parentChecked 											= mFilterByNameCheckbox.Checked;			// Update Filter By Name
			mFilterByNameEdit.Enabled 						= parentChecked;
			parentChecked 											= mFilterByTypeCheckbox.Checked;			// Update Filter By Type
			mFilterByTypeEdit.Enabled 						= parentChecked;
			mSelectTypesBtn.Enabled 						= parentChecked;

			// Search In
			if ((MainForm.GetMainForm().WorkspaceFileHolder == null) || (MainForm.GetMainForm().WorkspaceFileHolder.FileObject == null)) {			// if no workspace file, then disable that option
				// Unchecking this radio and checking the opened-file radio each raise
				// CheckedChanged, which re-enters UpdateDimming. The nested call finds the
				// workspace radio already unchecked and returns normally, and then this call
				// carries on.
				if (mAllSeqFilesInWorkspaceRadioBtn.Checked) {
					mAllSeqFilesInWorkspaceRadioBtn.Checked = false;
					mOpenedFileRadioBtn.Checked=true;
				}
				// Once disabled here, this radio stays disabled for the life of the dialog,
				// because no code sets its Enabled back to true.
				mAllSeqFilesInWorkspaceRadioBtn.Enabled=false;
			}

			// A scope's own inputs are enabled only while its radio is checked; the workspace and
			// all-open-files scopes have no inputs of their own.
			bool groupbox1 									= mAllSeqFileUnderDirRadioBtn.Checked;
			bool groupbox2 									= mOpenedFileRadioBtn.Checked;
			bool groupbox3 									= mSpecificSeqFilesRadioBtn.Checked;
			mAllSeqFilesUnderDirCombo.Enabled 				= groupbox1;
			mBrowseForDirBtn.Enabled 						= groupbox1;
			mOpenedFilesCombo.Enabled 						= groupbox2;
			mSpecificSeqFilesListCtrl.Enabled 				= groupbox3;
			mAddFilesBtn.Enabled 							= groupbox3;
			mRemoveFilesBtn.Enabled 						= groupbox3;
			mRemoveAllFilesBtn.Enabled 						= groupbox3;
			// The list's text color is switched along with Enabled, so its entries turn gray while
			// the specific-files scope is off.
			mSpecificSeqFilesListCtrl.ForeColor 			= groupbox3 ? SystemColors.WindowText : SystemColors.GrayText;
		}

		/// <summary>
		/// Toggling Values enables or dims the string, number and boolean check boxes.
		/// </summary>
		private void mValuesCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Commits the dialog: it validates the search text, updates mConfigFile and, when bit 8 is
		/// set, fills mSelectedDocToSearch.
		/// </summary>
		private void mOkBtn_Click(object sender, System.EventArgs e) {
			// Make sure entered regular expression is valid (won't let throw exception farther down).
			// Do this before we set any config options.
			String errStr;
			if (mRegExprCheckbox.Checked && !Win32Interop.TEFwk.IsValidRegularExpression(mFindStringCombo.Text, out errStr)) {
				String msgBoxTitle;
				MainForm.GetTSEngine().GetErrorString(NationalInstruments.TestStand.Interop.API.TSError.TS_Err_InvalidRegularExpression, out msgBoxTitle);
				System.Windows.Forms.MessageBox.Show(this, errStr, msgBoxTitle);
				mTabCtrl.SelectedTab = mSearchForTab.Tab;
				mFindStringCombo.Select();
				// The OK button's DialogResult would otherwise close the dialog; setting None
				// keeps it open, with focus in the search text on the first tab.
				DialogResult=DialogResult.None;
				return;
			}
			// Save persistent data

			// Search For tab
			uint searchForOptions = mConfigFile.Find_SearchForOptions;		// Copy the settings from controls to flags individually
			// Starts from the saved word and sets or clears only mapped bits, so any bit that no
			// control maps keeps its stored value. A saved word 1011 in binary, where only the two
			// lowest bits are mapped, the first control is checked and the second is not, becomes
			// 1001.
			foreach (CheckBoxOptionMapEntry entry in mCheckBoxSearchForOptionsMap) {
				if (entry.Checked) searchForOptions |=  entry.mOption;
				else		   searchForOptions &= ~entry.mOption;
			}
			mConfigFile.Find_SearchForOptions =  searchForOptions;			// Save flags
			mConfigFile.Find_SearchString = mFindStringCombo.Text;			// Save values from non-checkbox controls
			// The directory text is saved only when bit 32 is set in the word just built, and the
			// file list only when bit 64 is set; otherwise the values already stored remain.
			if ((searchForOptions & 32u) != 0) mConfigFile.Find_AllSeqFilesUnderDirectory =  mAllSeqFilesUnderDirCombo.Text;
			if ((searchForOptions & 64u) != 0) {
				// Copies the ListView item texts, in display order, into a plain array for the
				// config.
				String[] files = new String[mSpecificSeqFilesListCtrl.Items.Count];
				for (int i = 0; i < mSpecificSeqFilesListCtrl.Items.Count; ++i) files[i] = mSpecificSeqFilesListCtrl.Items[i].Text;
				mConfigFile.Find_SpecificSeqFilesList = files;
			}
			// The chosen document is read only when bit 8 is set. An empty combo has SelectedIndex
			// -1, which leaves mSelectedDocToSearch unchanged.
			if ((searchForOptions & 8u) != 0) {
				int comboSelIdx = mOpenedFilesCombo.SelectedIndex;
				if (comboSelIdx >= 0) {
					mSelectedDocToSearch = ((FindInFilesDlg.OpenedFilesComboItem) mOpenedFilesCombo.Items[comboSelIdx]).Doc;
				}
			}

			// Filter tab
			uint filterOptions = mConfigFile.Find_FilterOptions;			// Save options from controls
			// Uses the same set-or-clear merge as the search-for word, so unmapped filter bits
			// also survive.
			foreach (CheckBoxOptionMapEntry entry in mCheckBoxFilterOptionsMap) {
				if (entry.Checked) filterOptions |=  entry.mOption;			
				else		   filterOptions &= ~entry.mOption;
			}
			mConfigFile.Find_FilterOptions = filterOptions;					// Commit the values from Controls into config
			// SelectedValue is the engine index that FillAdapterCombo stored, or -1 for the
			// all-adapters entry; a null value is treated like -1.
			int adapterSel = ((NationalInstruments.TestStand.Interop.Controls.Ax.AxTSComboBox) mAdapterCombobox).SelectedValue == null ? -1 : (int) ((NationalInstruments.TestStand.Interop.Controls.Ax.AxTSComboBox) mAdapterCombobox).SelectedValue;
			// The adapter is saved by key name rather than index, and an empty string stands for
			// all adapters; UpdateSettingsFromCfgFile relies on both when it reloads.
			if (adapterSel >= 0) mConfigFile.Find_AdapterFilter = MainForm.GetTSEngine().GetAdapter(adapterSel).KeyName;
			else				 mConfigFile.Find_AdapterFilter = "";
			mConfigFile.Find_LimitToNamedProps = mFilterByNameEdit.Text;
			mConfigFile.Find_LimitToNamedTypes = mFilterByTypeEdit.Text;

			// Search Results tab
			mConfigFile.Find_UseFindResults2Pane = mUsePane2Checkbox.Checked;
			// Every config property above is assigned first, and all of them are written together
			// in this one call.
			mConfigFile.WriteIfModified();
		}

		private void mHelpBtn_Click(object sender, System.EventArgs e) {
			// The help topic follows the tab in view: the first tab gets one topic and any other
			// tab gets another.
			if (mTabCtrl.SelectedTab.Index == 0) {
				TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2420);
			} else {
				TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2400);
			}
		}

		private void mRegExprHelpBtn_Click(object sender, System.EventArgs e) {
			TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2431);
		}

		/// <summary>
		/// Each scope radio handler only refreshes dimming. WinForms raises CheckedChanged for both
		/// the radio being unchecked and the one being checked, so UpdateDimming runs twice for
		/// each switch.
		/// </summary>
		private void mOpenedFileRadioBtn_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		private void mAllSeqFileUnderDirRadioBtn_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		private void mSpecificSeqFilesRadioBtn_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		private void mAllSeqFilesInWorkspaceRadioBtn_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		private void mAllOpenSeqFilesRadioBtn_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		#region Init Dialog Code

		/// <summary>
		/// Fill the adapter combobox.
		/// </summary>
		void FillAdapterCombo() {
			// Each item's icon is looked up by index in the shared image list, so the list is
			// assigned before any items are added.
			mAdapterCombobox.ImageList = TSImages.ImageList;
			int index=0;
			for (int i=0,cnt=MainForm.GetTSEngine().NumAdapters;i<cnt;i++) {
				NationalInstruments.TestStand.Interop.API.Adapter adapter=MainForm.GetTSEngine().GetAdapter(i);
				String name=adapter.DisplayName;
				int smallIconIndex = adapter.SmallIconIndex;
				// Each adapter's item carries its engine index i as its value and sits at position
				// i, so with N adapters, positions 0 to N-1 hold the adapters.
				mAdapterCombobox.Items.InsertItem(index++, new TSComboBoxItem(name,i,smallIconIndex));
			}
			// The all-adapters entry always comes last, at position N with value -1; the load and
			// reset code select it as Items.Count - 1.
			mAdapterCombobox.Items.InsertItem(index, new TSComboBoxItem(MainForm.RString("FIND_DIALOG", "ALL_ADAPTERS_LBL"), -1,-1));
		}

		/// <summary>
		/// Fill the opened files combobox with all of the .seq files that are loaded
		/// in TestStand. Select the first item.
		/// </summary>
		private void FillSelectedFilesList() {
			// Populate Open Files Combobox
            ArrayList openSeqFileDocs = MainForm.GetMainForm().GetAllSeqFileDocs();
            // Adds the open sequence files first, then the station globals and type palettes, and
            // then the user manager document when allowed. Whichever of them is the active MDI
            // child is inserted at position 0, so the final selection of item 0 lands on it.
            foreach (SequenceFileDocument doc in openSeqFileDocs) {
				String fileName;
				// An unsaved file has an empty path, so its display name is used instead; a saved
				// file shows only its file name, without the directory.
				if (doc.SequenceFile.Path != "") {
					FileInfo fileInfo = new FileInfo(doc.SequenceFile.Path);
					fileName = fileInfo.Name;
				} else
					fileName = doc.SequenceFile.AsPropertyObjectFile().DisplayName;

				if (MainForm.GetMainForm().ActiveMdiChild == doc)
					mOpenedFilesCombo.Items.Insert(0, new OpenedFilesComboItem(fileName, doc));
				else
					mOpenedFilesCombo.Items.Add(new OpenedFilesComboItem(fileName, doc));
			}

			DocumentBase stationGlobalsDoc	= MainForm.GetMainForm().StationGlobals;
			DocumentBase	typePalettes	= MainForm.GetMainForm().TypePalettes;
			DocumentBase	userManagerDoc	= MainForm.GetMainForm().UserManager;

			// Add the station globals, the type palettes, and the user manager; the active one becomes the first item in the combobox.
			if (MainForm.GetMainForm().ActiveMdiChild == stationGlobalsDoc)
				mOpenedFilesCombo.Items.Insert(0, new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "STATION_GLOBALS_LABEL"), stationGlobalsDoc));
			else
				mOpenedFilesCombo.Items.Add(new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "STATION_GLOBALS_LABEL"), stationGlobalsDoc));

			if (MainForm.GetMainForm().ActiveMdiChild == typePalettes)
				mOpenedFilesCombo.Items.Insert(0, new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "TYPE_PALETTES_LABEL"), typePalettes));
			else
				mOpenedFilesCombo.Items.Add(new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "TYPE_PALETTES_LABEL"), typePalettes));

			// The user manager entry appears only when the config does not hide it and the current
			// user holds the privilege passed as "*".
			if (MainForm.GetConfigFile().HideUserManager == false && MainForm.GetTSEngine().CurrentUserHasPrivilege("*")) {
				if (MainForm.GetMainForm().ActiveMdiChild == userManagerDoc)
					mOpenedFilesCombo.Items.Insert(0, new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "USERS_LABEL"), userManagerDoc));
				else
					mOpenedFilesCombo.Items.Add(new OpenedFilesComboItem(MainForm.RString("FIND_DIALOG", "USERS_LABEL"), userManagerDoc));
			}

			// Select the first item in the list, if any.
			if (mOpenedFilesCombo.Items.Count > 0)
				mOpenedFilesCombo.SelectedIndex=0;
		}

		#endregion

		/// <summary>
		/// Sends a help request made on the form to the same tab-dependent topic as the Help
		/// button.
		/// </summary>
		void FindInFilesDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
			// Marking the request handled stops it from reaching parent windows, so only this
			// dialog's topic opens.
			hlpevent.Handled = true;
			mHelpBtn_Click(sender, new System.EventArgs());
		}

		private void mBrowseForDirBtn_Click(object sender, System.EventArgs e) {
			// get the name of the directory the user selects
			String initialDir	= mAllSeqFilesUnderDirCombo.Text;
			String[] dirs;
			String[] defExts;
			object selFilterIdx		= System.Type.Missing;
			object newExt			= System.Type.Missing;

			int fileDlgFlags = 643;
			int controlFlags = 4100;

			// Opens the engine's file dialog at the directory already typed in the combo; the
			// fixed flag values above choose its behavior, and the selected path comes back in
			// dirs.
			bool bResult = MainForm.GetTSEngine().DisplayFileDialog(
				MainForm.RString("FIND_DIALOG", "BROWSE_DIRECTORY_TITLE"),	// title
				"",											// specialFolderName
				initialDir,									// initialFile
				out dirs,									// [out,optional,retval] BSTR **pFilesSelected
				out defExts,								// [out,optional,retval] BSTR **pDefaultExtForPostProcessing
				fileDlgFlags,								// lFileDlgFlags
				"",											// defaultExtForPreProcessing
				controlFlags,								// lControlFlags
				"",											// FilterString
				Type.Missing,								// TS fileSystem path browser
				ref selFilterIdx,							// [in,optional] variant *pOptionalFilterSelect or VT_I2
				ref newExt									// [in,optional] variant *pOptionalNewFileExt) or VT_BSTR
			);

			// Only the first returned path is used, and the combo text is left unchanged when the
			// dialog is cancelled.
			if (bResult)
				mAllSeqFilesUnderDirCombo.Text = dirs[0];
		}	

		private void mAddFilesBtn_Click(object sender, System.EventArgs e) {
			String[] files;
			String[] defExts;
			int controlFlags = 4612;

			int fileDlgFlags = 2179;

			// %1 is replaced with the localized label for the file type, and the *.seq pattern is
			// kept as it is.
			string filterString = "%1 (*.seq)|*.seq||";
			filterString = filterString.Replace("%1", MainForm.RString("COMMON_DLG", "SEQUENCE_FILES"));
			
			object selFilterIdx = Type.Missing;
			object newExt = Type.Missing;
			bool bResult = MainForm.GetTSEngine().DisplayFileDialog(
				MainForm.RString("FIND_DIALOG", "ADD_FILES_DLG_TITLE"),		// title
				"",													// specialFolderName
				"",													// initialFile
				out files,											// pFilesSelected
				out defExts,										// pDefaultExtForPostProcessing [in,out]
				fileDlgFlags,										// lFileDlgFlags
				"seq",												// defaultExtForPreProcessing
				controlFlags,										// lControlFlags
				filterString,										// FilterString
                Type.Missing,                                       // TS fileSystem path browser
                ref selFilterIdx,									// pOptionalFilterSelect or VT_I2
				ref newExt											// pOptionalNewFileExt) or VT_BSTR
			);

			// Every returned path is appended without a duplicate check, so the same file can
			// appear twice; the column is then refit to the longest entry.
			if (bResult) {
				foreach (string file in files)
					mSpecificSeqFilesListCtrl.Items.Add(file);
				mSpecificSeqFilesListCtrl.Columns[0].Width = -1;
				mSpecificSeqFilesListCtrl.Columns[0].Width += 5;
			}
		}

		private void mRemoveFilesBtn_Click(object sender, System.EventArgs e) {
			// Always removes the first selected item, because each removal shrinks SelectedItems;
			// stepping through with a growing index would skip entries.
			while (mSpecificSeqFilesListCtrl.SelectedItems.Count>0)
				mSpecificSeqFilesListCtrl.SelectedItems[0].Remove();
            mSpecificSeqFilesListCtrl.Columns[0].Width = -1;
			mSpecificSeqFilesListCtrl.Columns[0].Width += 5;
		}

		private void mRemoveAllFilesBtn_Click(object sender, System.EventArgs e) {
			// Clearing empties the list, and the refit that follows then sizes the column for no
			// items.
			mSpecificSeqFilesListCtrl.Items.Clear();
			mSpecificSeqFilesListCtrl.Columns[0].Width = -1;
			mSpecificSeqFilesListCtrl.Columns[0].Width += 5;
		}

		private void mResetToDefaultsBtn_Click(object sender, System.EventArgs e) {
			// The mask decides which filter options are on after a reset. Unlike loading, every
			// mapped filter control is set here, so a bit missing from the mask unchecks its
			// control.
			const uint select= 5504991u;
			foreach (CheckBoxOptionMapEntry entry in mCheckBoxFilterOptionsMap) entry.Checked = (select & entry.mOption) != 0;
			// The reset also returns the adapter filter to the all-adapters entry, which
			// FillAdapterCombo keeps last.
			mAdapterCombobox.SelectedIndex = mAdapterCombobox.Items.Count - 1;
			// Changed check states have already raised CheckedChanged; this final call keeps
			// dimming correct even when no parent check box changed.
			UpdateDimming();
		}

		private void mSelectTypesBtn_Click(object sender, System.EventArgs e) {
			// Opens the type picker preloaded with the current text and replaces the edit's text
			// only on OK; the using block disposes the picker either way.
			using (SelectTypesDlg selectDlg = new SelectTypesDlg(mFilterByTypeEdit.Text)) {
				if (selectDlg.ShowDialog(MainForm.GetMainForm()) == DialogResult.OK)
					mFilterByTypeEdit.Text = selectDlg.mSelectedTypes;
			}
		}

		/// <summary>
		/// Enables or dims the locals, parameters and file globals check boxes to follow Variables.
		/// </summary>
		private void mVariablesCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Enables or dims the step property check boxes and the adapter label and picker to follow
		/// Steps.
		/// </summary>
		private void mStepsCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Enables or dims the step, custom and standard type check boxes to follow type
		/// definitions.
		/// </summary>
		private void mTypeDefsCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Enables or dims the name filter edit box to follow its check box.
		/// </summary>
		private void mFilterByNameCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Enables or dims the type filter edit box and the Select button together.
		/// </summary>
		private void mFilterByTypeCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}

		/// <summary>
		/// Turning regular expressions on dims the whole-word check box, but the whole-word check
		/// state is kept and still saved on OK.
		/// </summary>
		private void mRegExprCheckbox_CheckedChanged(object sender, System.EventArgs e) {
			UpdateDimming();
		}
	}
}
