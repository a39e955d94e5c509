/*
 * Step settings panel that ties a lock checkbox, a lock name expression box and a batch
 * synchronization combo box to properties of the selected steps. Initialize gives each control its
 * property specifier, and RefreshContents reloads the values from the selected steps. The
 * expression box is enabled only while the checkbox is checked, which is re-checked on every
 * refresh and whenever the checkbox commits a new value.
 */
namespace SeqEdit
{
	internal class StepPropSyncSettingsCtrl : StepPropBaseSettingsCtrl, NationalInstruments.TestStand.TSUtils.IHelpSupport
	{
		private System.ComponentModel.IContainer components;
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mUseLockCheckBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mBatchSyncLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mLockExprLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSLabel mUseLockCommentLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox mLockNameExprTextBox;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mBatchSyncOptionComboBox;

		public StepPropSyncSettingsCtrl()
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// The components container may be null, so it is disposed only when present and only
			// on explicit disposal.
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropSyncSettingsCtrl));
		    this.mUseLockCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
		    this.mLockExprLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
		    this.mBatchSyncLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
		    this.mUseLockCommentLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
		    this.mLockNameExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
		    this.mBatchSyncOptionComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
		    ((System.ComponentModel.ISupportInitialize)(this.mLockNameExprTextBox)).BeginInit();
		    ((System.ComponentModel.ISupportInitialize)(this.mBatchSyncOptionComboBox)).BeginInit();
		    this.SuspendLayout();
		    // 
		    // mUseLockCheckBox
		    // 
		    this.mUseLockCheckBox.CommandDescription = "CHANGE_USE_LOCK";
		    this.mUseLockCheckBox.Location = new System.Drawing.Point(8, 8);
		    this.mUseLockCheckBox.Name = "mUseLockCheckBox";
		    this.mUseLockCheckBox.Size = new System.Drawing.Size(82, 17);
		    this.mUseLockCheckBox.TabIndex = 2;
		    this.mUseLockCheckBox.Text = "USE_LOCK";
		    this.mUseLockCheckBox.UseVisualStyleBackColor = true;
		    this.mUseLockCheckBox.CommittedValue += new System.EventHandler(this.mUseLockCheckBox_CommittedValue);
		    // 
		    // mLockExprLabel
		    // 
		    this.mLockExprLabel.Location = new System.Drawing.Point(48, 50);
		    this.mLockExprLabel.MaximumSize = new System.Drawing.Size(432, 40);
		    this.mLockExprLabel.Name = "mLockExprLabel";
		    this.mLockExprLabel.Size = new System.Drawing.Size(107, 13);
		    this.mLockExprLabel.TabIndex = 6;
		    this.mLockExprLabel.Text = "LOCK_NAME_EXPR";
		    // 
		    // mBatchSyncLabel
		    // 
		    this.mBatchSyncLabel.Location = new System.Drawing.Point(8, 144);
		    this.mBatchSyncLabel.MaximumSize = new System.Drawing.Size(456, 29);
		    this.mBatchSyncLabel.Name = "mBatchSyncLabel";
		    this.mBatchSyncLabel.Size = new System.Drawing.Size(125, 13);
		    this.mBatchSyncLabel.TabIndex = 5;
		    this.mBatchSyncLabel.Text = "BATCH_SYNC_OPTION";
		    // 
		    // mUseLockCommentLabel
		    // 
		    this.mUseLockCommentLabel.Location = new System.Drawing.Point(24, 27);
		    this.mUseLockCommentLabel.Name = "mUseLockCommentLabel";
		    this.mUseLockCommentLabel.Size = new System.Drawing.Size(124, 13);
		    this.mUseLockCommentLabel.TabIndex = 7;
		    this.mUseLockCommentLabel.Text = "USE_LOCK_COMMENT";
		    // 
		    // mLockNameExprTextBox
		    // 
		    this.mLockNameExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
		                | System.Windows.Forms.AnchorStyles.Right)));
		    this.mLockNameExprTextBox.CommandDescription = "CHANGE_LOCK_NAME_EXPR";
		    this.mLockNameExprTextBox.Label = this.mLockExprLabel;
		    this.mLockNameExprTextBox.Location = new System.Drawing.Point(48, 94);
		    this.mLockNameExprTextBox.Margin = new System.Windows.Forms.Padding(3, 3, 8, 3);
		    this.mLockNameExprTextBox.Name = "mLockNameExprTextBox";
		    this.mLockNameExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLockNameExprTextBox.OcxState")));
		    this.mLockNameExprTextBox.Size = new System.Drawing.Size(544, 19);
		    this.mLockNameExprTextBox.TabIndex = 10;
		    // 
		    // mBatchSyncOptionComboBox
		    // 
		    this.mBatchSyncOptionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
		                | System.Windows.Forms.AnchorStyles.Right)));
		    this.mBatchSyncOptionComboBox.CommandDescription = "CHANGE_BATCH_SYNC_OPTION";
		    this.mBatchSyncOptionComboBox.Label = this.mBatchSyncLabel;
		    this.mBatchSyncOptionComboBox.Location = new System.Drawing.Point(8, 176);
		    this.mBatchSyncOptionComboBox.Margin = new System.Windows.Forms.Padding(3, 3, 8, 3);
		    this.mBatchSyncOptionComboBox.Name = "mBatchSyncOptionComboBox";
		    this.mBatchSyncOptionComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mBatchSyncOptionComboBox.OcxState")));
		    this.mBatchSyncOptionComboBox.Size = new System.Drawing.Size(584, 19);
		    this.mBatchSyncOptionComboBox.TabIndex = 11;
		    this.mBatchSyncOptionComboBox.UnspecifiedValueText = "";
		    // 
		    // StepPropSyncSettingsCtrl
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.Controls.Add(this.mBatchSyncOptionComboBox);
		    this.Controls.Add(this.mLockNameExprTextBox);
		    this.Controls.Add(this.mUseLockCommentLabel);
		    this.Controls.Add(this.mLockExprLabel);
		    this.Controls.Add(this.mBatchSyncLabel);
		    this.Controls.Add(this.mUseLockCheckBox);
		    this.Name = "StepPropSyncSettingsCtrl";
		    this.ResourceStringCategory = "STEP_SYNC_SETTINGS";
		    ((System.ComponentModel.ISupportInitialize)(this.mLockNameExprTextBox)).EndInit();
		    ((System.ComponentModel.ISupportInitialize)(this.mBatchSyncOptionComboBox)).EndInit();
		    this.ResumeLayout(false);
		    this.PerformLayout();
		}
		#endregion

		protected override void Initialize()
		{
			base.Initialize();

			// The combo box is filled with the batch synchronization choices, then each control is
			// tied to one step property through its specifier.
			mBatchSyncOptionComboBox.Initialize(NationalInstruments.TestStand.SeqEdit.Support.EnumerationInfo.GetBatchSynchronizationOptions());
			mUseLockCheckBox.PropertySpecifier = NationalInstruments.TestStand.SeqEdit.Support.StepCollection.UseMutexSpecifier;
			mLockNameExprTextBox.PropertySpecifier = NationalInstruments.TestStand.SeqEdit.Support.StepCollection.MutexNameOrRefExprSpecifier;
			mBatchSyncOptionComboBox.PropertySpecifier = NationalInstruments.TestStand.SeqEdit.Support.StepCollection.BatchSyncOptionSpecifier;
			// Set the expression types so auto-complete is enabled
			this.mLockNameExprTextBox.RequiredTypes = 780;
		}

		protected override void RegisterForGotoLocation()
		{
			// Only the three editable controls are registered; the labels are not.
			base.RegisterControlForGotoLocation(mUseLockCheckBox);
			base.RegisterControlForGotoLocation(mLockNameExprTextBox);
			base.RegisterControlForGotoLocation(mBatchSyncOptionComboBox);
		}

		protected override void RefreshContents(NationalInstruments.TestStand.SeqEdit.Support.StepSettingsPanel.RefreshReasons refreshReason)
		{
			// Values are reloaded before the enable check below so it reads the refreshed checkbox
			// state.
			mUseLockCheckBox.RefreshControlValue();
			mLockNameExprTextBox.RefreshControlValue();
			mBatchSyncOptionComboBox.RefreshControlValue();

			EnableLockNameExprTextBox();

			// The comment label follows whether the checkbox is enabled, not whether it is
			// checked.
			mUseLockCommentLabel.Enabled = mUseLockCheckBox.IsEnabled;
			// Set the context to whatever the current edit context is for auto-complete to work
			mLockNameExprTextBox.Context = this.SelectedSteps.EditManager.EditContext as NationalInstruments.TestStand.Interop.API.PropertyObject;
		}

		private void EnableLockNameExprTextBox()
		{
			// The text box is editable only while locking is turned on.
			bool enabled = mUseLockCheckBox.Checked;
			
			mLockNameExprTextBox.Enabled = enabled;
		}

		private void mUseLockCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			// Toggles the text box as soon as the user commits a checkbox change, without waiting
			// for a full refresh.
			EnableLockNameExprTextBox();
		}

		#region IHelpSupport Members

		public string HelpFilePath
		{
			get { return string.Empty; }
		}
		public int HelpID
		{
			// Fixed help topic ID reported through IHelpSupport.
			get { return 9175; }
		}
		#endregion
	}
}
