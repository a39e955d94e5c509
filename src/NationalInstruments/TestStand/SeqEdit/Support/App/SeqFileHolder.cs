// The editor's file holder for a sequence file, shown in a sequence file window or held alone for a model file.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.TSUtils;
using SeqEditMainForm = SeqEdit.MainForm;
using SequenceFileDocument = SeqEdit.SequenceFileDocument;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Holds the sequence file of a sequence file window. Without a window (a modified model
    /// file) it holds the sequence file it was given.
    /// </summary>
    public class SeqFileHolder : FileHolderBase
    {
        // The engine's error code for a Save As the user cancelled.
        private const int kErrSaveAsCancelled = -17604;

        private readonly AxSequenceFileViewMgr mSequenceFileViewMgr;
        private readonly SeqEditMainForm mMainForm;
        private readonly SequenceFile mSequenceFile;
        private DateTime mDiskFileModTimeWhenPromptedToLoadModified;

        public SeqFileHolder(AxSequenceFileViewMgr sequenceFileViewMgr, SeqEditMainForm mainForm, SequenceFileDocument document, SequenceFile sequenceFile)
            : base(mainForm, document)
        {
            mSequenceFileViewMgr = sequenceFileViewMgr;
            mMainForm = mainForm;
            mSequenceFile = sequenceFile;
            PropertyObjectFile file = FileObject;
            if (file != null && !string.IsNullOrEmpty(file.Path))
            {
                mDiskFileModTimeWhenPromptedToLoadModified = TSPath.GetFileModificationTime(file.Path);
            }
            RecordChangeCount();
        }

        private SequenceFile SequenceFile
        {
            get
            {
                if (mSequenceFile != null)
                {
                    return mSequenceFile;
                }
                return (mSequenceFileViewMgr == null) ? null : mSequenceFileViewMgr.SequenceFile;
            }
        }

        public override PropertyObjectFile FileObject
        {
            get
            {
                SequenceFile sequenceFile = SequenceFile;
                return (sequenceFile == null) ? null : sequenceFile.AsPropertyObjectFile();
            }
        }

        public override string FileExtension
        {
            get { return ".seq"; }
        }

        public override bool CurrentUserHasEditPrivilege
        {
            get { return Engine.CurrentUserHasPrivilege("EditSequenceFiles"); }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get { return Engine.CurrentUserHasPrivilege("SaveSequenceFiles"); }
        }

        /// <summary>
        /// A running sequence file is edited only where the caller allows it (variables edits).
        /// </summary>
        public override bool CanEdit(bool allowWhileExecuting)
        {
            SequenceFile sequenceFile = SequenceFile;
            if (!allowWhileExecuting && sequenceFile != null && sequenceFile.IsExecuting)
            {
                return false;
            }
            return base.CanEdit(allowWhileExecuting);
        }

        /// <summary>
        /// Saving is allowed while the editor is not running an execution.
        /// </summary>
        public override bool CanSave()
        {
            return base.CanSave() && mMainForm.ApplicationMode != SeqEditMainForm.AppModes.Run;
        }

        /// <summary>
        /// Writes the file to pathName; a failed write keeps the previous path.
        /// </summary>
        public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            userCancelled = false;
            PropertyObjectFile file = FileObject;
            if (file == null)
            {
                return false;
            }
            string previousPath = file.Path;
            try
            {
                using (new AutoWaitCursor())
                {
                    file.Path = pathName;
                    file.WriteFile(writeFormat);
                }
                mDiskFileModTimeWhenPromptedToLoadModified = TSPath.GetFileModificationTime(pathName);
                return true;
            }
            catch (COMException e)
            {
                file.Path = previousPath;
                if (e.ErrorCode == kErrSaveAsCancelled)
                {
                    userCancelled = true;
                }
                else
                {
                    SeqEditMainForm.DisplayException(e);
                }
                return false;
            }
        }

        /// <summary>
        /// Offers to read the file again when it changed on disk since the user was last asked,
        /// or, with ReloadDocIfModified, when the user modified it. True when it was reloaded.
        /// </summary>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            PropertyObjectFile file = FileObject;
            if (file == null || string.IsNullOrEmpty(file.Path))
            {
                return false;
            }

            bool reloadModified = (reloadOptions & ReloadOptions.ReloadDocIfModified) != 0 && IsModifiedByUser;
            if (Convert.ToInt64(file.IsDiskFileModified) == 0 && !reloadModified)
            {
                return false;
            }

            string path = file.Path;
            DateTime diskFileModTime = TSPath.GetFileModificationTime(path);
            bool reload = false;
            if (diskFileModTime != mDiskFileModTimeWhenPromptedToLoadModified || reloadModified)
            {
                string symbol = file.IsModifiedByUser ? "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED" : "PROMPT_LOAD_MODIFIED_DISK_FILE";
                string message = RString("SEQEDIT_DIALOGS", symbol).Replace("%1", path);
                reload = MessageBox.Show(mMainForm, message, mMainForm.MessageBoxCaption, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
            }
            // The time is kept even after a No, so the same disk change is not asked about again.
            mDiskFileModTimeWhenPromptedToLoadModified = diskFileModTime;

            if (!reload)
            {
                return false;
            }
            try
            {
                using (new AutoWaitCursor())
                {
                    file.ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_Replace);
                    if (Document != null && Document.UndoStack != null)
                    {
                        // The undo items refer to the objects of the file as it was before.
                        Document.UndoStack.Clear();
                    }
                    RefreshViews(null, RefreshInfoFlags.All | RefreshInfoFlags.ReloadFromDisk);
                    UpdateCaption();
                }
                return true;
            }
            catch (COMException e)
            {
                SeqEditMainForm.DisplayException(e);
                return false;
            }
        }
    }
}
