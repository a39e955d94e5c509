/*
 * Keeps a static registry of docked panes, one per sweep-loop step, each showing that step's test
 * vector table and keyed by sequence file id joined to the step's unique id. At edit time,
 * GetTestVectorTableData creates or reuses a pane: AddDynamicPane registers it and sets the step's
 * IsEditTimeSweepTableOpen flag, and RemoveDynamicPane clears the flag and drops the entry. At run
 * time, a sweep message adds an execution view under a unique ID with a unique display name, and
 * later iteration messages send parameter values to that view. Execution close and break/resume
 * events then update or drop those views, and panes left with no views whose file is closed get
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using static SeqEdit.MainForm;

namespace SeqEdit
{
	internal static class SweepTestVectorTableManager
	{
		#region Member Variables
		/// <summary>
		/// One entry per registered pane. Entries are added only in AddDynamicPane and removed only
		/// in RemoveDynamicPane, and key lookups assume each pane key appears at most once.
		/// </summary>
		private static List<SweepTestVectorTableData> mTestVectorTableData = new List<SweepTestVectorTableData>();
        /// <summary>
        /// Boolean set on the step's property object while its pane is registered, and cleared when
        /// the pane is removed.
        /// </summary>
        private const string IsEditTimeSweepTableOpenPropName = "IsEditTimeSweepTableOpen";
		/// <summary>
		/// Field separator in iteration UI messages: the first field is the unique ID and the
		/// remaining fields are parameter values, kept in order.
		/// </summary>
		private const string DelimiterForUIMessage = "!_##_!";
		#endregion

		#region Model
		/// <summary>
		/// Pairs one docked pane with the execution views it shows; the control, file id and key
		/// are read from the pane on each access rather than stored.
		/// </summary>
		private class SweepTestVectorTableData
		{
			internal SweepTestVectorTableData(DockableControlPane dynamicPane)
			{
				this.DynamicPane = dynamicPane;
				this.UniqueIdToSweepExecutionData = new Dictionary<string, SweepExecutionData>();
			}

			internal DockableControlPane DynamicPane { get; private set; }

			internal SweepLoopTestVectorsPane TestVectorPane
			{
				get
				{
					return (SweepLoopTestVectorsPane)this.DynamicPane.Control;
				}
			}

			internal int SequenceFileID
			{
				get
				{
					return this.TestVectorPane.SequenceFileId;
				}
			}

			internal string PaneUniqueID
			{
				get
				{
					return this.DynamicPane.Key;
				}
			}

			/// <summary>
			/// Maps the unique ID carried by sweep messages to the display name and execution id of
			/// the view that ID created.
			/// </summary>
			internal Dictionary<string, SweepExecutionData> UniqueIdToSweepExecutionData { get; private set; }

			internal bool ContainsExecutionDisplayName(string executionDisplayName)
			{
				bool contains = false;
				foreach (KeyValuePair<string, SweepExecutionData> item in this.UniqueIdToSweepExecutionData)
				{
					if (string.Equals(item.Value.DisplayName, executionDisplayName, StringComparison.Ordinal))
					{

						contains = true;
						break;
					}
				}
				return contains;
			}

			/// <summary>
			/// A prefix match, so a base name counts as still in use when only renamed runs of it
			/// (base name plus run suffix and number) remain.
			/// </summary>
			internal bool ContainsExecutionDisplayNameStartingWith(string executionDisplayNameToStartWith)
			{
				bool contains = false;
				foreach (KeyValuePair<string, SweepExecutionData> item in this.UniqueIdToSweepExecutionData)
				{
					if (item.Value.DisplayName.StartsWith(executionDisplayNameToStartWith, StringComparison.Ordinal))
					{
						contains = true;
						break;
					}
				}
				return contains;
			}

			/// <summary>
			/// Renames only the first entry whose name matches exactly, together with the pane's
			/// view of that name.
			/// </summary>
			internal void RenameExecutionDisplayName(string oldName, string newName)
			{
				foreach (KeyValuePair<string, SweepExecutionData> item in this.UniqueIdToSweepExecutionData)
				{
					if (string.Equals(item.Value.DisplayName, oldName, StringComparison.Ordinal))
					{
						item.Value.DisplayName = newName;
						this.TestVectorPane.RenameExecutionViewDisplayName(oldName, newName);
						break;
					}
				}
			}
			/// <summary>
			/// ExecutionId is fixed at creation; DisplayName can change when a later run of the
			/// same site forces the earlier view to be renumbered.
			/// </summary>
			internal class SweepExecutionData
			{
				internal SweepExecutionData(string displayName, int executionId)
				{
					this.DisplayName = displayName;
					this.ExecutionId = executionId;
				}

				internal string DisplayName { get; set; }
				internal int ExecutionId { get; private set; }
			}

		}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Maps the running step back to its edit-time step so the pane key matches the editor's.
		/// It then gets that pane without an undo/redo refresh, adds a view under a fresh display
		/// name, records the name both here and in the pane's DisplayNameToExecutionId, and shows
		/// that view.
		/// </summary>
		internal static void HandleInvokeUIForSweepExecutionMessage(string uniqueID, double numberOfIterations, SequenceContext context)
		{
            Step step = GetEditTimeStep(context);

            SweepTestVectorTableData sweepData = GetTestVectorTableData(step, null, false);

			string displayName = GetUniqueDisplayNameForExecution(sweepData, context);

			// Indexer assignment replaces any earlier entry stored under the same unique ID.
			sweepData.UniqueIdToSweepExecutionData[uniqueID] = new SweepTestVectorTableData.SweepExecutionData(displayName, context.Execution.Id);

			SweepLoopTestVectorsPane testVectorTableCtrl = sweepData.TestVectorPane;
			testVectorTableCtrl.AddExecutionView(displayName, numberOfIterations);
			testVectorTableCtrl.DisplayNameToExecutionId.Add(displayName, context.Execution.Id);
			testVectorTableCtrl.DisplayTestVectorTable(true, displayName);
		}

		/// <summary>
		/// For example, "id" + delimiter + "3" + delimiter + "5" yields unique ID "id" and values
		/// ["3", "5"]. Messages whose ID has no registered view in any pane are ignored.
		/// </summary>
		internal static void HandleSweepIterationMessage(string uiMessage)
		{
			List<string> messagesSplit = uiMessage.Split(new[] { DelimiterForUIMessage }, StringSplitOptions.None).ToList();
			string uniqueID = messagesSplit[0];
			messagesSplit.RemoveAt(0);

			// Searches every pane, because the message carries only the unique ID and no pane key.
			SweepTestVectorTableData sweepData = mTestVectorTableData.FirstOrDefault(x => x.UniqueIdToSweepExecutionData.ContainsKey(uniqueID));

			if (sweepData != null)
			{
				sweepData.TestVectorPane.AddExecutionParameterValuesForSweep(sweepData.UniqueIdToSweepExecutionData[uniqueID].DisplayName, messagesSplit);
            }
		}

		/// <summary>
		/// Drops each pane's views, registry entries and name mappings for the execution. Panes
		/// left with no execution entries return to the edit-time table if their file is still
		/// open; otherwise they are removed and disposed in a second loop, because
		/// RemoveDynamicPane edits the list being enumerated here.
		/// </summary>
		internal static void HandleExecutionClosed(int executionID)
		{
			List<DockableControlPane> dynamicPanesToRemove = new List<DockableControlPane>();
			foreach (SweepTestVectorTableData testVectorTableData in mTestVectorTableData)
			{
				SweepLoopTestVectorsPane testVectorTableCtrl = testVectorTableData.TestVectorPane;
				// ToList copies the matches so the dictionary can be modified inside the loop
				// below.
				List<KeyValuePair<string, SweepTestVectorTableData.SweepExecutionData>> entriesToRemove = testVectorTableData.UniqueIdToSweepExecutionData.Where(x => x.Value.ExecutionId == executionID).ToList();
				foreach (KeyValuePair<string, SweepTestVectorTableData.SweepExecutionData> item in entriesToRemove)
				{
					testVectorTableCtrl.RemoveExecutionView(item.Value.DisplayName);
					testVectorTableData.UniqueIdToSweepExecutionData.Remove(item.Key);
					testVectorTableCtrl.DisplayNameToExecutionId.Remove(item.Value.DisplayName);
				}
				if (testVectorTableData.UniqueIdToSweepExecutionData.Count == 0)//Meaning that the test vectors step was executed and we are dealing with the parent file. The pane(s) view table should be turned off.
				{
					if (GetMainForm().GetAllSequenceFileFormIds().Contains(testVectorTableData.SequenceFileID))//Editor is still open.
					{
						testVectorTableCtrl.DisplayTestVectorTable(false, string.Empty);
						testVectorTableCtrl.StateOfExportToCSVButtonExecutionView = false;
					}
					else
					{
						dynamicPanesToRemove.Add(testVectorTableData.DynamicPane);
					}
				}
			}
			foreach (DockableControlPane dynamicPane in dynamicPanesToRemove)
			{
				RemoveDynamicPane(dynamicPane, true);
			}
		}

		/// <summary>
		/// A paused execution disables the export-to-CSV button only on panes whose selected view
		/// belongs to it; any other run state enables the button again.
		/// </summary>
		internal static void HandleExecutionBreakAndResume(Execution execution)
		{
			ExecutionRunStates execRunStates;
            ExecutionTerminationStates execTermStates;
			execution.GetStates(out execRunStates, out execTermStates);
			bool executionBreakMode = execRunStates == ExecutionRunStates.ExecRunState_Paused;
			foreach (SweepTestVectorTableData testVectorTableData in mTestVectorTableData)
			{
				SweepLoopTestVectorsPane testVectorTableCtrl = testVectorTableData.TestVectorPane;
				List<KeyValuePair<string, SweepTestVectorTableData.SweepExecutionData>> entriesForExecution = testVectorTableData.UniqueIdToSweepExecutionData.Where(x => x.Value.ExecutionId == execution.Id).ToList();
				foreach (KeyValuePair<string, SweepTestVectorTableData.SweepExecutionData> item in entriesForExecution)
				{					
					string displayNameForExecViewTemp = testVectorTableCtrl.SelectedExecutionDisplayName;
					if (string.Equals(displayNameForExecViewTemp, item.Value.DisplayName, StringComparison.Ordinal))
					{
						testVectorTableCtrl.StateOfExportToCSVButtonExecutionView = !executionBreakMode;
						break;
					}
				}
			}
		}
        #endregion

        /// <summary>
        /// Finds the step in the sequence file by sequence name and unique step id, so that the
        /// run-time context leads to the same pane key as edit time.
        /// </summary>
        private static Step GetEditTimeStep(SequenceContext context)
        {
            return context.SequenceFile.GetSequenceByName(context.Sequence.Name).GetStepByUniqueId(context.Step.UniqueStepId);
        }

        #region Test Vector Table Operations
        /// <summary>
        /// A non-null locations detail passes its selected items and makes an existing pane refresh
        /// for undo/redo; a null one passes null selected items and skips the refresh.
        /// </summary>
        internal static void ShowSweepLoopEditTimeTestVectorTable(Step sweepLoopStep, PropertyObject record, ParameterizedInputRecordStream inputStream, ParametricSweepParametersUserControl sweepLoopParametersUserControl, TestVectorsTableLocationsDetail testVectorsTableLocationsDetail)
		{
			bool onlySelectedItemsInInputStream = testVectorsTableLocationsDetail != null;
			SweepLoopTestVectorsPane testVectorTableCtrl = GetTestVectorTableData(sweepLoopStep, sweepLoopParametersUserControl, onlySelectedItemsInInputStream).TestVectorPane;

			testVectorTableCtrl.DisplayTestVectorTable(false, string.Empty);//Turn off the edit time table temporarily, so that an update of the displayed property does not cause a refresh.

			testVectorTableCtrl.StartGeneratingEditTimeData(record, inputStream, testVectorsTableLocationsDetail?.SelectedItems);
		}

		/// <summary>
		/// An existing pane is optionally refreshed and then shown and activated. Otherwise the
		/// control is built, the main form creates the pane, and AddDynamicPane registers it. The
		/// entry is then read back with Single, which throws unless exactly one entry has that key.
		/// </summary>
		private static SweepTestVectorTableData GetTestVectorTableData(Step sweepLoopStep, ParametricSweepParametersUserControl sweepLoopParametersUserControl, bool refreshStepIfPaneExists)
		{
			string paneKey = CreateDynamicPaneKeyUsingStepInformation(sweepLoopStep);

			SweepTestVectorTableData sweepData = mTestVectorTableData.FirstOrDefault(x => string.Equals(x.PaneUniqueID, paneKey, StringComparison.Ordinal));
			if (sweepData != null)
			{
				if (refreshStepIfPaneExists)
				{
					sweepData.TestVectorPane.RefreshTableForUndoRedo();//For the edit time view, we need to refresh the step in case this is an Undo or a Redo operation.
				}
				sweepData.DynamicPane.Show();
				sweepData.DynamicPane.Activate();
			}
			else
			{
				SequenceFile seqFile = sweepLoopStep.Sequence.SequenceFile;
				SweepLoopTestVectorsPane testVectorTableCtrl = new SweepLoopTestVectorsPane { SequenceFileId = seqFile.Id };
				testVectorTableCtrl.Initialize(sweepLoopStep, sweepLoopParametersUserControl);
				DockableControlPane newPane = GetMainForm().AddDynamicPane(testVectorTableCtrl, paneKey);//Note that the Control property of the DockableControlPane is initialized inside this method.

				AddDynamicPane(newPane);//This may end up removing the older automatically docked down panes, so it's important to call OnFinishingAddingDynamicPane on the new pane after this.
				testVectorTableCtrl.OnFinishingAddingDynamicPane();

				sweepData = mTestVectorTableData.Single(x => string.Equals(x.PaneUniqueID, paneKey, StringComparison.Ordinal));
			}
			return sweepData;
		}

		/// <summary>
		/// The cast throws unless the pane's control is a SweepLoopTestVectorsPane; that control's
		/// SweepLoopStep is written to, so it must already be set.
		/// </summary>
		internal static void AddDynamicPane(DockableControlPane pane)
		{
			SweepLoopTestVectorsPane testVectorTable = (SweepLoopTestVectorsPane)pane.Control;

			testVectorTable.UpdateCaption(pane);

			SweepTestVectorTableData testVectorTableData = new SweepTestVectorTableData(pane);

			testVectorTableData.TestVectorPane.SweepLoopStep.AsPropertyObject().SetValBoolean(IsEditTimeSweepTableOpenPropName, 0, true);

			mTestVectorTableData.Add(testVectorTableData);
		}

		/// <summary>
		/// Single throws unless the pane is registered exactly once. A null step, for example one
		/// already deleted, skips the flag reset. Passing false leaves the control undisposed for
		/// the caller to handle.
		/// </summary>
		internal static void RemoveDynamicPane(DockableControlPane dynamicPane, bool disposeChildControl)
		{
			SweepTestVectorTableData testVectorTableData = mTestVectorTableData.Single(x => x.DynamicPane == dynamicPane);
			if (testVectorTableData.TestVectorPane.SweepLoopStep != null)
			{
				testVectorTableData.TestVectorPane.SweepLoopStep.AsPropertyObject().SetValBoolean(IsEditTimeSweepTableOpenPropName, 0, false);
			}
			mTestVectorTableData.Remove(testVectorTableData);
			//This check is required since the ExecutionViewManager has a dependency on the test vector table control. Therefore, the dispose call is
			//not performed from the SeqEditorForm on receiving a StopExecutionNotification to avoid a dependency inversion.
			if (disposeChildControl)
			{
				dynamicPane.Control.Dispose();
			}
		}

		internal static void RemoveDynamicPaneForStep(Step step, int sequenceFileId)
		{
			// Matches on file id plus unique step id rather than rebuilding the pane key.
			SweepTestVectorTableData testVectorTableData = mTestVectorTableData.FirstOrDefault(x => x.SequenceFileID == sequenceFileId && string.Equals(x.TestVectorPane.SweepLoopStep.UniqueStepId, step.UniqueStepId, StringComparison.Ordinal));

			//Guard against step deletion of a step, whose associated Sweep Test Vector Table was never opened.
			if (testVectorTableData != null)
			{
				RemoveDynamicPane(testVectorTableData.DynamicPane, true);
			}
		}

		internal static void RemoveDynamicPaneForStepsInSequence(Sequence sequence, int sequenceFileId)
		{
			int dataCount = mTestVectorTableData.Count;
			// Walks backwards because RemoveDynamicPane deletes from the list during the loop;
			// sequences in the given file are matched by name.
			for (int i = dataCount - 1; i>= 0; i--)
			{
				SweepTestVectorTableData dataToRemove = mTestVectorTableData[i];
				if (dataToRemove.SequenceFileID == sequenceFileId && dataToRemove.TestVectorPane.SweepLoopStep.Sequence.Name == sequence.Name)
				{
					RemoveDynamicPane(dataToRemove.DynamicPane, true);
				}
			}
		}
		#endregion

		#region Test Vector Pane Operations

		internal static void UpdateCaptionForStep(Step step)
		{
			string paneKey = CreateDynamicPaneKeyUsingStepInformation(step);

			SweepTestVectorTableData sweepData = mTestVectorTableData.FirstOrDefault(x => string.Equals(x.PaneUniqueID, paneKey, StringComparison.Ordinal));
			if (sweepData != null)
			{
				sweepData.TestVectorPane.UpdateCaption(sweepData.DynamicPane);
			}
		}

		internal static void UpdateCaptionForAllStepsInSequenceFile(int sequenceFileId)
		{
			foreach (SweepTestVectorTableData sweepData in mTestVectorTableData)
			{
				if (sweepData.SequenceFileID == sequenceFileId)
				{
					sweepData.TestVectorPane.UpdateCaption(sweepData.DynamicPane);
				}
			}
		}

		/// <summary>
		/// Iterates backwards so panes can be removed in the loop. During undo/redo each pane first
		/// re-resolves its step against the selected sequence, and a pane whose step came back null
		/// is removed instead of updated.
		/// </summary>
		internal static void RefreshDynamicPanesForSequenceFile(int sequenceFileId, Sequence selectedSequence, bool isExecutingUndoOrRedo)
		{
			for (int i = mTestVectorTableData.Count - 1; i >= 0; i--)
			{
				SweepTestVectorTableData testVectorTableData = mTestVectorTableData[i];
				if (testVectorTableData.SequenceFileID == sequenceFileId)
				{
					SweepLoopTestVectorsPane testVectorTable = testVectorTableData.TestVectorPane;
					if (isExecutingUndoOrRedo)
					{
						testVectorTable.UpdateAssociatedStepIfChanged(selectedSequence);
					}
					if (testVectorTable.SweepLoopStep == null)//If the step has been removed, the table should be closed.
					{
						RemoveDynamicPane(testVectorTableData.DynamicPane, true);
					}
					else
					{
						testVectorTable.UpdateTableState();
					}
				}
			}
		}

		internal static void CloseAllDynamicPanesAttachedToFile(int sequenceFileId)
		{
			for (int i = mTestVectorTableData.Count - 1; i >= 0; i--)
			{
				if (mTestVectorTableData[i].SequenceFileID == sequenceFileId)
				{
					DockableControlPane dynamicPane = mTestVectorTableData[i].DynamicPane;
					// The docked pane is closed before it is unregistered and its control
					// disposed.
					dynamicPane.Close();
					RemoveDynamicPane(dynamicPane, true);
				}
			}
		}

		internal static void CloseAllDynamicPanesNotAttachedToAFile(List<int> sequenceFileIds)
		{
			for (int i = mTestVectorTableData.Count - 1; i >= 0; i--)
			{
				// Panes still showing execution views are kept even when their file is gone;
				// HandleExecutionClosed removes them once their last view is dropped.
				if (!sequenceFileIds.Contains(mTestVectorTableData[i].SequenceFileID) && mTestVectorTableData[i].UniqueIdToSweepExecutionData.Count == 0)
				{
					DockableControlPane dynamicPane = mTestVectorTableData[i].DynamicPane;
					dynamicPane.Close();
					RemoveDynamicPane(dynamicPane, true);
				}
			}
		}
		
		/// <summary>
		/// Acts only when the dock manager has a pane under the step's key. The control that held
		/// focus is captured before Activate and refocused after it.
		/// </summary>
		internal static void FocusTestVectorTableForStep(Step step)
		{
			string paneKey = CreateDynamicPaneKeyUsingStepInformation(step);

			DockableControlPane pane = GetMainForm().DockManager.PaneFromKey(paneKey) as DockableControlPane;
			if (pane != null)
			{
				//The following is a workaround because pane.Activate() doesn't retain focus to the currently focused control.
				Control focusedCtrl = null;
				IntPtr focusedHandle = Win32Interop.WindowsFunction.GetFocus();
				if (focusedHandle != IntPtr.Zero)
				{
					// FromHandle yields null when the handle belongs to no managed control, and
					// then focus is not restored.
					focusedCtrl = Control.FromHandle(focusedHandle);
				}

				pane.Activate();

				if (focusedCtrl != null)
				{
					focusedCtrl.Focus();
				}
			}
		}
		#endregion

		#region Private Static Methods

		/// <summary>
		/// Worked runs with base name B and run suffix R: the first run gets B. The second finds B
		/// taken, takes B+R+"2" and renames the existing B to B+R+"1". A third finds no exact B,
		/// but the prefix match forces one pass: B+R+"2" is taken, so it gets B+R+"3", and since B
		/// no longer exists no rename happens.
		/// </summary>
		private static string GetUniqueDisplayNameForExecution(SweepTestVectorTableData testVectorTableData, SequenceContext context)
		{
			string socketPrefix = MiscUtil.RString(GetTSEngine(), "SWEEP_LOOP_TEST_VECTORS_TABLE", "SOCKET_NAME_PREFIX_FOR_EXECUTION_DISPLAY_NAME");
			string runNameSuffix = MiscUtil.RString(GetTSEngine(), "SWEEP_LOOP_TEST_VECTORS_TABLE", "RUN_NAME_SUFFIX_FOR_EXECUTION_DISPLAY_NAME");

			double multipleSocketSequenceSocketIndex;
			// The socket index comes back as a double and is formatted with Convert.ToString to
			// build the default name.
			multipleSocketSequenceSocketIndex = context.AsPropertyObject().GetValNumber("Runstate.TestSockets.MyIndex", PropertyOptions.PropOption_NoOptions);
			string displayName = socketPrefix + Convert.ToString(multipleSocketSequenceSocketIndex);//By default.
			// The site number display text attribute, when present on the execution, replaces the
			// socket-based name.
			if (context.Execution.AsPropertyObject().HasAttributes)
			{
				if (context.Execution.AsPropertyObject().Attributes.Exists("NI.SequenceEditor.SiteNumberDisplayText", PropertyOptions.PropOption_NoOptions))
				{
					displayName = context.Execution.AsPropertyObject().Attributes.GetValString("NI.SequenceEditor.SiteNumberDisplayText", PropertyOptions.PropOption_NoOptions);
				}
			}
			string tempDisplayName = displayName;
			bool existingSimilarDisplayNameFound = testVectorTableData.ContainsExecutionDisplayNameStartingWith(displayName);
			bool isRunRenamingNeeded = false;
			uint runSuffix = 2;
			// existingSimilarDisplayNameFound forces at least one pass, then is cleared so that
			// later passes depend only on exact-name collisions.
			while (testVectorTableData.ContainsExecutionDisplayName(tempDisplayName) || existingSimilarDisplayNameFound)
			{
				tempDisplayName = displayName + runNameSuffix + Convert.ToString(runSuffix);
				runSuffix++;
				isRunRenamingNeeded = true;
				existingSimilarDisplayNameFound = false;
			}

			if (isRunRenamingNeeded && testVectorTableData.ContainsExecutionDisplayName(displayName))
			{
				//Rename the existing execution view
				string oldDisplayName = displayName;
				// The earlier view becomes run 1, so the new run, starting at 2, follows it.
				string newDisplayName = displayName + runNameSuffix + "1";
				testVectorTableData.RenameExecutionDisplayName(oldDisplayName, newDisplayName);
			}
			return tempDisplayName;
		}

		private static string CreateDynamicPaneKeyUsingStepInformation(Step step)
		{
			SequenceFile seqFile = step.Sequence.SequenceFile;
			// File id 3 gives "3" followed directly by the step's unique id.
			return seqFile.Id.ToString() + step.UniqueStepId;//For backward compatibility with key generation in SeqEditorDoc class.
		}
		#endregion
	}
}
