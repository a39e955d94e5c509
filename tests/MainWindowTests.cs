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
        readonly MainFormFixture mFixture;
        MainForm mForm;

        public MainWindowTests(MainFormFixture fixture)
        {
            mFixture = fixture;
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

        // SEQEDIT_OPTIONS_DLG: changes on the General tab, made after loading a layout and confirmed with OK, are the
        // editor's and are written and read back the same; the tabbed windows option changed on the UI Configuration
        // tab stays as OK leaves it.
        [Fact]
        public void OptionsDialogOkWritesTheConfigurationThatReadsBackTheSame()
        {
            var config = (ConfigFile)MainFormHarness.Get(mForm, "mConfigFile");
            int oldSize = config.SequenceFileMaxMRUListSize;
            bool oldUnique = config.MakeStepNamesUnique;
            bool tabbed = mForm.UseTabbedMDIMode;
            WhenOpen(f => f is SeqEditOptionsDlg, f =>
            {
                ((TextBox)MainFormHarness.Get(f, "saveLayoutNameTextBox")).Text = "OptionsLayout";
                MainFormHarness.Call(f, "saveLayoutBtn_Click", null, EventArgs.Empty);
                MainFormHarness.Call(f, "loadLayoutBtn_Click", null, EventArgs.Empty);
                ((NumericUpDown)MainFormHarness.Get(f, "mSequenceFileMRUMaxSize")).Value = 7;
                ((CheckBox)MainFormHarness.Get(f, "mMakeStepNamesUniqueCheckbox")).Checked = !oldUnique;
                ((Infragistics.Win.UltraWinEditors.UltraCheckEditor)MainFormHarness.Get(f, "tabbedMDICheckbox")).Checked = !tabbed;
                ((Button)MainFormHarness.Get(f, "okBtn")).PerformClick();
            });
            Click("SEQEDIT_OPTIONS_DLG");
            try
            {
                Assert.Equal(!tabbed, mForm.UseTabbedMDIMode);
                Assert.Equal(!oldUnique, ((ConfigFile)MainFormHarness.Get(mForm, "mConfigFile")).MakeStepNamesUnique);
                mForm.mApplicationManager.ReloadConfigFile();
                var reread = new ConfigFile(mForm.mApplicationManager.ConfigFile);
                Assert.Equal(7, reread.SequenceFileMaxMRUListSize);
                Assert.Equal(!oldUnique, reread.MakeStepNamesUnique);
            }
            finally
            {
                File.Delete(Path.Combine(mForm.Engine.ConfigDirectory, "SeqEdit", "layout_OptionsLayout.bin"));
                mForm.UseTabbedMDIMode = tabbed;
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
        // The station globals, types, users and analyzer windows, which hide when closed, leave "Other" when FILE_CLOSE
        // closes them maximized.
        [Fact]
        public void WindowListGroupsCountTheOpenWindows()
        {
            var bar = (Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar)MainFormHarness.Get(MainFormHarness.Get(mForm, "windowListPaneCtrl"), "mExplorerBar");
            // The tab strip, like the list, holds the windows on screen, each once.
            Assert.Equal(mForm.MdiChildren.Where(f => f.Visible).OrderBy(f => f.GetHashCode()), MainFormHarness.TabbedForms(mForm).OrderBy(f => f.GetHashCode()));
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

            string project = MainForm.GetConfigFile().CurrentAnalyzerProject;
            foreach (string key in new[] { "SHOW_GLOBALS", "SHOW_TYPES", "SHOW_USERS", "SHOW_ANALYZER" })
            {
                Assert.Empty(MainFormHarness.AnswerDialogs(() => Click(key)));
                Form other = mForm.ActiveMdiChild;
                other.WindowState = FormWindowState.Maximized;
                Application.DoEvents();
                var items = bar.Groups["OTHER"].Items.Cast<Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarItem>();
                Assert.Single(items, i => i.Tag == other);
                Assert.Single(MainFormHarness.TabbedForms(mForm), f => f == other);
                Click("FILE_CLOSE");
                Application.DoEvents();
                Assert.False(other.Visible, key);
                Assert.DoesNotContain(items, i => i.Tag == other);
                Assert.DoesNotContain(other, MainFormHarness.TabbedForms(mForm));
                other.WindowState = FormWindowState.Normal;
            }
            MainForm.GetConfigFile().CurrentAnalyzerProject = project;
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

        // EXIT_APP with nothing modified closes the main window: the station globals, users and type palettes windows,
        // which hide instead of closing, don't keep it open. It starts from a newly built main form (files the tests before
        // left modified would be asked about); the tests that follow get one too.
        [Fact]
        public void ExitClosesTheMainWindow()
        {
            mForm.Dispose();
            mForm = mFixture.Form = MainFormHarness.Build();
            try
            {
                Assert.Empty(MainFormHarness.AnswerDialogs(() => Click("EXIT_APP")));
                Assert.True(mForm.IsDisposed);
            }
            finally
            {
                if (!mForm.IsDisposed)
                    mForm.Dispose();
                mFixture.Form = MainFormHarness.Build();
            }
        }

        static string MessageText(Form box)
        {
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return text == null ? box.Text : (string)text.GetValue(box);
        }

        static bool IsMessageBox(Form f)
        {
            return f.GetType().Name == "MessageBoxForm";
        }

        DockableControlPane OutputPane()
        {
            return mForm.dockManager.PaneFromControl((Control)MainFormHarness.Get(mForm, "outputPaneCtrl"));
        }

        SequenceFileDocument NewDocument()
        {
            SequenceFile file = mForm.mApplicationManager.NewSequenceFile();
            Application.DoEvents();
            return mForm.MdiChildren.OfType<SequenceFileDocument>().First(d => d.SequenceFile == file);
        }

        static void CloseDocuments(params Form[] docs)
        {
            foreach (Form doc in docs)
                if (doc != null && !doc.IsDisposed)
                    doc.Close();
            Application.DoEvents();
        }

        // RESET_UI_CONFIG asks first: No keeps the current layout, Yes reloads the default one (which shows the output pane).
        [Fact]
        public void ResetUiConfigAsksFirstThenReloadsTheDefaultLayout()
        {
            OutputPane().Closed = true;
            try
            {
                string asked = null;
                WhenOpen(IsMessageBox, f => { asked = MessageText(f); f.DialogResult = DialogResult.No; });
                Click("RESET_UI_CONFIG");
                Assert.Equal("RESET_UI_CONFIG_PROMPT", asked);
                Assert.True(OutputPane().Closed);

                WhenOpen(IsMessageBox, f => f.DialogResult = DialogResult.Yes);
                Click("RESET_UI_CONFIG");
                Application.DoEvents();
                Assert.False(OutputPane().Closed);
            }
            finally
            {
                if (OutputPane().Closed)
                    Click("VIEW_OUTPUT_PANE");
            }
        }

        // LOCK_UI_CONFIG (a click toggles the state button): panes can no longer be dragged or floated, and with the
        // toolbar lock set CUSTOMIZE_TOOLBAR_AND_MENUS is disabled; a second click unlocks.
        [Fact]
        public void LockUiConfigLocksPanesAndToolbarCustomization()
        {
            var lockTool = (StateButtonTool)mForm.toolbarsMgr.Tools["LOCK_UI_CONFIG"];
            LayoutManager.AdditionalPersistedSettings settings = ((LayoutManager)MainFormHarness.Get(mForm, "mLayoutManager")).mPersistedSettings;
            bool toolbarLock = settings.mLockUIConfig_Toolbar_Customization;
            try
            {
                settings.mLockUIConfig_Toolbar_Customization = true;
                lockTool.Checked = true;
                Assert.True(settings.mLockUIConfig);
                Assert.Equal(Infragistics.Win.DefaultableBoolean.False, mForm.dockManager.DefaultPaneSettings.AllowDragging);
                Assert.Equal(Infragistics.Win.DefaultableBoolean.False, mForm.dockManager.DefaultPaneSettings.AllowFloating);
                Assert.False((bool)MainFormHarness.Call(mForm, "NonCommandToolShouldBeEnabled", "CUSTOMIZE_TOOLBAR_AND_MENUS"));

                lockTool.Checked = false;
                Assert.False(settings.mLockUIConfig);
                Assert.Equal(Infragistics.Win.DefaultableBoolean.Default, mForm.dockManager.DefaultPaneSettings.AllowDragging);
                Assert.True((bool)MainFormHarness.Call(mForm, "NonCommandToolShouldBeEnabled", "CUSTOMIZE_TOOLBAR_AND_MENUS"));
            }
            finally
            {
                settings.mLockUIConfig_Toolbar_Customization = toolbarLock;
                if (lockTool.Checked)
                    lockTool.Checked = false;
            }
        }

        // The layout that exit's cleanup saves (SaveCurrentLayout) is the one the next start's InitializeLayout restores.
        [Fact]
        public void CurrentLayoutSavedAtExitIsRestoredAtTheNextStart()
        {
            string file = Path.Combine(mForm.Engine.GetTestStandPath(TestStandPaths.TS_TestStandWorkDir), "layout_current.bin");
            Assert.Equal("", ((ConfigFile)MainFormHarness.Get(mForm, "mConfigFile")).LayoutToLoadAtStartup);
            try
            {
                OutputPane().Closed = true;
                ((LayoutManager)MainFormHarness.Get(mForm, "mLayoutManager")).SaveCurrentLayout();
                Assert.True(LayoutManager.IsCompatibleFileVersion(file));
                OutputPane().Closed = false;

                mForm.InitializeLayout();
                Application.DoEvents();
                Assert.True(OutputPane().Closed);
            }
            finally
            {
                File.Delete(file);
                Click("VIEW_OUTPUT_PANE");
            }
        }

        // CUSTOMIZE_TOOLBAR_AND_MENUS opens the customize dialog; unchecking a toolbar there hides it.
        [Fact]
        public void CustomizeDialogHidesAToolbar()
        {
            UltraToolbar bar = mForm.toolbarsMgr.Toolbars.Cast<UltraToolbar>().First(t => !t.IsMainMenuBar && t.Visible);
            bool shownWithIcon = false;
            WhenOpen(f => f.Text == "Customize", f =>
            {
                shownWithIcon = f.Icon == mForm.Icon;
                var list = f.Controls.OfType<CheckedListBox>().First();
                list.SetItemChecked(list.Items.IndexOf(bar.Text), false);
                f.Controls.OfType<Button>().First().PerformClick();
            });
            try
            {
                Click("CUSTOMIZE_TOOLBAR_AND_MENUS");
                Assert.True(shownWithIcon);
                Assert.False(bar.Visible);
                Assert.False(mForm.toolbarsMgr.Tools["ExeEntryPointLoc"].SharedProps.Visible);
            }
            finally
            {
                bar.Visible = true;
            }
        }

        // With tabbed MDI off, TILE_WINDOWS lays the open documents side by side in the client area and
        // CASCADE_WINDOWS staggers them, the active one last.
        [Fact]
        public void TileAndCascadeArrangeTheOpenDocuments()
        {
            bool tabbed = mForm.UseTabbedMDIMode;
            Form[] maximized = mForm.MdiChildren.Where(f => f.Visible && f.WindowState == FormWindowState.Maximized).ToArray();
            SequenceFileDocument first = NewDocument(), second = NewDocument();
            try
            {
                mForm.UseTabbedMDIMode = false;
                first.WindowState = FormWindowState.Normal;
                second.WindowState = FormWindowState.Normal;
                Application.DoEvents();
                Click("TILE_WINDOWS");
                var client = ((MdiClient)MainFormHarness.Get(mForm, "mMdiClient")).ClientRectangle;
                Assert.False(first.Bounds.IntersectsWith(second.Bounds));
                Assert.True(client.Contains(first.Bounds) && client.Contains(second.Bounds));

                // Small enough that the staggered second one still fits a client area the docked panes have narrowed.
                first.Size = second.Size = new System.Drawing.Size(300, 100);
                Click("CASCADE_WINDOWS");
                int dx = second.Left - first.Left, dy = second.Top - first.Top;
                Assert.True(dx > 0 && dx % 33 == 0 && dy == dx, first.Bounds + " " + second.Bounds);
            }
            finally
            {
                mForm.UseTabbedMDIMode = tabbed;
                CloseDocuments(first, second);
                // Restoring one MDI child restores them all: the windows that were maximized are maximized again.
                foreach (Form f in maximized.Where(f => !f.IsDisposed && f.Visible))
                    f.WindowState = FormWindowState.Maximized;
            }
        }

        // A click on a window list item, or on a window's tab, activates its window. In tabbed mode TILE_WINDOWS puts each
        // window on screen in a tab group of its own, the active one too, and each fills its group's part of the client,
        // so that none covers another; a real click on the tab of another group activates its window; CASCADE_WINDOWS
        // then gathers them into one group, which the active window fills. A window of a tab group offers no maximize box,
        // keeps its group's place and size after a maximize and a minimize, and its title bar's close box then closes it.
        [Fact]
        public void WindowListClickActivatesTheWindow()
        {
            SequenceFileDocument first = NewDocument(), second = NewDocument();
            try
            {
                Assert.Same(second, mForm.ActiveMdiChild);
                object pane = MainFormHarness.Get(mForm, "windowListPaneCtrl");
                var bar = (Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar)MainFormHarness.Get(pane, "mExplorerBar");
                var item = bar.Groups["SEQUENCE FILES"].Items.Cast<Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarItem>().First(i => i.Tag == first);
                MainFormHarness.Call(pane, "mExplorerBar_ItemClick", bar, new Infragistics.Win.UltraWinExplorerBar.ItemEventArgs(item));
                Application.DoEvents();
                Assert.Same(first, mForm.ActiveMdiChild);

                // A mouse click on the second window's tab activates it.
                TabControl tabs = mForm.Controls.Find("MdiTabStrip", false).Single().Controls.OfType<TabControl>().Single();
                int index = tabs.TabPages.Cast<TabPage>().ToList().FindIndex(p => ((Infragistics.Win.UltraWinTabbedMdi.MdiTab)p.Tag).Form == second);
                System.Drawing.Rectangle rect = tabs.GetTabRect(index);
                MainFormHarness.Call(tabs, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, rect.X + rect.Width / 2, rect.Y + rect.Height / 2, 0));
                Application.DoEvents();
                Assert.Same(second, mForm.ActiveMdiChild);

                Click("TILE_WINDOWS");
                Application.DoEvents();
                Form[] shown = mForm.MdiChildren.Where(f => f.Visible).ToArray();
                var client = ((MdiClient)MainFormHarness.Get(mForm, "mMdiClient")).ClientRectangle;
                Control strip = mForm.Controls.Find("MdiTabStrip", false).Single();
                Assert.Equal(shown.Length, strip.Controls.OfType<TabControl>().Count());
                foreach (Form f in shown)
                {
                    Assert.True(client.Contains(f.Bounds), f.Text + " " + f.Bounds + " " + client);
                    Assert.DoesNotContain(shown, o => o != f && o.Bounds.IntersectsWith(f.Bounds));
                }
                tabs = strip.Controls.OfType<TabControl>().Single(t => ((Infragistics.Win.UltraWinTabbedMdi.MdiTab)t.TabPages[0].Tag).Form == first);
                rect = tabs.GetTabRect(0);
                System.Drawing.Point point = tabs.PointToScreen(new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                System.Diagnostics.Process.Start("xdotool", $"mousemove {point.X} {point.Y} click 1").WaitForExit();
                for (int i = 0; i < 100 && mForm.ActiveMdiChild != first; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Same(first, mForm.ActiveMdiChild);

                Click("CASCADE_WINDOWS");
                Application.DoEvents();
                Assert.Single(strip.Controls.OfType<TabControl>());
                Assert.Equal(((MdiClient)MainFormHarness.Get(mForm, "mMdiClient")).ClientRectangle, first.Bounds);

                // Maximized as its window menu does it, the window is put back in its group; then the window's own title bar
                // (Mono draws its boxes): a real click where the maximize box would be, left of the close box, maximizes
                // nothing; one on the close box closes the window.
                first.WindowState = FormWindowState.Maximized;
                Application.DoEvents();
                // Minimized as its window menu does it, the window is put back in its group's place and size too.
                first.WindowState = FormWindowState.Minimized;
                for (int i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(FormWindowState.Normal, first.WindowState);
                Assert.Equal(((MdiClient)MainFormHarness.Get(mForm, "mMdiClient")).ClientRectangle, first.Bounds);
                bool maximized = false;
                first.Resize += (s, e) => maximized |= first.WindowState == FormWindowState.Maximized;
                rect = (System.Drawing.Rectangle)MainFormHarness.Get(MainFormHarness.Get(MainFormHarness.Get(MainFormHarness.Get(first, "window_manager"), "title_buttons"), "CloseButton"), "Rectangle");
                foreach (int left in new[] { rect.Width + 2, 0 })
                {
                    point = first.Parent.PointToScreen(new System.Drawing.Point(first.Left + rect.X - left + rect.Width / 2, first.Top + rect.Y + rect.Height / 2));
                    System.Diagnostics.Process.Start("xdotool", $"mousemove {point.X} {point.Y} click 1").WaitForExit();
                    for (int i = 0; i < 50 && !first.IsDisposed; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                }
                Assert.False(maximized);
                Assert.True(first.IsDisposed);
            }
            finally
            {
                CloseDocuments(first, second);
            }
        }

        // A custom tool plug-in in the configured folder (Public\CustomSeqEditToolModules) is loaded by the start
        // (menu manager, then layout): its item shows once in the Tools menu, even after a second start; a click runs
        // the tool; a tool that fails shows its error.
        [Fact]
        public void CustomToolPluginItemsShowOnceRunAndReportTheirErrors()
        {
            string folder = Path.Combine(mForm.Engine.GetTestStandPath(TestStandPaths.TestStandPath_TestStandPublic), "CustomSeqEditToolModules");
            Directory.CreateDirectory(folder);
            string plugin = Path.Combine(folder, "MainWindowToolPlugin.Tools.dll");
            File.Copy(typeof(MainWindowTests).Assembly.Location, plugin, true);
            object oldMenus = MainFormHarness.Get(mForm, "mMenuManager");
            var toolsMenu = (Func<PopupMenuTool>)(() => (PopupMenuTool)mForm.toolbarsMgr.Tools["TOOLS"]);
            try
            {
                MainFormHarness.Set(mForm, "mMenuManager", new MenuManager());
                mForm.InitializeLayout();
                mForm.InitializeLayout();
                Assert.Equal(1, toolsMenu().Tools.Cast<ToolBase>().Count(t => t.Key == "MainWindowToolPlugin_Run"));

                AppDomain.CurrentDomain.SetData("MainWindowToolPlugin.Clicked", null);
                Click("MainWindowToolPlugin_Run");
                Assert.Equal(true, AppDomain.CurrentDomain.GetData("MainWindowToolPlugin.Clicked"));

                string shown = null;
                WhenOpen(IsMessageBox, f => { shown = MessageText(f); f.Close(); });
                Click("MainWindowToolPlugin_Fail");
                Assert.Contains("plug-in tool failed", shown);
            }
            finally
            {
                File.Delete(plugin);
                MainFormHarness.Set(mForm, "mMenuManager", oldMenus);
                mForm.InitializeLayout();
            }
            Assert.False(mForm.toolbarsMgr.Tools.Exists("MainWindowToolPlugin_Run"));
        }

        // The help keys hand their help file and topic to the system's help viewer (here MONO_HELP_VIEWER names a
        // script the test writes, which records its arguments); a topic without a file of its own is in the main help
        // file. Without a viewer the program reports it.
        [Fact]
        public void HelpKeysHandTheirFileAndTopicToTheHelpViewer()
        {
            string record = Path.Combine(MainFormHarness.EngineFolder, "help-viewer.txt");
            string viewer = Path.Combine(MainFormHarness.EngineFolder, "help-viewer.sh");
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" >> '" + record + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            string helpFile = Path.Combine(mForm.Engine.TestStandDirectory, "Doc", "Help", "TSHelp.chm");
            Directory.CreateDirectory(Path.GetDirectoryName(helpFile));
            File.WriteAllText(helpFile, "help");
            string oldViewer = Environment.GetEnvironmentVariable("MONO_HELP_VIEWER");
            try
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
                // The viewer runs on its own: each click waits for its line.
                Action<string, int> clickAndWait = (key, lines) =>
                {
                    Click(key);
                    for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end && (!File.Exists(record) || File.ReadAllLines(record).Length < lines);)
                        Application.DoEvents();
                };
                clickAndWait("GUIDE_TO_DOCUMENTATION", 1);
                MainFormHarness.Call(mForm, "OnViewDockablePane", mForm.stepInsertPaneCtrl);
                mForm.stepInsertPaneCtrl.Focus();
                Application.DoEvents();
                clickAndWait("HELP_TOPIC", 2);
                clickAndWait("TESTSTAND_HELP", 3);
                Assert.Equal(new[] { helpFile + "::/9420", helpFile + "::/9405", helpFile }, File.ReadAllLines(record));

                string shown = null;
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(MainFormHarness.EngineFolder, "no-help-viewer"));
                WhenOpen(IsMessageBox, f => { shown = MessageText(f); f.Close(); });
                Click("GUIDE_TO_DOCUMENTATION");
                Assert.Contains("help viewer could not load", shown);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", oldViewer);
            }
        }

        // The patents file, the web resources and the discussion forum are opened by the system's viewer for their
        // file or address; this machine has none, and the program reports it (the patents file by name).
        [Fact]
        public void FileAndWebKeysReportThatTheSystemHasNoViewer()
        {
            Directory.CreateDirectory(Path.Combine(mForm.Engine.TestStandDirectory, "Doc"));
            File.WriteAllText(Path.Combine(mForm.Engine.TestStandDirectory, "Doc", "patents.txt"), "patents");
            foreach (var key in new[] { Tuple.Create("PATENTS", "patents.txt"),
                Tuple.Create("TESTSTAND_WEB_RESOURCES", ""), Tuple.Create("TESTSTAND_DISCUSSION_FORUM", "") })
            {
                string shown = null;
                WhenOpen(IsMessageBox, f => { shown = MessageText(f); f.Close(); });
                Click(key.Item1);
                Assert.True(shown != null, key.Item1);
                Assert.Contains(key.Item2, shown);
            }
        }

        // A double click on the process model pane opens the active document's model file; elsewhere on the bar it opens nothing.
        [Fact]
        public void DoubleClickOnTheProcessModelPaneOpensTheModelFile()
        {
            Engine engine = mForm.Engine;
            string stationModel = engine.StationModelSequenceFilePath;
            string modelPath = Path.Combine(MainFormHarness.EngineFolder, "StatusBarModel.seq");
            engine.NewSequenceFile().Save(modelPath);
            engine.StationModelSequenceFilePath = modelPath;
            SequenceFileDocument doc = NewDocument();
            SequenceFileDocument model = null;
            var ctrl = (MainFormStatusBarCtrl)MainFormHarness.Get(mForm, "statusBarCtrl");
            Func<string, System.Drawing.Point> paneCenter = name =>
            {
                var label = (ToolStripItem)ctrl.statusBar.Panes[name].GetType().GetProperty("Label", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ctrl.statusBar.Panes[name]);
                return label.Owner.PointToScreen(new System.Drawing.Point(label.Bounds.X + label.Bounds.Width / 2, label.Bounds.Y + label.Bounds.Height / 2));
            };
            try
            {
                int open = mForm.MdiChildren.Length;
                Cursor.Position = paneCenter("User");
                MainFormHarness.Call(ctrl, "statusBar_DblClick", ctrl.statusBar, EventArgs.Empty);
                Application.DoEvents();
                Assert.Equal(open, mForm.MdiChildren.Length);

                Cursor.Position = paneCenter("ProcessModel");
                MainFormHarness.Call(ctrl, "statusBar_DblClick", ctrl.statusBar, EventArgs.Empty);
                Application.DoEvents();
                model = mForm.MdiChildren.OfType<SequenceFileDocument>().FirstOrDefault(d => d.SequenceFile.Path == modelPath);
                Assert.NotNull(model);
            }
            finally
            {
                engine.StationModelSequenceFilePath = stationModel;
                CloseDocuments(doc, model);
            }
        }

        // Opening the Tools menu lists the engine's tool menu items (from its configuration), once each time it opens;
        // a click runs the item's program; an item whose program cannot start reports the error.
        [Fact]
        public void ToolsMenuItemsRunTheirProgramAndReportAFailure()
        {
            PropertyObject config = mForm.Engine.GetEngineConfigFile(PropertyObjectFileTypes.PropertyObjectFileType_Engine).Data;
            string record = Path.Combine(MainFormHarness.EngineFolder, "tools-menu.txt");
            config.SetValString("ToolMenu.Record.Item", 1, "Record");
            config.SetValString("ToolMenu.Record.Command", 1, "/bin/sh");
            config.SetValString("ToolMenu.Record.Arguments", 1, "-c \"echo ran > '" + record + "'\"");
            config.SetValString("ToolMenu.Missing.Item", 1, "Missing");
            config.SetValString("ToolMenu.Missing.Command", 1, Path.Combine(MainFormHarness.EngineFolder, "no-such-tool"));
            var menu = (PopupMenuTool)mForm.toolbarsMgr.Tools["TOOLS"];
            Func<ToolBase[]> items = () => menu.Tools.Cast<ToolBase>().Where(t => t.Key.StartsWith("DYNAMIC_MENU_ITEM_ToolsItem")).ToArray();
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    MainFormHarness.Call(mForm, "toolbarsMgr_BeforeToolDropdown", mForm.toolbarsMgr, new BeforeToolDropdownEventArgs(menu));
                    MainFormHarness.Call(mForm, "toolbarsMgr_AfterToolCloseup", mForm.toolbarsMgr, new ToolDropdownEventArgs(menu));
                }
                Assert.Equal(new[] { "Record", "Missing" }, items().Select(t => t.SharedProps.Caption));

                Click(items()[0].Key);
                for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end && !File.Exists(record);)
                    Application.DoEvents();
                Assert.True(File.Exists(record));

                string shown = null;
                WhenOpen(IsMessageBox, f => { shown = MessageText(f); f.Close(); });
                Click(items()[1].Key);
                Assert.Contains("no-such-tool", shown);
            }
            finally
            {
                config.DeleteSubProperty("ToolMenu", 0);
            }
        }
    }
}

