/*
 * Shows a find dialog that loads search text and option flags from a ConfigFile, lets the user
 * edit them, and writes them back when Find is pressed. Two lists of CheckBoxOptionMapEntry pair
 * each checkbox with a bit. UpdateSettingsFromCfgFile turns the stored bitmasks into checked
 * states, and mOkBtn_Click folds the checked states back into the bitmasks. The constructor fills
 * the limit-search combo box according to the document kind, and callers read the chosen value
 * through LimitToSpecificViewIdx. UpdateDimming enables dependent controls and reruns whenever one
 * of three checkboxes changes.
 */
namespace SeqEdit
{
    using System;
    using System.Collections;
    using System.Drawing;
    using Infragistics.Win.UltraWinEditors;
    using NationalInstruments.TestStand.Interop.API;
    using NationalInstruments.TestStand.SeqEdit.Support;
    using NationalInstruments.TestStand.TSUtils;
    using NationalInstruments.TestStand.Utility;
    using System.Windows.Forms;

    public class FindDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Links one control to one option bit so both option lists can be read and written in a
        /// single loop. Checked handles only CheckBox, RadioButton and UltraCheckEditor: for any
        /// other control the getter returns false and the setter does nothing.
        /// </summary>
        private class CheckBoxOptionMapEntry
        {
            private Control mCtrl;
            /// <summary>
            /// A bit mask that is tested with &amp; when loading and set with |= or cleared with
            /// &amp;= ~ when saving.
            /// </summary>
            public uint mOption;

            public CheckBoxOptionMapEntry(Control ctrl, uint option)
            {
                this.mCtrl = ctrl;
                this.mOption = option;
            }

