/*
 * Drives the editing panels of step modules for the CVI, DLL, sequence-call, ActiveX and HTBasic
 * adapters. Each test opens a sequence file with one step of the adapter, selects it, fetches the
 * adapter's module panel, and sets values through that panel's own controls the way a user would.
 * It then reads the result back from the step's module object. Headers, sources, templates and
 * string files that the panels read are written into the engine folder and deleted in the finally
 * blocks, which also close the document.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class StepModuleTests
    {
        // The CVI panel: a C source file as the module gives the source-file module type and loads the function's
        // parameters into the grid and the function-call text, as the DLL panel does.
        [Fact]
        public void CVIPanelLoadsTheFunctionsParametersFromASourceFile()
        {
            string source = Path.Combine(MainFormHarness.EngineFolder, "Probe.c");
            // The source declares Probe with two parameters. The panel reads these to fill the
            // grid, after a "Return Value" entry for the int result.
            File.WriteAllText(source, "int Probe(double level, char *name)\n{\n    return 0;\n}\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Cvi.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "C/CVI Flexible Prototype Adapter", "Action", "Probe"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mCVIPanel");
                var module = (CVIModule)StepDocuments.MainStep(doc, 0).Module;
                // SetControlText returns true when the path is accepted; the path is relative to
                // the engine folder, where the source was written.
                Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText("Probe.c"));
                Assert.Equal("Probe.c", module.ModulePath);
                // A .c path makes the module's type the C source file type.
                Assert.Equal(CVIModuleTypes.CVIModuleTypes_CSourceFile, module.ModuleType);
                var function = (TSComboBox)MainFormHarness.Get(panel, "mFunctionNameComboBox");
                Assert.True(function.SetControlValue("Probe"));
                Assert.Equal("Probe", module.FunctionName);
                Assert.Equal(new[] { "Return Value", "level", "name" }, module.Parameters.Cast<CVIParameter>().Select(p => p.Name).ToArray());
                // The call text shows one empty slot per argument, separated by ", ", because no
                // argument values have been set yet.
                Assert.Equal("Probe(, )", ((TSExprTextBox)MainFormHarness.Get(panel, "mFunctionCallExprEdit")).Text);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                File.Delete(source);
            }
        }

        // Picks a value in one row (by its row id: 2 type, 3 pass) of the grid's details panel, as the user does in its drop-down.
        static void PickDetail(object grid, string rowId, object value)
        {
            // Uses the details panel inside the grid; rows are matched by their identifier, so the
            // order of the rows doesn't matter.
            var details = (PropertyPanelControl)MainFormHarness.Get(grid, "mDetailsPropertyPanelControl");
            int row = Enumerable.Range(0, details.GetNumberOfLines()).First(r => details.GetRowData(r).Identifier == rowId);
            // Column 1 is the one that is edited; StartEditing opens a combo box as the cell's
            // input window.
            Assert.True(details.StartEditing(row, 1));
            var combo = (TSComboBox)((PropertyPanelInputWindow)details.ActiveInputWindow).Editor;
            Assert.True(combo.SetControlValue(value));
            // EndEditing(true) commits the picked value. DoEvents then lets any posted messages
            // run before the caller checks the module.
            details.EndEditing(true);
            Application.DoEvents();
        }

        // Selects the file's DLL step and gives its module the header <function>.h and that function; returns the panel.
        object SelectDllFunction(SequenceFileDocument doc, string function, out DllModule module)
        {
            StepDocuments.Select(doc, 0);
            object panel = ModulePanel("mDllPanel");
            module = (DllModule)StepDocuments.MainStep(doc, 0).Module;
            // The header is expected in the engine folder as the function's name plus ".h"; the
            // callers write that file before calling.
            Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText(function + ".h"));
            // Picking the function from the header fills the module's parameters; index 0 is the
            // return value, as in the CVI list.
            Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mFunctionNameComboBox")).SetControlValue(function));
            return panel;
        }

        // The DLL grid's details: the pass mode and the numeric type of a parameter, picked there, land on the step's
        // module parameter; the function-call text still shows the call.
        [Fact]
        public void DllGridEditsAParametersPassModeAndType()
        {
            string header = Path.Combine(MainFormHarness.EngineFolder, "Gauge.h");
            File.WriteAllText(header, "double Gauge(int channel, char *label);\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "DllPass.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "DLL Flexible Prototype Adapter", "Action", "Gauge"));
            try
            {
                object panel = SelectDllFunction(doc, "Gauge", out DllModule module);
                object grid = MainFormHarness.Get(panel, "mParametersControl");
                // Row 1 is the first argument, channel; its details are then changed from int
                // passed by value.
                MainFormHarness.Call(grid, "SelectParameterRow", 1);
                Application.DoEvents();
                PickDetail(grid, "3", CommonCParameterPassOptions.CommonCParameterPass_Reference);
                Assert.Equal(CommonCParameterPassOptions.CommonCParameterPass_Reference, module.Parameters[1].Pass);
                PickDetail(grid, "2", CommonCParameterTypes.kCommonCParameterType_Double);
                // The pass mode and the type are both checked on module.Parameters[1], the
                // argument chosen in the grid.
                Assert.Equal(CommonCParameterTypes.kCommonCParameterType_Double, module.Parameters[1].Type);
                Assert.Equal("Gauge(, )", ((TSExprTextBox)MainFormHarness.Get(panel, "mFunctionCallExprEdit")).Text);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                File.Delete(header);
            }
        }

        // A sequence call by expression: with another file than the current one, the file and the sequence are given
        // as expressions in the editors that take the place of the path and the sequence list.
        [Fact]
        public void SequenceCallByExpressionTakesFileAndSequenceExpressions()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "ByExpr.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "Sequence Adapter", "SequenceCall", "Call By Expr"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mSequencePanel");
                var module = (SequenceCallModule)StepDocuments.MainStep(doc, 0).Module;
                // The current-file box is cleared first, because the by-expression choice here
                // applies to a file other than the current one.
                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mUseCurrentFileCheckBox")).SetControlValue(false));
                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mSpecifyByExprCheckBox")).SetControlValue(true));
                Assert.True(module.SpecifyByExpression);
                var fileControl = (SeqCallFileControl)MainFormHarness.Get(panel, "mSeqFileControl");
                var sequenceControl = (SeqCallSequenceControl)MainFormHarness.Get(panel, "mSequenceControl");
                // In expression mode, each control shows its expression editor and hides the path
                // picker and the sequence list.
                Assert.True(fileControl.ExprTextBox.Visible);
                Assert.False(fileControl.PathControl.Visible);
                Assert.True(sequenceControl.ExprTextBox.Visible);
                Assert.False(sequenceControl.ComboBox.Visible);
                Assert.True(fileControl.ExprTextBox.SetControlValue("Locals.File"));
                // The file expression is stored in the module's SFPathExpr property, as typed.
                Assert.Equal("Locals.File", module.GetValString("SFPathExpr", 0));
                Assert.True(sequenceControl.ExprTextBox.SetControlValue("\"Sub\""));
                // The sequence name holds the expression text, including its quotes.
                Assert.Equal("\"Sub\"", module.SequenceName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        /// <summary>
        /// Clicks the panel's source-code button, then fetches the settings form through GetForm,
        /// using the id held in the named private field; the form has to be visible.
        /// </summary>
        static Form ShowPanelForm(object panel, string idField)
        {
            MainFormHarness.Call(panel, "mSourceCodeButton_Click", null, EventArgs.Empty);
            var form = (StepSettingsForm)MainFormHarness.Call(panel, "GetForm", MainFormHarness.Get(panel, idField));
            Assert.True(form.Visible);
            return form;
        }

        // The CVI panel's code template and source file: the step type's template, picked in the list, gives the step
        // its prototype; create code writes the template's code to the source file the source panel shows; a source
        // file typed there becomes the module. Create code without a function name only says so.
        [Fact]
        public void CVICodeTemplateCreatesCodeInTheSourceFileTheSourcePanelShows()
        {
            string templates = Path.Combine(MainFormHarness.EngineFolder, "Components", "CodeTemplates");
            // The template folder and its .c file have the template's name. The file's prototype
            // is what the step takes over when the template is picked.
            Directory.CreateDirectory(Path.Combine(templates, "Default_Action"));
            string code = "int Default_Action(double level, char *name)\n{\n    return 0;\n}\n";
            File.WriteAllText(Path.Combine(templates, "Default_Action", "Default_Action.c"), code);
            string source = Path.Combine(MainFormHarness.EngineFolder, "Meter.c");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "CviTemplate.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "C/CVI Flexible Prototype Adapter", "Action", "Read"));
            object panel = null;
            Form sourceForm = null;
            try
            {
                StepDocuments.Select(doc, 0);
                panel = ModulePanel("mCVIPanel");
                var module = (CVIModule)StepDocuments.MainStep(doc, 0).Module;
                bool told = false;
                using (StepDocuments.WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { told = true; f.Close(); }))
                    MainFormHarness.Call(panel, "mCreateCodeButton_Click", null, EventArgs.Empty);
                Assert.True(told);

                var list = (TSComboBox)MainFormHarness.Get(panel, "mCodeTemplateComboBox");
                // The list entries are matched by their display text, while the value is set by
                // the template's name below.
                Assert.Contains("Default Action code module", Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i].Text));
                Assert.True(list.SetControlValue("Default_Action"));
                Assert.Equal("Default_Action", module.CodeTemplateName);
                Assert.Equal("Default_Action", module.FunctionName);
                // Picking the template sets the template name and the function name, and loads the
                // template's parameters after the return value.
                Assert.Equal(new[] { "Return Value", "level", "name" }, module.Parameters.Cast<CVIParameter>().Select(p => p.Name).ToArray());

                // A path typed in the module path control sets the source file path to Meter.c.
                Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText("Meter.c"));
                Assert.Equal("Meter.c", module.SourceFilePath);
                MainFormHarness.Call(panel, "mCreateCodeButton_Click", null, EventArgs.Empty);
                // Create code, clicked with a function and a source file set, writes the
                // template's code unchanged into Meter.c in the engine folder.
                Assert.Equal(code, File.ReadAllText(source));

                sourceForm = ShowPanelForm(panel, "mSourceCodePanelId");
                var sourcePanel = (CVISourceCodePanel)((StepSettingsForm)sourceForm).SettingsPanel;
                // The source panel shows the same source file, as a relative path.
                Assert.Equal("Meter.c", sourcePanel.CVISourceFilePathCtrl.RelativePath);
                // A path typed in the source panel updates both the source file and the module
                // path.
                Assert.True(sourcePanel.CVISourceFilePathCtrl.ComboBox.SetControlText("Probe.c"));
                Assert.Equal("Probe.c", module.SourceFilePath);
                Assert.Equal("Probe.c", module.ModulePath);
            }
            finally
            {
                if (sourceForm != null)
                    sourceForm.Hide();
                // Clears the template name the panel keeps from this test, so it does not carry
                // into later tests that use the panel.
                if (panel != null)
                    MainFormHarness.Set(panel, "mLastCodeTemplateName", null);
                StepDocuments.Close(mForm, doc);
                File.Delete(source);
                // Removes the whole template tree, including the Default_Action folder written
                // above.
                Directory.Delete(templates, true);
            }
        }

        // The DLL panel's source files: code created in Visual Studio files shows the project and solution paths; the
        // target and the source file land on the step.
        [Fact]
        public void DllSourcePanelTakesTheCodeCreationTargetAndSourceFile()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "DllSource.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "DLL Flexible Prototype Adapter", "Action", "Gauge"));
            Form sourceForm = null;
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mDllPanel");
                var module = (DllModule)StepDocuments.MainStep(doc, 0).Module;
                sourceForm = ShowPanelForm(panel, "mSourceCodePanelId");
                var sourcePanel = (DLLSourceCodePanel)((StepSettingsForm)sourceForm).SettingsPanel;
                var project = (Control)MainFormHarness.Get(sourcePanel, "mProjectFilePath");
                var solution = (Control)MainFormHarness.Get(sourcePanel, "mSolutionFilePath");
                var target = (TSComboBox)MainFormHarness.Get(sourcePanel, "mCodeCreationTargetComboBox");
                // With the text-file target, the project path control is hidden.
                Assert.True(target.SetControlValue(DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_TXT_FILE));
                Assert.False(project.Visible);
                // With the development-environment target, the project and solution path controls
                // are shown, and the target is stored on the module.
                Assert.True(target.SetControlValue(DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_DEVENV_FILE));
                Assert.Equal(DllCodeCreationTargets.DLL_CODE_CREATION_TARGET_DEVENV_FILE, module.CodeCreationTarget);
                Assert.True(project.Visible);
                Assert.True(solution.Visible);
                // The source file typed here is stored on the module as given.
                Assert.True(((PathControl)MainFormHarness.Get(sourcePanel, "mSourceFilePath")).ComboBox.SetControlText("Gauge.cpp"));
                Assert.Equal("Gauge.cpp", module.SourceFilePath);
            }
            finally
            {
                if (sourceForm != null)
                    sourceForm.Hide();
                StepDocuments.Close(mForm, doc);
            }
        }

        // A pointer to a number leaves the prototype unsure whether it is one value or an array: its description cell
        // has the fix-up button. The fix-up dialog, cancelled, changes nothing; answered "array", it makes the
        // parameter an array passed by reference.
        [Fact]
        public void FixupDialogSettlesAPointerParameterOfUnknownSize()
        {
            string header = Path.Combine(MainFormHarness.EngineFolder, "Fill.h");
            // values is a double pointer of unknown size; count is a plain int, so its flags are
            // valid.
            File.WriteAllText(header, "int Fill(double *values, int count);\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Fixup.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "DLL Flexible Prototype Adapter", "Action", "Fill"));
            try
            {
                object panel = SelectDllFunction(doc, "Fill", out DllModule module);
                DllParameter values = module.Parameters[1];
                Assert.Equal(CommonCParameterUnknownInfoFlags.PointerToUnknownSizedArry, values.Flags);
                Assert.Equal(CommonCParameterUnknownInfoFlags.kCommonCParameterUnknownInfoFlag_Valid, module.Parameters[2].Flags);

                var grid = (PropertyPanelControl)MainFormHarness.Get(MainFormHarness.Get(panel, "mParametersControl"), "mParametersPropertyPanelControl");
                // Targets row 1, column 1 of the grid, the description cell of values; the click
                // falls 5 pixels inside its right edge at half height, where the fix-up button is.
                Rectangle cell = grid.GetCellBounds(1, 1);
                var click = new MouseEventArgs(MouseButtons.Left, 1, cell.Right - 5, cell.Y + cell.Height / 2, 0);
                // The dialog is answered Cancel first and then Yes. After Cancel the flags are
                // checked to still be unknown; after Yes the parameter is checked once the loop
                // ends.
                foreach (DialogResult answer in new[] { DialogResult.Cancel, DialogResult.Yes })
                {
                    Form shown = null;
                    // Setting DialogResult in the shown handler closes the modal dialog with that
                    // answer, and recording the form proves that the click opened it.
                    using (StepDocuments.WhenShown(f => f is CommonCFixupDlg, f => { shown = f; f.DialogResult = answer; }))
                        MainFormHarness.Call(grid, "OnMouseDown", click);
                    Assert.NotNull(shown);
                    if (answer == DialogResult.Cancel)
                        Assert.Equal(CommonCParameterUnknownInfoFlags.PointerToUnknownSizedArry, module.Parameters[1].Flags);
                }
                values = module.Parameters[1];
                // After "Yes" the flags are valid, the parameter has one array dimension and it is
                // passed by reference.
                Assert.Equal(CommonCParameterUnknownInfoFlags.kCommonCParameterUnknownInfoFlag_Valid, values.Flags);
                Assert.Equal(1.0, values.GetValNumber("ArrayDimensions", 0));
                Assert.Equal(CommonCParameterPassOptions.CommonCParameterPass_Reference, values.Pass);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                File.Delete(header);
            }
        }

        // The ActiveX panel's server information: the dialog shows the chosen server's name and version, path and id.
        [Fact]
        public void ActiveXServerInformationShowsTheServersNameAndPath()
        {
            string library = Path.Combine(MainFormHarness.EngineFolder, "GaugeLib.tlb");
            // The type library file describes one interface with a Read method and a coclass Gauge
            // that implements it.
            File.WriteAllText(library, "<typelib><interface name=\"IGauge\"><method name=\"Read\"/></interface><coclass name=\"Gauge\" interfaces=\"IGauge\"/></typelib>");
            string strings = Path.Combine(MainFormHarness.EngineFolder, "Components", "Language", "Automation.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(strings));
            // The string file gives the server list format, "%1 (Ver %2)"; with name GaugeLib and
            // version 1.0 it gives the "GaugeLib (Ver 1.0)" checked below.
            File.WriteAllText(strings, "[AUTOMATION_ADAPTER]\nSERVER_LIST_ITEM_FMT_STRING = \"%1 (Ver %2)\"\n");
            var adapter = (ActiveXAdapter)MainForm.GetTSEngine().GetAdapterByKeyName("Automation Adapter");
            bool known;
            // Registering the library returns the server id, which the server combo selects and
            // the info text has to contain.
            string serverId = adapter.Servers.RegisterTypeLibrary(library, out known);
            SequenceFileDocument doc = StepDocuments.Open(mForm, "ServerInfo.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "Automation Adapter", "Action", "Read Gauge"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mActiveXPanel");
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mServerCombo")).SetControlValue(serverId));
                string text = null;
                // The handler copies the text of the dialog's first text box and closes it; the
                // click's handler returns only after that.
                using (StepDocuments.WhenShown(f => f is ServerInfoDialog, f => { text = f.Controls.OfType<TextBox>().First().Text; f.Close(); }))
                    MainFormHarness.Call(panel, "mServerInfoButton_Click", null, EventArgs.Empty);
                Assert.Contains("GaugeLib (Ver 1.0)", text);
                Assert.Contains(library, text);
                Assert.Contains(serverId, text);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
                File.Delete(library);
                File.Delete(strings);
                // Refreshes the server list after the library file is deleted.
                adapter.Servers.Refresh();
            }
        }

        // The HTBasic working directory: "specified" enables the directory box and its browse button, whose path lands on
        // the step; back to the current directory, the box is disabled again.
        [Fact]
        public void HTBasicWorkingDirectoryIsStoredOnTheStep()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "HTBasicDir.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "HTBasic Adapter", "Action", "Basic"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mHTBasicPanel");
                var module = (HTBasicModule)StepDocuments.MainStep(doc, 0).Module;
                var kind = (TSComboBox)MainFormHarness.Get(panel, "mHTBWorkingDirectoryCmb");
                var path = (TSTextBox)MainFormHarness.Get(panel, "mHTBWorkingDirectoryPath");
                // With the default working-directory kind, the path box starts out disabled.
                Assert.False(path.Enabled);
                Assert.True(kind.SetControlValue(HTBasicWorkingDirTypes.WorkingDirSpecified));
                Assert.Equal(HTBasicWorkingDirTypes.WorkingDirSpecified, module.WorkingDirType);
                Assert.True(path.Enabled);
                Assert.True(((Control)MainFormHarness.Get(panel, "mDirectoryButton")).Enabled);
                // A path typed in the box is stored as the step's working directory.
                Assert.True(path.SetControlValue(MainFormHarness.EngineFolder));
                Assert.Equal(MainFormHarness.EngineFolder, module.WorkingDirectory);
                // Browse opens a folder dialog at the current directory; the folder chosen there lands on the step.
                string bin = Path.Combine(MainFormHarness.EngineFolder, "Bin"), started = null;
                // The browse handler blocks while its folder dialog is modal, so a UI-thread timer
                // answers the dialog from inside that modal loop, checking every 200 ms.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                    // The folder dialog is reached through the non-public "owner" field of the
                    // form it shows; until that field holds one, the tick returns and waits for
                    // the next.
                    var owner = dialog?.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog) as FolderBrowserDialog;
                    if (owner == null) return;
                    // The timer is stopped before acting on the dialog, so the dialog is answered
                    // only once.
                    timer.Stop();
                    // The path the dialog opened with is recorded before it is replaced; the
                    // assert that follows expects the directory already on the step.
                    started = owner.SelectedPath;
                    owner.SelectedPath = bin;
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
                MainFormHarness.Call(panel, "mDirectoryButton_Click", null, EventArgs.Empty);
                timer.Dispose();
                // The dialog has to open at the directory already set, and the folder chosen there
                // becomes the step's working directory.
                Assert.Equal(MainFormHarness.EngineFolder, started);
                Assert.Equal(bin, module.WorkingDirectory);
                // Going back to the current directory disables the path box again.
                Assert.True(kind.SetControlValue(HTBasicWorkingDirTypes.WorkingDirCurrent));
                Assert.False(path.Enabled);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
