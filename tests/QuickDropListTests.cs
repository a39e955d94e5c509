using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSDotNetUIControls;
using Xunit;

namespace SeqEdit.Tests
{
    // What the QuickDrop list offers, how typed words filter it, the group box, inserting a variable.
    public partial class QuickDropTests
    {
        static string QuickDropString(string symbol) => MiscUtil.RString(MainForm.GetTSEngine(), "QUICK_DROP", symbol);

        static string TypeString(string symbol) => MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", symbol);

        // The list offers a new sequence and the callbacks the file does not override yet, a variable and an array
        // of each data type, and the templates; the words typed keep the items holding all of them in any case.
        [Fact]
        public void ListOffersSequencesCallbacksVariablesAndTemplatesAndWordsFilterInAnyCase()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            Sequence load = MainForm.GetTSEngine().NewSequence();
            load.Name = "SequenceFileLoad";
            document.SequenceFile.InsertSequence(load, 1);
            PropertyObject templates = MainForm.GetTSEngine().GetTemplatesFile(0).Data.GetPropertyObject("Root", 0);
            PropertyObject template = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
            template.Name = "find2Template";
            int templateIndex = templates.GetNumElements();
            templates.SetPropertyObjectByOffset(templateIndex, 0, template);
            Step stepTemplate = MainForm.GetTSEngine().NewStep("", "Action");
            stepTemplate.Name = "StepTemplate";
            templates.SetPropertyObjectByOffset(templateIndex + 1, 0, stepTemplate);
            SequenceFileDocument withoutSequences = null;
            try
            {
                string[] listed = null, upper = null, reversed = null;
                LaunchQuickDrop(dialog =>
                {
                    listed = ListedNames(dialog);
                    TypeText(dialog, "NUM LIM");
                    upper = ListedNames(dialog);
                    TypeText(dialog, "limit numeric");
                    reversed = ListedNames(dialog);
                });
                Assert.Contains(QuickDropString("NEW_SEQUENCE"), listed);
                Assert.Contains("SequenceFileUnload", listed);
                Assert.DoesNotContain("SequenceFileLoad", listed);
                string arrayOf = QuickDropString("ARRAY_PREFIX");
                foreach (string type in new[] { "Num", "Str", "Bool", "Ref", "Obj" })
                {
                    Assert.Contains(TypeString(type), listed);
                    Assert.Contains(arrayOf + TypeString(type), listed);
                }
                Assert.Contains("Error", listed);
                Assert.Contains(arrayOf + "Error", listed);
                Assert.Contains(QuickDropString("TEMPLATE_PREFIX") + "find2Template", listed);
                Assert.NotEmpty(upper);
                Assert.All(upper, n => Assert.Contains("NumericLimitTest", n));
                Assert.Equal(upper, reversed);
                Assert.Contains(QuickDropString("TEMPLATE_PREFIX") + "StepTemplate", listed);

                // In a file without sequences the step template is not offered, as a variable neither.
                withoutSequences = StepDocuments.Open(mForm, "QuickDropNoSequences.seq", (engine, file) =>
                {
                    while (file.NumSequences > 0)
                        file.RemoveSequence(0);
                });
                Assert.Null(withoutSequences.mSeqFileMgr.Sequence);
                LaunchQuickDrop(dialog => listed = ListedNames(dialog));
                Assert.Contains(QuickDropString("TEMPLATE_PREFIX") + "find2Template", listed);
                Assert.DoesNotContain(QuickDropString("TEMPLATE_PREFIX") + "StepTemplate", listed);
            }
            finally
            {
                templates.DeleteElements(templateIndex, 2, 0);
                withoutSequences?.Close();
                CloseDiscarding(document);
            }
        }

        // The group box chooses the step group (Setup here, with the cursor in Main); a number variable inserted
        // from the list goes into Locals.
        [Fact]
        public void GroupBoxChoosesSetupAndAVariableFromTheListGoesIntoLocals()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                LaunchQuickDrop(dialog =>
                {
                    TypeText(dialog, "num lim");
                    var groups = (ComboBox)MainFormHarness.Get(dialog, "mGroupToDrop");
                    groups.SelectedIndex = 0;
                    // The box binds its items' Value members: the selected value is the group itself.
                    Assert.Equal("Setup", groups.SelectedValue.ToString());
                    Key(dialog, '\r');
                });
                Assert.Equal(1, sequence.GetNumSteps(StepGroups.StepGroup_Setup));
                Assert.Equal("NumericLimitTest", sequence.GetStep(0, StepGroups.StepGroup_Setup).StepTypeName);
                Assert.Equal(3, sequence.GetNumSteps(StepGroups.StepGroup_Main));

