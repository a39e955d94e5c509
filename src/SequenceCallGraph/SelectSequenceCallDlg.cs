/*
 * Modal dialog that lets the user pick a sequence file and one of its sequences, either the
 * caller's current file or a file chosen through the path control. Initialize must run after
 * construction: it translates captions, stacks the current-file boxes over the path control,
 * evaluates the given file and sequence expressions in an edit context to preselect values, and
 * ends with UpdateFileControls. UpdateFileControls and the checkbox and path handlers lead to
 * LoadSequences, which fills the combo box and decides whether OK is enabled. A file opened by
 * path stays in mSequenceFile until ReleaseSequenceFile runs; it is kept after an accepted OK so
 * GetSequence can read from it.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using Drawing = System.Drawing;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit.SequenceCallGraph
{
	
	public class SelectSequenceCallDlg : Form, ITestStandControlData
	{
		/// <summary>
		/// Chosen sequence name, empty meaning none; set from the evaluated sequence expression or
		/// the combo selection, and cleared when the file changes.
		/// </summary>
		private string mSequenceName = "";
		/// <summary>
		/// True only after mOKButton_Click found the name in the shown file; Initialize and Cancel
		/// reset it, and FormClosed uses it to decide whether to release the loaded file.
		/// </summary>
		private bool mOK;
		/// <summary>
		/// Backing field for UseCurrentFile; set it before Initialize, which copies it into the
		/// checkbox.
		/// </summary>
		private bool mUseCurrentFile;
		/// <summary>
		/// File the caller is editing; listed when the checkbox is on, and the context in which
		/// both expressions are evaluated.
		/// </summary>
		private SequenceFile mCurrentSequenceFile;

		private System.ComponentModel.IContainer components;

		private CheckBox			mUseCurrentFileCheckBox;
		private PathControl			mPathControl;
		private Label				mFilePathnameLabel;
		private Label				mSequenceLabel;
		private ComboBox			mSequenceComboBox;
		private Button				mHelpButton;
		private Button				mOKButton;
		private Button				mCancelButton;
		private TextBox				mCurrentFileTextBox;
		private TextBox				mCurrentFileAbsPathTextBox;
		private TextBox				mSeqExpressionText;
		private Label				mSequenceExpressionLabel;
		private Label				mFilePathExpressionLabel;
		private TextBox				mSeqFileExpressionText;
		private Engine				mEngine;
		/// <summary>
		/// File opened by path through the engine; held by this dialog until ReleaseSequenceFile,
		/// and replaced on each new valid path.
		/// </summary>
		private SequenceFile		mSequenceFile;

		public SelectSequenceCallDlg()
		{
			InitializeComponent();
			// Mono closes a modal form as soon as the OK button sets its result; it stays open until OK is accepted.
			FormClosing += (s, e) => e.Cancel |= DialogResult == DialogResult.OK && !mOK;
		}

		/// <summary>
		/// Call once before showing. The root sequence is the evaluation context when the file has
		/// it, otherwise the file itself. A failing evaluation is swallowed so the dialog still
		/// opens; the raw expression is shown read-only, and an empty one shows a translated
		/// placeholder instead.
		/// </summary>
		public void Initialize(  NationalInstruments.TestStand.Interop.API.Engine engine
							   , SequenceFile rootSequenceFile
							   , string rootSequenceName
							   , string seqFileExpression
							   , string seqExpression)
		{
			mEngine = engine;
			mCurrentSequenceFile = rootSequenceFile;

			// Designer captions hold resource keys such as USE_CURRENT_FILE; each is swapped for
			// its translated text here.
			ITranslator Translator = new GenericTranslator("SEQEDIT_CALL_GRAPH_DOC");
			Text = Translator.Translate(Text);

			mUseCurrentFileCheckBox.Text				= Translator.Translate(mUseCurrentFileCheckBox.Text);

			mFilePathExpressionLabel.Text				= Translator.Translate(mFilePathExpressionLabel.Text);
			mFilePathnameLabel.Text						= Translator.Translate(mFilePathnameLabel.Text);

			mSequenceExpressionLabel.Text				= Translator.Translate(mSequenceExpressionLabel.Text);
			mSequenceLabel.Text							= Translator.Translate(mSequenceLabel.Text);

			mOKButton.Text								= Translator.Translate("OK", "COMMON_DIALOG");
			mCancelButton.Text							= Translator.Translate("CANCEL", "COMMON_DIALOG");
			mHelpButton.Text							= Translator.Translate("HELP", "COMMON_DIALOG");

			mCurrentFileTextBox.Text					= Translator.Translate("CURRENT_SEQUENCE_FILE");

			// Builds a filter of the form "label (*.seq)|*.seq|label (*.*)|*.*||" for the file
			// dialog.
			string filterString = Translator.Translate("SEQUENCE_FILES", "COMMON_DLG");
			filterString += " (*.seq)|*.seq|";
			filterString += MainForm.RString("COMMON_DLG", "ALL_FILES");
			filterString += " (*.*)|*.*||";

			mPathControl.Initialize(Translator, this);
			mPathControl.BrowseButtonToolTip			= Translator.Translate("BROWSE_BUTTON_TOOLTIP");
			mPathControl.FileDialogOptions.Title		= Translator.Translate("SELECT_FILE_DLG_TITLE", "SEQUENCING ADAPTER");
			mPathControl.FileDialogOptions.DefaultExt	= "seq";
			mPathControl.FileDialogOptions.Filter		= filterString;
			mPathControl.FileDialogOptions.FileMustExist= true;
			mPathControl.CurrentSequenceFile			= mCurrentSequenceFile;

			mCurrentFileAbsPathTextBox.Text				= mCurrentSequenceFile.Path;
			mPathControl.AddOpenSequenceFiles			= true;
			mPathControl.AddWorkspaceFiles				= true;
			mPathControl.WorkspaceFilter				= "seq";

			// The current-file boxes take the path control's place; UpdateFileControls shows
			// either them or the path control, never both.
			mCurrentFileTextBox.Location				= mPathControl.Location;
			mCurrentFileTextBox.Width					= mPathControl.Width;

			Drawing.Point p								= mCurrentFileTextBox.Location;
			// The absolute-path box sits 3 pixels below the current-file box: at Y 66 with height
			// 20 it lands at Y 89.
			p.Y											= mCurrentFileTextBox.Location.Y + mCurrentFileTextBox.Height + 3;

			mCurrentFileAbsPathTextBox.Location			= p;
			mCurrentFileAbsPathTextBox.Width			= mPathControl.Width;

			// OK stays disabled until LoadSequences finds a sequence.
			mOK											= false;
			mOKButton.Enabled							= false;
			
			// Setting Checked can raise CheckedChanged, which reloads the controls;
			// UpdateFileControls still runs at the end so the state is right when the value does
			// not change.
			mUseCurrentFileCheckBox.Checked				= UseCurrentFile;

			object userData;
			PropertyObject contextObject				= rootSequenceFile.AsPropertyObject();
			if (rootSequenceFile.SequenceNameExists(rootSequenceName))
				contextObject							= rootSequenceFile.GetSequenceByName(rootSequenceName).AsPropertyObject();

			// Both expressions below are evaluated in this edit context built on contextObject.
			PropertyObject editContext					= MainForm.GetTSEngine().NewEditContext(contextObject, null, out userData).AsPropertyObject();

			if (seqExpression != "")
			{
				try
				{
					PropertyObject resultObject				= editContext.EvaluateEx(seqExpression,1);	// 1 -TEPropertyEvaluationOptions.kPropertyEvaluationOptionBypassValueTranslation	

					// Only a non-empty string preselects; the combo text is set directly, so it
					// need not match a listed item.
					string seqName							= resultObject.GetValString("", 0);

					if (seqName != "")
					{
						mSequenceComboBox.Text					= seqName;
						mSequenceName							= seqName;
					}
				}
				catch
				{
				}

				mSeqExpressionText.Text						= seqExpression;
			}
			else
				mSeqExpressionText.Text						= Translator.Translate("EMPTY_EXPRESSION");

			// With the current file in use the file expression is not evaluated; the box shows the
			// file's path, or a translated unsaved-file label when the path is empty.
			if (!UseCurrentFile)
			{
				if (seqFileExpression != "")
				{
					try
					{
						string path								= "";
						PropertyObject resultObject				= editContext.EvaluateEx(seqFileExpression, 1);	// 1 -TEPropertyEvaluationOptions.kPropertyEvaluationOptionBypassValueTranslation

						// Only a string result is taken as a path; any other type leaves the path
						// control as it was.
						if (MiscUtil.GetPropertyObjectType(resultObject) == NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_String)
							path									= resultObject.GetValString("", 0);

						if (path != "")
							mPathControl.RelativePath				= path;
					}
					catch
					{
					}

					mSeqFileExpressionText.Text						= seqFileExpression;
				}
				else
					mSeqFileExpressionText.Text						= Translator.Translate("EMPTY_EXPRESSION");
			}
			else
			{
				mSeqFileExpressionText.Text						= rootSequenceFile.Path;

				if (mSeqFileExpressionText.Text == "")
					mSeqFileExpressionText.Text						= Translator.Translate("UNSAVED_SEQ_FILE");
			}

			UpdateFileControls();
		}

		/// <summary>
		/// Points the path control at the given file, which mOKButton_Click later checks the name
		/// against, and lists the file's sequence names. A null file leaves OK disabled and the
		/// list untouched. Sequences flagged private are listed only when the engine shows hidden
		/// properties and the file does not pass the lock test below.
		/// </summary>
		private void LoadSequences(SequenceFile sequenceFile)
		{
			mOKButton.Enabled = false;

			if(sequenceFile != null)
			{
				mPathControl.CurrentSequenceFile = sequenceFile;
				mSequenceComboBox.Items.Clear();

				// Determine if this Sequence File is locked
				bool sequenceFileIsLocked		= (sequenceFile.AsPropertyObjectFile().Protection == 2) && 
					sequenceFile.AsPropertyObjectFile().Locked;

				// Determine if hidden Sequences may be shown.
				bool showHiddenSequences		= MainForm.GetTSEngine().ShowHiddenProperties;

				// Display non-private sequences from Sequence File.
				int numSequences				= sequenceFile.NumSequences;
				for (int ii = 0; ii < numSequences; ++ii)
				{
					Sequence sequence		= sequenceFile.GetSequence(ii);
					bool sequenceIsPrivate	= (sequence.AsPropertyObject().GetFlags("", 0) & 24) != 0;

					if (!sequenceIsPrivate || (showHiddenSequences && !sequenceFileIsLocked))
					{
						mSequenceComboBox.Items.Add(sequence.Name);
					}
				}
				mOKButton.Enabled = (numSequences > 0);
				// An existing combo text, such as one preselected from the sequence expression, is
				// kept; otherwise the first name is selected, which sets mSequenceName through
				// SelectedIndexChanged.
				if (mSequenceComboBox.Text == "" && mSequenceComboBox.Items.Count > 0)
					mSequenceComboBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Shows the controls for the chosen source, then rebuilds the sequence list from that
		/// source.
		/// </summary>
		private void UpdateFileControls()
		{
			mPathControl.Enabled					= !UseCurrentFile;
			mCurrentFileTextBox.Enabled				= UseCurrentFile;
			mCurrentFileAbsPathTextBox.Enabled		= UseCurrentFile;

			mPathControl.Visible					= !UseCurrentFile;
			mCurrentFileTextBox.Visible				= UseCurrentFile;
			mCurrentFileAbsPathTextBox.Visible		= UseCurrentFile;

			if (mUseCurrentFile)
				LoadSequences(mCurrentSequenceFile);
			else
				LoadSequenceFile();
		}

		/// <summary>
		/// The list is cleared first, so an invalid path leaves it empty with OK disabled. A
		/// previously loaded file is released before the next is opened, so this dialog holds at
		/// most one.
		/// </summary>
		private void LoadSequenceFile()
		{
			mOKButton.Enabled = false;
			mSequenceComboBox.Items.Clear();

			if (mPathControl.ContainsValidAbsolutePath)
			{
				ReleaseSequenceFile();

				mSequenceFile				= mEngine.GetSequenceFileEx(mPathControl.AbsolutePath,
					18,
					TypeConflictHandlerTypes.TypeConflictHandlerTypes_Skip);

				LoadSequences(mSequenceFile);
			}
		}

		/// <summary>
		/// Any close other than an accepted OK releases the loaded file; after OK it stays loaded
		/// for GetSequence until ReleaseSequenceFile is called.
		/// </summary>
		private void SeqCallLoadPrototypeDlg_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (!mOK)
				ReleaseSequenceFile();
		}

		private void mHelpButton_Click(object sender, EventArgs e)
		{
			TSHelpManager.DisplayHelpTopic(MainForm.GetTSEngine(), 9912);
		}

		/// <summary>
		/// Sends F1 help to the Help button handler and marks the request handled.
		/// </summary>
		private void SeqCallLoadPrototypeDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			hlpevent.Handled = true;
			mHelpButton_Click(sender, new EventArgs());
		}

		public bool OK
		{
			get 
			{
				return mOK;
			}
		}

		public bool UseCurrentFile
		{
			get
			{
				return mUseCurrentFile;
			}

			set
			{
				mUseCurrentFile = value;
			}
		}

		public string SequenceName
		{
			get 
			{
				return mSequenceName;
			}
		}

		/// <summary>
		/// Reads the path control even when the current file is in use.
		/// </summary>
		public string SequenceFileAbsPath
		{
			get 
			{
				return mPathControl.AbsolutePath;
			}
		}

		public void ReleaseSequenceFile()
		{
			// Clearing the field after release makes later calls do nothing.
			if (mSequenceFile != null)
			{
				mEngine.ReleaseSequenceFileEx(mSequenceFile, 0);
				mSequenceFile = null;
			}
		}

		/// <summary>
		/// Looks the chosen name up in the current file or the file loaded by path, following the
		/// checkbox.
		/// </summary>
		public Sequence GetSequence()
		{
			if (mUseCurrentFile)
				return mCurrentSequenceFile.GetSequenceByName(SequenceName);
			return mSequenceFile.GetSequenceByName(SequenceName);
		}

		#region ITestStandControlData Members

		Engine ITestStandControlData.Engine
		{
			get
			{
				return mEngine;
			}
		}

		System.Windows.Forms.Form ITestStandControlData.ParentForm
		{
			get
			{
				return this;
			}
		}

		IPropertySource ITestStandControlData.PropertySource
		{
			get
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// A new path invalidates the chosen name, so it is cleared before the list is rebuilt from
		/// the new file.
		/// </summary>
		private void mPathControl_AbsolutePathChanged()
		{
			mSequenceComboBox.Text = "";
			mSequenceName = "";
			LoadSequenceFile();
		}

		private void mSequenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			mSequenceName = mSequenceComboBox.SelectedItem as string;
		}

		private void mUseCurrentFileCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			mUseCurrentFile = mUseCurrentFileCheckBox.Checked;

			// Switching to the current file keeps the chosen name only if that file has a sequence
			// by it.
			if (mUseCurrentFile)
			{
				if (!mCurrentSequenceFile.SequenceNameExists(mSequenceName))
				{
					mSequenceComboBox.Text = "";
					mSequenceName = "";
				}
			}

			UpdateFileControls();
		}

		/// <summary>
		/// Checks the name against the file LoadSequences last showed, so it covers both sources.
		/// On failure it shows a message with %1 replaced by the file's display name and %2 by the
		/// name, then sets DialogResult to None so the form stays open.
		/// </summary>
		private void mOKButton_Click(object sender, EventArgs e)
		{
			if (mPathControl.CurrentSequenceFile.SequenceNameExists(mSequenceName))
			{
				mOK = true;
				this.DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				string msg = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC" , "SEQUENCE_DOES_NOT_EXISTS");
				msg = msg.Replace("%1",mPathControl.CurrentSequenceFile.AsPropertyObjectFile().DisplayName);
				msg = msg.Replace("%2",mSequenceName);
				MainForm.MsgBox(msg, MessageBoxIcon.Exclamation);
				DialogResult = DialogResult.None;
			}
		}

		private void mCancelButton_Click(object sender, EventArgs e)
		{
			// Releases the loaded file at once; the later FormClosed release then finds the field
			// empty and does nothing.
			mOK = false;
			ReleaseSequenceFile();
			Close();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSequenceCallDlg));
			this.mUseCurrentFileCheckBox = new System.Windows.Forms.CheckBox();
			this.mPathControl = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
			this.mFilePathnameLabel = new System.Windows.Forms.Label();
			this.mSequenceLabel = new System.Windows.Forms.Label();
			this.mSequenceComboBox = new System.Windows.Forms.ComboBox();
			this.mHelpButton = new System.Windows.Forms.Button();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mCurrentFileTextBox = new System.Windows.Forms.TextBox();
			this.mCurrentFileAbsPathTextBox = new System.Windows.Forms.TextBox();
			this.mFilePathExpressionLabel = new System.Windows.Forms.Label();
			this.mSeqExpressionText = new System.Windows.Forms.TextBox();
			this.mSequenceExpressionLabel = new System.Windows.Forms.Label();
			this.mSeqFileExpressionText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mUseCurrentFileCheckBox
			// 
			this.mUseCurrentFileCheckBox.AutoSize = true;
			this.mUseCurrentFileCheckBox.Location = new System.Drawing.Point(8, 13);
			this.mUseCurrentFileCheckBox.Name = "mUseCurrentFileCheckBox";
			this.mUseCurrentFileCheckBox.Size = new System.Drawing.Size(135, 17);
			this.mUseCurrentFileCheckBox.TabIndex = 1;
			this.mUseCurrentFileCheckBox.Text = "USE_CURRENT_FILE";
			this.mUseCurrentFileCheckBox.UseVisualStyleBackColor = true;
			this.mUseCurrentFileCheckBox.CheckedChanged += new System.EventHandler(this.mUseCurrentFileCheckBox_CheckedChanged);
			// 
			// mPathControl
			// 
			this.mPathControl.BackColor = System.Drawing.Color.Transparent;
			this.mPathControl.ComboBoxReadOnly = false;
			this.mPathControl.Location = new System.Drawing.Point(178, 66);
			this.mPathControl.MRULookupString = "";
			this.mPathControl.Name = "mPathControl";
			this.mPathControl.ReadOnly = false;
			this.mPathControl.RelativePath = "";
			this.mPathControl.Size = new System.Drawing.Size(382, 43);
			this.mPathControl.TabIndex = 6;
			this.mPathControl.UseProcessModelMRUList = false;
			this.mPathControl.AbsolutePathChanged += new NationalInstruments.TestStand.SeqEdit.Support.PathControl.AbsolutePathChangedDelegate(this.mPathControl_AbsolutePathChanged);
			// 
			// mFilePathnameLabel
			// 
			this.mFilePathnameLabel.AutoSize = true;
			this.mFilePathnameLabel.Location = new System.Drawing.Point(8, 66);
			this.mFilePathnameLabel.Name = "mFilePathnameLabel";
			this.mFilePathnameLabel.Size = new System.Drawing.Size(145, 13);
			this.mFilePathnameLabel.TabIndex = 5;
			this.mFilePathnameLabel.Text = "SPECIFY_FILE_PATHNAME";
			// 
			// mSequenceLabel
			// 
			this.mSequenceLabel.AutoSize = true;
			this.mSequenceLabel.Location = new System.Drawing.Point(8, 154);
			this.mSequenceLabel.Name = "mSequenceLabel";
			this.mSequenceLabel.Size = new System.Drawing.Size(116, 13);
			this.mSequenceLabel.TabIndex = 10;
			this.mSequenceLabel.Text = "SPECIFY_SEQUENCE";
			// 
			// mSequenceComboBox
			// 
			this.mSequenceComboBox.FormattingEnabled = true;
			this.mSequenceComboBox.Location = new System.Drawing.Point(178, 154);
			this.mSequenceComboBox.Name = "mSequenceComboBox";
			this.mSequenceComboBox.Size = new System.Drawing.Size(355, 21);
			this.mSequenceComboBox.TabIndex = 11;
			this.mSequenceComboBox.SelectedIndexChanged += new System.EventHandler(this.mSequenceComboBox_SelectedIndexChanged);
			// 
			// mHelpButton
			// 
			this.mHelpButton.Location = new System.Drawing.Point(11, 191);
			this.mHelpButton.Name = "mHelpButton";
			this.mHelpButton.Size = new System.Drawing.Size(75, 23);
			this.mHelpButton.TabIndex = 14;
			this.mHelpButton.Text = "HELP";
			this.mHelpButton.UseVisualStyleBackColor = true;
			this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
			// 
			// mOKButton
			// 
			this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOKButton.Location = new System.Drawing.Point(404, 191);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.Size = new System.Drawing.Size(75, 23);
			this.mOKButton.TabIndex = 12;
			this.mOKButton.Text = "OK";
			this.mOKButton.UseVisualStyleBackColor = true;
			this.mOKButton.Click += new System.EventHandler(this.mOKButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(485, 191);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 13;
			this.mCancelButton.Text = "CANCEL";
			this.mCancelButton.UseVisualStyleBackColor = true;
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mCurrentFileTextBox
			// 
			this.mCurrentFileTextBox.Location = new System.Drawing.Point(114, 179);
			this.mCurrentFileTextBox.Name = "mCurrentFileTextBox";
			this.mCurrentFileTextBox.ReadOnly = true;
			this.mCurrentFileTextBox.Size = new System.Drawing.Size(260, 20);
			this.mCurrentFileTextBox.TabIndex = 4;
			this.mCurrentFileTextBox.Text = "CURRENT_SEQUENCE_FILE";
			this.mCurrentFileTextBox.Visible = false;
			// 
			// mCurrentFileAbsPathTextBox
			// 
			this.mCurrentFileAbsPathTextBox.Location = new System.Drawing.Point(114, 202);
			this.mCurrentFileAbsPathTextBox.Name = "mCurrentFileAbsPathTextBox";
			this.mCurrentFileAbsPathTextBox.ReadOnly = true;
			this.mCurrentFileAbsPathTextBox.Size = new System.Drawing.Size(260, 20);
			this.mCurrentFileAbsPathTextBox.TabIndex = 7;
			this.mCurrentFileAbsPathTextBox.Visible = false;
			// 
			// mFilePathExpressionLabel
			// 
			this.mFilePathExpressionLabel.AutoSize = true;
			this.mFilePathExpressionLabel.Location = new System.Drawing.Point(8, 43);
			this.mFilePathExpressionLabel.Name = "mFilePathExpressionLabel";
			this.mFilePathExpressionLabel.Size = new System.Drawing.Size(170, 13);
			this.mFilePathExpressionLabel.TabIndex = 2;
			this.mFilePathExpressionLabel.Text = "FILE_PATHNAME_EXPRESSION";
			// 
			// mSeqExpressionText
			// 
			this.mSeqExpressionText.Location = new System.Drawing.Point(178, 128);
			this.mSeqExpressionText.Multiline = false;
			this.mSeqExpressionText.Name = "mSeqExpressionText";
			this.mSeqExpressionText.ReadOnly = true;
			this.mSeqExpressionText.Size = new System.Drawing.Size(355, 20);
			this.mSeqExpressionText.TabIndex = 9;
			this.mSeqExpressionText.Text = "";
			// 
			// mSequenceExpressionLabel
			// 
			this.mSequenceExpressionLabel.AutoSize = true;
			this.mSequenceExpressionLabel.Location = new System.Drawing.Point(8, 128);
			this.mSequenceExpressionLabel.Name = "mSequenceExpressionLabel";
			this.mSequenceExpressionLabel.Size = new System.Drawing.Size(141, 13);
			this.mSequenceExpressionLabel.TabIndex = 8;
			this.mSequenceExpressionLabel.Text = "SEQUENCE_EXPRESSION";
			// 
			// mSeqFileExpressionText
			// 
			this.mSeqFileExpressionText.Location = new System.Drawing.Point(178, 40);
			this.mSeqFileExpressionText.Multiline = false;
			this.mSeqFileExpressionText.Name = "mSeqFileExpressionText";
			this.mSeqFileExpressionText.ReadOnly = true;
			this.mSeqFileExpressionText.Size = new System.Drawing.Size(355, 20);
			this.mSeqFileExpressionText.TabIndex = 3;
			this.mSeqFileExpressionText.Text = "";
			// 
			// SelectSequenceCallDlg
			// 
			this.AcceptButton = this.mOKButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(574, 230);
			this.Controls.Add(this.mSeqFileExpressionText);
			this.Controls.Add(this.mSequenceExpressionLabel);
			this.Controls.Add(this.mCurrentFileAbsPathTextBox);
			this.Controls.Add(this.mSeqExpressionText);
			this.Controls.Add(this.mFilePathExpressionLabel);
			this.Controls.Add(this.mCurrentFileTextBox);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mHelpButton);
			this.Controls.Add(this.mSequenceComboBox);
			this.Controls.Add(this.mSequenceLabel);
			this.Controls.Add(this.mFilePathnameLabel);
			this.Controls.Add(this.mPathControl);
			this.Controls.Add(this.mUseCurrentFileCheckBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectSequenceCallDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SPECIFY_SEQUENCE_CALL_EXPRESSIONS";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SeqCallLoadPrototypeDlg_FormClosed);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SeqCallLoadPrototypeDlg_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
    }
}
