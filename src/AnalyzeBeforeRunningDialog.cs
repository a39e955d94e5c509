/*
 * Runs a sequence file analysis before execution and shows a modal progress dialog only if the
 * analysis takes longer than two seconds. StartAnalysis subscribes to the manager's EndAnalysis
 * event and starts analysis unless one is already running. It then pumps messages with
 * Application.DoEvents until either the timer ticks or the end event arrives. The dialog is shown
 * only after a timeout, and the end event then closes it. The Skip and Cancel buttons stop
 * analysis and set flags, which the caller reads afterward through SkippedAnalysis and
 * CancelledExecution.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AnalyzerUI;

namespace SeqEdit
{
	public class AnalyzeBeforeRunningDialog : System.Windows.Forms.Form
	{
		private AnalyzerUIManager mAnalyzerManager;
		private bool mCancelled = false;
		private SequenceFileDocument mSequenceFileDocument = null;
		/// <summary>
		/// Set by the end handler only while the dialog is still hidden, so it reports completion
		/// within the two-second wait.
		/// </summary>
		private bool mAnalysisCompleted = false;
		/// <summary>
		/// Set by the first timer tick, which ends the wait loop in StartAnalysis.
		/// </summary>
		private bool mTimerTicked = false;
		private bool mSkippedAnalysis = false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mSkipAnalysisButton;
		private System.Windows.Forms.Button mCancelAnalysisButton;
		private System.Windows.Forms.Label mMessageLabel;
		private System.Windows.Forms.ProgressBar mProgressBar;
		private System.Windows.Forms.CheckBox mDisableAnalysisBeforeRunningCheckBox;
		private System.Windows.Forms.Timer mTimer;


		public AnalyzeBeforeRunningDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void StartAnalysis(SequenceFileDocument sequenceFileDocument, AnalyzerUIManager manager)
		{
			this.mAnalyzerManager = manager;
			this.mSequenceFileDocument = sequenceFileDocument;
			Utilities.LocalizeStrings(this, "SEQEDIT_ANALYZER_PANE");
			// Runs after localization so that %1 is replaced in the localized text.
			mMessageLabel.Text = mMessageLabel.Text.
				Replace("%1", mSequenceFileDocument.FileHolder.DisplayName);
			// Subscribed before analysis starts, so an analysis that ends quickly still raises a
			// handled event.
			mAnalyzerManager.EndAnalysis += new System.EventHandler(this.mAnalyzerManager_EndAnalysis);

			// look for analysis end for 2 seconds or, if analysis is not done in 2 seconds, display the dialog
			StartAnalysis();
			mTimer.Interval = 2000;
			mTimer.Start();
			// Busy-waits on the UI thread, and DoEvents lets the timer and end events be
			// delivered. With the 2000 ms interval, the loop exits after about two seconds unless
			// analysis ends sooner.
			while (!mTimerTicked && !mAnalysisCompleted)
			{
				Application.DoEvents();
			}
			// After a timeout the dialog is shown modally, and because it is now visible the end
			// handler closes it instead of setting the flag.
			if (!mAnalysisCompleted)
			{
				// still waiting for analysis to finish - display the dialog
				// the dialog will exit once analysis is done.
				this.ShowDialog();
			}
			// Removing a newly created delegate works because delegates compare equal by target
			// and method.
			mAnalyzerManager.EndAnalysis -= new System.EventHandler(this.mAnalyzerManager_EndAnalysis);
		}

		public bool SkippedAnalysis
		{
			get { return mSkippedAnalysis; }
		}

		public bool CancelledExecution
		{
			get	{ return mCancelled; }
		}

		/// <summary>
		/// When the manager is already analyzing, nothing is started and the dialog waits for that
		/// running analysis to end.
		/// </summary>
		private void StartAnalysis()
		{
			// Only start the analysis if the manager is not already analyzing.
			//
			if (!mAnalyzerManager.IsAnalyzing)
			{
				mAnalyzerManager.StartAnalysis(mSequenceFileDocument.FileHolder.FileObject);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Progress updates are wired only while the form is loaded and are removed again in
			// OnClosed.
			mAnalyzerManager.MessageUpdateTimerTick += new EventHandler(mAnalyzerManager_MessageUpdateTimerTick);
		}

		private void mAnalyzerManager_MessageUpdateTimerTick(object sender, EventArgs e)
		{
			int max, current;
			mAnalyzerManager.GetStatusProgressBarInformation(out max, out current);
			// Maximum is set before Value because ProgressBar rejects a Value above the current
			// Maximum. For example, with an old maximum of 20, a new max of 50 and current of 40
			// would fail in the other order.
			mProgressBar.Maximum = max;
			mProgressBar.Value = current;
		}

		protected override void OnClosed(EventArgs e)
		{
			mAnalyzerManager.MessageUpdateTimerTick -= new EventHandler(mAnalyzerManager_MessageUpdateTimerTick);
			mSequenceFileDocument = null;
			base.OnClosed (e);
		}

		private void mTimer_Tick(object sender, EventArgs e)
		{
			mTimerTicked = true;
		}

		private void mAnalyzerManager_EndAnalysis(object sender, EventArgs e)
		{
			// While the dialog is shown, Close ends ShowDialog in StartAnalysis; while it is
			// hidden, the flag ends the wait loop instead.
			if (this.Visible)
			{
				Close();
			}
			else
			{
				mAnalysisCompleted = true;
			}
		}

		private void mSkipAnalysisButton_Click(object sender, System.EventArgs e)
		{
			mAnalyzerManager.StopAnalysis();
			mSkippedAnalysis = true;
		}

		private void mCancelAnalysisButton_Click(object sender, System.EventArgs e)
		{
			mAnalyzerManager.StopAnalysis();
			mCancelled = true;
		}

		private void mDisableAnalysisBeforeRunningCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked means disabled, so the stored setting is its inverse, and the main form's
			// toolbar button is refreshed to match.
			MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting = !mDisableAnalysisBeforeRunningCheckBox.Checked;
			MainForm.GetMainForm().RefreshAnalyzeBeforeRunningToolButton();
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
			this.components = new System.ComponentModel.Container();
			this.mSkipAnalysisButton = new System.Windows.Forms.Button();
			this.mCancelAnalysisButton = new System.Windows.Forms.Button();
			this.mMessageLabel = new System.Windows.Forms.Label();
			this.mProgressBar = new System.Windows.Forms.ProgressBar();
			this.mDisableAnalysisBeforeRunningCheckBox = new System.Windows.Forms.CheckBox();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// mSkipAnalysisButton
			// 
			this.mSkipAnalysisButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.mSkipAnalysisButton.Location = new System.Drawing.Point(10, 86);
			this.mSkipAnalysisButton.Name = "mSkipAnalysisButton";
			this.mSkipAnalysisButton.Size = new System.Drawing.Size(114, 23);
			this.mSkipAnalysisButton.TabIndex = 0;
			this.mSkipAnalysisButton.Text = "SKIP_ANALYSIS_BUTTON";
			this.mSkipAnalysisButton.UseVisualStyleBackColor = true;
			this.mSkipAnalysisButton.Click += new System.EventHandler(this.mSkipAnalysisButton_Click);
			// 
			// mCancelAnalysisButton
			// 
			this.mCancelAnalysisButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
			this.mCancelAnalysisButton.Location = new System.Drawing.Point(130, 86);
			this.mCancelAnalysisButton.Name = "mCancelAnalysisButton";
			this.mCancelAnalysisButton.Size = new System.Drawing.Size(114, 23);
			this.mCancelAnalysisButton.TabIndex = 1;
			this.mCancelAnalysisButton.Text = "CANCEL_EXECUTION_BUTTON";
			this.mCancelAnalysisButton.UseVisualStyleBackColor = true;
			this.mCancelAnalysisButton.Click += new System.EventHandler(this.mCancelAnalysisButton_Click);
			// 
			// mMessageLabel
			// 
			this.mMessageLabel.AutoSize = true;
			this.mMessageLabel.Location = new System.Drawing.Point(12, 9);
			this.mMessageLabel.Name = "mMessageLabel";
			this.mMessageLabel.Size = new System.Drawing.Size(161, 13);
			this.mMessageLabel.TabIndex = 3;
			this.mMessageLabel.Text = "ANALYZING_SEQUENCE_FILE";
			// 
			// mProgressBar
			// 
			this.mProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mProgressBar.Location = new System.Drawing.Point(12, 29);
			this.mProgressBar.Name = "mProgressBar";
			this.mProgressBar.Size = new System.Drawing.Size(232, 23);
			this.mProgressBar.TabIndex = 5;
			// 
			// mDisableAnalysisBeforeRunningCheckBox
			// 
			this.mDisableAnalysisBeforeRunningCheckBox.AutoSize = true;
			this.mDisableAnalysisBeforeRunningCheckBox.Location = new System.Drawing.Point(12, 58);
			this.mDisableAnalysisBeforeRunningCheckBox.Name = "mDisableAnalysisBeforeRunningCheckBox";
			this.mDisableAnalysisBeforeRunningCheckBox.Size = new System.Drawing.Size(235, 17);
			this.mDisableAnalysisBeforeRunningCheckBox.TabIndex = 6;
			this.mDisableAnalysisBeforeRunningCheckBox.Text = "DISABLE_ANALYSIS_BEFORE_RUNNING";
			this.mDisableAnalysisBeforeRunningCheckBox.UseVisualStyleBackColor = true;
			this.mDisableAnalysisBeforeRunningCheckBox.CheckedChanged += new System.EventHandler(this.mDisableAnalysisBeforeRunningCheckBox_CheckedChanged);
			// 
			// mTimer
			// 
			this.mTimer.Interval = 2000;
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// AnalyzeBeforeRunningDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(253, 121);
			this.Controls.Add(this.mDisableAnalysisBeforeRunningCheckBox);
			this.Controls.Add(this.mProgressBar);
			this.Controls.Add(this.mMessageLabel);
			this.Controls.Add(this.mCancelAnalysisButton);
			this.Controls.Add(this.mSkipAnalysisButton);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(500, 155);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(261, 155);
			this.Name = "AnalyzeBeforeRunningDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ANALYZE_BEFORE_RUNNING_DIALOG_TITLE";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
