using System;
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
    public class StepModuleTests
    {
        readonly MainForm mForm;

        public StepModuleTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        object ModulePanel(string field)
        {
            return MainFormHarness.Get(MainFormHarness.Get(mForm.StepSettingsControl, "mModuleTabPageControl"), field);
        }

        // The HTBasic panel stores the subroutine name trimmed, with a capital first letter and the rest in lower case.
        string EnterSubroutineName(string typed)
        {
            object panel = ModulePanel("mHTBasicPanel");
            var name = (TSTextBox)MainFormHarness.Get(panel, "mHTBSubroutineNameText");
            name.Text = typed;
            MainFormHarness.Call(panel, "mHTBSubroutineNameText_Validated", name, EventArgs.Empty);
            return name.Text;
        }

        [Fact]
        public void HTBasicSubroutineNameIsStoredCapitalized()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "HTBasic.seq", (engine, file) =>
                StepDocuments.AddStep(engine, file.GetSequence(0), "HTBasic Adapter", "Action", "Basic"));
            try
            {
                StepDocuments.Select(doc, 0);
                Assert.True(mForm.StepSettingsControl.SelectedStepsHasModulePanel);
                Assert.Equal("Myroutine", EnterSubroutineName(" myROUTINE "));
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
                var module = (HTBasicModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.Equal("X", EnterSubroutineName("x"));
                Assert.Equal("X", module.SubroutineName);
                Assert.Equal("", EnterSubroutineName("   "));
                Assert.Equal("", module.SubroutineName);
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }

        // Choosing the called sequence in the sequence call panel loads its parameters from the sequence's prototype.
        [Fact]
        public void SequenceCallLoadsParametersFromThePrototype()
        {
            SequenceFileDocument doc = StepDocuments.Open(mForm, "Caller.seq", (engine, file) =>
            {
                var sub = new Sequence { Name = "Sub" };
                sub.Parameters.NewSubProperty("count", PropertyValueTypes.Number, false, "", 0);
                sub.Parameters.NewSubProperty("label", PropertyValueTypes.String, false, "", 0);
                file.InsertSequence(sub, 1);
                StepDocuments.AddStep(engine, file.GetSequence(0), "Sequence Adapter", "SequenceCall", "Call Sub");
            });
            try
            {
                StepDocuments.Select(doc, 0);
                object sequenceControl = MainFormHarness.Get(ModulePanel("mSequencePanel"), "mSequenceControl");
                TSComboBox sequences = ((SeqCallSequenceControl)sequenceControl).ComboBox;
                Assert.True(sequences.SetControlValue("Sub"));
                var module = (SequenceCallModule)StepDocuments.MainStep(doc, 0).Module;
                Assert.Equal("Sub", module.SequenceName);
                Assert.Equal(new[] { "count", "label" }, module.Parameters.Cast<SequenceCallParameter>().Select(p => p.Name).ToArray());
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
