// The editor's base file holder: holds one file of a document and does its editing, saving, modification and caption work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Holds one file for a document. Derived holders say which file it is, how it is written
    /// and who may edit and save it; this class does the rest of the file level work.
    /// </summary>
    public abstract class FileHolderBase : ITSFileHolder
    {
        /// <summary>
        /// Set while a step is being inserted, so preparing the file for the insert may prompt for
        /// a checkout even after the user declined one.
        /// </summary>
        public static bool sInsertingStep;

        /// <summary>
        /// Supplies the engine, the top-level form, the message box caption and the view refresh
        /// calls; every dialog in this class is parented to mApp.TopLevelForm and titled with
        /// mApp.MessageBoxCaption.
        /// </summary>
        private readonly ITSApplication mApp;
        /// <summary>
        /// May be null: every use checks it first, so a holder without a document still edits and
        /// saves but skips its caption, view and path-change notices.
        /// </summary>
        private readonly ITSDocument mDocument;
        /// <summary>
        /// Starts true. CheckOutFileForEditingIfNeeded sets it to false when the user declines a
        /// checkout, and PrepareToEdit sets it back to true while sInsertingStep is set.
        /// </summary>
        private bool mPromptForCheckout = true;
        /// <summary>
        /// -1 is stored when RecordChangeCount ran without a file or has not run yet;
        /// ChangeCountIncremented compares mRecordedFile before it reads this count.
        /// </summary>
        private int mRecordedChangeCount = -1;
        /// <summary>
        /// Compared by reference, so a new file object in place of the recorded one counts as a
        /// change even when its change count is equal.
        /// </summary>
        private PropertyObjectFile mRecordedFile;

        protected FileHolderBase(ITSApplication app, ITSDocument document)
        {
            mApp = app;
            mDocument = document;
        }

        #region File

        /// <summary>
        /// May be null; every member here treats null as having no file: FilePath is null,
        /// DisplayName is empty, nothing is modified or read-only, and saving returns false.
        /// </summary>
        public abstract PropertyObjectFile FileObject { get; }

        /// <summary>
        /// Writes the file to pathName. Returns false when nothing was written; userCancelled
        /// tells a user cancel from a failure.
        /// </summary>
        public abstract bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled);

        public abstract bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions);

        public ITSDocument Document
        {
            get { return mDocument; }
        }

        protected Engine Engine
        {
            get { return mApp.Engine; }
        }

        /// <summary>
        /// An empty path means the file has no place on disk yet; Save then goes through SaveAs,
        /// and FindFileHolder never matches the holder.
        /// </summary>
        public string FilePath
        {
            get
            {
                PropertyObjectFile file = FileObject;
                return (file == null) ? null : file.Path;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                PropertyObjectFile file = FileObject;
                return (file == null) ? string.Empty : file.DisplayName;
            }
        }

        /// <summary>
        /// The extension, with its dot, that Save As gives the file.
        /// </summary>
        public virtual string FileExtension
        {
            get
            {
                string path = FilePath;
                // A path ending in "\main.seq" gives ".seq"; a missing or empty path gives an
                // empty string, which FileFilter turns into the all-files filter.
                return string.IsNullOrEmpty(path) ? string.Empty : Path.GetExtension(path);
            }
        }

        /// <summary>
        /// The filter of the Save As dialog, in the "description|patterns" form.
        /// </summary>
        public virtual string FileFilter
        {
            // For ".seq" this yields "*.seq|*.seq|*.*|*.*": the file's own pattern first, then all
            // files.
            get { return BuildFilterFromExtension(FileExtension); }
        }

        #endregion

        #region State

        public virtual bool IsReadOnly
        {
            get
            {
                PropertyObjectFile file = FileObject;
                return file != null && file.IsDiskFileReadOnly;
            }
        }

        public virtual bool IsModified
        {
            get
            {
                PropertyObjectFile file = FileObject;
                return file != null && file.IsModified;
            }
        }

        public virtual bool IsModifiedByUser
        {
            get
            {
                PropertyObjectFile file = FileObject;
                return file != null && file.IsModifiedByUser;
            }
        }

        /// <summary>
        /// Raising the change count is what makes IsModified true; the caption is refreshed at once
        /// so the modified indicator shows. Without a file nothing happens.
        /// </summary>
        public void MarkAsModified()
        {
            PropertyObjectFile file = FileObject;
            if (file != null)
            {
                file.IncChangeCount();
                UpdateCaption();
            }
        }

        /// <summary>
        /// Remembers the file and its change count, so ChangeCountIncremented reports only later
        /// edits.
        /// </summary>
        public void RecordChangeCount()
        {
            PropertyObjectFile file = FileObject;
            mRecordedFile = file;
            // With a file at change count 7, 7 is stored; a later IncChangeCount makes
            // ChangeCountIncremented return true until this runs again.
            mRecordedChangeCount = (file == null) ? -1 : file.ChangeCount;
        }

        /// <summary>
        /// True when the file was edited since RecordChangeCount, or when another file object took
        /// its place (a reload).
        /// </summary>
        public bool ChangeCountIncremented()
        {
            PropertyObjectFile file = FileObject;
            // Covers a reload and also a file that appeared or went away since the recording,
            // including a recording made before any file existed.
            if (file != mRecordedFile)
            {
                return true;
            }
            // Reached only with the same object as recorded; when both are null nothing has
            // changed and the result is false.
            return file != null && file.ChangeCount != mRecordedChangeCount;
        }

        #endregion

        #region Privileges and editing

        public abstract bool CurrentUserHasEditPrivilege { get; }

        public abstract bool CurrentUserHasSavePrivilege { get; }

        public bool PromptForCheckout
        {
            get { return mPromptForCheckout; }
            set { mPromptForCheckout = value; }
        }

        /// <summary>
        /// The user may edit with the edit privilege, when the file on disk can be written or can
        /// be checked out on the first edit.
        /// </summary>
        public virtual bool CanEdit(bool allowWhileExecuting)
        {
            // The privilege check comes first, so without it nothing may be edited, even a file
            // that is not under source control.
            if (!CurrentUserHasEditPrivilege)
            {
                return false;
            }
            // Without a file the holder is editable. Otherwise ShowFileAsEditable passes writable
            // files, all files when read-only editing is allowed, and checked-in files that can be
            // checked out when edited.
            return FileObject == null || SourceControl.ShowFileAsEditable(mApp, this);
        }

        /// <summary>
        /// Checks the file out when source control needs it before the first edit. A file that got
        /// unlocked refreshes its document.
        /// </summary>
        public virtual bool PrepareToEdit(bool allowWhileExecuting)
        {
            if (!CanEdit(allowWhileExecuting))
            {
                return false;
            }
            if (FileObject == null)
            {
                return true;
            }

            // Taken before the checkout so the test below can tell a file this call unlocked from
            // one that was writable all along.
            bool wasReadOnly = IsReadOnly;
            if (sInsertingStep)
            {
                // Inserting a step is an explicit request to edit, so the checkout is offered again.
                mPromptForCheckout = true;
            }
            // Returns true at once for a writable file; when no checkout is offered or the user
            // declines, the result is the application's AllowEditingOfReadOnlyFiles setting.
            bool prepared = SourceControl.CheckOutFileForEditingIfNeeded(mApp, this);

            // Only a change from read-only to writable refreshes the caption, dropping its
            // read-only indicator, and lets the document refresh for the unlock.
            if (prepared && wasReadOnly && !IsReadOnly)
            {
                UpdateCaption();
                if (mDocument != null)
                {
                    mDocument.RefreshForFileUnlock();
                }
            }
            return prepared;
        }

        public virtual bool CanSave()
        {
            // Without a file there is nothing to write, whatever the user's privileges.
            return FileObject != null && CurrentUserHasSavePrivilege;
        }

        public virtual bool CanSaveAs()
        {
            return CanSave();
        }

        #endregion

        #region Saving

        public virtual bool Save()
        {
            // The save runs in a fixed order: path, privilege, stale disk file, read-only disk
            // file, type check, write, then OnSaved; each step that fails returns false and
            // nothing is written.
            PropertyObjectFile file = FileObject;
            if (file == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(file.Path))
            {
                return SaveAs();
            }
            if (!CanSave())
            {
                ShowMessage(RString("SEQEDIT_DIALOGS", "NO_SAVE_PRIV_MSG").Replace("%1", DisplayName), MessageBoxIcon.Error);
                return false;
            }
            // The user confirms overwriting a changed disk file before any checkout is tried;
            // because || stops early, a declined prompt skips PrepareDiskFileForWriting.
            if (!ConfirmWriteOverDiskFile(file) || !PrepareDiskFileForWriting(file))
            {
                return false;
            }
            // Runs last before writing, so a type check with errors stops the save with the file
            // untouched.
            if (!CheckForModifiedTypes(file))
            {
                return false;
            }

            bool userCancelled;
            // userCancelled is not looked at: a cancel and a failure both give false.
            bool written = WriteFile(file.Path, WriteFileFormat.WriteFileFormat_Default, out userCancelled);
            if (written)
            {
                // OnSaved runs only after a successful write, so the recorded change count and the
                // caption describe the saved state.
                OnSaved();
            }
            return written;
        }

        public virtual bool SaveAs()
        {
            PropertyObjectFile file = FileObject;
            if (file == null || !CanSaveAs())
            {
                return false;
            }

            // Kept to pick the dialog's starting folder and to compare with the chosen path after
            // writing.
            string originalPath = file.Path;
            string newPath;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                string extension = FileExtension;
                string filter = FileFilter;
                // A filter is used only when it has a '|' past its first character; a bare "*.seq"
                // is rebuilt from the extension as "*.seq|*.seq|*.*|*.*".
                dialog.Filter = (filter != null && filter.IndexOf('|') > 0) ? filter : BuildFilterFromExtension(extension);
                // DefaultExt takes the extension without its dot (".seq" becomes "seq");
                // AddExtension is set only when there is an extension, so an extensionless name
                // stays as typed.
                dialog.DefaultExt = extension.TrimStart('.');
                dialog.AddExtension = extension.Length > 0;
                dialog.OverwritePrompt = true;
                // A saved file opens the dialog in its own folder under its own name; a file not
                // yet saved proposes its display name.
                if (!string.IsNullOrEmpty(originalPath))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(originalPath);
                    dialog.FileName = Path.GetFileName(originalPath);
                }
                else
                {
                    dialog.FileName = DisplayName;
                }
                // Any result other than OK ends the Save As with nothing checked or written.
                if (dialog.ShowDialog(mApp.TopLevelForm) != DialogResult.OK)
                {
                    return false;
                }
                newPath = dialog.FileName;
            }

            // Checked only after a path was chosen, so cancelling the dialog never runs the type
            // check.
            if (!CheckForModifiedTypes(file))
            {
                return false;
            }

            bool userCancelled;
            bool written = WriteFile(newPath, WriteFileFormat.WriteFileFormat_Default, out userCancelled);
            if (written)
            {
                // The comparison ignores case, so "C:\A.seq" and "c:\a.seq" count as one path. A
                // file with no earlier path passes an empty or null originalPath.
                if (mDocument != null && !string.Equals(originalPath, newPath, StringComparison.OrdinalIgnoreCase))
                {
                    mDocument.OnPathChangedBySaveAs(originalPath);
                }
                OnSaved();
            }
            return written;
        }

        /// <summary>
        /// Asks whether to save a modified file before its window closes. False means the close is
        /// cancelled.
        /// </summary>
        public virtual bool SaveForCloseWindow()
        {
            // An unmodified file lets the close go on without a prompt.
            if (!IsModified)
            {
                return true;
            }
            string message = RString("SEQEDIT_DIALOGS", "PROMPT_SAVE_CHANGES").Replace("%1", DisplayName);
            DialogResult answer = MessageBox.Show(mApp.TopLevelForm, message, mApp.MessageBoxCaption,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (answer == DialogResult.Cancel)
            {
                return false;
            }
            if (answer == DialogResult.No)
            {
                return true;
            }
            // Yes lets the close go on only when Save succeeds; for a file without a path that
            // includes the Save As dialog, so cancelling it cancels the close.
            return Save();
        }

        /// <summary>
        /// Writes the file to its own path only; for files whose location is fixed.
        /// </summary>
        protected bool NoSaveAsWriteFileImpl(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            // Always false here: no step of this method reports a cancel.
            userCancelled = false;
            PropertyObjectFile file = FileObject;
            if (file == null)
            {
                return false;
            }
            // The file is always written to its own path; pathName only serves to refuse a
            // different target, and an empty pathName or file path skips the comparison.
            if (!string.IsNullOrEmpty(pathName) && !string.IsNullOrEmpty(file.Path) && TSPath.PathCompare(pathName, file.Path) != 0)
            {
                ShowMessage(RString("SEQEDIT_DIALOGS", "FILE_CANNOT_BE_SAVED_AS").Replace("%1", file.Path), MessageBoxIcon.Error);
                return false;
            }
            try
            {
                // The using block disposes the wait cursor even when WriteFile throws.
                using (new AutoWaitCursor())
                {
                    file.WriteFile(writeFormat);
                }
                return true;
            }
            catch (COMException e)
            {
                ShowMessage(e.Message, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Lets the engine check the types the file changed before it is written. False when the
        /// check reports errors.
        /// </summary>
        public bool CheckForModifiedTypes(PropertyObjectFile file)
        {
            // A null file has no types to check and does not block the save.
            if (file == null)
            {
                return true;
            }
            bool hasErrors;
            bool shouldRefreshViews;
            file.CheckForModifiedTypes("", "", 0, default(TypeVersionAutoIncrement), out hasErrors, out shouldRefreshViews);
            // Views are refreshed before the result is returned, so they update even when the
            // check reports errors.
            if (shouldRefreshViews)
            {
                mApp.RefreshAllViews(null, RefreshInfoFlags.TypePaletteChanged);
            }
            return !hasErrors;
        }

        private bool ConfirmWriteOverDiskFile(PropertyObjectFile file)
        {
            // Only the sign of the status is used: 0 writes without asking, a positive value picks
            // the "NEWER" prompt and a negative one the "OLDER" prompt.
            long staleStatus = Convert.ToInt64(file.IsDiskFileModified);
            if (staleStatus == 0)
            {
                return true;
            }
            string symbol = (staleStatus > 0) ? "PROMPT_SAVE_STALE_FILE_NEWER" : "PROMPT_SAVE_STALE_FILE_OLDER";
            string message = RString("SEQEDIT_DIALOGS", symbol).Replace("%1", file.Path);
            return MessageBox.Show(mApp.TopLevelForm, message, mApp.MessageBoxCaption, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
        }

        private bool PrepareDiskFileForWriting(PropertyObjectFile file)
        {
            if (!file.IsDiskFileReadOnly)
            {
                return true;
            }
            // The return value is not used; the read-only flag is read again, so only the disk
            // file's state after the attempt decides.
            SourceControl.CheckOutFileForEditingIfNeeded(mApp, this);
            if (file.IsDiskFileReadOnly)
            {
                ShowMessage(RString("SEQEDIT_DIALOGS", "FILE_IS_READ_ONLY").Replace("%1", file.Path), MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void OnSaved()
        {
            // Recording here makes ChangeCountIncremented measure later edits from the saved
            // state.
            RecordChangeCount();
            UpdateCaption();
            mApp.RefreshViewsWithThisFile(FileObject, null, RefreshInfoFlags.UpdateFileText);
            mApp.RefreshWorkspaceView(true);
        }

        #endregion

        #region Types

        /// <summary>
        /// Adds the types obj uses to the file, and to typesUsed when given. A file that gained
        /// types counts as modified and the type views are refreshed.
        /// </summary>
        public void AddUsedTypes(PropertyObject obj, TypeUsageList typesUsed)
        {
            PropertyObjectFile file = FileObject;
            if (file == null || obj == null)
            {
                return;
            }
            TypeUsageList fileTypes = file.TypeUsageList;
            // The count before the add shows whether obj brought in any type the file did not
            // already use.
            int numTypesBefore = fileTypes.NumTypes;
            fileTypes.AddUsedTypes(obj);
            if (typesUsed != null)
            {
                // typesUsed receives obj's types whether or not the file gained any.
                typesUsed.AddUsedTypes(obj);
            }
            // Adding only types the file already lists leaves its change count and the views
            // untouched.
            if (fileTypes.NumTypes != numTypesBefore)
            {
                file.IncChangeCount();
                mApp.RefreshForAddUsedTypes(this);
            }
        }

        #endregion

        #region Captions and views

        public string GetCaption(bool withFileState)
        {
            // For a display name "Seq1" that the user modified, the result is "Seq1" followed by
            // the modified indicator text.
            string caption = DisplayName;
            if (withFileState)
            {
                caption += GetCaptionFileState();
            }
            return caption;
        }

        public string GetCaptionFileState()
        {
            string state = string.Empty;
            // A user modification wins over a non-user one, so at most one modified indicator
            // appears; the read-only indicator is added on its own and may follow it.
            if (IsModifiedByUser)
            {
                state += RString("SEQEDIT_MISC", "MODIFIED_INDICATOR");
            }
            else if (IsModified)
            {
                state += RString("SEQEDIT_MISC", "NON_USER_MODIFIED_INDICATOR");
            }
            if (IsReadOnly)
            {
                state += RString("SEQEDIT_MISC", "READ_ONLY_INDICATOR");
            }
            return state;
        }

        public virtual void UpdateCaption()
        {
            if (mDocument != null)
            {
                mDocument.UpdateCaption();
            }
        }

        public virtual void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            if (mDocument != null)
            {
                mDocument.RefreshViews(objToExcludeFromRefreshing, flags);
            }
        }

        #endregion

        #region Lookup

        /// <summary>
        /// Returns the first holder whose path matches; holders with no path are skipped, and a
        /// null list or empty path gives null.
        /// </summary>
        public static T FindFileHolder<T>(IEnumerable<T> fileHolders, string path) where T : class, ITSFileHolder
        {
            if (fileHolders == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            foreach (T fileHolder in fileHolders)
            {
                string holderPath = fileHolder.FilePath;
                if (!string.IsNullOrEmpty(holderPath) && TSPath.PathCompare(holderPath, path) == 0)
                {
                    return fileHolder;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the engine's file id; holders without a file are skipped, and the first match
        /// wins.
        /// </summary>
        public static T FindFileHolder<T>(IEnumerable<T> fileHolders, int fileId) where T : class, ITSFileHolder
        {
            if (fileHolders == null)
            {
                return null;
            }
            foreach (T fileHolder in fileHolders)
            {
                PropertyObjectFile file = fileHolder.FileObject;
                if (file != null && file.Id == fileId)
                {
                    return fileHolder;
                }
            }
            return null;
        }

        #endregion

        #region Helpers

        protected string RString(string category, string symbol)
        {
            // Callers fill each "%1" in the returned text by Replace.
            return MiscUtil.RString(mApp.Engine, category, symbol);
        }

        protected void ShowMessage(string message, MessageBoxIcon icon)
        {
            MessageBox.Show(mApp.TopLevelForm, message, mApp.MessageBoxCaption, MessageBoxButtons.OK, icon);
        }

        private static string BuildFilterFromExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                // With no extension only the all-files pattern is offered.
                return "*.*|*.*";
            }
            string pattern = "*" + extension;
            return pattern + "|" + pattern + "|*.*|*.*";
        }

        #endregion
    }
}
