// Stand-in for the enumerations of the engine's UI controls and their support library.
namespace NationalInstruments.TestStand.Interop.UI.Support
{
    public enum CommandKinds
    {
        Separator = 0,
        User = 1,
        CommandKind_NewSequenceFile = 2, CommandKind_Edit_NewSequenceFile = 2,
        CommandKind_OpenSequenceFiles = 3,
        CommandKind_MRUFiles_Set = 4,
        eCopyCmd = 10,
        eCutCmd = 11,
        ePasteCmd = 12,
        eDeleteCmd = 13,
        eRenameCmd = 14,
        eSelectAllCmd = 15,
        CommandKind_Login = 25,
        CommandKind_Logout = 26,
        CommandKind_UnloadAllModules = 28,
        CommandKind_UnloadStepModule = 29,
        CommandKind_RunCurrentSequence = 40,
        CommandKind_RunEntryPoint = 41,
        CommandKind_RunEntryPointOnSelectedSteps = 42,
        CommandKind_LoopEntryPointOnSelectedSteps = 43,
        CommandKind_RunSelectedSteps = 44,
        CommandKind_LoopOnSelectedSteps = 45,
        CommandKind_RunSequence = 46,
        CommandKind_RunUUT = 47,
        CommandKind_Restart = 48,
        CommandKind_ConfigureEntryPoint = 49,
        CommandKind_RunSelectedStepsUsingEntryPointsSubmenu = 50,
        CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu = 51,
        CommandKind_ExecutionEntryPoints_Set = 52,
        CommandKind_ConfigureUUT = 53,
        CommandKind_Break = 60,
        CommandKind_Resume = 61,
        CommandKind_Terminate = 62,
        CommandKind_Abort = 63,
        CommandKind_BreakAll = 64,
        CommandKind_ResumeAll = 65,
        CommandKind_TerminateAll = 66,
        CommandKind_AbortAll = 67,
        CommandKind_StepInto = 68,
        CommandKind_StepOver = 69,
        CommandKind_SetNextStep = 70,
        CommandKind_StepOut = 71,
        CommandKind_CloseCompletedExecutions = 72,
        CommandKind_TracingEnabled = 73,
        CommandKind_BreakOnFirstStep = 74,
        CommandKind_BreakOnStepFailure = 75,
        CommandKind_BreakOnSequenceFailure = 76,
        CommandKind_ToggleBreakpoint = 80,
        CommandKind_BreakpointSubmenu = 81,
        CommandKind_DisplayBreakpointSettings = 82,
        CommandKind_DisplayBreakpointsAndWatchExpressions = 83,
        CommandKind_ConfigureAdapters = 90,
        CommandKind_ConfigureStationOptions = 91,
        CommandKind_ConfigureSearchDirectories = 92,
        CommandKind_ConfigureEngineEnvironment = 93,
        CommandKind_ConfigureExternalViewers = 94,
        CommandKind_ConfigureIOConfigurationOptions = 95,
        CommandKind_ConfigureSequenceViews = 96,
        CommandKind_CustomizeTools = 97,
        Tools_SubMenu = 100,
        ToolsItem = 101,
        InsertStep_SubMenu = 102,
        EncapsulateSelectedSteps_SubMenu = 103,
        EncapsulateSelectedStepsItem = 104,
        SequenceViewConfiguration_SubMenu = 105,
        UserInterfaceItem = 106,
        CommandKind_Edit_InsertStepsSubmenu = 110,
        CommandKind_Edit_EncapsulateSelectedStepsSubmenu = 111,
        CommandKind_SequenceViewConfigurationsSubmenu = 112,
        CommandKind_SetRunModeSubmenu = 113,
        CommandKind_RunModeNormal = 114,
        CommandKind_RunModeSkip = 115,
        CommandKind_RunModeForcePass = 116,
        CommandKind_RunModeForceFail = 117,
        CommandKind_ShowExamples = 120,
        CommandKind_ShowGettingStarted = 121,
        CommandKind_ShowUpdateService = 122,
        CommandKind_ShowInList = 123,
        CommandKind_ShowInVariables = 124,
        CommandKind_LockUnlock = 125,
        CommandKind_Edit_Undo = 200,
        CommandKind_Edit_Redo = 201,
        CommandKind_Edit_SequenceProperties = 202,
        CommandKind_Edit_SequenceFileProperties = 203,
        CommandKind_Edit_SequenceFileCallbacks = 204,
        CommandKind_Edit_InsertSequence = 205,
        CommandKind_Edit_Attributes = 206,
        InsertStepItem = 207,
        CommandKind_Edit_EditPaths = 208,
        CommandKind_Edit_StepProperties = 209,
        CommandKind_Edit_EditCode = 216
    }

