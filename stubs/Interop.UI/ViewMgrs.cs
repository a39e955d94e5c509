// Stand-in for the engine's sequence file and execution view managers: current file, sequence, step group,
// selection, execution and run state, with the connections to the visible controls and captions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace NationalInstruments.TestStand.Interop.UI
{
    /// <summary>
    /// Keeps each view manager's current sequence file, sequence, step group, selection and
    /// execution, raises its change events when these are set or when an engine UI message arrives,
    /// and then refills the connected views, list boxes, captions and panes.
    /// </summary>
    public abstract class ViewMgrBase : UIControlBase
    {
        private ApplicationMgr mAppMgr;
        internal readonly List<CaptionConnection> mCaptions = new List<CaptionConnection>();
        internal readonly List<NumericConnection> mNumerics = new List<NumericConnection>();

        protected ViewMgrBase()
        {
            Visible = false;
        }

        public event EventHandler SelectionChanged;

        public object ApplicationMgr
        {
            get
            {
                if (mAppMgr == null) ApplicationMgr = UIControlBase.FindApplicationMgr(this);
                return mAppMgr;
            }
            set
            {
                mAppMgr = value as ApplicationMgr;
                if (mAppMgr != null) RegisterWith(mAppMgr);
            }
        }

        internal ApplicationMgr AppMgr => (ApplicationMgr)ApplicationMgr;
        internal Engine Engine => AppMgr?.GetEngine();

        public StepGroupModes StepGroupMode { get; set; } = StepGroupModes.StepGroupMode_AllGroupsInSequence;

        internal abstract void RegisterWith(ApplicationMgr appMgr);
        internal abstract CaptionContext CaptionContext();
        internal abstract void RefreshViews();

        public CaptionConnection ConnectCaption(object uiObj, CaptionSources source, bool longName)
        {
            var connection = new CaptionConnection(uiObj, source, longName, CaptionContext);
            AppMgr?.DropCaptions(uiObj);
            mCaptions.Add(connection);
            connection.Refresh();
            return connection;
        }

        /// <summary>
        /// The format expression is ignored here, so the caption is always the default text for the
        /// source. TestStand evaluates the expression to format the caption.
        /// </summary>
        public string GetCaptionText(CaptionSources source, bool longName, string formatExpression)
        {
            return CaptionConnection.Compute(source, longName, CaptionContext());
        }

        internal void RefreshCaptions()
        {
            foreach (CaptionConnection c in mCaptions) c.Refresh();
            foreach (NumericConnection n in mNumerics) n.Refresh();
        }

        public new void Refresh()
        {
            RefreshViews();
            RefreshCaptions();
        }

        public Command GetCommand(CommandKinds kind, int index)
        {
            return new Command(AppMgr, kind, this, index);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mAppMgr != null)
            {
                mAppMgr.mSeqFileViewMgrs.Remove(this as SequenceFileViewMgr);
                mAppMgr.mExecViewMgrs.Remove(this as ExecutionViewMgr);
            }
            base.Dispose(disposing);
        }

        internal void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            RefreshCaptions();
        }
    }

    public class SequenceFileViewMgr : ViewMgrBase
    {
        private SequenceFile mFile;
        private Sequence mSequence;
        private StepGroups mStepGroup = StepGroups.StepGroup_Main;
        private readonly Dictionary<SequenceFile, UndoStack> mUndoStacks = new Dictionary<SequenceFile, UndoStack>();

        public SequenceFileViewMgr()
        {
            SelectedSteps = new SelectedSteps();
            SelectedSequences = new SelectedSequences();
            Connections = new SequenceFileViewMgrConnections();
            SelectedSteps.Changed += (s, e) => { Connections.ShowSelection(); RaiseSelectionChanged(); };
            SelectedSequences.Changed += (s, e) =>
            {
                if (SelectedSequences.Count == 1 && SelectedSequences[0] != mSequence) Sequence = SelectedSequences[0];
                Connections.ShowSelection();
                RaiseSelectionChanged();
            };
        }

        public event _SequenceFileViewMgrEvents_SequenceFileChangedEventHandler SequenceFileChanged;
        public event _SequenceFileViewMgrEvents_SequenceChangedEventHandler SequenceChanged;

        public SelectedSteps SelectedSteps { get; }
        public SelectedSequences SelectedSequences { get; }
        public SequenceFileViewMgrConnections Connections { get; }
        public bool ReplaceSequenceFileOnClose { get; set; } = true;

        public SequenceFile SequenceFile
        {
            get => mFile;
            set
            {
                if (mFile == value) return;
                mFile = value;
                if (AppMgr != null) AppMgr.Register(this);
                SequenceFileChanged?.Invoke(this, new _SequenceFileViewMgrEvents_SequenceFileChangedEvent(value));
                Sequence seq = null;
                if (value != null && value.NumSequences > 0)
                {
                    int main = value.GetSequenceIndex("MainSequence");
                    seq = value.GetSequence(main >= 0 ? main : 0);
                }
                Sequence = seq;
                Refresh();
            }
        }

        public Sequence Sequence
        {
            get => mSequence;
            set
            {
                if (mSequence == value) return;
                mSequence = value;
                SelectedSteps.Clear();
                SelectedSequences.BeginUpdate();
                SelectedSequences.Clear();
                if (value != null) SelectedSequences.AddSequence(value);
                SelectedSequences.EndUpdate();
                SequenceChanged?.Invoke(this, new _SequenceFileViewMgrEvents_SequenceChangedEvent(value));
                Refresh();
            }
        }

        public StepGroups StepGroup
        {
            get => mStepGroup;
            set
            {
                if (mStepGroup == value) return;
                mStepGroup = value;
                SelectedSteps.Clear();
                Refresh();
            }
        }

        public void SetSequenceAndGroup(Sequence sequence, StepGroups stepGroup)
        {
            mStepGroup = stepGroup;
            Sequence = sequence;
            Refresh();
        }

        public UndoStack UndoStack
        {
            get
            {
                if (mFile == null) return null;
                UndoStack stack;
                if (!mUndoStacks.TryGetValue(mFile, out stack))
                {
                    stack = Engine != null ? Engine.NewUndoStack() : new UndoStack();
                    mUndoStacks[mFile] = stack;
                }
                return stack;
            }
        }

        public SequenceViewConnection ConnectSequenceView(SequenceView view)
        {
            var connection = new SequenceViewConnection(view, this);
            Connections.SequenceView.Add(connection);
            view.ShowFile(this);
            return connection;
        }

        public SequenceListConnection ConnectSequenceList(ListBox listBox)
        {
            var connection = new SequenceListConnection(listBox, this);
            Connections.SequenceList.Add(connection);
            connection.Fill();
            return connection;
        }

        // The context of the view's sequence; with one step selected, that step is the context's Step, with several an object for all.
        public SequenceContext NewEditContext()
        {
            if (Engine == null || (mSequence == null && mFile == null)) return null;
            object userData;
            SequenceContext context = Engine.NewEditContext((PropertyObject)mSequence ?? mFile, null, out userData);
            if (SelectedSteps.Count == 1)
                context.SetCurrentStep(SelectedSteps[0], SelectedSteps[0].StepIndex, SelectedSteps[0].StepGroup);
            else if (SelectedSteps.Count > 1)
                context.mSubs.Add(new SelectedStepsObject(SelectedSteps.mItems));
            return context;
        }

        internal override void RegisterWith(ApplicationMgr appMgr)
        {
            appMgr.Register(this);
        }

        internal override CaptionContext CaptionContext()
        {
            return new CaptionContext { Engine = Engine, File = mFile, Sequence = mSequence, StepGroup = mStepGroup, AllGroups = StepGroupMode != StepGroupModes.StepGroupMode_OneGroup, NumSelected = SelectedSteps.Count };
        }

        internal override void RefreshViews()
        {
            // A step that an edit (an undo or redo among them) took out of the sequence is no longer selected.
            SelectedSteps.SetItems(SelectedSteps.mItems.FindAll(s => s.Sequence == mSequence && s.StepIndex >= 0));
            Connections.Refill();
        }
    }

    public class ExecutionViewMgr : ViewMgrBase
    {
        private Execution mExecution;
        private ExecutionRunStates mLastRunState = ExecutionRunStates.ExecRunState_Stopped;
        private ExecutionTerminationStates mLastTermState = ExecutionTerminationStates.ExecTermState_Normal;
        private SequenceContext mLastContext;
        // The call stack frame shown, 0 the innermost; one picked in the call stack list is shown until the next message.
        internal int mFrame;

        public ExecutionViewMgr()
        {
            SelectedSteps = new SelectedSteps();
            Connections = new ExecutionViewMgrConnections();
            SelectedSteps.Changed += (s, e) => { Connections.ShowSelection(); RaiseSelectionChanged(); };
        }

        public event _ExecutionViewMgrEvents_ExecutionChangedEventHandler ExecutionChanged;
        public event _ExecutionViewMgrEvents_RunStateChangedEventHandler RunStateChanged;
        public event _ExecutionViewMgrEvents_TerminationStateChangedEventHandler TerminationStateChanged;
        public event _ExecutionViewMgrEvents_ContextChangedEventHandler ContextChanged;
        public event _ExecutionViewMgrEvents_TraceEventHandler Trace;
        public event _ExecutionViewMgrEvents_BreakEventHandler Break;

        public SelectedSteps SelectedSteps { get; }
        public ExecutionViewMgrConnections Connections { get; }
        public bool ReplaceExecutionOnClose { get; set; } = true;

        public Execution Execution
        {
            get => mExecution;
            set
            {
                if (mExecution == value) return;
                mExecution = value;
                if (AppMgr != null) AppMgr.Register(this);
                // Pauses and ends are reported from the engine's messages still queued for this execution.
                mLastRunState = value == null || value.RunState == ExecutionRunStates.ExecRunState_Stopped ? ExecutionRunStates.ExecRunState_Stopped : ExecutionRunStates.ExecRunState_Running;
                mFrame = 0;
                mLastContext = SequenceContext;
                SelectedSteps.Clear();
                ExecutionChanged?.Invoke(this, new _ExecutionViewMgrEvents_ExecutionChangedEvent(value));
                Refresh();
            }
        }

        public ExecutionRunStates RunState => mExecution == null ? ExecutionRunStates.ExecRunState_Stopped : mExecution.RunState;

        public SequenceContext SequenceContext
        {
            get
            {
                if (mExecution == null || mExecution.ForegroundThread.CallStackSize == 0) return null;
                int frameId;
                try
                {
                    return mExecution.ForegroundThread.GetSequenceContext(mFrame, out frameId);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // The running execution left its last frame since the size was read.
                    return null;
                }
            }
        }

        /// <summary>
        /// The options argument is ignored and nothing is returned here. In TestStand this call
        /// returns an execution view connection for the control.
        /// </summary>
        public void ConnectExecutionView(SequenceView view, int options)
        {
            Connections.ExecutionView.Add(view);
            view.ShowExecution(this);
        }

        /// <summary>
        /// Nothing is returned here, while TestStand returns a report view connection.
        /// </summary>
        public void ConnectReportView(ReportView view)
        {
            Connections.ReportView.Add(view);
            view.ShowReport(mExecution);
        }

        /// <summary>
        /// Nothing is returned here, while TestStand returns a call stack connection object.
        /// </summary>
        public void ConnectCallStack(ListBox listBox)
        {
            listBox.Enabled = true;
            Connections.CallStack.Add(new ListBoxConnection(listBox, ListBoxConnection.Kinds.CallStack, this));
            Connections.Refill();
        }

        /// <summary>
        /// Nothing is returned here, while TestStand returns a thread list connection object.
        /// </summary>
        public void ConnectThreadList(ListBox listBox)
        {
            listBox.Enabled = true;
            Connections.ThreadList.Add(new ListBoxConnection(listBox, ListBoxConnection.Kinds.Threads, this));
            Connections.Refill();
        }

        public NumericConnection ConnectNumeric(object uiObj, NumericSources source)
        {
            var connection = new NumericConnection(uiObj, source, CaptionContext);
            // Like a caption, a pane shows the number it was last connected to.
            if (AppMgr != null) foreach (ExecutionViewMgr m in AppMgr.mExecViewMgrs) m.mNumerics.RemoveAll(n => n.mTarget == uiObj);
            mNumerics.Add(connection);
            connection.Refresh();
            return connection;
        }

        public SequenceContext NewEditContext()
        {
            SequenceContext ctx = SequenceContext;
            if (ctx == null || Engine == null) return null;
            object userData;
            return Engine.NewEditContext(ctx.Sequence, null, out userData);
        }

        /// <summary>
        /// The image source argument is ignored here, and only the run state picks one of three
        /// fixed names. In TestStand the source chooses which image is named.
        /// </summary>
        public string GetImageName(ImageSources source)
        {
            switch (RunState)
            {
                case ExecutionRunStates.ExecRunState_Running: return "NI_UIControls\\execution_running.ico";
                case ExecutionRunStates.ExecRunState_Paused: return "NI_UIControls\\execution_paused.ico";
                default: return "NI_UIControls\\execution_completed.ico";
            }
        }

        // Turns an engine UI message about the shown execution into this manager's events.
        internal void OnUIMessage(UIMessage msg)
        {
            mFrame = 0;
            SequenceContext ctx = SequenceContext;
            if (msg.Event == UIMessageCodes.UIMsg_Trace && ctx != null) Trace?.Invoke(this, new _ExecutionViewMgrEvents_TraceEvent(ctx));
            RaiseContextChanged(ctx);
            if (msg.Event == UIMessageCodes.UIMsg_BreakOnBreakpoint || msg.Event == UIMessageCodes.UIMsg_BreakOnUserRequest || msg.Event == UIMessageCodes.UIMsg_BreakOnRunTimeError)
            {
                Break?.Invoke(this, new _ExecutionViewMgrEvents_BreakEvent(ctx));
            }
            // The run state follows the messages in their order, so that a quick resume and break still report both.
            ExecutionRunStates runState = mLastRunState;
            switch (msg.Event)
            {
                case UIMessageCodes.UIMsg_StartExecution:
                case UIMessageCodes.UIMsg_ResumeFromBreak:
                    runState = ExecutionRunStates.ExecRunState_Running;
                    break;
                case UIMessageCodes.UIMsg_BreakOnBreakpoint:
                case UIMessageCodes.UIMsg_BreakOnUserRequest:
                case UIMessageCodes.UIMsg_BreakOnRunTimeError:
                    runState = ExecutionRunStates.ExecRunState_Paused;
                    break;
                case UIMessageCodes.UIMsg_EndExecution:
                    runState = ExecutionRunStates.ExecRunState_Stopped;
                    break;
            }
            if (runState != mLastRunState)
            {
                mLastRunState = runState;
                RunStateChanged?.Invoke(this, new _ExecutionViewMgrEvents_RunStateChangedEvent(runState));
            }
            ExecutionTerminationStates termState = mExecution == null ? ExecutionTerminationStates.ExecTermState_Normal : mExecution.TerminationState;
            if (termState != mLastTermState)
            {
                mLastTermState = termState;
                TerminationStateChanged?.Invoke(this, new _ExecutionViewMgrEvents_TerminationStateChangedEvent(termState));
            }
            Refresh();
        }

        private void RaiseContextChanged(SequenceContext ctx)
        {
            if (ctx == mLastContext) return;
            mLastContext = ctx;
            ContextChanged?.Invoke(this, new _ExecutionViewMgrEvents_ContextChangedEvent(ctx));
        }

        // A frame picked in the call stack list becomes the context that the views show.
        internal void ShowFrame(int frame)
        {
            mFrame = frame;
            RaiseContextChanged(SequenceContext);
            Refresh();
        }

        internal override void RegisterWith(ApplicationMgr appMgr)
        {
            appMgr.Register(this);
        }

        internal override CaptionContext CaptionContext()
        {
            SequenceContext ctx = SequenceContext;
            return new CaptionContext
            {
                Engine = Engine,
                Execution = mExecution,
                Context = ctx,
                File = ctx != null ? ctx.SequenceFile : mExecution?.GetSequenceFile(),
                Sequence = ctx?.Sequence,
                AllGroups = true,
                NumSelected = SelectedSteps.Count
            };
        }

        internal override void RefreshViews()
        {
            Connections.Refill();
        }
    }

    public class SequenceFileViewMgrConnections
    {
        public SequenceViewConnections SequenceView { get; } = new SequenceViewConnections();
        public SequenceListConnections SequenceList { get; } = new SequenceListConnections();

        internal void Refill()
        {
            foreach (SequenceViewConnection c in SequenceView) if (!c.View.IsDisposed) c.View.Fill();
            foreach (SequenceListConnection c in SequenceList) if (!c.ListBox.IsDisposed) c.Fill();
        }

        internal void ShowSelection()
        {
            foreach (SequenceViewConnection c in SequenceView) if (!c.View.IsDisposed) c.View.ShowSelection();
            foreach (SequenceListConnection c in SequenceList) if (!c.ListBox.IsDisposed) c.ShowSelection();
        }
    }

    public class ExecutionViewMgrConnections
    {
        internal readonly List<SequenceView> ExecutionView = new List<SequenceView>();
        internal readonly List<ReportView> ReportView = new List<ReportView>();
        public ListBoxConnections CallStack { get; } = new ListBoxConnections();
        public ListBoxConnections ThreadList { get; } = new ListBoxConnections();

        internal void Refill()
        {
            foreach (SequenceView v in ExecutionView) if (!v.IsDisposed) v.Fill();
            foreach (ReportView v in ReportView) if (!v.IsDisposed) v.Refill();
            foreach (ListBoxConnection c in CallStack) if (!c.ListBox.IsDisposed) c.Fill();
            foreach (ListBoxConnection c in ThreadList) if (!c.ListBox.IsDisposed) c.Fill();
        }

        internal void ShowSelection()
        {
            foreach (SequenceView v in ExecutionView) if (!v.IsDisposed) v.ShowSelection();
        }
    }

    public abstract class ConnectionList<T> : IEnumerable
    {
        internal readonly List<T> mItems = new List<T>();
        public int Count => mItems.Count;
        public T this[int index] => mItems[index];
        internal void Add(T item) => mItems.Add(item);
        public virtual void Clear() => mItems.Clear();
        public IEnumerator GetEnumerator() => mItems.ToArray().GetEnumerator();
    }

    public class SequenceViewConnections : ConnectionList<SequenceViewConnection> { }
    public class SequenceListConnections : ConnectionList<SequenceListConnection> { }

    public class ListBoxConnections : ConnectionList<ListBoxConnection>
    {
        public override void Clear()
        {
            foreach (ListBoxConnection c in mItems) if (!c.ListBox.IsDisposed) c.ListBox.SetRows(new string[0], -1);
            base.Clear();
        }
    }
}

