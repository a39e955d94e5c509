using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using Microsoft.Samples.VirtualListView;
using Xunit;

namespace SeqEdit.Tests
{
    // Find: the Find dialog on the active sequence file, the results in Find Results 1, find next, replace.
    [Collection("MainForm")]
    public partial class FindTests
    {
        readonly MainForm mForm;

        public FindTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        SequenceFileDocument OpenExampleFile(out SequenceFile file)
        {
            Engine engine = MainForm.GetTSEngine();
            file = engine.NewSequenceFile();
            Sequence seq = file.GetSequence(0);
            seq.Locals.NewSubProperty("Msg", PropertyValueTypes.String, false, "", 0);
            seq.Locals.SetValString("Msg", 0, "Hello World");
            Step step = engine.NewStep("", "Action");
            step.Name = "Greet";
            step.Comment = "Say World";
            seq.InsertStep(step, 0, StepGroups.StepGroup_Main);
            string path = Path.Combine(MainFormHarness.EngineFolder, "find" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(path);
            Application.DoEvents();
            return doc;
        }

        readonly List<string> mMessages = new List<string>();
        Action<Form> mOtherDialog = f => f.Close();

        // Runs a step of the job while a timer hands each new Find dialog to the handler, records and closes each
        // message box and closes other dialogs (posted, because mono's timer does not tick again while its handler waits in a nested dialog).
        void Run(Action run, Action<Form> dialogHandler = null)
        {
            var seen = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if ((f is FindDlg || f is FindInFilesDlg || f.Modal) && f.Visible && seen.Add(f))
                        f.BeginInvoke((Action)(() =>
                        {
                            if (f is FindDlg || f is FindInFilesDlg)
                                dialogHandler(f);
                            else if (f.GetType().Name != "MessageBoxForm")
                                mOtherDialog(f); // going to a comment shows it in the object's dialog
                            else
                            {
                                var text = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                                mMessages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                                f.Close();
                            }
                        }));
            };
            timer.Start();
            try
            {
                run();
                // The panes take the engine's results from a timer; wait (bounded) until neither is searching.
                for (int i = 0; i < 40 && (i < 2 || Searching("mFindResultsPaneCtrl_1") || Searching("mFindResultsPaneCtrl_2")); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
            }
            finally { timer.Stop(); timer.Dispose(); }
        }

        bool Searching(string pane) => ((Timer)MainFormHarness.Get(MainFormHarness.Get(mForm, pane), "mGetResultsTimer")).Enabled;

        void Tool(string key, Action<Form> dialogHandler = null)
        {
            Run(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), dialogHandler);
        }

        // Mono's ComboBox takes a remembered search string that equals the text ignoring case in its place, so
        // the remembered strings are cleared from the box first.
        static void FindText(Form dlg, string text)
        {
            var combo = (ComboBox)MainFormHarness.Get(dlg, "mFindStringCombo");
            combo.Items.Clear();
            combo.Text = text;
        }

        static void Check(Form dlg, string name, bool value)
        {
            ((CheckBox)MainFormHarness.Get(dlg, name)).Checked = value;
        }

        void Find(string text, bool comments, bool matchCase, bool names = false)
        {
            Tool("FIND", f =>
            {
                FindText(f, text);
                Check(f, "mValuesCheckbox", true);
                Check(f, "mStringCheckbox", true);
                Check(f, "mNamesCheckbox", names);
                Check(f, "mTypeNamesCheckbox", false);
                Check(f, "mAttributesCheckbox", false);
                Check(f, "mCommentsCheckbox", comments);
                Check(f, "mMatchCaseCheckbox", matchCase);
                Check(f, "mMatchWholeWordCheckbox", false);
                Check(f, "mRegExprCheckbox", false);
                Check(f, "mLimitSearchToCheckbox", false);
                Check(f, "mUsePane2Checkbox", false);
                ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
            });
        }

        VirtualListView Results => (VirtualListView)MainFormHarness.Get(mForm.GetFindResultsPaneCtrl(), "mResultsListView");

