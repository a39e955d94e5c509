// The editor's refresh and reload options: what a view refresh covers and how a file holder reloads a file changed on disk.
using System;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// What a refresh of the views covers. The files spell several flags more than one way;
    /// each spelling of one flag has the same value.
    /// </summary>
    [Flags]
    public enum RefreshInfoFlags
    {
        // Nothing beyond what changed in the file.
        None = 0,
        Empty = 0,
        RefreshInfoFlags_None = 0,
        kRefreshNone = 0,

        // Only values changed: views update the values they show and keep their rows.
        ValueRefresh = 0x1,
        RIF_RefreshValue = 0x1,
        RecordValue = 0x1,
        eValueChangeOnly = 0x1,
        kRefreshValueOnly = 0x1,
        Variables = 0x1,
        RefreshInfoFlag_DisplayNewExpansionState = 0x1,

        // Rebuild the views even when the file's change count did not move.
        ForceRefresh = 0x2,
        ForceUpdate = 0x2,
        RefreshInfoFlag_RefreshAllViews = 0x2,

        // The structure of the file or of an object in it changed.
        StructureOrChildChanged = 0x4,
        AllChanged = 0x4,
        ActiveObjectModified = 0x4,

        // Menus, toolbars and other document layout follow the current settings.
        LayoutFlags = 0x8,
        kRefreshMenus = 0x8,
        DocumentToolbars = 0x8,
        kRefreshDocumentUI = 0x8,

        // Clear the step selection of the document.
        ClearStepSelection = 0x10,

        // The type palettes or the categories of types changed.
        TypePaletteChanged = 0x20,
        eRefreshTypePaletteCategories = 0x20,
        RebuildAllTypesFileHolder = 0x20,

        // Evaluate the watch expressions again.
        WatchEvaluate = 0x40,

        // Show the most recent values of the variables.
        eShowMostRecentValues = 0x80,

        // Keep the expansion of the trees.
        eRetainExpansion = 0x100,

        // Refresh only what is cheap to refresh.
        kRefreshMinImpact = 0x200,

        // The settings of an execution changed.
        ExecutionSettings = 0x400,

        // The text that shows the file (captions, names) changed.
        UpdateFileText = 0x800,

        // Select the refreshed object in the type palettes.
        SelectInTypesPalette = 0x1000,

        // An execution stopped.
        UpdateExecutionStop = 0x2000,

        // The status shown in the step trees changed.
        kRefreshInfo_StepTreeStatus = 0x4000,

        // The step properties shown in the step settings changed.
        RIF_StepProperties = 0x8000,

        // The steps list of the document changed.
        RIF_StepsNavigator = 0x10000,

        // The view type changed.
        ViewType = 0x20000,

        // Lay the views out again.
        RefreshInfoFlag_RecomputeLayouts = 0x40000,

        // The analyzer documents update their references and locks.
        RefreshInfoFlags_AnalyzerDoc_RefreshReferencesAndLocks = 0x80000,

        // The file was read again from disk.
        ReloadFromDisk = 0x100000,
        ForceReadFromDisk = 0x100000,

        // Another sequence file was placed in the document.
        kRefreshSequenceFileChanged = 0x200000,

        // Refresh everything.
        All = ForceRefresh | StructureOrChildChanged | LayoutFlags | TypePaletteChanged | ExecutionSettings | UpdateFileText
            | kRefreshInfo_StepTreeStatus | RIF_StepProperties | RIF_StepsNavigator | RefreshInfoFlag_RecomputeLayouts
            | RefreshInfoFlags_AnalyzerDoc_RefreshReferencesAndLocks,
        RIF_All = All,
        kRefreshInfo_All = All,
        RefreshInfoFlags_FullRefresh = All,
        kRefreshEverything = All
    }

    /// <summary>
    /// How a file holder reloads a file that changed on disk.
    /// </summary>
    [Flags]
    public enum ReloadOptions
    {
        ReloadOptions_None = 0,

        // Also offer to reload a file that the user modified, even when its disk file did not change.
        ReloadDocIfModified = 0x1,
        Modified = 0x1,
        Prompt = 0x1,
        PromptToLoadModified = 0x1,
        ReloadOnModDiskFile = 0x1,
        ReloadUnmodifiedFileOnly = 0x1,

        // Check every file the holder manages, not just its own file.
        CheckAllFiles = 0x2
    }
}