namespace NationalInstruments.TestStand.Interop.UI.Support
{
    public class SequenceViewConnection
    {
        internal SequenceViewConnection(SequenceView view, SequenceFileViewMgr mgr)
        {
            View = view;
            Manager = mgr;
        }

        internal SequenceView View { get; }
        internal SequenceFileViewMgr Manager { get; }
        public object UIControl => View;

        public bool DoubleClickEditsStepProperties
        {
            get => View.DoubleClickEditsStepProperties;
            set => View.DoubleClickEditsStepProperties = value;
        }
    }

    // Shows the sequences of the manager's file in a list box, one row per sequence.
    public class SequenceListConnection
    {
        private readonly bool[] mVisible = { true, true, false };

        internal SequenceListConnection(ListBox listBox, SequenceFileViewMgr mgr)
        {
            ListBox = listBox;
            Manager = mgr;
            listBox.SetColumns(new[] { "Sequence", "Comments", "Requirements" });
            listBox.ItemIndexChanged += (s, e) =>
            {
                SequenceFile file = Manager.SequenceFile;
                if (file != null && ListBox.ItemIndex >= 0 && ListBox.ItemIndex < file.NumSequences) Manager.Sequence = file.GetSequence(ListBox.ItemIndex);
            };
            listBox.LabelEdited = (row, name) => Manager.GetCommand(CommandKinds.eRenameCmd, 0).RenameSequence(Manager.SequenceFile.GetSequence(row), name);
        }

