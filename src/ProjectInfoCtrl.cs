/*
 * Two file holders connect a workspace and its project files to the editor's shared file-holding
 * base: one holder for the workspace file, and one for each project file. The workspace holder
 * keeps a table of per-path disk modification times. A reload prompt is offered only when a file's
 * disk time differs from the recorded one. The holder stores the new time after asking, so one
 * disk change prompts once. Reload checks take parallel file and workspace-object lists from the
 * control; project holders send their checks to the workspace holder for their own file. Saving
 * can move the workspace to a new path, then writes every file, offering source-control check-out
 * and confirming overwrites of stale files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using PropertyDisplayLevel = NationalInstruments.TestStand.Interop.Controls.PropertyDisplayLevel;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class WorkspaceFileHolder : FileHolderBase
    {
        /// <summary>
        /// Owning workspace control; it supplies the workspace file and the matched lists of files
        /// and workspace objects used throughout.
        /// </summary>
        private WorkspaceCtrl               mCtrl;
        /// <summary>
        /// Maps a file path to the disk modification time last seen when the user was prompted or
        /// times were recorded. Reload checks compare the current disk time against this entry.
        /// </summary>
        private Hashtable                   mDiskFileModTimesWhenPromptedToLoadModified = new Hashtable();
        /// <summary>
        /// Starts true and is cleared after the first save that offers to add the workspace to
        /// source control, so that offer is made once.
        /// </summary>
        private bool                        mAskToAddWorkspaceToSCCWhenSaving = true;
        
        public WorkspaceFileHolder(WorkspaceCtrl ctrl) : base(MainForm.GetMainForm(), ctrl)
        {
            mCtrl = ctrl;
        }
    
        public bool AskToAddWorkspaceToSCCWhenSaving
        {
            get { return mAskToAddWorkspaceToSCCWhenSaving; }
            set { mAskToAddWorkspaceToSCCWhenSaving = value; }
        }

        /// <summary>
        /// Setting an existing entry to a zero DateTime makes it unequal to any real modification
        /// time, so the next reload check for that path prompts again. Paths not in the table stay
        /// absent.
        /// </summary>
        public void ResetDiskFileModTime(string path)
        {
            if ( mDiskFileModTimesWhenPromptedToLoadModified.Contains(path) )
            {
                mDiskFileModTimesWhenPromptedToLoadModified[path] = new DateTime(0);
            }
        }

        /// <summary>
        /// Rebuilds the table for the current file list. Paths already tracked keep their recorded
        /// time, so a pending disk change still prompts. Newly added files start at their current
        /// disk time, and files no longer listed drop out.
        /// </summary>
        public void UpdateDiskFileModTimesForNewAndRemovedFiles()
        {
            ArrayList files = new ArrayList();
            ArrayList objects = new ArrayList();
            mCtrl.GetWorkspaceAndProjectObjectsAndFiles(files, objects, false);
            
            // The old table is kept aside so existing times can be carried into the replacement.
            Hashtable oldModTimes = mDiskFileModTimesWhenPromptedToLoadModified;
            mDiskFileModTimesWhenPromptedToLoadModified = new Hashtable();

            foreach (PropertyObjectFile file in files)
            {
                object oldModTime = oldModTimes[file.Path];
                if ( oldModTime != null )
                {
                    mDiskFileModTimesWhenPromptedToLoadModified[file.Path] = oldModTime;
                }
                else
                {
                    mDiskFileModTimesWhenPromptedToLoadModified[file.Path] = TSPath.GetFileModificationTime(file.Path);
                }
            }
        }

        /// <summary>
        /// Discards every entry and records the current disk time of each listed file, so disk
        /// changes made before this call will not prompt.
        /// </summary>
        public void RecordDiskFileModTimes()
        {
            ArrayList files = new ArrayList();
            ArrayList objects = new ArrayList();
            mDiskFileModTimesWhenPromptedToLoadModified.Clear();
            mCtrl.GetWorkspaceAndProjectObjectsAndFiles(files, objects, false);

            foreach (PropertyObjectFile file in files)
            {
                mDiskFileModTimesWhenPromptedToLoadModified.Add(file.Path, TSPath.GetFileModificationTime(file.Path));
            }
        }

        /// <summary>
        /// Linear search by reference among the direct children only. Returns -1 when the object is
        /// not one of them; with children A, B, C, searching for C returns 2.
        /// </summary>
        private static int GetWorkspaceElementOffset (WorkspaceObject wsObj, WorkspaceObject wsObjectToFind)
        {
            int retVal = -1;
            for (int i = 0, n = wsObj.NumContainedObjects; i < n; i++)
            {
                WorkspaceObject contObj = wsObj.GetContainedObject(i);
                if (contObj == wsObjectToFind)
                {
                    retVal = i;
                    break;
                }
            }
            return retVal;
        }

        private bool ReplaceWorkspaceObject(WorkspaceObject wsObject)
        {
            // Just remove and re-insert the object at the same position,
            // with a new WorkspaceObject that points to the same path.
            string absPath = wsObject.GetAbsolutePath();
            // With no parent container the method returns false and leaves the object untouched,
            // which the reload code reports as a failed reload.
            WorkspaceObject container = wsObject.GetParentContainer();
            if (container == null)
                return false;
            // The index is taken before removal so the new entry is inserted into the same slot
            // and sibling order is kept.
            int ndx = GetWorkspaceElementOffset(container, wsObject);
            container.RemoveObject(ndx);
            WorkspaceObject newWsObj = container.NewFile(absPath);
            container.InsertObject(newWsObj, ndx);
            return true;
        }

        /// <summary>
        /// Null when no workspace file is open; the reload check returns false at once in that
        /// case.
        /// </summary>
        public override PropertyObjectFile FileObject
        {
            get
            {
                if (mCtrl.WorkspaceFile != null)
                {
                    return mCtrl.WorkspaceFile.AsPropertyObjectFile();
                }
                else
                {
                    return null;
                }
            }
        }
        
        public override string FileExtension
        {
            get { return ".tsw"; }
        }

        public override string FileFilter
        {
            get { return MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_FILE_FILTER"); }
        }

        /// <summary>
        /// With CheckAllFiles, null is passed so every workspace and project file is checked;
        /// otherwise only the workspace file itself is checked.
        /// </summary>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool doReloadDoc = (reloadOptions & ReloadOptions.ReloadDocIfModified) != 0;
            bool checkAllFiles = (reloadOptions & ReloadOptions.CheckAllFiles) != 0;

            return ReloadIfModifiedDiskFile(checkAllFiles ? null : FileObject, doReloadDoc);
        }

        /// <summary>
        /// Files and workspace objects are parallel lists, where the same index is the same entry.
        /// A null specificFileOnly matches every file. Returns true if any file was reloaded.
        /// </summary>
        public bool ReloadIfModifiedDiskFile(PropertyObjectFile specificFileOnly, bool reloadDocIfModified)
        {
            bool bWss_Reloaded = false;
            bool needToRefreshViews = false;
            bool userExternallyModified;
            DateTime diskFileModTime;
            string    str;
            int       j;
            ArrayList workspaceObjects = new ArrayList();
            ArrayList files = new ArrayList();
            
            if ( FileObject == null )
                return bWss_Reloaded;

            mCtrl.GetWorkspaceAndProjectObjectsAndFiles (files, workspaceObjects, false);
            
            for (j = 0; j < files.Count; j++)
            {
                bool doReload = false;
                PropertyObjectFile file = files[j] as PropertyObjectFile;
                WorkspaceObject workspaceObject = workspaceObjects[j] as WorkspaceObject;
                WorkspaceObjectTypes workspaceObjectType = (WorkspaceObjectTypes)workspaceObject.ObjectType;
                
                if ( specificFileOnly == null || file == specificFileOnly )
                {
                    // Unsaved user edits count as a reason to prompt only when the caller asked to
                    // reload modified documents.
                    userExternallyModified = reloadDocIfModified && file.IsModifiedByUser;
                    if (file.IsDiskFileModified != 0 || userExternallyModified)
                    {
                        string path = file.Path;

                        diskFileModTime = TSPath.GetFileModificationTime(path);

                        if (diskFileModTime != (DateTime)mDiskFileModTimesWhenPromptedToLoadModified[path] || userExternallyModified)
                        {
                            // Picks the prompt wording for a file that also has unsaved edits.
                            if ( file.IsModifiedByUser )
                                str = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                            else
                                str = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
                                
                            // The resource string carries a %1 placeholder for the path.
                            str = str.Replace("%1", path);
                            // Only the workspace file itself gets the extra reload note appended.
                            if (workspaceObjectType == WorkspaceObjectTypes.WorkspaceObjectType_Workspace)
                            {
                                str += "\n\n";
                                str += MainForm.RString("WORKSPACE_BROWSER", "NOTE_RELOADING_WORKSPACE_FILE");
                            }
                            
                            DialogResult answer = MainForm.MsgBox(str, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            doReload = answer == DialogResult.Yes;
                        }

                        if (doReload)
                        {
                            // Reloading the workspace file reopens the whole workspace after
                            // CleanupReferences, so the remaining entries in the old lists are no
                            // longer current and the loop stops.
                            if (workspaceObjectType == WorkspaceObjectTypes.WorkspaceObjectType_Workspace)
                            {
                                mCtrl.CleanupReferences();
                                mCtrl.OpenWorkspaceFile(path);
                                bWss_Reloaded = true;
                                break; // If we reloaded the entire workspace, we're done.
                            }
                            else
                            {
                                try 
                                {
                                    // Set before the replacement so views are refreshed even if
                                    // the replacement throws.
                                    needToRefreshViews = true;
                                    if (!ReplaceWorkspaceObject(workspaceObject))
                                    {
                                        str = MainForm.RString("SEQEDIT_DIALOGS", "FAILED_TO_RELOAD_FILE");
                                        str = str.Replace("%1", path);
                                        MainForm.MsgBox(str);
                                    }

                                    mDiskFileModTimesWhenPromptedToLoadModified[path] = diskFileModTime;
                                    bWss_Reloaded = true;
                                }
                                catch (Exception e) 
                                {
                                    MainForm.DisplayException(e);
                                }
                                // Runs whether the replacement succeeded or threw, so project
                                // holders are invalidated in both cases.
                                mCtrl.InvalidateProjectFileHolders();
                            }
                        }

                        // Recorded whether the user answered Yes or No, so the same disk change is
                        // not offered again.
                        mDiskFileModTimesWhenPromptedToLoadModified[path] = diskFileModTime;
                    }
                }
            }

            // One refresh after the loop covers every replaced entry.
            if (needToRefreshViews)
                RefreshViews(null, RefreshInfoFlags.ActiveObjectModified);
                
            return bWss_Reloaded;
        }

        /// <summary>
        /// Whether the disk file is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                // Reported read-only only when the base reports read-only and every project file
                // is read-only too.
                return base.IsReadOnly && AreAllProjectsReadOnly();
            }
        }

        /// <summary>
        /// Whether the file needs to be saved.
        /// </summary>
        public override bool IsModified
        {
            get
            {
                return base.IsModified;
            }
        }

        /// <summary>
        /// Whether the file was modified by the user (as opposed to externally).
        /// </summary>
        public override bool IsModifiedByUser
        {
            get
            {
                return base.IsModifiedByUser;
            }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                // Saving and editing both require the EditWorkspace privilege.
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditWorkspace");
            }
        }

        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditWorkspace");
            }
        }
        
        /// <summary>
        /// When the path differs from the current one, the workspace is first written at the new
        /// path, and its display name and options file follow that path. Then all workspace and
        /// project files are written.
        /// </summary>
        public override bool WriteFile (string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            bool success = true;
            
            using (new AutoWaitCursor())
            {
                PropertyObjectFile file = FileObject;
                // Kept so the exception handler can point the file back at its previous path.
                string prevPath = file.Path;
                userCancelled = false;

                try 
                {
                    string newPath = pathName;
                    WorkspaceObject rootObj = mCtrl.WorkspaceFile.RootWorkspaceObject;
                    
                    if (!TSPath.PathEquals(newPath, prevPath))
                    {
                        file.Path = newPath;
                        rootObj.DisplayName = Path.GetFileNameWithoutExtension(newPath);
                        file.WriteFile(writeFormat);
                        
                        string optionsFilePath = Path.ChangeExtension(newPath, ".tso"); // Workspace options file has .tso extension
                        mCtrl.WorkspaceFile.OptionsFile.Path = optionsFilePath;
                        
                        using (new MakeModal(MainForm.GetTSEngine()))
                        {
                            rootObj.UpdateStatus(1);
                        }
                    }
                    
                    // The result comes only from writing the files; the source-control offer and
                    // view refresh still run when it is false.
                    success = WriteWorkspaceAndProjectFiles();
                    
                    // We allow the user to avoid being asked to add the workspace file to scc here before writing out other files,
                    // because it may have been added from the start screen already.
                    if( mAskToAddWorkspaceToSCCWhenSaving )
                    {
                        mCtrl.AddNewFilesToSourceControl(new WorkspaceObject[]{rootObj});
                        mAskToAddWorkspaceToSCCWhenSaving = false;
                    }
                    RefreshViews(null, RefreshInfoFlags.ActiveObjectModified);
                }
                catch (COMException e)
                {
                    // Only COM exceptions are caught here; on one, the file path is restored so
                    // the holder keeps its previous file.
                    file.Path = prevPath;
                
                    if (e.ErrorCode != -17604)
                        MainForm.DisplayException(e);
                    else
                        userCancelled = true; // this means user cancelled the Save As dialog box
                        
                    success = false;
                }
            }

            return success;
        }
        
        /// <summary>
        /// Only direct children of the root are examined, and entries without a project file are
        /// skipped. Returns true when no workspace is open or no project file is writable.
        /// </summary>
        private bool AreAllProjectsReadOnly()
        {
            bool bAreAllProjectsReadOnly = true;

            if (mCtrl.WorkspaceFile != null)
            {
                WorkspaceObject rootObj = mCtrl.WorkspaceFile.RootWorkspaceObject;
                for (int i = 0, n = rootObj.NumContainedObjects; i < n; i++)
                {
                    WorkspaceObject wsObj = rootObj.GetContainedObject(i);
                    PropertyObjectFile projectFile = wsObj.ProjectFile;
                    if (projectFile != null)
                    {
                        if (!projectFile.IsDiskFileReadOnly)
                        {
                            bAreAllProjectsReadOnly = false;
                            break;
                        }
                    }
                }
            }
            
            return bAreAllProjectsReadOnly;
        }

        /// <summary>
        /// Two passes over the same file list. The first collects modified, read-only, checked-in
        /// files for a single check-out offer; cancelling that check-out aborts the save with
        /// false. The second writes each eligible file, asking before overwriting stale ones.
        /// </summary>
        private bool WriteWorkspaceAndProjectFiles ()
        {
            bool success = true;
            bool showMsgBox = false;
            using (new AutoWaitCursor())
            {
                string        strBuf;
                string        str;
                int           j;

                List<WorkspaceObject> objectsToCheckin = new List<WorkspaceObject>();
                ArrayList workspaceObjects = new ArrayList();
                ArrayList files = new ArrayList();
                mCtrl.GetWorkspaceAndProjectObjectsAndFiles(files, workspaceObjects, true);
                int numWsObjects = workspaceObjects.Count;

                strBuf = "";
                
                // First, ask to check out any files that are checked in but read-only
                for (j = 0; j < numWsObjects; j++)
                {
                    PropertyObjectFile file = files[j] as PropertyObjectFile;
                    WorkspaceObject workspaceObject = workspaceObjects[j] as WorkspaceObject;
                    bool isModified = file.IsModified;
                    
                    // All four conditions are needed: unsaved changes, a read-only disk file, a
                    // checked-in state, and the UseSourceControl privilege.
                    if (isModified && file.IsDiskFileReadOnly &&
                        SourceControl.IsObjectCheckedIn(workspaceObject) &&
                        MainForm.GetTSEngine().CurrentUserHasPrivilege("UseSourceControl") )
                    {
                        // Each candidate path goes on its own line, and the check-out question is
                        // appended after the list.
                        strBuf += file.Path + "\n";
                        objectsToCheckin.Add(workspaceObject);
                    }
                }

                if (objectsToCheckin.Count > 0)
                {
                    strBuf += MainForm.RString("WORKSPACE_BROWSER", "CHECKOUT_FILES");
                    DialogResult answer = MainForm.MsgBox(strBuf, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (answer == DialogResult.Yes)
                    {
                        if (!SourceControl.DoSCCOperation(MainForm.GetMainForm(), SourceControlCommands.SourceControlCommands_CheckOut, 1,
                                                          objectsToCheckin))
                        {
                            return false; // Cancelled check out, so don't continue saving
                        }
                        // Statuses are refreshed before the write pass re-reads read-only and
                        // checked-in state.
                        mCtrl.RefreshAllStatuses();
                    }
                }
                
                objectsToCheckin.Clear();
                // The buffer is reused: a heading first, then each path that fails to write.
                strBuf = MainForm.RString("WORKSPACE_BROWSER", "FILES_NOT_SAVED");
                
                // Now ask to write files
                for (j = 0; j < numWsObjects; j++)
                {
                    PropertyObjectFile file = files[j] as PropertyObjectFile;
                    WorkspaceObject workspaceObject = workspaceObjects[j] as WorkspaceObject;
                    // Zero means not stale. A positive value selects the newer-on-disk prompt and
                    // a negative value the older-on-disk prompt.
                    long staleStatus = file.IsDiskFileModified;

                    // Files that are not stale, read-only and checked in are skipped without a
                    // prompt, for example after the user declined check-out.
                    if (staleStatus != 0 || !file.IsDiskFileReadOnly || !SourceControl.IsObjectCheckedIn(workspaceObject))
                    {
                        // Prompt the user if the file is stale.
                        if (staleStatus != 0)
                        {
                            if (staleStatus > 0)
                                str = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_SAVE_STALE_FILE_NEWER");
                            else
                                str = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_SAVE_STALE_FILE_OLDER");

                            str = str.Replace("%1", file.Path);
                            DialogResult answer = MainForm.MsgBox(str, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            // Answering No skips only this file; the loop continues.
                            if (answer == DialogResult.No)
                                continue;
                        }
                        
                        try 
                        {
                            // A false result ends the loop at once, leaving later files unwritten,
                            // and no error box is shown for them.
                            if (CheckForModifiedTypes(file))
                                file.WriteFile(WriteFileFormat.WriteFileFormat_Default);
                            else
                            {
                                success = false;
                                break;
                            }
                        }
                        catch 
                        {
                            // Any exception from a write adds the path to the error text and lets
                            // the loop go on to the next file.
                            strBuf += file.Path + "\n";
                            success = false;
                            showMsgBox = true;
                        }
                    }
                }
                
                if (showMsgBox)
                    MainForm.MsgBox(strBuf, MessageBoxIcon.Error);
            }
            return success;
        }
    }
    
    /// <summary>
    /// Holder for one project file of a workspace entry; reload checks go through the workspace
    /// holder so its shared modification-time table is used.
    /// </summary>
    public class ProjectFileHolder : FileHolderBase
    {
        private WorkspaceObject     mWorkspaceObject;
        
        public ProjectFileHolder(WorkspaceCtrl workspaceCtrl, WorkspaceObject workspaceObject)
                            : base(MainForm.GetMainForm(), workspaceCtrl)
        {
            mWorkspaceObject = workspaceObject;
        }

        public WorkspaceObject WorkspaceObject
        {
            get { return mWorkspaceObject; }
        }

        public WorkspaceCtrl WorkspaceCtrl
        {
            get { return (WorkspaceCtrl)Document; }
        }

        public WorkspaceFile WorkspaceFile
        {
            get { return WorkspaceCtrl.WorkspaceFile; }
        }
        
        public WorkspaceFileHolder WorkspaceFileHolder
        {
            // The workspace control's holder is cast to WorkspaceFileHolder to reach the
            // parallel-list reload method.
            get { return (WorkspaceFileHolder)WorkspaceCtrl.FileHolder; }
        }

        public override PropertyObjectFile FileObject
        {
            // Null when the workspace entry has no project file.
            get { return mWorkspaceObject.ProjectFile; }
        }

        public override string FileExtension
        {
            get { return ".tpj"; }
        }

        public override void UpdateCaption()
        {
            WorkspaceCtrl.UpdateProjectFileLabel(FileObject);
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                return Engine.CurrentUserHasPrivilege("EditWorkspace");
            }
        }

        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                return Engine.CurrentUserHasPrivilege("EditWorkspace");
            }
        }

        /// <summary>
        /// Only ReloadDocIfModified is honoured; CheckAllFiles is ignored and this project's file
        /// is always passed.
        /// </summary>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool reloadDocIfModified = (reloadOptions & ReloadOptions.ReloadDocIfModified) != 0;
            return WorkspaceFileHolder.ReloadIfModifiedDiskFile(FileObject, reloadDocIfModified);
        }
        
        public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            return NoSaveAsWriteFileImpl(pathName, writeFormat, out userCancelled);
        }
    }
}
