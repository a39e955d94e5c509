// Stand-in for the engine UI's command objects: each command knows its kind and the view manager it acts on,
// answers Enabled/Visible/name/icon from their state and does its work on the engine model when executed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace NationalInstruments.TestStand.Interop.UI
{
    public class Commands : IEnumerable
    {
        private readonly ApplicationMgr mApp;
        private readonly List<Command> mItems = new List<Command>();

        internal Commands(ApplicationMgr app)
        {
            mApp = app;
        }

        public int Count => mItems.Count;
        public Command this[int index] => mItems[index];

        public void Insert(Command command, int index)
        {
            if (index < 0 || index > mItems.Count) mItems.Add(command);
            else mItems.Insert(index, command);
        }

        // Adds the commands of a kind for a view manager: one per entry point or file where the kind is a set.
        public void InsertKind(CommandKinds kind, object viewMgr, int index, string menuName, string reserved, out int numInserted)
        {
            var added = new List<Command>();
            switch (kind)
            {
                // Entry point sets give one command per entry point of the process model (the UUT kinds only the
                // first); the run commands are of kind RunEntryPoint, the selected-steps ones keep their kind.
                case CommandKinds.CommandKind_ExecutionEntryPoints_Set:
                case CommandKinds.CommandKind_RunEntryPoint:
                case CommandKinds.CommandKind_RunEntryPointOnSelectedSteps:
                case CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps:
                case CommandKinds.CommandKind_RunUUT:
                case CommandKinds.CommandKind_ConfigureEntryPoint:
                case CommandKinds.CommandKind_ConfigureUUT:
                    bool config = kind == CommandKinds.CommandKind_ConfigureEntryPoint || kind == CommandKinds.CommandKind_ConfigureUUT;
                    bool first = kind == CommandKinds.CommandKind_RunUUT || kind == CommandKinds.CommandKind_ConfigureUUT;
                    bool onSteps = kind == CommandKinds.CommandKind_RunEntryPointOnSelectedSteps || kind == CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps;
                    SequenceTypes type = config ? SequenceTypes.SeqType_CfgEntryPoint : SequenceTypes.SeqType_ExeEntryPoint;
                    SequenceFile model = Command.ModelFor(mApp, viewMgr);
                    if (model != null)
                    {
                        int n = 0;
                        for (int i = 0; i < model.NumSequences; i++)
                        {
                            Sequence seq = model.GetSequence(i);
                            if (seq.Type != type) continue;
                            if (first && n > 0) break;
                            added.Add(new Command(mApp, onSteps ? kind : CommandKinds.CommandKind_RunEntryPoint, viewMgr, n++) { EntryPoint = new EntryPoint(seq, model) });
                        }
                    }
                    break;
                case CommandKinds.CommandKind_MRUFiles_Set:
                    for (int i = 0; i < mApp.MRUFiles.Count; i++) added.Add(new Command(mApp, kind, viewMgr, i));
                    break;
                case CommandKinds.InsertStep_SubMenu:
                    SequenceFile file = (viewMgr as SequenceFileViewMgr)?.SequenceFile;
                    if (file != null)
                    {
                        PropertyObject items = mApp.GetEngine().GetInsertStepMenuStructure(file, 0).GetPropertyObject("MenuItems", 0);
                        for (int i = 0; i < items.GetNumElements(); i++)
                        {
                            PropertyObject item = items.GetPropertyObjectByOffset(i, 0);
                            added.Add(new Command(mApp, CommandKinds.InsertStepItem, viewMgr, i) { StepTypeName = item.Name, ItemText = item.GetValString("Name", 0) });
                        }
                    }
                    break;
                case CommandKinds.Tools_SubMenu:
                    // The engine's tools menu: one item per container under ToolMenu in the engine configuration
                    // (Item: the text, Command and Arguments: the program it runs).
                    PropertyObject menu = mApp.GetEngine().GetEngineConfigFile(PropertyObjectFileTypes.PropertyObjectFileType_Engine).Data.Resolve("ToolMenu", 0, false);
                    if (menu != null)
                    {
                        for (int i = 0; i < menu.mSubs.Count; i++)
                            added.Add(new Command(mApp, CommandKinds.ToolsItem, viewMgr, i) { ToolItem = menu.mSubs[i], ItemText = menu.mSubs[i].Resolve("Item", 0, false)?.GetValString("", 0) ?? menu.mSubs[i].Name });
                    }
                    break;
                default:
                    added.Add(new Command(mApp, kind, viewMgr, 0));
                    break;
            }
            int at = index < 0 || index > mItems.Count ? mItems.Count : index;
            mItems.InsertRange(at, added);
            numInserted = added.Count;
        }

        public IEnumerator GetEnumerator() => mItems.ToArray().GetEnumerator();
    }

    public class Command
    {
        private readonly ApplicationMgr mApp;
        private readonly object mViewMgr;

        internal Command(ApplicationMgr app, CommandKinds kind, object viewMgr, int index)
        {
            mApp = app;
            Kind = kind;
            mViewMgr = viewMgr;
            EntryPointIndex = index;
        }

        public CommandKinds Kind { get; }
        public int EntryPointIndex { get; }
        public EntryPoint EntryPoint { get; internal set; }
        internal string StepTypeName { get; set; }
        internal string ItemText { get; set; }
        internal PropertyObject ToolItem { get; set; }
        public ExecutionViewMgr ExecutionViewMgr => mViewMgr as ExecutionViewMgr;
        public Commands SubsidiaryCommands => null;

        private SequenceFileViewMgr FileMgr => mViewMgr as SequenceFileViewMgr;
        private ExecutionViewMgr ExecMgr => mViewMgr as ExecutionViewMgr;
        private Engine Engine => mApp.GetEngine();
        private SequenceFile File => FileMgr?.SequenceFile ?? (ExecMgr == null ? mApp.SelectedPropertyObjectFile as SequenceFile : null);
        private Execution Exec => ExecMgr?.Execution;
        private SelectedSteps Steps => FileMgr != null ? FileMgr.SelectedSteps : ExecMgr?.SelectedSteps;

        internal static SequenceFile ModelFor(ApplicationMgr app, object viewMgr)
        {
            SequenceFile file = (viewMgr as SequenceFileViewMgr)?.SequenceFile ?? (viewMgr as ExecutionViewMgr)?.Execution?.GetSequenceFile();
            try
            {
                return app.GetModelFile(file, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsToggle => Kind == CommandKinds.CommandKind_ToggleBreakpoint || Kind == CommandKinds.CommandKind_TracingEnabled
            || Kind == CommandKinds.CommandKind_BreakOnFirstStep || Kind == CommandKinds.CommandKind_BreakOnStepFailure || Kind == CommandKinds.CommandKind_BreakOnSequenceFailure
            || RunMode != null;

        // The run mode a Set Run Mode item gives the steps, in the values the step's run mode setting holds; null for other kinds.
        private string RunMode
        {
            get
            {
                switch (Kind)
                {
                    case CommandKinds.CommandKind_RunModeNormal: return "Normal";
                    case CommandKinds.CommandKind_RunModeSkip: return "Skip";
                    case CommandKinds.CommandKind_RunModeForcePass: return "Pass";
                    case CommandKinds.CommandKind_RunModeForceFail: return "Fail";
                }
                return null;
            }
        }

        public bool ToggleState
        {
            get
            {
                switch (Kind)
                {
                    case CommandKinds.CommandKind_ToggleBreakpoint:
                        return Steps != null && Steps.Count > 0 && Engine.HasBreakpoint(Steps[0]);
                    case CommandKinds.CommandKind_TracingEnabled:
                        return Exec == null ? !sTracingDisabled : !Exec.TracingDisabled;
                    case CommandKinds.CommandKind_BreakOnFirstStep:
                        return sBreakOnFirstStep;
                }
                return RunMode != null && Steps != null && Steps.Count > 0 && Steps[0].RunMode == RunMode;
            }
        }

        private static bool sTracingDisabled;
        internal static bool sBreakOnFirstStep;

        public bool Visible
        {
            get
            {
                switch (Kind)
                {
                    case CommandKinds.CommandKind_Break:
                    case CommandKinds.CommandKind_Resume:
                    case CommandKinds.CommandKind_Terminate:
                    case CommandKinds.CommandKind_Abort:
                    case CommandKinds.CommandKind_StepInto:
                    case CommandKinds.CommandKind_StepOver:
                    case CommandKinds.CommandKind_StepOut:
                        return ExecMgr != null || (File != null && File.IsExecuting);
                    case CommandKinds.CommandKind_Logout:
                        return Engine.CurrentUser != null;
                }
                return Kind != CommandKinds.Separator;
            }
        }

        public bool Enabled
        {
            get
            {
                Execution exec = Exec;
                ExecutionRunStates state = exec == null ? ExecutionRunStates.ExecRunState_Stopped : exec.RunState;
                SelectedSteps steps = Steps;
                int numSteps = steps == null ? 0 : steps.Count;
                switch (Kind)
                {
                    case CommandKinds.CommandKind_NewSequenceFile:
                    case CommandKinds.CommandKind_OpenSequenceFiles:
                    case CommandKinds.CommandKind_Login:
                        return true;
                    case CommandKinds.CommandKind_MRUFiles_Set:
                        return EntryPointIndex < mApp.MRUFiles.Count;
                    case CommandKinds.CommandKind_Logout:
                        return Engine.CurrentUser != null;
                    case CommandKinds.eCopyCmd:
                        return numSteps > 0 || (FileMgr != null && FileMgr.SelectedSequences.Count > 0);
                    case CommandKinds.eCutCmd:
                    case CommandKinds.eDeleteCmd:
                        return FileMgr != null && CanEditFile() && (numSteps > 0 || FileMgr.SelectedSequences.Count > 0);
                    case CommandKinds.eRenameCmd:
                        return FileMgr != null && CanEditFile() && (numSteps == 1 || (numSteps == 0 && FileMgr.SelectedSequences.Count == 1));
                    case CommandKinds.ePasteCmd:
                        return FileMgr != null && CanEditFile() && !string.IsNullOrEmpty(mApp.Clipboard);
                    case CommandKinds.eSelectAllCmd:
                        return (FileMgr?.Sequence ?? ExecMgr?.SequenceContext?.Sequence) != null;
                    case CommandKinds.CommandKind_Edit_Undo:
                        return UndoStackInUse != null && UndoStackInUse.CanUndo;
                    case CommandKinds.CommandKind_Edit_Redo:
                        return UndoStackInUse != null && UndoStackInUse.CanRedo;
                    case CommandKinds.CommandKind_RunCurrentSequence:
                    case CommandKinds.CommandKind_RunSequence:
                        return FileMgr?.Sequence != null;
                    case CommandKinds.CommandKind_RunSelectedSteps:
                    case CommandKinds.CommandKind_LoopOnSelectedSteps:
                        return FileMgr?.Sequence != null && numSteps > 0;
                    case CommandKinds.CommandKind_RunEntryPoint:
                        return EntryPoint != null && File != null;
                    case CommandKinds.CommandKind_RunEntryPointOnSelectedSteps:
                    case CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps:
                        return EntryPoint != null && FileMgr?.Sequence != null && numSteps > 0;
                    case CommandKinds.CommandKind_Break:
                        return state == ExecutionRunStates.ExecRunState_Running;
                    case CommandKinds.CommandKind_Resume:
                    case CommandKinds.CommandKind_StepInto:
                    case CommandKinds.CommandKind_StepOver:
                    case CommandKinds.CommandKind_StepOut:
                        return state == ExecutionRunStates.ExecRunState_Paused;
                    case CommandKinds.CommandKind_Terminate:
                    case CommandKinds.CommandKind_Abort:
                        return exec != null && state != ExecutionRunStates.ExecRunState_Stopped;
                    case CommandKinds.CommandKind_Restart:
                        return exec != null && state == ExecutionRunStates.ExecRunState_Stopped;
                    case CommandKinds.CommandKind_BreakAll:
                        return mApp.Executions.NumRunning > 0;
                    case CommandKinds.CommandKind_ResumeAll:
                        return mApp.Executions.NumPaused > 0;
                    case CommandKinds.CommandKind_TerminateAll:
                    case CommandKinds.CommandKind_AbortAll:
                        return mApp.Executions.NumIncomplete > 0;
                    case CommandKinds.CommandKind_CloseCompletedExecutions:
                        return mApp.Executions.Count > mApp.Executions.NumIncomplete;
                    case CommandKinds.CommandKind_ToggleBreakpoint:
                        return numSteps > 0;
                    case CommandKinds.CommandKind_Edit_SequenceProperties:
                    case CommandKinds.CommandKind_Edit_InsertSequence:
                        return FileMgr?.SequenceFile != null;
                    case CommandKinds.CommandKind_Edit_SequenceFileProperties:
                        return File != null;
                    case CommandKinds.InsertStepItem:
                        return StepTypeName != null && FileMgr?.Sequence != null && CanEditFile();
                    case CommandKinds.CommandKind_RunModeNormal:
                    case CommandKinds.CommandKind_RunModeSkip:
                    case CommandKinds.CommandKind_RunModeForcePass:
                    case CommandKinds.CommandKind_RunModeForceFail:
                        return numSteps > 0 && CanEditFile();
                    case CommandKinds.CommandKind_SetNextStep:
                        return state == ExecutionRunStates.ExecRunState_Paused && numSteps == 1 && IsInPausedGroup(steps[0], false);
                    case CommandKinds.CommandKind_ShowInList:
                        return state == ExecutionRunStates.ExecRunState_Paused && numSteps > 0;
                    case CommandKinds.CommandKind_ShowInVariables:
                        return state == ExecutionRunStates.ExecRunState_Paused && numSteps == 1 && IsInPausedGroup(steps[0], true);
                    case CommandKinds.Separator:
                        return false;
                }
                return true;
            }
        }

        private UndoStack UndoStackInUse => mApp.UndoStack ?? FileMgr?.UndoStack;

        private bool CanEditFile()
        {
            return FileMgr?.SequenceFile != null && !FileMgr.SequenceFile.IsExecuting && mApp.CanEdit(FileMgr.SequenceFile, EditKinds.Change);
        }

        public string IconName
        {
            get
            {
                if (Kind == CommandKinds.Separator || Kind == CommandKinds.User) return "";
                if (EntryPoint != null) return "NI_UIControls\\dbg_run_entrypt.ico";
                string name = Kind.ToString();
                if (name.StartsWith("CommandKind_")) name = name.Substring("CommandKind_".Length);
                return "NI_UIControls\\" + name + ".ico";
            }
        }

        public string GetDisplayName(string accelPrefix, bool includeAccelerator)
        {
            string name;
            if (EntryPoint != null) name = EntryPoint.Name;
            else if (ItemText != null) name = ItemText;
            else if (Kind == CommandKinds.CommandKind_MRUFiles_Set && EntryPointIndex < mApp.MRUFiles.Count) name = (EntryPointIndex + 1) + " " + mApp.MRUFiles[EntryPointIndex];
            else name = Readable(Kind.ToString());
            if (includeAccelerator && !string.IsNullOrEmpty(accelPrefix) && name.Length > 0) name = accelPrefix + name;
            return name;
        }

        // "CommandKind_Edit_InsertSequence" reads "Insert Sequence".
        private static string Readable(string kindName)
        {
            string name = kindName;
            if (name.StartsWith("CommandKind_")) name = name.Substring("CommandKind_".Length);
            if (name.StartsWith("Edit_")) name = name.Substring("Edit_".Length);
            if (name.StartsWith("e") && name.EndsWith("Cmd")) name = name.Substring(1, name.Length - 4);
            var sb = new StringBuilder();
            foreach (char c in name.Replace("_", " "))
            {
                if (char.IsUpper(c) && sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString();
        }

        // Does the command's work, between the manager's PreCommandExecute and PostCommandExecute events.
        public void Execute(bool defaultUI)
        {
            if (!Enabled) return;
            if (!mApp.RaisePreCommand(this)) return;
            try
            {
                DoWork(defaultUI);
            }
            catch (Exception ex)
            {
                mApp.ReportErrorText(ex is System.Runtime.InteropServices.COMException ce ? ce.ErrorCode : -1, ex.Message);
            }
            mApp.RaisePostCommand(this);
            // A rename has only opened the name's edit box, which a refill of the views would close; its end refreshes.
            if (Kind != CommandKinds.eRenameCmd)
                mApp.RefreshAllViewMgrs();
        }

        private void DoWork(bool defaultUI)
        {
            Execution exec = Exec;
            switch (Kind)
            {
                case CommandKinds.CommandKind_NewSequenceFile:
                    mApp.NewSequenceFile();
                    break;
                case CommandKinds.CommandKind_OpenSequenceFiles:
                    mApp.OpenFilesWithDialog();
                    break;
                case CommandKinds.CommandKind_MRUFiles_Set:
                    mApp.OpenSequenceFile(mApp.MRUFiles[EntryPointIndex]);
                    break;
                case CommandKinds.CommandKind_Login:
                    mApp.Login();
                    break;
                case CommandKinds.CommandKind_Logout:
                    mApp.Logout();
                    break;
                case CommandKinds.eCopyCmd:
                    Copy();
                    break;
                case CommandKinds.eCutCmd:
                    Copy();
                    Delete();
                    break;
                case CommandKinds.eDeleteCmd:
                    Delete();
                    break;
                case CommandKinds.ePasteCmd:
                    Paste();
                    break;
                case CommandKinds.eRenameCmd:
                    if (FileMgr.SelectedSteps.Count > 0)
                    {
                        foreach (SequenceViewConnection c in FileMgr.Connections.SequenceView) c.View.EditLabel();
                    }
                    else
                    {
                        int row = FileMgr.SequenceFile.GetSequenceIndex(FileMgr.SelectedSequences[0].Name);
                        foreach (SequenceListConnection c in FileMgr.Connections.SequenceList) c.ListBox.EditLabel(row);
                    }
                    break;
                case CommandKinds.eSelectAllCmd:
                    SelectAll();
                    break;
                case CommandKinds.CommandKind_Edit_Undo:
                    UndoStackInUse.Undo();
                    break;
                case CommandKinds.CommandKind_Edit_Redo:
                    UndoStackInUse.Redo();
                    break;
                case CommandKinds.CommandKind_RunCurrentSequence:
                case CommandKinds.CommandKind_RunSequence:
                    mApp.Run(FileMgr.SequenceFile, FileMgr.Sequence.Name, null, null);
                    break;
                case CommandKinds.CommandKind_RunSelectedSteps:
                    mApp.Run(FileMgr.SequenceFile, FileMgr.Sequence.Name, null, SelectedStepArgs());
                    break;
                case CommandKinds.CommandKind_LoopOnSelectedSteps:
                    LoopOnSelectedSteps();
                    break;
                case CommandKinds.CommandKind_RunEntryPoint:
                    mApp.Run(File, EntryPoint.Sequence.Name, EntryPoint.ModelFile, null);
                    break;
                case CommandKinds.CommandKind_RunEntryPointOnSelectedSteps:
                    mApp.Run(FileMgr.SequenceFile, EntryPoint.Sequence.Name, EntryPoint.ModelFile, SelectedStepArgs());
                    break;
                case CommandKinds.CommandKind_LoopEntryPointOnSelectedSteps:
                    LoopOnSelectedSteps();
                    break;
                case CommandKinds.CommandKind_Break:
                    exec.Break();
                    break;
                case CommandKinds.CommandKind_Resume:
                    exec.Resume();
                    break;
                case CommandKinds.CommandKind_StepInto:
                    exec.StepInto();
                    break;
                case CommandKinds.CommandKind_StepOver:
                    exec.StepOver();
                    break;
                case CommandKinds.CommandKind_StepOut:
                    exec.StepOut();
                    break;
                case CommandKinds.CommandKind_Terminate:
                    exec.Terminate();
                    break;
                case CommandKinds.CommandKind_Abort:
                    exec.Abort();
                    break;
                case CommandKinds.CommandKind_Restart:
                    exec.Restart();
                    break;
                case CommandKinds.CommandKind_BreakAll:
                    Engine.BreakAll();
                    break;
                case CommandKinds.CommandKind_ResumeAll:
                    foreach (Execution e in mApp.Executions) e.Resume();
                    break;
                case CommandKinds.CommandKind_TerminateAll:
                    Engine.TerminateAll();
                    break;
                case CommandKinds.CommandKind_AbortAll:
                    Engine.AbortAll();
                    break;
                case CommandKinds.CommandKind_CloseCompletedExecutions:
                    foreach (Execution e in mApp.Executions) mApp.CloseExecution(e);
                    break;
                case CommandKinds.CommandKind_ToggleBreakpoint:
                    bool set = !Engine.HasBreakpoint(Steps[0]);
                    foreach (Step step in Steps) Engine.SetBreakpoint(step, set);
                    break;
                case CommandKinds.CommandKind_TracingEnabled:
                    if (exec != null) exec.TracingDisabled = !exec.TracingDisabled;
                    else sTracingDisabled = !sTracingDisabled;
                    break;
                case CommandKinds.CommandKind_BreakOnFirstStep:
                    sBreakOnFirstStep = !sBreakOnFirstStep;
                    break;
                case CommandKinds.CommandKind_Edit_SequenceProperties:
                    bool unused;
                    if (FileMgr.Sequence != null) Engine.DisplaySequencePropDialog("Sequence Properties", FileMgr.Sequence, false, false, false, out unused);
                    break;
                case CommandKinds.CommandKind_Edit_SequenceFileProperties:
                    bool unusedFile;
                    Engine.DisplaySeqFilePropDialog("Sequence File Properties", File, false, false, false, out unusedFile);
                    break;
                case CommandKinds.CommandKind_Edit_InsertSequence:
                    InsertSequence();
                    break;
                case CommandKinds.InsertStepItem:
                    InsertStep();
                    break;
                case CommandKinds.CommandKind_RunModeNormal:
                case CommandKinds.CommandKind_RunModeSkip:
                case CommandKinds.CommandKind_RunModeForcePass:
                case CommandKinds.CommandKind_RunModeForceFail:
                    SetRunMode();
                    break;
                case CommandKinds.CommandKind_SetNextStep:
                    exec.SetNextStep(ExecMgr.SequenceContext, Steps[0]);
                    break;
                case CommandKinds.CommandKind_ShowInList:
                case CommandKinds.CommandKind_ShowInVariables:
                    // The execution window goes to the paused step: in its steps list (a location of the sequence) or in its
                    // variables view (the context's Step, a location of no sequence site).
                    Locations locations = Engine.NewLocations();
                    locations.AddExecutionLocation(ExecMgr.SequenceContext, "Step", PropertyObjectElements.PropertyObjectElement_None, 0, 0);
                    locations.ApplicationSite = Kind == CommandKinds.CommandKind_ShowInList ? ApplicationSites.ApplicationSite_Sequence : ApplicationSites.PropertyBrowser;
                    locations.GotoLocation(0);
                    break;
                case CommandKinds.ToolsItem:
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ToolItem.GetValString("Command", 0), ToolItem.Exists("Arguments", 0) ? ToolItem.GetValString("Arguments", 0) : "") { UseShellExecute = false });
                    break;
            }
        }

        // Asks how many times to loop on the selected steps and runs them that often in one execution (the entry point's,
        // when the command has one).
        private void LoopOnSelectedSteps()
        {
            string text = ApplicationMgr.Prompt("Loop On Selected Steps", "Number of loops:", "1");
            if (text == null) return;
            int count;
            if (!int.TryParse(text, out count) || count < 1)
            {
                mApp.ReportErrorText(-1, "The number of loops must be a whole number greater than 0.");
                return;
            }
            InteractiveArgs args = SelectedStepArgs();
            args.LoopCount = count;
            mApp.Run(FileMgr.SequenceFile, EntryPoint == null ? FileMgr.Sequence.Name : EntryPoint.Sequence.Name, EntryPoint?.ModelFile, args);
        }

        // True when the step is in the step group of the paused sequence, and, when current, is the step it is paused at.
        private bool IsInPausedGroup(Step step, bool current)
        {
            SequenceContext ctx = ExecMgr?.SequenceContext;
            return ctx != null && step.Sequence == ctx.Sequence && step.StepGroup == ctx.StepGroup && (!current || step.StepIndex == ctx.StepIndex);
        }

        // Sets the selected steps' run mode as one undo item between the edit events.
        private void SetRunMode()
        {
            SequenceFile file = FileMgr.SequenceFile;
            var steps = new List<Step>();
            foreach (Step s in Steps) steps.Add(s);
            if (mApp.BeginEdit(file, EditKinds.Change, steps)) return;
            UndoItemCreator undo = BeginUndo(file, EditKinds.Change, steps);
            foreach (Step s in steps) s.RunMode = RunMode;
            PostUndo(undo);
            mApp.EndEdit(file, EditKinds.Change, steps, false);
        }

        private InteractiveArgs SelectedStepArgs()
        {
            InteractiveArgs args = Engine.NewInteractiveArgs();
            args.SequenceName = FileMgr.Sequence.Name;
            if (Steps.Count > 0) args.StepGroup = Steps[0].StepGroup;
            foreach (Step step in Steps)
            {
                if (step.StepGroup == args.StepGroup) args.AddStepIndex(step.StepIndex);
            }
            return args;
        }

        private void Copy()
        {
            var objects = new List<PropertyObject>();
            if (Steps != null && Steps.Count > 0) foreach (Step s in Steps) objects.Add(s);
            else if (FileMgr != null) foreach (Sequence s in FileMgr.SelectedSequences) objects.Add(s);
            mApp.Clipboard = Engine.SerializeObjects(objects.ToArray(), 0);
        }

        private void Delete()
        {
            SequenceFileViewMgr mgr = FileMgr;
            SequenceFile file = mgr.SequenceFile;
            if (mgr.SelectedSteps.Count > 0)
            {
                var steps = new List<Step>();
                foreach (Step s in mgr.SelectedSteps) steps.Add(s);
                if (mApp.BeginEdit(file, EditKinds.kEditKindDeleteStep, steps)) return;
                UndoItemCreator undo = BeginUndo(file, EditKinds.kEditKindDeleteStep, steps);
                mgr.SelectedSteps.Clear();
                steps.Sort((a, b) => b.StepIndex.CompareTo(a.StepIndex));
                foreach (Step s in steps) s.Sequence?.RemoveStep(s.StepIndex, s.StepGroup);
                PostUndo(undo);
                mApp.EndEdit(file, EditKinds.kEditKindDeleteStep, steps, false);
            }
            else
            {
                var seqs = new List<Sequence>();
                foreach (Sequence s in mgr.SelectedSequences) seqs.Add(s);
                if (seqs.Count == 0 || mApp.BeginEdit(file, EditKinds.kEditKindDeleteSequence, seqs)) return;
                UndoItemCreator undo = BeginUndo(file, EditKinds.kEditKindDeleteSequence, seqs);
                foreach (Sequence s in seqs)
                {
                    int index = file.GetSequenceIndex(s.Name);
                    if (index >= 0) file.RemoveSequence(index);
                }
                PostUndo(undo);
                if (seqs.Contains(mgr.Sequence)) mgr.Sequence = file.NumSequences > 0 ? file.GetSequence(0) : null;
                mApp.EndEdit(file, EditKinds.kEditKindDeleteSequence, seqs, false);
            }
        }

        private void Paste()
        {
            SequenceFileViewMgr mgr = FileMgr;
            SequenceFile file = mgr.SequenceFile;
            PropertyObject[] objects = Engine.UnserializeObjects(mApp.Clipboard, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            if (objects == null || objects.Length == 0) return;
            if (mApp.BeginEdit(file, EditKinds.Add, objects)) return;
            UndoItemCreator undo = BeginUndo(file, EditKinds.Add, objects);
            if (objects[0] is Step && mgr.Sequence != null)
            {
                StepGroups group = mgr.StepGroup;
                int index = mgr.Sequence.GetNumSteps(group);
                if (mgr.SelectedSteps.Count > 0)
                {
                    Step last = mgr.SelectedSteps[mgr.SelectedSteps.Count - 1];
                    group = last.StepGroup;
                    index = last.StepIndex + 1;
                }
                mgr.SelectedSteps.BeginUpdate();
                mgr.SelectedSteps.Clear();
                foreach (PropertyObject o in objects)
                {
                    Step step = o as Step;
                    if (step == null) continue;
                    if (mApp.MakeStepNamesUnique) step.Name = UniqueStepName(mgr.Sequence, step.Name);
                    mgr.Sequence.InsertStep(step, index, group);
                    mgr.SelectedSteps.AddStep(mgr.Sequence.GetStep(index, group));
                    index++;
                }
                mgr.SelectedSteps.EndUpdate();
            }
            else
            {
                int index = mgr.Sequence == null ? file.NumSequences : file.GetSequenceIndex(mgr.Sequence.Name) + 1;
                foreach (PropertyObject o in objects)
                {
                    Sequence seq = o as Sequence;
                    if (seq == null) continue;
                    seq.Name = UniqueSequenceName(file, seq.Name);
                    file.InsertSequence(seq, index++);
                }
            }
            PostUndo(undo);
            mApp.EndEdit(file, EditKinds.Add, objects, false);
        }

        // Inserts a new step of the item's type after the last selected step, or at the end of the current group.
        private void InsertStep()
        {
            SequenceFileViewMgr mgr = FileMgr;
            StepGroups group = mgr.StepGroup;
            int index = mgr.Sequence.GetNumSteps(group);
            if (mgr.SelectedSteps.Count > 0)
            {
                Step last = mgr.SelectedSteps[mgr.SelectedSteps.Count - 1];
                group = last.StepGroup;
                index = last.StepIndex + 1;
            }
            InsertStep(Engine.NewStep("", StepTypeName), group, index, false);
        }

        // Inserts the step at the index of the group as one undo item between the edit events and selects it; a drop on the
        // steps list selects it after the end event, as the step settings pane, told of the insert while a drag lasts, waits.
        internal void InsertStep(Step step, StepGroups group, int index, bool selectAfterEdit)
        {
            SequenceFileViewMgr mgr = FileMgr;
            if (mApp.MakeStepNamesUnique) step.Name = UniqueStepName(mgr.Sequence, step.Name);
            if (mApp.BeginEdit(mgr.SequenceFile, EditKinds.kEditKindAddStep, step)) return;
            UndoItemCreator undo = BeginUndo(mgr.SequenceFile, EditKinds.kEditKindAddStep, new[] { step });
            mgr.Sequence.InsertStep(step, index, group);
            if (!selectAfterEdit) mgr.SelectedSteps.SetItems(new[] { mgr.Sequence.GetStep(index, group) });
            PostUndo(undo);
            mApp.EndEdit(mgr.SequenceFile, EditKinds.kEditKindAddStep, step, false);
            if (selectAfterEdit) mgr.SelectedSteps.SetItems(new[] { mgr.Sequence.GetStep(index, group) });
        }

        // Records an edit of the file for undo: the arrays that hold the objects, or the new objects themselves.
        private UndoItemCreator BeginUndo(PropertyObjectFile file, EditKinds kind, IEnumerable<PropertyObject> objects)
        {
            UndoItemCreator undo = Engine.NewUndoItemCreator(kind, file, "");
            foreach (PropertyObject o in objects) undo.BeginEdit(o.mParent ?? o);
            return undo;
        }

        // Puts the edit on the undo stack of the file's view manager.
        private static void PostUndo(UndoItemCreator undo)
        {
            undo.EndEdit();
            undo.CreateAndPostUndoItem(0, ApplicationSites.ApplicationSite_Unknown);
        }

        // The name typed into the sequence list's edit box; false refuses it.
        internal bool RenameSequence(Sequence seq, string name)
        {
            SequenceFile file = FileMgr.SequenceFile;
            if (string.IsNullOrEmpty(name) || name == seq.Name) return false;
            if (file.SequenceNameExists(name))
            {
                mApp.ReportErrorText(-1, "A sequence named '" + name + "' already exists.");
                return false;
            }
            if (mApp.BeginEdit(file, EditKinds.kEditKindRenameSequence, seq)) return false;
            UndoItemCreator undo = BeginUndo(file, EditKinds.kEditKindRenameSequence, new[] { seq });
            seq.Name = name;
            PostUndo(undo);
            mApp.EndEdit(file, EditKinds.kEditKindRenameSequence, seq, false);
            return true;
        }

        private void InsertSequence()
        {
            SequenceFileViewMgr mgr = FileMgr;
            SequenceFile file = mgr.SequenceFile;
            Sequence seq = Engine.NewSequence();
            seq.Name = UniqueSequenceName(file, "Sequence");
            if (mApp.BeginEdit(file, EditKinds.kEditKindCreateSequence, seq)) return;
            UndoItemCreator undo = BeginUndo(file, EditKinds.kEditKindCreateSequence, new[] { seq });
            int index = mgr.Sequence == null ? file.NumSequences : file.GetSequenceIndex(mgr.Sequence.Name) + 1;
            file.InsertSequence(seq, index);
            mgr.Sequence = seq;
            PostUndo(undo);
            mApp.EndEdit(file, EditKinds.kEditKindCreateSequence, seq, false);
        }

        private void SelectAll()
        {
            Sequence seq = FileMgr?.Sequence ?? ExecMgr?.SequenceContext?.Sequence;
            SelectedSteps steps = Steps;
            steps.BeginUpdate();
            steps.Clear();
            foreach (StepGroups g in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
            {
                if (FileMgr != null && FileMgr.StepGroupMode == StepGroupModes.StepGroupMode_OneGroup && g != FileMgr.StepGroup) continue;
                for (int i = 0; i < seq.GetNumSteps(g); i++) steps.AddStep(seq.GetStep(i, g));
            }
            steps.EndUpdate();
        }

        internal static string UniqueStepName(Sequence seq, string name)
        {
            string candidate = name;
            for (int n = 2; StepNameUsed(seq, candidate); n++) candidate = name + "_" + n;
            return candidate;
        }

        private static bool StepNameUsed(Sequence seq, string name)
        {
            return seq.StepNameExists(name, StepGroups.StepGroup_Setup) || seq.StepNameExists(name, StepGroups.StepGroup_Main) || seq.StepNameExists(name, StepGroups.StepGroup_Cleanup);
        }

        internal static string UniqueSequenceName(SequenceFile file, string name)
        {
            string candidate = name;
            for (int n = 2; file.SequenceNameExists(candidate); n++) candidate = name + "_" + n;
            return candidate;
        }
    }
}
