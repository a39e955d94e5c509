using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Xunit;

namespace SeqEdit.Tests
{
    [Collection("MainForm")]
    public class AnalyzerTests
    {
        readonly MainForm mForm;

        public AnalyzerTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        static string Path(string name) => System.IO.Path.Combine(MainFormHarness.EngineFolder, name);

        static void Call(Sequence sequence, string stepName, string file, string sequenceName)
        {
            Step step = MainForm.GetTSEngine().NewStep("Sequence Adapter", "SequenceCall");
            step.Name = stepName;
            var module = (SequenceCallModule)step.Module;
            module.UseCurrentFile = file == null;
            module.SequenceFilePath = file ?? "";
            module.SequenceName = sequenceName;
            sequence.InsertStep(step, sequence.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
        }

        void Tool(string key, bool pump = true)
        {
            ToolBase tool = mForm.toolbarsMgr.Tools.Exists(key) ? mForm.toolbarsMgr.Tools[key] : new ButtonTool(key);
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
            if (pump) Application.DoEvents();
        }

        // Runs the action while a timer gives file dialogs the path and answers message boxes; returns the boxes' texts.
        static List<string> Answer(Action action, string path = null, string answer = "OK") => MainFormHarness.AnswerDialogs(action, answer, path);

        // Opens the file, clicks its window's ANALYZER_START_ANALYSIS button where it is drawn, beside the Run button that
        // shows an entry point, and waits for the analysis to end; returns the rows of the analyzer pane's tab
        // for the file (severity, message, file, sequence, step, rule); then runs open on the list and the file's window
        // before the window is closed.
        ListViewItem[] Analyze(SequenceFile file, string name, Action<ListView, SequenceFileDocument> open = null)
        {
            file.Save(Path(name));
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(Path(name));
            try
            {
                doc.Activate();
                Application.DoEvents();
                var strip = (ToolStrip)doc.Controls.Find("SEQUENCE_FILE_TOOLBAR", true).Single();
                ToolStripItem button = strip.Items["ANALYZER_START_ANALYSIS"];
                Assert.Same(button, strip.GetItemAt(button.Bounds.X + 20, button.Bounds.Y + button.Height / 2));
                button.PerformClick();
                Application.DoEvents();
                var manager = (AnalyzerUI.AnalyzerUIManager)MainFormHarness.Call(mForm.AnalyzerPane, "GetAnalyzerManagerForDocument", doc);
                Assert.NotNull(manager);
                for (DateTime end = DateTime.Now.AddSeconds(20); manager.IsAnalyzing && DateTime.Now < end;)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.False(manager.IsAnalyzing);
                ListView list = manager.MessagesControl.Controls.OfType<ListView>().Single();
                open?.Invoke(list, doc);
                return list.Items.Cast<ListViewItem>().ToArray();
            }
            finally
            {
                doc.Close();
                Application.DoEvents();
            }
        }

        // A sequence call to a file that doesn't exist: the analysis lists one error, and it names the step.
        [Fact]
        public void AnalysisOfACallToAMissingFileListsOneErrorNamingTheStep()
        {
            SequenceFile file = MainForm.GetTSEngine().NewSequenceFile();
            Call(file.GetSequenceByName("MainSequence"), "Call Nowhere", Path("analyzer-missing.seq"), "MainSequence");
            ListViewItem[] rows = Analyze(file, "analyzer1.seq");
            ListViewItem error = Assert.Single(rows, r => r.SubItems[0].Text == "Error");
            Assert.Contains("Call Nowhere", error.SubItems[1].Text);
            Assert.Equal("Call Nowhere", error.SubItems[4].Text);
        }

        // Calls that resolve (in the file, in another file) are not errors; a call to a sequence that the called file (another,
        // this one) doesn't hold is, and names the missing sequence. Double-clicking an error shows its sequence with its step selected.
        [Fact]
        public void OnlyCallsThatDoNotResolveAreErrors()
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile other = engine.NewSequenceFile();
            other.Save(Path("analyzer-other.seq"));
            SequenceFile file = engine.NewSequenceFile();
            Sequence sub = engine.NewSequence();
            sub.Name = "Sub";
            file.InsertSequence(sub, 1);
            Call(file.GetSequenceByName("Sub"), "Call Other", Path("analyzer-other.seq"), "MainSequence");
            Call(file.GetSequenceByName("Sub"), "Call Missing", null, "Absent");
            Sequence main = file.GetSequenceByName("MainSequence");
            Call(main, "Call Sub", null, "Sub");
            Call(main, "Call Absent", Path("analyzer-other.seq"), "Absent");
            ListViewItem[] errors = Analyze(file, "analyzer2.seq", (list, doc) =>
            {
                list.Items.Cast<ListViewItem>().Single(r => r.SubItems[4].Text == "Call Missing").Selected = true;
                Assert.Empty(Answer(() => MainFormHarness.Call(list, "OnDoubleClick", EventArgs.Empty)));
                Assert.Equal("Sub", doc.mSeqFileMgr.Sequence.Name);
                Assert.Equal("Call Missing", Assert.Single(doc.mSeqFileMgr.SelectedSteps.Cast<Step>()).Name);
            }).Where(r => r.SubItems[0].Text == "Error").ToArray();
            Assert.Equal(new[] { "Call Absent", "Call Missing" }, errors.Select(r => r.SubItems[4].Text));
            Assert.All(errors, error => Assert.Contains("'Absent'", error.SubItems[1].Text));
        }

