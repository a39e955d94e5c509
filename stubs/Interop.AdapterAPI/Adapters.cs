// Stand-in for the test engine's adapters (C/DLL, CVI, VI, .NET, ActiveX, HTBasic, sequence): what each adapter
// tells the module panels, and the functions a DLL exports, read from the file's export table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    public class CommonCAdapter : Adapter
    {
        internal CommonCAdapter(Engine engine, string keyName, string displayName, int icon) : base(engine, keyName, displayName, icon) { }

        public AdapterCodeTemplatePolicies CodeTemplatePolicy { get; set; }

        // The functions of a module: the exports of a DLL, or the functions a C source or header declares (these
        // come with their parameters). Empty for a file that cannot be read.
        public DllFunctions GetDllFunctions(string modulePath)
        {
            return Engine.GetModuleFileInfo(modulePath, ReadFunctions);
        }

        private static DllFunctions ReadFunctions(string modulePath)
        {
            var list = new List<DllFunction>();
            if (CPrototypes.IsSource(modulePath))
            {
                foreach (CPrototype proto in CPrototypes.ReadFile(modulePath))
                {
                    list.Add(new DllFunction(proto.Name, Unique(list, proto.Name), proto));
                }
            }
            else
            {
                foreach (string name in PeExports.Read(modulePath))
                {
                    list.Add(new DllFunction(name, Unique(list, name), null));
                }
            }
            return new DllFunctions(list);
        }

        private static string Unique(List<DllFunction> list, string name) => list.Any(f => f.DisplayName == name) ? name + " (" + list.Count + ")" : name;

        // Names of the container data types the engine knows; structs are passed as these.
        public string[] GetStructNames()
        {
            return TypeNames(PropertyValueTypes.Container);
        }

        /// <summary>
        /// includeBuiltIn is ignored in this stub, so the same list comes back whether it is true
        /// or false. The real adapter uses the flag to decide whether built-in enumeration types
        /// are listed.
        /// </summary>
        public string[] GetEnumerationNames(bool includeBuiltIn)
        {
            return TypeNames(PropertyValueTypes.Enum);
        }

        private string[] TypeNames(PropertyValueTypes kind)
        {
            var names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            TypeUsageList types = Engine.GetTypes(default(PropertyObjectLanguage));
            for (int i = 0; i < types.NumTypes; i++)
            {
                PropertyObject t = types.GetTypeDefinition(i);
                if (t.mValueType == kind && !(t is StepType) && !string.IsNullOrEmpty(t.Name)) names.Add(t.Name);
            }
            return names.ToArray();
        }
    }

    internal class DllAdapter : CommonCAdapter
    {
        internal DllAdapter(Engine engine) : base(engine, AdapterKeys.Dll, "C/C++ DLL", 1) { }

        internal override Module NewModule() => new DllModule();
    }

    public class CVIAdapter : CommonCAdapter
    {
        internal CVIAdapter(Engine engine) : base(engine, AdapterKeys.CVI, "CVI", 2) { }

        public string ExecutionServerProjectPathName { get; set; } = "";

        internal override Module NewModule() => new CVIModule();
    }

    internal class LabVIEWAdapter : Adapter
    {
        internal LabVIEWAdapter(Engine engine) : base(engine, AdapterKeys.LabVIEW, "VI", 3) { }

        internal override Module NewModule() => new LabVIEWModule();
    }

    internal class DotNetAdapter : Adapter
    {
        internal DotNetAdapter(Engine engine) : base(engine, AdapterKeys.DotNet, ".NET", 4) { }

        internal override Module NewModule() => new DotNetModule();
    }

    public class HTBasicAdapter : Adapter
    {
        internal HTBasicAdapter(Engine engine) : base(engine, AdapterKeys.HTBasic, "HTBasic", 6) { }

        public string DevelopmentServerPath { get; set; } = "";

        internal override Module NewModule() => new HTBasicModule();
    }

    public class SequenceAdapter : Adapter
    {
        internal SequenceAdapter(Engine engine) : base(engine, AdapterKeys.Sequence, "Sequence", 7) { }

        internal override Module NewModule() => new SequenceCallModule();

        // The sequence file at the path: one already open in the engine, else read from disk. Null when there is none.
        public SequenceFile GetSequenceFile(string sequenceFilePath)
        {
            if (string.IsNullOrEmpty(sequenceFilePath)) return null;
            try
            {
                return Engine.GetSequenceFileEx(sequenceFilePath, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }
    }

    public class ActiveXAdapter : Adapter
    {
        internal ActiveXAdapter(Engine engine) : base(engine, AdapterKeys.ActiveX, "ActiveX/COM", 5) { }

        public bool ShowActiveXControlsWhenSpecifyingModule { get; set; }
        public ActiveXServers Servers { get; } = new ActiveXServers();

        internal override Module NewModule() => new ActiveXModule();
    }

    public class DllFunction
    {
        internal DllFunction(string symbolName, string uniqueDisplayName, CPrototype prototype)
        {
            SymbolName = symbolName;
            DisplayName = symbolName;
            UniqueDisplayName = uniqueDisplayName;
            Prototype = prototype;
        }

        internal CPrototype Prototype { get; }
        public string SymbolName { get; }
        public string DisplayName { get; }
        public string UniqueDisplayName { get; }
        public bool HasParameterInformation => Prototype != null;
        public string ParameterTypeWarnings => "";
        public string HelpFilePath => "";
        public int HelpContext => 0;
    }

    public class DllFunctions : IEnumerable
    {
        private readonly List<DllFunction> mItems;

        internal DllFunctions(List<DllFunction> items)
        {
            mItems = items;
        }

        public int Count => mItems.Count;
        public DllFunction this[int index] => mItems[index];
        public IEnumerator GetEnumerator() => mItems.GetEnumerator();
    }

    // Reads the names in a PE file's export directory.
    internal static class PeExports
    {
        internal static List<string> Read(string path)
        {
            var names = new List<string>();
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return names;
                byte[] b = File.ReadAllBytes(path);
                if (b.Length < 0x40 || b[0] != 'M' || b[1] != 'Z') return names;
                int pe = BitConverter.ToInt32(b, 0x3C);
                if (BitConverter.ToUInt32(b, pe) != 0x4550) return names;
                int numSections = BitConverter.ToUInt16(b, pe + 6);
                int optSize = BitConverter.ToUInt16(b, pe + 20);
                int opt = pe + 24;
                bool pe32Plus = BitConverter.ToUInt16(b, opt) == 0x20B;
                int dataDir = opt + (pe32Plus ? 112 : 96);
                int exportRva = BitConverter.ToInt32(b, dataDir);
                if (exportRva == 0) return names;
                int sections = opt + optSize;
                Func<int, int> toOffset = rva =>
                {
                    for (int i = 0; i < numSections; i++)
                    {
                        int s = sections + i * 40;
                        int va = BitConverter.ToInt32(b, s + 12);
                        int size = Math.Max(BitConverter.ToInt32(b, s + 8), BitConverter.ToInt32(b, s + 16));
                        if (rva >= va && rva < va + size) return rva - va + BitConverter.ToInt32(b, s + 20);
                    }
                    return -1;
                };
                int exp = toOffset(exportRva);
                if (exp < 0) return names;
                int count = BitConverter.ToInt32(b, exp + 24);
                int namesOffset = toOffset(BitConverter.ToInt32(b, exp + 32));
                for (int i = 0; i < count && namesOffset >= 0; i++)
                {
                    int nameOffset = toOffset(BitConverter.ToInt32(b, namesOffset + 4 * i));
                    if (nameOffset < 0) continue;
                    int end = nameOffset;
                    while (end < b.Length && b[end] != 0) end++;
                    names.Add(Encoding.ASCII.GetString(b, nameOffset, end - nameOffset));
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is IndexOutOfRangeException)
            {
            }
            return names;
        }
    }
}
