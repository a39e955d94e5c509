// Stand-in for the event argument classes and delegates of the engine's ActiveX UI control wrappers.
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    public class _ApplicationMgrEvents_UIMessageEventEvent
    {
        public UIMessage uiMsg;
        public bool cancel;
        public _ApplicationMgrEvents_UIMessageEventEvent(UIMessage uiMsg, bool cancel) { this.uiMsg = uiMsg; this.cancel = cancel; }
    }
    public delegate void _ApplicationMgrEvents_UIMessageEventEventHandler(object sender, _ApplicationMgrEvents_UIMessageEventEvent e);

    public class _ApplicationMgrEvents_AfterUIMessageEventEvent
    {
        public UIMessage uiMsg;
        public _ApplicationMgrEvents_AfterUIMessageEventEvent(UIMessage uiMsg) { this.uiMsg = uiMsg; }
    }
    public delegate void _ApplicationMgrEvents_AfterUIMessageEventEventHandler(object sender, _ApplicationMgrEvents_AfterUIMessageEventEvent e);

    public class _ApplicationMgrEvents_SequenceFileOpenedEvent
    {
        public SequenceFile file;
        public _ApplicationMgrEvents_SequenceFileOpenedEvent(SequenceFile file) { this.file = file; }
    }
    public delegate void _ApplicationMgrEvents_SequenceFileOpenedEventHandler(object sender, _ApplicationMgrEvents_SequenceFileOpenedEvent e);

    public class _ApplicationMgrEvents_SequenceFileClosingEvent
    {
        public SequenceFile file;
        public bool cancel;
        public _ApplicationMgrEvents_SequenceFileClosingEvent(SequenceFile file, bool cancel) { this.file = file; this.cancel = cancel; }
    }
    public delegate void _ApplicationMgrEvents_SequenceFileClosingEventHandler(object sender, _ApplicationMgrEvents_SequenceFileClosingEvent e);

    public class _ApplicationMgrEvents_QueryCloseSequenceFileEvent
    {
        public SequenceFile file;
        public bool cancel;
        public _ApplicationMgrEvents_QueryCloseSequenceFileEvent(SequenceFile file, bool cancel) { this.file = file; this.cancel = cancel; }
    }
    public delegate void _ApplicationMgrEvents_QueryCloseSequenceFileEventHandler(object sender, _ApplicationMgrEvents_QueryCloseSequenceFileEvent e);

    public class _ApplicationMgrEvents_DisplaySequenceFileEvent
    {
        public SequenceFile file;
        public int reason;
        public _ApplicationMgrEvents_DisplaySequenceFileEvent(SequenceFile file, int reason) { this.file = file; this.reason = reason; }
    }
    public delegate void _ApplicationMgrEvents_DisplaySequenceFileEventHandler(object sender, _ApplicationMgrEvents_DisplaySequenceFileEvent e);

    public class _ApplicationMgrEvents_DisplayExecutionEvent
    {
        public Execution exec;
        public ExecutionDisplayReasons reason;
        public _ApplicationMgrEvents_DisplayExecutionEvent(Execution exec, ExecutionDisplayReasons reason) { this.exec = exec; this.reason = reason; }
    }
    public delegate void _ApplicationMgrEvents_DisplayExecutionEventHandler(object sender, _ApplicationMgrEvents_DisplayExecutionEvent e);

    public class _ApplicationMgrEvents_DisplayReportEvent
    {
        public Execution exec;
        public _ApplicationMgrEvents_DisplayReportEvent(Execution exec) { this.exec = exec; }
    }
    public delegate void _ApplicationMgrEvents_DisplayReportEventHandler(object sender, _ApplicationMgrEvents_DisplayReportEvent e);

    public class _ApplicationMgrEvents_ExecutionClosedEvent
    {
        public Execution exec;
        public _ApplicationMgrEvents_ExecutionClosedEvent(Execution exec) { this.exec = exec; }
    }
    public delegate void _ApplicationMgrEvents_ExecutionClosedEventHandler(object sender, _ApplicationMgrEvents_ExecutionClosedEvent e);

    public class _ApplicationMgrEvents_UserChangedEvent
    {
        public User newUser;
        public _ApplicationMgrEvents_UserChangedEvent(User newUser) { this.newUser = newUser; }
    }
    public delegate void _ApplicationMgrEvents_UserChangedEventHandler(object sender, _ApplicationMgrEvents_UserChangedEvent e);

    public class _ApplicationMgrEvents_WaitEvent
    {
        public bool showWait;
        public _ApplicationMgrEvents_WaitEvent(bool showWait) { this.showWait = showWait; }
    }
    public delegate void _ApplicationMgrEvents_WaitEventHandler(object sender, _ApplicationMgrEvents_WaitEvent e);

    public class _ApplicationMgrEvents_ReportErrorEvent
    {
        public int errorCode;
        public string errorMessage;
        public _ApplicationMgrEvents_ReportErrorEvent(int errorCode, string errorMessage) { this.errorCode = errorCode; this.errorMessage = errorMessage; }
    }
    public delegate void _ApplicationMgrEvents_ReportErrorEventHandler(object sender, _ApplicationMgrEvents_ReportErrorEvent e);

    public class _ApplicationMgrEvents_PreCommandExecuteEvent
    {
        public Command command;
        public bool cancel;
        public _ApplicationMgrEvents_PreCommandExecuteEvent(Command command, bool cancel) { this.command = command; this.cancel = cancel; }
    }
    public delegate void _ApplicationMgrEvents_PreCommandExecuteEventHandler(object sender, _ApplicationMgrEvents_PreCommandExecuteEvent e);

    public class _ApplicationMgrEvents_PostCommandExecuteEvent
    {
        public Command command;
        public _ApplicationMgrEvents_PostCommandExecuteEvent(Command command) { this.command = command; }
    }
    public delegate void _ApplicationMgrEvents_PostCommandExecuteEventHandler(object sender, _ApplicationMgrEvents_PostCommandExecuteEvent e);

    public class _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEvent
    {
        public bool processCommand;
        public string[] arguments;
        public int currentArgument;
        public ProcessCommandLineErrors errorProcessing;
        public string errorArg;
        /// <summary>
        /// The generated event class has a constructor that takes every parameter of the event.
        /// This stub's constructor does not take errorProcessing or errorArg, so they start at
        /// their defaults (the enum's zero value and null) until a handler sets them.
        /// </summary>
        public _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEvent(bool processCommand, string[] arguments, int currentArgument)
        {
            this.processCommand = processCommand;
            this.arguments = arguments;
            this.currentArgument = currentArgument;
        }
    }
    public delegate void _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEventHandler(object sender, _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEvent e);

    public class _ApplicationMgrEvents_CanEditEvent
    {
        public PropertyObjectFile editedFile;
        public EditKinds editKind;
        public bool canEditValue;
        public int editDenialReasons;
        public _ApplicationMgrEvents_CanEditEvent(PropertyObjectFile editedFile, EditKinds editKind, bool canEditValue, int editDenialReasons)
        {
            this.editedFile = editedFile;
            this.editKind = editKind;
            this.canEditValue = canEditValue;
            this.editDenialReasons = editDenialReasons;
        }
    }
    public delegate void _ApplicationMgrEvents_CanEditEventHandler(object sender, _ApplicationMgrEvents_CanEditEvent e);

    public class _ApplicationMgrEvents_BeginEditEvent
    {
        public PropertyObjectFile editedFile;
        public EditKinds editKind;
        public PropertyObject objectsToEdit;
        public bool cancel;
        public int editDenialReasons;
        public _ApplicationMgrEvents_BeginEditEvent(PropertyObjectFile editedFile, EditKinds editKind, PropertyObject objectsToEdit, bool cancel, int editDenialReasons)
        {
            this.editedFile = editedFile;
            this.editKind = editKind;
            this.objectsToEdit = objectsToEdit;
            this.cancel = cancel;
            this.editDenialReasons = editDenialReasons;
        }
    }
    public delegate void _ApplicationMgrEvents_BeginEditEventHandler(object sender, _ApplicationMgrEvents_BeginEditEvent e);

    public class _ApplicationMgrEvents_EndEditEvent
    {
        public PropertyObjectFile editedFile;
        public EditKinds editKind;
        public PropertyObject editedObjects;
        public bool cancelled;
        public _ApplicationMgrEvents_EndEditEvent(PropertyObjectFile editedFile, EditKinds editKind, PropertyObject editedObjects, bool cancelled)
        {
            this.editedFile = editedFile;
            this.editKind = editKind;
            this.editedObjects = editedObjects;
            this.cancelled = cancelled;
        }
    }
    public delegate void _ApplicationMgrEvents_EndEditEventHandler(object sender, _ApplicationMgrEvents_EndEditEvent e);

    public class _ApplicationMgrEvents_DropFileEvent
    {
        public string file;
        public bool handled;
        public _ApplicationMgrEvents_DropFileEvent(string file, bool handled) { this.file = file; this.handled = handled; }
    }
    public delegate void _ApplicationMgrEvents_DropFileEventHandler(object sender, _ApplicationMgrEvents_DropFileEvent e);

    public class _SequenceFileViewMgrEvents_SequenceFileChangedEvent
    {
        public SequenceFile newFile;
        public _SequenceFileViewMgrEvents_SequenceFileChangedEvent(SequenceFile newFile) { this.newFile = newFile; }
    }
    public delegate void _SequenceFileViewMgrEvents_SequenceFileChangedEventHandler(object sender, _SequenceFileViewMgrEvents_SequenceFileChangedEvent e);

    public class _SequenceFileViewMgrEvents_SequenceChangedEvent
    {
        public Sequence newSequence;
        public _SequenceFileViewMgrEvents_SequenceChangedEvent(Sequence newSequence) { this.newSequence = newSequence; }
    }
    public delegate void _SequenceFileViewMgrEvents_SequenceChangedEventHandler(object sender, _SequenceFileViewMgrEvents_SequenceChangedEvent e);

    public class _ExecutionViewMgrEvents_ExecutionChangedEvent
    {
        public Execution exec;
        public _ExecutionViewMgrEvents_ExecutionChangedEvent(Execution exec) { this.exec = exec; }
    }
    public delegate void _ExecutionViewMgrEvents_ExecutionChangedEventHandler(object sender, _ExecutionViewMgrEvents_ExecutionChangedEvent e);

    public class _ExecutionViewMgrEvents_RunStateChangedEvent
    {
        public ExecutionRunStates newRunState;
        public _ExecutionViewMgrEvents_RunStateChangedEvent(ExecutionRunStates newRunState) { this.newRunState = newRunState; }
    }
    public delegate void _ExecutionViewMgrEvents_RunStateChangedEventHandler(object sender, _ExecutionViewMgrEvents_RunStateChangedEvent e);

    public class _ExecutionViewMgrEvents_TerminationStateChangedEvent
    {
        public ExecutionTerminationStates newTerminationState;
        public _ExecutionViewMgrEvents_TerminationStateChangedEvent(ExecutionTerminationStates newTerminationState) { this.newTerminationState = newTerminationState; }
    }
    public delegate void _ExecutionViewMgrEvents_TerminationStateChangedEventHandler(object sender, _ExecutionViewMgrEvents_TerminationStateChangedEvent e);

    public class _ExecutionViewMgrEvents_ContextChangedEvent
    {
        public SequenceContext ctxt;
        public _ExecutionViewMgrEvents_ContextChangedEvent(SequenceContext ctxt) { this.ctxt = ctxt; }
    }
    public delegate void _ExecutionViewMgrEvents_ContextChangedEventHandler(object sender, _ExecutionViewMgrEvents_ContextChangedEvent e);

    public class _ExecutionViewMgrEvents_TraceEvent
    {
        public SequenceContext ctxt;
        public _ExecutionViewMgrEvents_TraceEvent(SequenceContext ctxt) { this.ctxt = ctxt; }
    }
    public delegate void _ExecutionViewMgrEvents_TraceEventHandler(object sender, _ExecutionViewMgrEvents_TraceEvent e);

    public class _ExecutionViewMgrEvents_BreakEvent
    {
        public SequenceContext ctxt;
        public _ExecutionViewMgrEvents_BreakEvent(SequenceContext ctxt) { this.ctxt = ctxt; }
    }
    public delegate void _ExecutionViewMgrEvents_BreakEventHandler(object sender, _ExecutionViewMgrEvents_BreakEvent e);

    public class _SequenceViewEvents_CreateContextMenuEvent
    {
        public int x;
        public int y;
        public _SequenceViewEvents_CreateContextMenuEvent(int x, int y) { this.x = x; this.y = y; }
    }
    public delegate void _SequenceViewEvents_CreateContextMenuEventHandler(object sender, _SequenceViewEvents_CreateContextMenuEvent e);

    public class _SequenceViewEvents_MouseDownEvent
    {
        public MouseButtons button;
        public int x;
        public int y;
        public _SequenceViewEvents_MouseDownEvent(MouseButtons button, int x, int y) { this.button = button; this.x = x; this.y = y; }
        /// <summary>
        /// Button, X and Y are extra in this stub. Event classes that the .NET ActiveX import
        /// generates expose only the public fields and the constructor, so code that reads these
        /// properties would not compile against them.
        /// </summary>
        public MouseButtons Button => button;
        public int X => x;
        public int Y => y;
    }
    public delegate void _SequenceViewEvents_MouseDownEventHandler(object sender, _SequenceViewEvents_MouseDownEvent e);

    public class _ListBoxEvents_CreateContextMenuEvent
    {
        public int x;
        public int y;
        public _ListBoxEvents_CreateContextMenuEvent(int x, int y) { this.x = x; this.y = y; }
    }
    public delegate void _ListBoxEvents_CreateContextMenuEventHandler(object sender, _ListBoxEvents_CreateContextMenuEvent e);

    public class _ExpressionEditEvents_ButtonClickEvent
    {
        public ExpressionEditButton btn;
        public _ExpressionEditEvents_ButtonClickEvent(ExpressionEditButton btn) { this.btn = btn; }
    }
    public delegate void _ExpressionEditEvents_ButtonClickEventHandler(object sender, _ExpressionEditEvents_ButtonClickEvent e);
}
