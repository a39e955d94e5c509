namespace SeqEdit
{
	partial class SeqCallNewExecutionControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallNewExecutionControl));
			this.mSeqStoreObjectReferenceLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqStoreObjectReferenceExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mSeqBreakOnEntryExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mSeqBreakOnEntryLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqProcessModelOptionCmb = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mSeqProcessModelOptionLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqExecutionSettingsDescriptionLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqWaitForExecutionToCompleteCmb = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mSeqWaitForExecutionToCompleteLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqCloseWindowWhenDoneChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqRestartableChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqInitiallyHiddenAndDisableTracingChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqUseSingleThreadedApartmentChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqInitiallySuspendedChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mThreadAffinityControl = new SeqEdit.StepSettings.Module.SeqCallThreadAffinityControl();
			this.mSeqStoreObjectReferenceExprEdit.BeginInit();
			this.mSeqBreakOnEntryExprEdit.BeginInit();
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.BeginInit();
			this.mSeqProcessModelOptionCmb.BeginInit();
			this.mSeqWaitForExecutionToCompleteCmb.BeginInit();
			this.SuspendLayout();
			// 
			// mSeqStoreObjectReferenceLbl
			// 
			this.mSeqStoreObjectReferenceLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqStoreObjectReferenceLbl.Location = new System.Drawing.Point(6, 332);
			this.mSeqStoreObjectReferenceLbl.Name = "mSeqStoreObjectReferenceLbl";
			this.mSeqStoreObjectReferenceLbl.Size = new System.Drawing.Size(230, 13);
			this.mSeqStoreObjectReferenceLbl.TabIndex = 12;
			this.mSeqStoreObjectReferenceLbl.Text = "STORE_OBJECT_REFERENCE_EXECUTION";
			// 
			// mSeqStoreObjectReferenceExprEdit
			// 
			this.mSeqStoreObjectReferenceExprEdit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqStoreObjectReferenceExprEdit.CommandDescription = "CHANGE_STORE_OBJECT_REFERENCE_EXECUTION";
			this.mSeqStoreObjectReferenceExprEdit.Location = new System.Drawing.Point(6, 352);
			this.mSeqStoreObjectReferenceExprEdit.Name = "mSeqStoreObjectReferenceExprEdit";
			this.mSeqStoreObjectReferenceExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqStoreObjectReferenceExprEdit.OcxState")));
			this.mSeqStoreObjectReferenceExprEdit.Size = new System.Drawing.Size(494, 19);
			this.mSeqStoreObjectReferenceExprEdit.TabIndex = 13;
			// 
			// mSeqBreakOnEntryExprEdit
			// 
			this.mSeqBreakOnEntryExprEdit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqBreakOnEntryExprEdit.CommandDescription = "CHANGE_BREAK_ON_ENTRY";
			this.mSeqBreakOnEntryExprEdit.Location = new System.Drawing.Point(6, 404);
			this.mSeqBreakOnEntryExprEdit.Name = "mSeqBreakOnEntryExprEdit";
			this.mSeqBreakOnEntryExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqBreakOnEntryExprEdit.OcxState")));
			this.mSeqBreakOnEntryExprEdit.Size = new System.Drawing.Size(494, 19);
			this.mSeqBreakOnEntryExprEdit.TabIndex = 15;
			// 
			// mSeqBreakOnEntryLbl
			// 
			this.mSeqBreakOnEntryLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqBreakOnEntryLbl.Location = new System.Drawing.Point(6, 384);
			this.mSeqBreakOnEntryLbl.Name = "mSeqBreakOnEntryLbl";
			this.mSeqBreakOnEntryLbl.Size = new System.Drawing.Size(108, 13);
			this.mSeqBreakOnEntryLbl.TabIndex = 14;
			this.mSeqBreakOnEntryLbl.Text = "BREAK_ON_ENTRY";
			// 
			// mSeqAdditionalExecutionTypeMaskSettingsExprEdit
			// 
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.CommandDescription = "CHANGE_ADDITIONAL_EXECUTION_TYPE_MASK_SETTINGS";
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.Location = new System.Drawing.Point(6, 300);
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.Name = "mSeqAdditionalExecutionTypeMaskSettingsExprEdit";
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqAdditionalExecutionTypeMaskSettingsExprEdit.OcxState")));
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.Size = new System.Drawing.Size(494, 19);
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.TabIndex = 11;
			// 
			// mSeqAdditionalExecutionTypeMaskSettingsLbl
			// 
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.Location = new System.Drawing.Point(6, 280);
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.Name = "mSeqAdditionalExecutionTypeMaskSettingsLbl";
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.Size = new System.Drawing.Size(270, 13);
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.TabIndex = 10;
			this.mSeqAdditionalExecutionTypeMaskSettingsLbl.Text = "ADDITIONAL_EXECUTION_TYPE_MASK_SETTINGS";
			// 
			// mSeqProcessModelOptionCmb
			// 
			this.mSeqProcessModelOptionCmb.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqProcessModelOptionCmb.CommandDescription = "CHANGE_PROCESS_MODEL_OPTION";
			this.mSeqProcessModelOptionCmb.Location = new System.Drawing.Point(6, 248);
			this.mSeqProcessModelOptionCmb.Name = "mSeqProcessModelOptionCmb";
			this.mSeqProcessModelOptionCmb.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqProcessModelOptionCmb.OcxState")));
			this.mSeqProcessModelOptionCmb.Size = new System.Drawing.Size(494, 19);
			this.mSeqProcessModelOptionCmb.TabIndex = 9;
			this.mSeqProcessModelOptionCmb.CommittedValue += new System.EventHandler(this.mSeqProcessModelOptionCmb_CommittedValue);
			// 
			// mSeqProcessModelOptionLbl
			// 
			this.mSeqProcessModelOptionLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqProcessModelOptionLbl.Location = new System.Drawing.Point(6, 228);
			this.mSeqProcessModelOptionLbl.Name = "mSeqProcessModelOptionLbl";
			this.mSeqProcessModelOptionLbl.Size = new System.Drawing.Size(149, 13);
			this.mSeqProcessModelOptionLbl.TabIndex = 8;
			this.mSeqProcessModelOptionLbl.Text = "PROCESS_MODEL_OPTION";
			// 
			// mSeqExecutionSettingsDescriptionLbl
			// 
			this.mSeqExecutionSettingsDescriptionLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqExecutionSettingsDescriptionLbl.AutoSize = false;
			this.mSeqExecutionSettingsDescriptionLbl.Location = new System.Drawing.Point(6, 170);
			this.mSeqExecutionSettingsDescriptionLbl.Name = "mSeqExecutionSettingsDescriptionLbl";
			this.mSeqExecutionSettingsDescriptionLbl.Size = new System.Drawing.Size(494, 50);
			this.mSeqExecutionSettingsDescriptionLbl.TabIndex = 7;
			this.mSeqExecutionSettingsDescriptionLbl.Text = "EXECUTION_SETTINGS_DESCRIPTION";
			// 
			// mSeqWaitForExecutionToCompleteCmb
			// 
			this.mSeqWaitForExecutionToCompleteCmb.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqWaitForExecutionToCompleteCmb.CommandDescription = "CHANGE_WAIT_FOR_EXECUTION_TO_COMPLETE";
			this.mSeqWaitForExecutionToCompleteCmb.Location = new System.Drawing.Point(6, 142);
			this.mSeqWaitForExecutionToCompleteCmb.Name = "mSeqWaitForExecutionToCompleteCmb";
			this.mSeqWaitForExecutionToCompleteCmb.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqWaitForExecutionToCompleteCmb.OcxState")));
			this.mSeqWaitForExecutionToCompleteCmb.Size = new System.Drawing.Size(494, 19);
			this.mSeqWaitForExecutionToCompleteCmb.TabIndex = 6;
			this.mSeqWaitForExecutionToCompleteCmb.CommittedValue += new System.EventHandler(this.mSeqWaitForExecutionToCompleteCmb_CommittedValue);
			// 
			// mSeqWaitForExecutionToCompleteLbl
			// 
			this.mSeqWaitForExecutionToCompleteLbl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqWaitForExecutionToCompleteLbl.Location = new System.Drawing.Point(6, 126);
			this.mSeqWaitForExecutionToCompleteLbl.Name = "mSeqWaitForExecutionToCompleteLbl";
			this.mSeqWaitForExecutionToCompleteLbl.Size = new System.Drawing.Size(216, 13);
			this.mSeqWaitForExecutionToCompleteLbl.TabIndex = 5;
			this.mSeqWaitForExecutionToCompleteLbl.Text = "WAIT_FOR_EXECUTION_TO_COMPLETE";
			// 
			// mSeqCloseWindowWhenDoneChk
			// 
			this.mSeqCloseWindowWhenDoneChk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqCloseWindowWhenDoneChk.CommandDescription = "CHANGE_CLOSE_WINDOW_WHEN_DONE";
			this.mSeqCloseWindowWhenDoneChk.Location = new System.Drawing.Point(6, 78);
			this.mSeqCloseWindowWhenDoneChk.Name = "mSeqCloseWindowWhenDoneChk";
			this.mSeqCloseWindowWhenDoneChk.Size = new System.Drawing.Size(193, 17);
			this.mSeqCloseWindowWhenDoneChk.TabIndex = 3;
			this.mSeqCloseWindowWhenDoneChk.Text = "CLOSE_WINDOW_WHEN_DONE";
			this.mSeqCloseWindowWhenDoneChk.UseVisualStyleBackColor = true;
			// 
			// mSeqRestartableChk
			// 
			this.mSeqRestartableChk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqRestartableChk.CommandDescription = "CHANGE_RESTARTABLE";
			this.mSeqRestartableChk.Location = new System.Drawing.Point(6, 54);
			this.mSeqRestartableChk.Name = "mSeqRestartableChk";
			this.mSeqRestartableChk.Size = new System.Drawing.Size(104, 17);
			this.mSeqRestartableChk.TabIndex = 2;
			this.mSeqRestartableChk.Text = "RESTARTABLE";
			this.mSeqRestartableChk.UseVisualStyleBackColor = true;
			// 
			// mSeqInitiallyHiddenAndDisableTracingChk
			// 
			this.mSeqInitiallyHiddenAndDisableTracingChk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqInitiallyHiddenAndDisableTracingChk.CommandDescription = "CHANGE_INITIALLY_HIDDEN_AND_DISABLE_TRACING";
			this.mSeqInitiallyHiddenAndDisableTracingChk.Location = new System.Drawing.Point(6, 30);
			this.mSeqInitiallyHiddenAndDisableTracingChk.Name = "mSeqInitiallyHiddenAndDisableTracingChk";
			this.mSeqInitiallyHiddenAndDisableTracingChk.Size = new System.Drawing.Size(258, 17);
			this.mSeqInitiallyHiddenAndDisableTracingChk.TabIndex = 1;
			this.mSeqInitiallyHiddenAndDisableTracingChk.Text = "INITIALLY_HIDDEN_AND_DISABLE_TRACING";
			this.mSeqInitiallyHiddenAndDisableTracingChk.UseVisualStyleBackColor = true;
			// 
			// mSeqUseSingleThreadedApartmentChk
			// 
			this.mSeqUseSingleThreadedApartmentChk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqUseSingleThreadedApartmentChk.CommandDescription = "CHANGE_SINGLE_THREADED_APARTMENT";
			this.mSeqUseSingleThreadedApartmentChk.Location = new System.Drawing.Point(6, 102);
			this.mSeqUseSingleThreadedApartmentChk.Name = "mSeqUseSingleThreadedApartmentChk";
			this.mSeqUseSingleThreadedApartmentChk.Size = new System.Drawing.Size(232, 17);
			this.mSeqUseSingleThreadedApartmentChk.TabIndex = 4;
			this.mSeqUseSingleThreadedApartmentChk.Text = "USE_SINGLE_THREADED_APARTMENT";
			this.mSeqUseSingleThreadedApartmentChk.UseVisualStyleBackColor = true;
			// 
			// mSeqInitiallySuspendedChk
			// 
			this.mSeqInitiallySuspendedChk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mSeqInitiallySuspendedChk.CommandDescription = "CHANGE_INITIALLY_SUSPENDED";
			this.mSeqInitiallySuspendedChk.Location = new System.Drawing.Point(6, 6);
			this.mSeqInitiallySuspendedChk.Name = "mSeqInitiallySuspendedChk";
			this.mSeqInitiallySuspendedChk.Size = new System.Drawing.Size(149, 17);
			this.mSeqInitiallySuspendedChk.TabIndex = 0;
			this.mSeqInitiallySuspendedChk.Text = "INITIALLY_SUSPENDED";
			this.mSeqInitiallySuspendedChk.UseVisualStyleBackColor = true;
			// 
			// mThreadAffinityControl
			// 
			this.mThreadAffinityControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mThreadAffinityControl.CpuAffinityForNewThreadLabelText = "CPU_AFFINITY_FOR_NEW_EXECUTION";
			this.mThreadAffinityControl.Location = new System.Drawing.Point(6, 442);
			this.mThreadAffinityControl.Name = "mThreadAffinityControl";
			this.mThreadAffinityControl.Size = new System.Drawing.Size(494, 64);
			this.mThreadAffinityControl.TabIndex = 16;
			// 
			// SeqCallNewExecutionControl
			// 
			this.Controls.Add(this.mThreadAffinityControl);
			this.Controls.Add(this.mSeqStoreObjectReferenceLbl);
			this.Controls.Add(this.mSeqStoreObjectReferenceExprEdit);
			this.Controls.Add(this.mSeqBreakOnEntryExprEdit);
			this.Controls.Add(this.mSeqBreakOnEntryLbl);
			this.Controls.Add(this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit);
			this.Controls.Add(this.mSeqAdditionalExecutionTypeMaskSettingsLbl);
			this.Controls.Add(this.mSeqProcessModelOptionCmb);
			this.Controls.Add(this.mSeqProcessModelOptionLbl);
			this.Controls.Add(this.mSeqExecutionSettingsDescriptionLbl);
			this.Controls.Add(this.mSeqWaitForExecutionToCompleteCmb);
			this.Controls.Add(this.mSeqWaitForExecutionToCompleteLbl);
			this.Controls.Add(this.mSeqCloseWindowWhenDoneChk);
			this.Controls.Add(this.mSeqRestartableChk);
			this.Controls.Add(this.mSeqInitiallyHiddenAndDisableTracingChk);
			this.Controls.Add(this.mSeqUseSingleThreadedApartmentChk);
			this.Controls.Add(this.mSeqInitiallySuspendedChk);
			this.Name = "SeqCallNewExecutionControl";
			this.Size = new System.Drawing.Size(508, 507);
			this.mSeqStoreObjectReferenceExprEdit.EndInit();
			this.mSeqBreakOnEntryExprEdit.EndInit();
			this.mSeqAdditionalExecutionTypeMaskSettingsExprEdit.EndInit();
			this.mSeqProcessModelOptionCmb.EndInit();
			this.mSeqWaitForExecutionToCompleteCmb.EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqStoreObjectReferenceLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox mSeqStoreObjectReferenceExprEdit;
		public NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox StoreObjectReferenceExprEdit
		{
			get { return mSeqStoreObjectReferenceExprEdit; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox mSeqBreakOnEntryExprEdit;
		public NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox BreakOnEntryExprEdit
		{
			get { return mSeqBreakOnEntryExprEdit; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqBreakOnEntryLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox mSeqAdditionalExecutionTypeMaskSettingsExprEdit;
		public NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox AdditionalExecutionTypeMaskSettingsExprEdit
		{
			get { return mSeqAdditionalExecutionTypeMaskSettingsExprEdit; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqAdditionalExecutionTypeMaskSettingsLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mSeqProcessModelOptionCmb;
		public NationalInstruments.TestStand.SeqEdit.Support.TSComboBox ProcessModelOptionCmb
		{
			get { return mSeqProcessModelOptionCmb; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqProcessModelOptionLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqExecutionSettingsDescriptionLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mSeqWaitForExecutionToCompleteCmb;
		public NationalInstruments.TestStand.SeqEdit.Support.TSComboBox WaitForExecutionToCompleteCmb
		{
			get { return mSeqWaitForExecutionToCompleteCmb; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mSeqWaitForExecutionToCompleteLbl;
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mSeqCloseWindowWhenDoneChk;
		public NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox CloseWindowWhenDoneChk
		{
			get { return mSeqCloseWindowWhenDoneChk; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mSeqRestartableChk;
		public NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox RestartableChk
		{
			get { return mSeqRestartableChk; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mSeqInitiallyHiddenAndDisableTracingChk;
		public NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox InitiallyHiddenAndDisableTracingChk
		{
			get { return mSeqInitiallyHiddenAndDisableTracingChk; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mSeqUseSingleThreadedApartmentChk;
		public NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox UseSingleThreadedApartmentChk
		{
			get { return mSeqUseSingleThreadedApartmentChk; }
		}
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mSeqInitiallySuspendedChk;
		public NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox InitiallySuspendedChk
		{
			get { return mSeqInitiallySuspendedChk; }
		}
		private SeqEdit.StepSettings.Module.SeqCallThreadAffinityControl mThreadAffinityControl;
		public SeqEdit.StepSettings.Module.SeqCallThreadAffinityControl ThreadAffinityControl
		{
			get { return mThreadAffinityControl; }
		}
	}
}
