// Stand-in for the ActiveX adapter's server list: type libraries registered by path, with their classes,
// interfaces and members (no COM here, so a library holds what was added to it).
using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    public class ActiveXList<T> : IEnumerable
    {
        internal readonly List<T> Items = new List<T>();

        public int Count => Items.Count;
        public T this[int index] => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ActiveXServers : ActiveXList<ActiveXServer>
    {
        public int RefreshCount { get; private set; }

        public void Refresh()
        {
            Items.RemoveAll(s => !string.IsNullOrEmpty(s.Path) && !System.IO.File.Exists(s.Path));
            RefreshCount++;
        }

        // Adds the type library at the path (once) and returns its server id.
        public string RegisterTypeLibrary(string path, out bool alreadyExists)
        {
            string full = System.IO.Path.GetFullPath(path);
            ActiveXServer server = Items.Find(s => string.Equals(s.Path, full, StringComparison.OrdinalIgnoreCase));
            alreadyExists = server != null;
            if (server == null)
            {
                server = new ActiveXServer(full);
                Items.Add(server);
                RefreshCount++;
            }
            return server.Id;
        }
    }

    public class ActiveXServer
    {
        internal ActiveXServer(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
            Id = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }

        public string Id { get; }
        public string Path { get; }
        public string Name { get; }
        public string DisplayName => Name;
        public string VersionString { get; set; } = "1.0";
        public int LocaleId { get; set; }
        public int LibraryFlags { get; set; }
        public string HelpFilePath { get; set; } = "";
        public int HelpContext { get; set; }
        public ActiveXCoClasses CoClasses { get; } = new ActiveXCoClasses();
        public ActiveXInterfaces Interfaces { get; } = new ActiveXInterfaces();

        // Checks that the library's file is still there.
        public void LoadTypeLibrary()
        {
            if (!System.IO.File.Exists(Path))
            {
                throw new System.Runtime.InteropServices.COMException("Type library not found: " + Path);
            }
        }
    }

    public class ActiveXCoClasses : ActiveXList<ActiveXCoClass>
    {
    }

    public class ActiveXCoClass
    {
        internal readonly List<int> mImplFlags = new List<int>();

        internal ActiveXCoClass(string id, string name, int typeFlags)
        {
            Id = id;
            Name = name;
            TypeFlags = typeFlags;
        }

        public string Id { get; }
        public string Name { get; }
        public int TypeFlags { get; }
        public ActiveXInterfaces Interfaces { get; } = new ActiveXInterfaces();

        public int GetInterfaceImplementationTypeFlags(int index) => mImplFlags[index];
    }

    public class ActiveXInterfaces : ActiveXList<ActiveXInterface>
    {
    }

    public class ActiveXInterface
    {
        internal ActiveXInterface(string id, string name, int typeFlags)
        {
            Id = id;
            Name = name;
            TypeFlags = typeFlags;
        }

        public string Id { get; }
        public string Name { get; }
        public int TypeFlags { get; }
        public bool ForTypedefOnly { get; set; }
        public string Documentation { get; set; } = "";
        public string HelpFilePath { get; set; } = "";
        public int HelpContext { get; set; }
        public ActiveXMembers DispatchMembers { get; } = new ActiveXMembers();
        public ActiveXMembers VTableMembers { get; } = new ActiveXMembers();
    }

    public class ActiveXMembers : ActiveXList<ActiveXMember>
    {
    }

    public class ActiveXMember
    {
        internal ActiveXMember(string name, ActiveXModuleMemberTypes memberType, int dispatchId, int vtableOffset)
        {
            Name = name;
            MemberType = memberType;
            DispatchId = dispatchId;
            VTableOffset = vtableOffset;
        }

        public string Name { get; }
        public ActiveXModuleMemberTypes MemberType { get; }
        public int DispatchId { get; }
        public int VTableOffset { get; }
        public int FunctionFlags { get; set; }
        public string Documentation { get; set; } = "";
        public string HelpFilePath { get; set; } = "";
        public int HelpContext { get; set; }
        public string ParameterTypeWarnings { get; set; } = "";
    }
}