    public enum CaptionSources
    {
        CaptionSource_UserName = 0, seqedStationUserStatusBar = 0,
        CaptionSource_EngineEnvironment = 1, seqedEngineEnvironmentStatusBar = 1,
        CaptionSource_CurrentProcessModelFile = 2, seqedModelStatusBar = 2,
        CaptionSource_SelectedSteps = 3,
        CaptionSource_NumberOfSteps = 4,
        CaptionSource_ReportLocation = 5,
        CaptionSource_ProgressText = 6,
        CaptionSource_ProgressPercent = 7,
        CaptionSource_DocumentTooltipWithOptions = 8
    }

    public enum ImageSources
    {
        ImageSource_Execution = 0
    }

    public enum NumericSources
    {
        NumericSource_ProgressPercent = 0
    }
}

namespace NationalInstruments.TestStand.Interop.UI
{
    public enum SeqListConnectionColumns
    {
        kSequenceColumnSequenceName = 0,
        kSequenceColumnComments = 1,
        kSequenceColumnRequirements = 2
    }

    public enum ExecutionDisplayReasons
    {
        ExecutionDisplayReason_NewExecution = 0,
        ExecutionDisplayReason_Breakpoint = 1,
        ExecutionDisplayReason_BreakOnRunTimeError = 2
    }

    public enum EdgeStyles
    {
        EdgeStyle_UIStyle = 0,
        edgeUISunken = 1,
        LoweredInner = 2
    }

    public enum ExpressionEditStyles
    {
        ExpressionEditStyle_Edit = 0, ExprEditStyleExpressionTextBox = 0,
        ExpressionEditStyle_EditCombo = 1, ExprEditStyleInlineComboBoxSuggestAppend = 1
    }

    public enum StepGroupModes
    {
        StepGroupMode_OneGroup = 0,
        StepGroupMode_AllGroups = 1,
        StepGroupMode_AllGroupsInSequence = 2
    }

    public enum TextTypes
    {
        expr_general = 0,
        text = 1
    }

    public enum SpecifyExpressionEditButton
    {
        eSE_ButtonByIndex = 0, SpecifyExpressionEditButtonIterator = 0, SpecifyExpressionEditButtonDisabled = 0,
        eSE_ButtonByID = 1
    }

    public enum ErrorCheck
    {
        NoError = 0, ErrorCheck_None = 0,
        CheckForErrors = 1, ErrorCheck_Evaluate = 1, ErrorCheckNow = 1,
        TS_ErrorCheck_OnFocusLost = 2, KeepLast = 2,
        CheckIntellisense = 3,
        AsType = 4
    }

    public enum ProcessCommandLineErrors
    {
        CommandLine_NoError = 0,
        CommandLine_UnknownError = 1
    }

    public enum EditDenialReasons
    {
        EditDenialReasons_NoPrivs = 1,
        EditDenialReasons_ReadOnly = 2
    }

    public enum PerformActionOptions
    {
        PerformAction_Yes = 0,
        PerformAction_Prompt = 1,
        PerformAction_No = 2
    }
}
