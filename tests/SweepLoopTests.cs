using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace SeqEdit.Tests
{
    // The sweep loop step from the palette, its parameters on its step-type tab, and the test vectors
    // pane its command opens: the edit-time table of its value combinations, and the rows a run's sweep messages add.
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

        // A file whose MainSequence holds the sweep loop "Sweep" over Locals.V (or the variable given) (3.3, 5, 12) and
        // Locals.Mode ("low", "high"), its body "Body" (whose status tells the values it ran with), its End and then "After".
        SequenceFileDocument OpenSweepFile(out Step sweep, string variable = "Locals.V")
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence main = file.GetSequence(0);
            main.Locals.NewSubProperty("V", PropertyValueTypes.Number, false, "", 0);
            main.Locals.NewSubProperty("Mode", PropertyValueTypes.String, false, "", 0);
            PropertyObject parameters = StepDocuments.AddStep(engine, main, "", "SweepLoop", "Sweep").AsPropertyObject().GetPropertyObject("SweepParameters", 0);
            parameters.SetNumElements(2, 0);
            string[][] values = { new[] { variable, "3.3, 5, 12" }, new[] { "Locals.Mode", "\"low\", \"high\"" } };
            for (int i = 0; i < 2; i++)
            {
                parameters.GetPropertyObjectByOffset(i, 0).SetValString("Variable", PropertyObject.OptInsertIfMissing, values[i][0]);
                parameters.GetPropertyObjectByOffset(i, 0).SetValString("Values", PropertyObject.OptInsertIfMissing, values[i][1]);
            }
            StepDocuments.AddStep(engine, main, "", "Statement", "Body").AsPropertyObject().SetValString("TS.StatusExpression", 0, "Locals.Mode + \" \" + Locals.V");
            StepDocuments.AddStep(engine, main, "", "End", "End");
            StepDocuments.AddStep(engine, main, "", "Statement", "After");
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

        // The edit-time rows of the example: every combination of the values, the last parameter's changing fastest.
        static readonly string[] ExampleRows = { "1 3.3 \"low\"", "2 3.3 \"high\"", "3 5 \"low\"", "4 5 \"high\"", "5 12 \"low\"", "6 12 \"high\"" };

        // Selects the document's first step and shows its step-type tab in the step settings pane; returns the tab's panel.
        ParametricSweepSettingsPanel SweepTab(SequenceFileDocument doc)
        {
            StepDocuments.ClickTool(mForm, "VIEW_STEP_SETTINGS_PANE");
            StepDocuments.Select(doc, 0);
            var tabs = (UltraTabControl)MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
            tabs.SelectedTab = tabs.Tabs.Cast<UltraTab>().First(t => t.Visible && t.TabPage != null && t.TabPage.GetType().Name == "StepTypeTabPageCtrl");
            Application.DoEvents();
            return (ParametricSweepSettingsPanel)MainFormHarness.Get(tabs.SelectedTab.TabPage, "mStepSettingsPanel");
        }

        // The panel's own command: its button that shows the test vectors.
        void ShowTestVectors(ParametricSweepSettingsPanel panel)
        {
            All(panel).OfType<Button>().Single(b => b.Text == "Show Test Vectors...").PerformClick();
            Application.DoEvents();
        }

        // Types a value into an idle cell of the sweep parameters (column 0 the variable, 1 the values) as the user does: the
        // first key opens the editor, the rest goes to its text box; a real key given (sent while the form's loop runs) ends the edit.
        static void EditCell(ParametricSweepParametersUserControl parameters, int row, int column, string value, string key = null)
        {
            PropertyPanelControl panel = parameters.PropertyPanelControl;
            panel.SetFocusCell(row, column);
            MainFormHarness.Call(panel, "OnKeyPress", new KeyPressEventArgs(value[0]));
            Control editor = ((PropertyPanelInputWindow)panel.ActiveInputWindow).Editor;
            (editor as TextBox ?? editor.Controls.OfType<TextBox>().Single()).SelectedText = value.Substring(1);
            if (key == null)
                panel.EndEditing(true);
            else
            {
                var loop = new ApplicationContext();
                int ticks = 0;
                using (var tool = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", "key " + key) { UseShellExecute = false }))
                using (var timer = new Timer { Interval = 100, Enabled = true })
                {
                    timer.Tick += (s, e) => { if (tool.HasExited && (panel.ActiveInputWindow == null || ++ticks > 30)) loop.ExitThread(); };
                    Application.Run(loop);
                }
                Assert.Null(panel.ActiveInputWindow);
            }
            Application.DoEvents();
        }

        // Runs the document's MainSequence to its end; returns its execution.
        Execution Run(SequenceFileDocument doc)
        {
            doc.Activate();
            var before = mForm.mApplicationManager.Executions.Cast<Execution>().ToList();
            Execution exec = null;
            StepDocuments.ClickTool(mForm, "CommandKind_RunCurrentSequence");
            Pump(() => (exec = mForm.mApplicationManager.Executions.Cast<Execution>().FirstOrDefault(e => !before.Contains(e) && e.GetSequenceFile() == doc.SequenceFile)) != null
                && exec.RunState == ExecutionRunStates.ExecRunState_Stopped);
            Application.DoEvents();
            Assert.Equal(ExecutionRunStates.ExecRunState_Stopped, exec?.RunState);
            return exec;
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

        // A run of the sweep loop runs its body once for each combination with the variables set to its values; the
        // engine's sweep messages open the step's pane, captioned with the step and the file, and add each iteration's
        // values as a row of the execution's table.
        [Fact]
        public void RunningTheSweepRunsItsBodyForEachCombinationAndAddsTheRowsToItsPane()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            Execution exec = null;
            try
            {
                exec = Run(doc);
                Assert.Equal(new[] { "low 3.3", "high 3.3", "low 5", "high 5", "low 12", "high 12" }, exec.Report.GetText().Split('\n')
                    .Where(l => l.Contains("/ Body: ")).Select(l => l.Substring(l.IndexOf("/ Body: ") + 8).Trim()).ToArray());
                Assert.Contains("MainSequence / Main / After: Done", exec.Report.GetText());
                Pump(() => Pane(doc, sweep) != null && Tables(Pane(doc, sweep)).Values.Last().Length == 6);

                DockableControlPane pane = Pane(doc, sweep);
                Assert.NotNull(pane);
                Assert.Equal("Sweep: " + System.IO.Path.GetFileName(doc.SequenceFile.Path), pane.Text);
                Dictionary<string, string[]> tables = Tables(pane);
                Assert.Equal(2, tables.Count);
                Assert.Equal(ExampleRows, tables.Values.First());
                Assert.Equal(ExampleRows, tables.Values.Last());
            }
            finally
            {
                if (exec != null)
                    CloseExecution(exec);
                CloseFile(doc);
            }
        }

        // A sweep parameter whose variable does not exist is the sweep step's error: its body does not run, the run goes on.
        [Fact]
        public void AnUnknownSweepVariableIsTheSweepStepsError()
        {
            SequenceFileDocument doc = OpenSweepFile(out _, "Locals.Vx");
            Execution exec = null;
            try
            {
                exec = Run(doc);
                string report = exec.Report.GetText();
                Assert.Contains("MainSequence / Main / Sweep: Error (", report);
                Assert.DoesNotContain("/ Body: ", report);
                Assert.Contains("MainSequence / Main / After: Done", report);
            }
            finally
            {
                if (exec != null)
                    CloseExecution(exec);
                CloseFile(doc);
            }
        }

        // A second run of the sweep (the first one's window kept open) gets a table of its own (the first is renamed to
        // tell them apart); closing the executions takes their tables away while the file stays open, and the pane shows
        // the edit-time table again, which follows later edits.
        [Fact]
        public void SecondRunKeepsItsOwnTableAndClosingTheExecutionRemovesItsTables()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            Execution first = null, second = null;
            bool closeCompleted = MainForm.GetConfigFile().CloseCompletedExecutionsOnExecutionStart;
            try
            {
                MainForm.GetConfigFile().CloseCompletedExecutionsOnExecutionStart = false;
                first = Run(doc);
                second = Run(doc);
                Pump(() => Pane(doc, sweep) != null && Tables(Pane(doc, sweep)).Count == 3 && Tables(Pane(doc, sweep)).Values.Last().Length == 6);

                DockableControlPane pane = Pane(doc, sweep);
                string[] names = Tables(pane).Keys.ToArray();
                Assert.Equal(3, names.Length);
                Assert.EndsWith("1", names[1]);
                Assert.EndsWith("2", names[2]);
                Assert.Equal(names[1].Substring(0, names[1].Length - 1), names[2].Substring(0, names[2].Length - 1));
                Assert.Equal(ExampleRows, Tables(pane)[names[1]]);
                Assert.Equal(ExampleRows, Tables(pane)[names[2]]);

                CloseExecution(first);
                CloseExecution(second);
                first = second = null;
                Assert.Same(pane, Pane(doc, sweep));
                Assert.Equal(new[] { names[0] }, Tables(pane).Keys.ToArray());
                // The edit-time table follows edits again.
                EditCell(SweepTab(doc).SweepParametersUserControl, 1, 1, "\"low\"");
                Assert.Equal(new[] { "1 3.3 \"low\"", "2 5 \"low\"", "3 12 \"low\"" }, Tables(pane)[names[0]]);
            }
            finally
            {
                MainForm.GetConfigFile().CloseCompletedExecutionsOnExecutionStart = closeCompleted;
                foreach (Execution exec in new[] { first, second })
                    if (exec != null)
                        CloseExecution(exec);
                CloseFile(doc);
            }
        }

        // The palette offers the sweep loop; its step-type tab edits its sweep parameters (an edit is undone by Undo) and
        // the tab's command shows the edit-time table of every combination of their values, which follows later edits.
        [Fact]
        public void InsertedSweepLoopsTabEditsItsParametersAndShowsTheTestVectors()
        {
            StepDocuments.ClickTool(mForm, "CommandKind_Edit_NewSequenceFile");
            var doc = (SequenceFileDocument)mForm.ActiveMdiChild;
            try
            {
                var tree = mForm.stepInsertPaneCtrl.mStepInsertCtrl.StepTypesTree;
                tree.ActiveNode = tree.Nodes.Cast<UltraTreeNode>().Single(n => (string)n.Tag == "SweepLoop");
                MainFormHarness.AnswerDialogs(() => MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Enter)));
                Step sweep = StepDocuments.MainStep(doc, 0);
                Assert.Equal("Sweep Loop", sweep.Name);

                ParametricSweepSettingsPanel panel = SweepTab(doc);
                ParametricSweepParametersUserControl parameters = panel.SweepParametersUserControl;
                var add = (Button)MainFormHarness.Get(parameters, "mAddButton");
                add.PerformClick();
                add.PerformClick();
                EditCell(parameters, 0, 0, "Locals.V");
                EditCell(parameters, 0, 1, "3.3, 5, 12");
                // Return ends an expression cell's edit, keeping its value; Escape ends it, putting the old value back.
                EditCell(parameters, 1, 0, "Locals.Mode", "Return");
                EditCell(parameters, 1, 0, "Locals.Lable", "Escape");
                EditCell(parameters, 1, 1, "\"low\", \"high\"");
                PropertyObject second = sweep.AsPropertyObject().GetPropertyObject("SweepParameters", 0).GetPropertyObjectByOffset(1, 0);
                Assert.Equal("Locals.Mode", second.GetValString("Variable", 0));
                Assert.Equal("\"low\", \"high\"", second.GetValString("Values", 0));

                ShowTestVectors(panel);
                DockableControlPane pane = Pane(doc, sweep);
                Assert.True(pane.IsDynamic);
                Assert.Equal(ExampleRows, Tables(pane).Values.Single());

                EditCell(parameters, 1, 1, "\"low\"");
                Assert.Equal(new[] { "1 3.3 \"low\"", "2 5 \"low\"", "3 12 \"low\"" }, Tables(pane).Values.Single());
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal("\"low\", \"high\"", sweep.AsPropertyObject().GetPropertyObject("SweepParameters", 0).GetPropertyObjectByOffset(1, 0).GetValString("Values", 0));
                Assert.Equal(ExampleRows, Tables(pane).Values.Single());
                // Undo goes to where the edit was made: the sweep tab's table, its row selected and the keyboard in it.
                var tabs = (UltraTabControl)MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
                Assert.Equal("StepTypeTabPageCtrl", tabs.SelectedTab.TabPage.GetType().Name);
                Assert.True(parameters.PropertyPanelControl.Focused);
                Assert.Equal(new[] { 1 }, parameters.PropertyPanelControl.SelectedRows.CreateOrderedIndexList());
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // The edit-time pane of a step: saving the file under a new name renames the pane; deleting the step closes it.
        [Fact]
        public void EditTimeTableFollowsSaveAsAndClosesWithTheStep()
        {
            SequenceFileDocument doc = OpenSweepFile(out Step sweep);
            try
            {
                ShowTestVectors(SweepTab(doc));
                DockableControlPane pane = Pane(doc, sweep);
                Assert.NotNull(pane);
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
                Assert.Equal("Body", StepDocuments.MainStep(doc, 0).Name);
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
                ShowTestVectors(SweepTab(doc));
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
