/*
 * Manages how the sequence editor's main window shuts down, closes its documents and keeps its
 * panes, status bar and active document in step. Shutdown runs through CleanupForClose, which
 * blocks new workers, prompts about unfinished executions and modified files, and closes documents
 * and the workspace. It then saves the layout and moves mAppState from Normal to ShuttingDown, and
 * the exit handler sets Exiting before the form closes. Execution and sequence file documents are
 * found by scanning MdiChildren for matching engine Ids, and document activation is deferred
 * through a one-shot timer so that only the last request takes effect. Dock manager events keep
 * every dynamic pane at the dock location of the one the user moved, and cascade them when that
 * pane floats.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinDock;

using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    public partial class MainForm: System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
    {
        #region Profiler

        /// <summary>
        /// Looks up the profiler launcher sequence on the engine's search paths, honoring the
        /// user's prompt preference and without adding its directory to the search list. If the
        /// file is not found nothing happens, and any earlier mProfilerLaunchExecution is kept.
        /// Otherwise MainSequence starts in a new execution stored in mProfilerLaunchExecution,
        /// which ProfilerButtonIsEnabled later polls.
        /// </summary>
        private void OpenProfiler()
        {
            string profilerPath;
            bool promptedForPath;
            bool desiredFileFound = Engine.FindFile("Tools\\Profiler\\LaunchProfiler.seq", out profilerPath, out promptedForPath, NationalInstruments.TestStand.Interop.API.FindFilePromptOptions.FindFile_PromptHonorUserPreference,
                        NationalInstruments.TestStand.Interop.API.FindFileSearchListOptions.FindFile_AddDirToSrchList_No, false);
            if (desiredFileFound)
            {
                NationalInstruments.TestStand.Interop.API.SequenceFile loadedSeqFile = Engine.GetSequenceFileEx(profilerPath, 107, NationalInstruments.TestStand.Interop.API.TypeConflictHandlerTypes.ConflictHandler_Error);
                try
                {
                    mProfilerLaunchExecution = Engine.NewExecution(loadedSeqFile, "MainSequence", null, false, 3);
                }
                finally
                {
                    // Runs whether NewExecution succeeds or throws, so the reference taken by
                    // GetSequenceFileEx is always handed back.
                    Engine.ReleaseSequenceFileEx(loadedSeqFile, 0);
                }
            }
        }

        /// <summary>
        /// Returns false for a user without the "*" privilege. Otherwise the button is enabled when
        /// no launch execution is tracked, or when the tracked one has ended. While a launch is
        /// still running, the button stays disabled.
        /// </summary>
        public bool ProfilerButtonIsEnabled()
        {
            NationalInstruments.TestStand.Interop.API.Engine eng = GetTSEngine();
            if (eng.CurrentUserHasPrivilege("*") == false)
                return false;
            if (mProfilerLaunchExecution == null)
                return true;    // enabled
            // A zero timeout makes this a poll that returns at once instead of waiting on the UI
            // thread. When the launch has ended, the reference is dropped so later calls take the
            // fast null path.
            if (mProfilerLaunchExecution.WaitForEndEx(0, true))
            {
                // Remove reference, then show the button
                mProfilerLaunchExecution = null;
                return true;    // enabled
            }
            return false;
        }

        #endregion Profiler

        #region Windows Form Designer generated code
        /// <summary>
        /// Both toolbar dropdown handlers forward their sender and arguments unchanged to
        /// mMenuManager.
        /// </summary>
        private void toolbarsMgr_BeforeToolDropdown(object sender, Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventArgs e)
        {
            mMenuManager.HandleBeforeToolDropdown(sender, e);
        }

        private void toolbarsMgr_AfterToolCloseup(object sender, Infragistics.Win.UltraWinToolbars.ToolDropdownEventArgs e)
        {
            mMenuManager.HandleAfterToolCloseup(sender, e);
        }
        /// <summary>
        /// Exposes mAppState. CleanupForClose moves it from Normal to ShuttingDown, an engine
        /// restart puts it back to Normal, and the exit handler sets Exiting. MainForm_Closing and
        /// MainForm_MdiChildActivate test this value.
        /// </summary>
        public AppState ApplicationState
        {
            get
            {
                return mAppState;
            }
        }
        /// <summary>
        /// Returns mLastAppMode as stored; nothing in this file assigns it.
        /// </summary>
        public AppModes ApplicationMode
        {
            get
            {
                return mLastAppMode;
            }
        }

        // Need ExitApplication event, eventhough application is unloaded with TSAppMgr_Unload.

        private void TSAppMgr_ExitApplication(object sender, System.EventArgs e)
        {
            // The order matters: cleanup and the state change must come before this.Close(),
            // because MainForm_Closing only forces the close through once mAppState is Exiting.
            // When the state is still Normal, CleanupForClose with ExitApplication closes the
            // documents and sets ShuttingDown before this handler sets Exiting.
            IOConfigurationManager.CleanupForShutdown();

            CleanupForClose(CleanupForCloseReason.ExitApplication);

            mAppState = AppState.Exiting;
            ClearAllUndoStacks();

            // Be sure to access the toolbar called OUTSIDE of the event so we don't have
            // references to it when we set it to null
            mMenuManager.CleanupForExitApp();

            // The process exit code is copied from the application manager just before the form is
            // closed.
            System.Environment.ExitCode = mApplicationManager.ExitCode;
            this.Close();
        }

        /// <summary>
        /// Child windows that cancel their own close can leave e.Cancel true. Once the exit handler
        /// has set Exiting, that cancel is cleared so the main form closes anyway; in any other
        /// state e.Cancel is left untouched.
        /// </summary>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The station globals, users and type palettes windows cancel their own close and hide instead; that
            // cancel does not keep the application from exiting.
            if (mAppState == AppState.Exiting)
                e.Cancel = false;
        }

        /// <summary>
        /// shouldStayInApp is true when closing may continue and turns false only when the user
        /// cancels the dialog. Every execution whose run state is not stopped is listed. If there
        /// are none, no dialog is shown and true is returned.
        /// </summary>
        private bool PromptToResolveIncompleteExecutions()
        {
            // Enumerate Executions and build a list of those that are incomplete
            bool shouldStayInApp = true;
            ArrayList incompleteExecutions = new ArrayList();
            foreach (NationalInstruments.TestStand.Interop.API.Execution exec in mApplicationManager.Executions)
            {
                if (mApplicationManager.GetRunState(exec) != NationalInstruments.TestStand.Interop.API.ExecutionRunStates.ExecRunState_Stopped)
                {
                    incompleteExecutions.Add(exec);
                }
            }

            // If the list contains incomplete executions, prompt the user about them
            if (incompleteExecutions.Count > 0)
            {
                using (PromptForIncompleteExesDlg ied = new PromptForIncompleteExesDlg(incompleteExecutions))
                {
                    ied.Font = this.Font; // Apply the current font
                    DialogResult iedRes = ied.ShowDialog(this);
                    // Any dialog result other than Cancel lets the close go on.
                    if (iedRes == DialogResult.Cancel)
                    {
                        shouldStayInApp = false;
                    }
                }
            }
            return shouldStayInApp;
        }

        // This function closed the docs, but does not clean up the references.
        // Used for when profiler is doing work on an open sequence file - we don't want to close the sequence file as well.
        // Instead, just close the gui docs to release our reference to the sequence file, and then let the profiler close the sequence file when its ready.
        private void CloseDocumentsForCleanup()
        {
            // Closes in two passes: execution documents first, then every other DocumentBase
            // child. MdiChildren returns a fresh array on each access, so closing children inside
            // a loop does not disturb it, and the second pass sees only the documents that
            // survived the first. Hidden documents are left as they are. The flag is raised around
            // both passes and painting is held off by DisablePainting.
            mCloseWithoutPromptingToSave = true;
            using (new DisablePainting())
            {
                foreach (Form child in MdiChildren)
                {
                    if (child is ExecutionDocument)
                    {
                        var exeChild = child as DocumentBase;
                        if(exeChild.Visible)
                            exeChild.Close();
                    }
                }

                // now close the sequence files
                foreach (Form child in MdiChildren)
                {
                    // Execution documents were handled by the first pass and are skipped here. A
                    // document that declines to close stays visible, and
                    // PromptToSaveModifiedFilesAndCloseAll counts it afterward.
                    if (child is DocumentBase && (child as ExecutionDocument) == null)
                    {
                        DocumentBase docChild = child as DocumentBase;
                        if (docChild.Visible)
                            docChild.Close();
                    }
                }
            }
            mCloseWithoutPromptingToSave = false;
        }

        /// <summary>
        /// Returns true only when every step passes in turn: the analyzer stop prompt, the save
        /// prompt, the workspace close (skipped for ForCloseAllWindows) and closing all documents
        /// with none left visible. Each step runs only while shouldStayInApp is still true, and as
        /// in CleanupForClose true means the caller may go on closing. A full pass ends with
        /// DoGCNow(false).
        /// </summary>
        public bool PromptToSaveModifiedFilesAndCloseAll(PromptToSaveModifiedFilesDlg.Reason reason)
        {
            bool shouldStayInApp = true;

            // Enumerate files looking for modified ones.
            ArrayList modifiedFiles = new ArrayList();

            if (shouldStayInApp)
            {
                shouldStayInApp = PromptToStopAnalysis(reason);
            }
            
            if (shouldStayInApp)
            {
                // Close All Windows gathers only sequence file documents and leaves the analyzer
                // project and the workspace alone. Every other reason first auto-saves the
                // analyzer project, then gathers all documents except globals and templates, with
                // executions grouped.
                if (reason == PromptToSaveModifiedFilesDlg.Reason.ForCloseAllWindows)
                {
                    GetMainForm().GetModifiedFileHolders(DocTypes.SeqFileDoc, modifiedFiles, false);
                    
                }
                else
                {
                    mAnalyzerSupport.AutoSaveAnalyzerProject();
                    GetMainForm().GetModifiedFileHolders(DocTypes.AllDocsExceptGlobalsAndTemplates, modifiedFiles, true); // Group executions by SeqAndOptions first.

                }

                if (modifiedFiles.Count > 0)
                {
                    // Prompt user to save changed seq files
                    using (PromptToSaveModifiedFilesDlg dlg = new PromptToSaveModifiedFilesDlg(modifiedFiles, reason))
                    {
                        dlg.Font = this.Font; // Apply the current font
                        DialogResult fsaDlgRes = dlg.ShowDialog(this);
                        // Yes saves the files in dlg.mFilesToSave in order and stops at the first
                        // Save that returns false, which refuses the whole close. No closes
                        // without saving, and Cancel refuses the close. Example: with three files
                        // to save, if the second fails, the third is never saved and the method
                        // returns false.
                        if (fsaDlgRes == DialogResult.Yes)
                        {
                            // Call the main form to save the files
                            foreach (ITSFileHolder fileHolder in dlg.mFilesToSave)
                            {
                                if (!fileHolder.Save())
                                {
                                    shouldStayInApp = false;
                                    break;
                                }
                            }
                        }
                        else if (fsaDlgRes == DialogResult.Cancel)
                        {
                            shouldStayInApp = false;
                        }
                    }

                    modifiedFiles.Clear();
                }
            }

            // When CloseCurrentWorkspace reports false, the workspace stays open, no documents are
            // closed and false is returned. If the workspace does close, its dock pane is marked
            // closed as well.
            if (shouldStayInApp && reason != PromptToSaveModifiedFilesDlg.Reason.ForCloseAllWindows)
            {
                // close workspace
                shouldStayInApp = workspacePaneCtrl.CloseCurrentWorkspace(true);
                if (shouldStayInApp)
                {
                    DockablePaneBase dockPane = (DockablePaneBase)dockManager.PaneFromControl(workspacePaneCtrl);
                    dockPane.Closed = true;
                }
            }
            
            if (shouldStayInApp)
            {
                // Save prompts are suppressed here because the dialog above has already settled
                // saving.
                CloseDocumentsForCleanup();

                // but don't close the docs that might be open for seqfiles that couldn't be fully closed (because executions are still using them)
                int docCount = 0;
                foreach (Form child in MdiChildren)
                {
                    if (child is DocumentBase)
                    {
                        DocumentBase myDoc = child as DocumentBase;
                        if (myDoc.Visible)
                        {
                            docCount++; // count all the remaining open mdi children
                        }
                    }
                }

                // Example: if two sequence file documents stay visible because running executions
                // still use their files, docCount is 2 and the method returns false even though
                // every save succeeded.
                if (docCount > 0)
                {
                    // If there are more than 0 docs left open, then they could not be closed and we
                    // return false.
                    shouldStayInApp = false;
                }
            }

            if (shouldStayInApp)
            {
                DoGCNow(false);
            }

            return shouldStayInApp;
        }


        /// <summary>
        /// Maps the reason to a message key for the analyzer pane's confirmation. ForSaveAll, and
        /// any reason not listed, passes null. The pane's answer is returned unchanged, so a false
        /// from ConfirmStopAnalysis stops PromptToSaveModifiedFilesAndCloseAll before any save
        /// prompt appears.
        /// </summary>
        private bool PromptToStopAnalysis(PromptToSaveModifiedFilesDlg.Reason reason)
        {
            string message = null;
            switch (reason)
            {
                case PromptToSaveModifiedFilesDlg.Reason.ForLogout:
                    message = "PROMPT_TO_STOP_ON_LOGOUT_MESSAGE";       
                    break;
                case PromptToSaveModifiedFilesDlg.Reason.ForCloseAllWindows:
                    message = "PROMPT_TO_STOP_ON_CLOSE_ALL_WINDOWS_MESSAGE";    
                    break;
                case PromptToSaveModifiedFilesDlg.Reason.ForShutdown:
                    message = "PROMPT_TO_STOP_ON_EXIT_MESSAGE";      
                    break;
                case PromptToSaveModifiedFilesDlg.Reason.ForSaveAll:
                    // No special prompt handling is required for this case
                    break;
            }

            return mAnalyzerPane.ConfirmStopAnalysis(message);
        }

        // This is where we take care of the user prompt for stopping analysis abd prompting user to save changed files when shutting down.
        // These should only occur once on exit, but will also occur if we are restarting the engine from the analyzer startup page wizard.
        private bool CleanupForClose(CleanupForCloseReason reason)
        {
            // New workers stay blocked for the whole cleanup, and the finally block reopens them
            // only when the close was refused. The exit path, the restart path and a full close
            // all return with AllowNewWorkers false. If the state is not Normal, nothing else
            // runs, true is returned and workers stay blocked.
            AllowNewWorkers = false;

            // Enumerate all pending executions if any, prompt the user for what to do etc...
            bool shouldStayInApp = true;
            try
            {
                if (mAppState == AppState.Normal)
                {
                    // The exit path skips every prompt. It shuts down IO configuration, closes the
                    // remaining visible documents without save prompts, runs DoGCNow, enters
                    // ShuttingDown, disposes cached execution documents and returns true through
                    // the finally block.
                    if (reason == CleanupForCloseReason.ExitApplication)
                    {
                        // Closes seq files opened for data and closes execution documents
                        IOConfigurationManager.CleanupForShutdown();

                        // but don't close the docs that might be open for seqfiles that couldn't be fully closed (because executions are still using them)
                        CloseDocumentsForCleanup();
                        DoGCNow(false);

                        // Set to shutting down app state so execution docks won't prompt save changes for unused files on cleanup.
                        mAppState = AppState.ShuttingDown;
                        ExecutionDocument.DisposeCachedDocuments();

                        return true;
                    }

                    // Write the last used workspace path to engine settings
                    if (workspacePaneCtrl.FileHolder != null && workspacePaneCtrl.FileHolder.FileObject != null)
                    {
                        // Stores the loaded workspace file's path in the engine's
                        // LastWorkspacePath, or an empty string when no workspace file object
                        // exists. This happens before any prompt, so the value is written even if
                        // the user later cancels.
                        GetTSEngine ().LastWorkspacePath = workspacePaneCtrl.FileHolder.FileObject.Path;
                    }
                    else
                    {
                        GetTSEngine().LastWorkspacePath = "";
                    }

                    if (shouldStayInApp)
                    {
                        // Unfinished executions are settled before any files are saved, so a
                        // Cancel here stops the close before a save dialog appears.
                        shouldStayInApp = PromptToResolveIncompleteExecutions();
                    }

                    if (shouldStayInApp)
                    {
                        shouldStayInApp = PromptToSaveModifiedFilesAndCloseAll(PromptToSaveModifiedFilesDlg.Reason.ForShutdown);
                    }

                    if (shouldStayInApp)
                    {
                        // The layout is saved only after both prompts pass, so a cancelled close
                        // leaves the saved layout unchanged.
                        mLayoutManager.SaveCurrentLayout();

                        mAppState = AppState.ShuttingDown;

                        ExecutionDocument.DisposeCachedDocuments();

                        // A restart returns right after the layout save and cache disposal, with
                        // the state back at Normal and without calling the application manager.
                        // Every other reason goes on to call mApplicationManager.Shutdown().
                        if (reason == CleanupForCloseReason.RestartingEngine)
                        {
                            // Set the app state back to normal because we're not exiting
                            mAppState = AppState.Normal;
                            return true;
                        }

                        // ApplicationMgr.Shutdown() will tell us to exit or not.
                        // Even it it tells us to not exit, we've done layout and the docks are gone.
                        
                        if (!mApplicationManager.Shutdown() && reason == CleanupForCloseReason.ExitApplication)
                        {
                            shouldStayInApp = false;
                        }


                    }

                }
            }
            finally
            {
                AllowNewWorkers = !shouldStayInApp;
            }
            return shouldStayInApp;
        }

        /// <summary>
        /// Wait requests from the application manager can nest, so a counter tracks them. The
        /// cursor is saved and switched to the wait cursor only on the first show, and restored
        /// only when the count falls back to zero. Example: show, show, hide leaves the count at 1
        /// with the wait cursor still on; the next hide restores the saved cursor.
        /// </summary>
        private void TSAppMgr_Wait(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_WaitEvent e)
        {
            if (e.showWait)
            {
                if (mTSAppMgr_Wait_Count == 0)
                {
                    mPreviousCursorBefore_TSAppMgr_Wait = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                }
                mTSAppMgr_Wait_Count++;
            }
            else
            {
                mTSAppMgr_Wait_Count--;

                if (mTSAppMgr_Wait_Count == 0)
                {
                    Cursor.Current = mPreviousCursorBefore_TSAppMgr_Wait;
                }
            }
        }

        private void mApplicationManager_DisplayReport(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplayReportEvent e)
        {
        }

        /// <summary>
        /// The window is brought forward only for a breakpoint or run-time-error stop, and only
        /// when mActivateApplicationEnabled is set. An execution that already has a document gets
        /// deferred activation through DoOptimizedMdiChildActivate. Otherwise a new document is
        /// obtained from ExecutionDocument and parented to this form.
        /// </summary>
        private void TSAppMgr_DisplayExecution(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplayExecutionEvent e)
        {
            if ((e.reason == NationalInstruments.TestStand.Interop.UI.ExecutionDisplayReasons.ExecutionDisplayReason_Breakpoint) ||
                (e.reason == NationalInstruments.TestStand.Interop.UI.ExecutionDisplayReasons.ExecutionDisplayReason_BreakOnRunTimeError))
            {
                if (mActivateApplicationEnabled)
                    this.Activate();
            }

            ExecutionDocument existingDocument;

            existingDocument = FindExecutionForm(e.exec);

            if (existingDocument == null)
            {
                // When the config option is on and the execution's StartCount is 0, completed
                // executions are closed through the application manager's command before the new
                // document opens. The command runs only if it is currently enabled.
                if ((e.reason == NationalInstruments.TestStand.Interop.UI.ExecutionDisplayReasons.ExecutionDisplayReason_NewExecution) &&
                    mConfigFile.CloseCompletedExecutionsOnExecutionStart &&
                    (e.exec.StartCount == 0))
                {
                    NationalInstruments.TestStand.Interop.UI.Command cmd;
                    cmd = mApplicationManager.GetCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.CommandKind_CloseCompletedExecutions, 0);
                    if (cmd.Enabled)
                        cmd.Execute(true);
                }

                // When GDI or user resources are below cMinimumResourcesNeededForOpenDocument, no
                // document is opened. Tracing is switched off and a message is shown with the
                // execution's display name put in place of %1.
                if (CheckGDIAndUserResources(cMinimumResourcesNeededForOpenDocument, true))
                {
                    existingDocument = ExecutionDocument.GetNewDocumentUsingCachedIfPossible(e.exec);
                    existingDocument.MdiParent = this;
                    existingDocument.Show();
                }
                else
                {
                    //This is a failsafe because the user cannot close anything out due to not having resources.  The BeforeSingleStepRunBegin handler
                    // in ExecutionViewMgrSupport.cs will actually prevent stepping until the user closes something
                    e.exec.TracingDisabled = true;

                    string message = RString("ERR_DESCR", "LOW_GDI_OR_USER_RESOURCES_FOR_EXECUTION");
                    message = message.Replace("%1", e.exec.DisplayName);
                    MsgBox(message);
                }
            }
            else
            {
                DoOptimizedMdiChildActivate(existingDocument);
            }
        }

        /// <summary>
        /// Delegates to the Id overload, so the match is made on the execution's Id.
        /// </summary>
        public ExecutionDocument FindExecutionForm(NationalInstruments.TestStand.Interop.API.Execution exec)
        {
            return FindExecutionForm(exec.Id);
        }

        /// <summary>
        /// Scans the MDI children in order and returns the first execution document whose view
        /// manager's execution has this Id, or null if none matches.
        /// </summary>
        public ExecutionDocument FindExecutionForm(int executionId)
        {
            foreach (Form form in MdiChildren)
            {
                ExecutionDocument execDoc = form as ExecutionDocument;
                if (execDoc != null)
                {
                    if (execDoc.mExecutionViewManager.Execution.Id == executionId)
                    {
                        return execDoc;
                    }
                }
            }
            return null;
        }

        public SequenceFileDocument FindSequenceFileForm(NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile)
        {
            return FindSequenceFileForm(sequenceFile.Id);
        }

        /// <summary>
        /// An empty path returns null without touching the engine. Otherwise the engine is asked
        /// for the file only to learn its Id, the document is looked up by that Id, and the
        /// reference is released again. A null from GetSequenceFileEx also yields null.
        /// </summary>
        public SequenceFileDocument FindSequenceFileForm(string sequenceFilePath)
        {
            SequenceFileDocument existingDocument = null;
            if (sequenceFilePath.Length > 0)
            {
                NationalInstruments.TestStand.Interop.API.SequenceFile seqFile = Engine.GetSequenceFileEx(sequenceFilePath, 512, NationalInstruments.TestStand.Interop.API.TypeConflictHandlerTypes.ConflictHandler_Error);
                if (seqFile != null)
                {
                    existingDocument = FindSequenceFileForm(seqFile);
                    Engine.ReleaseSequenceFileEx(seqFile, 0);
                }

            }
            return existingDocument;
        }

        /// <summary>
        /// Documents with no sequence file loaded are skipped, and the first document whose file Id
        /// matches is returned.
        /// </summary>
        public SequenceFileDocument FindSequenceFileForm(int sequenceFileId)
        {
            foreach (Form form in MdiChildren)
            {
                SequenceFileDocument seqFileDoc = form as SequenceFileDocument;
                if (seqFileDoc != null)
                {
                    if (seqFileDoc.SequenceFile != null)
                    {
                        if (seqFileDoc.SequenceFile.Id == sequenceFileId)
                        {
                            return seqFileDoc;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects file Ids in MdiChildren order, skipping documents with no sequence file. With
        /// no such documents the list is empty rather than null.
        /// </summary>
        public List<int> GetAllSequenceFileFormIds()
        {
            var ids = new List<int>();
            foreach (Form form in MdiChildren)
            {
                SequenceFileDocument seqFileDoc = form as SequenceFileDocument;
                if (seqFileDoc != null)
                {
                    if (seqFileDoc.SequenceFile != null)
                    {
                        ids.Add(seqFileDoc.SequenceFile.Id);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// On each tick, mMenuManager updates all visible tools.
        /// </summary>
        private void toolBarUpdateTimer_Tick(object sender, EventArgs e)
        {
            mMenuManager.UpdateTools_AllVisible();
        }

        /// <summary>
        /// The timer stops itself first, so each Start yields a single refresh. The globals file's
        /// views are refreshed first, then every sequence file document, both forcing a re-read
        /// from disk.
        /// </summary>
        private void mRefreshTimer_Tick(object sender, EventArgs e)
        {
            mRefreshTimer.Stop();

            // Refresh all documents that are affected by the file change.
            RefreshViewsWithThisFile(Engine.GlobalsFile, null, RefreshInfoFlags.ForceReadFromDisk);
            RefreshViews(DocTypes.SeqFileDoc, null, RefreshInfoFlags.ForceReadFromDisk);
        }

        /// <summary>
        /// Does nothing when there are no dock areas; otherwise the first dock area is activated.
        /// MainForm_MdiChildActivate calls this when no document is active.
        /// </summary>
        private void MakeSureADockingPaneHasFocus()
        {
            if (dockManager.DockAreas.Count > 0)
            {
                dockManager.DockAreas[0].Activate();
            }
        }

        /// <summary>
        /// Binds status bar panes by name to whichever source fits the active document: its
        /// sequence file view manager, its execution view manager, or the application manager when
        /// neither kind of document is active. Each branch then ends with one ShowPanes call naming
        /// the panes for that case.
        /// </summary>
        public void UpdateStatusBar()
        {
            NationalInstruments.TestStand.Interop.UI.Ax.AxStatusBar axStatusBar = statusBarCtrl.statusBar;
            NationalInstruments.TestStand.Interop.UI.StatusBarPanes  panes;

            panes = axStatusBar.Panes;

            if (ActiveMdiChild is SequenceFileDocument)
            {
                NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr axSeqFileView;
                axSeqFileView = (NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr)((SequenceFileDocument)ActiveMdiChild).mSeqFileMgr;

                // If the document has no view manager, neither the bindings nor the pane list
                // change, so the bar keeps its previous layout.
                if (axSeqFileView != null)
                {
                    axSeqFileView.ConnectCaption(panes["EngineEnvironment"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_EngineEnvironment, false).LongName = false;
                    axSeqFileView.ConnectCaption(panes["ProcessModel"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_CurrentProcessModelFile, false).LongName = false;
                    axSeqFileView.ConnectCaption(panes["SelectedTests"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_SelectedSteps, false);
                    axSeqFileView.ConnectCaption(panes["NumberOfTests"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_NumberOfSteps, false);

                    axStatusBar.ShowPanes("User, EngineEnvironment, ProcessModel, SelectedTests, NumberOfTests");
                }
            }
            else if (ActiveMdiChild is ExecutionDocument)
            {
                ExecutionDocument execDoc = ActiveMdiChild as ExecutionDocument;
                NationalInstruments.TestStand.Interop.UI.Ax.AxExecutionViewMgr axExecView = execDoc.mExecutionViewManager;
                axExecView.ConnectCaption(panes["EngineEnvironment"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_EngineEnvironment, false).LongName = false;
                axExecView.ConnectCaption(panes["ProcessModel"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_CurrentProcessModelFile, false).LongName = false;
                axExecView.ConnectCaption(panes["SelectedTests"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_SelectedSteps, false);
                axExecView.ConnectCaption(panes["NumberOfTests"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_NumberOfSteps, false);
                // Only the ReportLocation binding passes true as its last argument.
                // ProgressPercent is bound twice, to a text caption and to a numeric source.
                axExecView.ConnectCaption(panes["ReportLocation"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_ReportLocation, true);
                axExecView.ConnectCaption(panes["ProgressText"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_ProgressText, false);
                axExecView.ConnectCaption(panes["ProgressPercent"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_ProgressPercent, false);
                axExecView.ConnectNumeric(panes["ProgressPercent"], NationalInstruments.TestStand.Interop.UI.Support.NumericSources.NumericSource_ProgressPercent);

                // The pane list follows the active view: the report view adds the report location,
                // the steps view adds selection and step counts, and any other view shows progress
                // only.
                if (execDoc.ReportViewActive)
                {
                    axStatusBar.ShowPanes("User, EngineEnvironment, ProcessModel, ReportLocation, ProgressText, ProgressPercent");
                }
                else if (execDoc.StepsViewActive)
                {
                    axStatusBar.ShowPanes("User, EngineEnvironment, ProcessModel, SelectedTests, NumberOfTests, ProgressText, ProgressPercent");
                }
                else
                {
                    axStatusBar.ShowPanes("User, EngineEnvironment, ProcessModel, ProgressText, ProgressPercent");
                }
            }
            else
            {
                mApplicationManager.ConnectCaption(panes["EngineEnvironment"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_EngineEnvironment, false).LongName = false;
                mApplicationManager.ConnectCaption(panes["ProcessModel"], NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.CaptionSource_CurrentProcessModelFile, false).LongName = false;
                axStatusBar.ShowPanes("User, EngineEnvironment, ProcessModel");
            }
        }

        /// <summary>
        /// Fires once after the last DoOptimizedMdiChildActivate call. The stored child is
        /// activated only if it is not disposed, is visible and still has an MDI parent, since it
        /// may have changed during the delay. The pending reference is cleared in every case.
        /// </summary>
        private void mMdiChildActivateTimer_Tick(object sender, EventArgs e)
        {
            mMdiChildActivateTimer.Stop();

            if (_pendingMdiChildToActivate != null && !_pendingMdiChildToActivate.IsDisposed && _pendingMdiChildToActivate.Visible && _pendingMdiChildToActivate.MdiParent != null)
            {
                _pendingMdiChildToActivate.Activate();
            }
            _pendingMdiChildToActivate = null;
        }

        /// <summary>
        /// Restarting the timer on each call means only the last child requested before the timer
        /// fires is activated. Example: calls for documents A, B and C in quick succession end with
        /// only C activated.
        /// </summary>
        public void DoOptimizedMdiChildActivate(DocumentBase mdiChild)
        {
            mMdiChildActivateTimer.Stop();

            _pendingMdiChildToActivate = mdiChild;

            mMdiChildActivateTimer.Start();
        }


        /// <summary>
        /// While exiting, the tool, layout, selection, status bar, undo and pane updates are
        /// skipped, but the focus handling below still runs. With no active document the
        /// application manager gets a null undo stack; otherwise it uses the document's own undo
        /// stack.
        /// </summary>
        private void MainForm_MdiChildActivate(object sender, System.EventArgs e)
        {
            if (mAppState != AppState.Exiting)
            {
                mMenuManager.UpdateTools_AllVisible();
                mLayoutManager.UpdateLayoutForDocumentActivate(ActiveMdiChild);
                DocumentBase child = ActiveMdiChild as DocumentBase;
                mSelectionStateManager.ActiveDocument = child;
                UpdateStatusBar();
                if (child == null)
                {
                    mApplicationManager.UndoStack = null; // the App handles NULL correctly and disables its undo tool.
                }
                else
                {
                    mApplicationManager.UndoStack = child.UndoStack;
                }

                stepInsertPaneCtrl.UpdateOnActiveMDIWindowOrFileOfWindowChanged();

                mAnalyzerPane.NotifyActiveMDIWindowChanged();
            }

            // With no document left, focus moves to a docking pane; otherwise the active document
            // becomes the form's active control.
            if (ActiveMdiChild == null)
            {
                MakeSureADockingPaneHasFocus();
            }
            else
            {
                this.ActiveControl = ActiveMdiChild;
            }
        }

        #endregion

        /// <summary>
        /// Only the workspace pane's close button is intercepted, and only while the
        /// close-workspace tool is enabled. Yes closes the workspace and lets the pane close. No
        /// lets the pane close with the workspace still open. Cancel, the default button, keeps the
        /// pane open.
        /// </summary>
        private void dockManager_BeforePaneButtonClick(object sender, CancelablePaneButtonEventArgs e)
        {
            // Check for special close implementation.
            if (e.Button == PaneButton.Close)
            {
                DockableControlPane pane = e.Pane as DockableControlPane;

                if ((pane != null) && (pane.Control == workspacePaneCtrl) && NonCommandToolShouldBeEnabled("CLOSE_WORKSPACE_FILE"))
                {
                    DialogResult dialogResult;

                    dialogResult = MsgBox(RString("SEQEDIT_DIALOGS", "PROMPT_TO_CLOSE_WORKSPACE_ON_PANE_CLOSE"), RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);

                    if (dialogResult == DialogResult.Yes)
                    {
                        workspacePaneCtrl.CloseCurrentWorkspace(false);
                    }
                    else if (dialogResult == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// After any pane's close button is clicked, the dynamic panes within that pane are
        /// removed.
        /// </summary>
        private void dockManager_AfterPaneButtonClick(object sender, PaneButtonEventArgs e)
        {
            // Check for special close implementation.
            if (e.Button == PaneButton.Close)
            {
                CloseDynamicPanesInGroup(e.Pane);
            }
        }

        /// <summary>
        /// Walks the pane tree: a dynamic control pane is removed, a group is searched recursively,
        /// and any other control pane is left alone. Indexes run from last to first because removal
        /// can shrink group.Panes, and the Count test ends the loop if the group empties. Example:
        /// a group of three panes is visited at indexes 2, 1 and 0, so removing index 2 never
        /// shifts a pane still to be visited.
        /// </summary>
        private void CloseDynamicPanesInGroup(DockablePaneBase pane)
        {
            DockableControlPane controlPane = pane as DockableControlPane;
            if ((controlPane != null) && controlPane.IsDynamic)
            {
                RemoveDynamicPane(controlPane, true);
            }
            else
            {
                DockableGroupPane group = pane as DockableGroupPane;
                if (group != null)
                {
                    for (int index = group.Panes.Count - 1; ((group.Panes.Count > 0) && (index >= 0)); index--)
                    {
                        DockablePaneBase paneInGroup = group.Panes[index];
                        CloseDynamicPanesInGroup(paneInGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Before a group is redocked, the dynamic pane to follow is stored in
        /// mDynamicPaneChangingLocation and the selection flag is discarded.
        /// dockManager_AfterDockChange then moves the other dynamic panes to match it and clears
        /// the field.
        /// </summary>
        private void dockManager_BeforeDockChange(object sender, BeforeDockChangeEventArgs e)
        {
            DockableGroupPane groupPane = e.Pane as DockableGroupPane;
            if (groupPane != null)
            {
                mDynamicPaneChangingLocation = GetSelectedDynamicPaneIfThereIsOne(groupPane, out bool isSelected);
            }
        }

        private void dockManager_AfterDockChange(object sender, PaneEventArgs e)
        {
            if (mDynamicPaneChangingLocation != null)
            {
                UpdateAllDynamicPanesToMatchActiveDynamicPaneDockLocation(mDynamicPaneChangingLocation);
                mDynamicPaneChangingLocation = null;
            }
        }

        /// <summary>
        /// Makes the same capture as dockManager_BeforeDockChange, for a switch between docked and
        /// floating.
        /// </summary>
        private void dockManager_BeforeToggleDockState(object sender, CancelablePaneEventArgs e)
        {
            DockableGroupPane groupPane = e.Pane as DockableGroupPane;
            if (groupPane != null)
            {
                mDynamicPaneChangingLocation = GetSelectedDynamicPaneIfThereIsOne(groupPane, out bool isSelected);
            }
        }

        /// <summary>
        /// A dynamic control pane that toggled by itself becomes the pane to match. A group pane
        /// captured beforehand is applied as well, and the field is cleared.
        /// </summary>
        private void dockManager_AfterToggleDockState(object sender, PaneEventArgs e)
        {
            DockableControlPane controlPane = e.Pane as DockableControlPane;
            if ((controlPane != null) && controlPane.IsDynamic)
            {
                UpdateAllDynamicPanesToMatchActiveDynamicPaneDockLocation(controlPane);
            }

            if (mDynamicPaneChangingLocation != null)
            {
                UpdateAllDynamicPanesToMatchActiveDynamicPaneDockLocation(mDynamicPaneChangingLocation);
                mDynamicPaneChangingLocation = null;
            }
        }

        // Function to find a 'selected dynamic control pane' if one exists under the supplied group pane. Returns true it is isSelected is a selected pane.
        // If a dynamic pane exists but is not selected, it is still returned, but isSelected is false.
        private DockableControlPane GetSelectedDynamicPaneIfThereIsOne(DockableGroupPane groupPane, out bool isSelected)
        {
            // The search is depth first in pane order and stops at the first selected dynamic
            // pane. Without one, the result is whatever the last dynamic pane or nested group
            // examined produced, which is null for a subgroup that holds no dynamic pane.
            DockableControlPane activePane = null;
            isSelected = false;
            foreach (DockablePaneBase paneInGroup in groupPane.Panes)
            {
                DockableControlPane controlPane = paneInGroup as DockableControlPane;
                if ((controlPane != null) && controlPane.IsDynamic)
                {
                    activePane = controlPane;
                    isSelected = activePane.IsSelectedTab;
                    if (isSelected)
                    {
                        return activePane;
                    }
                }
                else
                {
                    DockableGroupPane group = paneInGroup as DockableGroupPane;
                    if (group != null)
                    {
                        activePane = GetSelectedDynamicPaneIfThereIsOne(group, out isSelected);
                        if ((activePane != null) && isSelected)
                        {
                            return activePane;
                        }
                    }
                }
            }
            return activePane;
        }

        /// <summary>
        /// Compares each dynamic pane's dock area with the active pane's. If the active pane
        /// floats, docked dynamic panes in other areas are gathered and floated in a cascade, while
        /// panes already floating elsewhere stay put. If the active pane is docked, each other
        /// dynamic pane is moved straight into the active pane's parent group. The active pane is
        /// activated last, after all moves.
        /// </summary>
        private void UpdateAllDynamicPanesToMatchActiveDynamicPaneDockLocation(DockableControlPane activePane)
        {
            List<DockableControlPane> floatingPanes = new List<DockableControlPane>();
            DockAreaPane activeDock = activePane.DockAreaPane;
            for (int i = 0; i < dockManager.ControlPanes.Count; i++)
            {
                DockableControlPane dockPane = dockManager.ControlPanes[i];
                if (dockPane.IsDynamic && (dockPane.DockAreaPane != activeDock))
                {
                    if (activeDock.DockedState == DockedState.Floating)
                    {
                        if (dockPane.DockedState != DockedState.Floating)
                        {
                            floatingPanes.Add(dockPane);
                        }
                    }
                    else
                    {
                        // Since these are dynamic site views that mimic tabs, we can just move them to the desired dock in memory without any actions. The active pane tells us the desired dock location.
                        // Changing the DockedLocation property of the pane that corresponds to the dynamic site view will cause the move to happen asynchronously. Changing the DockedLocation
                        // property also does not provide the proper parent of either the active pane or the original field layout pane (we need that info to move the view in memory). 
                        // It also changes the location to match the user dragged location and will not make the pane active if the dynamic site view isn't already the active tab.

                        // Manually move the containing control to the correct dock and remove the original parent pane
                        dockPane.Parent.Panes.Remove(dockPane);
                        activePane.Parent.Panes.Add(dockPane);
                    }
                }
            }
            CascadeFloatingDynamicPanes(floatingPanes, activePane);
            activePane.Activate();
        }

        /// <summary>
        /// The start point is a copy of the active pane's floating location (a Point struct), so
        /// offsetting it does not move the active pane. It begins kCascadeAmount times the count up
        /// and to the left, then steps down and to the right by kCascadeAmount per pane, each
        /// floated at the active pane's size. Example: two panes with the active pane at (500, 400)
        /// float at (434, 334) and (467, 367). An empty list does nothing.
        /// </summary>
        private void CascadeFloatingDynamicPanes(List<DockableControlPane> floatingPanes, DockableControlPane activeFloatingDynamicPane)
        {
            const int kCascadeAmount = 33;      //The amount in pixels we wish to cascade panes. Make this 0 to practically remove the cascade.
            System.Drawing.Point FloatingLocation = activeFloatingDynamicPane.DockAreaPane.FloatingLocation;
            FloatingLocation.Offset(-kCascadeAmount * floatingPanes.Count, -kCascadeAmount * floatingPanes.Count);

            for (int i = 0; i < floatingPanes.Count; i++)
            {
                DockableControlPane floatingPane = floatingPanes[i];
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(FloatingLocation, activeFloatingDynamicPane.ActualSize);
                floatingPane.Float(false, rect);
                FloatingLocation.Offset(kCascadeAmount, kCascadeAmount);
            }
        }

        // *****************************************************************************
        // Functions for displaying exceptions or IVI messages.
        // *****************************************************************************
        public static void DisplayException(Exception exception)
        {
            // Passes a null owner; the two-argument overload does the work.
            DisplayException(null, exception);
        }

        /// <summary>
        /// Does nothing until sMainForm is set. Otherwise the owner, engine and exception go to the
        /// MiscUtil display helper. The error-code overloads follow the same rule.
        /// </summary>
        public static void DisplayException(IWin32Window owner, Exception exception)
        {
            // Pass the Exception to the Application Manager for disaplay.
            if (sMainForm != null)
            {
                NationalInstruments.TestStand.TSUtils.MiscUtil.DisplayException(owner, GetTSEngine(), exception);
            }
        }

        public static void DisplayException(int errorCode, string message, string source)
        {
            DisplayException(null, errorCode, message, source);
        }

        public static void DisplayException(IWin32Window owner, int errorCode, string message, string source)
        {
            // Display an message for the exception.
            if (sMainForm != null)
            {
                NationalInstruments.TestStand.TSUtils.MiscUtil.DisplayException(owner, GetTSEngine(), errorCode, message, source);
            }
        }

        /// <summary>
        /// The shorter MsgBox overloads fill in the resource caption, an OK button, the Asterisk
        /// icon unless one is given, and the first button as default, then call MessageBox.Show.
        /// </summary>
        public static DialogResult MsgBox(string msgText)
        {
            return MsgBox(msgText, MessageBoxIcon.Asterisk);
        }
        public static DialogResult MsgBox(string msgText, MessageBoxIcon icon)
        {
            string caption = RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");
            return MsgBox(msgText, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult MsgBox(string msgText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            return MessageBox.Show(msgText, caption, buttons, icon, defButton);
        }
    }
}
