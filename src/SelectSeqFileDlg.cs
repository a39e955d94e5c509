using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

using System.Windows.Forms;

namespace SeqEdit
{
	/// <summary>
	/// Dialog for choosing a sequence file from the open sequence file list.
	/// </summary>
	public class SelectSeqFileDlg : Form
	{
		private string mSelectedPath;
		private SequenceFileDocument mSelectedSeqFileDoc;
		/// <summary>
		/// The designer width is the floor; the column is widened only when the list grows beyond
		/// it.
		/// </summary>
		private int mMinimumFileListWidth;

		private System.Windows.Forms.Label SelectFileLabel;
		private System.Windows.Forms.Button BrowseBtn;
		private System.Windows.Forms.Button HelpBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private IgnoreEmptySpaceListView SequenceFileList;
		private System.Windows.Forms.ColumnHeader FilePathColumn;
		private System.ComponentModel.Container components;


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="activeSeqFileDoc">The sequence file document that is active in the MainForm.  He is not
		/// included in the list of file to select.</param>
		public SelectSeqFileDlg(SequenceFileDocument activeSeqFileDoc)
		{
			InitializeComponent();
			// Icons are looked up by key in the shared image list.
			this.Icon = NationalInstruments.TestStand.TSUtils.TSImages.ImageToIcon( NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["ni_seqfile.ico"] );
			BrowseBtn.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images["ni_folder_opened.ico"];

			// Set the text for all the buttons and static controls...
			this.Text = MainForm.RString("SELECT_SEQFILE_DLG", "SELECT_SEQFILE_DLG_TITLE");

			SelectFileLabel.Text = MainForm.RString("SELECT_SEQFILE_DLG", "SELECT_SEQFILE_TO_DIFF" );
			OKBtn.Text = MainForm.RString("COMMON_DLG", "OK_BTN_LABEL");
			CancelBtn.Text = MainForm.RString("COMMON_DLG", "CANCEL_BTN_LABEL");
			HelpBtn.Text = MainForm.RString("COMMON_DLG", "HELP_BTN_LABEL");
						
			// Read after InitializeComponent so it holds the designer width before any resize.
			mMinimumFileListWidth = SequenceFileList.Width;
			
			InitializeFileList(activeSeqFileDoc);
		}

		/// <summary>
		/// Read-only property to get the selected path.
		/// </summary>
		public string SelectedPath
		{
			get{ return mSelectedPath; }
		}
		
		/// <summary>
		/// Read-only property to get the selected sequence file doc.
		/// </summary>
		public SequenceFileDocument SelectedSeqFileDoc
		{
			get{ return mSelectedSeqFileDoc; }
		}
	

		///	<summary>
		///	Fill the file list with the open sequence files.
		///	</summary>
		private void InitializeFileList( SequenceFileDocument activeSeqFileDoc )
		{
			ListViewItem item = null;
			ArrayList seqFileDocs;

			// Get all the open files except for the one that's active
			// Add these files to the list of sequence files that can be selected.
			seqFileDocs = MainForm.GetMainForm().GetAllSeqFileDocs();
			foreach(SequenceFileDocument seqFileDoc in seqFileDocs)
			{
				// The active document is compared by reference and left out, so the user cannot
				// pick the file being compared against.
				if( seqFileDoc != activeSeqFileDoc )
				{
					string fullFilePath = seqFileDoc.SequenceFile.Path;
					string displayPath;
					// An unsaved file has an empty path; its display name then serves as both the
					// label and the tooltip, and SelectedPath later returns that name rather than
					// a file path.
					if( fullFilePath.Length == 0  )
					{
						fullFilePath = seqFileDoc.SequenceFile.AsPropertyObjectFile().DisplayName;
						displayPath = fullFilePath;
					}
					else
						displayPath = System.IO.Path.GetFileName(fullFilePath);

					item = new ListViewItem(displayPath);
					item.Tag = seqFileDoc;
					// The tooltip keeps the full path; the selection handler reads SelectedPath
					// back from it.
					item.ToolTipText = fullFilePath;
					SequenceFileList.Items.Insert(SequenceFileList.Items.Count, item);
				}
			}

			// Select the top item in the list
			if( SequenceFileList.Items.Count > 0 )
			{
				// Selecting the first item raises SelectedIndexChanged, so OK is valid right away;
				// with no items, both results stay null.
				SequenceFileList.Items[0].Selected = true;
			}
		}
        
