// Stand-in for the test engine's sweep loops: the sweep loop step type (its sweep parameters, each a variable and a comma
// separated list of values, and the settings panel the editor shows for it) with the End step that closes its block, and
// what an execution needs to run one: the block's end, the parameters and every combination of their values.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class Engine
    {
        internal const string SweepLoopTypeName = "SweepLoop";
        internal const string EndTypeName = "End";
        // Separates the sweep's id and the values of an iteration in the string data of the iteration messages.
        internal const string SweepMessageDelimiter = "!_##_!";

        void CreateSweepLoopTypes()
        {
            var sweep = new StepType { Name = SweepLoopTypeName, DefaultNameExpr = "\"Sweep Loop\"", IconName = SweepLoopTypeName, DesignatedAdapterKeyName = AdapterKeys.None };
            sweep.NewSubProperty("SweepParameters", PropertyValueTypes.Container, true, "", 0);
            sweep.NewSubProperty("IsEditTimeSweepTableOpen", PropertyValueTypes.Boolean, false, "", 0);
            // The type's own settings tab, as "assembly|class" of the tab's specification in the editor.
            sweep.NewSubProperty("NI_Data", PropertyValueTypes.Container, false, "", 0);
            sweep.NewSubProperty("NI_Data.EditPanels", PropertyValueTypes.String, true, "", 0);
            PropertyObject panels = sweep.GetPropertyObject("NI_Data.EditPanels", 0);
            panels.SetNumElements(1, 0);
            panels.SetValStringByOffset(0, 0, "SeqEdit.exe|NationalInstruments.TestStand.SeqEdit.Support.ParametricSweepEditPanelTabInfo");
            var end = new StepType { Name = EndTypeName, DefaultNameExpr = "\"End\"", IconName = EndTypeName, DesignatedAdapterKeyName = AdapterKeys.None };
            mTypesFile.TypeUsageList.InsertType(sweep, mTypesFile.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Step);
            mTypesFile.TypeUsageList.InsertType(end, mTypesFile.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Step);
        }
    }

    internal static class SweepLoops
    {
        internal static bool IsSweepLoop(Step step) => step.StepTypeName == Engine.SweepLoopTypeName;

        // The index of the End that closes the block of the sweep loop at start (inner sweep loops have their own), or
        // count when none does.
        internal static int BlockEnd(Sequence seq, StepGroups group, int start, int count)
        {
            int depth = 0;
            for (int i = start + 1; i < count; i++)
            {
                Step step = ExecModel.GetStep(seq, i, group);
                if (IsSweepLoop(step)) depth++;
                else if (step.StepTypeName == Engine.EndTypeName && depth-- == 0) return i;
            }
            return count;
        }

        // Each parameter's variable and the value expressions of its list.
        internal static List<KeyValuePair<string, string[]>> Parameters(Step step)
        {
            var parameters = new List<KeyValuePair<string, string[]>>();
            PropertyObject array = step.GetPropertyObject("SweepParameters", 0);
            for (int i = 0; i < array.GetNumElements(); i++)
            {
                PropertyObject element = array.GetPropertyObjectByOffset(i, 0);
                string values = element.Exists("Values", 0) ? element.GetValString("Values", 0) : "";
                parameters.Add(new KeyValuePair<string, string[]>(element.Exists("Variable", 0) ? element.GetValString("Variable", 0) : "",
                    values.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray()));
            }
            return parameters;
        }

        // Every combination of the parameters' values, the last parameter's changing fastest.
        internal static List<string[]> Combinations(List<KeyValuePair<string, string[]>> parameters)
        {
            var vectors = new List<string[]> { new string[0] };
            foreach (KeyValuePair<string, string[]> parameter in parameters)
                vectors = vectors.SelectMany(v => parameter.Value.Select(value => v.Concat(new[] { value }).ToArray())).ToList();
            return parameters.Count == 0 ? new List<string[]>() : vectors;
        }
    }
}
