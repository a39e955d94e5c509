// Stand-in for the test engine's adapters and step modules: the engine's adapter list, the module a step holds
// (kept as the step's "TS.SData" sub-property, so it is copied and saved with the step) and the link to its adapter.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace NationalInstruments.TestStand.Interop.API
{
    public class Adapter
    {
        internal Adapter(Engine engine, string keyName, string displayName, int smallIconIndex)
        {
            Engine = engine;
            KeyName = keyName;
            DisplayName = displayName;
            SmallIconIndex = smallIconIndex;
        }

        internal Engine Engine { get; }
        public string KeyName { get; }
        public string DisplayName { get; }
        public int SmallIconIndex { get; }
        public bool Hidden { get; set; }

        // A module of this adapter's kind, with default settings.
        internal virtual Module NewModule() => new Module();

        public override string ToString() => DisplayName;
    }

    public class Module : PropertyObject
    {
        public Module()
        {
            mName = "SData";
        }

        public Step Step => mParent?.mParent as Step;

        public Adapter Adapter
        {
            get
            {
                Step step = Step;
                return step == null ? null : (Engine.Current?.GetAdapterByKeyName(step.AdapterKeyName));
            }
        }

        public Module AsModule() => this;

        // The file the module's code comes from (absolute), when it has one.
        internal virtual string CodeFilePath => "";

        // Drops what the engine has read from the module's file, so the next use reads the file again.
        public void Unload()
        {
            Engine.Current?.ForgetModuleFile(CodeFilePath);
        }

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

        // Gives the named array (created when missing) and makes sure it is an array of containers.
        protected PropertyObject ArrayOf(string lookup)
        {
            PropertyObject arr = Resolve(lookup, 0, false);
            if (arr == null)
            {
                var parts = SplitLookup(lookup);
                PropertyObject parent = parts.Count > 1 ? Resolve(string.Join(".", parts.GetRange(0, parts.Count - 1)), 0, true) : this;
                arr = new PropertyObject(PropertyValueTypes.Container, true, "") { mName = parts[parts.Count - 1] };
                parent.AddSub(arr, -1);
            }
            return arr;
        }
    }

    public partial class Step
    {
        public string AdapterKeyName
        {
            get
            {
                string key = Exists("TS.AdapterKeyName", 0) ? GetValString("TS.AdapterKeyName", 0) : "";
                if (key.Length == 0 && IsSequenceCall) key = AdapterKeys.Sequence;
                return key.Length == 0 ? AdapterKeys.None : key;
            }
            set
            {
                SetValString("TS.AdapterKeyName", OptInsertIfMissing, value ?? "");
                PropertyObject ts = Resolve("TS", 0, false);
                PropertyObject old = ts?.FindSub("SData");
                if (old != null) ts.mSubs.Remove(old);
                // The new adapter's module takes its place at once, so that reading it later leaves the file as it is.
                _ = Module;
                IncChangeCount();
            }
        }

        public Adapter Adapter => Engine.Current?.GetAdapterByKeyName(AdapterKeyName);

        // A step whose type names a designated adapter keeps that adapter.
        public bool CanChangeAdapter(string newAdapterKeyName)
        {
            string designated = StepType?.DesignatedAdapter;
            return string.IsNullOrEmpty(designated) || string.Equals(designated, newAdapterKeyName, StringComparison.OrdinalIgnoreCase);
        }

        // The source file of the step's code module, made absolute from the folder of the step's file.
        internal string CodeSourcePath
        {
            get
            {
                Module module = Module;
                string path = "";
                if (module is CommonCModule c) path = c.SourceFilePath.Length > 0 ? c.SourceFilePath : c.ModulePath;
                else if (module is DotNetModule d) path = d.SourceFilePath;
                else if (module is LabVIEWModule lv) path = lv.VIPath;
                else if (module is LabVIEWNXGModule nxg) path = nxg.VIPath;
                else if (module is HTBasicModule h) path = h.SubroutineFilePath;
                if (string.IsNullOrEmpty(path)) return "";
                if (System.IO.Path.IsPathRooted(path)) return path;
                string file = Sequence?.SequenceFile?.Path;
                return string.IsNullOrEmpty(file) ? System.IO.Path.GetFullPath(path) : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), path);
            }
        }

        public bool CanEditCode => CodeSourcePath.Length > 0;

        // Opens the code module's source in the program the system associates with it.
        public void EditCode()
        {
            string path = CodeSourcePath;
            if (path.Length == 0)
            {
                throw new COMException("The step has no code module to edit.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            Engine.Current.LaunchExternalViewer(path);
        }

        // The module lives at TS.SData, given to the step with its adapter. A plain object read back from a file is turned
        // into the adapter's module class.
        public Module Module
        {
            get
            {
                PropertyObject ts = Resolve("TS", 0, true);
                PropertyObject data = ts.FindSub("SData");
                if (data is Module module) return module;
                Adapter adapter = Adapter;
                module = adapter != null ? adapter.NewModule() : new Module();
                if (data != null)
                {
                    int index = ts.mSubs.IndexOf(data);
                    module.CopyFrom(data);
                    ts.mSubs.RemoveAt(index);
                    ts.AddSub(module, index);
                }
                else
                {
                    ts.AddSub(module, -1);
                }
                module.mName = "SData";
                return module;
            }
        }
    }

    public partial class StepType
    {
        public string DesignatedAdapter => DesignatedAdapterKeyName;
    }

    internal static class AdapterKeys
    {
        internal const string None = "None Adapter";
        internal const string Sequence = "Sequence Adapter";
        internal const string Dll = "DLL Flexible Prototype Adapter";
        internal const string CVI = "C/CVI Flexible Prototype Adapter";
        internal const string ActiveX = "Automation Adapter";
        internal const string HTBasic = "HTBasic Adapter";
        internal const string LabVIEW = "LabVIEW Adapter";
        internal const string DotNet = "DotNet Adapter";
    }

    public partial class Engine
    {
        private List<Adapter> mAdapters;
        private readonly Dictionary<string, object> mModuleFileInfo = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // What an adapter read from a module file (for example a DLL's functions), kept until the module is unloaded.
        internal T GetModuleFileInfo<T>(string path, Func<string, T> read) where T : class
        {
            lock (mModuleFileInfo)
            {
                if (!mModuleFileInfo.TryGetValue(path ?? "", out object info))
                {
                    info = read(path);
                    mModuleFileInfo[path ?? ""] = info;
                }
                return (T)info;
            }
        }

        internal void ForgetModuleFile(string path)
        {
            lock (mModuleFileInfo) { mModuleFileInfo.Remove(path ?? ""); }
        }

        private List<Adapter> Adapters
        {
            get
            {
                if (mAdapters == null)
                {
                    mAdapters = new List<Adapter>
                    {
                        new Adapter(this, AdapterKeys.None, "<None>", 0),
                        new DllAdapter(this),
                        new CVIAdapter(this),
                        new LabVIEWAdapter(this),
                        new DotNetAdapter(this),
                        new ActiveXAdapter(this),
                        new HTBasicAdapter(this),
                        new SequenceAdapter(this)
                    };
                }
                return mAdapters;
            }
        }

        public int NumAdapters => Adapters.Count;

        public Adapter GetAdapter(int index)
        {
            if (index < 0 || index >= Adapters.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid adapter index.");
            }
            return Adapters[index];
        }

        public Adapter GetAdapterByKeyName(string adapterKeyName)
        {
            foreach (Adapter a in Adapters)
            {
                if (string.Equals(a.KeyName, adapterKeyName, StringComparison.OrdinalIgnoreCase)) return a;
            }
            return null;
        }
    }
}
