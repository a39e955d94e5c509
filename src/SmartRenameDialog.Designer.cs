namespace SeqEdit
{
	partial class SmartRenameDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartRenameDialog));
			this.mNewNameLabel = new System.Windows.Forms.Label();
			this.mNewNameTextBox = new System.Windows.Forms.TextBox();
			this.mSplitContainer = new System.Windows.Forms.SplitContainer();
			this.mPreviewButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mPreviewLabel = new System.Windows.Forms.Label();
			this.mReferencesGroupBox = new System.Windows.Forms.GroupBox();
			this.mTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mReferenceTreeView = new SmartRenameTreeView();
			this.mNewExpressionTextBox = new NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit();
			this.mNewExpressionLabel = new System.Windows.Forms.Label();
			this.mRefreshPreviewButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mOKButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mCancelButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mCurrentNameLabel = new System.Windows.Forms.Label();
			this.mCurrentNameTextBox = new System.Windows.Forms.TextBox();
			this.mErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.mProcessCommentsCheckBox = new System.Windows.Forms.CheckBox();
			this.mProcessStringsCheckBox = new System.Windows.Forms.CheckBox();
			this.mTooltip = new System.Windows.Forms.ToolTip(this.components);
			this.mOptionsGroupBox = new System.Windows.Forms.GroupBox();
			this.mVariableRootLabel = new System.Windows.Forms.Label();
			this.mVariableRootTextBox = new System.Windows.Forms.TextBox();
			this.mInfoTooltip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).BeginInit();
			this.mSplitContainer.Panel1.SuspendLayout();
			this.mSplitContainer.Panel2.SuspendLayout();
			this.mSplitContainer.SuspendLayout();
			this.mReferencesGroupBox.SuspendLayout();
			this.mTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mNewExpressionTextBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mErrorProvider)).BeginInit();
			this.mOptionsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// mNewNameLabel
			// 
			this.mNewNameLabel.AutoSize = true;
			this.mNewNameLabel.Location = new System.Drawing.Point(11, 85);
			this.mNewNameLabel.Name = "mNewNameLabel";
			this.mNewNameLabel.Size = new System.Drawing.Size(70, 13);
			this.mNewNameLabel.TabIndex = 5;
			this.mNewNameLabel.Text = "NEW_NAME";
			// 
			// mNewNameTextBox
			// 
			this.mNewNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mNewNameTextBox.Location = new System.Drawing.Point(13, 101);
			this.mNewNameTextBox.Name = "mNewNameTextBox";
			this.mNewNameTextBox.Size = new System.Drawing.Size(491, 20);
			this.mNewNameTextBox.TabIndex = 6;
			this.mNewNameTextBox.Enter += new System.EventHandler(this.mNewNameTextBox_Enter);
			this.mNewNameTextBox.MouseHover += new System.EventHandler(this.mNewNameTextBox_MouseHover);
			this.mNewNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.mNewNameTextBox_Validating);
			// 
			// mSplitContainer
			// 
			this.mSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mSplitContainer.BackColor = System.Drawing.SystemColors.Control;
			this.mSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mSplitContainer.IsSplitterFixed = true;
			this.mSplitContainer.Location = new System.Drawing.Point(12, 165);
			this.mSplitContainer.Margin = new System.Windows.Forms.Padding(0);
			this.mSplitContainer.Name = "mSplitContainer";
			this.mSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// mSplitContainer.Panel1
			// 
			this.mSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.mSplitContainer.Panel1.Controls.Add(this.mPreviewButton);
			this.mSplitContainer.Panel1.Controls.Add(this.mPreviewLabel);
			this.mSplitContainer.Panel1MinSize = 22;
			// 
			// mSplitContainer.Panel2
			// 
			this.mSplitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.mSplitContainer.Panel2.Controls.Add(this.mReferencesGroupBox);
			this.mSplitContainer.Panel2MinSize = 15;
			this.mSplitContainer.Size = new System.Drawing.Size(499, 408);
			this.mSplitContainer.SplitterDistance = 23;
			this.mSplitContainer.SplitterWidth = 1;
			this.mSplitContainer.TabIndex = 9;
			// 
			// mPreviewButton
			// 
			this.mPreviewButton.FlatAppearance.BorderSize = 1;
			this.mPreviewButton.Location = new System.Drawing.Point(3, 1);
			this.mPreviewButton.Margin = new System.Windows.Forms.Padding(0);
			this.mPreviewButton.Name = "mPreviewButton";
			this.mPreviewButton.Size = new System.Drawing.Size(21, 21);
			this.mPreviewButton.TabIndex = 12;
			this.mPreviewButton.UseVisualStyleBackColor = true;
			this.mPreviewButton.Click += new System.EventHandler(this.mPreviewButton_Click);
			this.mPreviewButton.MouseHover += new System.EventHandler(this.mPreviewButton_MouseHover);
			// 
			// mPreviewLabel
			// 
			this.mPreviewLabel.AutoSize = true;
			this.mPreviewLabel.Location = new System.Drawing.Point(25, 4);
			this.mPreviewLabel.Margin = new System.Windows.Forms.Padding(0);
			this.mPreviewLabel.Name = "mPreviewLabel";
			this.mPreviewLabel.Size = new System.Drawing.Size(57, 13);
			this.mPreviewLabel.TabIndex = 11;
			this.mPreviewLabel.Text = "PREVIEW";
			// 
			// mReferencesGroupBox
			// 
			this.mReferencesGroupBox.Controls.Add(this.mTableLayoutPanel);
			this.mReferencesGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mReferencesGroupBox.Location = new System.Drawing.Point(0, 0);
			this.mReferencesGroupBox.Margin = new System.Windows.Forms.Padding(1);
			this.mReferencesGroupBox.Name = "mReferencesGroupBox";
			this.mReferencesGroupBox.Padding = new System.Windows.Forms.Padding(2);
			this.mReferencesGroupBox.Size = new System.Drawing.Size(499, 382);
			this.mReferencesGroupBox.TabIndex = 3;
			this.mReferencesGroupBox.TabStop = false;
			// 
			// mReferenceTreeView
			// 
			this.mReferenceTreeView.CheckBoxes = true;
			this.mReferenceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mReferenceTreeView.HideSelection = false;
			this.mReferenceTreeView.Location = new System.Drawing.Point(3, 3);
			this.mReferenceTreeView.Name = "mReferenceTreeView";
			this.mReferenceTreeView.Size = new System.Drawing.Size(489, 239);
			this.mReferenceTreeView.TabIndex = 13;
			this.mReferenceTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mReferenceTreeView_AfterCheck);
			this.mReferenceTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mReferenceTreeView_AfterSelect);
			// 
			// mNewExpressionTextBox
			// 
			this.mNewExpressionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mNewExpressionTextBox.Location = new System.Drawing.Point(3, 263);
			this.mNewExpressionTextBox.Name = "mNewExpressionTextBox";
			this.mNewExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mNewExpressionTextBox.OcxState")));
			this.mNewExpressionTextBox.Size = new System.Drawing.Size(489, 99);
			this.mNewExpressionTextBox.TabIndex = 15;
			this.mNewExpressionTextBox.Change += new System.EventHandler(this.mNewExpressionTextBox_UserChange);
			this.mNewExpressionTextBox.Enter += new System.EventHandler(this.mNewExpressionTextBox_Enter);
			this.mNewExpressionTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.mNewExpressionTextBox_Validating);
			// 
			// mNewExpressionLabel
			// 
			this.mNewExpressionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mNewExpressionLabel.AutoSize = true;
			this.mNewExpressionLabel.Location = new System.Drawing.Point(3, 247);
			this.mNewExpressionLabel.Name = "mNewExpressionLabel";
			this.mNewExpressionLabel.Size = new System.Drawing.Size(108, 13);
			this.mNewExpressionLabel.TabIndex = 14;
			this.mNewExpressionLabel.Text = "NEW_EXPRESSION";
			// 
			// mTableLayoutPanel
			// 
			this.mTableLayoutPanel.ColumnCount = 1;
			this.mTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mTableLayoutPanel.Controls.Add(this.mReferenceTreeView, 0, 0);
			this.mTableLayoutPanel.Controls.Add(this.mNewExpressionTextBox, 0, 2);
			this.mTableLayoutPanel.Controls.Add(this.mNewExpressionLabel, 0, 1);
			this.mTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mTableLayoutPanel.Location = new System.Drawing.Point(2, 15);
			this.mTableLayoutPanel.Name = "mTableLayoutPanel";
			this.mTableLayoutPanel.RowCount = 3;
			this.mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 70F));
			this.mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
			this.mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.mTableLayoutPanel.Size = new System.Drawing.Size(495, 365);
			this.mTableLayoutPanel.TabIndex = 16;
			// 
			// mRefreshPreviewButton
			// 
			this.mRefreshPreviewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mRefreshPreviewButton.Location = new System.Drawing.Point(485, 100);
			this.mRefreshPreviewButton.Margin = new System.Windows.Forms.Padding(1);
			this.mRefreshPreviewButton.Name = "mRefreshPreviewButton";
			this.mRefreshPreviewButton.Size = new System.Drawing.Size(21, 21);
			this.mRefreshPreviewButton.TabIndex = 7;
			this.mRefreshPreviewButton.UseVisualStyleBackColor = true;
			this.mRefreshPreviewButton.Visible = false;
			this.mRefreshPreviewButton.Click += new System.EventHandler(this.mRefreshPreviewButton_Click);
			this.mRefreshPreviewButton.MouseHover += new System.EventHandler(this.mRefreshPreviewButton_MouseHover);
			// 
			// mHelpButton
			// 
			this.mHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mHelpButton.FlatAppearance.BorderSize = 1;
			this.mHelpButton.Location = new System.Drawing.Point(12, 577);
			this.mHelpButton.Name = "mHelpButton";
			this.mHelpButton.Size = new System.Drawing.Size(64, 25);
			this.mHelpButton.TabIndex = 18;
			this.mHelpButton.Text = "HELP";
			this.mHelpButton.UseVisualStyleBackColor = true;
			this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
			// 
			// mOKButton
			// 
			this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOKButton.FlatAppearance.BorderSize = 1;
			this.mOKButton.Location = new System.Drawing.Point(377, 577);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.Size = new System.Drawing.Size(64, 25);
			this.mOKButton.TabIndex = 16;
			this.mOKButton.Text = "OK";
			this.mOKButton.UseVisualStyleBackColor = true;
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelButton.FlatAppearance.BorderSize = 1;
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(447, 577);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(64, 25);
			this.mCancelButton.TabIndex = 17;
			this.mCancelButton.Text = "CANCEL";
			this.mCancelButton.UseVisualStyleBackColor = true;
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mCurrentNameLabel
			// 
			this.mCurrentNameLabel.AutoSize = true;
			this.mCurrentNameLabel.Location = new System.Drawing.Point(11, 47);
			this.mCurrentNameLabel.Name = "mCurrentNameLabel";
			this.mCurrentNameLabel.Size = new System.Drawing.Size(97, 13);
			this.mCurrentNameLabel.TabIndex = 3;
			this.mCurrentNameLabel.Text = "CURRENT_NAME";
			// 
			// mCurrentNameTextBox
			// 
			this.mCurrentNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrentNameTextBox.Location = new System.Drawing.Point(13, 62);
			this.mCurrentNameTextBox.Name = "mCurrentNameTextBox";
			this.mCurrentNameTextBox.ReadOnly = true;
			this.mCurrentNameTextBox.Size = new System.Drawing.Size(491, 20);
			this.mCurrentNameTextBox.TabIndex = 4;
			this.mCurrentNameTextBox.MouseHover += new System.EventHandler(this.mCurrentNameTextBox_MouseHover);
			// 
			// mErrorProvider
			// 
			this.mErrorProvider.ContainerControl = this;
			// 
			// mProcessCommentsCheckBox
			// 
			this.mProcessCommentsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mProcessCommentsCheckBox.AutoSize = true;
			this.mProcessCommentsCheckBox.Location = new System.Drawing.Point(340, 16);
			this.mProcessCommentsCheckBox.Name = "mProcessCommentsCheckBox";
			this.mProcessCommentsCheckBox.Size = new System.Drawing.Size(145, 17);
			this.mProcessCommentsCheckBox.TabIndex = 10;
			this.mProcessCommentsCheckBox.Text = "PROCESS_COMMENTS";
			this.mProcessCommentsCheckBox.UseVisualStyleBackColor = true;
			this.mProcessCommentsCheckBox.CheckedChanged += new System.EventHandler(this.mProcessCommentsCheckBox_CheckedChanged);
			// 
			// mProcessStringsCheckBox
			// 
			this.mProcessStringsCheckBox.AutoSize = true;
			this.mProcessStringsCheckBox.Location = new System.Drawing.Point(6, 16);
			this.mProcessStringsCheckBox.Name = "mProcessStringsCheckBox";
			this.mProcessStringsCheckBox.Size = new System.Drawing.Size(181, 17);
			this.mProcessStringsCheckBox.TabIndex = 9;
			this.mProcessStringsCheckBox.Text = "PROCESS_STRING_LITERALS";
			this.mProcessStringsCheckBox.UseVisualStyleBackColor = true;
			this.mProcessStringsCheckBox.CheckedChanged += new System.EventHandler(this.mProcessStringsCheckBox_CheckedChanged);
			// 
			// mOptionsGroupBox
			// 
			this.mOptionsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mOptionsGroupBox.Controls.Add(this.mProcessCommentsCheckBox);
			this.mOptionsGroupBox.Controls.Add(this.mProcessStringsCheckBox);
			this.mOptionsGroupBox.Location = new System.Drawing.Point(14, 123);
			this.mOptionsGroupBox.Name = "mOptionsGroupBox";
			this.mOptionsGroupBox.Size = new System.Drawing.Size(491, 38);
			this.mOptionsGroupBox.TabIndex = 8;
			this.mOptionsGroupBox.TabStop = false;
			this.mOptionsGroupBox.Text = "SEARCH_OPTIONS";
			// 
			// mVariableRootLabel
			// 
			this.mVariableRootLabel.AutoSize = true;
			this.mVariableRootLabel.Location = new System.Drawing.Point(11, 9);
			this.mVariableRootLabel.Name = "mVariableRootLabel";
			this.mVariableRootLabel.Size = new System.Drawing.Size(96, 13);
			this.mVariableRootLabel.TabIndex = 1;
			this.mVariableRootLabel.Text = "VARIABLE_ROOT";
			// 
			// mVariableRootTextBox
			// 
			this.mVariableRootTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.mVariableRootTextBox.Location = new System.Drawing.Point(13, 24);
			this.mVariableRootTextBox.Name = "mVariableRootTextBox";
			this.mVariableRootTextBox.ReadOnly = true;
			this.mVariableRootTextBox.Size = new System.Drawing.Size(491, 20);
			this.mVariableRootTextBox.TabIndex = 2;
			this.mVariableRootTextBox.MouseHover += new System.EventHandler(this.mVariableRootTextBox_MouseHover);
			// 
			// mInfoTooltip
			// 
			this.mInfoTooltip.IsBalloon = true;
			// 
			// SmartRenameDialog
			// 
			this.AcceptButton = this.mOKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(522, 611);
			this.Controls.Add(this.mVariableRootTextBox);
			this.Controls.Add(this.mVariableRootLabel);
			this.Controls.Add(this.mOptionsGroupBox);
			this.Controls.Add(this.mCurrentNameTextBox);
			this.Controls.Add(this.mRefreshPreviewButton);
			this.Controls.Add(this.mCurrentNameLabel);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mHelpButton);
			this.Controls.Add(this.mSplitContainer);
			this.Controls.Add(this.mNewNameTextBox);
			this.Controls.Add(this.mNewNameLabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1200, 1025);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 650);
			this.Name = "SmartRenameDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SMART_RENAME_TITLE";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmartRenameDialog_FormClosing);
			this.Load += new System.EventHandler(this.SmartRenameDialog_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SmartRenameDialog_HelpRequested);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SmartRenameDialog_KeyDown);
			this.mSplitContainer.Panel1.ResumeLayout(false);
			this.mSplitContainer.Panel1.PerformLayout();
			this.mSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).EndInit();
			this.mSplitContainer.ResumeLayout(false);
			this.mReferencesGroupBox.ResumeLayout(false);
			this.mTableLayoutPanel.ResumeLayout(false);
			this.mTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mNewExpressionTextBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mErrorProvider)).EndInit();
			this.mOptionsGroupBox.ResumeLayout(false);
			this.mOptionsGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label mNewNameLabel;
		private System.Windows.Forms.TextBox mNewNameTextBox;
		private System.Windows.Forms.SplitContainer mSplitContainer;
		private System.Windows.Forms.Label mNewExpressionLabel;
		private SmartRenameTreeView mReferenceTreeView;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mHelpButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mOKButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mCancelButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mPreviewButton;
		private System.Windows.Forms.Label mPreviewLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mRefreshPreviewButton;
		private System.Windows.Forms.Label mCurrentNameLabel;
		private System.Windows.Forms.TextBox mCurrentNameTextBox;
		private System.Windows.Forms.GroupBox mReferencesGroupBox;
		private System.Windows.Forms.ErrorProvider mErrorProvider;
		private System.Windows.Forms.CheckBox mProcessStringsCheckBox;
		private System.Windows.Forms.CheckBox mProcessCommentsCheckBox;
		private System.Windows.Forms.ToolTip mTooltip;
		private NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit mNewExpressionTextBox;
		private System.Windows.Forms.GroupBox mOptionsGroupBox;
		private System.Windows.Forms.TextBox mVariableRootTextBox;
		private System.Windows.Forms.Label mVariableRootLabel;
		private System.Windows.Forms.TableLayoutPanel mTableLayoutPanel;
		private System.Windows.Forms.ToolTip mInfoTooltip;
	}
}
