/*
 * Asks which modified files to save before logout, shutdown, closing all windows or a save-all,
 * showing one checkbox row per file holder. The Reason passed in picks the title, description,
 * Exit button caption and help topic, and for a save-all it hides the Exit button.
 * BuildModifiedFileList puts files the user may save at the top, checked when they count as
 * modified, and the others at the bottom with a tag. mFileList_ItemCheck refuses checks on files
 * the user cannot save and keeps a count that enables Save. Clicking Save copies the checked
 * holders into mFilesToSave before the dialog returns Yes, while Exit returns No and Cancel
 * returns Cancel without filling that list.
 */
using System;
using System.ComponentModel;
using System.Collections;

using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for PromptToSaveModifiedFilesDlg.
	/// </summary>
	public class PromptToSaveModifiedFilesDlg : Form
	{
        public enum Reason
        {
            ForLogout,
            ForShutdown,
            ForCloseAllWindows,
            ForSaveAll
        }
        
		private Reason mReason;
		private System.Windows.Forms.Button mExitBtn;
		private System.Windows.Forms.Button mSaveBtn;
		private System.Windows.Forms.ListView mFileList;
		private System.Windows.Forms.ColumnHeader mListColumn;
		private System.Windows.Forms.Label mDescLabel;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button helpBtn;
		/// <summary>
		/// Number of checked rows, changed only in mFileList_ItemCheck; Save is enabled while it is
		/// above zero.
		/// </summary>
		private int mNumCheckedItems;
		private System.ComponentModel.Container components;

        /// <summary>
        /// Constructor to initialize a new instance of the PromptToSaveModifiedFilesDlg
        /// </summary>
        /// <param name="fileHolderList">An ArrayList containing ITSFileHolder objects to display.</param>
		public PromptToSaveModifiedFilesDlg( ArrayList fileHolderList , Reason reason)
        {
			mReason = reason;

			InitializeComponent();
			
			if( mReason == Reason.ForSaveAll )
				this.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "DIALOG_TITLE_SAVE_ALL");
			else
				this.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "DIALOG_TITLE");

			mSaveBtn.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "SAVE_ALL_BUTTON_TEXT");

			switch( reason )
			{
				case Reason.ForCloseAllWindows:
					mExitBtn.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "CLOSE_ALL_WINDOWS_DISCARD_ALL_BUTTON_TEXT");
					mDescLabel.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "EXPLAIN_CLOSE_ALL_WINDOWS_TEXT");
					break;
				case Reason.ForLogout:
					mExitBtn.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "LOGOUT_DISCARD_ALL_BUTTON_TEXT");
					mDescLabel.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "EXPLAIN_LOGOUT_TEXT");
					break;
				case Reason.ForSaveAll:
					// With no discard choice left, the user can only save the checked files or
					// cancel.
					mExitBtn.Enabled = false;
					mExitBtn.Visible = false;
					mDescLabel.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "EXPLAIN_SAVE_ALL_WINDOW_TEXT");
					break;
				case Reason.ForShutdown:
					mExitBtn.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "SHUTDOWN_DISCARD_ALL_BUTTON_TEXT");
					mDescLabel.Text = MainForm.RString("SHUTDOWN_MODIFIED_FILES_DLG", "EXPLAIN_SHUTDOWN_TEXT");
					break;
			}
			cancelBtn.Text = MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
			helpBtn.Text = MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");

			mListColumn.Width = mFileList.ClientRectangle.Width;

			BuildModifiedFileList( fileHolderList );
			
			mSaveBtn.Enabled = ( mNumCheckedItems > 0 );
		}

		/// <summary>
		/// Get the ITSFileHolder objects associated with items the user selected to save.
		/// </summary>
		public ArrayList mFilesToSave = new ArrayList();

		/// <summary>
		/// Build a list of all the files with CheckBoxes so the user can selectively
		/// choose which files to save.
		/// </summary>
		/// <param name="fileHolderList">An ArrayList containing ITSFileHolder objects to display.</param>
		private void BuildModifiedFileList( ArrayList fileHolderList )
		{
			// Next slot at the top of the list for a savable file; unsavable files are appended
			// after all of them. Example: A (may save), B (may not), C (may save) yields A, C, B,
			// keeping each group in input order.
			int insertionIndex = 0;

			// Files the user may save go to the top of the list, the others to the bottom...
			foreach( ITSFileHolder file in fileHolderList )
			{
				bool needsSavePrivilege, readOnly, modifiedByUser;
				int itemIndex;
				ListViewItem item;
				 
				needsSavePrivilege = ! file.CurrentUserHasSavePrivilege;
				readOnly = file.IsReadOnly;
				// Checked only when the user may save and the file is not both read-only and
				// unmodified by the user. Example: savable, read-only and not modified by the user
				// gives false; savable and writable gives true whatever IsModifiedByUser says; any
				// file without save privilege gives false.
				modifiedByUser = ! needsSavePrivilege && ! (! file.IsModifiedByUser & readOnly);

				if( ! needsSavePrivilege )
				{
					itemIndex = insertionIndex;
					insertionIndex = insertionIndex + 1;
				}
				else
					itemIndex = mFileList.Items.Count;

				string text = file.DisplayName;
				if( readOnly )
				{
					// Both tags can apply, appended in this order after the display name.
					text = text + " " + MainForm.RString("SEQEDIT_DIALOGS", "READ_ONLY_TAG");
				}
				if( needsSavePrivilege )
				{
					text = text + " " + MainForm.RString("SEQEDIT_DIALOGS", "NO_SAVE_PRIV_TAG");
				}
				 
				item = mFileList.Items.Insert(itemIndex,text);
				// The Tag carries the file holder so ItemCheck and the Save click can read it back
				// from the row.
				item.Tag = file;
				item.Checked = modifiedByUser;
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
			this.mExitBtn = new System.Windows.Forms.Button();
			this.mSaveBtn = new System.Windows.Forms.Button();
			this.mFileList = new System.Windows.Forms.ListView();
			this.mListColumn = new System.Windows.Forms.ColumnHeader();
			this.mDescLabel = new System.Windows.Forms.Label();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.helpBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mExitBtn
			// 
			this.mExitBtn.DialogResult = System.Windows.Forms.DialogResult.No;
			this.mExitBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mExitBtn.Location = new System.Drawing.Point(280, 332);
			this.mExitBtn.Name = "mExitBtn";
			this.mExitBtn.Size = new System.Drawing.Size(128, 23);
			this.mExitBtn.TabIndex = 3;
			this.mExitBtn.Text = "EXIT";
			this.mExitBtn.Click += new System.EventHandler(this.mExitBtn_Click);
			// 
			// mSaveBtn
			// 
			this.mSaveBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.mSaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mSaveBtn.Location = new System.Drawing.Point(144, 332);
			this.mSaveBtn.Name = "mSaveBtn";
			this.mSaveBtn.Size = new System.Drawing.Size(128, 23);
			this.mSaveBtn.TabIndex = 2;
			this.mSaveBtn.Text = "SAVE";
			this.mSaveBtn.Click += new System.EventHandler(this.mSaveBtn_Click);
			// 
			// mFileList
			// 
			this.mFileList.CheckBoxes = true;
			this.mFileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.mListColumn});
			this.mFileList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mFileList.Location = new System.Drawing.Point(8, 60);
			this.mFileList.Name = "mFileList";
			this.mFileList.Size = new System.Drawing.Size(536, 256);
			this.mFileList.TabIndex = 1;
			this.mFileList.View = System.Windows.Forms.View.Details;
			this.mFileList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mFileList_ItemCheck);
			// 
			// mDescLabel
			// 
			this.mDescLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDescLabel.Location = new System.Drawing.Point(8, 8);
			this.mDescLabel.Name = "mDescLabel";
			this.mDescLabel.Size = new System.Drawing.Size(536, 48);
			this.mDescLabel.TabIndex = 0;
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelBtn.Location = new System.Drawing.Point(416, 332);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(128, 23);
			this.cancelBtn.TabIndex = 4;
			this.cancelBtn.Text = "CANCEL";
			// 
			// helpBtn
			// 
			this.helpBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpBtn.Location = new System.Drawing.Point(8, 332);
			this.helpBtn.Name = "helpBtn";
			this.helpBtn.Size = new System.Drawing.Size(128, 23);
			this.helpBtn.TabIndex = 5;
			this.helpBtn.Text = "HELP";
			this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
			// 
			// PromptToSaveModifiedFilesDlg
			// 
			this.AcceptButton = this.mSaveBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(552, 366);
			this.Controls.Add(this.mExitBtn);
			this.Controls.Add(this.mSaveBtn);
			this.Controls.Add(this.mFileList);
			this.Controls.Add(this.mDescLabel);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.helpBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PromptToSaveModifiedFilesDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PromptToSaveModifiedFilesDlg";
			this.ResumeLayout(false);

		}

		#endregion

		private void mFileList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Maintain a count of checked items so we can enable/disable the save button...
			ListViewItem item = mFileList.Items[e.Index];
			ITSFileHolder fileHolder = item.Tag as ITSFileHolder;
			if( e.NewValue == CheckState.Checked )
			{
				// A row for a file the user cannot save is forced back to unchecked after a
				// message naming the file.
				if( ! fileHolder.CurrentUserHasSavePrivilege )
				{
					MainForm.MsgBox( MainForm.RString("SEQEDIT_DIALOGS", "NO_SAVE_PRIV_MSG").Replace("%1", fileHolder.DisplayName) );
					e.NewValue = CheckState.Unchecked;
				} 
			}

			// Counting only real changes keeps the tally right when a check is refused, because
			// NewValue then equals CurrentValue and the count is left alone.
			if (e.CurrentValue != e.NewValue)
			{
				// Add or remove to number of checked items if value has changed
				if (e.NewValue == CheckState.Checked)
				{
					mNumCheckedItems++;
				}
				else
				{
					mNumCheckedItems--;
				}
			}
		
			mSaveBtn.Enabled = ( mNumCheckedItems > 0 );
		}

		private void helpBtn_Click(object sender, System.EventArgs e)
		{
			// Each Reason maps to its own help topic number.
			switch(mReason)
			{
				case Reason.ForLogout:
					TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2473);
					break;
				case Reason.ForShutdown:
					TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2472);
					break;
				case Reason.ForCloseAllWindows:
					TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2474);
					break;
				case Reason.ForSaveAll:
					TSHelpManager.DisplayHelpTopic( MainForm.GetTSEngine(), 2475);
					break;
			}
		}

		/// <summary>
		/// Runs before ShowDialog returns, since the button's DialogResult of Yes only closes the
		/// form; rows are visited in list order, so savable files come first in mFilesToSave.
		/// </summary>
		private void mSaveBtn_Click(object sender, System.EventArgs e)
		{
			// Remember each item the user wanted to save
			foreach( ListViewItem item in mFileList.Items )
			{
				ITSFileHolder fileHolder = item.Tag as ITSFileHolder;
				if( item.Checked )
					mFilesToSave.Add( fileHolder );
			}
		}

		/// <summary>
		/// Closing with No comes from the button's DialogResult; nothing is added to mFilesToSave
		/// here.
		/// </summary>
		private void mExitBtn_Click(object sender, System.EventArgs e)
		{
		}
	}
}
