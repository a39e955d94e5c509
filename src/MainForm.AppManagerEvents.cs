/*
 * Handles application manager events for the sequence editor's main window, and exposes the
 * window's panes, documents and settings to other code. Document-wide requests such as type
 * changes, modified-file collection and window positions go out through NotifyDocuments, with a
 * handler and one data object per call. Command hooks work in pairs: PreCommandExecute can cancel
 * a command or set shared state (insert-step flag, undo/redo flag, paint disabler), and
 * PostCommandExecute resets it and refreshes the affected views. Edit permission events go to the
 * file holder or document that owns the edited file. Docking events keep the step settings pane
 * informed of activation changes. A lock-guarded counter tracks worker threads started by
 * register-file actions.
 */
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Analyzer.Interop;
using NationalInstruments.TestStand.Analyzer.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CommandKinds = NationalInstruments.TestStand.Interop.UI.Support.CommandKinds;

namespace SeqEdit
{
    public partial class MainForm : Form, ITSAppWithworkers, ITSApplication
    {
        /// <summary>
        /// The same openedDocumentsArray object is handed to the handler for each matching
        /// document. Only file documents are visited here, unlike the two type notifications below,
        /// which use DocTypes.AllDocs.
        /// </summary>
        public void GetPathAndWindowPositionOfOpenFileDocuments(PropertyObject openedDocumentsArray)
        {
            NotifyDocuments(new NotifyDocHandler(NotifyDoc_GetPathAndWindowPosition), DocTypes.AllFileDocs, openedDocumentsArray, null);
        }

        public void NotifyTypeChanged(PropertyObject type)
        {
            NotifyDocuments(new NotifyDocHandler(NotifyDoc_TypeChanged), DocTypes.AllDocs, type, null);
        }

        /// <summary>
        /// Packs the three arguments into one data object, because NotifyDocuments carries a single
        /// data argument to every handler call.
        /// </summary>
        public void NotifyTypeAddedOrRemoved(bool added, PropertyObject type, PropertyObjectFile file)
        {
            NotifyDocuments(new NotifyDocHandler(NotifyDoc_TypeAddedOrRemoved), DocTypes.AllDocs, new NotifyDoc_TypeAddedOrRemovedData(added, type, file), null);
        }

        /// <summary>
        /// Returns true when the holder was appended. Duplicates are detected by comparing
        /// FileObject with ==, so two holders count as the same only when they wrap the same file
        /// object. A holder whose FileObject is null skips the scan and is always added. Example:
        /// the list holds holder A for file F, and a new holder B also wraps F, so B is not added
        /// and the result is false.
        /// </summary>
        private static bool AddFileHolderToListIfFileNotAlreadyThere(ArrayList list, ITSFileHolder fileHolder)
        {
            bool alreadyInList = false;
            if (fileHolder.FileObject != null)
            {
                // A linear scan, so the cost grows with the list length. This is acceptable for
                // the small lists of open files it is used on.
                foreach (ITSFileHolder listedFileHolder in list)
                {
                    if (listedFileHolder.FileObject == fileHolder.FileObject)
                    {
                        alreadyInList = true;
                        break;
                    }
                }
            }
            if (!alreadyInList)
            {
                list.Add(fileHolder);
            }
            return !alreadyInList;
        }

        /// <summary>
        /// First lets each document of the requested kinds add its modified holders to the caller's
        /// list. Then, if asked, it adds the station model file separately, because that file may
        /// have no document of its own to report it.
        /// </summary>
        public void GetModifiedFileHolders(DocTypes docType, ArrayList listToAddFileHolders, bool includeModelFilesOfSequenceFiles)
        {
            NotifyDocuments(new NotifyDocHandler(NotifyDoc_GetModifiedFileHolderList), docType, new NotifyDoc_GetModifiedFileHolderListData(listToAddFileHolders, includeModelFilesOfSequenceFiles), null);
            // DocTypes is used as a bit set, so any requested combination that includes
            // SeqFileDoc, such as DocTypes.AllDocs, enables the model-file step.
            if (includeModelFilesOfSequenceFiles && (docType & DocTypes.SeqFileDoc) != 0)
            {
                SequenceFile modelFile = this.mApplicationManager.GetModelFile(null, false);
                // The FindSequenceFileForm null test limits this to a modified model file that is
                // not open in its own sequence file form.
                if (modelFile != null && modelFile.AsPropertyObjectFile().IsModified && FindSequenceFileForm(modelFile) == null)
                {
                    // Builds a holder only to wrap the model file, with no form or document
                    // arguments. The helper still skips it when a holder for the same file object
                    // is already in the list.
                    SeqFileHolder modelFileHolder = new SeqFileHolder(null, this, null, modelFile);
                    AddFileHolderToListIfFileNotAlreadyThere(listToAddFileHolders, modelFileHolder);
                }
            }
        }

