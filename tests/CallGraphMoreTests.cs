using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Northwoods.Go;
using SeqEdit.SequenceCallGraph;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class CallGraphTests
    {
        // DISPLAY_HIERARCHY_FOR_SEQUENCE on Sub1 (calling b.seq's Sub2 and a sequence a.seq lacks) graphs Sub1's calls only,
        // with a node for the missing sequence and one for a call by expression; the legend names the link type present, the overview shows the same graph;
        // New Hierarchy From Node on Sub2 opens b.seq and a graph of Sub2 alone with its self-link.
        [Fact]
        public void HierarchyForSequenceLegendOverviewAndNewHierarchyFromNode()
        {
            WriteFiles("graph5-", false);
            SequenceFile a = MainForm.GetTSEngine().NewSequenceFile();
            Sequence sub1 = AddSequence(a, "Sub1");
            Call(sub1, Path("graph5-b.seq"), "Sub2");
            Call(sub1, null, "NoSuch");
            ((SequenceCallModule)Call(sub1, null, "Locals.Target").Module).SpecifyByExpression = true;
            a.Save(Path("graph5-a.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph5-a.seq")), bDoc = null;
            fileDoc.SelectNewActiveSequence(fileDoc.SequenceFile.GetSequenceByName("Sub1"));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc, "DISPLAY_HIERARCHY_FOR_SEQUENCE"), fromNode = null;
            try
            {
                GoDocument graph = ViewDocument(graphDoc, "mGraphGoView");
                Assert.Equal(new[] { "Sub1", "Sub2" }, graph.OfType<NormalNode>().Where(n => n.GetType() == typeof(NormalNode)).Select(n => n.SequenceName).OrderBy(n => n));
                Assert.Single(graph.OfType<SequenceNotFoundNode>());
                Assert.Single(graph.OfType<ByExp_NormalNode>());

                string[] legendTexts = ViewDocument(graphDoc, "mLegendGoView").OfType<GoText>().Select(t => t.Text).ToArray();
                Assert.Contains(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NORMAL"), legendTexts);
                Assert.Contains(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION"), legendTexts);
                Assert.DoesNotContain(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NEW_THREAD"), legendTexts);
                Assert.Same(graph, ViewDocument(graphDoc, "mGoOverview"));

                var view = (GoView)MainFormHarness.Get(graphDoc, "mGraphGoView");
                view.Selection.Add(graph.OfType<NormalNode>().Single(n => n.SequenceName == "Sub2"));
                var before = mForm.MdiChildren.OfType<SequenceCallGraphDocument>().ToList();
                DocTool(graphDoc, "NEW_HIERARCHY_FROM_NODE");
                bDoc = mForm.FindSequenceFileForm(Path("graph5-b.seq"));
                Assert.NotNull(bDoc);
                fromNode = Assert.Single(mForm.MdiChildren.OfType<SequenceCallGraphDocument>().Where(d => !before.Contains(d)));
                GoDocument second = ViewDocument(fromNode, "mGraphGoView");
                Assert.Equal(new[] { "Sub2" }, second.OfType<NormalNode>().Select(n => n.SequenceName));
                Assert.Contains(second.OfType<TSLabeledNormalLink>(), l => l.FromNode == l.ToNode);
            }
            finally
            {
                Close(fromNode, bDoc);
                Close(graphDoc, fileDoc);
            }
        }
    }
}
