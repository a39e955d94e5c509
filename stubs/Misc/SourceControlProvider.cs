// Stand-in for the source control provider (a host program): keeps each file's state in its workspace object's status,
// makes a checked-in file read-only, and keeps the checked-in copy that an undone check out puts back.
using System;
using System.Collections.Generic;
using System.IO;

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

        // The version of each file last put under source control or checked in, by path.
        private static readonly Dictionary<string, byte[]> sCheckedInContents = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static bool Add(WorkspaceObject obj)
        {
            string path = obj.GetAbsolutePath();
            if (obj.SourceControlStatus != 0 || !File.Exists(path))
                return false;
            SetReadOnly(path, true);
            obj.SourceControlStatus = ControlledFlag;
            sCheckedInContents[path] = File.ReadAllBytes(path);
            return true;
        }

        public static bool Remove(WorkspaceObject obj)
        {
            if (obj.SourceControlStatus == 0)
                return false;
            SetReadOnly(obj.GetAbsolutePath(), false);
            obj.SourceControlStatus = 0;
            return true;
        }

        public static bool CheckOut(WorkspaceObject obj)
        {
            int status = obj.SourceControlStatus;
            if (status == 0 || (status & CheckedOutFlag) != 0)
                return false;
            SetReadOnly(obj.GetAbsolutePath(), false);
            obj.SourceControlStatus = status | CheckedOutFlag | LocalCopyCheckedOutFlag;
            return true;
        }

        // Checks the file in, or with undo puts the checked-in version back on disk.
        public static bool CheckIn(WorkspaceObject obj, bool undo)
        {
            string path = obj.GetAbsolutePath();
            int status = obj.SourceControlStatus;
            if ((status & CheckedOutFlag) == 0)
                return false;
            byte[] checkedIn;
            if (undo && sCheckedInContents.TryGetValue(path, out checkedIn))
                File.WriteAllBytes(path, checkedIn);
            else if (File.Exists(path))
                sCheckedInContents[path] = File.ReadAllBytes(path);
            SetReadOnly(path, true);
            obj.SourceControlStatus = (status & ~(CheckedOutFlag | LocalCopyCheckedOutFlag)) | ControlledFlag;
            return true;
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