        // A new project takes a file through its Files pane's Add button; Save As writes it under the chosen name, which
        // the configuration keeps as the current project; changed on disk by someone else, it is reloaded once the
        // user agrees, and the Files pane shows the file added there. A project opened from the menu becomes the
        // configuration's current project too.
        [Fact]
        public void AnalyzerProjectIsSavedAsAndReloadedWhenChangedOnDisk()
        {
            Engine engine = MainForm.GetTSEngine();
            string first = Path("analyzer-p1.seq"), second = Path("analyzer-p2.seq"), project = Path("saved.tsaproj");
            engine.NewSequenceFile().Save(first);
            engine.NewSequenceFile().Save(second);
            string current = MainForm.GetConfigFile().CurrentAnalyzerProject;
            Tool("NEW_ANALYZER_PROJECT");
            AnalyzerDocument doc = Assert.IsType<AnalyzerDocument>(mForm.ActiveMdiChild);
            try
            {
                Tool("VIEW_ANALYZER_DOCUMENT_FILES_PANE");
                Func<string[]> files = () => doc.AnalyzerManager.FilesControl.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Empty(Answer(() => ((Button)MainFormHarness.Get(doc.AnalyzerManager.FilesControl, "mAddButton")).PerformClick(), first));
                Assert.Equal(new[] { first }, files());
                Assert.True(doc.FileHolder.IsModified);

                Assert.Empty(Answer(() => Tool("SAVE_AS_CURRENT"), project));
                Assert.True(File.Exists(project));
                Assert.False(doc.FileHolder.IsModified);
                Assert.Equal("saved", doc.FileHolder.DisplayName);
                Assert.Equal(project, MainForm.GetConfigFile().CurrentAnalyzerProject);

                var changed = AnalyzerUI.Utilities.Analyzer.ReadProject(project);
                Assert.Equal(new[] { first }, changed.Files);
                changed.Files.Add(second);
                AnalyzerUI.Utilities.Analyzer.WriteProject(changed, project);
                // Written later than the save (file times may be too coarse to tell two writes this close apart).
                File.SetLastWriteTimeUtc(project, DateTime.UtcNow.AddMinutes(1));
                string prompt = Assert.Single(Answer(() => mForm.CheckToLoadModifiedDiskFiles(), null, "Yes"));
                Assert.Contains(MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE"), prompt);
                Assert.Equal(new[] { first, second }, files());
                // Asked once: unchanged since, the file is not offered again.
                Assert.Empty(Answer(() => mForm.CheckToLoadModifiedDiskFiles(), null, "Yes"));

                string lab = Path("lab.tsaproj");
                File.Copy(project, lab);
                Assert.Empty(Answer(() => Tool("OPEN_ANALYZER_PROJECT"), lab));
                Assert.Equal(lab, doc.AnalyzerManager.Project.Path);
                Assert.Equal(lab, MainForm.GetConfigFile().CurrentAnalyzerProject);
            }
            finally
            {
                doc.Close();
                Application.DoEvents();
                MainForm.GetConfigFile().CurrentAnalyzerProject = current;
            }
        }

        // Runs the action while a timer hands the first open dialog of type T to drive (which closes it).
        static void WithDialog<T>(Action action, Action<T> drive) where T : Form
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (dialog != null)
                    {
                        timer.Stop();
                        drive(dialog);
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }
        }

