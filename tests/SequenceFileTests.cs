using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // Sequence files through the editor's own tools: new, open, save as, close with the save prompt; inserting steps
    // from the palette; edit commands and undo.
    [Collection("MainForm")]
    public partial class SequenceFileTests
    {
        readonly MainForm mForm;
        readonly List<string> mMessages = new List<string>();
        // Other modal windows answered, as "caption: rows of its list" (a file dialog is not kept).
        readonly List<string> mDialogs = new List<string>();

        public SequenceFileTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        void Click(string key, params string[] answers)
        {
            WithAnswers(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), answers);
            Application.DoEvents();
        }

        // Runs the action while a timer answers the modal windows it opens, one answer per window in order: a button
        // caption or dialog result (a message box's text is kept in mMessages, another dialog's in mDialogs), else a
        // path for a file dialog or the text for a prompt.
        void WithAnswers(Action action, params string[] answers)
        {
            var pending = new Queue<string>(answers);
            var unexpected = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                try
                {
                    Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f.Modal || f.GetType().Name == "MessageBoxForm"));
                    if (modal == null)
                        return;
                    List<Control> controls = All(modal).ToList();
                    string text = modal.GetType().Name == "MessageBoxForm" ? MainFormHarness.Get(modal, "msgbox_text") as string : modal.Text;
                    if (pending.Count == 0)
                    {
                        unexpected.Add(modal.GetType().Name + ": " + text);
                        modal.Close();
                        return;
                    }
                    string answer = pending.Dequeue();
                    if (modal.GetType().Name == "MessageBoxForm")
                        mMessages.Add(text);
                    else
                    {
                        ComboBox fileBox = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                        if (fileBox == null)
                            mDialogs.Add(text + ": " + string.Join("|", controls.OfType<ListView>().SelectMany(l => l.Items.Cast<ListViewItem>()).Select(i => i.Text)));
                        if (AnswerButton(controls, answer) == null)
                        {
                            // A file dialog takes the path in its file name box, then Save or Open; a prompt takes the
                            // answer in its text box, then OK.
                            if (fileBox != null)
                                fileBox.Text = answer;
                            else
                                controls.OfType<TextBox>().First().Text = answer;
                            answer = fileBox == null ? "OK" : controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Save") ? "Save" : "Open";
                        }
                    }
                    AnswerButton(controls, answer).PerformClick();
                }
                catch (Exception ex)
                {
                    // A failing answer is reported, not left to the message loop.
                    unexpected.Add(ex.Message);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.Empty(unexpected);
            Assert.Empty(pending);
        }

        // The button that answers: the one with that caption, else the one giving that dialog result ("Cancel", "No").
        static Button AnswerButton(List<Control> controls, string answer)
        {
            List<Button> buttons = controls.OfType<Button>().ToList();
            return buttons.FirstOrDefault(b => b.Text.Replace("&", "") == answer) ?? buttons.FirstOrDefault(b => b.DialogResult != DialogResult.None && b.DialogResult.ToString() == answer);
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        SequenceFileDocument ActiveDocument => (SequenceFileDocument)mForm.ActiveMdiChild;

        static string[] StepRows(SequenceFileDocument doc)
        {
            var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static string[] MainRows(SequenceFileDocument doc)
        {
            return StepRows(doc).SkipWhile(r => !r.StartsWith("Main")).TakeWhile(r => !r.StartsWith("Cleanup")).ToArray();
        }

        static string MakeFile(string name, params string[] stepNames)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            Sequence main = file.GetSequenceByName("MainSequence");
            foreach (string stepName in stepNames)
            {
                Step step = engine.NewStep("", "Action");
                step.Name = stepName;
                main.InsertStep(step, main.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            }
            string path = Path.Combine(MainFormHarness.EngineFolder, name);
            file.Save(path);
            engine.ReleaseSequenceFileEx(file, 0);
            return path;
        }

        // New gives an untitled window, whose caption becomes the file's name once saved under one; an opened file shows
        // MainSequence's steps; Save As writes a file that reopens with the same steps, and the caption follows the new name.
        [Fact]
        public void NewOpenSaveAsAndReopenShowTheSameSteps()
        {
            int before = mForm.MdiChildren.Length;
            Click("CommandKind_Edit_NewSequenceFile");
            Assert.Equal(before + 1, mForm.MdiChildren.Length);
            Assert.StartsWith("SequenceFile", ActiveDocument.Text);
            InsertFromPalette("Action");
            string named = Path.Combine(MainFormHarness.EngineFolder, "named.seq");
            Click("SAVE_AS_CURRENT", named);
            Assert.Contains("named.seq", ActiveDocument.Text);
            Click("FILE_CLOSE");
            Assert.Equal(before, mForm.MdiChildren.Length);
            Click("FILE_OPEN", named);
            Assert.Contains("named.seq", ActiveDocument.Text);
            Click("FILE_CLOSE");

            string path = MakeFile("open.seq", "Alpha", "Beta");
            Click("FILE_OPEN", path);
            Assert.Contains("open.seq", ActiveDocument.Text);
            string[] rows = StepRows(ActiveDocument);
            Assert.Contains("Alpha", rows);
            Assert.Contains("Beta", rows);

            string copy = Path.Combine(MainFormHarness.EngineFolder, "copy.seq");
            Click("SAVE_AS_CURRENT", copy);
            Assert.True(File.Exists(copy));
            Assert.Contains("copy.seq", ActiveDocument.Text);
            Click("FILE_CLOSE");
            Assert.Equal(before, mForm.MdiChildren.Length);

            Click("FILE_OPEN", copy);
            Assert.Contains("copy.seq", ActiveDocument.Text);
            Assert.Equal(rows, StepRows(ActiveDocument));
            Click("FILE_CLOSE");
        }

        // Enter on a step type in the insertion palette inserts a step of that type.
        void InsertFromPalette(string typeName)
        {
            var tree = mForm.stepInsertPaneCtrl.mStepInsertCtrl.StepTypesTree;
            var nodes = tree.Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>().ToList();
            Assert.True(nodes.Any(n => (string)n.Tag == typeName), "palette: " + string.Join(",", nodes.Select(n => n.Tag + "=" + n.Text)));
            tree.ActiveNode = nodes.First(n => (string)n.Tag == typeName);
            WithAnswers(() => MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Enter)));
            Application.DoEvents();
        }

        // Steps inserted from the palette get unique names and the adapter picked on its adapter bar, but a
        // sequence call, a wait and a sweep loop with its End keep their own; one Undo removes the last
        // insert; closing the modified file asks to save it and No discards the changes.
        [Fact]
        public void InsertedStepsGetUniqueNamesAndUndoRemovesOne()
        {
            MainForm.GetConfigFile().MakeStepNamesUnique = true;
            Click("CommandKind_Edit_NewSequenceFile");
            SequenceFileDocument doc = ActiveDocument;
            var adapters = (ToolStrip)MainFormHarness.Get(mForm.stepInsertPaneCtrl.mStepInsertCtrl, "mAdapterToolbar");
            adapters.Items.Cast<ToolStripItem>().First(i => i.Text == "C/C++ DLL").PerformClick();
            InsertFromPalette("Action");
            InsertFromPalette("SequenceCall");
            InsertFromPalette("Wait");
            InsertFromPalette("SweepLoop");
            InsertFromPalette("End");
            adapters.Items.Cast<ToolStripItem>().First(i => i.Text == "<None>").PerformClick();
            InsertFromPalette("Action");
            Assert.Equal(new[] { "Main (6)", "Action", "SequenceCall", "Wait", "Sweep Loop", "End", "Action_2", "<End Group>" }, MainRows(doc));
            Sequence main = doc.SequenceFile.GetSequence(0);
            Assert.Equal(new[] { "C/C++ DLL", "Sequence", "<None>", "<None>", "<None>", "<None>" }, Enumerable.Range(0, 6).Select(i => main.GetStep(i, StepGroups.StepGroup_Main).Adapter.DisplayName));

            Click("CommandKind_Edit_Undo");
            Assert.Equal(new[] { "Main (5)", "Action", "SequenceCall", "Wait", "Sweep Loop", "End", "<End Group>" }, MainRows(doc));

            Click("FILE_CLOSE", "No");
            Assert.DoesNotContain(doc, mForm.MdiChildren);
            Assert.Single(mMessages);
            MainForm.GetConfigFile().MakeStepNamesUnique = false;
        }

        // The save prompt of a modified file: Cancel keeps the window and its changes, Yes writes them to the file, No
        // discards them and the file reopens as it is on disk.
        [Fact]
        public void ClosePromptCancelKeepsTheWindowAndYesSaves()
        {
            string path = MakeFile("prompt.seq", "Alpha");
            Click("FILE_OPEN", path);
            SequenceFileDocument doc = ActiveDocument;
            InsertFromPalette("Action");

            Click("FILE_CLOSE", "Cancel");
            Assert.Contains(doc, mForm.MdiChildren);
            Assert.Contains("Action", StepRows(doc));

            Click("FILE_CLOSE", "Yes");
            Assert.DoesNotContain(doc, mForm.MdiChildren);
            Click("FILE_OPEN", path);
            string[] saved = StepRows(ActiveDocument);
            Assert.Contains("Action", saved);
            InsertFromPalette("Wait");
            Click("FILE_CLOSE", "No");
            Click("FILE_OPEN", path);
            Assert.Equal(saved, StepRows(ActiveDocument));
            Assert.False(ActiveDocument.FileHolder.IsModified);
            Click("FILE_CLOSE");
        }

        // Yes to the save prompt of an untitled file asks for a path; cancelling that keeps the window and its changes.
        [Fact]
        public void CancelledSaveAsOfAnUntitledFileKeepsItOpen()
        {
            Click("CommandKind_Edit_NewSequenceFile");
            SequenceFileDocument doc = ActiveDocument;
            InsertFromPalette("Action");

            Click("FILE_CLOSE", "Yes", "Cancel");
            Assert.Contains(doc, mForm.MdiChildren);
            Assert.Equal(new[] { "Main (1)", "Action", "<End Group>" }, MainRows(doc));

            Click("FILE_CLOSE", "No");
            Assert.DoesNotContain(doc, mForm.MdiChildren);
        }

        // Selects the step row named stepName in the steps list, as a click on it does.
        static void SelectStep(SequenceFileDocument doc, string stepName)
        {
            doc.ShowStepsPane();
            var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
            ListViewItem row = list.Items.Cast<ListViewItem>().First(r => r.Text == stepName);
            list.SelectedItems.Clear();
            list.FocusedItem = row;
            row.Selected = true;
            Application.DoEvents();
            list.Focus();
        }

        // Copy and paste put a copy of the selected step below it; Delete removes the selected step; Undo and Redo
        // take the delete back and do it again.
        [Fact]
        public void CopyPasteDeleteAndUndoRedoOnSteps()
        {
            string path = MakeFile("edit.seq", "Alpha", "Beta");
            Click("FILE_OPEN", path);
            SequenceFileDocument doc = ActiveDocument;
            SelectStep(doc, "Alpha");
            Click("EDIT_COPY");
            Click("EDIT_PASTE");
            Assert.Equal(new[] { "Main (3)", "Alpha", "Alpha", "Beta", "<End Group>" }, MainRows(doc));

            SelectStep(doc, "Beta");
            Click("EDIT_DELETE");
            Assert.Equal(new[] { "Main (2)", "Alpha", "Alpha", "<End Group>" }, MainRows(doc));
            Click("CommandKind_Edit_Undo");
            Assert.Equal(new[] { "Main (3)", "Alpha", "Alpha", "Beta", "<End Group>" }, MainRows(doc));
            Click("CommandKind_Edit_Redo");
            Assert.Equal(new[] { "Main (2)", "Alpha", "Alpha", "<End Group>" }, MainRows(doc));

            Click("FILE_CLOSE", "No");
            Assert.DoesNotContain(doc, mForm.MdiChildren);
        }
    }
}
