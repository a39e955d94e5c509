/*
 * Manages the sequence editor's MDI document windows and the panes that sit beside them. It opens
 * sequence files, a single workspace and a single analyzer project chosen in the engine's file
 * dialog, and it keeps the title bar in step with the execution mode stored in mLastAppMode. When
 * the form is activated, a callback queued with BeginInvoke reloads files changed on disk and
 * refreshes documents whose read-only state differs. RefreshAllViews, RefreshViews and
 * RefreshViewsWithThisFile all go through NotifyDocuments, which runs one NotifyDoc_* handler per
 * matching document and then on the workspace and template panes. Other members place floating
 * sweep-loop panes and find the file holder for a path or file id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using TsAx = NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSDotNetUIControls;
using DragonNet.WndPropertyPanel;


namespace SeqEdit
{
    /// <summary>
    /// MainForm is the main form of the application.
    /// </summary>
    public partial class MainForm : Form, ITSAppWithworkers, ITSApplication
    {
        /// <summary>
        /// Walks MdiChildren in order and keeps only SequenceFileDocument forms. The result is
        /// empty rather than null when none are open, and because it is an untyped ArrayList,
        /// callers must cast each element.
        /// </summary>
        public ArrayList GetAllSeqFileDocs()
        {
            ArrayList allSeqDocs = new ArrayList();
            foreach (Form frm in MdiChildren)
                if (frm is SequenceFileDocument)
                    allSeqDocs.Add(frm);
            return allSeqDocs;
        }

        // Helper function to clear all the undo stacks
        private void ClearAllUndoStacks()
        {
            // Only children derived from DocumentBase have an undo stack. Other forms are skipped,
            // and a DocumentBase whose UndoStack is null is left alone.
            foreach (Form childForm in MdiChildren)
            {
                if (childForm is DocumentBase)
                {
                    DocumentBase docBase = childForm as DocumentBase;
                    if (docBase != null && docBase.UndoStack != null)
                    {
                        docBase.UndoStack.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// The mode is picked by the order of the tests below. With 1 paused and 0 running
        /// executions the result is Break, even if a login is running. With 0 incomplete executions
        /// it is Edit. Login and Logout are reached only when incomplete executions exist and the
        /// Break test failed, and Run covers everything else.
        /// </summary>
        private void CheckForAppModeChange()
        {
            AppModes appMode;
            if (mApplicationManager.Executions.NumPaused > 0 && mApplicationManager.Executions.NumRunning == 0)
                appMode = AppModes.Break;
            else if (mApplicationManager.Executions.NumIncomplete == 0)
                appMode = AppModes.Edit;
            else if (mApplicationManager.LoginRunning)
                appMode = AppModes.Login;
            else if (mApplicationManager.LogoutRunning)
                appMode = AppModes.Logout;
            else
                appMode = AppModes.Run;

            // Only a real transition updates mLastAppMode and calls UpdateOnAppModeChanged.
            // Repeated calls with the same execution counts leave the timer and the title
            // untouched.
            if (mLastAppMode != appMode)
            {
                mLastAppMode = appMode;
                UpdateOnAppModeChanged();
            }
        }

        private void UpdateOnAppModeChanged() // called when the app mode has changed
        {
            // Stopping and then starting mRefreshTimer restarts it from this mode change.
            mRefreshTimer.Stop();
            mRefreshTimer.Start();
            // UpdateTitle reads mLastAppMode, so it must run after the field has been assigned, as
            // CheckForAppModeChange does.
            UpdateTitle();
        }

        /// <summary>
        /// Maps mLastAppMode to a localized label from the SEQEDIT_MAINFORM resources. A mode with
        /// no case returns an empty string, so the title's %1 placeholder is then simply removed.
        /// </summary>
        private string GetAppModeString()
        {
            string msg = "";

            switch (mLastAppMode)
            {
                case AppModes.Break:
                    msg = RString("SEQEDIT_MAINFORM", "BREAK_MODE");
                    break;
                case AppModes.Edit:
                    msg = RString("SEQEDIT_MAINFORM", "EDIT_MODE");
                    break;
                case AppModes.Login:
                    msg = RString("SEQEDIT_MAINFORM", "LOGIN_MODE");
                    break;
                case AppModes.Logout:
                    msg = RString("SEQEDIT_MAINFORM", "LOGOUT_MODE");
                    break;
                case AppModes.Run:
                    msg = RString("SEQEDIT_MAINFORM", "RUN_MODE");
                    break;
                default:
                    break;
            }

            return msg;
        }

        private void UpdateTitle()
        {
            // The resource key depends on process bitness, so a 64-bit process reads MAIN_TITLE_64
            // and a 32-bit one reads MAIN_TITLE_32. The %1 in that text is replaced with the
            // current mode label.
            string title = RString("SEQEDIT_MAINFORM", System.Environment.Is64BitProcess ? "MAIN_TITLE_64" : "MAIN_TITLE_32");
            title = title.Replace("%1", GetAppModeString());
            Text = title;
        }

        /// <summary>
        /// Returns the Boolean result of Engine.DisplayFileDialog and converts the returned paths
        /// array into a list. selectedPaths is filled even when the result is false, so callers
        /// must test the return value first, as DoOpenFileTool does.
        /// </summary>
        private bool DisplayOpenFileDialog(out List<string> selectedPaths)
        {
            // Display file dialog
            const int kOFN_ALLOWMULTISELECT = 0x00000200;
            const int kOFN_FILEMUSTEXIST = 0x00001000;
            const int kOFN_HIDEREADONLY = 0x00000004;
            int dialogOptions = 3203;
            // The three flags OR together to 0x200 | 0x1000 | 0x4 = 0x1204, that is 4612. This
            // allows multiple selection, requires that each file exists and hides the read-only
            // checkbox.
            int win32Flags = kOFN_ALLOWMULTISELECT | kOFN_FILEMUSTEXIST | kOFN_HIDEREADONLY;

            string filter = "";
            // Each filter entry is a description followed by a pattern, with '|' between all
            // parts. The first entry must stay exactly as written, as its trailing comment says,
            // while the later descriptions come from localized resources.
            filter += "NI_TESTSTAND_ALL_FILES (*.seq;*.tsw;*.tsaproj)|*.seq;*.tsw;*.tsaproj|"; // This is a magic string that is lookedup and resolved by TestStand runtime ,It cannot be localized

            filter = filter + RString("COMMON_DLG", "SEQUENCE_FILES") + " (*.seq)|*.seq|";
            filter = filter + RString("COMMON_DLG", "WORKSPACE_FILES") + " (*.tsw)|*.tsw|";
            filter = filter + RString("ANALYZER_UI_COMMON", "FILE_DIALOG_PROJECT_FILES") + "|*.tsaproj|";
            filter = filter + RString("COMMON_DLG", "ALL_FILES") + " (*.*)|*.*|";
            // After this append the filter string ends in "||", following the final "*.*|" entry.
            filter += "|";

            string defaultExt = "";

            // Type.Missing stands in for the optional COM arguments passed by ref, so the dialog
            // uses its own defaults for the filter index and directory history.
            object fileFilterIndex = Type.Missing;
            object directoryHistoryList = Type.Missing;
            bool result = Engine.DisplayFileDialog("", "", "", out string[] paths, out string[] absolutePaths,
                dialogOptions, defaultExt, win32Flags, filter, null, ref fileFilterIndex, ref directoryHistoryList);
            selectedPaths = new List<string>(paths);
            return result;
        }

        /// <summary>
        /// Sorts the selected paths into sequence files, at most one workspace and at most one
        /// analyzer project. Any path that is not detected as a sequence file and has neither a
        /// .tsw nor a .tsaproj extension still goes to the sequence file list, so unknown files are
        /// handed to OpenSequenceFile as well.
        /// </summary>
        private void OpenFiles(List<string> pathsToOpen)
        {
            bool foundWorkspace = false;
            bool foundAnalyzerProject = false;
            bool hasMultipleWorkspaces = false;
            bool hasMultipleAnalyzerProjects = false;
            List<string> seqPaths = new List<string>();
            string workspacePathToOpen = null;
            string analyzerProjectPathToOpen = null;
            foreach (string path in pathsToOpen)
            {
                FileInformation fileInfo = Engine.GetFileInformation(path);
                if (fileInfo.IsSequenceFile)
                {
                    seqPaths.Add(path);
                }
                else
                {
                    if (TSPath.HasExtension(path, "tsw"))
                    {
                        // The duplicate flag takes the old found flag before that flag is set.
                        // Example: for a.tsw, b.tsw and c.tsw, a.tsw is recorded, b.tsw sets
                        // hasMultipleWorkspaces to true, and the flag stays true because
                        // foundWorkspace never resets. Only a.tsw is opened.
                        hasMultipleWorkspaces = foundWorkspace;
                        foundWorkspace = true;
                        if (!hasMultipleWorkspaces)
                            workspacePathToOpen = path;
                    }
                    else if (TSPath.HasExtension(path, "tsaproj"))
                    {
                        // This uses the same first-one-wins tracking as the workspace branch,
                        // applied to .tsaproj files.
                        hasMultipleAnalyzerProjects = foundAnalyzerProject;
                        foundAnalyzerProject = true;
                        if (!hasMultipleAnalyzerProjects)
                            analyzerProjectPathToOpen = path;
                    }
                    else
                    {
                        seqPaths.Add(path);
                    }
                }
            }

            // If any files have more than one workspace or analyzer project, display message informing the user we won't be able to open it all at once
            if (hasMultipleAnalyzerProjects || hasMultipleWorkspaces)
            {
                // The notice appears before anything opens. The first workspace and the first
                // analyzer project in selection order are still opened afterwards.
                MsgBox(RString("SEQEDIT_DIALOGS", "CANT_OPEN_MULTIPLE_WORKSPACES_OR_ANALYZER_PROJECTS"), MessageBoxIcon.Asterisk);
            }

            DoGCNow(false);

            // Opening order is the workspace, then the analyzer project, then the sequence files.
            // The workspace pane is brought into view only when OpenWorkspaceFile reports success.
            if (workspacePathToOpen != null)
            {
                if (workspacePaneCtrl.OpenWorkspaceFile(workspacePathToOpen))
                {
                    OnViewDockablePane(workspacePaneCtrl);
                }
            }

            if (analyzerProjectPathToOpen != null)
                OpenAnalyzerDocument(analyzerProjectPathToOpen);

            // Open the SequenceFiles
            foreach (string path in seqPaths)
                mApplicationManager.OpenSequenceFile(path);
        }

        // Prompt for File and then open it.
        private void DoOpenFileTool()
        {
            // When the dialog returns false, the user has cancelled and nothing is opened.
            if (DisplayOpenFileDialog(out List<string> pathsToOpen))
            {
                OpenFiles(pathsToOpen);
            }
        }

        /// <summary>
        /// Looks up an already open sequence document by file id and returns the result of
        /// FindSequenceFileForm as is. It does not load or create anything.
        /// </summary>
        public SequenceFileDocument OpenSequenceFileDoc(int sequenceFileId)
        {
            SequenceFileDocument doc = FindSequenceFileForm(sequenceFileId);
            return doc;
        }

        public SequenceFile OpenSequenceFileWithEngine(string seqFilePath, int getSeqFileFlags)
        {
            SequenceFile sFile = null;
            // The caller's flags are OR'd onto a fixed base set before loading, so callers can add
            // options but cannot remove the base ones.
            int flags = 107 | getSeqFileFlags;
            DoGCNow(false);
            try
            {
                // TypeConflictHandler_Replace is passed, so type conflicts found while loading are
                // resolved by that handler type and do not return to this caller.
                sFile = GetTSEngine().GetSequenceFileEx(seqFilePath, flags, TypeConflictHandlerTypes.TypeConflictHandler_Replace);

            }
            catch (COMException ex)
            {
                // A COMException carrying this specific error code is dropped silently, and any
                // other COM error is shown to the user. In both cases sFile stays null, and
                // exceptions that are not COM exceptions propagate to the caller.
                if (ex.ErrorCode != -17604)
                    DisplayException(ex);
            }
            // OnSequenceFileLoaded runs only after a successful load.
            if (sFile != null)
            {
                OnSequenceFileLoaded();
            }
            return sFile;
        }

        /// <summary>
        /// Reuses an open form for the path if one exists; otherwise it checks resources, loads the
        /// file through the engine and builds a document. It returns null when resources are low or
        /// the load fails. Unlike the SequenceFile overload, an existing form is returned without
        /// being activated.
        /// </summary>
        public SequenceFileDocument OpenSequenceFileDoc(string sequenceFilePath)
        {
            SequenceFileDocument doc = FindSequenceFileForm(sequenceFilePath);
            if (doc == null)
            {
                if (CheckGDIAndUserResources(cMinimumResourcesNeededForOpenDocument, true))
                {
                    SequenceFile sFile = OpenSequenceFileWithEngine(sequenceFilePath, 0);
                    if (sFile != null)
                    {
                        doc = OpenSequenceFileDoc(sFile);
                        // The reference obtained from GetSequenceFileEx is released here, once the
                        // document has been built from it. The load and the release are paired
                        // inside this method.
                        GetTSEngine().ReleaseSequenceFileEx(sFile, 0);
                    }
                }
                else
                {
                    // We must not let the SeqFile doc construction go any further. 
                    MsgBox(RString("ERR_DESCR", "LOW_GDI_OR_USER_RESOURCES"));
                }
            }
            return doc;
        }

        // Opens the sequence file currently loaded in a sequence file doc
        // window.
        public SequenceFileDocument OpenSequenceFileDoc(SequenceFile sequenceFile)
        {
            SequenceFileDocument seqFileDoc = FindSequenceFileForm(sequenceFile);
            if (seqFileDoc == null)
            {
                if (CheckGDIAndUserResources(cMinimumResourcesNeededForOpenDocument, true))
                {
                    seqFileDoc = NewSequenceFileDoc(sequenceFile);
                }
                else
                {
                    MsgBox(RString("ERR_DESCR", "LOW_GDI_OR_USER_RESOURCES"));
                }
            }
            else
            {
                // Bring it up to the top
                seqFileDoc.Activate();
            }
            return seqFileDoc;
        }

        // Creates a new sequence document
        private SequenceFileDocument NewSequenceFileDoc(SequenceFile sequenceFile)
        {
            // MdiParent is assigned before Show so the new window opens inside the MDI client
            // area.
            SequenceFileDocument seqFileDoc = new SequenceFileDocument(sequenceFile);
            seqFileDoc.MdiParent = this;
            // Actually makes a NT window inside mdi
            seqFileDoc.Show();

            // This is done so the varibles view are laid out properly since kNotificationShown is fired too late.
            BeginInvoke(new EventHandler(DeferredRefreshCallback));

            // Do full refresh for everything - with no objToExclude
            RefreshAllViews(null, 0);
            return seqFileDoc;
        }

        internal Infragistics.Win.UltraWinDock.UltraDockManager DockManager
        {
            get { return dockManager; }
        }

        public void ShowSweepLoopTestVectorsTable(Step sweepLoopStep, PropertyObject record, ParameterizedInputRecordStream inputStream, ParametricSweepParametersUserControl sweepLoopParametersUserControl, TestVectorsTableLocationsDetail testVectorsTableLocationsDetail)
        {
            SweepTestVectorTableManager.ShowSweepLoopEditTimeTestVectorTable(
                sweepLoopStep,
                record,
                inputStream,
                sweepLoopParametersUserControl,
                testVectorsTableLocationsDetail);
        }

        /// <summary>
        /// Acts only when exactly one step is selected and the active document is not an execution.
        /// Zero or several selected steps leave the test vector tables as they are.
        /// </summary>
        private void OnSelectionStateManagerStepSelectionChanged(object sender, EventArgs e)
        {
            StepCollection selectedSteps = mSelectionStateManager.SelectedSteps;
            if (selectedSteps.Count == 1 && !(ActiveDocument is ExecutionDocument))
            {
                SweepTestVectorTableManager.FocusTestVectorTableForStep(selectedSteps[0]);
            }
        }

        public Infragistics.Win.UltraWinDock.DockableControlPane AddDynamicPane(Control control, string paneKey)
        {
            // The control is first docked as a floating tab group. Its final position is then
            // chosen by whether a dynamic pane already exists and how that pane is docked.
            Infragistics.Win.UltraWinDock.DockAreaPane dockAreaPane = dockManager.DockControls(new Control[] { control }, Infragistics.Win.UltraWinDock.DockedLocation.Floating, Infragistics.Win.UltraWinDock.ChildPaneStyle.TabGroup);

            Infragistics.Win.UltraWinDock.DockableControlPane newPane = dockManager.PaneFromControl(control);
            // The search runs after DockControls but before newPane.IsDynamic is set below, so the
            // new pane cannot find itself as the last dynamic pane.
            Infragistics.Win.UltraWinDock.DockableControlPane lastPane = GetLastDynamicPaneIfItExists();

            if (lastPane == null)
            {
                // No dynamic panes to attach this to. Float it in the middle of the window.
                int floatX = Bounds.X + mMdiClient.Bounds.X + (mMdiClient.Width / 2) - 350;
                int floatY = Bounds.Y + mMdiClient.Bounds.Y;
                Point floatPoint = new Point(floatX, floatY);

                // The size and the floating location are both set inside a DisablePainting scope
                // on the dock area's control, which is disposed at the end of the block.
                using (new DisablePainting(dockAreaPane.Element.Control))
                {
                    dockAreaPane.Size = new Size(700, mMdiClient.Bounds.Height);
                    dockAreaPane.FloatingLocation = floatPoint;
                }
            }
            else if (lastPane.DockedState == Infragistics.Win.UltraWinDock.DockedState.Floating)
            {
                // Stack this on top of the last one.
                Point newFloatingLocation = lastPane.DockAreaPane.FloatingLocation;
                // Cascades from the previous floating pane. Example: a last pane at (200, 150)
                // places the new one at (233, 183) with the same size.
                newFloatingLocation.Offset(33, 33);
                dockAreaPane.FloatingLocation = newFloatingLocation;
                dockAreaPane.Size = lastPane.DockAreaPane.Size;
            }
            else
            {
                // Put it in the group with the last one, so it is right next to it.
                newPane.Parent.Panes.Remove(newPane);
                lastPane.Parent.Panes.Add(newPane);
            }

            // These settings apply in all three placement branches. Setting IsDynamic makes this
            // pane the one GetLastDynamicPaneIfItExists finds on the next call.
            newPane.Key = paneKey;
            newPane.IsDynamic = true;
            newPane.Settings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            newPane.Settings.Appearance.Image = "FlowControl\\NI_Sweep.ico";
            newPane.FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;
            newPane.Show();
            newPane.Activate();
            return newPane;
        }

        private Infragistics.Win.UltraWinDock.DockableControlPane GetLastDynamicPaneIfItExists()
        {
            // Scans from the end of ControlPanes so the dynamic pane with the highest index wins,
            // and returns null when no dynamic pane exists.
            for (int i = dockManager.ControlPanes.Count - 1; i >= 0; i--)
            {
                Infragistics.Win.UltraWinDock.DockableControlPane pane = dockManager.ControlPanes[i];
                if (pane.IsDynamic)
                {
                    return pane;
                }
            }
            return null;
        }

        public void RemoveDynamicPane(Infragistics.Win.UltraWinDock.DockableControlPane pane, bool disposeChildControl)
        {
            // Only SweepLoopTestVectorsPane panes are passed on to the manager. Panes with any
            // other control are ignored here.
            if (pane.Control is SweepLoopTestVectorsPane)
            {
                SweepTestVectorTableManager.RemoveDynamicPane(pane, disposeChildControl);
            }
        }

        public void OpenAnalyzerDocument(string analyzerProjectPath)
        {
            mAnalyzerSupport.OpenProject(analyzerProjectPath);
        }


        // This is called indirectly through BeginInvoke to do the refresh
        private void DeferredRefreshCallback(object sender, EventArgs e)
        {
            // this.Invalidate() does not refresh everything cleanly
            // you must do a this.Refresh() for all the views to look clean when opening a Seq file on the fly.
            Refresh();
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            // The modified-file check is queued with BeginInvoke so it runs after the activation
            // event has finished, not inside it.
            BeginInvoke(new EventHandler(DeferredActivatedCallback));
        }

        // This is called indirectly through BeginInvoke to do the check for modified files
        private void DeferredActivatedCallback(object sender, EventArgs e)
        {
            // Check for Modified diskfiles, but only if we're really active (and not in
            // some kind of DEV mem error/crash/reload operation).
            if (mAppState == AppState.Normal && Enabled && ReferenceEquals(this, Form.ActiveForm))
            {
                try
                {
                    if (mSkipNextActivateCallbackForDisplayedException)
                    {
                        // When a test stand exception pops up and it activates this form and calls this method
                        // We want to skip this method because calling it while the user is dealing with an
                        // exception dialog would cause the appearance of reentrancy.
                        mSkipNextActivateCallbackForDisplayedException = false;
                        return;
                    }

                    // Files are reloaded first, so the caption and read-only refreshes below see
                    // the reloaded state.
                    CheckToLoadModifiedDiskFiles();
                    if (StepSettingsControl != null)
                    {
                        StepSettingsControl.RefreshAppearance();
                    }

                    // check up on changed read-only states
                    TypePalettesDocument typeDoc = null;
                    StationGlobalsDocument globalDoc = null;
                    bool seqFileReadOnlyChanged = false;
                    foreach (Form frm in MdiChildren)
                    {
                        if (frm is DocumentBase)
                            (frm as DocumentBase).UpdateCaption();

                        if (frm is SequenceFileDocument)
                        {
                            SequenceFileDocument sdoc = frm as SequenceFileDocument;
                            // A read-only change in station globals alone also refreshes each
                            // sequence document's variables view. However, only the sequence
                            // document's own change sets seqFileReadOnlyChanged.
                            if (sdoc.VariablesViewControl.ReadOnlyStateDiffers || StationGlobals.VariablesViewControl.ReadOnlyStateDiffers)
                            {
                                if (sdoc.VariablesViewControl.ReadOnlyStateDiffers)
                                    seqFileReadOnlyChanged = true;

                                sdoc.VariablesViewControl.RefreshViews(false);
                            }
                        }
                        if (frm is TypePalettesDocument)
                            typeDoc = frm as TypePalettesDocument;
                        if (frm is StationGlobalsDocument && (frm as StationGlobalsDocument).VariablesViewControl.ReadOnlyStateDiffers)
                            globalDoc = frm as StationGlobalsDocument;
                        if (frm is UserManagerDocument && (frm as UserManagerDocument).mUsersViewControl.ReadOnlyStateDiffers)
                            (frm as UserManagerDocument).mUsersViewControl.RefreshViews(false);
                        // Only visible analyzer documents refresh their references and locks;
                        // hidden ones are skipped on each activation.
                        if (frm is AnalyzerDocument && (frm as AnalyzerDocument).Visible)
                        {
                            AnalyzerDocument doc = (frm as AnalyzerDocument);
                            doc.RefreshViews(null, RefreshInfoFlags.RefreshInfoFlags_AnalyzerDoc_RefreshReferencesAndLocks);
                        }
                    }
                    if (globalDoc != null)
                        globalDoc.VariablesViewControl.RefreshViews(false);

                    // This runs after the loop, so seqFileReadOnlyChanged already covers every
                    // open sequence document.
                    if (typeDoc != null && (typeDoc.mTypesViewControl.ReadOnlyStateDiffers || seqFileReadOnlyChanged))
                        typeDoc.mTypesViewControl.RefreshViews(false);

                    WorkspacePaneCtrl.UpdateCaption();
                }
                catch (Exception ex)
                {
                    // The flag is set before DisplayException, so the activation that the
                    // exception dialog triggers is ignored by the check above.
                    mSkipNextActivateCallbackForDisplayedException = true;
                    DisplayException(ex);
                }
            }
        }

        private void mApplicationManager_SequenceFileClosing(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_SequenceFileClosingEvent e)
        {
            // This sequence file is closing, if it has a window in this
            // app, close it.
            SequenceFileDocument doc = FindSequenceFileForm(e.@file);
            if (doc != null)
                doc.CleanupForClosing();
        }

        private void TSAppMgr_QueryCloseSequenceFile(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryCloseSequenceFileEvent e)
        {
            SequenceFileDocument doc = FindSequenceFileForm(e.@file);
            // When another handler has already cancelled, the document is not asked. If OkToClose
            // returns false, the close is cancelled.
            if (!e.cancel && doc != null)
            {
                // The SeqEdit doc will take care of any other issues related
                // to save etc.

                if (!doc.OkToClose())
                    e.cancel = true;
            }
            // A cancelled close leaves SaveOnClose unchanged.
            if (!e.cancel)
            {
                // When the document exists and has already prompted, or closing without prompting
                // is requested, the engine is told not to prompt. Otherwise the engine's default
                // prompt is kept.
                if (mCloseWithoutPromptingToSave || doc != null)
                {
                    // The document may be closed so don't prompt. We already prompted.
                    mApplicationManager.SaveOnClose = (PerformActionOptions)2;
                    return;
                }
                // Default is to ask engine to prompt
                mApplicationManager.SaveOnClose = (PerformActionOptions)1;
            }
        }

        public Engine Engine => sEngine;

        public TsAx.AxApplicationMgr ApplicationManager
        {
            get
            {
                return mApplicationManager;
            }
        }

        /// <summary>
        /// A linear search through the application manager's loaded files using TSPath.PathCompare.
        /// It returns the first file that compares equal, or null when none does.
        /// </summary>
        public SequenceFile GetLoadedSequenceFile(string absolutePath)
        {
            SequenceFile sfile = null;
            var loadedSequenceFiles = mApplicationManager.SequenceFiles;
            foreach (SequenceFile thisSequenceFile in loadedSequenceFiles)
            {
                if (TSPath.PathCompare(thisSequenceFile.Path, absolutePath) == 0)
                {
                    sfile = thisSequenceFile;
                    break;
                }
            }
            return sfile;
        }

        public void CheckToLoadModifiedDiskFiles()
        {
            bool somethingReloaded = false;
            // Sequence files are reloaded through the application manager. That is why
            // SequenceFileDocument forms are excluded from the holder loop below.
            if (mApplicationManager.ReloadModifiedSequenceFilesEx())
                somethingReloaded = true;

            foreach (Form frm in MdiChildren)
            {
                if (frm is DocumentBase && !(frm is SequenceFileDocument))
                {
                    bool isTypePalettesDoc = (frm is TypePalettesDocument);
                    DocumentBase doc = frm as DocumentBase;
                    // The loop works on an array copy of the holders, not on the live
                    // AllFileHolders collection, while holders reload.
                    ITSFileHolder[] fileHolders = doc.AllFileHolders.ToArray();

                    foreach (ITSFileHolder fileHolder in fileHolders)
                    {
                        // A type palette document reloads only its TypePaletteFilesHolder holders,
                        // while any other document reloads all of its holders.
                        if (isTypePalettesDoc == false || fileHolder is TypePaletteFilesHolder)
                        {
                            // Check to see if it's modified on disk and if it is, do a revert if no unsaved changes.
                            if (fileHolder.ReloadIfModifiedDiskFile(ReloadOptions.ReloadOptions_None))
                            {
                                somethingReloaded = true;
                            }
                        }
                    }
                }
            }

            if (workspacePaneCtrl.ReloadWorkspaceAndProjectsIfModifiedDiskFile(false))
            {
                somethingReloaded = true;
            }
            // There is no need to find tsm project files here as they are managed by the seq files

            // For Templates - we check file time stamps when application becomes active.
            // This way we can detect file modifications made using an external text editor.
            if (stepInsertPaneCtrl.TemplatesFileHolder.ReloadIfModifiedDiskFile(ReloadOptions.ReloadOptions_None))
            {
                somethingReloaded = true;
            }

            // Views are refreshed and orphaned sweep panes are closed only when at least one of
            // the four reload steps above reported a reload.
            if (somethingReloaded)
            {
                // Refresh all views
                RefreshAllViews(null, 0);

                SweepTestVectorTableManager.CloseAllDynamicPanesNotAttachedToAFile(GetAllSequenceFileFormIds());
            }
        }

        /// <summary>
        /// Searches in a fixed order: sequence documents, analyzer holders, type palettes, the
        /// users file, the station globals file, then the workspace. The first match is returned,
        /// and null is returned when nothing matches.
        /// </summary>
        public ITSFileHolder GetFileHolder(string filePath)
        {
            SequenceFileDocument sdoc = FindSequenceFileForm(filePath);
            if (sdoc != null)
                return sdoc.FileHolder;

            ITSFileHolder fileholder = mAnalyzerSupport.GetFileHolder(filePath);
            if (fileholder != null)
                return fileholder;

            fileholder = TypePalettes.FindFileHolder(filePath);
            if (fileholder != null)
                return fileholder;

            if (TSPath.PathCompare(filePath, UserManager.UsersFile.AsPropertyObjectFile().Path) == 0)
                return UserManager.FileHolder;

            if (TSPath.PathCompare(filePath, StationGlobals.StationGlobalsFile.Path) == 0)
                return StationGlobals.FileHolder;

            fileholder = WorkspacePaneCtrl.FindFileHolder(filePath);
            if (fileholder != null)
                return fileholder;

            return null;
        }

        /// <summary>
        /// Uses the same order as the path overload, matched by file id instead, but analyzer
        /// holders are not searched.
        /// </summary>
        public ITSFileHolder GetFileHolder(int fileId)
        {
            SequenceFileDocument sdoc = FindSequenceFileForm(fileId);
            if (sdoc != null)
                return sdoc.FileHolder;

            ITSFileHolder fileholder = TypePalettes.FindFileHolder(fileId);
            if (fileholder != null)
                return fileholder;

            if (fileId == UserManager.UsersFile.AsPropertyObjectFile().Id)
                return UserManager.FileHolder;

            if (fileId == StationGlobals.StationGlobalsFile.Id)
                return StationGlobals.FileHolder;

            fileholder = WorkspacePaneCtrl.FindFileHolder(fileId);
            if (fileholder != null)
                return fileholder;

            return null;
        }

        public ITSFileHolder WorkspaceFileHolder
        {
            get
            {
                return workspacePaneCtrl.FileHolder;
            }
        }

        public void RefreshWorkspaceView(bool refreshSCCStateOnly)
        {
            workspacePaneCtrl.RefreshWorkspaceView(refreshSCCStateOnly);
        }


        // NotifyDocuments and its handlers
        public void NotifyDocuments(NotifyDocHandler handler, DocTypes docType, object data, ITSDocument docToExclude)
        {
            bool stopForHandler = false;

            foreach (Form frm in MdiChildren)
            {
                if (frm is ITSDocument)
                {
                    ITSDocument doc = frm as ITSDocument;
                    // Example: a docType of SeqFileDoc | TypeDoc reaches only sequence and type
                    // palette documents. The workspace and template panes are then skipped because
                    // their bits are clear.
                    if ((doc is SequenceFileDocument && (docType & DocTypes.SeqFileDoc) > 0)
                        || (doc is TypePalettesDocument && (docType & DocTypes.TypeDoc) > 0)
                        || (doc is UserManagerDocument && (docType & DocTypes.UserDoc) > 0)
                        || (doc is StationGlobalsDocument && (docType & DocTypes.GlobalDoc) > 0)
                        || (doc is ExecutionDocument && (docType & DocTypes.ExecutionDoc) > 0)
                        || (doc is AnalyzerDocument && (docType & DocTypes.AnalyzerDoc) > 0)
                        )
                    {
                        if (doc != docToExclude)
                        {
                            handler(doc, data, ref stopForHandler);
                            if (stopForHandler)
                                return;
                        }
                    }
                }
            }
            if ((docType & DocTypes.WorkspaceDoc) > 0)
                if (workspacePaneCtrl != docToExclude)
                {
                    handler(workspacePaneCtrl, data, ref stopForHandler);
                    if (stopForHandler)
                        return;
                }

            if ((docType & DocTypes.TemplateDoc) > 0)
                if (stepInsertPaneCtrl != docToExclude)
                {
                    handler(stepInsertPaneCtrl, data, ref stopForHandler);
                    if (stopForHandler)
                        return;
                }

            return;
        }

        private void NotifyDoc_RefreshViews(ITSDocument doc, object data, ref bool stop)
        {
            // The data must be a NotifyDoc_RefreshViewsData; any other object makes this cast
            // throw.
            NotifyDoc_RefreshViewsData refreshData = (NotifyDoc_RefreshViewsData)data;
            doc.RefreshViews(refreshData.mObjToExcludeFromRefreshing, refreshData.mFlags);
        }

        private void NotifyDoc_RefreshViewsWithThisFile(ITSDocument doc, object data, ref bool stop)
        {
            NotifyDoc_RefreshViewsData refreshData = (NotifyDoc_RefreshViewsData)data;

            // Only send the refresh to the views that are displaying refreshData.mFile.
            bool foundFile = false;
            foreach (ITSFileHolder fileHolder in doc.AllFileHolders)
            {
                // The document's file holders are compared with the target file using ==, and the
                // search stops at the first match. Documents that show no holder for that file get
                // no refresh.
                if (fileHolder.FileObject == refreshData.mFile)
                {
                    foundFile = true;
                    break;
                }
            }

            if (foundFile)
                doc.RefreshViews(refreshData.mObjToExcludeFromRefreshing, refreshData.mFlags);
        }

        private void NotifyDoc_TypeChanged(ITSDocument doc, object data, ref bool stop)
        {
            PropertyObject pObj = data as PropertyObject;
            doc.UpdateForChangedType(pObj);
        }

        private void NotifyDoc_TypeAddedOrRemoved(ITSDocument doc, object data, ref bool stop)
        {
            NotifyDoc_TypeAddedOrRemovedData addOrRem = (NotifyDoc_TypeAddedOrRemovedData)data;
            doc.UpdateForTypeAddedOrRemoved(addOrRem.mAdded, addOrRem.mType, addOrRem.mFile);
        }

        private void NotifyDoc_GetModifiedFileHolderList(ITSDocument doc, object dataObj, ref bool stop)
        {
            // Type palette documents contribute only their TypePaletteFilesHolder holders.
            // AddFileHolderToListIfFileNotAlreadyThere keeps the list free of repeated files
            // across documents.
            bool isTypePalettesDoc = (doc is TypePalettesDocument);
            NotifyDoc_GetModifiedFileHolderListData data = (NotifyDoc_GetModifiedFileHolderListData)dataObj;
            foreach (ITSFileHolder fileHolder in doc.AllFileHolders)
            {
                if (isTypePalettesDoc == false || fileHolder is TypePaletteFilesHolder)
                {
                    if (fileHolder.IsModified)
                    {
                        AddFileHolderToListIfFileNotAlreadyThere(data.mFileList, fileHolder);
                    }
                }
            }

            if (data.mIncludeModelFilesOfSequenceFiles && doc is SequenceFileDocument)
            {
                SequenceFile modelFile = mApplicationManager.GetModelFile((doc as SequenceFileDocument).SequenceFile, false);
                // A modified model file is added through a new SeqFileHolder only when it has no
                // open form. A file that has a form is already reported by that form's own
                // holders.
                if (modelFile != null && modelFile.AsPropertyObjectFile().IsModified && FindSequenceFileForm(modelFile) == null)
                {
                    SeqFileHolder fileHolder = new SeqFileHolder(null, this, null, modelFile);
                    AddFileHolderToListIfFileNotAlreadyThere(data.mFileList, fileHolder);
                }
            }
        }

        private void NotifyDoc_GetPathAndWindowPosition(ITSDocument doc, object data, ref bool stop)
        {
            string path = "";
            DocumentBase docBase = doc as DocumentBase;
            if (docBase is SequenceFileDocument || docBase is AnalyzerDocument)
            {

                if (docBase.FileHolder != null && docBase.FileHolder.FilePath != null)
                    path = docBase.FileHolder.FilePath;
            }
            else if (docBase is UserManagerDocument)
                path = "UserFile"; // These three strings 'UserFile', 'TypePaletteFile', 'GlobalsFile' cannot be localized. They are used in 
            // RestoreDocumentWindowLayout in RestorableDocs.cs. They are keys to call to restore
            // the window positions of these documents.
            else if (docBase is TypePalettesDocument)
                path = "TypePaletteFile";
            else if (docBase is StationGlobalsDocument)
                path = "GlobalsFile";

            // Hidden documents and documents with no key are not recorded.
            if (path != "" && docBase != null && docBase.Visible)
            {
                Point loc = docBase.Location;
                Size size = docBase.Size;
                FormWindowState windowState = docBase.WindowState;

                // Builds a "key|x|y|width|height|state" entry. Example: Main.seq at (10, 20),
                // 800x600, in the Normal state gives "Main.seq|10|20|800|600|0".
                path += "|";
                path += MiscUtil.IntToString(loc.X, false) + "|" + MiscUtil.IntToString(loc.Y, false) + "|";
                path += MiscUtil.IntToString(size.Width, false) + "|" + MiscUtil.IntToString(size.Height, false) + "|";
                path += MiscUtil.IntToString((int)windowState, false);
                (data as PropertyObject).SetValString("[]", (int)PropertyOptions.PropOption_InsertIfMissing, path);
            }
        }
        // End of NotifyDocuments and its handlers

        // RefreshAllViews - Refresh all TestStand Editor views.
        // - Call this after modifications to file to refresh views.
        // - The objToExcludeFromRefreshing param will be ignored by all views containing refreshable data. It can be null or any object.
        //      Views can check this parameter and ignore the refresh if the view is already up to date and we do not want the slow responsiveness
        //      of doing multiple refreshes.
        public void RefreshAllViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // AllDocs sends the refresh to every document type and to both panes, and no document
            // is excluded.
            RefreshViews(DocTypes.AllDocs, objToExcludeFromRefreshing, flags);
        }

        // Internal implementation of RefreshAllViews.
        public void RefreshViews(DocTypes docType, object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // The whole notification pass runs inside one AutoWMPaintReentrancyGuard scope, which
            // is disposed when the pass ends.
            using (new AutoWMPaintReentrancyGuard())
            {
                NotifyDocuments(NotifyDoc_RefreshViews, docType, new NotifyDoc_RefreshViewsData(objToExcludeFromRefreshing, flags), null);
            }
        }

        public void RefreshViewsWithThisFile(PropertyObjectFile file, object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            using (new AutoWMPaintReentrancyGuard())
            {
                // Every document type is visited, and NotifyDoc_RefreshViewsWithThisFile then
                // refreshes only the documents holding the given file.
                NotifyDocuments(NotifyDoc_RefreshViewsWithThisFile, DocTypes.AllDocs, new NotifyDoc_RefreshViewsData(objToExcludeFromRefreshing, flags, file), null);
            }
        }

        public void RefreshWatchView(RefreshWatchKind reason)
        {
            // Redraw repaints the watch view, Evaluate refreshes it in Normal state, and
            // FullRebuild refreshes it in Rebuild state. Any other value does nothing.
            switch (reason)
            {
                case RefreshWatchKind.Redraw:
                    mWatchViewCtrl.mWatchView.Refresh();
                    break;
                case RefreshWatchKind.Evaluate:
                    mWatchViewCtrl.mWatchView.RefreshView(WatchView.WatchViewState.Normal);
                    break;
                case RefreshWatchKind.FullRebuild:
                    mWatchViewCtrl.mWatchView.RefreshView(WatchView.WatchViewState.Rebuild);
                    break;
            }
        }
    }	// End of MainForm
} // End of SeqEdit namespace
