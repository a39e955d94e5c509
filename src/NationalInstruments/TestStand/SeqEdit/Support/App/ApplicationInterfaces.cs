// The editor's application, document and file-holder contracts: what the main form, the documents and the file holders provide to each other.
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// The application that hosts the documents: its engine, its top-level window and the
    /// refresh and file lookup services the documents and file holders call, and the test vectors
    /// table that a sweep step's settings panel opens.
    /// </summary>
    public interface ITSApplication
    {
        Engine Engine { get; }
        Form TopLevelForm { get; }
        string MessageBoxCaption { get; }
        bool AllowEditingOfReadOnlyFiles { get; }
        ITSFileHolder WorkspaceFileHolder { get; }
        void RefreshAllViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags);
        void RefreshViewsWithThisFile(PropertyObjectFile file, object objToExcludeFromRefreshing, RefreshInfoFlags flags);
        void RefreshForAddUsedTypes(ITSFileHolder fileHolder);
        void RefreshWorkspaceView(bool refreshSCCStateOnly);
        void ShowSweepLoopTestVectorsTable(Step sweepLoopStep, PropertyObject record, ParameterizedInputRecordStream inputStream, ParametricSweepParametersUserControl sweepLoopParametersUserControl, TestVectorsTableLocationsDetail testVectorsTableLocationsDetail);
    }

    /// <summary>
    /// An application that counts the worker threads file actions start, so that it can wait
    /// for them before it closes.
    /// </summary>
    public interface ITSAppWithworkers
    {
        int NumWorkers { get; }
        bool AllowNewWorkers { set; }
        bool IncrWorkerCount();
        void DecrWorkerCount();
    }

    /// <summary>
    /// A document window or pane that shows one or more files.
    /// </summary>
    public interface ITSDocument
    {
        ITSFileHolder FileHolder { get; }
        List<ITSFileHolder> AllFileHolders { get; }
        UndoStack UndoStack { get; }
        void UpdateCaption();
        void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags);
        void RefreshForFileUnlock();
        void OnPathChangedBySaveAs(string originalPath);
        void UpdateForChangedType(PropertyObject type);
        void UpdateForTypeAddedOrRemoved(bool added, PropertyObject type, PropertyObjectFile file);
        void GotoLocation(Locations locations);
    }

    /// <summary>
    /// Holds one file for a document: editing and saving rights, modification state, captions
    /// and the file operations.
    /// </summary>
    public interface ITSFileHolder
    {
        ITSDocument Document { get; }
        PropertyObjectFile FileObject { get; }
        string FilePath { get; }
        string DisplayName { get; }
        bool IsReadOnly { get; }
        bool IsModified { get; }
        bool IsModifiedByUser { get; }
        bool PromptForCheckout { get; set; }
        bool CurrentUserHasSavePrivilege { get; }
        bool CurrentUserHasEditPrivilege { get; }
        bool CanEdit(bool allowWhileExecuting);
        bool PrepareToEdit(bool allowWhileExecuting);
        void AddUsedTypes(PropertyObject obj, TypeUsageList typesUsed);
        bool ChangeCountIncremented();
        void RecordChangeCount();
        bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions);
        void MarkAsModified();
        bool CanSave();
        bool CanSaveAs();
        bool Save();
        bool SaveAs();
        bool SaveForCloseWindow();
        string GetCaption(bool withFileState);
        string GetCaptionFileState();
        void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags);
    }
}