                // The variables view's focus is on the Locals group, as after a click on it.
                var panel = document.VariablesViewControl.WndPropertyPanel;
                panel.FocusCellRow = Enumerable.Range(0, panel.GetNumberOfLines()).First(i => (panel.GetRowData(i) as VariablesViewData)?.Identifier == "Locals");
                int locals = sequence.Locals.GetNumSubProperties("");
                string groupShown = null;
                LaunchQuickDrop(dialog =>
                {
                    TypeText(dialog, TypeString("Num"));
                    groupShown = ((ComboBox)MainFormHarness.Get(dialog, "mGroupToDrop")).Text;
                    Key(dialog, '\r');
                });
                Assert.Equal("Locals", groupShown);
                Assert.Equal(locals + 1, sequence.Locals.GetNumSubProperties(""));
                PropertyObject added = sequence.Locals.GetNthSubProperty("", locals, 0);
                Assert.Equal(PropertyValueTypes.PropValType_Number, added.Type.ValueType);

                // A number dropped on a number array focused in the view goes into it as an element.
                LaunchQuickDrop(dialog => { TypeText(dialog, QuickDropString("ARRAY_PREFIX") + TypeString("Num")); Key(dialog, '\r'); });
                PropertyObject array = sequence.Locals.GetNthSubProperty("", locals + 1, 0);
                panel.FocusCellRow = Enumerable.Range(0, panel.GetNumberOfLines()).First(i => (panel.GetRowData(i) as VariablesViewData)?.PropertyObject == array);
                LaunchQuickDrop(dialog => { TypeText(dialog, TypeString("Num")); Key(dialog, '\r'); });
                Assert.Equal(1, array.GetNumElements());
            }
            finally
            {
                CloseDiscarding(document);
            }
        }

        // With the focus on Locals and the group box set to Parameters, an array of a named type from the list and a
        // variable template go into Parameters, the last one selected; one Undo takes the template back out, of the pane too,
        // Redo puts it back. With the focus on Parameters a string goes into Locals above it, then a number into
        // StationGlobals, the last group.
        [Fact]
        public void GroupBoxPutsVariablesIntoGroupsOtherThanTheFocusedOne()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            PropertyObject templates = MainForm.GetTSEngine().GetTemplatesFile(0).Data.GetPropertyObject("Root", 0);
            PropertyObject template = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_String, false, "", 0);
            template.Name = "SerialNo";
            int templateIndex = templates.GetNumElements();
            templates.SetPropertyObjectByOffset(templateIndex, 0, template);
            PropertyObject stationGlobals = MainForm.GetTSEngine().Globals;
            try
            {
                var panel = document.VariablesViewControl.WndPropertyPanel;
                void Drop(string focus, string item, int group)
                {
                    panel.FocusCellRow = Enumerable.Range(0, panel.GetNumberOfLines()).First(i => (panel.GetRowData(i) as VariablesViewData)?.Identifier == focus);
                    LaunchQuickDrop(dialog =>
                    {
                        TypeText(dialog, item);
                        ((ComboBox)MainFormHarness.Get(dialog, "mGroupToDrop")).SelectedIndex = group;
                        Key(dialog, '\r');
                    });
                }
                Drop("Locals", QuickDropString("ARRAY_PREFIX") + "Path", 1);
                Drop("Locals", QuickDropString("TEMPLATE_PREFIX") + "SerialNo", 1);
                Assert.Equal("SerialNo", (panel.GetRowData(panel.FocusCellRow) as VariablesViewData)?.PropertyObject.Name);
                PropertyObject parameters = sequence.Parameters;
                Assert.Equal(0, sequence.Locals.GetNumSubProperties(""));
                Assert.Equal(2, parameters.GetNumSubProperties(""));
                Assert.True(parameters.Exists("SerialNo", 0));
                PropertyObject array = Enumerable.Range(0, 2).Select(i => parameters.GetNthSubProperty("", i, 0)).Single(p => p.Name != "SerialNo");
                Assert.Equal("Path", array.Type.ElementType.TypeName);
                Tool("CommandKind_Edit_Undo");
                Assert.Equal(new[] { array.Name }, Enumerable.Range(0, parameters.GetNumSubProperties("")).Select(i => parameters.GetNthSubProperty("", i, 0).Name));
                Assert.DoesNotContain(Enumerable.Range(0, panel.GetNumberOfLines()), i => (panel.GetRowData(i) as VariablesViewData)?.PropertyObject?.Name == "SerialNo");
                Tool("CommandKind_Edit_Redo");
                Assert.True(parameters.Exists("SerialNo", 0));

                Drop("Parameters", TypeString("Str"), 0);
                Drop("Locals", TypeString("Num"), 3);
                Assert.Equal(PropertyValueTypes.PropValType_String, sequence.Locals.GetPropertyObject("NewStr", 0).Type.ValueType);
                Assert.Equal(PropertyValueTypes.PropValType_Number, stationGlobals.GetPropertyObject("NewNum", 0).Type.ValueType);
            }
            finally
            {
                stationGlobals.DeleteSubProperty("NewNum", 0);
                templates.DeleteElements(templateIndex, 1, 0);
                CloseDiscarding(document);
            }
        }

        // Enter on the new sequence inserts a blank sequence after the current one and makes it current; a second one
        // gets a numbered name. Enter on a callback inserts its override, which the list then no longer offers.
        [Fact]
        public void NewSequenceAndCallbackFromTheListGoIntoTheFileAndTheCallbackIsOfferedNoMore()
        {
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                SequenceFile file = document.SequenceFile;
                string newName = QuickDropString("NEW_SEQUENCE_NAME");
                LaunchQuickDrop(dialog =>
                {
                    TypeText(dialog, QuickDropString("NEW_SEQUENCE"));
                    Key(dialog, '\r');
                });
                Assert.Equal(new[] { "MainSequence", newName }, Enumerable.Range(0, file.NumSequences).Select(i => file.GetSequence(i).Name));
                Assert.Same(file.GetSequence(1), document.mSeqFileMgr.Sequence);

                LaunchQuickDrop(dialog =>
                {
                    TypeText(dialog, "sequencefileunload");
                    Key(dialog, '\r');
                });
                Assert.True(file.SequenceNameExists("SequenceFileUnload"));
                Assert.Equal(SequenceTypes.SeqType_Callback, file.GetSequenceByName("SequenceFileUnload").Type);

                string[] listed = null;
                LaunchQuickDrop(dialog =>
                {
                    listed = ListedNames(dialog);
                    TypeText(dialog, QuickDropString("NEW_SEQUENCE"));
                    Key(dialog, '\r');
                });
                Assert.DoesNotContain("SequenceFileUnload", listed);
                Assert.Contains("SequenceFileLoad", listed);
                Assert.True(file.SequenceNameExists(newName + "_2"));
                Assert.Equal(4, file.NumSequences);
            }
            finally
            {
                CloseDiscarding(document);
            }
        }

        // On a 64-bit engine the configurations of the I/O depot are offered; Enter inserts the configuration's step
        // after the cursor step.
        [Fact]
        public void IOConfigurationsAreOfferedOnA64BitEngineAndEnterInsertsTheirStep()
        {
            string oldDepot = IOConfigsConstants.ImportDepotPath;
            string depot = Path.Combine(MainFormHarness.EngineFolder, "IODepot" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(depot);
            File.WriteAllText(Path.Combine(depot, "ScopeBench.iocfg"), "<IOConfiguration IconPath=\"scope.ico\"/>");
            IOConfigsConstants.ImportDepotPath = depot;
            SequenceFileDocument document = OpenFileWithThreeSteps(out Sequence sequence);
            try
            {
                string[] listed = null;
                LaunchQuickDrop(dialog =>
                {
                    listed = ListedNames(dialog);
                    TypeText(dialog, "scopebench");
                    Key(dialog, '\r');
                });
                Assert.True(Environment.Is64BitProcess);
                Assert.Contains("ScopeBench", listed);
                Assert.Equal(4, sequence.GetNumSteps(StepGroups.StepGroup_Main));
                Step inserted = sequence.GetStep(2, StepGroups.StepGroup_Main);
                Assert.Equal("ScopeBench", inserted.Name);
                Assert.Equal(Path.Combine(depot, "ScopeBench.iocfg"), inserted.GetValString("IOConfiguration", 0));
            }
            finally
            {
                IOConfigsConstants.ImportDepotPath = oldDepot;
                CloseDiscarding(document);
            }
        }
    }
}
