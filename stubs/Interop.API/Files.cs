// Stand-in for the test engine's files: property object files, sequence files with sequences and Setup/Main/Cleanup
// step groups, steps, step types, type usage lists; all state lives in sub-properties so the XML store keeps it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>
    /// Holds the TestStand file objects in memory: a property object file with a path, an id,
    /// change counts and a type usage list, and a sequence file whose sequences keep Setup, Main
    /// and Cleanup step arrays of steps built from step types. Every setting is stored in a named
    /// sub-property, such as a step's TS.PassAction or a sequence's SeqType, so XmlStore writes it
    /// out and ReadFile brings it back by copying a loaded object into this one while keeping its
    /// path and id. A file counts as modified while ChangeCount differs from the count recorded by
    /// the last WriteFile, ReadFile or MarkLoaded. Inserting a sequence or a step clones it if
    /// another array owns it, then pulls the global types it uses into the file's type usage list.
    /// </summary>
    public enum TypeVersionAutoIncrement
    {
        TypeVersionAutoIncrement_None = 0,
        TypeVersionAutoIncrement_Increment = 1
    }

    // The file interface src/ casts to when it hands a file to the application manager's selection.
    public interface IPropertyObjectFile
    {
        string Path { get; }
        int Id { get; }
    }

    public partial class PropertyObjectFile : PropertyObject, IPropertyObjectFile
    {
        static int sNextId = 1;
        internal string mPath = "";
        internal int mId = sNextId++;
        internal int mChangeCount;
        internal int mSavedChangeCount;
        internal DateTime mDiskTime;
        internal TypeUsageList mTypes;
        internal PropertyObjectFileTypes mFileType;
        internal PropertyObject mData;

        public PropertyObjectFile()
        {
            mTypes = new TypeUsageList(this);
        }

        public PropertyObjectFile(PropertyObjectFileTypes fileType) : this()
        {
            mFileType = fileType;
        }

        public string Path { get => mPath; set => mPath = value ?? ""; }
        public int Id => mId;
        public TypeUsageList TypeUsageList => mTypes;
        public int ChangeCount { get => mChangeCount; set => mChangeCount = value; }
        public bool IsModified => mChangeCount != mSavedChangeCount;
        public bool IsModifiedByUser { get; set; }
        public bool Locked { get; set; }
        public bool IsReadOnly { get; set; }
        public int Protection { get; set; }
        public int OpenStatus { get; set; }
        public bool IsDiskFileReadOnly => File.Exists(mPath) && (File.GetAttributes(mPath) & FileAttributes.ReadOnly) != 0;
        public int IsDiskFileModified => File.Exists(mPath) && File.GetLastWriteTimeUtc(mPath) != mDiskTime ? 1 : 0;
        public bool CurrentUserHasSavePrivilege => Engine.Current == null || Engine.Current.CurrentUserHasPrivilege("Save");
        public override string DisplayName
        {
            get => string.IsNullOrEmpty(mPath) ? mDisplayName ?? (string.IsNullOrEmpty(mName) ? "Untitled" : mName) : System.IO.Path.GetFileName(mPath);
            set => mDisplayName = value;
        }

        public virtual PropertyObject Data
        {
            get
            {
                if (mData == null)
                {
                    // A view may have given the data object another name (saved so); a file holding one object holds its data.
                    mData = Resolve("Data", 0, false) ?? (mSubs.Count == 1 ? mSubs[0] : Resolve("Data", 0, true));
                }
                return mData;
            }
        }

        public PropertyObjectFile AsPropertyObjectFile() => this;

        public override PropertyObjectFile FindFile() => this;

        public override void IncChangeCount()
        {
            mChangeCount++;
            IsModifiedByUser = true;
        }

        public void WriteFile(WriteFileFormat format)
        {
            if (string.IsNullOrEmpty(mPath))
            {
                throw new COMException("The file has no path.");
            }
            if (format != WriteFileFormat.DiskOverwriteSilently && IsDiskFileReadOnly)
            {
                throw new COMException("The file '" + mPath + "' is read-only.");
            }
            XmlStore.Save(this, mPath);
            mSavedChangeCount = mChangeCount;
            IsModifiedByUser = false;
            mDiskTime = File.GetLastWriteTimeUtc(mPath);
        }

        public void Save(string path)
        {
            if (!string.IsNullOrEmpty(path)) mPath = path;
            WriteFile(WriteFileFormat.WriteFileFormat_Default);
        }

        public void Save() => Save("");

        // Reads the file from its path; false when there is no file there to read.
        public bool ReadFile(TypeConflictHandlerTypes handler)
        {
            // The type conflict handler argument is never read in this stub: the loaded contents
            // simply replace this object's own. In TestStand, this argument decides how types in
            // the file that clash with types already loaded are resolved.
            if (!File.Exists(mPath))
            {
                return false;
            }
            var loaded = XmlStore.Load(mPath);
            var keepPath = mPath;
            var keepId = mId;
            CopyFrom(loaded);
            mPath = keepPath;
            mId = keepId;
            mData = null;
            mSavedChangeCount = mChangeCount;
            mDiskTime = File.GetLastWriteTimeUtc(mPath);
            IsModifiedByUser = false;
            return true;
        }

        public void ReloadFromDisk() => ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_Replace);

        public void CheckForModifiedTypes(string a, string b, int options, TypeVersionAutoIncrement increment, out bool hasErrors, out bool shouldRefreshViews)
        {
            hasErrors = false;
            shouldRefreshViews = false;
            foreach (var t in mTypes.Types)
            {
                if ((t.mTypeFlags & (int)TypeFlags.TypeFlags_Modified) != 0)
                {
                    shouldRefreshViews = true;
                    if (increment == TypeVersionAutoIncrement.TypeVersionAutoIncrement_Increment)
                    {
                        t.mTypeVersion = IncrementVersion(t.mTypeVersion);
                    }
                    t.mTypeFlags &= ~(int)TypeFlags.TypeFlags_Modified;
                }
            }
        }

        internal static string IncrementVersion(string v)
        {
            var parts = (v ?? "1.0.0.0").Split('.').ToList();
            int last;
            int.TryParse(parts[parts.Count - 1], out last);
            parts[parts.Count - 1] = (last + 1).ToString();
            return string.Join(".", parts);
        }

        internal void MarkLoaded()
        {
            mSavedChangeCount = mChangeCount;
            IsModifiedByUser = false;
            if (File.Exists(mPath)) mDiskTime = File.GetLastWriteTimeUtc(mPath);
        }

        protected override void CopyExtra(PropertyObject src)
        {
            if (src is PropertyObjectFile f)
            {
                mFileType = f.mFileType;
                mTypes = new TypeUsageList(this);
                for (int i = 0; i < f.mTypes.NumTypes; i++) mTypes.InsertType(f.mTypes.Types[i].Clone("", 0), i, f.mTypes.Categories[i]);
            }
        }
    }

    public partial class TypeUsageList
    {
        internal readonly PropertyObjectFile mFile;
        internal readonly List<PropertyObject> Types = new List<PropertyObject>();
        internal readonly List<bool> Attached = new List<bool>();
        internal readonly List<TypeCategories> Categories = new List<TypeCategories>();

        internal TypeUsageList(PropertyObjectFile file)
        {
            mFile = file;
        }

        public int NumTypes => Types.Count;

        internal void Add(PropertyObject t)
        {
            InsertType(t, Types.Count, TypeCategories.TypeCategory_N_A);
        }

        internal PropertyObject FindType(string name)
        {
            int i = GetTypeIndex(name);
            return i >= 0 ? Types[i] : null;
        }

        public int GetTypeIndex(string typeName) => Types.FindIndex(t => string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase));

        public PropertyObject GetTypeDefinition(int index) => Types[index];

        public void InsertType(PropertyObject typeDefinition, int index, TypeCategories category)
        {
            int existing = GetTypeIndex(typeDefinition.Name);
            if (existing >= 0)
            {
                RemoveType(existing);
                if (index > existing) index--;
            }
            index = Math.Max(0, Math.Min(index, Types.Count));
            typeDefinition.mIsTypeDefinition = true;
            if (string.IsNullOrEmpty(typeDefinition.mTypeName)) typeDefinition.mTypeName = typeDefinition.Name;
            typeDefinition.mOwnerFile = mFile;
            Types.Insert(index, typeDefinition);
            Attached.Insert(index, true);
            Categories.Insert(index, category);
        }

        public PropertyObject CreateAndInsertNewTypeFromExisting(PropertyObject existing, int index, TypeCategories category, int options)
        {
            var copy = existing.Clone("", 0);
            InsertType(copy, index, category);
            return copy;
        }

        public PropertyObject RemoveType(int index)
        {
            var t = Types[index];
            t.mOwnerFile = null;
            Types.RemoveAt(index);
            Attached.RemoveAt(index);
            Categories.RemoveAt(index);
            return t;
        }

        public void MoveType(int oldIndex, int newIndex)
        {
            var t = Types[oldIndex];
            var a = Attached[oldIndex];
            var c = Categories[oldIndex];
            Types.RemoveAt(oldIndex);
            Attached.RemoveAt(oldIndex);
            Categories.RemoveAt(oldIndex);
            newIndex = Math.Max(0, Math.Min(newIndex, Types.Count));
            Types.Insert(newIndex, t);
            Attached.Insert(newIndex, a);
            Categories.Insert(newIndex, c);
        }

        public void SetIsTypeAttachedToFile(int index, bool attached) => Attached[index] = attached;

        public string ValidateNewTypeName(string name, bool ignoreCase, out bool isValid)
        {
            isValid = PropertyObject.IsValidName(name) && GetTypeIndex(name) < 0 && Engine.FindGlobalType(name) == null;
            return isValid ? "" : "'" + name + "' is not a valid new type name.";
        }

        public void AddUsedTypes(PropertyObject obj, object options = null)
        {
            if (obj == null) return;
            var list = new List<PropertyObject>();
            Collect(obj, list);
            foreach (var p in list)
            {
                if (string.IsNullOrEmpty(p.mTypeName) || GetTypeIndex(p.mTypeName) >= 0) continue;
                var def = Engine.FindGlobalType(p.mTypeName);
                if (def != null) InsertType(def.Clone("", 0), Types.Count, def.TypeCategory);
            }
        }

        internal static void Collect(PropertyObject p, List<PropertyObject> list)
        {
            list.Add(p);
            foreach (var s in p.mSubs) Collect(s, list);
            foreach (var e in p.mElements) Collect(e, list);
        }

        public void Union(TypeUsageList other)
        {
            if (other == null) return;
            foreach (var t in other.Types)
            {
                if (GetTypeIndex(t.Name) < 0) InsertType(t.Clone("", 0), Types.Count, t.TypeCategory);
            }
        }

        public string GetFormattedValue(string separator) => string.Join(separator ?? ", ", Types.Select(t => t.Name));
    }

    public partial class SequenceFile : PropertyObjectFile
    {
        public SequenceFile() : base(PropertyObjectFileTypes.FileType_SequenceFile)
        {
            var seqs = new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "Seq" };
            AddSub(seqs, -1);
            AddSub(new PropertyObject { mName = "FileGlobalsDefaultValues" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "SequenceFileType" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "ModelOption" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = "ModelPath" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "ModuleLoadOption", mValue = (double)ModuleLoadOptions.mlGlobalModuleLoadOption }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "ModuleUnloadOption", mValue = (double)ModuleUnloadOptions.muGlobalModuleUnloadOption }, -1);
        }

        internal PropertyObject SeqArray => Resolve("Seq", 0, false);
        public override PropertyObject Data => this;
        public PropertyObject FileGlobalsDefaultValues => Resolve("FileGlobalsDefaultValues", 0, false);
        public int NumSequences => SeqArray.mElements.Count;

        public SequenceFileTypes SequenceFileType
        {
            get => (SequenceFileTypes)(int)GetValNumber("SequenceFileType", 0);
            set => SetValNumber("SequenceFileType", 0, (int)value);
        }

        public ModelOptions ModelOption
        {
            get => (ModelOptions)(int)GetValNumber("ModelOption", 0);
            set => SetValNumber("ModelOption", 0, (int)value);
        }

        internal string ModelPath { get => GetValString("ModelPath", 0); set => SetValString("ModelPath", 0, value); }
        public ModuleLoadOptions ModuleLoadOption { get => (ModuleLoadOptions)(int)GetValNumber("ModuleLoadOption", 0); set => SetValNumber("ModuleLoadOption", 0, (int)value); }
        public ModuleUnloadOptions ModuleUnloadOption { get => (ModuleUnloadOptions)(int)GetValNumber("ModuleUnloadOption", 0); set => SetValNumber("ModuleUnloadOption", 0, (int)value); }
        // Counts the executions of this file that have started and not yet ended.
        internal int mExecutionCount;
        public bool IsExecuting => System.Threading.Volatile.Read(ref mExecutionCount) > 0;

        public Sequence GetSequence(int index) => (Sequence)SeqArray.mElements[index];

        public Sequence GetSequenceByName(string name)
        {
            var s = SeqArray.mElements.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)) as Sequence;
            if (s == null) throw new COMException("Sequence '" + name + "' not found.");
            return s;
        }

        public bool SequenceNameExists(string name) => SeqArray.mElements.Any(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        public int GetSequenceIndex(string name) => SeqArray.mElements.FindIndex(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        public void InsertSequence(Sequence sequence, int index)
        {
            if (sequence.mParent != null && sequence.mParent != SeqArray) sequence = (Sequence)sequence.Clone("", 0);
            SeqArray.mElements.Remove(sequence);
            sequence.mParent = SeqArray;
            SeqArray.mElements.Insert(Math.Max(0, Math.Min(index, SeqArray.mElements.Count)), sequence);
            SeqArray.mUpper = new[] { SeqArray.mElements.Count - 1 };
            mTypes.AddUsedTypes(sequence);
        }

        public void InsertSequenceEx(int index, Sequence sequence) => InsertSequence(sequence, index);

        public Sequence RemoveSequence(int index)
        {
            var s = (Sequence)SeqArray.mElements[index];
            SeqArray.mElements.RemoveAt(index);
            s.mParent = null;
            SeqArray.mUpper = new[] { SeqArray.mElements.Count - 1 };
            return s;
        }

        public void DeleteSequence(int index) => RemoveSequence(index);

        public SequenceFile GetModelSequenceFile(out string modelAbsolutePath)
        {
            modelAbsolutePath = GetModelAbsolutePath(out bool found);
            if (!found) return null;
            return Engine.Current?.GetSequenceFileEx(modelAbsolutePath, 0, TypeConflictHandlerTypes.ConflictHandler_Error);
        }

        public SequenceFile GetModelSequenceFile() => GetModelSequenceFile(out string _);

        public string GetModelAbsolutePath(out bool found)
        {
            string p = ModelOption == ModelOptions.ModelOption_NoModel ? "" : (ModelPath != "" ? ModelPath : Engine.Current?.StationOptions.StationModelSequenceFilePath ?? "");
            if (p != "" && !System.IO.Path.IsPathRooted(p) && mPath != "") p = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(mPath), p);
            found = p != "" && File.Exists(p);
            return p;
        }

        public string[] GetModelCallbackNames()
        {
            var model = GetModelSequenceFile();
            if (model == null) return new string[0];
            return model.SeqArray.mElements.Cast<Sequence>().Where(s => s.Type == SequenceTypes.SeqType_Callback).Select(s => s.Name).ToArray();
        }

        public string[] GetReservedCallbackNames() => new[] { "SequenceFilePreStep", "SequenceFilePostStep", "SequenceFileLoad", "SequenceFileUnload", "SequenceFilePostResultListEntry", "SequenceFilePreInteractive", "SequenceFilePostInteractive" };

        public Sequence CreateCallbackOverrideSequence(string name, bool insertInFile)
        {
            var model = GetModelSequenceFile();
            Sequence seq;
            if (model != null && model.SequenceNameExists(name))
            {
                seq = (Sequence)model.GetSequenceByName(name).Clone("", 0);
            }
            else
            {
                seq = new Sequence { Name = name };
            }
            seq.Type = SequenceTypes.SeqType_Callback;
            if (insertInFile) InsertSequence(seq, NumSequences);
            return seq;
        }
    }

    public partial class Sequence : PropertyObject
    {
        internal static readonly string[] GroupNames = { "Setup", "Main", "Cleanup" };

        public Sequence()
        {
            mName = "Sequence";
            AddSub(new PropertyObject { mName = "Parameters" }, -1);
            AddSub(new PropertyObject { mName = "Locals" }, -1);
            foreach (var g in GroupNames) AddSub(new PropertyObject(PropertyValueTypes.Container, true, "") { mName = g }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "SeqType" }, -1);
        }

        public PropertyObject Parameters => Resolve("Parameters", 0, false);
        public PropertyObject Locals => Resolve("Locals", 0, false);
        public SequenceFile SequenceFile => mParent?.mParent as SequenceFile;
        public int SequenceIndex => mParent == null ? -1 : mParent.mElements.IndexOf(this);
        public int Id => GetHashCode();
        public int ChangeCount => (SequenceFile?.ChangeCount).GetValueOrDefault();

        public new SequenceTypes Type
        {
            get => (SequenceTypes)(int)GetValNumber("SeqType", 0);
            set => SetValNumber("SeqType", 0, (int)value);
        }

        public SequenceTypes GetEffectiveType() => Type;

        public bool EntryPointCheckToSaveTitledSeqFiles
        {
            get => Exists("EntryPointCheckToSaveTitledSeqFiles") && GetValBoolean("EntryPointCheckToSaveTitledSeqFiles", 0);
            set => SetValBoolean("EntryPointCheckToSaveTitledSeqFiles", OptInsertIfMissing, value);
        }

        internal PropertyObject Group(StepGroups g) => Resolve(GroupNames[(int)g], 0, false);

        public int GetNumSteps(StepGroups stepGroup) => Group(stepGroup).mElements.Count;

        public Step GetStep(int index, StepGroups stepGroup) => (Step)Group(stepGroup).mElements[index];

        internal Step GetStepByName(string name, StepGroups stepGroup) =>
            (Step)Group(stepGroup).mElements.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public Step GetStepByUniqueId(string uniqueId)
        {
            foreach (StepGroups g in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
            {
                var s = Group(g).mElements.Cast<Step>().FirstOrDefault(x => x.UniqueStepId == uniqueId);
                if (s != null) return s;
            }
            return null;
        }

        public bool StepNameExists(string name, StepGroups stepGroup) => GetStepByName(name, stepGroup) != null;

        public void InsertStep(Step step, int index, StepGroups stepGroup)
        {
            var arr = Group(stepGroup);
            if (step.mParent != null && step.mParent != arr) step = (Step)step.Clone("", 0);
            arr.mElements.Remove(step);
            step.mParent = arr;
            arr.mElements.Insert(Math.Max(0, Math.Min(index, arr.mElements.Count)), step);
            arr.mUpper = new[] { arr.mElements.Count - 1 };
            SequenceFile?.TypeUsageList.AddUsedTypes(step);
        }

        public Step RemoveStep(int index, StepGroups stepGroup)
        {
            var arr = Group(stepGroup);
            var s = (Step)arr.mElements[index];
            arr.mElements.RemoveAt(index);
            arr.mUpper = new[] { arr.mElements.Count - 1 };
            s.mParent = null;
            return s;
        }

        public void DeleteStep(int index, StepGroups stepGroup) => RemoveStep(index, stepGroup);
    }

    public partial class Step : PropertyObject
    {
        public Step()
        {
            mName = "Step";
            var ts = new PropertyObject { mName = "TS" };
            AddSub(ts, -1);
            foreach (var n in new[] { "StepType", "Id", "LoopWhileExpression", "LoopStatusExpression", "LoopInitExpression", "LoopIncExpression", "Precondition", "PreExpression", "PostExpression", "StatusExpression", "PassActionTargetByExpr", "FailActionTargetByExpr", "CustomTrueActionTargetByExpr", "CustomFalseActionTargetByExpr", "CustomActionExpression", "PassAction", "FailAction", "CustomTrueAction", "CustomFalseAction", "IconName", "Description" })
            {
                ts.AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = n }, -1);
            }
            ts.SetValString("Id", 0, NewId());
            ts.SetValString("PassAction", 0, "Next");
            ts.SetValString("FailAction", 0, "Next");
            ts.SetValString("CustomTrueAction", 0, "Next");
            ts.SetValString("CustomFalseAction", 0, "Next");
            ts.AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "ModuleLoadOption", mValue = (double)ModuleLoadOptions.mlFileLoadOption }, -1);
            ts.SetValBoolean("CanEditModulePrototype", OptInsertIfMissing, true);
            var req = new PropertyObject { mName = "Requirements" };
            req.AddSub(new PropertyObject(PropertyValueTypes.String, true, "") { mName = "Links" }, -1);
            ts.AddSub(req, -1);
        }

        internal static string NewId() => "ID#:" + Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');

        string TS(string n) => GetValString("TS." + n, 0);
        void TS(string n, string v) => SetValString("TS." + n, OptInsertIfMissing, v);

        public Sequence Sequence => mParent?.mParent as Sequence;
        public int StepIndex => mParent == null ? -1 : mParent.mElements.IndexOf(this);

        public StepGroups StepGroup
        {
            get
            {
                var seq = Sequence;
                if (seq == null) return StepGroups.StepGroup_Main;
                return (StepGroups)Array.IndexOf(Sequence.GroupNames, mParent.Name);
            }
        }

        public string StepTypeName => TS("StepType");
        public StepType StepType => Engine.Current?.FindStepType(TS("StepType"), FindFile());
        public string UniqueStepId => TS("Id");
        public void CreateNewUniqueStepId() => TS("Id", NewId());
        public string IconName { get => TS("IconName"); set => TS("IconName", value); }
        public string LoopWhileExpression { get => TS("LoopWhileExpression"); set => TS("LoopWhileExpression", value); }
        public string LoopStatusExpression { get => TS("LoopStatusExpression"); set => TS("LoopStatusExpression", value); }
        public string LoopInitExpression { get => TS("LoopInitExpression"); set => TS("LoopInitExpression", value); }
        public string LoopIncExpression { get => TS("LoopIncExpression"); set => TS("LoopIncExpression", value); }
        public string Precondition { get => TS("Precondition"); set => TS("Precondition", value); }
        public string PassAction { get => TS("PassAction"); set => TS("PassAction", value); }
        public string FailAction { get => TS("FailAction"); set => TS("FailAction", value); }
        public string CustomTrueAction { get => TS("CustomTrueAction"); set => TS("CustomTrueAction", value); }
        public string CustomFalseAction { get => TS("CustomFalseAction"); set => TS("CustomFalseAction", value); }
        public string PassActionTargetByExpr { get => TS("PassActionTargetByExpr"); set => TS("PassActionTargetByExpr", value); }
        public string FailActionTargetByExpr { get => TS("FailActionTargetByExpr"); set => TS("FailActionTargetByExpr", value); }
        public string CustomTrueActionTargetByExpr { get => TS("CustomTrueActionTargetByExpr"); set => TS("CustomTrueActionTargetByExpr", value); }
        public string CustomFalseActionTargetByExpr { get => TS("CustomFalseActionTargetByExpr"); set => TS("CustomFalseActionTargetByExpr", value); }
        public string CustomActionExpression { get => TS("CustomActionExpression"); set => TS("CustomActionExpression", value); }
        public ModuleLoadOptions ModuleLoadOption { get => (ModuleLoadOptions)(int)GetValNumber("TS.ModuleLoadOption", 0); set => SetValNumber("TS.ModuleLoadOption", OptInsertIfMissing, (int)value); }
        public PropertyObject Requirements => Resolve("TS.Requirements", 0, true);
        public bool IsSequenceCall => string.Equals(StepTypeName, "SequenceCall", StringComparison.OrdinalIgnoreCase);

        public string GetStepSettingsString(int options, object reserved)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(Precondition)) parts.Add("Precondition: " + Precondition);
            if (!string.IsNullOrEmpty(LoopWhileExpression)) parts.Add("Loop: " + LoopWhileExpression);
            if (PassAction != "Next") parts.Add("On Pass: " + PassAction);
            if (FailAction != "Next") parts.Add("On Fail: " + FailAction);
            return string.Join(", ", parts);
        }

        public bool EditAsReadOnly { get; set; }

        // Set by a substep that asks to cancel the operation it ran in (for example the insertion of a new step).
        public bool CancelCurrentExecution { get; set; }

        // The step type's edit substeps as a menu: MenuItems entries with Name, SubstepIndex and SupportsReadOnly.
        public PropertyObject GetEditSubstepMenuStructure()
        {
            var type = StepType;
            if (type == null || type.NumSubsteps == 0) return null;
            var menu = new PropertyObject { mName = "EditSubsteps" };
            var items = new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "MenuItems" };
            menu.AddSub(items, -1);
            for (int i = 0; i < type.NumSubsteps; i++)
            {
                var item = new PropertyObject { mName = "Substep" + i };
                item.SetValString("Name", OptInsertIfMissing, type.GetSubstep(i).Name);
                item.SetValNumber("SubstepIndex", OptInsertIfMissing, i);
                item.SetValBoolean("SupportsReadOnly", OptInsertIfMissing, true);
                item.SetValBoolean("HasEditPanel", OptInsertIfMissing, false);
                items.SetPropertyObjectByOffset(i, OptInsertElement, item);
            }
            return menu;
        }

        // An edit substep edits the step's own settings: the stand-in opens the step's property dialog.
        public bool ExecuteSubstep(int substepIndex, object reserved)
        {
            var type = StepType;
            if (type == null || substepIndex < 0 || substepIndex >= type.NumSubsteps)
            {
                throw new COMException("The step has no substep " + substepIndex + ".");
            }
            var file = FindFile();
            int result = DisplayPropertiesDialog(type.GetSubstep(substepIndex).Name, file, EditAsReadOnly ? (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly : 0);
            CancelCurrentExecution = result == 0 && !EditAsReadOnly;
            return (result & 0x18) != 0;
        }

        internal void ApplyStepType(StepType type)
        {
            TS("StepType", type.Name);
            if (string.IsNullOrEmpty(IconName)) IconName = type.IconName;
            foreach (var sub in type.mSubs)
            {
                if (sub.Name == "TS" || sub.Name == "StepTypeInfo" || FindSub(sub.Name) != null) continue;
                AddSub(sub.Clone("", 0), -1);
            }
            mTypeName = type.Name;
        }
    }

    public partial class StepType : PropertyObject
    {
        public StepType()
        {
            mName = "StepType";
            mIsTypeDefinition = true;
            var info = new PropertyObject { mName = "StepTypeInfo" };
            foreach (var n in new[] { "IconName", "DefaultNameExpr", "MenuItemNameExpr", "Description", "DesignatedAdapterKeyName", "DescriptionExpr", "LoopWhileExpression", "LoopStatusExpression", "CustomActionExpression" })
            {
                info.AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = n }, -1);
            }
            info.AddSub(new PropertyObject(PropertyValueTypes.String, true, "") { mName = "Substeps" }, -1);
            AddSub(info, -1);
        }

        string Info(string n) => Exists("StepTypeInfo." + n) ? GetValString("StepTypeInfo." + n, 0) : "";
        void Info(string n, string v) => SetValString("StepTypeInfo." + n, OptInsertIfMissing, v);

        public string IconName { get => Info("IconName"); set => Info("IconName", value); }
        public string DefaultNameExpr { get => Info("DefaultNameExpr"); set => Info("DefaultNameExpr", value); }
        public string MenuItemNameExpr { get => Info("MenuItemNameExpr"); set => Info("MenuItemNameExpr", value); }
        public string Description { get => Info("Description"); set => Info("Description", value); }
        public string DesignatedAdapterKeyName { get => Info("DesignatedAdapterKeyName"); set => Info("DesignatedAdapterKeyName", value); }
        public string LoopWhileExpression { get => Info("LoopWhileExpression"); set => Info("LoopWhileExpression", value); }
        public string LoopStatusExpression { get => Info("LoopStatusExpression"); set => Info("LoopStatusExpression", value); }
        public string CustomActionExpression { get => Info("CustomActionExpression"); set => Info("CustomActionExpression", value); }
        public int NumSubsteps => Resolve("StepTypeInfo.Substeps", 0, false).GetNumElements();

        public Substep GetSubstep(int index) => new Substep(this, index);

        public CodeTemplate[] CodeTemplates
        {
            get
            {
                var list = Resolve("StepTypeInfo.CodeTemplates", 0, false);
                if (list == null) return new CodeTemplate[0];
                return list.mElements.Select(e => new CodeTemplate
                {
                    Name = e.Exists("Name") ? e.GetValString("Name", 0) : e.Name,
                    Description = e.Exists("Description") ? e.GetValString("Description", 0) : "",
                    Type = e.Exists("Type") ? (NationalInstruments.TestStand.Interop.AdapterAPI.CodeTemplateTypes)(int)e.GetValNumber("Type", 0) : 0
                }).ToArray();
            }
        }

        public StepType CreateCombinedStepType(StepType other)
        {
            var combined = (StepType)Clone("", 0);
            if (other == null) return combined;
            foreach (var sub in other.mSubs)
            {
                if (combined.FindSub(sub.Name) == null) combined.AddSub(sub.Clone("", 0), -1);
            }
            return combined;
        }

        public string GetDefaultName()
        {
            string expr = DefaultNameExpr;
            if (string.IsNullOrEmpty(expr)) return mName;
            try
            {
                return PropertyObject.ToStr(ExpressionEvaluator.Evaluate(expr, this));
            }
            catch (COMException)
            {
                return expr.Trim('"');
            }
        }
    }

    // A code template a step type offers for creating its code modules (StepTypeInfo.CodeTemplates entries).
    public partial class CodeTemplate
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public NationalInstruments.TestStand.Interop.AdapterAPI.CodeTemplateTypes Type { get; set; }
    }

    public partial class Substep
    {
        readonly StepType mType;
        readonly int mIndex;

        internal Substep(StepType type, int index)
        {
            mType = type;
            mIndex = index;
        }

        public string Name => mType.GetPropertyObject("StepTypeInfo.Substeps", 0).GetValStringByOffset(mIndex, 0);
        public int Index => mIndex;
    }
}
