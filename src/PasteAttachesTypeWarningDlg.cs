/*
 * Shows a modal information dialog about paste attaching types, controlled by a ConfigFile flag.
 * DisplayWarningIfNecessary opens it only while the flag is set, then stores the checkbox state
 * back. Because the checkbox starts checked, the warning keeps appearing until the user unchecks
 * it. The constructor builds the controls, sets the system information icon and passes the form to
 * MiscUtil.Translate with the COPY_PASTE_WARNING_DLG key.
 */
using System.Windows.Forms;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class PasteAttachesTypeWarningDlg : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label mLabel;
        private System.Windows.Forms.Button mOkBtn;
        private System.Windows.Forms.CheckBox mShowNextTime;
        private System.Windows.Forms.PictureBox mPictureBox;

        public static void DisplayWarningIfNecessary(ConfigFile configFile)
        {
            if (configFile.ShowPasteAttachesTypeWarning)
            {
                using (var dlg = new PasteAttachesTypeWarningDlg())
                {
                    dlg.ShowDialog();
                    // Read after ShowDialog returns but before disposal. The dialog's result is
                    // ignored, so closing it by any means keeps the checkbox state.
                    configFile.ShowPasteAttachesTypeWarning = dlg.ShowNextTime;
                }
            }
        }

        public PasteAttachesTypeWarningDlg()
        {
            InitializeComponent();
            // The icon is set here in code rather than in the layout below.
            mPictureBox.Image = System.Drawing.SystemIcons.Information.ToBitmap();
            MiscUtil.Translate(MainForm.GetTSEngine(), "COPY_PASTE_WARNING_DLG", this);
        }

        public bool ShowNextTime { get { return mShowNextTime.Checked; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The single button is both AcceptButton and a Cancel result, so Enter and Escape both
        /// close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.mLabel = new System.Windows.Forms.Label();
            this.mOkBtn = new System.Windows.Forms.Button();
            this.mShowNextTime = new System.Windows.Forms.CheckBox();
            this.mPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mLabel
            // 
            this.mLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLabel.Location = new System.Drawing.Point(58, 9);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(304, 104);
            this.mLabel.TabIndex = 0;
            this.mLabel.Text = "LBL_TEXT";
            this.mLabel.UseMnemonic = false;
            // 
            // mOkBtn
            // 
            this.mOkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOkBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mOkBtn.Location = new System.Drawing.Point(287, 147);
            this.mOkBtn.Name = "mOkBtn";
            this.mOkBtn.Size = new System.Drawing.Size(75, 23);
            this.mOkBtn.TabIndex = 1;
            this.mOkBtn.Text = "&ok";
            this.mOkBtn.UseVisualStyleBackColor = true;
            // 
            // mShowNextTime
            // 
            this.mShowNextTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mShowNextTime.AutoSize = true;
            this.mShowNextTime.Checked = true;
            this.mShowNextTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mShowNextTime.Location = new System.Drawing.Point(61, 116);
            this.mShowNextTime.Name = "mShowNextTime";
            this.mShowNextTime.Size = new System.Drawing.Size(155, 17);
            this.mShowNextTime.TabIndex = 2;
            this.mShowNextTime.Text = "CHK_SHOW_NEXT_TIME";
            this.mShowNextTime.UseVisualStyleBackColor = true;
            // 
            // mPictureBox
            // 
            this.mPictureBox.Location = new System.Drawing.Point(12, 9);
            this.mPictureBox.Name = "mPictureBox";
            this.mPictureBox.Size = new System.Drawing.Size(33, 31);
            this.mPictureBox.TabIndex = 3;
            this.mPictureBox.TabStop = false;
            // 
            // PasteAttachesTypeWarningDlg
            // 
            this.AcceptButton = this.mOkBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 182);
            this.Controls.Add(this.mPictureBox);
            this.Controls.Add(this.mShowNextTime);
            this.Controls.Add(this.mOkBtn);
            this.Controls.Add(this.mLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasteAttachesTypeWarningDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CAPTION";
            ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
