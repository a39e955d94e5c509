using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using Xunit;

namespace SeqEdit.Tests
{
    // QuickDrop inserts a step by typing its name; Esc closes it; its place is kept in the user's settings.
    [Collection("MainForm")]
    public partial class QuickDropTests
    {
        readonly MainForm mForm;

        public QuickDropTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        int mOpenedChangeCount;

        // A sequence file with steps A, B and C in Main of MainSequence, opened as the program opens files.
        SequenceFileDocument OpenFileWithThreeSteps(out Sequence sequence)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            sequence = file.GetSequence(0);
            foreach (string name in new[] { "A", "B", "C" })
            {
                Step step = engine.NewStep("", "Action");
                step.Name = name;
                sequence.InsertStep(step, sequence.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            }
            string path = Path.Combine(MainFormHarness.EngineFolder, "QuickDrop" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            SequenceFile opened = mForm.mApplicationManager.OpenSequenceFile(path);
            Application.DoEvents();
            var document = (SequenceFileDocument)mForm.ActiveMdiChild;
            Assert.Same(opened, document.SequenceFile);
            sequence = document.mSeqFileMgr.Sequence;
            mOpenedChangeCount = opened.ChangeCount;
            document.StepsList.CtlCursor = document.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, 1);
            document.ActiveControl = document.mStepsListContainer;
            return document;
        }

        // The document asks to save a modified file before it closes; the test's changes are discarded by
        // marking the file unmodified first (its change count back to the one it was opened with).
        void CloseDiscarding(SequenceFileDocument document)
        {
            document.SequenceFile.ChangeCount = mOpenedChangeCount;
            document.Close();
            Application.DoEvents();
        }

        // Runs LAUNCH_QUICKDROP through the main form's tool handler; the open dialog is handed to the action.
        void LaunchQuickDrop(Action<Form> withDialog)
        {
            Exception failure = null;
            string message = null;
            bool handled = false;
            int ticks = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (++ticks > 300)
                    foreach (Form stuck in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        message = (message ?? "") + " stuck " + stuck.GetType().Name + ": " + stuck.Text;
                        stuck.Close();
                    }
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                {
                    message = BoxText(box);
                    box.Close();
                    return;
                }
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "QuickDropUI" && f.Visible);
                if (dialog == null || handled)
                    return;
                handled = true;
                try
                {
                    withDialog(dialog);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                if (dialog.Visible)
                    Key(dialog, (char)27);
            };
            timer.Start();
            try
            {
                MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools["LAUNCH_QUICKDROP"], null));
            }
            finally
            {
                timer.Dispose();
            }
            Assert.True(message == null, "Message box: " + message);
            if (failure != null)
                throw new Exception("In the QuickDrop dialog: " + failure.Message, failure);
        }

        void Tool(string key)
        {
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null));
            Application.DoEvents();
        }

        static void TypeText(Form dialog, string text)
        {
            ((TextBox)MainFormHarness.Get(dialog, "mSearchBox")).Text = text;
        }

        static void Key(Form dialog, char key)
        {
            MainFormHarness.Call(dialog, "mSearchBox_KeyPress", dialog, new KeyPressEventArgs(key));
        }

        static string[] ListedNames(Form dialog)
        {
            var list = (ListView)MainFormHarness.Get(dialog, "mListView");
            return Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].Text).ToArray();
        }

        static object QuickDropSetting(string name)
        {
            Type settings = typeof(MainForm).Assembly.GetType("SeqEdit.Properties.Settings");
            object defaults = settings.GetProperty("Default").GetValue(null);
            return settings.GetProperty(name).GetValue(defaults);
        }

        // Typing "num lim" leaves only the numeric limit step types; Enter inserts one after the cursor step (the second)
        // and puts the cursor on it.
        [Fact]
        public void TypingNumLimAndEnterInsertsANumericLimitStepAsThirdStepOfMain()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                string[] listed = null;
                LaunchQuickDrop(dialog =>
                {
                    Assert.Contains(ListedNames(dialog), n => n.Contains("Action"));
                    TypeText(dialog, "num lim");
                    listed = ListedNames(dialog);
                    Key(dialog, '\r');
                });
                Assert.NotEmpty(listed);
                Assert.All(listed, n => Assert.Contains("NumericLimitTest", n));
                Assert.Equal(4, sequence.GetNumSteps(StepGroups.StepGroup_Main));
                Assert.Equal(new[] { "A", "B", "C" }, new[] { 0, 1, 3 }.Select(i => sequence.GetStep(i, StepGroups.StepGroup_Main).Name));
                Assert.Equal("NumericLimitTest", sequence.GetStep(2, StepGroups.StepGroup_Main).StepTypeName);
                // The cursor is on the new step (its rename starts in the focused control, which Xvfb doesn't keep).
                Assert.Equal(document.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, 2), document.StepsList.CtlCursor);
            }
            finally
            {
                CloseDiscarding(document);
            }
        }

        // Esc closes without inserting; the window's place is stored in the settings and the next opening takes it.
        [Fact]
        public void EscClosesWithoutInsertingAndTheNextOpeningKeepsThePlace()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                LaunchQuickDrop(dialog =>
                {
                    dialog.Location = new Point(123, 45);
                    dialog.Size = new Size(420, 360);
                    TypeText(dialog, "num lim");
                    Key(dialog, (char)27);
                });
                Assert.Equal(3, sequence.GetNumSteps(StepGroups.StepGroup_Main));
                Assert.Equal(new Point(123, 45), QuickDropSetting("QuickDropLocation"));
                Assert.Equal(new Size(420, 360), QuickDropSetting("QuickDropSize"));

                Point reopenedAt = Point.Empty;
                LaunchQuickDrop(dialog => reopenedAt = dialog.Location);
                Assert.Equal(new Point(123, 45), reopenedAt);
                Assert.Equal(3, sequence.GetNumSteps(StepGroups.StepGroup_Main));
            }
            finally
            {
                CloseDiscarding(document);
            }
        }

        // Words that match nothing leave an empty list: the group box is disabled, Up in the empty list (clicked into)
        // leaves the dialog open and Enter inserts nothing.
        [Fact]
        public void EnterWithNoMatchingItemInsertsNothing()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                bool groupEnabled = true, openAfterUp = false, openAfterEnter = false;
                LaunchQuickDrop(dialog =>
                {
                    TypeText(dialog, "num zzqx");
                    groupEnabled = ((ComboBox)MainFormHarness.Get(dialog, "mGroupToDrop")).Enabled;
                    Assert.Empty(ListedNames(dialog));
                    var list = (ListView)MainFormHarness.Get(dialog, "mListView");
                    list.Select();
                    MainFormHarness.Call(dialog, "mListToFilter_PreviewKeyDown", list, new PreviewKeyDownEventArgs(Keys.Up));
                    openAfterUp = dialog.Visible;
                    Key(dialog, '\r');
                    openAfterEnter = dialog.Visible;
                });
                Assert.False(groupEnabled);
                Assert.True(openAfterUp);
                Assert.True(openAfterEnter);
                Assert.Equal(3, sequence.GetNumSteps(StepGroups.StepGroup_Main));
            }
            finally
            {
                CloseDiscarding(document);
            }
        }

        // The text of a message box (Mono draws it, so it is read from the box's own fields).
        static string BoxText(Form box)
        {
            return string.Join(" ", box.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box) as string));
        }
    }
}
