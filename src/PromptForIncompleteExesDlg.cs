/*
 * Shows the executions still running and lets the user terminate or abort all of them, cancel, or
 * open help. The constructor localizes the captions and lists each execution's display name. It
 * enables Terminate All and Abort All only when the current user holds the matching engine
 * privilege. Either action button asks the engine to stop every execution and then enables
 * mEndDialogTimer. The timer's Tick handler polls the application manager's incomplete-execution
 * count and closes the modal dialog with OK once it reaches zero, while Cancel closes it with
 * Cancel through the button's DialogResult.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
 
using NationalInstruments.TestStand.TSUtils;
using API = NationalInstruments.TestStand.Interop.API;
 
namespace SeqEdit
{
	/// <summary>
	/// Summary description for PromptForIncompleteExesDlg.
	/// </summary>
	public class PromptForIncompleteExesDlg : Form
	{
		private System.Windows.Forms.Button mTermAllBtn;
		private System.Windows.Forms.Button mCancelBtn;
		private System.Windows.Forms.Button mAbortAllBtn;
		private System.Windows.Forms.Button mHelpBtn;
		private System.Windows.Forms.Label mDescLabel;
		private System.Windows.Forms.ListView mExeList;
		private System.Windows.Forms.ColumnHeader mListColumn;
		/// <summary>
		/// Polls for completion after Terminate All or Abort All; it is created on the components
		/// container, so Dispose releases it.
		/// </summary>
		private System.Windows.Forms.Timer mEndDialogTimer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Constructor to initialize a new instance of the PromptForIncompleteExesDlg
		/// </summary>
		/// <param name="execList">An ArrayList containing Execution objects to display.</param>
		public PromptForIncompleteExesDlg(ArrayList execList)
		{
			InitializeComponent();
			
			this.Text = MainForm.RString("SHUTDOWN_EXECUTIONS_DLG", "DIALOG_TITLE");

			mTermAllBtn.Text = MainForm.RString("SHUTDOWN_EXECUTIONS_DLG", "TERMINATE_ALL_BUTTON_TEXT");
			mAbortAllBtn.Text = MainForm.RString("SHUTDOWN_EXECUTIONS_DLG", "ABORT_ALL_BUTTON_TEXT");

			mDescLabel.Text = MainForm.RString("SHUTDOWN_EXECUTIONS_DLG", "EXPLAIN_TEXT");

			mCancelBtn.Text = MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
			mHelpBtn.Text = MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");

			// Stretches the single headerless column across the list so names are not cut off at
			// the default column width.
			mListColumn.Width = mExeList.ClientRectangle.Width;

			mTermAllBtn.Enabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("Terminate");
			mAbortAllBtn.Enabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("Abort");
 
			// The foreach casts each element to API.Execution, so any other object in the list
			// throws InvalidCastException.
			foreach (API.Execution exec in execList)
			{
				mExeList.Items.Add(exec.DisplayName);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mTermAllBtn = new System.Windows.Forms.Button();
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.mAbortAllBtn = new System.Windows.Forms.Button();
			this.mHelpBtn = new System.Windows.Forms.Button();
			this.mDescLabel = new System.Windows.Forms.Label();
			this.mExeList = new System.Windows.Forms.ListView();
			this.mListColumn = new System.Windows.Forms.ColumnHeader();
			this.mEndDialogTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// mTermAllBtn
			// 
			this.mTermAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTermAllBtn.Location = new System.Drawing.Point(112, 256);
			this.mTermAllBtn.Name = "mTermAllBtn";
			this.mTermAllBtn.Size = new System.Drawing.Size(96, 23);
			this.mTermAllBtn.TabIndex = 0;
			this.mTermAllBtn.Text = "TERMINATE ALL";
			this.mTermAllBtn.Click += new System.EventHandler(this.mTermAllBtn_Click);
			// 
			// mCancelBtn
			// 
			this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelBtn.Location = new System.Drawing.Point(320, 256);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.Size = new System.Drawing.Size(96, 23);
			this.mCancelBtn.TabIndex = 2;
			this.mCancelBtn.Text = "CANCEL";
			// 
			// mAbortAllBtn
			// 
			this.mAbortAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAbortAllBtn.Location = new System.Drawing.Point(216, 256);
			this.mAbortAllBtn.Name = "mAbortAllBtn";
			this.mAbortAllBtn.Size = new System.Drawing.Size(96, 23);
			this.mAbortAllBtn.TabIndex = 1;
			this.mAbortAllBtn.Text = "ABORT ALL";
			this.mAbortAllBtn.Click += new System.EventHandler(this.mAbortAllBtn_Click);
			// 
			// mHelpBtn
			// 
			this.mHelpBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mHelpBtn.Location = new System.Drawing.Point(8, 256);
			this.mHelpBtn.Name = "mHelpBtn";
			this.mHelpBtn.Size = new System.Drawing.Size(96, 23);
			this.mHelpBtn.TabIndex = 4;
			this.mHelpBtn.Text = "HELP";
			this.mHelpBtn.Click += new System.EventHandler(this.mHelpBtn_Click);
			// 
			// mDescLabel
			// 
			this.mDescLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDescLabel.Location = new System.Drawing.Point(8, 8);
			this.mDescLabel.Name = "mDescLabel";
			this.mDescLabel.Size = new System.Drawing.Size(408, 48);
			this.mDescLabel.TabIndex = 5;
			this.mDescLabel.Text = "DESC";
			// 
			// mExeList
			// 
			this.mExeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.mListColumn});
			this.mExeList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mExeList.Location = new System.Drawing.Point(8, 64);
			this.mExeList.Name = "mExeList";
			this.mExeList.Size = new System.Drawing.Size(408, 184);
			this.mExeList.TabIndex = 3;
			this.mExeList.View = System.Windows.Forms.View.Details;
			// 
			// mEndDialogTimer
			// 
			this.mEndDialogTimer.Tick += new System.EventHandler(this.mEndDialogTimer_Tick);
			// 
			// PromptForIncompleteExesDlg
			// 
			this.AcceptButton = this.mTermAllBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelBtn;
			this.ClientSize = new System.Drawing.Size(426, 288);
			this.Controls.Add(this.mExeList);
			this.Controls.Add(this.mDescLabel);
			this.Controls.Add(this.mHelpBtn);
			this.Controls.Add(this.mAbortAllBtn);
			this.Controls.Add(this.mCancelBtn);
			this.Controls.Add(this.mTermAllBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PromptForIncompleteExesDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PromptForIncompleteExesDlg";
			this.ResumeLayout(false);

		}

		#endregion

		private void mHelpBtn_Click(object sender, System.EventArgs e)
		{
			TSHelpManager.DisplayHelpTopic( MainForm.GetTSEngine(), 2471);
		}

		private void mTermAllBtn_Click(object sender, System.EventArgs e)
		{
			// TerminateAll only requests termination; the dialog stays open until the timer finds
			// no incomplete executions.
			MainForm.GetTSEngine().TerminateAll();

			// Start the echo timer to close the dialog when the executions all terminate...
			mEndDialogTimer.Enabled = true;  // fire the timer and close the dialog before returning back to the ShutDown code...
		}

		private void mAbortAllBtn_Click(object sender, System.EventArgs e)
		{
			MainForm.GetTSEngine().AbortAll();

			// Start the echo timer to close the dialog when the executions all abort...
			mEndDialogTimer.Enabled = true;  // fire the timer and close the dialog before returning back to the ShutDown code...
		}

		/// <summary>
		/// Runs on each tick once enabled; while any execution is still incomplete it does nothing,
		/// so the dialog keeps waiting. The count comes from the application manager, not from the
		/// list passed to the constructor.
		/// </summary>
		private void mEndDialogTimer_Tick(object sender, System.EventArgs e)
		{
			// Close the modal dialog when the executions are all gone...
			if( MainForm.GetMainForm().mApplicationManager.Executions.NumIncomplete == 0 )
				DialogResult = DialogResult.OK;  // Automatically close the window when the Terminate All finishes...
		}
	}
}
