/*
 * Wraps the station globals file of a StationGlobalsDocument as a file holder. Save As is refused,
 * Save is allowed only in Edit or Break mode, and editing requires the EditStationGlobals
 * privilege. The holder remembers the disk modification time it last prompted about, so one
 * external change produces at most one reload prompt. DoReload reloads globals through the engine,
 * clears the document's undo stack, rebinds its variables view and refreshes related views.
 * ReloadIfModifiedDiskFile asks the user before calling DoReload, while ForceReload calls it
 * without asking.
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
    /// This class wraps a PropertyObjectFile and provides file level operations.
    /// </summary>
    internal sealed class StationGlobalsFileHolder : FileHolderBase
    {
        /// <summary>
        /// Disk modification time of the file when it was last checked or prompted about; a prompt
        /// appears only when the current time differs from this, or when a modified-document reload
        /// is requested.
        /// </summary>
        private DateTime mDiskFileModTimeWhenPromptedToLoadModified;
        private StationGlobalsDocument mDoc;

        /// <summary>
        /// mDoc must be assigned before the path is read, because FileObject returns
        /// mDoc.StationGlobalsFile.
        /// </summary>
        public StationGlobalsFileHolder(StationGlobalsDocument doc)
            : base(MainForm.GetMainForm(), doc)
        {
            mDoc = doc;
            // Initialize mDiskFileModTimeWhenPromptedToLoadModified
            mDiskFileModTimeWhenPromptedToLoadModified = NationalInstruments.TestStand.TSUtils.TSPath.GetFileModificationTime(FileObject.Path);
            // Start change count check at zero
            RecordChangeCount();

        }

        #region Properties

        public override PropertyObjectFile FileObject
        {
            get
            {
                return mDoc.StationGlobalsFile;
            }
        }

        /// <summary>
        /// Writes through NoSaveAsWriteFileImpl, in line with CanSaveAs returning false.
        /// </summary>
        public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            return NoSaveAsWriteFileImpl(pathName, writeFormat, out userCancelled);
        }

        #endregion

        #region Privilege Properties

        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditStationGlobals");
            }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Can ... Properties & Methods
        /// <summary>
        /// Adds an application mode check to the base rules: saving is allowed only in Edit or
        /// Break mode.
        /// </summary>
        public override bool CanSave()
        {
            MainForm.AppModes AppMode = MainForm.GetMainForm().ApplicationMode;
            return base.CanSave() && (AppMode == MainForm.AppModes.Edit || AppMode == MainForm.AppModes.Break);
        }

        public override bool CanSaveAs()
        {
            return false;
        }

        #endregion

        #region Operation Methods

        // Calls the engine and refreshes station globals
        private bool DoReload()
        {
            // Returns true only if every step completes. Any exception is displayed and yields
            // false.
            bool bSuccess = false;
            try
            {
                using (new AutoWaitCursor())
                {                  
                    MainForm.GetTSEngine().ReloadGlobals();
                    mDoc.UndoStack.Clear();
                    // Create a PropertyObject with a single station globals subproperty
                    PropertyObject tempContainer = MainForm.GetMainForm().Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container,
                        false, "", 0);
                    tempContainer.SetPropertyObject("StationGlobals",
                        513,
                        MainForm.GetMainForm().Engine.Globals);
                    // Takes back the container's first subproperty, which is the StationGlobals
                    // entry just set, and uses it as the root of the variables view.
                    PropertyObject stationGlobals = tempContainer.GetPropertyObject(tempContainer.GetNthSubPropertyName("", 0, 0), 1024);
                    ((mDoc as StationGlobalsDocument).VariablesViewControl as VariablesViewNet).SetRoot(
                        stationGlobals);
                    // Refreshes this document, then sequence file documents, the caption and the
                    // step insert pane's step type tree.
                    RefreshViews(null, RefreshInfoFlags.ForceRefresh);
                    MainForm.GetMainForm().RefreshViews(MainForm.DocTypes.SeqFileDoc, null, RefreshInfoFlags.ForceRefresh);
                    UpdateCaption();
                    MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
                    bSuccess = true;
                }
            }
            catch (Exception e)
            {
                MainForm.DisplayException(e);
            }
            return bSuccess;
        }

        // This will reload the station globals if the user answers "Yes" to the load question
        // and returns true if the files was actually reloaded.
        public bool ReloadIfModifiedDiskFile(bool reloadDocIfModified, bool userInitiated)
        {
            bool shouldUnlockAndLoad = false;
            bool reloaded = false;
            // A reload of user-modified content is considered only when the caller asks for it and
            // the document has user edits.
            bool reloadModified = (reloadDocIfModified && IsModifiedByUser);
            if (FileObject != null && (FileObject.IsDiskFileModified != 0 || reloadModified))
            {
                string tempStr;
                DateTime currentModTime = NationalInstruments.TestStand.TSUtils.TSPath.GetFileModificationTime(FileObject.Path);
                // Example: if the file changed on disk and the user answered No, the stored time
                // equals the current time afterwards, so a later call with the same time and no
                // modified-reload request does not prompt again.
                if (currentModTime != mDiskFileModTimeWhenPromptedToLoadModified
                    || reloadModified)
                { // Only prompt if we don't already know about this mod time
                    // The prompt text depends on who started the check and whether the in-memory
                    // file has user edits; %1 is replaced with the file path.
                    if (userInitiated)
                    {
                        tempStr = MainForm.RString("SEQEDIT_DIALOGS", "USER_INITIATED_PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                    }
                    else if (FileObject.IsModifiedByUser)
                    {
                        tempStr = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
                    }
                    else
                    {
                        tempStr = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
                    }
                    tempStr = tempStr.Replace("%1", FileObject.Path);
                    DialogResult result = MainForm.MsgBox(tempStr, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    shouldUnlockAndLoad = result == DialogResult.Yes;
                }

                if (shouldUnlockAndLoad)
                {
                    reloaded = DoReload();
                }

                // Stored whether or not the user chose to reload.
                mDiskFileModTimeWhenPromptedToLoadModified = currentModTime;
            }
            return reloaded;
        }

        /// <summary>
        /// Reloads without prompting and then records the current disk time, even if DoReload
        /// failed.
        /// </summary>
        public void ForceReload()
        {
            DoReload();
            mDiskFileModTimeWhenPromptedToLoadModified = NationalInstruments.TestStand.TSUtils.TSPath.GetFileModificationTime(FileObject.Path);
        }
        #endregion

        #region ITSFileHolder Methods
        /// <summary>
        /// Maps the Modified option onto reloadDocIfModified and always treats the request as not
        /// user-initiated.
        /// </summary>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            bool reloadDocIfModified = (reloadOptions & ReloadOptions.Modified) != 0;
            return ReloadIfModifiedDiskFile(reloadDocIfModified, false);
        }
        #endregion
    }
}
