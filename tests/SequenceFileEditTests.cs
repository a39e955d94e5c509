using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;
using Xunit;

namespace SeqEdit.Tests
{
    // Sequence files, continued: the diff with another file, opening from the recent-files list and by a drop, Save As
    // renaming the file in captions and history, and renaming, moving and selecting steps, also with real clicks and keys.
    public partial class SequenceFileTests
    {
        // Opens the menu as a click on it does, so that its lists are filled.
        void OpenMenu(string key)
        {
            var menu = (PopupMenuTool)mForm.toolbarsMgr.Tools[key];
            MainFormHarness.Call(mForm, "toolbarsMgr_BeforeToolDropdown", mForm.toolbarsMgr, new BeforeToolDropdownEventArgs(menu));
            MainFormHarness.Call(mForm, "toolbarsMgr_AfterToolCloseup", mForm.toolbarsMgr, new ToolDropdownEventArgs(menu));
        }

        string[] ListItems(string key)
        {
            return ((ListTool)mForm.toolbarsMgr.Tools[key]).ListToolItems.Cast<ListToolItem>().Select(i => i.Text).ToArray();
        }

        // Clicks the item of a list tool.
        void ClickItem(string key, int index, params string[] answers)
        {
            var list = (ListTool)mForm.toolbarsMgr.Tools[key];
            list.SelectedItemIndex = index;
            WithAnswers(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(list, list.ListToolItems[index])), answers);
            Application.DoEvents();
        }

        // Waits for the file differ's report line number `line` (1-based): the two paths it got and its verdict.
        static string[] DifferReport(string log, int line)
        {
            var watch = Stopwatch.StartNew();
            Func<string[]> lines = () => File.Exists(log) ? File.ReadAllText(log).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            while (!(lines().Length >= line && File.ReadAllText(log).EndsWith("\n")) && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(lines().Length >= line, "the file differ did not report");
            string[] parts = lines()[line - 1].Trim().Split('"');
            return new[] { parts[1], parts[3], parts[4] };
        }

        // With one file open a file dialog picks the other file (one that is not XML differs); with two open, the
        // selection dialog lists the other one. The differ gets the chosen file first and the active file second. A
        // modified active file is offered for saving first: Cancel diffs nothing, Yes saves it and diffs the saved file.
        [Fact]
        public void DiffWithAnotherFileHandsTheChosenFileAndTheActiveFileToTheDiffer()
        {
            // Only this test's files are open.
            CloseDocuments();
            try
            {
                string first = MakeFile("seqfile2-diff1.seq", "Alpha");
                string second = MakeFile("seqfile2-diff2.seq", "Beta");
                string log = Path.Combine(MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.Application), "FileDiffer.log");
                File.Delete(log);
                Click("FILE_OPEN", first);
                SequenceFileDocument doc1 = ActiveDocument;
                Click("DIFF_SEQUENCE_FILE_WITH", second);
                Assert.Equal(new[] { second, first, ": differ" }, DifferReport(log, 1));
                string junk = Path.Combine(MainFormHarness.EngineFolder, "junk.seq");
                File.WriteAllText(junk, "not a sequence file");
                Click("DIFF_SEQUENCE_FILE_WITH", junk);
                Assert.Equal(new[] { junk, first, ": differ" }, DifferReport(log, 2));

                Click("FILE_OPEN", second);
                doc1.Activate();
                InsertFromPalette("Action");
                Click("DIFF_SEQUENCE_FILE_WITH", "OK", "Cancel");
                Assert.Contains("seqfile2-diff2.seq", mDialogs.Last());
                Assert.Equal("PROMPT_TO_SAVE_BEFORE_DIFFING", mMessages.Last());
                Assert.False(FileHasStep(first, "Action"));

                Click("DIFF_SEQUENCE_FILE_WITH", "OK", "Yes");
                Assert.True(FileHasStep(first, "Action"));
                Assert.Equal(new[] { second, first, ": differ" }, DifferReport(log, 3));
                Assert.Equal(3, File.ReadAllLines(log).Length);
            }
            finally
            {
                CloseDocuments();
            }
        }

