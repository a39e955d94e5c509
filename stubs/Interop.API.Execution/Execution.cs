// Stand-in for the test engine's executions: an execution walks a sequence's Setup, Main and Cleanup steps on a
// thread of its own (a sweep loop's block once for each combination of its values), records each step's result in its
// report, pauses at breakpoints and on Break, resumes, terminates and aborts, and posts the engine's UI messages (start,
// trace, break, resume, sweep, end).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SysThread = System.Threading.Thread;

namespace NationalInstruments.TestStand.Interop.API
{
    public class Execution : PropertyObject
    {
        private static int sNextId;
        private readonly object mLock = new object();
        private readonly System.Threading.ManualResetEvent mEnded = new System.Threading.ManualResetEvent(false);
        private readonly SequenceFile mFile;
        private readonly string mSequenceName;
        private readonly SequenceFile mModelFile;
        private ExecutionRunStates mRunState = ExecutionRunStates.ExecRunState_Running;
        private ExecutionTerminationStates mTermState = ExecutionTerminationStates.ExecTermState_Normal;
        private bool mBreakRequested;
        private int mStepBreakDepth = -1;
        private bool mResumed;

        internal Execution(Engine engine, SequenceFile file, string sequenceName, SequenceFile modelFile, bool breakAtFirstStep, InteractiveArgs interactiveArgs)
        {
            Interactive = interactiveArgs;
            Engine = engine;
            mFile = file;
            mSequenceName = sequenceName ?? "MainSequence";
            mModelFile = modelFile;
            Id = System.Threading.Interlocked.Increment(ref sNextId);
            mName = "Execution";
            mDisplayName = mSequenceName + " - " + ExecModel.FileDisplayName(file);
            mBreakRequested = breakAtFirstStep;
            Report = new Report();
            ForegroundThread = new Thread(this, "Thread 0");
            engine.AddExecution(this);
        }

        public Engine Engine { get; }
        internal InteractiveArgs Interactive { get; }
        public int Id { get; }
        public Report Report { get; }
        public Thread ForegroundThread { get; }
        public int NumThreads => 1;

        public Thread GetThread(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
            return ForegroundThread;
        }

        public bool IsController { get; set; }
        public bool TracingDisabled { get; set; }
        public int StartCount { get; private set; }
        public string ResultStatus { get; private set; } = "";
        public string ModelSequenceFilePath => mModelFile == null ? "" : ExecModel.FilePath(mModelFile);
        internal bool IsKilled => mTermState == ExecutionTerminationStates.ExecTermState_Aborting || mTermState == ExecutionTerminationStates.ExecTermState_KillingThreads;
        internal bool IsTerminating => mTermState != ExecutionTerminationStates.ExecTermState_Normal;

        public SequenceFile GetSequenceFile()
        {
            return mFile;
        }

        internal SequenceFile GetModelSequenceFile()
        {
            return mModelFile;
        }

        public void GetStates(out ExecutionRunStates runState, out ExecutionTerminationStates termState)
        {
            lock (mLock)
            {
                runState = mRunState;
                termState = mTermState;
            }
        }

        public ExecutionRunStates RunState
        {
            get { lock (mLock) { return mRunState; } }
        }

        public ExecutionTerminationStates TerminationState
        {
            get { lock (mLock) { return mTermState; } }
        }

        // Asks the execution to pause before its next step.
        public void Break()
        {
            lock (mLock)
            {
                if (mRunState == ExecutionRunStates.ExecRunState_Running) mBreakRequested = true;
            }
        }

        public void Resume()
        {
            ResumeWith(-1);
        }

        // Runs the current step and pauses before the next one at the same call depth or above.
        public void StepOver()
        {
            ResumeWith(ForegroundThread.CallStackSize);
        }

        // Runs into a called sequence, pausing at its first step.
        public void StepInto()
        {
            ResumeWith(int.MaxValue);
        }

        // Finishes the current sequence and pauses in its caller.
        public void StepOut()
        {
            ResumeWith(Math.Max(1, ForegroundThread.CallStackSize - 1));
        }

