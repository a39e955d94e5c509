/*
 * Lets a user set where a sequence call's file comes from, using three editors placed on top of
 * each other: a path picker, an expression box and a read-only message panel. Only one of them is
 * visible at a time. Initialize must be called first. It stores the settings panel, sets up the
 * file dialog and expression checking, moves the expression box, message panel and expression
 * label onto the path control's and path label's positions, and binds both editors to their
 * property specifiers. After that, each RefreshContents call reads the settings panel's flags to
 * choose the label texts and the visible editor, resizes the control to fit that editor, and
 * reloads both editors' values.
 */
using System.Windows.Forms;
using System.ComponentModel;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for SeqCallFileControl.
    /// </summary>
    public class SeqCallFileControl : UserControl
    {
        /// <summary>
        /// Null until Initialize runs; RefreshContents dereferences it right away, so calling
        /// RefreshContents earlier throws.
        /// </summary>
        StepSequenceModuleSettingsCtrl mSettingsPanel;
        /// <summary>
        /// The editor RefreshContents leaves visible; its height decides this control's height.
        /// </summary>
        Control mVisibleControl;
        PathControl mPathControl;
        TSExprTextBox mExprTextBox;
        private Panel mMessageFilePanel;
        TSTextBox mMessageFileTextBox;
        TSTextBoxContainer mMessageFileTextBoxContainer;
        TSTextBox mMessageFileAbsPathTextBox;
        TSTextBoxContainer mMessageFileAbsPathTextBoxContainer;
        TSLabel mPathLabel;
        TSLabel mPathExprLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SeqCallFileControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallFileControl));
            this.mPathControl = new PathControl();
            this.mExprTextBox = new TSExprTextBox();
            this.mMessageFilePanel = new System.Windows.Forms.Panel();
            this.mMessageFileAbsPathTextBox = new TSTextBox();
            this.mMessageFileAbsPathTextBoxContainer = new TSTextBoxContainer();
            this.mMessageFileTextBox = new TSTextBox();
            this.mMessageFileTextBoxContainer = new TSTextBoxContainer();
            this.mPathLabel = new TSLabel();
            this.mPathExprLabel = new TSLabel();
            ((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).BeginInit();
            this.mMessageFilePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mPathControl
            // 
            this.mPathControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mPathControl.BackColor = System.Drawing.Color.Transparent;
            this.mPathControl.CommandDescription = "CHANGE_FILE";
            this.mPathControl.HighlightNonDefaultValues = false;
            this.mPathControl.Location = new System.Drawing.Point(140, 4);
            this.mPathControl.MRULookupString = "_SequenceAdp_MRUList";
            this.mPathControl.Name = "mPathControl";
            this.mPathControl.ReadOnly = false;
            this.mPathControl.RelativePath = "";
            this.mPathControl.Size = new System.Drawing.Size(364, 43);
            this.mPathControl.TabIndex = 0;
            this.mPathControl.UseProcessModelMRUList = false;
            // 
            // mExprTextBox
            // 
            this.mExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mExprTextBox.CommandDescription = "CHANGE_FILE";
            this.mExprTextBox.DisplayString = "";
            this.mExprTextBox.Location = new System.Drawing.Point(140, 56);
            this.mExprTextBox.Name = "mExprTextBox";
            this.mExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mExprTextBox.OcxState")));
            this.mExprTextBox.Size = new System.Drawing.Size(364, 19);
            this.mExprTextBox.TabIndex = 1;
            // 
            // mMessageFilePanel
            // 
            this.mMessageFilePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mMessageFilePanel.Controls.Add(this.mMessageFileAbsPathTextBoxContainer);
            this.mMessageFilePanel.Controls.Add(this.mMessageFileTextBoxContainer);
            this.mMessageFilePanel.Location = new System.Drawing.Point(140, 84);
            this.mMessageFilePanel.Name = "mMessageFilePanel";
            this.mMessageFilePanel.Size = new System.Drawing.Size(364, 43);
            this.mMessageFilePanel.TabIndex = 2;
            // 
            // mMessageFileAbsPathTextBox
            // 
            this.mMessageFileAbsPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mMessageFileAbsPathTextBox.Location = new System.Drawing.Point(0, 21);
            this.mMessageFileAbsPathTextBox.MaxLength = 0;
            this.mMessageFileAbsPathTextBox.Name = "mMessageFileAbsPathTextBox";
            this.mMessageFileAbsPathTextBox.ReadOnly = true;
            this.mMessageFileAbsPathTextBox.Size = new System.Drawing.Size(364, 20);
            this.mMessageFileAbsPathTextBox.TabIndex = 1;
            // 
            // mMessageFileAbsPathTextBoxContainer
            // 
            this.mMessageFileAbsPathTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mMessageFileAbsPathTextBoxContainer.Location = new System.Drawing.Point(0, 21);
            this.mMessageFileAbsPathTextBoxContainer.Name = "mMessageFileAbsPathTextBoxContainer";
            this.mMessageFileAbsPathTextBoxContainer.Size = new System.Drawing.Size(364, 20);
            this.mMessageFileAbsPathTextBoxContainer.TabIndex = 1;
            this.mMessageFileAbsPathTextBoxContainer.ChildControl = this.mMessageFileAbsPathTextBox;
            // 
            // mMessageFileTextBox
            // 
            this.mMessageFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mMessageFileTextBox.DisplayString = "";
            this.mMessageFileTextBox.Location = new System.Drawing.Point(0, 0);
            this.mMessageFileTextBox.MaxLength = 0;
            this.mMessageFileTextBox.Name = "mMessageFileTextBox";
            this.mMessageFileTextBox.ReadOnly = true;
            this.mMessageFileTextBox.Size = new System.Drawing.Size(364, 20);
            this.mMessageFileTextBox.TabIndex = 0;
            this.mMessageFileTextBox.Text = "CURRENT_SEQUENCE_FILE";
            // 
            // mMessageFileTextBoxContainer
            // 
            this.mMessageFileTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mMessageFileTextBoxContainer.Location = new System.Drawing.Point(0, 0);
            this.mMessageFileTextBoxContainer.Name = "mMessageFileTextBoxContainer";
            this.mMessageFileTextBoxContainer.Size = new System.Drawing.Size(364, 20);
            this.mMessageFileTextBoxContainer.TabIndex = 0;
            this.mMessageFileTextBoxContainer.ChildControl = this.mMessageFileTextBox;
            // 
            // mPathLabel
            // 
            this.mPathLabel.Location = new System.Drawing.Point(4, 4);
            this.mPathLabel.Name = "mPathLabel";
            this.mPathLabel.Size = new System.Drawing.Size(95, 13);
            this.mPathLabel.TabIndex = 3;
            this.mPathLabel.Text = "FILE_PATHNAME";
            // 
            // mPathExprLabel
            // 
            this.mPathExprLabel.Location = new System.Drawing.Point(4, 60);
            this.mPathExprLabel.Name = "mPathExprLabel";
            this.mPathExprLabel.Size = new System.Drawing.Size(129, 13);
            this.mPathExprLabel.TabIndex = 4;
            this.mPathExprLabel.Text = "FILE_PATHREFERENCE";
            // 
            // SeqCallFileControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mPathExprLabel);
            this.Controls.Add(this.mPathLabel);
            this.Controls.Add(this.mMessageFilePanel);
            this.Controls.Add(this.mExprTextBox);
            this.Controls.Add(this.mPathControl);
            this.DoubleBuffered = true;
            this.Name = "SeqCallFileControl";
            this.Size = new System.Drawing.Size(508, 132);
            ((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).EndInit();
            this.mMessageFilePanel.ResumeLayout(false);
            this.mMessageFilePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Browsable(false) keeps the property out of the designer's property grid.
        /// </summary>
        [Browsable(false)]
        public PathControl PathControl
        {
            get { return mPathControl; }
        }

        [Browsable(false)]
        public TSExprTextBox ExprTextBox
        {
            get { return mExprTextBox; }
        }

        /// <summary>
        /// Only the path control and the expression box are switched; the message panel is left as
        /// it is.
        /// </summary>
        public void EnableControls(bool enabled)
        {
            PathControl.Enabled = enabled;
            ExprTextBox.Enabled = enabled;
        }

        internal void Initialize(StepSequenceModuleSettingsCtrl panel)
        {
            mSettingsPanel = panel;
            // Builds the dialog filter as alternating "label|pattern" parts: a translated
            // sequence-file label with *.seq, then a translated all-files label with *.*, closed
            // by "||".
            string mayAllFileTypeString = mSettingsPanel.Translator.Translate("SEQUENCE_FILES", "COMMON_DLG");
            mayAllFileTypeString += " (*.seq)|*.seq|";
            mayAllFileTypeString += mSettingsPanel.Translator.Translate("ALL_FILES", "COMMON_DLG");
            mayAllFileTypeString += " (*.*)|*.*||";

            this.PathControl.BrowseButtonToolTip = mSettingsPanel.Translator.Translate("BROWSE_BUTTON_TOOLTIP");
            this.PathControl.FileDialogOptions.Title = mSettingsPanel.Translator.Translate("SELECT_FILE_DLG_TITLE", "SEQUENCING ADAPTER");
            this.PathControl.FileDialogOptions.DefaultExt = "seq";
            this.PathControl.FileDialogOptions.Filter = mayAllFileTypeString;
            this.PathControl.FileDialogOptions.FileMustExist = true;
            
            this.PathControl.AddWorkspaceFiles = true;
            this.PathControl.WorkspaceFilter = "seq";
            this.PathControl.AddOpenSequenceFiles = true;

            mExprTextBox.ErrorCheck = NationalInstruments.TestStand.Interop.UI.ErrorCheck.AsType;
            mExprTextBox.RequiredTypes = 28;
            // Stacks the expression box and message panel on the path control's spot, so switching
            // editors needs only a change of visibility.
            mExprTextBox.Location = mPathControl.Location;
            mMessageFilePanel.Location = mPathControl.Location;
            mPathExprLabel.Location = mPathLabel.Location;
            // Starting height fits the path control: with its designer height of 43 this gives 48.
            this.Height = mPathControl.Height+5;

            // Ties each editor to its own stored property, so RefreshControlValue in
            // RefreshContents loads the matching value.
            mPathControl.PropertySpecifier = SequenceCallModuleCollection.SequenceFilePathSpecifier;
            mExprTextBox.PropertySpecifier = SequenceCallModuleCollection.SequenceFilePathExprSpecifier;
        }

        public void RefreshContents()
        {
            // Kept in a local because the current-file branch below shows its Path.
            NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile = mSettingsPanel.SelectedSteps.EditManager.EditContext.SequenceFile;
            mPathControl.CurrentSequenceFile = sequenceFile;
            this.mExprTextBox.Context = mSettingsPanel.SelectedSteps.EditManager.EditContext as NationalInstruments.TestStand.Interop.API.PropertyObject;
            // Picks one of four label pairs: remote or local, and within each a client wording
            // when no background work is running and the model is used, else a file wording.
            if (mSettingsPanel.UsesRemoteExecution)
            {
                if (!mSettingsPanel.BackgroundWorkerIsRunning && mSettingsPanel.UsesModel)
                {
                    mPathLabel.Text = mSettingsPanel.Translator.Translate("CLIENT_PATHNAMEREMOTE");
                    mPathExprLabel.Text = mSettingsPanel.Translator.Translate("CLIENT_PATHREMOTE");
                }
                else
                {
                    mPathLabel.Text = mSettingsPanel.Translator.Translate("FILE_PATHNAMEREMOTE");
                    mPathExprLabel.Text = mSettingsPanel.Translator.Translate("FILE_PATHREMOTE");
                }
            }
            else
            {
                if (!mSettingsPanel.BackgroundWorkerIsRunning && mSettingsPanel.UsesModel)
                {
                    mPathLabel.Text = mSettingsPanel.Translator.Translate("CLIENT_PATHNAME");
                    mPathExprLabel.Text = mSettingsPanel.Translator.Translate("CLIENT_PATHREFERENCE");
                }
                else
                {
                    mPathLabel.Text = mSettingsPanel.Translator.Translate("FILE_PATHNAME");
                    mPathExprLabel.Text = mSettingsPanel.Translator.Translate("FILE_PATHREFERENCE");
                }
            }
            // The else branches show MULTIPLE_VALUES and clear the absolute path when neither
            // current-file flag holds, or when neither expression flag holds.
            if (mSettingsPanel.UsesCurrentFile)
            {
                mVisibleControl = mMessageFilePanel;
                this.mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("CURRENT_SEQUENCE_FILE");
                this.mMessageFileAbsPathTextBox.Text = sequenceFile.Path;
            }
            else if (mSettingsPanel.DoesNotUseCurrentFile)
            {
                if (mSettingsPanel.IsSpecifiedByExpression)
                {
                    mVisibleControl = mExprTextBox;
                }
                else if (mSettingsPanel.IsNotSpecifiedByExpression)
                {
                    mVisibleControl = mPathControl;
                }
                else
                {
                    mVisibleControl = mMessageFilePanel;
                    this.mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("MULTIPLE_VALUES");
                    this.mMessageFileAbsPathTextBox.Text = "";
                }
            }
            else
            {
                mVisibleControl = mMessageFilePanel;
                this.mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("MULTIPLE_VALUES");
                this.mMessageFileAbsPathTextBox.Text = "";
            }
            // Sizes the control to the chosen editor, e.g. 43+5 = 48 for the path control or 19+5
            // = 24 for the expression box.
            this.Height = mVisibleControl.Height+5;
            mPathControl.Visible = mVisibleControl == mPathControl;
            mExprTextBox.Visible = mVisibleControl == mExprTextBox;
            mMessageFilePanel.Visible = mVisibleControl == mMessageFilePanel;
            // Label choice follows IsSpecifiedByExpression rather than the visible editor, so the
            // message-panel cases show the path label unless that flag is true.
            mPathExprLabel.Visible = mSettingsPanel.IsSpecifiedByExpression;
            mPathLabel.Visible = !mPathExprLabel.Visible;
            // Both editors reload even while hidden, so whichever one is shown later already holds
            // the current value.
            mPathControl.RefreshControlValue();
            mExprTextBox.RefreshControlValue();
        }
    }
}
