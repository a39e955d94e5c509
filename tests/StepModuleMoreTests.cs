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
    public partial class StepModuleTests
    {
        // The CVI panel: a C source file as the module gives the source-file module type and loads the function's
        // parameters into the grid and the function-call text, as the DLL panel does.
        [Fact]
        public void CVIPanelLoadsTheFunctionsParametersFromASourceFile()
        {
            string source = Path.Combine(MainFormHarness.EngineFolder, "Probe.c");
            File.WriteAllText(source, "int Probe(double level, char *name)\n{\n    return 0;\n}\n");
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Cvi.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "C/CVI Flexible Prototype Adapter", "Action", "Probe"));
            try
            {
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mCVIPanel");
                var module = (CVIModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText("Probe.c"));
                Assert.Equal("Probe.c", module.ModulePath);
                Assert.Equal(CVIModuleTypes.CVIModuleTypes_CSourceFile, module.ModuleType);
                var function = (TSComboBox)MainFormHarness.Get(panel, "mFunctionNameComboBox");
                Assert.True(function.SetControlValue("Probe"));
                Assert.Equal("Probe", module.FunctionName);
                Assert.Equal(new[] { "Return Value", "level", "name" }, module.Parameters.Cast<CVIParameter>().Select(p => p.Name).ToArray());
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
            var details = (PropertyPanelControl)MainFormHarness.Get(grid, "mDetailsPropertyPanelControl");
            int row = Enumerable.Range(0, details.GetNumberOfLines()).First(r => details.GetRowData(r).Identifier == rowId);
            Assert.True(details.StartEditing(row, 1));
            var combo = (TSComboBox)((PropertyPanelInputWindow)details.ActiveInputWindow).Editor;
            Assert.True(combo.SetControlValue(value));
            details.EndEditing(true);
            Application.DoEvents();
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
                StepDocuments.Select(doc, 0);
                object panel = ModulePanel("mDllPanel");
                var module = (DllModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.True(((PathControl)MainFormHarness.Get(panel, "mModulePathControl")).ComboBox.SetControlText("Gauge.h"));
                Assert.True(((TSComboBox)MainFormHarness.Get(panel, "mFunctionNameComboBox")).SetControlValue("Gauge"));
                object grid = MainFormHarness.Get(panel, "mParametersControl");
                MainFormHarness.Call(grid, "SelectParameterRow", 1);
                Application.DoEvents();
                PickDetail(grid, "3", CommonCParameterPassOptions.CommonCParameterPass_Reference);
                Assert.Equal(CommonCParameterPassOptions.CommonCParameterPass_Reference, module.Parameters[1].Pass);
                PickDetail(grid, "2", CommonCParameterTypes.kCommonCParameterType_Double);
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
                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mUseCurrentFileCheckBox")).SetControlValue(false));
                Assert.True(((TSCheckBox)MainFormHarness.Get(panel, "mSpecifyByExprCheckBox")).SetControlValue(true));
                Assert.True(module.SpecifyByExpression);
                var fileControl = (SeqCallFileControl)MainFormHarness.Get(panel, "mSeqFileControl");
                var sequenceControl = (SeqCallSequenceControl)MainFormHarness.Get(panel, "mSequenceControl");
                Assert.True(fileControl.ExprTextBox.Visible);
                Assert.False(fileControl.PathControl.Visible);
                Assert.True(sequenceControl.ExprTextBox.Visible);
                Assert.False(sequenceControl.ComboBox.Visible);
                Assert.True(fileControl.ExprTextBox.SetControlValue("Locals.File"));
                Assert.Equal("Locals.File", module.GetValString("SFPathExpr", 0));
                Assert.True(sequenceControl.ExprTextBox.SetControlValue("\"Sub\""));
                Assert.Equal("\"Sub\"", module.SequenceName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
