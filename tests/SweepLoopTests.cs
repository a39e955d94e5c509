using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // Issue 19: the test vectors pane of a sweep step: the edit-time table of its value combinations, and the rows the
    // engine's sweep messages add for each execution.
    [Collection("MainForm")]
    public class SweepLoopTests
    {
        readonly MainForm mForm;
        int mOpenedChangeCount;

        public SweepLoopTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        static void Pump(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        // A file whose MainSequence holds the sweep step "Sweep" (parameters a: 1,2 and b: x,y) and then "After".
        SequenceFileDocument OpenSweepFile(out Step sweep)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Step made = StepDocuments.AddStep(engine, file.GetSequence(0), "", "Statement", "Sweep");
            // A sweep step carries the flag that tells whether its table is open, and its sweep parameters.
            made.AsPropertyObject().SetValBoolean("IsEditTimeSweepTableOpen", PropertyObject.OptInsertIfMissing, false);
            made.AsPropertyObject().NewSubProperty("SweepParameters", PropertyValueTypes.Container, true, "", 0);
            PropertyObject parameters = made.AsPropertyObject().GetPropertyObject("SweepParameters", 0);
            parameters.SetNumElements(2, 0);
            string[][] values = { new[] { "Locals.a", "1,2" }, new[] { "Locals.b", "x,y" } };
            for (int i = 0; i < 2; i++)
            {
                parameters.GetPropertyObjectByOffset(i, 0).SetValString("Variable", PropertyObject.OptInsertIfMissing, values[i][0]);
                parameters.GetPropertyObjectByOffset(i, 0).SetValString("Values", PropertyObject.OptInsertIfMissing, values[i][1]);
            }
            StepDocuments.AddStep(engine, file.GetSequence(0), "", "Statement", "After");
            // Opened as the user opens files, through the application manager, which closes it with the document.
            string path = System.IO.Path.Combine(MainFormHarness.EngineFolder, "Sweep" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            mForm.mApplicationManager.OpenSequenceFile(path);
            Application.DoEvents();
            var doc = (SequenceFileDocument)mForm.ActiveMdiChild;
            sweep = StepDocuments.MainStep(doc, 0);
            mOpenedChangeCount = doc.SequenceFile.ChangeCount;
            return doc;
        }

        DockableControlPane Pane(SequenceFileDocument doc, Step step)
        {
            string key = doc.SequenceFile.Id + step.UniqueStepId;
            return mForm.dockManager.ControlPanes.Cast<DockableControlPane>().FirstOrDefault(p => p.Key == key && !p.Closed);
        }

        // The rows of each table of the pane, the edit-time table first, as "number value value".
        static Dictionary<string, string[]> Tables(DockableControlPane pane)
        {
            var table = (Control)MainFormHarness.Get(pane.Control, "mSweepLoopTable");
            var tabs = (TabControl)MainFormHarness.Get(table, "mTabs");
            return tabs.TabPages.Cast<TabPage>().ToDictionary(p => p.Text, p => ((ListView)p.Controls[0]).Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray());
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in All(child))
                    yield return inner;
            }
        }

        // Runs MainSequence to a break on its first step: the sweep messages come from a paused sweep step.
        Execution RunPaused(SequenceFileDocument doc)
        {
            Execution exec = null;
            StepDocuments.ClickTool(mForm, "CommandKind_BreakOnFirstStep");
            try
            {
                StepDocuments.ClickTool(mForm, "CommandKind_RunCurrentSequence");
                Pump(() => (exec = mForm.mApplicationManager.Executions.Cast<Execution>().FirstOrDefault(e => e.GetSequenceFile() == doc.SequenceFile)) != null
                    && exec.RunState == ExecutionRunStates.ExecRunState_Paused);
            }
            finally
            {
                StepDocuments.ClickTool(mForm, "CommandKind_BreakOnFirstStep");
            }
            Assert.Equal(ExecutionRunStates.ExecRunState_Paused, exec?.RunState);
            return exec;
        }

        void Post(Execution exec, UIMessageCodes code, double number, string text)
        {
            SequenceContext context = code == UIMessageCodes.UIMsg_InvokeUIForSweepExecution ? exec.ForegroundThread.GetSequenceContext(0, out int frame) : null;
            MainForm.GetTSEngine().PostUIMessage(exec, exec.ForegroundThread, code, number, text, context, false);
        }

        // Ends the run and closes its execution window: the application manager reports the execution closed.
        void CloseExecution(Execution exec)
        {
            exec.Terminate();
            Pump(() => exec.RunState == ExecutionRunStates.ExecRunState_Stopped);
            foreach (Form child in mForm.MdiChildren.OfType<ExecutionDocument>().Where(d => d.Visible).ToArray())
                child.Close();
            Application.DoEvents();
        }

        // Closing the file (its changes discarded) closes its panes; none is left for a later layout load.
        void CloseFile(SequenceFileDocument doc)
        {
            doc.SequenceFile.ChangeCount = mOpenedChangeCount;
            doc.Close();
            Application.DoEvents();
            Assert.DoesNotContain(mForm.dockManager.ControlPanes.Cast<DockableControlPane>(), p => p.IsDynamic);
        }

        // The sweep messages of a run open the step's pane, captioned with the step and the file, and add each
        // iteration's values as a row of the execution's table; a message for a sweep no pane knows is dropped.
        [Fact]
        public void SweepMessagesOpenTheStepsPaneAndAddTheIterationValuesAsRows()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            Execution exec = null;
            try
            {
                exec = RunPaused(doc);
                Post(exec, UIMessageCodes.UIMsg_InvokeUIForSweepExecution, 2, "sweep-1");
                Post(exec, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0, "sweep-1!_##_!1!_##_!x");
                Post(exec, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0, "other!_##_!9!_##_!lost");
                Post(exec, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0, "sweep-1!_##_!2!_##_!y");
                Pump(() => Pane(doc, sweep) != null && Tables(Pane(doc, sweep)).Values.Any(rows => rows.Length == 2 && rows[0].EndsWith("x")));

                DockableControlPane pane = Pane(doc, sweep);
                Assert.NotNull(pane);
                Assert.Equal("Sweep: " + System.IO.Path.GetFileName(doc.SequenceFile.Path), pane.Text);
                Dictionary<string, string[]> tables = Tables(pane);
                Assert.Equal(2, tables.Count);
                Assert.Equal(new[] { "1 1 x", "2 2 y" }, tables.Values.Last());
            }
            finally
            {
                if (exec != null)
                    CloseExecution(exec);
                CloseFile(doc);
            }
        }

        // A second run of the sweep gets a table of its own (the first is renamed to tell them apart); closing the
        // execution takes its tables away while the file stays open, and the pane shows the edit-time table again.
        [Fact]
        public void SecondRunKeepsItsOwnTableAndClosingTheExecutionRemovesItsTables()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            Execution exec = null;
            try
            {
                exec = RunPaused(doc);
                Post(exec, UIMessageCodes.UIMsg_InvokeUIForSweepExecution, 1, "run-1");
                Post(exec, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0, "run-1!_##_!1!_##_!x");
                Post(exec, UIMessageCodes.UIMsg_InvokeUIForSweepExecution, 1, "run-2");
                Post(exec, UIMessageCodes.UIMsg_SweepExecutionIterationComplete, 0, "run-2!_##_!2!_##_!y");
                Pump(() => Pane(doc, sweep) != null && Tables(Pane(doc, sweep)).Count == 3 && Tables(Pane(doc, sweep)).Values.Last().Length == 1);

                DockableControlPane pane = Pane(doc, sweep);
                string[] names = Tables(pane).Keys.ToArray();
                Assert.Equal(3, names.Length);
                Assert.EndsWith("1", names[1]);
                Assert.EndsWith("2", names[2]);
                Assert.Equal(names[1].Substring(0, names[1].Length - 1), names[2].Substring(0, names[2].Length - 1));
                Assert.Equal(new[] { "1 1 x" }, Tables(pane)[names[1]]);
                Assert.Equal(new[] { "1 2 y" }, Tables(pane)[names[2]]);

                CloseExecution(exec);
                exec = null;
                Assert.Same(pane, Pane(doc, sweep));
                Assert.Equal(new[] { names[0] }, Tables(pane).Keys.ToArray());
            }
            finally
            {
                if (exec != null)
                    CloseExecution(exec);
                CloseFile(doc);
            }
        }

        // At edit time the pane lists every combination of the sweep parameters' values; saving the file under a new name
        // renames the pane; deleting the step closes it.
        [Fact]
        public void EditTimeTableListsTheValueCombinationsFollowsSaveAsAndClosesWithTheStep()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            try
            {
                mForm.ShowSweepLoopTestVectorsTable(sweep, null, null, null, null);
                Application.DoEvents();
                DockableControlPane pane = Pane(doc, sweep);
                Assert.NotNull(pane);
                Assert.True(pane.IsDynamic);
                Assert.Equal(new[] { "1 1 x", "2 1 y", "3 2 x", "4 2 y" }, Tables(pane).Values.Single());
                Assert.True(sweep.AsPropertyObject().GetValBoolean("IsEditTimeSweepTableOpen", 0));

                // Saved under a new name, the file's panes take the new name in their captions.
                string renamed = System.IO.Path.Combine(MainFormHarness.EngineFolder, "Renamed" + Guid.NewGuid().ToString("N") + ".seq");
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                    ComboBox name = dialog == null ? null : All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (name == null)
                        return;
                    timer.Stop();
                    name.Text = renamed;
                    All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                };
                timer.Start();
                StepDocuments.ClickTool(mForm, "SAVE_AS_CURRENT");
                timer.Dispose();
                mOpenedChangeCount = doc.SequenceFile.ChangeCount;
                Assert.Equal("Sweep: " + System.IO.Path.GetFileName(renamed), pane.Text);

                StepDocuments.Select(doc, 0);
                ((Control)MainFormHarness.Get(doc.StepsList, "mList")).Focus();
                StepDocuments.ClickTool(mForm, "EDIT_DELETE");
                Assert.Equal("After", StepDocuments.MainStep(doc, 0).Name);
                Assert.DoesNotContain(mForm.dockManager.ControlPanes.Cast<DockableControlPane>(), p => p.IsDynamic);
            }
            finally
            {
                CloseFile(doc);
            }
        }

        // Renaming the step in the step list (the label edit the document's rename event follows) renames its pane;
        // an edit that leaves the name as it was changes nothing.
        [Fact]
        public void RenamingTheStepRenamesItsPane()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            try
            {
                mForm.ShowSweepLoopTestVectorsTable(sweep, null, null, null, null);
                Application.DoEvents();
                DockableControlPane pane = Pane(doc, sweep);
                string file = System.IO.Path.GetFileName(doc.SequenceFile.Path);
                Assert.Equal("Sweep: " + file, pane.Text);

                int item = doc.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, 0);
                var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
                MainFormHarness.Call(doc.StepsList, "OnAfterLabelEdit", list, new LabelEditEventArgs(item, "Sweep"));
                Assert.Equal(mOpenedChangeCount, doc.SequenceFile.ChangeCount);
                MainFormHarness.Call(doc.StepsList, "OnAfterLabelEdit", list, new LabelEditEventArgs(item, "Swept"));
                Application.DoEvents();
                Assert.Equal("Swept", StepDocuments.MainStep(doc, 0).Name);
                Assert.Equal("Swept: " + file, pane.Text);
            }
            finally
            {
                CloseFile(doc);
            }
        }
    }
}
