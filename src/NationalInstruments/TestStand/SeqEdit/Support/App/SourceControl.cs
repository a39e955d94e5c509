// The editor's source control layer: reads the engine's source control status of workspace objects and hands the source control commands to the provider.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// The source control commands. The files spell each command several ways; each spelling of
    /// one command has the same value.
    /// </summary>
    public enum SourceControlCommands
    {
        /// <summary>
        /// Values run from 1 to 10. The switches below use one name per value; naming a second
        /// spelling of a value already listed would be a duplicate case.
        /// </summary>
        SCCAddFile = 1,
        SC_ADD_TO_SOURCE_CONTROL = 1,
        StandardCmd_Add = 1,

        SCCRemoveFromSC = 2,
        SC_REMOVE_FROM_SOURCE_CONTROL = 2,
        StandardCmd_Remove = 2,

        SCCGetLatestVersion = 3,
        SC_GET_LATEST_VERSION = 3,
        StandardCmd_GetLatest = 3,

        SCCCheckOut = 4,
        SC_CHECK_OUT = 4,
        StandardCmd_CheckOut = 4,
        SourceControlCommands_CheckOut = 4,

        SCCCheckIn = 5,
        SC_CHECK_IN = 5,
        StandardCmd_CheckIn = 5,

        SCCUndoCheckOut = 6,
        SC_UNDO_CHECK_OUT = 6,
        StandardCmd_UndoCheckout = 6,

        SCCDisplayHistory = 7,
        SC_SHOW_HISTORY = 7,
        StandardCmd_ShowHistory = 7,

        SCCShowDifferences = 8,
        SC_SHOW_DIFFERENCES = 8,
        StandardCmd_ShowDifferences = 8,

        SC_PROPERTIES = 9,
        StandardCmd_ShowProperties = 9,

        SC_PROVIDER_OPTIONS = 10
    }

    /// <summary>
    /// Source control over the status the engine keeps for each workspace object. A file under
    /// source control is read-only while it is checked in and writable while the user has it
    /// checked out.
    /// </summary>
    public static class SourceControl
    {
        /// <summary>
        /// The category of every output message posted by DisplaySCCMessagesInOutputWindow.
        /// </summary>
        private const string kMessageCategory = "Source Control";

        /// <summary>
        /// The status bit that marks a file the current user has checked out; all other status bits
        /// only count toward being under source control.
        /// </summary>
        private static int CheckedOutFlag
        {
            get { return (int)OutOfSCStatusFlags.scOutUserHasCheckedOutFile; }
        }

        #region Status

        /// <summary>
        /// Every workspace object except a folder stands for a file.
        /// </summary>
        public static bool ObjectHasFile(WorkspaceObject obj)
        {
            return obj != null && (WorkspaceObjectTypes)obj.ObjectType != WorkspaceObjectTypes.wsFolder;
        }

        public static bool ObjectIsContainer(WorkspaceObject obj)
        {
            if (obj == null)
            {
                return false;
            }
            WorkspaceObjectTypes type = (WorkspaceObjectTypes)obj.ObjectType;
            // A folder is a container without a file; a workspace or project is both a container
            // and a file.
            return type == WorkspaceObjectTypes.wsWorkspace || type == WorkspaceObjectTypes.wsProject || type == WorkspaceObjectTypes.wsFolder;
        }

        public static bool IsObjectInSC(WorkspaceObject obj)
        {
            // Any nonzero status, whatever its bits, means the object is under source control.
            return ObjectHasFile(obj) && obj.SourceControlStatus != 0;
        }

        public static bool IsObjectCheckedOut(WorkspaceObject obj)
        {
            // Both this and IsObjectCheckedIn require source control, so for an object outside it
            // both are false.
            return IsObjectInSC(obj) && (obj.SourceControlStatus & CheckedOutFlag) != 0;
        }

        public static bool IsObjectCheckedIn(WorkspaceObject obj)
        {
            return IsObjectInSC(obj) && (obj.SourceControlStatus & CheckedOutFlag) == 0;
        }

        #endregion

        #region Editing files

        /// <summary>
        /// Whether the file of the holder shows as editable: it is writable, read-only files may be
        /// edited, or it is checked in and will be checked out on the first edit.
        /// </summary>
        public static bool ShowFileAsEditable(ITSApplication app, ITSFileHolder fileHolder)
        {
            // A null holder, a writable file, or a setting that allows editing read-only files all
            // show as editable without consulting source control.
            if (fileHolder == null || !fileHolder.IsReadOnly || app.AllowEditingOfReadOnlyFiles)
            {
                return true;
            }
            WorkspaceObject obj = FindWorkspaceObject(app, fileHolder.FilePath);
            // A read-only file outside the workspace, not checked in, or without checkout on edit
            // shows as not editable.
            return obj != null && IsObjectCheckedIn(obj) && CanCheckOutWhenEdited(app);
        }

        /// <summary>
        /// Before the first edit of a read-only file that is checked in, asks the user to check it
        /// out. True when the file may be edited now.
        /// </summary>
        public static bool CheckOutFileForEditingIfNeeded(ITSApplication app, ITSFileHolder fileHolder)
        {
            if (fileHolder == null || !fileHolder.IsReadOnly)
            {
                return true;
            }
            WorkspaceObject obj = FindWorkspaceObject(app, fileHolder.FilePath);
            // Without any of these, or after an earlier decline, no prompt is shown and only
            // AllowEditingOfReadOnlyFiles decides.
            if (obj == null || !IsObjectCheckedIn(obj) || !CanCheckOutWhenEdited(app) || !fileHolder.PromptForCheckout)
            {
                return app.AllowEditingOfReadOnlyFiles;
            }

            // The prompt shows the file's path on its own line above the resource text.
            string message = fileHolder.FilePath + "\n" + MiscUtil.RString(app.Engine, "SEQEDIT_DIALOGS", "CHECKOUT_FILE_BEFORE_EDITING");
            DialogResult answer = MessageBox.Show(app.TopLevelForm, message, app.MessageBoxCaption, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (answer != DialogResult.Yes)
            {
                // The user is not asked again for this file.
                fileHolder.PromptForCheckout = false;
                return app.AllowEditingOfReadOnlyFiles;
            }

            bool reloaded;
            // A failed checkout returns false even when read-only files may be edited.
            if (!DoSCCOperation(app, SourceControlCommands.SCCCheckOut, 1, obj, out reloaded))
            {
                return false;
            }
            // The workspace view is refreshed first so it shows the new status whatever the result
            // below.
            app.RefreshWorkspaceView(true);
            // Both the engine's checked-out bit and the writable disk file are required; a
            // checkout that leaves the file read-only returns false.
            return IsObjectCheckedOut(obj) && !fileHolder.IsReadOnly;
        }

        private static bool CanCheckOutWhenEdited(ITSApplication app)
        {
            // Needs both the user's privilege and the engine's checkout-on-edit setting.
            return app.Engine.CurrentUserHasPrivilege("UseSourceControl") && app.Engine.CheckOutFilesWhenEdited;
        }

        private static WorkspaceFile GetWorkspaceFile(ITSApplication app)
        {
            ITSFileHolder workspaceHolder = app.WorkspaceFileHolder;
            // The cast through object with as gives null when the holder's file is not a
            // WorkspaceFile, so this method never throws on another file type.
            return (workspaceHolder == null) ? null : (object)workspaceHolder.FileObject as WorkspaceFile;
        }

        /// <summary>
        /// Source control works only while the open workspace is connected to a provider.
        /// </summary>
        private static bool IsConnectedToProvider(ITSApplication app)
        {
            WorkspaceFile workspaceFile = GetWorkspaceFile(app);
            return workspaceFile != null && workspaceFile.IsConnectedToSCProvider;
        }

        /// <summary>
        /// Null for an empty path or when no workspace is open; otherwise the workspace file's own
        /// lookup decides.
        /// </summary>
        private static WorkspaceObject FindWorkspaceObject(ITSApplication app, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            WorkspaceFile workspaceFile = GetWorkspaceFile(app);
            return (workspaceFile == null) ? null : workspaceFile.FindWorkspaceObject(path);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Whether the command applies to at least one of the objects.
        /// </summary>
        public static bool EnableSCCOperation(ITSApplication app, SourceControlCommands command, int options, IEnumerable<WorkspaceObject> objects)
        {
            // True as soon as one object qualifies; a null or empty collection gives false.
            if (objects == null)
            {
                return false;
            }
            foreach (WorkspaceObject obj in objects)
            {
                if (EnableSCCOperation(app, command, options, obj))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool EnableSCCOperation(ITSApplication app, SourceControlCommands command, int options, WorkspaceObject obj)
        {
            // Without an object, a connected provider or the source control privilege every
            // command is disabled, provider options included.
            if (obj == null || !IsConnectedToProvider(app) || !app.Engine.CurrentUserHasPrivilege("UseSourceControl"))
            {
                return false;
            }
            switch (command)
            {
                case SourceControlCommands.SCCAddFile:
                    return ObjectHasFile(obj) && !IsObjectInSC(obj);
                case SourceControlCommands.SCCCheckOut:
                    return IsObjectCheckedIn(obj);
                case SourceControlCommands.SCCCheckIn:
                case SourceControlCommands.SCCUndoCheckOut:
                    return IsObjectCheckedOut(obj);
                case SourceControlCommands.SC_PROVIDER_OPTIONS:
                    return true;
                // Get latest, remove, history, differences and properties need only an object
                // under source control.
                default:
                    return IsObjectInSC(obj);
            }
        }

        public static bool DoSCCOperation(ITSApplication app, SourceControlCommands command, int options, IEnumerable<WorkspaceObject> objects)
        {
            // Every object is tried even after a failure; &= makes one failure give false. Each
            // object's reloaded flag is dropped, and a null or empty collection gives true.
            bool succeeded = true;
            bool reloaded;
            if (objects != null)
            {
                foreach (WorkspaceObject obj in objects)
                {
                    succeeded &= DoSCCOperation(app, command, options, obj, out reloaded);
                }
            }
            return succeeded;
        }

        public static bool DoSCCOperation(ITSApplication app, SourceControlCommands command, int options, WorkspaceObject obj)
        {
            bool reloaded;
            return DoSCCOperation(app, command, options, obj, out reloaded);
        }

        /// <summary>
        /// Performs the command on the object (and on what a container holds, for the commands that
        /// change files). reloaded reports whether the file on disk was replaced, which the
        /// engine's copy then no longer matches.
        /// </summary>
        public static bool DoSCCOperation(ITSApplication app, SourceControlCommands command, int options, WorkspaceObject obj, out bool reloaded)
        {
            reloaded = false;
            if (obj == null)
            {
                return false;
            }
            // Without a provider the reason goes to the output pane rather than to a dialog.
            if (!IsConnectedToProvider(app))
            {
                DisplaySCCMessagesInOutputWindow(app, MiscUtil.RString(app.Engine, "SEQEDIT_MISC", "SCC_NO_PROVIDER"));
                return false;
            }
            List<string> messages = new List<string>();
            bool succeeded;
            switch (command)
            {
                case SourceControlCommands.SCCShowDifferences:
                    succeeded = SourceControlProvider.ShowDifferences(obj.GetAbsolutePath());
                    break;
                case SourceControlCommands.SC_PROVIDER_OPTIONS:
                    // GetWorkspaceFile is not null here, since IsConnectedToProvider already
                    // required a workspace file.
                    SourceControlProvider.ShowOptions(GetWorkspaceFile(app).Path);
                    succeeded = true;
                    break;
                case SourceControlCommands.SCCDisplayHistory:
                case SourceControlCommands.SC_PROPERTIES:
                    ShowStatus(app, command, obj);
                    succeeded = true;
                    break;
                default:
                    succeeded = ApplyToTree(command, obj, messages);
                    // Undoing a check out puts the checked-in version back on disk.
                    reloaded = succeeded && command == SourceControlCommands.SCCUndoCheckOut;
                    break;
            }
            DisplaySCCMessagesInOutputWindow(app, messages);
            return succeeded;
        }

        /// <summary>
        /// For a project holding two files under source control, one untracked file and a folder, a
        /// checkout applies to the project's file and the two tracked files; the untracked file and
        /// the folder are skipped.
        /// </summary>
        private static bool ApplyToTree(SourceControlCommands command, WorkspaceObject obj, List<string> messages)
        {
            bool succeeded = true;
            if (ObjectHasFile(obj))
            {
                succeeded = Apply(command, obj, messages);
            }
            // Only direct children are visited, and folders among them have no file, so their
            // contents are not reached. Add never descends, since the children it would reach are
            // already under source control.
            if (ObjectIsContainer(obj) && command != SourceControlCommands.SCCAddFile)
            {
                for (int i = 0, n = obj.NumContainedObjects; i < n; i++)
                {
                    WorkspaceObject child = obj.GetContainedObject(i);
                    if (ObjectHasFile(child) && IsObjectInSC(child))
                    {
                        succeeded &= Apply(command, child, messages);
                    }
                }
            }
            return succeeded;
        }

        // The provider performs the command on the object's file.
        private static bool Apply(SourceControlCommands command, WorkspaceObject obj, List<string> messages)
        {
            bool done;
            switch (command)
            {
                case SourceControlCommands.SCCAddFile:
                    done = SourceControlProvider.Add(obj);
                    break;
                case SourceControlCommands.SCCRemoveFromSC:
                    done = SourceControlProvider.Remove(obj);
                    break;
                case SourceControlCommands.SCCCheckOut:
                    done = SourceControlProvider.CheckOut(obj);
                    break;
                case SourceControlCommands.SCCCheckIn:
                case SourceControlCommands.SCCUndoCheckOut:
                    // Check-in and undo checkout share one provider call, the flag telling them
                    // apart.
                    done = SourceControlProvider.CheckIn(obj, command == SourceControlCommands.SCCUndoCheckOut);
                    break;
                case SourceControlCommands.SCCGetLatestVersion:
                    done = SourceControlProvider.GetLatestVersion(obj);
                    break;
                // Values outside the commands above give false with no message.
                default:
                    return false;
            }
            if (done)
            {
                // Only successful operations add a message. The enum gives one value several
                // names, and .NET does not fix which of them ToString returns.
                messages.Add(command.ToString() + ": " + obj.GetAbsolutePath());
            }
            return done;
        }

        private static void ShowStatus(ITSApplication app, SourceControlCommands command, WorkspaceObject obj)
        {
            string state;
            if (!IsObjectInSC(obj))
            {
                state = MiscUtil.RString(app.Engine, "SEQEDIT_MISC", "SCC_NOT_UNDER_SOURCE_CONTROL");
            }
            else if (IsObjectCheckedOut(obj))
            {
                state = MiscUtil.RString(app.Engine, "SEQEDIT_MISC", "SCC_CHECKED_OUT");
            }
            else
            {
                state = MiscUtil.RString(app.Engine, "SEQEDIT_MISC", "SCC_CHECKED_IN");
            }
            string text = obj.GetAbsolutePath() + "\n" + state;
            if (command == SourceControlCommands.SCCDisplayHistory)
            {
                // History adds the provider's lines below the status, one per line.
                text += "\n" + string.Join("\n", SourceControlProvider.GetHistory(obj.GetAbsolutePath()));
            }
            MessageBox.Show(app.TopLevelForm, text, app.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Messages

        /// <summary>
        /// Posts the source control messages (a string of lines or a collection of them) to the
        /// output pane.
        /// </summary>
        public static void DisplaySCCMessagesInOutputWindow(ITSApplication app, object messages)
        {
            // A null argument posts nothing.
            if (messages == null)
            {
                return;
            }
            string text = messages as string;
            // A string is split on CR and LF with empty parts dropped, so "a\r\nb" posts "a" and
            // "b"; testing for a string first keeps it from being walked character by character as
            // an IEnumerable.
            IEnumerable lines = (text != null) ? text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) : messages as IEnumerable;
            if (lines == null)
            {
                // Any other object becomes a single message through its ToString.
                lines = new object[] { messages };
            }
            foreach (object line in lines)
            {
                string message = (line == null) ? string.Empty : line.ToString();
                // Null and empty entries are skipped, so an empty list posts nothing.
                if (message.Length > 0)
                {
                    // Each line is posted as its own information message.
                    app.Engine.NewOutputMessage(message, kMessageCategory, OutputMessageSeverityTypes.OutputMsgSev_Information).Post();
                }
            }
        }

        #endregion
    }
}
