/*
 * Lets a user pick the sequence that the selected sequence-call steps run, either from a combo box
 * listing a sequence file's sequences or through an expression box, and shows the picked
 * sequence's comment underneath. Initialize must run first, because it stores the settings panel
 * that supplies translation, the selected steps, the file lookups and the mode flags.
 * RefreshContents then chooses which of three stacked input controls is visible, refills the combo
 * box when no background worker is running, and ends in RefreshComments. Committing a combo value
 * reruns RefreshComments, and hovering over the comment box shows its full text as a tooltip when
 * it is too long to fit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Utility;

namespace SeqEdit
{
    public class SeqCallSequenceControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;

        TSLabel mLabel;
        TSComboBox mComboBox;
        TSExprTextBox mExprTextBox;
        TextBox mMessageTextBox;
        TSLabel mSeqCommentLabel;
        TSTextBox mSeqCommentTextBox;
        ToolTip toolTip1;

        [Browsable(false)]
        public TSComboBox ComboBox { get { return mComboBox; } }
        [Browsable(false)]
        public TSExprTextBox ExprTextBox { get { return mExprTextBox; } }
        [Browsable(false)]
        public TSTextBox CommentTextBox { get { return mSeqCommentTextBox; } }

        /// <summary>
        /// Set only by Initialize; every method except EnableControls dereferences it, so
        /// Initialize must precede RefreshContents and any event handler.
        /// </summary>
        private StepSequenceModuleSettingsCtrl mSettingsPanel;

        public SeqCallSequenceControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallSequenceControl));
            this.mExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mMessageTextBox = new System.Windows.Forms.TextBox();
            this.mSeqCommentLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mSeqCommentTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mSeqCommentTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mExprTextBox
            // 
            this.mExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mExprTextBox.CommandDescription = "CHANGE_SEQUENCE";
            this.mExprTextBox.DisplayString = "";
            this.mExprTextBox.Location = new System.Drawing.Point(140, 68);
            this.mExprTextBox.Name = "mExprTextBox";
            this.mExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mExprTextBox.OcxState")));
            this.mExprTextBox.Size = new System.Drawing.Size(314, 19);
            this.mExprTextBox.TabIndex = 2;
            // 
            // mComboBox
            // 
            this.mComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mComboBox.CommandDescription = "CHANGE_SEQUENCE";
            this.mComboBox.HighlightNonDefaultValues = false;
            this.mComboBox.Location = new System.Drawing.Point(140, 4);
            this.mComboBox.Name = "mComboBox";
            this.mComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mComboBox.OcxState")));
            this.mComboBox.Size = new System.Drawing.Size(314, 19);
            this.mComboBox.TabIndex = 1;
            this.mComboBox.CommittedValue += new System.EventHandler(this.mComboBox_CommittedValue);
            // 
            // mLabel
            // 
            this.mLabel.Location = new System.Drawing.Point(4, 6);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(103, 13);
            this.mLabel.TabIndex = 0;
            this.mLabel.Text = "SEQUENCE_NAME";
            // 
            // mMessageTextBox
            // 
            this.mMessageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mMessageTextBox.Location = new System.Drawing.Point(140, 93);
            this.mMessageTextBox.Name = "mMessageTextBox";
            this.mMessageTextBox.ReadOnly = true;
            this.mMessageTextBox.Size = new System.Drawing.Size(314, 20);
            this.mMessageTextBox.TabIndex = 3;
            // 
            // mSeqCommentLabel
            // 
            this.mSeqCommentLabel.Location = new System.Drawing.Point(4, 33);
            this.mSeqCommentLabel.Name = "mSeqCommentLabel";
            this.mSeqCommentLabel.Size = new System.Drawing.Size(127, 13);
            this.mSeqCommentLabel.TabIndex = 4;
            this.mSeqCommentLabel.Text = "SEQUENCE_COMMENT";
            // 
            // mSeqCommentTextBox
            // 
            this.mSeqCommentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mSeqCommentTextBox.HighlightNonDefaultValues = false;
            this.mSeqCommentTextBox.Location = new System.Drawing.Point(140, 30);
            this.mSeqCommentTextBox.MaxLength = 0;
            this.mSeqCommentTextBox.Name = "mSeqCommentTextBox";
            this.mSeqCommentTextBox.ReadOnly = true;
            this.mSeqCommentTextBox.Size = new System.Drawing.Size(314, 20);
            this.mSeqCommentTextBox.TabIndex = 5;
            this.mSeqCommentTextBox.MouseEnter += new System.EventHandler(this.mSeqCommentTextBox_MouseEnter);
            // 
            // mSeqCommentTextBoxContainer
            // 
            this.mSeqCommentTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mSeqCommentTextBoxContainer.Location = new System.Drawing.Point(140, 30);
            this.mSeqCommentTextBoxContainer.Name = "mSeqCommentTextBoxContainer";
            this.mSeqCommentTextBoxContainer.Size = new System.Drawing.Size(314, 20);
            this.mSeqCommentTextBoxContainer.TabIndex = 5;
            this.mSeqCommentTextBoxContainer.ChildControl = this.mSeqCommentTextBox;
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 5000;
            this.toolTip1.AutoPopDelay = 32000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 1;
            this.toolTip1.ShowAlways = true;
            // 
            // SeqCallSequenceControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mSeqCommentTextBoxContainer);
            this.Controls.Add(this.mSeqCommentLabel);
            this.Controls.Add(this.mMessageTextBox);
            this.Controls.Add(this.mExprTextBox);
            this.Controls.Add(this.mComboBox);
            this.Controls.Add(this.mLabel);
            this.DoubleBuffered = true;
            this.Name = "SeqCallSequenceControl";
            this.Size = new System.Drawing.Size(457, 124);
            ((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mComboBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // Returns the currently shown control.  Used to make sure the right control appears after a browse.
        Control mVisibleControl;

        /// <summary>
        /// The message box and the labels are left as they are; only the three editable controls
        /// follow the flag.
        /// </summary>
        public void EnableControls(bool enabled)
        {
            ComboBox.Enabled = enabled;
            ExprTextBox.Enabled = enabled;
            CommentTextBox.Enabled = enabled;
        }

        internal void Initialize(StepSequenceModuleSettingsCtrl stepSettingsPanel)
        {
            mSettingsPanel = stepSettingsPanel;

            mMessageTextBox.Text = mSettingsPanel.Translator.Translate("MULTIPLE_VALUES");
            mExprTextBox.ErrorCheck = ErrorCheck.TS_ErrorCheck_OnFocusLost;
            mExprTextBox.RequiredTypes = 4;

            // All other controls will use these properties.
            mExprTextBox.Location = mComboBox.Location;
            // Moving both boxes onto the combo's position stacks the three inputs in one slot, and
            // RefreshContents keeps exactly one of them visible.
            mMessageTextBox.Location = mComboBox.Location;
            // Only a provisional height, since RefreshContents replaces it on every refresh.
            this.Height = mComboBox.Height + 4; // Arbitrary tightening

            // The combo and the expression box edit the same sequence-name property, so either one
            // can display and commit the value.
            mComboBox.PropertySpecifier = SequenceCallModuleCollection.SequenceNameSpecifier;
            mExprTextBox.PropertySpecifier = SequenceCallModuleCollection.SequenceNameSpecifier;
            mSeqCommentTextBox.PropertySpecifier = SequenceCallModuleCollection.SequenceCommentSpecifier;
        }
        public void RefreshContents()
        {
            // The as cast leaves the context null when the edit context is not a PropertyObject.
            mExprTextBox.Context = SelectedSteps.EditManager.EditContext as PropertyObject;
            mLabel.Text = mSettingsPanel.Translator.Translate("SEQUENCE_NAME");
            mSeqCommentLabel.Text = mSettingsPanel.Translator.Translate("SEQUENCE_COMMENT");

            // Entry-point wording is used only in model mode, and not while the worker runs
            // because the mode flags may not be settled yet.
            if ((!mSettingsPanel.BackgroundWorkerIsRunning) && (mSettingsPanel.UsesModel))
            {
                mLabel.Text = mSettingsPanel.Translator.Translate("ENTRY_POINT");
                mSeqCommentLabel.Text = mSettingsPanel.Translator.Translate("ENTRY_POINT_COMMENT");
            }

            // When both flags are false, for example because the selected steps disagree, neither
            // input is shown and the message box takes the slot.
            if (mSettingsPanel.IsSpecifiedByExpression)
                mVisibleControl = mExprTextBox;
            else if (mSettingsPanel.IsNotSpecifiedByExpression)
                mVisibleControl = mComboBox;
            else
                mVisibleControl = mMessageTextBox;

            mComboBox.Visible = mVisibleControl == mComboBox;
            mExprTextBox.Visible = mVisibleControl == mExprTextBox;
            mMessageTextBox.Visible = mVisibleControl == mMessageTextBox;
            // The comment row belongs only to the combo view; an expression or mixed selection
            // names no single sequence whose comment could be shown.
            mSeqCommentTextBox.Visible = mVisibleControl == mComboBox;
            mSeqCommentLabel.Visible = mVisibleControl == mComboBox;

            // With the designer heights this gives 19 + 20 + 15 = 54 pixels.
            this.Height = mVisibleControl.Height + mSeqCommentTextBox.Height + 15; // 4 + 11 from designer 

            // While the worker runs the combo keeps its previous items rather than querying the
            // engine.
            if (!mSettingsPanel.BackgroundWorkerIsRunning)
            {
                FillComboBox();
            }

            // This check sees the text from before the combo refreshes below; RefreshComments
            // repeats it with the refreshed text.
            if (String.IsNullOrEmpty(ComboBox.Text))
            {
                mSeqCommentLabel.Visible = false;
                mSeqCommentTextBox.Visible = false;
            }

            mComboBox.RefreshControlValue();
            mExprTextBox.RefreshControlValue();
            RefreshComments();
        }

        /// <summary>
        /// Visibility is recomputed before the text so that a combo commit alone can also show or
        /// hide the comment row.
        /// </summary>
        void RefreshComments()
        {
            mSeqCommentTextBox.Visible = mVisibleControl == mComboBox;
            mSeqCommentLabel.Visible = mVisibleControl == mComboBox;

            if (String.IsNullOrEmpty(ComboBox.Text))
            {
                mSeqCommentLabel.Visible = false;
                mSeqCommentTextBox.Visible = false;
            }

            if (!mSettingsPanel.BackgroundWorkerIsRunning)
            {
                // A name that does not resolve to a sequence clears the comment instead of showing
                // a stale one; during a worker run the text is left untouched.
                if (mSettingsPanel.SequenceNotFound())
                    mSeqCommentTextBox.Text = "";
                else
                    mSeqCommentTextBox.RefreshControlValue();
            }
        }

        private StepCollection SelectedSteps
        {
            get { return mSettingsPanel.SelectedSteps; }
        }

        /// <summary>
        /// Rebuilds the combo list from the model file in model mode, or otherwise from the step's
        /// own sequence file; with neither flag set, or a null file, the list stays empty.
        /// </summary>
        private void FillComboBox()
        {
            // Mask tested against each sequence's property flags; any set bit counts as hidden.
            const int HiddenFlags = 0x18;
            SequenceFile sequenceFile = null;

            bool usesModel = mSettingsPanel.UsesModel;
            bool doesNotUseModel = mSettingsPanel.DoesNotUseModel;

            // Retrieve the sequence files from TestStand.  But only if we are in a state to get this information
            // When the object is clkear the background worker will try to update the controls where we try and pull object the TSAPI.
            // This would deadlock the system until the worker finished.
            if (usesModel)
            {
                sequenceFile = mSettingsPanel.GetModelSequenceFile();
            }
            else if (doesNotUseModel)
            {
                sequenceFile = mSettingsPanel.GetSequenceFile();
            }

            mComboBox.Items.Clear();
            if (sequenceFile != null)
            {
                // Sealed counts only together with Locked, so a sealed but unlocked file still
                // lists hidden sequences when they are shown.
                bool isSealed = (sequenceFile.AsPropertyObjectFile().Protection == (int)PropertyObjectProtections.PropObjectProtection_Sealed) && sequenceFile.AsPropertyObjectFile().Locked;
                bool showHiddenSteps = MainForm.GetTSEngine().ShowHiddenProperties;

                // For each sequence in the Sequence File that TS returned just add the sequence to the combo box.  
                int numSeqs = sequenceFile.NumSequences;
                for (int i = 0; i < numSeqs; i++)
                {
                    // Example: in model mode a hidden entry point in a sealed, locked model file
                    // is left out even with ShowHiddenProperties on, while a visible setup/cleanup
                    // sequence is listed.
                    Sequence sequence = sequenceFile.GetSequence(i);

                    // Check to make sure the sequence is not hidden or at least we can see hidden sequences and this file is not sealed and locked.
                    bool isHidden = (sequence.AsPropertyObject().GetFlags("", 0) & HiddenFlags) != 0;

                    // If we are in Model mode check to make sure the sequence is an Entry Point or a Setup and Cleanup sequence.
                    bool canInsertSequence = ((!usesModel || sequence.Type == SequenceTypes.TS_SequenceType_Entrypoint ||
                        sequence.Type == SequenceTypes.TS_SequenceType_Setup_Cleanup));


                    // MainSequences and Other Supporting sequences can only be called from with the file they are in.
                    // So if we are in Model mode there is no point in adding a not-callable sequence.
                    // Same deal with hidden sequences in a sealed, locked file.  The UF is going to prevent
                    // users from viewings hidden sequnece in a sealed-locked file.
                    // However, the user may still want to edit a SealedLock file and may want to see the hidden
                    // steps so don't hide the sequence from the user.
                    if (canInsertSequence && (!isHidden || (showHiddenSteps && !isSealed)))
                        mComboBox.Items.InsertItem(-1, new TSComboBoxItem(sequence.Name));
                }
            }
        }

        // Needed to make the default values of the comment look like non-highlighted.
        TSTextBoxContainer mSeqCommentTextBoxContainer;

        /// <summary>
        /// Runs on each hover, so the tooltip always reflects the current comment text.
        /// </summary>
        private void mSeqCommentTextBox_MouseEnter(object sender, EventArgs e)
        {
            //Remove any tool tip if any already exists 
          {
                // Clearing first means a short comment shows no tooltip left over from an earlier
                // long one.
                toolTip1.RemoveAll();
            }

            //Measure string with the font used on the form  
           {
                // The text is measured as a single line in the box's own font, matching how the
                // one-line box renders it.
                mWidthOfCommentInPixel = System.Windows.Forms.TextRenderer.MeasureText(mSeqCommentTextBox.Text, mSeqCommentTextBox.Font);
            }
            //Show tool tip if needed 
            {
                if (mWidthOfCommentInPixel.Width > mSeqCommentTextBox.Width)
                    {
                    toolTip1.SetToolTip(
                        mSeqCommentTextBox,
                        mSeqCommentTextBox.Text);
                }
            }
        }
        /// <summary>
        /// Holds the whole measured Size; only its Width is compared.
        /// </summary>
        Size mWidthOfCommentInPixel;

        /// <summary>
        /// Keeps the comment in step with the newly chosen sequence without a full RefreshContents.
        /// </summary>
        private void mComboBox_CommittedValue(object sender, EventArgs e)
        {
            RefreshComments();
        }


    }
}