        static void Click(Form dialog, string button)
        {
            ((Button)MainFormHarness.Get(dialog, button)).PerformClick();
        }

        // ANALYZER_SETTINGS: Cancel keeps the settings, OK with Analyze Before Running checked turns the check on and the
        // tool shows it. Then running a file whose analysis finds an error brings up the errors dialog: View Errors
        // stops the run and selects the error in the analyzer pane, Continue runs the file.
        [Fact]
        public void AnalyzeBeforeRunningFromTheSettingsDialogStopsOrContinuesTheRun()
        {
            bool analyzeBefore = MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting;
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence sub = engine.NewSequence();
            sub.Name = "NeverCalled";
            file.InsertSequence(sub, 1);
            Call(file.GetSequenceByName("NeverCalled"), "Call Nowhere", Path("analyzer-gone.seq"), "MainSequence");
            file.Save(Path("analyzer-run.seq"));
            SequenceFileDocument doc = null;
            ExecutionDocument exe = null;
            try
            {
                MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting = false;
                WithDialog<AnalyzerPaneSettingsDialog>(() => Tool("ANALYZER_SETTINGS"), d =>
                {
                    ((CheckBox)MainFormHarness.Get(d, "mAnalyzeBeforeRunningCheckBox")).Checked = true;
                    Click(d, "mCancelButton");
                });
                Assert.False(MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting);
                WithDialog<AnalyzerPaneSettingsDialog>(() => Tool("ANALYZER_SETTINGS"), d =>
                {
                    ((CheckBox)MainFormHarness.Get(d, "mAnalyzeBeforeRunningCheckBox")).Checked = true;
                    Click(d, "mOKButton");
                });
                Assert.True(MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting);
                Assert.True(((StateButtonTool)mForm.toolbarsMgr.Tools["ANALYZER_ANALYZE_BEFORE_RUNNING"]).Checked);

                doc = mForm.OpenSequenceFileDoc(Path("analyzer-run.seq"));
                doc.Activate();
                Application.DoEvents();
                Func<ExecutionDocument> execution = () => mForm.MdiChildren.OfType<ExecutionDocument>().FirstOrDefault(d => d.Visible && d.mExecutionViewManager.Execution != null && d.mExecutionViewManager.Execution.GetSequenceFile() == doc.SequenceFile);
                WithDialog<AnalysisErrorsBeforeRunningDialog>(() => Tool("CommandKind_RunCurrentSequence"), d => Click(d, "mViewErrorsButton"));
                for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end;)
                    Application.DoEvents();
                Assert.Null(execution());
                var manager = (AnalyzerUI.AnalyzerUIManager)MainFormHarness.Call(mForm.AnalyzerPane, "GetAnalyzerManagerForDocument", doc);
                ListViewItem selected = Assert.Single(manager.MessagesControl.Controls.OfType<ListView>().Single().SelectedItems.Cast<ListViewItem>());
                Assert.Equal("Call Nowhere", selected.SubItems[4].Text);

                doc.Activate();
                WithDialog<AnalysisErrorsBeforeRunningDialog>(() => Tool("CommandKind_RunCurrentSequence"), d => Click(d, "mContinueExecutingButton"));
                for (DateTime end = DateTime.Now.AddSeconds(10); (exe = execution()) == null || exe.mExecutionViewManager.Execution.RunState != ExecutionRunStates.ExecRunState_Stopped;)
                {
                    Assert.True(DateTime.Now < end, "the run did not end");
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
            finally
            {
                MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting = analyzeBefore;
                mForm.RefreshAnalyzeBeforeRunningToolButton();
                exe?.Close();
                doc?.Close();
                Application.DoEvents();
            }
        }

        // ANALYZER_STOP_ANALYSIS right after ANALYZER_START_ANALYSIS ends the running analysis of the active file, and the
        // file's tab in the analyzer pane says it was stopped.
        [Fact]
        public void StopAnalysisEndsTheRunningAnalysis()
        {
            SequenceFile file = MainForm.GetTSEngine().NewSequenceFile();
            Call(file.GetSequenceByName("MainSequence"), "Call Nowhere", Path("analyzer-stop-missing.seq"), "MainSequence");
            file.Save(Path("analyzer-stop.seq"));
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(Path("analyzer-stop.seq"));
            try
            {
                doc.Activate();
                Application.DoEvents();
                // No events between start and stop: on a busy machine the timer's ticks could finish the analysis.
                Tool("ANALYZER_START_ANALYSIS", false);
                var manager = (AnalyzerUI.AnalyzerUIManager)MainFormHarness.Call(mForm.AnalyzerPane, "GetAnalyzerManagerForDocument", doc);
                Assert.True(manager.IsAnalyzing);
                Tool("ANALYZER_STOP_ANALYSIS");
                for (DateTime end = DateTime.Now.AddSeconds(5); manager.IsAnalyzing && DateTime.Now < end;)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.False(manager.IsAnalyzing);
                Assert.StartsWith("Analysis stopped", manager.StatusText);
            }
            finally
            {
                doc.Close();
                Application.DoEvents();
            }
        }

        // ANALYZER_RULE_EDITOR opens the rule editor listing the system rules (Cancel closes it); SHOW_ANALYZER shows the
        // analyzer document of the current project.
        [Fact]
        public void RuleEditorAndShowAnalyzerOpenFromTheirTools()
        {
            int rules = -1;
            WithDialog<AnalyzerUI.RuleEditor.EditSystemRulesDialog>(() => Tool("ANALYZER_RULE_EDITOR"), d =>
            {
                rules = ((ListView)MainFormHarness.Get(d, "mList")).Items.Count;
                d.DialogResult = DialogResult.Cancel;
            });
            Assert.Equal(AnalyzerUI.Utilities.Analyzer.SystemRules.Rules.Count(), rules);
            Assert.True(rules > 0);
            Assert.Empty(Application.OpenForms.OfType<AnalyzerUI.RuleEditor.EditSystemRulesDialog>());

            string current = MainForm.GetConfigFile().CurrentAnalyzerProject;
            AnalyzerDocument doc = null;
            try
            {
                Assert.Empty(Answer(() => Tool("SHOW_ANALYZER")));
                doc = Assert.IsType<AnalyzerDocument>(mForm.ActiveMdiChild);
                Assert.True(doc.Visible);
            }
            finally
            {
                doc?.Close();
                Application.DoEvents();
                MainForm.GetConfigFile().CurrentAnalyzerProject = current;
            }
        }

        // NEW_ANALYZER_PROJECT makes the analyzer document and shows it with its Rules, Options and Files panes.
        [Fact]
        public void NewAnalyzerProjectShowsTheAnalyzerDocument()
        {
            MainFormHarness.WaitForDelayedActivation(mForm);
            Tool("NEW_ANALYZER_PROJECT");
            AnalyzerDocument doc = Assert.IsType<AnalyzerDocument>(mForm.ActiveMdiChild);
            try
            {
                Assert.True(doc.Visible);
                Assert.Equal(3, doc.DockManager.ControlPanes.Count);
                foreach (Control pane in new Control[] { doc.AnalyzerManager.RulesControl, doc.AnalyzerManager.OptionsControl, doc.AnalyzerManager.FilesControl })
                    Assert.Contains(doc.DockManager.ControlPanes.Cast<DockableControlPane>(), p => p.Control == pane.Parent);
            }
            finally
            {
                doc.Close();
                Application.DoEvents();
            }
        }
    }
}
