using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	public partial class SeqCallLoadPrototypeDlg : Form, ITestStandControlData
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is used by the Form Designer -- do not modify the 
		/// contents using the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallLoadPrototypeDlg));
			this.mCurrentFileAbsPathTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
			this.mCurrentFileAbsPathTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
			this.mCurrentFileTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
			this.mCurrentFileTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
			this.mSequenceComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mSequenceLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mFilePathnameLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mFilePathnameControl = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
			this.mUseCurrentFileCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mCancelButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mOkButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			((System.ComponentModel.ISupportInitialize)(this.mSequenceComboBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mCurrentFileAbsPathTextBox
			// 
			this.mCurrentFileAbsPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrentFileAbsPathTextBox.Location = new System.Drawing.Point(107, 132);
			this.mCurrentFileAbsPathTextBox.Name = "mCurrentFileAbsPathTextBox";
			this.mCurrentFileAbsPathTextBox.ReadOnly = true;
			this.mCurrentFileAbsPathTextBox.Size = new System.Drawing.Size(271, 20);
			this.mCurrentFileAbsPathTextBox.TabIndex = 4;
			this.mCurrentFileAbsPathTextBox.Visible = false;
			// 
			// mCurrentFileAbsPathTextBoxContainer
			// 
			this.mCurrentFileAbsPathTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrentFileAbsPathTextBoxContainer.ChildControl = this.mCurrentFileAbsPathTextBox;
			this.mCurrentFileAbsPathTextBoxContainer.Location = new System.Drawing.Point(107, 132);
			this.mCurrentFileAbsPathTextBoxContainer.Name = "mCurrentFileAbsPathTextBoxContainer";
			this.mCurrentFileAbsPathTextBoxContainer.Size = new System.Drawing.Size(271, 20);
			this.mCurrentFileAbsPathTextBoxContainer.TabIndex = 4;
			this.mCurrentFileAbsPathTextBoxContainer.Visible = false;
			// 
			// mCurrentFileTextBox
			// 
			this.mCurrentFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrentFileTextBox.Location = new System.Drawing.Point(107, 110);
			this.mCurrentFileTextBox.Name = "mCurrentFileTextBox";
			this.mCurrentFileTextBox.ReadOnly = true;
			this.mCurrentFileTextBox.Size = new System.Drawing.Size(271, 20);
			this.mCurrentFileTextBox.TabIndex = 3;
			this.mCurrentFileTextBox.Text = "CURRENT_SEQUENCE_FILE";
			this.mCurrentFileTextBox.Visible = false;
			// 
			// mCurrentFileTextBoxContainer
			// 
			this.mCurrentFileTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mCurrentFileTextBoxContainer.ChildControl = this.mCurrentFileTextBox;
			this.mCurrentFileTextBoxContainer.Location = new System.Drawing.Point(107, 110);
			this.mCurrentFileTextBoxContainer.Name = "mCurrentFileTextBoxContainer";
			this.mCurrentFileTextBoxContainer.Size = new System.Drawing.Size(271, 20);
			this.mCurrentFileTextBoxContainer.TabIndex = 3;
			this.mCurrentFileTextBoxContainer.Visible = false;
			// 
			// mSequenceComboBox
			// 
			this.mSequenceComboBox.Location = new System.Drawing.Point(106, 89);
			this.mSequenceComboBox.Name = "mSequenceComboBox";
			this.mSequenceComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSequenceComboBox.OcxState")));
			this.mSequenceComboBox.Size = new System.Drawing.Size(497, 19);
			this.mSequenceComboBox.TabIndex = 6;
			this.mSequenceComboBox.Changed += new NationalInstruments.TestStand.Interop.Controls.Ax._TSComboBoxEvents_ChangedEventHandler(this.mSequenceComboBox_Changed);
			// 
			// mSequenceLabel
			// 
			this.mSequenceLabel.Location = new System.Drawing.Point(5, 89);
			this.mSequenceLabel.Name = "mSequenceLabel";
			this.mSequenceLabel.Size = new System.Drawing.Size(66, 13);
			this.mSequenceLabel.TabIndex = 5;
			this.mSequenceLabel.Text = "SEQUENCE";
			// 
			// mFilePathnameLabel
			// 
			this.mFilePathnameLabel.Location = new System.Drawing.Point(5, 38);
			this.mFilePathnameLabel.Name = "mFilePathnameLabel";
			this.mFilePathnameLabel.Size = new System.Drawing.Size(95, 13);
			this.mFilePathnameLabel.TabIndex = 1;
			this.mFilePathnameLabel.Text = "FILE_PATHNAME";
			// 
			// mFilePathnameControl
			// 
			this.mFilePathnameControl.BackColor = System.Drawing.Color.Transparent;
			this.mFilePathnameControl.Location = new System.Drawing.Point(106, 38);
			this.mFilePathnameControl.MRULookupString = "_SequenceAdp_MRUList";
			this.mFilePathnameControl.Name = "mFilePathnameControl";
			this.mFilePathnameControl.ReadOnly = false;
			this.mFilePathnameControl.RelativePath = "";
			this.mFilePathnameControl.Size = new System.Drawing.Size(497, 44);
			this.mFilePathnameControl.TabIndex = 2;
			this.mFilePathnameControl.UseProcessModelMRUList = false;
			this.mFilePathnameControl.AbsolutePathChanged += new NationalInstruments.TestStand.SeqEdit.Support.PathControl.AbsolutePathChangedDelegate(this.mFilePathnameControl_AbsolutePathChanged);
			// 
			// mUseCurrentFileCheckBox
			// 
			this.mUseCurrentFileCheckBox.Location = new System.Drawing.Point(8, 7);
			this.mUseCurrentFileCheckBox.Name = "mUseCurrentFileCheckBox";
			this.mUseCurrentFileCheckBox.Size = new System.Drawing.Size(135, 17);
			this.mUseCurrentFileCheckBox.TabIndex = 0;
			this.mUseCurrentFileCheckBox.Text = "USE_CURRENT_FILE";
			this.mUseCurrentFileCheckBox.UseVisualStyleBackColor = true;
			this.mUseCurrentFileCheckBox.CheckedChanged += new System.EventHandler(this.mUseCurrentFileCheckBox_CheckedChanged);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(528, 127);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 8;
			this.mCancelButton.Text = "CANCEL";
			this.mCancelButton.UseVisualStyleBackColor = true;
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mOkButton
			// 
			this.mOkButton.Location = new System.Drawing.Point(447, 127);
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.Size = new System.Drawing.Size(75, 23);
			this.mOkButton.TabIndex = 7;
			this.mOkButton.Text = "OK";
			this.mOkButton.UseVisualStyleBackColor = true;
			this.mOkButton.Click += new System.EventHandler(this.mOkButton_Click);
			// 
			// mHelpButton
			// 
			this.mHelpButton.Location = new System.Drawing.Point(8, 127);
			this.mHelpButton.Name = "mHelpButton";
			this.mHelpButton.Size = new System.Drawing.Size(75, 23);
			this.mHelpButton.TabIndex = 9;
			this.mHelpButton.Text = "HELP";
			this.mHelpButton.UseVisualStyleBackColor = true;
			this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
			// 
			// SeqCallLoadPrototypeDlg
			// 
			this.AcceptButton = this.mOkButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(613, 154);
			this.Controls.Add(this.mCurrentFileAbsPathTextBoxContainer);
			this.Controls.Add(this.mCurrentFileTextBoxContainer);
			this.Controls.Add(this.mSequenceComboBox);
			this.Controls.Add(this.mSequenceLabel);
			this.Controls.Add(this.mFilePathnameLabel);
			this.Controls.Add(this.mFilePathnameControl);
			this.Controls.Add(this.mUseCurrentFileCheckBox);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mHelpButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SeqCallLoadPrototypeDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LOAD_SEQUENCE_PROTOTYPE";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SeqCallLoadPrototypeDlg_FormClosed);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SeqCallLoadPrototypeDlg_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.mSequenceComboBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