        internal ListBox ListBox { get; }
        internal SequenceFileViewMgr Manager { get; }
        public object UIControl => ListBox;

        public int GetColumnIndex(SeqListConnectionColumns column)
        {
            int index = 0;
            for (int i = 0; i < (int)column; i++) if (mVisible[i]) index++;
            return mVisible[(int)column] ? index : -1;
        }

        public void SetColumnVisible(SeqListConnectionColumns column, bool visible)
        {
            mVisible[(int)column] = visible;
            Fill();
        }

        internal void Fill()
        {
            var headers = new List<string>();
            string[] names = { "Sequence", "Comments", "Requirements" };
            for (int i = 0; i < names.Length; i++) if (mVisible[i]) headers.Add(names[i]);
            ListBox.SetColumns(headers.ToArray());
            var rows = new List<string[]>();
            SequenceFile file = Manager.SequenceFile;
            int current = -1;
            if (file != null)
            {
                for (int i = 0; i < file.NumSequences; i++)
                {
                    Sequence seq = file.GetSequence(i);
                    if (seq == Manager.Sequence) current = i;
                    var cells = new List<string>();
                    if (mVisible[0]) cells.Add(seq.Name);
                    if (mVisible[1]) cells.Add(seq.Comment);
                    if (mVisible[2]) cells.Add(seq.Exists("Requirements.Links", 0) ? LinksText(seq.GetPropertyObject("Requirements.Links", 0)) : "");
                    rows.Add(cells.ToArray());
                }
            }
            ListBox.SetRows(rows, current);
        }

