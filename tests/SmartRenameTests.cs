/*
 * Tests smart rename of a sequence local through the shared main form that the MainForm collection
 * fixture provides. Each test builds a new sequence file with locals Count and Other and a step
 * named Check, saves it under the engine folder and opens it. It then presses the rename tool
 * through the toolbar click handler and drives the dialog from a callback posted into the dialog's
 * own modal loop. After the dialog closes, the test checks the file's objects directly and often
 * runs Undo. Every test closes its document in finally with the change count cleared, so the
 * shared form is left without open files or save prompts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using Xunit;

namespace SeqEdit.Tests
{
    // Smart rename of a variable: Ctrl+F2 on a local in the file's variables view opens the Smart Rename
    // dialog; OK renames the variable and the expressions that use it, one Undo takes it all back.
    [Collection("MainForm")]
    public class SmartRenameTests
    {
        /// <summary>
        /// Set once from the fixture; every test in the collection shares the same form.
        /// </summary>
        readonly MainForm mForm;

        /// <summary>
        /// xUnit passes in the collection's fixture, so the form is built once and not once per
        /// test.
        /// </summary>
        public SmartRenameTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // Locals.Count and Locals.Other; a step whose precondition uses Locals.Count and whose comment names it.
        SequenceFileDocument OpenExampleFile(out Step step)
        {
            // A file made through the engine API rather than the editor, so building it leaves
            // nothing in the editor's undo history.
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence seq = file.GetSequence(0);
            seq.Locals.NewSubProperty("Count", PropertyValueTypes.Number, false, "", 0);
            seq.Locals.NewSubProperty("Other", PropertyValueTypes.Number, false, "", 0);
            step = engine.NewStep("", "Action");
            step.Name = "Check";
            step.Precondition = "Locals.Count > 0";
            step.Comment = "Locals.Count holds the count";
            // Inserted at index 0 of the Main group, so later tests can put other steps after it
            // at index 1.
            seq.InsertStep(step, 0, StepGroups.StepGroup_Main);
            // A GUID in each name, so files from different tests never collide in the shared
            // folder.
            string path = Path.Combine(MainFormHarness.EngineFolder, "rename" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(path);
            // Lets the document window and its views finish opening before the caller looks for
            // rows.
            Application.DoEvents();
            return doc;
        }

        /// <summary>
        /// Calls the private toolbar click handler with the keyed tool, the same path a click
        /// takes; an unknown key throws from the Tools indexer.
        /// </summary>
        void Tool(string key)
        {
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null));
            Application.DoEvents();
        }

        // Focuses the variable's row in the variables view and presses Ctrl+F2's tool while the handler drives the
        // dialog (posted from a timer, because mono's timer does not tick again while its handler waits in a dialog).
        void SmartRename(SequenceFileDocument doc, string variable, Action<SmartRenameDialog> handler)
        {
            SequenceFileDocument.SeqFileVariablesView view = doc.VariablesViewControl;
            var panel = view.WndPropertyPanel;
            // Rows are read by index; a row that is not a variables row, or that has no property
            // object, gives a null name.
            var names = Enumerable.Range(0, panel.GetNumberOfLines()).Select(r => (panel.GetRowData(r) as VariablesViewData)?.PropertyObject?.Name).ToList();
            int locals = names.IndexOf("Locals");
            Assert.True(locals >= 0, string.Join(",", names));
            // The Locals row is expanded when needed, and the names are read again afterwards
            // because expanding adds rows and moves later rows.
            if (!panel.GetRowData(locals).IsExpanded())
                panel.GetRowData(locals).Expand();
            Application.DoEvents();
            names = Enumerable.Range(0, panel.GetNumberOfLines()).Select(r => (panel.GetRowData(r) as VariablesViewData)?.PropertyObject?.Name).ToList();
            int row = names.IndexOf(variable);
            Assert.True(row >= 0, string.Join(",", names));
            view.FocusCellRow = row;
            panel.Focus();
            Application.DoEvents();
            // A failed focus shows up here instead of later as a dialog that never appeared.
            Assert.True(panel.Focused);

            // handled makes the handler run only once, even though the timer keeps ticking while
            // the dialog stays open.
            bool handled = false;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dlg = Application.OpenForms.OfType<SmartRenameDialog>().FirstOrDefault(f => f.Visible);
                if (dlg != null && !handled)
                {
                    handled = true;
                    // BeginInvoke posts the handler to the dialog's message queue, so it runs from
                    // the dialog's modal loop after this tick has returned.
                    dlg.BeginInvoke((Action)(() => handler(dlg)));
                }
            };
            timer.Start();
            // Tool does not return until the dialog closes, so every handler must close it, or the
            // test hangs; the finally stops the timer even when the tool throws.
            try { Tool("EDIT_SMART_RENAME"); }
            finally { timer.Stop(); timer.Dispose(); }
            // Fails when no visible rename dialog was ever found.
            Assert.True(handled);
        }

        static T Control<T>(SmartRenameDialog dlg, string name) => (T)MainFormHarness.Get(dlg, name);

        static void Close(SequenceFileDocument doc)
        {
            // With the change count at zero, Close does not ask whether to save.
            doc.SequenceFile.ChangeCount = 0;
            doc.Close();
            Application.DoEvents();
        }

        // Closes and records each message box while the action runs (a dialog's handler runs inside its modal loop).
        static List<string> MessageBoxes(Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only message boxes are closed; the rename dialog itself stays open, because the
                // action runs inside it.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // Records the box's text before closing it, in the order the boxes appeared.
                    texts.Add((string)MainFormHarness.Get(f, "msgbox_text"));
                    f.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        // Renaming Locals.Count to Total with comments unticked updates both references in the precondition and
        // leaves the comment; one Undo restores the name and the precondition.
        [Fact]
        public void RenameUpdatesThePreconditionNotTheCommentAndOneUndoRestores()
        {
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            // Set after the save, so the open file holds two references to Locals.Count in one
            // expression.
            step.Precondition = "Locals.Count < Locals.Other + Locals.Count";
            try
            {
                // Kept as a reference, so the checks read the live Locals object after the rename
                // and after Undo.
                PropertyObject locals = doc.SequenceFile.GetSequence(0).Locals;
                SmartRename(doc, "Count", dlg =>
                {
                    Control<TextBox>(dlg, "mNewNameTextBox").Text = "Total";
                    Control<CheckBox>(dlg, "mProcessCommentsCheckBox").Checked = false;
                    Control<Button>(dlg, "mOKButton").PerformClick();
                });
                Assert.True(locals.Exists("Total", 0));
                Assert.False(locals.Exists("Count", 0));
                // Both occurrences change and Locals.Other stays as it is.
                Assert.Equal("Locals.Total < Locals.Other + Locals.Total", step.Precondition);
                // With comments unticked, the comment keeps the old name.
                Assert.Equal("Locals.Count holds the count", step.Comment);

                // A single Undo must reverse both the rename and the expression edit.
                Tool("CommandKind_Edit_Undo");
                Assert.True(locals.Exists("Count", 0));
                Assert.False(locals.Exists("Total", 0));
                Assert.Equal("Locals.Count < Locals.Other + Locals.Count", step.Precondition);
            }
            finally
            {
                Close(doc);
            }
        }

        // With comments ticked the comment follows too, and the output pane reports how many references were updated.
        [Fact]
        public void TickedCommentsAreRenamedTooAndTheOutputPaneCountsTheUpdates()
        {
            // A language file placed under the engine folder before the file is opened supplies
            // the output message; %1 is the count and %2 the new name.
            string strings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "SmartRename.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(strings));
            File.WriteAllText(strings, "[SMART_RENAME_DIALOG]\nNUMBER_UPDATED_SUCCESSFULLY = \"%1 references to %2 updated\"\n");
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            try
            {
                SmartRename(doc, "Count", dlg =>
                {
                    Control<TextBox>(dlg, "mNewNameTextBox").Text = "Total";
                    Control<CheckBox>(dlg, "mProcessCommentsCheckBox").Checked = true;
                    Control<Button>(dlg, "mOKButton").PerformClick();
                });
                Assert.Equal("Locals.Total > 0", step.Precondition);
                Assert.Equal("Locals.Total holds the count", step.Comment);
                var list = (ListView)MainFormHarness.Get(mForm.OutputPanelControl, "mOutputListView");
                // 2 is the one precondition reference plus the one comment reference; the text is
                // searched in every cell of every output row.
                Assert.Contains(Enumerable.Range(0, list.Items.Count).Select(r => list.Items[r]), i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(c => c.Text.Contains("2 references to Locals.Total updated")));
            }
            finally
            {
                // The language file is removed so later tests see no custom strings.
                File.Delete(strings);
                Close(doc);
            }
        }

        // Preview renames at once and lists the comment unticked; ticking it renames the comment; Cancel undoes it all.
        [Fact]
        public void PreviewTicksACommentAndCancelUndoesEverything()
        {
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            try
            {
                // Captured outside the handler, so the checks can run after the dialog has closed;
                // they stay null when the handler throws first.
                string[] during = null;
                bool? commentsTicked = null;
                SmartRename(doc, "Count", dlg =>
                {
                    try
                    {
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Total";
                        Control<CheckBox>(dlg, "mProcessCommentsCheckBox").Checked = false;
                        Control<Button>(dlg, "mPreviewButton").PerformClick();
                        // Single throws unless the tree has exactly one top-level comments node.
                        TreeNode comments = Control<TreeView>(dlg, "mReferenceTreeView").Nodes.Cast<TreeNode>().Single(n => n.Tag is NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType t && t == NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType.Comments);
                        commentsTicked = comments.Checked;
                        comments.Nodes[0].Checked = true;
                        // Read while the preview is open, because Cancel reverts the file.
                        during = new[] { step.Precondition, step.Comment };
                    }
                    finally
                    {
                        // Cancel in finally always closes the dialog, so a failed step cannot
                        // leave Tool blocked.
                        Control<Button>(dlg, "mCancelButton").PerformClick();
                    }
                });
                Assert.False(commentsTicked);
                // The preview had already written the new name into both the precondition and the
                // ticked comment.
                Assert.Equal(new[] { "Locals.Total > 0", "Locals.Total holds the count" }, during);
                Assert.True(doc.SequenceFile.GetSequence(0).Locals.Exists("Count", 0));
                Assert.Equal("Locals.Count > 0", step.Precondition);
                Assert.Equal("Locals.Count holds the count", step.Comment);
            }
            finally
            {
                Close(doc);
            }
        }

        // With the preview open, the precondition's node shows both references renamed; an edit of its expression is
        // validated and kept, OK closes the dialog without an error and one Undo restores the name and the precondition.
        // With comments ticked, an edit that takes the name out of one comment, while another step's comment still
        // holds it, is kept too, and the Undo restores that comment.
        [Fact]
        public void PreviewKeepsAnEditedExpressionAndOneUndoRestoresEverything()
        {
            // A second step, Keep, goes after Check at index 1; its comment also holds the old
            // name.
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            step.Precondition = "Locals.Count < Locals.Other + Locals.Count";
            Step other = MainForm.GetTSEngine().NewStep("", "Action");
            other.Name = "Keep";
            other.Comment = "Locals.Count is kept";
            doc.SequenceFile.GetSequence(0).InsertStep(other, 1, StepGroups.StepGroup_Main);
            try
            {
                string shown = null;
                DialogResult result = DialogResult.None;
                var messages = new List<string>();
                // MessageBoxes runs inside the dialog handler, so message boxes the dialog raises
                // during its modal loop are closed and their texts collected.
                SmartRename(doc, "Count", dlg => messages.AddRange(MessageBoxes(() =>
                {
                    try
                    {
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Counter";
                        Control<CheckBox>(dlg, "mProcessCommentsCheckBox").Checked = true;
                        Control<Button>(dlg, "mPreviewButton").PerformClick();
                        var tree = Control<TreeView>(dlg, "mReferenceTreeView");
                        // The first child of the resolved references node is Check's precondition.
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Tag is NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType t && t == NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType.ResolvedEmbeddedReferences).Nodes[0];
                        var expression = (Control)MainFormHarness.Get(dlg, "mNewExpressionTextBox");
                        shown = expression.Text;
                        // Enter, then the new text, then Validating: the steps a user's focus,
                        // typing and leaving would cause, called directly because the box is never
                        // really focused.
                        MainFormHarness.Call(dlg, "mNewExpressionTextBox_Enter", expression, EventArgs.Empty);
                        expression.Text = "Locals.Counter < Locals.Other + Locals.Counter + 1";
                        MainFormHarness.Call(dlg, "mNewExpressionTextBox_Validating", expression, new System.ComponentModel.CancelEventArgs());
                        // The comments node's child whose text contains Check, the name of the
                        // first step.
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Tag is NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType t && t == NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType.Comments).Nodes.Cast<TreeNode>().Single(n => n.Text.Contains("Check"));
                        MainFormHarness.Call(dlg, "mNewExpressionTextBox_Enter", expression, EventArgs.Empty);
                        expression.Text = "This holds the count";
                        MainFormHarness.Call(dlg, "mNewExpressionTextBox_Validating", expression, new System.ComponentModel.CancelEventArgs());
                        Control<Button>(dlg, "mOKButton").PerformClick();
                        result = dlg.DialogResult;
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        messages.Add(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                    }
                    finally
                    {
                        // Cancel only when the dialog is still open with no result, so it never
                        // undoes an OK that did close it.
                        if (dlg.Visible && dlg.DialogResult == DialogResult.None)
                            Control<Button>(dlg, "mCancelButton").PerformClick();
                    }
                })));
                Assert.Empty(messages);
                // The text shown before the edit, with both references already renamed.
                Assert.Equal("Locals.Counter < Locals.Other + Locals.Counter", shown);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("Locals.Counter < Locals.Other + Locals.Counter + 1", step.Precondition);
                // Check's comment keeps the typed text and Keep's comment gets the new name.
                Assert.Equal(new[] { "This holds the count", "Locals.Counter is kept" }, new[] { step.Comment, other.Comment });
                Tool("CommandKind_Edit_Undo");
                Assert.True(doc.SequenceFile.GetSequence(0).Locals.Exists("Count", 0));
                Assert.Equal("Locals.Count < Locals.Other + Locals.Count", step.Precondition);
                // The same Undo restores both comments, the edited one as well.
                Assert.Equal(new[] { "Locals.Count holds the count", "Locals.Count is kept" }, new[] { step.Comment, other.Comment });
            }
            finally
            {
                Close(doc);
            }
        }

        // A bare "Count" in an expression is an unresolved reference: OK keeps the dialog open on the preview with it
        // unticked and both references of the other expression renamed; a new name in the open preview renames them
        // again; ticking it and OK again writes the qualified new name there too, and one Undo restores everything.
        [Fact]
        public void UnresolvedReferenceOpensThePreviewAndATickedOneIsRenamed()
        {
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            Step other = MainForm.GetTSEngine().NewStep("", "Action");
            // A bare Count with no Locals prefix, which is the unresolved reference.
            other.Precondition = "Count * 2 > 0";
            doc.SequenceFile.GetSequence(0).InsertStep(other, 1, StepGroups.StepGroup_Main);
            step.Precondition = "Locals.Count * 2 > Locals.Count + Locals.Other";
            try
            {
                bool? stayedOpen = null, unresolvedTicked = null;
                string during = null;
                SmartRename(doc, "Count", dlg =>
                {
                    try
                    {
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Counter";
                        Control<Button>(dlg, "mOKButton").PerformClick();
                        // Open with no result means OK was refused and the preview was shown.
                        stayedOpen = dlg.Visible && dlg.DialogResult == DialogResult.None;
                        during = step.Precondition;
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Cnt";
                        // Renames the previewed references again with the new name Cnt.
                        Control<Button>(dlg, "mRefreshPreviewButton").PerformClick();
                        TreeNode unresolved = Control<TreeView>(dlg, "mReferenceTreeView").Nodes.Cast<TreeNode>().Single(n => n.Tag is NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType t && t == NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename.SearchType.UnresolvedReferences);
                        // The unresolved reference starts unticked and is then ticked before the
                        // second OK.
                        unresolvedTicked = unresolved.Nodes[0].Checked;
                        unresolved.Nodes[0].Checked = true;
                        Control<Button>(dlg, "mOKButton").PerformClick();
                    }
                    finally
                    {
                        if (dlg.Visible && dlg.DialogResult == DialogResult.None)
                            Control<Button>(dlg, "mCancelButton").PerformClick();
                    }
                });
                Assert.True(stayedOpen);
                Assert.False(unresolvedTicked);
                Assert.Equal("Locals.Counter * 2 > Locals.Counter + Locals.Other", during);
                // The ticked bare reference is rewritten as the qualified name Locals.Cnt.
                Assert.Equal(new[] { "Locals.Cnt * 2 > Locals.Cnt + Locals.Other", "Locals.Cnt * 2 > 0" }, new[] { step.Precondition, other.Precondition });
                Tool("CommandKind_Edit_Undo");
                Assert.True(doc.SequenceFile.GetSequence(0).Locals.Exists("Count", 0));
                // The bare form comes back after Undo, not a qualified one.
                Assert.Equal(new[] { "Locals.Count * 2 > Locals.Count + Locals.Other", "Count * 2 > 0" }, new[] { step.Precondition, other.Precondition });

                // A local nothing refers to: the preview finds no references, a second name applied in it and OK still
                // close without an error, and one Undo restores the first name.
                PropertyObject locals = doc.SequenceFile.GetSequence(0).Locals;
                locals.NewSubProperty("Spare", PropertyValueTypes.Number, false, "", 0);
                // Rebuild lists the new local in the variables view, so SmartRename can find its
                // row.
                doc.VariablesViewControl.Rebuild();
                var messages = new List<string>();
                SmartRename(doc, "Spare", dlg => messages.AddRange(MessageBoxes(() =>
                {
                    try
                    {
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Extra";
                        // A preview with no references at all, then a second name applied through
                        // refresh.
                        Control<Button>(dlg, "mPreviewButton").PerformClick();
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = "Unused";
                        Control<Button>(dlg, "mRefreshPreviewButton").PerformClick();
                        Control<Button>(dlg, "mOKButton").PerformClick();
                    }
                    finally
                    {
                        if (dlg.Visible && dlg.DialogResult == DialogResult.None)
                            Control<Button>(dlg, "mCancelButton").PerformClick();
                    }
                })));
                Assert.Empty(messages);
                Assert.True(locals.Exists("Unused", 0));
                Tool("CommandKind_Edit_Undo");
                Assert.True(locals.Exists("Spare", 0));
                // Only the final name was applied, so after Undo Spare exists and the preview name
                // Extra does not.
                Assert.False(locals.Exists("Extra", 0));
            }
            finally
            {
                Close(doc);
            }
        }

        // An empty name and the name of another local are refused: the dialog stays open with an error on the name
        // box, and after Cancel nothing has changed.
        [Fact]
        public void EmptyOrDuplicateNewNameIsRefused()
        {
            SequenceFileDocument doc = OpenExampleFile(out Step step);
            try
            {
                var errors = new List<string>();
                var stayedOpen = new List<bool>();
                SmartRename(doc, "Count", dlg =>
                {
                    // The empty name and the existing local Other are both tried in the same open
                    // dialog.
                    foreach (string name in new[] { "", "Other" })
                    {
                        Control<TextBox>(dlg, "mNewNameTextBox").Text = name;
                        // Validation runs before OK, so the error provider already holds the name
                        // box's message when it is read.
                        dlg.ValidateChildren();
                        Control<Button>(dlg, "mOKButton").PerformClick();
                        stayedOpen.Add(dlg.Visible && dlg.DialogResult == DialogResult.None);
                        errors.Add(Control<ErrorProvider>(dlg, "mErrorProvider").GetError(Control<TextBox>(dlg, "mNewNameTextBox")));
                    }
                    Control<Button>(dlg, "mCancelButton").PerformClick();
                });
                Assert.Equal(new[] { true, true }, stayedOpen);
                // GetError returns an empty string when there is no error, so each entry must hold
                // a message.
                Assert.All(errors, e => Assert.NotEqual("", e));
                PropertyObject locals = doc.SequenceFile.GetSequence(0).Locals;
                Assert.True(locals.Exists("Count", 0));
                // After Cancel, neither the local nor the precondition has changed.
                Assert.Equal("Locals.Count > 0", step.Precondition);
            }
            finally
            {
                Close(doc);
            }
        }
    }
}
