// Stand-in for the test engine's execution-side enumerations (run and termination states, UI message codes,
// output message severities, watch expression break kinds).
using System;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum ExecutionRunStates
    {
        ExecRunState_Running = 1, ExecutionRunState_Running = 1, ExecutionRunStates_Running = 1,
        ExecRunState_Paused = 2, ExecutionRunState_Paused = 2, ExecutionRunStates_Paused = 2,
        ExecRunState_Stopped = 3, ExecutionRunState_Stopped = 3, ExecutionRunStates_Stopped = 3,
        ExecutionRunStates_PausedWaitingForUser = 4,
        ExecutionRunStates_CalledProcessCompleted = 5
    }

    public enum ExecutionTerminationStates
    {
        ExecTermState_Normal = 1, ExecutionTerminationState_Normal = 1,
        ExecTermState_Aborting = 2, ExecutionTerminationState_Aborting = 2,
        ExecTermState_Terminating = 3, ExecutionTerminationState_Terminating = 3,
        ExecTermState_TerminatingInteractive = 4,
        ExecTermState_KillingThreads = 5
    }

    public enum UIMessageCodes
    {
        UIMsg_ProgressPercent = 1,
        UIMsg_ProgressText = 2,
        UIMsg_StartExecution = 3,
        UIMsg_EndExecution = 4,
        UIMsg_StartFileExecution = 5,
        UIMsg_EndFileExecution = 6,
        UIMsg_BreakOnUserRequest = 7,
        UIMsg_BreakOnBreakpoint = 8,
        UIMsg_BreakOnRunTimeError = 9,
        UIMsg_ResumeFromBreak = 10,
        UIMsg_TerminatingExecution = 11,
        UIMsg_TerminationCancelled = 12,
        UIMsg_AbortingExecution = 13,
        UIMsg_KillingExecutionThreads = 14,
        UIMsg_StartInteractiveExecution = 15,
        UIMsg_Trace = 16,
        UIMsg_DisplayReport = 17,
        UIMsg_OutputMessages = 18,
        UIMsg_RefreshWindows = 19,
        UIMsg_ChildUpdated = 20,
        // An undo item posted to the engine reaches the application as the notice that it was enqueued.
        UIMsg_UndoItemEnqueued = 21, UIMsg_PostUndoItem = 21, UI_MSG_PUSH_UNDO_ITEM = 21,
        UIMsg_GotoLocation = 23,
        UIMsg_OpenWindows = 24,
        UIMsg_CascadeWindows = 25,
        UIMsg_TileWindows = 26,
        UIMsg_ModelState_Initializing = 30,
        UIMsg_ModelState_Waiting = 31,
        UIMsg_ModelState_Identified = 32,
        UIMsg_ModelState_BeginTesting = 33,
        UIMsg_ModelState_TestingComplete = 34,
        UIMsg_ModelState_PostProcessingComplete = 35,
        UIMsg_ModelState_EnteringCleanup = 36,
        UIMsg_ModelState_BatchIdentified = 37,
        UIMsg_InvokeUIForSweepExecution = 40,
        UIMsg_SweepExecutionIterationStarting = 41,
        UIMsg_SweepExecutionIterationComplete = 42,
        UIMsg_UserMessageBase = 10000
    }

    public enum OutputMessageSeverityTypes
    {
        OutputMsgSev_Information = 0, OutputMessageSeverityTypes_Message = 0, Comment = 0,
        OutputMsgSev_Warning = 1, Warning = 1,
        OutputMsgSev_Error = 2
    }

    public enum WatchExpressionBreakType
    {
        WEBreakType_NoBreak = 0,
        WEBreakType_WhenTrue = 1,
        WEBreakType_OnChange = 2
    }

    public enum CPUAffinityForNewThreadOptions
    {
        CPUAffinityForNewThreadOptions_UseStationOption = 0,
        CPUAffinityForNewThreadOptions_UseCallerAffinity = 1,
        CPUAffinityForNewThreadOptions_UseAllCPUs = 2,
        CPUAffinityForNewThreadOptions_UseCustom = 3
    }
}
