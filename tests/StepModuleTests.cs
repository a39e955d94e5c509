/*
 * Drives the Module tab of the step settings pane on the running MainForm and checks that what is
 * entered in each adapter's panel lands on the step's module. The panels covered are HTBasic,
 * sequence call, DLL and Automation. Each test opens a new sequence file whose first sequence
 * holds one step and selects that step. It then reaches the panel through ModulePanel and sets
 * controls or calls handlers through MainFormHarness, checking both the control and the module.
 * All tests share one form through the MainForm collection, so each closes its document and
 * deletes the files it wrote in a finally block. Dialogs are answered by WhenShown callbacks,
 * registered before the action that shows them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace SeqEdit.Tests
{
    // The Module tab of the step settings pane shows the panel of the selected step's adapter.
    [Collection("MainForm")]
    public partial class StepModuleTests
    {
        /// <summary>
        /// Owned by the fixture and shared by every test in the collection; tests close only the
        /// documents they open, never the form.
        /// </summary>
        readonly MainForm mForm;

        /// <summary>
        /// xUnit passes the collection's fixture, so every instance of this class sees the same
        /// form.
        /// </summary>
        public StepModuleTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // The Module tab, chosen as the user chooses it, and one of its adapter panels.
        object ModulePanel(string field)
        {
            // Shows the pane through the same tool command a user clicks, so the settings control
            // is up before its tabs are touched.
            StepDocuments.ClickTool(mForm, "VIEW_STEP_SETTINGS_PANE");
            object tabPage = MainFormHarness.Get(mForm.StepSettingsControl, "mModuleTabPageControl");
            object tabs = MainFormHarness.Get(mForm.StepSettingsControl, "mSettingsTabControl");
            // Both objects are typed object here, so the page's Tab is read and the tab control's
            // SelectedTab is set through reflection.
            tabs.GetType().GetProperty("SelectedTab").SetValue(tabs, tabPage.GetType().GetProperty("Tab").GetValue(tabPage));
            // Lets messages queued by the tab change run before the panel is read.
            Application.DoEvents();
            // field names a panel member of the tab page, such as mHTBasicPanel or mDllPanel.
            return MainFormHarness.Get(tabPage, field);
        }

        // The HTBasic panel stores the subroutine name trimmed, with a capital first letter and the rest in lower case.
        string EnterSubroutineName(string typed)
        {
            object panel = ModulePanel("mHTBasicPanel");
            var name = (TSTextBox)MainFormHarness.Get(panel, "mHTBSubroutineNameText");
            // Setting Text alone raises no validation, so the Validated handler is called next as
            // if focus had left the box.
            name.Text = typed;
            MainFormHarness.Call(panel, "mHTBSubroutineNameText_Validated", name, EventArgs.Empty);
            // Returns the box's text after the handler has run, so callers see the stored form
            // rather than what was typed.
            return name.Text;
        }

        [Fact]
        public void HTBasicSubroutineNameIsStoredCapitalized()
        {
            // The lambda builds the file's content: one HTBasic Adapter step in the first
            // sequence, which Select and MainStep reach as index 0.
            SequenceFileDocument doc = StepDocuments.Open(mForm, "HTBasic.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "HTBasic Adapter", "Action", "Basic"));
            try
            {
                StepDocuments.Select(doc, 0);
                // Confirms the selection gives the pane a module panel before ModulePanel reads
                // it.
                Assert.True(mForm.StepSettingsControl.SelectedStepsHasModulePanel);
                // " myROUTINE " loses its blanks to become "myROUTINE", then takes a capital first
                // letter and lower-case rest to become "Myroutine".
                Assert.Equal("Myroutine", EnterSubroutineName(" myROUTINE "));
                // Checks the module as well as the box, so the value is known to have reached the
                // step.
                Assert.Equal("Myroutine", ((HTBasicModule)StepDocuments.MainStep(doc, 0).Module).SubroutineName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // One letter is only capitalized; a name of blanks is stored empty.
        [Fact]
        public void HTBasicShortAndBlankSubroutineNames()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "HTBasic2.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "HTBasic Adapter", "Action", "Basic"));
            try
            {
                StepDocuments.Select(doc, 0);
                // Both entries below are checked against this one module reference.
                var module = (HTBasicModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.Equal("X", EnterSubroutineName("x"));
                Assert.Equal("X", module.SubroutineName);
                // Three blanks trim to an empty string, and nothing is left to capitalize.
                Assert.Equal("", EnterSubroutineName("   "));
                Assert.Equal("", module.SubroutineName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // Choosing the called sequence in the sequence call panel's list, as the user picks it there, stores it on the
        // step and loads its parameters from the sequence's prototype into the grid. The Load Prototype dialog, given a
        // file whose only sequence is hidden (hidden properties not shown), lists nothing and keeps OK disabled.
        [Fact]
        public void SequenceCallLoadsParametersFromThePrototype()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Caller.seq", (engine, file) =>
            {
                // Measure has a Number parameter count and a String parameter label; it goes in at
                // index 1 so the calling step stays in sequence 0.
                var sub = new Sequence { Name = "Measure" };
                sub.Parameters.NewSubProperty("count", PropertyValueTypes.Number, false, "", 0);
                sub.Parameters.NewSubProperty("label", PropertyValueTypes.String, false, "", 0);
                file.InsertSequence(sub, 1);
                StepDocuments.AddStep(engine, file.GetSequence(0), "Sequence Adapter", "SequenceCall", "Call Measure");
            });
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mSequencePanel");
                // The panel's TSComboBox wraps a standard ComboBox, which is reached through its
                // Controls.
                TSComboBox sequences = ((SeqCallSequenceControl)MainFormHarness.Get(panel, "mSequenceControl")).ComboBox;
                // Single() also asserts there is exactly one inner ComboBox; setting its
                // SelectedIndex to Measure's position stands in for the user's pick.
                sequences.Controls.OfType<ComboBox>().Single().SelectedIndex = sequences.FindItem("Measure");
                // Lets the panel's reaction to the selection run before the module is read.
                Application.DoEvents();
                var module = (SequenceCallModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.Equal("Measure", module.SequenceName);
                // Parameters arrive in prototype order: count, then label.
                Assert.Equal(new[] { "count", "label" }, module.Parameters.Cast<SequenceCallParameter>().Select(p => p.Name).ToArray());
                var grid = (PropertyPanelControl)MainFormHarness.Get(panel, "mParametersPropertyPanelControl");
                // One grid line for each of the two parameters.
                Assert.Equal(2, grid.GetNumberOfLines());

                // A value typed into the grid (its Default box cleared first), then undone: Undo shows the grid, the keyboard on the
                // edit's row.
                grid.StartEditing(1, 3);
                // This first edit is committed before focus moves on, so the typing below opens a
                // new editor.
                grid.EndEditing(true);
                Application.DoEvents();
                // Focus goes to column 4 of the same row, where the key press below starts the
                // edit.
                grid.SetFocusCell(1, 4);
                // The double-quote key opens the input window with that character; the
                // selected-text insert then adds probe and the closing quote.
                MainFormHarness.Call(grid, "OnKeyPress", new KeyPressEventArgs('"'));
                ((PropertyPanelInputWindow)grid.ActiveInputWindow).Editor.Controls.OfType<TextBox>().Single().SelectedText = "probe\"";
                // Committing writes the expression to Parameters[1], label, so it reads "probe" in
                // quotes.
                grid.EndEditing(true);
                Assert.Equal("\"probe\"", module.Parameters[1].ValueExpr);
                // Undo goes through the same tool command as the menu.
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.Equal("", module.Parameters[1].ValueExpr);
                Assert.True(grid.Focused);
                // Row 1, the row of the undone edit, is the only selected row.
                Assert.Equal(new[] { 1 }, grid.SelectedRows.CreateOrderedIndexList());

                // A new file from the engine has one sequence, whose flags are then set; the Load
                // Prototype dialog is pointed at this file.
                SequenceFile hidden = MainForm.GetTSEngine().NewSequenceFile();
                hidden.GetSequence(0).AsPropertyObject().SetFlags("", 0, 0x18);
                // Saved under EngineFolder and deleted in the finally block.
                hidden.Save(Path.Combine(MainFormHarness.EngineFolder, "Hidden.seq"));
                // Guards the premise, since the empty-list check below holds only while this
                // engine setting is false.
                Assert.False(MainForm.GetTSEngine().ShowHiddenProperties);
                // Each sentinel differs from the expected outcome (null aside), so the asserts
                // fail if the callback never runs.
                Exception pathError = null;
                int listed = -1;
                bool okEnabled = true;
                // The callback fires once the dialog is visible, records what it shows and presses
                // Cancel, so the handler call below can finish.
                using (StepDocuments.WhenShown(f => f is SeqCallLoadPrototypeDlg && f.Visible, f =>
                {
                    ((CheckBox)MainFormHarness.Get(f, "mUseCurrentFileCheckBox")).Checked = false;
                    // Record.Exception keeps a throw from breaking out of the callback, so it can
                    // be asserted after the dialog has closed.
                    pathError = Record.Exception(() => ((PathControl)MainFormHarness.Get(f, "mFilePathnameControl")).ComboBox.SetControlText("Hidden.seq"));
                    // Read after the path is set: zero items means the file's only sequence was
                    // not offered.
                    listed = ((TSComboBox)MainFormHarness.Get(f, "mSequenceComboBox")).Items.Count;
                    okEnabled = ((Button)MainFormHarness.Get(f, "mOkButton")).Enabled;
                    ((Button)MainFormHarness.Get(f, "mCancelButton")).PerformClick();
                }))
                    MainFormHarness.Call(panel, "mLoadPrototypeButton_Click", null, EventArgs.Empty);
                Assert.Null(pathError);
                Assert.Equal(0, listed);
                Assert.False(okEnabled);
                // Cancelling leaves the step calling Measure.
                Assert.Equal("Measure", module.SequenceName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                // Deleted after the document closes, so the next run starts without it.
                File.Delete(Path.Combine(MainFormHarness.EngineFolder, "Hidden.seq"));
            }
        }

        /// <summary>
        /// Names in module order; index 0 is the return value, so the function's own arguments
        /// start at index 1.
        /// </summary>
        static string[] Names(DllModule module)
        {
            return module.Parameters.Cast<DllParameter>().Select(p => p.Name).ToArray();
        }

        // The DLL panel: the module path and function load the function's parameters into the grid; the grid's buttons
        // move, remove and add parameters, the function-call text shows and takes the argument values.
        [Fact]
        public void DllPanelLoadsTheFunctionsParametersAndEditsThemInTheGrid()
        {
            string header = Path.Combine(MainFormHarness.EngineFolder, "Meter.h");
            // One C declaration with int, double and char * parameters; the panel reads it to fill
            // its function list.
            File.WriteAllText(header, "double Measure(int channel, double gain, char *label);\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Dll.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "DLL Flexible Prototype Adapter", "Action", "Measure"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mDllPanel");
                var module = (DllModule)StepDocuments.MainStep(doc, 0).Module;
                // SetControlText returns true when the text is accepted; the bare name is stored
                // unchanged as ModulePath.
                Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText("Meter.h"));
                Assert.Equal("Meter.h", module.ModulePath);
                var function = (TSComboBox)MainFormHarness.Get(panel, "mFunctionNameComboBox");
                // Measure must appear in the list built from the header before it can be chosen.
                Assert.Contains("Measure", Enumerable.Range(0, function.Items.Count).Select(i => function.Items[i].Text));
                Assert.True(function.SetControlValue("Measure"));
                Assert.Equal("Measure", module.FunctionName);
                // Choosing the function builds the list: Return Value first, then channel, gain
                // and label in declaration order.
                Assert.Equal(new[] { "Return Value", "channel", "gain", "label" }, Names(module));
                // The int channel is passed by value.
                Assert.Equal(CommonCParameterPassOptions.CommonCParameterPass_Value, module.Parameters[1].Pass);
                // The char * label becomes a C string parameter.
                Assert.Equal(CommonCParameterTypes.kCommonCParameterType_CString, module.Parameters[3].Type);
                var call = (TSExprTextBox)MainFormHarness.Get(panel, "mFunctionCallExprEdit");
                // Three empty argument slots, one per argument; the return value has none.
                Assert.Equal("Measure(, , )", call.Text);

                // The function-call text, typed and accepted, gives the arguments their values.
                call.Controls.OfType<TextBox>().First().Text = "Measure(2, 0.5, \"probe\")";
                var accept = (Button)MainFormHarness.Get(panel, "mAcceptButton");
                Assert.True(accept.Enabled);
                // Accept splits the call text into arguments and assigns them in order from
                // Parameters[1], then disables itself until the next change.
                MainFormHarness.Call(panel, "mAcceptButton_Click", accept, EventArgs.Empty);
                Assert.False(accept.Enabled);
                Assert.Equal(new[] { "2", "0.5", "\"probe\"" }, module.Parameters.Cast<DllParameter>().Skip(1).Select(p => p.ValueExpr).ToArray());

                // The grid: gain moves up, label goes, a new parameter comes after the return value.
                object grid = MainFormHarness.Get(panel, "mParametersControl");
                // Row 2 is gain, since row 0 is the return value; moving it up puts it ahead of
                // channel.
                MainFormHarness.Call(grid, "SelectParameterRow", 2);
                Assert.True(((Control)MainFormHarness.Get(grid, "mMoveParameterUpButton")).Enabled);
                MainFormHarness.Call(grid, "mMoveParameterUpButton_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "Return Value", "gain", "channel", "label" }, Names(module));
                // Each value moves with its parameter, so the call text now reads 0.5, 2, "probe".
                Assert.Equal("Measure(0.5, 2, \"probe\")", call.Text);
                // Row 3 is now label, which is removed.
                MainFormHarness.Call(grid, "SelectParameterRow", 3);
                MainFormHarness.Call(grid, "mRemoveParameterButton_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "Return Value", "gain", "channel" }, Names(module));
                MainFormHarness.Call(grid, "SelectParameterRow", 0);
                // Row 0, the return value, cannot be removed, so the button is disabled.
                Assert.False(((Control)MainFormHarness.Get(grid, "mRemoveParameterButton")).Enabled);
                // With row 0 selected, the new parameter goes in at index 1 and pushes gain to
                // index 2, so three parameters become four.
                MainFormHarness.Call(grid, "mAddParameterButton_Click", null, EventArgs.Empty);
                Assert.Equal(4, module.Parameters.Count);
                Assert.Equal("gain", module.Parameters[2].Name);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                File.Delete(header);
            }
        }

        // The sequence call's execution options: a new thread, a new execution with its process model option (the current
        // file's model, which this file uses, enables the model section), and a remote computer whose host name comes
        // from this machine's setting (the computer browser); remote execution with the current file first warns and
        // turns the current file off.
        [Fact]
        public void SequenceCallInANewThreadANewExecutionOrOnARemoteComputer()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Advanced.seq", (engine, file) =>
            {
                // Sub goes in at index 1, so the calling step stays in sequence 0.
                file.InsertSequence(new Sequence { Name = "Sub" }, 1);
                StepDocuments.AddStep(engine, file.GetSequence(0), "Sequence Adapter", "SequenceCall", "Call Sub");
            });
            // Declared outside the try so the finally block can hide the options form if it was
            // shown.
            Form advancedForm = null;
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mSequencePanel");
                var module = (SequenceCallModule)StepDocuments.MainStep(doc, 0).Module;
                var options = (TSComboBox)MainFormHarness.Get(panel, "mExecutionOptionsComboBox");
                // The new-thread choice is stored straight into MultithreadingAndRemoteExecOption.
                Assert.True(options.SetControlValue(SeqCallMultithreadOptions.SeqCallNewThread));
                Assert.Equal(SeqCallMultithreadOptions.SeqCallNewThread, module.MultithreadingAndRemoteExecOption);
                MainFormHarness.Call(panel, "mExecutionOptionsButton_Click", null, EventArgs.Empty);
                // GetForm, given the panel's options form id, returns the form the button just
                // showed.
                var form = (StepSettingsForm)MainFormHarness.Call(panel, "GetForm", MainFormHarness.Get(panel, "mExecutionOptionsFormId"));
                advancedForm = form;
                Assert.True(form.Visible);
                var advanced = (SeqAdvanceSettingsPanel)form.SettingsPanel;
                var thread = (SeqCallNewThreadControl)MainFormHarness.Get(advanced, "seqCallNewThreadControl");
                Assert.True(thread.Visible);
                Assert.True(thread.AutomaticallyWaitForThreadChk.SetControlValue(false));
                // Clearing the wait check box stores false in AutoWaitForCompletion.
                Assert.False(module.GetValBoolean("AutoWaitForCompletion", 0));

                Assert.True(options.SetControlValue(SeqCallMultithreadOptions.SeqCallNewExecution));
                // Lets the advanced panel swap its controls before their visibility is checked.
                Application.DoEvents();
                var execution = (SeqCallNewExecutionControl)MainFormHarness.Get(advanced, "seqCallNewExecutionControl");
                Assert.True(execution.Visible);
                Assert.False(thread.Visible);
                // The new-execution model option comes from its own combo box in the new-execution
                // control.
                Assert.True(execution.ProcessModelOptionCmb.SetControlValue(SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile));
                Assert.Equal(SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile, module.NewExecutionModelOption);
                Application.DoEvents();
                // The file has a process model, which is what enables the model section checked
                // next.
                Assert.NotEqual(ModelOptions.ModelOption_NoModel, doc.SequenceFile.ModelOption);
                Assert.True(((Control)MainFormHarness.Get(panel, "mModelControl")).Enabled);

                bool warned = false;
                // The callback records that the message box appeared and closes it, letting
                // SetControlValue go on.
                using (StepDocuments.WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { warned = true; f.Close(); }))
                    Assert.True(options.SetControlValue(SeqCallMultithreadOptions.SeqCallRemote));
                Assert.True(warned);
                // After the warning the step no longer uses the current file.
                Assert.False(module.UseCurrentFile);
                Application.DoEvents();
                var remote = (SeqCallRemoteComputerControl)MainFormHarness.Get(advanced, "seqCallRemoteComputerControl");
                Assert.True(remote.Visible);
                // The host name comes from this machine's name, so no other computer is involved.
                string host = Environment.MachineName;
                // The browser is found by its caption; setting DialogResult to OK closes it as an
                // accepted choice with the host in its first text box.
                using (StepDocuments.WhenShown(f => f.Text == "Computer", f =>
                {
                    f.Controls.OfType<TextBox>().First().Text = host;
                    f.DialogResult = DialogResult.OK;
                }))
                    MainFormHarness.Call(remote, "mRemoteHostBrowser_Click", null, EventArgs.Empty);
                Assert.Equal(host, module.RemoteHost);
                // Both the module and the panel's path box show the chosen host.
                Assert.Equal(host, remote.RemoteHostPath.Text);
            }
            finally
            {
                // Hidden only if the form was reached, since the shared form outlives this test.
                if (advancedForm != null)
                    advancedForm.Hide();
                StepDocuments.Close(mForm, doc);
            }
        }

        // The ActiveX panel: a registered library's server, class, action and member land on the step; the action lists
        // only members of its kind; creating the object from a file on this computer (its name from the machine's
        // setting) lands through the create options.
        [Fact]
        public void ActiveXPanelSpecifiesServerClassActionMemberAndCreateOptions()
        {
            string library = Path.Combine(MainFormHarness.EngineFolder, "MeterLib.tlb");
            // A type library text with interface IMeter (method Measure, Range get and put) and
            // coclass Meter; registering it returns the server id the panel lists.
            File.WriteAllText(library, "<typelib><interface name=\"IMeter\"><method name=\"Measure\"/><propget name=\"Range\"/>" +
                "<propput name=\"Range\"/></interface><coclass name=\"Meter\" interfaces=\"IMeter\"/></typelib>");
            var adapter = (ActiveXAdapter)MainForm.GetTSEngine().GetAdapterByKeyName("Automation Adapter");
            bool known;
            string serverId = adapter.Servers.RegisterTypeLibrary(library, out known);
            SequenceFileDocument doc = StepDocuments.Open(mForm, "ActiveX.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "Automation Adapter", "Action", "Read Meter"));
            Form optionsForm = null;
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mActiveXPanel");
                var module = (ActiveXModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mServerCombo")).SetControlValue(serverId));
                Assert.Equal(serverId, module.ServerId);
                // The class text "Meter (IMeter)" is stored as the coclass Meter and the interface
                // IMeter.
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mClassCombo")).SetControlText("Meter (IMeter)"));
                Assert.Equal("Meter", module.CoClassName);
                Assert.Equal("IMeter", module.InterfaceName);
                var action = (TSComboBox)MainFormHarness.Get(panel, "mActionCombo");
                var member = (TSComboBox)MainFormHarness.Get(panel, "mMemberCombo");
                Assert.True(action.SetControlValue(ActiveXModuleMemberTypes.ActiveXMemberPropGet));
                // With property get chosen, only Range is offered; the method Measure is not.
                Assert.Equal(new[] { "Range" }, Enumerable.Range(0, member.Items.Count).Select(i => member.Items[i].Text).ToArray());
                Assert.True(action.SetControlValue(ActiveXModuleMemberTypes.ActiveXMemberMethod));
                Assert.True(member.SetControlValue("Measure"));
                // The member is stored under Call.MemberName.
                Assert.Equal("Measure", module.GetValString("Call.MemberName", 0));
                // The member type is stored as a number, so the enum is cast to double for the
                // comparison.
                Assert.Equal((double)ActiveXModuleMemberTypes.ActiveXMemberMethod, module.GetValNumber("Call.MemberType", 0));

                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mCreateObjectCheckBox")).SetControlValue(true));
                // Checking create object sets the option to AlwaysCreateLocal.
                Assert.Equal(ActiveXModuleCreateOptions.AlwaysCreateLocal, module.CreateOption);
                MainFormHarness.Call(panel, "mCreateOptionsButton_Click", null, EventArgs.Empty);
                // Same GetForm pattern as the execution options, with the create options id.
                var form = (StepSettingsForm)MainFormHarness.Call(panel, "GetForm", MainFormHarness.Get(panel, "mCreateOptionsPanelId"));
                optionsForm = form;
                Assert.True(form.Visible);
                object options = form.SettingsPanel;
                Assert.True(((TSComboBox)MainFormHarness.Get(options, "mCreateComboBox")).SetControlValue(ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_FROMFILE));
                Assert.Equal(ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_FROMFILE, module.CreateOption);
                // Creating from a file enables both the path box and the host box.
                Assert.True(((Control)MainFormHarness.Get(options, "mPath")).Enabled);
                var host = (TSExprTextBox)MainFormHarness.Get(options, "mHostExprEdit");
                Assert.True(host.Enabled);
                Assert.True(host.SetControlValue(Environment.MachineName));
                // The host entered is stored in the module's RemoteHost value.
                Assert.Equal(Environment.MachineName, module.GetValString("RemoteHost", 0));
            }
            finally
            {
                if (optionsForm != null)
                    optionsForm.Hide();
                StepDocuments.Close(mForm, doc);
                File.Delete(library);
                // Runs after the library file is deleted, leaving the adapter's server list reread
                // for the tests that follow.
                adapter.Servers.Refresh();
            }
        }
    }
}
