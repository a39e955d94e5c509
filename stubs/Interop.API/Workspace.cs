// Stand-in for the test engine's workspace and project files: a tree of workspace objects (projects, folders, files).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class WorkspaceObject : PropertyObject
    {
        public WorkspaceObject()
        {
            mName = "WorkspaceObject";
            AddSub(new PropertyObject(PropertyValueTypes.Number, false, "") { mName = "ObjectType" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = "Path" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Container, true, "") { mName = "Contents" }, -1);
        }

        internal WorkspaceObject(WorkspaceObjectTypes type, string path) : this()
        {
            ObjectType = type;
            Path = path;
            mName = string.IsNullOrEmpty(path) ? type.ToString() : System.IO.Path.GetFileName(path);
        }

        internal PropertyObject Contents => Resolve("Contents", 0, false);
        internal PropertyObjectFile mProjectFile;

        public WorkspaceObjectTypes ObjectType
        {
            get => (WorkspaceObjectTypes)(int)GetValNumber("ObjectType", 0);
            set => SetValNumber("ObjectType", 0, (int)value);
        }

        public string Path { get => GetValString("Path", 0); set => SetValString("Path", 0, value); }

        // The root keeps its property name (the workspace file finds it by that name); it is shown by the name given
        // to it, else by its workspace file's name.
        private string mRootDisplayName;

        public override string DisplayName
        {
            set { if (ObjectType == WorkspaceObjectTypes.wsWorkspace) mRootDisplayName = value ?? ""; else mName = value ?? ""; }
            get
            {
                if (ObjectType == WorkspaceObjectTypes.wsWorkspace)
                {
                    string file = FindFile()?.Path;
                    return mRootDisplayName ?? (string.IsNullOrEmpty(file) ? mName : System.IO.Path.GetFileNameWithoutExtension(file));
                }
                if (ObjectType == WorkspaceObjectTypes.wsFolder) return mName;
                string p = Path;
                return string.IsNullOrEmpty(p) ? mName : System.IO.Path.GetFileName(p);
            }
        }

        public int NumContainedObjects => Contents.mElements.Count;

        public WorkspaceObject GetContainedObject(int index) => (WorkspaceObject)Contents.mElements[index];

        public WorkspaceObject GetParentContainer() => mParent?.mParent as WorkspaceObject;

        public new WorkspaceObject Parent => GetParentContainer();

        public WorkspaceFile WorkspaceFile => FindFile() as WorkspaceFile;

        public PropertyObjectFile ProjectFile
        {
            get
            {
                if (ObjectType != WorkspaceObjectTypes.wsProject) return GetParentContainer()?.ProjectFile ?? (ObjectType == WorkspaceObjectTypes.wsWorkspace ? FindFile() : null);
                if (mProjectFile == null)
                {
                    mProjectFile = new PropertyObjectFile(PropertyObjectFileTypes.OTProjectFile) { Path = GetAbsolutePath() };
                    try { mProjectFile.ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_UseExisting); } catch (COMException) { }
                    // The file's root object holds the project's contents: the project takes what the file read, in
                    // place of the copy its workspace file kept, and from then on the file and the project share one
                    // list, which the file writes.
                    var root = mProjectFile.Resolve("RootWorkspaceObject", 0, false) as WorkspaceObject;
                    if (root == null) mProjectFile.AddSub(root = new WorkspaceObject(WorkspaceObjectTypes.wsProject, "") { mName = "RootWorkspaceObject" }, -1);
                    else Contents.DeleteElements(0, NumContainedObjects, 0);
                    for (int i = 0; i < root.NumContainedObjects; i++) InsertObject(root.GetContainedObject(i), i);
                    root.mSubs[root.mSubs.IndexOf(root.Contents)] = Contents;
                }
                return mProjectFile;
            }
        }

        public string GetAbsolutePath()
        {
            string p = Path;
            if (string.IsNullOrEmpty(p) || System.IO.Path.IsPathRooted(p)) return p;
            string baseDir = null;
            for (var c = GetParentContainer(); c != null && baseDir == null; c = c.GetParentContainer())
            {
                if (c.ObjectType == WorkspaceObjectTypes.wsProject) baseDir = System.IO.Path.GetDirectoryName(c.GetAbsolutePath());
            }
            if (baseDir == null)
            {
                var f = FindFile();
                baseDir = f != null && f.Path != "" ? System.IO.Path.GetDirectoryName(f.Path) : Directory.GetCurrentDirectory();
            }
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, p));
        }

        public bool FileExists => File.Exists(GetAbsolutePath());
        public bool IsCodeModule => ObjectType == WorkspaceObjectTypes.wsCodeModule;

        public WorkspaceObject NewFile(string path)
        {
            string ext = System.IO.Path.GetExtension(path ?? "").ToLowerInvariant();
            var type = ext == ".tpj" ? WorkspaceObjectTypes.wsProject : ext == ".seq" ? WorkspaceObjectTypes.wsSequenceFile : WorkspaceObjectTypes.wsFile;
            return new WorkspaceObject(type, path);
        }

        public WorkspaceObject NewFolder(string name) => new WorkspaceObject(WorkspaceObjectTypes.wsFolder, "") { mName = name ?? "" };

        public void InsertObject(WorkspaceObject obj, int index)
        {
            Contents.SetPropertyObjectByOffset(Math.Max(0, Math.Min(index, NumContainedObjects)), OptInsertElement, obj);
        }

        public WorkspaceObject RemoveObject(int index)
        {
            var o = GetContainedObject(index);
            Contents.DeleteElements(index, 1, 0);
            o.mParent = null;
            return o;
        }

        public object InsertCodeModules(object objects)
        {
            var list = (objects as Array)?.Cast<object>().OfType<WorkspaceObject>().ToArray() ?? new WorkspaceObject[0];
            foreach (var o in list)
            {
                if (o.mParent == null) InsertObject(o, NumContainedObjects);
            }
            return list;
        }
    }

    public partial class WorkspaceFile : PropertyObjectFile
    {
        PropertyObjectFile mOptionsFile;

        public WorkspaceFile() : base(PropertyObjectFileTypes.OTWorkspaceFile)
        {
            var root = new WorkspaceObject(WorkspaceObjectTypes.wsWorkspace, "") { mName = "Workspace" };
            root.mName = "RootWorkspaceObject";
            AddSub(root, -1);
        }

        public WorkspaceObject RootWorkspaceObject => (WorkspaceObject)Resolve("RootWorkspaceObject", 0, false);

        public bool IsConnectedToSCProvider { get; set; }

        public PropertyObjectFile OptionsFile
        {
            get
            {
                if (mOptionsFile == null)
                {
                    mOptionsFile = new PropertyObjectFile(PropertyObjectFileTypes.PropertyObjectFileType_Normal);
                    if (!string.IsNullOrEmpty(mPath))
                    {
                        // The options file sits beside the workspace file, with the .tso extension the editor gives it.
                        mOptionsFile.Path = System.IO.Path.ChangeExtension(mPath, ".tso");
                        try { mOptionsFile.ReadFile(TypeConflictHandlerTypes.TypeConflictHandler_UseExisting); } catch (COMException) { }
                    }
                }
                return mOptionsFile;
            }
        }

        public WorkspaceObject FindWorkspaceObject(string path)
        {
            return Find(RootWorkspaceObject, path);
        }

        static WorkspaceObject Find(WorkspaceObject o, string path)
        {
            if (!string.IsNullOrEmpty(o.Path) && string.Equals(o.GetAbsolutePath(), path, StringComparison.OrdinalIgnoreCase)) return o;
            for (int i = 0; i < o.NumContainedObjects; i++)
            {
                var r = Find(o.GetContainedObject(i), path);
                if (r != null) return r;
            }
            return null;
        }
    }
}
