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
    public partial class StepSettingsTests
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
            StepDocuments.ClickTool(mForm, "VIEW_STEP_SETTINGS_PANE");
            object tabPage = MainFormHarness.Get(mForm.StepSettingsControl, "mPropertiesTabPageControl");
            object tabs = MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
            tabs.GetType().GetProperty("SelectedTab").SetValue(tabs, tabPage.GetType().GetProperty("Tab").GetValue(tabPage));
            object settings = MainFormHarness.Get(tabPage, "mPropertySettingsCtrl");
            var tree = (TreeView)MainFormHarness.Get(settings, "mTreeView");
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Tag.ToString() == category);
            Application.DoEvents();
            return MainFormHarness.Get(settings, field);
        }

        // Eight selected steps: the caption names five, then "..." and the last; a comment typed in the General panel lands
        // on all eight, and one Undo takes it back from all of them, which stay selected.
        [Fact]
        public void SelectedStepsFillTheCaptionAndOneEditLandsOnEveryStep()
        {
            string strings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "StepSettings.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(strings));
            File.WriteAllText(strings, "[STEP_SETTINGS]\nCAPTION_WITH_STEPNAMES = \"Step Settings - %1\"\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Eight.seq", (engine, file) =>
            {
                foreach (string name in new[] { "A", "B", "C", "D", "E", "F", "G", "H" })
                    StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", name);
                file.GetSequence(0).InsertStep(engine.NewStep("", "Action"), 0, StepGroups.StepGroup_Setup);
            });
            Step warm = doc.SequenceFile.GetSequence(0).GetStep(0, StepGroups.StepGroup_Setup);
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
                Assert.Equal("Step Settings - A, B, C, D, E, ..., H", mForm.StepSettingsPane.Text);

                // With a Setup step among them and another step selected since, Undo selects the steps of both groups.
                var list = (ListView)doc.StepsList.Controls[0];
                list.Items[doc.StepsList.StepToItemIndex(StepGroups.StepGroup_Setup, 0)].Selected = true;
                Application.DoEvents();
                Assert.True(comment.SetControlValue("both groups"));
                list.SelectedItems.Clear();
                StepDocuments.Select(doc, 0);
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal("", warm.Comment);
                Assert.Equal(9, doc.mSeqFileMgr.SelectedSteps.Count);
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

        // The Run Options panel: a load option that differs from the file's shows the error icon beside the box, the
        // file's own option clears it; the choice lands on both steps and one Undo takes it back.
        [Fact]
        public void RunOptionsShowTheErrorIconWhenTheStepsLoadOptionDiffersFromTheFiles()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "RunOptions.seq", (engine, file) =>
            {
                file.ModuleLoadOption = ModuleLoadOptions.mlPreloadWhenOpened;
                file.ModuleUnloadOption = ModuleUnloadOptions.muUnloadWhenClosed;
                StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", "First");
                StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", "Second");
            });
            try
            {
                StepDocuments.Select(doc, 0, 1);
                object panel = ShowCategory("RunOptions", "mRunSettingsPanel");
                var load = (TSComboBox)MainFormHarness.Get(panel, "mLoadOptionComboBox");
                var unload = (TSComboBox)MainFormHarness.Get(panel, "mUnloadOptionComboBox");
                var errors = (ErrorProvider)MainFormHarness.Get(panel, "mErrorProvider");
                Assert.NotEqual("", errors.GetError(load));
                Assert.NotEqual("", errors.GetError(unload));

                Assert.True(load.SetControlValue(ModuleLoadOptions.mlPreloadWhenOpened));
                Assert.All(new[] { 0, 1 }, i => Assert.Equal(ModuleLoadOptions.mlPreloadWhenOpened, StepDocuments.MainStep(doc, i).ModuleLoadOption));
                Assert.Equal("", errors.GetError(load));
                Assert.True(unload.SetControlValue(ModuleUnloadOptions.muUnloadWhenClosed));
                Assert.Equal("", errors.GetError(unload));

                Assert.True(load.SetControlValue(ModuleLoadOptions.mlLoadDynamic));
                Assert.NotEqual("", errors.GetError(load));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(new[] { 0, 1 }, i => Assert.Equal(ModuleLoadOptions.mlPreloadWhenOpened, StepDocuments.MainStep(doc, i).ModuleLoadOption));
                Assert.Equal("", errors.GetError(load));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // The Looping panel: a fixed count and a pass/fail count write their four expressions on both steps; a pass/fail
        // count above the maximum number of loops shows its error, a larger maximum clears it.
        [Fact]
        public void LoopTypesWriteTheirExpressionsAndACountAboveTheMaximumShowsItsError()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Loop.seq", "First", "Second");
            try
            {
                StepDocuments.Select(doc, 0, 1);
                object panel = ShowCategory("LoopOptions", "mLoopSettingsPanel");
                var loopType = (TSComboBox)MainFormHarness.Get(panel, "mLoopTypeComboBox");
                Assert.True(loopType.SetControlValue("FixedNumLoops"));
                object fixedLoops = MainFormHarness.Get(panel, "mFixedNumLoopsCtrl");
                Assert.True(((TSTextBox)MainFormHarness.Get(fixedLoops, "mNumLoopsTextBox")).SetControlValue(5));
                Assert.All(new[] { 0, 1 }, i =>
                {
                    Step step = StepDocuments.MainStep(doc, i);
                    Assert.Equal("RunState.LoopIndex = 0", step.LoopInitExpression);
                    Assert.Equal("RunState.LoopIndex += 1", step.LoopIncExpression);
                    Assert.Equal("RunState.LoopIndex < 5", step.LoopWhileExpression);
                    Assert.Equal("RunState.LoopNumPassed / RunState.LoopNumIterations < 1 ? \"Failed\" : \"Passed\"", step.LoopStatusExpression);
                });

                Assert.True(loopType.SetControlValue("PassFailCount"));
                object passFail = MainFormHarness.Get(panel, "mPassFailCountLoopCtrl");
                var count = (TSTextBox)MainFormHarness.Get(passFail, "mNumberOfLoopsTextBox");
                Assert.True(count.SetControlValue(3));
                Assert.All(new[] { 0, 1 }, i =>
                {
                    Step step = StepDocuments.MainStep(doc, i);
                    Assert.Equal("RunState.LoopIndex = 0", step.LoopInitExpression);
                    Assert.Equal("RunState.LoopIndex < 100 && RunState.LoopNumPassed < 3", step.LoopWhileExpression);
                    Assert.Equal("RunState.LoopNumPassed >= 3 ? \"Passed\" : \"Failed\"", step.LoopStatusExpression);
                });

                var maximum = (TSTextBox)MainFormHarness.Get(passFail, "mMaxNumLoopsTextBox");
                var errors = (ErrorProvider)MainFormHarness.Get(passFail, "mOldErrorProvider");
                Assert.True(maximum.SetControlValue(2));
                Assert.Equal("RunState.LoopIndex < 2 && RunState.LoopNumPassed < 3", StepDocuments.MainStep(doc, 1).LoopWhileExpression);
                Assert.NotEqual("", errors.GetError(count));
                Assert.True(maximum.SetControlValue(50));
                Assert.Equal("", errors.GetError(count));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // The Post Actions panel: a custom condition moves the pass and fail actions to the true and false actions under
        // a condition that is true unless the step failed; "Goto" a step and "Callback" a sequence store their targets
        // on both steps and show their target boxes.
        [Fact]
        public void PostActionsCustomConditionGotoAStepAndCallbackASequence()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "PostActions.seq", (engine, file) =>
            {
                file.InsertSequence(new Sequence { Name = "Cleanup Handler" }, 1);
                foreach (string name in new[] { "First", "Second", "Target" })
                    StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", name);
            });
            try
            {
                StepDocuments.Select(doc, 0, 1);
                object panel = ShowCategory("PostActions", "mPostActionSettingsPanel");
                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mCustomConditionCheckBox")).SetControlValue(true));
                // The condition the box starts with keeps the step's behaviour: true (the former pass action) when the
                // step passed, false (the former fail action) when it failed.
                PropertyObject context = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                Func<int, string, bool> condition = (i, status) =>
                {
                    context.SetValString("Step.Result.Status", 1, status);
                    return context.Evaluate(StepDocuments.MainStep(doc, i).CustomActionExpression).GetValBoolean("", 0);
                };
                Assert.All(new[] { 0, 1 }, i => Assert.True(condition(i, "Passed") && !condition(i, "Failed")));
                Assert.True(((TSExprTextBox)MainFormHarness.Get(panel, "mCustomExpressionTextBox")).SetControlValue("RunState.LoopIndex > 1"));
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mCustomTrueActionComboBox")).SetControlValue("Goto"));
                var gotoTarget = (TSComboBox)MainFormHarness.Get(panel, "mCustomTrueGotoTargetComboBox");
                Assert.True(gotoTarget.Visible);
                Assert.True(gotoTarget.SetControlValue("Target"));
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mCustomFalseActionComboBox")).SetControlValue("Cback"));
                var callback = (TSExprTextBox)MainFormHarness.Get(panel, "mCustomFalseGotoSequenceExprTextBox");
                Assert.True(callback.Visible);
                Assert.True(callback.SetControlValue("\"Cleanup Handler\""));
                Assert.True(((Control)MainFormHarness.Get(panel, "mCustomTrueGroupBox")).Visible);
                Assert.False(((Control)MainFormHarness.Get(panel, "mPassGroupBox")).Visible);
                Assert.All(new[] { 0, 1 }, i =>
                {
                    Step step = StepDocuments.MainStep(doc, i);
                    Assert.Equal("RunState.LoopIndex > 1", step.CustomActionExpression);
                    Assert.Equal("Goto", step.CustomTrueAction);
                    Assert.Equal("Target", step.CustomTrueActionTargetByExpr);
                    Assert.Equal("Cback", step.CustomFalseAction);
                    Assert.Equal("\"Cleanup Handler\"", step.CustomFalseActionTargetByExpr);
                    Assert.Equal("Next", step.PassAction);
                });
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(new[] { 0, 1 }, i => Assert.Equal("", StepDocuments.MainStep(doc, i).CustomFalseActionTargetByExpr));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // The Requirements panel: text pasted in (plain and "(cf. ...)" references, comma separated) becomes requirement
        // links on both steps; one Undo takes them back.
        [Fact]
        public void RequirementsPastedLandOnBothStepsAndOneUndoTakesThemBack()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Requirements.seq", "First", "Second");
            try
            {
                StepDocuments.Select(doc, 0, 1);
                var requirements = (RequirementsPropertyControl)MainFormHarness.Get(ShowCategory("Requirements", "mRequirementsSettingsPanel"), "mPropertyControl");
                requirements.InsertData(new DataObject(DataFormats.Text, "REQ-7, (cf. SPEC-2)"), 0, "Insert");
                Assert.All(new[] { 0, 1 }, i =>
                {
                    PropertyObject links = StepDocuments.MainStep(doc, i).Requirements.GetPropertyObject("Links", 0);
                    Assert.Equal(2, links.GetNumElements());
                    Assert.Equal("REQ-7", links.GetValStringByOffset(0, 0));
                    Assert.Equal("SPEC-2", links.GetValStringByOffset(1, 0));
                });
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(new[] { 0, 1 }, i => Assert.Equal(0, StepDocuments.MainStep(doc, i).Requirements.GetPropertyObject("Links", 0).GetNumElements()));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // The Additional Results panel: the add button gives both steps a custom result, the remove button takes the
        // selected one away again, and one Undo puts it back on both.
        [Fact]
        public void AdditionalResultsAddAndRemoveOnBothSteps()
        {
            SequenceFileDocument doc = OpenFileWithSteps("Results.seq", "First", "Second");
            try
            {
                StepDocuments.Select(doc, 0, 1);
                object editor = MainFormHarness.Get(ShowCategory("AdditionalResults", "mAdditionalResultsSettingsPanel"), "mAdditionalResultsUserControl");
                ((Button)MainFormHarness.Get(editor, "mAddButton")).PerformClick();
                Application.DoEvents();
                Assert.All(new[] { 0, 1 }, i =>
                {
                    PropertyObject results = StepDocuments.MainStep(doc, i).AsPropertyObject().GetPropertyObject(AdditionalResultsUserControl.CustomResultsLookupString, 0);
                    Assert.Equal(1, results.GetNumElements());
                    Assert.Equal("\"Result\"", results.GetPropertyObjectByOffset(0, 0).GetValString("Name", 0));
                });
                var remove = (Button)MainFormHarness.Get(editor, "mRemoveButton");
                Assert.True(remove.Enabled);
                remove.PerformClick();
                Application.DoEvents();
                Assert.All(new[] { 0, 1 }, i => Assert.Equal(0, StepDocuments.MainStep(doc, i).AsPropertyObject().GetPropertyObject(AdditionalResultsUserControl.CustomResultsLookupString, 0).GetNumElements()));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(new[] { 0, 1 }, i => Assert.Equal(1, StepDocuments.MainStep(doc, i).AsPropertyObject().GetPropertyObject(AdditionalResultsUserControl.CustomResultsLookupString, 0).GetNumElements()));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found && match(found))
                    return found;
                T inner = Find(child, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        // A step type dragged from the insertion palette with real mouse input and dropped on a row of the steps list is
        // inserted at that row, selected, as one undo item; the pane turns from the tab chosen before to the new step's own
        // tab, as on an insert.
        [Fact]
        public void StepTypeDroppedOnTheStepsListIsInsertedAtTheRowWithItsTab()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Drop.seq", (engine, file) =>
            {
                StepDocuments.AddStep(engine, file.GetSequence(0), "", "Wait", "A");
                StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", "B");
            });
            var palette = mForm.stepInsertPaneCtrl.mStepInsertCtrl;
            try
            {
                StepDocuments.ClickTool(mForm, "VIEW_STEP_SETTINGS_PANE");
                StepDocuments.Select(doc, 0);
                // The Properties tab, chosen as the user chooses it.
                var tabs = (Infragistics.Win.UltraWinTabControl.UltraTabControl)MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
                tabs.SelectedTab = tabs.Tabs.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().First(t => t.Text == "PROPERTIES_TAB");
                MainFormHarness.Call(mForm, "OnViewDockablePane", mForm.stepInsertPaneCtrl);
                Application.DoEvents();
                var list = (ListView)doc.StepsList.Controls[0];
                ListViewItem item = list.Items[doc.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, 1)];
                item.EnsureVisible();
                System.Drawing.Rectangle row = item.Bounds;
                System.Drawing.Point at = list.PointToScreen(new System.Drawing.Point(row.X + 5, row.Y + row.Height / 2));
                var node = palette.StepTypesTree.Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>().First(n => (string)n.Tag == "Wait");
                System.Drawing.Point from = palette.StepTypesTree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 5, node.Bounds.Y + node.Bounds.Height / 2));
                // A real drag: a quick first move leaves the pressed node by more than a row before the drag starts.
                using (var xdotool = System.Diagnostics.Process.Start("xdotool", $"mousemove {from.X} {from.Y} mousedown 1 sleep 0.2 mousemove {from.X} {from.Y + 29} sleep 0.3 mousemove {at.X} {at.Y} sleep 0.3 mousemove {at.X + 2} {at.Y} sleep 0.3 mouseup 1"))
                    while (!xdotool.HasExited)
                        Application.DoEvents();
                Application.DoEvents();

                Sequence seq = doc.SequenceFile.GetSequence(0);
                Assert.Equal(new[] { "A", "Wait", "B" }, Enumerable.Range(0, seq.GetNumSteps(StepGroups.StepGroup_Main)).Select(i => StepDocuments.MainStep(doc, i).Name));
                Assert.Equal(new[] { StepDocuments.MainStep(doc, 1) }, doc.mSeqFileMgr.SelectedSteps.Cast<Step>());
                Assert.Equal("Wait", tabs.SelectedTab.Text);
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal(2, seq.GetNumSteps(StepGroups.StepGroup_Main));
                // The step that Undo took out is no longer selected.
                Assert.Empty(doc.mSeqFileMgr.SelectedSteps);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // A real click on the tab of a pane in the step settings pane's tab group; lets the click run and waits for the pane
        // to become active.
        void ClickPaneTab(Control paneControl)
        {
            var tabs = (TabControl)paneControl.Parent.Parent;
            System.Drawing.Rectangle rect = tabs.GetTabRect(tabs.TabPages.IndexOf((TabPage)paneControl.Parent));
            System.Drawing.Point point = tabs.PointToScreen(new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
            System.Diagnostics.Process.Start("xdotool", $"mousemove {point.X} {point.Y} click 1").WaitForExit();
            for (int i = 0; i < 50 && (i < 5 || mForm.dockManager.ActivePane?.Control != paneControl); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        // The step-type tab of a step type with an edit substep shows the substep's button, also when the step was selected
        // while the Call Stack pane's tab was in front and the pane is brought back by a click on its tab (clicks on the other
        // tab and back, and on the same tab twice, leave the pane active with no error); the button runs
        // the substep (its dialog edits the step), one Undo takes the edit back and Redo brings it again. The Edit menu's
        // first panel-or-substep entry runs the same substep; cancelling its dialog changes nothing.
        [Fact]
        public void StepTypeTabButtonRunsItsSubstep()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Substep.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "", "Wait", "Pause"));
            try
            {
                StepDocuments.ClickTool(mForm, "VIEW_STEP_SETTINGS_PANE");
                ClickPaneTab(mForm.mCallStackCtrl);
                StepDocuments.Select(doc, 0);
                ClickPaneTab(mForm.StepSettingsControl);
                ClickPaneTab(mForm.mCallStackCtrl);
                ClickPaneTab(mForm.StepSettingsControl);
                System.Threading.Thread.Sleep(SystemInformation.DoubleClickTime);
                ClickPaneTab(mForm.StepSettingsControl);
                Assert.Same(mForm.StepSettingsControl, mForm.dockManager.ActivePane?.Control);
                Assert.Empty(mForm.StepSettingsControl.GetStepTypeTabs());
                Assert.Equal(new[] { "Edit Wait Settings" }, mForm.StepSettingsControl.GetEditSubsteps().Select(s => s.Text).ToArray());
                // The step type's tab, chosen as the user chooses it.
                var tabs = (Infragistics.Win.UltraWinTabControl.UltraTabControl)MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
                tabs.SelectedTab = tabs.Tabs.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>()
                    .First(t => t.Visible && t.TabPage != null && t.TabPage.GetType().Name == "StepTypeTabPageCtrl");
                Application.DoEvents();
                var button = Find<Button>(mForm.StepSettingsControl, b => b.Text == "Edit Wait Settings");
                Assert.NotNull(button);
                Control panel = button.Parent;
                while (panel.GetType().Name != "DefaultStepTypeSettingsCtrl")
                    panel = panel.Parent;
                using (StepDocuments.WhenShown(f => f.Text == "Edit Wait Settings", f =>
                {
                    f.Controls.OfType<TextBox>().ElementAt(1).Text = "waits for the fixture";
                    f.DialogResult = DialogResult.OK;
                }))
                    MainFormHarness.Call(panel, "EditStepButton_Click", button, EventArgs.Empty);
                Assert.Equal("waits for the fixture", StepDocuments.MainStep(doc, 0).Comment);
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal("", StepDocuments.MainStep(doc, 0).Comment);
                // Undo leaves the keyboard in the pane, not on the button its refresh replaced; Redo brings the edit back.
                Assert.True(mForm.StepSettingsControl.ContainsFocus);
                Assert.Empty(MainFormHarness.AnswerDialogs(() => StepDocuments.ClickTool(mForm, "CommandKind_Edit_Redo")));
                Assert.Equal("waits for the fixture", StepDocuments.MainStep(doc, 0).Comment);

                bool shown = false;
                using (StepDocuments.WhenShown(f => f.Text == "Edit Wait Settings", f => { shown = true; f.DialogResult = DialogResult.Cancel; }))
                    StepDocuments.ClickTool(mForm, "FIRST_EDIT_PANEL_OR_SUBSTEP");
                Assert.True(shown);
                Assert.Equal("waits for the fixture", StepDocuments.MainStep(doc, 0).Comment);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // With three steps selected the view shows the property they share; a value edited there lands on all three and
        // one Undo takes it back from all of them. Text that is not a number is refused for a number, with the engine's
        // error, and the value stays.
        [Fact]
        public void CustomPropertiesViewEditsEverySelectedStepWithOneUndo()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "CustomMany.seq", (engine, file) =>
            {
                foreach (string name in new[] { "P1", "P2", "P3" })
                {
                    Step step = StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", name);
                    step.NewSubProperty("Channel", PropertyValueTypes.String, false, "", 0);
                    step.SetValString("Channel", 0, "A");
                    step.NewSubProperty("Gain", PropertyValueTypes.Number, false, "", 0);
                    step.SetValNumber("Gain", 0, 2);
                }
            });
            try
            {
                StepDocuments.Select(doc, 0, 1, 2);
                var view = (NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet)MainFormHarness.Get(ShowCategory("Custom", "mCustomSettingsPanel"), "VariablesViewControl");
                Func<string, NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData> row = name => (NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)Enumerable.Range(0, view.Root.GetNumChildren())
                    .Select(i => view.Root.GetChild(i)).First(d => ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)d).PropertyObject.Name == name);
                var channel = row("Channel");
                var value = (NationalInstruments.TestStand.TSDotNetUIControls.ValueColumn)view.GetColumn(1);
                Assert.Equal("A", value.GetStringValue(channel, null));
                Assert.True(value.SetStringValue(channel, "B", null));
                Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal("B", StepDocuments.MainStep(doc, i).GetValString("Channel", 0)));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal("A", StepDocuments.MainStep(doc, i).GetValString("Channel", 0)));

                bool refused = true;
                string error = Assert.Single(MainFormHarness.AnswerDialogs(() => refused = !value.SetStringValue(row("Gain"), "x+", null)));
                Assert.True(refused);
                Assert.Contains("'x+' is not a number", error);
                Assert.All(new[] { 0, 1, 2 }, i => Assert.Equal(2.0, StepDocuments.MainStep(doc, i).GetValNumber("Gain", 0)));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