		/// <summary>
		/// This is a static method that displays a file open dialog to select a sequence file.
		/// This is used by both the MainForm and the CompareSeqFileDlg.
		/// It returns the sequence file path if the user selected a new sequence file to compare.
		/// If the user cancelled the file dialog, then this method returns false.
		/// </summary>
		/// <param name="filePath">Path of sequence file to use as a first or second comparison file</param>
		public static bool GetSequenceFilePath( out string filePath )
		{
			string[] pathNames, absolutePaths;
			object defaultExt = System.Type.Missing;
			object defaultFilterIndex = System.Type.Missing;
			int dialogOptions = 2179;
			int flags = 4100;

			filePath = "";
			bool result = MainForm.GetTSEngine().DisplayFileDialog(
				MainForm.RString("SEQEDIT_DIALOGS", "OPEN_SEQUENCE_FILE_TO_DIFF_CAPTION"), // Caption of Dialog
				"",
				"",
				out pathNames, // Out array of paths
				out absolutePaths, // Out array of absolute paths
				dialogOptions,  // FileDialog Options
				"seq", // Default Extension
				flags, // FileDialog flags
				MainForm.RString("SEQEDIT_DIALOGS", "SEQFILE_OPEN_FILTER") + "|", // Filter... File types
				System.Type.Missing,
				ref defaultExt,
				ref defaultFilterIndex);

			// Was a file selected
			if( result )
			{
				// Only the first absolute path is used, even if the dialog returned more.
				filePath = absolutePaths[0];
			}

			return(result);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSeqFileDlg));
			this.SelectFileLabel = new System.Windows.Forms.Label();
			this.BrowseBtn = new System.Windows.Forms.Button();
			this.HelpBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.SequenceFileList = new SeqEdit.IgnoreEmptySpaceListView();
			this.FilePathColumn = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// SelectFileLabel
			// 
			this.SelectFileLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.SelectFileLabel.Location = new System.Drawing.Point(8, 8);
			this.SelectFileLabel.Name = "SelectFileLabel";
			this.SelectFileLabel.Size = new System.Drawing.Size(336, 23);
			this.SelectFileLabel.TabIndex = 0;
			this.SelectFileLabel.Text = "SELECT_FILE_TO_DIFF:";
			// 
			// BrowseBtn
			// 
			this.BrowseBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.BrowseBtn.Location = new System.Drawing.Point(363, 32);
			this.BrowseBtn.Name = "BrowseBtn";
			this.BrowseBtn.Size = new System.Drawing.Size(32, 24);
			this.BrowseBtn.TabIndex = 2;
			this.BrowseBtn.Click += new System.EventHandler(this.BrowseBtn_Click);
			// 
			// HelpBtn
			// 
			this.HelpBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.HelpBtn.Location = new System.Drawing.Point(8, 200);
			this.HelpBtn.Name = "HelpBtn";
			this.HelpBtn.Size = new System.Drawing.Size(75, 23);
			this.HelpBtn.TabIndex = 5;
			this.HelpBtn.Text = "HELP";
			this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.Location = new System.Drawing.Point(232, 200);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(75, 23);
			this.OKBtn.TabIndex = 3;
			this.OKBtn.Text = "OK";
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(320, 200);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(75, 23);
			this.CancelBtn.TabIndex = 4;
			this.CancelBtn.Text = "CANCEL";
			// 
			// SequenceFileList
			// 
			this.SequenceFileList.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.SequenceFileList.AutoArrange = false;
			this.SequenceFileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.FilePathColumn});
			this.SequenceFileList.FullRowSelect = true;
			this.SequenceFileList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.SequenceFileList.HideSelection = false;
			this.SequenceFileList.LabelWrap = false;
			this.SequenceFileList.Location = new System.Drawing.Point(8, 32);
			this.SequenceFileList.MultiSelect = false;
			this.SequenceFileList.Name = "SequenceFileList";
			this.SequenceFileList.ShowItemToolTips = true;
			this.SequenceFileList.Size = new System.Drawing.Size(336, 152);
			this.SequenceFileList.TabIndex = 1;
			this.SequenceFileList.UseCompatibleStateImageBehavior = false;
			this.SequenceFileList.View = System.Windows.Forms.View.Details;
			this.SequenceFileList.SelectedIndexChanged += new System.EventHandler(this.SeqFileList_SelectedIndexChanged);
			this.SequenceFileList.DoubleClick += new System.EventHandler(this.SeqFileList_DoubleClick);
			this.SequenceFileList.Resize += new System.EventHandler(this.SeqFileList_Resize);
			// 
			// FilePathColumn
			// 
			this.FilePathColumn.Text = "FILE PATH";
			this.FilePathColumn.Width = 330;
			// 
			// SelectSeqFileDlg
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(408, 238);
			this.Controls.Add(this.SequenceFileList);
			this.Controls.Add(this.HelpBtn);
			this.Controls.Add(this.BrowseBtn);
			this.Controls.Add(this.SelectFileLabel);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectSeqFileDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SELECT SEQUENCE FILE TITLE";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SelectSeqFileDlg_HelpRequested);
			this.ResumeLayout(false);

		}
		#endregion


		private void HelpBtn_Click(object sender, System.EventArgs e)
		{
			DisplayHelp();
		}

		static void DisplayHelp()
		{
			NationalInstruments.TestStand.TSUtils.TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 2440 );
		}

		private void BrowseBtn_Click(object sender, System.EventArgs e)
		{
			string filePath;
			// A browsed file is not an open document, so the document is cleared and the caller
			// must go by SelectedPath.
			if( GetSequenceFilePath(out filePath) )
			{
				 mSelectedPath = filePath;
				 mSelectedSeqFileDoc = null;
				 DialogResult = DialogResult.OK;
			}
		}

		private void SeqFileList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Deselecting gives zero selected items; the last choice is kept, so OK still returns
			// it.
			if( SequenceFileList.SelectedItems.Count > 0 )
			{
				mSelectedPath = SequenceFileList.SelectedItems[0].ToolTipText;
				mSelectedSeqFileDoc = (SequenceFileDocument)SequenceFileList.SelectedItems[0].Tag;
			}
		}

		/// <summary>
		/// Double-clicks on empty space never arrive here, because the list view drops them.
		/// </summary>
		private void SeqFileList_DoubleClick(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void SeqFileList_Resize(object sender, System.EventArgs e)
		{
			// Resize the width of the column to always be the width of the list
			if( mMinimumFileListWidth < SequenceFileList.Width )
			{
				FilePathColumn.Width = SequenceFileList.Width-4;
			}
		}
		

		private void SelectSeqFileDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			DisplayHelp();
		}
	}

	/// <summary>
	/// ListView that ignores clicks on the empty space below its items.
	/// </summary>
	public class IgnoreEmptySpaceListView : ListView
	{
		public IgnoreEmptySpaceListView()
		{
		}

		/// <summary>
		/// The hit test uses the current cursor position rather than the message coordinates.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// LBUTTONDOWN - prevent space + click from selecting item
			// LBUTTONDBLCLK - prevent space + double click from double clicking on item
			if ( m.Msg == (int) 0x0201 || m.Msg == (int) 0x0203)
			{
				Point localPoint = this.PointToClient(Cursor.Position);
			
				// A click below the last item only takes focus and is not passed on, so the
				// current selection stays and no double click reaches the dialog.
				if(this.GetItemAt(localPoint.X, localPoint.Y) == null)
				{
					// prevent default selection behavior
					this.Focus();
					return;
				}
			}
			base.WndProc (ref m);
		}
	}
}