        internal void ShowSelection()
        {
            SequenceFile file = Manager.SequenceFile;
            if (file != null && Manager.Sequence != null) ListBox.SelectRow(file.GetSequenceIndex(Manager.Sequence.Name));
        }

        // The sequence's requirement links, one after the other.
        private static string LinksText(PropertyObject links)
        {
            var texts = new List<string>();
            for (int i = 0; i < links.GetNumElements(); i++) texts.Add(links.GetValStringByOffset(i, 0));
            return string.Join(", ", texts);
        }
    }

    // Shows an execution's call stack or threads in a list box.
    public class ListBoxConnection
    {
        internal enum Kinds { CallStack, Threads }
        private readonly Kinds mKind;

        internal ListBoxConnection(ListBox listBox, Kinds kind, ExecutionViewMgr mgr)
        {
            ListBox = listBox;
            mKind = kind;
            Manager = mgr;
            listBox.SetColumns(new[] { kind == Kinds.CallStack ? "Call Stack" : "Threads" });
            // A frame picked in the list, while this connection holds it, becomes the manager's context.
            if (kind == Kinds.CallStack) listBox.ItemIndexChanged += (s, e) => { if (ListBox.ItemIndex >= 0 && Manager.Connections.CallStack.mItems.Contains(this)) Manager.ShowFrame(ListBox.ItemIndex); };
        }