namespace MainWindowToolPlugin
{
    // Test input: a custom tool plug-in that the test copies into the editor's plug-in folder (the provider type is
    // named after the module file). "Run" records its click; "Fail" throws.
    public class CustomToolInformationProvider : SeqEdit.ICustomToolInformationProvider
    {
        public CustomToolInformationProvider(NationalInstruments.TestStand.Interop.API.Engine engine) { }

        public string KeyPrefix { get { return "MainWindowToolPlugin_"; } }
        public int Version { get { return 1; } }

        public System.Collections.Generic.List<SeqEdit.MenuManager.TSMenuCategoryInfo> GetTools()
        {
            return new System.Collections.Generic.List<SeqEdit.MenuManager.TSMenuCategoryInfo> { new SeqEdit.MenuManager.TSMenuCategoryInfo("Plug-in", new System.Collections.Generic.List<SeqEdit.MenuManager.TSMenuItemInfo> {
                new SeqEdit.MenuManager.TSMenuItemInfo("MainWindowToolPlugin_Run", SeqEdit.ToolType.ButtonTool, null, null, new Tool(false)),
                new SeqEdit.MenuManager.TSMenuItemInfo("MainWindowToolPlugin_Fail", SeqEdit.ToolType.ButtonTool, null, null, new Tool(true)) }) };
        }

