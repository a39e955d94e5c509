/*
 * Provides the settings panel for a sequence call that runs in a new thread: three check boxes, an
 * expression editor for storing an object reference to the thread, and a child thread-affinity
 * control. Initialize must run before RefreshContents, because it saves the parent settings panel
 * that RefreshContents reads. Initialize binds each editor to a property specifier of
 * SequenceCallModuleCollection. RefreshContents hides the whole control when the panel reports no
 * new thread; otherwise it points the expression editor at the current edit context and reloads
 * every control's value. The read-only properties expose the child controls to callers.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using System.Windows.Forms;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for SeqCallNewThreadControl.
	/// </summary>
	public class SeqCallNewThreadControl : UserControl
	{
		#region Fields

		/// <summary>
		/// Null until Initialize runs, so calling RefreshContents first would throw a
		/// NullReferenceException.
		/// </summary>
		private StepSequenceModuleSettingsCtrl mSettingsPanel;
		private TSLabel mSeqStoreObjectReferenceLbl;
		private TSExprTextBox mSeqStoreObjectReferenceExprEdit;
		private TSCheckBox mSeqUseSingleThreadedApartmentChk;
		private TSCheckBox mSeqInitiallySuspendedChk;
		private TSCheckBox mSeqAutomaticallyWaitForThreadChk;
		private StepSettings.Module.SeqCallThreadAffinityControl mThreadAffinityControl;
		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and Dispose only reaches
		/// base.Dispose.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Properties

		public TSCheckBox AutomaticallyWaitForThreadChk
		{
			get { return mSeqAutomaticallyWaitForThreadChk; }
		}

		public TSCheckBox InitiallySuspendedChk
		{
			get { return mSeqInitiallySuspendedChk; }
		}

		public TSCheckBox UseSingleThreadedApartmentChk
		{
			get { return mSeqUseSingleThreadedApartmentChk; }
		}

		public TSExprTextBox StoreObjectReferenceExprEdit
		{
			get { return mSeqStoreObjectReferenceExprEdit; }
		}

		public StepSettings.Module.SeqCallThreadAffinityControl ThreadAffinityControl
		{
			get { return mThreadAffinityControl; }
		}


		#endregion Properties

		#region  Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SeqCallNewThreadControl()
		{
			InitializeComponent();
		}
		#endregion // Constructor

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallNewThreadControl));
			this.mSeqStoreObjectReferenceLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqStoreObjectReferenceExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mSeqUseSingleThreadedApartmentChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqInitiallySuspendedChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqAutomaticallyWaitForThreadChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mThreadAffinityControl = new SeqEdit.StepSettings.Module.SeqCallThreadAffinityControl();
			((System.ComponentModel.ISupportInitialize)(this.mSeqStoreObjectReferenceExprEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// mSeqStoreObjectReferenceLbl
			// 
			this.mSeqStoreObjectReferenceLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqStoreObjectReferenceLbl.Location = new System.Drawing.Point(8, 80);
			this.mSeqStoreObjectReferenceLbl.Name = "mSeqStoreObjectReferenceLbl";
			this.mSeqStoreObjectReferenceLbl.Size = new System.Drawing.Size(213, 13);
			this.mSeqStoreObjectReferenceLbl.TabIndex = 3;
			this.mSeqStoreObjectReferenceLbl.Text = "STORE_OBJECT_REFERENCE_THREAD";
			// 
			// mSeqStoreObjectReferenceExprEdit
			// 
			this.mSeqStoreObjectReferenceExprEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqStoreObjectReferenceExprEdit.CommandDescription = "CHANGE_STORE_OBJECT_REFERENCE_THREAD";
			this.mSeqStoreObjectReferenceExprEdit.Location = new System.Drawing.Point(8, 100);
			this.mSeqStoreObjectReferenceExprEdit.Name = "mSeqStoreObjectReferenceExprEdit";
			this.mSeqStoreObjectReferenceExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqStoreObjectReferenceExprEdit.OcxState")));
			this.mSeqStoreObjectReferenceExprEdit.Size = new System.Drawing.Size(492, 19);
			this.mSeqStoreObjectReferenceExprEdit.TabIndex = 4;
			// 
			// mSeqUseSingleThreadedApartmentChk
			// 
			this.mSeqUseSingleThreadedApartmentChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqUseSingleThreadedApartmentChk.CommandDescription = "CHANGE_FILE";
			this.mSeqUseSingleThreadedApartmentChk.Location = new System.Drawing.Point(8, 56);
			this.mSeqUseSingleThreadedApartmentChk.Name = "mSeqUseSingleThreadedApartmentChk";
			this.mSeqUseSingleThreadedApartmentChk.Size = new System.Drawing.Size(232, 17);
			this.mSeqUseSingleThreadedApartmentChk.TabIndex = 2;
			this.mSeqUseSingleThreadedApartmentChk.Text = "USE_SINGLE_THREADED_APARTMENT";
			this.mSeqUseSingleThreadedApartmentChk.UseVisualStyleBackColor = true;
			// 
			// mSeqInitiallySuspendedChk
			// 
			this.mSeqInitiallySuspendedChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqInitiallySuspendedChk.CommandDescription = "CHANGE_FILE";
			this.mSeqInitiallySuspendedChk.Location = new System.Drawing.Point(8, 32);
			this.mSeqInitiallySuspendedChk.Name = "mSeqInitiallySuspendedChk";
			this.mSeqInitiallySuspendedChk.Size = new System.Drawing.Size(149, 17);
			this.mSeqInitiallySuspendedChk.TabIndex = 1;
			this.mSeqInitiallySuspendedChk.Text = "INITIALLY_SUSPENDED";
			this.mSeqInitiallySuspendedChk.UseVisualStyleBackColor = true;
			// 
			// mSeqAutomaticallyWaitForThreadChk
			// 
			this.mSeqAutomaticallyWaitForThreadChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqAutomaticallyWaitForThreadChk.CommandDescription = "CHANGE_FILE";
			this.mSeqAutomaticallyWaitForThreadChk.Location = new System.Drawing.Point(8, 8);
			this.mSeqAutomaticallyWaitForThreadChk.Name = "mSeqAutomaticallyWaitForThreadChk";
			this.mSeqAutomaticallyWaitForThreadChk.Size = new System.Drawing.Size(228, 17);
			this.mSeqAutomaticallyWaitForThreadChk.TabIndex = 0;
			this.mSeqAutomaticallyWaitForThreadChk.Text = "AUTOMATICALLY_WAIT_FOR_THREAD";
			this.mSeqAutomaticallyWaitForThreadChk.UseVisualStyleBackColor = true;
			// 
			// mThreadAffinityControl
			// 
			this.mThreadAffinityControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mThreadAffinityControl.Location = new System.Drawing.Point(8, 130);
			this.mThreadAffinityControl.Name = "mThreadAffinityControl";
			this.mThreadAffinityControl.Size = new System.Drawing.Size(492, 63);
			this.mThreadAffinityControl.TabIndex = 5;
			// 
			// SeqCallNewThreadControl
			// 
			this.Controls.Add(this.mThreadAffinityControl);
			this.Controls.Add(this.mSeqStoreObjectReferenceLbl);
			this.Controls.Add(this.mSeqStoreObjectReferenceExprEdit);
			this.Controls.Add(this.mSeqUseSingleThreadedApartmentChk);
			this.Controls.Add(this.mSeqInitiallySuspendedChk);
			this.Controls.Add(this.mSeqAutomaticallyWaitForThreadChk);
			this.Name = "SeqCallNewThreadControl";
			this.Size = new System.Drawing.Size(508, 196);
			((System.ComponentModel.ISupportInitialize)(this.mSeqStoreObjectReferenceExprEdit)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Re-initialize the panel
		/// </summary>
		/// <param name="panel">The parent settings panel</param> 
		internal void Initialize(StepSequenceModuleSettingsCtrl panel)
		{
			// Save panel pointer
			mSettingsPanel = panel;

			mSeqStoreObjectReferenceExprEdit.ErrorCheck   = NationalInstruments.TestStand.Interop.UI.ErrorCheck.KeepLast; 
			mSeqStoreObjectReferenceExprEdit.RequiredTypes = 24;

			// Initialize properties
			mSeqAutomaticallyWaitForThreadChk.PropertySpecifier = SequenceCallModuleCollection.AutomaticallyWaitForCompletionSpecifier;
			mSeqInitiallySuspendedChk.PropertySpecifier         = SequenceCallModuleCollection.InitiallySuspendedSpecifier;
			mSeqUseSingleThreadedApartmentChk.PropertySpecifier = SequenceCallModuleCollection.UseSingleThreadedApartmentSpecifier;
			// Each editor reads and writes the module property named by its specifier when it is
			// refreshed or committed.
			mSeqStoreObjectReferenceExprEdit.PropertySpecifier  = SequenceCallModuleCollection.StoreActiveXReferenceExprSpecifier;

			// The affinity control gets the same parent panel, so it works on the same step
			// selection.
			mThreadAffinityControl.Initialize(panel);
		}

		/// <summary>
		/// Refreshes the display based upon settings in the module
		/// </summary>
		public void RefreshContents()
		{
			// Visibility is set before the early return so that the control still hides when there
			// is nothing to refresh.
			this.Visible = mSettingsPanel.UsesNewThread;
			if (!this.mSettingsPanel.UsesNewThread)
			{
				return;
			}
			// The context must be set before the editor refreshes so its expression is checked
			// against the current steps; the 'as' cast leaves it null if the edit context is not a
			// PropertyObject.
			mSeqStoreObjectReferenceExprEdit.Context	= ((PropertySource)mSettingsPanel.SelectedSteps).EditManager.EditContext as PropertyObject;

			// Refresh controls
			mSeqAutomaticallyWaitForThreadChk.RefreshControlValue();
			mSeqInitiallySuspendedChk.RefreshControlValue();
			mSeqUseSingleThreadedApartmentChk.RefreshControlValue();
			mSeqStoreObjectReferenceExprEdit.RefreshControlValue();
			mThreadAffinityControl.RefreshContents();
		}
		#endregion // Interal Methods

 	}
}