        public bool AllowEditingOfReadOnlyFiles
        {
            get
            {
                return this.mConfigFile.AllowEditingReadOnlyFiles;
            }
        }

        public int NumberOfExecutions
        {
            get
            {
                return this.mApplicationManager.Executions.Count;
            }
        }

        public int NumberOfExecutionsRunning
        {
            get
            {
                return this.mApplicationManager.Executions.NumRunning;
            }
        }

        public int NumberOfExecutionsPaused
        {
            get
            {
                return this.mApplicationManager.Executions.NumPaused;
            }
        }

        /// <summary>
        /// Counts every execution that is no longer incomplete. Example: 5 executions with 2
        /// incomplete give 3.
        /// </summary>
        public int NumberOfExecutionsStopped
        {
            get
            {
                return this.mApplicationManager.Executions.Count - this.mApplicationManager.Executions.NumIncomplete;
            }
        }

        public string MessageBoxCaption
        {
            get
            {
                return RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");
            }
        }

        public void RefreshForAddUsedTypes(ITSFileHolder fileHolder)
        {
            this.TypePalettes.OnRefreshAllViewsForFileHolder(fileHolder, RefreshInfoFlags.RefreshInfoFlags_FullRefresh);
        }

        public Form TopLevelForm
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Only stores the flag. Code that handles window-refresh UI messages is expected to read
        /// it.
        /// </summary>
        public bool IgnoreUIMsg_RefreshWindows
        {
            get
            {
                return this.mIgnoreUIMsg_RefreshWindows;
            }
            set
            {
                this.mIgnoreUIMsg_RefreshWindows = value;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the analyzer check runs only after the save check
        /// passes. A cancelled save prompt or a failed save means no analysis happens.
        /// </summary>
        public bool PerformChecksBeforeRunning()
        {
            return this.CheckToSaveBeforeRunning() && this.CheckToAnalyzeBeforeRunning();
        }

        /// <summary>
        /// Returns false only when analyze-before-run is on, the active MDI child is a sequence
        /// file document, and the analyzer pane says not to run. Any other active document skips
        /// the analysis.
        /// </summary>
        private bool CheckToAnalyzeBeforeRunning()
        {
            bool continueRunning = true;
            if (this.mAnalyzerSupport.AnalyzeSequenceFileBeforeExecuting)
            {
                SequenceFileDocument seqFileDoc = this.ActiveDocument as SequenceFileDocument;
                if (seqFileDoc != null)
                {
                    continueRunning = this.mAnalyzerPane.AnalyzeBeforeRunning(seqFileDoc);
                }
            }
            return continueRunning;
        }

        /// <summary>
        /// Returns true to let the run go ahead and false to cancel it. Only open sequence file
        /// documents with modified holders are collected, and if none exist nothing is prompted.
        /// With OPTION_ASK, Cancel stops the run, No runs without saving, and Yes falls through to
        /// the save. OPTION_ALWAYS goes straight to saving.
        /// </summary>
        private bool CheckToSaveBeforeRunning()
        {
            ConfigFile.SaveBeforeRunningOptions saveOption = this.mConfigFile.SaveBeforeRunning;
            if (saveOption == ConfigFile.SaveBeforeRunningOptions.OPTION_ASK || saveOption == ConfigFile.SaveBeforeRunningOptions.OPTION_ALWAYS)
            {
                List<ITSFileHolder> modifiedFileHolders = new List<ITSFileHolder>();
                foreach (Form childForm in this.MdiChildren)
                {
                    SequenceFileDocument seqFileDoc = childForm as SequenceFileDocument;
                    if (seqFileDoc != null && seqFileDoc.FileHolder.IsModified)
                    {
                        modifiedFileHolders.Add(seqFileDoc.FileHolder);
                    }
                }
                if (modifiedFileHolders.Count > 0)
                {
                    // Reads the option again from the config file. It matches saveOption, which
                    // was read at the top of the method.
                    if (this.mConfigFile.SaveBeforeRunning == ConfigFile.SaveBeforeRunningOptions.OPTION_ASK)
                    {
                        DialogResult result = MsgBox(RString("SEQEDIT_DIALOGS", "PROMPT_SAVE_SEQFILES_BEFORE_RUNNING"), RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (result == DialogResult.Cancel)
                        {
                            return false;
                        }
                        if (result == DialogResult.No)
                        {
                            return true;
                        }
                    }
                    // If the user lacks the SaveSequenceFiles privilege, a message is shown and
                    // the method still returns true, so the run proceeds with the files unsaved.
                    if (!GetTSEngine().CurrentUserHasPrivilege("SaveSequenceFiles"))
                    {
                        string message = RString("SEQEDIT_DIALOGS", "NO_PRIVS_TO_SAVE_SEQFILES_BEFORE_RUNNING");
                        MsgBox(message, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Saves in MDI child order and stops at the first failure. Files saved
                        // before that failure stay saved.
                        foreach (ITSFileHolder fileHolder in modifiedFileHolders)
                        {
                            if (!fileHolder.Save())
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Setting e.cancel stops the command before it runs. Several cases set state here that
        /// TSAppMgr_PostCommandExecute clears for the same command kind, so the two switches must
        /// be kept in step.
        /// </summary>
        private void TSAppMgr_PreCommandExecute(object sender, _ApplicationMgrEvents_PreCommandExecuteEvent e)
        {
            switch (e.command.Kind)
            {
                case CommandKinds.CommandKind_Logout:
                    // Logout needs every modified file saved and all files closed. If the user
                    // backs out of that prompt, the logout is cancelled.
                    if (!this.PromptToSaveModifiedFilesAndCloseAll(PromptToSaveModifiedFilesDlg.Reason.ForLogout))
                    {
                        e.cancel = true;
                    }
                    break;

                case CommandKinds.CommandKind_Edit_EditCode:
                    // For a step that uses a sequence module, the edit-code command is replaced by
                    // opening the called sequence. Canceling the command stops the normal code
                    // editor from also opening.
                    SequenceFileDocument seqFileDoc = this.ActiveMdiChild as SequenceFileDocument;
                    if (seqFileDoc != null && seqFileDoc.CurrentStepHasSequenceModule)
                    {
                        e.cancel = true;
                        seqFileDoc.DoOpenSequenceForSequenceModule(null);
                    }
                    break;

                // Starts a painting suspension that lasts until the matching case in
                // PostCommandExecute disposes it.
                case (CommandKinds)23:
                    this.mCommandPaintDisabler = new DisablePainting();
                    break;

                // Read through IsPerformingInsertStep by NotifyOfInsertStep while the insert
                // command runs. It is reset in PostCommandExecute.
                case CommandKinds.InsertStepItem:
                    this.mIsPerformingInsertStep = true;
                    break;

                case CommandKinds.CommandKind_Edit_Undo:
                case CommandKinds.CommandKind_Edit_Redo:
                    // A global flag reset in PostCommandExecute. TSAppMgr_ReportError also resets
                    // it.
                    MiscUtil.IsPerformingUndoOrRedo = true;
                    break;

                case CommandKinds.CommandKind_RunSequence:
                case CommandKinds.CommandKind_Restart:
                    e.cancel = !this.PerformChecksBeforeRunning();
                    break;

                // These run kinds also clear old execution output messages, but only when the run
                // was not cancelled, so a cancelled run keeps the previous output.
                case CommandKinds.CommandKind_RunCurrentSequence:
                case CommandKinds.CommandKind_RunSelectedSteps:
                case CommandKinds.CommandKind_LoopOnSelectedSteps:
                    e.cancel = !this.PerformChecksBeforeRunning();
                    if (!e.cancel)
                    {
                        this.DeleteExecutionOutputMessages();
                    }
                    break;

                case CommandKinds.CommandKind_RunEntryPointOnSelectedSteps:
                case CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps:
                    // Entry-point runs on selected steps perform the save and analyze checks only
                    // when the entry point's sequence asks for them.
                    if (e.command.EntryPoint.Sequence.EntryPointCheckToSaveTitledSeqFiles)
                    {
                        e.cancel = !this.PerformChecksBeforeRunning();
                    }
                    break;

                case CommandKinds.CommandKind_RunEntryPoint:
                    if (e.command.EntryPoint.Sequence.EntryPointCheckToSaveTitledSeqFiles)
                    {
                        e.cancel = !this.PerformChecksBeforeRunning();
                    }
                    // Output messages are cleared only for configuration entry points, and only
                    // when the run is going ahead.
                    if (!e.cancel && e.command.EntryPoint.Sequence.Type == SequenceTypes.SeqType_CfgEntryPoint)
                    {
                        this.DeleteExecutionOutputMessages();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after a command completes. It refreshes whatever views and panes that command can
        /// affect, and releases the state set for the same kinds in PreCommandExecute.
        /// </summary>
        private void TSAppMgr_PostCommandExecute(object sender, _ApplicationMgrEvents_PostCommandExecuteEvent e)
        {
            switch (e.command.Kind)
            {
                case CommandKinds.CommandKind_ConfigureSearchDirectories:
                    PathControl.UpdateOnSearchDirectoriesChange();
                    break;

                case CommandKinds.CommandKind_ToggleBreakpoint:
                    // The watch view is rebuilt only when an execution document is active, since
                    // breakpoints toggled there affect what it shows.
                    if (this.ActiveDocument is ExecutionDocument)
                    {
                        this.RefreshWatchView(RefreshWatchKind.FullRebuild);
                    }
                    break;

                case CommandKinds.CommandKind_ConfigureAdapters:
                    // A change to adapter settings affects sequence file views and the step insert
                    // pane's adapter toolbar, so both are refreshed.
                    this.RefreshViews(DocTypes.SeqFileDoc, null, RefreshInfoFlags.RefreshInfoFlags_FullRefresh);
                    this.stepInsertPaneCtrl.mStepInsertCtrl.RefreshAdapterToolbar();
                    break;

                case CommandKinds.CommandKind_ConfigureStationOptions:
                    // Station options can affect every view, so all views get a full refresh and
                    // the step insert pane recomputes its dim state and rebuilds its cached step
                    // type nodes.
                    this.RefreshAllViews(null, RefreshInfoFlags.RefreshInfoFlags_FullRefresh);
                    this.stepInsertPaneCtrl.UpdateDimState();
                    this.stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
                    break;

                case (CommandKinds)23:
                    // Disposes the painting suspension created in PreCommandExecute for this kind,
                    // then clears the field so a later command starts a new one.
                    this.mCommandPaintDisabler.Dispose();
                    this.mCommandPaintDisabler = null;
                    break;

                case CommandKinds.InsertStepItem:
                    this.mIsPerformingInsertStep = false;
                    break;

                case CommandKinds.CommandKind_Edit_Undo:
                case CommandKinds.CommandKind_Edit_Redo:
                    MiscUtil.IsPerformingUndoOrRedo = false;
                    break;

                case CommandKinds.CommandKind_SetNextStep:
                    // Refreshes only the execution document that shows the execution whose next
                    // step changed. No refresh happens when that execution has no open window.
                    ExecutionDocument executionDoc = this.FindExecutionForm(e.command.ExecutionViewMgr.Execution);
                    if (executionDoc != null)
                    {
                        executionDoc.RefreshViews(null, RefreshInfoFlags.RefreshInfoFlags_FullRefresh);
                    }
                    break;

                case CommandKinds.CommandKind_UnloadAllModules:
                    // Unloading modules also unloads analyzer modules, asks IO configuration
                    // plugins to clean up, and refreshes the step settings pane.
                    this.mAnalyzerSupport.UnloadAllAnalyzerModules();
                    IOConfigurationManager.GetInstance(GetTSEngine()).CallCleanupForPlugins();
                    this.StepSettingsControl.RefreshContents();
                    break;
            }
        }

        /// <summary>
        /// Runs at most once, because the done flag is set on the first call made in Edit mode. The
        /// flag is set before the privilege check, so if the first user in Edit mode lacks full
        /// privileges, a later user change will not retry. Calls made outside Edit mode leave the
        /// flag unset.
        /// </summary>
        private void LoadWorkspaceAtStartup()
        {
            if (!this.mReloadWorkspaceAtStartupInitializationDone && this.ApplicationMode == AppModes.Edit)
            {
                this.mReloadWorkspaceAtStartupInitializationDone = true;
                if (GetTSEngine().CurrentUserHasPrivilege("*") && GetTSEngine().ReloadWorkspaceAtStartup)
                {
                    string workspacePath = GetTSEngine().LastWorkspacePath;
                    // An empty last-workspace path skips the load. The workspace pane is shown
                    // only when the file actually opened.
                    if (workspacePath.Length > 0 && this.workspacePaneCtrl.OpenWorkspaceFile(workspacePath))
                    {
                        this.OnViewDockablePane(this.workspacePaneCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// CheckForAppModeChange runs before LoadWorkspaceAtStartup, which tests ApplicationMode.
        /// The final full refresh updates every view for the new user's privileges.
        /// </summary>
        private void TSAppMgr_UserChanged(object sender, _ApplicationMgrEvents_UserChangedEvent e)
        {
            this.stepInsertPaneCtrl.UpdateDimState();
            this.CheckForAppModeChange();
            this.LoadWorkspaceAtStartup();
            this.RefreshAllViews(null, RefreshInfoFlags.RefreshInfoFlags_FullRefresh);
        }

        private void TSAppMgr_ShutDownCancelled(object sender, EventArgs e)
        {
            // Puts the state back to normal after an attempted shutdown was called off.
            this.mAppState = AppState.Normal;
        }

        private void TSAppMgr_ReportError(object sender, _ApplicationMgrEvents_ReportErrorEvent e)
        {
            // Clears the undo/redo flag before showing the error, so an error report always leaves
            // that flag reset.
            MiscUtil.IsPerformingUndoOrRedo = false;
            DisplayException(GetMainForm(), e.errorCode, e.errorMessage, "TSAPI");
        }

        #region Other Property Accessors

        public StationGlobalsDocument StationGlobals
        {
            get
            {
                return this.mStationGlobals;
            }
        }

        public UserManagerDocument UserManager
        {
            get
            {
                return this.mUserManager;
            }
        }

        public TypePalettesDocument TypePalettes
        {
            get
            {
                return this.mTypePalettes;
            }
        }

        public SelectionStateManager SelectionStateManager
        {
            get
            {
                return this.mSelectionStateManager;
            }
        }

        public StepSettingsCtrl StepSettingsControl
        {
            get
            {
                return this.mStepSettingsPaneCtrl;
            }
        }

        public bool IsPerformingInsertStep
        {
            get
            {
                return this.mIsPerformingInsertStep;
            }
        }

        public OutputPaneCtrl OutputPanelControl
        {
            get
            {
                return this.outputPaneCtrl;
            }
        }

        public DockableControlPane StepSettingsPane
        {
            get
            {
                // Looks up the dock pane that hosts the step settings control on each call.
                // Nothing is cached.
                return this.dockManager.PaneFromControl(this.StepSettingsControl);
            }
        }

        public AnalyzerPane AnalyzerPane
        {
            get
            {
                return this.mAnalyzerPane;
            }
        }

        internal AnalyzerSupport AnalyzerSupport
        {
            get
            {
                return this.mAnalyzerSupport;
            }
        }


        /// <summary>
        /// Handles three window messages. WM_ACTIVATE is swallowed while panes are being set up in
        /// OnShown. WM_QUERYENDSESSION and WM_CLOSE call CleanupForClose, and a false result leaves
        /// Result at zero and skips base processing, which refuses the end of session or the close.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool skipDefaultProcessing = false;
            switch (m.Msg)
            {
                case 0x0006: // WM_ACTIVATE
                    if (this.mInitializingPanesInOnShown)
                    {
                        m.Result = System.IntPtr.Zero;
                        skipDefaultProcessing = true;
                    }
                    break;

                case 0x0011: // WM_QUERYENDSESSION
                    if (!this.CleanupForClose(CleanupForCloseReason.ForEndSession))
                    {
                        m.Result = System.IntPtr.Zero; // to cancel the shut down
                        skipDefaultProcessing = true;
                    }
                    break;

                case 0x0010: // WM_CLOSE
                    if (!this.CleanupForClose(CleanupForCloseReason.Normal))
                    {
                        m.Result = System.IntPtr.Zero; // to cancel the close
                        skipDefaultProcessing = true;
                    }
                    break;
            }
            if (!skipDefaultProcessing)
            {
                base.WndProc(ref m);
            }
        }

        public void OnLayoutLoaded()
        {
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        public void OnSelectedPaneTab()
        {
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        /// <summary>
        /// Every docking handler below ends here. The null check covers the case where the step
        /// settings control has not been assigned.
        /// </summary>
        private void NotifyStepSettingsPaneOfPossibleActivationChange()
        {
            if (this.StepSettingsControl != null)
            {
                this.StepSettingsControl.NotifyOfPossibleActivationChange();
            }
        }

        private void dockManager_AfterHideFlyout(object sender, Infragistics.Win.UltraWinDock.ControlPaneEventArgs e)
        {
            // Tells a docked control of the base type that its flyout is being hidden (false). The
            // matching BeforeShowFlyout handler passes true.
            MainFormDockedCtrlBase dockedCtrl = e.Pane.Control as MainFormDockedCtrlBase;
            if (dockedCtrl != null)
            {
                dockedCtrl.NotifyFlyoutChanging(false);
            }
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        private void dockManager_BeforeShowFlyout(object sender, Infragistics.Win.UltraWinDock.CancelableControlPaneEventArgs e)
        {
            MainFormDockedCtrlBase dockedCtrl = e.Pane.Control as MainFormDockedCtrlBase;
            if (dockedCtrl != null)
            {
                dockedCtrl.NotifyFlyoutChanging(true);
            }
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        private void dockManager_PaneActivate(object sender, Infragistics.Win.UltraWinDock.ControlPaneEventArgs e)
        {
            // Remembers which find results pane was activated last. Panes of other types leave it
            // unchanged.
            if (e.Pane?.Control is FindResultsPaneCtrl)
            {
                FindResultsPaneCtrl.LastActiveFindResultsPaneCtrl = e.Pane.Control as FindResultsPaneCtrl;
            }
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        private void dockManager_PaneDeactivate(object sender, Infragistics.Win.UltraWinDock.ControlPaneEventArgs e)
        {
            // When focus leaves the step settings pane, pending edits are committed before the
            // activation notification goes out.
            if (this.StepSettingsControl != null && e.Pane.Control == this.StepSettingsControl)
            {
                this.StepSettingsControl.CommitValues();
            }
            this.NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        /// <summary>
        /// Reacts to only two dock pane property changes, Closed and the internal pinned state, and
        /// ignores all others. On close, the step settings pane is notified only if it was the pane
        /// that closed. On unpin, the flyout is retracted and the notification always goes out.
        /// </summary>
        private void dockManager_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
        {
            PropChangeInfo propChangeInfo;
            if ((propChangeInfo = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.Closed)) != null)
            {
                DockableControlPane pane = propChangeInfo.Source as DockableControlPane;
                if (pane != null && pane.Closed)
                {
                    // Ref# 1329603, if they close a window they may not expect focus to just be handed off to some other MDI child because the default focus behavior for Infragistics
                    // Setting the active control to null here gets Infragistics to not hand focus off
                    this.ActiveControl = null;
                }
                if (pane != null && pane.Control == this.StepSettingsControl)
                {
                    this.NotifyStepSettingsPaneOfPossibleActivationChange();
                }
            }
            else if ((propChangeInfo = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.PinnedStateInternal)) != null)
            {
                DockableControlPane pane = propChangeInfo.Source as DockableControlPane;
                if (pane != null && !pane.Pinned)
                {
                    // see comment on Closed propertyid processing
                    this.ActiveControl = null;
                    // Retracts any open flyout right after the pane is unpinned.
                    this.dockManager.FlyIn();
                }
                this.NotifyStepSettingsPaneOfPossibleActivationChange();
            }
        }

        #endregion

        #region MDI support
        /// <summary>
        /// Null when there is no active MDI child or when the active child is not a DocumentBase.
        /// </summary>
        internal DocumentBase ActiveDocument
        {
            get
            {
                return this.ActiveMdiChild as DocumentBase;
            }
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Static because it handles unhandled exceptions on UI threads for the whole application,
        /// not for one form.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            DisplayException(e.Exception);
        }

        private void TSAppMgr_SequenceFileOpened(object sender, _ApplicationMgrEvents_SequenceFileOpenedEvent e)
        {
            // All views are refreshed before the new file's document is opened.
            OnSequenceFileLoaded();
            OpenSequenceFileDoc(e.file);
        }

        public void OnSequenceFileLoaded()
        {
            RefreshAllViews(null, RefreshInfoFlags.RefreshInfoFlags_None);
        }

        /// <summary>
        /// Decides whether an edit may start. The NoPrivs bit is always removed from the denial
        /// reasons. A null file is never editable, and EditKind_None is always allowed. Otherwise,
        /// AddUsedTypes counts as a variables edit, and the file's holder decides. A file with no
        /// registered holder is editable.
        /// </summary>
        private void mApplicationManager_CanEditEvent(object sender, _ApplicationMgrEvents_CanEditEvent e)
        {
            // Clears just the NoPrivs flag and keeps any other reasons. Example: reasons NoPrivs|X
            // become X.
            e.editDenialReasons &= ~(int)EditDenialReasons.EditDenialReasons_NoPrivs;
            if (e.editedFile == null)
            {
                e.canEditValue = false;
            }
            else if (e.editKind == EditKinds.EditKind_None)
            {
                e.canEditValue = true;
            }
            else
            {
                bool bVariablesEdit = e.editKind == NationalInstruments.TestStand.Interop.API.EditKinds.EditKind_AddUsedTypes;
                ITSFileHolder fileHolder = GetFileHolder(e.editedFile.Id);
                e.canEditValue = fileHolder == null || fileHolder.CanEdit(bVariablesEdit);
            }
        }

        /// <summary>
        /// Lets the file's document prepare for the edit, which may prompt or refuse. No document,
        /// or EditKind_None, never cancels. A sequence file document is told the edit has begun
        /// only when the prepare step succeeds.
        /// </summary>
        private void mApplicationManager_BeginEditEvent(object sender, _ApplicationMgrEvents_BeginEditEvent e)
        {
            e.editDenialReasons &= ~(int)EditDenialReasons.EditDenialReasons_NoPrivs;
            DocumentBase document = GetDocByFileId(e.editedFile.Id, false);
            if (e.editKind == EditKinds.EditKind_None || document == null)
            {
                e.cancel = false;
            }
            else
            {
                bool bVariablesEdit = e.editKind == NationalInstruments.TestStand.Interop.API.EditKinds.EditKind_AddUsedTypes;
                e.cancel = !document.FileHolder.PrepareToEdit(bVariablesEdit);
                SequenceFileDocument seqFileDoc = document as SequenceFileDocument;
                if (!e.cancel && seqFileDoc != null)
                {
                    seqFileDoc.BeginEditEvent(e);
                }
            }
        }

        private void mApplicationManager_EndEditEvent(object sender, _ApplicationMgrEvents_EndEditEvent e)
        {
            // Ends the edit only for a sequence file document, and only when the edit was not
            // cancelled. This pairs with the BeginEditEvent forwarding above.
            SequenceFileDocument seqFileDoc = FindSequenceFileForm(e.editedFile.Id);
            if (seqFileDoc != null && !e.cancelled)
            {
                seqFileDoc.EndEditEvent(e);
            }
        }

        /// <summary>
        /// Forwards the notice only while the insert-step command is running, which
        /// PreCommandExecute flags, or while a drag from the step insert control is in progress.
        /// Other step additions do not reach the step settings pane.
        /// </summary>
        public void NotifyOfInsertStep()
        {
            if (this.IsPerformingInsertStep || this.stepInsertPaneCtrl.mStepInsertCtrl.IsDragging)
            {
                this.StepSettingsControl.NotifyOfInsertStep();
            }
        }

        public WorkspaceCtrl WorkspacePaneCtrl
        {
            get
            {
                return this.workspacePaneCtrl;
            }
        }

        public void ClearFindResultsWindowsIfNeeded(DocumentBase doc)
        {
            // Both find results panes are checked, since either one may hold results from the
            // document being closed.
            this.mFindResultsPaneCtrl_1.ClearForDocumentIfNeeded(doc);
            this.mFindResultsPaneCtrl_2.ClearForDocumentIfNeeded(doc);
        }

        /// <summary>
        /// The entry-point location tools are made visible only while the customize dialog is open,
        /// so the user can see and place them. They are hidden again when the dialog closes.
        /// </summary>
        private void toolbarsMgr_BeforeDisplayCustomizeDialog(object sender, BeforeDisplayCustomizeDialogEventArgs e)
        {
            e.CustomizerForm.Icon = this.Icon;

            // Ref# 1154559
            this.toolbarsMgr.Tools["DefaultExeEntryPointLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["ExeEntryPointLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["DefaultConfigEntryPointLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["ConfigEntryPointLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["RunSelectedStepsUsingEntryPointsLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["LoopOnSelectedStepsUsingEntryPointsLoc"].SharedProps.Visible = true;
            this.toolbarsMgr.Tools["DisplayHierarchyUsingEntryPointsLoc"].SharedProps.Visible = true;
        }

        private void toolbarsMgr_AfterCustomizeDialogClosed(object sender, EventArgs e)
        {
            // Ref# 1154559
            this.toolbarsMgr.Tools["DefaultExeEntryPointLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["ExeEntryPointLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["DefaultConfigEntryPointLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["ConfigEntryPointLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["RunSelectedStepsUsingEntryPointsLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["LoopOnSelectedStepsUsingEntryPointsLoc"].SharedProps.Visible = false;
            this.toolbarsMgr.Tools["DisplayHierarchyUsingEntryPointsLoc"].SharedProps.Visible = false;
            // Refreshes the document toolbars after the tools are hidden again.
            mMenuManager.RefreshDocumentToolbars();
        }

        /// <summary>
        /// Claims only workspace and analyzer project files by setting handled. All other files are
        /// left for the application manager to open. Nothing is done unless the New Sequence File
        /// command is enabled, which is used as the test that files can be opened now.
        /// </summary>
        private void mApplicationManager_DropFile(object sender, _ApplicationMgrEvents_DropFileEvent e)
        {
            e.handled = false;
            string filePath = e.file;
            if (this.mApplicationManager.GetCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_NewSequenceFile).Enabled)
            {
                // Runs a garbage collection before opening, as MainForm_DragDrop also does.
                DoGCNow(false);
                try
                {
                    if (TSPath.HasExtension(filePath, "tsw"))
                    {
                        e.handled = true;
                        if (this.workspacePaneCtrl.OpenWorkspaceFile(filePath))
                            this.OnViewDockablePane(this.workspacePaneCtrl);
                    }
                    else if (TSPath.HasExtension(filePath, "tsaproj"))
                    {
                        e.handled = true;
                        OpenAnalyzerDocument(filePath);
                    }
                    // let TS handle "*.seq"
                }
                catch (COMException ex)
                {
                    // A COM failure while opening is shown in a message box instead of being
                    // raised.
                    MsgBox(GetMainForm(), ex.Message);
                }
            }
        }

        public void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            // Uses the same test as MainForm_DragDrop, so the copy cursor appears only when a drop
            // would be processed.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && this.mApplicationManager.IsStarted && this.mApplicationManager.GetCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_NewSequenceFile).Enabled)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        public void DropFile(DragEventArgs e)
        {
            // Passes a null sender, which MainForm_DragDrop never reads.
            this.MainForm_DragDrop(null, e);
        }

        /// <summary>
        /// Number of worker threads in SeqEdit
        /// </summary>
        public int NumWorkers
        {
            // Read under the same lock that guards the increment and decrement, so worker threads
            // and the UI thread see a consistent count.
            get { lock (this.mNumWorkersLock) { return this.mNumWorkers; } }
        }

        /// <summary>
        /// Allow a register file action to start a worker thread
        /// </summary>
        public bool AllowNewWorkers
        {
            // Setting this to false makes IncrWorkerCount refuse new workers. Workers that are
            // already counted are not affected.
            set { lock (this.mNumWorkersLock) { this.mAllowWorkers = value; } }
        }

        /// <summary>
        /// Register file action *MUST* call DecrWorkerCount with each thread exit
        /// </summary>
        public bool IncrWorkerCount()
        {
            // The check and the increment happen under one lock, so a worker cannot slip in after
            // AllowNewWorkers is set to false. Example: a count of 2 with workers allowed becomes
            // 3 and returns true. With workers disallowed it stays 2 and returns false.
            lock (this.mNumWorkersLock)
            {
                if (this.mAllowWorkers)
                {
                    this.mNumWorkers++;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Register file action call this at thread exit
        /// </summary>
        public void DecrWorkerCount()
        {
            lock (this.mNumWorkersLock)
            {
                // Must be called once for each IncrWorkerCount that returned true, or NumWorkers
                // will stay too high.
                this.mNumWorkers--;
            }
        }

        /// <summary>
        /// Handles each dropped path on its own. A COM failure shows a message and the loop moves
        /// on to the next path. Files other than workspaces and analyzer projects go to
        /// OpenSequenceFile.
        /// </summary>
        public void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && this.mApplicationManager.IsStarted && this.mApplicationManager.GetCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_NewSequenceFile).Enabled)
            {
                // do GC at the start of the drag drop so that references to faded out windows are collected
                DoGCNow(false);
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string filePath in paths)
                {
                    try
                    {
                        if (TSPath.HasExtension(filePath, "tsw"))
                        {
                            if (this.workspacePaneCtrl.OpenWorkspaceFile(filePath))
                                this.OnViewDockablePane(this.workspacePaneCtrl);
                        }
                        else if (TSPath.HasExtension(filePath, "tsaproj"))
                        {
                            OpenAnalyzerDocument(filePath);
                        }
                        else
                        {
                            this.mApplicationManager.OpenSequenceFile(filePath);
                        }
                    }
                    catch (COMException ex)
                    {
                        MsgBox(GetMainForm(), ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Process workspace and analyzer project command line arguments
        /// </summary>
        private void mApplicationManager_ProcessUserCommandLineArguments(object sender, _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEvent e)
        {
            // Rule 28.1.0: only process workspace command line arguments if user is a member of Admin group
            if (this.mApplicationManager.GetEngine().CurrentUserHasPrivilege("*"))
            {
                // The handler looks at one argument per call, chosen by e.currentArgument.
                // Incrementing that index consumes the argument. Users without the all-privileges
                // right get no handling at all, and errorProcessing is left unchanged.
                string arg = e.arguments[e.currentArgument];
                if (MiscUtil.StringEqualsIgnoreCase(arg, "/noAppDomain"))
                {
                    // Only consumes the switch. Nothing else is done with it here.
                    e.currentArgument++;  // step over /noAppDomain command line switch
                }
                else if (!arg.StartsWith("/", StringComparison.Ordinal) &&
                         !arg.StartsWith("-", StringComparison.Ordinal) &&
                         arg.EndsWith(".tsw", StringComparison.OrdinalIgnoreCase))
                {
                    e.currentArgument++;  // step over the workspace file argument
                    // When processCommand is false, the argument is still consumed but the
                    // workspace is not opened.
                    if (e.processCommand && this.workspacePaneCtrl.OpenWorkspaceFile(arg))
                        this.OnViewDockablePane(this.workspacePaneCtrl);
                }
                else if (!arg.StartsWith("/", StringComparison.Ordinal) &&
                         !arg.StartsWith("-", StringComparison.Ordinal) &&
                         arg.EndsWith(".tsaproj", StringComparison.OrdinalIgnoreCase))
                {
                    e.currentArgument++;  // step over the analyzer project file argument
                    if (e.processCommand)
                    {
                        OpenAnalyzerDocument(arg);
                        // set flag to false so TestStand doesn't open a Sequence File Doc on Emptyrundown
                        this.mApplicationManager.CreateEmptySequenceFileOnStart = false;
                    }
                }
                else
                {
                    // Any other argument is reported as unknown.
                    e.errorProcessing = ProcessCommandLineErrors.CommandLine_UnknownError;
                }
            }
        }

        /// <summary>
        /// Display Analyzer rules editor dialog
        /// </summary>
        /// <returns>
        /// True: document modified; rules may have been added or changed.
        /// False: document not modified.
        /// </returns>
        public bool DisplayRuleEditorDialog()
        {
            // Returns the analyzer support's result unchanged.
            return this.mAnalyzerSupport.DisplayRuleEditorDialog();
        }

        /// <summary>
        /// Set focus to the Analyzer document.
        /// </summary>
        public void ShowAnalyzerDocument()
        {
            this.mAnalyzerSupport.ShowAnalyzerDocument();
        }
        #endregion
    }
}