        private void ResumeWith(int stepBreakDepth)
        {
            lock (mLock)
            {
                if (mRunState != ExecutionRunStates.ExecRunState_Paused) return;
                mStepBreakDepth = stepBreakDepth;
                mResumed = true;
                System.Threading.Monitor.PulseAll(mLock);
            }
        }

        // Skips the remaining steps (but still runs the Cleanup groups) and ends the execution.
        public void Terminate()
        {
            lock (mLock)
            {
                if (mRunState == ExecutionRunStates.ExecRunState_Stopped || mTermState != ExecutionTerminationStates.ExecTermState_Normal) return;
                mTermState = ExecutionTerminationStates.ExecTermState_Terminating;
            }
            Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_TerminatingExecution, 0, "", null, false);
            WakeIfPaused();
        }

        // Stops at once, without running Cleanup.
        public void Abort()
        {
            lock (mLock)
            {
                if (mRunState == ExecutionRunStates.ExecRunState_Stopped || IsKilled) return;
                mTermState = ExecutionTerminationStates.ExecTermState_Aborting;
            }
            Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_AbortingExecution, 0, "", null, false);
            WakeIfPaused();
        }

        // Set Next Step: the paused sequence goes to a step of its step group, which runs next once it resumes or steps.
        internal void SetNextStep(SequenceContext context, Step step)
        {
            lock (mLock)
            {
                context.SetCurrentStep(ExecModel.RuntimeCopy(step), step.StepIndex, step.StepGroup);
            }
        }

        private void WakeIfPaused()
        {
            lock (mLock)
            {
                mStepBreakDepth = -1;
                mResumed = true;
                System.Threading.Monitor.PulseAll(mLock);
            }
        }

        // Waits for the end of the execution; a timeout below zero waits without limit. Returns true when it ended.
        public bool WaitForEndEx(int millisecondTimeOut, bool processWindowsMsgs)
        {
            int timeout = millisecondTimeOut < 0 ? System.Threading.Timeout.Infinite : millisecondTimeOut;
            if (!processWindowsMsgs || timeout == 0) return mEnded.WaitOne(timeout);
            DateTime end = DateTime.Now.AddMilliseconds(timeout < 0 ? double.MaxValue / 4 : timeout);
            while (!mEnded.WaitOne(20))
            {
                System.Windows.Forms.Application.DoEvents();
                if (timeout >= 0 && DateTime.Now >= end) return false;
            }
            return true;
        }

        // Runs a finished execution again from the start.
        public void Restart()
        {
            lock (mLock)
            {
                if (mRunState != ExecutionRunStates.ExecRunState_Stopped) return;
                mRunState = ExecutionRunStates.ExecRunState_Running;
                mTermState = ExecutionTerminationStates.ExecTermState_Normal;
                mBreakRequested = false;
                mStepBreakDepth = -1;
                StartCount++;
            }
            mEnded.Reset();
            Report.Clear();
            Engine.AddExecution(this);
            Start();
        }

        internal void Start()
        {
            var thread = new SysThread(Run) { IsBackground = true, Name = DisplayName };
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
        }

        private void Run()
        {
            Engine.PostUIMessageAndWait(this, ForegroundThread, UIMessageCodes.UIMsg_StartExecution);
            if (Interactive != null)
            {
                Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_StartInteractiveExecution, 0, "", Interactive, false);
            }
            if (mFile != null)
            {
                System.Threading.Interlocked.Increment(ref mFile.mExecutionCount);
                Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_StartFileExecution, 0, "", mFile, false);
            }
            string status = "Passed";
            try
            {
                // An entry point is a sequence of the process model, run with the file as its client.
                SequenceFile runFile = mModelFile != null && ExecModel.FindSequence(mModelFile, mSequenceName) != null ? mModelFile : mFile;
                Sequence seq = runFile == null ? null : ExecModel.FindSequence(runFile, mSequenceName);
                if (seq == null)
                {
                    throw new COMException("Sequence '" + mSequenceName + "' not found.", (int)TSError.TS_Err_UnknownVariableOrProperty);
                }
                Report.Begin(DisplayName);
                status = ForegroundThread.RunSequence(seq, runFile, null, ExecModel.Globals(Engine), null, runFile == mFile ? Interactive : null);
            }
            catch (Exception e)
            {
                status = "Error";
                Report.AppendLine("Error: " + e.Message);
            }
            if (mTermState == ExecutionTerminationStates.ExecTermState_Terminating) status = "Terminated";
            if (IsKilled) status = "Aborted";
            ResultStatus = status;
            Report.End(status);
            lock (mLock)
            {
                mRunState = ExecutionRunStates.ExecRunState_Stopped;
            }
            if (mFile != null)
            {
                System.Threading.Interlocked.Decrement(ref mFile.mExecutionCount);
                Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_EndFileExecution, 0, "", mFile, false);
            }
            Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_EndExecution, 0, "", null, false);
            Engine.RemoveRunningExecution(this);
            mEnded.Set();
        }

        // Called by the execution thread before each step: pauses when a break is due and waits to be resumed.
        internal void CheckForBreak(SequenceContext context, bool atBreakpoint)
        {
            UIMessageCodes code;
            lock (mLock)
            {
                if (IsTerminating) return;
                int depth = context.CallStackDepth + 1;
                bool stepBreak = mStepBreakDepth >= 0 && depth <= mStepBreakDepth;
                if (mBreakRequested || stepBreak)
                {
                    code = UIMessageCodes.UIMsg_BreakOnUserRequest;
                }
                else if (atBreakpoint)
                {
                    code = UIMessageCodes.UIMsg_BreakOnBreakpoint;
                }
                else
                {
                    return;
                }
                mBreakRequested = false;
                mStepBreakDepth = -1;
                mResumed = false;
                mRunState = ExecutionRunStates.ExecRunState_Paused;
            }
            Engine.PostUIMessage(this, ForegroundThread, code, 0, "", context, true);
            lock (mLock)
            {
                while (!mResumed)
                {
                    System.Threading.Monitor.Wait(mLock);
                }
                mRunState = ExecutionRunStates.ExecRunState_Running;
            }
            Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_ResumeFromBreak, 0, "", context, false);
        }

        internal void Trace(SequenceContext context)
        {
            if (!TracingDisabled)
            {
                Engine.PostUIMessage(this, ForegroundThread, UIMessageCodes.UIMsg_Trace, 0, "", context, false);
            }
        }
    }

    public class Thread
    {
        private static int sNextId;
        private readonly List<SequenceContext> mCallStack = new List<SequenceContext>();

        internal Thread(Execution execution, string displayName)
        {
            Execution = execution;
            DisplayName = displayName;
            Id = System.Threading.Interlocked.Increment(ref sNextId);
        }

        public Execution Execution { get; }
        public int Id { get; }
        public string DisplayName { get; set; }

        public int CallStackSize
        {
            get { lock (mCallStack) { return mCallStack.Count; } }
        }

        // Index 0 is the most recent call (the innermost sequence); frameId tells its depth from the root.
        public SequenceContext GetSequenceContext(int callStackIndex, out int frameId)
        {
            lock (mCallStack)
            {
                int pos = mCallStack.Count - 1 - callStackIndex;
                if (pos < 0 || pos >= mCallStack.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(callStackIndex), "Invalid call stack index.");
                }
                frameId = pos;
                return mCallStack[pos];
            }
        }

        // Runs one sequence (Setup, Main, Cleanup) as a new call stack frame and returns its result status.
        internal string RunSequence(Sequence seq, SequenceFile file, PropertyObject parameters, PropertyObject stationGlobals, SequenceContext caller, InteractiveArgs interactive = null)
        {
            var ctx = new SequenceContext(this, seq, file, caller, parameters, stationGlobals);
            lock (mCallStack) { mCallStack.Add(ctx); }
            string status = "Passed";
            try
            {
                // An interactive run loops on its steps as many times as it was asked to.
                for (int pass = 0; pass < (interactive == null ? 1 : interactive.LoopCount) && (pass == 0 || !Execution.IsTerminating); pass++)
                {
                    foreach (StepGroups group in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
                    {
                        status = Worse(status, RunSteps(ctx, seq, group, 0, ExecModel.NumSteps(seq, group), interactive));
                    }
                }
            }
            finally
            {
                lock (mCallStack) { mCallStack.Remove(ctx); }
            }
            return status;
        }

        // A result with one more step's: Failed over Passed, Error over both.
        private static string Worse(string status, string stepStatus)
        {
            if (stepStatus == "Failed" && status == "Passed") return "Failed";
            return stepStatus == "Error" ? "Error" : status;
        }

        // Runs the steps from up to (not including) to of a step group; a sweep loop runs the steps up to its End once
        // for each combination of its parameters' values, and its result is reported once they have run.
        private string RunSteps(SequenceContext ctx, Sequence seq, StepGroups group, int from, int to, InteractiveArgs interactive)
        {
            string status = "Passed";
            bool cleanup = group == StepGroups.StepGroup_Cleanup;
            for (int i = from; i < to; i++)
            {
                if (interactive != null && !interactive.Includes(i, group)) continue;
                if (Execution.IsKilled || (!cleanup && Execution.IsTerminating)) break;
                Step editStep = ExecModel.GetStep(seq, i, group);
                Step step = ExecModel.RuntimeCopy(editStep);
                ctx.SetCurrentStep(step, i, group);
                Execution.CheckForBreak(ctx, Execution.Engine.HasBreakpoint(editStep) || Execution.Engine.WatchBreakDue(ctx));
                // While paused, Set Next Step may have moved the context to another step: that one runs now.
                i = ctx.StepIndex;
                step = ctx.Step;
                if (Execution.IsKilled || (!cleanup && Execution.IsTerminating)) break;
                ctx.LastError = "";
                string stepStatus = RunStep(ctx, step);
                if (SweepLoops.IsSweepLoop(step))
                {
                    int end = SweepLoops.BlockEnd(seq, group, i, to);
                    if (stepStatus != "Skipped" && stepStatus != "Error")
                        status = Worse(status, RunSweep(ctx, step, seq, group, i + 1, end, interactive, ref stepStatus));
                    i = end - 1;
                }
                ctx.NumStepsExecuted++;
                Execution.Report.AddResult(ctx, step, stepStatus);
                status = Worse(status, stepStatus);
                Execution.Trace(ctx);
            }
            return status;
        }

        // The sweep tells the UI of its number of iterations (while the context is still at the sweep step, so the UI
        // finds it), then for each combination sets the variables, runs the body and reports the values it ran with; a
        // variable that cannot be set ends the loop with the sweep step in error. The context ends at the sweep step.
        private string RunSweep(SequenceContext ctx, Step sweep, Sequence seq, StepGroups group, int from, int to, InteractiveArgs interactive, ref string sweepStatus)
        {
            List<KeyValuePair<string, string[]>> parameters = SweepLoops.Parameters(sweep);
            List<string[]> vectors = SweepLoops.Combinations(parameters);
            string id = Guid.NewGuid().ToString();
            Execution.Engine.PostUIMessageAndWait(Execution, this, UIMessageCodes.UIMsg_InvokeUIForSweepExecution, vectors.Count, id, ctx);
            string status = "Passed";
            foreach (string[] vector in vectors)
            {
                if (Execution.IsKilled || (group != StepGroups.StepGroup_Cleanup && Execution.IsTerminating)) break;
                try
                {
                    for (int p = 0; p < vector.Length; p++)
                        ExpressionEvaluator.Evaluate(parameters[p].Key + " = (" + vector[p] + ")", ctx);
                }
                catch (Exception e)
                {
                    ctx.LastError = e.Message;
                    sweepStatus = "Error";
                    break;
                }
                status = Worse(status, RunSteps(ctx, seq, group, from, to, interactive));
                Execution.Engine.PostUIMessage(Execution, this, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0,
                    id + Engine.SweepMessageDelimiter + string.Join(Engine.SweepMessageDelimiter, vector), null, false);
            }
            ctx.SetCurrentStep(sweep, from - 1, group);
            return status;
        }

        private string RunStep(SequenceContext ctx, Step step)
        {
            switch (step.RunMode)
            {
                case "Skip": return "Skipped";
                case "Pass": return "Passed";
                case "Fail": return "Failed";
            }
            try
            {
                Module module = ExecModel.GetModule(step);
                var call = module as AdapterAPI.SequenceCallModule;
                if (call != null)
                {
                    SequenceFile file = call.UseCurrentFile ? ctx.SequenceFile : call.LoadSequenceFile(ctx.SequenceFile);
                    // A model sequence's call to a callback the client file overrides runs the client's sequence; in a run
                    // of selected steps, its call of MainSequence runs the sequence of those steps.
                    SequenceFile client = Execution.GetSequenceFile();
                    bool fromModel = file != null && file == Execution.GetModelSequenceFile() && client != null && client != file;
                    string name = fromModel && call.SequenceName == "MainSequence" && Execution.Interactive?.SequenceName != null ? Execution.Interactive.SequenceName : call.SequenceName;
                    bool toClient = fromModel && ExecModel.FindSequence(client, name) != null;
                    if (toClient) file = client;
                    else name = call.SequenceName;
                    Sequence sub = file == null ? null : ExecModel.FindSequence(file, name);
                    if (sub == null)
                    {
                        throw new COMException("Sequence '" + name + "' not found.", (int)TSError.TS_Err_UnknownVariableOrProperty);
                    }
                    if (call.MultithreadingAndRemoteExecOption == AdapterAPI.SeqCallMultithreadOptions.SeqCallNewExecution)
                    {
                        Execution started = Execution.Engine.NewExecution(file, name, null, false, 0);
                        if (call.WaitForNewExecution != AdapterAPI.SeqCallWaitForExecOptions.WaitForNewExecToComplete) return "Done";
                        started.WaitForEndEx(-1, false);
                        return started.ResultStatus;
                    }
                    PropertyObject args = call.EvaluateArguments(ctx, sub);
                    return RunSequence(sub, file, args, ctx.StationGlobals, ctx, toClient ? Execution.Interactive : null);
                }
                return ExecModel.RunStepExpressions(ctx, step, Execution);
            }
            catch (Exception e)
            {
                ctx.LastError = e.Message;
                return "Error";
            }
        }
    }

    public class SequenceContext : PropertyObject
    {
        private static int sNextId;

        internal SequenceContext(Thread thread, Sequence sequence, SequenceFile file, SequenceContext caller, PropertyObject parameters, PropertyObject stationGlobals)
        {
            Thread = thread;
            Sequence = sequence;
            SequenceFile = file;
            Caller = caller;
            StationGlobals = stationGlobals;
            Id = System.Threading.Interlocked.Increment(ref sNextId);
            mName = "ThisContext";
            CallStackDepth = caller == null ? 0 : caller.CallStackDepth + 1;
            Locals = ExecModel.RuntimeCopy(ExecModel.SequenceLocals(sequence), "Locals");
            Parameters = parameters ?? ExecModel.RuntimeCopy(ExecModel.SequenceParameters(sequence), "Parameters");
            Parameters.mName = "Parameters";
            FileGlobals = caller != null && caller.SequenceFile == file ? caller.FileGlobals : ExecModel.RuntimeCopy(ExecModel.FileGlobals(file), "FileGlobals");
            RunState = new PropertyObject { mName = "RunState" };
            RunState.SetValNumber("LoopIndex", OptInsertIfMissing, 0);
            RunState.SetValNumber("LoopNumPassed", OptInsertIfMissing, 0);
            RunState.SetValNumber("LoopNumFailed", OptInsertIfMissing, 0);
            RunState.SetValString("SequenceName", OptInsertIfMissing, ExecModel.SequenceName(sequence));
            RunState.SetValNumber("CallStackDepth", OptInsertIfMissing, CallStackDepth);
            // A run outside a multi-socket process model is the only socket, index 0.
            RunState.SetValNumber("TestSockets.MyIndex", OptInsertIfMissing, 0);
            // The context's own sub-properties; the shared station globals and current step are seen, not owned.
            AddSub(Locals, -1);
            AddSub(Parameters, -1);
            AddSub(FileGlobals, -1);
            AddSub(RunState, -1);
            if (stationGlobals != null) mSubs.Add(ExecModel.Named(stationGlobals, "StationGlobals"));
        }

        public Thread Thread { get; }
        public Execution Execution => Thread.Execution;
        public Sequence Sequence { get; }
        public SequenceFile SequenceFile { get; }
        public SequenceContext Caller { get; }
        public int Id { get; }
        public int CallStackDepth { get; }
        public int NumStepsExecuted { get; internal set; }
        public PropertyObject Locals { get; private set; }
        public PropertyObject Parameters { get; private set; }
        public PropertyObject FileGlobals { get; private set; }

        // An edit context shows the file's own variables, not copies, so that an edit in it changes the file.
        internal void ShareFileVariables()
        {
            PropertyObject locals = Share(ExecModel.SequenceLocals(Sequence), Locals);
            PropertyObject parameters = Share(ExecModel.SequenceParameters(Sequence), Parameters);
            PropertyObject fileGlobals = Share(ExecModel.FileGlobals(SequenceFile), FileGlobals);
            mSubs[mSubs.IndexOf(Locals)] = locals;
            mSubs[mSubs.IndexOf(Parameters)] = parameters;
            mSubs[mSubs.IndexOf(FileGlobals)] = fileGlobals;
            Locals = locals;
            Parameters = parameters;
            FileGlobals = fileGlobals;
        }

        private static PropertyObject Share(PropertyObject fileObject, PropertyObject copy)
        {
            return fileObject == null ? copy : ExecModel.Named(fileObject, copy.Name);
        }
        internal PropertyObject RunState { get; }
        internal PropertyObject StationGlobals { get; }
        public Step Step { get; private set; }
        public int StepIndex { get; private set; } = -1;
        public StepGroups StepGroup { get; private set; } = StepGroups.StepGroup_Main;
        internal string LastError { get; set; } = "";

        private SequenceFile mProcessModelClient;

        // The client file of a process model run; a caller that walks calls without running sets it.
        public SequenceFile ProcessModelClient
        {
            get { return mProcessModelClient ?? (Execution == null || Execution.GetModelSequenceFile() == null ? null : Execution.GetSequenceFile()); }
            set { mProcessModelClient = value; }
        }

        internal void SetCurrentStep(Step step, int index, StepGroups group)
        {
            mSubs.RemoveAll(p => string.Equals(p.mName, "Step", StringComparison.OrdinalIgnoreCase) && p.mParent != this);
            Step = step;
            StepIndex = index;
            StepGroup = group;
            PropertyObject stepObject = ExecModel.StepObject(step);
            if (stepObject != null) mSubs.Add(ExecModel.Named(stepObject, "Step"));
            RunState.SetValNumber("StepIndex", OptInsertIfMissing, index);
            RunState.SetValString("StepName", OptInsertIfMissing, ExecModel.StepName(step));
        }
    }

    // The "Step" of an edit context with several selected steps: copies of the properties they all hold; a value set in
    // it is set at the same place in each step, and an undo item creator records those places.
    internal class SelectedStepsObject : PropertyObject
    {
        private readonly List<Step> mSteps;

        internal SelectedStepsObject(IEnumerable<Step> steps)
        {
            mName = "Step";
            mSteps = steps.ToList();
            foreach (PropertyObject sub in mSteps[0].mSubs)
                if (mSteps.All(s => s.mSubs.Any(o => o.mName == sub.mName && o.mValueType == sub.mValueType)))
                    AddSub(sub.Clone("", 0), -1);
        }

        // The objects at obj's place in each selected step, when obj lies in such an object.
        internal static IEnumerable<PropertyObject> InSteps(PropertyObject obj)
        {
            PropertyObject root = obj;
            while (root.mParent != null) root = root.mParent;
            if (!(root is SelectedStepsObject selection)) return Enumerable.Empty<PropertyObject>();
            string path = obj.GetLocation(selection);
            return selection.mSteps.Where(s => s.Exists(path, 0)).Select(s => s.GetPropertyObject(path, 0));
        }
    }

    public class Report
    {
        private readonly System.Text.StringBuilder mText = new System.Text.StringBuilder();

        public bool IsEmpty
        {
            get { lock (mText) { return mText.Length == 0; } }
        }

        // The report text: a header, one line per step run ("sequence / group / step: status"), the result.
        public string GetText()
        {
            lock (mText) { return mText.ToString(); }
        }

        internal void Clear()
        {
            lock (mText) { mText.Clear(); }
        }

        internal void AppendLine(string line)
        {
            lock (mText) { mText.AppendLine(line); }
        }

        internal void Begin(string title)
        {
            AppendLine("Report for " + title);
            AppendLine("Start: " + DateTime.Now.ToString("u"));
        }

        internal void AddResult(SequenceContext ctx, Step step, string status)
        {
            string group = ctx.StepGroup.ToString().Replace("StepGroup_", "");
            string line = new string(' ', 2 * ctx.CallStackDepth) + ExecModel.SequenceName(ctx.Sequence) + " / " + group + " / " + ExecModel.StepName(step) + ": " + status + (status == "Error" && ctx.LastError.Length > 0 ? " (" + ctx.LastError + ")" : "");
            AppendLine(line);
        }

        internal void End(string status)
        {
            AppendLine("Result: " + status);
            AppendLine("End: " + DateTime.Now.ToString("u"));
        }
    }

    // The steps an interactive execution runs: chosen step indexes of one step group of the sequence.
    public class InteractiveArgs
    {
        private readonly List<int> mStepIndexes = new List<int>();

        public StepGroups StepGroup { get; set; } = StepGroups.StepGroup_Main;
        // The client's sequence whose steps are selected: an entry point's call of the client's MainSequence runs it.
        internal string SequenceName { get; set; }
        // How many times the steps run (Loop On Selected Steps).
        internal int LoopCount { get; set; } = 1;

        public void AddStepIndex(int stepIndex)
        {
            if (!mStepIndexes.Contains(stepIndex)) mStepIndexes.Add(stepIndex);
        }

        public int[] GetStepIndexes() => mStepIndexes.ToArray();

        internal bool Includes(int index, StepGroups group) => group == StepGroup && mStepIndexes.Contains(index);
    }

    public partial class Step
    {
        // "Normal", "Skip", "Pass" or "Fail" (forced), as the step's run mode setting holds them: how an execution treats the step.
        public string RunMode
        {
            get { string m = Exists("TS.RunMode", 0) ? GetValString("TS.RunMode", 0) : ""; return m.Length == 0 ? "Normal" : m; }
            set { SetValString("TS.RunMode", OptInsertIfMissing, value ?? "Normal"); IncChangeCount(); }
        }
    }

    public partial class Engine
    {
        private readonly List<Execution> mRunningExecutions = new List<Execution>();
        private readonly HashSet<object> mBreakpoints = new HashSet<object>();

        public Execution NewExecution(SequenceFile sequenceFileParam, string sequenceNameParam, SequenceFile processModelParam, bool breakAtFirstStep, int executionTypeMaskParam, object sequenceArgsParam = null, object editArgsParam = null, object interactiveArgsParam = null)
        {
            var exec = new Execution(this, sequenceFileParam, sequenceNameParam, processModelParam, breakAtFirstStep, interactiveArgsParam as InteractiveArgs);
            exec.Start();
            return exec;
        }

        public bool PersistBreakpoints { get; set; }

        public InteractiveArgs NewInteractiveArgs() => new InteractiveArgs();

        internal Execution[] GetExecutions()
        {
            lock (mRunningExecutions) { return mRunningExecutions.ToArray(); }
        }

        internal void AddExecution(Execution exec)
        {
            lock (mRunningExecutions) { mRunningExecutions.Add(exec); }
        }

        internal void RemoveRunningExecution(Execution exec)
        {
            lock (mRunningExecutions) { mRunningExecutions.Remove(exec); }
        }

        public void TerminateAll()
        {
            foreach (var e in GetExecutions()) e.Terminate();
        }

        public void AbortAll()
        {
            foreach (var e in GetExecutions()) e.Abort();
        }

        public void BreakAll()
        {
            foreach (var e in GetExecutions()) e.Break();
        }

        public void SetBreakpoint(Step step, bool enabled)
        {
            lock (mBreakpoints)
            {
                if (enabled) mBreakpoints.Add(step); else mBreakpoints.Remove(step);
            }
        }

        public bool HasBreakpoint(Step step)
        {
            lock (mBreakpoints) { return step != null && mBreakpoints.Contains(step); }
        }
    }
}