        internal ListBox ListBox { get; }
        internal ExecutionViewMgr Manager { get; }
        public object UIControl => ListBox;

        internal void Fill()
        {
            var rows = new List<string[]>();
            Execution exec = Manager.Execution;
            if (exec != null)
            {
                if (mKind == Kinds.Threads)
                {
                    for (int i = 0; i < exec.NumThreads; i++) rows.Add(new[] { exec.GetThread(i).DisplayName });
                }
                else
                {
                    API.Thread thread = exec.ForegroundThread;
                    for (int i = 0; i < thread.CallStackSize; i++)
                    {
                        int frameId;
                        SequenceContext ctx = thread.GetSequenceContext(i, out frameId);
                        rows.Add(new[] { (ctx.Sequence != null ? ctx.Sequence.Name : "") + (ctx.Step != null ? " - " + ctx.Step.Name : "") });
                    }
                }
            }
            ListBox.SetRows(rows, rows.Count > 0 ? (mKind == Kinds.CallStack ? Manager.mFrame : 0) : -1);
        }
    }

    // What a caption is computed from.
    public class CaptionContext
    {
        internal Engine Engine;
        internal SequenceFile File;
        internal Sequence Sequence;
        internal StepGroups StepGroup = StepGroups.StepGroup_Main;
        internal bool AllGroups;
        internal int NumSelected;
        internal Execution Execution;
        internal SequenceContext Context;
    }

