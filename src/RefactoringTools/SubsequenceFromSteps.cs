/*
 * Moves the steps selected in the sequence editor into a new sequence and replaces them with a
 * single call to that sequence. CreateSequenceFromSelectedSteps can run on a BackgroundWorker and
 * reports through Progress. It clones the selection into a uniquely named sequence, inserts it as
 * a preview right after the current sequence, then copies the parameters and locals that the
 * selected steps use and rewrites their references with SmartRename. CompleteCreateSequence must
 * follow. It removes the preview and, on commit, reinserts the sequence under undo, deletes moved
 * locals and the selected steps, inserts the call step, merges the undo items and shows output
 * messages. The new sequence, call arguments, locals to delete and collected messages are fields
 * that carry state from the first call to the second.
 */
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SeqEdit.RefactoringTools
{
	internal class SubsequenceFromSteps
	{
		/// <summary>
		/// Splits 100 percent across four phases and reports it through a BackgroundWorker.
		/// Creating the sequence and steps gets a fixed 10, and the other 90 is shared by the
		/// variable phases. The share for parameters found in locals grows with the number of
		/// unselected steps, and the rest goes to parameters and locals. With 20 steps and 5
		/// selected, that share is 90*15/20 = 67 by integer division.
		/// </summary>
		internal class Progress
		{
			internal enum ProgressStatus
			{
				CreateSequenceandSteps,
				IdentifyReferencedLocals,
				IdentifyReferencedParameters,
				IdentifyParametersInLocals
			}

			/// <summary>
			/// UpdateStatus reports the phase text at the current percentage, and UpdateProgress
			/// first adds the phase's share. Each phase is reported once with each mode, status
			/// first.
			/// </summary>
			internal enum ProgressMode
			{
				UpdateStatus,
				UpdateProgress
			}

			private Engine mEngine;

			/// <summary>
			/// Set only for the span of CreateSequenceFromSelectedSteps; while it is null,
			/// UpdateProgress reports nothing.
			/// </summary>
			internal System.ComponentModel.BackgroundWorker mBackgroundWorker;

			/// <summary>
			/// Running total; once all four phases have added their shares it reaches 10 + 90 =
			/// 100.
			/// </summary>
			protected int mProgressPercentage;

			private int mProgressPercentageForLocals;

			private int mProgressPercentageForParameters;

			private int mProgressPercentageForParametersInLocals;

			private const int ProgressPercentageForCreateSequenceAndSteps = 10;

			private string mIdentifyLocalsStatus;

			private string mIdentifyParametersStatus;

			private string mIdentifyParametersInLocalsStatus;

			private string mCreateNewSequenceAndSteps;

			internal Progress(Engine engine, int numberOfSelectedSteps, int totalNumberOfSteps, int noOfLocals, int noOfParameters)
			{
				this.mEngine = engine;
				this.mProgressPercentage = 0;
				// This share is 0 when every step is selected and nears 90 when few are.
				this.mProgressPercentageForParametersInLocals = 90 * (totalNumberOfSteps - numberOfSelectedSteps) / totalNumberOfSteps;
				int remainingPercentage = 90 - this.mProgressPercentageForParametersInLocals;
				// The rest of the 90 is split between parameters and locals by how many of each
				// exist. With 23 left, 3 parameters and 7 locals, parameters get 23*3/10 = 6 and
				// locals 17. With no locals and no parameters, both shares are 0.
				this.mProgressPercentageForParameters = (noOfLocals + noOfParameters) == 0 ? 0 : remainingPercentage * noOfParameters / (noOfLocals + noOfParameters);
				// Locals take the remainder, so the three variable shares always add up to exactly
				// 90 despite integer division.
				this.mProgressPercentageForLocals = remainingPercentage - this.mProgressPercentageForParameters;
				this.InitResourceStrings();
			}

			private void InitResourceStrings()
			{
				this.mCreateNewSequenceAndSteps = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "CREATE_SEQ_AND_STEPS");
				this.mIdentifyLocalsStatus = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "IDENTIFY_LOCAL");
				this.mIdentifyParametersStatus = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "IDENTIFY_PARAMETERS");
				this.mIdentifyParametersInLocalsStatus = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "IDENTIFY_LOCALS_PARAMETERS");
			}

			internal void UpdateProgress(ProgressStatus status, ProgressMode progressMode)
			{
				// Without a worker the call does nothing, not even adding to the running total.
				if (this.mBackgroundWorker != null)
				{
					string userState = "";
					int phasePercentage = 0;
					if (status == ProgressStatus.CreateSequenceandSteps)
					{
						userState = this.mCreateNewSequenceAndSteps;
						phasePercentage = ProgressPercentageForCreateSequenceAndSteps;
					}
					else if (status == ProgressStatus.IdentifyReferencedLocals)
					{
						userState = this.mIdentifyLocalsStatus;
						phasePercentage = this.mProgressPercentageForLocals;
					}
					else if (status == ProgressStatus.IdentifyReferencedParameters)
					{
						userState = this.mIdentifyParametersStatus;
						phasePercentage = this.mProgressPercentageForParameters;
					}
					else if (status == ProgressStatus.IdentifyParametersInLocals)
					{
						userState = this.mIdentifyParametersInLocalsStatus;
						phasePercentage = this.mProgressPercentageForParametersInLocals;
					}
					// In UpdateStatus mode only the text changes; the percentage stays where the
					// previous phase left it.
					if (progressMode == ProgressMode.UpdateProgress)
					{
						this.mProgressPercentage += phasePercentage;
					}
					this.mBackgroundWorker.ReportProgress(this.mProgressPercentage, userState);
				}
			}
		}

		internal enum VariableGroup
		{
			Locals,
			Parameters,
			FileGlobals
		}

		private const int CloneOptions = 0x28000000;

		/// <summary>
		/// Passed as the last argument of each FindAllReferencesInPropertyObject call in this
		/// class.
		/// </summary>
		private const int SearchMatchBlockCopySteps = 4;

		protected Engine mEngine;

		internal SequenceFileDocument mSequenceFileDocument;

		protected AxApplicationMgr mApplicationMgr;

		protected AxSequenceFileViewMgr mSequenceFileViewMgr;

		/// <summary>
		/// Null until CreateSequenceAndAddSelectedSteps runs, which CompleteCreateSequence checks
		/// before removing the preview.
		/// </summary>
		protected Sequence mNewSequence;

		/// <summary>
		/// Originals of locals that move to the new sequence as locals; they are deleted from the
		/// current sequence only on commit, by DeleteLocalVariables.
		/// </summary>
		protected List<PropertyObject> mVariablesToDelete;

		/// <summary>
		/// Slot right after the current sequence; used for the preview insert, the final insert and
		/// every SmartRename built for the new sequence.
		/// </summary>
		internal int mSequenceIndexToInsert;

		/// <summary>
		/// Locations of the selected steps relative to the current sequence, captured at
		/// construction so that unselected steps can later be told apart by location.
		/// </summary>
		protected List<string> mSelectedStepsLocationList;

		/// <summary>
		/// Argument expressions for the call step, one per parameter of the new sequence and in the
		/// order those parameters were appended.
		/// </summary>
		protected List<string> mSequenceCallParameter;

		/// <summary>
		/// Warnings from IsDeletable about locals that could not be removed.
		/// </summary>
		private List<OutputMessage> mOutputMessagesForDelete;

		protected List<OutputMessage> mOutputMessagesForAmbiguousRefs;

		protected string mCategoryForOutputMessages;

		protected Progress mProgress;

		protected string mUndoItemName;

		internal Engine EngineInstance
		{
			get
			{
				return this.mEngine;
			}
		}

		internal Sequence NewSequence
		{
			get
			{
				return this.mNewSequence;
			}
		}

		internal SequenceFile ParentSequenceFile
		{
			get
			{
				return this.mSequenceFileDocument.SequenceFile;
			}
		}

		internal SubsequenceFromSteps(Engine engine, SequenceFileDocument sequenceFileDocument, AxApplicationMgr applicationmanager)
		{
			this.mEngine = engine;
			this.mSequenceFileDocument = sequenceFileDocument;
			this.mSequenceFileViewMgr = this.mSequenceFileDocument.mSeqFileMgr;
			this.mApplicationMgr = applicationmanager;
			this.mSequenceIndexToInsert = this.mSequenceFileViewMgr.Sequence.SequenceIndex + 1;
			this.mVariablesToDelete = new List<PropertyObject>();
			this.mSequenceCallParameter = new List<string>();
			this.mOutputMessagesForDelete = new List<OutputMessage>();
			this.mOutputMessagesForAmbiguousRefs = new List<OutputMessage>();
			int count = this.mSequenceFileViewMgr.SelectedSteps.Count;
			// Total steps over the Setup, Main and Cleanup groups, the denominator of the Progress
			// split.
			int numSteps = this.mSequenceFileViewMgr.Sequence.GetNumSteps(StepGroups.StepGroup_Setup) + this.mSequenceFileViewMgr.Sequence.GetNumSteps(StepGroups.StepGroup_Main) + this.mSequenceFileViewMgr.Sequence.GetNumSteps(StepGroups.StepGroup_Cleanup);
			this.mProgress = new Progress(engine, count, numSteps, this.mSequenceFileViewMgr.Sequence.Locals.GetNumSubProperties(""), this.mSequenceFileViewMgr.Sequence.Parameters.GetNumSubProperties(""));
			this.mSelectedStepsLocationList = new List<string>();
			for (int i = 0; i < count; i++)
			{
				string location = this.mSequenceFileViewMgr.SelectedSteps[i].AsPropertyObject().GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
				this.mSelectedStepsLocationList.Add(location);
			}
			this.mCategoryForOutputMessages = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE_CATEGORY");
			object obj;
			this.mUndoItemName = this.mEngine.GetResourceString("CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE", "", out obj);
		}

		internal virtual void CreateSequenceFromSelectedSteps(System.ComponentModel.BackgroundWorker backGroundWorker = null)
		{
			this.CreateSequenceFromSelectedSteps(backGroundWorker, this.mSequenceFileDocument.SequenceFile);
		}

		/// <summary>
		/// The sequenceFileToCreateSequence argument only decides name uniqueness; the preview
		/// always goes into the document's own file. It is inserted before variables are
		/// identified, so the new sequence sits at mSequenceIndexToInsert when SmartRename objects
		/// are built for that index.
		/// </summary>
		internal virtual void CreateSequenceFromSelectedSteps(System.ComponentModel.BackgroundWorker backGroundWorker, SequenceFile sequenceFileToCreateSequence)
		{
			this.mProgress.mBackgroundWorker = backGroundWorker;
			this.CreateSequenceAndAddSelectedSteps(sequenceFileToCreateSequence);
			this.mSequenceFileDocument.SequenceFile.InsertSequenceEx(this.mSequenceIndexToInsert, this.mNewSequence);
			this.IdentifyAndCreateVariablesInNewSequence();
			this.mProgress.mBackgroundWorker = null;
		}

		/// <summary>
		/// On commit, inserting the sequence posts one undo item and editing the current sequence
		/// posts a second. The top two are then merged under the operation's resource name, so one
		/// undo reverts the whole change.
		/// </summary>
		internal void CompleteCreateSequence(bool createSequence)
		{
			// This removes the preview sequence that was inserted earlier, if the creation got that
			// far. On cancel that is all that happens; on commit the same sequence object is
			// reinserted below under undo.
			if (this.mNewSequence != null && this.mSequenceFileViewMgr.SequenceFile.SequenceNameExists(this.mNewSequence.Name))
				this.mSequenceFileViewMgr.SequenceFile.DeleteSequence(this.mSequenceIndexToInsert);
			if (createSequence)
			{
				this.InsertNewSequence(this.mSequenceFileViewMgr.SequenceFile);
				UndoItemCreator undoItemCreator = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.EditChildSequenceOrStepList, this.mSequenceFileViewMgr.SequenceFile.AsPropertyObjectFile(), "");
				undoItemCreator.BeginEditEx(this.mSequenceFileViewMgr.Sequence.AsPropertyObject(), "");
				// Locals are deleted inside the same undo edit as the step removal and call
				// insertion.
				this.DeleteLocalVariables();
				// Index and group of the first selected step are read before the steps are
				// deleted; the call step takes that place.
				int stepIndex = this.mSequenceFileViewMgr.SelectedSteps.GetStepIndex(0);
				StepGroups stepGroup = this.mSequenceFileViewMgr.SelectedSteps.GetStepGroup(0);
				this.DeleteSelectedStepsFromSequence();
				this.CreateAndInsertSequenceCallStep(stepIndex, stepGroup, "");
				this.mSequenceFileDocument.SequenceFile.IncChangeCount();
				undoItemCreator.EndEdit();
				UndoStack undoStack = null;
				IUndoItem undoItem = null;
				if (undoItemCreator.HaveEditsBeenMade)
				{
					undoItem = undoItemCreator.CreateAndPostUndoItem(0, ApplicationSites.None, Type.Missing);
					if (null != undoItem)
					{
						undoStack = undoItem.UndoStack;
					}
				}
				if (null != undoStack)
				{
					// Aggregates this edit with the item posted by InsertNewSequence into one
					// named undo item.
					undoStack.AggregateTopUndoItems(2, this.mUndoItemName, null, null);
				}
				this.DisplayOutputMessages();
			}
		}

		/// <summary>
		/// Builds a SequenceCall step targeting the new sequence, in the current file when no path
		/// is given, and passes the collected argument expressions.
		/// </summary>
		protected void CreateAndInsertSequenceCallStep(int stepIndex, StepGroups stepGroup, string sequenceFilePath = "")
		{
			Step step = this.mEngine.NewStep("", "SequenceCall");
			// The step is named by evaluating its step type's default name expression.
			step.Name = step.StepType.AsPropertyObject().EvaluateEx(step.StepType.DefaultNameExpr, 0).GetValString("", 0);
			SequenceCallModule sequenceCallModule = step.Module as SequenceCallModule;
			sequenceCallModule.SequenceName = this.mNewSequence.Name;
			if (string.IsNullOrEmpty(sequenceFilePath))
			{
				sequenceCallModule.UseCurrentFile = true;
			}
			else
			{
				sequenceCallModule.UseCurrentFile = false;
				sequenceCallModule.SequenceFilePath = sequenceFilePath;
			}
			// With the prototype flag off, loading from the new sequence gives the module one
			// parameter per new-sequence parameter. Each parameter gets the mSequenceCallParameter
			// entry at the same index, so both lists must match in count and order. For example,
			// new parameters Count then Limit would get "Locals.Count" and "Parameters.Limit".
			sequenceCallModule.UseSequenceParameterPrototype = false;
			sequenceCallModule.LoadPrototypeFromSequence(this.mNewSequence, 0);
			int count = sequenceCallModule.Parameters.Count;
			for (int i = 0; i < count; i++)
			{
				sequenceCallModule.Parameters[i].ValueExpr = this.mSequenceCallParameter[i];
			}
			sequenceCallModule.UseSequenceParameterPrototype = true;
			this.mSequenceFileViewMgr.Sequence.InsertStep(step, stepIndex, stepGroup);
			// The selection is replaced by the call step, which DisplayOutputMessages may then
			// show in step settings.
			this.mSequenceFileViewMgr.SelectedSteps.Clear();
			this.mSequenceFileViewMgr.SelectedSteps.AddStep(step);
		}

		/// <summary>
		/// Inserts the new sequence under its own undo item named after the operation, which
		/// CompleteCreateSequence later merges.
		/// </summary>
		protected void InsertNewSequence(SequenceFile sequenceFile)
		{
			UndoItemCreator undoItemCreator = this.mEngine.NewUndoItemCreator(EditKinds.EditSequenceFileContents, sequenceFile.AsPropertyObjectFile(), this.mUndoItemName);
			undoItemCreator.BeginEditEx(this.mNewSequence.AsPropertyObject(), "");
			sequenceFile.InsertSequenceEx(this.mSequenceIndexToInsert, this.mNewSequence);
			sequenceFile.IncChangeCount();
			undoItemCreator.EndEdit();
			if (undoItemCreator.HaveEditsBeenMade)
			{
				undoItemCreator.CreateAndPostUndoItem(0, ApplicationSites.QueueEventsInRuntimeContext, Type.Missing);
			}
		}

		protected void DeleteSelectedStepsFromSequence()
		{
			// Walks the selection from its last entry to its first, so that when the selection is
			// in sequence order, a deletion does not shift earlier entries still to be deleted.
			for (int i = this.mSequenceFileViewMgr.SelectedSteps.Count; i > 0; i--)
			{
				this.mSequenceFileViewMgr.Sequence.DeleteStep(this.mSequenceFileViewMgr.SelectedSteps.GetStepIndex(i - 1), this.mSequenceFileViewMgr.SelectedSteps.GetStepGroup(i - 1));
			}
		}

		protected void CreateSequenceAndAddSelectedSteps(SequenceFile sequenceFile)
		{
			this.mProgress.UpdateProgress(Progress.ProgressStatus.CreateSequenceandSteps, Progress.ProgressMode.UpdateStatus);
			this.mNewSequence = this.mEngine.NewSequence();
			this.mNewSequence.Name = SubsequenceFromStepsUtility.UniqueSequenceName(sequenceFile, this.mEngine, "");
			// Each clone keeps its step group and is appended to the end of that group, so the
			// selected order within each group is preserved.
			foreach (Step step in this.mSequenceFileViewMgr.SelectedSteps)
			{
				Step step2 = step.AsPropertyObject().Clone("", CloneOptions) as Step;
				this.mNewSequence.InsertStep(step2, this.mNewSequence.GetNumSteps(step.StepGroup), step.StepGroup);
			}
			this.mProgress.UpdateProgress(Progress.ProgressStatus.CreateSequenceandSteps, Progress.ProgressMode.UpdateProgress);
		}

		protected void IdentifyAndCreateVariablesInNewSequence()
		{
			// One SmartRename over the current sequence serves both searches. Parameters are
			// handled before locals, so original parameters come first in the new parameter list
			// and promoted locals follow.
			SmartRename smartRename = new SmartRename(this.mEngine, this.mSequenceFileDocument.SequenceFile, this.mSequenceFileViewMgr.Sequence.SequenceIndex);
			this.IdentifyAndCreateParametersInNewSequence(smartRename);
			this.IdentifyAndCreateLocalsInNewSequence(smartRename);
		}

		protected List<PropertyObject> IdentifyReferencedParametersInSelectedSteps(SmartRename smartRename, PropertyObject parameters)
		{
			List<PropertyObject> result = this.IdentifyReferencedVariables(smartRename, parameters, VariableGroup.Parameters);
			return result;
		}

		protected void IdentifyAndCreateParametersInNewSequence(SmartRename smartRename)
		{
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyReferencedParameters, Progress.ProgressMode.UpdateStatus);
			PropertyObject parameters = this.mSequenceFileViewMgr.Sequence.Parameters;
			List<PropertyObject> list = this.IdentifyReferencedParametersInSelectedSteps(smartRename, parameters);
			this.IdentifyAndCreateVariables(smartRename, VariableGroup.Parameters, list);
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyReferencedParameters, Progress.ProgressMode.UpdateProgress);
		}

		protected List<PropertyObject> IdentifyReferencedLocalsInSelectedSteps(SmartRename smartRename, PropertyObject locals)
		{
			List<PropertyObject> result = this.IdentifyReferencedVariables(smartRename, locals, VariableGroup.Locals);
			return result;
		}

		protected void IdentifyAndCreateLocalsInNewSequence(SmartRename smartRename)
		{
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyReferencedLocals, Progress.ProgressMode.UpdateStatus);
			PropertyObject locals = this.mSequenceFileViewMgr.Sequence.Locals;
			List<PropertyObject> list = this.IdentifyReferencedLocalsInSelectedSteps(smartRename, locals);
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyReferencedLocals, Progress.ProgressMode.UpdateProgress);
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyParametersInLocals, Progress.ProgressMode.UpdateStatus);
			this.IdentifyAndCreateVariables(smartRename, VariableGroup.Locals, list);
			this.mProgress.UpdateProgress(Progress.ProgressStatus.IdentifyParametersInLocals, Progress.ProgressMode.UpdateProgress);
		}

		/// <summary>
		/// Returns the top-level variables of the given group that any selected step references, in
		/// the group's own order.
		/// </summary>
		protected List<PropertyObject> IdentifyReferencedVariables(SmartRename smartRename, PropertyObject variableGroup, VariableGroup group)
		{
			int numSubProperties = variableGroup.GetNumSubProperties("");
			List<PropertyObject> list = new List<PropertyObject>();
			for (int i = 0; i < numSubProperties; i++)
			{
				PropertyObject nthSubProperty = variableGroup.GetNthSubProperty("", i, 0);
				// The variable location is taken relative to the current sequence, while the step
				// location is taken relative to the sequence file, as the search call expects them
				// here.
				string location = nthSubProperty.GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
				if (group == VariableGroup.FileGlobals)
				{
					// File-global defaults are rewritten to the FileGlobals form before searching.
					location = location.Replace("Data.FileGlobalDefaults", "FileGlobals");
				}
				foreach (Step step in this.mSequenceFileViewMgr.SelectedSteps)
				{
					string location2 = step.AsPropertyObject().GetLocation(this.mSequenceFileViewMgr.SequenceFile.AsPropertyObject());
					SearchResults searchResults = smartRename.FindAllReferencesInPropertyObject(location, location2, true, SearchMatchBlockCopySteps);
					// The first selected step with any match decides for this variable. The
					// variable is listed only if the matches include variable references, and the
					// remaining steps are not searched either way.
					if (searchResults != null && searchResults.NumMatches > 0)
					{
						Dictionary<SmartRename.SearchType, List<SearchMatch>> dictionary = SmartRenameHelper.FilterSearchResults(searchResults, SmartRename.SearchType.AllVariables);
						if (dictionary.Count <= 0)
						{
							break;
						}
						list.Add(nthSubProperty);
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Looks in Main, then Setup, then Cleanup, and stops at the first group with a reference.
		/// </summary>
		protected bool VariableReferencedByUnselectedSteps(SmartRename smartRename, PropertyObject variable)
		{
			bool referenced = this.VariableReferencedByUnselectedSteps(smartRename, variable, StepGroups.StepGroup_Main);
			if (!referenced)
			{
				referenced = this.VariableReferencedByUnselectedSteps(smartRename, variable, StepGroups.StepGroup_Setup);
			}
			if (!referenced)
			{
				referenced = this.VariableReferencedByUnselectedSteps(smartRename, variable, StepGroups.StepGroup_Cleanup);
			}
			return referenced;
		}

		private bool VariableReferencedByUnselectedSteps(SmartRename smartRename, PropertyObject variable, StepGroups stepGroup)
		{
			int numSteps = this.mSequenceFileViewMgr.Sequence.GetNumSteps(stepGroup);
			SearchResults searchResults = null;
			bool result = false;
			for (int i = 0; i < numSteps; i++)
			{
				Step step = this.mSequenceFileViewMgr.Sequence.GetStep(i, stepGroup);
				string location = step.AsPropertyObject().GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
				// Selected steps are skipped by comparing against the locations recorded at
				// construction.
				if (!this.mSelectedStepsLocationList.Contains(location))
				{
					string location2 = step.AsPropertyObject().GetLocation(this.mSequenceFileViewMgr.SequenceFile.AsPropertyObject());
					string location3 = variable.GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
					searchResults = smartRename.FindAllReferencesInPropertyObject(location3, location2, true, SearchMatchBlockCopySteps);
					if (searchResults != null && searchResults.NumMatches > 0)
					{
						Dictionary<SmartRename.SearchType, List<SearchMatch>> dictionary = SmartRenameHelper.FilterSearchResults(searchResults, SmartRename.SearchType.AllVariables);
						if (dictionary.Count <= 0)
						{
							break;
						}
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies each referenced variable into the new sequence. Where its location there differs
		/// from the original, it rewrites the copied steps' references and collects references that
		/// could not be rewritten for output messages.
		/// </summary>
		protected virtual void IdentifyAndCreateVariables(SmartRename smartRename, VariableGroup groupInCurrentSequence, List<PropertyObject> referencedVariables)
		{
			int count = referencedVariables.Count;
			Dictionary<PropertyObject, Tuple<string, List<string>>> dictionary = new Dictionary<PropertyObject, Tuple<string, List<string>>>();
			for (int i = 0; i < count; i++)
			{
				VariableGroup variableGroup = groupInCurrentSequence;
				PropertyObject propertyObject = referencedVariables[i];
				// A local still used by an unselected step becomes a parameter, so both sequences
				// share it through the call argument.
				if (variableGroup != VariableGroup.Parameters && this.VariableReferencedByUnselectedSteps(smartRename, propertyObject))
				{
					variableGroup = VariableGroup.Parameters;
				}
				PropertyObject propertyObject2 = this.CreateVariableInNewSequence(variableGroup, propertyObject, true, true);
				// References need rewriting when the variable becomes a parameter or was renamed
				// for uniqueness, for example Locals.Count becoming Parameters.Count.
				if (variableGroup == VariableGroup.Parameters || propertyObject2.Name != propertyObject.Name)
				{
					string location = propertyObject.GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
					string location2 = propertyObject2.GetLocation(this.mNewSequence.AsPropertyObject());
					SmartRename.SmartRenameStatus sourceNameAndLocationObject;
					// Works on the preview sequence at mSequenceIndexToInsert, so only references
					// inside the new sequence are rewritten.
					SmartRename smartRename2 = new SmartRename(this.mEngine, this.mSequenceFileViewMgr.SequenceFile, this.mSequenceIndexToInsert);
					IUndoItem undoItem;
					// No undo item of its own: the sequence was inserted without undo, and
					// CompleteCreateSequence posts the one undo item of the whole creation.
					smartRename2.FindAndUpdateAllReferences(location, location2, out sourceNameAndLocationObject, out undoItem, null, true, false, SmartRename.SearchType.Variable);
					// Unrewritten references are keyed by the new variable and paired with the
					// original location for CreateOutputMessagesForAmbiguousReferences.
					if (sourceNameAndLocationObject.referencesNotUpdated != null && sourceNameAndLocationObject.referencesNotUpdated.Count > 0)
					{
						SmartRenameHelper.CollateFilteredResults(ref sourceNameAndLocationObject.referencesNotUpdated);
						List<string> list = new List<string>();
						foreach (SearchMatch current in sourceNameAndLocationObject.referencesNotUpdated)
						{
							list.Add(current.GetPropertyPath(false));
						}
						Tuple<string, List<string>> value = new Tuple<string, List<string>>(location, list);
						dictionary.Add(propertyObject2, value);
					}
				}
			}
			this.CreateOutputMessagesForAmbiguousReferences(dictionary);
		}

		/// <summary>
		/// For each new variable with unrewritten references, adds a comment naming it. It then
		/// searches each unrewritten path for the old location and hands any matches to the helper
		/// for per-reference messages.
		/// </summary>
		private void CreateOutputMessagesForAmbiguousReferences(Dictionary<PropertyObject, Tuple<string, List<string>>> ambiguousReferencesToUpdate)
		{
			foreach (PropertyObject current in ambiguousReferencesToUpdate.Keys)
			{
				string msg = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "OUTPUT_AMBIGUOUS_MESSAGE", new object[]
				{
					current.GetLocation(this.mNewSequence.AsPropertyObject()),
					this.mNewSequence.Name
				});
				SmartRenameHelper.AddOutputMessages(this.mEngine, msg, this.mOutputMessagesForAmbiguousRefs, this.mCategoryForOutputMessages, OutputMessageSeverityTypes.Comment, null, null, 0, -1, 4);
				SmartRename smartRename = new SmartRename(this.mEngine, this.mSequenceFileViewMgr.SequenceFile, this.mSequenceIndexToInsert);
				Tuple<string, List<string>> tuple = ambiguousReferencesToUpdate[current];
				using (List<string>.Enumerator enumerator2 = tuple.Item2.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						string current2 = enumerator2.Current;
						SearchResults searchResults = smartRename.FindAllReferencesInPropertyObject(tuple.Item1, current2, false, SearchMatchBlockCopySteps);
						if (searchResults.NumMatches > 0)
						{
							Dictionary<SmartRename.SearchType, List<SearchMatch>> dictionary = SmartRenameHelper.FilterSearchResults(searchResults, SmartRename.SearchType.Any);
							List<SearchMatch> matches;
							dictionary.TryGetValue(SmartRename.SearchType.Any, out matches);
							if (matches != null && matches.Count > 0)
							{
								SmartRenameHelper.CreateOutputMessagesForAmbiguousReferences(this.mEngine, this.mOutputMessagesForAmbiguousRefs, current, matches, this.mSequenceFileViewMgr.SequenceFile, this.mCategoryForOutputMessages, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clones a variable into the new sequence's Locals or Parameters under a name unique in
		/// that group, appending it at the end.
		/// </summary>
		protected PropertyObject CreateVariableInNewSequence(VariableGroup newVariableGroup, PropertyObject currentVariable, bool addToSequenceCallParameter = true, bool deleteVariable = true)
		{
			PropertyObject propertyObject = currentVariable.Clone("", CloneOptions);
			string name = SubsequenceFromStepsUtility.UniqueLocalsOrParameters(this.mNewSequence, newVariableGroup, propertyObject.Name);
			propertyObject.Name = name;
			if (newVariableGroup == VariableGroup.Locals)
			{
				this.mNewSequence.Locals.InsertSubProperty("", 0, this.mNewSequence.Locals.GetNumSubProperties(""), propertyObject);
				if (deleteVariable)
				{
					// Only locals that stay locals are queued for deletion; a promoted local is
					// still used by unselected steps.
					this.mVariablesToDelete.Add(currentVariable);
				}
			}
			else
			{
				propertyObject.SetFlags("", 0, propertyObject.GetFlags("", 0) | 4);
				this.mNewSequence.Parameters.InsertSubProperty("", 0, this.mNewSequence.Parameters.GetNumSubProperties(""), propertyObject);
				if (!addToSequenceCallParameter)
				{
					return propertyObject;
				}
				// The call argument is the original's location relative to the current sequence,
				// such as "Locals.Count", with file-global defaults rewritten to the FileGlobals
				// form.
				string location = currentVariable.GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject());
				location = location.Replace("Data.FileGlobalDefaults", "FileGlobals");
				this.mSequenceCallParameter.Add(location);
			}
			return propertyObject;
		}

		/// <summary>
		/// Returns false for locals flagged not editable or not deletable, or for shared aliases,
		/// and records a warning naming the variable, sequence, file and reason.
		/// </summary>
		private bool IsDeletable(PropertyObject localObject)
		{
			bool result = false;
			int flags = localObject.GetFlags("", 0);
			bool notEditable = (flags & 1) != 0;
			bool notDeletable = (flags & 4194304) != 0;
			bool sharedAlias = localObject.IsAliasObject("", 0) && (flags & 131072) != 0;
			if (!notEditable && !notDeletable && !sharedAlias)
			{
				result = true;
			}
			else
			{
				// Only one reason is reported, checked in the order not editable, not deletable,
				// shared.
				string msg = "";
				if (notEditable)
				{
					msg = MiscUtil.RStringFormat(this.mEngine, "PropDescr_PropFlags", "PropFlags_NotEditable");
				}
				else if (notDeletable)
				{
					msg = MiscUtil.RStringFormat(this.mEngine, "PropDescr_PropFlags", "PropFlags_NotDeletable");
				}
				else
				{
					msg = MiscUtil.RStringFormat(this.mEngine, "PropDescr_PropFlags", "PropFlags_Shared");
				}
				string msg2 = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "OUTPUT_DELETE_MESSAGE", new object[]
				{
					localObject.GetLocation(this.mSequenceFileViewMgr.Sequence.AsPropertyObject()),
					this.mSequenceFileViewMgr.Sequence.Name,
					this.mSequenceFileViewMgr.SequenceFile.AsPropertyObjectFile().DisplayName,
					msg
				});
				SmartRenameHelper.AddOutputMessages(this.mEngine, msg2, this.mOutputMessagesForDelete, this.mCategoryForOutputMessages, OutputMessageSeverityTypes.Warning, null, null, 0, -1, 4);
			}
			return result;
		}

		/// <summary>
		/// Deletes each queued original by name from the current sequence's Locals; blocked ones
		/// stay and leave a warning.
		/// </summary>
		protected void DeleteLocalVariables()
		{
			foreach (PropertyObject current in this.mVariablesToDelete)
			{
				if (this.IsDeletable(current))
				{
					this.mSequenceFileViewMgr.Sequence.Locals.DeleteSubProperty(current.Name, 0);
				}
			}
		}

		/// <summary>
		/// Gathers a status comment and a runtime-error warning, then the delete warnings, then the
		/// ambiguous-reference messages, in that order.
		/// </summary>
		protected void DisplayOutputMessages()
		{
			List<OutputMessage> list = new List<OutputMessage>();
			string msg = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "OUTPUT_STATUS_MESSAGE", new object[]
			{
				this.mNewSequence.Name,
				this.mSequenceFileViewMgr.SequenceFile.AsPropertyObjectFile().DisplayName
			});
			SmartRenameHelper.AddOutputMessages(this.mEngine, msg, list, this.mCategoryForOutputMessages, OutputMessageSeverityTypes.Comment, null, null, 0, -1, 4);
			msg = MiscUtil.RStringFormat(this.mEngine, "CREATE_SUBSEQUENCE", "OUTPUT_RUNTIME_ERROR_WARNING", new object[]
			{
				this.mSequenceFileViewMgr.SequenceFile.AsPropertyObjectFile().DisplayName
			});
			SmartRenameHelper.AddOutputMessages(this.mEngine, msg, list, this.mCategoryForOutputMessages, OutputMessageSeverityTypes.Warning, null, null, 0, -1, 4);
			if (this.mOutputMessagesForDelete != null && this.mOutputMessagesForDelete.Count > 0)
			{
				list.AddRange(this.mOutputMessagesForDelete);
			}
			if (this.mOutputMessagesForAmbiguousRefs != null && this.mOutputMessagesForAmbiguousRefs.Count > 0)
			{
				list.AddRange(this.mOutputMessagesForAmbiguousRefs);
			}
			// With more than one message the Output pane is shown; otherwise step settings open on
			// the module panel of the selected call step.
			if (list.Count > 1)
			{
				MainForm.GetMainForm().OnViewDockablePane(MainForm.GetMainForm().OutputPanelControl);
			}
			else
			{
				StepSettingsCtrl stepSettingsControl = MainForm.GetMainForm().StepSettingsControl;
				MainForm.GetMainForm().OnViewDockablePane(stepSettingsControl);
				stepSettingsControl.GotoModulePanel();
			}
			SmartRenameHelper.DisplayOutputMessages(list);
		}
	}
}
