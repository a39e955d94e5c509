namespace SeqEdit
{
    partial class DLLSourceCodePanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DLLSourceCodePanel));
            this.mProjectFilePath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mProjectFileLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mSourceFilePath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mSourceFileLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mSourceCodeDescriptionLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mSolutionFilePath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mSolutionFileLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mCodeCreationTargetComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.mCodeCreationTargetComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mProjectFilePath
            // 
            this.mProjectFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mProjectFilePath.BackColor = System.Drawing.Color.Transparent;
            this.mProjectFilePath.CommandDescription = "CHANGE_PROJECT_FILE";
            this.mProjectFilePath.Label = this.mProjectFileLabel;
            this.mProjectFilePath.Location = new System.Drawing.Point(6, 188);
            this.mProjectFilePath.MRULookupString = "_FlexCAdp_ProjectFileMRUList";
            this.mProjectFilePath.Name = "mProjectFilePath";
            this.mProjectFilePath.ReadOnly = false;
            this.mProjectFilePath.RelativePath = "";
            this.mProjectFilePath.Size = new System.Drawing.Size(591, 45);
            this.mProjectFilePath.TabIndex = 5;
            // 
            // mProjectFileLabel
            // 
            this.mProjectFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mProjectFileLabel.Location = new System.Drawing.Point(3, 172);
            this.mProjectFileLabel.Name = "mProjectFileLabel";
            this.mProjectFileLabel.Size = new System.Drawing.Size(141, 13);
            this.mProjectFileLabel.TabIndex = 4;
            this.mProjectFileLabel.Text = "PROJECT_FILE_TO_OPEN";
            // 
            // mSourceFilePath
            // 
            this.mSourceFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSourceFilePath.BackColor = System.Drawing.Color.Transparent;
            this.mSourceFilePath.CommandDescription = "CHANGE_SOURCE_FILE";
            this.mSourceFilePath.Label = this.mSourceFileLabel;
            this.mSourceFilePath.Location = new System.Drawing.Point(6, 113);
            this.mSourceFilePath.MRULookupString = "_FlexCAdp_SourceFileMRUList";
            this.mSourceFilePath.Name = "mSourceFilePath";
            this.mSourceFilePath.ReadOnly = false;
            this.mSourceFilePath.RelativePath = "";
            this.mSourceFilePath.Size = new System.Drawing.Size(591, 45);
            this.mSourceFilePath.TabIndex = 3;
            // 
            // mSourceFileLabel
            // 
            this.mSourceFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSourceFileLabel.Location = new System.Drawing.Point(3, 97);
            this.mSourceFileLabel.Name = "mSourceFileLabel";
            this.mSourceFileLabel.Size = new System.Drawing.Size(214, 13);
            this.mSourceFileLabel.TabIndex = 2;
            this.mSourceFileLabel.Text = "SOURCE_FILE_CONTAINING_FUNCTION";
            // 
            // mSourceCodeDescriptionLbl
            // 
            this.mSourceCodeDescriptionLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSourceCodeDescriptionLbl.AutoSize = false;
            this.mSourceCodeDescriptionLbl.Location = new System.Drawing.Point(3, 0);
            this.mSourceCodeDescriptionLbl.Name = "mSourceCodeDescriptionLbl";
            this.mSourceCodeDescriptionLbl.Size = new System.Drawing.Size(594, 56);
            this.mSourceCodeDescriptionLbl.TabIndex = 0;
            this.mSourceCodeDescriptionLbl.Text = "SOURCE_CODE_DESCRIPTION";
            // 
            // mSolutionFilePath
            // 
            this.mSolutionFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSolutionFilePath.BackColor = System.Drawing.Color.Transparent;
            this.mSolutionFilePath.CommandDescription = "CHANGE_SOLUTION_FILE";
            this.mSolutionFilePath.Label = this.mSolutionFileLabel;
            this.mSolutionFilePath.Location = new System.Drawing.Point(6, 269);
            this.mSolutionFilePath.MRULookupString = "_FlexCAdp_SolutionFileMRUList";
            this.mSolutionFilePath.Name = "mSolutionFilePath";
            this.mSolutionFilePath.ReadOnly = false;
            this.mSolutionFilePath.RelativePath = "";
            this.mSolutionFilePath.Size = new System.Drawing.Size(591, 45);
            this.mSolutionFilePath.TabIndex = 7;
            // 
            // mSolutionFileLabel
            // 
            this.mSolutionFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSolutionFileLabel.Location = new System.Drawing.Point(3, 253);
            this.mSolutionFileLabel.Name = "mSolutionFileLabel";
            this.mSolutionFileLabel.Size = new System.Drawing.Size(147, 13);
            this.mSolutionFileLabel.TabIndex = 6;
            this.mSolutionFileLabel.Text = "SOLUTION_FILE_TO_OPEN";
            // 
            // mCodeCreationTargetComboBox
            // 
            this.mCodeCreationTargetComboBox.CommandDescription = "CHANGE_CREATE_CODE_TYPE";
            this.mCodeCreationTargetComboBox.Location = new System.Drawing.Point(6, 59);
            this.mCodeCreationTargetComboBox.Name = "mCodeCreationTargetComboBox";
            this.mCodeCreationTargetComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCodeCreationTargetComboBox.OcxState")));
            this.mCodeCreationTargetComboBox.Size = new System.Drawing.Size(296, 19);
            this.mCodeCreationTargetComboBox.TabIndex = 1;
            this.mCodeCreationTargetComboBox.CommittedValue += new System.EventHandler(this.mCodeCreationTargetComboBox_CommittedValue);
            // 
            // DLLSourceCodePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mCodeCreationTargetComboBox);
            this.Controls.Add(this.mSolutionFilePath);
            this.Controls.Add(this.mSolutionFileLabel);
            this.Controls.Add(this.mProjectFilePath);
            this.Controls.Add(this.mProjectFileLabel);
            this.Controls.Add(this.mSourceFilePath);
            this.Controls.Add(this.mSourceFileLabel);
            this.Controls.Add(this.mSourceCodeDescriptionLbl);
            this.Name = "DLLSourceCodePanel";
            this.Size = new System.Drawing.Size(600, 320);
            ((System.ComponentModel.ISupportInitialize)(this.mCodeCreationTargetComboBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private NationalInstruments.TestStand.SeqEdit.Support.PathControl mProjectFilePath;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mProjectFileLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.PathControl mSourceFilePath;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSourceFileLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSourceCodeDescriptionLbl;
        private NationalInstruments.TestStand.SeqEdit.Support.PathControl mSolutionFilePath;
        private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSolutionFileLabel;
        private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mCodeCreationTargetComboBox;
    }
}
