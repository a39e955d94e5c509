/*
 * Hosts a sweep loop table control in a pane docked in the main form and binds it to one step of
 * one sequence file. Most members forward straight to the table. The pane adds the links to the
 * main form: it fetches the active document's edit manager and settings panel, activates the
 * matching sequence file or execution window when the table is clicked, and builds the pane
 * caption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using Infragistics.Win.UltraWinDock;

namespace SeqEdit
{
	/// <summary>
	/// Dockable window for sweep loop editing
	/// </summary>
	public partial class SweepLoopTestVectorsPane : MainFormDockedCtrlBase, IHelpSupport
	{
		public const int DefaultWidth = 700;

		/// <summary>
		/// Initializes a new instance of the <see cref="SweepLoopTestVectorsPane"/> class
		/// </summary>
		public SweepLoopTestVectorsPane()
		{
			InitializeComponent();

			// The mouse-down handler is attached only after InitializeComponent has created the
			// table.
			mSweepLoopTable.TableMouseDown += OnSweepLoopTable_TableMouseDown;
		}

		#region IHelpSupport Members

		public int HelpID
		{
			get
			{
				return 9411;
			}
		}

		public string HelpFilePath
		{
			get
			{
				return String.Empty;
			}
		}

		#endregion

		// The id of the Sequence File that this pane is bound to.
		public int SequenceFileId { get; set; }

		public Step SweepLoopStep
		{
			get { return mSweepLoopTable.SweepLoopStep; }
			set { mSweepLoopTable.SweepLoopStep = value; }
		}

		public void Initialize(Step sweepLoopStep, ParametricSweepParametersUserControl sweepLoopParametersUserControl)
		{
			SweepLoopStep = sweepLoopStep;
			// The edit manager comes from whichever document is active at call time; if its
			// selection manager is not a SequenceFileStepSettingsEditManager, null is passed on.
			var editManager = MainForm.GetMainForm().ActiveDocument.StepSelectionManager as SequenceFileStepSettingsEditManager;
			mSweepLoopTable.Initialize(MainForm.GetMainForm(), editManager, sweepLoopParametersUserControl);
		}

		public void OnFinishingAddingDynamicPane()
		{
			mSweepLoopTable.OnFinishingAddingDynamicPane();
		}

		// Used to update the step that is associated with the sweep loop UI representation if there is a new executable version of the sequence that is open
		public void UpdateAssociatedStepIfChanged(Sequence sequence)
		{
			// Find the equivalent step in the new sequence and compare it to the existing step
			Step associatedStepEquivalent = sequence.GetStepByUniqueId(SweepLoopStep.UniqueStepId);
			// Steps are matched by unique id, and the reference is replaced only when the lookup
			// returns a different object.
			if (associatedStepEquivalent != SweepLoopStep)
				SweepLoopStep = associatedStepEquivalent;
		}

		public void UpdateEditingInformation()
		{
			var editManager = MainForm.GetMainForm().ActiveDocument.StepSelectionManager as SequenceFileStepSettingsEditManager;
			var sweepParametricSettingsPanel = MainForm.GetMainForm().StepSettingsControl.GetStepTypeSettingsPanel<ParametricSweepSettingsPanel>();
			// If no ParametricSweepSettingsPanel is found, the ?. passes null instead of its
			// parameters control.
			mSweepLoopTable.UpdateEditingInformationIfNeeded(editManager, sweepParametricSettingsPanel?.SweepParametersUserControl);
		}

		public void UpdateTableState()
		{
			mSweepLoopTable.UpdateTableState();
		}

		public void AddExecutionView(string executionName, double numberOfIterations)
		{
			mSweepLoopTable.AddExecutionView(executionName, numberOfIterations);
		}

		public void RemoveExecutionView(string executionName)
		{
			mSweepLoopTable.RemoveExecutionView(executionName);
		}

		public void RenameExecutionViewDisplayName(string oldName, string newName)
		{
			mSweepLoopTable.RenameExecutionViewDisplayName(oldName, newName);
		}

		public void DisplayTestVectorTable(bool shouldDisplayExecutionViewTab, string executionName)
		{
			mSweepLoopTable.DisplayTestVectorTable(shouldDisplayExecutionViewTab, executionName);
		}

		public void AddExecutionParameterValuesForSweep(string displayName, List<string> parameterValues)
		{
			mSweepLoopTable.AddExecutionParameterValuesForSweep(displayName, parameterValues);
		}

		void OnSweepLoopTable_TableMouseDown(object sender, SweepLoopTableMouseDownEventArgs e)
		{
			// ExecutionId -1 routes to the sequence file this pane is bound to through
			// SequenceFileId; any other id activates that execution's window.
			if (e.ExecutionId == -1)
			{
				var activeDocument = MainForm.GetMainForm().FindSequenceFileForm(SequenceFileId);
				// If the sequence file window can no longer be found, the click does nothing.
				if (activeDocument != null)
				{
					activeDocument.SelectNewActiveSequence(SweepLoopStep.Sequence, true);
					// The step itself is selected only for clicks on the grid; other clicks only
					// switch to its sequence.
					if (e.ClickedOnGrid)
						activeDocument.SelectNewActiveStep(SweepLoopStep, true);
					activeDocument.Activate();

					// Called after Activate, so ActiveDocument is read in UpdateEditingInformation
					// once this document has been activated.
					UpdateEditingInformation();
				}
			}
			else
			{
				var executionDocument = MainForm.GetMainForm().FindExecutionForm(e.ExecutionId);
				executionDocument.Activate();
			}
		}

		public bool StateOfExportToCSVButtonExecutionView
		{
			set { mSweepLoopTable.StateOfExportToCSVButtonExecutionView = value; }
		}

		public string SelectedExecutionDisplayName
		{
			get { return mSweepLoopTable.SelectedExecutionDisplayName; }
		}

		public Dictionary<string, int> DisplayNameToExecutionId
		{
			get { return mSweepLoopTable.DisplayNameToExecutionId; }
		}

		public void StartGeneratingEditTimeData(PropertyObject record = null, ParameterizedInputRecordStream inputStream = null, int[] selectItems = null)
		{
			// Every argument is optional and is forwarded as given, nulls included.
			mSweepLoopTable.StartGeneratingEditTimeData(record, inputStream, selectItems);
		}

		public void RefreshTableForUndoRedo()
		{
			mSweepLoopTable.RefreshTableForUndoRedo();
		}

		public void UpdateCaption(DockableControlPane pane)
		{
			var associatedSequenceFile = SweepLoopStep.Sequence.SequenceFile;

			string fileName;
			// An unsaved file has no path, so the caption falls back to the file's display name.
			if (!String.IsNullOrEmpty(associatedSequenceFile.Path))
				fileName = Path.GetFileName(associatedSequenceFile.Path);
			else
				fileName = associatedSequenceFile.AsPropertyObjectFile().DisplayName;

			// Invariant formatting yields text such as "Step A: File.seq", whatever the culture,
			// and it is used for both the tab text and its tooltip.
			var text = FormattableString.Invariant($"{SweepLoopStep.Name}: {fileName}");
			pane.Text = text;
			pane.ToolTipTab = text;
		}
    }
}
