/*
 * Adapts an analyzer project, reached through the AnalyzerDocument's manager, to the editor's
 * ITSFileHolder contract so that file commands such as edit checks, save, reload and captions can
 * act on it. Editability combines a source-control check with whether an analysis is running.
 * Saving checks the file out first, then hands the work to the manager and notifies the document
 * on success. Reloading compares the disk modification time with the one recorded at the last
 * check, so the user is not asked twice about the same disk change.
 */
using System;
using System.Windows.Forms;
using AnalyzerUI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class AnalyzerFileHolder : ITSFileHolder
    {
        private AnalyzerDocument mDocument;
        /// <summary>
        /// Disk modification time seen at the last reload check. A later check skips the prompt
        /// while the disk time still equals this, unless ReloadOnModDiskFile was requested and the
        /// project has unsaved changes.
        /// </summary>
        private DateTime mDiskFileModTimeWhenPromptedToLoadModified;
        /// <summary>
        /// Starts true and is only stored and returned here; this class never reads it itself.
        /// </summary>
        private bool mPromptForCheckout = true;

        public AnalyzerFileHolder(AnalyzerDocument document)
        {
            mDocument = document;
        }

        private AnalyzerUIManager AnalyzerManager
        {
            get { return mDocument.AnalyzerManager; }
        }

        private NationalInstruments.TestStand.Interop.SequenceAnalyzer.Project Project
        {
            get { return mDocument.AnalyzerManager.Project; }
        } 

        #region ITSFileHolder Members

        public ITSDocument Document
        {
            get { return mDocument; }
        }

        /// <summary>
        /// allowWhileExecuting is ignored; only source control and a running analysis decide.
        /// </summary>
        public bool CanEdit(bool allowWhileExecuting)
        {
            return CanEditProject;
        }

        public bool PrepareToEdit(bool allowWhileExecuting)
        {
            return PrepareToEditProject();
        }

        public bool CanEditProject
        {
            // Both conditions must hold, so a file that source control shows as editable is still
            // locked while analysis runs.
            get { return SourceControl.ShowFileAsEditable(MainForm.GetMainForm(), this) && !AnalyzerManager.IsAnalyzing; }
        }

        public bool PrepareToEditProject()
        {
            // Save calls this before saving but ignores the result, so a failed check-out does not
            // stop the save attempt.
            return SourceControl.CheckOutFileForEditingIfNeeded(MainForm.GetMainForm(), this);
        }

        public void AddUsedTypes(NationalInstruments.TestStand.Interop.API.PropertyObject obj,
            NationalInstruments.TestStand.Interop.API.TypeUsageList typesUsed)
        {
        }

        /// <summary>
        /// Change counting has no effect for this holder: this returns false and RecordChangeCount
        /// does nothing, so modification state comes from Project.IsModified instead.
        /// </summary>
        public bool ChangeCountIncremented()
        {
            return false;
        }

        public void RecordChangeCount()
        {
        }

        public bool PromptForCheckout
        {
            get { return mPromptForCheckout; }
            set { mPromptForCheckout = value; }
        }

        public NationalInstruments.TestStand.Interop.API.PropertyObjectFile FileObject
        {
            // An analyzer project has no PropertyObjectFile behind it, so callers get null.
            get { return null; }
        }

        /// <summary>
        /// Returns true only when the project was actually re-read; declining the prompt, skipping
        /// the check, or a failed ReadProject all return false.
        /// </summary>
        public bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool reloadOnModDiskFile = (reloadOptions & ReloadOptions.ReloadOnModDiskFile) != 0;
            bool promptUser = false;
            bool projectChanged = false;
            // With ReloadOnModDiskFile set, unsaved in-memory changes alone are enough to enter
            // the reload path, even if the disk file is unchanged.
            bool isModifiedWithoutDiskFileMod = reloadOnModDiskFile && IsModified;

            if (!MainForm.GetMainForm().AnalyzerPane.IsAnalyzing && (AnalyzerManager.ProjectIsModifiedOnDisk || isModifiedWithoutDiskFileMod))
            {
                string message;
                string filePath = Project.Path;
                DateTime diskFileModTime = TSPath.GetFileModificationTime(filePath);
                // Example: if the last check recorded time T and the file on disk still has time
                // T, no prompt appears; a new write giving T2 makes them differ and the user is
                // asked.
                if (diskFileModTime != mDiskFileModTimeWhenPromptedToLoadModified || isModifiedWithoutDiskFileMod)
                {
                    // With AutoSave on and no unsaved changes nothing can be lost, so the project
                    // is reloaded without asking.
                    if (Project.AutoSave && !IsModified)
                    {
                        promptUser = true;
                    }
                    else
                    {
                        // The choice of message depends on whether unsaved changes would be
                        // discarded.
                        if (IsModified)
                        {
                            message = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                        }
                        else
                        {
                            message = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
                        }
                        message = message.Replace("%1", filePath);
                        var result = MainForm.MsgBox(message, MainForm.RString("SEQEDIT_DIALOGS","SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        promptUser = (result == DialogResult.Yes);
                    }
                }

                if (promptUser)
                {
                    using (new AutoWaitCursor())
                    {
                        if (AnalyzerManager.ReadProject())
                        {
                            projectChanged = true;
                        }
                    }
                }
                // Recorded whether or not the user agreed, so answering No suppresses further
                // prompts until the disk file changes again.
                mDiskFileModTimeWhenPromptedToLoadModified = diskFileModTime;
            }

            return projectChanged;
        }

        public bool IsReadOnly
        {
            get { return AnalyzerManager.ProjectIsReadOnly; }
        }

        public bool IsModified
        {
            // A missing project counts as unmodified rather than throwing.
            get { return (Project != null) && Project.IsModified; }
        }

        public bool IsModifiedByUser
        {
            get { return (Project != null) && Project.IsModified; }
        }

        public string DisplayName
        {
            get { return AnalyzerManager.ProjectName; }
        }

        public void MarkAsModified()
        {
        }

        public bool CanSave()
        {
            return true;
        }

        public bool CanSaveAs()
        {
            return true;
        }

        public bool Save()
        {
            bool result = false;
            using (new AutoWaitCursor())
            {
                // Checks the file out first so that a file under source control can be written.
                PrepareToEditProject();
                result = AnalyzerManager.SaveProject();
                if (result)
                {
                    mDocument.OnSaved();
                }
            }
            return result;
        }

        public bool SaveAs()
        {
            bool result = false;
            using (new AutoWaitCursor())
            {
                // Unlike Save, no check-out is done here before the manager saves.
                result = AnalyzerManager.SaveAsProject();
                if (result)
                {
                    mDocument.OnSaved();
                }
            }
            return result;
        }

        public bool SaveForCloseWindow()
        {
            return true;
        }

        public bool CurrentUserHasSavePrivilege
        {
            get { return true; }
        }

        public bool CurrentUserHasEditPrivilege
        {
            get { return true; }
        }

        /// <summary>
        /// Example: with DisplayName "Proj", the "%1" in the DOCUMENT_NAME resource is replaced by
        /// "Proj", then any state indicators from GetCaptionFileState are appended when
        /// withFileState is true.
        /// </summary>
        public string GetCaption(bool withFileState)
        {
            string caption = MainForm.RString("SEQEDIT_ANALYZER_DOC", "DOCUMENT_NAME");
            string result = caption.Replace("%1", DisplayName);
            if (withFileState)
            {
                result = result + GetCaptionFileState();
            }
            return result;
        }

        /// <summary>
        /// At most one modified indicator is added, and the read-only indicator can follow it, so
        /// both can appear together.
        /// </summary>
        public string GetCaptionFileState()
        {
            string result = String.Empty;
            if (IsModifiedByUser)
            {
                result += MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR");
            }
            else if (IsModified)
            {
                result += MainForm.RString("SEQEDIT_MISC", "NON_USER_MODIFIED_INDICATOR");
            }
            if (IsReadOnly)
            {
                result += MainForm.RString("SEQEDIT_MISC", "READ_ONLY_INDICATOR");
            }

            return result;
        }

        public void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            mDocument.RefreshViews(objToExcludeFromRefreshing, flags);
        }

        public string FilePath
        {
            get
            {
                // With no project loaded the path is null rather than empty.
                if (Project != null)
                {
                    return Project.Path;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion
    }
}
