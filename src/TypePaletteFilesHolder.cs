/*
 * Wraps one type palette file for the type palettes document, holding the file object and the disk
 * modification time seen at the last reload check. ReloadIfModifiedDiskFile compares that time
 * with the file on disk and asks the user whether to reload. On Yes it reads a fresh file object
 * from the same path and passes it to ResetFileObject. ResetFileObject swaps the new object into
 * the engine's type palette list and releases the old COM object. When this holder is the
 * document's current one, it also updates the types view and the selected file. Caption updates go
 * to the owning document; view refreshes go there only while this holder is current.
 * AllTypesTypePaletteFileHolder reuses this holder for the All Types node but reports itself as
 * never modified and never saveable.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    internal class TypePaletteFilesHolder : FileHolderBase
    {
        /// <summary>
        /// Set at construction and again after each reload check. The prompt is repeated only when
        /// the file on disk has a different modification time from this one, unless a reload is
        /// forced.
        /// </summary>
        private DateTime mDiskFileModTimeWhenPromptedToLoadModified;
        TypePalettesDocument mDoc;
        /// <summary>
        /// The wrapped file object, returned by FileObject and replaced only through
        /// ResetFileObject.
        /// </summary>
        public PropertyObjectFile mFile;

        public TypePaletteFilesHolder(TypePalettesDocument doc, PropertyObjectFile file)
            : base(MainForm.GetMainForm(), doc)
        {
            mDoc = doc;
            mFile = file;
            // FileObject returns mFile, so mFile must be assigned before this line. Seeding the
            // time here means a file that had already changed on disk when the holder was built is
            // not prompted for until its time changes again.
            mDiskFileModTimeWhenPromptedToLoadModified = TSPath.GetFileModificationTime(FileObject.Path);
            // ResetFileObject calls this again after every swap.
            RecordChangeCount();
        }

        /// <summary>
        /// Replaces the wrapped object with newFile. The old object's slot in the engine's type
        /// palette list is overwritten and the list is written back, so the file keeps its
        /// position; if the old object is not in the list, the list is left as it was. The old
        /// object is released as a COM object afterward and must not be used again.
        /// </summary>
        public void ResetFileObject(PropertyObjectFile newFile)
        {
            if (mFile != null)
            {
                PropertyObjectFile[] opFiles = TypePalettesDocument.SafeGetTypePaletteFileList();
                // Matching is by reference, and only the first matching slot is replaced before
                // the loop stops.
                for (int i = 0; i < opFiles.Length; i++)
                {
                    if (opFiles[i] == mFile)
                    {
                        opFiles[i] = newFile;
                        TypePalettesDocument.SafeSetTypePaletteFileList(opFiles);
                        break;
                    }
                }
                // FinalReleaseComObject drops every reference count held by the runtime wrapper,
                // not just one. It is called after the list swap, so the list already points at
                // newFile.
                if (Marshal.IsComObject(mFile))
                    Marshal.FinalReleaseComObject(mFile);
            }
            mFile = newFile;
            RecordChangeCount();
            // Only the document's current holder pushes the new object to the types view and to
            // the application manager's selected file.
            if (mDoc.FileHolder == this)
            {
                mDoc.mTypesViewControl.FileHolder = mDoc.FileHolder;
                MainForm.GetMainForm().ApplicationManager.SelectedPropertyObjectFile = mFile;
            }
        }

        public override void UpdateCaption()
        {
            mDoc.UpdateCaption(this);
        }

        /// <summary>
        /// Ignored unless this holder is the one the document currently shows.
        /// </summary>
        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            if (mDoc.FileHolder == this)
            {
                mDoc.RefreshViews(objToExcludeFromRefreshing, flags);
            }
        }

        public override PropertyObjectFile FileObject
        {
            get
            {
                return mFile;
            }
        }

        /// <summary>
        /// Delegates to the base class's NoSaveAsWriteFileImpl, which matches CanSaveAs returning
        /// false.
        /// </summary>
        public override bool WriteFile(string pathName, WriteFileFormat writeFormat,
            out bool userCancelled)
        {
            return base.NoSaveAsWriteFileImpl(pathName, writeFormat, out userCancelled);
        }

        /// <summary>
        /// Both edit rights and save rights depend on the same EditTypes privilege.
        /// </summary>
        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTypes");
            }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTypes");
            }
        }

        /// <summary>
        /// Saving also requires the application to be in Edit or Break mode; any other mode blocks
        /// it even when the base check passes.
        /// </summary>
        public override bool CanSave()
        {
            MainForm.AppModes appMode = MainForm.GetMainForm().ApplicationMode;
            return base.CanSave() && ((appMode == MainForm.AppModes.Edit) || (appMode == MainForm.AppModes.Break));
        }

        public override bool CanSaveAs()
        {
            return false;
        }

        /// <summary>
        /// Prompts the user to reload the file if it has been modified on disk
        /// since the last prompt, and reloads it if the user accepts.
        /// </summary>
        /// <param name="reloadOptions">If ReloadUnmodifiedFileOnly is set and the
        /// file is modified by the user, the prompt is shown regardless of the
        /// disk state.</param>
        /// <returns>True if the file was reloaded.</returns>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool onlyForUnmodifiedFile = ((reloadOptions & ReloadOptions.ReloadUnmodifiedFileOnly) != 0);
            bool reload = false, reloaded = false;
            // A forced pass also skips the last-prompt timestamp comparison below. For example,
            // ReloadUnmodifiedFileOnly with IsModifiedByUser true prompts even when the disk time
            // is unchanged.
            bool forceReload = (onlyForUnmodifiedFile && IsModifiedByUser);

            PropertyObjectFile propFile = FileObject;
            string msg;
            if ((propFile != null) && ((propFile.IsDiskFileModified != 0) || forceReload))
            {
                // Check if it's been modified since the last time we prompted.
                // If it hasn't been modified since the last time we prompted,
                // don't ask to reload again.
                string path = propFile.Path;
                DateTime modTime = TSPath.GetFileModificationTime(path);
                if ((modTime != mDiskFileModTimeWhenPromptedToLoadModified) || forceReload)
                {
                    // The message variant depends on whether the in-memory file carries user
                    // edits.
                    if (propFile.IsModifiedByUser)
                    {
                        msg = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                    }
                    else
                    {
                        msg = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
                    }
                    // The %1 placeholder in the resource string is replaced with the full path.
                    msg = msg.Replace("%1", path);
                    DialogResult result = MainForm.MsgBox(msg,
                        MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    // Only an explicit Yes sets reload. A No, or no prompt because the time
                    // matched, leaves the file as it is.
                    reload = (result == DialogResult.Yes);
                }

                if (reload)
                {
                    try
                    {
                        using (new AutoWaitCursor())
                        {
                            // A new type palette file object is read from the same path rather
                            // than re-reading the current one. If the read fails, the old object
                            // stays in place and only an error message is shown.
                            PropertyObjectFile newFile = MainForm.GetTSEngine().NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
                            newFile.Path = path;
                            if (!newFile.ReadFile(TypeConflictHandlerTypes.KeepType))
                            {
                                msg = MainForm.RString("SEQEDIT_DIALOGS", "FAILED_TO_RELOAD_FILE");
                                msg = msg.Replace("%1", path);
                                MainForm.MsgBox(msg);
                            }
                            else
                            {
                                // The swap comes first, so the rebuild, refresh, step cache
                                // clearing and caption update that follow run after mFile already
                                // refers to the new object.
                                this.ResetFileObject(newFile); // recorsd change count
                                mDoc.RebuildAllTypesFileHolder();
                                this.RefreshViews(null, RefreshInfoFlags.TypePaletteChanged);
                                MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
                                this.UpdateCaption();
                                reloaded = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from creating, reading or swapping the file is shown to
                        // the user, and the method then returns false, because reloaded is set
                        // only as the last step.
                        MainForm.DisplayException(ex);
                    }
                }
                // Recorded whether the user accepted, declined or the read failed. Declining
                // therefore suppresses the prompt until the disk time changes again.
                mDiskFileModTimeWhenPromptedToLoadModified = modTime;
            }
            return reloaded;
        }
    }

    /// <summary>
    /// Use this file holder for the "All Types" node of the TP document.
    /// </summary>
    internal class AllTypesTypePaletteFileHolder : TypePaletteFilesHolder
    {
        public AllTypesTypePaletteFileHolder(TypePalettesDocument doc, PropertyObjectFile file)
            : base(doc, file)
        {
        }

        /// <summary>
        /// Always false. Together with CanSave and CanSaveAs also returning false, the All Types
        /// holder is never reported as modified or saveable.
        /// </summary>
        public override bool IsModified
        {
            get
            {
                return false;
            }
        }

        public override bool CanSave()
        {
            return false;
        }

        public override bool CanSaveAs()
        {
            return false;
        }
    }

}
