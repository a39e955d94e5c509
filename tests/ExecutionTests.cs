using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // Running and debugging: the run commands, the execution window and its report, breakpoints and the panes that
    // show a paused execution, the output pane, and exit with an execution still incomplete.
    [Collection("MainForm")]
    public class ExecutionTests
    {
        readonly MainForm mForm;

        public ExecutionTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
            sBoxes.Clear();
            if (sBoxTimer == null)
            {
                sBoxTimer = new Timer { Interval = 200 };
                sBoxTimer.Tick += (s, e) => CloseMessageBoxes();
                sBoxTimer.Start();
            }
        }

        static Timer sBoxTimer;

        // Texts of the message boxes closed while pumping (a box would block the run).
        static readonly List<string> sBoxes = new List<string>();
        static DialogResult sBoxAnswer = DialogResult.None;

        static void CloseMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                sBoxes.Add(box.Text + ": " + field?.GetValue(box));
                if (sBoxAnswer == DialogResult.None)
                    box.Close();
                else
                    box.DialogResult = sBoxAnswer;
            }
        }

        static void Pump(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        // A sequence file with MainSequence holding the statement steps named, saved in the engine folder and opened
        // the way the program's Open command opens what the user picked.
        SequenceFileDocument OpenFileWithSteps(string fileName, params string[] stepNames)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence seq = file.GetSequence(0);
            seq.Locals.NewSubProperty("x", PropertyValueTypes.Number, false, "", 0);
            for (int i = 0; i < stepNames.Length; i++)
            {
                Step step = engine.NewStep("", "Statement");
                step.Name = stepNames[i];
                step.SetValString("TS.PostExpression", PropertyObject.OptInsertIfMissing, "Locals.x = Locals.x + " + (i + 1));
                seq.InsertStep(step, i, StepGroups.StepGroup_Main);
            }
            string path = Path.Combine(MainFormHarness.EngineFolder, fileName);
            file.Save(path);
            MainFormHarness.Call(mForm, "OpenFiles", new List<string> { path });
            Pump(() => mForm.ActiveMdiChild is SequenceFileDocument);
            var doc = (SequenceFileDocument)mForm.ActiveMdiChild;
            Assert.Equal(path, doc.SequenceFile.Path);
            return doc;
        }

        void Click(string key)
        {
            ToolBase tool = mForm.toolbarsMgr.Tools[key];
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
        }

        ExecutionDocument ExecutionWindow(SequenceFile file)
        {
            return mForm.MdiChildren.OfType<ExecutionDocument>().FirstOrDefault(d => d.Visible && d.mExecutionViewManager.Execution != null && d.mExecutionViewManager.Execution.GetSequenceFile() == file);
        }

        static string ReportText(ExecutionDocument doc)
        {
            return ((Control)MainFormHarness.Get(doc, "mReportView")).Controls[0].Text;
        }

        void CloseAll(params Form[] docs)
        {
            foreach (Form doc in docs)
                if (doc != null && !doc.IsDisposed)
                    doc.Close();
            Application.DoEvents();
        }

        // Run current sequence: an execution window opens for the run, and once it ends its report lists each step run.
        [Fact]
        public void RunCurrentSequenceOpensAnExecutionWindowWhoseReportListsTheSteps()
        {
            SequenceFileDocument doc = OpenFileWithSteps("RunMe.seq", "First", "Second");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped && ReportText(exe).Contains("Result:"));
            Assert.Empty(sBoxes);
                Assert.NotNull(exe);
            string report = ReportText(exe);
            Assert.Contains("MainSequence / Main / First: Done", report);
            Assert.Contains("MainSequence / Main / Second: Done", report);
            Assert.Contains("Result: Passed", report);
            CloseAll(exe, doc);
        }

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
            Step b = doc.SequenceFile.GetSequence(0).GetStep(1, StepGroups.StepGroup_Main);
            doc.SelectNewActiveStep(b);
            Click("CommandKind_ToggleBreakpoint");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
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
                Assert.DoesNotContain("B: Done", report);
                Assert.Contains(ListItems(mForm.mCallStackCtrl, "mCallStackListBox"), item => item.Contains("MainSequence"));
                Assert.Contains(ListItems(mForm.mThreadListCtrl, "mThreadListBox"), item => item.Contains("Thread 0"));

                Click("CommandKind_Resume");
                Pump(() => exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped && ReportText(exe).Contains("Result:"));
                Assert.Contains("C: Done", ReportText(exe));
            }
            finally
            {
                exe?.mExecutionViewManager.Execution.Terminate();
                doc.Activate();
                Pump(() => mForm.ActiveMdiChild == doc, 5);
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
            Click("CommandKind_BreakOnFirstStep");
            Click("CommandKind_RunCurrentSequence");
            ExecutionDocument exe = null;
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Paused);
            string[] listed = null;
            var closer = new Timer { Interval = 300 };
            closer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is PromptForIncompleteExesDlg);
                if (dialog == null)
                    return;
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
                Assert.Equal(new[] { exe.mExecutionViewManager.Execution.DisplayName }, listed);
                Assert.True(mForm.Visible && !mForm.IsDisposed);
                Assert.Equal(ExecutionRunStates.ExecRunState_Paused, exe.mExecutionViewManager.Execution.RunState);
            }
            finally
            {
                closer.Stop();
                Click("CommandKind_BreakOnFirstStep");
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
            SequenceFileDocument doc = OpenFileWithSteps("Talk.seq");
            Engine engine = MainForm.GetTSEngine();
            Sequence seq = doc.SequenceFile.GetSequence(0);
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
            Func<string[]> rows = () => Enumerable.Range(0, list.Items.Count).Select(r => string.Join(" ", list.Items[r].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray();
            Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && exe.mExecutionViewManager.Execution.RunState == ExecutionRunStates.ExecRunState_Stopped
                && rows().Any(r => r.Contains("Hello from the run")));
            try
            {
                Assert.Empty(sBoxes);
                Assert.NotNull(exe);
                Assert.Contains(rows(), r => r.Contains("Hello from the run") && r.Contains("Greeting"));
                Assert.DoesNotContain(rows(), r => r.Contains("Internal data"));
            }
            finally
            {
                CloseAll(exe, doc);
            }
        }

        // Run with a modified file while the option asks to save first: Cancel in the prompt runs nothing, Yes saves
        // the file and then runs it.
        [Fact]
        public void RunAsksToSaveAModifiedFileAndCancelRunsNothing()
        {
            SequenceFileDocument doc = OpenFileWithSteps("SaveFirst.seq", "One");
            var config = (ConfigFile)MainFormHarness.Get(mForm, "mConfigFile");
            ConfigFile.SaveBeforeRunningOptions option = config.SaveBeforeRunning;
            ExecutionDocument exe = null;
            try
            {
                config.SaveBeforeRunning = ConfigFile.SaveBeforeRunningOptions.OPTION_ASK;
                doc.SequenceFile.GetSequence(0).GetStep(0, StepGroups.StepGroup_Main).Name = "Renamed";
                doc.SequenceFile.IncChangeCount();
                sBoxAnswer = DialogResult.Cancel;
                Click("CommandKind_RunCurrentSequence");
                Pump(() => ExecutionWindow(doc.SequenceFile) != null, 2);
                Assert.Single(sBoxes);
                Assert.Null(ExecutionWindow(doc.SequenceFile));
                Assert.True(doc.SequenceFile.IsModified);

                sBoxAnswer = DialogResult.Yes;
                Click("CommandKind_RunCurrentSequence");
                Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && ReportText(exe).Contains("Result:"));
                Assert.Equal(2, sBoxes.Count);
                Assert.False(doc.SequenceFile.IsModified);
                Assert.Contains("MainSequence / Main / Renamed: Done", ReportText(exe));
            }
            finally
            {
                sBoxAnswer = DialogResult.None;
                config.SaveBeforeRunning = option;
                CloseAll(exe, doc);
            }
        }
    }
}
