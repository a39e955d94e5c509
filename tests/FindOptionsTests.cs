/*
 * Drives the Find and Find in Files dialogs end to end. Each test builds or opens a sequence file,
 * opens a dialog through its toolbar tool, sets the dialog's controls by field name through
 * MainFormHarness, clicks OK, and then reads the rows that reach a Find Results pane. The dialogs
 * save their choices in the ConfigFile from MainForm.GetConfigFile. So each test that changes
 * options records the old values first and restores them in its finally block, beside closing its
 * document; otherwise later tests would start from its choices. New files and folders get a GUID
 * in their names, so no run reuses another run's file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.Controls.Ax;
using Xunit;

namespace SeqEdit.Tests
{
    // Find: the Find dialog's scope list and element filters, Find Results 2, the options kept in the configuration.
    public partial class FindTests
    {
        // MainSequence holds Locals.Msg = "Hello World", a second sequence "Other" holds Locals.Msg2 = "Big World",
        // and the file globals hold G = "World wide".
        SequenceFileDocument OpenFileWithScopes(out SequenceFile file)
        {
            Engine engine = MainForm.GetTSEngine();
            file = engine.NewSequenceFile();
            Locals(file).NewSubProperty("Msg", PropertyValueTypes.String, false, "", 0);
            Locals(file).SetValString("Msg", 0, "Hello World");
            Sequence other = engine.NewSequence();
            other.Name = "Other";
            other.Locals.NewSubProperty("Msg2", PropertyValueTypes.String, false, "", 0);
            other.Locals.SetValString("Msg2", 0, "Big World");
            // Index 1 puts Other after MainSequence, the order in which the scope list's first two
            // entries are checked.
            file.InsertSequence(other, 1);
            file.FileGlobalsDefaultValues.NewSubProperty("G", PropertyValueTypes.String, false, "", 0);
            file.FileGlobalsDefaultValues.SetValString("G", 0, "World wide");
            // The GUID gives each run a new file, so a file saved by an earlier run is never the
            // one reopened here.
            string path = Path.Combine(MainFormHarness.EngineFolder, "find2-" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(path);
            // Lets the form handle the messages from opening the document before a dialog is
            // driven against it.
            Application.DoEvents();
            return doc;
        }

        // Finds "World" in string values, limited to the scope list's entry at scopeIndex (or not limited when -1).
        void FindInScope(int scopeIndex, bool strings = true, bool pane2 = false, Action<Form, AxTSComboBox> seen = null)
        {
            // Everything below runs against the Find dialog while it is open; the search itself
            // starts only when OK is clicked.
            Tool("FIND", f =>
            {
                var scopes = (AxTSComboBox)MainFormHarness.Get(f, "mLimitSearchToCombobox");
                // Called before any control is changed, so the callback sees the scope list as the
                // dialog opened it.
                seen?.Invoke(f, scopes);
                FindText(f, "World");
                // Names, types, attributes, comments and the matching options are all cleared.
                // That leaves "World" found only as a plain substring of values, so the row counts
                // in the tests depend only on the string values built into the file.
                foreach (string name in new[] { "mNamesCheckbox", "mTypeNamesCheckbox", "mAttributesCheckbox", "mCommentsCheckbox", "mMatchCaseCheckbox", "mMatchWholeWordCheckbox", "mRegExprCheckbox" })
                    Check(f, name, false);
                Check(f, "mValuesCheckbox", true);
                Check(f, "mStringCheckbox", strings);
                Check(f, "mUsePane2Checkbox", pane2);
                // With scopeIndex -1 the limit box is unticked and the list's selection is left
                // alone. FindInScope(3) ticks it and picks entry 3, which holds the file globals.
                Check(f, "mLimitSearchToCheckbox", scopeIndex >= 0);
                if (scopeIndex >= 0)
                    scopes.SelectedIndex = scopeIndex;
                ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
            });
        }

        /// <summary>
        /// Cells are joined by spaces and rows by "|", so one Contains or DoesNotContain checks
        /// every cell of every row at once.
        /// </summary>
        string AllRows => string.Join("|", Enumerable.Range(0, Results.ItemCount).Select(i => string.Join(" ", Row(i))));

        // The scope list offers each sequence, all sequences, the file globals and the types; each entry narrows
        // the matches to its part of the file; clearing the string values filter finds no string. With "Find
        // Results 2" chosen the matches go to the second pane; the options are saved to the configuration and
        // the next Find dialog opens with them.
        [Fact]
        public void FindScopeListAndFiltersNarrowTheMatchesAndTheOptionsAreKept()
        {
            // These three options are changed by the searches below and written back in the
            // finally block.
            ConfigFile config = MainForm.GetConfigFile();
            uint searchFor = config.Find_SearchForOptions, filter = config.Find_FilterOptions;
            bool usePane2 = config.Find_UseFindResults2Pane;
            SequenceFileDocument doc = OpenFileWithScopes(out SequenceFile file);
            try
            {
                string[] scopeNames = null;
                object[] scopeValues = null;
                // The scope list exists only while the dialog is open, so its texts and values are
                // copied out inside the callback and asserted afterwards.
                FindInScope(1, seen: (f, scopes) =>
                {
                    scopeNames = Enumerable.Range(0, scopes.Items.Count).Select(i => scopes.Items[i].Text).ToArray();
                    scopeValues = Enumerable.Range(0, scopes.Items.Count).Select(i => scopes.Items[i].Value).ToArray();
                });
                Assert.Equal(new[] { "MainSequence", "Other" }, scopeNames.Take(2));
                // Entries 0 and 1 carry the sequence indices. Entries 2 to 4 carry -1, -2 and -3
                // for all sequences, the file globals and the types, which is why scopeIndex 2 and
                // 3 below mean all sequences and file globals.
                Assert.Equal(new object[] { 0, 1, -1, -2, -3 }, scopeValues);
                // Entry 1 is Other, so only Locals.Msg2 ("Big World") matches. Hello World in
                // MainSequence and G in the file globals are left out.
                Assert.Equal(1, Results.ItemCount);
                Assert.Contains("Msg2", AllRows);

                // Entry 3 (value -2) searches the file globals only, so G ("World wide") is the
                // one row and neither local appears.
                FindInScope(3);
                Assert.Equal(1, Results.ItemCount);
                Assert.Contains("G", AllRows);
                Assert.DoesNotContain("Msg", AllRows);

                // Entry 2 (value -1) searches every sequence, giving Msg and Msg2 as two rows and
                // leaving out the globals' "World wide".
                FindInScope(2);
                Assert.Equal(2, Results.ItemCount);
                Assert.Contains("Msg2", AllRows);
                Assert.DoesNotContain("World wide", AllRows);

                // All three matches are string values, so unticking string values leaves nothing,
                // and the empty search records no message.
                FindInScope(-1, strings: false);
                Assert.Equal(0, Results.ItemCount);
                Assert.Empty(mMessages);

                var pane2 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_2");
                // Unlimited, with strings back on, all three values match. With Find Results 2
                // chosen, the form's current results pane becomes the second one.
                FindInScope(-1, pane2: true);
                Assert.Same(pane2, mForm.GetFindResultsPaneCtrl());
                Assert.Equal(3, Results.ItemCount);
                // Clicking OK wrote the chosen pane and the search text into the configuration.
                Assert.True(config.Find_UseFindResults2Pane);
                Assert.Equal("World", config.Find_SearchString);

                bool pane2Checked = false, stringsChecked = false;
                // A fresh dialog is opened only to read the check boxes it starts with, then
                // cancelled so that no search runs.
                Tool("FIND", f =>
                {
                    pane2Checked = ((CheckBox)MainFormHarness.Get(f, "mUsePane2Checkbox")).Checked;
                    stringsChecked = ((CheckBox)MainFormHarness.Get(f, "mStringCheckbox")).Checked;
                    ((Button)MainFormHarness.Get(f, "mCancelBtn")).PerformClick();
                });
                Assert.True(pane2Checked);
                Assert.True(stringsChecked);
                Assert.Empty(mMessages);
            }
            finally
            {
                // The document is closed before the saved options are restored.
                Close(doc, file);
                config.Find_SearchForOptions = searchFor;
                config.Find_FilterOptions = filter;
                config.Find_UseFindResults2Pane = usePane2;
            }
        }

        // Two values hold "World": skip moves from the first match to the next; replace value (shown beside the
        // "apply to type instances" check box, neither covering the other) puts the whole replacement text in the
        // selected match's value only. Clicking the location column sorts the rows
        // ascending, then descending; copy puts the selected rows on the clipboard, one line each.
        [Fact]
        public void ResultsPaneSkipsReplacesAWholeValueSortsAndCopiesRows()
        {
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            FindResultsPaneCtrl pane1 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_1");
            try
            {
                // The example file already holds Locals.Msg = "Hello World", so adding Alt gives
                // exactly two values containing "World".
                Locals(file).NewSubProperty("Alt", PropertyValueTypes.String, false, "", 0);
                Locals(file).SetValString("Alt", 0, "Other World");
                Find("World", false, false);
                Assert.Equal(2, Results.ItemCount);

                // Column 2 is the location column. The first click sorts ascending, so Locals.Alt
                // comes before Locals.Msg; the second click reverses that. The rest of the test
                // relies on this order, with row 0 as Msg and row 1 as Alt.
                Run(() => MainFormHarness.Call(pane1, "mResultsListView_ColumnClick", Results, new ColumnClickEventArgs(2)));
                Assert.Contains("Locals.Alt", Row(0)[2]);
                Run(() => MainFormHarness.Call(pane1, "mResultsListView_ColumnClick", Results, new ColumnClickEventArgs(2)));
                Assert.Contains("Locals.Msg", Row(0)[2]);

                // Only row 0 (Msg) is selected before skipping, so the selection must move to row
                // 1 (Alt).
                Results.SelectedIndices.Clear();
                Results.SelectItem(0, true);
                Run(() => MainFormHarness.Call(pane1, "mSkipToNextBtn_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { 1 }, Selected);
                ((TextBox)MainFormHarness.Get(pane1, "mReplaceTextCtrl")).Text = "Mars";
                // Each control must be visible and must be the child found at its own centre
                // point, which shows the other control does not cover it there.
                foreach (Control c in new[] { (Control)MainFormHarness.Get(pane1, "mReplaceValueBtn"), (Control)MainFormHarness.Get(pane1, "mApplyToTypeInstCheckbox") })
                {
                    Assert.True(c.Visible);
                    Assert.Same(c, pane1.GetChildAtPoint(new System.Drawing.Point(c.Left + c.Width / 2, c.Top + c.Height / 2)));
                }
                // Replace value acts only on the selected row (Alt) and swaps the whole value.
                // "Other World" becomes "Mars", not "Other Mars", and Msg keeps "Hello World".
                Run(() => MainFormHarness.Call(pane1, "mReplaceValueBtn_Click", null, EventArgs.Empty));
                Assert.Empty(mMessages);
                Assert.Equal("Mars", Locals(file).GetValString("Alt", 0));
                Assert.Equal("Hello World", Locals(file).GetValString("Msg", 0));

                // Row 1 is still selected from the skip; selecting row 0 as well makes both rows
                // part of the copy.
                Results.SelectItem(0, true);
                Results.SelectItem(1, true);
                pane1.DoCopy();
                // Rows are joined by CRLF. Dropping empty entries removes the piece after a
                // trailing line break, so two rows give exactly two lines.
                string[] lines = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, lines.Length);
                // Each copied line is tab-separated, with the location in the first field and the
                // matched value in the second. Msg comes first because the rows are still in
                // descending order.
                Assert.Contains("Locals.Msg", lines[0].Split('\t')[0]);
                Assert.Contains("Hello World", lines[0].Split('\t')[1]);
                Assert.Contains("Locals.Alt", lines[1].Split('\t')[0]);
            }
            finally
            {
                Close(doc, file);
            }
        }

        // Find in files on the open file, limited to instances of the type chosen in the Select Types dialog (which
        // lists the open file's own types too, and sorts by category though one type's category shows no text) finds
        // "World" inside Locals.Err (an Error) and not in Locals.Msg; the next dialog shows the type; reset to defaults
        // turns the type filter off and string values back on.
        [Fact]
        public void FindInFilesLimitsToInstancesOfTheSelectedTypeAndResetsToDefaults()
        {
            ConfigFile config = MainForm.GetConfigFile();
            uint searchFor = config.Find_SearchForOptions, filter = config.Find_FilterOptions;
            string types = config.Find_LimitToNamedTypes;
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            try
            {
                // Err is an instance of the Error type, and its Msg field holds the only "World"
                // inside such an instance.
                Locals(file).NewSubProperty("Err", PropertyValueTypes.NamedType, false, "Error", 0);
                Locals(file).SetValString("Err.Msg", 0, "World error");
                // Two container types with fresh names are added to the open file's type list.
                // Rocket has the Custom category and shows that the file's own types are listed.
                // Cluster has the ADE category and is the row whose category shows no text.
                PropertyObject rocket = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
                rocket.Name = "Rocket" + Guid.NewGuid().ToString("N").Substring(0, 8);
                file.TypeUsageList.InsertType(rocket, 0, TypeCategories.TypeCategory_Custom);
                PropertyObject cluster = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
                cluster.Name = "Cluster" + Guid.NewGuid().ToString("N").Substring(0, 8);
                file.TypeUsageList.InsertType(cluster, 1, TypeCategories.TypeCategory_ADE);
                string[] listedTypes = null, sortedTypes = null, sortedCategories = null;
                Exception sortError = null;
                Tool("FIND_IN_FILES", f =>
                {
                    // Searches the file open in the editor.
                    FindInFilesOptions(f, "World", "mOpenedFileRadioBtn");
                    // The Select Types dialog as its button opens it, driven through its own list and OK handler.
                    using (var select = new SelectTypesDlg(""))
                    {
                        select.Show();
                        var list = (ListView)MainFormHarness.Get(select, "mTypesListView");
                        listedTypes = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                        // The Category column header clicked while the cluster type has no category.
                        sortError = Record.Exception(() => MainFormHarness.Call(select, "mTypesListView_ColumnClick", list, new ColumnClickEventArgs(1)));
                        // A row with no category sub-item counts as "", so every row takes part in
                        // the order check below.
                        sortedCategories = list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Count > 1 ? i.SubItems[1].Text : "").ToArray();
                        sortedTypes = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                        // Selecting Error and running the OK handler fills mSelectedTypes, which
                        // is copied into the filter box as the dialog's own button would do.
                        list.Items.Cast<ListViewItem>().First(i => i.Text == "Error").Selected = true;
                        MainFormHarness.Call(select, "mOkBtn_Click", null, EventArgs.Empty);
                        ((TextBox)MainFormHarness.Get(f, "mFilterByTypeEdit")).Text = select.mSelectedTypes;
                        select.Close();
                    }
                    Check(f, "mFilterByTypeCheckbox", true);
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                });
                Assert.Contains("Error", listedTypes);
                Assert.Contains(rocket.Name, listedTypes);
                Assert.Null(sortError);
                // Both lists are ordered before comparing, so this checks only that sorting
                // neither loses nor adds a type.
                Assert.Equal(listedTypes.OrderBy(t => t), sortedTypes.OrderBy(t => t));
                // One click on the Category header must leave the categories in ascending
                // invariant-culture order, with the empty one included.
                Assert.Equal(sortedCategories.OrderBy(c => c, StringComparer.InvariantCulture), sortedCategories);
                Assert.Equal("", sortedCategories[Array.IndexOf(sortedTypes, cluster.Name)]);
                // Only Err.Msg lies inside an Error instance. Locals.Msg's "Hello World" is left
                // out, leaving one row whose column 1 names the open file.
                Assert.Equal(1, Results.ItemCount);
                Assert.Contains("Err.Msg", Row(0)[2]);
                Assert.Contains(Path.GetFileName(file.Path), Row(0)[1]);

                string shownTypes = null;
                bool typeFilterAfterReset = true, stringsAfterReset = false;
                Tool("FIND_IN_FILES", f =>
                {
                    // The filter box is read before reset, to show the type chosen in the last
                    // search.
                    shownTypes = ((TextBox)MainFormHarness.Get(f, "mFilterByTypeEdit")).Text;
                    // String values are unticked first, so that seeing them ticked after reset
                    // proves the reset turned them back on.
                    Check(f, "mStringCheckbox", false);
                    MainFormHarness.Call(f, "mResetToDefaultsBtn_Click", null, EventArgs.Empty);
                    typeFilterAfterReset = ((CheckBox)MainFormHarness.Get(f, "mFilterByTypeCheckbox")).Checked;
                    stringsAfterReset = ((CheckBox)MainFormHarness.Get(f, "mStringCheckbox")).Checked;
                    ((Button)MainFormHarness.Get(f, "mCancelBtn")).PerformClick();
                });
                Assert.Equal("Error", shownTypes);
                Assert.False(typeFilterAfterReset);
                Assert.True(stringsAfterReset);
                Assert.Empty(mMessages);
            }
            finally
            {
                Close(doc, file);
                config.Find_SearchForOptions = searchFor;
                config.Find_FilterOptions = filter;
                config.Find_LimitToNamedTypes = types;
            }
        }

        // Find in files on the open file finds "World" in Locals.Msg and in the step's precondition; unticking Variables
        // leaves the step's match, unticking Steps leaves the local's, and another adapter than the step's leaves the local's.
        [Fact]
        public void FindInFilesObjectFiltersAndTheAdapterFilterNarrowTheMatches()
        {
            ConfigFile config = MainForm.GetConfigFile();
            uint searchFor = config.Find_SearchForOptions, filter = config.Find_FilterOptions;
            string adapter = config.Find_AdapterFilter;
            SequenceFileDocument doc = OpenExampleFile(out SequenceFile file);
            // The precondition's literal "World" becomes a second match beside Locals.Msg, giving
            // the two rows checked first.
            Step step = file.GetSequence(0).GetStep(0, StepGroups.StepGroup_Main);
            step.Precondition = "Locals.Msg != \"World\"";
            Engine engine = MainForm.GetTSEngine();
            // Picks the first adapter whose key name differs from the step's. First throws if
            // every adapter shares the step's key name.
            int otherAdapter = Enumerable.Range(0, engine.NumAdapters).First(i => engine.GetAdapter(i).KeyName != step.AdapterKeyName);
            // Each call opens a new dialog with the given object and adapter choices and returns
            // the location column of every row.
            string[] Locations(bool variables, bool steps, int adapterIndex)
            {
                Tool("FIND_IN_FILES", f =>
                {
                    FindInFilesOptions(f, "World", "mOpenedFileRadioBtn");
                    Check(f, "mVariablesCheckbox", variables);
                    Check(f, "mStepsCheckbox", steps);
                    ((AxTSComboBox)MainFormHarness.Get(f, "mAdapterCombobox")).SelectedValue = adapterIndex;
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                });
                return Enumerable.Range(0, Results.ItemCount).Select(i => Row(i)[2]).ToArray();
            }
            try
            {
                Assert.Equal(2, Locations(true, true, -1).Length);
                // With Variables unticked only the step's precondition is left; with Steps
                // unticked only Locals.Msg is left.
                Assert.Contains("Precondition", Assert.Single(Locations(false, true, -1)));
                Assert.Contains("Locals.Msg", Assert.Single(Locations(true, false, -1)));
                // The local is not a step, so an adapter that is not the step's drops only the
                // precondition match.
                Assert.Contains("Locals.Msg", Assert.Single(Locations(true, true, otherAdapter)));
                Assert.Empty(mMessages);
            }
            finally
            {
                Close(doc, file);
                config.Find_SearchForOptions = searchFor;
                config.Find_FilterOptions = filter;
                config.Find_AdapterFilter = adapter;
            }
        }

        // A custom type's definition holds Text = "Hello World" and Locals.G is an instance of it. Replacing "World"
        // in the definition without "apply to type instances" leaves the instance as it was; with it, the instance
        // takes the definition's new value.
        [Fact]
        public void ReplaceInATypeDefinitionAppliesTheNewValueToTheTypesInstances()
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            // A fresh name makes each run define a new type.
            string typeName = "Greeting" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PropertyObject type = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
            type.Name = typeName;
            type.NewSubProperty("Text", PropertyValueTypes.String, false, "", 0);
            type.SetValString("Text", 0, "Hello World");
            file.TypeUsageList.InsertType(type, 0, TypeCategories.TypeCategory_Custom);
            // G is an instance of the new type and starts with the definition's "Hello World", as
            // the first assert checks.
            Locals(file).NewSubProperty("G", PropertyValueTypes.NamedType, false, typeName, 0);
            string path = Path.Combine(MainFormHarness.EngineFolder, "findtype-" + Guid.NewGuid().ToString("N") + ".seq");
            file.Save(path);
            SequenceFileDocument doc = mForm.OpenSequenceFileDoc(path);
            Application.DoEvents();
            // The file is read again from the opened document, so every later check looks at the
            // file the editor works on rather than the one built above.
            file = doc.SequenceFile;
            var pane1 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_1");
            var applyToInstances = (CheckBox)MainFormHarness.Get(pane1, "mApplyToTypeInstCheckbox");
            PropertyObject definition = file.TypeUsageList.GetTypeDefinition(file.TypeUsageList.GetTypeIndex(typeName));
            // Each search matches both the definition and Locals.G.Text, and the single row
            // without "Locals" is the definition's. Single throws unless exactly one such row
            // exists. Only that row is selected before replacing.
            void ReplaceInDefinition(string find, string with, bool apply)
            {
                Find(find, false, false);
                int row = Enumerable.Range(0, Results.ItemCount).Single(i => !string.Concat(Row(i)).Contains("Locals"));
                Results.SelectedIndices.Clear();
                Results.SelectItem(row, true);
                applyToInstances.Checked = apply;
                ((TextBox)MainFormHarness.Get(pane1, "mReplaceTextCtrl")).Text = with;
                // Replace text swaps only the matched part, so "Hello World" becomes "Hello Mars";
                // the whole-value replace used in the earlier test would give just "Mars".
                Run(() => MainFormHarness.Call(pane1, "mReplaceTextBtn_Click", null, EventArgs.Empty));
            }
            try
            {
                Assert.Equal("Hello World", Locals(file).GetValString("G.Text", 0));
                ReplaceInDefinition("World", "Mars", false);
                Assert.Empty(mMessages);
                Assert.Equal("Hello Mars", definition.GetValString("Text", 0));
                // Without apply to type instances, the instance keeps the value it had.
                Assert.Equal("Hello World", Locals(file).GetValString("G.Text", 0));

                // Only the definition now holds "Mars", since the instance still reads "Hello
                // World". With apply ticked, the new "Hello Earth" reaches the instance too.
                ReplaceInDefinition("Mars", "Earth", true);
                Assert.Empty(mMessages);
                Assert.Equal("Hello Earth", definition.GetValString("Text", 0));
                Assert.Equal("Hello Earth", Locals(file).GetValString("G.Text", 0));
            }
            finally
            {
                // The check box belongs to the shared results pane, so it is cleared for later
                // tests.
                applyToInstances.Checked = false;
                Close(doc, file);
            }
        }

        // Find in files over a folder of 25 files takes the matches in as the search goes; stop, while it runs,
        // ends it early: fewer rows than files, the status says cancelled and stop is dimmed again.
        [Fact]
        public void StopEndsAFindInFilesSearchEarly()
        {
            ConfigFile config = MainForm.GetConfigFile();
            uint searchFor = config.Find_SearchForOptions, filter = config.Find_FilterOptions;
            string folder = Path.Combine(MainFormHarness.EngineFolder, "fifstop" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Each of the 25 files gets a value that the search for "World" matches, so a search
            // that ran to the end would give at least 25 rows.
            for (int i = 0; i < 25; i++)
                WriteFileWithMsg(Path.Combine(folder, "f" + i + ".seq"));
            var pane1 = (FindResultsPaneCtrl)MainFormHarness.Get(mForm, "mFindResultsPaneCtrl_1");
            var stop = (Button)MainFormHarness.Get(pane1, "mStopButton");
            var rows = (Microsoft.Samples.VirtualListView.VirtualListView)MainFormHarness.Get(pane1, "mResultsListView");
            bool stopShown = false;
            try
            {
                // The second callback fills in the dialog that the tool click opens. After OK, the
                // first callback goes on while the search is running.
                Run(() =>
                {
                    MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new Infragistics.Win.UltraWinToolbars.ToolClickEventArgs(mForm.toolbarsMgr.Tools["FIND_IN_FILES"], null));
                    // Messages are handled for up to 100 × 20 ms, about 2 s, until the first row
                    // arrives. If none comes, the loop ends and the range check below fails.
                    for (int i = 0; i < 100 && rows.ItemCount == 0; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                    // Stop is read while the search is running, before it is clicked.
                    stopShown = stop.Enabled;
                    MainFormHarness.Call(pane1, "mStopButton_Click", stop, EventArgs.Empty);
                }, f =>
                {
                    FindInFilesOptions(f, "World", "mAllSeqFileUnderDirRadioBtn");
                    ((ComboBox)MainFormHarness.Get(f, "mAllSeqFilesUnderDirCombo")).Text = folder;
                    ((Button)MainFormHarness.Get(f, "mOkBtn")).PerformClick();
                });
                Assert.Empty(mMessages);
                Assert.True(stopShown);
                // At least one row arrived before stop, and fewer than 25 because the search ended
                // early.
                Assert.InRange(rows.ItemCount, 1, 24);
                Assert.False(stop.Enabled);
                var status = (Infragistics.Win.UltraWinStatusBar.UltraStatusBar)MainFormHarness.Get(pane1, "mStatusBar");
                // The status text is compared with the same resource string the pane uses, so the
                // check does not depend on the language.
                Assert.Equal(MainForm.RString("FIND_DIALOG", "SEARCH_CANCELLED_LBL"), status.Panels["status"].Text);
            }
            finally
            {
                // The document-free search leaves only the two option sets to restore.
                config.Find_SearchForOptions = searchFor;
                config.Find_FilterOptions = filter;
            }
        }
    }
}
