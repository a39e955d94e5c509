using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // The selected steps become a new sequence, called from where they were, in one undo item.
    [Collection("MainForm")]
    public class SubsequenceTests
    {
        readonly MainForm mForm;
        readonly string mStrings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "SubsequenceTests.ini");

        public SubsequenceTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // MainSequence with steps A, B, C whose preconditions are given (null: none), and Locals.x when asked; the editor's
        // strings for the new sequence's name and the output message (the format of a numbered name ships with the engine).
        SequenceFileDocument Open(bool withLocalX, params string[] preconditions)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(mStrings));
            File.WriteAllText(mStrings, "[TSUI_COMMANDS]\nNEW_SEQUENCE_DEFAULT_NAME=\"Sequence\"\n"
                + "[CREATE_SUBSEQUENCE]\nOUTPUT_STATUS_MESSAGE=\"Created {0} in {1}\"\n");
            return StepDocuments.Open(mForm, "Subsequence" + Guid.NewGuid().ToString("N") + ".seq", (engine, file) =>
            {
                if (withLocalX)
                    file.GetSequence(0).Locals.NewSubProperty("x", PropertyValueTypes.PropValType_Number, false, "", 0);
                for (int i = 0; i < 3; i++)
                {
                    Step step = StepDocuments.AddStep(engine, file.GetSequence(0), "", "Action", "ABC".Substring(i, 1));
                    if (preconditions[i] != null)
                        step.Precondition = preconditions[i];
                }
            });
        }

        // Closes the file discarding its changes, and brings back the step settings pane that the output pane covered.
        void Close(SequenceFileDocument doc)
        {
            File.Delete(mStrings);
            StepDocuments.Close(mForm, doc);
            MainForm.ShowDockablePane(mForm, mForm.dockManager, mForm.StepSettingsControl, false);
        }

        // Selects A and B in the steps list and runs the tool key; the progress dialog closes itself when the worker ends, its
        // completion coming back through the UI thread's Windows Forms context. A message box fails the test; the preview
        // dialog, when asked for, is handed to the given action.
        void CreateFromAAndB(SequenceFileDocument doc, string toolKey = "CREATE_SEQUENCE_WITHOUT_PREVIEW", Action<Form> withPreview = null)
        {
            StepDocuments.Select(doc, 0, 1);
            // The tools act on the steps list when it is the document's active control.
            var list = (Control)MainFormHarness.Get(doc.StepsList, "mList");
            doc.ActiveControl = list;
            list.Focus();
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            string message = null;
            int ticks = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            bool acting = false;
            timer.Tick += (s, e) =>
            {
                // The preview action answers its own message boxes.
                if (acting)
                    return;
                ticks++;
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        message = MainFormHarness.Get(form, "msgbox_text") as string;
                        form.Close();
                    }
                    else if (form.GetType().Name == "SubsequenceFromStepsPreviewDialog" && form.Visible && withPreview != null)
                    {
                        Action<Form> act = withPreview;
                        withPreview = null;
                        acting = true;
                        act(form);
                        acting = false;
                    }
                    else if (ticks > 100 && form.Modal)
                    {
                        message = "stuck " + form.GetType().Name;
                        form.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                StepDocuments.ClickTool(mForm, toolKey);
            }
            finally
            {
                timer.Dispose();
                SynchronizationContext.SetSynchronizationContext(context);
            }
            Assert.True(message == null, "Message box: " + message);
        }

        static string[] MainStepNames(Sequence sequence)
        {
            return Enumerable.Range(0, sequence.GetNumSteps(StepGroups.StepGroup_Main)).Select(i => sequence.GetStep(i, StepGroups.StepGroup_Main).Name).ToArray();
        }

        static SequenceCallModule CallModule(Sequence sequence)
        {
            return (SequenceCallModule)sequence.GetStep(0, StepGroups.StepGroup_Main).Module;
        }

        // C also uses Locals.x: the new sequence takes x as a parameter, the call step that replaces A and B passes
        // "Locals.x", the output pane reports it, and one undo restores all; an adapter picked on the insertion palette
        // leaves the call step a sequence call.
        [Fact]
        public void LocalAlsoUsedByAnUnselectedStepBecomesAParameterPassedByTheCallStep()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "Locals.x < 10", "Locals.x == 5");
            try
            {
                var adapters = (ToolStrip)MainFormHarness.Get(mForm.stepInsertPaneCtrl.mStepInsertCtrl, "mAdapterToolbar");
                adapters.Items.Cast<ToolStripItem>().First(i => i.Text == "<None>").PerformClick();
                CreateFromAAndB(doc);
                SequenceFile file = doc.SequenceFile;
                Sequence sequence = file.GetSequence(0);
                Assert.Equal(2, file.NumSequences);
                Sequence created = file.GetSequence(1);
                Assert.Equal("Sequence", created.Name);
                Assert.Equal(new[] { "A", "B" }, MainStepNames(created));
                Assert.True(created.Parameters.Exists("x", 0));
                Assert.False(created.Locals.Exists("x", 0));
                Assert.Equal("Parameters.x > 0", created.GetStep(0, StepGroups.StepGroup_Main).Precondition);
                Assert.True(sequence.Locals.Exists("x", 0));
                Assert.Equal("C", MainStepNames(sequence)[1]);
                Assert.Equal(2, sequence.GetNumSteps(StepGroups.StepGroup_Main));
                SequenceCallModule call = CallModule(sequence);
                Assert.Equal("Sequence", call.SequenceName);
                Assert.Equal("Locals.x", Assert.Single(call.Parameters.Cast<SequenceCallParameter>()).ValueExpr);
                var output = (ListView)MainFormHarness.Get(mForm.OutputPanelControl, "mOutputListView");
                Assert.Contains(Enumerable.Range(0, output.Items.Count).Select(r => output.Items[r]), i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(c => c.Text.Contains("Created Sequence in")));

                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal(1, file.NumSequences);
                Assert.Equal(new[] { "A", "B", "C" }, MainStepNames(file.GetSequence(0)));
                Assert.True(file.GetSequence(0).Locals.Exists("x", 0));
            }
            finally
            {
                Close(doc);
            }
        }

        // Without C using it, x moves into the new sequence's Locals and leaves the calling sequence, whose call passes
        // nothing.
        [Fact]
        public void LocalUsedOnlyBySelectedStepsMovesIntoTheNewSequence()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "Locals.x < 10", null);
            try
            {
                CreateFromAAndB(doc);
                Sequence sequence = doc.SequenceFile.GetSequence(0);
                Sequence created = doc.SequenceFile.GetSequence(1);
                Assert.True(created.Locals.Exists("x", 0));
                Assert.False(created.Parameters.Exists("x", 0));
                Assert.Equal("Locals.x > 0", created.GetStep(0, StepGroups.StepGroup_Main).Precondition);
                Assert.False(sequence.Locals.Exists("x", 0));
                Assert.Equal(0, CallModule(sequence).Parameters.Count);
            }
            finally
            {
                Close(doc);
            }
        }

        // With preview, the dialog shows the name, this file as the target, and the tree of parameters with where each
        // came from; an empty name is refused with a message on OK, and the name typed in then names the new sequence.
        [Fact]
        public void PreviewShowsTheParametersAndTakesTheNameTypedIn()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "Locals.x < 10", "Locals.x == 5");
            string shown = null;
            string refused = null;
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    var name = (TextBox)MainFormHarness.Get(dialog, "mSequenceNameTextbox");
                    var tree = (DevExpress.XtraTreeList.TreeList)MainFormHarness.Get(dialog, "mTreeList");
                    shown = name.Text + " | " + ((TextBox)MainFormHarness.Get(dialog, "mSequenceFilePathTextbox")).Text + " | "
                        + string.Join(", ", tree.Nodes.Select(n => n.GetDisplayText(0) + " from " + n.GetDisplayText(1)));
                    var ok = (Button)MainFormHarness.Get(dialog, "mOKButton");
                    name.Text = "";
                    MainFormHarness.Call(dialog, "mSequenceNameTextbox_Validating", name, new System.ComponentModel.CancelEventArgs());
                    // The refusal is a message box over the dialog; the timer reads and closes it.
                    var boxCloser = new System.Windows.Forms.Timer { Interval = 100 };
                    boxCloser.Tick += (s, e) =>
                    {
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                        if (box == null)
                            return;
                        boxCloser.Dispose();
                        refused = MainFormHarness.Get(box, "msgbox_text") as string;
                        box.Close();
                    };
                    boxCloser.Start();
                    ok.PerformClick();
                    name.Text = "Measure";
                    MainFormHarness.Call(dialog, "mSequenceNameTextbox_Validating", name, new System.ComponentModel.CancelEventArgs());
                    ok.PerformClick();
                });
                Assert.Equal("Sequence | " + doc.SequenceFile.Path + " | Parameters.x from Locals.x", shown);
                Assert.Contains("SEQUENCE_NAME_EMPTY_ERROR", refused);
                Sequence sequence = doc.SequenceFile.GetSequence(0);
                Sequence created = doc.SequenceFile.GetSequenceByName("Measure");
                Assert.Equal(new[] { "A", "B" }, MainStepNames(created));
                Assert.True(created.Parameters.Exists("x", 0));
                Assert.Equal("Measure", CallModule(sequence).SequenceName);
                Assert.Equal(new[] { "Locals.x" }, CallModule(sequence).Parameters.Cast<SequenceCallParameter>().Select(p => p.ValueExpr));

                // Undo gives the original back; Redo puts back the whole creation, call step included.
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal(new[] { "A", "B", "C" }, MainStepNames(sequence));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Redo");
                Assert.Equal(new[] { "A", "B" }, MainStepNames(doc.SequenceFile.GetSequenceByName("Measure")));
                Assert.Equal(new[] { "Locals.x" }, CallModule(sequence).Parameters.Cast<SequenceCallParameter>().Select(p => p.ValueExpr));
                Assert.Equal("C", MainStepNames(sequence)[1]);
            }
            finally
            {
                Close(doc);
            }
        }

        // With preview and the delete-locals option unticked, x used only by A and B moves into the new sequence's Locals
        // and also stays in the calling sequence.
        [Fact]
        public void PreviewWithDeleteLocalsUntickedKeepsTheLocalInTheCallingSequence()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "Locals.x < 10", null);
            bool shownTicked = false;
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    var delete = (CheckBox)MainFormHarness.Get(dialog, "mDeleteVariablesCheckbox");
                    shownTicked = delete.Checked;
                    delete.Checked = false;
                    ((Button)MainFormHarness.Get(dialog, "mOKButton")).PerformClick();
                });
                Assert.True(shownTicked);
                Sequence created = doc.SequenceFile.GetSequence(1);
                Assert.True(created.Locals.Exists("x", 0));
                Assert.True(doc.SequenceFile.GetSequence(0).Locals.Exists("x", 0));
                Assert.Equal(0, CallModule(doc.SequenceFile.GetSequence(0)).Parameters.Count);
            }
            finally
            {
                Close(doc);
            }
        }

        // With preview, unticking "use current file" and giving another .seq path puts the new sequence in that file (made
        // when missing), and the call step names it; a path that is not a .seq is refused first.
        [Fact]
        public void PreviewCreatesTheSequenceInAnotherFileNamedByPath()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "Locals.x < 10", "Locals.x == 5");
            string other = Path.Combine(MainFormHarness.EngineFolder, "SubsequenceTarget" + Guid.NewGuid().ToString("N") + ".seq");
            string refused = null;
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    ((CheckBox)MainFormHarness.Get(dialog, "mUseCurrentFileCheckbox")).Checked = false;
                    var path = (TextBox)MainFormHarness.Get(dialog, "mSequenceFilePathTextbox");
                    var errors = (ErrorProvider)MainFormHarness.Get(dialog, "mErrorProviderForPath");
                    path.Text = Path.ChangeExtension(other, ".txt");
                    MainFormHarness.Call(dialog, "mSequenceFilePathTextbox_Validating", path, new System.ComponentModel.CancelEventArgs());
                    refused = errors.GetError(path);
                    path.Text = other;
                    MainFormHarness.Call(dialog, "mSequenceFilePathTextbox_Validating", path, new System.ComponentModel.CancelEventArgs());
                    ((Button)MainFormHarness.Get(dialog, "mOKButton")).PerformClick();
                });
                Assert.Contains("PATH_INVALID", refused);
                Assert.Equal(1, doc.SequenceFile.NumSequences);
                Assert.True(File.Exists(other));
                Sequence sequence = doc.SequenceFile.GetSequence(0);
                SequenceCallModule call = CallModule(sequence);
                SequenceFileDocument target = mForm.MdiChildren.OfType<SequenceFileDocument>().Single(d => d.SequenceFile.Path == other);
                // The calling file's window is the active one, and Undo is its own.
                Application.DoEvents();
                Form active = mForm.ActiveMdiChild;
                object undoStack = mForm.mApplicationManager.UndoStack;
                Sequence created = target.SequenceFile.GetSequenceByName(call.SequenceName);
                StepDocuments.Close(mForm, target);
                Assert.Same(doc, active);
                Assert.Same(doc.UndoStack, undoStack);
                Assert.Equal(new[] { "A", "B" }, MainStepNames(created));
                Assert.True(created.Parameters.Exists("x", 0));
                Assert.Equal(other, call.SequenceFilePath);
                Assert.Equal(new[] { "Locals.x" }, call.Parameters.Cast<SequenceCallParameter>().Select(p => p.ValueExpr));
                Assert.Equal("C", MainStepNames(sequence)[1]);
            }
            finally
            {
                Close(doc);
                File.Delete(other);
            }
        }

        // With preview, unticking parameter rows in the tree (Space on the row) turns them back into locals of the new
        // sequence whose references keep "Locals." and which the call does not pass; ticking a row again restores it as a
        // parameter passed by the call. The unticked y stays in the calling sequence, where C uses it. A row for a parameter
        // of the calling sequence refuses to be unticked.
        [Fact]
        public void PreviewTreeUntickedParameterStaysALocalAndTickingAgainRestoresIt()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > Locals.y", "Locals.x < Parameters.p", "Locals.x == Locals.y");
            doc.SequenceFile.GetSequence(0).Locals.NewSubProperty("y", PropertyValueTypes.PropValType_Number, false, "", 0);
            doc.SequenceFile.GetSequence(0).Parameters.NewSubProperty("p", PropertyValueTypes.PropValType_Number, false, "", 0);
            var shown = new System.Collections.Generic.List<string>();
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    var tree = (DevExpress.XtraTreeList.TreeList)MainFormHarness.Get(dialog, "mTreeList");
                    Action rows = () => shown.Add(string.Join(", ", tree.Nodes.Select(n => (n.Checked ? "[x] " : "[ ] ") + n.GetDisplayText(0))));
                    Action<int> toggle = i =>
                    {
                        tree.FocusedNode = tree.Nodes[i];
                        MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Space));
                    };
                    rows();
                    toggle(2);
                    toggle(1);
                    toggle(0);
                    rows();
                    toggle(1);
                    rows();
                    ((Button)MainFormHarness.Get(dialog, "mOKButton")).PerformClick();
                });
                Assert.Equal(new[] { "[x] Parameters.p, [x] Parameters.x, [x] Parameters.y", "[x] Parameters.p, [ ] Locals.x, [ ] Locals.y",
                    "[x] Parameters.p, [x] Parameters.x, [ ] Locals.y" }, shown);
                Sequence sequence = doc.SequenceFile.GetSequence(0);
                Sequence created = doc.SequenceFile.GetSequence(1);
                Assert.True(created.Parameters.Exists("x", 0));
                Assert.False(created.Parameters.Exists("y", 0));
                Assert.True(created.Locals.Exists("y", 0));
                Assert.False(created.Locals.Exists("x", 0));
                Assert.Equal("Parameters.x > Locals.y", created.GetStep(0, StepGroups.StepGroup_Main).Precondition);
                Assert.Equal("Parameters.x < Parameters.p", created.GetStep(1, StepGroups.StepGroup_Main).Precondition);
                Assert.True(sequence.Locals.Exists("y", 0));
                Assert.Equal(new[] { "Parameters.p", "Locals.x" }, CallModule(sequence).Parameters.Cast<SequenceCallParameter>().Select(p => p.ValueExpr));
            }
            finally
            {
                Close(doc);
            }
        }

        // With preview, B's bare "x" is a possible reference: selected in the tree it shows in the expression box, editable
        // (an auto-resolved one is read-only); an edit marks its row "(*)", Ctrl+R in the tree reverts to the original and
        // Ctrl+S restores the edit, which the new sequence then keeps.
        [Fact]
        public void PreviewTreeEditsRevertsAndRestoresAPossibleReference()
        {
            SequenceFileDocument doc = Open(true, "Locals.x > 0", "x < 10", "Locals.x == 5");
            var shown = new System.Collections.Generic.List<string>();
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    var tree = (DevExpress.XtraTreeList.TreeList)MainFormHarness.Get(dialog, "mTreeList");
                    var expression = (NationalInstruments.TestStand.Interop.UI.Ax.AxExpressionEdit)MainFormHarness.Get(dialog, "tsExprTextBox1");
                    var groups = tree.Nodes[0].Nodes;
                    var auto = groups.Single(g => g.Tag.ToString() == "ReferenceType_AutoResovedReferences").Nodes.Single();
                    var possible = groups.Single(g => g.Tag.ToString() == "ReferenceType_PossibleReferences").Nodes.Single();
                    Action<DevExpress.XtraTreeList.Nodes.TreeListNode> state = n => shown.Add(expression.Text + (expression.ReadOnly ? " read-only" : "")
                        + (n.GetDisplayText(0).StartsWith("(*)") ? " (*)" : ""));
                    tree.FocusedNode = auto;
                    state(auto);
                    tree.FocusedNode = possible;
                    state(possible);
                    MainFormHarness.Call(dialog, "tsExprTextBox1_Enter", expression, EventArgs.Empty);
                    expression.Text = "Parameters.x < 10";
                    MainFormHarness.Call(dialog, "tsExprTextBox1_Validating", expression, new System.ComponentModel.CancelEventArgs());
                    state(possible);
                    MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.R));
                    state(possible);
                    MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.S));
                    state(possible);
                    ((Button)MainFormHarness.Get(dialog, "mOKButton")).PerformClick();
                });
                Assert.Equal(new[] { "Parameters.x > 0 read-only", "x < 10", "Parameters.x < 10 (*)", "x < 10", "Parameters.x < 10 (*)" }, shown);
                Sequence created = doc.SequenceFile.GetSequence(1);
                Assert.Equal("Parameters.x > 0", created.GetStep(0, StepGroups.StepGroup_Main).Precondition);
                Assert.Equal("Parameters.x < 10", created.GetStep(1, StepGroups.StepGroup_Main).Precondition);
                Assert.Equal(new[] { "Locals.x" }, CallModule(doc.SequenceFile.GetSequence(0)).Parameters.Cast<SequenceCallParameter>().Select(p => p.ValueExpr));
            }
            finally
            {
                Close(doc);
            }
        }

        // A sequence with no locals and no parameters still gives a new sequence and a call step; a second creation, whose
        // default name is taken, gets a numbered name of its own. Previewed first, the tree shows only the no-parameters row,
        // which Space leaves as it is, and cancelling leaves the file as it was.
        [Fact]
        public void SequenceWithoutLocalsAndParametersIsHandledAndEachNewSequenceGetsAUniqueName()
        {
            SequenceFileDocument doc = Open(false, null, null, null);
            var shown = new System.Collections.Generic.List<string>();
            try
            {
                CreateFromAAndB(doc, "CREATE_SEQUENCE_PREVIEW", dialog =>
                {
                    var tree = (DevExpress.XtraTreeList.TreeList)MainFormHarness.Get(dialog, "mTreeList");
                    Func<string> rows = () => string.Join(", ", tree.Nodes.Select(n => (n.Checked ? "[x] " : "[ ] ") + n.GetDisplayText(0)));
                    shown.Add(rows());
                    tree.FocusedNode = tree.Nodes[0];
                    Exception pressed = Record.Exception(() => MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Space)));
                    shown.Add(pressed != null ? pressed.InnerException.GetType().Name + " in " + pressed.InnerException.TargetSite.Name : rows());
                    ((Button)MainFormHarness.Get(dialog, "mCancelButton")).PerformClick();
                });
                Assert.Contains("NO_PARAMETERS_MESSAGE", shown[0]);
                Assert.Equal(new[] { shown[0], shown[0] }, shown);
                Assert.Equal(1, doc.SequenceFile.NumSequences);
                Assert.Equal(new[] { "A", "B", "C" }, MainStepNames(doc.SequenceFile.GetSequence(0)));

                CreateFromAAndB(doc);
                Sequence sequence = doc.SequenceFile.GetSequence(0);
                Assert.Equal(new[] { "A", "B" }, MainStepNames(doc.SequenceFile.GetSequence(1)));
                string callName = MainStepNames(sequence)[0];
                Assert.Equal(new[] { callName, "C" }, MainStepNames(sequence));

                CreateFromAAndB(doc);
                Assert.Equal(3, doc.SequenceFile.NumSequences);
                Sequence second = doc.SequenceFile.GetSequence(1);
                Assert.Equal("Sequence 2", second.Name);
                Assert.Equal(new[] { callName, "C" }, MainStepNames(second));
                Assert.Equal("Sequence 2", CallModule(sequence).SequenceName);
            }
            finally
            {
                Close(doc);
            }
        }
    }
}