        void Close(SequenceFileDocument doc, SequenceFile file)
        {
            file.ChangeCount = 0;
            doc.Close();
            Application.DoEvents();
        }

        // "World" in string values finds Locals.Msg only; with comments also the step's comment; with Match case
        // "world" finds nothing; "Gree" with names finds the step's name. The results show in Find Results 1; find next walks them and wraps; replacing
        // the text of the value's match with the shorter "Sea" is undone, the row then replaced with "Earth" gives "Hello Earth";
        // a shorter Replace Value is undone too; the step's name takes a replace with a space.
        [Fact]
        public void FindListsMatchesInFindResults1AndReplaceEditsTheValue()
        {
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            try
            {
                FindResultsPaneCtrl pane1 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_1");

                Find("world", false, true);
                Assert.Empty(mMessages);
                Assert.Same(pane1, mForm.GetFindResultsPaneCtrl());
                Assert.Equal(0, Results.ItemCount);

                Find("Gree", false, false, true);
                Assert.Equal(1, Results.ItemCount);
                Assert.Contains("Greet", string.Join(" ", Row(0)));

                Find("World", true, false);
                Assert.Equal(2, Results.ItemCount);
                Tool("FIND_NEXT");
                Assert.Equal(new[] { 0 }, Results.SelectedIndices.Cast<int>().ToArray());
                Tool("FIND_NEXT");
                Tool("FIND_NEXT");
                Assert.Equal(0, Results.SelectedIndices[0]);
                Assert.Empty(mMessages);

                Find("World", false, false);
                Assert.Equal(1, Results.ItemCount);
                Assert.Contains("Locals.Msg", string.Concat(Results.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text)));

                var replace = (TextBox)MainFormHarness.Get(pane1, "mReplaceTextCtrl");
                Action<string, string> replaceWith = (text, handler) =>
                {
                    Results.SelectItem(0, true);
                    replace.Text = text;
                    Run(() => MainFormHarness.Call(pane1, handler, null, EventArgs.Empty));
                };
                replaceWith("Sea", "mReplaceTextBtn_Click");
                Tool("CommandKind_Edit_Undo");
                Assert.Equal("Hello World", file.GetSequence(0).Locals.GetValString("Msg", 0));
                replaceWith("Earth", "mReplaceTextBtn_Click");
                Assert.Equal("Hello Earth", file.GetSequence(0).Locals.GetValString("Msg", 0));
                replaceWith("Hi", "mReplaceValueBtn_Click");
                Assert.Equal("Hi", file.GetSequence(0).Locals.GetValString("Msg", 0));
                Tool("CommandKind_Edit_Undo");
                Assert.Equal("Hello Earth", file.GetSequence(0).Locals.GetValString("Msg", 0));
                Find("Gree", false, false, true);
                replaceWith("Warm Gree", "mReplaceTextBtn_Click");
                Assert.Equal("Warm Greet", file.GetSequence(0).GetStep(0, StepGroups.StepGroup_Main).Name);
                Assert.Empty(mMessages);
            }
            finally
            {
                Close(doc, file);
            }
        }

        // An invalid regular expression is refused with its error and the dialog stays open.
        [Fact]
        public void FindRefusesAnInvalidRegularExpression()
        {
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            bool stayedOpen = false;
            try
            {
                Tool("FIND", f =>
                {
                    ((ComboBox)MainFormHarness.Get(f, "mFindStringCombo")).Text = "Wor(ld";
                    Check(f, "mRegExprCheckbox", true);
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                    stayedOpen = f.Visible && f.DialogResult == DialogResult.None;
                    ((Button)MainFormHarness.Get(f, "mCancelBtn")).PerformClick();
                });
                Assert.Contains("Wor(ld", Assert.Single(mMessages));
                Assert.True(stayedOpen);
            }
            finally
            {
                Close(doc, file);
            }
        }

        string[] Row(int i) => Results.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(t => t.Text).ToArray();

        int[] Selected => Results.SelectedIndices.Cast<int>().ToArray();

        // The variable the sequence file window's variables view has focused.
        static string FocusedVariable(SequenceFileDocument doc)
        {
            return doc.VariablesViewControl.FocusedData?.PropertyObject?.Name;
        }

