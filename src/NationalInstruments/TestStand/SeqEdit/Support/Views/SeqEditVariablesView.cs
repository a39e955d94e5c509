// The editor's variables view: a variables view control bound to the editor's application and file holder, so edits ask the
// file holder for permission, mark the file modified and refresh the other views that show the file.
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class SeqEditVariablesView : VariablesViewNet
    {
        private readonly ITSApplication mApp;
        private ITSFileHolder mFileHolder;

        public SeqEditVariablesView(VariablesViewColumn[] columns, ITSApplication app, PropertyObject root, ITSFileHolder fileHolder)
            : base(columns, app != null ? app.Engine : null, null)
        {
            mApp = app;
            mFileHolder = fileHolder;
            CanEditFile += SeqEditVariablesView_CanEditFile;
            EditingFile += SeqEditVariablesView_EditingFile;
            FileEdited += SeqEditVariablesView_FileEdited;
            mWndPropertyPanel.GotFocus += (s, e) => UpdateSelectedPropertyObjectOnManagers(false);
            if (root != null)
                SetRoot(root);
        }

        public ITSApplication Application
        {
            get { return mApp; }
        }

        // The holder of the file the view edits; null for views over objects that belong to no file.
        public ITSFileHolder FileHolder
        {
            get { return mFileHolder; }
            set { mFileHolder = value; }
        }

        public override PropertyObjectFile File
        {
            get { return mFileHolder != null && mFileHolder.FileObject != null ? mFileHolder.FileObject : base.File; }
        }

        // The steps selected in the document the view belongs to (the step's custom properties view and the sequence file view).
        public StepCollection SelectedSteps { get; set; }

        public int NumberSelectedSteps
        {
            get { return SelectedSteps != null ? SelectedSteps.Count : 0; }
        }

        public ApplicationMgr ApplicationMgr { get; set; }

        public SequenceFileViewMgr SequenceFileViewMgr { get; set; }

        // Tells the application manager which file the view works on, so its commands act on it; unless forced, only while the view has focus.
        public void UpdateSelectedPropertyObjectOnManagers(bool force)
        {
            if (!force && !ContainsFocus)
                return;
            PropertyObjectFile file = File;
            if (file == null)
                return;
            if (ApplicationMgr != null)
                ApplicationMgr.SelectedPropertyObjectFile = file;
        }

        // The sequence context the view's expressions are checked against (for example a rename's references).
        public SequenceContext GetSequenceContext(PropertyObject propertyObject)
        {
            return GetSequenceContextCore();
        }

        protected virtual SequenceContext GetSequenceContextCore()
        {
            return SelectedSteps != null && SelectedSteps.EditManager != null ? SelectedSteps.EditManager.EditContext : null;
        }

        // ---- the editing events, answered by the file holder and the application

        protected virtual void SeqEditVariablesView_CanEditFile(EditingFileEventArgs e)
        {
            if (mFileHolder != null && e.File == mFileHolder.FileObject && !mFileHolder.CanEdit(false))
                e.AllowEdit = false;
        }

        protected virtual void SeqEditVariablesView_EditingFile(EditingFileEventArgs e)
        {
            if (e.AllowEdit && mFileHolder != null && e.File == mFileHolder.FileObject && !mFileHolder.PrepareToEdit(false))
                e.AllowEdit = false;
        }

        protected virtual void SeqEditVariablesView_FileEdited(FileEditedEventArgs e)
        {
            RefreshInfoFlags flags = e.ValuesOnly ? RefreshInfoFlags.ValueRefresh : RefreshInfoFlags.StructureOrChildChanged;
            if (mApp != null && e.File != null)
                mApp.RefreshViewsWithThisFile(e.File, this, flags);
            else if (mFileHolder != null)
                mFileHolder.RefreshViews(this, flags);
        }
    }
}
