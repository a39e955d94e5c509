/*
 * Edits the new-execution options of the sequence call steps selected in a settings panel.
 * Initialize must run once after construction and before RefreshContents or either handler,
 * because it stores the panel that all of them read and binds each checkbox, combo box and
 * expression box to a property specifier of the sequence call module collection. RefreshContents
 * hides the control when the panel does not use a new execution; otherwise it sets the expression
 * boxes' context, reloads every bound control and updates whether the initially-suspended checkbox
 * is enabled. Committing the wait option can clear the suspended setting, and committing the
 * process model option refreshes the whole panel.
 */
using System;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using SeqEdit.StepSettings.Module;

namespace SeqEdit
{
	public partial class SeqCallNewExecutionControl : UserControl
	{
		/// <summary>
		/// Owning settings panel, supplied by Initialize; RefreshContents and both handlers
		/// dereference it, so they cannot run before Initialize.
		/// </summary>
		private StepSequenceModuleSettingsCtrl mSettingsPanel;

		public SeqCallNewExecutionControl()
		{
			InitializeComponent();
		}

		internal void Initialize(StepSequenceModuleSettingsCtrl panel)
		{
			mSettingsPanel = panel;

			// Set ErrorCheck property on expression edits.
			mSeqStoreObjectReferenceExprEdit.ErrorCheck = ErrorCheck.CheckIntellisense;
			// The store-reference expression may evaluate to either an ActiveX reference or a
			// property object, so the two flags are combined with a bitwise or.
			mSeqStoreObjectReferenceExprEdit.RequiredTypes = (int)(PropertyValueTypeFlags.ActiveXReference |
																   PropertyValueTypeFlags.PropertyObject);

			mSeqAdditionalExecutionTypeMaskSettingsExprEdit.ErrorCheck = ErrorCheck.CheckIntellisense;
			// The execution type mask expression must evaluate to a number.
			mSeqAdditionalExecutionTypeMaskSettingsExprEdit.RequiredTypes = (int)(PropertyValueTypeFlags.Number);

			// Fill combo boxes with values
			mSeqProcessModelOptionCmb.Initialize(EnumerationInfo.GetSeqCallNewExecModelOptions());
			mSeqWaitForExecutionToCompleteCmb.Initialize(EnumerationInfo.GetSeqCallWaitForExecOptions());

			// Set PropertySpecifier on each control.
			mSeqInitiallySuspendedChk.PropertySpecifier = SequenceCallModuleCollection.CreateAsInitiallySuspendedSpecifier;
			mSeqInitiallyHiddenAndDisableTracingChk.PropertySpecifier = SequenceCallModuleCollection.InitiallyHiddenAndDisableTracingSpecifier;
			mSeqRestartableChk.PropertySpecifier = SequenceCallModuleCollection.RestartableSpecifier;
			mSeqCloseWindowWhenDoneChk.PropertySpecifier = SequenceCallModuleCollection.CloseWindowWhenDoneSpecifier;
			mSeqUseSingleThreadedApartmentChk.PropertySpecifier = SequenceCallModuleCollection.UseSingleThreadedApartmentSpecifier;
			mSeqWaitForExecutionToCompleteCmb.PropertySpecifier = SequenceCallModuleCollection.NewExecutionWaitForCompletionSpecifier;
			mSeqProcessModelOptionCmb.PropertySpecifier = SequenceCallModuleCollection.NewExecutionModelOptionSpecifier;

			mSeqAdditionalExecutionTypeMaskSettingsExprEdit.PropertySpecifier = SequenceCallModuleCollection.NewExecutionTypeMaskExprSpecifier;

			mSeqStoreObjectReferenceExprEdit.PropertySpecifier = SequenceCallModuleCollection.StoreActiveXReferenceExprSpecifier;

			mSeqBreakOnEntryExprEdit.PropertySpecifier = SequenceCallModuleCollection.NewExecutionBreakOnEntryExprSpecifier;

			// The affinity control gets the same panel, so it works on the same step selection.
			mThreadAffinityControl.Initialize(panel);
		}

		public void RefreshContents()
		{
			// Visibility follows the panel flag; when no new execution is used, the early return
			// skips loading values that do not apply.
			Visible = mSettingsPanel.UsesNewExecution;
			if (!mSettingsPanel.UsesNewExecution)
			{
				return;
			}

			// Set PropertyObject context of expression edits.
			mSeqAdditionalExecutionTypeMaskSettingsExprEdit.Context = mSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;
			mSeqStoreObjectReferenceExprEdit.Context = mSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;
			mSeqBreakOnEntryExprEdit.Context = mSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;

			mSeqInitiallySuspendedChk.RefreshControlValue();
			mSeqInitiallyHiddenAndDisableTracingChk.RefreshControlValue();
			mSeqRestartableChk.RefreshControlValue();
			mSeqCloseWindowWhenDoneChk.RefreshControlValue();
			mSeqUseSingleThreadedApartmentChk.RefreshControlValue();

			mSeqWaitForExecutionToCompleteCmb.RefreshControlValue();
			mSeqProcessModelOptionCmb.RefreshControlValue();

			mSeqAdditionalExecutionTypeMaskSettingsExprEdit.RefreshControlValue();
			mSeqStoreObjectReferenceExprEdit.RefreshControlValue();
			mSeqBreakOnEntryExprEdit.RefreshControlValue();

			// Runs after the checkbox and combo refreshes, so the enabled state matches the wait
			// option just loaded.
			UpdateExecutionOptions();
			mThreadAffinityControl.RefreshContents();
		}

		#region Event Handlers

		private void mSeqProcessModelOptionCmb_CommittedValue(object sender, EventArgs e)
		{
			// Refreshes the whole settings panel, not just this control, after a process model
			// option is committed.
			mSettingsPanel.RefreshContents();
		}

		private void UpdateExecutionOptions()
		{
			SequenceCallModuleCollection moduleCol = mSettingsPanel.SelectedSteps.Modules as SequenceCallModuleCollection;
			object value = moduleCol.NewExecutionWaitForCompletionAccessor.Value;
			// Example: a value of WaitForNewExecToComplete disables the checkbox; any other
			// option, or a null value, leaves it enabled.
			mSeqInitiallySuspendedChk.Enabled = !((value != null) && (((SeqCallWaitForExecOptions)value) == SeqCallWaitForExecOptions.WaitForNewExecToComplete));
		}

		private void mSeqWaitForExecutionToCompleteCmb_CommittedValue(object sender, EventArgs e)
		{
			SequenceCallModuleCollection moduleCol = mSettingsPanel.SelectedSteps.Modules as SequenceCallModuleCollection;
			object value = moduleCol.NewExecutionWaitForCompletionAccessor.Value;

			if ((value != null) && (((SeqCallWaitForExecOptions)value) == SeqCallWaitForExecOptions.WaitForNewExecToComplete))
			{
				// Waiting for completion and starting suspended are not kept together: the
				// suspended setting is forced to false, with the combo box passed to SetValue, and
				// the checkbox is reloaded to show the new value.
				moduleCol.CreateAsInitiallySuspendedAccessor.SetValue(false, mSeqWaitForExecutionToCompleteCmb);
				mSeqInitiallySuspendedChk.RefreshControlValue();
			}
			// Runs on every commit, so choosing a non-waiting option enables the suspended
			// checkbox again.
			UpdateExecutionOptions();
		}

		#endregion	// Event Handlers
	}
}
