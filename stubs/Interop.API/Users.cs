// Stand-in for the test engine's users file: users and groups with privileges and group members.
using System;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class User : PropertyObject
    {
        internal static readonly string[] StandardPrivileges = { "Operate", "Debug", "Develop", "Configure", "EditRuntimeVariables", "Save" };

        public User()
        {
            mName = "User";
            AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = "LoginName" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = "FullName" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.String, false, "") { mName = "Password" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.String, true, "") { mName = "Members" }, -1);
            var privs = new PropertyObject { mName = "Privileges" };
            privs.AddSub(new PropertyObject(PropertyValueTypes.Boolean, false, "") { mName = "GrantAll" }, -1);
            foreach (var p in StandardPrivileges)
            {
                // Each standard privilege is one Boolean in this stub, with no sub-privileges or
                // GrantAll of its own. In TestStand each of these privileges is a container
                // holding its own GrantAll and finer sub-privileges. So here a nested privilege
                // name such as one under Operate does not resolve, and HasPrivilege finds it only
                // through the top-level GrantAll.
                privs.AddSub(new PropertyObject(PropertyValueTypes.Boolean, false, "") { mName = p }, -1);
            }
            AddSub(privs, -1);
        }

        // A user is known by its name: a rename renames the login.
        public string LoginName
        {
            get => mName;
            set
            {
                SetValString("LoginName", 0, value);
                mName = value ?? "";
            }
        }

        public string FullName { get => GetValString("FullName", 0); set => SetValString("FullName", 0, value); }
        public string Password { get => GetValString("Password", 0); set => SetValString("Password", 0, value); }
        public PropertyObject Members => Resolve("Members", 0, false);
        public PropertyObject Privileges => Resolve("Privileges", 0, false);
        public string GroupName => IsGroup ? mName : "";
        internal bool IsGroup => mParent != null && mParent.Name == "UserGroupList";

        public bool HasPrivilege(string privilegeName)
        {
            if (Privileges.GetValBoolean("GrantAll", 0)) return true;
            if (privilegeName == "*") return false;
            var p = Privileges.Resolve(privilegeName, 0, false);
            if (p != null && ToBool(p.mValue)) return true;
            var file = FindFile() as UsersFile;
            if (file != null && !IsGroup)
            {
                foreach (User g in file.UserGroupList.mElements.OfType<User>())
                {
                    if (g.Members.mElements.Any(m => string.Equals(ToStr(m.mValue), LoginName, StringComparison.OrdinalIgnoreCase)) && g.HasPrivilege(privilegeName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public partial class UsersFile : PropertyObjectFile
    {
        public UsersFile() : base(PropertyObjectFileTypes.FileType_Users)
        {
            AddSub(new PropertyObject(PropertyValueTypes.Container, true, "User") { mName = "UserList" }, -1);
            AddSub(new PropertyObject(PropertyValueTypes.Container, true, "User") { mName = "UserGroupList" }, -1);
        }

        // The file's first and second properties, whatever name a view gives them.
        public PropertyObject UserList => mSubs.Count > 0 ? mSubs[0] : null;
        public PropertyObject UserGroupList => mSubs.Count > 1 ? mSubs[1] : null;
    }
}