        public System.Collections.Generic.List<SeqEdit.ICustomToolItemInfo> GetMenuItems()
        {
            return new System.Collections.Generic.List<SeqEdit.ICustomToolItemInfo> { new Item("MainWindowToolPlugin_Run"), new Item("MainWindowToolPlugin_Fail") };
        }

        public System.Collections.Generic.List<SeqEdit.ICustomToolbarInfo> GetToolbars() { return new System.Collections.Generic.List<SeqEdit.ICustomToolbarInfo>(); }
        public System.Collections.Generic.List<SeqEdit.ICustomToolItemInfo> GetToolbarItems() { return new System.Collections.Generic.List<SeqEdit.ICustomToolItemInfo>(); }

        class Item : SeqEdit.ICustomToolItemInfo
        {
            public Item(string key) { Key = key; }
            public string Key { get; }
            public bool IsFirstInGroup { get { return false; } }
            public string OwnerKey { get { return "TOOLS"; } }
            public string RelativeItemKey { get { return "CommandKind_CustomizeTools"; } }
            public SeqEdit.ToolPosition Position { get { return SeqEdit.ToolPosition.Below; } }
        }

        class Tool : SeqEdit.ICustomButtonTool
        {
            readonly bool mFails;
            public Tool(bool fails) { mFails = fails; }
            public string GetCaption(SeqEdit.DocumentBase activeDocument) { return mFails ? "Failing tool" : "Plug-in tool"; }
            public bool GetIsEnabled(SeqEdit.DocumentBase activeDocument) { return true; }
            public bool GetToggleState(SeqEdit.DocumentBase activeDocument) { return false; }
            public void OnClicked(SeqEdit.DocumentBase activeDocument)
            {
                if (mFails)
                    throw new System.InvalidOperationException("The plug-in tool failed.");
                System.AppDomain.CurrentDomain.SetData("MainWindowToolPlugin.Clicked", true);
            }
        }
    }
}
