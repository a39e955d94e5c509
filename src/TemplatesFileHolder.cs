/*
 * Adapts the step-insert control's templates file to the file-holder base class. FileObject reads
 * the file through the control on every access, writes take the no-save-as path, Save As is
 * refused, and both editing and saving need the EditTemplates privilege. ReloadIfModifiedDiskFile
 * asks before rereading a file changed on disk and remembers the disk timestamp it last asked
 * about, so one change is not raised twice. After a confirmed reload it rebuilds the templates
 * view from the file's Root property.
 */
using System;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    /// <summary>
    /// FileHolderBase object for a SeqEditStepInsertCtrl's templates file.
    /// </summary>
    internal sealed class TemplatesFileHolder : FileHolderBase
    {
        /// <summary>
        /// Disk time at the last prompt or at construction; a disk change is raised again only once
        /// the file's time differs from it.
        /// </summary>
        private DateTime mDiskFileModTimeWhenPromptedToLoadModified;
        private SeqEditStepInsertCtrl mCtrl;

        public TemplatesFileHolder(SeqEditStepInsertCtrl ctrl)
            : base(MainForm.GetMainForm(), ctrl)
        {
            // Assigned before FileObject is read below, since that getter goes through mCtrl.
            mCtrl = ctrl;
            if (FileObject != null)
            {
                // Starting from the current timestamp means a file already changed on disk is not
                // prompted about until it changes again, except through the PromptToLoadModified
                // case.
                mDiskFileModTimeWhenPromptedToLoadModified = TSPath.GetFileModificationTime(FileObject.Path);
            }
            RecordChangeCount();
        }
        //************************************************************************************
        // Property Implementations
        //************************************************************************************
        public override PropertyObjectFile FileObject
        {
            get
            {
                return mCtrl.mStepInsertCtrl.TemplatesFile;
            }
        }

        public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            return NoSaveAsWriteFileImpl(pathName, writeFormat, out userCancelled);
        }

        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTemplates");
            }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTemplates");
            }
        }

        public override bool CanSaveAs()
        {
            return false;
        }

        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool promptedAndConfirmed = ((reloadOptions & ReloadOptions.PromptToLoadModified) != 0);
            bool loaded = false;
            bool reloadDisplayed = false;
            // When PromptToLoadModified is passed and the holder reports user edits, the timestamp
            // check is bypassed and the user is asked even if the disk file is unchanged.
            bool silentReload = (promptedAndConfirmed && base.IsModifiedByUser);
            if (FileObject != null && (FileObject.IsDiskFileModified != 0 || silentReload))
            {
                string path = FileObject.Path;
                DateTime lastFileMod = TSPath.GetFileModificationTime(path);
                if (lastFileMod != mDiskFileModTimeWhenPromptedToLoadModified || silentReload)
                {
                    string msg;
                    // Unsaved in-memory edits select the other prompt text; %1 in either text
                    // becomes the path.
                    if (FileObject.IsModifiedByUser)
                    {
                        msg = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                    }
                    else
                    {
                        msg = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
                    }
                    msg = msg.Replace("%1", path);
                    DialogResult result = MainForm.MsgBox(msg,
                        MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    loaded = (result == DialogResult.Yes);
                }

                if (loaded)
                {
                    try
                    {
                        using (new AutoWaitCursor())
                        {
                            // Type conflicts are resolved by replacing the types with those read
                            // from the file.
                            FileObject.ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_Replace);
                            FileObject.IncChangeCount();

                            // A file without Root is dropped: TemplatesFile becomes null, so
                            // FileObject returns null from then on, and the view is cleared.
                            if (FileObject.Data.Exists("Root", 0))
                            {
                                mCtrl.mStepInsertCtrl.TemplatesViewControl.SetRoot(
                                    FileObject.Data.GetPropertyObject("Root", 0));
                            }
                            else
                            {
                                mCtrl.mStepInsertCtrl.TemplatesFile = null;
                                mCtrl.mStepInsertCtrl.TemplatesViewControl.ClearRoot();
                            }
                            mCtrl.mStepInsertCtrl.TemplatesViewControl.Rebuild();
                            RefreshViews(null, 0);
                            UpdateCaption();
                            // Set only after every step succeeds; an exception is shown to the
                            // user and leaves the result false.
                            reloadDisplayed = true;
                        }
                    } catch(Exception e)
                    {
                        MainForm.DisplayException(e);
                    }
                }

                // Recorded whether the user answered Yes or No or the reload failed, so declining
                // keeps the same change from being raised on the next check.
                mDiskFileModTimeWhenPromptedToLoadModified = lastFileMod;
            }
            return reloadDisplayed;
        }
    }
}
