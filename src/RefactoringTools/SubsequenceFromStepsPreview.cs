/*
 * Builds a preview of a new sequence from the selected steps, lets it move between the host file
 * and other files, and commits it on OK. The inherited creation path calls back into
 * IdentifyAndCreateVariables. That turns referenced variables into parameters and records each
 * parameter's references, split into auto-renamed value matches and possible shifted matches. A
 * variable can later be moved back to its original group with UpdateReferencesOnMove, and user
 * edits at reference paths are kept for revert and redo. On a file change,
 * CreateNewPreviewOnFileChange and then UpdateAndCreateReferencesOnFileChange re-home the
 * sequence, any file globals it created and the stored lookup paths. CompleteCreateSequence
 * removes the preview, inserts the final sequence and replaces the selected steps with a call step
 * in one undo item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib;

namespace SeqEdit.RefactoringTools
{
    #region Reference

    /// <summary>
    /// Holds the preview sequence in one target file at a time, plus the per-variable, file-global
    /// and user-edit bookkeeping needed to move it between files or commit it.
    /// </summary>
    internal class SubsequenceFromStepsPreview: SubsequenceFromSteps
    {
        /// <summary>
        /// Indicates the type of reference in the value field in the reference class,
        /// that is it is either auto resolved or requires instance based resolution.
        /// </summary>
        internal enum ReferenceType
        {
            /// <summary>
            /// Value matches, which FilterReferences and UpdateReferencesOnMove rewrite to the new
            /// variable name without asking the user.
            /// </summary>
            ReferenceType_AutoResovedReferences = 0,
            /// <summary>
            /// Shifted value matches, which are recorded but not rewritten; DisplayOutputMessages
            /// reports any the user has not edited.
            /// </summary>
            ReferenceType_PossibleReferences
        }

        /// <summary>
        /// Tracks which side of a user edit is currently written in the file: CanUndo means the
        /// user's expression is in place, CanRedo means the original expression was restored, None
        /// means no edit is recorded.
        /// </summary>
        internal enum UndoStatus
        {
            UndoStatus_None = 0,
            UndoStatus_CanUndo,
            UndoStatus_CanRedo
        }

        /// <summary>
        /// Captured in the constructor because the selected steps are deleted before
        /// CompleteCreateSequence inserts the call step at this group and index.
        /// </summary>
        internal class SelectedStepDetails
        {
            internal StepGroups mStepGroup;
            internal int mStepIndex;

            internal SelectedStepDetails(StepGroups group, int index)
            {
                mStepGroup = group;
                mStepIndex = index;
            }
        }
        /// <summary>
        /// This class represents a reference in the current sequence. 
        /// The string field lookupString represents the value that will be used in the sequence.Find() property.
        /// The string field displayTextOfLocation is the value that needs to be displayed in the Tooltip of preview window.
        /// The field undoStatus if of enum type UndoStatus and stores for each reference whether a user edit can be Undone or Redone.
        /// </summary>
        internal class Reference
        {
            internal string mDisplayTextOfLocation;
            internal UndoStatus mUndoStatus;
            /// <summary>
            /// Property path from SearchMatch.GetPropertyPath, read and written through the target
            /// file's property object; it embeds the "Data.Seq[index]" segment that
            /// ResetLookupStrings rewrites when the insert index changes.
            /// </summary>
            internal string mLookupString;
            internal ReferenceType mReferenceType;
            /// <summary>
            /// Set only by SetUserEditList for possible references, so that DisplayOutputMessages
            /// skips references the user already resolved by hand.
            /// </summary>
            internal bool mAmbiguousReferenceUpdated;
           
        }

        /// <summary>
        /// This class is used to represent a variable in new sequence by name and its location, and the also converted name of variable in the parent.
        /// If the updated value used by the reference is of expression type both the value matches and shifted value matches are used.
        /// The shifted value matches lets you know the references in the new sequence that can correspond to this variable in the isolated steps from
        /// the host sequence.
        /// </summary>
        internal class VariableReferences
        {
            /// <summary>
            /// Current name of the variable in whichever group it now lives in; MoveVariables and
            /// CreateFileGlobalsInNewFile update it when the variable is recreated under a new
            /// name.
            /// </summary>
            internal string mVariableName;
            /// <summary>
            /// Holds at most one list per ReferenceType, because InitReferences adds each key with
            /// Dictionary.Add, which throws on a duplicate key.
            /// </summary>
            internal Dictionary<ReferenceType, List<Reference>> mReferences;
            internal VariableGroup mVariableGroup;
            /// <summary>
            /// Name and group in the host sequence, parsed by SetVariableGroup; they are used to
            /// build the call-step arguments and to rename references back.
            /// </summary>
            internal string mVariableNameInParent;
            internal VariableGroup mVariableGroupInParent;        
            //This field is used to resolve filepaths and other paths in case of parameters. If in case of setting back parameters
            //to the old sequence we should not consider the variables references anymore.
            internal bool mMovedToOriginalLocation;

            internal VariableReferences()
            {
                mReferences = new Dictionary<ReferenceType, List<Reference>>();
                mMovedToOriginalLocation = false;
            }
        }

        /// <summary>
        /// One entry per edited lookup path: mRevertValue keeps the expression before the first
        /// edit, mModifiedValue keeps the user's expression, and mUndoStatus says which of the two
        /// is in the file.
        /// </summary>
        internal class UserEditRevertRestore
        {
            internal string mLookupString;
            internal string mRevertValue;
            internal string mModifiedValue;
            internal UndoStatus mUndoStatus;
            internal UserEditRevertRestore()
            {
                mUndoStatus = UndoStatus.UndoStatus_None;
            }
        }

        /// <summary>
        /// CompleteCreateSequence calls DeleteLocalVariables only while this is true; the
        /// constructor sets it to true.
        /// </summary>
        internal bool mDeleteLocalsInParentSequence;

        /// <summary>
        /// File that currently holds the preview sequence: the host document's file, a new
        /// in-memory file, or a file loaded from mSequenceFilePath; ReleaseSequenceFile releases it
        /// only when it is not the host file.
        /// </summary>
        private SequenceFile mSequencefileToCreateSequence;
     
        private string mSequenceFilePath;

        /// <summary>
        /// Original insert index in the host file, restored when the user switches back, because
        /// SetSequenceFilePath overwrites mSequenceIndexToInsert with NumSequences for any other
        /// file.
        /// </summary>
        private int mParentSequenceIndexToInsert;
        
        private SelectedStepDetails mFirstSelectedStep;

        /// <summary>
        /// One entry per variable turned into a parameter, apart from file globals with no
        /// references; entries past mInitialParameterCount come from file globals added for another
        /// target file.
        /// </summary>
        private List<VariableReferences> mVariableReferences;

        /// <summary>
        /// Undo stack taken from the item CompleteCreateSequence posts; it is used to merge that
        /// item with the sequence insertion.
        /// </summary>
        private UndoStack mUndoStack;
        /// <summary>
        /// Open edit on the target file's file globals, created lazily by MoveVariables or
        /// CreateFileGlobalsInNewFile and reset to null when the target changes.
        /// </summary>
        private UndoItemCreator mUndoItemCreator;

        /// <summary>
        /// Set by SetSequenceFilePath when the new target's sequence count differs from the old
        /// one's; ResetLookUpStringOnFileChange rewrites lookup paths only when this is true.
        /// </summary>
        internal bool mNumSequencesChanged;

        /// <summary>
        /// Length of mVariableReferences right after the first creation; UpdateFileGlobalReferences
        /// trims the list back to this length, and file globals are added only while the list is
        /// this long.
        /// </summary>
        internal int mInitialParameterCount;
        /// <summary>
        /// Set once host file globals have been turned into parameters, which stops
        /// UpdateAndCreateReferencesOnFileChange from adding them a second time; cleared when the
        /// target returns to the host file.
        /// </summary>
        internal bool mIsFileGlobalReferenced;

        internal List<VariableReferences> VariableReferencesList
        {
            get
            {
                return this.mVariableReferences;
            }
        }

        internal SequenceFile SequenceFileToInsertSequence
        {
            get { return this.mSequencefileToCreateSequence; }
        }

        internal string SequenceFilePath
        {
            get { return this.mSequenceFilePath; }
        }

        /// <summary>
        /// Clones of the file globals created in the target file by moving parameters back to
        /// FileGlobals; on a file change they are recreated in the new target and deleted from the
        /// old one.
        /// </summary>
        private List<PropertyObject> mFileGlobalsCreated;
        /// <summary>
        /// Searched linearly by lookup path, so each path has at most one entry, created by
        /// SetUserEditList.
        /// </summary>
        internal List<UserEditRevertRestore> mUserEditsLocations;

        internal SubsequenceFromStepsPreview(Engine engine, SequenceFileDocument sequenceFileDocument,
            NationalInstruments.TestStand.Interop.UI.Ax.AxApplicationMgr applicationmanager) :
            base(engine, sequenceFileDocument, applicationmanager)
        {
            // All lists start empty, and mSequencefileToCreateSequence stays null until the first
            // SetSequenceFilePath, which tells that method that no preview sequence exists yet.
            this.mVariableReferences = new List<VariableReferences>();
            this.mSequenceFilePath = sequenceFileDocument.SequenceFile.Path;
            this.mDeleteLocalsInParentSequence = true;
            this.mNumSequencesChanged = false;
            this.mFileGlobalsCreated = new List<PropertyObject>();
            this.mUserEditsLocations = new List<UserEditRevertRestore>();
            // Copies the base class's insert index for the host file before any file switch
            // overwrites mSequenceIndexToInsert.
            this.mParentSequenceIndexToInsert = this.mSequenceIndexToInsert;
         
            // Assumes at least one step is selected; only the first selected step's group and
            // index are kept.
            Step currentStep = mSequenceFileViewMgr.SelectedSteps[0];
            mFirstSelectedStep = new SelectedStepDetails(currentStep.StepGroup, currentStep.StepIndex);
        }
                
        /// <summary>
        /// This function is called by the Create subsequence dialog to create a new sequence and move the steps into the new sequence.
        /// </summary>
        /// <param name="backgroundWorker"></param>
        internal override void CreateSequenceFromSelectedSteps(BackgroundWorker backgroundWorker = null)
        {
            // Picks the target file and insert index first, because the base creation writes the
            // new sequence into mSequencefileToCreateSequence; at this point no preview exists, so
            // nothing is inserted or moved.
            SetSequenceFilePath();
            base.CreateSequenceFromSelectedSteps(backgroundWorker, mSequencefileToCreateSequence);
            // Everything recorded so far belongs to the initial creation; later additions are
            // counted from here.
            mInitialParameterCount = mVariableReferences.Count;
        }

        /// <summary>
        /// For each referenced variable, file globals always become parameters, and other groups
        /// become parameters only if unselected steps also use them. Otherwise the variable is
        /// created in the same group of the new sequence and is not tracked. For each new
        /// parameter, the method records its parent name and group, renames its value-match
        /// references in the target file, and stores both reference categories.
        /// </summary>
        protected override void IdentifyAndCreateVariables(SmartRename smartRename, VariableGroup groupInCurrentSequence, List<PropertyObject> referencedVariables)
        {
            int count = referencedVariables.Count;
            for (int i = 0; i < count; i++)
            {
                VariableGroup groupInNewSequence = groupInCurrentSequence;
                // File globals stay in the host file, so the new sequence gets them as parameters
                // and the flag blocks a second pass from UpdateAndCreateReferencesOnFileChange.
                if (groupInCurrentSequence == VariableGroup.FileGlobals)
                {
                    mIsFileGlobalReferenced = true;
                    groupInNewSequence = VariableGroup.Parameters;
                }

                PropertyObject variableInCurrentSequence = referencedVariables[i];

                #region check if reference is in non selected steps
                // Variables already headed for Parameters skip the unselected-steps check, since
                // they become parameters either way.
                if (groupInNewSequence != VariableGroup.Parameters)
                {
                    bool isReferencedByUnselectedSteps = VariableReferencedByUnselectedSteps(smartRename, variableInCurrentSequence);
                    if (isReferencedByUnselectedSteps)
                    {
                        groupInNewSequence = VariableGroup.Parameters;
                    }
                }
				#endregion

                // Passes false for adding to the sequence call arguments, because
                // UpdateSequenceCallParametersOnOK builds those arguments on OK from
                // mVariableReferences.
                PropertyObject variableInNewSequence = CreateVariableInGroup(groupInNewSequence,variableInCurrentSequence, false,true);

                // Variables that stay in their own group, such as locals used only by the selected
                // steps, need no parameter mapping or reference tracking.
                if (groupInNewSequence != VariableGroup.Parameters)
                {
                    continue;
                }

                VariableReferences var = new VariableReferences();
                var.mVariableName = variableInNewSequence.Name;
                var.mVariableGroup = groupInNewSequence;

                //Get the name and the location of the variable in the parent sequence
                string locationInParentSequence = variableInCurrentSequence.GetLocation(mSequenceFileViewMgr.Sequence.AsPropertyObject());

                //Convert the location string to variablegroup
                SetVariableGroup(var, locationInParentSequence);

                // For example, a parent local Count that became parameter Count gives oldName
                // "Locals.Count" and newName "Parameters.Count"; the search runs on oldName
                // because the moved steps still refer to the parent name.
                string oldName = var.mVariableGroupInParent.ToString() + "." + var.mVariableNameInParent;
                string newName = var.mVariableGroup.ToString() + "." + var.mVariableName;

                FindAndUpdateInNewSequence(var, oldName, newName);

                // A file global that no moved step refers to is dropped as a parameter and left
                // untracked; locals and parameters are tracked even with no references.
                if (var.mReferences.Count == 0 && var.mVariableGroupInParent == VariableGroup.FileGlobals)
                {
                    mNewSequence.Parameters.DeleteSubProperty(var.mVariableName, 0);

                }
                else
                    mVariableReferences.Add(var);
             
            }            
        }

        private void FindAndUpdateInNewSequence(VariableReferences variableReferences, string oldName, string newName)
        {
            // Searches only the new sequence's file at mSequenceIndexToInsert, so the references
            // found are those inside the copied steps.
            SmartRename smartRenameForUpdate = new SmartRename(mEngine, mSequencefileToCreateSequence, mSequenceIndexToInsert);

            //All the references of the variable in the new sequence.
            SearchResults searchResults = smartRenameForUpdate.FindAllReferences(oldName, null, true);

            // Both filtered lists come from the single search on oldName, taken before any
            // renaming, so renaming the value matches does not change the shifted-match list.
            Dictionary <SmartRename.SearchType,List<SearchMatch>> filteredResults = SmartRenameHelper.FilterSearchResults
                (searchResults, SmartRename.SearchType.SearchType_ValueMatches | SmartRename.SearchType.SearchType_ShiftedValueMatches);

            if (filteredResults != null)
            {            
                // Value matches are handled first and are renamed there; shifted matches are only
                // recorded.
                FilterReferences(filteredResults, SmartRename.SearchType.SearchType_ValueMatches,variableReferences, 
                    smartRenameForUpdate, newName, oldName);

                FilterReferences(filteredResults, SmartRename.SearchType.SearchType_ShiftedValueMatches,variableReferences,
                    smartRenameForUpdate, newName, oldName);
            }
        }

        //Filter the search results to add the references in Value Match and ShiftedValueMatches to mReferences in VariableReferences.
        private void FilterReferences(Dictionary<SmartRename.SearchType, List<SearchMatch>> filteredResults, 
            SmartRename.SearchType searchType, VariableReferences variableReferences, SmartRename smartRenameForUpdate,
            string newName, string oldName)
        {
            // Leaves searchMatches null when that search type has no entry, and then nothing is
            // recorded for that category.
            List<SearchMatch> searchMatches = null;

            filteredResults.TryGetValue(searchType, out searchMatches);

            if (searchMatches != null)
            {
                // Renames only when the group or the name actually changed; for example, parent
                // "Parameters.X" mapped to new "Parameters.X" needs no rewrite.
                if (variableReferences.mVariableGroupInParent != variableReferences.mVariableGroup ||
                    variableReferences.mVariableName != variableReferences.mVariableNameInParent)
                {
                    if (searchType == SmartRename.SearchType.SearchType_ValueMatches)
                    {
                        SmartRename.SmartRenameStatus status;
                        // Only value matches are rewritten; shifted matches are left for the user
                        // to resolve.
                        smartRenameForUpdate.UpdateAllReferences(searchMatches, newName, out status, true, false);                       
                    }

                }
                // Collates the matches in place, and the reference list is built from the collated
                // result.
                SmartRenameHelper.CollateFilteredResults(ref searchMatches);

                // Defaults to auto-resolved, so any search type other than the two tested below is
                // stored as auto-resolved.
                ReferenceType type = ReferenceType.ReferenceType_AutoResovedReferences;

                //if searchtype is SearchValueMatches then create references for in mReferences in auto resolved category else in manual resolution category.
                if (searchType == SmartRename.SearchType.SearchType_ValueMatches)
                    type = ReferenceType.ReferenceType_AutoResovedReferences;
                if (searchType == SmartRename.SearchType.SearchType_ShiftedValueMatches)
                    type = ReferenceType.ReferenceType_PossibleReferences;

                InitReferences(searchMatches, smartRenameForUpdate, variableReferences, type, oldName, newName);
            }
           
        }

        /// <summary>
        /// Builds one Reference per match under the given type. A user edit already recorded at the
        /// same path keeps its undo status, and for auto-resolved references its stored values are
        /// renamed to match the moved variable.
        /// </summary>
        private void InitReferences(List<SearchMatch> searchMatches, SmartRename smartRename, VariableReferences variableReferences, ReferenceType type,
            string oldName, string newName)
        {
            //this list will contain all the references for the specific variable
            List<Reference> variableReferenceList = new List<Reference>();

            // process each match
            foreach (var match in searchMatches)
            {
                Reference reference = new Reference();
                // The path is taken after FilterReferences has renamed the value matches, so it
                // points at the expression in its current, renamed form.
                string referenceString = match.GetPropertyPath(false);
                reference.mUndoStatus = UndoStatus.UndoStatus_None;

                //create references and add to the reference list
                reference.mDisplayTextOfLocation = SmartRenameHelper.GetDisplayLocationOfMatch(match, mEngine, mSequencefileToCreateSequence);
                reference.mLookupString = referenceString;
                reference.mReferenceType = type;
                reference.mAmbiguousReferenceUpdated = false;

                // Finding a user edit here means the path was edited in an earlier preview with
                // the same lookup string.
                UserEditRevertRestore userEditItem = mUserEditsLocations.Find(x => x.mLookupString == reference.mLookupString);
                if (userEditItem != null)
                {
                    reference.mUndoStatus = userEditItem.mUndoStatus;
                    if (reference.mReferenceType == ReferenceType.ReferenceType_AutoResovedReferences)
                    {
                        // Only auto-resolved references had their text renamed by the caller, so
                        // only their stored revert and modified values need the same rename.
                        ResetUndoReferencesOnMove(smartRename, userEditItem, oldName, newName, reference);
                    }
                }

                variableReferenceList.Add(reference);
            }

            // Throws if this type is already present, so this method runs at most once per type
            // for a VariableReferences entry.
            variableReferences.mReferences.Add(type, variableReferenceList);
        }

        /// <summary>
        /// Splits a location string at its first dot into group and name; for example,
        /// "Locals.Count" gives Locals and "Count", and "Data.FileGlobalDefaults.Limit" becomes
        /// "FileGlobals.Limit", giving FileGlobals and "Limit".
        /// </summary>
        private void SetVariableGroup(VariableReferences variableReferences, string location)
        {
            location = location.Replace("Data.FileGlobalDefaults", "FileGlobals");
            // Requires a dot: IndexOf returning -1 makes Substring(0, -1) throw
            // ArgumentOutOfRangeException.
            int index = location.IndexOf('.');
            string variableGroupName = location.Substring(0, index);
            // Any prefix other than Locals or Parameters falls through to FileGlobals.
            if (variableGroupName == VariableGroup.Locals.ToString())
                variableReferences.mVariableGroupInParent = VariableGroup.Locals;
            else if (variableGroupName == VariableGroup.Parameters.ToString())
                variableReferences.mVariableGroupInParent = VariableGroup.Parameters;
            else
                variableReferences.mVariableGroupInParent = VariableGroup.FileGlobals;

            // Keeps everything after the first dot, so a nested location "Locals.A.B" yields the
            // name "A.B".
            variableReferences.mVariableNameInParent = location.Substring(index + 1, location.Length - (index + 1));
        }

        /// <summary>
        /// Copies a created file global into the target file under a unique name, and renames its
        /// references there when the name had to change. It also updates the tracked name and the
        /// clone in mFileGlobalsCreated so later steps use the new name.
        /// </summary>
        private void CreateFileGlobalsInNewFile(PropertyObject fileGlobal, SequenceFile tempSequenceFile, string oldName, VariableReferences variable)
        {
            // True when this call opened the undo edit and so must end it; an edit that is already
            // open is left to its owner.
            bool commitEnded = false;

            if (mUndoItemCreator == null)
            {
                commitEnded = true;
                mUndoItemCreator = MainForm.GetTSEngine().NewUndoItemCreator((NationalInstruments.TestStand.Interop.API.EditKinds)(EditKinds.EditKinds_FileGlobals), tempSequenceFile.AsPropertyObjectFile(), mUndoItemName);
                mUndoItemCreator.BeginEditEx(tempSequenceFile.FileGlobalsDefaultValues, "");
            }

            // The copy keeps all property flags and shares no subproperties with the source, so
            // deleting the source later does not affect it.
            PropertyObject fileGlobalClone = fileGlobal.Clone("",(int)(PropertyOptions.PropOption_CopyAllFlags | PropertyOptions.PropOption_DoNotShareProperties));

            string teststandVarName = variable.mVariableNameInParent.ToString();
            string fileGlobalName = SubsequenceFromStepsUtility.UniqueFileGlobals(tempSequenceFile, teststandVarName);
            fileGlobalClone.Name = fileGlobalName;
            // Inserting at index GetNumSubProperties places the clone after every existing file
            // global.
            tempSequenceFile.FileGlobalsDefaultValues.InsertSubProperty("", 0, tempSequenceFile.FileGlobalsDefaultValues.GetNumSubProperties(""), fileGlobalClone);
            
            if (mUndoItemCreator != null && commitEnded)
            {
                mUndoItemCreator.EndEdit();
            }
            // When the unique name differs, references in the target file still use oldName and
            // are rewritten to the new one.
            if (fileGlobalName != fileGlobal.Name)
            {
                SmartRename.SmartRenameStatus status;
                SmartRename smartRename = new SmartRename(mEngine, tempSequenceFile, mSequenceIndexToInsert);
                smartRename.FindAndUpdateAllReferences(variable.mVariableGroupInParent.ToString() + "." + oldName,
                    variable.mVariableGroupInParent.ToString() + "." + fileGlobalName,out status,out IUndoItem undoItem);
                variable.mVariableName = fileGlobalName;
                // Renames the tracked clone too, so the next file change and DeleteFileGlobals
                // look it up by the new name.
                fileGlobal.Name = fileGlobalName;               
            }
        }

        //try update all the references to file globals created after everything is successfull. If write to file fails then dont.
        //change the name of the file globals in new sequence before operation as well.
        private void UpdateIfFileGlobalsCreated(SequenceFile tempSequenceFile, SequenceFile previousSelectedSequenceFile)
        {
            // Clearing the creator makes each CreateFileGlobalsInNewFile call open and end its own
            // undo edit in the new file.
            this.mUndoItemCreator = null;
            // On the first call the list is empty, so the null previous file passed in is never
            // used.
            foreach (PropertyObject fileGlobal in mFileGlobalsCreated)
            {
                string oldName = fileGlobal.Name;

                // When the new target is the host file, the originals already exist there, so
                // nothing is recreated and only the copies in the previous file are deleted.
                if (tempSequenceFile != mSequenceFileDocument.SequenceFile)
                {

                    // Matches by current name among variables whose parent group is FileGlobals,
                    // because the clone's name was kept in step with mVariableName.
                    VariableReferences matched = this.mVariableReferences.Find(x => x.mVariableGroupInParent == VariableGroup.FileGlobals && x.mVariableName == oldName);

                    CreateFileGlobalsInNewFile(fileGlobal, tempSequenceFile, oldName, matched);
                }
                previousSelectedSequenceFile.FileGlobalsDefaultValues.DeleteSubProperty(oldName, 0);
            }
        }

        /// <summary>
        /// Runs when the target returns to the host file. It undoes the file globals that were
        /// added as parameters for another file, so their references point at the host's file
        /// globals again. It then trims mVariableReferences back to its initial length.
        /// </summary>
        private void UpdateFileGlobalReferences(SequenceFile tempSequenceFile)
        {
            //Sequence is open in the SequenceFileView, so update references there itself
            int count = mInitialParameterCount;

            SmartRename smartRename = new SmartRename(mEngine, tempSequenceFile, mSequenceIndexToInsert);

            while (mInitialParameterCount != mVariableReferences.Count)
            {
                // The variable is already a file global again but under a different name, so its
                // references are renamed back to the parent name.
                if (this.mVariableReferences[count].mMovedToOriginalLocation && this.mVariableReferences[count].mVariableGroupInParent == VariableGroup.FileGlobals &&
                    this.mVariableReferences[count].mVariableName != this.mVariableReferences[count].mVariableNameInParent)
                {
                    SmartRename.SmartRenameStatus status;
                    string oldName = this.mVariableReferences[count].mVariableGroupInParent.ToString() + "." + this.mVariableReferences[count].mVariableName;
                    string newName = this.mVariableReferences[count].mVariableGroupInParent.ToString() + "." + this.mVariableReferences[count].mVariableNameInParent;

                    smartRename.FindAndUpdateAllReferences(oldName, newName, out status, out IUndoItem undoItem);
                }              

                // The variable is still a parameter. For example, parameter "Limit_1" with parent
                // "Limit" is rewritten "Parameters.Limit_1" to "FileGlobals.Limit_1", then to
                // "FileGlobals.Limit", and the parameter is deleted.
                if (!this.mVariableReferences[count].mMovedToOriginalLocation && this.mVariableReferences[count].mVariableGroupInParent == VariableGroup.FileGlobals)
                {
                    SmartRename.SmartRenameStatus status;

                    string variableNameInParent = this.mVariableReferences[count].mVariableName;

                    string oldName = this.mVariableReferences[count].mVariableGroup.ToString() + "." + variableNameInParent;
                    string newName = this.mVariableReferences[count].mVariableGroupInParent.ToString() + "." + variableNameInParent;

                    smartRename.FindAndUpdateAllReferences(oldName, newName, out status, out IUndoItem undoItem, null, true);

                    string variableNameInNewSequence = this.mVariableReferences[count].mVariableNameInParent;
                    // The compare ignores case, so names that differ only in case skip the second
                    // rename.
                    if (string.Compare(variableNameInParent, variableNameInNewSequence, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        smartRename.FindAndUpdateAllReferences(this.mVariableReferences[count].mVariableGroupInParent.ToString() + "." + variableNameInParent,
                        this.mVariableReferences[count].mVariableGroupInParent.ToString() + "." + variableNameInNewSequence, out status, out undoItem);
                    }

                    this.mNewSequence.Parameters.DeleteSubProperty(variableNameInParent, 0);
                }
                
                this.mVariableReferences.RemoveAt(count);
            }
        }

        /// <summary>
        /// Chooses the target file. A path that is set but not on disk gets a new in-memory file, a
        /// path other than the host's is loaded, and anything else uses the host file. For files
        /// other than the host, the insert index is the end of the file. On later calls it
        /// re-inserts the preview, moves created file globals, and releases the previous file.
        /// </summary>
        internal void SetSequenceFilePath()
        {
            int count = 0;
            int oldCount = 0;
            if (null != mSequencefileToCreateSequence)
            {
                // The previous target's count plus one stands for that file with the preview in
                // it, because CreateNewPreviewOnFileChange removes the preview before this runs.
                count = mSequencefileToCreateSequence.NumSequences + 1;
            }

            SequenceFile tempSequenceFile;
            if (!String.IsNullOrEmpty(mSequenceFilePath) && (!System.IO.File.Exists(mSequenceFilePath)))
            {
                tempSequenceFile = mEngine.NewSequenceFile();
                mSequenceIndexToInsert = tempSequenceFile.NumSequences;
            }
            else if (String.Compare(mSequenceFilePath, this.mSequenceFileDocument.SequenceFile.Path,StringComparison.OrdinalIgnoreCase) != 0)
            {
                tempSequenceFile = mEngine.GetSequenceFileEx(mSequenceFilePath, 107,
                    TypeConflictHandlerTypes.ConflictHandler_Prompt);
                mSequenceIndexToInsert = tempSequenceFile.NumSequences;
            }
            else
            {
                tempSequenceFile = mSequenceFileDocument.SequenceFile;
                // Going back to the host file restores the index captured in the constructor
                // instead of appending at the end.
                mSequenceIndexToInsert = mParentSequenceIndexToInsert;
            }

            // Only on a file change does a preview sequence exist; its name is made unique in the
            // new file before insertion.
            if (null != mSequencefileToCreateSequence)
            {
                mNewSequence.Name = SubsequenceFromStepsUtility.UniqueSequenceName(tempSequenceFile, mEngine, mNewSequence.Name);
                tempSequenceFile.InsertSequenceEx(mSequenceIndexToInsert, mNewSequence);
            }

            // Must run while mSequencefileToCreateSequence still refers to the previous file,
            // because the file globals are deleted from there.
            UpdateIfFileGlobalsCreated(tempSequenceFile, mSequencefileToCreateSequence);
            // Returning to the host file resets all file-global tracking and undoes the parameters
            // that were added for them.
            if (tempSequenceFile == mSequenceFileDocument.SequenceFile && mSequencefileToCreateSequence != null)
            {
                this.mFileGlobalsCreated.Clear();
                this.mUndoItemCreator = null;
                this.mIsFileGlobalReferenced = false;
                UpdateFileGlobalReferences(tempSequenceFile);
            }

            // ensure previously created  sequence file is released
            ReleaseSequenceFile();

            mSequencefileToCreateSequence = tempSequenceFile;
            
            oldCount = mSequencefileToCreateSequence.NumSequences;
            // For example, a previous file with 3 sequences gives count 4, and a new file with 5
            // plus the inserted preview gives 6, so lookup paths must be rewritten.
            this.mNumSequencesChanged = !(count == oldCount);
        }


        internal void CreateNewPreviewOnFileChange(string sequenceFilePath)
        {
            // The preview is removed from the current target while mSequenceIndexToInsert still
            // holds that file's index; only then are the path and target changed.
            UndoChanges();
            mSequenceFilePath = sequenceFilePath;
            SetSequenceFilePath();
        }

        /// <summary>
        /// Must follow CreateNewPreviewOnFileChange, since it relies on mNumSequencesChanged and
        /// the new insert index. For a file other than the host, referenced host file globals are
        /// also turned into parameters, because the new file cannot see them.
        /// </summary>
        internal void UpdateAndCreateReferencesOnFileChange()
        {
            ResetLookUpStringOnFileChange();

            // The count check blocks a repeat when file-global entries from an earlier switch are
            // still in the list.
            if (mSequenceFileDocument.SequenceFile != mSequencefileToCreateSequence
                && !mIsFileGlobalReferenced && mInitialParameterCount == mVariableReferences.Count)
            {

                // The search runs over the host file and the sequence being edited, where the
                // selected steps' references to file globals are found.
                SmartRename smartRename = new SmartRename(mEngine, mSequenceFileDocument.SequenceFile, mSequenceFileViewMgr.Sequence.SequenceIndex);
                IdentifyAndCreateFileGlobalsInNewSequence(smartRename);
            }

        }

        protected void IdentifyAndCreateFileGlobalsInNewSequence(SmartRename smartRename)
        {
            PropertyObject fileGlobals = mSequenceFileDocument.SequenceFile.FileGlobalsDefaultValues;
            List<PropertyObject> referencedVariables = IdentifyReferencedVariables(smartRename, fileGlobals, VariableGroup.FileGlobals);

            IdentifyAndCreateVariables(smartRename, VariableGroup.FileGlobals, referencedVariables);
        }

        //reset the lookup string in case of file change
        private void ResetLookupStrings(ReferenceType type, VariableReferences parameterReferences)
        {
            // Assumes every lookup path starts with "Data.Seq[", and replaces the digits between
            // that prefix and the next "]" with the current index; for example,
            // "Data.Seq[3].Main[0]..." with index 5 becomes "Data.Seq[5].Main[0]...".
            int length = "Data.Seq[".Length;
            List<Reference> references;
            parameterReferences.mReferences.TryGetValue(type, out references);

            if (references != null && references.Count > 0)
            {
                foreach (Reference reference in references)
                {
                    // The edit entry is found by the old path before the rewrite and then given
                    // the new path, so later lookups by path still find it.
                    UserEditRevertRestore userEditItem = mUserEditsLocations.Find(x => x.mLookupString == reference.mLookupString);

                    // If no "]" follows the prefix, IndexOf returns -1 and the Remove below gets a
                    // negative count and throws.
                    int indexOfSeqIdx = reference.mLookupString.IndexOf(']', length);
                    StringBuilder newReference = new StringBuilder(reference.mLookupString);

                    newReference.Remove(length, indexOfSeqIdx - length);
                    newReference.Insert(length, this.mSequenceIndexToInsert);

                    reference.mLookupString = newReference.ToString();
                    if (userEditItem != null)
                    {
                        userEditItem.mLookupString = reference.mLookupString;
                    }
                }

            }

        }

        internal void ResetLookUpStringOnFileChange()
        {
            // Paths are rewritten only when the sequence count changed, which is taken as the sign
            // that the insert index moved.
            if (mNumSequencesChanged)
            {
                foreach (VariableReferences variable in mVariableReferences)
                {
                    //Get the references of variable that were considered as auto resolved.
                    ResetLookupStrings(ReferenceType.ReferenceType_AutoResovedReferences, variable);

                    //Get the references of variable that were considered as ambiguous.
                    ResetLookupStrings(ReferenceType.ReferenceType_PossibleReferences, variable);
                }
            }
        }

        /// <summary>
        /// Moves one variable between Parameters and its parent group according to
        /// mMovedToOriginalLocation. It then renames the value matches inside each auto-resolved
        /// reference path and re-applies the rename to any recorded user edit. Possible references
        /// are not updated.
        /// </summary>
        internal void UpdateReferencesOnMove(VariableReferences variableReference)
        {
            SmartRename smartRename = new SmartRename(mEngine, mSequencefileToCreateSequence, mSequenceIndexToInsert);

            List<Reference> references;
            variableReference.mReferences.TryGetValue(ReferenceType.ReferenceType_AutoResovedReferences, out references);

            string oldName = "";
            string newName = "";

            //Locals/parameters 
            PropertyObject movedVariableGroup = null;

            //Move locals/fileglobals
            if (variableReference.mMovedToOriginalLocation)
            {
                // The flag is already set to true, so the variable currently sits in Parameters
                // and goes to its parent group (Locals of the new sequence or FileGlobals of the
                // target file).
                movedVariableGroup = mNewSequence.Parameters;

                MoveVariables(variableReference, movedVariableGroup, variableReference.mVariableGroupInParent, variableReference.mVariableGroup
                    ,out oldName, out newName);
            }
            else//Move parameters
            {
                // Going back to Parameters, the source is the new sequence's Locals or the target
                // file's FileGlobals, depending on the parent group.
                if (variableReference.mVariableGroupInParent == VariableGroup.Locals)
                    movedVariableGroup = mNewSequence.Locals;
                if (variableReference.mVariableGroupInParent == VariableGroup.FileGlobals)
                    movedVariableGroup = mSequencefileToCreateSequence.FileGlobalsDefaultValues;

                MoveVariables(variableReference, movedVariableGroup, variableReference.mVariableGroup, variableReference.mVariableGroupInParent
                    ,out oldName, out newName);
            }

            if (references != null && references.Count > 0)
            {
                SearchResults searchResults;
                List<SearchMatch> searchMatches = null;
                Dictionary<SmartRename.SearchType, List<SearchMatch>> filteredResults = new Dictionary<SmartRename.SearchType, List<SearchMatch>>();

                // update all references
                foreach (var reference in references)
                {
                    // search without any filtering
                    searchResults = smartRename.FindAllReferencesInPropertyObject(oldName, reference.mLookupString, false, 4);

                    int numMatches = searchResults.NumMatches;
                    if (numMatches > 0)
                    {
                        // Collate matches into groups.
                        filteredResults = SmartRenameHelper.FilterSearchResults(searchResults,
                            SmartRename.SearchType.SearchType_ValueMatches | SmartRename.SearchType.SearchType_ShiftedValueMatches);  

                        filteredResults.TryGetValue(SmartRename.SearchType.SearchType_ValueMatches, out searchMatches);

                        if (searchMatches != null && searchMatches.Count > 0)
                        {
                            SmartRename.SmartRenameStatus updateStatus;
                            smartRename.UpdateAllReferences(searchMatches, newName,out updateStatus, true, false);                           
                        }
                    }

                    // The path's text now uses the new name, so stored revert and modified values
                    // are brought in line as well.
                    UserEditRevertRestore userEditItem = mUserEditsLocations.Find(x => x.mLookupString == reference.mLookupString);
                    if (userEditItem != null)
                    {
                        reference.mUndoStatus = userEditItem.mUndoStatus;
                        if (reference.mReferenceType == ReferenceType.ReferenceType_AutoResovedReferences)
                        {
                            ResetUndoReferencesOnMove(smartRename, userEditItem, oldName, newName, reference);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recreates the variable in the new group, deletes it from the source object, and returns
        /// group-qualified old and new names for the reference rename. It also keeps
        /// mFileGlobalsCreated in step: a file global that leaves is removed from the list, and one
        /// that arrives is added as a clone.
        /// </summary>
        private void MoveVariables(VariableReferences variableReference, PropertyObject currentVariableGroupObject,
            VariableGroup newVariableGroup, VariableGroup oldVariableGroup,out string oldName, out string newName)
        {
            PropertyObject variable = currentVariableGroupObject.GetPropertyObject(variableReference.mVariableName, 0);
            // Matching ignores case, so a tracked file global whose name differs only in case is
            // also dropped.
            if (oldVariableGroup == VariableGroup.FileGlobals)
            {
                //Should Remove reference from list of file globals created
                PropertyObject matchedObject = this.mFileGlobalsCreated.Find(x => string.Compare(x.Name, variable.Name, StringComparison.OrdinalIgnoreCase) == 0);
                if (matchedObject != null)
                    mFileGlobalsCreated.Remove(matchedObject);
            }

            // Opens an undo edit only for the first created file global; Count is still zero at
            // the matching check below because the add happens later, so the begin and end checks
            // agree.
            if (newVariableGroup == VariableGroup.FileGlobals && mFileGlobalsCreated.Count == 0)
            {
                this.mUndoItemCreator = MainForm.GetTSEngine().NewUndoItemCreator((NationalInstruments.TestStand.Interop.API.EditKinds)(EditKinds.EditKinds_FileGlobals), mSequencefileToCreateSequence.AsPropertyObjectFile(), mUndoItemName);
                mUndoItemCreator.BeginEditEx(this.mSequencefileToCreateSequence.FileGlobalsDefaultValues, "");
            }

            // Passes false for both options: the call arguments are built on OK, and this method
            // deletes the source itself.
            PropertyObject variableInGroup = CreateVariableInGroup(newVariableGroup, variable, false, false);

            // For example, moving "Parameters.Limit" into FileGlobals under a unique name
            // "Limit_1" gives oldName "Parameters.Limit" and newName "FileGlobals.Limit_1".
            newName = newVariableGroup.ToString() + "." + variableInGroup.Name;
            oldName = oldVariableGroup.ToString() + "." + variable.Name;

            currentVariableGroupObject.DeleteSubProperty(variable.Name, 0);
            variableReference.mVariableName = variableInGroup.Name;
           
            if (newVariableGroup == VariableGroup.FileGlobals && mFileGlobalsCreated.Count == 0)
            {
                mUndoItemCreator.EndEdit();
            }

            //Add reference to list of file globals created.
            if (newVariableGroup == VariableGroup.FileGlobals)
            {
                // The tracked copy keeps the created name, so later lookups by name in
                // UpdateIfFileGlobalsCreated and DeleteFileGlobals find the real file global.
                PropertyObject fileGlobal = variable.Clone("", (int)(PropertyOptions.PropOption_CopyAllFlags | PropertyOptions.PropOption_DoNotShareProperties));
                fileGlobal.Name = variableInGroup.Name;
                mFileGlobalsCreated.Add(fileGlobal);
            }
        }

        /// <summary>
        /// Locals and Parameters go through the base creation with the given options; FileGlobals
        /// ignore both options and are appended to the target file as a deep copy under a unique
        /// name.
        /// </summary>
        protected PropertyObject CreateVariableInGroup(VariableGroup newVariableGroup,
            PropertyObject currentVariable, bool addToSequenceCallParameter = true, bool deleteVariable = true)
        {
            PropertyObject newVariable;
            if (newVariableGroup != VariableGroup.FileGlobals)
            {
                newVariable = CreateVariableInNewSequence(newVariableGroup, currentVariable, addToSequenceCallParameter, deleteVariable);
            }
            else
            {
                newVariable = currentVariable.Clone("",
                        (int)(PropertyOptions.PropOption_CopyAllFlags | PropertyOptions.PropOption_DoNotShareProperties));
                newVariable.Name = SubsequenceFromStepsUtility.UniqueFileGlobals(mSequencefileToCreateSequence, newVariable.Name);
                this.mSequencefileToCreateSequence.FileGlobalsDefaultValues.InsertSubProperty("", 0, this.mSequencefileToCreateSequence.FileGlobalsDefaultValues.GetNumSubProperties(""), newVariable);
            }

            return newVariable;
        }

        /// <summary>
        /// This function is called when new sequence has to be created in another file. 
        /// </summary>
        /// <returns></returns>
        internal bool InsertSequenceInDifferentFile()
        {
            // Passes the new sequence as the object being edited so that BeginEdit and EndEdit
            // cover it.
            PropertyObject[] propertyObjects = new PropertyObject[1];
            propertyObjects[0] = this.mNewSequence.AsPropertyObject();

            SequenceFileDocument document = MainForm.GetMainForm().OpenSequenceFileDoc(this.mSequencefileToCreateSequence);

            // The rest of the insertion runs only when this returns false, and the same value is
            // returned so CompleteCreateSequence can skip its host-file edits.
            bool baseObjectAccess = mApplicationMgr.BeginEdit(mSequencefileToCreateSequence.AsPropertyObjectFile(),
                (EditKinds)(EditKinds.EditKinds_Sequence | EditKinds.EditKinds_SequenceFile | EditKinds.EditKinds_FileGlobals), propertyObjects);

            UndoStack undoStack = null;
            if (!baseObjectAccess)
            {
                // Pending file-global edits from moving variables become their own undo item
                // first, so they can be merged with the insertion below.
                if (mUndoItemCreator != null && mUndoItemCreator.HaveEditsBeenMade)
                {
                    mSequencefileToCreateSequence.IncChangeCount();

                    IUndoItem undoItem = mUndoItemCreator.CreateAndPostUndoItem(0, 0, Type.Missing);

                    undoStack = undoItem.UndoStack;
                }

                InsertNewSequence(mSequencefileToCreateSequence);

                if (mUndoItemCreator != null && undoStack != null)
                {
                    Locations locations = null;

                    // A location is given only when the file has more than one sequence, and then
                    // it points at the first sequence.
                    if (mSequencefileToCreateSequence.NumSequences > 1)
                    {
                        locations = mEngine.NewLocations();
                        locations.AddFileLocationByObject(mSequencefileToCreateSequence.GetSequence(0).AsPropertyObject(), 0, 0, -1);
                    }
                    // Merges the file-global item and the insertion item into one named undo step;
                    // this happens only when both exist.
                    undoStack.AggregateTopUndoItems(2, mUndoItemName, locations, null);
                }

            }

            // Always paired with the BeginEdit above, whichever branch was taken.
            mApplicationMgr.EndEdit(mSequencefileToCreateSequence.AsPropertyObjectFile(),
                (NationalInstruments.TestStand.Interop.API.EditKinds)(EditKinds.EditKinds_Sequence | EditKinds.EditKinds_SequenceFile
                | EditKinds.EditKinds_FileGlobals), propertyObjects, baseObjectAccess);

            document.SelectNewActiveSequence(this.mNewSequence, false);
            document.RefreshViews(0, NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.RefreshInfoFlag_RecomputeLayouts);

            if (baseObjectAccess)
            {
                return baseObjectAccess;
            }
            else
            {
                // Focus returns to the host document only after a successful insertion, because
                // the host still needs the step deletion and call step.
                mSequenceFileDocument.Activate();
            }

            return baseObjectAccess;
        }

        /// <summary>
        /// This function is called when the changes made to the selected sequence file has to be reset 
        /// that is when the create sequence command is cancelled amd no new movesequence/createsequence has taken place.
        /// </summary>
        internal void UndoChanges()
        {
            if (mSequencefileToCreateSequence.SequenceNameExists(this.mNewSequence.Name))
            {
                mSequencefileToCreateSequence.DeleteSequence(mSequenceIndexToInsert);
            }
        }

        /// <summary>
        /// Walks the new sequence's parameters in order and, for each tracked variable that is
        /// still a parameter with the same name (ignoring case), appends its parent expression,
        /// such as "Locals.Count", as a call argument. Parameters with no tracked match add
        /// nothing, so the argument list can be shorter than the parameter list.
        /// </summary>
        internal void UpdateSequenceCallParametersOnOK()
        {
            int numParams = this.mNewSequence.Parameters.GetNumSubProperties("");
            for (int i = 0; i < numParams; i++)
            {
                string seqParamName;
                PropertyObject parameter = this.mNewSequence.Parameters.GetNthSubProperty("", i, 0);

                VariableReferences matched = this.mVariableReferences.Find(x => !x.mMovedToOriginalLocation && string.Compare(parameter.Name, x.mVariableName, StringComparison.OrdinalIgnoreCase) == 0
                && string.Compare(this.mNewSequence.Parameters.Name, x.mVariableGroup.ToString(),StringComparison.OrdinalIgnoreCase) == 0);

                if (matched != null)
                {
                    seqParamName = matched.mVariableGroupInParent.ToString() + "." + matched.mVariableNameInParent;
                    this.mSequenceCallParameter.Add(seqParamName);
                }
            }
        }

        /// <summary>
        /// This function is called when the OK button on the general page is clicked and the move sequence
        /// is successful. If the move sequence is done in the same sequence file or the a createSequenceStep is inserted in the parent sequence
        /// and the operation is made undoable.
        /// </summary>
        internal bool CompleteCreateSequence()
        {
            bool baseObjectAccess = false;
            //remove the previewed sequence from the selected sequence file
            UndoChanges();

            UpdateSequenceCallParametersOnOK();
          
            //If insertion of sequence in a particular file is successful then save the sequence to file, try to lock the sequence file. 
            SubsequenceFromStepsUtility.SaveSequenceFile(mSequenceFilePath, mSequencefileToCreateSequence);

            if (mSequencefileToCreateSequence != mSequenceFileDocument.SequenceFile)
            {
                baseObjectAccess = InsertSequenceInDifferentFile();
            }

            //if be successful then delete steps from the host sequence, delete the moved locals and insert the call step, in one undo item.
            if (!baseObjectAccess)
            {
                UndoItemCreator creator = MainForm.GetTSEngine().NewUndoItemCreator(
                    (NationalInstruments.TestStand.Interop.API.EditKinds)(EditKinds.EditKinds_FileGlobals), mSequenceFileViewMgr.SequenceFile.AsPropertyObjectFile(),
                    mUndoItemName);
                // All host-sequence edits below are recorded against the sequence property object
                // and posted as a single undo item.
                creator.BeginEditEx(mSequenceFileViewMgr.Sequence.AsPropertyObject(), "");
                DeleteSelectedStepsFromSequence();

                if (mDeleteLocalsInParentSequence)
                {
                    DeleteLocalVariables();
                }

                //Create a sequence call step at the first step index in the parent sequence.
                if (String.Equals(this.mSequenceFileDocument.SequenceFile.Path, this.SequenceFilePath))
                {
                    CreateAndInsertSequenceCallStep(this.mFirstSelectedStep.mStepIndex, this.mFirstSelectedStep.mStepGroup, "");
                }
                else
                {
                    CreateAndInsertSequenceCallStep(this.mFirstSelectedStep.mStepIndex, this.mFirstSelectedStep.mStepGroup, this.mSequenceFilePath);
                }

                mSequenceFileDocument.SequenceFile.IncChangeCount();
                creator.EndEdit();
                IUndoItem undoItem = creator.CreateAndPostUndoItem(0, 0, Type.Missing);

                mUndoStack = undoItem.UndoStack;
            }

            // In this case InsertSequenceInDifferentFile was not called, so the undo branch above
            // ran and mUndoStack is set; the two top items are then the step edits and the
            // insertion.
            if (mSequencefileToCreateSequence == mSequenceFileDocument.SequenceFile)
            {
                //If the sequence was created in the same file, we have to compute the locations again and insert into the created sequence step
                //for the Undo to work correctly.
                InsertNewSequence(mSequenceFileViewMgr.SequenceFile);
                mUndoStack.AggregateTopUndoItems(2, mUndoItemName, null, null);
            }

            //display output messages and release the file
            //if no exception has occured.
            if (!baseObjectAccess)
            {
                DisplayOutputMessages();
                mSequenceFileDocument.RefreshViews(null, NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags.RefreshInfoFlag_RecomputeLayouts);

                ReleaseSequenceFile();
            }

            return baseObjectAccess;
        }

        /// <summary>
        /// Deletes by each tracked clone's name from the current target file.
        /// </summary>
        internal void DeleteFileGlobals()
        {
            foreach (PropertyObject fileGlobal in mFileGlobalsCreated)
            {
                string globalName = fileGlobal.Name;
                mSequencefileToCreateSequence.FileGlobalsDefaultValues.DeleteSubProperty(globalName, 0);
            }
        }

        /// <summary>
        /// The host document's file is never released here; the field is cleared only for files
        /// this class loaded or created.
        /// </summary>
        internal void ReleaseSequenceFile()
        {
            if (mSequencefileToCreateSequence != null && mSequencefileToCreateSequence != this.mSequenceFileDocument.SequenceFile)
            {
                mEngine.ReleaseSequenceFileEx(mSequencefileToCreateSequence, 0);
                mSequencefileToCreateSequence = null;
            }
        }

        /// <summary>
        /// Re-applies a rename to the stored side of a user edit. It writes the stored value into
        /// the path, renames the value matches in it, reads it back, then stores the live
        /// expression as the other side and restores it. For example, a revert value "Locals.X + 1"
        /// becomes "Parameters.X + 1" after X moves to Parameters.
        /// </summary>
        private void ResetUndoReferencesOnMove(SmartRename smartRename, UserEditRevertRestore userEditItem,
            string oldName, string newName, Reference reference)
        {
            // The live expression, already renamed by the caller, is saved before the path is
            // overwritten and is written back at the end.
            string userEditedExpression = mSequencefileToCreateSequence.AsPropertyObject().GetValString(reference.mLookupString, 0);

            string toSetOrigString = "";

            // The side not currently in the file is the one that still uses the old name: the
            // revert value for CanUndo, otherwise the modified value.
            if (userEditItem.mUndoStatus == UndoStatus.UndoStatus_CanUndo)
            {
                toSetOrigString = userEditItem.mRevertValue;
            }
            else
            {
                toSetOrigString = userEditItem.mModifiedValue;
            }

            mSequencefileToCreateSequence.AsPropertyObject().SetValString(reference.mLookupString, 0, toSetOrigString);

            SearchResults searchResults = smartRename.FindAllReferencesInPropertyObject(oldName, reference.mLookupString,
                false, 4);

            if (searchResults.NumMatches > 0)
            {
                Dictionary<SmartRename.SearchType, List<SearchMatch>> filteredResults = SmartRenameHelper.FilterSearchResults(searchResults,
                    SmartRename.SearchType.SearchType_ValueMatches);

                List<SearchMatch> searchMatches = null;
                if (filteredResults != null)
                {
                    filteredResults.TryGetValue(SmartRename.SearchType.SearchType_ValueMatches, out searchMatches);
                }

                if (searchMatches != null)
                {
                    SmartRename.SmartRenameStatus updateStatus;
                    smartRename.UpdateAllReferences(searchMatches, newName, out updateStatus, true, false);

                    // The renamed text goes back into the slot that was loaded above.
                    if (userEditItem.mUndoStatus == UndoStatus.UndoStatus_CanUndo)
                    {
                        userEditItem.mRevertValue = mSequencefileToCreateSequence.AsPropertyObject().GetValString(reference.mLookupString, 0);
                    }
                    else if (userEditItem.mUndoStatus == UndoStatus.UndoStatus_CanRedo)
                    {
                        userEditItem.mModifiedValue = mSequencefileToCreateSequence.AsPropertyObject().GetValString(reference.mLookupString, 0);
                    }
                }
            }

            // The other slot takes the live, already renamed expression.
            if (userEditItem.mUndoStatus == UndoStatus.UndoStatus_CanUndo)
            {
                userEditItem.mModifiedValue = userEditedExpression;
            }
            else if (userEditItem.mUndoStatus == UndoStatus.UndoStatus_CanRedo)
            {
                userEditItem.mRevertValue = userEditedExpression;
            }

            this.mSequencefileToCreateSequence.AsPropertyObject().SetValString(reference.mLookupString, 0, userEditedExpression);
        }

        /// <summary>
        /// Writes the modified value when the status is CanUndo (a redo), or otherwise the revert
        /// value, and sets the status on both the reference and its edit entry. It returns the
        /// written expression, or an empty string with a null edit entry when the reference is null
        /// or has no recorded edit.
        /// </summary>
        internal string RevertOrRedoAll(Reference reference, UndoStatus status, out UserEditRevertRestore userEditItem)
        {
            userEditItem = null;
            string expression = "";

            if (reference != null)
            {
                userEditItem = mUserEditsLocations.Find(x => x.mLookupString == reference.mLookupString);

                if (userEditItem != null)
                {
                    reference.mUndoStatus = status;
                    if (status == UndoStatus.UndoStatus_CanUndo)
                    {
                        expression = userEditItem.mModifiedValue;
                    }
                    else
                    {
                        expression = userEditItem.mRevertValue;
                    }
                    this.SequenceFileToInsertSequence.AsPropertyObject().SetValString(reference.mLookupString, 0, expression);
                    userEditItem.mUndoStatus = status;
                }
            }

            return expression;
        }

        /// <summary>
        /// The first edit at a path stores the file's current value as the revert value, and later
        /// edits keep that original value and only replace the modified value. The new expression
        /// is written at once, and the status becomes CanUndo.
        /// </summary>
        internal UserEditRevertRestore SetUserEditList(Reference reference, string newExpression)
        {
            reference.mUndoStatus = UndoStatus.UndoStatus_CanUndo;
            UserEditRevertRestore userEditItem = mUserEditsLocations.Find(x => x.mLookupString == reference.mLookupString);

            if (userEditItem == null)
            {
                UserEditRevertRestore userEditedReference = new UserEditRevertRestore();
                userEditedReference.mLookupString = reference.mLookupString;
                userEditedReference.mRevertValue = mSequencefileToCreateSequence.AsPropertyObject().GetValString(reference.mLookupString, 0);
                this.mUserEditsLocations.Add(userEditedReference);
                userEditItem = userEditedReference;
            }

            this.mSequencefileToCreateSequence.AsPropertyObject().SetValString(reference.mLookupString, 0, newExpression);

            userEditItem.mModifiedValue = newExpression;
            userEditItem.mUndoStatus = UndoStatus.UndoStatus_CanUndo;
            // Marks a possible reference as resolved, so DisplayOutputMessages leaves it out of
            // the ambiguous-reference report.
            if (reference.mReferenceType == ReferenceType.ReferenceType_PossibleReferences)
            {
                reference.mAmbiguousReferenceUpdated = true;
            }

            return userEditItem;
        }

        /// <summary>
        /// Returns the parent-qualified name, such as "Locals.Count", used as the search text, and
        /// outputs the variable's object from the group it now occupies. File globals are read from
        /// the target file; other groups are read from the new sequence by group-qualified path.
        /// </summary>
        private string GetVariableName(VariableReferences variable, out PropertyObject variableObject)
        {
            string variableGroupInEditedSequence;

            if (variable.mMovedToOriginalLocation)
            {
                variableGroupInEditedSequence = variable.mVariableGroupInParent.ToString();
            }
            else
            {
                variableGroupInEditedSequence = variable.mVariableGroup.ToString();
            }

            string textGroupNameToReplace = variable.mVariableGroupInParent.ToString() + "." + variable.mVariableNameInParent;

            string newVariableName = variableGroupInEditedSequence + "." + variable.mVariableName;

            if (string.Compare(variableGroupInEditedSequence,VariableGroup.FileGlobals.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                variableObject = mSequencefileToCreateSequence.FileGlobalsDefaultValues.GetPropertyObject(variable.mVariableName, 0);
            }
            else
            {
                variableObject = mNewSequence.AsPropertyObject().GetPropertyObject(newVariableName, 0);

            }

            return textGroupNameToReplace;
        }

        /// <summary>
        /// Reports ambiguous references before the base output. For each variable still a
        /// parameter, every possible reference the user has not edited is searched for the
        /// parent-qualified name at its own path. Shifted matches at exactly that path are each
        /// reported.
        /// </summary>
        private void DisplayOutputMessages()
        {
            SmartRename smartRename = new SmartRename(mEngine, mSequencefileToCreateSequence, mSequenceIndexToInsert);

            bool firstTime = true;

            foreach (VariableReferences variable in mVariableReferences)
            {
                firstTime = true;

                List<Reference> references;
                variable.mReferences.TryGetValue(ReferenceType.ReferenceType_PossibleReferences, out references);

                // Variables moved back to their parent group are skipped, since their references
                // again use the parent name.
                if (references != null && references.Count > 0 && !variable.mMovedToOriginalLocation)
                {
                    foreach (Reference reference in references)
                    {
                        if (!reference.mAmbiguousReferenceUpdated)
                        {
                            PropertyObject variableObject;
                            SearchResults searchResults = smartRename.FindAllReferencesInPropertyObject(GetVariableName(variable, out variableObject), reference.mLookupString,
                            false, 4);

                            List<SearchMatch> searchMatches = null;

                            if (searchResults.NumMatches > 0)
                            {
                                Dictionary<SmartRename.SearchType, List<SearchMatch>> filteredResults =
                                    SmartRenameHelper.FilterSearchResults(searchResults, SmartRename.SearchType.SearchType_ShiftedValueMatches);

                                // The filter call is not null-checked here; the lookup itself may
                                // still leave searchMatches null.
                                filteredResults.TryGetValue(SmartRename.SearchType.SearchType_ShiftedValueMatches, out searchMatches);

                                if (searchMatches != null)
                                {
                                    // The header is added only while the first possible reference
                                    // of a variable is processed, because firstTime is cleared
                                    // after every reference, whether or not that reference
                                    // produced matches.
                                    if (firstTime)
                                    {
                                        string locationInNewSequence = variableObject.GetLocation(mNewSequence.AsPropertyObject());
                                        // Applies the same "Data.FileGlobalDefaults" to
                                        // "FileGlobals" translation as SetVariableGroup, so the
                                        // message shows the group name.
                                        locationInNewSequence = locationInNewSequence.Replace("Data.FileGlobalDefaults", "FileGlobals");
                                        string messageString = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "OUTPUT_AMBIGUOUS_MESSAGE", new object[] { locationInNewSequence, mNewSequence.Name });
                                        SmartRenameHelper.AddOutputMessages(mEngine, messageString, mOutputMessagesForAmbiguousRefs, mCategoryForOutputMessages, 0, null);
                                    }

                                    // process each match
                                    foreach (var match in searchMatches)
                                    {
                                        string referenceString = match.GetPropertyPath(false);
                                        List<SearchMatch> uniqueSearchMatch = new List<SearchMatch>();
                                        uniqueSearchMatch.Add(match);
                                        // The search can return matches at nested paths, so only a
                                        // match whose path equals this reference's lookup path is
                                        // reported, each as a one-element list.
                                        if (referenceString == reference.mLookupString)
                                        {
                                            SmartRenameHelper.CreateOutputMessagesForAmbiguousReferences(mEngine, mOutputMessagesForAmbiguousRefs, variableObject, uniqueSearchMatch, mSequencefileToCreateSequence, mCategoryForOutputMessages, false);
                                        }                                      
                                    }
                                }
                            }
                        }
                        firstTime = false;
                    }
                }

            }


            // The base class then shows its own messages, including the ambiguous ones collected
            // above.
            base.DisplayOutputMessages();
        }


    }

    #endregion
}
