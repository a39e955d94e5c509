using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
    /// <summary>
    /// Holder for a running execution: it has no file object and never writes, saves or reloads, so
    /// those members return fixed values.
    /// </summary>
    class ExecutionFileHolder : FileHolderBase
    {
        public ExecutionFileHolder(ExecutionDocument doc)
            : base(MainForm.GetMainForm(), doc)
        {
        }

        /// <summary>
        /// Null because an execution is not backed by a PropertyObjectFile; callers must handle a
        /// null file object.
        /// </summary>
        public override PropertyObjectFile FileObject => null;

        public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
        {
            // The out parameter must be assigned; false reports no cancellation, and the false
            // result reports that nothing was written.
            userCancelled = false;
            return false;
        }

        public override bool CurrentUserHasEditPrivilege
        {
            get
            {
                // The user does not have to be running under a privilege group to edit runtime variables.
                // However, a user's modification of runtime variables is only persisted until the end of execution.
                // If the runtime variable modifications are being tracked in a report (because the Attach to ActiveX Results event is enabled
                // in the current execution reports configuration) the modifications will appear in the report.
                return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditRuntimeVariables");
            }
        }

        public override bool CurrentUserHasSavePrivilege
        {
            get
            {
                // This privilege does not apply.
                return false;
            }
        }

        /// <summary>
        /// Always false, since there is no disk file to compare against or reload.
        /// </summary>
        public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
        {
            return false;
        }
    }
}
