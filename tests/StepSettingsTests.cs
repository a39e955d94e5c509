using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace SeqEdit.Tests
{
    // The step settings pane: the selected steps fill it, and an edit in a panel lands on every selected step.
    [Collection("MainForm")]
    public class StepSettingsTests
    {
        readonly MainForm mForm;

        public StepSettingsTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        SequenceFileDocument OpenFileWithSteps(string fileName, params string[] names)
        {
            return StepDocuments.Open(mForm, fileName, (engine, file) =>
            {
                foreach (string name in names)
                    StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", name);
            });
        }

        // The Properties tab's category list: choosing a category shows its panel.
        object ShowCategory(string category, string field)
        {
            object tabPage = MainFormHarness.Get(mForm.StepSettingsControl, "mPropertiesTabPageControl");
            object settings = MainFormHarness.Get(tabPage, "mPropertySettingsCtrl");
            var tree = (TreeView)MainFormHarness.Get(settings, "mTreeView");
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Tag.ToString() == category);
            Application.DoEvents();
            return MainFormHarness.Get(settings, field);
        }

        // Eight selected steps: the caption names five, then "..." and the last; a comment typed in the General panel lands
        // on all eight, and one Undo takes it back from all of them.
        [Fact]
        public void SelectedStepsFillTheCaptionAndOneEditLandsOnEveryStep()
        {
            string strings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "StepSettings.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(strings));
            File.WriteAllText(strings, "[STEP_SETTINGS]\nCAPTION_WITH_STEPNAMES = \"Step Settings - %1\"\n");
            SequenceFileDocument doc = OpenFileWithSteps("Eight.seq", "A", "B", "C", "D", "E", "F", "G", "H");
            try
            {
                StepDocuments.Select(doc, 0, 1, 2, 3, 4, 5, 6, 7);
                Assert.Equal("Step Settings - A, B, C, D, E, ..., H", mForm.StepSettingsPane.Text);

                var comment = (TSTextBox)MainFormHarness.Get(ShowCategory("General", "mGeneralSettingsPanel"), "mStepCommentTextBox");
                Assert.True(comment.SetControlValue("checked twice"));
                Step[] steps = Enumerable.Range(0, 8).Select(i => StepDocuments.MainStep(doc, i)).ToArray();
                Assert.All(steps, s => Assert.Equal("checked twice", s.Comment));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(steps, s => Assert.Equal("", s.Comment));
                Assert.Equal("", comment.Text);
            }
            finally
            {
                File.Delete(strings);
                StepDocuments.Close(mForm, doc);
            }
        }

        // Six steps: five names, "..." and the sixth; five steps: all five names.
        [Fact]
        public void CaptionListsAtMostFiveNamesBeforeTheLast()
        {
            string strings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "StepSettings.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(strings));
            File.WriteAllText(strings, "[STEP_SETTINGS]\nCAPTION_WITH_STEPNAMES = \"%1\"\n");
            SequenceFileDocument doc = OpenFileWithSteps("Six.seq", "A", "B", "C", "D", "E", "F");
            try
            {
                StepDocuments.Select(doc, 0, 1, 2, 3, 4, 5);
                Assert.Equal("A, B, C, D, E, ..., F", mForm.StepSettingsPane.Text);
                ((ListView)doc.StepsList.Controls[0]).Items[doc.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, 5)].Selected = false;
                Application.DoEvents();
                Assert.Equal("A, B, C, D, E", mForm.StepSettingsPane.Text);
            }
            finally
            {
                File.Delete(strings);
                StepDocuments.Close(mForm, doc);
            }
        }

        // A precondition typed for two steps lands on both and the preview shows it; one that does not parse (a harmless
        // mistake) shows its error in the preview instead.
        [Fact]
        public void PreconditionLandsOnBothStepsAndThePreviewShowsItOrItsError()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Precondition.seq", "First", "Second");
            try
            {
                StepDocuments.Select(doc, 0, 1);
                object panel = ShowCategory("Preconditions", "mPrecondSettingsPanel");
                var expression = (TSExprTextBox)MainFormHarness.Get(panel, "mPrecondExprTextBox");
                var preview = (TextBox)MainFormHarness.Get(panel, "tsTextBox1");
                Assert.True(expression.SetControlValue("RunState.LoopIndex < 3"));
                Assert.All(new[] { 0, 1 }, i => Assert.Equal("RunState.LoopIndex < 3", StepDocuments.MainStep(doc, i).Precondition));
                Assert.Equal("RunState.LoopIndex < 3", preview.Text);
                expression.SetControlValue("RunState.LoopIndex < (3");
                Assert.Equal("Expected ')' in expression.", preview.Text);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
