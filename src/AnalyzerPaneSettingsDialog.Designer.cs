namespace SeqEdit {
    partial class AnalyzerPaneSettingsDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mAnalyzeBeforeRunningCheckBox = new System.Windows.Forms.CheckBox();
            this.mRuleEditorButton = new System.Windows.Forms.Button();
            this.mCacheSequenceFilesCheckBox = new System.Windows.Forms.CheckBox();
            this.mGroupBox = new System.Windows.Forms.GroupBox();
            this.mRuleInformationLabel = new System.Windows.Forms.Label();
            this.mAutoSaveCheckBox = new System.Windows.Forms.CheckBox();
            this.mAnalyzeModelsCheckBox = new System.Windows.Forms.CheckBox();
            this.mAnalyzeSubsequencesCheckBox = new System.Windows.Forms.CheckBox();
            this.mAnalyzeSkippedStepsCheckBox = new System.Windows.Forms.CheckBox();
            this.mPathLabel = new System.Windows.Forms.Label();
            this.mProjectPathTextBox = new System.Windows.Forms.TextBox();
            this.mGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mCancelButton
            // 
            this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(525, 266);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 7;
            this.mCancelButton.Text = "CANCEL_BUTTON";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mOKButton
            // 
            this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOKButton.Location = new System.Drawing.Point(444, 266);
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.Size = new System.Drawing.Size(75, 23);
            this.mOKButton.TabIndex = 6;
            this.mOKButton.Text = "OK_BUTTON";
            this.mOKButton.UseVisualStyleBackColor = true;
            this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
            // 
            // mAnalyzeBeforeRunningCheckBox
            // 
            this.mAnalyzeBeforeRunningCheckBox.AutoSize = true;
            this.mAnalyzeBeforeRunningCheckBox.Location = new System.Drawing.Point(12, 12);
            this.mAnalyzeBeforeRunningCheckBox.Name = "mAnalyzeBeforeRunningCheckBox";
            this.mAnalyzeBeforeRunningCheckBox.Size = new System.Drawing.Size(245, 17);
            this.mAnalyzeBeforeRunningCheckBox.TabIndex = 0;
            this.mAnalyzeBeforeRunningCheckBox.Text = "ANALYZE_BEFORE_RUNNING_CHECKBOX";
            this.mAnalyzeBeforeRunningCheckBox.UseVisualStyleBackColor = true;
            // 
            // mRuleEditorButton
            // 
            this.mRuleEditorButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mRuleEditorButton.Location = new System.Drawing.Point(12, 266);
            this.mRuleEditorButton.Name = "mRuleEditorButton";
            this.mRuleEditorButton.Size = new System.Drawing.Size(138, 23);
            this.mRuleEditorButton.TabIndex = 5;
            this.mRuleEditorButton.Text = "RULE_EDITOR_BUTTON";
            this.mRuleEditorButton.UseVisualStyleBackColor = true;
            this.mRuleEditorButton.Click += new System.EventHandler(this.mRuleEditorButton_Click);
            // 
            // mCacheSequenceFilesCheckBox
            // 
            this.mCacheSequenceFilesCheckBox.AutoSize = true;
            this.mCacheSequenceFilesCheckBox.Location = new System.Drawing.Point(12, 35);
            this.mCacheSequenceFilesCheckBox.Name = "mCacheSequenceFilesCheckBox";
            this.mCacheSequenceFilesCheckBox.Size = new System.Drawing.Size(162, 17);
            this.mCacheSequenceFilesCheckBox.TabIndex = 1;
            this.mCacheSequenceFilesCheckBox.Text = "CACHE_SEQUENCE_FILES";
            this.mCacheSequenceFilesCheckBox.UseVisualStyleBackColor = true;
            // 
            // mGroupBox
            // 
            this.mGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mGroupBox.Controls.Add(this.mRuleInformationLabel);
            this.mGroupBox.Controls.Add(this.mAutoSaveCheckBox);
            this.mGroupBox.Controls.Add(this.mAnalyzeModelsCheckBox);
            this.mGroupBox.Controls.Add(this.mAnalyzeSubsequencesCheckBox);
            this.mGroupBox.Controls.Add(this.mAnalyzeSkippedStepsCheckBox);
            this.mGroupBox.Controls.Add(this.mPathLabel);
            this.mGroupBox.Controls.Add(this.mProjectPathTextBox);
            this.mGroupBox.Location = new System.Drawing.Point(12, 66);
            this.mGroupBox.Name = "mGroupBox";
            this.mGroupBox.Size = new System.Drawing.Size(588, 187);
            this.mGroupBox.TabIndex = 4;
            this.mGroupBox.TabStop = false;
            this.mGroupBox.Text = "CURRENT_PROJECT_SETTINGS";
            // 
            // mRuleInformationLabel
            // 
            this.mRuleInformationLabel.AutoSize = true;
            this.mRuleInformationLabel.Location = new System.Drawing.Point(16, 164);
            this.mRuleInformationLabel.Name = "mRuleInformationLabel";
            this.mRuleInformationLabel.Size = new System.Drawing.Size(117, 13);
            this.mRuleInformationLabel.TabIndex = 24;
            this.mRuleInformationLabel.Text = "RULE_INFORMATION";
            // 
            // mAutoSaveCheckBox
            // 
            this.mAutoSaveCheckBox.AutoSize = true;
            this.mAutoSaveCheckBox.Location = new System.Drawing.Point(19, 138);
            this.mAutoSaveCheckBox.Name = "mAutoSaveCheckBox";
            this.mAutoSaveCheckBox.Size = new System.Drawing.Size(145, 17);
            this.mAutoSaveCheckBox.TabIndex = 4;
            this.mAutoSaveCheckBox.Text = "AUTO_SAVE_PROJECT";
            this.mAutoSaveCheckBox.UseVisualStyleBackColor = true;
            // 
            // mAnalyzeModelsCheckBox
            // 
            this.mAnalyzeModelsCheckBox.AutoSize = true;
            this.mAnalyzeModelsCheckBox.Location = new System.Drawing.Point(19, 115);
            this.mAnalyzeModelsCheckBox.Name = "mAnalyzeModelsCheckBox";
            this.mAnalyzeModelsCheckBox.Size = new System.Drawing.Size(154, 17);
            this.mAnalyzeModelsCheckBox.TabIndex = 3;
            this.mAnalyzeModelsCheckBox.Text = "ANALYZE_MODEL_FILES";
            this.mAnalyzeModelsCheckBox.UseVisualStyleBackColor = true;
            // 
            // mAnalyzeSubsequencesCheckBox
            // 
            this.mAnalyzeSubsequencesCheckBox.AutoSize = true;
            this.mAnalyzeSubsequencesCheckBox.Location = new System.Drawing.Point(19, 92);
            this.mAnalyzeSubsequencesCheckBox.Name = "mAnalyzeSubsequencesCheckBox";
            this.mAnalyzeSubsequencesCheckBox.Size = new System.Drawing.Size(169, 17);
            this.mAnalyzeSubsequencesCheckBox.TabIndex = 2;
            this.mAnalyzeSubsequencesCheckBox.Text = "ANALYZE_SUBSEQUENCES";
            this.mAnalyzeSubsequencesCheckBox.UseVisualStyleBackColor = true;
            // 
            // mAnalyzeSkippedStepsCheckBox
            // 
            this.mAnalyzeSkippedStepsCheckBox.AutoSize = true;
            this.mAnalyzeSkippedStepsCheckBox.Location = new System.Drawing.Point(19, 69);
            this.mAnalyzeSkippedStepsCheckBox.Name = "mAnalyzeSkippedStepsCheckBox";
            this.mAnalyzeSkippedStepsCheckBox.Size = new System.Drawing.Size(168, 17);
            this.mAnalyzeSkippedStepsCheckBox.TabIndex = 1;
            this.mAnalyzeSkippedStepsCheckBox.Text = "ANALYZE_SKIPPED_STEPS";
            this.mAnalyzeSkippedStepsCheckBox.UseVisualStyleBackColor = true;
            // 
            // mPathLabel
            // 
            this.mPathLabel.AutoSize = true;
            this.mPathLabel.Location = new System.Drawing.Point(16, 24);
            this.mPathLabel.Name = "mPathLabel";
            this.mPathLabel.Size = new System.Drawing.Size(91, 13);
            this.mPathLabel.TabIndex = 17;
            this.mPathLabel.Text = "PROJECT_PATH";
            // 
            // mProjectPathTextBox
            // 
            this.mProjectPathTextBox.Location = new System.Drawing.Point(19, 41);
            this.mProjectPathTextBox.Name = "mProjectPathTextBox";
            this.mProjectPathTextBox.ReadOnly = true;
            this.mProjectPathTextBox.Size = new System.Drawing.Size(559, 20);
            this.mProjectPathTextBox.TabIndex = 0;
            // 
            // AnalyzerPaneSettingsDialog
            // 
            this.AcceptButton = this.mOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(612, 301);
            this.Controls.Add(this.mGroupBox);
            this.Controls.Add(this.mCacheSequenceFilesCheckBox);
            this.Controls.Add(this.mRuleEditorButton);
            this.Controls.Add(this.mAnalyzeBeforeRunningCheckBox);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnalyzerPaneSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ANALYSIS_SETTINGS_DIALOG_TITLE";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AnalyzerPaneSettingsDialog_HelpRequested);
            this.mGroupBox.ResumeLayout(false);
            this.mGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.CheckBox mAnalyzeBeforeRunningCheckBox;
        private System.Windows.Forms.Button mRuleEditorButton;
        private System.Windows.Forms.CheckBox mCacheSequenceFilesCheckBox;
        private System.Windows.Forms.GroupBox mGroupBox;
        private System.Windows.Forms.TextBox mProjectPathTextBox;
        private System.Windows.Forms.Label mPathLabel;
        private System.Windows.Forms.CheckBox mAutoSaveCheckBox;
        private System.Windows.Forms.CheckBox mAnalyzeModelsCheckBox;
        private System.Windows.Forms.CheckBox mAnalyzeSubsequencesCheckBox;
        private System.Windows.Forms.CheckBox mAnalyzeSkippedStepsCheckBox;
        private System.Windows.Forms.Label mRuleInformationLabel;
    }
}
