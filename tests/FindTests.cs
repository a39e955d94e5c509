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
    // Find (issue 20): the Find dialog on the active sequence file, the results in Find Results 1, find next, replace.
    [Collection("MainForm")]
    public class FindTests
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

        // Runs a step of the job while a timer hands each new Find dialog to the handler, records and closes each
        // message box and closes other dialogs (posted, because mono's timer does not tick again while its handler waits in a nested dialog).
        void Run(Action run, Action<Form> dialogHandler = null)
        {
            var seen = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if ((f is FindDlg || f.Modal) && f.Visible && seen.Add(f))
                        f.BeginInvoke((Action)(() =>
                        {
                            if (f is FindDlg)
                                dialogHandler(f);
                            else if (f.GetType().Name != "MessageBoxForm")
                                f.Close(); // going to a comment shows it in the object's dialog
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
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
            }
            finally { timer.Stop(); timer.Dispose(); }
        }

        void Tool(string key, Action<Form> dialogHandler = null)
        {
            Run(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), dialogHandler);
        }

        static void Check(Form dlg, string name, bool value)
        {
            ((CheckBox)MainFormHarness.Get(dlg, name)).Checked = value;
        }

        void Find(string text, bool comments, bool matchCase)
        {
            Tool("FIND", f =>
            {
                ((ComboBox)MainFormHarness.Get(f, "mFindStringCombo")).Text = text;
                Check(f, "mValuesCheckbox", true);
                Check(f, "mStringCheckbox", true);
                Check(f, "mNamesCheckbox", false);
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
        // "world" finds nothing. The results show in Find Results 1; find next walks them and wraps; replacing
        // the text of the value's match with "Earth" gives "Hello Earth".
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

                Results.SelectItem(0, true);
                ((TextBox)MainFormHarness.Get(pane1, "mReplaceTextCtrl")).Text = "Earth";
                Run(() => MainFormHarness.Call(pane1, "mReplaceTextBtn_Click", null, EventArgs.Empty));
                Assert.Empty(mMessages);
                Assert.Equal("Hello Earth", file.GetSequence(0).Locals.GetValString("Msg", 0));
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
    }
}
