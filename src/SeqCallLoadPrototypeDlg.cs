/*
 * Lets the user pick a sequence, either from the caller's current sequence file or from a file on
 * disk loaded through the engine. After construction, Initialize must be called: it translates the
 * texts, sets up the path control, places the current-file boxes where the path control sits, and
 * fills the list. Ticking the check box or changing the path reloads the combo box through
 * LoadSequences, which enables OK only when at least one sequence is listed. A file loaded from
 * disk is held in mSequenceFile and released on Cancel or on any close without OK; after OK it
 * stays loaded for GetSequence until ReleaseSequenceFile is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public partial class SeqCallLoadPrototypeDlg : Form, ITestStandControlData
	{
		/// <summary>
		/// True only after the OK button was clicked; Initialize and Cancel set it back to false.
		/// </summary>
		public bool Ok
		{
			get { return mOk; }
		}

		/// <summary>
		/// The setter does not refresh the controls; a value set before Initialize picks the
		/// starting state of the check box.
		/// </summary>
		public bool UseCurrentFile
		{
			set { mUseCurrentFile = value; }
			get { return mUseCurrentFile; }
		}

		/// <summary>
		/// Follows the combo box selection through the Changed handler; LoadSequences empties it
		/// when no sequence is listed.
		/// </summary>
		public string SequenceName
		{
			get { return mSequenceName; }
		}

		/// <summary>
		/// Set only when LoadSequences lists at least one sequence and never cleared, so it can
		/// still hold the path of an earlier file.
		/// </summary>
		public string SequenceFileAbsPath
		{
			get { return mSequenceFileAbsPath; }
		}

		#region Private data...
		private bool 						mOk;
		private bool 						mUseCurrentFile;
		private string 						mSequenceName = "";
		private string 						mSequenceFileAbsPath = "";
		/// <summary>
		/// Supplied by the caller and never released by this dialog, unlike mSequenceFile.
		/// </summary>
		private SequenceFile 				mCurrentSequenceFile;
		private NationalInstruments.TestStand.Interop.API.Engine				mEngine;
		/// <summary>
		/// Loaded by LoadSequenceFile and owned by this dialog until ReleaseSequenceFile clears it.
		/// </summary>
		private SequenceFile 				mSequenceFile;

		private System.ComponentModel.IContainer components;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mHelpButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mOkButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSButton mCancelButton;
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mUseCurrentFileCheckBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mFilePathnameLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSequenceLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mSequenceComboBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mCurrentFileAbsPathTextBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mCurrentFileAbsPathTextBoxContainer;
		private NationalInstruments.TestStand.SeqEdit.Support.TSTextBox mCurrentFileTextBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer mCurrentFileTextBoxContainer;
		public  NationalInstruments.TestStand.SeqEdit.Support.PathControl mFilePathnameControl;

		#endregion

		#region Construction, destruction, and initialization...

		public SeqCallLoadPrototypeDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads currentSequenceFile.Path directly, so a null current file throws here.
		/// </summary>
		public void Initialize(ITranslator translator, SequenceFile currentSequenceFile, NationalInstruments.TestStand.Interop.API.Engine engine)
		{
			mCurrentSequenceFile = currentSequenceFile;
			mEngine = engine;

			ITranslator t = new ControlTranslator("SEQUENCE_CALL_LOAD_PROTOTYPE_DIALOG", translator);
			Text = t.Translate(Text);
			mUseCurrentFileCheckBox.Text = t.Translate(mUseCurrentFileCheckBox.Text);
			mFilePathnameLabel.Translate(t);
			mSequenceLabel.Translate(t);
			mOkButton.Text     = t.Translate("OK","COMMON_DIALOG");
			mCancelButton.Text = t.Translate("CANCEL","COMMON_DIALOG");
			mHelpButton.Text   = t.Translate("HELP","COMMON_DIALOG");
			mCurrentFileTextBox.Text = t.Translate("CURRENT_SEQUENCE_FILE","STEP_MODULE_SEQUENCE_SETTINGS");

			// The file dialog filter is built as description|pattern pairs, translated names
			// followed by the fixed patterns.
			string filter = t.Translate("SEQUENCE_FILES", "COMMON_DLG");
			filter += " (*.seq)|*.seq|";
			filter += t.Translate("ALL_FILES", "COMMON_DLG");
			filter += " (*.*)|*.*||";

			mFilePathnameControl.Initialize(t, this);
			mFilePathnameControl.BrowseButtonToolTip = t.Translate("BROWSE_BUTTON_TOOLTIP");
			mFilePathnameControl.FileDialogOptions.Title = t.Translate("SELECT_FILE_DLG_TITLE", "SEQUENCING ADAPTER");
			mFilePathnameControl.FileDialogOptions.DefaultExt = "seq";
			mFilePathnameControl.FileDialogOptions.Filter = filter;
			mFilePathnameControl.FileDialogOptions.FileMustExist = true;

			mFilePathnameControl.CurrentSequenceFile = mCurrentSequenceFile;
			mCurrentFileAbsPathTextBox.Text = mCurrentSequenceFile.Path;

			// Stacks the two current-file boxes on the path control's spot; with the control at y
			// 38 and a box height of 20, the path box lands at y 38 + 20 + 3 = 61.
			mCurrentFileTextBox.Location = mFilePathnameControl.Location;
			mCurrentFileTextBox.Width = mFilePathnameControl.Width;
			Point loc = mCurrentFileTextBox.Location;
			loc.Y = mCurrentFileTextBox.Location.Y+mCurrentFileTextBox.Height+3;
			mCurrentFileAbsPathTextBox.Location = loc;
			mCurrentFileAbsPathTextBox.Width = mFilePathnameControl.Width;

			mOkButton.FlatAppearance.BorderSize = 1;
			mCancelButton.FlatAppearance.BorderSize = 1;
			mHelpButton.FlatAppearance.BorderSize = 1;

			mOk = false;
			// OK stays disabled until LoadSequences lists a sequence.
			mOkButton.Enabled = false;

			// Changing Checked raises CheckedChanged, which also calls UpdateFileControls; the
			// explicit call covers an unchanged value, so the list may be loaded twice.
			mUseCurrentFileCheckBox.Checked = UseCurrentFile;
			UpdateFileControls();
		}

		private void LoadSequences(NationalInstruments.TestStand.Interop.API.SequenceFile SequenceFile)
		{
			if(SequenceFile != null)
			{
				mSequenceComboBox.Items.Clear();

				// A sequence is listed when it is not flagged, or when hidden properties are shown
				// and the file is not both protected and locked.
				bool bIsLockedFile = (int)SequenceFile.AsPropertyObjectFile().Protection == 2 && SequenceFile.AsPropertyObjectFile().Locked;
				bool bShowHidden = MainForm.GetTSEngine().ShowHiddenProperties;

				int n = SequenceFile.NumSequences;
				int listed = 0;
				for (int i=0; i<n; i++)
				{
					NationalInstruments.TestStand.Interop.API.Sequence sequence = SequenceFile.GetSequence(i);

					bool bSeqIsLocked = (sequence.AsPropertyObject().GetFlags("", 0) & 0x18) != 0;

					if (!bSeqIsLocked || (bShowHidden && !bIsLockedFile))
					{
						string name = sequence.Name;
						mSequenceComboBox.Items.InsertItem(-1, new TSComboBoxItem(name));
						listed++;
					}
				}

				if (listed > 0)
				{
					mSequenceFileAbsPath = SequenceFile.Path;
					mSequenceComboBox.SelectedIndex = 0;
					mOkButton.Enabled = true;
				}
				else
				{
					mSequenceName = String.Empty;
					mOkButton.Enabled = false;
				}
			}
			else
			{
				mSequenceName = String.Empty;
				mOkButton.Enabled = false;
			}
		}

		/// <summary>
		/// Shows and enables either the path control or the two read-only current-file boxes, never
		/// both, and then reloads the list from the source that matches.
		/// </summary>
		private void UpdateFileControls()
		{
			mFilePathnameControl.Enabled = !UseCurrentFile;
			mCurrentFileTextBox.Enabled = UseCurrentFile;
			mCurrentFileAbsPathTextBox.Enabled = UseCurrentFile;

			mFilePathnameControl.Visible = !UseCurrentFile;
			mCurrentFileTextBox.Visible = UseCurrentFile;
			mCurrentFileAbsPathTextBox.Visible = UseCurrentFile;

			if(mUseCurrentFile)
				LoadSequences(mCurrentSequenceFile);
			else
				LoadSequenceFile();
		}

		/// <summary>
		/// Clearing the list and disabling OK first means an invalid path leaves an empty list with
		/// OK off.
		/// </summary>
		private void LoadSequenceFile()
		{
			mOkButton.Enabled = false;
			mSequenceComboBox.Items.Clear();

			if(mFilePathnameControl.ContainsValidAbsolutePath)
			{
				// Releases the earlier file before loading the new one, so the dialog holds only
				// one file from disk at a time.
				ReleaseSequenceFile();

				mSequenceFile = mEngine.GetSequenceFileEx(
					mFilePathnameControl.AbsolutePath, 
					18, 
					TypeConflictHandlerTypes.TypeConflictHandlerTypes_Skip);

				LoadSequences(mSequenceFile);
			}
		}

		#endregion

		/// <summary>
		/// Each path change reloads the file and rebuilds the list.
		/// </summary>
		private void mFilePathnameControl_AbsolutePathChanged()
		{
			LoadSequenceFile();
		}

		private void mUseCurrentFileCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			mUseCurrentFile = mUseCurrentFileCheckBox.Checked;
			UpdateFileControls();
		}

		private void mSequenceComboBox_Changed(object sender, NationalInstruments.TestStand.Interop.Controls.Ax._TSComboBoxEvents_ChangedEvent e)
		{
			mSequenceName = ((mSequenceComboBox.SelectedItem as TSComboBoxItem)as  NationalInstruments.TestStand.Interop.Controls.TSComboBoxItem).Text;
		}

		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			// FormClosed releases again after Close, but the field is already null by then, so
			// that second call does nothing.
			mOk = false;
			ReleaseSequenceFile();
			Close();
		}

		private void mOkButton_Click(object sender, System.EventArgs e)
		{
			mOk = true;
			Close();
		}

		private void SeqCallLoadPrototypeDlg_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Covers every close without OK, such as the title bar or Escape; after OK the file is
			// kept so GetSequence can find the chosen sequence in it.
			if (!mOk)
			{
				ReleaseSequenceFile();
			}
		}

		private void mHelpButton_Click(object sender, System.EventArgs e)
		{
			TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 3730);
		}

		private void SeqCallLoadPrototypeDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Marking the event handled makes F1 open the same topic as the Help button.
			hlpevent.Handled = true;
			mHelpButton_Click(sender, new EventArgs());
		}
		#region Public methods...

		/// <summary>
		/// Clearing the field makes repeated calls do nothing.
		/// </summary>
		public void ReleaseSequenceFile()
		{
			if (mSequenceFile != null)
			{
				mEngine.ReleaseSequenceFileEx(
					mSequenceFile, 
					0);

				mSequenceFile = null;
			}
		}
		#endregion

		
		/// <summary>
		/// Looks up SequenceName in whichever source is active; for a file from disk this needs
		/// mSequenceFile not yet released.
		/// </summary>
		public Sequence GetSequence()
		{
			Sequence sequence = null;
			if (mUseCurrentFile)
				sequence = mCurrentSequenceFile.GetSequenceByName(SequenceName);
			else
				sequence = mSequenceFile.GetSequenceByName(SequenceName);
			return sequence;

		}

		/// <summary>ITestStandControlData interface.</summary>
		NationalInstruments.TestStand.Interop.API.Engine ITestStandControlData.Engine
		{
			get { return mEngine; }
		}

		/// <summary>ITestStandControlData interface.</summary>
		Form ITestStandControlData.ParentForm
		{
			get { return this; }
		}

		/// <summary>ITestStandControlData interface.</summary>
		IPropertySource ITestStandControlData.PropertySource
		{
			get { return null; }
		}
	}

}
