namespace SeqEdit
{
partial class CVISourceCodePanel
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	void InitializeComponent()
	{
            this.mCVISourceCodeDescriptionLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mCVISourceFileLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mCVISourceFilePath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mCVIProjectFilePath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mCVIProjectFileLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.SuspendLayout();
            // 
            // mCVISourceCodeDescriptionLbl
            // 
            this.mCVISourceCodeDescriptionLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mCVISourceCodeDescriptionLbl.AutoSize = false;
            this.mCVISourceCodeDescriptionLbl.Location = new System.Drawing.Point(8, 4);
            this.mCVISourceCodeDescriptionLbl.Name = "mCVISourceCodeDescriptionLbl";
            this.mCVISourceCodeDescriptionLbl.Size = new System.Drawing.Size(584, 56);
            this.mCVISourceCodeDescriptionLbl.TabIndex = 38;
            this.mCVISourceCodeDescriptionLbl.Text = "SOURCE_CODE_DESCRIPTION";
            // 
            // mCVISourceFileLbl
            // 
            this.mCVISourceFileLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mCVISourceFileLbl.Location = new System.Drawing.Point(8, 60);
            this.mCVISourceFileLbl.Name = "mCVISourceFileLbl";
            this.mCVISourceFileLbl.Size = new System.Drawing.Size(214, 13);
            this.mCVISourceFileLbl.TabIndex = 39;
            this.mCVISourceFileLbl.Text = "SOURCE_FILE_CONTAINING_FUNCTION";
            // 
            // mCVISourceFilePath
            // 
            this.mCVISourceFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mCVISourceFilePath.BackColor = System.Drawing.Color.Transparent;
            this.mCVISourceFilePath.CommandDescription = "CHANGE_SOURCE_FILE";
            this.mCVISourceFilePath.Location = new System.Drawing.Point(8, 76);
            this.mCVISourceFilePath.MRULookupString = "_FlexCVIAdp_SourceFileMRUList";
            this.mCVISourceFilePath.Name = "mCVISourceFilePath";
            this.mCVISourceFilePath.ReadOnly = false;
            this.mCVISourceFilePath.RelativePath = "";
            this.mCVISourceFilePath.Size = new System.Drawing.Size(584, 45);
            this.mCVISourceFilePath.TabIndex = 42;
            this.mCVISourceFilePath.CommittedValue += new System.EventHandler(this.mCVISourceFilePath_CommittedValue);
            // 
            // mCVIProjectFilePath
            // 
            this.mCVIProjectFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mCVIProjectFilePath.BackColor = System.Drawing.Color.Transparent;
            this.mCVIProjectFilePath.CommandDescription = "CHANGE_PROJECT_FILE";
            this.mCVIProjectFilePath.Location = new System.Drawing.Point(8, 151);
            this.mCVIProjectFilePath.MRULookupString = "_FlexCVIAdp_ProjectFileMRUList";
            this.mCVIProjectFilePath.Name = "mCVIProjectFilePath";
            this.mCVIProjectFilePath.ReadOnly = false;
            this.mCVIProjectFilePath.RelativePath = "";
            this.mCVIProjectFilePath.Size = new System.Drawing.Size(584, 45);
            this.mCVIProjectFilePath.TabIndex = 44;
            this.mCVIProjectFilePath.CommittedValue += new System.EventHandler(this.mCVIProjectFilePath_CommittedValue);
            // 
            // mCVIProjectFileLbl
            // 
            this.mCVIProjectFileLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mCVIProjectFileLbl.Location = new System.Drawing.Point(8, 135);
            this.mCVIProjectFileLbl.Name = "mCVIProjectFileLbl";
            this.mCVIProjectFileLbl.Size = new System.Drawing.Size(164, 13);
            this.mCVIProjectFileLbl.TabIndex = 43;
            this.mCVIProjectFileLbl.Text = "CVI_PROJECT_FILE_TO_OPEN";
            // 
            // CVISourceCodePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mCVIProjectFilePath);
            this.Controls.Add(this.mCVIProjectFileLbl);
            this.Controls.Add(this.mCVISourceFilePath);
            this.Controls.Add(this.mCVISourceFileLbl);
            this.Controls.Add(this.mCVISourceCodeDescriptionLbl);
            this.Name = "CVISourceCodePanel";
            this.ResourceStringCategory = "STEP_MODULE_CVI_SETTINGS";
            this.Size = new System.Drawing.Size(600, 203);
            this.ResumeLayout(false);
            this.PerformLayout();

	}

    private NationalInstruments.TestStand.Interop.AdapterAPI.CVIAdapter mAdapter;
    private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mCVISourceCodeDescriptionLbl;
    private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mCVISourceFileLbl;
    private NationalInstruments.TestStand.SeqEdit.Support.PathControl mCVISourceFilePath;
    private NationalInstruments.TestStand.SeqEdit.Support.PathControl mCVIProjectFilePath;
    private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mCVIProjectFileLbl;
}
}