            public bool Checked
            {
                get
                {
                    bool flag = false;
                    if (this.mCtrl is System.Windows.Forms.CheckBox)
                    {
                        return ((System.Windows.Forms.CheckBox) this.mCtrl).Checked;
                    }
                    if (this.mCtrl is System.Windows.Forms.RadioButton)
                    {
                        return ((System.Windows.Forms.RadioButton) this.mCtrl).Checked;
                    }
                    // UltraCheckEditor is cast to UltraToggleEditorBase, the type whose Checked
                    // property is read here.
                    if (this.mCtrl is UltraCheckEditor)
                    {
                        flag = ((UltraToggleEditorBase) (UltraCheckEditor) this.mCtrl).Checked;
                    }
                    return flag;
                }
                set
                {
                    if (this.mCtrl is System.Windows.Forms.CheckBox)
                    {
                        ((System.Windows.Forms.CheckBox) this.mCtrl).Checked = value;
                    }
                    else if (this.mCtrl is System.Windows.Forms.RadioButton)
                    {
                        ((System.Windows.Forms.RadioButton) this.mCtrl).Checked = value;
                    }
                    else if (this.mCtrl is UltraCheckEditor)
                    {
                        ((UltraToggleEditorBase) (UltraCheckEditor) this.mCtrl).Checked = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value stored in the selected combo item. That value is a sequence's index in
        /// the file (not its combo position), 0 for the single globals or users item, or one of the
        /// negative constants below. It does not check whether the limit checkbox is ticked, and it
        /// returns -4 when nothing is selected.
        /// </summary>
        public int LimitToSpecificViewIdx
        {
            get
            {
                if (this.mLimitSearchToCombobox.SelectedItem != null)
                {
                    return (int) this.mLimitSearchToCombobox.SelectedValue;
                }
                return -4;
            }
        }

        /// <summary>
        /// These special item values are negative, so they cannot clash with sequence indices,
        /// which start at 0.
        /// </summary>
        public const int LimitToSpecificViewItem_AllSequences = -1;

        public const int LimitToSpecificViewItem_Globals = -2;

        public const int LimitToSpecificViewItem_Types = -3;

        public const int LimitToSpecificViewItem_Undefined = -4;

        /// <summary>
        /// Used only to fetch the caption for the invalid-regular-expression message box.
        /// </summary>
        private const TSError InvalidRegularExpressionError = TSError.TS_Err_InvalidRegularExpression;
 
        private Button mOkBtn;
        private Button mCancelBtn;
        private Button mHelpBtn;
        private ComboBox mFindStringCombo;
        private Button mRegExprHelpBtn;
        private ConfigFile mConfigFile;
        /// <summary>
        /// This is the document whose kind decides which items go into the limit-search combo. It
        /// can differ from the doc argument passed to the constructor.
        /// </summary>
        private DocumentBase mDoc;
        private TSComboBox mLimitSearchToCombobox;
        private GroupBox mElemToSearchGroupbox;
        private GroupBox mValuesGroupbox;
        private TabControl mMainTabCtrl;
        private TabPage mSearchForTabPage;
        private Label mFindLbl;
        private CheckBox mRegExprCheckbox;
        private CheckBox mMatchWholeWordCheckbox;
        private CheckBox mMatchCaseCheckbox;
        private CheckBox mCommentsCheckbox;
        private CheckBox mNamesCheckbox;
        private CheckBox mValuesCheckbox;
        private CheckBox mNumberCheckbox;
        private CheckBox mStringCheckbox;
        private CheckBox mBooleanCheckbox;
        private CheckBox mLimitSearchToCheckbox;
        private CheckBox mUsePane2Checkbox;
        private CheckBox mAttributesCheckbox;
        private CheckBox mTypeNamesCheckbox;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// These lists are filled once in the constructor. Every bit is handled on its own, so list
        /// order affects only iteration order.
        /// </summary>
        private ArrayList mCheckBoxSearchForOptionsMap = new ArrayList();
        private ArrayList mCheckBoxFilterOptionsMap = new ArrayList();

        public FindDlg(DocumentBase doc, ConfigFile configFile)
        {
            this.InitializeComponent();
            this.mConfigFile = configFile;
            // For a type palettes document backed by a DocumentBase, the combo is built for that
            // underlying document. The original doc is still used for the title and for the checks
            // that preselect the types item.
            if (doc is TypePalettesDocument && (doc.FileHolder != null) && (doc.FileHolder.Document is DocumentBase))
            {
                this.mDoc = doc.FileHolder.Document as DocumentBase;
            }
            else
            {
                this.mDoc = doc;
            }
            // The image list is assigned before any item is inserted, because each item carries an
            // index into TSImages.ImageList.
            this.mLimitSearchToCombobox.ImageList = TSImages.ImageList;
            this.mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(this.mMatchCaseCheckbox, ConfigFile.Find_SearchFor_MatchCase));
            this.mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(this.mMatchWholeWordCheckbox, ConfigFile.Find_SearchFor_WholeWordOnly));
            this.mCheckBoxSearchForOptionsMap.Add(new CheckBoxOptionMapEntry(this.mRegExprCheckbox, ConfigFile.Find_SearchFor_RegExpression));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mValuesCheckbox, ConfigFile.Find_Filter_Values));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mStringCheckbox, ConfigFile.Find_Filter_StringVals));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mNumberCheckbox, ConfigFile.Find_Filter_NumberVals));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mBooleanCheckbox, ConfigFile.Find_Filter_BoolVals));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mNamesCheckbox, ConfigFile.Find_Filter_Names));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mTypeNamesCheckbox, ConfigFile.Find_Filter_TypeNames));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mCommentsCheckbox, ConfigFile.Find_Filter_Comments));
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mAttributesCheckbox, ConfigFile.Find_Filter_Attributes));
            // The limit checkbox is a filter entry, so its checked state is loaded and saved as
            // Find_Filter_SpecificViewOnly like the other filters.
            this.mCheckBoxFilterOptionsMap.Add(new CheckBoxOptionMapEntry(this.mLimitSearchToCheckbox, ConfigFile.Find_Filter_SpecificViewOnly));
            // The title is the localized prefix followed by the file's display name, or else the
            // document text. Nothing is appended when doc is null or neither value is available.
            this.Text = MainForm.RString("FIND_DIALOG", "FIND_TITLE");
            if (doc != null)
            {
                if (doc.PropertyObjectFile != null)
                {
                    this.Text = this.Text + doc.PropertyObjectFile.DisplayName;
                }
                else if (!String.IsNullOrEmpty(doc.Text))
                {
                    this.Text = this.Text + doc.Text;
                }
            }
            this.mFindLbl.Text = MainForm.RString("FIND_DIALOG", "FIND_LABEL");
            this.mMatchCaseCheckbox.Text = MainForm.RString("FIND_DIALOG", "MATCH_CASE_LABEL");
            this.mMatchWholeWordCheckbox.Text = MainForm.RString("FIND_DIALOG", "WHOLE_WORD_LABEL");
            this.mRegExprCheckbox.Text = MainForm.RString("FIND_DIALOG", "REGEXPR_LABEL");
            this.mElemToSearchGroupbox.Text = MainForm.RString("FIND_DIALOG", "ELEM_TO_SEARCH_LABEL");
            this.mNamesCheckbox.Text = MainForm.RString("FIND_DIALOG", "NAMES_LABEL");
            this.mTypeNamesCheckbox.Text = MainForm.RString("FIND_DIALOG", "TYPE_NAMES_LABEL");
            this.mCommentsCheckbox.Text = MainForm.RString("FIND_DIALOG", "COMMENTS_LABEL");
            this.mAttributesCheckbox.Text = MainForm.RString("FIND_DIALOG", "ATTRIBUTES_LABEL");
            this.mValuesCheckbox.Text = MainForm.RString("FIND_DIALOG", "VALUES_LABEL");
            this.mStringCheckbox.Text = MainForm.RString("FIND_DIALOG", "STRING_LABEL");
            this.mNumberCheckbox.Text = MainForm.RString("FIND_DIALOG", "NUMBER_LABEL");
            this.mBooleanCheckbox.Text = MainForm.RString("FIND_DIALOG", "BOOLEAN_LABEL");
            this.mLimitSearchToCheckbox.Text = MainForm.RString("FIND_DIALOG", "FIND_IN_SPECIFIC_VIEW_ONLY");
            this.mUsePane2Checkbox.Text = MainForm.RString("FIND_DIALOG", "USE_RESULT_PANE_2");
            this.mOkBtn.Text = MainForm.RString("FIND_DIALOG", "FIND_BTN");
            this.mCancelBtn.Text = MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
            this.mHelpBtn.Text = MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");
            this.mSearchForTabPage.Text = MainForm.RString("FIND_DIALOG", "SEARCH_FOR_TAB");
            // The checkboxes are AutoSize and have just received localized text, so the help
            // button and the combo are moved to sit right after each checkbox's new right edge.
            this.mRegExprHelpBtn.Left = this.mRegExprCheckbox.Right;
            this.mLimitSearchToCombobox.Left = this.mLimitSearchToCheckbox.Right;
            // This must run after both maps are filled, because it walks them to apply the stored
            // bits.
            this.UpdateSettingsFromCfgFile();
            if (this.mDoc is SequenceFileDocument)
            {
                SequenceFile seqFile = (this.mDoc as SequenceFileDocument).SequenceFile;
                Sequence myLockedSeq = (this.mDoc as SequenceFileDocument).mSeqFileMgr.Sequence;
                // The file counts as locked only when its Protection equals 2 and Locked is true.
                // This check decides whether hidden sequences may be listed.
                bool fLocked = (seqFile.AsPropertyObjectFile().Protection == 2) && seqFile.AsPropertyObjectFile().Locked;
                bool fShowHidden = MainForm.GetTSEngine().ShowHiddenProperties;
                int numSeqs = seqFile.NumSequences;
                int i = 0;
                int myLockedSeqIdx = -1;
                for (int j = 0; j < numSeqs; j++)
                {
                    Sequence seq = seqFile.GetSequence(j);
                    // A sequence counts as hidden when any bit of 0x18 is set in its property
                    // flags. A hidden sequence is listed only when hidden properties are shown and
                    // the file is not locked.
                    bool fHiddenSeqPropertyFlags = (seq.AsPropertyObject().GetFlags("", 0) & 0x18) != 0;
                    if (!fHiddenSeqPropertyFlags || (fShowHidden && !fLocked))
                    {
                        // Stores the combo position i, not the file index j, because skipped
                        // sequences make the two differ. Example: with sequences 0, 1 and 2 where
                        // 1 is hidden, positions 0 and 1 hold values 0 and 2. If the manager's
                        // sequence is 2, myLockedSeqIdx becomes 1.
                        if (seq == myLockedSeq)
                        {
                            myLockedSeqIdx = i;
                        }
                        TSComboBoxItem item = new TSComboBoxItem(seq.Name, j, TSImages.ImageList.Images.IndexOfKey(SequenceFileDocument.GetIconNameForSequence(seq)));
                        this.mLimitSearchToCombobox.Items.InsertItem(i++, item);
                    }
                }
                // Three special items follow the sequences, with values -1 (all sequences), -2
                // (globals) and -3 (types).
                TSComboBoxItem specialItem = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "SEQUENCE_FILE_ALLSEQUENCES_COMBOBOX_STRING"), -1, TSImages.ImageList.Images.IndexOfKey("ni_allseqs.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(i++, specialItem);
                specialItem = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "SEQUENCE_FILE_GLOBAL_COMBOBOX_STRING"), -2, TSImages.ImageList.Images.IndexOfKey("ni_globals.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(i++, specialItem);
                // When the original document is a type palettes document, the types item is
                // preselected, overriding any sequence match.
                if (doc is TypePalettesDocument)
                {
                    myLockedSeqIdx = i;
                }
                specialItem = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "SEQUENCE_FILE_TYPES_COMBOBOX_STRING"), -3, TSImages.ImageList.Images.IndexOfKey("typedef.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(i++, specialItem);
                // With nothing to preselect, the limit checkbox is unchecked even if the config
                // checked it, and the first item is selected.
                if (myLockedSeqIdx < 0)
                {
                    this.mLimitSearchToCheckbox.Checked = false;
                    if (this.mLimitSearchToCombobox.Items.Count > 0)
                    {
                        this.mLimitSearchToCombobox.SelectedIndex = 0;
                    }
                }
                else
                {
                    this.mLimitSearchToCombobox.SelectedIndex = myLockedSeqIdx;
                }
            }
            else if (this.mDoc is StationGlobalsDocument)
            {
                int itemIdx = 0;
                int selIdx = -1;
                // selIdx starts at 0, so the globals item (value 0) is preselected. If the
                // original document is a type palettes document, the types item at index 1 is
                // preselected instead.
                selIdx = itemIdx;
                TSComboBoxItem item = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "TESTSTAND_GLOBALS_COMBOBOX_STRING"), 0, TSImages.ImageList.Images.IndexOfKey("ni_globals.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(itemIdx++, item);
                if (doc is TypePalettesDocument)
                {
                    selIdx = itemIdx;
                }
                item = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "TESTSTAND_GLOBAL_TYPES_COMBOBOX_STRING"), -3, TSImages.ImageList.Images.IndexOfKey("typedef.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(itemIdx++, item);
                if (selIdx < 0)
                {
                    this.mLimitSearchToCheckbox.Checked = false;
                    if (this.mLimitSearchToCombobox.Items.Count > 0)
                    {
                        this.mLimitSearchToCombobox.SelectedIndex = 0;
                    }
                }
                else
                {
                    this.mLimitSearchToCombobox.SelectedIndex = selIdx;
                }
            }
            else if (this.mDoc is UserManagerDocument)
            {
                int itemIdx = 0;
                int selIdx = -1;
                // Works the same way as the globals branch: the users item (value 0) is at index 0
                // and the types item (value -3) is at index 1.
                selIdx = itemIdx;
                TSComboBoxItem item = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "USERS_COMBOBOX_STRING"), 0, TSImages.ImageList.Images.IndexOfKey("users.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(itemIdx++, item);
                if (doc is TypePalettesDocument)
                {
                    selIdx = itemIdx;
                }
                item = new TSComboBoxItem(MainForm.RString("SEQEDIT_MISC", "USER_TYPES_COMBOBOX_STRING"), -3, TSImages.ImageList.Images.IndexOfKey("typedef.ico"));
                this.mLimitSearchToCombobox.Items.InsertItem(itemIdx++, item);
                if (selIdx < 0)
                {
                    this.mLimitSearchToCheckbox.Checked = false;
                    if (this.mLimitSearchToCombobox.Items.Count > 0)
                    {
                        this.mLimitSearchToCombobox.SelectedIndex = 0;
                    }
                }
                else
                {
                    this.mLimitSearchToCombobox.SelectedIndex = selIdx;
                }
            }
            else
            {
                // For any other document the limit controls are hidden, but the checkbox's state
                // loaded from the config is still saved back on OK.
                this.mLimitSearchToCombobox.Hide();
                this.mLimitSearchToCheckbox.Hide();
            }
            // CheckedChanged fires only when a value actually changes, so controls left at their
            // designer defaults need this explicit pass to get the right enabled state.
            this.UpdateDimming();
            this.ActiveControl = this.mFindStringCombo;
        }

        /// <summary>
        /// Only ever sets Checked to true. Options whose bit is clear keep their current state,
        /// which is unchecked from the designer when called from the constructor. Example: a mask
        /// with the match-case and regular-expression bits set checks those two boxes and leaves
        /// whole-word alone. The MRU list of past search strings fills the text combo.
        /// </summary>
        private void UpdateSettingsFromCfgFile()
        {
            uint find_SearchForOptions = this.mConfigFile.Find_SearchForOptions;
            foreach (CheckBoxOptionMapEntry entry in this.mCheckBoxSearchForOptionsMap)
            {
                if ((find_SearchForOptions & entry.mOption) != 0)
                {
                    entry.Checked = true;
                }
            }
            this.mConfigFile.Find_PopulateComboBoxWithSearchStringMRUList(this.mFindStringCombo);
            uint find_FilterOptions = this.mConfigFile.Find_FilterOptions;
            foreach (CheckBoxOptionMapEntry filterEntry in this.mCheckBoxFilterOptionsMap)
            {
                if ((find_FilterOptions & filterEntry.mOption) != 0)
                {
                    filterEntry.Checked = true;
                }
            }
            this.mUsePane2Checkbox.Checked = this.mConfigFile.Find_UseFindResults2Pane;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The uppercase texts set here are placeholders that the constructor replaces with
        /// localized strings. This method also wires up the three CheckedChanged handlers, the
        /// button clicks and HelpRequested. The Find button's DialogResult of OK closes the dialog
        /// unless its click handler resets it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindDlg));
            this.mElemToSearchGroupbox = new System.Windows.Forms.GroupBox();
            this.mAttributesCheckbox = new System.Windows.Forms.CheckBox();
            this.mValuesCheckbox = new System.Windows.Forms.CheckBox();
            this.mCommentsCheckbox = new System.Windows.Forms.CheckBox();
            this.mNamesCheckbox = new System.Windows.Forms.CheckBox();
            this.mValuesGroupbox = new System.Windows.Forms.GroupBox();
            this.mBooleanCheckbox = new System.Windows.Forms.CheckBox();
            this.mNumberCheckbox = new System.Windows.Forms.CheckBox();
            this.mStringCheckbox = new System.Windows.Forms.CheckBox();
            this.mFindStringCombo = new System.Windows.Forms.ComboBox();
            this.mRegExprHelpBtn = new System.Windows.Forms.Button();
            this.mLimitSearchToCombobox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mOkBtn = new System.Windows.Forms.Button();
            this.mCancelBtn = new System.Windows.Forms.Button();
            this.mHelpBtn = new System.Windows.Forms.Button();
            this.mMainTabCtrl = new System.Windows.Forms.TabControl();
            this.mSearchForTabPage = new System.Windows.Forms.TabPage();
            this.mUsePane2Checkbox = new System.Windows.Forms.CheckBox();
            this.mLimitSearchToCheckbox = new System.Windows.Forms.CheckBox();
            this.mRegExprCheckbox = new System.Windows.Forms.CheckBox();
            this.mMatchWholeWordCheckbox = new System.Windows.Forms.CheckBox();
            this.mMatchCaseCheckbox = new System.Windows.Forms.CheckBox();
            this.mFindLbl = new System.Windows.Forms.Label();
            this.mTypeNamesCheckbox = new System.Windows.Forms.CheckBox();
            this.mElemToSearchGroupbox.SuspendLayout();
            this.mValuesGroupbox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLimitSearchToCombobox)).BeginInit();
            this.mMainTabCtrl.SuspendLayout();
            this.mSearchForTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // mElemToSearchGroupbox
            // 
            this.mElemToSearchGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mElemToSearchGroupbox.Controls.Add(this.mTypeNamesCheckbox);
            this.mElemToSearchGroupbox.Controls.Add(this.mAttributesCheckbox);
            this.mElemToSearchGroupbox.Controls.Add(this.mValuesCheckbox);
            this.mElemToSearchGroupbox.Controls.Add(this.mCommentsCheckbox);
            this.mElemToSearchGroupbox.Controls.Add(this.mNamesCheckbox);
            this.mElemToSearchGroupbox.Controls.Add(this.mValuesGroupbox);
            this.mElemToSearchGroupbox.Location = new System.Drawing.Point(8, 68);
            this.mElemToSearchGroupbox.Name = "mElemToSearchGroupbox";
            this.mElemToSearchGroupbox.Size = new System.Drawing.Size(543, 96);
            this.mElemToSearchGroupbox.TabIndex = 6;
            this.mElemToSearchGroupbox.TabStop = false;
            this.mElemToSearchGroupbox.Text = "ELEMENTS TO SEARCH";
            // 
            // mAttributesCheckbox
            // 
            this.mAttributesCheckbox.AutoSize = true;
            this.mAttributesCheckbox.Location = new System.Drawing.Point(20, 59);
            this.mAttributesCheckbox.Name = "mAttributesCheckbox";
            this.mAttributesCheckbox.Size = new System.Drawing.Size(94, 17);
            this.mAttributesCheckbox.TabIndex = 5;
            this.mAttributesCheckbox.Text = "ATTRIBUTES";
            this.mAttributesCheckbox.UseVisualStyleBackColor = true;
            // 
            // mValuesCheckbox
            // 
            this.mValuesCheckbox.AutoSize = true;
            this.mValuesCheckbox.Location = new System.Drawing.Point(166, 38);
            this.mValuesCheckbox.Name = "mValuesCheckbox";
            this.mValuesCheckbox.Size = new System.Drawing.Size(68, 17);
            this.mValuesCheckbox.TabIndex = 3;
            this.mValuesCheckbox.Text = "VALUES";
            this.mValuesCheckbox.UseVisualStyleBackColor = true;
            this.mValuesCheckbox.CheckedChanged += new System.EventHandler(this.mValuesCheckbox_CheckedChanged);
            // 
            // mCommentsCheckbox
            // 
            this.mCommentsCheckbox.AutoSize = true;
            this.mCommentsCheckbox.Location = new System.Drawing.Point(20, 38);
            this.mCommentsCheckbox.Name = "mCommentsCheckbox";
            this.mCommentsCheckbox.Size = new System.Drawing.Size(88, 17);
            this.mCommentsCheckbox.TabIndex = 2;
            this.mCommentsCheckbox.Text = "COMMENTS";
            this.mCommentsCheckbox.UseVisualStyleBackColor = true;
            // 
            // mNamesCheckbox
            // 
            this.mNamesCheckbox.AutoSize = true;
            this.mNamesCheckbox.Location = new System.Drawing.Point(20, 17);
            this.mNamesCheckbox.Name = "mNamesCheckbox";
            this.mNamesCheckbox.Size = new System.Drawing.Size(64, 17);
            this.mNamesCheckbox.TabIndex = 0;
            this.mNamesCheckbox.Text = "NAMES";
            this.mNamesCheckbox.UseVisualStyleBackColor = true;
            // 
            // mValuesGroupbox
            // 
            this.mValuesGroupbox.BackColor = System.Drawing.Color.Transparent;
            this.mValuesGroupbox.Controls.Add(this.mBooleanCheckbox);
            this.mValuesGroupbox.Controls.Add(this.mNumberCheckbox);
            this.mValuesGroupbox.Controls.Add(this.mStringCheckbox);
            this.mValuesGroupbox.Location = new System.Drawing.Point(159, 40);
            this.mValuesGroupbox.Name = "mValuesGroupbox";
            this.mValuesGroupbox.Size = new System.Drawing.Size(369, 44);
            this.mValuesGroupbox.TabIndex = 4;
            this.mValuesGroupbox.TabStop = false;
            // 
            // mBooleanCheckbox
            // 
            this.mBooleanCheckbox.AutoSize = true;
            this.mBooleanCheckbox.Location = new System.Drawing.Point(259, 19);
            this.mBooleanCheckbox.Name = "mBooleanCheckbox";
            this.mBooleanCheckbox.Size = new System.Drawing.Size(77, 17);
            this.mBooleanCheckbox.TabIndex = 2;
            this.mBooleanCheckbox.Text = "BOOLEAN";
            this.mBooleanCheckbox.UseVisualStyleBackColor = true;
            // 
            // mNumberCheckbox
            // 
            this.mNumberCheckbox.AutoSize = true;
            this.mNumberCheckbox.Location = new System.Drawing.Point(141, 19);
            this.mNumberCheckbox.Name = "mNumberCheckbox";
            this.mNumberCheckbox.Size = new System.Drawing.Size(73, 17);
            this.mNumberCheckbox.TabIndex = 1;
            this.mNumberCheckbox.Text = "NUMBER";
            this.mNumberCheckbox.UseVisualStyleBackColor = true;
            // 
            // mStringCheckbox
            // 
            this.mStringCheckbox.AutoSize = true;
            this.mStringCheckbox.Location = new System.Drawing.Point(23, 19);
            this.mStringCheckbox.Name = "mStringCheckbox";
            this.mStringCheckbox.Size = new System.Drawing.Size(67, 17);
            this.mStringCheckbox.TabIndex = 0;
            this.mStringCheckbox.Text = "STRING";
            this.mStringCheckbox.UseVisualStyleBackColor = true;
            // 
            // mFindStringCombo
            // 
            this.mFindStringCombo.Location = new System.Drawing.Point(78, 9);
            this.mFindStringCombo.MaxDropDownItems = 15;
            this.mFindStringCombo.Name = "mFindStringCombo";
            this.mFindStringCombo.Size = new System.Drawing.Size(432, 21);
            this.mFindStringCombo.TabIndex = 0;
            // 
            // mRegExprHelpBtn
            // 
            this.mRegExprHelpBtn.Location = new System.Drawing.Point(492, 36);
            this.mRegExprHelpBtn.Name = "mRegExprHelpBtn";
            this.mRegExprHelpBtn.Size = new System.Drawing.Size(24, 23);
            this.mRegExprHelpBtn.TabIndex = 5;
            this.mRegExprHelpBtn.Text = "?";
            this.mRegExprHelpBtn.Click += new System.EventHandler(this.mRegExprHelpBtn_Click);
            // 
            // mLimitSearchToCombobox
            // 
            this.mLimitSearchToCombobox.Location = new System.Drawing.Point(136, 180);
            this.mLimitSearchToCombobox.Name = "mLimitSearchToCombobox";
            this.mLimitSearchToCombobox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLimitSearchToCombobox.OcxState")));
            this.mLimitSearchToCombobox.Size = new System.Drawing.Size(240, 19);
            this.mLimitSearchToCombobox.TabIndex = 8;
            // 
            // mOkBtn
            // 
            this.mOkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.mOkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkBtn.Location = new System.Drawing.Point(389, 283);
            this.mOkBtn.Name = "mOkBtn";
            this.mOkBtn.Size = new System.Drawing.Size(105, 23);
            this.mOkBtn.TabIndex = 2;
            this.mOkBtn.Text = "OK_BTN";
            this.mOkBtn.Click += new System.EventHandler(this.mOkBtn_Click);
            // 
            // mCancelBtn
            // 
            this.mCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelBtn.Location = new System.Drawing.Point(500, 283);
            this.mCancelBtn.Name = "mCancelBtn";
            this.mCancelBtn.Size = new System.Drawing.Size(75, 23);
            this.mCancelBtn.TabIndex = 3;
            this.mCancelBtn.Text = "CANCEL";
            // 
            // mHelpBtn
            // 
            this.mHelpBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.mHelpBtn.Location = new System.Drawing.Point(8, 283);
            this.mHelpBtn.Name = "mHelpBtn";
            this.mHelpBtn.Size = new System.Drawing.Size(75, 23);
            this.mHelpBtn.TabIndex = 4;
            this.mHelpBtn.Text = "HELP";
            this.mHelpBtn.Click += new System.EventHandler(this.mHelpBtn_Click);
            // 
            // mMainTabCtrl
            // 
            this.mMainTabCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mMainTabCtrl.Controls.Add(this.mSearchForTabPage);
            this.mMainTabCtrl.Location = new System.Drawing.Point(8, 12);
            this.mMainTabCtrl.Name = "mMainTabCtrl";
            this.mMainTabCtrl.SelectedIndex = 0;
            this.mMainTabCtrl.Size = new System.Drawing.Size(571, 261);
            this.mMainTabCtrl.TabIndex = 0;
            // 
            // mSearchForTabPage
            // 
            this.mSearchForTabPage.Controls.Add(this.mUsePane2Checkbox);
            this.mSearchForTabPage.Controls.Add(this.mLimitSearchToCheckbox);
            this.mSearchForTabPage.Controls.Add(this.mRegExprCheckbox);
            this.mSearchForTabPage.Controls.Add(this.mMatchWholeWordCheckbox);
            this.mSearchForTabPage.Controls.Add(this.mMatchCaseCheckbox);
            this.mSearchForTabPage.Controls.Add(this.mFindLbl);
            this.mSearchForTabPage.Controls.Add(this.mLimitSearchToCombobox);
            this.mSearchForTabPage.Controls.Add(this.mElemToSearchGroupbox);
            this.mSearchForTabPage.Controls.Add(this.mFindStringCombo);
            this.mSearchForTabPage.Controls.Add(this.mRegExprHelpBtn);
            this.mSearchForTabPage.Location = new System.Drawing.Point(4, 22);
            this.mSearchForTabPage.Name = "mSearchForTabPage";
            this.mSearchForTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.mSearchForTabPage.Size = new System.Drawing.Size(563, 235);
            this.mSearchForTabPage.TabIndex = 0;
            this.mSearchForTabPage.Text = "SEARCH FOR";
            this.mSearchForTabPage.UseVisualStyleBackColor = true;
            // 
            // mUsePane2Checkbox
            // 
            this.mUsePane2Checkbox.AutoSize = true;
            this.mUsePane2Checkbox.Location = new System.Drawing.Point(8, 205);
            this.mUsePane2Checkbox.Name = "mUsePane2Checkbox";
            this.mUsePane2Checkbox.Size = new System.Drawing.Size(138, 17);
            this.mUsePane2Checkbox.TabIndex = 9;
            this.mUsePane2Checkbox.Text = "USE FIND RESULTS 2";
            this.mUsePane2Checkbox.UseVisualStyleBackColor = true;
            // 
            // mLimitSearchToCheckbox
            // 
            this.mLimitSearchToCheckbox.AutoSize = true;
            this.mLimitSearchToCheckbox.Location = new System.Drawing.Point(8, 182);
            this.mLimitSearchToCheckbox.Name = "mLimitSearchToCheckbox";
            this.mLimitSearchToCheckbox.Size = new System.Drawing.Size(122, 17);
            this.mLimitSearchToCheckbox.TabIndex = 7;
            this.mLimitSearchToCheckbox.Text = "LIMIT SEARCH TO:";
            this.mLimitSearchToCheckbox.UseVisualStyleBackColor = true;
            this.mLimitSearchToCheckbox.CheckedChanged += new System.EventHandler(this.mLimitSearchToCheckbox_CheckedChanged);
            // 
            // mRegExprCheckbox
            // 
            this.mRegExprCheckbox.AutoSize = true;
            this.mRegExprCheckbox.Location = new System.Drawing.Point(377, 40);
            this.mRegExprCheckbox.Name = "mRegExprCheckbox";
            this.mRegExprCheckbox.Size = new System.Drawing.Size(110, 17);
            this.mRegExprCheckbox.TabIndex = 4;
            this.mRegExprCheckbox.Text = "REGULAR EXPR";
            this.mRegExprCheckbox.UseVisualStyleBackColor = true;
            this.mRegExprCheckbox.CheckedChanged += new System.EventHandler(this.mRegExprCheckbox_CheckedChanged);
            // 
            // mMatchWholeWordCheckbox
            // 
            this.mMatchWholeWordCheckbox.AutoSize = true;
            this.mMatchWholeWordCheckbox.Location = new System.Drawing.Point(198, 40);
            this.mMatchWholeWordCheckbox.Name = "mMatchWholeWordCheckbox";
            this.mMatchWholeWordCheckbox.Size = new System.Drawing.Size(145, 17);
            this.mMatchWholeWordCheckbox.TabIndex = 3;
            this.mMatchWholeWordCheckbox.Text = "MATCH WHOLE WORD";
            this.mMatchWholeWordCheckbox.UseVisualStyleBackColor = true;
            // 
            // mMatchCaseCheckbox
            // 
            this.mMatchCaseCheckbox.AutoSize = true;
            this.mMatchCaseCheckbox.Location = new System.Drawing.Point(78, 40);
            this.mMatchCaseCheckbox.Name = "mMatchCaseCheckbox";
            this.mMatchCaseCheckbox.Size = new System.Drawing.Size(95, 17);
            this.mMatchCaseCheckbox.TabIndex = 2;
            this.mMatchCaseCheckbox.Text = "MATCH CASE";
            this.mMatchCaseCheckbox.UseVisualStyleBackColor = true;
            // 
            // mFindLbl
            // 
            this.mFindLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mFindLbl.AutoSize = true;
            this.mFindLbl.Location = new System.Drawing.Point(37, 12);
            this.mFindLbl.Name = "mFindLbl";
            this.mFindLbl.Size = new System.Drawing.Size(35, 13);
            this.mFindLbl.TabIndex = 1;
            this.mFindLbl.Text = "FIND:";
            // 
            // mTypeNamesCheckbox
            // 
            this.mTypeNamesCheckbox.AutoSize = true;
            this.mTypeNamesCheckbox.Location = new System.Drawing.Point(166, 17);
            this.mTypeNamesCheckbox.Name = "mTypeNamesCheckbox";
            this.mTypeNamesCheckbox.Size = new System.Drawing.Size(95, 17);
            this.mTypeNamesCheckbox.TabIndex = 1;
            this.mTypeNamesCheckbox.Text = "TYPE NAMES";
            this.mTypeNamesCheckbox.UseVisualStyleBackColor = true;
            // 
            // FindDlg
            // 
            this.AcceptButton = this.mOkBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.mCancelBtn;
            this.ClientSize = new System.Drawing.Size(586, 316);
            this.Controls.Add(this.mMainTabCtrl);
            this.Controls.Add(this.mHelpBtn);
            this.Controls.Add(this.mCancelBtn);
            this.Controls.Add(this.mOkBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FIND DIALOG";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FindDlg_HelpRequested);
            this.mElemToSearchGroupbox.ResumeLayout(false);
            this.mElemToSearchGroupbox.PerformLayout();
            this.mValuesGroupbox.ResumeLayout(false);
            this.mValuesGroupbox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLimitSearchToCombobox)).EndInit();
            this.mMainTabCtrl.ResumeLayout(false);
            this.mSearchForTabPage.ResumeLayout(false);
            this.mSearchForTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

        private void mHelpBtn_Click(object sender, EventArgs e)
        {
            TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2430);
        }

        private void mRegExprHelpBtn_Click(object sender, EventArgs e)
        {
            TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2431);
        }

        /// <summary>
        /// Runs before the dialog closes. If the regular-expression option is on and the text is
        /// not a valid expression, it shows the validator's message, returns focus to the text, and
        /// sets DialogResult to None so the dialog stays open and nothing is saved.
        /// </summary>
        private void mOkBtn_Click(object sender, EventArgs e)
        {
            if (this.mRegExprCheckbox.Checked && !Win32Interop.TEFwk.IsValidRegularExpression(this.mFindStringCombo.Text, out string regExprError))
            {
                // The caption is the engine's error string for the invalid-expression code, and
                // the body is the validator's own message.
                MainForm.GetTSEngine().GetErrorString(InvalidRegularExpressionError, out string caption);
                MessageBox.Show(this, regExprError, caption);
                this.mFindStringCombo.Select();
                base.DialogResult = DialogResult.None;
            }
            else
            {
                // The loop starts from the stored mask, so bits that no checkbox maps are kept.
                // Example: stored A|X, where X is unmapped and A is mapped but now unchecked, with
                // mapped B checked, gives B|X.
                uint searchForOptions = this.mConfigFile.Find_SearchForOptions;
                foreach (CheckBoxOptionMapEntry entry in this.mCheckBoxSearchForOptionsMap)
                {
                    if (entry.Checked)
                    {
                        searchForOptions |= entry.mOption;
                    }
                    else
                    {
                        searchForOptions &= ~entry.mOption;
                    }
                }
                this.mConfigFile.Find_SearchForOptions = searchForOptions;
                // The text is saved exactly as typed, with no trimming.
                this.mConfigFile.Find_SearchString = this.mFindStringCombo.Text;
                uint filterOptions = this.mConfigFile.Find_FilterOptions;
                foreach (CheckBoxOptionMapEntry filterEntry in this.mCheckBoxFilterOptionsMap)
                {
                    if (filterEntry.Checked)
                    {
                        filterOptions |= filterEntry.mOption;
                    }
                    else
                    {
                        filterOptions &= ~filterEntry.mOption;
                    }
                }
                this.mConfigFile.Find_FilterOptions = filterOptions;
                this.mConfigFile.Find_UseFindResults2Pane = this.mUsePane2Checkbox.Checked;
                // Persists all the values set above through the config object.
                this.mConfigFile.WriteIfModified();
            }
        }

        /// <summary>
        /// Disabled controls keep their checked state, and mOkBtn_Click still saves them. For
        /// example, with Values off, the string, number and boolean bits are written as they stand.
        /// </summary>
        private void UpdateDimming()
        {
            this.mStringCheckbox.Enabled = this.mValuesCheckbox.Checked;
            this.mNumberCheckbox.Enabled = this.mValuesCheckbox.Checked;
            this.mBooleanCheckbox.Enabled = this.mValuesCheckbox.Checked;
            this.mLimitSearchToCombobox.Enabled = this.mLimitSearchToCheckbox.Checked;
            // Whole-word matching is disabled while the regular-expression option is on.
            this.mMatchWholeWordCheckbox.Enabled = !this.mRegExprCheckbox.Checked;
        }

        private void mValuesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateDimming();
        }

        private void mLimitSearchToCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateDimming();
        }

        private void mRegExprCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateDimming();
        }

        /// <summary>
        /// The event is marked handled so the F1 request goes no further, and it shows the same
        /// topic as the Help button.
        /// </summary>
        private void FindDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            this.mHelpBtn_Click(sender, new EventArgs());
        }
    }
}
