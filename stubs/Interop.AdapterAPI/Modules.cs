// Stand-in for the test engine's adapter modules (C/DLL, CVI, sequence call, ActiveX, HTBasic, VI, .NET):
// each module keeps its settings as sub-properties of itself, so steps copy and save them with the rest of the step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    // Parameters of a module: the elements of one array sub-property, each seen through the parameter class T.
    public class ModuleParameters<T> : IEnumerable where T : PropertyObject, new()
    {
        private readonly PropertyObject mArray;

        internal ModuleParameters(PropertyObject array)
        {
            mArray = array;
            for (int i = 0; i < mArray.mElements.Count; i++)
            {
                if (!(mArray.mElements[i] is T))
                {
                    var typed = new T();
                    typed.CopyFrom(mArray.mElements[i]);
                    typed.mParent = mArray;
                    mArray.mElements[i] = typed;
                }
            }
        }

        public int Count => mArray.mElements.Count;

        public T this[int index] => (T)mArray.mElements[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }
    }

    // Base of the parameter classes: name, value expression and default.
    public class ModuleParameter : PropertyObject
    {
        protected string Str(string lookup) => Exists(lookup, 0) ? GetValString(lookup, 0) : "";

        protected void Str(string lookup, string value)
        {
            SetValString(lookup, OptInsertIfMissing, value ?? "");
            IncChangeCount();
        }

        protected double Num(string lookup) => Exists(lookup, 0) ? GetValNumber(lookup, 0) : 0;

        protected void Num(string lookup, double value)
        {
            SetValNumber(lookup, OptInsertIfMissing, value);
            IncChangeCount();
        }

        protected bool Bool(string lookup) => Exists(lookup, 0) && GetValBoolean(lookup, 0);

        protected void Bool(string lookup, bool value)
        {
            SetValBoolean(lookup, OptInsertIfMissing, value);
            IncChangeCount();
        }

        public string ValueExpr { get => Str("ValueExpr"); set => Str("ValueExpr", value); }
        public string DisplayValueExpr => ValueExpr;
        public new string DefaultValue { get => Str("DefaultValue"); set => Str("DefaultValue", value); }
        public string GetDescription() => Str("Description");
    }

    public class CommonCParameter : ModuleParameter
    {
        public CommonCParameter AsCommonCParameter() => this;

        public CommonCParameterPassOptions Pass { get => (CommonCParameterPassOptions)(int)Num("Pass"); set => Num("Pass", (int)value); }
        public new CommonCParameterTypes Type { get => (CommonCParameterTypes)(int)Num("Type"); set => Num("Type", (int)value); }
        public new CommonCParameterUnknownInfoFlags Flags { get => (CommonCParameterUnknownInfoFlags)(int)Num("UnknownInfo"); set => Num("UnknownInfo", (int)value); }
        public CommonCParameterResultActions ResultAction { get => (CommonCParameterResultActions)(int)Num("ResultAction"); set => Num("ResultAction", (int)value); }
        public bool SetErrorCode { get => Bool("SetErrorCode"); set => Bool("SetErrorCode", value); }
        public string StringBufferSizeExpr { get => Str("StringBufferSizeExpr"); set => Str("StringBufferSizeExpr", value); }
        public string StructType { get => Str("StructType"); set => Str("StructType", value); }

        public string GetArrayDimensionSizeExpr(int dimension) => Str("ArrayDimSize" + dimension);

        public void SetArrayDimensionSizeExpr(int dimension, string expr) => Str("ArrayDimSize" + dimension, expr);
    }

    public class DllParameter : CommonCParameter
    {
        public DllParameterCategories Category { get => (DllParameterCategories)(int)Num("Category"); set => Num("Category", (int)value); }
    }

    public class CVIParameter : CommonCParameter
    {
        public CVIParameterCategories Category { get => (CVIParameterCategories)(int)Num("Category"); set => Num("Category", (int)value); }
    }

    public class SequenceCallParameter : ModuleParameter
    {
        public bool UseDefaultValue { get => Bool("UseDefault"); set => Bool("UseDefault", value); }
        public bool PassByReference { get => !Exists("PassByRef", 0) || Bool("PassByRef"); set => Bool("PassByRef", value); }
        public new string Type { get => Str("Type"); set => Str("Type", value); }
    }

    public class ActiveXParameter : ModuleParameter
    {
        public bool UseDefault { get => Bool("UseDefault"); set => Bool("UseDefault", value); }
        public bool IsOptional { get => Bool("IsOptional"); set => Bool("IsOptional", value); }
        // 1 in, 2 out, 3 in and out.
        public int Direction { get => (int)Num("Direction"); set => Num("Direction", value); }

        // A parameter whose value is left empty while it has no default cannot be passed.
        public bool IsParameterMappingInvalid(out string description)
        {
            bool invalid = !UseDefault && string.IsNullOrWhiteSpace(ValueExpr) && string.IsNullOrEmpty(DefaultValue);
            description = invalid ? "Parameter '" + Name + "' has no value." : "";
            return invalid;
        }
    }

    public class HTBasicParameter : ModuleParameter
    {
    }

    public class CommonCModule : Module
    {
        public CommonCModule()
        {
            SetValString("Call.LibPath", OptInsertIfMissing, "");
            SetValString("Call.Func", OptInsertIfMissing, "");
            ArrayOf("Call.Parms");
        }

        public string ModulePath { get => Str("Call.LibPath"); set => Str("Call.LibPath", value); }
        internal override string CodeFilePath => ModulePaths.Absolute(this, ModulePath);
        public string FunctionName { get => Str("Call.Func"); set => Str("Call.Func", value); }
        public string SourceFilePath { get => Str("SourceFilePath"); set => Str("SourceFilePath", value); }
        public string ProjectFilePath { get => Str("ModulePrjPath"); set => Str("ModulePrjPath", value); }
        public string CodeTemplateName { get => Str("CodeTemplateName"); set => Str("CodeTemplateName", value); }

        // The parameters sit at Call.Parms, so a parameter's third ancestor is this module.
        internal PropertyObject ParameterArray => ArrayOf("Call.Parms");

        // Replaces the parameters with the prototype of the first function in the code template's C source
        // (Components/CodeTemplates/<name>/*.c or *.h under the engine's folders).
        public void LoadPrototypeFromCodeTemplate()
        {
            Engine engine = Engine.Current;
            string dir = engine == null ? "" : System.IO.Path.Combine(engine.GetTestStandPath(TestStandPaths.ComponentSupport), "CodeTemplates", CodeTemplateName);
            if (!System.IO.Directory.Exists(dir))
            {
                throw new COMException("Code template '" + CodeTemplateName + "' not found.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            CPrototype proto = System.IO.Directory.GetFiles(dir).Where(CPrototypes.IsSource).SelectMany(CPrototypes.ReadFile).FirstOrDefault();
            if (proto == null)
            {
                throw new COMException("Code template '" + CodeTemplateName + "' declares no function.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            SetPrototype(proto);
        }

        // Replaces the parameters with the prototype of the named function in the module's source, header or DLL.
        public void LoadPrototypeFromFunction()
        {
            var adapter = Adapter as CommonCAdapter;
            string path = ModulePaths.Absolute(this, SourceFilePath.Length > 0 ? SourceFilePath : ModulePath);
            DllFunctions functions = adapter?.GetDllFunctions(path);
            DllFunction function = functions?.Cast<DllFunction>().FirstOrDefault(f => f.SymbolName == FunctionName);
            if (function?.Prototype == null)
            {
                throw new COMException("No prototype found for function '" + FunctionName + "'.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            SetPrototype(function.Prototype);
        }

        // The return value comes first, then one parameter per argument; values already given to same-named
        // parameters are kept.
        internal void SetPrototype(CPrototype proto)
        {
            PropertyObject arr = ParameterArray;
            var old = arr.mElements.OfType<CommonCParameter>().Where(p => p.Name.Length > 0).GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First().ValueExpr);
            arr.mElements.Clear();
            var all = new List<CParam> { new CParam { Name = "Return Value", Type = proto.ReturnValue.Type, IsPointer = proto.ReturnValue.IsPointer } };
            all.AddRange(proto.Parameters);
            foreach (CParam c in all)
            {
                CommonCParameter param = NewParameter();
                param.mName = c.Name;
                param.mParent = arr;
                arr.mElements.Add(param);
                param.Type = CPrototypes.TypeOf(c);
                param.Pass = c.IsPointer && !CPrototypes.IsString(c) ? CommonCParameterPassOptions.CommonCParameterPass_Reference : CommonCParameterPassOptions.CommonCParameterPass_Value;
                SetCategory(param, c);
                // A pointer to a number (not the return value) may point to one value or to an array: left unknown.
                if (c.IsPointer && !c.IsArray && param != arr.mElements[0] && param.Type != CommonCParameterTypes.kCommonCParameterType_CString
                    && param.Type != CommonCParameterTypes.kCommonCParameterType_Struct)
                    param.Flags = CommonCParameterUnknownInfoFlags.PointerToUnknownSizedArry;
                if (old.TryGetValue(c.Name, out string expr)) param.ValueExpr = expr;
            }
            arr.mUpper[0] = arr.mElements.Count - 1;
            FunctionName = proto.Name;
            IncChangeCount();
        }

        internal virtual void SetCategory(CommonCParameter param, CParam c)
        {
        }

        internal virtual CommonCParameter NewParameter() => new CommonCParameter();
    }

    public class DllModule : CommonCModule
    {
        public DllParameters Parameters => new DllParameters(ParameterArray);
        public DllCodeCreationTargets CodeCreationTarget { get => (DllCodeCreationTargets)(int)Num("CodeCreationTarget"); set => Num("CodeCreationTarget", (int)value); }
        internal override CommonCParameter NewParameter() => new DllParameter();

        internal override void SetCategory(CommonCParameter param, CParam c)
        {
            ((DllParameter)param).Category = CPrototypes.IsVoid(c) ? DllParameterCategories.kDllParameterCategory_Void
                : CPrototypes.IsString(c) ? DllParameterCategories.kDllParameterCategory_String
                : c.IsArray ? DllParameterCategories.kDllParameterCategory_ArrayOfNumbers
                : param.Type == CommonCParameterTypes.kCommonCParameterType_Struct ? DllParameterCategories.kDllParameterCategory_Struct
                : DllParameterCategories.kDllParameterCategory_Number;
        }
    }

    public class DllParameters : ModuleParameters<DllParameter>
    {
        internal DllParameters(PropertyObject array) : base(array) { }
    }

    public class CVIModule : CommonCModule
    {
        public CVIParameters Parameters => new CVIParameters(ParameterArray);
        public CVIModuleTypes ModuleType { get => (CVIModuleTypes)(int)Num("ModuleType"); set => Num("ModuleType", (int)value); }
        internal override CommonCParameter NewParameter() => new CVIParameter();

        internal override void SetCategory(CommonCParameter param, CParam c)
        {
            ((CVIParameter)param).Category = CPrototypes.IsVoid(c) ? CVIParameterCategories.kCVIParameterCategory_Void
                : CPrototypes.IsString(c) ? CVIParameterCategories.kCVIParameterCategory_String
                : c.IsArray ? CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers
                : param.Type == CommonCParameterTypes.kCommonCParameterType_Struct ? CVIParameterCategories.kCVIParameterCategory_Struct
                : CVIParameterCategories.kCVIParameterCategory_Number;
        }
    }

    public class CVIParameters : ModuleParameters<CVIParameter>
    {
        internal CVIParameters(PropertyObject array) : base(array) { }
    }

    public class SequenceCallModule : Module
    {
        public SequenceCallModule()
        {
            SetValString("SeqName", OptInsertIfMissing, "");
            SetValString("SFPath", OptInsertIfMissing, "");
            SetValBoolean("UseCurFile", OptInsertIfMissing, true);
            SetValBoolean("SpecifyByExpr", OptInsertIfMissing, false);
            SetValBoolean("UsePrototype", OptInsertIfMissing, true);
            SetValNumber("ThreadOpt", OptInsertIfMissing, 0);
            ArrayOf("ActualArgs");
        }

        public string SequenceName { get => Str("SeqName"); set => Str("SeqName", value); }
        public string SequenceFilePath { get => Str("SFPath"); set => Str("SFPath", value); }
        public bool UseCurrentFile { get => Bool("UseCurFile"); set => Bool("UseCurFile", value); }
        public bool SpecifyByExpression { get => Bool("SpecifyByExpr"); set => Bool("SpecifyByExpr", value); }
        public bool UseSequenceParameterPrototype { get => Bool("UsePrototype"); set => Bool("UsePrototype", value); }
        public SeqCallMultithreadOptions MultithreadingAndRemoteExecOption { get => (SeqCallMultithreadOptions)(int)Num("ThreadOpt"); set => Num("ThreadOpt", (int)value); }
        public SeqCallNewExecModelOptions NewExecutionModelOption { get => (SeqCallNewExecModelOptions)(int)Num("NewExecModelOpt"); set => Num("NewExecModelOpt", (int)value); }
        public string NewExecutionModelPath { get => Str("NewExecModelPath"); set => Str("NewExecModelPath", value); }
        public SeqCallWaitForExecOptions WaitForNewExecution { get => (SeqCallWaitForExecOptions)(int)Num("WaitForExec"); set => Num("WaitForExec", (int)value); }
        public string RemoteHost { get => Str("RemoteHost"); set => Str("RemoteHost", value); }
        public bool SpecifyHostByExpression { get => Bool("SpecifyHostByExpr"); set => Bool("SpecifyHostByExpr", value); }
        public SequenceCallParameters Parameters => new SequenceCallParameters(ArrayOf("ActualArgs"));

        // Takes the called sequence's parameters as this call's prototype: one argument per parameter, in order,
        // keeping the value expressions of arguments whose names stay.
        public void LoadPrototypeFromSequence(Sequence sequence, int options)
        {
            PropertyObject arr = ArrayOf("ActualArgs");
            var old = Parameters.Cast<SequenceCallParameter>().GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First().ValueExpr, StringComparer.OrdinalIgnoreCase);
            arr.mElements.Clear();
            PropertyObject parameters = sequence?.Parameters;
            if (parameters != null)
            {
                foreach (PropertyObject sub in parameters.mSubs)
                {
                    var p = new SequenceCallParameter { mName = sub.Name };
                    p.mParent = arr;
                    arr.mElements.Add(p);
                    p.Type = sub.Type.DisplayString;
                    p.DefaultValue = PropertyObject.ToStr(sub.RawValue);
                    p.UseDefaultValue = !old.ContainsKey(sub.Name);
                    p.ValueExpr = old.TryGetValue(sub.Name, out string v) ? v : "";
                }
            }
            arr.mUpper[0] = arr.mElements.Count - 1;
            IncChangeCount();
        }

        // The file this call names, loaded through the sequence adapter.
        internal SequenceFile LoadSequenceFile(SequenceFile caller)
        {
            var adapter = Engine.Current?.GetAdapterByKeyName(AdapterKeys.Sequence) as SequenceAdapter;
            string path = SequenceFilePath;
            if (caller != null && !System.IO.Path.IsPathRooted(path) && !string.IsNullOrEmpty(caller.Path))
            {
                string candidate = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(caller.Path), path);
                if (System.IO.File.Exists(candidate)) path = candidate;
            }
            return adapter?.GetSequenceFile(path);
        }

        // The arguments of the call, evaluated in the caller's context, as the called sequence's parameters.
        internal PropertyObject EvaluateArguments(SequenceContext caller, Sequence callee)
        {
            PropertyObject args = callee.Parameters == null ? new PropertyObject() : callee.Parameters.Clone("", 0);
            args.mName = "Parameters";
            foreach (SequenceCallParameter p in Parameters)
            {
                if (p.UseDefaultValue || string.IsNullOrWhiteSpace(p.ValueExpr)) continue;
                PropertyObject target = args.FindSub(p.Name);
                if (target == null) continue;
                object value = ExpressionEvaluator.Evaluate(p.ValueExpr, caller);
                if (value is PropertyObject po)
                {
                    int index = args.mSubs.IndexOf(target);
                    var view = ExecModel.Named(po, p.Name);
                    view.mParent = args;
                    args.mSubs[index] = view;
                }
                else
                {
                    target.SetRaw(value);
                }
            }
            return args;
        }
    }

    public class SequenceCallParameters : ModuleParameters<SequenceCallParameter>
    {
        internal SequenceCallParameters(PropertyObject array) : base(array) { }
    }

    public class ActiveXModule : Module
    {
        public ActiveXModule()
        {
            foreach (string n in new[] { "Server", "TypeLibVersion", "CoClass", "CoClassName", "Interface", "InterfaceName", "MemberName" })
            {
                SetValString("Call." + n, OptInsertIfMissing, "");
            }
            foreach (string n in new[] { "TypeLibLocale", "Member", "VTableIndex", "MemberType", "InterfaceType" })
            {
                SetValNumber("Call." + n, OptInsertIfMissing, 0);
            }
            ArrayOf("Call.Parameters");
        }

        public string ServerId { get => Str("Call.Server"); set => Str("Call.Server", value); }
        public string CoClassName { get => Str("Call.CoClassName"); set => Str("Call.CoClassName", value); }
        public string InterfaceName { get => Str("Call.InterfaceName"); set => Str("Call.InterfaceName", value); }
        public string ActiveXReferenceExpr { get => Str("ActiveXReferenceExpr"); set => Str("ActiveXReferenceExpr", value); }
        public ActiveXModuleCreateOptions CreateOption { get => (ActiveXModuleCreateOptions)(int)Num("CreateOption"); set => Num("CreateOption", (int)value); }
        public ActiveXParameters Parameters => new ActiveXParameters(ArrayOf("Call.Parameters"));
    }

    public class ActiveXParameters : ModuleParameters<ActiveXParameter>
    {
        internal ActiveXParameters(PropertyObject array) : base(array) { }
    }

    public class HTBasicModule : Module
    {
        public string SubroutineFilePath { get => Str("SubroutineFilePath"); set => Str("SubroutineFilePath", value); }
        public string SubroutineName { get => Str("SubroutineName"); set => Str("SubroutineName", value); }
        public HTBasicWorkingDirTypes WorkingDirType { get => (HTBasicWorkingDirTypes)(int)Num("WorkingDirType"); set => Num("WorkingDirType", (int)value); }
        public string WorkingDirectory { get => Str("WorkingDirectory"); set => Str("WorkingDirectory", value); }
        public HTBasicParameters Parameters => new HTBasicParameters(ArrayOf("Parameters"));
    }

    public class HTBasicParameters : ModuleParameters<HTBasicParameter>
    {
        internal HTBasicParameters(PropertyObject array) : base(array) { }
    }

    public class LabVIEWModule : Module
    {
        public string VIPath { get => Str("VIPath"); set => Str("VIPath", value); }
        public LabVIEWVITypes VIType { get => (LabVIEWVITypes)(int)Num("VIType"); set => Num("VIType", (int)value); }

        public bool GetVIAbsolutePath(out string absolutePath)
        {
            absolutePath = ModulePaths.Absolute(this, VIPath);
            return System.IO.File.Exists(absolutePath);
        }
    }

    public class LabVIEWNXGModule : Module
    {
        public string ProjectPath { get => Str("ProjectPath"); set => Str("ProjectPath", value); }
        public string VIPath { get => Str("VIPath"); set => Str("VIPath", value); }

        public bool GetVIAbsolutePath(out string absolutePath)
        {
            absolutePath = ModulePaths.Absolute(this, VIPath);
            return System.IO.File.Exists(absolutePath);
        }
    }

    public class DotNetModule : Module
    {
        public string SourceFilePath { get => Str("SourceFilePath"); set => Str("SourceFilePath", value); }
        public string ProjectFilePath { get => Str("ProjectFilePath"); set => Str("ProjectFilePath", value); }
        public string SolutionFilePath { get => Str("SolutionFilePath"); set => Str("SolutionFilePath", value); }
    }

    internal static class ModulePaths
    {
        // A relative path is taken from the folder of the file that holds the module's step.
        internal static string Absolute(Module module, string path)
        {
            if (string.IsNullOrEmpty(path) || System.IO.Path.IsPathRooted(path)) return path ?? "";
            string file = module.Step?.Sequence?.SequenceFile?.Path;
            return string.IsNullOrEmpty(file) ? System.IO.Path.GetFullPath(path) : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), path);
        }
    }
}
