using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Xunit;

namespace SeqEdit.Tests
{
    // Sequence files, continued: the sequences pane and its columns, back/forward navigation and following a sequence
    // call, the diff with the disk version, Save All and Close All.
    public partial class SequenceFileTests
    {
        static string MakeFile(string name, Action<Engine, SequenceFile> fill)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            fill(engine, file);
            string path = Path.Combine(MainFormHarness.EngineFolder, name);
            file.Save(path);
            engine.ReleaseSequenceFileEx(file, 0);
            return path;
        }

        static ListView SequencesList(SequenceFileDocument doc)
        {
            return (ListView)MainFormHarness.Get(MainFormHarness.Get(doc, "mSequencesList"), "mList");
        }

        static string[] SequenceRows(SequenceFileDocument doc)
        {
            return SequencesList(doc).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static string CurrentSequence(SequenceFileDocument doc)
        {
            return doc.mSeqFileMgr.Sequence.Name;
        }

        // Clicks the sequence's row in the sequences pane.
        static void SelectSequence(SequenceFileDocument doc, string name)
        {
            doc.ShowSequencesPane();
            ListView list = SequencesList(doc);
            list.Items.Cast<ListViewItem>().First(r => r.Text == name).Selected = true;
            Application.DoEvents();
            doc.ActiveControl = list;
        }

        // Closes the sequence file windows a test left open, discarding their changes.
        void CloseDocuments()
        {
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f.Modal || f.GetType().Name == "MessageBoxForm"));
                Button no = modal == null ? null : All(modal).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "No");
                if (no != null)
                    no.PerformClick();
                else
                    modal?.Close();
            };
            timer.Start();
            try
            {
                foreach (SequenceFileDocument doc in mForm.MdiChildren.OfType<SequenceFileDocument>().ToArray())
                    StepDocuments.Close(mForm, doc);
            }
            finally
            {
                timer.Dispose();
            }
        }

        static bool FileHasStep(string path, string stepName)
        {
            return File.ReadAllText(path).Contains("kind=\"Step\" name=\"" + stepName + "\"");
        }

        // Insert Sequence adds a sequence below the current one and makes it current; Rename (in the row's edit box, Enter
        // takes the name) and Delete act on the sequence selected in the pane; Undo and Redo take back and do again the
        // insert and the rename; a name another sequence has is refused with a message.
        [Fact]
        public void SequencesPaneInsertsRenamesAndDeletesSequences()
        {
            try
            {
                string path = MakeFile("seqfile-sequences.seq", "Alpha");
                Click("FILE_OPEN", path);
                SequenceFileDocument doc = ActiveDocument;
                void Rename(string name, params string[] answers)
                {
                    TextBox box = StartRename(SequencesList(doc));
                    box.Text = name;
                    WithAnswers(() => MainFormHarness.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter)), answers);
                }
                Click("CommandKind_Edit_InsertSequence");
                Assert.Equal(new[] { "MainSequence", "Sequence" }, SequenceRows(doc));
                Assert.Equal("Sequence", CurrentSequence(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "MainSequence" }, SequenceRows(doc));
                Click("CommandKind_Edit_Redo");
                Assert.Equal(new[] { "MainSequence", "Sequence" }, SequenceRows(doc));

                SelectSequence(doc, "Sequence");
                Rename("Power Up");
                Assert.Equal(new[] { "MainSequence", "Power Up" }, SequenceRows(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "MainSequence", "Sequence" }, SequenceRows(doc));
                Click("CommandKind_Edit_Redo");
                Assert.Equal(new[] { "MainSequence", "Power Up" }, SequenceRows(doc));

                SelectSequence(doc, "Power Up");
                Rename("MainSequence", "OK");
                Assert.Equal(new[] { "MainSequence", "Power Up" }, SequenceRows(doc));
                Assert.Contains("MainSequence", mMessages.Last());

                SelectSequence(doc, "Power Up");
                Click("EDIT_DELETE");
                Assert.Equal(new[] { "MainSequence" }, SequenceRows(doc));
                Assert.Equal("MainSequence", CurrentSequence(doc));

                Click("FILE_CLOSE", "No");
                Assert.DoesNotContain(doc, mForm.MdiChildren);
            }
            finally
            {
                CloseDocuments();
            }
        }

        // The comment and requirements columns of the sequences pane show the sequence's comment and its requirement
        // links, and each toggle hides or shows its column in every open file.
        [Fact]
        public void SequencesPaneCommentAndRequirementsColumnsFollowTheirToggles()
        {
            string path = MakeFile("seqfile-columns.seq", (engine, file) =>
            {
                Sequence main = file.GetSequenceByName("MainSequence");
                main.Comment = "Checks the supply";
                main.NewSubProperty("Requirements", PropertyValueTypes.Container, false, "", 0);
                main.NewSubProperty("Requirements.Links", PropertyValueTypes.String, true, "", 0);
                PropertyObject links = main.GetPropertyObject("Requirements.Links", 0);
                links.SetNumElements(2, 0);
                links.SetValStringByOffset(0, 0, "R1");
                links.SetValStringByOffset(1, 0, "R2");
            });
            object layout = MainFormHarness.Get(MainFormHarness.Get(MainFormHarness.Get(mForm, "mLayoutManager"), "mPersistedSettings"), "mSequenceListLayout");
            Click("FILE_OPEN", path);
            SequenceFileDocument doc = ActiveDocument;
            ListView list = SequencesList(doc);
            string[] Headers() => list.Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray();
            string[] Cells() => list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray();
            try
            {
                Assert.Equal(new[] { "Sequence", "Comments", "Requirements" }, Headers());
                Assert.Equal(new[] { "MainSequence", "Checks the supply", "R1, R2" }, Cells());

                Click("SEQFILE_SEQLIST_SHOW_COMMENTS");
                Assert.Equal(new[] { "Sequence", "Requirements" }, Headers());
                Assert.Equal(new[] { "MainSequence", "R1, R2" }, Cells());
                Click("SEQFILE_SEQLIST_SHOW_REQUIREMENTS");
                Assert.Equal(new[] { "Sequence" }, Headers());

                Click("SEQFILE_SEQLIST_SHOW_COMMENTS");
                Click("SEQFILE_SEQLIST_SHOW_REQUIREMENTS");
                Assert.Equal(new[] { "Sequence", "Comments", "Requirements" }, Headers());
            }
            finally
            {
                MainFormHarness.Set(layout, "mShowSequenceComments", true);
                MainFormHarness.Set(layout, "mShowSequenceRequirements", true);
                CloseDocuments();
            }
        }

        // Double-clicks the step's row in the steps pane.
        void DoubleClickStep(SequenceFileDocument doc, string stepName)
        {
            doc.ShowStepsPane();
            Application.DoEvents();
            var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
            Rectangle bounds = list.Items.Cast<ListViewItem>().First(r => r.Text == stepName).Bounds;
            WithAnswers(() =>
            {
                MainFormHarness.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, bounds.X + 5, bounds.Y + bounds.Height / 2, 0));
                MainFormHarness.Call(list, "OnDoubleClick", EventArgs.Empty);
            });
            Application.DoEvents();
        }

        // Back and Forward retrace the sequences shown; double-clicking a sequence call opens the called file at the
        // called sequence, and Back returns to the caller, Forward to the called file again.
        [Fact]
        public void BackAndForwardRetraceSequencesAndACallFollowedIntoAnotherFile()
        {
            try
            {
                string calleePath = MakeFile("seqfile-callee.seq", (engine, file) => file.InsertSequence(new Sequence { Name = "Target" }, 1));
                string callerPath = MakeFile("seqfile-caller.seq", (engine, file) =>
                {
                    file.InsertSequence(new Sequence { Name = "Sub" }, 1);
                    Step call = engine.NewStep("Sequence Adapter", "SequenceCall");
                    call.Name = "Call Target";
                    var module = (SequenceCallModule)call.Module;
                    module.UseCurrentFile = false;
                    module.SequenceFilePath = calleePath;
                    module.SequenceName = "Target";
                    file.GetSequenceByName("MainSequence").InsertStep(call, 0, StepGroups.StepGroup_Main);
                });
                Click("FILE_OPEN", callerPath);
                SequenceFileDocument caller = ActiveDocument;
                SelectSequence(caller, "Sub");
                Assert.Equal("Sub", CurrentSequence(caller));
                Click("NAV_BACK");
                Assert.Equal("MainSequence", CurrentSequence(caller));
                Click("NAV_FORWARD");
                Assert.Equal("Sub", CurrentSequence(caller));
                Click("NAV_BACK");
                // Nothing is left to go back to.
                Click("NAV_BACK");
                Assert.Equal("MainSequence", CurrentSequence(caller));

                DoubleClickStep(caller, "Call Target");
                SequenceFileDocument callee = ActiveDocument;
                Assert.NotSame(caller, callee);
                Assert.Contains("seqfile-callee.seq", callee.Text);
                Assert.Equal("Target", CurrentSequence(callee));

                Click("NAV_BACK");
                Assert.Same(caller, ActiveDocument);
                Assert.Equal("MainSequence", CurrentSequence(caller));
                Click("NAV_FORWARD");
                Assert.Same(callee, ActiveDocument);

                // A followed file, edited, asks to save when closed; No leaves the disk file as it is, and it is read
                // from there when the call is followed again.
                InsertFromPalette("Action");
                Click("FILE_CLOSE", "No");
                Assert.Equal("PROMPT_SAVE_CHANGES", mMessages.Last());
                DoubleClickStep(caller, "Call Target");
                Assert.DoesNotContain("Action", StepRows(ActiveDocument));

                Click("FILE_CLOSE");
                caller.Activate();
                Click("FILE_CLOSE");
                Assert.DoesNotContain(caller, mForm.MdiChildren);
                Assert.DoesNotContain(callee, mForm.MdiChildren);
            }
            finally
            {
                CloseDocuments();
            }
        }

        // Diff with the disk version hands the disk file and a copy of the file as edited to the file differ, which
        // finds them the same until the file is edited (a click on a step is no edit, nor an adapter change taken back
        // by Undo); an untitled file has no disk version and the command does nothing.
        [Fact]
        public void DiffWithDiskVersionHandsTheDiskFileAndTheEditedCopyToTheDiffer()
        {
            try
            {
                string path = MakeFile("seqfile-diff.seq", "Alpha");
                string log = Path.Combine(MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.Application), "FileDiffer.log");
                File.Delete(log);
                Click("FILE_OPEN", path);
                SelectStep(ActiveDocument, "Alpha"); // the step settings pane reads its module
                Click("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION");
                Assert.Equal(": same", DifferReport(log, 1)[2]);
                object general = MainFormHarness.Get(MainFormHarness.Get(MainFormHarness.Get(mForm.StepSettingsControl, "mPropertiesTabPageControl"), "mPropertySettingsCtrl"), "mGeneralSettingsPanel");
                Assert.True(((NationalInstruments.TestStand.SeqEdit.Support.TSComboBox)MainFormHarness.Get(general, "mAdapterComboBox")).SetControlText("C/C++ DLL"));
                Click("CommandKind_Edit_Undo");
                Click("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION");
                Assert.Equal(": same", DifferReport(log, 2)[2]);
                InsertFromPalette("Action");
                Click("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION");
                string[] report = DifferReport(log, 3);
                Assert.Equal(path, report[0]);
                Assert.True(FileHasStep(report[1], "Action"), report[1]);
                Assert.False(FileHasStep(path, "Action"));
                Assert.Equal(": differ", report[2]);
                Click("FILE_CLOSE", "No");

                Click("CommandKind_Edit_NewSequenceFile");
                string work = MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TS_TestStandWorkDir);
                int copies = Directory.GetFiles(work).Length;
                Click("DIFF_SEQUENCE_FILE_WITH_DISK_VERSION");
                Assert.Equal(copies, Directory.GetFiles(work).Length);
                Click("FILE_CLOSE");
            }
            finally
            {
                CloseDocuments();
            }
        }

        // Save All writes every modified file; Close All Windows lists the modified files in one prompt, where Cancel
        // keeps every window and Discard closes every window, asking nothing more and leaving the files on disk as they were.
        [Fact]
        public void SaveAllWritesEveryModifiedFileAndCloseAllListsThemInOnePrompt()
        {
            try
            {
                string first = MakeFile("seqfile-all1.seq", "Alpha");
                string second = MakeFile("seqfile-all2.seq", "Beta");
                Click("FILE_OPEN", first);
                SequenceFileDocument doc1 = ActiveDocument;
                InsertFromPalette("Action");
                Click("FILE_OPEN", second);
                SequenceFileDocument doc2 = ActiveDocument;
                InsertFromPalette("Action");
                Assert.True(doc1.FileHolder.IsModified && doc2.FileHolder.IsModified);

                Click("SAVE_ALL");
                Assert.False(doc1.FileHolder.IsModified || doc2.FileHolder.IsModified);
                Assert.True(FileHasStep(first, "Action") && FileHasStep(second, "Action"));

                SelectStep(doc2, "Beta");
                Click("EDIT_DELETE");
                doc1.Activate();
                SelectStep(doc1, "Alpha");
                Click("EDIT_DELETE");
                Click("CLOSE_ALL_WINDOWS", "Cancel");
                Assert.Single(mDialogs);
                Assert.Contains("seqfile-all1.seq", mDialogs[0]);
                Assert.Contains("seqfile-all2.seq", mDialogs[0]);
                Assert.Contains(doc1, mForm.MdiChildren);
                Assert.Contains(doc2, mForm.MdiChildren);

                Click("CLOSE_ALL_WINDOWS", "No");
                Assert.DoesNotContain(doc1, mForm.MdiChildren);
                Assert.DoesNotContain(doc2, mForm.MdiChildren);
                Assert.True(FileHasStep(first, "Alpha") && FileHasStep(second, "Beta"));
            }
            finally
            {
                CloseDocuments();
            }
        }
        // Double-clicks the named template in the Templates list of the insertion palette, opening its folder first.
        void InsertTemplate(string folder, string name)
        {
            var view = mForm.stepInsertPaneCtrl.mStepInsertCtrl.TemplatesViewControl;
            DragonNet.WndPropertyPanel.WndPropertyPanel panel = view.WndPropertyPanel;
            int Row(string rowName) => Enumerable.Range(0, panel.GetNumberOfLines()).First(i => (panel.GetRowData(i) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)?.PropertyObject?.Name == rowName);
            if (!panel.GetRowData(Row(folder)).IsExpanded())
                panel.GetRowData(Row(folder)).Expand();
            view.FocusCellRow = Row(name);
            WithAnswers(() => MainFormHarness.Call(panel, "OnDoubleClick", EventArgs.Empty));
            Application.DoEvents();
        }

        // With insertions below the selection turned off, a step template goes above the selected step and the next one
        // below it, with unique names, and one Undo removes the last; a sequence template goes to the end of the file
        // under a name of its own.
        [Fact]
        public void TemplatesInsertStepsAroundTheSelectionAndSequencesWithUniqueNames()
        {
            Engine engine = MainForm.GetTSEngine();
            var palette = mForm.stepInsertPaneCtrl.mStepInsertCtrl;
            PropertyObject root = palette.TemplatesFile.Data.GetPropertyObject("Root", 0);
            PropertyObject folder = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
            folder.Name = "Mine";
            folder.Comment = "NI_TEMPLATE_CATEGORY";
            Step template = engine.NewStep("", "Action");
            folder.SetPropertyObject("Measure", 1, template);
            folder.SetPropertyObject("MainSequence", 1, new Sequence());
            int count = root.GetNumElements();
            root.SetPropertyObjectByOffset(count, 0, folder);
            palette.TemplatesViewControl.Rebuild();
            MainForm.GetConfigFile().MakeStepNamesUnique = true;
            bool insertBelow = NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet.InsertBelow;
            NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet.InsertBelow = false;
            try
            {
                string path = MakeFile("seqfile-templates.seq", "Alpha", "Beta");
                Click("FILE_OPEN", path);
                SequenceFileDocument doc = ActiveDocument;
                SelectStep(doc, "Alpha");
                InsertTemplate("Mine", "Measure");
                InsertTemplate("Mine", "Measure");
                Assert.Equal(new[] { "Main (4)", "Measure", "Measure_2", "Alpha", "Beta", "<End Group>" }, MainRows(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "Main (3)", "Measure", "Alpha", "Beta", "<End Group>" }, MainRows(doc));

                InsertTemplate("Mine", "MainSequence");
                Assert.Equal(new[] { "MainSequence", "MainSequence_2" }, SequenceRows(doc));
            }
            finally
            {
                MainForm.GetConfigFile().MakeStepNamesUnique = false;
                NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet.InsertBelow = insertBelow;
                root.SetNumElements(count, 0);
                palette.TemplatesViewControl.Rebuild();
                CloseDocuments();
            }
        }
    }
}