        // A closed file heads the recent-files list of the File menu and its item opens it again; a file dropped on the
        // main window opens, and a dropped file that is gone is reported while the others still open. Save As renames
        // the file in its caption and in the back list of another window, whose entry then leads to it.
        [Fact]
        public void RecentFilesDropAndSaveAsFollowTheFile()
        {
            try
            {
                string recent = MakeFile("seqfile2-recent.seq", "Alpha");
                Click("FILE_OPEN", recent);
                Click("FILE_CLOSE");
                OpenMenu("FILE");
                Assert.Contains("seqfile2-recent.seq", ListItems("CommandKind_MRUFiles_Set")[0]);
                ClickItem("CommandKind_MRUFiles_Set", 0);
                Assert.Contains("seqfile2-recent.seq", ActiveDocument.Text);
                Assert.Contains("Alpha", StepRows(ActiveDocument));
                Click("FILE_CLOSE");

                string dropped = MakeFile("seqfile2-dropped.seq", "Beta");
                string missing = Path.Combine(MainFormHarness.EngineFolder, "seqfile2-missing.seq");
                int windows = mForm.MdiChildren.Length;
                var data = new DataObject(DataFormats.FileDrop, new[] { missing, dropped });
                WithAnswers(() => mForm.MainForm_DragDrop(mForm, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy)), "OK");
                Assert.Contains("seqfile2-missing.seq", mMessages.Last());
                Assert.Equal(windows + 1, mForm.MdiChildren.Length);
                Assert.Contains("seqfile2-dropped.seq", ActiveDocument.Text);
                Assert.Contains("Beta", StepRows(ActiveDocument));
                Click("FILE_CLOSE");

                string calleePath = MakeFile("seqfile2-callee.seq", "Gamma");
                string callerPath = MakeFile("seqfile2-caller.seq", (engine, file) =>
                {
                    Step call = engine.NewStep("Sequence Adapter", "SequenceCall");
                    call.Name = "Call Callee";
                    var module = (SequenceCallModule)call.Module;
                    module.UseCurrentFile = false;
                    module.SequenceFilePath = calleePath;
                    module.SequenceName = "MainSequence";
                    file.GetSequenceByName("MainSequence").InsertStep(call, 0, StepGroups.StepGroup_Main);
                });
                Click("FILE_OPEN", callerPath);
                SequenceFileDocument caller = ActiveDocument;
                DoubleClickStep(caller, "Call Callee");
                SequenceFileDocument callee = ActiveDocument;
                Assert.NotSame(caller, callee);
                OpenMenu("NAV_BACK");
                Assert.Equal(new[] { "MainSequence (seqfile2-caller.seq)" }, ListItems("NAV_BACK_LIST"));

                caller.Activate();
                string renamed = Path.Combine(MainFormHarness.EngineFolder, "seqfile2-renamed.seq");
                Click("SAVE_AS_CURRENT", renamed);
                Assert.Contains("seqfile2-renamed.seq", caller.Text);
                callee.Activate();
                OpenMenu("NAV_BACK");
                Assert.Equal(new[] { "MainSequence (seqfile2-renamed.seq)" }, ListItems("NAV_BACK_LIST"));
                ClickItem("NAV_BACK_LIST", 0);
                Assert.Same(caller, ActiveDocument);
            }
            finally
            {
                CloseDocuments();
            }
        }

        // Clicks Rename and gives the edit box it opens on the step's or sequence's name, if one is open (a box that loses
        // the focus takes its text as it is, so the name is typed right away).
        TextBox StartRename(ListView list)
        {
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools["EDIT_RENAME"], null));
            var box = (TextBox)MainFormHarness.Get(MainFormHarness.Get(list, "item_control"), "edit_text_box");
            return box != null && box.Visible ? box : null;
        }

        // Rename opens the step's name for editing and Enter takes the new name; Cut and Paste move a step below the
        // selected one; each is taken back by Undo. Select All selects every step, and Rename then opens no edit box.
        [Fact]
        public void RenameCutPasteAndSelectAllOnStepsWithUndo()
        {
            try
            {
                string path = MakeFile("seqfile2-edit.seq", "Alpha", "Beta", "Gamma");
                Click("FILE_OPEN", path);
                SequenceFileDocument doc = ActiveDocument;
                var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
                SelectStep(doc, "Beta");
                TextBox box = StartRename(list);
                box.Text = "Measure";
                MainFormHarness.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Application.DoEvents();
                Assert.Equal(new[] { "Main (3)", "Alpha", "Measure", "Gamma", "<End Group>" }, MainRows(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "Main (3)", "Alpha", "Beta", "Gamma", "<End Group>" }, MainRows(doc));

                SelectStep(doc, "Alpha");
                Click("EDIT_CUT");
                Assert.Equal(new[] { "Main (2)", "Beta", "Gamma", "<End Group>" }, MainRows(doc));
                SelectStep(doc, "Gamma");
                Click("EDIT_PASTE");
                Assert.Equal(new[] { "Main (3)", "Beta", "Gamma", "Alpha", "<End Group>" }, MainRows(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "Main (2)", "Beta", "Gamma", "<End Group>" }, MainRows(doc));
                Click("CommandKind_Edit_Undo");
                Assert.Equal(new[] { "Main (3)", "Alpha", "Beta", "Gamma", "<End Group>" }, MainRows(doc));

                SelectStep(doc, "Alpha");
                Click("EDIT_SELECT_ALL");
                Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, list.SelectedItems.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Null(StartRename(list));

                Click("FILE_CLOSE", "No");
                Assert.DoesNotContain(doc, mForm.MdiChildren);
            }
            finally
            {
                CloseDocuments();
            }
        }

        // With a variable selected in the focused Variables pane, the EDIT menu's Rename opens its name for editing, Select All
        // selects every row, and Copy, Paste, Cut and Delete act on it, each taken back by one Undo.
        [Fact]
        public void EditMenuActsOnTheSelectedVariables()
        {
            try
            {
                SequenceFile file = MainForm.GetTSEngine().NewSequenceFile();
                PropertyObject locals = file.GetSequenceByName("MainSequence").Locals;
                foreach (string name in new[] { "Tins", "Lid", "Open" })
                    locals.NewSubProperty(name, PropertyValueTypes.Number, false, "", 0);
                string path = Path.Combine(MainFormHarness.EngineFolder, "seqfile2-vars.seq");
                file.Save(path);
                Click("FILE_OPEN", path);
                SequenceFileDocument doc = ActiveDocument;
                locals = doc.SequenceFile.GetSequenceByName("MainSequence").Locals;
                doc.ShowVariablesPane();
                var panel = doc.VariablesViewControl.WndPropertyPanel;
                Func<string> names = () => string.Join(" ", Enumerable.Range(0, locals.GetNumSubProperties("")).Select(i => locals.GetNthSubProperty("", i, 0).Name));
                Func<string, int> row = name => Enumerable.Range(0, panel.GetNumberOfLines()).First(r => (panel.GetRowData(r) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)?.Identifier == name);
                Action<string> select = name =>
                {
                    if (!panel.GetRowData(row("Locals")).IsExpanded())
                        panel.GetRowData(row("Locals")).Expand();
                    panel.SelectSingleRow(row(name));
                    panel.Focus();
                    Application.DoEvents();
                };
                select("Lid");
                Click("EDIT_RENAME");
                Assert.NotNull(panel.ActiveInputWindow);
                panel.EndEditing(false);
                Click("EDIT_SELECT_ALL");
                Assert.Equal(panel.GetNumberOfLines(), panel.SelectedRows.Count);
                select("Tins");
                Click("EDIT_COPY");
                Click("EDIT_PASTE");
                Assert.Equal("Tins Tins_2 Lid Open", names());
                select("Open");
                Click("EDIT_CUT");
                Assert.Equal("Tins Tins_2 Lid", names());
                select("Lid");
                Click("EDIT_DELETE");
                Assert.Equal("Tins Tins_2", names());
                foreach (string state in new[] { "Tins Tins_2 Lid", "Tins Tins_2 Lid Open", "Tins Lid Open" })
                {
                    Click("CommandKind_Edit_Undo");
                    Assert.Equal(state, names());
                }
            }
            finally
            {
                CloseDocuments();
            }
        }

        // Runs the program's own message loop (only there do keys reach the message filters and Mono's key
        // preprocessing) while the input, on a worker thread, drives the X display and reads the form through Invoke.
        void WithMessageLoop(Action input)
        {
            var loop = new ApplicationContext();
            Exception failure = null;
            var worker = new System.Threading.Thread(() =>
            {
                try { input(); }
                catch (Exception ex) { failure = ex; }
                finally { mForm.BeginInvoke((Action)loop.ExitThread); }
            });
            worker.Start();
            Application.Run(loop);
            worker.Join();
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        T OnForm<T>(Func<T> read)
        {
            return (T)mForm.Invoke(read);
        }

        // Sends real input (xdotool) and gives the form up to five seconds to reach the expected state.
        void Input(string xdotool, Func<bool> done)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", xdotool) { UseShellExecute = false }))
                process.WaitForExit();
            for (int i = 0; i < 50 && !OnForm(done); i++)
                System.Threading.Thread.Sleep(100);
        }

        // A click on a step keeps the keyboard focus in the steps list, so the EDIT menu, opened next, offers Delete for it.
        [Fact]
        public void ClickOnStepKeepsTheFocusInTheStepsList()
        {
            try
            {
                Click("FILE_OPEN", MakeFile("seqfile2-click.seq", "Prime Pump", "Flush", "Dry"));
                SequenceFileDocument doc = ActiveDocument;
                doc.ShowStepsPane();
                var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
                WithMessageLoop(() =>
                {
                    foreach (string step in new[] { "Flush", "Dry" })
                    {
                        Point p = OnForm(() =>
                        {
                            ListViewItem row = list.Items.Cast<ListViewItem>().First(r => r.Text == step);
                            row.EnsureVisible();
                            return list.PointToScreen(new Point(row.Bounds.Left + 20, row.Bounds.Top + row.Bounds.Height / 2));
                        });
                        Input("mousemove " + p.X + " " + p.Y + " click 1", () => list.SelectedItems.Count == 1 && list.SelectedItems[0].Text == step);
                        // What the selection change sets off (pane refreshes, deferred activations) is let run first.
                        System.Threading.Thread.Sleep(500);
                        OnForm(() => { OpenMenu("EDIT"); return 0; });
                        Assert.Same(doc.StepsList, OnForm(() => MiscUtil.GetDeepestActiveControlWithType<IEditSupport>()));
                        Assert.True(OnForm(() => mForm.toolbarsMgr.Tools["EDIT_DELETE"].SharedProps.Enabled), step);
                    }
                });
            }
            finally
            {
                CloseDocuments();
            }
        }

        // With the steps list focused, Delete deletes the selected step, Ctrl+Z brings it back and F2 renames a step, as
        // the EDIT menu's items do: real keys, each press a new one.
        [Fact]
        public void ShortcutKeysDeleteUndoAndRenameSteps()
        {
            try
            {
                Click("FILE_OPEN", MakeFile("seqfile2-keys.seq", "Prime Pump", "Flush", "Dry"));
                SequenceFileDocument doc = ActiveDocument;
                SelectStep(doc, "Flush");
                var list = (ListView)MainFormHarness.Get(doc.StepsList, "mList");
                Func<TextBox> box = () => (TextBox)MainFormHarness.Get(MainFormHarness.Get(list, "item_control"), "edit_text_box");
                WithMessageLoop(() =>
                {
                    Input("key Delete", () => MainRows(doc).Length == 4);
                    Assert.Equal(new[] { "Main (2)", "Prime Pump", "Dry", "<End Group>" }, OnForm(() => MainRows(doc)));
                    Input("key ctrl+z", () => MainRows(doc).Length == 5);
                    Assert.Equal(new[] { "Main (3)", "Prime Pump", "Flush", "Dry", "<End Group>" }, OnForm(() => MainRows(doc)));
                    OnForm(() => { SelectStep(doc, "Dry"); return 0; });
                    Input("key F2", () => box() != null && box().Visible);
                    Input("type Bake", () => box().Text == "Bake");
                    Input("key Return", () => MainRows(doc).Contains("Bake"));
                    Assert.Equal(new[] { "Main (3)", "Prime Pump", "Flush", "Bake", "<End Group>" }, OnForm(() => MainRows(doc)));
                });
            }
            finally
            {
                CloseDocuments();
            }
        }
    }
}
