using System;
using System.Linq;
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

        void Tool(string key)
        {
            ToolBase tool = mForm.toolbarsMgr.Tools.Exists(key) ? mForm.toolbarsMgr.Tools[key] : new ButtonTool(key);
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
            Application.DoEvents();
        }

        // Opens the file, runs ANALYZER_START_ANALYSIS on it and waits for the analysis to end; returns the rows of the
        // analyzer pane's tab for the file (severity, message, file, sequence, step, rule).
        ListViewItem[] Analyze(SequenceFile file, string name)
        {
            file.Save(Path(name));
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(Path(name));
            try
            {
                doc.Activate();
                Application.DoEvents();
                Tool("ANALYZER_START_ANALYSIS");
                var manager = (AnalyzerUI.AnalyzerUIManager)MainFormHarness.Call(mForm.AnalyzerPane, "GetAnalyzerManagerForDocument", doc);
                Assert.NotNull(manager);
                for (DateTime end = DateTime.Now.AddSeconds(20); manager.IsAnalyzing && DateTime.Now < end;)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.False(manager.IsAnalyzing);
                ListView list = manager.MessagesControl.Controls.OfType<ListView>().Single();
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

        // Calls that resolve (in the file, in another file) are not errors; a call to a sequence that the called file
        // doesn't hold is, and names the missing sequence.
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
            Sequence main = file.GetSequenceByName("MainSequence");
            Call(main, "Call Sub", null, "Sub");
            Call(main, "Call Absent", Path("analyzer-other.seq"), "Absent");
            ListViewItem[] errors = Analyze(file, "analyzer2.seq").Where(r => r.SubItems[0].Text == "Error").ToArray();
            ListViewItem error = Assert.Single(errors);
            Assert.Equal("Call Absent", error.SubItems[4].Text);
            Assert.Contains("'Absent'", error.SubItems[1].Text);
        }

        // NEW_ANALYZER_PROJECT makes the analyzer document and shows it with its Rules, Options and Files panes.
        [Fact]
        public void NewAnalyzerProjectShowsTheAnalyzerDocument()
        {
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
