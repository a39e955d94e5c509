using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // The main window's own jobs: options, layouts, panes, window list, about box, title and status bar, exit.
    [Collection("MainForm")]
    public class MainWindowTests
    {
        readonly MainForm mForm;

        public MainWindowTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        void Click(string key)
        {
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null));
        }

        // Runs the action on the first open form that matches (a modal dialog) from a timer, then stops; a failing
        // action, or no such form within 20 s, closes the open dialogs so that the test ends.
        static Timer WhenOpen(Func<Form, bool> match, Action<Form> action)
        {
            var timer = new Timer { Interval = 100 };
            DateTime end = DateTime.Now.AddSeconds(20);
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null && DateTime.Now < end)
                    return;
                timer.Stop();
                try
                {
                    if (form == null)
                        throw new TimeoutException("no dialog");
                    action(form);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("WhenOpen: " + ex);
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        Console.WriteLine("WhenOpen closes " + open.GetType().Name + ": " + open.Text + " " + (text == null ? "" : text.GetValue(open)));
                        open.Close();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        static void PressOkOnMessageBox()
        {
            WhenOpen(f => f.GetType().Name == "MessageBoxForm", f => ((IButtonControl)f.AcceptButton ?? f.Controls.OfType<Button>().First()).PerformClick());
        }

        SeqEditOptionsDlg NewOptionsDialog()
        {
            return new SeqEditOptionsDlg((LayoutManager)MainFormHarness.Get(mForm, "mLayoutManager"), (ConfigFile)MainFormHarness.Get(mForm, "mConfigFile"));
        }

        // SEQEDIT_OPTIONS_DLG: changes on the General tab, confirmed with OK, are written and read back the same.
        [Fact]
        public void OptionsDialogOkWritesTheConfigurationThatReadsBackTheSame()
        {
            var config = (ConfigFile)MainFormHarness.Get(mForm, "mConfigFile");
            int oldSize = config.SequenceFileMaxMRUListSize;
            bool oldUnique = config.MakeStepNamesUnique;
            WhenOpen(f => f is SeqEditOptionsDlg, f =>
            {
                ((NumericUpDown)MainFormHarness.Get(f, "mSequenceFileMRUMaxSize")).Value = 7;
                ((CheckBox)MainFormHarness.Get(f, "mMakeStepNamesUniqueCheckbox")).Checked = !oldUnique;
                ((Button)MainFormHarness.Get(f, "okBtn")).PerformClick();
            });
            Click("SEQEDIT_OPTIONS_DLG");
            try
            {
                mForm.mApplicationManager.ReloadConfigFile();
                var reread = new ConfigFile(mForm.mApplicationManager.ConfigFile);
                Assert.Equal(7, reread.SequenceFileMaxMRUListSize);
                Assert.Equal(!oldUnique, reread.MakeStepNamesUnique);
            }
            finally
            {
                config = new ConfigFile(mForm.mApplicationManager.ConfigFile);
                MainFormHarness.Set(mForm, "mConfigFile", config);
                config.SequenceFileMaxMRUListSize = oldSize;
                config.MakeStepNamesUnique = oldUnique;
                config.WriteIfModified();
            }
        }

        // Cancel reverts the tabbed MDI mode and the lock that the dialog applied at once.
        [Fact]
        public void OptionsDialogCancelRevertsTabbedMdiAndLock()
        {
            bool tabbed = mForm.UseTabbedMDIMode;
            bool locked = mForm.UIConfigLocked;
            using (SeqEditOptionsDlg dlg = NewOptionsDialog())
            {
                WhenOpen(f => f == dlg, f =>
                {
                    ((Infragistics.Win.UltraWinEditors.UltraCheckEditor)MainFormHarness.Get(f, "tabbedMDICheckbox")).Checked = !tabbed;
                    ((Infragistics.Win.UltraWinEditors.UltraCheckEditor)MainFormHarness.Get(f, "mLockUIConfigCheckbox")).Checked = !locked;
                    Assert.Equal(!tabbed, mForm.UseTabbedMDIMode);
                    ((Button)MainFormHarness.Get(f, "cancelBtn")).PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, dlg.ShowDialog(mForm));
            }
            Assert.Equal(tabbed, mForm.UseTabbedMDIMode);
            Assert.Equal(locked, mForm.UIConfigLocked);
        }

        // Layouts on the UI Configuration tab: save a named layout, load it, delete it (confirmed with OK).
        [Fact]
        public void NamedLayoutIsSavedLoadedAndDeleted()
        {
            using (SeqEditOptionsDlg dlg = NewOptionsDialog())
            {
                var list = (ListBox)MainFormHarness.Get(dlg, "layoutList");
                ((TextBox)MainFormHarness.Get(dlg, "saveLayoutNameTextBox")).Text = "MyLayout";
                MainFormHarness.Call(dlg, "saveLayoutBtn_Click", null, EventArgs.Empty);
                Assert.Contains("MyLayout", list.Items.Cast<string>());
                Assert.Equal("MyLayout", list.SelectedItem);
                string file = Path.Combine(mForm.Engine.ConfigDirectory, "SeqEdit", "layout_MyLayout.bin");
                Assert.True(LayoutManager.IsCompatibleFileVersion(file));

                MainFormHarness.Call(dlg, "loadLayoutBtn_Click", null, EventArgs.Empty);
                Assert.True(mForm.Visible);

                PressOkOnMessageBox();
                MainFormHarness.Call(dlg, "deleteLayoutBtn_Click", null, EventArgs.Empty);
                Assert.DoesNotContain("MyLayout", list.Items.Cast<string>());
                Assert.False(File.Exists(file));
            }
        }

        // An empty (blank) layout name is refused with a message and nothing is saved.
        [Fact]
        public void BlankLayoutNameIsRefused()
        {
            using (SeqEditOptionsDlg dlg = NewOptionsDialog())
            {
                var list = (ListBox)MainFormHarness.Get(dlg, "layoutList");
                int count = list.Items.Count;
                string shown = null;
                WhenOpen(f => f.GetType().Name == "MessageBoxForm", f => { shown = string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)) + f.Text; f.Close(); });
                ((TextBox)MainFormHarness.Get(dlg, "saveLayoutNameTextBox")).Text = "   ";
                MainFormHarness.Call(dlg, "saveLayoutBtn_Click", null, EventArgs.Empty);
                Assert.NotNull(shown);
                Assert.Equal(count, list.Items.Count);
            }
        }

        // Each VIEW_..._PANE key shows a closed pane again and makes it the active pane.
        [Fact]
        public void ViewPaneKeysShowAndActivateTheirPanes()
        {
            foreach (var entry in new[] { Tuple.Create("VIEW_OUTPUT_PANE", (Control)MainFormHarness.Get(mForm, "outputPaneCtrl")), Tuple.Create("VIEW_WINDOWLIST_PANE", (Control)MainFormHarness.Get(mForm, "windowListPaneCtrl")),
                Tuple.Create("VIEW_CALLSTACK_PANE", (Control)mForm.mCallStackCtrl) })
            {
                DockableControlPane pane = mForm.dockManager.PaneFromControl(entry.Item2);
                pane.Closed = true;
                Click(entry.Item1);
                Assert.False(pane.Closed, entry.Item1);
                Assert.True(pane.IsActive, entry.Item1);
                Application.DoEvents();
            }
        }

        // The window list pane counts the open windows per group; a new sequence file shows under "Sequence Files (n)".
        [Fact]
        public void WindowListGroupsCountTheOpenWindows()
        {
            var bar = (Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar)MainFormHarness.Get(MainFormHarness.Get(mForm, "windowListPaneCtrl"), "mExplorerBar");
            int before = bar.Groups["SEQUENCE FILES"].Items.Count;
            SequenceFile file = mForm.mApplicationManager.NewSequenceFile();
            Application.DoEvents();
            Form doc = mForm.MdiChildren.OfType<SequenceFileDocument>().First(d => d.SequenceFile == file);
            try
            {
                Assert.Equal(before + 1, bar.Groups["SEQUENCE FILES"].Items.Count);
                Assert.Equal("SEQFILES_GRP (" + (before + 1) + ")", bar.Groups["SEQUENCE FILES"].Text);
                Assert.StartsWith("EXECUTIONS_GRP (", bar.Groups["EXECUTIONS"].Text);
                Assert.StartsWith("OTHER_GRP (", bar.Groups["OTHER"].Text);
            }
            finally
            {
                doc.Close();
                Application.DoEvents();
            }
            Assert.True(doc.IsDisposed || !doc.Visible, "document still open");
            Assert.Equal("SEQFILES_GRP (" + before + ")", bar.Groups["SEQUENCE FILES"].Text);
        }

        // ABOUT_BOX opens the splash screen as the about box, which draws the engine's and editor's version lines.
        [Fact]
        public void AboutBoxShowsTheEngineVersion()
        {
            bool shownAsAbout = false;
            int textPixels = -1;
            WhenOpen(f => f is SplashScreen, f =>
            {
                shownAsAbout = (bool)MainFormHarness.Get(f, "mDisplayAsAboutBox");
                var picture = (Control)MainFormHarness.Get(f, "splashScreenPictCtrl");
                PropertyInfo about = picture.GetType().GetProperty("DisplayAsAboutBox");
                using (var withText = Render(picture))
                {
                    about.SetValue(picture, false);
                    using (var withoutText = Render(picture))
                    {
                        textPixels = 0;
                        for (int y = 380; y < Math.Min(440, picture.Height); y++)
                            for (int x = 0; x < Math.Min(400, picture.Width); x++)
                                if (withText.GetPixel(x, y) != withoutText.GetPixel(x, y))
                                    textPixels++;
                    }
                }
                f.Close();
            });
            Click("ABOUT_BOX");
            Assert.True(shownAsAbout);
            Assert.True(textPixels > 0, "no version lines drawn");
        }

        static System.Drawing.Bitmap Render(Control control)
        {
            var bitmap = new System.Drawing.Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        // The title comes from its resource (which takes the mode); the status bar panes show the user, the environment and the process model.
        [Fact]
        public void TitleAndStatusBarPanesShowTheirSources()
        {
            // The title resource holds the mode in a %1 placeholder; the stand-in's resource lookup answers with the symbol.
            Assert.StartsWith(Environment.Is64BitProcess ? "MAIN_TITLE_64" : "MAIN_TITLE_32", mForm.Text);
            var panes = ((MainFormStatusBarCtrl)MainFormHarness.Get(mForm, "statusBarCtrl")).statusBar.Panes;
            User user = mForm.Engine.CurrentUser;
            Assert.Equal(user == null ? "" : user.LoginName, panes["User"].Text);
            Assert.NotEqual("", panes["EngineEnvironment"].Text);
            Assert.NotNull(panes["ProcessModel"].Text);
        }

        // EXIT_APP with a modified file asks to save; Cancel on that prompt keeps the editor open.
        [Fact]
        public void ExitCancelledOnTheSavePromptKeepsTheEditorOpen()
        {
            SequenceFile file = mForm.mApplicationManager.NewSequenceFile();
            Application.DoEvents();
            Form doc = mForm.MdiChildren.OfType<SequenceFileDocument>().First(d => d.SequenceFile == file);
            int changeCount = file.AsPropertyObjectFile().ChangeCount;
            file.AsPropertyObjectFile().IncChangeCount();
            bool closingReached = false;
            System.ComponentModel.CancelEventHandler guard = (s, e) => { closingReached = true; e.Cancel = true; };
            mForm.Closing += guard;
            bool prompted = false;
            WhenOpen(f => f is PromptToSaveModifiedFilesDlg, f => { prompted = true; f.DialogResult = DialogResult.Cancel; });
            try
            {
                Click("EXIT_APP");
                Application.DoEvents();
                Assert.True(prompted);
                Assert.False(closingReached);
                Assert.True(mForm.Visible);
                Assert.False(mForm.IsDisposed);
            }
            finally
            {
                mForm.Closing -= guard;
                file.AsPropertyObjectFile().ChangeCount = changeCount;
                doc.Close();
                Application.DoEvents();
            }
        }
    }
}