        // With no row selected find previous goes to the last result and find next to the first; both wrap at
        // the ends; each step goes to the result's location (Locals.Msg is focused in the variables view; the
        // step's comment opens in its dialog, which closed without a change leaves the file unmodified; an attribute
        // added there marks it modified and one Undo takes it back).
        [Fact]
        public void FindNextAndPreviousWrapAtBothEndsAndGoToEachLocation()
        {
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            try
            {
                Find("World", true, false);
                Assert.Equal(2, Results.ItemCount);
                int msgRow = Row(0).Any(t => t.Contains("Locals.Msg")) ? 0 : 1;
                Results.SelectedIndices.Clear();
                Tool("FIND_PREVIOUS");
                Assert.Equal(new[] { 1 }, Selected);
                Tool("FIND_PREVIOUS");
                Assert.Equal(new[] { 0 }, Selected);
                Tool("FIND_PREVIOUS");
                Assert.Equal(new[] { 1 }, Selected);
                Tool("FIND_NEXT");
                Assert.Equal(new[] { 0 }, Selected);
                if (msgRow == 1)
                    Tool("FIND_NEXT");
                Assert.Equal(new[] { msgRow }, Selected);
                Assert.Equal("Msg", FocusedVariable(doc));
                Assert.Empty(mMessages);
                Assert.False(doc.FileHolder.IsModified);

                mOtherDialog = f => { f.Controls.OfType<TextBox>().Last().Text = "Note"; f.AcceptButton.PerformClick(); };
                Tool("FIND_NEXT");
                PropertyObject step = file.GetSequence(0).GetStep(0, StepGroups.StepGroup_Main).AsPropertyObject();
                Assert.True(step.Exists("Attributes.Note", 0));
                Assert.True(doc.FileHolder.IsModified);
                Tool("CommandKind_Edit_Undo");
                Assert.False(step.Exists("Attributes.Note", 0));

                // Shown again after going to a step, the pane's header takes a real click, which sorts.
                Tool("VIEW_FIND_RESULTS_1_PANE");
                Func<object> sortColumn = () => MainFormHarness.Get(mForm.GetFindResultsPaneCtrl(), "m_lastSortColumn");
                ExecutionTests.RealClick(Results, Results.Columns[2].Width / 2, 6, () => (int)sortColumn() == 2);
                Assert.Equal(2, sortColumn());
            }
            finally
            {
                Close(doc, file);
            }
        }

        static void FindInFilesOptions(Form f, string text, string scopeRadio)
        {
            ((Button)MainFormHarness.Get(f, "mResetToDefaultsBtn")).PerformClick();
            FindText(f, text);
            ((RadioButton)MainFormHarness.Get(f, scopeRadio)).Checked = true;
            foreach (string name in new[] { "mMatchCaseCheckbox", "mMatchWholeWordCheckbox", "mRegExprCheckbox", "mNamesCheckbox", "mCommentsCheckbox", "mUsePane2Checkbox" })
                Check(f, name, false);
            Check(f, "mValuesCheckbox", true);
        }

        static SequenceFile WriteFileWithMsg(string path)
        {
            SequenceFile file = MainForm.GetTSEngine().NewSequenceFile();
            Locals(file).NewSubProperty("Msg", PropertyValueTypes.String, false, "", 0);
            Locals(file).SetValString("Msg", 0, "Hello World");
            file.Save(path);
            return file;
        }

        static PropertyObject Locals(SequenceFile file) => file.GetSequence(0).Locals;

