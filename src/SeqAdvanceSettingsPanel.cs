using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using IEnumerator = System.Collections.IEnumerator;

namespace SeqEdit
{
	/// <summary>
	/// This SeqAdvanceSettingsPanel contains controls that enable and disable
	/// according to the value of the Multithreading &amp; Remote Execution option.
	/// </summary>
	public class SeqAdvanceSettingsPanel : StepSettingsPanel, NationalInstruments.TestStand.TSUtils.IHelpSupport
	{
		// This StepSequenceModuleSettingsCtrl will be the parent control that holds the instance created
		// as a child of one of the other settings controls.  It is the parent control that loads the Step's
		// parameters so the other controls will not need to call Initialize.
		private StepSequenceModuleSettingsCtrl	mSettingsPanel = null;
		/// <summary>
		/// The three option controls overlap at one location after each refresh, and only the
		/// working one determines the panel size.
		/// </summary>
		private SeqCallNewExecutionControl seqCallNewExecutionControl;
		private SeqCallNewThreadControl seqCallNewThreadControl;
		private SeqCallRemoteComputerControl seqCallRemoteComputerControl;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// SeqAdvanceSettingsPanel constructor
		/// </summary>
		public SeqAdvanceSettingsPanel()
		{
			InitializeComponent();
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting managed resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose( disposing ); 
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.seqCallRemoteComputerControl = new SeqCallRemoteComputerControl();
			this.seqCallNewThreadControl = new SeqCallNewThreadControl();
			this.seqCallNewExecutionControl = new SeqCallNewExecutionControl();
			this.SuspendLayout();
			// 
			// seqCallRemoteComputerControl
			// 
			this.seqCallRemoteComputerControl.Location = new System.Drawing.Point(0, 714);
			this.seqCallRemoteComputerControl.Name = "seqCallRemoteComputerControl";
			this.seqCallRemoteComputerControl.Size = new System.Drawing.Size(520, 148);
			this.seqCallRemoteComputerControl.TabIndex = 2;
			// 
			// seqCallNewThreadControl
			// 
			this.seqCallNewThreadControl.Location = new System.Drawing.Point(0, 513);
			this.seqCallNewThreadControl.Name = "seqCallNewThreadControl";
			this.seqCallNewThreadControl.Size = new System.Drawing.Size(520, 195);
			this.seqCallNewThreadControl.TabIndex = 1;
			// 
			// seqCallNewExecutionControl
			// 
			this.seqCallNewExecutionControl.Location = new System.Drawing.Point(0, 0);
			this.seqCallNewExecutionControl.Name = "seqCallNewExecutionControl";
			this.seqCallNewExecutionControl.Size = new System.Drawing.Size(532, 507);
			this.seqCallNewExecutionControl.TabIndex = 0;
			// 
			// SeqAdvanceSettingsPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.seqCallRemoteComputerControl);
			this.Controls.Add(this.seqCallNewThreadControl);
			this.Controls.Add(this.seqCallNewExecutionControl);
			this.Name = "SeqAdvanceSettingsPanel";
			this.ResourceStringCategory = "STEP_MODULE_SEQUENCE_SETTINGS";
			this.Size = new System.Drawing.Size(419, 493);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns true only when every selected module is a sequence call module and the option
		/// accessor yields a single shared value of NewThread.
		/// </summary>
		private bool NewThreadControlSelected(StepCollection selectedSteps)
		{
			bool modulesUseNewThread = false;
            
			SequenceCallModuleCollection modules = selectedSteps.Modules as SequenceCallModuleCollection;
			SeqCallMultithreadOptions modCurrExecution;
			// TryGetValue failing means no single shared option value was returned, and the result
			// is then false.
			if (modules != null && modules.MultithreadingAndRemoteExecOptionAccessor.TryGetValue(out modCurrExecution))
			{
				modulesUseNewThread = modCurrExecution == SeqCallMultithreadOptions.SeqCallMultithread_NewThread;
			}
			return modulesUseNewThread;
		}

		// Returns true if the modules are SequenceCallModules that are all set
		// to run the sequence in a new execution.
		private bool NewExecutionControlSelected(StepCollection selectedSteps)
		{
			bool modulesUseNewExecution = false;
			SequenceCallModuleCollection modules = selectedSteps.Modules as SequenceCallModuleCollection;
			SeqCallMultithreadOptions modCurrExecution;
			if (modules != null && modules.MultithreadingAndRemoteExecOptionAccessor.TryGetValue(out modCurrExecution))
			{
				modulesUseNewExecution = modCurrExecution == SeqCallMultithreadOptions.SeqCallMultithread_NewExecution;
			}
			return modulesUseNewExecution;
		}

		#region StepSettingsPanel interface implementation details

		protected override void RegisterForGotoLocation()
		{
			RegisterControlForGotoLocation(seqCallRemoteComputerControl.SpecifyExpressionForHostChk);
			RegisterControlForGotoLocation(seqCallRemoteComputerControl.RemoteHostPath);
			RegisterControlForGotoLocation(seqCallRemoteComputerControl.RemoteHostExprEdit);
			// The delegate makes navigating to this control depend on the selected steps using a
			// new thread, because the control only matters in that mode.
			RegisterControlForGotoLocation(seqCallNewThreadControl.AutomaticallyWaitForThreadChk, new PropertyLocationTable.BoolDelegate(NewThreadControlSelected));
			RegisterControlForGotoLocation(seqCallNewThreadControl.InitiallySuspendedChk);
			RegisterControlForGotoLocation(seqCallNewThreadControl.UseSingleThreadedApartmentChk, new PropertyLocationTable.BoolDelegate(NewThreadControlSelected));
			RegisterControlForGotoLocation(seqCallNewThreadControl.StoreObjectReferenceExprEdit, new PropertyLocationTable.BoolDelegate(NewThreadControlSelected));
			seqCallNewThreadControl.ThreadAffinityControl.RegisterControlsForGotoLocation(this, new PropertyLocationTable.BoolDelegate(NewThreadControlSelected));
			// This control is registered against the new execution mode, unlike its counterpart in
			// the new thread control.
			RegisterControlForGotoLocation(seqCallNewExecutionControl.StoreObjectReferenceExprEdit, new PropertyLocationTable.BoolDelegate(NewExecutionControlSelected));
			RegisterControlForGotoLocation(seqCallNewExecutionControl.BreakOnEntryExprEdit);
			RegisterControlForGotoLocation(seqCallNewExecutionControl.AdditionalExecutionTypeMaskSettingsExprEdit);
			RegisterControlForGotoLocation(seqCallNewExecutionControl.ProcessModelOptionCmb);
			RegisterControlForGotoLocation(seqCallNewExecutionControl.WaitForExecutionToCompleteCmb, new PropertyLocationTable.BoolDelegate(NewExecutionControlSelected));
			RegisterControlForGotoLocation(seqCallNewExecutionControl.UseSingleThreadedApartmentChk, new PropertyLocationTable.BoolDelegate(NewExecutionControlSelected));
			RegisterControlForGotoLocation(seqCallNewExecutionControl.InitiallySuspendedChk);
			seqCallNewExecutionControl.ThreadAffinityControl.RegisterControlsForGotoLocation(this, new PropertyLocationTable.BoolDelegate(NewExecutionControlSelected));
		}

		/// <summary>
		/// Must run before RefreshContents, which reads mSettingsPanel through GetWorkingControl.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// If the owning panel is not a StepSequenceModuleSettingsCtrl, mSettingsPanel becomes
			// null, and the child controls receive that null.
			mSettingsPanel = StepSettingsForm.OwningSettingsPanel as StepSequenceModuleSettingsCtrl;
			seqCallNewExecutionControl.Initialize(mSettingsPanel);
			seqCallNewThreadControl.Initialize(mSettingsPanel);
			seqCallRemoteComputerControl.Initialize(mSettingsPanel);
		}

