// Stand-in for the test engine object: folders from the SEQEDIT_ENGINE_DIR setting, station files (globals, users,
// type palettes, templates), open sequence files, object factories, resource strings and the (always refused) licence.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum ApplicationLicenses
    {
        seqedOperatorInterface = 0,
        seqedSeqEditor = 1,
        seqedDebugDeploymentEnvironment = 2
    }

    public enum MsgBoxTypes
    {
        MsgBoxOkOnly = 0, msgBoxType_OK = 0,
        msgBoxType_OKCancel = 1,
        msgBoxType_YesNo = 4,
        msgBoxType_YesNoCancel = 3
    }

    public partial class FileInformation
    {
        public FileInformation(string path)
        {
            Path = path ?? "";
            FileExists = File.Exists(Path);
            string ext = System.IO.Path.GetExtension(Path).ToLowerInvariant();
            IsSequenceFile = ext == ".seq";
            IsCustomFile = !IsSequenceFile && ext != "" && ext != ".tsw" && ext != ".tpj" && ext != ".ini";
        }

        public string Path { get; }
        public bool FileExists { get; }
        public bool IsSequenceFile { get; }
        public bool IsCustomFile { get; }
    }

    public partial class EngineClass : Engine
    {
    }

    public partial class StationOptions
    {
        public bool ShowHiddenProperties { get; set; }
        public bool LoginOnStart { get; set; }
        public string StationModelSequenceFilePath { get; set; } = "";
        public bool PromptWhenAddingFilesToSC { get; set; } = true;
        public bool CheckOutFilesWhenEdited { get; set; } = true;
        public bool ReloadWorkspaceAtStartup { get; set; }
        public bool ReloadDocsWhenOpeningWorkspace { get; set; }
    }

    public partial interface IEngine
    {
        string VersionString { get; }
        bool CurrentUserHasPrivilege(string privilegeName);
        PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options);
        PropertyObject[] UnserializeObjectsAndTypes(string data, out TypeUsageList typesUsed, int options, TypeConflictHandlerTypes handler);
    }

    public partial class Engine : IEngine
    {
        internal const string RootSetting = "SEQEDIT_ENGINE_DIR";
        static Engine sCurrent;
        internal static Engine Current => sCurrent;

        readonly string mRoot;
        readonly List<WeakReference<SequenceFile>> mKnownFiles = new List<WeakReference<SequenceFile>>();
        readonly Dictionary<string, (SequenceFile File, int Refs)> mOpenFiles = new Dictionary<string, (SequenceFile, int)>(StringComparer.OrdinalIgnoreCase);
        internal readonly PropertyObjectFile mTypesFile = new PropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
        readonly List<PropertyObjectFile> mPaletteFiles = new List<PropertyObjectFile>();
        readonly Dictionary<PropertyObjectFileTypes, PropertyObjectFile> mConfigFiles = new Dictionary<PropertyObjectFileTypes, PropertyObjectFile>();
        PropertyObjectFile mGlobalsFile;
        UsersFile mUsersFile;
        PropertyObjectFile mTemplatesFile;
        int mNextDialogElement;

        public Engine()
        {
            string dir = Environment.GetEnvironmentVariable(RootSetting);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Path.GetTempPath(), "SeqEditEngine");
            }
            mRoot = Path.GetFullPath(dir);
            // The installation's folders, the editor's public folder among them.
            foreach (var sub in new[] { "Cfg", "Public", "Work", "Bin", "Components", Path.Combine("Components", "Icons"), Path.Combine("Public", "Components", "Icons"), Path.Combine("Public", "SeqEdit") })
            {
                Directory.CreateDirectory(Path.Combine(mRoot, sub));
            }
            // The installation's files ship beside the program, in its Install folder: its own files (default layouts,
            // placeholder art) go into Bin, the files of its sub-folders into the installation's folders of that name
            // (Components/Language: the string files).
            string installFiles = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Install");
            if (Directory.Exists(installFiles))
                foreach (string file in Directory.GetFiles(installFiles, "*", SearchOption.AllDirectories))
                {
                    string relative = file.Substring(installFiles.Length + 1);
                    string installed = Path.Combine(mRoot, relative == Path.GetFileName(file) ? "Bin" : "", relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(installed));
                    if (!File.Exists(installed))
                        File.Copy(file, installed);
                }
            // The installation's programs: the file differ the editor starts from the Bin folder.
            NationalInstruments.TestStand.FileDiffer.FileDifferProgram.Install(Path.Combine(mRoot, "Bin"));
            sCurrent = this;
            // The station's process model ships with the installation, in its Components/Models folder.
            StationOptions = new StationOptions { StationModelSequenceFilePath = Path.Combine(mRoot, "Components", "Models", "StationModel.seq") };
            CreateStandardTypes();
            // A station starts with one type palette of its own, as an installation's MyTypes palette.
            mPaletteFiles.Add(LoadOrNew(Path.Combine(ConfigDirectory, "MyTypes.ini"), () => new PropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile)));
        }

        /// <summary>
        /// The version is fixed at 1.0 here, whereas TestStand reports the version of the installed
        /// engine.
        /// </summary>
        public int MajorVersion => 1;
        public int MinorVersion => 0;
        public string VersionString => MajorVersion + "." + MinorVersion;
        public string ConfigDirectory => Path.Combine(mRoot, "Cfg");
        public StationOptions StationOptions { get; }
        public bool ShowHiddenProperties { get => StationOptions.ShowHiddenProperties; set => StationOptions.ShowHiddenProperties = value; }
        public bool PromptWhenAddingFilesToSC { get => StationOptions.PromptWhenAddingFilesToSC; set => StationOptions.PromptWhenAddingFilesToSC = value; }
        public bool CheckOutFilesWhenEdited { get => StationOptions.CheckOutFilesWhenEdited; set => StationOptions.CheckOutFilesWhenEdited = value; }
        public bool ReloadWorkspaceAtStartup { get => StationOptions.ReloadWorkspaceAtStartup; set => StationOptions.ReloadWorkspaceAtStartup = value; }
        public bool ReloadDocsWhenOpeningWorkspace { get => StationOptions.ReloadDocsWhenOpeningWorkspace; set => StationOptions.ReloadDocsWhenOpeningWorkspace = value; }
        public string StationModelSequenceFilePath { get => StationOptions.StationModelSequenceFilePath; set => StationOptions.StationModelSequenceFilePath = value; }
        public string LastWorkspacePath { get; set; } = "";
        public WorkspaceFile CurrentWorkspaceFile { get; set; }
        public User CurrentUser { get; set; }

        // ---- licence ----
        public void AcquireLicense(ApplicationLicenses license, int options)
        {
            // This always throws with the licence-required code, so no application licence can
            // ever be acquired. TestStand grants the licence when the station has one.
            throw new COMException("No licence is available for " + license + " on this station.", (int)TSError.TS_Err_LicenseRequired);
        }

        // ---- resources and errors ----
        // A string file (Components/Language/*.ini: [CATEGORY] lines SYMBOL = "text") gives the text; with none, the symbol.
        public string GetResourceString(string category, string symbol, object defaultString, out object found)
        {
            // In this stub found is always true, defaultString is never used, and an unknown
            // symbol returns the symbol itself. TestStand sets found to false and returns the
            // default string when the symbol is missing.
            found = true;
            string text;
            if (symbol != null && ResourceStrings().TryGetValue((category ?? "") + "\n" + symbol, out text))
                return text;
            return symbol ?? "";
        }

        private Dictionary<string, string> mResourceStrings;
        private string mResourceStringsStamp;

        private Dictionary<string, string> ResourceStrings()
        {
            string dir = Path.Combine(mRoot, "Components", "Language");
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.ini") : new string[0];
            string stamp = string.Join("|", files.Select(f => f + File.GetLastWriteTimeUtc(f).Ticks));
            if (mResourceStrings == null || stamp != mResourceStringsStamp)
            {
                var strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                {
                    string section = "";
                    foreach (string raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        int eq = line.IndexOf('=');
                        if (line.StartsWith("[") && line.EndsWith("]"))
                            section = line.Substring(1, line.Length - 2).Trim();
                        else if (eq > 0)
                            strings[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Trim('"');
                    }
                }
                mResourceStrings = strings;
                mResourceStringsStamp = stamp;
            }
            return mResourceStrings;
        }

        public string GetErrorString(TSError errorCode, out string errorDescription)
        {
            // This returns only the enum member name, or "Error" plus the number for an undefined
            // code, as both result and description. It does not give TestStand's descriptive error
            // message.
            string name = Enum.IsDefined(typeof(TSError), errorCode) ? errorCode.ToString() : "Error " + (int)errorCode;
            errorDescription = name;
            return name;
        }

        // ---- folders and files ----
        public string GetTestStandPath(TestStandPaths which)
        {
            switch (which)
            {
                case TestStandPaths.TS_RootDir: return mRoot;
                case TestStandPaths.Application: return Path.Combine(mRoot, "Bin");
                case TestStandPaths.TS_TestStandDataDir: return Path.Combine(mRoot, "Public");
                case TestStandPaths.TS_TestStandWorkDir: return Path.Combine(mRoot, "Work");
                case TestStandPaths.ComponentSupport: return Path.Combine(mRoot, "Components");
                case TestStandPaths.TestStandPath_IconsFolder: return Path.Combine(mRoot, "Components", "Icons");
                case TestStandPaths.TestStandPath_CustomIconsFolder: return Path.Combine(mRoot, "Public", "Components", "Icons");
                // Any path kind not listed falls back to the Cfg folder, whereas TestStand returns
                // the folder for that kind.
                default: return ConfigDirectory;
            }
        }

        public FileInformation GetFileInformation(string path) => new FileInformation(path);

        public string CreateTempFile(string baseName, string extension, string directory)
        {
            string dir = string.IsNullOrEmpty(directory) ? Path.Combine(mRoot, "Work") : directory;
            Directory.CreateDirectory(dir);
            string ext = string.IsNullOrEmpty(extension) ? "" : (extension.StartsWith(".") ? extension : "." + extension);
            for (int i = 0; ; i++)
            {
                string p = Path.Combine(dir, (baseName ?? "temp") + (i == 0 ? "" : "_" + i) + ext);
                if (!File.Exists(p))
                {
                    File.WriteAllText(p, "");
                    return p;
                }
            }
        }

        public bool FindFile(string fileToFind, out string absolutePath, out bool userCancelled, FindFilePromptOptions promptOption,
            FindFileSearchListOptions srchListOption, bool isCommand, object currentSequenceFile = null)
        {
            // The prompt option, search-list option and isCommand are ignored, so this never
            // prompts and userCancelled is always false. The fixed folder list below replaces the
            // station's configured search directories.
            userCancelled = false;
            absolutePath = "";
            if (string.IsNullOrEmpty(fileToFind)) return false;
            var dirs = new List<string>();
            if (currentSequenceFile is PropertyObjectFile f && !string.IsNullOrEmpty(f.Path)) dirs.Add(Path.GetDirectoryName(f.Path));
            if (CurrentWorkspaceFile != null && CurrentWorkspaceFile.Path != "") dirs.Add(Path.GetDirectoryName(CurrentWorkspaceFile.Path));
            dirs.Add(Path.Combine(mRoot, "Public"));
            dirs.Add(mRoot);
            dirs.Add(Path.Combine(mRoot, "Work"));
            // The running program's own folder, where the libraries it loads by name (step type panels) are.
            dirs.Add(AppDomain.CurrentDomain.BaseDirectory);
            string rel = fileToFind.Replace('\\', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(rel))
            {
                absolutePath = rel;
                return File.Exists(rel) || Directory.Exists(rel);
            }
            foreach (var d in dirs)
            {
                string p = Path.GetFullPath(Path.Combine(d, rel));
                if (File.Exists(p) || Directory.Exists(p))
                {
                    absolutePath = p;
                    return true;
                }
            }
            return false;
        }

        public bool DisplayFileDialog(string dlgTitle, string okBtnText, string initialPath, out string[] selectedPaths, out string[] absolutePaths,
            int options, string defaultExtension, int win32Flags, string fileFilterList, object fileObject, ref object fileFilterIndex, ref object directoryHistoryList)
        {
            // 0x200 asks for a folder (the working directory's browse button passes it).
            if ((options & 0x200) != 0)
            {
                using (var folder = new FolderBrowserDialog { Description = dlgTitle ?? "", SelectedPath = initialPath ?? "" })
                {
                    bool chosen = folder.ShowDialog() == DialogResult.OK;
                    selectedPaths = absolutePaths = chosen ? new[] { folder.SelectedPath } : new string[0];
                    return chosen;
                }
            }
            // 0x40 asks for a file to write (the new-file and save callers pass it).
            bool save = (options & 0x40) != 0 || ((options & 0x2) != 0 && (options & 0x1) == 0);
            // okBtnText, win32Flags, fileObject and directoryHistoryList are ignored, so the OK
            // button keeps the system's text and no directory history is read or returned. Only
            // option bits 0x1, 0x2, 0x8, 0x40 and 0x200 are examined.
            using (FileDialog dlg = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog { Multiselect = (options & 0x8) != 0 })
            {
                dlg.Title = dlgTitle ?? "";
                dlg.DefaultExt = defaultExtension ?? "";
                string filter = (fileFilterList ?? "").TrimEnd('|');
                try
                {
                    dlg.Filter = string.IsNullOrEmpty(filter) ? "All Files (*.*)|*.*" : filter;
                }
                catch (ArgumentException)
                {
                    dlg.Filter = "All Files (*.*)|*.*";
                }
                if (!string.IsNullOrEmpty(initialPath))
                {
                    if (Directory.Exists(initialPath)) dlg.InitialDirectory = initialPath;
                    else
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(initialPath) ?? "";
                        dlg.FileName = Path.GetFileName(initialPath).Replace("*", "");
                    }
                }
                if (fileFilterIndex is int idx) dlg.FilterIndex = idx;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    selectedPaths = new string[0];
                    absolutePaths = new string[0];
                    return false;
                }
                absolutePaths = dlg.FileNames;
                selectedPaths = dlg.FileNames;
                fileFilterIndex = dlg.FilterIndex;
                return true;
            }
        }

        public bool DisplayFileDialog(string dlgTitle, string okBtnText, string initialPath, out string[] selectedPaths, out string[] absolutePaths,
            int options, string defaultExtension, int win32Flags, string fileFilterList, object fileObject, ref int fileFilterIndex, ref object directoryHistoryList)
        {
            object idx = fileFilterIndex;
            bool r = DisplayFileDialog(dlgTitle, okBtnText, initialPath, out selectedPaths, out absolutePaths, options, defaultExtension, win32Flags, fileFilterList, fileObject, ref idx, ref directoryHistoryList);
            if (idx is int i) fileFilterIndex = i;
            return r;
        }

        public void LaunchExternalViewer(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                throw new COMException("Could not open '" + path + "': " + e.Message);
            }
        }

        public void DoDotNetGarbageCollection(int generation)
        {
            GC.Collect(Math.Max(0, Math.Min(generation, GC.MaxGeneration)));
            GC.WaitForPendingFinalizers();
        }

        public object GetInternalOption(InternalOptions option)
        {
            switch (option)
            {
                case InternalOptions.InternalOptions_LicensedForModelDesign: return false;
                default: return true;
            }
        }

        /// <summary>
        /// Both expression methods return the text unchanged (null gives an empty string).
        /// TestStand converts decimal points between the localized and the standard form.
        /// </summary>
        public string DelocalizeExpression(string expression, DecimalPointLocalizationOptions options) => expression ?? "";
        public string LocalizeExpression(string expression, DecimalPointLocalizationOptions options) => expression ?? "";

        public string[] ParseLookupString(string lookupString, int options)
        {
            var parts = PropertyObject.SplitLookup(lookupString);
            if ((options & 0x1) != 0 && parts.Count > 0)
            {
                string root = parts[0];
                string rest = lookupString.Substring(Math.Min(lookupString.Length, lookupString.IndexOf(root, StringComparison.Ordinal) + root.Length)).TrimStart('.');
                return new[] { root, rest };
            }
            return parts.ToArray();
        }

        // ---- users and privileges ----
        public UsersFile UsersFile
        {
            get
            {
                if (mUsersFile == null)
                {
                    mUsersFile = LoadOrNew(Path.Combine(ConfigDirectory, "Users.ini"), NewUsersFile);
                }
                return mUsersFile;
            }
        }

        public User NewUser(object reserved) => new User();

        // A new station's users file holds the standard groups and no users (no login needed until users exist).
        static UsersFile NewUsersFile()
        {
            var file = new UsersFile();
            var groups = new[]
            {
                ("Operator", new[] { "Operate" }),
                ("Technician", new[] { "Operate", "Debug" }),
                ("Developer", new[] { "Operate", "Debug", "Develop", "EditRuntimeVariables", "Save" }),
                ("Administrator", new[] { "GrantAll" })
            };
            foreach (var (name, privileges) in groups)
            {
                var group = new User { LoginName = name };
                foreach (var p in privileges) group.Privileges.SetValBoolean(p, 0, true);
                file.UserGroupList.InsertPropertyObject(group, file.UserGroupList.GetNumElements());
            }
            return file;
        }

        public bool CurrentUserHasPrivilege(string privilegeName)
        {
            if (CurrentUser != null) return CurrentUser.HasPrivilege(privilegeName);
            return UsersFile.UserList.GetNumElements() == 0;
        }

        // ---- station globals, templates, config files ----
        public PropertyObjectFile GlobalsFile
        {
            get
            {
                if (mGlobalsFile == null)
                {
                    mGlobalsFile = LoadOrNew(Path.Combine(ConfigDirectory, "StationGlobals.ini"), () => new PropertyObjectFile(PropertyObjectFileTypes.FileType_StationGlobals));
                }
                return mGlobalsFile;
            }
        }

        public PropertyObject Globals => GlobalsFile.Data;

        public void ReloadGlobals()
        {
            GlobalsFile.ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_Replace);
        }

        public PropertyObjectFile GetTemplatesFile(int options)
        {
            if (mTemplatesFile == null)
            {
                mTemplatesFile = LoadOrNew(Path.Combine(ConfigDirectory, "Templates.ini"), () => new PropertyObjectFile(PropertyObjectFileTypes.FileType_Templates));
                if (!mTemplatesFile.Data.Exists("Root"))
                {
                    // Templates: an array of categories (comment NI_TEMPLATE_CATEGORY) holding steps, sequences and variables.
                    var root = new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "Root", mComment = "NI_TEMPLATE_CATEGORY" };
                    mTemplatesFile.Data.AddSub(root, -1);
                }
            }
            return mTemplatesFile;
        }

        public PropertyObjectFile GetEngineConfigFile(PropertyObjectFileTypes fileType)
        {
            if (!mConfigFiles.TryGetValue(fileType, out var f))
            {
                f = LoadOrNew(Path.Combine(ConfigDirectory, "Config" + (int)fileType + ".ini"), () => new PropertyObjectFile(fileType));
                mConfigFiles[fileType] = f;
            }
            return f;
        }

        static T LoadOrNew<T>(string path, Func<T> make) where T : PropertyObjectFile
        {
            T f = null;
            if (File.Exists(path))
            {
                try
                {
                    f = XmlStore.Load(path) as T;
                    f?.MarkLoaded();
                }
                catch (COMException)
                {
                    f = null;
                }
            }
            if (f == null) f = make();
            f.Path = path;
            return f;
        }

        // ---- object factories ----
        public PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            if (!asArray && valueType == PropertyValueTypes.NamedType && !string.IsNullOrEmpty(typeNameParam))
            {
                if (typeNameParam == "User") return NewUser(null);
                var inst = CreateInstanceOfType(typeNameParam, null);
                if (inst != null) return inst;
            }
            return new PropertyObject(valueType, asArray, typeNameParam);
        }

        public PropertyObjectFile NewPropertyObjectFile(PropertyObjectFileTypes fileType)
        {
            switch (fileType)
            {
                case PropertyObjectFileTypes.OTWorkspaceFile: return new WorkspaceFile();
                case PropertyObjectFileTypes.FileType_SequenceFile: return new SequenceFile();
                case PropertyObjectFileTypes.FileType_Users: return new UsersFile();
                case PropertyObjectFileTypes.OTProjectFile:
                    var project = new PropertyObjectFile(fileType);
                    project.AddSub(new WorkspaceObject(WorkspaceObjectTypes.wsProject, "") { mName = "RootWorkspaceObject" }, -1);
                    return project;
                default: return new PropertyObjectFile(fileType);
            }
        }

        public SequenceFile NewSequenceFile()
        {
            var f = new SequenceFile();
            var main = new Sequence { Name = "MainSequence" };
            f.InsertSequence(main, 0);
            mKnownFiles.Add(new WeakReference<SequenceFile>(f));
            return f;
        }

        public Sequence NewSequence() => new Sequence();

        public StepType NewStepType() => new StepType();

        // The adapter picked on the insertion palette's adapter bar (the none adapter until one is picked): a step made
        // with no adapter key gets it. A step whose type designates an adapter gets that one.
        internal string DefaultAdapterKeyName = AdapterKeys.None;

        public Step NewStep(string adapterKeyName, string stepTypeName)
        {
            var step = new Step();
            var type = FindStepType(stepTypeName, null);
            if (type != null)
            {
                step.ApplyStepType(type);
                string n = type.GetDefaultName();
                step.Name = string.IsNullOrEmpty(n) ? type.Name : n;
            }
            else
            {
                step.SetValString("TS.StepType", 0, stepTypeName ?? "");
                step.Name = stepTypeName ?? "Step";
            }
            string designated = type?.DesignatedAdapterKeyName ?? "";
            string key = designated.Length > 0 ? designated : string.IsNullOrEmpty(adapterKeyName) ? DefaultAdapterKeyName : adapterKeyName;
            step.AdapterKeyName = key;
            return step;
        }

        public EvaluationTypes NewEvaluationTypes(int propertyValueTypeFlags) => new EvaluationTypes(propertyValueTypeFlags);

        // ---- sequence files ----
        public SequenceFile GetSequenceFileEx(string path, int getSeqFileFlags, TypeConflictHandlerTypes handlerType)
        {
            string full = Path.GetFullPath(path);
            if (mOpenFiles.TryGetValue(full, out var entry))
            {
                mOpenFiles[full] = (entry.File, entry.Refs + 1);
                return entry.File;
            }
            // A file made here and saved under this path is the one in memory.
            foreach (var weak in mKnownFiles)
            {
                if (weak.TryGetTarget(out var known) && known.Path != "" && string.Equals(Path.GetFullPath(known.Path), full, StringComparison.OrdinalIgnoreCase))
                {
                    mOpenFiles[full] = (known, 1);
                    return known;
                }
            }
            if (!File.Exists(full))
            {
                throw new COMException("File not found: " + full);
            }
            var loaded = XmlStore.Load(full) as SequenceFile;
            if (loaded == null)
            {
                throw new COMException("The file '" + full + "' is not a sequence file.");
            }
            loaded.MarkLoaded();
            mOpenFiles[full] = (loaded, 1);
            mKnownFiles.RemoveAll(w => !w.TryGetTarget(out _));
            mKnownFiles.Add(new WeakReference<SequenceFile>(loaded));
            return loaded;
        }

        public SequenceFile GetSequenceFile(string path) => GetSequenceFileEx(path, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);

        public bool ReleaseSequenceFileEx(SequenceFile file, int options)
        {
            if (file == null) return false;
            bool released = false;
            foreach (var kv in mOpenFiles.ToList())
            {
                if (kv.Value.File == file)
                {
                    if (kv.Value.Refs <= 1) mOpenFiles.Remove(kv.Key); else mOpenFiles[kv.Key] = (file, kv.Value.Refs - 1);
                    released = true;
                    break;
                }
            }
            // Unloaded once no one holds it, the file is read again from disk when next asked for; else a released file
            // stays in memory and is the one handed out for its path while it lives.
            if ((options & (int)ReleaseSeqFileOptions.ReleaseSeqFile_UnloadFile) != 0 && !OpenSequenceFiles.Contains(file))
                mKnownFiles.RemoveAll(w => !w.TryGetTarget(out var known) || known == file);
            return released;
        }

        internal IEnumerable<SequenceFile> OpenSequenceFiles => mOpenFiles.Values.Select(v => v.File);

        public WorkspaceFile OpenWorkspaceFile(string path, int options, TypeConflictHandlerTypes handler)
        {
            // The options and conflict handler are ignored, and a workspace file is not added to
            // any list of open files, so each call loads a new copy.
            if (!File.Exists(path)) throw new COMException("File not found: " + path);
            var f = XmlStore.Load(path) as WorkspaceFile;
            if (f == null) throw new COMException("The file '" + path + "' is not a workspace file.");
            f.MarkLoaded();
            return f;
        }

        // ---- types ----
        void CreateStandardTypes()
        {
            var error = new PropertyObject { mName = "Error", mTypeName = "Error" };
            error.NewSubProperty("Occurred", PropertyValueTypes.Boolean, false, "", 0);
            error.NewSubProperty("Code", PropertyValueTypes.Number, false, "", 0);
            error.NewSubProperty("Msg", PropertyValueTypes.String, false, "", 0);
            mTypesFile.TypeUsageList.InsertType(error, 0, TypeCategories.TypeCategory_Standard);
            var path = new PropertyObject(PropertyValueTypes.String, false, "Path") { mName = "Path" };
            mTypesFile.TypeUsageList.InsertType(path, 1, TypeCategories.TypeCategory_Standard);
            foreach (var name in new[] { "Action", "Statement", "Label", "SequenceCall", "PassFailTest", "NumericLimitTest", "StringValueTest", "MessagePopup", "Wait" })
            {
                var st = new StepType { Name = name };
                st.DefaultNameExpr = "\"" + name + "\"";
                st.IconName = name;
                // A sequence call has the sequence adapter's module; a step type of no code module the none adapter.
                if (name == "SequenceCall") st.DesignatedAdapterKeyName = AdapterKeys.Sequence;
                else if (name != "Action" && !name.EndsWith("Test")) st.DesignatedAdapterKeyName = AdapterKeys.None;
                if (name == "PassFailTest")
                {
                    st.NewSubProperty("Result", PropertyValueTypes.Container, false, "", 0);
                    st.NewSubProperty("Result.PassFail", PropertyValueTypes.Boolean, false, "", 0);
                }
                if (name == "NumericLimitTest")
                {
                    st.NewSubProperty("Result", PropertyValueTypes.Container, false, "", 0);
                    st.NewSubProperty("Result.Numeric", PropertyValueTypes.Number, false, "", 0);
                    st.NewSubProperty("Limits", PropertyValueTypes.Container, false, "", 0);
                    st.NewSubProperty("Limits.Low", PropertyValueTypes.Number, false, "", 0);
                    st.NewSubProperty("Limits.High", PropertyValueTypes.Number, false, "", 0);
                    st.NewSubProperty("Comp", PropertyValueTypes.String, false, "", 0);
                }
                if (name == "StringValueTest")
                {
                    st.NewSubProperty("Result", PropertyValueTypes.Container, false, "", 0);
                    st.NewSubProperty("Result.String", PropertyValueTypes.String, false, "", 0);
                    st.NewSubProperty("Limits", PropertyValueTypes.Container, false, "", 0);
                    st.NewSubProperty("Limits.String", PropertyValueTypes.String, false, "", 0);
                }
                if (name == "MessagePopup")
                {
                    st.NewSubProperty("MessageExpr", PropertyValueTypes.String, false, "", 0);
                    st.NewSubProperty("TitleExpr", PropertyValueTypes.String, false, "", 0);
                }
                if (name == "Wait")
                {
                    st.NewSubProperty("TimeExpr", PropertyValueTypes.String, false, "", 0);
                }
                if (name == "Action" || name.EndsWith("Test"))
                {
                    var templates = new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "CodeTemplates" };
                    var template = new PropertyObject { mName = "Default" };
                    template.SetValString("Name", PropertyObject.OptInsertIfMissing, "Default_" + name);
                    template.SetValString("Description", PropertyObject.OptInsertIfMissing, "Default " + name + " code module");
                    template.SetValNumber("Type", PropertyObject.OptInsertIfMissing, 0);
                    templates.SetPropertyObjectByOffset(0, PropertyObject.OptInsertElement, template);
                    st.GetPropertyObject("StepTypeInfo", 0).AddSub(templates, -1);
                }
                if (name == "MessagePopup" || name == "Wait")
                {
                    var substeps = st.GetPropertyObject("StepTypeInfo.Substeps", 0);
                    substeps.SetNumElements(1, 0);
                    substeps.SetValStringByOffset(0, 0, "Edit " + name + " Settings");
                }
                mTypesFile.TypeUsageList.InsertType(st, mTypesFile.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Step);
            }
            CreateSweepLoopTypes();
        }

        internal static PropertyObject FindGlobalType(string name)
        {
            var e = sCurrent;
            if (e == null || string.IsNullOrEmpty(name)) return null;
            var t = e.mTypesFile.TypeUsageList.FindType(name);
            if (t != null) return t;
            foreach (var f in e.mPaletteFiles)
            {
                t = f.TypeUsageList.FindType(name);
                if (t != null) return t;
            }
            foreach (var f in e.FilesInMemory)
            {
                t = f.TypeUsageList.FindType(name);
                if (t != null) return t;
            }
            return null;
        }

        internal static PropertyObject CreateInstanceOfType(string typeName, PropertyObjectFile file)
        {
            var def = file?.TypeUsageList.FindType(typeName) ?? FindGlobalType(typeName);
            if (def == null || def is StepType) return null;
            var inst = new PropertyObject();
            inst.CopyFrom(def);
            inst.mIsTypeDefinition = false;
            inst.mTypeName = def.Name;
            if (inst.mValueType == PropertyValueTypes.Container) inst.mValueType = PropertyValueTypes.NamedType;
            ClearTypeDef(inst);
            return inst;
        }

        static void ClearTypeDef(PropertyObject p)
        {
            p.mIsTypeDefinition = false;
            foreach (var s in p.mSubs) ClearTypeDef(s);
        }

        internal StepType FindStepType(string name, PropertyObjectFile file)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return (file?.TypeUsageList.FindType(name) ?? FindGlobalType(name)) as StepType;
        }

        public PropertyObject GetTypeDefinition(string typeName) => FindGlobalType(typeName);

        // The sequence files in memory: made or loaded here and still in use, as a window's file is once the window holds it.
        internal IEnumerable<SequenceFile> FilesInMemory => mKnownFiles.Select(w => w.TryGetTarget(out var f) ? f : null).Where(f => f != null);

        public string[] GetTypeNames()
        {
            var names = new List<string>();
            foreach (var f in new[] { mTypesFile }.Concat(mPaletteFiles).Concat(FilesInMemory))
            {
                names.AddRange(f.TypeUsageList.Types.Where(t => !(t is StepType)).Select(t => t.Name));
            }
            return names.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// The language argument is ignored; type names are returned as stored, not translated.
        /// </summary>
        public TypeUsageList GetTypes(PropertyObjectLanguage language)
        {
            var list = new TypeUsageList(null);
            foreach (var t in new[] { mTypesFile }.Concat(mPaletteFiles).SelectMany(f => f.TypeUsageList.Types))
            {
                if (list.GetTypeIndex(t.Name) < 0) list.Types.Add(t);
            }
            return list;
        }

        public PropertyObjectFile[] GetTypeUsageLocations(string typeName)
        {
            var files = new List<PropertyObjectFile>();
            foreach (var f in new[] { mTypesFile }.Concat(mPaletteFiles).Concat(OpenSequenceFiles))
            {
                if (f.TypeUsageList.GetTypeIndex(typeName) >= 0 && !files.Contains(f)) files.Add(f);
            }
            return files.ToArray();
        }

        public PropertyObjectFile[] GetTypePaletteFileList() => mPaletteFiles.ToArray();

        public void SetTypePaletteFileList(PropertyObjectFile[] files)
        {
            mPaletteFiles.Clear();
            mPaletteFiles.AddRange((files ?? new PropertyObjectFile[0]).Where(f => f != null));
        }

        // obj is a type definition or a property in one: each instance of that type in the definition's file and in
        // the loaded files takes the definition's value at obj's place (keeping its own name and flags).
        public void ResetTypeInstances(PropertyObject obj, int flags)
        {
            var def = obj;
            while (def != null && !def.mIsTypeDefinition) def = def.mParent;
            if (def == null) return;
            string rel = obj.GetLocation(def);
            var all = new List<PropertyObject>();
            foreach (var f in new[] { def.FindFile(), mTypesFile }.Concat(mPaletteFiles).Concat(OpenSequenceFiles).Where(x => x != null).Distinct())
                TypeUsageList.Collect(f, all);
            foreach (var inst in all.Where(p => !p.mIsTypeDefinition && string.Equals(p.mTypeName, def.Name, StringComparison.OrdinalIgnoreCase)))
            {
                var target = inst.Resolve(rel, 0, false);
                if (target == null) continue;
                var name = target.mName;
                var parent = target.mParent;
                var flagsKeep = target.mFlags;
                var valueType = target.mValueType;
                target.CopyFrom(obj);
                ClearTypeDef(target);
                target.mName = name;
                target.mParent = parent;
                target.mFlags = flagsKeep;
                if (target == inst) target.mValueType = valueType;
            }
        }

        // Menu structures: a MenuItems array whose entries are named after a type and hold Name (menu text) and
        // IsSubMenu; a sub menu entry holds its own MenuItems array.
        static PropertyObject NewMenu(string name)
        {
            var menu = new PropertyObject { mName = name };
            menu.AddSub(new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "MenuItems" }, -1);
            return menu;
        }

        static void AddMenuItem(PropertyObject menu, string entryName, string text)
        {
            var item = new PropertyObject { mName = entryName };
            item.SetValString("Name", OptInsert, text);
            item.SetValBoolean("IsSubMenu", OptInsert, false);
            var items = menu.Resolve("MenuItems", 0, false);
            items.SetPropertyObjectByOffset(items.GetNumElements(), PropertyObject.OptInsertElement, item);
        }

        const int OptInsert = PropertyObject.OptInsertIfMissing;

        IEnumerable<PropertyObject> VisibleTypes(PropertyObjectFile file, int filter)
        {
            return new[] { mTypesFile }.Concat(mPaletteFiles).Concat(file != null ? new[] { file } : new PropertyObjectFile[0])
                .SelectMany(f => f.TypeUsageList.Types)
                .Where(t => (filter & 0x8) == 0 || (t.mFlags & (int)PropertyObjectFlags.PropFlags_Hidden) == 0)
                .GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase).Select(g => g.First());
        }

        public PropertyObject GetInsertStepMenuStructure(PropertyObjectFile file, int filter)
        {
            var root = NewMenu("InsertStepMenu");
            foreach (var t in VisibleTypes(file, filter).OfType<StepType>())
            {
                string text = t.MenuItemNameExpr;
                AddMenuItem(root, t.Name, string.IsNullOrEmpty(text) ? t.Name : text.Trim('"'));
            }
            return root;
        }

        public PropertyObject GetInsertVariableMenuStructure(PropertyObjectFile file, int filter)
        {
            var root = NewMenu("InsertVariableMenu");
            foreach (var t in VisibleTypes(file, filter).Where(t => !(t is StepType)))
            {
                AddMenuItem(root, t.Name, t.Name);
            }
            return root;
        }

        // ---- serialization for the clipboard ----
        public string SerializeObjects(object objects, int options)
        {
            var list = (objects as Array)?.Cast<object>().OfType<PropertyObject>().ToArray()
                ?? (objects is PropertyObject single ? new[] { single } : new PropertyObject[0]);
            // Of the options, only bit 0x1 is passed on; the rest are ignored.
            return XmlStore.Serialize(list, (options & 0x1) != 0);
        }

        public PropertyObject[] UnserializeObjectsAndTypes(string data, out TypeUsageList typesUsed, int options, TypeConflictHandlerTypes handler)
        {
            // The options and conflict handler are ignored, so type conflicts in the data are not
            // resolved by the chosen handler as they are in TestStand.
            typesUsed = new TypeUsageList(null);
            return XmlStore.Unserialize(data, typesUsed);
        }

        /// <summary>
        /// The options and conflict handler are ignored here as well.
        /// </summary>
        public PropertyObject[] UnserializeObjects(string data, int options, TypeConflictHandlerTypes handler) => XmlStore.Unserialize(data, null);

        // ---- dialogs ----
        public int DisplayMessageBox(string title, string message, MsgBoxTypes type, int defaultButton, int options)
        {
            // The defaultButton and options are ignored, so the system's first button is the
            // default. The return value is the Windows Forms DialogResult cast to int.
            var buttons = type == MsgBoxTypes.msgBoxType_OKCancel ? MessageBoxButtons.OKCancel
                : type == MsgBoxTypes.msgBoxType_YesNo ? MessageBoxButtons.YesNo
                : type == MsgBoxTypes.msgBoxType_YesNoCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.OK;
            return (int)MessageBox.Show(message ?? "", title ?? "", buttons);
        }

        public void DisplayHelpTopic(int topic, string a, string b, string c, string d, string e)
        {
            // This only shows the topic number in a message box; TestStand opens the help system
            // at that topic.
            MessageBox.Show("Help topic " + topic, "Help");
        }

        // The next property dialog opens with the named element (name, comment or value) focused.
        public void SetLocationForNextDialog(string location, int element, int selStart, int selLength)
        {
            // Only the element is kept; location, selStart and selLength are ignored, so no text
            // range is selected in the next dialog.
            mNextDialogElement = element;
        }

        internal int TakeNextDialogElement()
        {
            int element = mNextDialogElement;
            mNextDialogElement = 0;
            return element;
        }

        static bool Confirm(string text, string caption) =>
            MessageBox.Show(text, caption, MessageBoxButtons.OKCancel) == DialogResult.OK;

        public bool DisplayUnlockTypeDefinitionsDialog(object typeDefinitions, out bool unlocked, int options)
        {
            var defs = (typeDefinitions as Array)?.Cast<object>().OfType<PropertyObject>().ToArray() ?? new PropertyObject[0];
            // A plain OK/Cancel confirmation replaces the unlock dialog, and options is ignored.
            unlocked = Confirm("Unlock " + string.Join(", ", defs.Select(d => d.Name)) + "?", "Unlock Type Definitions");
            if (unlocked)
            {
                foreach (var d in defs) d.mTypeDefinitionLocked = false;
            }
            return unlocked;
        }

        public bool DisplayPasswordProtectTypeDefinitionsDialog(object typeDefinitions, out PropertyObject[] typesWithWrongPassword, int options)
        {
            typesWithWrongPassword = new PropertyObject[0];
            var defs = (typeDefinitions as Array)?.Cast<object>().OfType<PropertyObject>().ToArray() ?? new PropertyObject[0];
            // Confirming sets every listed type to read-only protection and locks it without
            // asking for a password. typesWithWrongPassword is always empty.
            bool ok = Confirm("Protect " + string.Join(", ", defs.Select(d => d.Name)) + "?", "Protect Type Definitions");
            if (ok)
            {
                foreach (var d in defs) { d.mProtection = TypeDefinitionProtection.ReadOnly; d.mTypeDefinitionLocked = true; }
            }
            return ok;
        }

        // Edits the type palette list as paths separated by ';'; palettes not yet on disk start empty.
        public bool DisplayConfigureTypePalettesDialog(string title, int options)
        {
            string current = string.Join(";", mPaletteFiles.Select(f => f.Path));
            var fields = new List<(string, string, bool)> { ("Type palettes:", current, false) };
            using (var dlg = new FieldsDialog(string.IsNullOrEmpty(title) ? "Type Palettes" : title, fields))
            {
                if (dlg.ShowDialog() != DialogResult.OK || dlg[0] == current) return false;
                var paths = dlg[0].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim());
                SetTypePaletteFileList(paths.Select(p => mPaletteFiles.FirstOrDefault(f => f.Path == p)
                    ?? LoadOrNew(p, () => new PropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile))).ToArray());
                PostUIMessage(null, null, UIMessageCodes.UIMsg_ChildUpdated, 0, "", null, true);
                return true;
            }
        }

        public bool DisplaySequencePropDialog(string title, Sequence sequence, bool displayAsError, bool disableTabs, bool disableCheckbox, out bool unused)
        {
            // displayAsError, disableTabs and disableCheckbox are ignored, and the out value is
            // always false.
            unused = false;
            if (sequence == null) return false;
            return sequence.DisplayPropertiesDialog(string.IsNullOrEmpty(title) ? "Sequence Properties" : title, sequence.SequenceFile, 0) != 0;
        }

        public bool DisplaySeqFilePropDialog(string title, SequenceFile file, bool displayAsError, bool disableCheckbox, bool readOnly, out bool unused)
        {
            // displayAsError and disableCheckbox are ignored; only readOnly changes the dialog,
            // and the out value is always false.
            unused = false;
            if (file == null) return false;
            int options = readOnly ? (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly : 0;
            return file.DisplayPropertiesDialog(string.IsNullOrEmpty(title) ? "Sequence File Properties" : title, file, options) != 0;
        }
    }
}
