/*
 * Integration tests for running and debugging sequence files in the editor's main form. Each test
 * builds a small sequence file through the TestStand engine API, saves it and opens it, then
 * drives the form the way a user would by calling its private toolbar and pane handlers through
 * MainFormHarness. It then processes Windows messages with Pump until the execution window, report
 * or pane reaches the expected state, and asserts on it. All tests share one form from the
 * collection fixture, so each one sets its toggled options, watches and open windows back in a
 * finally block. A per-test timer closes message boxes and records their text in a static list,
 * which most tests check is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Xunit;

namespace SeqEdit.Tests
{
    // Running and debugging: the run commands, the execution window and its report, breakpoints and the panes that
    // show a paused execution, the output pane, and exit with an execution still incomplete.
    [Collection("MainForm")]
    public partial class ExecutionTests : IDisposable
    {
        /// <summary>
        /// The form belongs to the collection fixture and outlives each test instance, so windows,
        /// breakpoints, watches and toggled commands left behind by one test would still be there
        /// in the next. This is why every test terminates its executions and closes its windows
        /// before returning.
        /// </summary>
        readonly MainForm mForm;
        // Closes message boxes during this class's tests only: other classes answer their own.
        readonly Timer mBoxTimer = new Timer { Interval = 200 };

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test.
        /// It gives the test an empty box record and a box closer of its own.
        /// </summary>
        public ExecutionTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
            // The list is static and shared by all instances, so without this a box recorded in an
            // earlier test would fail the next test's Assert.Empty(sBoxes).
            sBoxes.Clear();
            // The Windows Forms timer raises Tick on the UI thread only while messages are
            // processed, by Pump, DoEvents or a modal dialog's own loop. A modal box opened inside
            // a command is therefore still closed, because its loop processes the tick.
            mBoxTimer.Tick += (s, e) => CloseMessageBoxes();
            mBoxTimer.Start();
        }

        /// <summary>
        /// Disposing the timer stops its ticks. A later class in the collection then doesn't get
        /// its boxes closed by this class's handler.
        /// </summary>
        public void Dispose() => mBoxTimer.Dispose();

        // Texts of the message boxes closed while pumping (a box would block the run).
        static readonly List<string> sBoxes = new List<string>();
        /// <summary>
        /// None means a box is simply closed. Any other value is assigned as the box's
        /// DialogResult, which ends a modal form with that answer. A test that sets it puts None
        /// back in its finally block so later tests go back to plain closing.
        /// </summary>
        static DialogResult sBoxAnswer = DialogResult.None;

        /// <summary>
        /// Closing a message box doesn't remove its text from the record, so a test can assert both
        /// that no box appeared and, by counting entries, how many prompts a command showed.
        /// </summary>
        static void CloseMessageBoxes()
        {
            // Boxes are matched by the runtime type name of the form. The open forms are copied
            // with ToArray first because closing a form changes Application.OpenForms while it is
            // being enumerated.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                // The box text sits in a non-public instance field read by reflection. If the
                // field isn't there, field?.GetValue yields null and the entry holds only the
                // caption followed by ": ".
                var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                sBoxes.Add(box.Text + ": " + field?.GetValue(box));
                if (sBoxAnswer == DialogResult.None)
                    box.Close();
                else
                    box.DialogResult = sBoxAnswer;
            }
        }

        /// <summary>
        /// Processes messages in 20 ms steps until done returns true or the given seconds run out.
        /// It never throws on a timeout: callers assert on the state afterwards, and a failed
        /// assertion shows what was missing. Pump(() =&gt; false, 1) is used as a plain one-second
        /// wait. The last DoEvents handles messages posted by the change that made done true.
        /// </summary>
        static void Pump(Func<bool> done, int seconds = 20)
        {
            // With the default of 20 seconds and a 20 ms sleep per pass, the loop calls done
            // roughly a thousand times at most before giving up.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        // Runs a file whose MainSequence first waits the seconds given (step "Hold"), then runs step "After"; returns its
        // execution window once shown.
        ExecutionDocument RunWithWaitFirst(string fileName, string seconds, out SequenceFileDocument doc)
        {
            // OpenFileWithSteps leaves "After" at index 0. The Wait step inserted at index 0 below
            // pushes it to index 1, so the run waits first and then runs After.
            doc = OpenFileWithSteps(fileName, "After");
            Step wait = MainForm.GetTSEngine().NewStep("", "Wait");
            wait.Name = "Hold";
            // TimeExpr is an expression, so the seconds come as expression text, such as "1" for a
            // short pause or "30" to keep the execution running during a test.
            wait.SetValString("TimeExpr", PropertyObject.OptInsertIfMissing, seconds);
            doc.SequenceFile.GetSequence(0).InsertStep(wait, 0, StepGroups.StepGroup_Main);
            doc.SequenceFile.Save("");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            // An out parameter can't be used inside a lambda, so the file is copied to a local
            // before the Pump condition refers to it.
            SequenceFile file = doc.SequenceFile;
            // The lambda assigns exe each time it looks, so after Pump the variable holds the
            // window it found, or null if none showed up within 20 seconds. Callers assert
            // NotNull.
            Pump(() => (exe = ExecutionWindow(file)) != null);
            return exe;
        }

        // A sequence file with MainSequence holding the statement steps named, saved in the engine folder and opened
        // the way the program's Open command opens what the user picked.
        SequenceFileDocument OpenFileWithSteps(string fileName, params string[] stepNames)
        {
            // The file's only sequence, MainSequence, gets a numeric local x starting at 0. Each
            // statement step adds a different amount to it, so a watch or variables view can tell
            // how many steps have run.
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence seq = file.GetSequence(0);
            seq.Locals.NewSubProperty("x", PropertyValueTypes.Number, false, "", 0);
            for (int i = 0; i < stepNames.Length; i++)
            {
                Step step = engine.NewStep("", "Statement");
                step.Name = stepNames[i];
                // Step i adds i+1 in its post-expression. With steps One, Two and Three, x goes 0,
                // then 1 after One, then 3 after Two (1+2), then 6 after Three (3+3).
                step.SetValString("TS.PostExpression", PropertyObject.OptInsertIfMissing, "Locals.x = Locals.x + " + (i + 1));
                seq.InsertStep(step, i, StepGroups.StepGroup_Main);
            }
            // The file is written to disk before it is opened, so the document holds a saved file
            // with a path that later lookups compare against.
            string path = Path.Combine(MainFormHarness.EngineFolder, fileName);
            file.Save(path);
            MainFormHarness.Call(mForm, "OpenFiles", new List<string> { path });
            // Waits until the file's window is the active MDI child. The next lookup searches all
            // visible documents by path, so it still finds the window if something else took
            // activation in the meantime.
            Pump(() => mForm.ActiveMdiChild is SequenceFileDocument active && active.SequenceFile.Path == path);
            SequenceFileDocument doc = mForm.MdiChildren.OfType<SequenceFileDocument>().FirstOrDefault(d => d.Visible && d.SequenceFile.Path == path);
            Assert.NotNull(doc);
            // The window the user works in is in front (an activation left over from closing other windows may follow).
            BringToFront(doc);
            return doc;
        }

        // Waits out the execution window's own delayed activation (at its start, break or end), then activates the form.
        void BringToFront(Form doc)
        {
            MainFormHarness.WaitForDelayedActivation(mForm);
            doc.Activate();
            // Waits at most 5 seconds for activation and asserts nothing. Later steps that need
            // the window in front fail on their own checks instead.
            Pump(() => mForm.ActiveMdiChild == doc, 5);
        }

        void Click(string key)
        {
            // The tool is looked up by key in the main form's toolbars manager. The form's private
            // ToolClick handler is then called with the same event arguments the manager passes on
            // a real click, so the command goes through the form's normal dispatch.
            ToolBase tool = mForm.toolbarsMgr.Tools[key];
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
        }

        ExecutionDocument ExecutionWindow(SequenceFile file)
        {
            // Only visible windows count, because a closed execution window can stay hidden in a
            // cache and still hold its old execution. A window is matched by the sequence file of
            // its execution, so a test finds the run of its own file even when other execution
            // windows are open.
            return mForm.MdiChildren.OfType<ExecutionDocument>().FirstOrDefault(d => d.Visible && d.mExecutionViewManager.Execution != null && d.mExecutionViewManager.Execution.GetSequenceFile() == file);
        }

        static string ReportText(ExecutionDocument doc)
        {
            // The report view's first child control carries the report text. Tests wait for
            // "Result:" in it to know the report has been completed, not just that the execution
            // stopped.
            return ((Control)MainFormHarness.Get(doc, "mReportView")).Controls[0].Text;
        }

        // The window that the X display has under the pointer, once moved to the point.
        static Control WindowAt(System.Drawing.Point point)
        {
            // xdotool moves the pointer to the screen point and then prints the location in shell
            // form, one KEY=value pair per line. One of those lines names the X window under the
            // pointer.
            var info = new System.Diagnostics.ProcessStartInfo("xdotool", $"mousemove {point.X} {point.Y} getmouselocation --shell") { RedirectStandardOutput = true, UseShellExecute = false };
            using (var xdotool = System.Diagnostics.Process.Start(info))
            {
                // Single throws unless exactly one line starts with "WINDOW=". The 7 characters of
                // that prefix are cut off to leave the window id.
                string window = xdotool.StandardOutput.ReadToEnd().Split('\n').Single(l => l.StartsWith("WINDOW=")).Substring(7);
                // The output is read to the end before waiting for exit. Waiting first could block
                // if the redirected output pipe filled up.
                xdotool.WaitForExit();
                // Control.FromHandle returns the control of this process with that handle, or null
                // if the window under the pointer belongs to none of them.
                return Control.FromHandle(new IntPtr(long.Parse(window)));
            }
        }

        /// <summary>
        /// Skips null and already disposed forms, so a finally block can pass windows that were
        /// never found or were already closed in the test body.
        /// </summary>
        void CloseAll(params Form[] docs)
        {
            foreach (Form doc in docs)
                if (doc != null && !doc.IsDisposed)
                    doc.Close();
            // Lets the activations that closing brings about happen before the next test.
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        // Run current sequence: an execution window opens for the run, and once it ends its report lists each step run.
        [Fact]
        public void RunCurrentSequenceOpensAnExecutionWindowWhoseReportListsTheSteps()
        {
            SequenceFileDocument doc = OpenFileWithSteps("RunMe.seq", "First", "Second");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            // The report is filled in after the execution stops, so the wait needs both the
            // stopped run state and "Result:" in the report text.
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped && ReportText(exe).Contains("Result:"));
            // The box check comes before the others so that, if a message box interrupted the run,
            // the failure shows its recorded text instead of a missing window.
            Assert.Empty(sBoxes);
            Assert.NotNull(exe);
            string report = ReportText(exe);
            Assert.Contains("MainSequence / Main / First: Done", report);
            Assert.Contains("MainSequence / Main / Second: Done", report);
            Assert.Contains("Result: Passed", report);

            // Once its execution window is closed, the file window's status bar shows the file's selection and steps.
            BringToFront(exe);
            CloseAll(exe);
            BringToFront(doc);
            // Selects the second step, "Second". The file has two steps, so the status bar should
            // read one selected out of two.
            doc.SelectNewActiveStep(doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main));
            // Gives the status bar a second to update after the selection change, because nothing
            // observable here signals that it has updated.
            Pump(() => false, 1);
            var panes = ((MainFormStatusBarCtrl)MainFormHarness.Get(mForm, "statusBarCtrl")).statusBar.Panes;
            // Both pane texts are joined into one string so a failure shows the selection count
            // and the step count together.
            Assert.Equal("1 Step Selected | 2 Steps", panes["SelectedTests"].Text + " | " + panes["NumberOfTests"].Text);
            CloseAll(doc);
        }

        // SHOW_PROFILER runs the MainSequence of the profiler's launcher found in the engine's folders: the button is
        // disabled while that execution runs and enabled again once it has ended.
        [Fact]
        public void ProfilerButtonRunsTheLauncherAndIsDisabledWhileItRuns()
        {
            Click("SHOW_PROFILER");
            // The check runs straight after the click, with no pumping in between. It expects the
            // button to be disabled while the command is still being handled.
            Assert.False(mForm.ProfilerButtonIsEnabled());
            // Returns as soon as the launcher's execution has ended and the button is enabled
            // again, or after 20 seconds, in which case the next assertion fails.
            Pump(() => mForm.ProfilerButtonIsEnabled());
            Assert.True(mForm.ProfilerButtonIsEnabled());
            Assert.Empty(sBoxes);
            // Every execution window the launcher opened is closed, including hidden cached ones
            // that aren't disposed yet.
            CloseAll(mForm.MdiChildren.OfType<ExecutionDocument>().ToArray());
        }

        /// <summary>
        /// The pane's private field named by listBoxField holds a container whose first child is
        /// the ListView. The texts of its items are returned in display order. The same helper also
        /// reads an execution window's steps list.
        /// </summary>
        static string[] ListItems(Control paneCtrl, string listBoxField)
        {
            var list = (ListView)((Control)MainFormHarness.Get(paneCtrl, listBoxField)).Controls[0];
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        // A breakpoint set on a step with the toggle command pauses the run before that step: the execution window is
        // active, the call stack and threads panes show the paused context, and Resume runs the rest.
        [Fact]
        public void BreakpointPausesTheRunAndThePanesShowThePausedContext()
        {
            SequenceFileDocument doc = OpenFileWithSteps("BreakMe.seq", "A", "B", "C");
            // Index 1 of the main group is step "B", between A and C.
            Step b = doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main);
            doc.SelectNewActiveStep(b);
            // Toggle Breakpoint acts on the selected step. The same command is clicked again in
            // the finally block to remove the breakpoint before the file is closed.
            Click("CommandKind_ToggleBreakpoint");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            // The call stack pane fills in after the pause, so the wait also requires at least one
            // frame in its list. Otherwise the pane assertions could run on an empty list.
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Paused
                && ListItems(mForm.mCallStackCtrl, "mCallStackListBox").Length > 0);
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                Assert.Equal(ExecutionRunStates.ExecRunState_Paused, exe.mExecutionViewManager.Execution.RunState);
                Assert.Same(exe, mForm.ActiveMdiChild);
                string report = ReportText(exe);
                Assert.Contains("A: Done", report);
                // The run pauses before B runs: the report already holds A's result but not B's.
                Assert.DoesNotContain("B: Done", report);
                Assert.Contains(ListItems(mForm.mCallStackCtrl, "mCallStackListBox"), item => item.Contains("MainSequence"));
                Assert.Contains(ListItems(mForm.mThreadListCtrl, "mThreadListBox"), item => item.Contains("Thread 0"));
                // While its file runs, the file window shows Resume All and refuses edits but those of variables.
                ToolStrip fileBar = (ToolStrip)doc.Controls.Find("SEQUENCE_FILE_TOOLBAR", true).Single();
                Assert.True(fileBar.Items["CommandKind_ResumeAll"].Available);
                // Terminate All is on the toolbar where the steps pane shows it, or else in the toolbar's overflow.
                ToolStripItem terminateAll = fileBar.Items["CommandKind_TerminateAll"];
                // The item's Bounds are relative to its ToolStrip, so adding the strip's Left
                // gives its right edge within the parent. That edge must fit inside the parent's
                // width unless the item was moved to the overflow.
                Assert.True(terminateAll.Placement == ToolStripItemPlacement.Overflow || fileBar.Left + terminateAll.Bounds.Right <= fileBar.Parent.Width);
                // The argument appears to choose whether the edit concerns variables: with false
                // the running file refuses edits, with true it allows them.
                Assert.False(doc.CanEditSequenceFile(false));
                Assert.True(doc.CanEditSequenceFile(true));

                // Show In Variables selects the paused step in the variables tab, brought to the front; Show In List goes back.
                exe.mExecutionViewManager.SelectedSteps.AddStep(b);
                Click("CommandKind_ShowInVariables");
                var variables = (NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet)MainFormHarness.Get(exe, "mExecutionViewControl");
                Assert.Equal("Step", variables.GetSelectedObjects().Single().Name);
                Assert.True(exe.mDockManager.PaneFromControl(exe.mVariablesContainer).IsSelectedTab);
                Click("CommandKind_ShowInList");
                Assert.True(exe.mDockManager.PaneFromControl(exe.mStepsListContainer).IsSelectedTab);
                // Set Next Step on C: Resume runs C, not B.
                exe.mExecutionViewManager.SelectedSteps.Clear();
                exe.mExecutionViewManager.SelectedSteps.AddStep(doc.SequenceFile.GetSequence(0).GetStep(2, StepGroups.StepGroup_Main));
                Click("CommandKind_SetNextStep");
                Click("CommandKind_Resume");
                // After Resume the run goes on at C. The report is expected to hold C's result but
                // still none for B.
                Pump(() => exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped && ReportText(exe).Contains("Result:"));
                Assert.Contains("C: Done", ReportText(exe));
                Assert.DoesNotContain("B: Done", ReportText(exe));
                // Resume All only goes away after the run ends and the file window has updated, so
                // the wait for that comes before the edit check.
                Pump(() => !fileBar.Items["CommandKind_ResumeAll"].Available);
                Assert.False(fileBar.Items["CommandKind_ResumeAll"].Available);
                Assert.True(doc.CanEditSequenceFile(false));
            }
            finally
            {
                // Taken with ?. so the cleanup also runs if the execution window never showed up.
                Execution execution = exe?.mExecutionViewManager.Execution;
                execution?.Terminate();
                // Waits up to 5 seconds for a terminated run to stop, so the breakpoint toggle and
                // the closing below don't act on a running execution.
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                BringToFront(doc);
                // The step is selected again because the test body changed the selection. The
                // second click of the toggle then clears B's breakpoint.
                doc.SelectNewActiveStep(b);
                Click("CommandKind_ToggleBreakpoint");
                CloseAll(exe, doc);
            }
        }

        // Exit while an execution is paused: the incomplete-executions dialog lists it, and Cancel keeps the editor open.
        [Fact]
        public void ExitWithAPausedExecutionListsItAndCancelKeepsTheEditorOpen()
        {
            SequenceFileDocument doc = OpenFileWithSteps("StayOpen.seq", "Only");
            // Break On First Step is a toggle that stays on for later runs, so the finally block
            // clicks it again.
            Click("CommandKind_BreakOnFirstStep");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Paused);
            string[] listed = null;
            // The exit dialog is modal and opens inside the EXIT_APP click. The timer ticks inside
            // the dialog's own message loop, reads the listed executions and presses Cancel, after
            // which the click returns.
            var closer = new Timer { Interval = 300 };
            closer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is PromptForIncompleteExesDlg);
                if (dialog == null)
                    return;
                // The timer stops as soon as the dialog is found, so a later tick can't press a
                // button on a second dialog.
                closer.Stop();
                listed = ((ListView)MainFormHarness.Get(dialog, "mExeList")).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                ((Button)MainFormHarness.Get(dialog, "mCancelBtn")).PerformClick();
            };
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                closer.Start();
                Click("EXIT_APP");
                Application.DoEvents();
                Assert.NotNull(listed);
                // The dialog lists exactly one entry, the paused execution's display name.
                Assert.Equal(new[] { exe.mExecutionViewManager.Execution.DisplayName }, listed);
                Assert.True(mForm.Visible && !mForm.IsDisposed);
                // Cancel leaves the execution as it was: still paused, not terminated.
                Assert.Equal(ExecutionRunStates.ExecRunState_Paused, exe.mExecutionViewManager.Execution.RunState);
            }
            finally
            {
                closer.Stop();
                Click("CommandKind_BreakOnFirstStep");
                // Terminate is called through ?. because exe is null if the run never paused
                // within the wait.
                exe?.mExecutionViewManager.Execution.Terminate();
                Pump(() => exe == null || exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 10);
                CloseAll(exe, doc);
            }
        }

        // Message steps post output messages during the run: the output pane lists them, leaving out the engine's
        // "NI Data - ..." categories.
        [Fact]
        public void OutputPaneShowsTheRunsOutputMessagesButNotTheNIDataCategories()
        {
            // No statement steps are added here. The two message steps built below make up the
            // whole MainSequence.
            SequenceFileDocument doc = OpenFileWithSteps("Talk.seq");
            Engine engine = MainForm.GetTSEngine();
            Sequence seq = doc.SequenceFile.GetSequence(0);
            // Each row holds a message and a title as quoted expression strings. The second title
            // starts with "NI Data - ", which is the category the pane is expected to leave out.
            string[,] messages = { { "\"Hello from the run\"", "\"Greeting\"" }, { "\"Internal data\"", "\"NI Data - Internal\"" } };
            for (int i = 0; i < 2; i++)
            {
                Step step = engine.NewStep("", "MessagePopup");
                step.Name = "Say" + i;
                step.SetValString("MessageExpr", 0, messages[i, 0]);
                step.SetValString("TitleExpr", 0, messages[i, 1]);
                seq.InsertStep(step, i, StepGroups.StepGroup_Main);
            }
            doc.SequenceFile.Save("");
            Control pane = (Control)MainFormHarness.Get(mForm, "outputPaneCtrl");
            var list = (ListView)MainFormHarness.Get(pane, "mOutputListView");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            // Each list item becomes one string with its column texts joined by spaces, so a row
            // can be matched on message and category at once.
            Func<string[]> rows = () => Enumerable.Range(0, list.Items.Count).Select(r => string.Join(" ", list.Items[r].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray();
            // Output messages can still arrive after the execution has stopped, so the wait also
            // requires the first message to be in the pane.
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped
                && rows().Any(r => r.Contains("Hello from the run")));
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                Assert.Contains(rows(), r => r.Contains("Hello from the run") && r.Contains("Greeting"));
                Assert.DoesNotContain(rows(), r => r.Contains("Internal data"));
                // The message's Step and Execution columns name the step that posted it and its execution.
                int hello = Array.FindIndex(rows(), r => r.Contains("Hello from the run"));
                // The column is found by the header whose Tag equals the enum value, not by the
                // enum value as an index. The cell lookup therefore follows whatever column order
                // the list has.
                Func<OutputPaneCtrl.ColumnInfoIndex, string> cell = c => list.Items[hello].SubItems[list.Columns.Cast<ColumnHeader>().ToList().FindIndex(h => h.Tag is int t && t == (int)c)].Text;
                Assert.Equal("Say0", cell(OutputPaneCtrl.ColumnInfoIndex.Step));
                Assert.Equal(exe.mExecutionViewManager.Execution.DisplayName, cell(OutputPaneCtrl.ColumnInfoIndex.Execution));
            }
            finally
            {
                CloseAll(exe, doc);
            }
        }

        // Run with a modified file while the option asks to save first: Cancel in the prompt runs nothing; Yes, here
        // after a click on the button part of the file window's split Run button, saves the file and then runs it.
        [Fact]
        public void RunAsksToSaveAModifiedFileAndCancelRunsNothing()
        {
            SequenceFileDocument doc = OpenFileWithSteps("SaveFirst.seq", "One");
            var config = (ConfigFile)MainFormHarness.Get(mForm, "mConfigFile");
            // The option is a setting of the shared form's configuration, so its value is kept and
            // restored in the finally block.
            ConfigFile.SaveBeforeRunningOptions option = config.SaveBeforeRunning;
            ExecutionDocument exe = null;
            try
            {
                config.SaveBeforeRunning = ConfigFile.SaveBeforeRunningOptions.OPTION_ASK;
                doc.SequenceFile.GetSequence(0).GetStep(0, StepGroups.StepGroup_Main).Name = "Renamed";
                // Renaming a step alone isn't what the test relies on. Raising the change count is
                // what makes the file report itself as modified.
                doc.SequenceFile.IncChangeCount();
                // The save prompt is a message box, so the box closer answers it with Cancel
                // instead of just closing it.
                sBoxAnswer = DialogResult.Cancel;
                Click("CommandKind_RunCurrentSequence");
                // Waits only 2 seconds, since no window is expected. The checks then confirm one
                // prompt, no run and a file still modified.
                Pump(() => ExecutionWindow(doc.SequenceFile) != null, 2);
                Assert.Single(sBoxes);
                Assert.Null(ExecutionWindow(doc.SequenceFile));
                Assert.True(doc.SequenceFile.IsModified);

                sBoxAnswer = DialogResult.Yes;
                ToolStripItem run = ((ToolStrip)doc.Controls.Find("SEQUENCE_FILE_TOOLBAR", true).Single()).Items["RUN_SEQUENCE"];
                // IsType returns the item cast to a split button. PerformButtonClick clicks its
                // button part, not its drop-down arrow.
                Assert.IsType<ToolStripSplitButton>(run).PerformButtonClick();
                Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:"));
                // The second prompt adds a second entry to the record, so a count of two means
                // each Run asked once.
                Assert.Equal(2, sBoxes.Count);
                Assert.False(doc.SequenceFile.IsModified);
                // The step ran under its new name, so the run used the file as saved by the Yes
                // answer.
                Assert.Contains("MainSequence / Main / Renamed: Done", ReportText(exe));
            }
            finally
            {
                sBoxAnswer = DialogResult.None;
                config.SaveBeforeRunning = option;
                CloseAll(exe, doc);
            }
        }

        // A tool of the execution window's own DEBUG toolbar, clicked through the window's toolbar handler.
        static void DebugClick(ExecutionDocument exe, string key)
        {
            // The execution window has its own toolbars manager. Its tool clicks go to the
            // OnToolbarsManagerToolClick handler of the window's toolbar updater object, which is
            // called here with the tool looked up by key.
            var mgr = (UltraToolbarsManager)MainFormHarness.Get(exe, "mExecutionDocumentToolbarsManager");
            MainFormHarness.Call(MainFormHarness.Get(exe, "mToolbarUpdater"), "OnToolbarsManagerToolClick", mgr, new ToolClickEventArgs(mgr.Tools[key], null));
        }

        static SharedProps DebugTool(ExecutionDocument exe, string key)
        {
            // SharedProps carries the Caption and Enabled state that the tests read to tell a
            // paused execution from a finished one.
            return ((UltraToolbarsManager)MainFormHarness.Get(exe, "mExecutionDocumentToolbarsManager")).Tools[key].SharedProps;
        }

        // The DEBUG toolbar: Break pauses a running execution, RESTART_EXECUTION resumes a paused one and restarts a
        // finished one, Terminate ends it before its remaining steps, and the Debug menu's Abort stops it.
        [Fact]
        public void DebugToolbarBreaksResumesRestartsTerminatesAndAborts()
        {
            // A one-second Hold keeps the execution running long enough for Break to reach it
            // while the Wait step is still going.
            ExecutionDocument exe = RunWithWaitFirst("Debug.seq", "1", out SequenceFileDocument doc);
            Execution execution = exe?.mExecutionViewManager.Execution;
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                DebugClick(exe, "CommandKind_Break");
                // The pause comes once Hold has finished. The restart tool reads "Resume" while
                // paused and "Restart" once the execution has ended.
                Pump(() => DebugTool(exe, "RESTART_EXECUTION").Caption == "Resume" && ReportText(exe).Contains("Hold: Done"));
                Assert.Equal(ExecutionRunStates.ExecRunState_Paused, execution.RunState);
                Assert.Equal("Resume", DebugTool(exe, "RESTART_EXECUTION").Caption);
                Assert.DoesNotContain("After: Done", ReportText(exe));
                // Break is disabled while the execution is already paused.
                Assert.False(DebugTool(exe, "CommandKind_Break").Enabled);

                DebugClick(exe, "RESTART_EXECUTION");
                Pump(() => DebugTool(exe, "RESTART_EXECUTION").Caption == "Restart" && ReportText(exe).Contains("Result:"));
                Assert.Equal("Restart", DebugTool(exe, "RESTART_EXECUTION").Caption);
                Assert.Contains("After: Done", ReportText(exe));
                Assert.Contains("Result: Passed", ReportText(exe));

                // Restart starts the finished execution again, which then waits in Hold.
                // StartCount is read straight after the click and is 1 here; after the second
                // restart below it is 2.
                DebugClick(exe, "RESTART_EXECUTION");
                Assert.Equal(1, execution.StartCount);
                // Terminate lands during the restarted run's Hold, so After never runs and the
                // result is Terminated.
                DebugClick(exe, "CommandKind_Terminate");
                Pump(() => DebugTool(exe, "RESTART_EXECUTION").Caption == "Restart" && ReportText(exe).Contains("Result: Terminated"));
                Assert.Contains("Result: Terminated", ReportText(exe));
                Assert.DoesNotContain("After: Done", ReportText(exe));

                DebugClick(exe, "RESTART_EXECUTION");
                // Abort is a command of the main form, not of the execution window's toolbar, so
                // the test first waits until the restarted execution's window is the active child.
                Pump(() => mForm.ActiveMdiChild == exe, 5);
                Click("CommandKind_Abort");
                Pump(() => execution.RunState == ExecutionRunStates.ExecRunState_Stopped && ReportText(exe).Contains("Result: Aborted"));
                Assert.Equal(2, execution.StartCount);
                Assert.Contains("Result: Aborted", ReportText(exe));
                Assert.Empty(sBoxes);
            }
            finally
            {
                // Abort is called again in case the body failed while the execution was still
                // running. It is then given 5 seconds to stop before its window is closed.
                execution?.Abort();
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                CloseAll(exe, doc);
            }
        }

        // Run Selected Steps runs only the selected step; its window, once closed, leaves the window list and the screen
        // (the main window is under the pointer again where it was) and is kept hidden in the cache and reused (and listed again) for the next run, here the
        // first entry point of the model a new station has (RUN_FIRST_EXE_ENTRYPT), which calls the file's MainSequence; RUN_SECOND_EXE_ENTRYPT
        // runs the second entry point.
        [Fact]
        public void RunSelectedStepsAndEntryPointsReuseTheClosedExecutionWindow()
        {
            // Both variables are declared outside the try so the finally block can close whatever
            // was opened, even if OpenFileWithSteps failed.
            SequenceFileDocument doc = null;
            ExecutionDocument exe = null, reused = null;
            try
            {
                doc = OpenFileWithSteps("Pick.seq", "A", "B", "C");
                // B, at index 1, is the only step selected, so A and C must be missing from the
                // report.
                doc.SelectNewActiveStep(doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main));
                Click("CommandKind_RunSelectedSteps");
                // The Restart caption is part of the wait so that the window has fully finished
                // with the run before it is closed and cached.
                Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:") && DebugTool(exe, "RESTART_EXECUTION").Caption == "Restart");
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                Assert.Contains("B: Done", ReportText(exe));
                Assert.DoesNotContain("A: Done", ReportText(exe));
                Assert.DoesNotContain("C: Done", ReportText(exe));

                // Closing an execution window here hides it instead of disposing it. The next
                // assertions check that it is neither disposed nor visible and that the cache
                // holds at least one window.
                exe.Close();
                Application.DoEvents();
                Assert.False(exe.IsDisposed || exe.Visible);
                Assert.True(ExecutionDocument.NumDocumentsCached > 0);
                object pane = MainFormHarness.Get(mForm, "windowListPaneCtrl");
                // The window list pane shows execution windows as items of its EXECUTIONS group,
                // each tagged with its document. A cached window must have no item there.
                var executions = ((UltraExplorerBar)MainFormHarness.Get(pane, "mExplorerBar")).Groups["EXECUTIONS"].Items;
                Assert.DoesNotContain(executions.Cast<UltraExplorerBarItem>(), i => i.Tag == exe);
                Assert.DoesNotContain(exe, MainFormHarness.TabbedForms(mForm));
                Control strip = mForm.Controls.Find("MdiTabStrip", false).Single();
                // A point 10 pixels across and 5 down inside the MDI tab strip is turned into
                // screen coordinates. The X display must report the main form under the pointer
                // there, not the hidden execution window.
                Assert.Same(mForm, WindowAt(strip.PointToScreen(new System.Drawing.Point(10, 5))));

                BringToFront(doc);
                Click("RUN_FIRST_EXE_ENTRYPT");
                Pump(() => (reused = ExecutionWindow(doc.SequenceFile)) != null && ReportText(reused).Contains("Result:"));
                Assert.Empty(sBoxes);
                // The first entry point's run reuses the cached window object instead of creating
                // a new one, and the window is listed in the tabs exactly once.
                Assert.Same(exe, reused);
                Assert.Single(MainFormHarness.TabbedForms(mForm), f => f == reused);
                string report = ReportText(reused);
                // The entry point calls the whole MainSequence, so A and C now run as well, unlike
                // the earlier run of the selected step.
                Assert.Contains("Test UUTs / Main / Call MainSequence: Passed", report);
                Assert.Contains("MainSequence / Main / A: Done", report);
                Assert.Contains("MainSequence / Main / C: Done", report);
                // A click on the reused window's entry activates it.
                BringToFront(doc);
                // The window list's ItemClick handler is called directly with the item tagged with
                // the reused window, as a click on that entry would raise it.
                MainFormHarness.Call(pane, "mExplorerBar_ItemClick", null, new ItemEventArgs(executions.Cast<UltraExplorerBarItem>().Single(i => i.Tag == reused)));
                Pump(() => mForm.ActiveMdiChild == reused, 5);
                Assert.Same(reused, mForm.ActiveMdiChild);

                // The reused window's run must have ended before the second entry point starts.
                // The next lookup tells the two runs apart by the "Single Pass / Main" text in the
                // report.
                Pump(() => DebugTool(reused, "RESTART_EXECUTION").Caption == "Restart", 5);
                BringToFront(doc);
                Click("RUN_SECOND_EXE_ENTRYPT");
                ExecutionDocument second = null;
                Pump(() => (second = mForm.MdiChildren.OfType<ExecutionDocument>().FirstOrDefault(d => d.Visible && d.mExecutionViewManager.Execution?.GetSequenceFile() == doc.SequenceFile
                    && ReportText(d).Contains("Single Pass / Main"))) != null && ReportText(second).Contains("Result:"));
                Assert.NotNull(second);
                Assert.Contains("Single Pass / Main / Call MainSequence: Passed", ReportText(second));
                Assert.Empty(sBoxes);
            }
            finally
            {
                // Closes every visible execution window of this file, which may be more than one
                // after the two entry point runs. doc?. covers a failure before the file was
                // opened.
                CloseAll(mForm.MdiChildren.OfType<ExecutionDocument>().Where(d => d.Visible && d.mExecutionViewManager.Execution?.GetSequenceFile() == doc?.SequenceFile).ToArray());
                CloseAll(doc);
            }
        }

        // Loop On Selected Steps asks for the number of loops: Cancel and a count that is no positive whole number run
        // nothing (the count is refused with a message); 3 runs the selected step three times in one execution. Using the
        // entry point Test UUTs it asks too, and 2 runs the selected step, of another sequence, twice in the entry
        // point's execution.
        [Fact]
        public void LoopOnSelectedStepsAsksTheCountAndRunsTheStepsThatOften()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Loop.seq", "A", "B");
            doc.SelectNewActiveStep(doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main));
            // The "using entry points" submenu's items are read only after the form's drop-down
            // and close-up handlers have run, as when the user opens and closes it. The key of the
            // item captioned "Test UUTs" is then clicked later.
            var usingEntryPoints = (PopupMenuTool)mForm.toolbarsMgr.Tools["CommandKind_LoopOnSelectedStepsUsingEntryPointsSubmenu"];
            MainFormHarness.Call(mForm, "toolbarsMgr_BeforeToolDropdown", mForm.toolbarsMgr, new BeforeToolDropdownEventArgs(usingEntryPoints));
            MainFormHarness.Call(mForm, "toolbarsMgr_AfterToolCloseup", mForm.toolbarsMgr, new ToolDropdownEventArgs(usingEntryPoints));
            string testUuts = usingEntryPoints.Tools.Cast<ToolBase>().Single(t => t.SharedProps.Caption == "Test UUTs").Key;
            // AnswerDialogs runs the click, answers the dialogs it opens with the given button,
            // optionally replacing the entered text, and returns the dialog texts it saw.
            List<string> texts = MainFormHarness.AnswerDialogs(() => Click("CommandKind_LoopOnSelectedSteps"), "Cancel");
            // A count of 0 is refused just like the text "x" below. The two refusals each produce
            // a message containing "whole number".
            texts.AddRange(MainFormHarness.AnswerDialogs(() => Click("CommandKind_LoopOnSelectedSteps"), "OK", edit: _ => "0"));
            texts.AddRange(MainFormHarness.AnswerDialogs(() => Click(testUuts), "OK", edit: _ => "x"));
            Pump(() => false, 1);
            Assert.Null(ExecutionWindow(doc.SequenceFile));
            // A refusal message may be caught either by AnswerDialogs or by the box closer, so
            // both records are searched together for the two expected messages.
            Assert.Equal(2, texts.Concat(sBoxes).Count(t => t.Contains("whole number")));
            MainFormHarness.AnswerDialogs(() => Click("CommandKind_LoopOnSelectedSteps"), "OK", edit: _ => "3");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:"));
            // Three loops of the selected step B in a single execution leave exactly three "B:
            // Done" entries in the report and no A.
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(ReportText(exe), "B: Done").Count);
            Assert.DoesNotContain("A: Done", ReportText(exe));
            CloseAll(exe);
            // The selected step of another sequence runs there, not MainSequence's step at its index.
            Engine engine = MainForm.GetTSEngine();
            // A second sequence, Finish, is inserted at index 1. Its steps P and Q are each
            // appended at the current step count, so Q ends up at index 1.
            Sequence finish = engine.NewSequence();
            finish.Name = "Finish";
            doc.SequenceFile.InsertSequence(finish, 1);
            foreach (string name in new[] { "P", "Q" })
            {
                Step step = engine.NewStep("", "Statement");
                step.Name = name;
                finish.InsertStep(step, finish.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            }
            doc.SequenceFile.Save("");
            BringToFront(doc);
            doc.SelectNewActiveSequence(finish);
            // Q sits at the same index as B in MainSequence, so the assertions can tell whether
            // the loop ran Finish's step or MainSequence's.
            doc.SelectNewActiveStep(finish.GetStep(1, StepGroups.StepGroup_Main));
            MainFormHarness.AnswerDialogs(() => Click(testUuts), "OK", edit: _ => "2");
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:"));
            Assert.Contains("Test UUTs / Main / Call MainSequence: Passed", ReportText(exe));
            // Looping twice through the Test UUTs entry point runs "Finish / Main / Q" twice, and
            // runs neither B nor P.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(ReportText(exe), "Finish / Main / Q: Done").Count);
            Assert.DoesNotContain("B: Done", ReportText(exe));
            Assert.DoesNotContain("P: Done", ReportText(exe));
            CloseAll(exe, doc);
        }

        // Set Run Mode: Skip and Force Fail on two steps, each one undo item, the mode of the selected step checked in the
        // submenu; the run honours them.
        [Fact]
        public void SetRunModeSetsTheSelectedStepsModeAndTheRunHonoursIt()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Modes.seq", "A", "B", "C");
            Sequence seq = doc.SequenceFile.GetSequence(0);
            doc.SelectNewActiveStep(seq.GetStep(0, StepGroups.StepGroup_Main));
            // A gets Skip, then B gets Force Fail. Each mode change is its own undo item, so Undo
            // below reverts only B's.
            Click("CommandKind_RunModeSkip");
            doc.SelectNewActiveStep(seq.GetStep(1, StepGroups.StepGroup_Main));
            Click("CommandKind_RunModeForceFail");
            Click("CommandKind_Edit_Undo");
            Assert.Equal("Normal", seq.GetStep(1, StepGroups.StepGroup_Main).RunMode);
            Assert.Equal("Skip", seq.GetStep(0, StepGroups.StepGroup_Main).RunMode);
            Click("CommandKind_Edit_Redo");
            // The submenu's check states are refreshed for the selected step, which is still B
            // with Force Fail restored by Redo, before they are read.
            mForm.mMenuManager.UpdateTools_ThisMenu((PopupMenuTool)mForm.toolbarsMgr.Tools["CommandKind_SetRunModeSubmenu"]);
            Assert.True(((StateButtonTool)mForm.toolbarsMgr.Tools["CommandKind_RunModeForceFail"]).Checked);
            Assert.False(((StateButtonTool)mForm.toolbarsMgr.Tools["CommandKind_RunModeNormal"]).Checked);
            // The file is saved before the run so the changed modes are part of the file that
            // runs.
            doc.SequenceFile.Save("");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:"));
            Assert.Empty(sBoxes);
            Assert.Contains("A: Skipped", ReportText(exe));
            Assert.Contains("B: Failed", ReportText(exe));
            Assert.Contains("C: Done", ReportText(exe));
            CloseAll(exe, doc);
        }

        // Paused inside a sequence of another file (Step Into from the caller's first step): the call stack lists
        // both frames, and CALL_STACK_GOTO_SEQUENCE_FILE opens the file of the frame selected in it.
        [Fact]
        public void CallStackListsTheFramesAndGotoOpensTheSelectedFramesFile()
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile callee = engine.NewSequenceFile();
            Sequence sub = engine.NewSequence();
            sub.Name = "Sub";
            // Sub is appended after the callee file's existing sequences. Its only step, Inner, is
            // what the Step Into pause should stop at.
            callee.InsertSequence(sub, callee.NumSequences);
            Step inner = engine.NewStep("", "Statement");
            inner.Name = "Inner";
            callee.GetSequenceByName("Sub").InsertStep(inner, 0, StepGroups.StepGroup_Main);
            string calleePath = Path.Combine(MainFormHarness.EngineFolder, "Callee.seq");
            callee.Save(calleePath);

            SequenceFileDocument doc = OpenFileWithSteps("Caller.seq");
            // The sequence call step uses the sequence adapter and names the callee file by path
            // instead of the current file. A frame of another file then appears in the call stack.
            Step call = engine.NewStep("Sequence Adapter", "SequenceCall");
            call.Name = "Call Sub";
            var module = (SequenceCallModule)call.Module;
            module.UseCurrentFile = false;
            module.SequenceFilePath = calleePath;
            module.SequenceName = "Sub";
            doc.SequenceFile.GetSequence(0).InsertStep(call, 0, StepGroups.StepGroup_Main);
            doc.SequenceFile.Save("");
            // With Break On First Step on, the run pauses at Call Sub, the first step of
            // MainSequence.
            Click("CommandKind_BreakOnFirstStep");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            SequenceFileDocument opened = null;
            // A "Resume" caption means the execution is paused.
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && DebugTool(exe, "RESTART_EXECUTION").Caption == "Resume");
            Execution execution = exe?.mExecutionViewManager.Execution;
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                // The execution is paused before its break message is handled; the frame is picked after it.
                int breaks = 0;
                exe.mExecutionViewManager.Break += (s, e) => breaks++;
                DebugClick(exe, "CommandKind_StepInto");
                // The wait needs both frames in the call stack and at least one Break event
                // handled, so that the frame selection below isn't overwritten when that event is
                // handled later.
                Pump(() => ListItems(mForm.mCallStackCtrl, "mCallStackListBox").Length == 2 && breaks > 0);
                // The innermost frame is listed first: Sub's Inner above the caller's Call Sub.
                Assert.Equal(new[] { "Sub - Inner", "MainSequence - Call Sub" }, ListItems(mForm.mCallStackCtrl, "mCallStackListBox"));
                Assert.Contains(ListItems(mForm.mThreadListCtrl, "mThreadListBox"), item => item.Contains("Thread 0"));
                Assert.DoesNotContain(mForm.MdiChildren.OfType<SequenceFileDocument>(), d => d.Visible && d.SequenceFile.Path == calleePath);
                // The panes' lists take clicks while the execution is connected to them.
                Assert.True(((Control)MainFormHarness.Get(mForm.mCallStackCtrl, "mCallStackListBox")).Enabled);
                Assert.True(((Control)MainFormHarness.Get(mForm.mThreadListCtrl, "mThreadListBox")).Enabled);

                // The execution window marks the step it is paused at. A click on the caller's frame makes it
                // the execution view's context: its steps, the variables pane and the watch pane follow.
                Assert.Contains("> Inner", ListItems(exe, "mStepsList"));
                var list = (ListView)((Control)MainFormHarness.Get(mForm.mCallStackCtrl, "mCallStackListBox")).Controls[0];
                // The call stack pane is shown so its list gets a window handle. Selecting an item
                // then raises the selection change that makes the pane switch the execution view's
                // context.
                Click("VIEW_CALLSTACK_PANE");
                Pump(() => list.IsHandleCreated, 5);
                // Selecting the second item picks the caller's frame. The steps list, the
                // variables view and the watch pane must then all use that frame's sequence
                // context.
                list.Items[1].Selected = true;
                Application.DoEvents();
                SequenceContext frame = exe.mExecutionViewManager.SequenceContext;
                Assert.Equal("MainSequence", frame.Sequence.Name);
                Assert.Contains("> Call Sub", ListItems(exe, "mStepsList"));
                Assert.Same(frame, ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet)MainFormHarness.Get(exe, "mExecutionViewControl")).Root.PropertyObject);
                Assert.Same(frame, ((WatchView)MainFormHarness.Get(mForm.mWatchViewCtrl, "mWatchView")).EvaluationContext);
                // Going back to the first frame, Sub, makes Goto open the callee file, which is
                // not open before this.
                list.Items[0].Selected = true;
                Click("CALL_STACK_GOTO_SEQUENCE_FILE");
                Pump(() => (opened = mForm.ActiveMdiChild as SequenceFileDocument) != null && opened.SequenceFile.Path == calleePath, 5);
                Assert.NotNull(opened);
                Assert.Equal(calleePath, opened.SequenceFile.Path);
            }
            finally
            {
                // Break On First Step is toggled back first, so the termination and later tests
                // run without it.
                Click("CommandKind_BreakOnFirstStep");
                execution?.Terminate();
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                CloseAll(opened, exe, doc);
            }
        }

        // The text and colour a watch pane cell is painted with, found by the watch's expression.
        static string WatchCell(WatchView view, string expression, int column, out System.Drawing.Color color)
        {
            // Column 0 holds a watch's expression. The first row whose expression matches gives
            // the cell text and colour of the requested column. With no match the result is null
            // and the colour stays Empty.
            var panel = view.WndPropertyPanel;
            color = System.Drawing.Color.Empty;
            for (int row = 0; row < panel.GetNumberOfLines(); row++)
            {
                DragonNet.Data data = panel.GetRowData(row);
                if (data.GetStringValue(CellArgs(panel, row, 0)) != expression)
                    continue;
                var attributes = new DragonNet.TIWTextAttributes { Panel = panel, Row = row, ColumnID = column, ControlID = DragonNet.ElementId.MainControl };
                data.GetTextAttributes(attributes);
                color = attributes.color;
                return data.GetStringValue(CellArgs(panel, row, column));
            }
            return null;
        }

        static DragonNet.TIWValueArgs CellArgs(DragonNet.WndPropertyPanel.WndPropertyPanel panel, int row, int column)
        {
            // The arguments ask for the display text of a cell in the panel's main control, which
            // is how the tests read and set cells.
            return new DragonNet.TIWValueArgs(row, column, DragonNet.ValueContext.Display) { Panel = panel, ControlID = DragonNet.ElementId.MainControl };
        }

        // Watch pane: a watch on Locals.x shows its value in the paused context (as the variables pane does), a value
        // a step changed is drawn in the error colour, and a watch whose break condition becomes true pauses the run.
        [Fact]
        public void WatchShowsTheValueMarksAChangeAndItsBreakConditionPausesTheRun()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Watched.seq", "One", "Two", "Three");
            Click("CommandKind_BreakOnFirstStep");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && DebugTool(exe, "RESTART_EXECUTION").Caption == "Resume");
            Execution execution = exe?.mExecutionViewManager.Execution;
            var view = (WatchView)MainFormHarness.Get(mForm.mWatchViewCtrl, "mWatchView");
            System.Drawing.Color color;
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                // The run is paused before One, so Locals.x is still 0 and the value isn't drawn
                // in the error colour.
                view.InsertNewWatch(null, "Locals.x", WatchView.InsertOptions.Nothing);
                Assert.Equal("0", WatchCell(view, "Locals.x", 1, out color));
                Assert.NotEqual(NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.ErrorTextForegroundColor, color);

                // Step Over runs One, which adds 1, so the watch shows 1 in the error colour that
                // marks a changed value.
                DebugClick(exe, "CommandKind_StepOver");
                Pump(() => WatchCell(view, "Locals.x", 1, out color) == "1");
                Assert.Equal("1", WatchCell(view, "Locals.x", 1, out color));
                Assert.Equal(NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.ErrorTextForegroundColor, color);

                // The execution window's variables pane shows the same paused context.
                var variables = ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet)MainFormHarness.Get(exe, "mExecutionViewControl")).WndPropertyPanel;
                Func<string, DragonNet.Data> variable = name => Enumerable.Range(0, variables.GetNumberOfLines()).Select(r => variables.GetRowData(r))
                    .FirstOrDefault(d => (d as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)?.PropertyObject?.Name == name);
                // The variables pane's rows are searched by the name of their property object.
                // Locals is expanded so that x gets a row of its own.
                Pump(() => variable("Locals") != null, 5);
                Assert.NotNull(variable("Locals"));
                variable("Locals").Expand();
                Assert.Equal("1", variable("x").GetStringValue(CellArgs(variables, variables.GetRowOfData(variable("x")), 1)));

                view.InsertNewWatch(null, "Locals.x >= 3", WatchView.InsertOptions.Nothing);
                var panel = view.WndPropertyPanel;
                int row = Enumerable.Range(0, panel.GetNumberOfLines()).First(r => panel.GetRowData(r).GetStringValue(CellArgs(panel, r, 0)) == "Locals.x >= 3");
                // Column 3 of the new watch row takes the break type. When-true makes the run
                // pause once Locals.x >= 3 evaluates true.
                panel.GetRowData(row).SetObjectValue(CellArgs(panel, row, 3), WatchExpressionBreakType.WEBreakType_WhenTrue);
                // After Resume, Two adds 2, taking x from 1 to 3. The condition is first true
                // after Two, so the run pauses before Three runs.
                DebugClick(exe, "RESTART_EXECUTION");
                Pump(() => execution.RunState == ExecutionRunStates.ExecRunState_Paused && ReportText(exe).Contains("Two: Done"));
                Assert.Equal(ExecutionRunStates.ExecRunState_Paused, execution.RunState);
                Assert.DoesNotContain("Three: Done", ReportText(exe));
                Pump(() => WatchCell(view, "Locals.x", 1, out color) == "3", 5);
                Assert.Equal("3", WatchCell(view, "Locals.x", 1, out color));
            }
            finally
            {
                Click("CommandKind_BreakOnFirstStep");
                // The watch pane is shared by the whole form, so its watches are deleted for the
                // tests that follow.
                view.DeleteAll(null, EventArgs.Empty);
                execution?.Terminate();
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                CloseAll(exe, doc);
            }
        }

        /// <summary>
        /// Searches depth first: an item's own submenu is searched before its next sibling. The
        /// first item with matching text at any depth is returned, or null if there is none.
        /// </summary>
        static MenuItem MenuItemNamed(Menu menu, string name)
        {
            foreach (MenuItem item in menu.MenuItems)
            {
                if (item.Text == name)
                    return item;
                MenuItem inner = MenuItemNamed(item, name);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        // Output pane: the severity and category filters hide and show messages, Go To Location > Edit Location
        // selects the step that posted a message, a new run clears the messages of the finished one, and Clear
        // empties the pane.
        [Fact]
        public void OutputPaneFiltersGoesToTheLocationAndClears()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Filtered.seq", "Before");
            Engine engine = MainForm.GetTSEngine();
            Step say = engine.NewStep("", "MessagePopup");
            say.Name = "Say";
            say.SetValString("MessageExpr", 0, "\"Plain note\"");
            say.SetValString("TitleExpr", 0, "\"Cat A\"");
            doc.SequenceFile.GetSequence(0).InsertStep(say, 1, StepGroups.StepGroup_Main);
            doc.SequenceFile.Save("");
            var pane = (Control)MainFormHarness.Get(mForm, "outputPaneCtrl");
            var list = (ListView)MainFormHarness.Get(pane, "mOutputListView");
            var menu = (ContextMenu)MainFormHarness.Get(pane, "mOutputContextMenu");
            // Only rows carrying one of this test's three messages are kept, reduced to that
            // message's text. Messages left from other runs or from the engine don't affect the
            // counts.
            Func<string[]> rows = () => Enumerable.Range(0, list.Items.Count).Select(r => list.Items[r].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).FirstOrDefault(t => t == "Plain note" || t == "Careful" || t == "Broken")).Where(t => t != null).ToArray();
            // The pane is cleared before the run so messages from earlier tests can't be counted.
            MenuItemNamed(menu, MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR")).PerformClick();
            ExecutionDocument exe = null;
            try
            {
                Click("CommandKind_RunCurrentSequence");
                Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && rows().Contains("Plain note"));
                // These two messages are posted straight from the test through the engine, outside
                // any step, under category "Cat B" with warning and error severity.
                engine.NewOutputMessage("Careful", "Cat B", OutputMessageSeverityTypes.OutputMsgSev_Warning).Post();
                engine.NewOutputMessage("Broken", "Cat B", OutputMessageSeverityTypes.OutputMsgSev_Error).Post();
                Pump(() => rows().Length == 3);
                Assert.Empty(sBoxes);
                Assert.Equal(new[] { "Broken", "Careful", "Plain note" }, rows().OrderBy(t => t));

                MenuItem warnings = MenuItemNamed(menu, MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_WARNING"));
                // The warning filter hides "Careful". The second click turns the filter off again
                // before the category filter is tried.
                warnings.PerformClick();
                Assert.Equal(new[] { "Broken", "Plain note" }, rows().OrderBy(t => t));
                warnings.PerformClick();
                MenuItem categoryB = MenuItemNamed(menu, "Cat B");
                Assert.NotNull(categoryB);
                // Filtering out "Cat B" hides both the warning and the error, leaving only the
                // run's "Plain note".
                categoryB.PerformClick();
                Assert.Equal(new[] { "Plain note" }, rows());
                categoryB.PerformClick();
                Assert.Equal(3, rows().Length);

                Click("VIEW_OUTPUT_PANE");
                Pump(() => list.IsHandleCreated, 5);
                // The execution window is still in front, so the selection made by Edit Location
                // has to come from the command, not from an active file window.
                Assert.NotSame(doc, mForm.ActiveMdiChild);
                list.SelectedIndices.Clear();
                list.Items[Enumerable.Range(0, list.Items.Count).First(r => list.Items[r].SubItems.Cast<ListViewItem.ListViewSubItem>().Any(c => c.Text == "Plain note"))].Selected = true;
                MenuItemNamed(menu, MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_EDIT_LOCATION")).PerformClick();
                Pump(() => doc.mSeqFileMgr.SelectedSteps.Count == 1 && doc.mSeqFileMgr.SelectedSteps[0].Name == "Say", 5);
                Assert.Empty(sBoxes);
                Assert.Equal(1, doc.mSeqFileMgr.SelectedSteps.Count);
                Assert.Equal("Say", doc.mSeqFileMgr.SelectedSteps[0].Name);

                // The new run replaces the finished run's "Plain note", so the pane still holds
                // exactly one of it. The two messages posted outside the run stay: three rows in
                // all.
                Click("CommandKind_RunCurrentSequence");
                Pump(() => rows().Contains("Plain note"));
                Assert.Equal(new[] { "Broken", "Careful", "Plain note" }, rows().OrderBy(t => t));

                MenuItemNamed(menu, MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR")).PerformClick();
                Assert.Empty(rows());
                Assert.Equal(0, list.Items.Count);
            }
            finally
            {
                // Two runs of this file were started, so every visible execution window of it is
                // collected. The finally block waits for all of them to stop before closing them.
                Func<ExecutionDocument[]> runs = () => mForm.MdiChildren.OfType<ExecutionDocument>().Where(d => d.Visible && d.mExecutionViewManager.Execution?.GetSequenceFile() == doc.SequenceFile).ToArray();
                Pump(() => runs().All(d => d.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped), 5);
                CloseAll(runs());
                CloseAll(doc);
            }
        }

        // Exit while an execution runs: Terminate All in the incomplete-executions dialog ends it, and the exit goes
        // on to the prompt to save modified files (cancelled here, so that the editor stays open).
        [Fact]
        public void ExitWithARunningExecutionTerminateAllEndsItAndTheExitGoesOn()
        {
            // The 30-second Hold keeps the execution running through the whole exit attempt.
            ExecutionDocument exe = RunWithWaitFirst("LongRun.seq", "30", out SequenceFileDocument doc);
            Execution execution = exe?.mExecutionViewManager.Execution;
            string[] listed = null;
            bool savePrompted = false;
            var closer = new Timer { Interval = 300 };
            closer.Tick += (s, e) =>
            {
                // Both dialogs open in sequence during the same EXIT_APP click, so one tick
                // handler handles each of them. The listed check makes sure Terminate All is
                // pressed only once.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is PromptForIncompleteExesDlg && f.Visible);
                if (dialog != null && listed == null)
                {
                    listed = ((ListView)MainFormHarness.Get(dialog, "mExeList")).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                    ((Button)MainFormHarness.Get(dialog, "mTermAllBtn")).PerformClick();
                }
                dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is PromptToSaveModifiedFilesDlg && f.Visible);
                if (dialog != null)
                {
                    savePrompted = true;
                    ((Button)MainFormHarness.Get(dialog, "cancelBtn")).PerformClick();
                }
            };
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                Assert.Equal(ExecutionRunStates.ExecRunState_Running, execution.RunState);
                // Renaming After, at index 1, and raising the change count leaves the file
                // modified, so the exit goes on to the save prompt.
                doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main).Name = "Changed";
                doc.SequenceFile.IncChangeCount();
                Assert.True(doc.SequenceFile.IsModified);
                closer.Start();
                Click("EXIT_APP");
                Application.DoEvents();
                Assert.Equal(new[] { execution.DisplayName }, listed);
                // Right after the click returns, the execution has already stopped, and the save
                // prompt was shown and cancelled.
                Assert.Equal(ExecutionRunStates.ExecRunState_Stopped, execution.RunState);
                Assert.True(savePrompted);
                Assert.True(mForm.Visible && !mForm.IsDisposed);
                Pump(() => ReportText(exe).Contains("Result:"), 5);
                Assert.Contains("Result: Terminated", ReportText(exe));
                // Termination came during Hold, so the renamed step never ran.
                Assert.DoesNotContain("Changed: Done", ReportText(exe));
            }
            finally
            {
                closer.Stop();
                execution?.Abort();
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                // Saving clears the modified state the test gave the file before its window is
                // closed.
                doc.SequenceFile.Save("");
                CloseAll(exe, doc);
            }
        }

        // An item of the watch pane's context menu, as built for the selected row, clicked.
        static void ContextMenuClick(WatchView view, string text)
        {
            // A new menu is built from the view for its current selection each time, as the pane
            // builds it on a right click.
            var menu = new ContextMenu();
            view.BuildContextMenu(menu, false);
            MenuItem item = MenuItemNamed(menu, text);
            // The item must exist and be enabled, and if it sits in a submenu, that submenu item
            // must be enabled too. The item text is the assertion message, so a failure names the
            // missing item.
            Assert.True(item != null && item.Enabled && item.Parent is Menu parent && (!(parent is MenuItem owner) || owner.Enabled), text);
            item.PerformClick();
        }

        static int WatchRow(WatchView view, string expression)
        {
            var panel = view.WndPropertyPanel;
            // First throws if no watch has this expression, which fails the test at the lookup.
            return Enumerable.Range(0, panel.GetNumberOfLines()).First(r => panel.GetRowData(r).GetStringValue(CellArgs(panel, r, 0)) == expression);
        }

        // Watch pane editing: an expression typed into the empty insertion line adds a watch, the hexadecimal numeric
        // format shows the value in hex (a format picked for a focused but deselected row changes nothing), Copy and
        // Paste duplicate a watch, Delete removes the selected one and Delete All the last one. An expression that
        // doesn't parse shows its error; a watch scoped to the paused sequence, copied, is pasted while the run goes on.
        [Fact]
        public void WatchFormatCopyPasteAndDelete()
        {
            // Break On First Step pauses the run at Hold, with the 30-second wait still ahead. The
            // watch can then be edited while the execution is paused and again while it runs.
            Click("CommandKind_BreakOnFirstStep");
            ExecutionDocument exe = RunWithWaitFirst("WatchEdit.seq", "30", out SequenceFileDocument doc);
            Pump(() => exe != null && DebugTool(exe, "RESTART_EXECUTION").Caption == "Resume");
            Execution execution = exe?.mExecutionViewManager.Execution;
            var view = (WatchView)MainFormHarness.Get(mForm.mWatchViewCtrl, "mWatchView");
            const string expression = "Locals.x + 10";
            Func<int> count = () => Enumerable.Range(0, view.WndPropertyPanel.GetNumberOfLines()).Count(r => view.WndPropertyPanel.GetRowData(r).GetStringValue(CellArgs(view.WndPropertyPanel, r, 0)) == expression);
            System.Drawing.Color color;
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                var panel = view.WndPropertyPanel;
                // The watch pane has exactly one insertion line, the empty row where a new
                // expression is typed.
                int line = Enumerable.Range(0, panel.GetNumberOfLines()).Single(r => ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)panel.GetRowData(r)).IsInsertionLine);
                // Typed as the user types: the first key opens the editor, the rest goes to the box it focuses, Enter commits.
                Click("VIEW_WATCH_PANE");
                System.Drawing.Rectangle cell = panel.GetCellBounds(line, 0);
                // A mouse down 4 pixels inside the insertion line's first cell focuses that row.
                // The key press with the first character then opens the cell editor.
                MainFormHarness.Call(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 4, cell.Y + 4, 0));
                MainFormHarness.Call(panel, "OnKeyPress", new KeyPressEventArgs(expression[0]));
                Control box = mForm;
                // Follows the ActiveControl chain from the form down to the innermost focused
                // control, which is the editor's text box.
                while (box is ContainerControl container && container.ActiveControl != null)
                    box = container.ActiveControl;
                ((TextBox)box).SelectedText = expression.Substring(1);
                MainFormHarness.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                // At the pause Locals.x is 0, so the watch "Locals.x + 10" shows 10.
                Assert.Equal("10", WatchCell(view, expression, 1, out color));

                view.WndPropertyPanel.SelectSingleRow(WatchRow(view, expression));
                ContextMenuClick(view, MainForm.RString("NUMERIC_FORMAT_DLG", "TYPE_HEX"));
                // The hexadecimal format shows 10 as 0xa.
                Assert.Equal("0xa", WatchCell(view, expression, 1, out color));
                // With the row deselected but still focused, choosing the default format changes
                // nothing, and the value stays 0xa.
                panel.SelectedRows.SetRowHilite(WatchRow(view, expression), false);
                ContextMenuClick(view, MainForm.RString("NUMERIC_FORMAT_DLG", "TYPE_DEFAULT"));
                Assert.Equal("0xa", WatchCell(view, expression, 1, out color));

                view.WndPropertyPanel.SelectSingleRow(WatchRow(view, expression));
                ContextMenuClick(view, "Copy");
                // Paste adds a copy next to the watch, so two rows now carry the expression.
                ContextMenuClick(view, "Paste");
                Assert.Equal(2, count());
                Assert.Empty(sBoxes);

                view.WndPropertyPanel.SelectSingleRow(WatchRow(view, expression));
                ContextMenuClick(view, "Delete");
                Assert.Equal(1, count());
                // Delete removed the selected watch. Delete All then removes the one that was
                // left.
                ContextMenuClick(view, MainForm.RString("WATCH_VIEW_CONTROL", "MENU_ITEM_DELETE_ALL"));
                Assert.Equal(0, count());

                view.InsertNewWatch(null, "{Locals.x}", WatchView.InsertOptions.Nothing);
                // The expression doesn't parse, so the value cell shows an error text that still
                // contains the brace.
                Assert.Contains("{", WatchCell(view, "{Locals.x}", 1, out color));

                view.InsertNewWatch(null, expression, WatchView.InsertOptions.Nothing);
                // Ticking its Attached box scopes the watch to the paused sequence.
                int row = WatchRow(view, expression);
                // Column 4 is the Attached box. Setting it to 1 returns true when the value is
                // accepted.
                Assert.True(panel.GetRowData(row).SetNumericValue(CellArgs(panel, row, 4), 1));
                view.WndPropertyPanel.SelectSingleRow(WatchRow(view, expression));
                ContextMenuClick(view, "Copy");
                DebugClick(exe, "RESTART_EXECUTION");
                // After Resume the execution runs through Hold. While it runs, the pane has no
                // evaluation context, and the copied attached watch is pasted in that state.
                Pump(() => execution.RunState == ExecutionRunStates.ExecRunState_Running && view.EvaluationContext == null, 5);
                Assert.Equal(ExecutionRunStates.ExecRunState_Running, execution.RunState);
                ContextMenuClick(view, "Paste");
                Assert.Equal(2, count());
            }
            finally
            {
                // Break On First Step is toggled off and all watches are deleted, so later tests
                // start without them. Only then is the execution terminated and its windows
                // closed.
                Click("CommandKind_BreakOnFirstStep");
                view.DeleteAll(null, EventArgs.Empty);
                execution?.Terminate();
                Pump(() => execution == null || execution.RunState == ExecutionRunStates.ExecRunState_Stopped, 5);
                CloseAll(exe, doc);
            }
        }
    }
}
