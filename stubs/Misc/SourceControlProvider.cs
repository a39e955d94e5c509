// Stand-in for the source control provider (a host program): keeps each file's state, versions and history by path (a
// workspace object shows its file's state), makes a checked-in file read-only, and hands differences to the file differ.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public static class SourceControlProvider
    {
        private static int CheckedOutFlag => (int)OutOfSCStatusFlags.scOutUserHasCheckedOutFile;
        private static int LocalCopyCheckedOutFlag => (int)OutOfSCStatusFlags.scOutLocalCopyCheckedOut;

        // The status bit that marks an object as under source control: the lowest bit that the checkout flags do not use.
        private static int ControlledFlag
        {
            get
            {
                int used = CheckedOutFlag | LocalCopyCheckedOutFlag, bit = 1;
                while ((used & bit) != 0)
                    bit <<= 1;
                return bit;
            }
        }

        // Each file's state, the version last put under source control or checked in, and its history, by path.
        private static readonly Dictionary<string, int> sStatus = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, byte[]> sCheckedInContents = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, List<string>> sHistory = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public static int GetStatus(string path)
        {
            int status;
            return sStatus.TryGetValue(path ?? "", out status) ? status : 0;
        }

        public static string[] GetHistory(string path)
        {
            List<string> history;
            return sHistory.TryGetValue(path ?? "", out history) ? history.ToArray() : new string[0];
        }

        // The commands on a workspace object act on its file; the object then shows the file's state.
        public static bool Add(WorkspaceObject obj) => Sync(obj, Add(obj.GetAbsolutePath()));
        public static bool Remove(WorkspaceObject obj) => Sync(obj, Remove(obj.GetAbsolutePath()));
        public static bool CheckOut(WorkspaceObject obj) => Sync(obj, CheckOut(obj.GetAbsolutePath()));
        public static bool CheckIn(WorkspaceObject obj, bool undo) => Sync(obj, CheckIn(obj.GetAbsolutePath(), undo));
        public static bool GetLatestVersion(WorkspaceObject obj) => Sync(obj, GetLatestVersion(obj.GetAbsolutePath()));

        private static bool Sync(WorkspaceObject obj, bool done)
        {
            obj.SourceControlStatus = GetStatus(obj.GetAbsolutePath());
            return done;
        }

        public static bool Add(string path)
        {
            if (GetStatus(path) != 0 || !File.Exists(path))
                return false;
            SetReadOnly(path, true);
            sStatus[path] = ControlledFlag;
            NewVersion(path, "added");
            return true;
        }

        public static bool Remove(string path)
        {
            if (!sStatus.Remove(path ?? ""))
                return false;
            SetReadOnly(path, false);
            return true;
        }

        public static bool CheckOut(string path)
        {
            int status = GetStatus(path);
            if (status == 0 || (status & CheckedOutFlag) != 0)
                return false;
            SetReadOnly(path, false);
            sStatus[path] = status | CheckedOutFlag | LocalCopyCheckedOutFlag;
            return true;
        }

        // Checks the file in, or with undo puts the checked-in version back on disk.
        public static bool CheckIn(string path, bool undo)
        {
            int status = GetStatus(path);
            if ((status & CheckedOutFlag) == 0)
                return false;
            byte[] checkedIn;
            if (undo && sCheckedInContents.TryGetValue(path, out checkedIn))
                File.WriteAllBytes(path, checkedIn);
            else if (!undo && File.Exists(path))
                NewVersion(path, "checked in");
            SetReadOnly(path, true);
            sStatus[path] = (status & ~(CheckedOutFlag | LocalCopyCheckedOutFlag)) | ControlledFlag;
            return true;
        }

        // Writes the checked-in version over the working copy of a file that is not checked out (a checked-out file
        // keeps the user's changes).
        public static bool GetLatestVersion(string path)
        {
            int status = GetStatus(path);
            byte[] checkedIn;
            if (status == 0 || (status & CheckedOutFlag) != 0 || !sCheckedInContents.TryGetValue(path, out checkedIn))
                return false;
            SetReadOnly(path, false);
            File.WriteAllBytes(path, checkedIn);
            SetReadOnly(path, true);
            return true;
        }

        // Keeps the file's content as its newest version and lists it in the file's history.
        private static void NewVersion(string path, string action)
        {
            sCheckedInContents[path] = File.ReadAllBytes(path);
            List<string> history;
            if (!sHistory.TryGetValue(path, out history))
                sHistory[path] = history = new List<string>();
            history.Add("Version " + (history.Count + 1) + ": " + action + " by " + Environment.UserName + " at " + DateTime.Now);
        }

        // Hands a copy of the checked-in version and the working file to the file differ in the engine's Bin folder.
        public static bool ShowDifferences(string path)
        {
            byte[] checkedIn;
            if (GetStatus(path) == 0 || !sCheckedInContents.TryGetValue(path, out checkedIn))
                return false;
            string copy = Path.GetTempFileName();
            File.WriteAllBytes(copy, checkedIn);
            string differ = Path.Combine(Engine.Current.GetTestStandPath(TestStandPaths.Application), FileDiffer.FileDifferProgram.ProgramName);
            Process.Start(differ, "\"" + copy + "\" \"" + path + "\"");
            return true;
        }

        // The provider's options window for a workspace: the workspace and how many files the provider keeps.
        public static void ShowOptions(string workspacePath)
        {
            MessageBox.Show(workspacePath + "\n" + sStatus.Count + " files under source control", "Source Control Options");
        }

        // The provider's own program: a window that lists each file it keeps, its state and its number of versions.
        public static void Run()
        {
            var list = new ListBox { Dock = DockStyle.Fill };
            foreach (KeyValuePair<string, int> file in sStatus)
                list.Items.Add(file.Key + ": " + ((file.Value & CheckedOutFlag) != 0 ? "checked out" : "checked in") + ", " + GetHistory(file.Key).Length + " versions");
            var window = new Form { Name = "SourceControlProvider", Text = "Source Control" };
            window.Controls.Add(list);
            window.Show();
        }

        private static void SetReadOnly(string path, bool readOnly)
        {
            if (!File.Exists(path))
                return;
            FileAttributes attributes = File.GetAttributes(path);
            File.SetAttributes(path, readOnly ? (attributes | FileAttributes.ReadOnly) : (attributes & ~FileAttributes.ReadOnly));
        }
    }
}
