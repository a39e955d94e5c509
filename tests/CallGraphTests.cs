using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Northwoods.Go;
using SeqEdit.SequenceCallGraph;
using Xunit;

namespace SeqEdit.Tests
{
    [Collection("MainForm")]
    public class CallGraphTests
    {
        readonly MainForm mForm;

        public CallGraphTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        static Step Call(Sequence sequence, string file, string sequenceName)
        {
            Step step = MainForm.GetTSEngine().NewStep("Sequence Adapter", "SequenceCall");
            step.Name = "Call " + sequenceName;
            var module = (SequenceCallModule)step.Module;
            module.UseCurrentFile = file == null;
            module.SequenceFilePath = file ?? "";
            module.SequenceName = sequenceName;
            sequence.InsertStep(step, sequence.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            return step;
        }

        static Sequence AddSequence(SequenceFile file, string name)
        {
            Sequence sequence = MainForm.GetTSEngine().NewSequence();
            sequence.Name = name;
            file.InsertSequence(sequence, file.NumSequences);
            return file.GetSequenceByName(name);
        }

        static string Path(string name) => System.IO.Path.Combine(MainFormHarness.EngineFolder, name);

        // Writes b.seq (Sub2 calls itself) and a.seq (MainSequence calls Sub1 twice, b.seq's Sub2 and, when asked, a missing file).
        static string WriteFiles(string prefix, bool callMissingFile)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile b = engine.NewSequenceFile();
            Sequence sub2 = AddSequence(b, "Sub2");
            Call(sub2, null, "Sub2");
            b.Save(Path(prefix + "b.seq"));

            SequenceFile a = engine.NewSequenceFile();
            AddSequence(a, "Sub1");
            Sequence main = a.GetSequenceByName("MainSequence");
            Call(main, null, "Sub1");
            Call(main, null, "Sub1");
            Call(main, Path(prefix + "b.seq"), "Sub2");
            if (callMissingFile)
                Call(main, Path(prefix + "missing.seq"), "Gone");
            a.Save(Path(prefix + "a.seq"));
            return Path(prefix + "a.seq");
        }

        SequenceCallGraphDocument ShowHierarchy(SequenceFileDocument fileDoc)
        {
            fileDoc.Activate();
            System.Windows.Forms.Application.DoEvents();
            var before = mForm.MdiChildren.OfType<SequenceCallGraphDocument>().ToList();
            ToolBase tool = mForm.toolbarsMgr.Tools.Exists("DISPLAY_HIERARCHY_VIEW") ? mForm.toolbarsMgr.Tools["DISPLAY_HIERARCHY_VIEW"] : new ButtonTool("DISPLAY_HIERARCHY_VIEW");
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
            System.Windows.Forms.Application.DoEvents();
            // The graph opens in a window of its own (another window may be brought to the front after it).
            return Assert.Single(mForm.MdiChildren.OfType<SequenceCallGraphDocument>().Where(d => d.Visible && !before.Contains(d)));
        }

        static GoDocument ViewDocument(SequenceCallGraphDocument graphDoc, string view)
        {
            return ((GoView)MainFormHarness.Get(graphDoc, view)).Document;
        }

        void Close(SequenceCallGraphDocument graphDoc, SequenceFileDocument fileDoc)
        {
            graphDoc.Close();
            fileDoc.Close();
            System.Windows.Forms.Application.DoEvents();
        }

        // DISPLAY_HIERARCHY_VIEW on a.seq: one node per sequence, the two calls of Sub1 on one link labelled 2, a self-link
        // on Sub2, both files in the legend, MainSequence the only root.
        [Fact]
        public void HierarchyViewShowsNodesCountedLinksSelfLinkLegendAndRoot()
        {
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph1-", false));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                GoDocument graph = ViewDocument(graphDoc, "mGraphGoView");
                List<NormalNode> nodes = graph.OfType<NormalNode>().ToList();
                Assert.Equal(new[] { "MainSequence", "Sub1", "Sub2" }, nodes.Select(n => n.SequenceName).OrderBy(n => n));
                List<TSLabeledNormalLink> links = graph.OfType<TSLabeledNormalLink>().ToList();
                TSLabeledNormalLink toSub1 = links.Single(l => ((NormalNode)l.ToNode).SequenceName == "Sub1");
                Assert.Equal("MainSequence", ((NormalNode)toSub1.FromNode).SequenceName);
                Assert.Equal("2", ((GoText)toSub1.MidLabel).Text);
                Assert.Contains(links, l => l.FromNode == l.ToNode && ((NormalNode)l.FromNode).SequenceName == "Sub2");

                string[] legendTexts = ViewDocument(graphDoc, "mLegendGoView").OfType<GoText>().Select(t => t.Text).ToArray();
                Assert.Contains("graph1-a.seq", legendTexts);
                Assert.Contains("graph1-b.seq", legendTexts);

                object updater = MainFormHarness.Get(graphDoc, "mSeqCallGraphUpdater");
                var roots = (List<NormalNode>)MainFormHarness.Get(updater, "mPossibleRootNodes");
                Assert.Equal(new[] { "MainSequence" }, roots.Select(n => n.SequenceName));
            }
            finally
            {
                Close(graphDoc, fileDoc);
            }
        }

        // A file without sequences has nothing to draw: the graph holds only the message that says so.
        [Fact]
        public void FileWithoutSequencesShowsItsMessageInsteadOfNodes()
        {
            SequenceFile empty = MainForm.GetTSEngine().NewSequenceFile();
            empty.RemoveSequence(0);
            empty.Save(Path("graph3-empty.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph3-empty.seq"));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                GoObject only = Assert.Single(ViewDocument(graphDoc, "mGraphGoView"));
                Assert.Equal(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_HAS_NO_SEQUENCES"), Assert.IsType<GoText>(only).Text);
            }
            finally
            {
                Close(graphDoc, fileDoc);
            }
        }
    }
}
