/*
 * A fixed-size dialog that reports the progress of a TestStand operation with a status line, a
 * progress bar and a progress text line. The constructor sets the caption and icon, caches the two
 * localized label prefixes from the engine's resource strings and then tries to localize the form.
 * The caller drives the dialog through UpdateProgress and ends it with WorkerCompleted, which sets
 * DialogResult and closes the form.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit.RefactoringTools
{
    public class ProgressDialog : Form
    {
        private Localizer mLocalizer = null;
        private Engine mEngine = null;
        /// <summary>
        /// Prefixes are read once here, so each UpdateProgress only appends its new text to them.
        /// </summary>
        private string mStatusLabelText;
        private string mProgressLabelText;

        internal ProgressDialog(Engine engine, string caption)
        {
            InitializeComponent();
            this.Text = caption;
            mEngine = engine;
            mStatusLabelText = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "STATUS");
            mProgressLabelText = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "PROGRESS");
            this.Icon = MiscUtil.GetIconFromTSIconFile(MiscUtil.IconStrings.TestStand, mEngine);
            // If localization throws, the form keeps the caption and icon set above and the
            // designer texts; the progress label is replaced on the first UpdateProgress, while
            // the status label waits for a non-empty status.
            try
            {
                this.mLocalizer = new Localizer(engine);
                this.mLocalizer.LocalizeForm(this, "CREATE_SUBSEQUENCE", false);
            }
            // do nothing.  Succeding gracefully.  If we threw exception in ctor, caller will freak out and not show dialog
            catch (Exception) { }
        }

        internal void UpdateProgress(int value, string status)
        {
            // A null or empty status leaves the previous status text in place, so callers can move
            // the bar alone.
            if (!String.IsNullOrEmpty(status))
                this.mStatusLabel.Text = mStatusLabelText + " " + status;
            // InitializeComponent sets no bounds, so the bar uses the ProgressBar defaults of 0 to
            // 100, and a value outside them makes this setter throw.
            this.mProgressBar.Value = value;
            string val = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "PROGRESS_COMPLETED", new object[] { value });
            this.mProgressLabel.Text = mProgressLabelText + " " + val;
        }

        internal void WorkerCompleted(bool cancelled)
        {
            // DialogResult is set before Close so the code that showed the dialog can tell Cancel
            // from OK.
            if (cancelled)
                this.DialogResult = DialogResult.Cancel;
            else
                this.DialogResult = DialogResult.OK;
            this.Close();
        }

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
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
            this.mProgressBar = new System.Windows.Forms.ProgressBar();
            this.mStatusLabel = new System.Windows.Forms.Label();
            this.mProgressLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mProgressBar
            // 
            this.mProgressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.mProgressBar.Location = new System.Drawing.Point(12, 51);
            this.mProgressBar.Name = "mProgressBar";
            this.mProgressBar.Size = new System.Drawing.Size(340, 23);
            this.mProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.mProgressBar.TabIndex = 0;
            // 
            // mStatusLabel
            // 
            this.mStatusLabel.AutoSize = true;
            this.mStatusLabel.Location = new System.Drawing.Point(9, 9);
            this.mStatusLabel.Name = "mStatusLabel";
            this.mStatusLabel.Size = new System.Drawing.Size(50, 13);
            this.mStatusLabel.TabIndex = 1;
            this.mStatusLabel.Text = "STATUS";
            // 
            // mProgressLabel
            // 
            this.mProgressLabel.AutoSize = true;
            this.mProgressLabel.Location = new System.Drawing.Point(9, 28);
            this.mProgressLabel.Name = "mProgressLabel";
            this.mProgressLabel.Size = new System.Drawing.Size(67, 13);
            this.mProgressLabel.TabIndex = 2;
            this.mProgressLabel.Text = "PROGRESS";
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 96);
            this.Controls.Add(this.mProgressLabel);
            this.Controls.Add(this.mStatusLabel);
            this.Controls.Add(this.mProgressBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(380, 134);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(380, 134);
            this.Name = "ProgressDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CREATE_SEQUENCE_PROGRESS";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar mProgressBar;
        private System.Windows.Forms.Label mStatusLabel;
        private System.Windows.Forms.Label mProgressLabel;
        private System.ComponentModel.IContainer components;
    }
}
