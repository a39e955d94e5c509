// Stand-in for the engine's application manager control: open files, executions, commands, login and the events
// it raises, kept on a plain Windows Forms control (no COM).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace NationalInstruments.TestStand.Interop.UI
{
    public class ApplicationMgr : UIControlBase
    {
        private Engine mEngine;
        private readonly List<SequenceFile> mFiles = new List<SequenceFile>();
        private readonly Dictionary<SequenceFile, SequenceFileViewMgr> mFileViewMgrs = new Dictionary<SequenceFile, SequenceFileViewMgr>();
        internal readonly List<SequenceFileViewMgr> mSeqFileViewMgrs = new List<SequenceFileViewMgr>();
        internal readonly List<ExecutionViewMgr> mExecViewMgrs = new List<ExecutionViewMgr>();
        private readonly List<CaptionConnection> mCaptions = new List<CaptionConnection>();
        private readonly List<string> mHelpLines = new List<string>();
        private PropertyObjectFile mConfigFile;
        private Timer mMessageTimer;
        private int mUntitledCount;
        private string mClipboard;
        private DateTime mLastReloadCheck = DateTime.Now;

        public ApplicationMgr()
        {
            Executions = new Executions();
            MRUFiles = new MRUFiles();
            Visible = false;
        }

        public event EventHandler ExitApplication;
        public event EventHandler ShutDownCancelled;
        public event _ApplicationMgrEvents_UIMessageEventEventHandler UIMessageEvent;
        public event _ApplicationMgrEvents_AfterUIMessageEventEventHandler AfterUIMessageEvent;
        public event _ApplicationMgrEvents_SequenceFileOpenedEventHandler SequenceFileOpened;
        public event _ApplicationMgrEvents_SequenceFileClosingEventHandler SequenceFileClosing;
        public event _ApplicationMgrEvents_QueryCloseSequenceFileEventHandler QueryCloseSequenceFile;
        public event _ApplicationMgrEvents_DisplaySequenceFileEventHandler DisplaySequenceFile;
        public event _ApplicationMgrEvents_DisplayExecutionEventHandler DisplayExecution;
        public event _ApplicationMgrEvents_DisplayReportEventHandler DisplayReport;
        public event _ApplicationMgrEvents_ExecutionClosedEventHandler ExecutionClosed;
        public event _ApplicationMgrEvents_UserChangedEventHandler UserChanged;
        public event _ApplicationMgrEvents_WaitEventHandler Wait;
        public event _ApplicationMgrEvents_ReportErrorEventHandler ReportError;
        public event _ApplicationMgrEvents_PreCommandExecuteEventHandler PreCommandExecute;
        public event _ApplicationMgrEvents_PostCommandExecuteEventHandler PostCommandExecute;
        public event _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEventHandler ProcessUserCommandLineArguments;
        public event _ApplicationMgrEvents_CanEditEventHandler CanEditEvent;
        public event _ApplicationMgrEvents_BeginEditEventHandler BeginEditEvent;
        public event _ApplicationMgrEvents_EndEditEventHandler EndEditEvent;
        public event _ApplicationMgrEvents_DropFileEventHandler DropFile;

        public Executions Executions { get; }
        public MRUFiles MRUFiles { get; }
        public IList SequenceFiles => mFiles.ToArray();
        public IPropertyObjectFile SelectedPropertyObjectFile { get; set; }
        public UndoStack UndoStack { get; set; }
        public bool EditReadOnlyFiles { get; set; }
        public bool MakeStepNamesUnique { get; set; } = true;
        public bool CreateEmptySequenceFileOnStart { get; set; } = true;
        public bool CommandLineCanChangeEditMode { get; set; } = true;
        public int ReloadModifiedFilesInterval { get; set; }
        public bool IsEditor { get; set; }
        public PerformActionOptions SaveOnClose { get; set; } = PerformActionOptions.PerformAction_Prompt;
        public int ExitCode { get; set; }
        public bool IsStarted { get; private set; }
        // True when the program's command line asks to quit once its work is done (/quit).
        public bool ApplicationWillExitOnStart
        {
            get
            {
                if (!IsFormsProgram()) return false;
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    if (string.Equals(arg, "/quit", StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
        }
        public bool LoginRunning { get; private set; }
        public bool LogoutRunning { get; private set; }
        internal string CommandLineHelp => string.Join(Environment.NewLine, mHelpLines);

        public Engine GetEngine()
        {
            if (mEngine == null)
            {
                mEngine = new Engine();
                mEngine.SetUIMessageReader(ProcessUIMessages);
            }
            return mEngine;
        }

        public PropertyObjectFile ConfigFile
        {
            get
            {
                if (mConfigFile == null) ReloadConfigFile();
                return mConfigFile;
            }
        }

        public void ReloadConfigFile()
        {
            var file = new PropertyObjectFile(PropertyObjectFileTypes.PropertyObjectFileType_Normal);
            file.Path = Path.Combine(GetEngine().ConfigDirectory, "SeqEdit.cfg");
            if (File.Exists(file.Path)) file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_Prompt);
            // The step list configurations of the file and execution views (the views' column sets), empty until set.
            foreach (string configurations in new[] { "TSUIConfig.FileStepListConfigurations", "TSUIConfig.ExecutionStepListConfigurations" })
                if (!file.Data.Exists(configurations, 0))
                    file.Data.NewSubProperty(configurations, PropertyValueTypes.PropValType_Container, false, "", (int)PropertyOptions.PropOption_InsertIfMissing);
            if (mConfigFile == null)
            {
                mConfigFile = file;
                return;
            }
            // Read again, the configuration goes into the file object handed out before, which the editor keeps.
            mConfigFile.CopyFrom(file);
            mConfigFile.mData = null;
            mConfigFile.MarkLoaded();
        }

        public void AddCommandLineArgumentsHelp(string usage, string paramHelp, string reserved)
        {
            mHelpLines.Add(usage);
            mHelpLines.Add(paramHelp);
            if (!string.IsNullOrEmpty(reserved)) mHelpLines.Add(reserved);
        }

        // Starts the manager: user, command line, an empty file when asked, and the UI message pump.
        public void Start()
        {
            if (IsStarted) return;
            Engine engine = GetEngine();
            IsStarted = true;
            // The command line belongs to this program only when a Windows Forms program hosts the manager
            // (a test host's arguments are not ours).
            string[] args = IsFormsProgram() ? Environment.GetCommandLineArgs() : new string[1];
            for (int i = 1; i < args.Length;)
            {
                string arg = args[i];
                if (string.Equals(arg, "/quit", StringComparison.OrdinalIgnoreCase))
                {
                    i++;
                    continue;
                }
                if (string.Equals(arg, "/?", StringComparison.Ordinal))
                {
                    MessageBox.Show(CommandLineHelp, "Command Line Usage");
                    i++;
                    continue;
                }
                if (CommandLineCanChangeEditMode && (string.Equals(arg, "/editor", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, "/operator", StringComparison.OrdinalIgnoreCase)))
                {
                    IsEditor = string.Equals(arg, "/editor", StringComparison.OrdinalIgnoreCase);
                    i++;
                    continue;
                }
                if (arg.EndsWith(".seq", StringComparison.OrdinalIgnoreCase) && File.Exists(arg))
                {
                    OpenSequenceFile(arg);
                    i++;
                    continue;
                }
                var e = new _ApplicationMgrEvents_ProcessUserCommandLineArgumentsEvent(true, args, i);
                ProcessUserCommandLineArguments?.Invoke(this, e);
                if (e.errorProcessing != ProcessCommandLineErrors.CommandLine_NoError) ReportErrorText(-1, "Unknown command line argument: " + arg);
                i = Math.Max(e.currentArgument, i + 1);
            }
            UserChanged?.Invoke(this, new _ApplicationMgrEvents_UserChangedEvent(engine.CurrentUser));
            if (CreateEmptySequenceFileOnStart && mFiles.Count == 0) NewSequenceFile();
            mMessageTimer = new Timer { Interval = 50 };
            mMessageTimer.Tick += (s, ev) =>
            {
                ProcessUIMessages();
                if (ReloadModifiedFilesInterval > 0 && (DateTime.Now - mLastReloadCheck).TotalSeconds >= ReloadModifiedFilesInterval)
                {
                    mLastReloadCheck = DateTime.Now;
                    ReloadModifiedSequenceFilesEx();
                }
            };
            mMessageTimer.Start();
            // Here /quit shuts down at once, at the end of Start; in TestStand the switch makes
            // the application exit only after the executions that the command line started have
            // finished.
            if (ApplicationWillExitOnStart) Shutdown();
        }

        private static bool IsFormsProgram()
        {
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
            if (entry == null) return false;
            foreach (System.Reflection.AssemblyName name in entry.GetReferencedAssemblies())
            {
                if (name.Name == "System.Windows.Forms") return true;
            }
            return false;
        }

        // Closes files and executions; false when a handler or an open execution keeps the application running.
        public bool Shutdown()
        {
            // Here any incomplete execution simply cancels the shutdown; the TestStand manager
            // instead goes on to terminate the running executions, returns false, and completes
            // the shutdown later by raising ExitApplication.
            if (Executions.NumIncomplete > 0)
            {
                ShutDownCancelled?.Invoke(this, EventArgs.Empty);
                return false;
            }
            foreach (SequenceFile file in mFiles.ToArray())
            {
                if (!CloseSequenceFile(file))
                {
                    ShutDownCancelled?.Invoke(this, EventArgs.Empty);
                    return false;
                }
            }
            foreach (Execution exec in Executions.ToArray()) CloseExecution(exec);
            mMessageTimer?.Stop();
            IsStarted = false;
            ExitApplication?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public SequenceFile NewSequenceFile()
        {
            SequenceFile file = GetEngine().NewSequenceFile();
            mUntitledCount++;
            file.DisplayName = "SequenceFile" + mUntitledCount;
            AddFile(file);
            return file;
        }

        public SequenceFile OpenSequenceFile(string path)
        {
            foreach (SequenceFile open in mFiles)
            {
                if (string.Equals(Path.GetFullPath(open.Path == "" ? "." : open.Path), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase) && open.Path != "")
                {
                    DisplaySequenceFile?.Invoke(this, new _ApplicationMgrEvents_DisplaySequenceFileEvent(open, 0));
                    return open;
                }
            }
            SequenceFile file;
            RaiseWait(true);
            try
            {
                file = GetEngine().GetSequenceFileEx(path, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            }
            catch (Exception ex)
            {
                ReportErrorText(-1, ex.Message);
                return null;
            }
            finally
            {
                RaiseWait(false);
            }
            MRUFiles.Add(path);
            AddFile(file);
            return file;
        }

        private void AddFile(SequenceFile file)
        {
            mFiles.Add(file);
            SequenceFileOpened?.Invoke(this, new _ApplicationMgrEvents_SequenceFileOpenedEvent(file));
            DisplaySequenceFile?.Invoke(this, new _ApplicationMgrEvents_DisplaySequenceFileEvent(file, 0));
            RefreshCaptions();
        }

        public bool CloseSequenceFile(SequenceFile file)
        {
            if (file == null) return true;
            var query = new _ApplicationMgrEvents_QueryCloseSequenceFileEvent(file, false);
            QueryCloseSequenceFile?.Invoke(this, query);
            if (query.cancel) return false;
            if (file.IsModified && SaveOnClose != PerformActionOptions.PerformAction_No)
            {
                DialogResult answer = DialogResult.Yes;
                if (SaveOnClose == PerformActionOptions.PerformAction_Prompt)
                {
                    answer = MessageBox.Show("Save changes to " + file.DisplayName + "?", "Close Sequence File", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }
                if (answer == DialogResult.Cancel) return false;
                if (answer == DialogResult.Yes)
                {
                    SaveSequenceFile(file);
                    if (file.IsModified) return false;
                }
            }
            var closing = new _ApplicationMgrEvents_SequenceFileClosingEvent(file, false);
            SequenceFileClosing?.Invoke(this, closing);
            if (closing.cancel) return false;
            mFiles.Remove(file);
            mFileViewMgrs.Remove(file);
            foreach (SequenceFileViewMgr mgr in mSeqFileViewMgrs.ToArray())
            {
                if (mgr.SequenceFile == file && mgr.ReplaceSequenceFileOnClose) mgr.SequenceFile = mFiles.Count > 0 ? mFiles[mFiles.Count - 1] : null;
            }
            if (file.Path != "") GetEngine().ReleaseSequenceFileEx(file, (int)ReleaseSeqFileOptions.ReleaseSeqFile_UnloadFile);
            RefreshCaptions();
            return true;
        }

        internal void SaveSequenceFile(SequenceFile file)
        {
            string path = file.Path;
            if (path == "")
            {
                using (var dlg = new SaveFileDialog { FileName = file.DisplayName + ".seq", Filter = "Sequence Files (*.seq)|*.seq|All Files (*.*)|*.*" })
                {
                    if (dlg.ShowDialog() != DialogResult.OK) return;
                    path = dlg.FileName;
                }
            }
            file.Save(path);
            MRUFiles.Add(path);
            RefreshAllViewMgrs();
        }

        internal void OpenFilesWithDialog()
        {
            using (var dlg = new OpenFileDialog { Multiselect = true, Filter = "Sequence Files (*.seq)|*.seq|All Files (*.*)|*.*" })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                foreach (string path in dlg.FileNames) OpenSequenceFile(path);
            }
        }

        // The view manager that shows a file: the first connected one, or a new one kept for the file.
        public SequenceFileViewMgr GetSequenceFileViewMgr(SequenceFile file)
        {
            foreach (SequenceFileViewMgr mgr in mSeqFileViewMgrs)
            {
                if (mgr.SequenceFile == file) return mgr;
            }
            SequenceFileViewMgr kept;
            if (!mFileViewMgrs.TryGetValue(file, out kept))
            {
                kept = new SequenceFileViewMgr();
                kept.ApplicationMgr = this;
                kept.SequenceFile = file;
                mFileViewMgrs[file] = kept;
            }
            return kept;
        }

        public SequenceFile GetModelFile(SequenceFile file, bool reserved)
        {
            string path;
            if (file != null) return file.GetModelSequenceFile(out path);
            path = GetEngine().StationModelSequenceFilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return GetEngine().GetSequenceFileEx(path, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
        }

        public ExecutionRunStates GetRunState(Execution exec)
        {
            return exec == null ? ExecutionRunStates.ExecRunState_Stopped : exec.RunState;
        }

        public bool CloseExecution(Execution exec)
        {
            if (exec == null || !Executions.Contains(exec)) return false;
            if (exec.RunState != ExecutionRunStates.ExecRunState_Stopped) return false;
            Executions.Remove(exec);
            foreach (ExecutionViewMgr mgr in mExecViewMgrs.ToArray())
            {
                if (mgr.Execution == exec) mgr.Execution = mgr.ReplaceExecutionOnClose && Executions.Count > 0 ? Executions[Executions.Count - 1] : null;
            }
            ExecutionClosed?.Invoke(this, new _ApplicationMgrEvents_ExecutionClosedEvent(exec));
            return true;
        }

        public bool ReloadModifiedSequenceFilesEx()
        {
            bool reloaded = false;
            foreach (SequenceFile file in mFiles)
            {
                if (file.Path != "" && file.IsDiskFileModified != 0 && !file.IsModified)
                {
                    file.ReloadFromDisk();
                    reloaded = true;
                }
            }
            if (reloaded) RefreshAllViewMgrs();
            return reloaded;
        }

        public Commands NewCommands()
        {
            return new Commands(this);
        }

        public Command GetCommand(CommandKinds kind)
        {
            return GetCommand(kind, 0);
        }

        public Command GetCommand(CommandKinds kind, int index)
        {
            return new Command(this, kind, null, index);
        }

        public CaptionConnection ConnectCaption(object uiObj, CaptionSources source, bool longName)
        {
            var connection = new CaptionConnection(uiObj, source, longName, () => this.CaptionContext());
            DropCaptions(uiObj);
            mCaptions.Add(connection);
            connection.Refresh();
            return connection;
        }

        internal CaptionContext CaptionContext()
        {
            return new CaptionContext { Engine = GetEngine(), File = SelectedPropertyObjectFile as SequenceFile };
        }

        // A pane or control shows the caption it was last connected to: its earlier connections, in any manager, go.
        internal void DropCaptions(object uiObj)
        {
            mCaptions.RemoveAll(c => c.mTarget == uiObj);
            foreach (SequenceFileViewMgr m in mSeqFileViewMgrs) m.mCaptions.RemoveAll(c => c.mTarget == uiObj);
            foreach (ExecutionViewMgr m in mExecViewMgrs) m.mCaptions.RemoveAll(c => c.mTarget == uiObj);
        }

        internal void RefreshCaptions()
        {
            foreach (CaptionConnection c in mCaptions) c.Refresh();
            foreach (SequenceFileViewMgr m in mSeqFileViewMgrs) m.RefreshCaptions();
            foreach (ExecutionViewMgr m in mExecViewMgrs) m.RefreshCaptions();
        }

        public void RefreshAllViewMgrs()
        {
            foreach (SequenceFileViewMgr m in mSeqFileViewMgrs) m.Refresh();
            foreach (ExecutionViewMgr m in mExecViewMgrs) m.Refresh();
            RefreshCaptions();
        }

        public bool CanEdit(PropertyObjectFile file, EditKinds editKind)
        {
            bool can = file != null && (EditReadOnlyFiles || !file.IsReadOnly) && GetEngine().CurrentUserHasPrivilege("Edit");
            int reasons = 0;
            if (file != null && !GetEngine().CurrentUserHasPrivilege("Edit")) reasons |= (int)EditDenialReasons.EditDenialReasons_NoPrivs;
            if (file != null && file.IsReadOnly && !EditReadOnlyFiles) reasons |= (int)EditDenialReasons.EditDenialReasons_ReadOnly;
            var e = new _ApplicationMgrEvents_CanEditEvent(file, editKind, can, reasons);
            CanEditEvent?.Invoke(this, e);
            return e.canEditValue;
        }

        // Returns true when the edit is cancelled (by a handler or because the file may not be edited).
        public bool BeginEdit(PropertyObjectFile file, EditKinds editKind, object objectsToEdit)
        {
            int reasons = 0;
            if (!GetEngine().CurrentUserHasPrivilege("Edit")) reasons |= (int)EditDenialReasons.EditDenialReasons_NoPrivs;
            if (file != null && file.IsReadOnly && !EditReadOnlyFiles) reasons |= (int)EditDenialReasons.EditDenialReasons_ReadOnly;
            var e = new _ApplicationMgrEvents_BeginEditEvent(file, editKind, ObjectList(objectsToEdit), reasons != 0, reasons);
            BeginEditEvent?.Invoke(this, e);
            return e.cancel || e.editDenialReasons != 0;
        }

        public void EndEdit(PropertyObjectFile file, EditKinds editKind, object editedObjects, bool cancelled)
        {
            EndEditEvent?.Invoke(this, new _ApplicationMgrEvents_EndEditEvent(file, editKind, ObjectList(editedObjects), cancelled));
            RefreshAllViewMgrs();
        }

        // Puts the objects in an array property without taking them from their owners.
        private static PropertyObject ObjectList(object objects)
        {
            var list = new PropertyObject(PropertyValueTypes.ObjectReference, true, "");
            var items = new List<PropertyObject>();
            if (objects is PropertyObject single) items.Add(single);
            else if (objects is IEnumerable many) foreach (object o in many) if (o is PropertyObject p) items.Add(p);
            for (int i = 0; i < items.Count; i++)
            {
                PropertyObject owner = items[i].mParent;
                list.SetPropertyObjectByOffset(i, 0, items[i]);
                items[i].mParent = owner;
            }
            return list;
        }

        internal void RaiseWait(bool show)
        {
            Wait?.Invoke(this, new _ApplicationMgrEvents_WaitEvent(show));
        }

        internal void ReportErrorText(int code, string message)
        {
            if (ReportError != null) ReportError(this, new _ApplicationMgrEvents_ReportErrorEvent(code, message));
        }

        internal bool RaisePreCommand(Command cmd)
        {
            var e = new _ApplicationMgrEvents_PreCommandExecuteEvent(cmd, false);
            PreCommandExecute?.Invoke(this, e);
            return !e.cancel;
        }

        internal void RaisePostCommand(Command cmd)
        {
            PostCommandExecute?.Invoke(this, new _ApplicationMgrEvents_PostCommandExecuteEvent(cmd));
        }

        internal string Clipboard { get => mClipboard; set => mClipboard = value; }

        internal void Login()
        {
            LoginRunning = true;
            try
            {
                Engine engine = GetEngine();
                // Login takes a bare user name, checks no password and only matches the name
                // against the users file; the TestStand manager runs the station's LoginLogout
                // front-end callback instead.
                string name = Prompt("Login", "User name:", engine.CurrentUser?.LoginName ?? "");
                if (name == null) return;
                User found = null;
                PropertyObject users = engine.UsersFile?.UserList;
                if (users != null)
                {
                    for (int i = 0; i < users.GetNumElements(); i++)
                    {
                        User u = users.GetPropertyObjectByOffset(i, 0) as User;
                        if (u != null && string.Equals(u.LoginName, name, StringComparison.OrdinalIgnoreCase)) found = u;
                    }
                }
                if (found == null)
                {
                    ReportErrorText(-1, "Unknown user: " + name);
                    return;
                }
                engine.CurrentUser = found;
                UserChanged?.Invoke(this, new _ApplicationMgrEvents_UserChangedEvent(found));
                RefreshCaptions();
            }
            finally
            {
                LoginRunning = false;
            }
        }

        internal void Logout()
        {
            LogoutRunning = true;
            try
            {
                GetEngine().CurrentUser = null;
                UserChanged?.Invoke(this, new _ApplicationMgrEvents_UserChangedEvent(null));
                RefreshCaptions();
            }
            finally
            {
                LogoutRunning = false;
            }
        }

        internal static string Prompt(string title, string label, string value)
        {
            using (var form = new Form { Text = title, Width = 320, Height = 130, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var lbl = new Label { Text = label, Left = 8, Top = 8, Width = 290 };
                var box = new TextBox { Text = value, Left = 8, Top = 28, Width = 290 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 142, Top = 58, Width = 75 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 223, Top = 58, Width = 75 };
                form.Controls.AddRange(new Control[] { lbl, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK ? box.Text : null;
            }
        }

        // A file dropped on a connected control: handlers may take it, else it is opened.
        internal void OnFileDropped(string path)
        {
            var e = new _ApplicationMgrEvents_DropFileEvent(path, false);
            DropFile?.Invoke(this, e);
            if (!e.handled) OpenSequenceFile(path);
        }

        internal Execution Run(SequenceFile file, string sequenceName, SequenceFile model, InteractiveArgs args)
        {
            Execution exec = GetEngine().NewExecution(file, sequenceName, model, Command.sBreakOnFirstStep, 0, null, null, args);
            if (!Executions.Contains(exec)) Executions.Add(exec);
            return exec;
        }

        // Reads the engine's UI messages on the UI thread and turns them into events.
        public void ProcessUIMessages()
        {
            Engine engine = mEngine;
            if (engine == null) return;
            UIMessage msg;
            while ((msg = engine.GetUIMessage()) != null)
            {
                var e = new _ApplicationMgrEvents_UIMessageEventEvent(msg, false);
                UIMessageEvent?.Invoke(this, e);
                if (!e.cancel) HandleUIMessage(msg);
                AfterUIMessageEvent?.Invoke(this, new _ApplicationMgrEvents_AfterUIMessageEventEvent(msg));
                msg.Acknowledge();
            }
            RefreshCaptions();
        }

        private void HandleUIMessage(UIMessage msg)
        {
            Execution exec = msg.Execution;
            switch (msg.Event)
            {
                case UIMessageCodes.UIMsg_StartExecution:
                    if (exec != null && !Executions.Contains(exec)) Executions.Add(exec);
                    if (exec != null) DisplayExecution?.Invoke(this, new _ApplicationMgrEvents_DisplayExecutionEvent(exec, ExecutionDisplayReasons.ExecutionDisplayReason_NewExecution));
                    break;
                case UIMessageCodes.UIMsg_BreakOnBreakpoint:
                case UIMessageCodes.UIMsg_BreakOnUserRequest:
                    if (exec != null) DisplayExecution?.Invoke(this, new _ApplicationMgrEvents_DisplayExecutionEvent(exec, ExecutionDisplayReasons.ExecutionDisplayReason_Breakpoint));
                    break;
                case UIMessageCodes.UIMsg_BreakOnRunTimeError:
                    if (exec != null) DisplayExecution?.Invoke(this, new _ApplicationMgrEvents_DisplayExecutionEvent(exec, ExecutionDisplayReasons.ExecutionDisplayReason_BreakOnRunTimeError));
                    break;
                case UIMessageCodes.UIMsg_EndExecution:
                    if (exec != null) DisplayReport?.Invoke(this, new _ApplicationMgrEvents_DisplayReportEvent(exec));
                    break;
                case UIMessageCodes.UIMsg_GotoLocation:
                    // A file location shows its sequence, step group and steps (those of every location of the set in
                    // that sequence, in any of its step groups) in the view managers of that file.
                    Locations locations = msg.ActiveXData as Locations;
                    Location loc = locations != null && locations.Count > 0 ? locations[0] : null;
                    if (loc == null || loc.Kind != LocationKinds.File_Location_Kind) break;
                    foreach (SequenceFileViewMgr m in mSeqFileViewMgrs.ToArray())
                    {
                        SequenceFile f = m.SequenceFile;
                        if (f == null || f.Id != loc.FileId || !f.SequenceNameExists(loc.SequenceName)) continue;
                        Sequence seq = f.GetSequenceByName(loc.SequenceName);
                        m.SetSequenceAndGroup(seq, loc.StepGroup);
                        var steps = new List<Step>();
                        for (int i = 0; i < locations.Count; i++)
                        {
                            Location l = locations[i];
                            if (l.Kind == loc.Kind && l.FileId == loc.FileId && l.SequenceName == loc.SequenceName
                                && l.StepIndex >= 0 && l.StepIndex < seq.GetNumSteps(l.StepGroup))
                                steps.Add(seq.GetStep(l.StepIndex, l.StepGroup));
                        }
                        if (steps.Count > 0)
                        {
                            m.SelectedSteps.SetItems(steps);
                            m.Connections.ShowSelection();
                        }
                    }
                    break;
                case UIMessageCodes.UIMsg_UndoItemEnqueued:
                    // An edit of a sequence file goes on the undo stack of the view manager that shows the file.
                    IUndoItem item = msg.ActiveXData as IUndoItem;
                    SequenceFileViewMgr fileMgr = item == null ? null : mSeqFileViewMgrs.Find(m => m.SequenceFile != null && m.SequenceFile == item.EditedFile);
                    if (fileMgr != null) fileMgr.UndoStack.Push(item);
                    break;
            }
            foreach (ExecutionViewMgr mgr in mExecViewMgrs.ToArray())
            {
                if (exec != null && mgr.Execution == exec) mgr.OnUIMessage(msg);
            }
        }

        internal void Register(SequenceFileViewMgr mgr)
        {
            if (!mSeqFileViewMgrs.Contains(mgr)) mSeqFileViewMgrs.Add(mgr);
        }

        internal void Register(ExecutionViewMgr mgr)
        {
            if (!mExecViewMgrs.Contains(mgr)) mExecViewMgrs.Add(mgr);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) mMessageTimer?.Dispose();
            base.Dispose(disposing);
        }
    }

    // The executions the application manager holds, open until closed.
    public class Executions : IEnumerable
    {
        private readonly List<Execution> mList = new List<Execution>();

        public int Count => mList.Count;
        public Execution this[int index] => mList[index];
        public int NumRunning => Num(ExecutionRunStates.ExecRunState_Running);
        public int NumPaused => Num(ExecutionRunStates.ExecRunState_Paused);
        public int NumIncomplete => mList.FindAll(e => e.RunState != ExecutionRunStates.ExecRunState_Stopped).Count;

        private int Num(ExecutionRunStates state) => mList.FindAll(e => e.RunState == state).Count;
        internal bool Contains(Execution e) => mList.Contains(e);
        internal void Add(Execution e) => mList.Add(e);
        internal void Remove(Execution e) => mList.Remove(e);
        internal Execution[] ToArray() => mList.ToArray();
        public IEnumerator GetEnumerator() => mList.ToArray().GetEnumerator();
    }

    // The most recently used file paths, newest first, at most Max of them.
    public class MRUFiles : IEnumerable
    {
        private readonly List<string> mPaths = new List<string>();
        private int mMax = 8;

        public int Max
        {
            get => mMax;
            set
            {
                mMax = Math.Max(0, value);
                if (mPaths.Count > mMax) mPaths.RemoveRange(mMax, mPaths.Count - mMax);
            }
        }

        public int Count => mPaths.Count;
        public string this[int index] => mPaths[index];

        internal void Add(string path)
        {
            mPaths.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
            mPaths.Insert(0, path);
            Max = mMax;
        }

        public IEnumerator GetEnumerator() => mPaths.GetEnumerator();
    }

    // An execution entry point of a process model, as a run command names it.
    public class EntryPoint
    {
        internal EntryPoint(Sequence sequence, SequenceFile modelFile)
        {
            Sequence = sequence;
            ModelFile = modelFile;
        }

        public Sequence Sequence { get; }
        public SequenceFile ModelFile { get; }
        public string Name => Sequence.Name;
    }
}
