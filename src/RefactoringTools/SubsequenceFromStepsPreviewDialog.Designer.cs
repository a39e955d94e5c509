namespace SeqEdit.RefactoringTools
{
    partial class SubsequenceFromStepsPreviewDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubsequenceFromStepsPreviewDialog));
            this.mHelpButton = new System.Windows.Forms.Button();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mUseCurrentFileCheckbox = new System.Windows.Forms.CheckBox();
            this.mDeleteVariablesCheckbox = new System.Windows.Forms.CheckBox();
            this.mSequenceFileButton = new System.Windows.Forms.Button();
            this.mSequenceFilePathTextbox = new System.Windows.Forms.TextBox();
            this.mSequenceNameTextbox = new System.Windows.Forms.TextBox();
            this.mSequenceNameLabel = new System.Windows.Forms.Label();
            this.mSequenceFilePathLabel = new System.Windows.Forms.Label();
            this.mErrorProviderForPath = new System.Windows.Forms.ErrorProvider(this.components);
            this.mTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.mBrowseToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mSubsequenceGroupbox = new System.Windows.Forms.GroupBox();
            this.mExpressionGroupbox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tsExprTextBox1 = new NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit();
            this.mTreeList = new DevExpress.XtraTreeList.TreeList();
            this.mErrorProviderForName = new System.Windows.Forms.ErrorProvider(this.components);
            this.mContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProviderForPath)).BeginInit();
            this.mSubsequenceGroupbox.SuspendLayout();
            this.mExpressionGroupbox.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tsExprTextBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProviderForName)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mHelpButton
            // 
            this.mHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mHelpButton.Location = new System.Drawing.Point(12, 528);
            this.mHelpButton.Name = "mHelpButton";
            this.mHelpButton.Size = new System.Drawing.Size(75, 23);
            this.mHelpButton.TabIndex = 4;
            this.mHelpButton.Text = "HELP";
            this.mHelpButton.UseVisualStyleBackColor = true;
            this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
            // 
            // mOKButton
            // 
            this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOKButton.Location = new System.Drawing.Point(417, 528);
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.Size = new System.Drawing.Size(75, 23);
            this.mOKButton.TabIndex = 2;
            this.mOKButton.Text = "OK";
            this.mOKButton.UseVisualStyleBackColor = true;
            this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(498, 528);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "CANCEL";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.mUseCurrentFileCheckbox);
            this.groupBox1.Controls.Add(this.mDeleteVariablesCheckbox);
            this.groupBox1.Controls.Add(this.mSequenceFileButton);
            this.groupBox1.Controls.Add(this.mSequenceFilePathTextbox);
            this.groupBox1.Controls.Add(this.mSequenceNameTextbox);
            this.groupBox1.Controls.Add(this.mSequenceNameLabel);
            this.groupBox1.Controls.Add(this.mSequenceFilePathLabel);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(561, 104);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SEQUENCE_OPTIONS";
            // 
            // mUseCurrentFileCheckbox
            // 
            this.mUseCurrentFileCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mUseCurrentFileCheckbox.AutoSize = true;
            this.mUseCurrentFileCheckbox.Checked = true;
            this.mUseCurrentFileCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mUseCurrentFileCheckbox.Location = new System.Drawing.Point(410, 23);
            this.mUseCurrentFileCheckbox.Name = "mUseCurrentFileCheckbox";
            this.mUseCurrentFileCheckbox.Size = new System.Drawing.Size(135, 17);
            this.mUseCurrentFileCheckbox.TabIndex = 2;
            this.mUseCurrentFileCheckbox.Text = "USE_CURRENT_FILE";
            this.mUseCurrentFileCheckbox.UseVisualStyleBackColor = true;
            this.mUseCurrentFileCheckbox.CheckedChanged += new System.EventHandler(this.mUseCurrentFileCheckbox_CheckedChanged);
            // 
            // mDeleteVariablesCheckbox
            // 
            this.mDeleteVariablesCheckbox.AutoSize = true;
            this.mDeleteVariablesCheckbox.Location = new System.Drawing.Point(9, 81);
            this.mDeleteVariablesCheckbox.Name = "mDeleteVariablesCheckbox";
            this.mDeleteVariablesCheckbox.Size = new System.Drawing.Size(133, 17);
            this.mDeleteVariablesCheckbox.TabIndex = 6;
            this.mDeleteVariablesCheckbox.Text = "DELETE_VARIABLES";
            this.mDeleteVariablesCheckbox.UseVisualStyleBackColor = true;
            this.mDeleteVariablesCheckbox.CheckedChanged += new System.EventHandler(this.mDeleteVariablesCheckbox_CheckedChanged);
            // 
            // mSequenceFileButton
            // 
            this.mSequenceFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mSequenceFileButton.Enabled = false;
            this.mSequenceFileButton.Image = ((System.Drawing.Image)(resources.GetObject("mSequenceFileButton.Image")));
            this.mSequenceFileButton.Location = new System.Drawing.Point(515, 50);
            this.mSequenceFileButton.Name = "mSequenceFileButton";
            this.mSequenceFileButton.Size = new System.Drawing.Size(24, 24);
            this.mSequenceFileButton.TabIndex = 5;
            this.mSequenceFileButton.UseVisualStyleBackColor = true;
            this.mSequenceFileButton.Click += new System.EventHandler(this.mSequenceFileButton_Click);
            // 
            // mSequenceFilePathTextbox
            // 
            this.mSequenceFilePathTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSequenceFilePathTextbox.Enabled = false;
            this.mSequenceFilePathTextbox.Location = new System.Drawing.Point(124, 52);
            this.mSequenceFilePathTextbox.Name = "mSequenceFilePathTextbox";
            this.mSequenceFilePathTextbox.Size = new System.Drawing.Size(371, 20);
            this.mSequenceFilePathTextbox.TabIndex = 4;
            this.mSequenceFilePathTextbox.MouseLeave += new System.EventHandler(this.mSequenceFilePathTextbox_MouseLeave);
            this.mSequenceFilePathTextbox.MouseHover += new System.EventHandler(this.mSequenceFilePathTextbox_MouseHover);
            this.mSequenceFilePathTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.mSequenceFilePathTextbox_Validating);
            // 
            // mSequenceNameTextbox
            // 
            this.mSequenceNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSequenceNameTextbox.Location = new System.Drawing.Point(124, 19);
            this.mSequenceNameTextbox.Name = "mSequenceNameTextbox";
            this.mSequenceNameTextbox.Size = new System.Drawing.Size(250, 20);
            this.mSequenceNameTextbox.TabIndex = 1;
            this.mSequenceNameTextbox.MouseLeave += new System.EventHandler(this.mSequenceNameTextbox_MouseLeave);
            this.mSequenceNameTextbox.MouseHover += new System.EventHandler(this.mSequenceNameTextbox_MouseHover);
            this.mSequenceNameTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.mSequenceNameTextbox_Validating);
            // 
            // mSequenceNameLabel
            // 
            this.mSequenceNameLabel.AutoSize = true;
            this.mSequenceNameLabel.Location = new System.Drawing.Point(6, 22);
            this.mSequenceNameLabel.Name = "mSequenceNameLabel";
            this.mSequenceNameLabel.Size = new System.Drawing.Size(103, 13);
            this.mSequenceNameLabel.TabIndex = 0;
            this.mSequenceNameLabel.Text = "SEQUENCE_NAME";
            // 
            // mSequenceFilePathLabel
            // 
            this.mSequenceFilePathLabel.AutoSize = true;
            this.mSequenceFilePathLabel.Location = new System.Drawing.Point(6, 56);
            this.mSequenceFilePathLabel.Name = "mSequenceFilePathLabel";
            this.mSequenceFilePathLabel.Size = new System.Drawing.Size(129, 13);
            this.mSequenceFilePathLabel.TabIndex = 3;
            this.mSequenceFilePathLabel.Text = "SEQUENCE_FILE_PATH";
            // 
            // mErrorProviderForPath
            // 
            this.mErrorProviderForPath.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.mErrorProviderForPath.ContainerControl = this;
            // 
            // mSubsequenceGroupbox
            // 
            this.mSubsequenceGroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSubsequenceGroupbox.Controls.Add(this.mExpressionGroupbox);
            this.mSubsequenceGroupbox.Controls.Add(this.mTreeList);
            this.mSubsequenceGroupbox.Location = new System.Drawing.Point(12, 122);
            this.mSubsequenceGroupbox.Name = "mSubsequenceGroupbox";
            this.mSubsequenceGroupbox.Size = new System.Drawing.Size(561, 400);
            this.mSubsequenceGroupbox.TabIndex = 1;
            this.mSubsequenceGroupbox.TabStop = false;
            this.mSubsequenceGroupbox.Text = "SUBSEQUENCE";
            // 
            // mExpressionGroupbox
            // 
            this.mExpressionGroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mExpressionGroupbox.Controls.Add(this.panel1);
            this.mExpressionGroupbox.Location = new System.Drawing.Point(6, 290);
            this.mExpressionGroupbox.Name = "mExpressionGroupbox";
            this.mExpressionGroupbox.Size = new System.Drawing.Size(549, 104);
            this.mExpressionGroupbox.TabIndex = 2;
            this.mExpressionGroupbox.TabStop = false;
            this.mExpressionGroupbox.Text = "SELECT_REFERENCE_TEXT";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.tsExprTextBox1);
            this.panel1.Location = new System.Drawing.Point(3, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(540, 81);
            this.panel1.TabIndex = 1;
            // 
            // tsExprTextBox1
            // 
            this.tsExprTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsExprTextBox1.Location = new System.Drawing.Point(0, 0);
            this.tsExprTextBox1.Name = "tsExprTextBox1";
            this.tsExprTextBox1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("tsExprTextBox1.OcxState")));
            this.tsExprTextBox1.Size = new System.Drawing.Size(540, 81);
            this.tsExprTextBox1.TabIndex = 0;
            this.tsExprTextBox1.Enter += new System.EventHandler(this.tsExprTextBox1_Enter);
            this.tsExprTextBox1.Validating += new System.ComponentModel.CancelEventHandler(this.tsExprTextBox1_Validating);
            // 
            // mTreeList
            // 
            this.mTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTreeList.Location = new System.Drawing.Point(9, 19);
            this.mTreeList.Name = "mTreeList";
            this.mTreeList.OptionsBehavior.Editable = false;
            this.mTreeList.OptionsBehavior.ImmediateEditor = false;
            this.mTreeList.OptionsMenu.EnableColumnMenu = false;
            this.mTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.mTreeList.OptionsView.ShowCheckBoxes = true;
            this.mTreeList.OptionsView.ShowHorzLines = false;
            this.mTreeList.OptionsView.ShowIndicator = false;
            this.mTreeList.Size = new System.Drawing.Size(543, 270);
            this.mTreeList.TabIndex = 1;
            this.mTreeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.mTreeList_NodeCellStyle);
            this.mTreeList.AfterExpand += new DevExpress.XtraTreeList.NodeEventHandler(this.mTreeList_AfterExpand);
            this.mTreeList.BeforeCheckNode += new DevExpress.XtraTreeList.CheckNodeEventHandler(this.mTreeList_BeforeCheckNode);
            this.mTreeList.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.mTreeList_AfterCheckNode);
            this.mTreeList.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.mTreeList_FocusedNodeChanged);
            this.mTreeList.CustomDrawNodeCheckBox += new DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventHandler(this.mTreeList_CustomDrawNodeCheckBox);
            this.mTreeList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mTreeList_KeyDown);
            this.mTreeList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mTreeList_MouseClick);
            // 
            // mErrorProviderForName
            // 
            this.mErrorProviderForName.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.mErrorProviderForName.ContainerControl = this;
            // 
            // mContextMenuStrip
            // 
            this.mContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mContextMenuStrip.Name = "mContextMenuStrip";
            this.mContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.mContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mContextMenuStrip_ItemClicked);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.mCancelButton);
            this.panel2.Controls.Add(this.mHelpButton);
            this.panel2.Controls.Add(this.mSubsequenceGroupbox);
            this.panel2.Controls.Add(this.mOKButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(585, 563);
            this.panel2.TabIndex = 5;
            // 
            // SubsequenceFromStepsPreviewDialog
            // 
            this.AcceptButton = this.mOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(585, 563);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(601, 596);
            this.Name = "SubsequenceFromStepsPreviewDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CREATE_SUBSEQUENCE";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SubsequenceFromStepsPreviewDialog_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SubsequenceFromStepsPreviewDialog_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProviderForPath)).EndInit();
            this.mSubsequenceGroupbox.ResumeLayout(false);
            this.mExpressionGroupbox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tsExprTextBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProviderForName)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button mHelpButton;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox mSequenceNameTextbox;
        private System.Windows.Forms.Label mSequenceNameLabel;
        private System.Windows.Forms.Label mSequenceFilePathLabel;
        private System.Windows.Forms.Button mSequenceFileButton;
        private System.Windows.Forms.TextBox mSequenceFilePathTextbox;
        private System.Windows.Forms.ErrorProvider mErrorProviderForPath;
        private System.Windows.Forms.ToolTip mTooltip;
        private System.Windows.Forms.CheckBox mUseCurrentFileCheckbox;
        private System.Windows.Forms.CheckBox mDeleteVariablesCheckbox;
        private System.Windows.Forms.ToolTip mBrowseToolTip;
        private System.Windows.Forms.GroupBox mSubsequenceGroupbox;
        private System.Windows.Forms.GroupBox mExpressionGroupbox;
        private NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit tsExprTextBox1;
        private DevExpress.XtraTreeList.TreeList mTreeList;
        private System.Windows.Forms.ErrorProvider mErrorProviderForName;
        private System.Windows.Forms.ContextMenuStrip mContextMenuStrip;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
    }
}
