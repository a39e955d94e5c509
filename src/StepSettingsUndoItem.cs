using System;
using System.Collections;

using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    /// <summary>
    /// Undo/redo command for changes made in the step settings editors.
    /// </summary>
    public class StepSettingsUndoItem : IUndoItem
    {
        //===================================================================
        //
        // Public properties.
        //
        //===================================================================
        #region Properties

        /// <summary>
        /// Is this item is a structural change?
        /// </summary>
        public bool ChangedStructure
        {
            get { return mChangedStructure; }
        }

        #endregion

        //===================================================================
        //
        // Public methods.
        //
        //===================================================================
        #region Public Methods

        /// <summary>
        /// Initialize from a command.
        /// </summary>
        public StepSettingsUndoItem(
            DocumentStepSettingsEditManagerBase editManager,
            int beforeChangeCount,
            int afterChangeCount,
            IUndoControl initiatingControl,
            ArrayList commandList,
            bool changedStructure,
            ISelectedObjects selectedSteps)
        {
            mEditManager = editManager;
            mFileHolder = editManager.Document.FileHolder;

            // Without an initiating control the description stays empty and no control locations
            // are recorded, so undo and redo only move the selection back to the edited steps.
            mDescription = (initiatingControl == null) ? string.Empty : GetCommandDescription(initiatingControl);
            mBeforeDoChangeCount = beforeChangeCount;
            mAfterDoChangeCount = afterChangeCount;
            mEditCommandList = commandList;
            mChangedStructure = changedStructure;
            mRefreshEnabled = true;

            // The selection is kept as passed in; the caller supplies the copy. It is enumerated
            // later, both to build the locations and to answer EditedObjects.
            mEditedSteps = selectedSteps;

            // Create the locations to use
            if (initiatingControl != null)
            {
                // GetUndoLocation may return null; the undo location then stays null and the
                // pre-edit locations name only the steps.
                LocationSpec undoLocation = initiatingControl.GetUndoLocation();
                if (undoLocation != null)
                {
                    mUndoControlLocation = new StepSettingsControlLocation(undoLocation);
                }

                if (initiatingControl.HasDistinctRedoLocation)
                {
                    mRedoControlLocation = new StepSettingsControlLocation(initiatingControl.GetRedoLocation());
                }
                else
                {
                    // The same ControlLocation object then serves undo and redo, and may be null.
                    // GotoLocation restores its highlight flag afterwards, so sharing it is
                    // harmless.
                    mRedoControlLocation = mUndoControlLocation;
                }
            }
        }

        #endregion

        //===================================================================
        //
        // Methods.
        //
        //===================================================================
        #region Methods

        /// <summary>
        /// Get the editor locations (what to show or select) before the operation was performed.
        /// </summary>
        private Locations GetPreEditLocations()
        {
            // Built on first use and then cached, so the step list is read only once for this
            // item.
            if (mPreEditLocations == null)
            {
                mPreEditLocations = MiscUtil.NewUndoRedoLocations(mEditManager.MainForm.Engine);
                AddStepLocations(mPreEditLocations);
                if (mUndoControlLocation != null)
                {
                    // ApplicationSite and UserData are set only when a control location exists;
                    // otherwise the location covers just the steps.
                    mPreEditLocations.ApplicationSite = ApplicationSites.ApplicationSite_StepSettingsPane;
                    mPreEditLocations.UserData = mUndoControlLocation;
                }
            }

            return mPreEditLocations;
        }

        /// <summary>
        /// Get the editor locations (what to show or select) after the operation was performed.
        /// </summary>
        private Locations GetPostEditLocations()
        {
            if (mPostEditLocations == null)
            {
                mPostEditLocations = MiscUtil.NewUndoRedoLocations(mEditManager.MainForm.Engine);
                AddStepLocations(mPostEditLocations);
                if (mRedoControlLocation != null)
                {
                    mPostEditLocations.ApplicationSite = ApplicationSites.ApplicationSite_StepSettingsPane;
                    mPostEditLocations.UserData = mRedoControlLocation;
                }
            }

            return mPostEditLocations;
        }

        private void AddStepLocations(Locations locations)
        {
            foreach (PropertyObject step in mEditedSteps)
            {
                locations.AddFileLocationByObject(step, PropertyObjectElements.PropertyObjectElement_Id, 0, -1);
            }
        }

        /// <summary>
        /// undo == true goes to the pre-edit state and false to the post-edit state. The focus-rect
        /// setting is overridden only for this one navigation and then put back.
        /// </summary>
        private void GotoLocation(bool undo, bool highlightWithFocusRect)
        {
            Locations loc = undo ? PreEditLocations : PostEditLocations;
            ControlLocation controlLocation = loc.UserData as ControlLocation;
            if (controlLocation != null)
            {
                bool oldValue = controlLocation.HighlightWithFocusRect;
                controlLocation.HighlightWithFocusRect = highlightWithFocusRect;
                loc.GotoLocation(0);
                controlLocation.HighlightWithFocusRect = oldValue;
            }
            else
            {
                loc.GotoLocation(0);
            }
        }

        /// <summary>
        /// Go the the location and perform the operation.
        /// </summary>
        public void Execute(bool undo, bool refreshEnabled)
        {
            // Every return path below reaches EndUndoOrRedoCommand, so Begin and End stay paired.
            mEditManager.BeginUndoOrRedoCommand(undo);

            if (refreshEnabled && RefreshEnabled)
            {
                // Before applying the commands, show where they currently apply: when undoing,
                // that is the post-edit location. No focus rect is drawn for this step.
                GotoLocation(!undo, false);
            }

            // We must execute them in reverse order when undoing.
            if (undo)
            {
                // The list is reversed in place, so for example [A, B, C] is undone as C, B, A.
                mEditCommandList.Reverse();
            }

            foreach (ICommand cmd in mEditCommandList)
            {
                if (undo)
                {
                    cmd.Undo();
                }
                else
                {
                    cmd.Do();
                }
            }

            // Put it back in the order the commands were executed
            if (undo)
            {
                mEditCommandList.Reverse();
            }

            // Restore the changecount
            mFileHolder.FileObject.ChangeCount = undo ? mBeforeDoChangeCount : mAfterDoChangeCount;

            // Whether the UI is refreshed requires both the caller's flag and this item's
            // RefreshEnabled.
            mEditManager.EndUndoOrRedoCommand(this, refreshEnabled && RefreshEnabled);

            if (refreshEnabled && RefreshEnabled)
            {
                // After the commands run, show the resulting state with the focus rect. For undo,
                // that is the pre-edit location.
                GotoLocation(undo, true);
            }
        }

        /// <summary>
        /// Get the description of what was done from a command.
        /// </summary>
        private static string GetCommandDescription(IUndoControl initiatingControl)
        {
            // A null or empty description is replaced by placeholder text, so the undo and redo
            // menus never show a blank entry.
            string description = initiatingControl.CommandDescription;
            if (description == null || description.Length == 0)
            {
                // This will help us in debugging
                description = "<need a command description!>";
            }

            return description;
        }

        /// <summary>
        /// Verify the changecount is what we expect it to be.
        /// </summary>
        public void VerifyChangeCount(bool undo)
        {
            // Before an undo, the file must still be at the after-edit count; before a redo, it
            // must be at the before-edit count.
            MiscUtil.VerifyChangeCountForUndo(MainForm.GetTSEngine(), mFileHolder.FileObject, undo ? mAfterDoChangeCount : mBeforeDoChangeCount);
        }

        #endregion

        //===================================================================
        //
        // Public Properties.
        //
        //===================================================================
        #region Properties

        /// <summary>
        /// Edit manager this item belongs to.
        /// </summary>
        public DocumentStepSettingsEditManagerBase EditManager
        {
            get { return mEditManager; }
        }

        /// <summary>
        /// Can I undo right now?
        /// </summary>
        public bool CanUndo
        {
            // Undo and redo are both allowed exactly when the file holder can be edited.
            get { return mFileHolder.CanEdit(false); }
        }

        /// <summary>
        /// Can I redo right now?
        /// </summary>
        public bool CanRedo
        {
            get { return mFileHolder.CanEdit(false); }
        }

        /// <summary>
        /// Undo my stuff.
        /// </summary>
        public void Undo()
        {
            // The change count is checked before anything is executed or navigated.
            VerifyChangeCount(true);
            Execute(true, true);
        }

        /// <summary>
        /// Redo my stuff.
        /// </summary>
        public void Redo()
        {
            VerifyChangeCount(false);
            Execute(false, true);
        }

        /// <summary>
        /// Description of item to be undone.
        /// </summary>
        public string UndoDescription
        {
            get { return mDescription; }
        }

        /// <summary>
        /// Description of item to be redone.
        /// </summary>
        public string RedoDescription
        {
            get { return mDescription; }
        }
        /// <summary>
        /// File that is being edited.
        /// </summary>
        public PropertyObjectFile EditedFile
        {
            get { return mFileHolder.FileObject; }
        }

        /// <summary>
        /// PropertyObjects that are being edited.
        /// </summary>
        public PropertyObject[] EditedObjects
        {
            get
            {
                // A new array is built on every call, so callers may change it freely.
                PropertyObject[] editedObjects = new PropertyObject[mEditedSteps.Count];
                mEditedSteps.CopyTo(editedObjects, 0);
                return editedObjects;
            }
        }

        /// <summary>
        /// Kind of edit that is undone.
        /// </summary>
        public EditKinds UndoEditKind
        {
            // One edit kind applies to both directions, chosen by ChangedStructure alone.
            get { return ChangedStructure ? EditKinds.EditKind_Structure : EditKinds.EditKind_Data; }
        }

        /// <summary>
        /// Kind of edit that is redone.
        /// </summary>
        public EditKinds RedoEditKind
        {
            get { return ChangedStructure ? EditKinds.EditKind_Structure : EditKinds.EditKind_Data; }
        }

        /// <summary>
        /// The parent undo stack.
        /// </summary>
        public UndoStack UndoStack
        {
            get { return mUndoStack; }
            set { mUndoStack = value; }
        }

        /// <summary>
        /// This allows us to indicate whether or not this undo item should do
        /// a refresh of the UI when the undo or redo occurs.
        /// </summary>
        public bool RefreshEnabled
        {
            get { return mRefreshEnabled; }
            set { mRefreshEnabled = value; }
        }

        /// <summary>
        /// Locations of editors before the operation was performed.
        /// </summary>
        public Locations PreEditLocations
        {
            get { return GetPreEditLocations(); }
        }

        /// <summary>
        /// Locations of editors after the operation was performed.
        /// </summary>
        public Locations PostEditLocations
        {
            get { return GetPostEditLocations(); }
        }

        /// <summary>
        /// ChangeCount of the file before being edited.
        /// </summary>
        public int PreEditChangeCount
        {
            get { return mBeforeDoChangeCount; }
        }

        /// <summary>
        /// ChangeCount of the file after being edited.
        /// </summary>
        public int PostEditChangeCount
        {
            get { return mAfterDoChangeCount; }
        }

        #endregion

        //===================================================================
        //
        // Private data members.
        //
        //===================================================================
        #region Data Members
        private Locations mPreEditLocations;
        private Locations mPostEditLocations;
        private ArrayList mEditCommandList;
        private string mDescription;
        private int mBeforeDoChangeCount;
        private int mAfterDoChangeCount;
        private DocumentStepSettingsEditManagerBase mEditManager;
        private ITSFileHolder mFileHolder;
        private UndoStack mUndoStack;
        private bool mChangedStructure;
        private bool mRefreshEnabled;
        private ISelectedObjects mEditedSteps;  // PropertyObjects that were edited.
        private ControlLocation mUndoControlLocation;
        private ControlLocation mRedoControlLocation;

        #endregion
    }
}