    // Keeps a status bar pane, label or control text equal to a caption computed from the manager's state.
    public class CaptionConnection
    {
        internal readonly object mTarget;
        private readonly Func<CaptionContext> mContext;
        private bool mLongName;

        internal CaptionConnection(object target, CaptionSources source, bool longName, Func<CaptionContext> context)
        {
            mTarget = target;
            Source = source;
            mLongName = longName;
            mContext = context;
        }

        internal CaptionSources Source { get; }

        public bool LongName
        {
            get => mLongName;
            set
            {
                mLongName = value;
                Refresh();
            }
        }

        internal void Refresh()
        {
            string text = Compute(Source, mLongName, mContext());
            if (mTarget is StatusBarPane pane) pane.Text = text;
            else if (mTarget is Control control && !control.IsDisposed) control.Text = text;
        }

        internal static string Compute(CaptionSources source, bool longName, CaptionContext c)
        {
            switch (source)
            {
                case CaptionSources.CaptionSource_UserName:
                    User user = c.Engine?.CurrentUser;
                    return user == null ? "" : (longName && user.FullName != "" ? user.FullName : user.LoginName);
                case CaptionSources.CaptionSource_EngineEnvironment:
                    string cfg = c.Engine == null ? "" : c.Engine.ConfigDirectory;
                    return longName ? cfg : System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(cfg));
                case CaptionSources.CaptionSource_CurrentProcessModelFile:
                    string model;
                    if (c.File != null)
                    {
                        bool found;
                        model = c.File.GetModelAbsolutePath(out found);
                    }
                    else model = c.Engine == null ? "" : c.Engine.StationModelSequenceFilePath;
                    return longName || string.IsNullOrEmpty(model) ? model ?? "" : System.IO.Path.GetFileName(model);
                case CaptionSources.CaptionSource_SelectedSteps:
                    return c.NumSelected == 1 ? "1 Step Selected" : c.NumSelected + " Steps Selected";
                case CaptionSources.CaptionSource_NumberOfSteps:
                    int n = CountSteps(c);
                    return n == 1 ? "1 Step" : n + " Steps";
                case CaptionSources.CaptionSource_ReportLocation:
                    // The result here is the execution's display name followed by " report", not
                    // the report's location as TestStand gives it.
                    return c.Execution == null ? "" : c.Execution.DisplayName + " report";
                case CaptionSources.CaptionSource_ProgressText:
                    if (c.Execution == null) return "";
                    return c.Execution.RunState == ExecutionRunStates.ExecRunState_Running ? "Running" : c.Execution.RunState == ExecutionRunStates.ExecRunState_Paused ? "Paused" : "Completed";
                case CaptionSources.CaptionSource_ProgressPercent:
                    return Percent(c) + "%";
                case CaptionSources.CaptionSource_DocumentTooltipWithOptions:
                    if (c.Execution != null) return c.Execution.DisplayName + " - " + Compute(CaptionSources.CaptionSource_ProgressText, false, c);
                    return c.File == null ? "" : (longName && c.File.Path != "" ? c.File.Path : c.File.DisplayName);
            }
            // Every caption source not listed above gives empty text in this code, unlike
            // TestStand, which computes a caption for each of its sources.
            return "";
        }

