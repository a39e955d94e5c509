// The step settings' file path box: an editable list of recent and related files with a browse button, bound to a path property, resolving the path the way the engine finds files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support.UI;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class PathControl : UserControl, IPropertyBindable, IUndoControl, ICommittingControl
    {
        public delegate void AbsolutePathChangedDelegate();
        public delegate void UnderlyingFileUpdatedDelegate();
        public delegate void UpdateErrorProviderDelegate(ref string errorProviderMessage);
        public delegate void BrowseForFileDelegate(ref bool cancel);

        // What the browse dialog shows.
        public class FileDialogSettings
        {
            public string Title { get; set; }
            public string Filter { get; set; }
            public string DefaultExt { get; set; }
            public bool FileMustExist { get; set; }
        }

        /// <summary>
        /// Recent-path lists are static, so every PathControl in the process shares them; the key
        /// is matched case-insensitively, so "Modules" and "modules" name the same list, and a
        /// key's list is kept for the life of the process once created.
        /// </summary>
        private static readonly Dictionary<string, ArrayList> sMRULists = new Dictionary<string, ArrayList>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This key is used instead of MRULookupString whenever UseProcessModelMRUList is set, so
        /// all controls with that flag share one list.
        /// </summary>
        private const string ProcessModelMRUKey = "_ProcessModelMRUList";
        /// <summary>
        /// The cap is applied in OnComboBoxCommitted, which drops entries from the end of the list.
        /// </summary>
        private const int MaxMRUEntries = 10;

        private readonly PropertyBinding mBinding;
        private readonly TSComboBox mComboBox;
        private readonly Button mBrowseButton;
        private readonly ToolTip mToolTip = new ToolTip();
        private readonly ErrorProvider mErrorProvider = new ErrorProvider();
        private readonly FileDialogSettings mFileDialogOptions = new FileDialogSettings();
        /// <summary>
        /// The watcher stays switched off until WatchFile finds an existing file and a listener on
        /// UnderlyingFileUpdated.
        /// </summary>
        private readonly FileSystemWatcher mWatcher = new FileSystemWatcher();
        /// <summary>
        /// Holds "" when the text is empty or nothing could be resolved; ResolvePath compares new
        /// values to it case-insensitively to decide whether to raise AbsolutePathChanged.
        /// </summary>
        private string mAbsolutePath = "";
        private string mMRULookupString = "";
        private bool mEnableErrorProvider = true;
        private bool mReadOnly;

        public PathControl()
        {
            mBinding = new PropertyBinding(this);
            mComboBox = new TSComboBox();
            mComboBox.Dock = DockStyle.Fill;
            mComboBox.CommittedValue += OnComboBoxCommitted;
            mBrowseButton = new Button();
            mBrowseButton.Text = "...";
            mBrowseButton.Dock = DockStyle.Right;
            mBrowseButton.Width = 24;
            // The bool that Browse returns is discarded here.
            mBrowseButton.Click += delegate { Browse(); };
            // The lock is needed because the list is static and is also read by
            // UpdateOnSearchDirectoriesChange. The static field is set up before any constructor
            // runs, so it is never null here even though it is declared later. A weak reference
            // lets a control be collected while it is still listed.
            lock (sInstances)
            {
                sInstances.Add(new WeakReference(this));
            }
            Controls.Add(mComboBox);
            Controls.Add(mBrowseButton);
            Height = 21;
            mErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            mWatcher.EnableRaisingEvents = false;
            mWatcher.Changed += OnWatchedFileChanged;
            // These assignments give the two auto-properties the values their DefaultValue
            // attributes state.
            AddWorkspaceFiles = false;
            WorkspaceFilter = "";
        }

        public event EventHandler CommittedValue;
        public event CancelEventHandler CommittingValue;
        public event AbsolutePathChangedDelegate AbsolutePathChanged;
        public event UnderlyingFileUpdatedDelegate UnderlyingFileUpdated;
        public event UpdateErrorProviderDelegate UpdateErrorProvider;

        // Raised before the browse dialog; a handler that browses itself sets cancel.
        public event BrowseForFileDelegate BrowseForFile;

        /// <summary>
        /// Dead references are pruned only in UpdateOnSearchDirectoriesChange, so the list grows
        /// until that is called.
        /// </summary>
        private static readonly List<WeakReference> sInstances = new List<WeakReference>();

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPropertySpecifier PropertySpecifier
        {
            get { return mBinding.Specifier; }
            set { mBinding.Specifier = value; }
        }

        [Browsable(false)]
        public IPropertySource PropertySource
        {
            get { return mBinding.Source; }
        }

        [DefaultValue("")]
        public string CommandDescription
        {
            get { return mBinding.CommandDescription; }
            set { mBinding.CommandDescription = value; }
        }

        public Control Label
        {
            get { return mBinding.Label; }
            set { mBinding.Label = value; }
        }

        [DefaultValue(true)]
        public bool HighlightNonDefaultValues
        {
            get { return mBinding.HighlightNonDefaultValues; }
            set { mBinding.HighlightNonDefaultValues = value; }
        }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                // RefreshControlValue later recomputes Enabled from both this flag and the
                // binding's editable state, so setting it false does not enable a box the binding
                // marked as not editable.
                mReadOnly = value;
                mBinding.ReadOnly = value;
                mBrowseButton.Enabled = !value;
                mComboBox.Enabled = !value;
            }
        }

        // Whether only the browse button, not typing, may change the path.
        [DefaultValue(false)]
        public bool ComboBoxReadOnly
        {
            get { return mComboBox.ReadOnly; }
            set { mComboBox.ReadOnly = value; }
        }

        [Browsable(false)]
        public TSComboBox ComboBox
        {
            get { return mComboBox; }
        }

        [Browsable(false)]
        public FileDialogSettings FileDialogOptions
        {
            get { return mFileDialogOptions; }
        }

        public string BrowseButtonToolTip
        {
            get { return mToolTip.GetToolTip(mBrowseButton); }
            set { mToolTip.SetToolTip(mBrowseButton, value); }
        }

        // The file that relative paths are taken from.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SequenceFile CurrentSequenceFile { get; set; }

        // Whether the drop-down lists the current sequence file.
        [DefaultValue(false)]
        public bool AddOpenSequenceFiles { get; set; }

        // Whether the drop-down lists the workspace files whose extension WorkspaceFilter names.
        [DefaultValue(false)]
        public bool AddWorkspaceFiles { get; set; }

        // Extensions, separated by commas ("dll, c").
        [DefaultValue("")]
        public string WorkspaceFilter { get; set; }

        [DefaultValue(true)]
        public bool EnableErrorProvider
        {
            get { return mEnableErrorProvider; }
            set
            {
                mEnableErrorProvider = value;
                // The error is re-evaluated at once, so turning the provider off clears an icon
                // that is already showing.
                UpdateError();
            }
        }

        [DefaultValue(false)]
        public bool UseProcessModelMRUList { get; set; }

        // The key of the list of recently used paths.
        [DefaultValue("")]
        public string MRULookupString
        {
            get { return mMRULookupString; }
            // A null value becomes "" so the MRUList lookup never uses a null dictionary key.
            set { mMRULookupString = value ?? ""; }
        }

        [Browsable(false)]
        public ArrayList MRUList
        {
            get
            {
                string key = UseProcessModelMRUList ? ProcessModelMRUKey : mMRULookupString;
                ArrayList list;
                // The list is created on first use and stored, so later calls with the same key
                // return the same ArrayList instance.
                if (!sMRULists.TryGetValue(key, out list))
                {
                    list = new ArrayList();
                    sMRULists[key] = list;
                }
                return list;
            }
        }

        // The path as typed or stored.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string RelativePath
        {
            get { return mComboBox.Text; }
            set
            {
                mComboBox.ShowText(value ?? "");
                // Resolving right after showing the text keeps AbsolutePath, the file watcher and
                // the error icon in step with the new text.
                ResolvePath();
            }
        }

        // The full path of the file the text names, or "" when it cannot be found.
        [Browsable(false)]
        public string AbsolutePath
        {
            get { return mAbsolutePath; }
        }

        [Browsable(false)]
        public bool ContainsValidAbsolutePath
        {
            // This checks the disk on every read; the empty-string guard skips the check when
            // nothing was resolved.
            get { return mAbsolutePath.Length > 0 && File.Exists(mAbsolutePath); }
        }

        // Whether a file is named but cannot be found.
        [Browsable(false)]
        public bool FileNotFound
        {
            // Text made only of whitespace counts as no file named, so it never shows a not-found
            // error.
            get { return RelativePath.Trim().Length > 0 && !ContainsValidAbsolutePath; }
        }

        public bool IsModified
        {
            get { return mComboBox.IsModified; }
        }

        // True when the path is well formed and names a file that exists; info says why not.
        public bool ContainsValidPath(out string info)
        {
            // The checks run in order: empty text, then characters that are not allowed, then
            // whether the file exists. For example, "  " trims to "" and gives "No file is
            // specified.".
            string path = RelativePath.Trim();
            info = "";
            if (path.Length == 0)
            {
                info = "No file is specified.";
                return false;
            }
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                info = "The path contains characters that are not allowed.";
                return false;
            }
            if (!ContainsValidAbsolutePath)
            {
                info = "The file '" + path + "' cannot be found.";
                return false;
            }
            return true;
        }

        public void Initialize(ITranslator translator, ITestStandControlData controlData)
        {
            mBinding.Initialize(translator, controlData);
            mComboBox.Initialize(translator, controlData);
        }

        public void RefreshControlValue()
        {
            bool multiple;
            bool editable;
            // When the binding reports multiple values, the box is left blank rather than showing
            // one of them.
            object value = mBinding.ReadValue(out multiple, out editable);
            FillList();
            mComboBox.ShowText(multiple ? "" : Convert.ToString(value));
            // Both the binding's editable flag and ReadOnly must allow editing before the box and
            // the button are enabled.
            mComboBox.Enabled = editable && !mReadOnly;
            mBrowseButton.Enabled = editable && !mReadOnly;
            mBinding.ApplyEnabled(editable);
            // Resolving last means AbsolutePath and the error reflect the text that was just
            // shown.
            ResolvePath();
        }

        // Finds the files of all path boxes again, as the search directories changed.
        public static void UpdateOnSearchDirectoriesChange()
        {
            // Live controls are copied under the lock and resolved after it is released, so
            // ResolvePath and the events it raises run without holding the lock.
            List<PathControl> controls = new List<PathControl>();
            lock (sInstances)
            {
                sInstances.RemoveAll(delegate(WeakReference reference) { return !reference.IsAlive; });
                foreach (WeakReference reference in sInstances)
                {
                    PathControl control = reference.Target as PathControl;
                    // A control that has been disposed but not yet collected is skipped.
                    if (control != null && !control.IsDisposed)
                    {
                        controls.Add(control);
                    }
                }
            }
            foreach (PathControl control in controls)
            {
                control.ResolvePath();
            }
        }

        // Lets the user pick a file; the choice is stored relative to the current file when it
        // is beside it or below it.
        private bool Browse()
        {
            // A BrowseForFile handler that sets cancel stops the dialog, and Browse returns false.
            bool cancel = false;
            if (BrowseForFile != null)
            {
                BrowseForFile(ref cancel);
            }
            if (cancel)
            {
                return false;
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = mFileDialogOptions.Title ?? "";
                // Trailing '|' characters are removed. An empty filter falls back to a single
                // all-files entry.
                string filter = (mFileDialogOptions.Filter ?? "").TrimEnd('|');
                dialog.Filter = filter.Length > 0 ? filter : "*.*|*.*";
                dialog.DefaultExt = mFileDialogOptions.DefaultExt ?? "";
                dialog.CheckFileExists = mFileDialogOptions.FileMustExist;
                // The dialog opens in the folder of the file currently resolved, if there is one.
                if (mAbsolutePath.Length > 0)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(mAbsolutePath);
                }
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return false;
                }
                // Browse returns whatever SetControlText reports for the chosen path.
                return mComboBox.SetControlText(MakeRelative(dialog.FileName));
            }
        }

        private string MakeRelative(string absolutePath)
        {
            // With no current sequence file, or one that has no path yet, the chosen path is kept
            // absolute.
            string baseFile = (CurrentSequenceFile == null) ? "" : CurrentSequenceFile.Path;
            if (string.IsNullOrEmpty(baseFile))
            {
                return absolutePath;
            }
            // Adding the separator stops a sibling folder from matching. With base
            // "C:\Seq\main.seq", the folder is "C:\Seq\", so "C:\Seq\Code\a.dll" becomes
            // "Code\a.dll", while "C:\SeqOld\b.dll" and "C:\Other\b.dll" stay absolute.
            string folder = Path.GetDirectoryName(Path.GetFullPath(baseFile)) + Path.DirectorySeparatorChar;
            return absolutePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? absolutePath.Substring(folder.Length) : absolutePath;
        }

        private void FillList()
        {
            // Candidates are gathered in this order: recent paths, then the current sequence file,
            // then workspace files. The loop below keeps the first occurrence of each path,
            // ignoring case, and skips empty ones.
            List<string> paths = new List<string>();
            foreach (object entry in MRUList)
            {
                paths.Add(Convert.ToString(entry));
            }
            if (AddOpenSequenceFiles && CurrentSequenceFile != null && !string.IsNullOrEmpty(CurrentSequenceFile.Path))
            {
                paths.Add(CurrentSequenceFile.Path);
            }
            // The engine comes from the control data when Initialize has supplied it, and
            // otherwise from EnumerationInfoHelper; ResolvePath makes the same choice.
            Engine engine = (mBinding.ControlData != null) ? mBinding.ControlData.Engine : EnumerationInfoHelper.Engine;
            if (AddWorkspaceFiles && engine != null && engine.CurrentWorkspaceFile != null && engine.CurrentWorkspaceFile.RootWorkspaceObject != null)
            {
                AddWorkspaceObjectFiles(engine.CurrentWorkspaceFile.RootWorkspaceObject, paths);
            }
            List<TSComboBoxItem> items = new List<TSComboBoxItem>();
            foreach (string path in paths)
            {
                if (path.Length > 0 && !items.Exists(delegate(TSComboBoxItem item) { return string.Equals(item.Text, path, StringComparison.OrdinalIgnoreCase); }))
                {
                    items.Add(new TSComboBoxItem(path, path));
                }
            }
            mComboBox.Initialize(items);
        }

        /// <summary>
        /// Walks the workspace tree depth first, adding each object's path before the paths of the
        /// objects it contains.
        /// </summary>
        private void AddWorkspaceObjectFiles(WorkspaceObject workspaceObject, List<string> paths)
        {
            string path = workspaceObject.Path;
            if (!string.IsNullOrEmpty(path) && MatchesWorkspaceFilter(path))
            {
                paths.Add(path);
            }
            for (int i = 0; i < workspaceObject.NumContainedObjects; i++)
            {
                AddWorkspaceObjectFiles(workspaceObject.GetContainedObject(i), paths);
            }
        }

        private bool MatchesWorkspaceFilter(string path)
        {
            // For example, "C:\a\b.DLL" gives the extension "DLL", which matches the filter "dll,
            // c" because each piece is trimmed and compared without regard to case.
            string extension = Path.GetExtension(path).TrimStart('.');
            foreach (string allowed in (WorkspaceFilter ?? "").Split(','))
            {
                if (string.Equals(allowed.Trim(), extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // Finds the file the way the engine does: beside the current file, then in the search
        // directories.
        private void ResolvePath()
        {
            // A rooted path is taken as it is, without checking that it exists. Otherwise the
            // engine searches with prompts off and without adding a directory to its search list.
            // If that fails, the path is combined with the current file's folder even if no such
            // file exists, and with no current file the result stays "".
            string path = RelativePath.Trim();
            string resolved = "";
            if (path.Length > 0)
            {
                Engine engine = (mBinding.ControlData != null) ? mBinding.ControlData.Engine : EnumerationInfoHelper.Engine;
                string found;
                bool cancelled;
                if (Path.IsPathRooted(path))
                {
                    resolved = path;
                }
                else if (engine != null && engine.FindFile(path, out found, out cancelled, FindFilePromptOptions.FindFile_PromptDisable,
                    FindFileSearchListOptions.FindFile_AddDirToSrchList_No, false, CurrentSequenceFile))
                {
                    resolved = found;
                }
                else if (CurrentSequenceFile != null && !string.IsNullOrEmpty(CurrentSequenceFile.Path))
                {
                    resolved = Path.Combine(Path.GetDirectoryName(CurrentSequenceFile.Path), path);
                }
            }
            // Because the comparison ignores case, a result that differs only in case is stored
            // without raising AbsolutePathChanged.
            bool changed = !string.Equals(resolved, mAbsolutePath, StringComparison.OrdinalIgnoreCase);
            mAbsolutePath = resolved;
            // The watcher and the error are refreshed on every call, not only when the path
            // changed.
            WatchFile();
            UpdateError();
            if (changed && AbsolutePathChanged != null)
            {
                AbsolutePathChanged();
            }
        }

        // Watches the file so that changes to it on disk are reported.
        private void WatchFile()
        {
            // Events are switched off before Path and Filter are changed. Watching starts only if
            // a handler is attached at this moment, so a handler added later gets nothing until
            // the next ResolvePath.
            mWatcher.EnableRaisingEvents = false;
            if (ContainsValidAbsolutePath && UnderlyingFileUpdated != null)
            {
                mWatcher.Path = Path.GetDirectoryName(mAbsolutePath);
                mWatcher.Filter = Path.GetFileName(mAbsolutePath);
                mWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size;
                mWatcher.EnableRaisingEvents = true;
            }
        }

        private void OnWatchedFileChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on a worker thread; BeginInvoke moves the notification to the
            // control's UI thread, and that needs a window handle, so events that come before the
            // handle exists or after disposal are dropped.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    // The handler is checked again because it may have been removed between the
                    // disk change and the queued call.
                    if (UnderlyingFileUpdated != null)
                    {
                        UnderlyingFileUpdated();
                    }
                }));
            }
        }

        private void UpdateError()
        {
            // Handlers of UpdateErrorProvider may replace or clear this message through the ref
            // parameter.
            string message = (mEnableErrorProvider && FileNotFound) ? "The file '" + RelativePath.Trim() + "' cannot be found." : "";
            if (UpdateErrorProvider != null)
            {
                UpdateErrorProvider(ref message);
            }
            // The icon sits beside the browse button, and when the provider is disabled any
            // message a handler set is suppressed as well.
            mErrorProvider.SetError(mBrowseButton, mEnableErrorProvider ? message : "");
        }

        // The inner box holds no specifier; the typed or chosen path is written through this control,
        // so undo names it and its committing listeners can refuse it.
        private void OnComboBoxCommitted(object sender, EventArgs e)
        {
            // When there is a specifier and the commit is refused, the stored value is shown
            // again, and neither the recent-path list nor CommittedValue is touched.
            if (mBinding.Specifier != null && !mBinding.Commit(RelativePath, this, CommittingValue, null))
            {
                RefreshControlValue();
                return;
            }
            ResolvePath();
            if (RelativePath.Trim().Length > 0)
            {
                ArrayList mru = MRUList;
                // Remove followed by Insert moves an existing entry to the front instead of
                // duplicating it. ArrayList.Remove compares case-sensitively, so "a.dll" and
                // "A.dll" are kept as separate entries. When an 11th path is added, the oldest one
                // is dropped.
                mru.Remove(RelativePath);
                mru.Insert(0, RelativePath);
                while (mru.Count > MaxMRUEntries)
                {
                    mru.RemoveAt(mru.Count - 1);
                }
            }
            if (CommittedValue != null)
            {
                CommittedValue(this, EventArgs.Empty);
            }
        }

        public bool CommitIfModified()
        {
            // Delegates to the inner box; a pending edit reaches the bound property through
            // OnComboBoxCommitted.
            return mComboBox.CommitIfModified();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The watcher is disposed along with the tooltip and the error provider, which are
                // not children of this control.
                mWatcher.Dispose();
                mToolTip.Dispose();
                mErrorProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        string IUndoControl.CommandDescription
        {
            get { return mBinding.TranslatedCommandDescription; }
        }

        bool IUndoControl.HasDistinctRedoLocation
        {
            // Undo and redo both return to this same control, as the two location methods below
            // show.
            get { return false; }
        }

        LocationSpec IUndoControl.GetUndoLocation()
        {
            return new LocationSpec(this);
        }

        LocationSpec IUndoControl.GetRedoLocation()
        {
            return new LocationSpec(this);
        }
    }
}