		protected override void RefreshContents(RefreshReasons refreshReason)
		{
			// This panel applies only when the module runs in a new execution,
			// in a new thread or on a remote computer.
			StepSettingsForm.AppliesToOwningPanel = GetWorkingControl() != null;
			// When no option applies, the owning form's flag is cleared and layout and refresh are
			// skipped.
			if (StepSettingsForm.AppliesToOwningPanel == false) return;

			//Reset the controls to overlapping each other.
			seqCallNewThreadControl.Location = seqCallNewExecutionControl.Location;
			seqCallRemoteComputerControl.Location = seqCallNewExecutionControl.Location;

			// All three controls are refreshed, not only the working one.
			seqCallNewExecutionControl.RefreshContents();
			seqCallNewThreadControl.RefreshContents();
			seqCallRemoteComputerControl.RefreshContents();

			// Size the settings form to fit the control in use.
			AdjustPanelSize();
		}

		// Return the control for the option in use. Remote execution takes precedence
		// over a new thread, and a new thread over a new execution.
		private Control GetWorkingControl()
		{
			// The checks run in order, and a later match overwrites an earlier one. That gives
			// remote execution the highest priority.
			Control retVal = null;
			if (mSettingsPanel.UsesNewExecution)
			{
				retVal = seqCallNewExecutionControl;
			}
			if (mSettingsPanel.UsesNewThread)
			{
				retVal = seqCallNewThreadControl;
			}
			if (mSettingsPanel.UsesRemoteExecution)
			{
				retVal = seqCallRemoteComputerControl;
			}
			return retVal;
		}

		// Returns the size of the control in use, or Size.Empty if no control applies.
		public System.Drawing.Size GetSettingsPanelSize()
		{
			Control ctrl = GetWorkingControl();
			if (ctrl != null)
			{
				return ctrl.Size;
			}
			// Size.Empty signals that no option applies, and AdjustPanelSize hides the form on
			// that value.
			return Size.Empty;
		}
		/// <summary>
		/// The form is resized to the working control's size. The form is hidden when that size is
		/// Size.Empty.
		/// </summary>
		private void AdjustPanelSize()
		{
			System.Drawing.Size sz = GetSettingsPanelSize();
			if (sz == Size.Empty)
			{
				StepSettingsForm.Hide();
				return;
			}
			StepSettingsForm.SettingsPanelSize = sz;
			StepSettingsForm.SizeForm();
		}

		#endregion

		#region IHelpSupport Members
		public string HelpFilePath
		{
			// An empty path, with the topic chosen only through HelpID.
			get { return string.Empty; }
		}

		public int HelpID
		{
			get
			{
				// These checks test a new thread before a new execution before remote execution,
				// which is not the precedence GetWorkingControl uses.
				if (mSettingsPanel.UsesNewThread)
				{
					return 9316; // Use Separate Threads HTML
				}
				if (mSettingsPanel.UsesNewExecution)
				{
					return 9317;  // Use New Execution HTML
				}
				if (mSettingsPanel.UsesRemoteExecution)
				{
					return 9318;  // Use Remote Execution HTML
				}
				return 9307;	// Default: Description of the sequence module HTML
			}
		}
		#endregion
	}
}
