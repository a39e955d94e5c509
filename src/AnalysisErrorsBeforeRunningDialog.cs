/*
 * A modal warning dialog that asks whether to view analysis errors or to continue executing.
 * Callers construct it and call Initialize, which sets the warning bitmap and replaces the
 * placeholder texts with localized strings. They then show it and read ViewErrors, which is true
 * only for an OK result, the one the View Errors button and the Enter key produce.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeqEdit
{
	public class AnalysisErrorsBeforeRunningDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mViewErrorsButton;
		private System.Windows.Forms.Button mContinueExecutingButton;
		private System.Windows.Forms.PictureBox mPictureBox;
		private System.Windows.Forms.Label mMessageLabel;

		public AnalysisErrorsBeforeRunningDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void Initialize()
		{
			// Set icon directly on the image
			mPictureBox.Image = SystemIcons.Warning.ToBitmap();
			AnalyzerUI.Utilities.LocalizeStrings(this, "SEQEDIT_ANALYSIS_ERRORS_BEFORE_RUNNING_DIALOG");
		}

		public bool ViewErrors
		{
			// The Continue button, Escape and closing the window all give Cancel, so each of them
			// reads as false.
			get { return DialogResult == DialogResult.OK; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mViewErrorsButton = new System.Windows.Forms.Button();
			this.mContinueExecutingButton = new System.Windows.Forms.Button();
			this.mPictureBox = new System.Windows.Forms.PictureBox();
			this.mMessageLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mViewErrorsButton
			// 
			this.mViewErrorsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.mViewErrorsButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mViewErrorsButton.Location = new System.Drawing.Point(67, 62);
			this.mViewErrorsButton.Name = "mViewErrorsButton";
			this.mViewErrorsButton.Size = new System.Drawing.Size(122, 23);
			this.mViewErrorsButton.TabIndex = 0;
			this.mViewErrorsButton.Text = "VIEW_ERRORS_BUTTON";
			this.mViewErrorsButton.UseVisualStyleBackColor = true;
			// 
			// mContinueExecutingButton
			// 
			this.mContinueExecutingButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.mContinueExecutingButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mContinueExecutingButton.Location = new System.Drawing.Point(209, 62);
			this.mContinueExecutingButton.Name = "mContinueExecutingButton";
			this.mContinueExecutingButton.Size = new System.Drawing.Size(122, 23);
			this.mContinueExecutingButton.TabIndex = 1;
			this.mContinueExecutingButton.Text = "CONTINUE_EXECUTING_BUTTON";
			this.mContinueExecutingButton.UseVisualStyleBackColor = true;
			// 
			// mPictureBox
			// 
			this.mPictureBox.Location = new System.Drawing.Point(12, 12);
			this.mPictureBox.Name = "mPictureBox";
			this.mPictureBox.Size = new System.Drawing.Size(45, 41);
			this.mPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.mPictureBox.TabIndex = 6;
			this.mPictureBox.TabStop = false;
			// 
			// mMessageLabel
			// 
			this.mMessageLabel.Location = new System.Drawing.Point(63, 16);
			this.mMessageLabel.Name = "mMessageLabel";
			this.mMessageLabel.Size = new System.Drawing.Size(299, 27);
			this.mMessageLabel.TabIndex = 7;
			this.mMessageLabel.Text = "PROMPT_TO_VIEW_ERRORS_MESSAGE";
			// 
			// AnalysisErrorsBeforeRunningDialog
			// 
			this.AcceptButton = this.mViewErrorsButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mContinueExecutingButton;
			this.ClientSize = new System.Drawing.Size(399, 97);
			this.Controls.Add(this.mMessageLabel);
			this.Controls.Add(this.mPictureBox);
			this.Controls.Add(this.mContinueExecutingButton);
			this.Controls.Add(this.mViewErrorsButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AnalysisErrorsBeforeRunningDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ERRORS_BEFORE_RUNNING_DIALOG_TITLE";
			((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
