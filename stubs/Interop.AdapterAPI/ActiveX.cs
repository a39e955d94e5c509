// Stand-in for the ActiveX adapter's server list: type libraries registered by path, with their classes,
// interfaces and members (no COM here: a library file in the stand-in's own XML lists them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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
            // The id is a new random GUID made each time a server is created, so it changes
            // between runs and re-registrations; the interface and class ids below are made the
            // same way. A COM type library carries its own fixed library, interface and class
            // GUIDs.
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

        private bool mLoaded;

        // Checks that the library's file is still there and reads its contents once.
        public void LoadTypeLibrary()
        {
            if (!System.IO.File.Exists(Path))
            {
                throw new System.Runtime.InteropServices.COMException("Type library not found: " + Path);
            }
            if (!mLoaded)
            {
                mLoaded = true;
                Read();
            }
        }

        // A library in the stand-in's own XML: <typelib><interface name="I"><method|propget|propput|propputref name="M"/>
        // </interface><coclass name="C" interfaces="I,J"/></typelib>. Other files (binary libraries) hold nothing.
        private void Read()
        {
            var doc = new System.Xml.XmlDocument();
            try
            {
                doc.Load(Path);
            }
            catch (Exception e) when (e is System.Xml.XmlException || e is System.IO.IOException)
            {
                return;
            }
            string[] kinds = { "", "method", "propget", "propput", "propputref" };
            foreach (System.Xml.XmlElement i in doc.DocumentElement.SelectNodes("interface"))
            {
                var itf = new ActiveXInterface("{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}", i.GetAttribute("name"), 0x1000);
                foreach (System.Xml.XmlElement m in i.ChildNodes.OfType<System.Xml.XmlElement>())
                {
                    int kind = Array.IndexOf(kinds, m.Name);
                    if (kind > 0)
                    {
                        // Dispatch ids here are simply 1, 2, 3 … in file order, and the vtable
                        // offset is always 0. In COM, a type library defines each member's
                        // dispatch id and vtable offset itself.
                        itf.DispatchMembers.Items.Add(new ActiveXMember(m.GetAttribute("name"), (ActiveXModuleMemberTypes)kind, itf.DispatchMembers.Count + 1, 0));
                    }
                }
                Interfaces.Items.Add(itf);
            }
            foreach (System.Xml.XmlElement c in doc.DocumentElement.SelectNodes("coclass"))
            {
                var coClass = new ActiveXCoClass("{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}", c.GetAttribute("name"), 0x2);
                foreach (string name in c.GetAttribute("interfaces").Split(','))
                {
                    ActiveXInterface itf = Interfaces.Items.Find(x => x.Name == name.Trim());
                    if (itf != null)
                    {
                        coClass.Interfaces.Items.Add(itf);
                        coClass.mImplFlags.Add(0);
                    }
                }
                CoClasses.Items.Add(coClass);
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