        internal static int CountSteps(CaptionContext c)
        {
            if (c.Sequence == null) return 0;
            if (!c.AllGroups) return c.Sequence.GetNumSteps(c.StepGroup);
            return c.Sequence.GetNumSteps(StepGroups.StepGroup_Setup) + c.Sequence.GetNumSteps(StepGroups.StepGroup_Main) + c.Sequence.GetNumSteps(StepGroups.StepGroup_Cleanup);
        }

        /// <summary>
        /// Progress here is the number of steps executed over the number of steps in the sequence,
        /// so 3 of 12 steps gives 25 and a stopped execution always gives 100. In TestStand the
        /// progress comes from the progress messages that the running sequences send.
        /// </summary>
        internal static int Percent(CaptionContext c)
        {
            if (c.Execution == null) return 0;
            if (c.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped) return 100;
            int total = CountSteps(c);
            int done = c.Context == null ? 0 : c.Context.NumStepsExecuted;
            return total == 0 ? 0 : Math.Min(100, done * 100 / total);
        }
    }

    // Keeps a status bar pane's progress value equal to a number computed from the manager's state.
    public class NumericConnection
    {
        internal readonly object mTarget;
        private readonly Func<CaptionContext> mContext;

        internal NumericConnection(object target, NumericSources source, Func<CaptionContext> context)
        {
            mTarget = target;
            Source = source;
            mContext = context;
        }

        internal NumericSources Source { get; }

        internal void Refresh()
        {
            // The numeric source is ignored here, so every connected pane shows the progress
            // percent. Any target that is not a status bar pane is never updated.
            if (mTarget is StatusBarPane pane) pane.Value = CaptionConnection.Percent(mContext());
        }
    }
}