        // Find in files over a folder searches every sequence file under it and names each file; going to a result's
        // location (Enter in the results list; the FIND_RESULTS_GOTO_LOCATION tool asks for the active form, which
        // there is not without a window manager) opens its file and focuses the variable. Over all open files, the
        // open ones are searched and the closed file under the folder is not.
        [Fact]
        public void FindInFilesOverAFolderAndOverOpenFilesNamesEachFileAndGoesToTheLocation()
        {
            ConfigFile config = MainForm.GetConfigFile();
            uint searchFor = config.Find_SearchForOptions, filter = config.Find_FilterOptions;
            string folder = Path.Combine(MainFormHarness.EngineFolder, "fif" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            string first = Path.Combine(folder, "first.seq"), second = Path.Combine(folder, "sub", "second.seq");
            WriteFileWithMsg(first);
            WriteFileWithMsg(second);
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            SequenceFileDocument opened = null;
            try
            {
                Tool("FIND_IN_FILES", f =>
                {
                    FindInFilesOptions(f, "World", "mAllSeqFileUnderDirRadioBtn");
                    ((ComboBox)MainFormHarness.Get(f, "mAllSeqFilesUnderDirCombo")).Text = folder;
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                });
                Assert.Empty(mMessages);
                Assert.Equal(2, Results.ItemCount);
                string[] files = { Row(0)[1], Row(1)[1] };
                Assert.Contains(files, t => t.Contains("first.seq"));
                Assert.Contains(files, t => t.Contains("second.seq"));
                Assert.All(new[] { 0, 1 }, i => Assert.Contains("Locals.Msg", Row(i)[2]));

                int firstRow = files[0].Contains("first.seq") ? 0 : 1;
                Results.SelectedIndices.Clear();
                Results.SelectItem(firstRow, true);
                FindResultsPaneCtrl pane = mForm.GetFindResultsPaneCtrl();
                Run(() => MainFormHarness.Call(pane, "mResultsListView_KeyDown", Results, new KeyEventArgs(Keys.Return)));
                opened = mForm.GetDocByFilePath(first, false) as SequenceFileDocument;
                Assert.NotNull(opened);
                Assert.Same(opened, mForm.ActiveMdiChild);
                Assert.Equal("Msg", FocusedVariable(opened));

                Tool("FIND_IN_FILES", f =>
                {
                    FindInFilesOptions(f, "World", "mAllOpenSeqFilesRadioBtn");
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                });
                string[] openFiles = Enumerable.Range(0, Results.ItemCount).Select(i => Row(i)[1]).ToArray();
                Assert.Contains(openFiles, t => t.Contains("first.seq"));
                Assert.Contains(openFiles, t => t.Contains(Path.GetFileName(file.Path)));
                Assert.DoesNotContain(openFiles, t => t.Contains("second.seq"));
                Assert.Empty(mMessages);
            }
            finally
            {
                if (opened != null)
                    Close(opened, opened.SequenceFile);
                Close(doc, file);
                config.Find_SearchForOptions = searchFor;
                config.Find_FilterOptions = filter;
            }
        }

        // A value edited since the search is refused by replace (a warning, the value kept); after a new search the
        // replace of both rows of the value goes through, and one Undo restores the value.
        [Fact]
        public void ReplaceRefusesAValueEditedSinceTheSearchAndUndoRestoresAReplace()
        {
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            FindResultsPaneCtrl pane1 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_1");
            try
            {
                Find("World", false, false);
                Assert.Equal(1, Results.ItemCount);
                Locals(file).SetValString("Msg", 0, "World to World");
                Results.SelectItem(0, true);
                ((TextBox)MainFormHarness.Get(pane1, "mReplaceTextCtrl")).Text = "Sea";
                Run(() => MainFormHarness.Call(pane1, "mReplaceTextBtn_Click", null, EventArgs.Empty));
                Assert.Contains("REPLACE_FAILED", Assert.Single(mMessages));
                Assert.Equal("World to World", Locals(file).GetValString("Msg", 0));

                Find("World", false, false);
                Results.SelectItem(0, true);
                Results.SelectItem(1, true);
                Run(() => MainFormHarness.Call(pane1, "mReplaceTextBtn_Click", null, EventArgs.Empty));
                Assert.Single(mMessages);
                Assert.Equal("Sea to Sea", Locals(file).GetValString("Msg", 0));
                Tool("CommandKind_Edit_Undo");
                Assert.Equal("World to World", Locals(file).GetValString("Msg", 0));
            }
            finally
            {
                Close(doc, file);
            }
        }
    }
}
