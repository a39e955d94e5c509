/*
 * Implements the docked workspace pane. It opens, creates and closes a TestStand workspace file
 * and mirrors its tree of workspace objects in an UltraTree, where each node keeps its object in
 * DataKey. Menus, drag and drop, in-place rename and clipboard cut, copy and paste all edit that
 * tree. Tree-side edits go through InsertNodeInParentSorted, which puts an object into the model
 * and its node into the tree at the same sorted index; bulk inserts change only the model and
 * rebuild the tree through RefreshViews. The folder, file, project, rename, move, paste and delete
 * commands call ConfirmWorkspaceOrProjectFileIsCheckedOut before changing anything. Expanded,
 * selected and top nodes and the open document windows are saved to the workspace options file on
 * close and restored after the next open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using Win32Interop;

namespace SeqEdit
{
    /// <summary>
    /// Docked pane control that hosts the workspace tree. It serves the main form's edit commands
    /// through IEditSupport, location navigation through ITSDocument and help lookup through
    /// IHelpSupport.
    /// </summary>
    public class WorkspaceCtrl : MainFormDockedCtrlBase, IEditSupport, ITSDocument, IHelpSupport
    {
        /// <summary>
        /// Payload handed to DoDragDrop. It is a snapshot of the tree's selected nodes taken when
        /// the drag starts, so CanDrop and the drop handler keep working on that list even after
        /// the drop handler clears the selection before moving nodes.
        /// </summary>
        class WSDragDropData
        {
            public List<UltraTreeNode> mSelectedNodes;

            public WSDragDropData(UltraTree treeCtrl)
            {
                mSelectedNodes = new List<UltraTreeNode>();
                foreach (UltraTreeNode node in treeCtrl.SelectedNodes)
                {
                    mSelectedNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Clipboard payload used by copy, paste and copy-by-drag. Each workspace object is held as
        /// a string produced by the engine's SerializeObjects, so the class contains only strings
        /// and can be marked Serializable for the clipboard. UnserializeWorkspaceObjects turns the
        /// strings back into new objects, one per string, in the original order.
        /// </summary>
        [Serializable()]
        class WorkspaceClipboardData
        {
            /// <summary>
            /// One serialized string per copied object. Index i here matches index i in both lists
            /// returned by UnserializeWorkspaceObjects.
            /// </summary>
            List<string> mSerializedWSObjects;

            public WorkspaceClipboardData(List<WorkspaceObject> wsObjs)
            {
                mSerializedWSObjects = new List<string>();
                // Each object is serialized by its own call, as a one-element array with count 1,
                // so that each can later be unserialized on its own and then inserted or skipped
                // independently.
                foreach (WorkspaceObject wsObj in wsObjs)
                {
                    PropertyObject[] ws = new PropertyObject[1];
                    ws[0] = wsObj.AsPropertyObject();
                    mSerializedWSObjects.Add(MainForm.GetTSEngine().SerializeObjects(ws, 1));
                }
            }

            /// <summary>
            /// Rebuilds the objects from the stored strings. typesUsedList receives each object's
            /// type usage list at the same index as the object in the returned list, and
            /// DoPasteInternal relies on that pairing when it registers used types. Type conflicts
            /// are resolved through the engine's dialog (tcShowDialog). Each result is the first
            /// element of its unserialized array; the as-cast gives null if that element is not a
            /// WorkspaceObject.
            /// </summary>
            public List<WorkspaceObject> UnserializeWorkspaceObjects(out List<TypeUsageList> typesUsedList)
            {
                List<WorkspaceObject> list = new List<WorkspaceObject>();
                typesUsedList = new List<TypeUsageList>();
                foreach (string serializedWSObj in mSerializedWSObjects)
                {
                    TypeUsageList typeUsageList;
                    PropertyObject[] ws = MainForm.GetTSEngine().UnserializeObjectsAndTypes(serializedWSObj,
                        out typeUsageList,
                        0,
                        TypeConflictHandlerTypes.tcShowDialog);

                    list.Add(ws[0] as WorkspaceObject);
                    typesUsedList.Add(typeUsageList);
                }
                return list;
            }
        }

        /// <summary>
        /// Context menu built for the most recent popup. PopupContextMenu disposes the previous
        /// menu before it creates the next one, and Dispose releases the last one.
        /// </summary>
        ContextMenu mContextMenu;
        /// <summary>
        /// Holder for the workspace file itself. It is created once in the constructor and reused
        /// across every open and close, unlike the project holders, which are rebuilt.
        /// </summary>
        WorkspaceFileHolder mFileHolder;

        /// <summary>
        /// Counter used to make node keys. Each new node takes the current value as its key text,
        /// and then the counter goes up. ReinitializeTreeCtrlForFile resets it to 0 before each
        /// rebuild, so keys are unique within one build of the tree and any nodes added after it.
        /// </summary>
        int mNewNodeKeyId;
        /// <summary>
        /// Names of the settings kept in the workspace options data (OptionsFile.Data). They hold
        /// the open documents with their window positions, the nested expanded nodes, the selected
        /// node paths and the top visible node path. All four are written when the workspace closes
        /// and read back after it opens.
        /// </summary>
        const string WORKSPACE_OPENED_DOCUMENTS_PROP = "OpenedDocuments_SeqEdit4";
        const string EXPANDED_TREE_ITEMS_PROP = "ExpandedTreeItems_SeqEdit4";
        const string SELECTED_TREE_ITEM_PROP = "SelectedTreeItem_SeqEdit4";
        const string TOP_TREE_ITEM_PROP = "TopTreeItem_SeqEdit4";

        /// <summary>
        /// The open workspace, or null when none is open. Many methods test it first. The tree
        /// control is hidden whenever it is null.
        /// </summary>
        WorkspaceFile mWorkspaceFile;

        UltraTree mWorkspaceTreeCtrl;
        ImageList mWorkspaceImageList;
        IContainer components;

        /// <summary>
        /// Cache behind ProjectFileHolders. It holds one holder per project directly under the root
        /// workspace object and is rebuilt only when the workspace file's id or change count
        /// differs from the two fields below.
        /// </summary>
        List<ProjectFileHolder> mProjectFileHolderList = new List<ProjectFileHolder>();
        /// <summary>
        /// The id and change count the cache was last built for. With no workspace open, the getter
        /// computes id 0 and change count -1. These equal the starting and invalidated values, so
        /// it returns the empty list without recalculating.
        /// </summary>
        int mLastProjectHoldersChangeCount = -1;
        int mLastProjectHoldersFileId;

        /// <summary>
        /// Sets the tree up for in-place label editing, multi-selection and expand-on-double-click.
        /// It then creates the workspace file holder and fills the image list with the fixed icons;
        /// file icons are added later, on demand, by GetFileObjectImage.
        /// </summary>
        public WorkspaceCtrl()
        {
            InitializeComponent();

            mFileHolder = new WorkspaceFileHolder(this);

            mWorkspaceTreeCtrl.Override.LabelEdit = DefaultableBoolean.True;
            // Extended selection lets several nodes be selected at once. The source control, copy,
            // delete and drag commands act on them as a group.
            mWorkspaceTreeCtrl.Override.SelectionType = SelectType.Extended;
            // With ToggleExpansion a double-click expands or collapses a node. The DoubleClick
            // handler also opens sequence files and code modules, or shows properties when ALT is
            // held.
            mWorkspaceTreeCtrl.Override.NodeDoubleClickAction = NodeDoubleClickAction.ToggleExpansion;

            //---------------------------------------------------------------------
            // Initially hide the workspace tree.
            // When a workspace is open, the tree will be shown.
            //---------------------------------------------------------------------
            mWorkspaceTreeCtrl.Hide();

            // Must run after InitializeComponent, which creates mWorkspaceImageList and attaches
            // it to the tree.
            InitImageList();
        }

        /// <summary>
        /// Copies seven shared icons from TSImages into the tree's image list under the same keys.
        /// Each is added only if TSImages has it. When one is missing, later IndexOfKey lookups for
        /// that key return -1, and GetObjectSCCImage passes that -1 on as "no overlay".
        /// </summary>
        protected void InitImageList()
        {
            Image imageToAdd = null;

            // The first five keys are the source control overlays chosen by GetObjectSCCImage and
            // the missing-file icon chosen by GetFileObjectImage. The last two are the closed and
            // opened folder images that UpdateNodeImages sets.
            string ni_SCC_OUT = "NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico";
            imageToAdd = TSImages.ImageList.Images[ni_SCC_OUT];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_SCC_OUT, imageToAdd);
            }

            string ni_SCC_CheckedOut = "NI_SequenceEditor\\Workspace\\ni_SCC_Checked_Out.ico";
            imageToAdd = TSImages.ImageList.Images[ni_SCC_CheckedOut];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_SCC_CheckedOut, imageToAdd);
            }

            string ni_SCC_LockedOtherCheckOut = "NI_SequenceEditor\\Workspace\\ni_SCC_Locked_Other_Checkout.ico";
            imageToAdd = TSImages.ImageList.Images[ni_SCC_LockedOtherCheckOut];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_SCC_LockedOtherCheckOut, imageToAdd);
            }

            string ni_SCC_Locked = "NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico";
            imageToAdd = TSImages.ImageList.Images[ni_SCC_Locked];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_SCC_Locked, imageToAdd);
            }

            string ni_FileNotFound = "NI_SequenceEditor\\Workspace\\ni_file_not_found.ico";
            imageToAdd = TSImages.ImageList.Images[ni_FileNotFound];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_FileNotFound, imageToAdd);
            }

            string ni_folder = "ni_folder.ico";
            imageToAdd = TSImages.ImageList.Images[ni_folder];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_folder, imageToAdd);
            }

            string ni_folder_opened = "ni_folder_opened.ico";
            imageToAdd = TSImages.ImageList.Images[ni_folder_opened];
            if (imageToAdd != null)
            {
                mWorkspaceImageList.Images.Add(ni_folder_opened, imageToAdd);
            }
        }

        /// <summary>
        /// On explicit disposal, disposes the designer container, which owns the image list, and
        /// the last context menu built. The tree is a child control and is disposed through the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clean up any resources being used.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (mContextMenu != null)
                {
                    mContextMenu.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
            this.mWorkspaceTreeCtrl = new Infragistics.Win.UltraWinTree.UltraTree();
            this.mWorkspaceImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mWorkspaceTreeCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // mWorkspaceTreeCtrl
            // 
            this.mWorkspaceTreeCtrl.AllowDrop = true;
            this.mWorkspaceTreeCtrl.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
            this.mWorkspaceTreeCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mWorkspaceTreeCtrl.HideSelection = false;
            this.mWorkspaceTreeCtrl.ImageList = this.mWorkspaceImageList;
            this.mWorkspaceTreeCtrl.Location = new System.Drawing.Point(0, 0);
            this.mWorkspaceTreeCtrl.Name = "mWorkspaceTreeCtrl";
            this.mWorkspaceTreeCtrl.SettingsKey = "";
            this.mWorkspaceTreeCtrl.Size = new System.Drawing.Size(304, 352);
            this.mWorkspaceTreeCtrl.TabIndex = 0;
            this.mWorkspaceTreeCtrl.AfterLabelEdit += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.mWorkspaceTreeCtrl_AfterLabelEdit);
            this.mWorkspaceTreeCtrl.BeforeLabelEdit += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(this.mWorkspaceTreeCtrl_BeforeLabelEdit);
            this.mWorkspaceTreeCtrl.SelectionDragStart += new System.EventHandler(this.mWorkspaceTreeCtrl_SelectionDragStart);
            this.mWorkspaceTreeCtrl.ValidateLabelEdit += new Infragistics.Win.UltraWinTree.ValidateLabelEditEventHandler(this.mWorkspaceTreeCtrl_ValidateLabelEdit);
            this.mWorkspaceTreeCtrl.DragDrop += new System.Windows.Forms.DragEventHandler(this.mWorkspaceTreeCtrl_DragDrop);
            this.mWorkspaceTreeCtrl.DragEnter += new System.Windows.Forms.DragEventHandler(this.mWorkspaceTreeCtrl_DragEnter);
            this.mWorkspaceTreeCtrl.DragOver += new System.Windows.Forms.DragEventHandler(this.mWorkspaceTreeCtrl_DragOver);
            this.mWorkspaceTreeCtrl.DragLeave += new System.EventHandler(this.mWorkspaceTreeCtrl_DragLeave);
            this.mWorkspaceTreeCtrl.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.mWorkspaceTreeCtrl_GiveFeedback);
            this.mWorkspaceTreeCtrl.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.mWorkspaceTreeCtrl_QueryContinueDrag);
            this.mWorkspaceTreeCtrl.DoubleClick += new System.EventHandler(this.mWorkspaceTreeCtrl_DoubleClick);
            this.mWorkspaceTreeCtrl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mWorkspaceTreeCtrl_KeyPress);
            this.mWorkspaceTreeCtrl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mWorkspaceTreeCtrl_KeyUp);
            this.mWorkspaceTreeCtrl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mWorkspaceTreeCtrl_MouseUp);
            // 
            // mWorkspaceImageList
            // 
            this.mWorkspaceImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.mWorkspaceImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.mWorkspaceImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // WorkspaceCtrl
            // 
            this.Controls.Add(this.mWorkspaceTreeCtrl);
            this.Name = "WorkspaceCtrl";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(304, 352);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.WorkspaceCtrl_KeyUp);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WorkspaceCtrl_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.mWorkspaceTreeCtrl)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Filehandling

        /// <summary>
        /// The workspace file's holder exposed as ITSFileHolder. It exists from construction on,
        /// whether or not a workspace is open.
        /// </summary>
        public NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder FileHolder 
        {
            get { return mFileHolder; }
        }

        /// <summary>
        /// Returns the workspace holder first, then the project holders in the order
        /// ProjectFileHolders lists them. Reading ProjectFileHolders for the capacity may itself
        /// rebuild the project list.
        /// </summary>
        public List<ITSFileHolder> AllFileHolders
        {
            get
            {
                List<ITSFileHolder> list = new List<ITSFileHolder>(ProjectFileHolders.Count + 1);

                if (FileHolder != null)
                {
                    list.Add(FileHolder);
                }

                list.AddRange(ProjectFileHolders);

                return list;
            }
        }

        /// <summary>
        /// Resets the remembered id and change count to the values the getter computes when no
        /// workspace is open. An open workspace whose id or change count differs from them then
        /// triggers a rebuild on the next read.
        /// </summary>
        public void InvalidateProjectFileHolders()
        {
            mLastProjectHoldersFileId = 0;
            mLastProjectHoldersChangeCount = -1;
        }

        /// <summary>
        /// Returns a read-only view of the cached list and rebuilds the list in place when the
        /// workspace file's Id or ChangeCount differs from the remembered pair. Because AsReadOnly
        /// wraps the same list, a view obtained earlier shows the contents of later rebuilds.
        /// </summary>
        public ReadOnlyCollection<ProjectFileHolder> ProjectFileHolders
        {
            get
            {
                // The as-cast yields null when no workspace is open, which gives id 0 and change
                // count -1.
                PropertyObjectFile workspaceFile = mWorkspaceFile as PropertyObjectFile;

                int currentId = workspaceFile != null ? workspaceFile.Id : 0;
                int currentChangeCount = workspaceFile != null
                                             ? workspaceFile.ChangeCount
                                             : -1;

                if(currentId != mLastProjectHoldersFileId
                   || currentChangeCount != mLastProjectHoldersChangeCount)
                {
                    mLastProjectHoldersFileId = currentId;
                    mLastProjectHoldersChangeCount = currentChangeCount;

                    CalcProjectFileHolders(mProjectFileHolderList);
                }

                return mProjectFileHolderList.AsReadOnly();
            }
        }

        /// <summary>
        /// Clears the list, then adds a new ProjectFileHolder for each direct child of the root
        /// workspace object whose type is wsProject, in child order. Other root children are
        /// skipped, and no deeper levels are searched. Capacity is raised to the child count up
        /// front so the list does not regrow while filling.
        /// </summary>
        void CalcProjectFileHolders(List<ProjectFileHolder> projectFileHolderList)
        {
            projectFileHolderList.Clear();

            if (WorkspaceFile != null)
            {
                WorkspaceObject rootProject = WorkspaceFile.RootWorkspaceObject;

                int cnt = rootProject.NumContainedObjects;

                if(projectFileHolderList.Capacity < cnt)
                {
                    projectFileHolderList.Capacity = cnt;
                }

                for (int i = 0; i < cnt; ++i)
                {
                    WorkspaceObject obj = rootProject.GetContainedObject(i);

                    if (obj.ObjectType == WorkspaceObjectTypes.wsProject)
                    {
                        projectFileHolderList.Add(new ProjectFileHolder(this, obj));
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a holder by path. It returns the workspace holder when TSPath.PathCompare
        /// reports equal paths; otherwise FileHolderBase.FindFileHolder searches the project
        /// holders.
        /// </summary>
        public ITSFileHolder FindFileHolder(string path)
        {
            if (TSPath.PathCompare(mFileHolder.FilePath, path) == 0)
            {
                return mFileHolder;
            }

            return FileHolderBase.FindFileHolder(ProjectFileHolders, path);
        }

        /// <summary>
        /// Same lookup by engine file id. The workspace holder can only match while it has a file
        /// object, so with no workspace open only the project holders are searched.
        /// </summary>
        public ITSFileHolder FindFileHolder(int fileId)
        {
            if (mFileHolder.FileObject != null && (fileId == mFileHolder.FileObject.Id))
            {
                return mFileHolder;
            }

            return FileHolderBase.FindFileHolder(ProjectFileHolders, fileId);
        }

        /// <summary>
        /// The workspace pane keeps no undo history, so callers get null here.
        /// </summary>
        public UndoStack UndoStack
        {
            get { return null; }
        }

        /// <summary>
        /// Nothing in this pane depends on the path a Save As replaced, so this does nothing.
        /// </summary>
        public void OnPathChangedBySaveAs(string originalPath)
        {
        }

        public void RefreshForFileUnlock()
        {
            //----------------------------
            // the workspace doesn't need to be refreshed for a file being unlocked.
            //----------------------------
        }

        #endregion

        public void UpdateForTypeAddedOrRemoved(bool added, PropertyObject type, PropertyObjectFile file)
        {
            //----------------------
            // Nothing needs to be refreshed in response to a type being added or removed.
            //----------------------
        }

        #region Type change handling

        /// <summary>
        /// Marks modified each workspace or project file whose type usage list contains a type with
        /// the changed type's name, then rebuilds the tree once if any matched.
        /// GetWorkspaceAndProjectObjectsAndFiles fills the two lists in parallel, so index i pairs
        /// a file with its workspace object; passing false asks for every file, modified or not.
        /// </summary>
        public void UpdateForChangedType(PropertyObject type)
        {
            bool bRefreshView = false;
            ArrayList allFiles = new ArrayList();
            ArrayList allWSObjects = new ArrayList();
            GetWorkspaceAndProjectObjectsAndFiles(allFiles, allWSObjects, false);

            for (int i = 0; i < allFiles.Count; i++)
            {
                PropertyObjectFile file = allFiles[i] as PropertyObjectFile;
                WorkspaceObject wsObj = allWSObjects[i] as WorkspaceObject;

                if (file.TypeUsageList.GetTypeIndex(type.Name) >= 0)
                {
                    // For the root object this marks the workspace holder modified. For a project
                    // object it does that too, and also raises the project file's change count and
                    // refreshes the project's label.
                    MarkAssociatedFileForWSObjectAsModified(wsObj);
                    bRefreshView = true;
                }
            }
            if (bRefreshView)
            {
                // RefreshViews rebuilds only when its flags include StructureOrChildChanged or the
                // workspace change count has moved since it was recorded.
                RefreshViews(null, RefreshInfoFlags.AllChanged);
            }
        }
        #endregion

        /// <summary>
        /// Method used to handle New Workspace menu command
        /// </summary>
        public bool NewWorkspaceFile()
        {
            // Creates an empty workspace file object and asks for a location with the engine's
            // file dialog. It writes the file there, overwriting silently, then opens it through
            // OpenWorkspaceFile, which closes any current workspace first. Returns true only when
            // the new workspace ended up open. A cancelled dialog, a refused close or a COM error
            // returns false, and a COM error is also shown to the user.
            bool bOpened = false;
            try
            {
                // get the name and location of where to write the
                // new file
                string[] mSelectedFileNames;
                string[] mSelectedFilePaths;

                object missing = Type.Missing;
                object missing2 = Type.Missing;

                PropertyObjectFile newWSFile = MainForm.GetTSEngine().NewPropertyObjectFile(PropertyObjectFileTypes.OTWorkspaceFile);

                int flags = 211;
                int exFlags = 4100;

                bool result = MainForm.GetTSEngine().DisplayFileDialog(
                    MainForm.RString("SEQEDIT_DIALOGS", "NEW_WORKSPACE_DLG_TITLE"), "", "",
                    out mSelectedFileNames,
                    out mSelectedFilePaths,
                    flags,
                    "tsw",
                    exFlags,
                    MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_FILE_FILTER") + "|", Type.Missing,
                    ref missing,
                    ref missing2);

                if (result)
                {
                    // write the new workspace file object
                    newWSFile.Path = mSelectedFilePaths[0];
                    // Written before opening because OpenWorkspaceFile loads the workspace from
                    // disk by path.
                    newWSFile.WriteFile(WriteFileFormat.DiskOverwriteSilently);

                    // If the user refuses to close the current workspace, bOpened is false and the
                    // new file stays on disk without being opened.
                    bOpened = OpenWorkspaceFile(newWSFile.Path);

                    if (bOpened)
                    {
                        // Only done once mWorkspaceFile refers to the new workspace, because
                        // AddNewWorkspaceToSourceControl reads that field.
                        AddNewWorkspaceToSourceControl(newWSFile.Path);
                    }
                }
            }
            catch (COMException ex)
            {
                MainForm.DisplayException(ex);
            }

            return bOpened;
        }

        /// <summary>
        /// Offers to add a just-created workspace file to source control. The prompt appears only
        /// when the workspace is connected to a provider and the engine's PromptWhenAddingFilesToSC
        /// option is on. On Yes, the workspace object for the path is looked up and added, and the
        /// pane caption is refreshed if the add succeeded.
        /// </summary>
        private void AddNewWorkspaceToSourceControl(string fullPath)
        {
            WorkspaceFile wsFile = mWorkspaceFile;
            // add new workspace file path to source control
            if (wsFile.IsConnectedToSCProvider && MainForm.GetTSEngine().PromptWhenAddingFilesToSC)
            {
                    // Ask the user if they want to add the new workspace to SCC
                string msg = MainForm.RString("WORKSPACE_BROWSER", "ADD_NEW_FILES_TO_SCC");
                // The path is appended right after the resource text, so the question is followed
                // by the file path.
                msg += fullPath;

                DialogResult result = MainForm.MsgBox(msg, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    bool bSuccess = false;

                    // If no object is found for the path, nothing is added and the caption is left
                    // as it is.
                    WorkspaceObject newWSSCObj = wsFile.FindWorkspaceObject(fullPath);

                    if (newWSSCObj != null)
                    {
                        bSuccess = SourceControl.DoSCCOperation(MainForm.GetMainForm(),
                                                                SourceControlCommands.SCCAddFile, 0, newWSSCObj);
                    }

                    // update the title bar if the file was added
                    if (bSuccess)
                    {
                        UpdateCaption();
                    }
                }
            }
        }

        /// <summary>
        /// Used to Open an existing workspace
        /// </summary>
        public bool OpenWorkspaceFile(out string wsFilePath)
        {
            // Shows the open dialog and, if the user picks a file, opens it through
            // OpenWorkspaceFile(string). wsFilePath stays empty when the dialog is cancelled;
            // otherwise it holds the chosen path, even when opening then fails.
            wsFilePath = "";

            string[] selectedFileNames;
            string[] selectedFilePaths;

            object missing = Type.Missing;
            object missing2 = Type.Missing;

            int flags = 131;

            int exFlags = 4100;

            bool result = MainForm.GetTSEngine().DisplayFileDialog(
                MainForm.RString("SEQEDIT_DIALOGS", "OPEN_WORKSPACE_FILE_CAPTION"), "", "",
                out selectedFileNames,
                out selectedFilePaths,
                flags,
                "tsw",
                exFlags,
                MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_FILE_FILTER") + "|", Type.Missing,
                ref missing,
                ref missing2);

            if (result)
            {
                wsFilePath = selectedFilePaths[0];
                return OpenWorkspaceFile(wsFilePath);
            }

            return false;
        }


        /// <summary>
        /// Explicit ITSDocument implementation that discards the bool result of the public
        /// GotoLocation.
        /// </summary>
        void ITSDocument.GotoLocation(Locations locations) { GotoLocation(locations); }

        /// <summary>
        /// Goes to the first location only. If it lies in another workspace file, it asks to close
        /// the current workspace and opens that file. It then checks the property path against the
        /// root workspace object and selects the tree node it names. Returns true when the target
        /// workspace is open, even if the property path was not found; locations.LocationFound
        /// reports whether it was.
        /// </summary>
        public bool GotoLocation(Locations locations)
        {
            // This method only supports one location.
            Location location = locations[0];
            string filePath = location.FilePath;
            
            bool gotoSucceeded = false;

            // A file that does not exist on disk leaves gotoSucceeded false and LocationFound
            // unchanged.
            if (File.Exists(filePath))
            {

                // True when the location is in the workspace already open, compared with
                // TSPath.PathCompare. In that case no prompt is shown and no file is opened.
                bool gotoCurrentFile = mWorkspaceFile != null &&
                TSPath.PathCompare(mWorkspaceFile.AsPropertyObjectFile().Path, filePath) == 0;


                bool doNotCloseWorkspaceFile = false;
                bool canceledOpenFile = false;

                if (!gotoCurrentFile && mWorkspaceFile != null)
                {
                    // Only one workspace file can be open at a time, so ask the user
                    // whether the current one may be closed.

                    string messageToDisplay = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_TO_CLOSE_WORKSPACE_TO_GOTO_LOCATION_1");
                    
                    // %1 in the first resource string becomes the target file name and %1 in the
                    // second becomes the current workspace caption; the two parts are then joined.
                    messageToDisplay = messageToDisplay.Replace("%1", Path.GetFileName(filePath));

                    string messagePart2 = MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_TO_CLOSE_WORKSPACE_TO_GOTO_LOCATION_2");
                    messagePart2 = messagePart2.Replace("%1", FileHolder.GetCaption(false));
                    messageToDisplay += messagePart2;

                    string caption = MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");

                    DialogResult result = MessageBox.Show(
                                                messageToDisplay,
                                                caption,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question);

                    // If the user clicks no, the current workspace file stays open.
                    
                    doNotCloseWorkspaceFile = result == DialogResult.No;
                }

                if (!doNotCloseWorkspaceFile)
                {
                    // OpenWorkspaceFile closes the current workspace itself. canceledOpenFile
                    // reports that the close was refused, for example when the user cancels saving
                    // the current workspace.
                    gotoSucceeded = gotoCurrentFile ? true : OpenWorkspaceFile(filePath, out canceledOpenFile);
                }

                // If the user canceled the close, then we flag the location as found so that
                // the location is not reported as missing.

                if(canceledOpenFile || doNotCloseWorkspaceFile)
                {
                    locations.LocationFound = true;
                }

                if (gotoSucceeded)
                {
                    string propPath = location.PropertyPath;
                    string propPathWithNames = location.PropertyPathWithNames;

                    List<int> pathWithIndices;
                    bool foundNamedProperty;

                    // ValidateLocation checks the stored property path, given both plainly and
                    // with names, against the root workspace object. It returns in pathWithIndices
                    // the index path that the loop below walks.
                    bool locfound = PropertyObjectUtilities.ValidateLocation(
                        mWorkspaceFile.RootWorkspaceObject.AsPropertyObject(),
                        propPath,
                        propPathWithNames,
                        MainForm.GetTSEngine(),
                        out foundNamedProperty,
                        out pathWithIndices);
                    
                    if (locfound)
                    {
                        locations.LocationFound = true;

                        // The tree mirrors the object model index for index. LoadProperties adds
                        // child nodes in contained-object order, and InsertNodeInParentSorted uses
                        // the same index for node and object. That is what lets model indices
                        // address tree nodes here.
                        UltraTreeNode rootNode = mWorkspaceTreeCtrl.Nodes[0];

                        UltraTreeNode currentNode = rootNode;
                        TreeNodesCollection coll = rootNode.Nodes;

                        // Unselect all the nodes.

                        mWorkspaceTreeCtrl.SelectedNodes.Clear();
                        mWorkspaceTreeCtrl.ActiveNode = null;

                        // Only entries at odd positions are used as child indices, one tree level
                        // per pair. A list of four entries descends from the root to child
                        // pathWithIndices[1] and then to its child pathWithIndices[3]; a list of
                        // one entry leaves the root selected.
                        for (int i = 1; i < pathWithIndices.Count; i += 2)
                        {
                            currentNode = coll[pathWithIndices[i]];
                            coll = currentNode.Nodes;
                        }

                        currentNode.Selected = true;
                        mWorkspaceTreeCtrl.ActiveNode = currentNode;
                    }
                }
            }
            return gotoSucceeded;
        }

        /// <summary>
        /// Opens the WorkspaceFile
        /// </summary>
        public bool OpenWorkspaceFile(string fullFilePath)
        {
            // Convenience overload that drops the flag telling whether the close was cancelled.
            bool canceledClose;
            return OpenWorkspaceFile(fullFilePath, out canceledClose);
        }

        /// <summary>
        /// Opens the new file first and only then closes the current workspace, so a file that
        /// fails to open leaves the current workspace untouched. If CloseCurrentWorkspace refuses,
        /// canceledClose is set and the new file object is dropped without becoming current. On
        /// success, the engine's current workspace is set, the tree is rebuilt and restored from
        /// saved options, change tracking is recorded, and saved document windows are reopened.
        /// </summary>
        public bool OpenWorkspaceFile(string fullFilePath, out bool canceledClose)
        {
            // While any execution is still incomplete, type conflicts are not offered to the user.
            // tcCancel makes the open fail with a conflict status instead, which the catch below
            // reports.
            bool runningMode = (MainForm.GetMainForm().mApplicationManager.Executions.NumIncomplete > 0);

            canceledClose = false;

            TypeConflictHandlerTypes openFileOption = runningMode ? TypeConflictHandlerTypes.tcCancel : TypeConflictHandlerTypes.tcShowDialog;

            WorkspaceFile newMaster = null;

            using (new AutoWaitCursor())
            {
                try
                {
                    newMaster = MainForm.GetTSEngine().OpenWorkspaceFile(fullFilePath, (int)OpenFileOptions.eBackupFileIfModeDifferent, openFileOption);

                    if (!CloseCurrentWorkspace(false))
                    {
                        canceledClose = true;
                        return false;
                    }
                }
                catch (COMException ex)
                {
                    // The conflict status is handled here only in running mode, where tcCancel was
                    // requested. The message names the file through %1 and appends the engine's
                    // text.
                    if (runningMode && (ex.ErrorCode == TypeConflictStatusCodes.OpenFileWouldCauseTypeConflictsStatus))
                    {
                        string strRunningError = MainForm.RString("SEQEDIT_DIALOGS", "CANNOT_OPEN_FILE_WITH_TYPE_CONFLICTS_WHILE_RUNNING");
                        strRunningError = strRunningError.Replace("%1", fullFilePath);

                        strRunningError += "\n";
                        strRunningError += ex.Message;

                        MainForm.MsgBox(strRunningError);
                        return false;
                    }
                    else if (ex.ErrorCode == StatusCodes.EnumeratorAccessInterruptedStatus)
                    {
                        //if the error code is StatusCodes.EnumeratorAccessInterruptedStatus
                        //it means that the user canceled the opening of a file
                        //because of type conflicts. This isn't really an error
                        //in this case, so we just eat the exception
                        return false;
                    }
                    else
                    {
                        MainForm.DisplayException(ex);
                        return false;
                    }
                }
            }

            // From here on the new workspace is current, and nothing below returns false.
            mWorkspaceFile = newMaster;
            MainForm.GetTSEngine().CurrentWorkspaceFile = mWorkspaceFile;

            SourceControl.DisplaySCCMessagesInOutputWindow(MainForm.GetMainForm(),
                                                           newMaster.RootWorkspaceObject.LastSourceControlMessages);

            mWorkspaceTreeCtrl.Show(); //so OpenExpandedTreeItems works when opening another project after first project has closed

            MainForm.GetMainForm().RefreshViews(MainForm.DocTypes.SeqFileDoc, null, RefreshInfoFlags.StructureOrChildChanged);

            // Builds the tree, restores the expanded, selected and top nodes from the options
            // data, and sets the pane caption.
            ReinitializeTreeCtrlForFile();

            // Marks the file as the open workspace. CleanupReferences clears this same bit when
            // the workspace closes.
            newMaster.AsPropertyObjectFile().OpenStatus |= (int)OpenStatusFlags.openFStatus_WorkspaceFile;

            // Records disk modification times and the change count as the baseline for later
            // checks, such as FileHolder.ChangeCountIncremented in RefreshViews.
            mFileHolder.RecordDiskFileModTimes();
            FileHolder.RecordChangeCount();

            // Both prompts are re-armed for the new workspace.
            // ConfirmWorkspaceOrProjectFileIsCheckedOut clears PromptForCheckout, and the check-in
            // and undo check-out handlers set it again.
            mFileHolder.AskToAddWorkspaceToSCCWhenSaving = true;
            mFileHolder.PromptForCheckout = true;

            MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.StructureOrChildChanged);

            //------------------------
            // Open all relevant document windows
            //------------------------

            OpenSavedDocumentFiles();

            return true;
        }

        /// <summary>
        /// Recognizes analyzer project files by the .tsaproj extension, ignoring case. OpenObject
        /// sends those to the analyzer document instead of the external viewer.
        /// </summary>
        private static bool IsAnalyzerProjectFile(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            return extension.Equals(".tsaproj", StringComparison.OrdinalIgnoreCase);
        }


        //---------------------------------------------
        // Wrapper methods for event handler methods that are available
        // to both the workspace browser context menu as well as the
        // main menu.
        //---------------------------------------------
        static SequenceFile OpenObject(WorkspaceObject obj)
        {
            // Opens a workspace file object in the right place. Sequence files, and files the
            // engine reports as custom files, are opened as sequence files and returned. .tsaproj
            // files go to the analyzer, and anything else goes to the engine's external viewer.
            // Returns null in every case but the first, and also when an exception is caught and
            // shown.
            SequenceFile openedSeqFile = null;

            using (new AutoWaitCursor())
            {
                // note: do file type detection on the file path that will be returned by GetAbsolutePath()
                // because that function takes care of figuring out the correct path when dealing with
                // renamed files on disk.
                String filePath = obj.GetAbsolutePath();

                try
                {
                    if (obj.ObjectType == WorkspaceObjectTypes.wsSequenceFile || MainForm.GetTSEngine().GetFileInformation(filePath).IsCustomFile)
                    {
                        openedSeqFile = MainForm.GetMainForm().mApplicationManager.OpenSequenceFile(filePath);
                    }
                    else if (IsAnalyzerProjectFile(filePath))
                    {
                        MainForm.GetMainForm().OpenAnalyzerDocument(filePath);
                    }
                    else
                    {
                        MainForm.GetTSEngine().LaunchExternalViewer(filePath);
                    }
                }
                catch (Exception ex)
                {
                    MainForm.DisplayException(ex);
                }
            }

            return openedSeqFile;
        }

        /// <summary>
        /// True only when the object is not already checked out and the engine's option to check
        /// out files when edited is on. This is the third way IsObjectEditingEnabled lets a
        /// read-only file be edited.
        /// </summary>
        static bool CanCheckOutFilesWhenEdited(WorkspaceObject obj)
        {
            bool bCheckOutFileWhenEditedEnabled = false;

            if (!SourceControl.IsObjectCheckedOut(obj))
            {
                bCheckOutFileWhenEditedEnabled = MainForm.GetTSEngine().CheckOutFilesWhenEdited;
            }
            return bCheckOutFileWhenEditedEnabled;
        }
        /// <summary>
        /// Decides whether commands may edit an object. The user must have the EditWorkspace
        /// privilege. The file that would change must also be writable on disk, or the
        /// configuration must allow editing read-only files, or a check-out on edit must be
        /// possible. For the root that file is the workspace file; for other objects it is their
        /// project file, checked against the enclosing project object. Objects with no project file
        /// keep the privilege result.
        /// </summary>
        bool IsObjectEditingEnabled(WorkspaceObject obj)
        {
            bool bEnabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("EditWorkspace");

            if (bEnabled)
            {
                if (obj.ObjectType == WorkspaceObjectTypes.wsWorkspace)
                {
                    bEnabled = !mWorkspaceFile.AsPropertyObjectFile().IsDiskFileReadOnly
                               || MainForm.GetConfigFile().AllowEditingReadOnlyFiles
                               || CanCheckOutFilesWhenEdited(obj);
                }
                else
                {
                    PropertyObjectFile projectFile = obj.ProjectFile;
                    if (projectFile != null)
                    {
                        bEnabled = !projectFile.IsDiskFileReadOnly
                                   || MainForm.GetConfigFile().AllowEditingReadOnlyFiles
                                   || CanCheckOutFilesWhenEdited(GetProjectWorkspaceObject(obj));

                        }
                    }

                }
            return bEnabled;
        }

        /// <summary>
        /// Enabled for an editable sequence file whose file exists, or for an editable container
        /// that already has children. An empty folder or project gets false.
        /// </summary>
        bool CanInsertCodeModules(WorkspaceObject obj)
        {
            bool bEnable = false;

            if (IsObjectEditingEnabled(obj))
            {
                if (obj.ObjectType == WorkspaceObjectTypes.wsSequenceFile)
                {
                    bEnable = obj.FileExists;
                }
                else if (SourceControl.ObjectIsContainer(obj) && obj.NumContainedObjects > 0)
                {
                    bEnable = true;
                }
            }
            return bEnable;
        }

        /// <summary>
        /// Chooses the source control overlay for an object that has a file under source control,
        /// from two status bits. Both bits give the Dual_Checked_Out image. The user bit alone
        /// gives Checked_Out, and the local bit alone gives Locked_Other_Checkout. Neither bit
        /// gives Locked. Objects without a file, or not in source control, get -1, meaning no
        /// overlay.
        /// </summary>
        int GetObjectSCCImage(WorkspaceObject obj)
        {
            int nImage = -1;

            if (SourceControl.ObjectHasFile(obj) && SourceControl.IsObjectInSC(obj))
            {
                int scStatus = obj.SourceControlStatus;

                bool bCheckedOutSC = (scStatus & (int)OutOfSCStatusFlags.scOutUserHasCheckedOutFile) != 0;
                bool bLocalCheckOut = (scStatus & (int)OutOfSCStatusFlags.scOutLocalCopyCheckedOut) != 0;

                if (bCheckedOutSC)
                {
                    if (bLocalCheckOut)
                    {
                        nImage = mWorkspaceImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico");
                    }
                    else
                    {
                        nImage = mWorkspaceImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Checked_Out.ico");
                    }
                }
                else if (bLocalCheckOut)
                {
                    nImage = mWorkspaceImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Locked_Other_Checkout.ico");
                }
                else
                {
                    nImage = mWorkspaceImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico");

                }

            }
            return nImage;
        }

        /// <summary>
        /// Returns the image index for a file object. A missing file gets the not-found icon,
        /// except for a workspace whose Path is empty. Otherwise it uses the icon the shell
        /// associates with the file, cached in the image list under
        /// WindowsFunction.GetIconUniqueKey, so files sharing a key share one image. On a cache
        /// miss the icon is extracted, its bitmap appended, and the new last index returned. -1
        /// means no icon was found.
        /// </summary>
        int GetFileObjectImage(WorkspaceObject obj)
        {
            if (!obj.FileExists)
            {
                if (!(obj.ObjectType == WorkspaceObjectTypes.wsWorkspace && obj.Path == ""))
                {
                    return mWorkspaceImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_file_not_found.ico");
                }
            }

            String absoluteFilePath = obj.GetAbsolutePath();

            // For a VI inside an existing .llb file, the icon comes from the LLB file's path
            // instead of the VI path.
            if (Path.GetExtension(absoluteFilePath).Equals(".VI", StringComparison.OrdinalIgnoreCase))
            {
                if (IsFileInLLB(absoluteFilePath))
                {
                    absoluteFilePath = Path.GetDirectoryName(absoluteFilePath);
                }
            }

            string fileKey = WindowsFunction.GetIconUniqueKey(absoluteFilePath);

            int nImage = mWorkspaceImageList.Images.IndexOfKey(fileKey);

            if (nImage == -1)
            {
                using (Icon icon = WindowsFunction.GetIconAssociatedWithFile(absoluteFilePath))
                {

                    if (icon != null)
                    {
                        Image bmp = icon.ToBitmap();
                        mWorkspaceImageList.Images.Add(fileKey, bmp);
                        // Images.Add appends, so the new image sits at Count - 1.
                        return mWorkspaceImageList.Images.Count - 1;
                    }
                }
            }
            else
            {
                return nImage;
            }

            return -1;

        }

        /// <summary>
        /// True when the file's parent path ends in .llb, ignoring case, and that path exists as a
        /// file. For lib.llb\test.vi the parent lib.llb is tested. A directory named lib.llb fails
        /// File.Exists, so it gives false.
        /// </summary>
        bool IsFileInLLB(string path)
        {
            string llbPath = Path.GetDirectoryName(path);

            string extension = Path.GetExtension(llbPath);

            if (!extension.Equals(".LLB", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!File.Exists(llbPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a node's text from DisplayName plus suffixes taken from resource strings. Code
        /// modules other than folders get the code module indicator. Modified state is read only
        /// for the workspace (from the workspace file) and for projects (from their project file).
        /// User modification is checked first, so at most one of the two modified suffixes appears.
        /// </summary>
        string GetObjectLabel(WorkspaceObject obj)
        {
            String label = obj.DisplayName;

            bool bModified = false;
            bool bUserModified = false;

            if (obj.ObjectType == WorkspaceObjectTypes.wsWorkspace)
            {
                bModified = mWorkspaceFile.AsPropertyObjectFile().IsModified;
                bUserModified = mWorkspaceFile.AsPropertyObjectFile().IsModifiedByUser;
            }
            else if (obj.ObjectType == WorkspaceObjectTypes.wsProject)
            {
                bModified = obj.ProjectFile.IsModified;
                bUserModified = obj.ProjectFile.IsModifiedByUser;
            }

            if (obj.IsCodeModule && obj.ObjectType != WorkspaceObjectTypes.wsFolder)
            {
                label += MainForm.RString("WORKSPACE_BROWSER", "CODE_MODULE_INDICATOR");
            }

            if (bUserModified)
            {
                label += MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR");
            }
            else if (bModified)
            {
                label += MainForm.RString("SEQEDIT_MISC", "NON_USER_MODIFIED_INDICATOR");
            }

            return label;
        }

        /// <summary>
        /// Recursively adds a node for each contained object under myNode, depth first and in
        /// contained-object order; this keeps tree indices equal to model indices. Recursion
        /// continues only into objects whose GetType reports isObject.
        /// </summary>
        void LoadProperties(UltraTreeNode myNode, WorkspaceObject myObj)
        {
            bool isObject;
            bool isArray;
            string typeName;
            myObj.AsPropertyObject().GetType("", 0, out isObject, out isArray, out typeName);

            if (isObject == true)
            {
                int numChildren = myObj.NumContainedObjects;
                for (int i = 0; i < numChildren; i++)
                {
                    WorkspaceObject child = myObj.GetContainedObject(i);
                    UltraTreeNode node = CreateNewNodeForObject(child);
                    myNode.Nodes.Add(node);
                    LoadProperties(node, child);
                }
            }
        }

        /// <summary>
        /// Redraws the icons of a node and, when recursive, of every node below it.
        /// InsertNodeInParentSorted uses it after moving or pasting a subtree.
        /// </summary>
        private void RefreshNodeState(UltraTreeNode node, bool recursive)
        {
            UpdateNodeImages(node);

            // Now update My Children
            if (recursive == true)
            {
                UltraTreeNode nextnode;
                NodeEnumerator mp = node.Nodes.GetEnumerator();
                while (mp.MoveNext())
                {
                    nextnode = mp.Current;
                    RefreshNodeState(nextnode, recursive);
                }
            }
        }

        /// <summary>
        /// Makes a detached node keyed by the next counter value, labelled by GetObjectLabel, with
        /// the object in DataKey and its icons set. The caller adds it to the tree, and
        /// LoadProperties creates any children.
        /// </summary>
        UltraTreeNode CreateNewNodeForObject(WorkspaceObject wsObj)
        {
            UltraTreeNode newNode = new
                UltraTreeNode(MiscUtil.IntToString(mNewNodeKeyId, false), GetObjectLabel(wsObj));
            mNewNodeKeyId++;
            newNode.DataKey = wsObj;
            // DataKey must already be set, because UpdateNodeImages reads the object from it.
            UpdateNodeImages(newNode);
            return newNode;
        }


        /// <summary>
        /// Refreshes the tree control using the master wrapper
        /// </summary>
        private void ReinitializeTreeCtrlForFile()
        {
            //---------------------
            // Clear existing tree
            //---------------------
            ClearTreeNodes();

            //---------------------
            // Load the tree
            //---------------------
            using (new AutoWaitCursor())
            {
                // The key counter restarts with each rebuild. ClearTreeNodes has already removed
                // every node that used the old keys.
                mNewNodeKeyId = 0;
                WorkspaceObject rootWsObj = mWorkspaceFile.RootWorkspaceObject;
                UltraTreeNode topNode = CreateNewNodeForObject(rootWsObj);

                mWorkspaceTreeCtrl.Nodes.Add(topNode);
                LoadProperties(topNode, rootWsObj);
                // Saved expansion and selection can only be applied once every node exists.
                OpenExpandedTreeItems();
                // UpdateCaption also rewrites the root node's text.
                UpdateCaption();
            }
        }

        //Opens seq file in workspace by pressing enter immediately after selecting the file without double clicking
        private void mWorkspaceTreeCtrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            //check if key pressed is enter
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Only a single selection opens anything, so with several nodes selected Enter
                // does nothing. Folders, projects and the workspace node are ignored.
                WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();
                if (wsObj != null)
                {
                    if (wsObj.ObjectType == WorkspaceObjectTypes.wsCodeModule || wsObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile)
                    {
                        OpenObject(wsObj);
                    }
                }
            }
        }
        //Opens selected file in workspace pane using double click
        private void mWorkspaceTreeCtrl_DoubleClick(object sender, EventArgs e)
        {
            // The node under the mouse decides what happens, not the selection. A double-click on
            // empty space does nothing.
            UltraTreeNode clickedNode = mWorkspaceTreeCtrl.GetNodeFromPoint(mWorkspaceTreeCtrl.PointToClient(Control.MousePosition));
            if (clickedNode != null)
            {
                if (clickedNode.DataKey != null)
                {
                    // On a double-click with the ALT key, we show the properties dialog.
                    if (Control.ModifierKeys == Keys.Alt)
                    {
                        // Makes the clicked node the only selected and active node, because
                        // OnProperties works on the single selected object.
                        mWorkspaceTreeCtrl.SelectedNodes.Clear();
                        clickedNode.Selected = true;
                        mWorkspaceTreeCtrl.ActiveNode = clickedNode;
                        OnProperties(null, null);
                        return;
                    }

                    // Without ALT, only code modules and sequence files are opened. Other nodes
                    // just toggle expansion through the tree's double-click action.
                    WorkspaceObject wsObj = clickedNode.DataKey as WorkspaceObject;

                    if (wsObj.ObjectType == WorkspaceObjectTypes.wsCodeModule || wsObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile)
                    {
                        OpenObject(wsObj);
                    }
                }
            }
        }


        /// <summary>
        /// Drops the workspace object reference from the node and every descendant, so removed
        /// nodes no longer hold engine objects.
        /// </summary>
        private void ClearAllNodeDataKeys(UltraTreeNode node)
        {
            node.DataKey = null;

            UltraTreeNode childNode;

            NodeEnumerator mp = node.Nodes.GetEnumerator();
            while (mp.MoveNext())
            {
                childNode = mp.Current;
                ClearAllNodeDataKeys(childNode);
            }
        }

        /// <summary>
        /// Maintenance - methods
        /// </summary>
        public bool CloseCurrentWorkspace(bool closingForShutdown)
        {
            // Closes the workspace in steps that can each still cancel. The analyzer pane may
            // refuse. Unless shutting down, the workspace is saved or the user cancels. Open
            // documents may then be closed and their paths recorded, tree state is saved, and the
            // options file is written. Only after all of those succeed is the path added to the
            // MRU list and the workspace released by CleanupReferences. A refusal at any step
            // returns false and leaves the workspace open.
            if (!MainForm.GetMainForm().AnalyzerPane.NotifyWorkspaceFileClosing())
            {
                return false;
            }

            if (!closingForShutdown)
            {
                //------------------------------
                // if we aren't shutting down the application, then calling this first 
                // allows us to throw up a dialog to save the workspace file if it is modified, 
                // which might cause us to open a project file as part of checking out. In this case, 
                // doing this first ensures that the user won't be prompted to save documents that have just been
                // opened.
                //------------------------------
                if (!FileHolder.SaveForCloseWindow())
                {
                    return false;
                }
            }

            // Runs even during shutdown, so the open document list is still recorded. The user is
            // only asked to close documents when not shutting down.
            if(!SavePathOfOpenDocuments(closingForShutdown))
            {
                return false;
            }
            // Must come before WriteOptionsFile, which flushes these settings to disk.
            SaveExpandedTreeItems();
            if (!WriteOptionsFile())
            {
                return false;
            }

            if (mWorkspaceFile != null)
            {
                // Added before CleanupReferences, which sets mWorkspaceFile to null.
                MainForm.GetConfigFile().AddToWorkspaceFileMRUList(mWorkspaceFile.AsPropertyObjectFile().Path);
            }

            CleanupReferences();

            return true;
        }

        /// <summary>
        /// Clears DataKey references throughout the tree before removing all nodes, so no detached
        /// node keeps a workspace object.
        /// </summary>
        private void ClearTreeNodes()
        {
            UltraTreeNode node;
            NodeEnumerator mp = mWorkspaceTreeCtrl.Nodes.GetEnumerator();
            while (mp.MoveNext())
            {
                node = mp.Current;
                ClearAllNodeDataKeys(node);
            }
            mWorkspaceTreeCtrl.Nodes.Clear();
        }

        /// <summary>
        /// Releases the current workspace. It empties the tree, clears the workspace-open status
        /// bit and unsets the engine's current workspace. It also empties and invalidates the
        /// project holder cache, hides the tree so OnPaint shows the no-workspace text, and
        /// refreshes other views and the caption. With nothing open, it still hides the tree and
        /// resets the caption.
        /// </summary>
        public void CleanupReferences()
        {
            ClearTreeNodes();

            if (mWorkspaceFile != null)
            {
                mWorkspaceFile.AsPropertyObjectFile().OpenStatus &= ~(int)OpenStatusFlags.openFStatus_WorkspaceFile;
            }
            mWorkspaceFile = null;
            MainForm.GetTSEngine().CurrentWorkspaceFile = null;

            // Clearing and invalidating leaves the cache matching the no-workspace values (id 0,
            // change count -1), so ProjectFileHolders keeps returning this empty list.
            mProjectFileHolderList.Clear();
            InvalidateProjectFileHolders();

            mWorkspaceTreeCtrl.Hide();
            MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.StructureOrChildChanged);
            MainForm.GetMainForm().AnalyzerPane.NotifyWorkspaceFileClosed();
            UpdateCaption();
        }

        /// <summary>
        /// This opens all tree items that were saved as being expanded when
        /// the Sequence Editor last ran
        /// </summary>
        void OpenExpandedTreeItems()
        {
            // Applies the tree state saved by SaveExpandedTreeItems. With no saved expansion, only
            // the root is expanded. Selection is restored from the saved path or paths. The top
            // node is applied last, after a Refresh of the tree.
            if (mWorkspaceFile != null)
            {
                PropertyObject globalSettings = mWorkspaceFile.OptionsFile.Data;

                // Each setting is checked with Exists, so a workspace with no saved state opens
                // with defaults.
                if (globalSettings.Exists(EXPANDED_TREE_ITEMS_PROP, 0))
                {
                    PropertyObject expandedItemsArray = globalSettings.GetPropertyObject(EXPANDED_TREE_ITEMS_PROP, 0);

                    ExpandPaths(expandedItemsArray, mWorkspaceTreeCtrl.Nodes);
                }
                else if (mWorkspaceTreeCtrl.Nodes.Count > 0)
                {
                    mWorkspaceTreeCtrl.Nodes[0].Expanded = true;
                }

                if (globalSettings.Exists(SELECTED_TREE_ITEM_PROP, 0))
                {
                    PropertyObject selectedItemsArray = globalSettings.GetPropertyObject(SELECTED_TREE_ITEM_PROP, 0);

                    SelectCorrespondingNodesForArray(selectedItemsArray);
                }
                if (globalSettings.Exists(TOP_TREE_ITEM_PROP, 0))
                {
                    mWorkspaceTreeCtrl.Refresh();
                    PropertyObject topItemArray = globalSettings.GetPropertyObject(TOP_TREE_ITEM_PROP, 0);
                    UltraTreeNode topNode = GetNodeForArray(topItemArray);
                    if (topNode != null)
                    {
                        mWorkspaceTreeCtrl.TopNode = topNode;
                    }

                }
            }
        }

        /// <summary>
        /// Searches one tree level for a node whose object's DisplayName equals the name, using
        /// exact, case-sensitive string equality. With duplicate names the first node wins; null
        /// means nothing matched.
        /// </summary>
        private static UltraTreeNode GetNodeWithWSObjByName(TreeNodesCollection nodes, String wsObjName)
        {
            foreach (UltraTreeNode node in nodes)
            {                
                if ((node.DataKey as WorkspaceObject).DisplayName == wsObjName)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the saved expansion structure alongside the tree. Each saved element's Name is
        /// looked up among the current level's nodes, that node is expanded, and the element's own
        /// entries are applied to its children. Saved names that no longer exist are skipped,
        /// together with everything saved beneath them.
        /// </summary>
        private void ExpandPaths(PropertyObject expandedItemsArray, TreeNodesCollection nodes)
        {
            int numItems = expandedItemsArray.GetNumElements();

            for (int i = 0; i < numItems; i++)
            {
                PropertyObject expandedItemChild = expandedItemsArray.GetPropertyObjectByOffset(i, 0);

                UltraTreeNode nextNode = GetNodeWithWSObjByName(nodes, expandedItemChild.Name);

                if (nextNode != null)
                {
                    nextNode.Expanded = true;
                    ExpandPaths(expandedItemChild, nextNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Writes the display names on the path from a node up to the root into a string array. It
        /// starts with the node itself and calls SetValStringByOffset at offset 0 with option 1 for
        /// each name. GetNodeForArray reads this array from element 0 as the top-level name
        /// downward.
        /// </summary>
        private static void GetArrayForNode(PropertyObject selectedItemArray, UltraTreeNode node)
        {
            for (UltraTreeNode searchNode = node; searchNode != null; searchNode = searchNode.Parent)
            {
                WorkspaceObject wsObj = searchNode.DataKey as WorkspaceObject;
                selectedItemArray.SetValStringByOffset(0, 1, wsObj.DisplayName);
            }
        }

        /// <summary>
        /// Follows a name path from the top level of the tree: element i is looked up among the
        /// children of the node found for element i-1. The last node is returned only if every name
        /// matched; a missing name or an empty array yields null. For example, [WS, ProjA, Folder]
        /// returns the Folder node under ProjA, while [WS, Gone, Folder] returns null.
        /// </summary>
        private UltraTreeNode GetNodeForArray(PropertyObject selectedItemArray)
        {
            int numElements = selectedItemArray.GetNumElements();

            TreeNodesCollection nodes = mWorkspaceTreeCtrl.Nodes;
            UltraTreeNode foundNode = null;
            for (int i = 0; i < numElements; i++)
            {
                string wsObjName = selectedItemArray.GetValStringByOffset(i, 0);

                foundNode = GetNodeWithWSObjByName(nodes, wsObjName);
                if (foundNode == null)
                {
                    break;
                }
                nodes = foundNode.Nodes;
            }

            return foundNode;
        }

        /// <summary>
        /// Accepts either a single string path or an array of such paths, told apart by the array's
        /// element type. It selects the node for each path that still resolves, and the last
        /// resolved node becomes active. Paths that no longer resolve are ignored.
        /// </summary>
        private void SelectCorrespondingNodesForArray(PropertyObject selectedItemsArray)
        {
            int numDimensions;
            string dimensionName, formatString;
            PropertyValueTypes arrayDataType;
            selectedItemsArray.GetDimensions("", 0,
                                             out dimensionName, out formatString, out numDimensions, out arrayDataType);

            if (arrayDataType == PropertyValueTypes.PropValType_String)
            {
                UltraTreeNode nodeToSelect = GetNodeForArray(selectedItemsArray);
                if (nodeToSelect != null)
                {
                    nodeToSelect.Selected = true;
                    mWorkspaceTreeCtrl.ActiveNode = nodeToSelect;
                }
            }
            else
            {
                for (int i = 0; i < selectedItemsArray.GetNumElements(); i++)
                {
                    PropertyObject arrayForItem = selectedItemsArray.GetPropertyObjectByOffset(i, 0);
                    UltraTreeNode nodeToSelect = GetNodeForArray(arrayForItem);
                    if (nodeToSelect != null)
                    {
                        nodeToSelect.Selected = true;
                        mWorkspaceTreeCtrl.ActiveNode = nodeToSelect;
                    }
                }
            }
        }

        /// <summary>
        /// Reopens the document windows recorded when the workspace last closed, if the engine's
        /// ReloadDocsWhenOpeningWorkspace option is on. Each entry is expected to be a
        /// '|'-separated string of six fields: path, left, top, width, height and window state,
        /// with numbers in invariant culture. For example, a.seq|10|20|800|600|0 reopens a.seq at
        /// (10, 20), sized 800 by 600, in state 0, which is FormWindowState.Normal.
        /// </summary>
        void OpenSavedDocumentFiles()
        {
            if (MainForm.GetTSEngine().ReloadDocsWhenOpeningWorkspace == false)
            {
                return;
            }

            if (mWorkspaceFile != null)
            {
                PropertyObject props = mWorkspaceFile.OptionsFile.Data;

                if (props.Exists(WORKSPACE_OPENED_DOCUMENTS_PROP, 0))
                {
                    PropertyObject propObj = props.GetPropertyObject(WORKSPACE_OPENED_DOCUMENTS_PROP, 0);

                    int numDims = propObj.GetNumElements();
                    for (int i = 0; i < numDims; i++)
                    {
                        String docPathWindowPosInfo = propObj.GetValStringByOffset(i, 0);

                        string[] parts = docPathWindowPosInfo.Split('|');

                        // Entries with any other field count are skipped.
                        if (parts.Length == 6)
                        {
                            String docPath = parts[0];
                            Point location = new Point(Convert.ToInt32(parts[1], CultureInfo.InvariantCulture),
                                                       Convert.ToInt32(parts[2], CultureInfo.InvariantCulture));
                            Size size = new Size(Convert.ToInt32(parts[3], CultureInfo.InvariantCulture),
                                                 Convert.ToInt32(parts[4], CultureInfo.InvariantCulture));
                            FormWindowState windowState = (FormWindowState)Convert.ToInt32(parts[5], CultureInfo.InvariantCulture);

                            DocumentBase doc = null;
                            // Three reserved names stand for the type palette, station globals and
                            // user manager windows rather than file paths. Any other entry is
                            // reopened only if it has a .seq extension.
                            if (docPath == "TypePaletteFile")
                            {
                                doc = MainForm.GetMainForm().TypePalettes;
                            }
                            else if (docPath == "GlobalsFile")
                            {
                                doc = MainForm.GetMainForm().StationGlobals;
                            }
                            else if (docPath == "UserFile")
                            {
                                doc = MainForm.GetMainForm().UserManager;
                            }
                            else 
                            {
                                if (TSPath.HasExtension(docPath, "seq"))
                                {
                                    doc = MainForm.GetMainForm().OpenSequenceFileDoc(docPath);
                                }
                            }

                            if (doc != null)
                            {
                                doc.Show();
                                doc.WindowState = windowState;
                                doc.Location = location;
                                doc.Size = size;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// For each open document, write the path to a property object array which is maintained
        /// as a workspace option.
        /// </summary>
        bool SavePathOfOpenDocuments(bool closingForShutdown)
        {
            // Builds an empty string array, lets CloseAndSavePathsOfOpenDocuments fill it, and
            // stores it under WORKSPACE_OPENED_DOCUMENTS_PROP only if that step did not cancel. A
            // cancel leaves the earlier saved list in the options data. With no workspace open it
            // returns true and does nothing.
            bool proceed = true;

            if (mWorkspaceFile != null)
            {
                PropertyObject globalSettings = mWorkspaceFile.OptionsFile.Data;
                PropertyObject openOpenDocsArray = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0);
                openOpenDocsArray.SetNumElements(0, 0);

                proceed = CloseAndSavePathsOfOpenDocuments(openOpenDocsArray, closingForShutdown);

                if (proceed)
                {
                    globalSettings.SetPropertyObject(WORKSPACE_OPENED_DOCUMENTS_PROP, 1,
                                                     openOpenDocsArray);
                }
            }
            return proceed;
        }

        /// <summary>
        /// Optionally closes all open documents, then writes the path and window position of each
        /// open document to the given property object array.
        /// </summary>
        static bool CloseAndSavePathsOfOpenDocuments(PropertyObject openedDocumentsArray, bool closingForShutdown)
        {
            bool close = true;

            // Only visible MDI children count, so hidden ones do not trigger the prompt.
            int nCount = 0;

            foreach (System.Windows.Forms.Form form in MainForm.GetMainForm().MdiChildren)
            {
                if (form.Visible)
                {
                    nCount++;
                }
            }

            // There is no prompt during shutdown or when no document window is visible. Answering
            // No keeps close true, so positions are still recorded and the documents stay open.
            // Only a false result from PromptToSaveModifiedFilesAndCloseAll makes this return
            // false.
            if (!closingForShutdown && nCount > 0)
            {
                // Ask whether all open documents should be closed.

                String message = MainForm.RString("WORKSPACE_BROWSER", "CLOSE_ALL_OPEN_DOCUMENTS");

                DialogResult result = MainForm.MsgBox(message, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    close = MainForm.GetMainForm().PromptToSaveModifiedFilesAndCloseAll(PromptToSaveModifiedFilesDlg.Reason.ForCloseAllWindows); // Calls close all
                }
            }
            if (close)
            {
                // Runs after the optional close-all, so it records whatever windows remain open at
                // that point.
                MainForm.GetMainForm().GetPathAndWindowPositionOfOpenFileDocuments(openedDocumentsArray); // Go ahead and save the window positions
            }
            return close;
        }

        /// <summary>
        /// Saves the expanded, selected and top tree items to the
        /// workspace options
        /// </summary>
        void SaveExpandedTreeItems()
        {
            // Rebuilds the three tree-state settings from the current tree and overwrites them in
            // the options data. They are nested containers named after expanded nodes, one name
            // path per selected node, and the name path of the top visible node, left empty when
            // there is none. Names are stored rather than indices, so the state survives
            // reordering but attaches to the first of several siblings with the same display name.
            if (mWorkspaceFile != null)
            {
                PropertyObject globalSettings = mWorkspaceFile.OptionsFile.Data;

                PropertyObject expandedItemsArray = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                expandedItemsArray.SetNumElements(0, 0);

                PropertyObject selectedItemsArray = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                selectedItemsArray.SetNumElements(0, 0);
                PropertyObject topItemArray = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0);
                topItemArray.SetNumElements(0, 0);


                GetExpandedPathsForNodes(expandedItemsArray, mWorkspaceTreeCtrl.Nodes);

                foreach (UltraTreeNode selectedNode in mWorkspaceTreeCtrl.SelectedNodes)
                {
                    PropertyObject selectedItemArray = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0);
                    GetArrayForNode(selectedItemArray, selectedNode);
                    // Each selected node adds its own string array as one element of the container
                    // array.
                    selectedItemsArray.SetPropertyObjectByOffset(0, 1, selectedItemArray);
                }
                if (mWorkspaceTreeCtrl.TopNode != null)
                {
                    GetArrayForNode(topItemArray, mWorkspaceTreeCtrl.TopNode);
                }

                globalSettings.SetPropertyObject(EXPANDED_TREE_ITEMS_PROP, 1,
                                                 expandedItemsArray);
                globalSettings.SetPropertyObject(SELECTED_TREE_ITEM_PROP, 1,
                                                 selectedItemsArray);
                globalSettings.SetPropertyObject(TOP_TREE_ITEM_PROP, 1,
                                                 topItemArray);


            }
        }

        /// <summary>
        /// Records the names of all expanded nodes, recursively
        /// </summary>
        private void GetExpandedPathsForNodes(PropertyObject expandedItemsArray, TreeNodesCollection nodes)
        {
            // Collapsed nodes are skipped with their whole subtree, even when a descendant is
            // itself expanded. ExpandPaths likewise reaches a node only through saved, expanded
            // ancestors.
            foreach (UltraTreeNode node in nodes)
            {
                if (node.Expanded)
                {
                    PropertyObject childObj = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                    childObj.Name = (node.DataKey as WorkspaceObject).DisplayName;
                    expandedItemsArray.SetPropertyObjectByOffset(0, 1, childObj);
                    GetExpandedPathsForNodes(childObj, node.Nodes);
                }
            }
        }
        /// <summary>
        /// Flushes any changes to the 
        /// options file to disk.
        /// </summary>
        /// <returns>true if we should go on
        /// false if this function found an error, and user says it's
        /// not OK to continue on</returns>
        private bool WriteOptionsFile()
        {
            // A write failure asks the user whether to go on. OK returns true and closing
            // continues without the options saved; Cancel returns false and stops
            // CloseCurrentWorkspace.
            try
            {
                if (mWorkspaceFile != null)
                {
                    mWorkspaceFile.OptionsFile.WriteFile(WriteFileFormat.DiskOverwriteSilently);
                }
            }
            catch (COMException ex)
            {
                String strCaption = MainForm.RString("WORKSPACE_BROWSER", "OPTIONS_FILE_WARNING_TITLE");
                String strMessage = ex.Message;
                strMessage += "\n\n";
                strMessage += MainForm.RString("WORKSPACE_BROWSER", "CANT_WRITE_OPTIONS_FILE");
                if (DialogResult.OK != MainForm.MsgBox(strMessage,
                                                    strCaption, MessageBoxButtons.OKCancel,
                                                    MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Either only redraws every node's icons, or rebuilds the tree through RefreshViews with
        /// the structure flag. Does nothing when no workspace is open.
        /// </summary>
        public void RefreshWorkspaceView(bool refreshSCCStateOnly)
        {
            if (mWorkspaceFile != null)
            {
                if (refreshSCCStateOnly)
                {
                    RefreshSCCState();
                }
                else
                {
                    RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
                }
            }
        }
        /// <summary>
        /// Resets a node's left images to at most two: the source control overlay if any, then, for
        /// non-folders, the file icon. Folders instead get the closed and opened folder images as
        /// appearance images, which the tree shows for the collapsed and expanded states.
        /// </summary>
        private void UpdateNodeImages(UltraTreeNode node)
        {
            WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
            node.LeftImages.Clear();

            // add sc images (if needed), then file type
            int nIconSCStatus = GetObjectSCCImage(wsObj);

            if (nIconSCStatus != -1)
            {
                node.LeftImages.Add(nIconSCStatus);
            }

            if (wsObj.ObjectType == WorkspaceObjectTypes.wsFolder)
            {
                node.Override.NodeAppearance.Image = mWorkspaceImageList.Images.IndexOfKey("ni_folder.ico");
                node.Override.ExpandedNodeAppearance.Image = mWorkspaceImageList.Images.IndexOfKey("ni_folder_opened.ico");
            }
            else
            {
                int nImage = GetFileObjectImage(wsObj);

                if (nImage != -1)
                {
                    node.LeftImages.Add(nImage);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree when the flags include StructureOrChildChanged or the workspace
        /// file's change count has moved since it was last recorded. Other refreshes are ignored,
        /// and objToExcludeFromRefreshing is not consulted. Tree state is saved first and reapplied
        /// by the rebuild, so expansion, selection and the top node survive it.
        /// </summary>
        public void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            if (FileHolder.FileObject != null)
            {
                //--------
                // Only update the view if this structure has changed
                // because this is worked off of the structure, not
                // corresponding files.
                //--------
                
                if (((flags & RefreshInfoFlags.StructureOrChildChanged) != 0) || FileHolder.ChangeCountIncremented())
                {
                    SaveExpandedTreeItems();
                    ReinitializeTreeCtrlForFile();
                    FileHolder.RecordChangeCount();
                }
            }
        }

        /// <summary>
        /// Asks the root object to update its status, inside a MakeModal scope for the engine, then
        /// redraws every node's icons from the new status.
        /// </summary>
        public void RefreshAllStatuses()
        {
            using (new MakeModal(MainForm.GetTSEngine()))
            {
                mWorkspaceFile.RootWorkspaceObject.UpdateStatus(0);
            }
            RefreshSCCState();
        }

        private void RefreshSCCState()
        {
            RefreshSCCState(mWorkspaceTreeCtrl.Nodes);
        }

        /// <summary>
        /// Depth-first walk that redraws icons only; labels and structure are left alone.
        /// </summary>
        private void RefreshSCCState(TreeNodesCollection nodes)
        {
            foreach (UltraTreeNode node in nodes)
            {
                UpdateNodeImages(node);
                RefreshSCCState(node.Nodes);
            }
        }

        /// <summary>
        /// Object of the active node, which can differ from the selection; null when no node is
        /// active.
        /// </summary>
        private WorkspaceObject GetActiveWorkspaceObject()
        {
            if (mWorkspaceTreeCtrl.ActiveNode != null)
            {
                return (mWorkspaceTreeCtrl.ActiveNode.DataKey as WorkspaceObject);
            }
            return null;
        }

        /// <summary>
        /// Returns null unless exactly one node is selected.
        /// </summary>
        private WorkspaceObject GetSingleSelectedWorkspaceObject()
        {
            if (mWorkspaceTreeCtrl.SelectedNodes.Count == 1)
            {
                return (mWorkspaceTreeCtrl.SelectedNodes[0].DataKey as WorkspaceObject);
            }

            return null;
        }

        /// <summary>
        /// Objects of all selected nodes; an empty list when nothing is selected.
        /// </summary>
        private List<WorkspaceObject> GetSelectedWorkspaceObjects()
        {
            List<WorkspaceObject> objList = new List<WorkspaceObject>();

            foreach (UltraTreeNode selectedNode in mWorkspaceTreeCtrl.SelectedNodes)
            {
                objList.Add(selectedNode.DataKey as WorkspaceObject);
            }

            return objList;
        }

        /// <summary>
        /// Runs one source control command on all selected objects in a single call and returns its
        /// result. For undo check-out, the recorded modification time of each selected object's
        /// Path is reset first, before the command acts on those files.
        /// </summary>
        public bool DoSCCOperationOnSelectedNodes(SourceControlCommands operation, int options)
        {
            List<WorkspaceObject> selObjs = GetSelectedWorkspaceObjects();

            if (operation == SourceControlCommands.SCCUndoCheckOut)
            {
                foreach (WorkspaceObject wsObj in selObjs)
                {
                    mFileHolder.ResetDiskFileModTime(wsObj.Path);
                }
            }
            return SourceControl.DoSCCOperation(MainForm.GetMainForm(), operation, options, selObjs);
        }


        /// <summary>
        /// Add and remove change whether objects are under source control, so all statuses and
        /// icons are refreshed afterwards. Get Latest, history and differences skip that refresh.
        /// </summary>
        private void OnAddToSourceControl(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCAddFile, 0);
            RefreshAllStatuses();
        }
        private void OnRemoveFromSourceControl(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCRemoveFromSC, 0);
            RefreshAllStatuses();
        }
        private void OnGetLatestVersion(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCGetLatestVersion, 0);
        }
        private void OnCheckOut(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCCheckOut, 0);
            RefreshAllStatuses();
        }
        /// <summary>
        /// A successful check-in sets PromptForCheckout again, so
        /// ConfirmWorkspaceOrProjectFileIsCheckedOut will ask about checking out the next time.
        /// </summary>
        private void OnCheckIn(Object sender, EventArgs e)
        {
            if (DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCCheckIn, 0))
            {
                FileHolder.PromptForCheckout = true;
            }
            RefreshAllStatuses();
        }
        private void OnUndoCheckOut(Object sender, EventArgs e)
        {
            // As with check-in, a successful undo check-out sets the check-out prompt again.
            if (DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCUndoCheckOut, 0))
            {
                FileHolder.PromptForCheckout = true;
            }
            RefreshAllStatuses();
        }
        private void OnRefreshAllStatuses(Object sender, EventArgs e)
        {
            RefreshAllStatuses();
        }

        /// <summary>
        /// Shows the properties dialog for the single selected object. The menu item is enabled
        /// only with one selected node, and Alt+double-click selects exactly one first. The dialog
        /// opens read-only when the user lacks EditWorkspace, or when
        /// ConfirmWorkspaceOrProjectFileIsCheckedOut returns false; the check-out question is only
        /// asked when the user has the privilege.
        /// </summary>
        private void OnProperties(Object sender, EventArgs e)
        {
            WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();

            int flags = 0;

            if (!MainForm.GetTSEngine().CurrentUserHasPrivilege("EditWorkspace"))
            {
                flags |= (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly;
            }

            if ((flags & (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly) == 0 && !ConfirmWorkspaceOrProjectFileIsCheckedOut(wsObj))
            {
                flags |= (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly;
            }

            int nResult = wsObj.AsPropertyObject().DisplayPropertiesDialog("", mWorkspaceFile.AsPropertyObjectFile(), flags);

            // PDRFlag_DoOperation means files may have been added or removed. Modification times
            // are then updated and every view is refreshed.
            bool fileMayHaveBeenModified = (nResult & (int)PropertiesDialogResultFlags.PDRFlag_DoOperation) != 0;

            if (fileMayHaveBeenModified)
            {
                mFileHolder.UpdateDiskFileModTimesForNewAndRemovedFiles();
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }
        }

        private void OnShowHistory(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCDisplayHistory, 0);
        }
        private void OnShowDifferences(Object sender, EventArgs e)
        {
            DoSCCOperationOnSelectedNodes(SourceControlCommands.SCCShowDifferences, 0);
        }

        /// <summary>
        /// Climbs parent containers until it reaches a project object and returns it; a project
        /// returns itself. It returns null for the workspace root, and when the climb reaches the
        /// root without meeting a project, for example for a file placed directly under the
        /// workspace.
        /// </summary>
        private WorkspaceObject GetProjectWorkspaceObject(WorkspaceObject obj)
        {
            WorkspaceObject parentObj = null;
            if (obj.ObjectType != WorkspaceObjectTypes.wsWorkspace)
            {
                if (obj.ObjectType == WorkspaceObjectTypes.wsProject)
                {
                    return obj;
                }
                parentObj = obj.GetParentContainer();
                if (parentObj != null)
                {
                    return GetProjectWorkspaceObject(parentObj);
                }
            }
            return parentObj;
        }

        /// <summary>
        /// Offers to add newly inserted file objects to source control. This runs only when the
        /// workspace is connected, the user has UseSourceControl and the engine's
        /// PromptWhenAddingFilesToSC option is on. Objects already under source control, or whose
        /// absolute path is empty, are left out. Every remaining object is passed to the add on
        /// Yes, while the message lists the distinct paths.
        /// </summary>
        public void AddNewFilesToSourceControl(WorkspaceObject[] newFileObjs)
        {
            int len = newFileObjs.Length;

            ArrayList fileNameList = new ArrayList();
            List<WorkspaceObject> newSCCObjList = new List<WorkspaceObject>();

            if (mWorkspaceFile.IsConnectedToSCProvider &&
                MainForm.GetTSEngine().CurrentUserHasPrivilege("UseSourceControl") && MainForm.GetTSEngine().PromptWhenAddingFilesToSC)
            {

                for (int i = 0; i < len; i++)
                {
                    // workspace object that is not in SC: build file path list to display in message box and
                    // build an object list to pass to DoSCCOperation
                    if (!SourceControl.IsObjectInSC(newFileObjs[i]))
                    {
                        string absFilePath = newFileObjs[i].GetAbsolutePath();
                        if (absFilePath != "")
                        {
                            newSCCObjList.Add(newFileObjs[i]);
                            if (!fileNameList.Contains(absFilePath))
                            {
                                fileNameList.Add(absFilePath);
                            }
                        }
                    }
                }

                if (newSCCObjList.Count != 0)
                {
                    // Ask the user if they want to add the new file to SCC
                    string msg = MainForm.RString("WORKSPACE_BROWSER", "ADD_NEW_FILES_TO_SCC");
                    ArrayList nonDupFilesInLLBs = new ArrayList();
                    for (int i = 0; i < fileNameList.Count; i++)
                    {
                        // The message lists at most 20 paths and then an ellipsis, but all objects
                        // are still added on Yes. With 25 new files, the user sees 20 names
                        // followed by "...".
                        if (i == 20)
                        {
                            msg += "...\n";
                            break;
                        }
                        string fileName = fileNameList[i] as string;
                        // A path inside an LLB is shown as the LLB's path, so several VIs from one
                        // library can appear as a single entry.
                        if (TSPath.IsPathAndInAnLLB(fileName))
                        {
                            fileName = TSPath.RemoveFileComponent(fileName);
                        }

                        //------------------------
                        // Only add non dupes
                        //------------------------
                        if (nonDupFilesInLLBs.BinarySearch(fileName) < 0)
                        {
                            nonDupFilesInLLBs.Add(fileName);
                            msg += fileName;
                            msg += '\n';
                        }
                    }
                    DialogResult result = MainForm.MsgBox(msg, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                      MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Yes)
                    {
                        SourceControl.DoSCCOperation(MainForm.GetMainForm(),
                                                                SourceControlCommands.SCCAddFile, 1, newSCCObjList);
                        RefreshAllStatuses();
                    }
                }
            }
        }

        /// <summary>
        /// Passes the given objects to parent.InsertCodeModules as an array and shows a message if
        /// nothing was inserted. New file objects are offered to source control and the tree is
        /// rebuilt. A COM error is shown and leaves the tree without a rebuild. An empty list
        /// returns at once without asking anything.
        /// </summary>
        private void InsertCodeModules(WorkspaceObject parent, ArrayList objects)
        {
            bool bModified = false;

            if (objects.Count == 0)
            {
                return;
            }

            try
            {
                WorkspaceObject[] insertObjArray = new WorkspaceObject[objects.Count];

                for (int i = 0; i < objects.Count; i++)
                {
                    insertObjArray[i] = objects[i] as WorkspaceObject;
                }

                WorkspaceObject[] newFileObjs = parent.InsertCodeModules(insertObjArray) as WorkspaceObject[];

                if (newFileObjs.Length == 0)
                {
                    MainForm.MsgBox(MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_NO_CODE_MODULES_INSERTED"),
                                    MessageBoxIcon.Information);
                }
                else
                {
                    bModified = true;
                    AddNewFilesToSourceControl(newFileObjs);
                }
            }
            catch (COMException ex)
            {
                MainForm.DisplayException(ex);
            }
            if (bModified)
            {
                RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }
        }

        /// <summary>
        /// Decides whether an edit to the workspace file, or to the object's project file, may go
        /// ahead, checking it out of source control if the user agrees. It returns true at once
        /// when the file is writable or not checked in. For a read-only, checked-in file it may
        /// return the AllowEditingReadOnlyFiles setting without asking. Otherwise it asks: Yes
        /// succeeds only if the check-out succeeded without reloading the file and left the object
        /// checked out; No returns the setting.
        /// </summary>
        private bool ConfirmWorkspaceOrProjectFileIsCheckedOut(WorkspaceObject obj)
        {
            bool prevCheckoutChoice = MainForm.GetConfigFile().AllowEditingReadOnlyFiles;

            bool isWorkspaceObject = (obj.ObjectType == WorkspaceObjectTypes.wsWorkspace);
            PropertyObjectFile projectFile = null;

            if (isWorkspaceObject)
            {
                projectFile = mWorkspaceFile.AsPropertyObjectFile();
            }
            else
            {
                projectFile = obj.ProjectFile;
                if (projectFile == null)
                {
                    // this is the case if we are inserting a code module into the 
                    // workspace object, so just use the workspace file as the project file path
                    // and use the root workspace object so that we check out the workspace file
                    // before inserting code modules.
                    isWorkspaceObject = true;
                    projectFile = mWorkspaceFile.AsPropertyObjectFile();
                    obj = mWorkspaceFile.RootWorkspaceObject;
                }
            }

            // projectFile is always set by this point. obj becomes the project object, because
            // checked-in state and check-out apply to the project rather than to a folder or file
            // inside it.
            if (projectFile != null)
            {
                if (!isWorkspaceObject)
                {
                    obj = GetProjectWorkspaceObject(obj);
                }
                if (projectFile.IsDiskFileReadOnly && SourceControl.IsObjectCheckedIn(obj))
                {
                    //----------------------
                    // If it's in SCC and checked-in, then attempt a checkout before doing anything
                    //----------------------

                    if (!MainForm.GetTSEngine().CurrentUserHasPrivilege("UseSourceControl") || !MainForm.GetTSEngine().CheckOutFilesWhenEdited || (prevCheckoutChoice && !FileHolder.PromptForCheckout))
                    {
                        return prevCheckoutChoice;
                    }

                    string msg = projectFile.Path + "\n";

                    if (isWorkspaceObject)
                    {
                        msg += MainForm.RString("WORKSPACE_BROWSER", "CHECKOUT_WORKSPACE_FILE");
                    }
                    else
                    {
                        msg += MainForm.RString("WORKSPACE_BROWSER", "CHECKOUT_PROJECT_FILE");
                    }

                    DialogResult nResult = MainForm.MsgBox(msg,
                                                MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button1);

                    if (nResult == DialogResult.Yes)
                    {
                        bool bReloaded;
                        // check out the file
                        if (!SourceControl.DoSCCOperation(MainForm.GetMainForm(),
                            SourceControlCommands.SCCCheckOut, 1, obj, out bReloaded))
                        {
                            return false;
                        }

                        RefreshAllStatuses();

                        // A reload during check-out ends the operation: the user is told and false
                        // is returned, even though the file is now checked out.
                        if (bReloaded)
                        {
                            msg = MainForm.RString("SEQEDIT_DIALOGS", "FILE_RELOADED_OPERATION_CANNOT_CONTINUE");
                            MainForm.MsgBox(msg);
                            return false;
                        }
                        else if (!SourceControl.IsObjectCheckedOut(obj))
                        {
                            if (isWorkspaceObject)
                            {
                                msg = MainForm.RString("WORKSPACE_BROWSER", "WORKSPACE_FILE_NOT_CHECKED_OUT");
                            }
                            else
                            {
                                msg = MainForm.RString("WORKSPACE_BROWSER", "PROJECT_NOT_CHECKED_OUT");
                            }
                            //We were unable to check out the project workspace file so don't save it.
                            MainForm.MsgBox(msg);
                            return false;
                        }
                    }
                    else
                    {
                        //---------------
                        // The user doesn't want to check out, so don't prompt again
                        //---------------
                        if (prevCheckoutChoice)
                        {
                            FileHolder.PromptForCheckout = false;
                        }
                        return prevCheckoutChoice;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Renames a new folder object if a sibling node already shows the same display name,
        /// appending _2, _3 and so on until the name is free. With siblings Data and Data_2, a new
        /// Data becomes Data_3. The comparison is exact and case-sensitive and only looks at the
        /// parent node's direct children.
        /// </summary>
        private static void MakeFolderNameUnique(UltraTreeNode parentNode, WorkspaceObject folderObj)
        {
            Hashtable htItems = new Hashtable();
            foreach (UltraTreeNode node in parentNode.Nodes)
            {
                string str = (node.DataKey as WorkspaceObject).DisplayName;
                if (!htItems.ContainsKey(str))
                {
                    htItems.Add(str, str);
                }
            }

            if (htItems.ContainsKey(folderObj.DisplayName))
            {
                bool bUniqueName = false;

                int nCounter = 2; // "MyFolder_2", "MyFolder_3", "MyFolder_4  etc; 

                while (!bUniqueName)
                {
                    string uniqueFolderName = folderObj.DisplayName + "_" + MiscUtil.IntToString(nCounter, false);

                    if (!htItems.ContainsKey(uniqueFolderName)) // found a unique name!
                    {
                        bUniqueName = true;
                        folderObj.DisplayName = uniqueFolderName;
                    }
                    nCounter++;
                }
            }
        }

        /// <summary>
        /// True when a direct child that has a file matches both the absolute path and the code
        /// module sequence file path under TSPath.PathCompare. Deeper descendants are not checked.
        /// </summary>
        private static bool IsDuplicateFileObject(WorkspaceObject parentWsObj, String absoluteFilePath, String seqFilePath)
        {
            bool duplicate = false;
            int numContained = parentWsObj.NumContainedObjects;
            for (int j = 0; j < numContained; j++)
            {
                WorkspaceObject child = parentWsObj.GetContainedObject(j);
                if (SourceControl.ObjectHasFile(child))
                {
                    String childAbsoluteFilePath = child.GetAbsolutePath();
                    String childSeqFilePath = child.CodeModuleSeqFilePath;
                    if (TSPath.PathCompare(childAbsoluteFilePath, absoluteFilePath) == 0 &&
                        TSPath.PathCompare(childSeqFilePath, seqFilePath) == 0)
                    {
                        duplicate = true;
                        break;
                    }
                }
            }
            return duplicate;
        }

        /// <summary>
        /// Only objects that have a file, according to SourceControl.ObjectHasFile, are checked for
        /// duplicates. Objects without one can always be inserted.
        /// </summary>
        bool CanInsertObject(WorkspaceObject parentWsObj, WorkspaceObject wsObj)
        {
            bool bOk = true;
            if (SourceControl.ObjectHasFile(wsObj))
            {
                String absoluteFilePath = wsObj.GetAbsolutePath();
                String seqFilePath = wsObj.CodeModuleSeqFilePath;

                bOk = !IsDuplicateFileObject(parentWsObj, absoluteFilePath, seqFilePath);
            }
            return bOk;
        }

        /// <summary>
        /// Returns the index of the first child that should follow the new object, or the child
        /// count to append. For example, with children [Alpha (folder), Gamma (folder), a.seq,
        /// c.seq], folder Beta gets 1, folder Zeta gets 2, b.seq gets 3 and z.seq gets 4. The
        /// compare must be strictly greater than zero, so a name equal to an existing one goes
        /// after it.
        /// </summary>
        private static int GetInsertionIndex(WorkspaceObject parentWorkspaceObj, WorkspaceObject wsObjToInsert)
        {
            bool isFolder = wsObjToInsert.ObjectType == WorkspaceObjectTypes.wsFolder;
            string toInsertName = wsObjToInsert.DisplayName;

            int nNumChildren = parentWorkspaceObj.NumContainedObjects;
            int i = 0;
            for (; i < nNumChildren; i++)
            {
                WorkspaceObject wsObj = parentWorkspaceObj.GetContainedObject(i);
                bool currIsFolder = (wsObj.ObjectType == WorkspaceObjectTypes.wsFolder);

                // The folders are sorted in front of the files.
                // Both files and folders are in sorted order.

                if ((isFolder && !currIsFolder) || ((isFolder == currIsFolder) &&
                                                    (MiscUtil.StringCompareIgnoreCase(wsObj.DisplayName, toInsertName) > 0)))
                {
                    break; // found the insertion point
                }
            }
            return i; // didn't find it so just stick it at the end
        }

        /// <summary>
        /// Searches the children, and with recurse their descendants depth first, for an object
        /// with a file whose absolute path equals absFilePath under TSPath.PathCompare. The parent
        /// itself is not compared.
        /// </summary>
        private bool ObjectContainsFilePath(WorkspaceObject parentWorkspaceObj, string absFilePath, bool recurse)
        {
            bool found = false;

            int nNumChildren = parentWorkspaceObj.NumContainedObjects;
            for (int i = 0; i < nNumChildren; i++)
            {
                WorkspaceObject wsObj = parentWorkspaceObj.GetContainedObject(i);

                if (SourceControl.ObjectHasFile(wsObj) && TSPath.PathCompare(wsObj.GetAbsolutePath(), absFilePath) == 0)
                {
                    found = true;
                    break;
                }
                else if (recurse)
                {
                    if (ObjectContainsFilePath(wsObj, absFilePath, recurse))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Mirrors a disk directory into the workspace model under wsParentObj, recursing into
        /// every subdirectory as a new folder object. With addFiles set, .seq files are inserted at
        /// once, and other files wait for a final pass after the subfolders are built; that pass
        /// skips any path already present below wsParentObj. The project file, the options file and
        /// the workspace's .opt file are never added. Each new file object is appended to fileObjs,
        /// and only the model changes.
        /// </summary>
        private void CreateDirectoryStructure(WorkspaceObject wsParentObj,
                                              String absPath,
                                              String parentPath,
                                              String projectPath,
                                              bool addFiles,
                                              String optionsFilePath,
                                              String optFilePath,
                                              ArrayList fileObjs)
        {
            ArrayList nonTsFilePaths = new ArrayList();

            if (addFiles)
            {
                //------------------------
                // get all the files in this directory
                //------------------------
                string[] files = Directory.GetFiles(absPath);

                foreach (string file in files)
                {
                    // seqFilePath is built from parentPath, not absPath. New file objects get this
                    // form, while the comparisons below use absolute paths.
                    string seqFilePath = Path.Combine(parentPath, Path.GetFileName(file));
                    if (TSPath.HasExtension(file, "seq"))
                    {
                        WorkspaceObject wsFileObj = wsParentObj.NewFile(seqFilePath);
                        fileObjs.Add(wsFileObj);
                        int nInsertionIndex = GetInsertionIndex(wsParentObj, wsFileObj);
                        wsParentObj.InsertObject(wsFileObj, nInsertionIndex);
                        AddUsedTypes(wsFileObj);
                    }
                    else
                    {
                        String absFilePath = Path.Combine(absPath, Path.GetFileName(file));
                        // Compared as absolute paths, so the project, options and .opt files are
                        // excluded wherever they sit in the directory tree.
                        if (TSPath.PathCompare(projectPath, absFilePath) != 0 && TSPath.PathCompare(optionsFilePath, absFilePath) != 0 && TSPath.PathCompare(optFilePath, absFilePath) != 0)
                        {
                            nonTsFilePaths.Add(seqFilePath);
                        }
                    }
                }
            }

            //------------------------
            // now go through all the directories
            //------------------------
            string[] childDirs = Directory.GetDirectories(absPath);
            // Subfolders are created whether or not addFiles is set, so answering No to adding
            // files still copies the directory structure.
            foreach (string childDir in childDirs)
            {
                string childDirPath = Path.Combine(parentPath, Path.GetFileName(childDir));
                WorkspaceObject wsFolderObj = wsParentObj.NewFolder(Path.GetFileName(childDir));

                int nInsertionIndex = GetInsertionIndex(wsParentObj, wsFolderObj);

                wsParentObj.InsertObject(wsFolderObj, nInsertionIndex);
                AddUsedTypes(wsFolderObj);

                String absChildDir = Path.Combine(absPath, Path.GetFileName(childDir));
                CreateDirectoryStructure(wsFolderObj, absChildDir, childDirPath, projectPath, addFiles, optionsFilePath, optFilePath, fileObjs);
            }

            if (addFiles)
            {
                // Add the other files in this directory that are not yet contained in the workspace object.
                try
                {
                    // An exception here is shown and ends this final pass for this directory only;
                    // the subfolders are already built.
                    foreach (String nonTsFile in nonTsFilePaths)
                    {
                        String nonTsAbsFile = Path.Combine(absPath, Path.GetFileName(nonTsFile));
                        if (!ObjectContainsFilePath(wsParentObj, nonTsAbsFile, true))
                        {
                            WorkspaceObject wsFileObj = wsParentObj.NewFile(nonTsFile);
                            fileObjs.Add(wsFileObj);
                            int nInsertionIndex = GetInsertionIndex(wsParentObj, wsFileObj);
                            wsParentObj.InsertObject(wsFileObj, nInsertionIndex);
                            AddUsedTypes(wsFileObj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MainForm.DisplayException(ex);
                }
            }
        }

        /// <summary>
        /// Asks for a directory, starting in the project file's directory, then asks whether to add
        /// all files. A new folder object named after the chosen directory is inserted under
        /// parentObj and filled by CreateDirectoryStructure; addFilesToSCC is passed on as
        /// addFiles. fileObjs receives the new file objects, empty when there are none, and stays
        /// null when the dialog is cancelled, which returns false.
        /// </summary>
        bool DisplayAddFolderFromDiskDialog(WorkspaceObject parentObj, out WorkspaceObject[] fileObjs)
        {
            bool retVal = false;


            String[] mSelectedFileNames;
            String[] mSelectedFilePaths;

            object missing = Type.Missing;
            object missing2 = Type.Missing;
            String caption;
            fileObjs = null;

            if (parentObj.ObjectType == WorkspaceObjectTypes.wsFolder)
            {
                caption = MainForm.RString("SEQEDIT_DIALOGS", "ADD_FOLDER_TO_FOLDER_TITLE");
            }
            else
            {
                caption = MainForm.RString("SEQEDIT_DIALOGS", "ADD_FOLDER_TO_PROJECT_TITLE");
            }


            PropertyObjectFile projectFile = parentObj.ProjectFile;
            int flags = 653;
            int exFlags = 4100;
            String projectDir = Path.GetDirectoryName(projectFile.Path);
            bool result = MainForm.GetTSEngine().DisplayFileDialog(caption,
                         "",
                         projectDir,
                         out mSelectedFileNames,
                         out mSelectedFilePaths,
                         flags,
                         "",
                         exFlags,
                         "", projectFile, ref missing, ref missing2);

            if (result)
            {
                bool addFilesToSCC = false;

                String message = MainForm.RString("WORKSPACE_BROWSER", "ADD_ALL_FILES");
                String dialogTitle = MainForm.RString("WORKSPACE_BROWSER", "ADD_ALL_FILES_TITLE");

                DialogResult msgResult = MainForm.MsgBox(message, dialogTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (msgResult == DialogResult.Yes)
                {
                    addFilesToSCC = true;
                }

                using (new AutoWaitCursor())
                {
                    // Folder Selected
                    String folder = mSelectedFilePaths[0];
                    String relPath = mSelectedFileNames[0];
                    String dirName = Path.GetFileName(relPath);
                    WorkspaceObject wsFolderObj = parentObj.NewFolder(dirName);

                    // insert the sub folder and set it as the new parent
                    int nInsertionIndex = GetInsertionIndex(parentObj, wsFolderObj);

                    parentObj.InsertObject(wsFolderObj, nInsertionIndex);
                    AddUsedTypes(wsFolderObj);

                    String optionsFilePath = mWorkspaceFile.OptionsFile.Path;
                    // The .opt path is derived from the workspace path by changing the extension,
                    // so x.tsw becomes x.opt.
                    String optFilePath = Path.ChangeExtension(mWorkspaceFile.AsPropertyObjectFile().Path, "opt");
                    String projectPath = parentObj.ProjectFile.Path;

                    ArrayList arrList = new ArrayList();
                    CreateDirectoryStructure(wsFolderObj, folder, relPath, projectPath, addFilesToSCC, optionsFilePath, optFilePath, arrList);

                    fileObjs = new WorkspaceObject[arrList.Count];

                    for (int i = 0; i < arrList.Count; i++)
                    {
                        fileObjs[i] = arrList[i] as WorkspaceObject;
                    }

                    // The new folder's file is marked modified here, so callers only need to
                    // rebuild the tree.
                    MarkAssociatedFileForWSObjectAsModified(wsFolderObj);
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Registers the types the object uses with the workspace file holder, without a type usage
        /// list; paste passes the list it unserialized instead.
        /// </summary>
        void AddUsedTypes(WorkspaceObject obj)
        {
            FileHolder.AddUsedTypes(obj.AsPropertyObject(), null);
        }

        /// <summary>
        /// Inserts a folder tree from disk under the active object once check-out is confirmed. It
        /// then offers the new files to source control and rebuilds the tree.
        /// </summary>
        private void OnInsertNewFolderFromDisk(Object sender, EventArgs e)
        {
            WorkspaceObject parentObj = GetActiveWorkspaceObject();

            // confirm checkout of workspace or project

            if (!ConfirmWorkspaceOrProjectFileIsCheckedOut(parentObj))
            {
                return;
            }

            WorkspaceObject[] fileObjsArray = null;
            if (DisplayAddFolderFromDiskDialog(parentObj, out fileObjsArray))
            {
                if (mWorkspaceFile.IsConnectedToSCProvider)
                {
                    AddNewFilesToSourceControl(fileObjsArray);
                }

                RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }

        }

        /// <summary>
        /// The OnInsertNewProject() menu/popup handler
        /// Responds to the Insert New Project menu command
        /// </summary>
        private void OnInsertNewProject(Object sender, EventArgs e)
        {
            InsertProject(true);
        }

        /// <summary>
        /// The OnAddProject() menu/popup handler
        /// Responds to the Add Project menu command
        /// </summary>
        private void OnAddProject(Object sender, EventArgs e)
        {
            InsertProject(false);
        }

        private void OnAnalyzeWorkspace(object sender, EventArgs e)
        {
            // Starts analysis of the whole workspace. The menu item's enabled state comes from
            // AnalyzerPane.CanStartAnalysisForWorkspace.
            MainForm.GetMainForm().AnalyzerPane.StartWorkspaceAnalysis();
        }

        /// <summary>
        /// Shows the file dialog for creating or adding .tpj project files and fills selectedPaths
        /// with the names to insert. A new project file is written to disk at once, empty; a write
        /// error is shown, but the name is still returned. When adding, chosen files that already
        /// exist as direct children of workspaceObject are left out and listed in one message.
        /// Returns true whenever the dialog is confirmed, even if every file was a duplicate.
        /// </summary>
        bool DisplayProjectDialog(PropertyObjectFile workspaceFile, WorkspaceObject workspaceObject, bool createNew, ArrayList selectedPaths)
        {
            selectedPaths.Clear(); // first ...
            bool retVal = false;

            String[] mSelectedFileNames;
            String[] mSelectedFilePaths;

            object missing = Type.Missing;
            object missing2 = Type.Missing;

            String caption;

            String filter = MainForm.RString("COMMON_DLG", "PROJECT_FILES");
            filter += " (*.tpj)|*.tpj|";
            filter += MainForm.RString("COMMON_DLG", "ALL_FILES");
            filter += " (*.*)|*.*||";

            int flags = 133;
            int exFlags = 4;

            if (createNew)
            {
                caption = MainForm.RString("SEQEDIT_DIALOGS", "NEW_PROJECT_DLG_TITLE");
                exFlags |= 2048;
                flags |= 88;
            }
            else
            {
                caption = MainForm.RString("SEQEDIT_DIALOGS", "ADD_PROJECT_DLG_TITLE");
                exFlags |= 4608;
            }

            String path = workspaceFile.Path;

            // We will want this default file for the save As Dialog
            String DefNewProjName = MainForm.RString("SEQEDIT_MISC", "INITIAL_NEW_PROJECT_NAME");

            // A new project defaults to the resource's initial project name in the workspace
            // file's directory. Otherwise, or if that name is empty, the dialog starts on * in
            // that directory.
            if (createNew && DefNewProjName.Length > 0)
            {
                String defPath = TSPath.SetFileName(path, DefNewProjName);

                path = defPath;
            }
            else
            {
                path = TSPath.SetFileName(path, "*");
            }

            bool result = MainForm.GetTSEngine().DisplayFileDialog(caption,
                                             "", // default relative path.
                                             path,
                                             out mSelectedFileNames,
                                             out mSelectedFilePaths,
                                             flags,
                                             "tpj",
                                             exFlags,
                                             filter, workspaceFile, ref missing, ref missing2);

            if (result)
            {
                if (createNew)
                {
                    PropertyObjectFile projectFile = MainForm.GetTSEngine().NewPropertyObjectFile(PropertyObjectFileTypes.OTProjectFile);

                    projectFile.Path = mSelectedFilePaths[0];

                    try
                    {
                        projectFile.WriteFile(WriteFileFormat.DiskOverwriteSilently);
                    }
                    catch (COMException ex)
                    {
                        MainForm.DisplayException(ex);
                    }

                    selectedPaths.Add(mSelectedFileNames[0]);

                    retVal = true;
                }
                else
                {
                    // open existing project ...
                    ArrayList dupSelectedFileNames = new ArrayList();
                    // The duplicate test uses the absolute path, while selectedPaths receives the
                    // dialog's file-name form, which InsertProject passes to NewFile.
                    for (int i = 0; i < mSelectedFileNames.Length; i++)
                    {
                        // check for duplicates...
                        if (!IsDuplicateFileObject(workspaceObject, mSelectedFilePaths[i], ""))
                        {
                            selectedPaths.Add(mSelectedFileNames[i]);
                        }
                        else
                        {
                            dupSelectedFileNames.Add(mSelectedFileNames[i]);
                        }
                    }

                    if (dupSelectedFileNames.Count > 0)
                    {
                        String dupMsg = MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_OBJ_ALREADY_EXISTS");
                        foreach (String name in dupSelectedFileNames)
                        {
                            dupMsg += "\n";
                            dupMsg += name;
                        }
                        MainForm.MsgBox(dupMsg);
                    }

                    retVal = true;

                }
            }
            return retVal;
        }

        /// <summary>
        /// The InsertProject() method Adds projects to the
        /// active workspace
        /// </summary>
        /// <param name="newProject"></param>
        private void InsertProject(bool newProject)
        {
            // Adds the projects chosen in DisplayProjectDialog under the active object; the menu
            // offers this only on the root workspace. Each name becomes a file object, inserted in
            // sorted position if CanInsertObject agrees, and the workspace is marked modified. For
            // a new project, its project file is saved if modified. Afterwards, file modification
            // times are updated, projects are offered to source control when connected, and the
            // tree is rebuilt.
            WorkspaceObject wsObj = GetActiveWorkspaceObject();

            if (!ConfirmWorkspaceOrProjectFileIsCheckedOut(wsObj))
            {
                return;
            }

            ArrayList paths = new ArrayList();
            bool result = DisplayProjectDialog(FileHolder.FileObject, wsObj, newProject, paths);

            if (result)
            {
                ArrayList addedProject = new ArrayList();
                foreach (String name in paths)
                {
                    WorkspaceObject newObj = wsObj.NewFile(name);
                    if (CanInsertObject(wsObj, newObj))
                    {
                        int insertIndex = GetInsertionIndex(wsObj, newObj);
                        wsObj.InsertObject(newObj, insertIndex);
                        MarkAssociatedFileForWSObjectAsModified(wsObj);
                        addedProject.Add(newObj);
                        AddUsedTypes(newObj);
                        if (newProject)
                        {
                            newObj.ProjectFile.SaveFileIfModified(false);
                        }
                    }
                }

                mFileHolder.UpdateDiskFileModTimesForNewAndRemovedFiles();

                if (mWorkspaceFile.IsConnectedToSCProvider)
                {
                    WorkspaceObject[] _addedObj = new WorkspaceObject[addedProject.Count];

                    for (int i = 0; i < addedProject.Count; i++)
                    {
                        _addedObj[i] = addedProject[i] as WorkspaceObject;
                    }

                    AddNewFilesToSourceControl(_addedObj);
                }

                RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }
        }

        /// <summary>
        /// Shows a file dialog starting in the project's directory. For each chosen file that is
        /// not already a direct child, it creates, without inserting, a new file object under
        /// parentObj. Duplicates are reported in one message. Returns true whenever the dialog was
        /// confirmed, even when every file was a duplicate and fileObjs is empty.
        /// </summary>
        bool DisplayAddFilesDialog(WorkspaceObject parentObj, ArrayList fileObjs)
        {
            fileObjs.Clear();
            bool retVal = false;

            String[] mSelectedFileNames;
            String[] mSelectedFilePaths;

            object missing = Type.Missing;
            object missing2 = Type.Missing;

            String filter = MainForm.RString("COMMON_DLG", "CODE_MODULE_FILES");
            filter += " (*.seq;*.c;*.cpp;*.h;*.vi;*.llb;*.lvlibp;*.lvclass;*.lvproj;*.dll;*.gvi;*.lvproject;*.gll)|*.seq;*.c;*.cpp;*.h;*.vi;*.llb;*.lvlibp;*.lvclass;*.lvproj;*.dll;*.gvi;*.lvproject;*.gll|";
            filter += MainForm.RString("COMMON_DLG", "ALL_FILES");
            filter += " (*.*)|*.*||";

            String caption = MainForm.RString("SEQEDIT_DIALOGS", "ADD_FILES_TITLE");

            PropertyObjectFile projectFile = parentObj.ProjectFile;

            int flags = 2181;
            int exFlags = 4612;
            String path = projectFile.Path;

            path = TSPath.SetFileName(path, "*");

            bool result = MainForm.GetTSEngine().DisplayFileDialog(caption,
                                             "", // default relative path.
                                             path,
                                             out mSelectedFileNames,
                                             out mSelectedFilePaths,
                                             flags,
                                             "seq",
                                             exFlags,
                                             filter, projectFile, ref missing, ref missing2);

            if (result)
            {
                ArrayList dupSelectedFileNames = new ArrayList();
                // Sequence Files Selected
                for (int i = 0; i < mSelectedFileNames.Length; i++)
                {

                    // check for duplicates...
                    if (!IsDuplicateFileObject(parentObj, mSelectedFilePaths[i], ""))
                    {
                        WorkspaceObject wsObj = parentObj.NewFile(mSelectedFileNames[i]);

                        fileObjs.Add(wsObj);
                    }
                    else
                    {
                        dupSelectedFileNames.Add(mSelectedFileNames[i]);
                    }
                }

                if (dupSelectedFileNames.Count > 0)
                {
                    String dupMsg = MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_OBJ_ALREADY_EXISTS");
                    foreach (String name in dupSelectedFileNames)
                    {
                        dupMsg += "\n";
                        dupMsg += name;
                    }
                    MainForm.MsgBox(dupMsg);
                }

                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// This method is called when the user says to add a
        /// bunch of new workspace objects to a folder.
        /// It pops up a file selection dialog box, and then
        /// attempts to add the file objects to the workspace
        /// </summary>
        private void OnAddFilesToContainer(Object sender, EventArgs e)
        {
            // Inserts each object from DisplayAddFilesDialog in sorted position, rechecking with
            // CanInsertObject, and marks its file modified. It then offers the inserted objects to
            // source control when connected and rebuilds the tree.
            WorkspaceObject wsObj = GetActiveWorkspaceObject();

            // confirm that the workspace/project file is checked out before any updates are made to 
            // the file.

            if (!ConfirmWorkspaceOrProjectFileIsCheckedOut(wsObj))
            {
                return;
            }

            ArrayList objects = new ArrayList();
            bool result = DisplayAddFilesDialog(wsObj, objects);
            if (result)
            {
                ArrayList insertedObj = new ArrayList();
                foreach (WorkspaceObject addWsObj in objects)
                {
                    if (CanInsertObject(wsObj, addWsObj))
                    {
                        int insertIndex = GetInsertionIndex(wsObj, addWsObj);
                        wsObj.InsertObject(addWsObj, insertIndex);
                        MarkAssociatedFileForWSObjectAsModified(addWsObj);
                        insertedObj.Add(addWsObj);
                        AddUsedTypes(addWsObj);
                    }
                }

                if (mWorkspaceFile.IsConnectedToSCProvider)
                {
                    WorkspaceObject[] _insertedObjArray = new WorkspaceObject[insertedObj.Count];

                    for (int i = 0; i < insertedObj.Count; i++)
                    {
                        _insertedObjArray[i] = insertedObj[i] as WorkspaceObject;
                    }

                    AddNewFilesToSourceControl(_insertedObjArray);
                }

                RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }
        }

        /// <summary>
        /// True only for sequence files and code modules that have a file which exists on disk.
        /// </summary>
        static bool CanOpenFile(WorkspaceObject wsObj)
        {
            bool canOpen = false;

            if (SourceControl.ObjectHasFile(wsObj))
            {
                if (wsObj.FileExists)
                {
                    canOpen = wsObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile ||
                              wsObj.ObjectType == WorkspaceObjectTypes.wsCodeModule;
                }
            }

            return canOpen;
        }

        /// <summary>
        /// Handles the "Open Sequence" menu/popup command
        /// </summary>
        private void OnOpenFile(Object sender, EventArgs e)
        {
            WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();
            // The Open menu item is enabled only when CanOpenFile accepts the single selected
            // object.
            OpenObject(wsObj);
        }

        /// <summary>
        /// Opens the selected sequence file, then shows the call graph in its document window.
        /// Nothing more happens if OpenObject returned no sequence file or no document form is
        /// found for it.
        /// </summary>
        private void OnDisplayHierarchyView(Object sender, EventArgs e)
        {
            WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();
            SequenceFile seqFile = OpenObject(wsObj);
            if (seqFile != null)
            {
                SequenceFileDocument frm = MainForm.GetMainForm().FindSequenceFileForm(seqFile);
                if (frm != null)
                {
                    frm.DisplaySeqCallGraphForFile();
                }
            }
        }

        /// <summary>
        /// Gets the sequence file for the object's absolute path from the adapter registered as
        /// Sequence Adapter, through its GetSequenceFile method.
        /// </summary>
        private SequenceFile GetAssociatedSequenceFile(WorkspaceObject wsObj)
        {
            SequenceFile seqFile = null;

            string filePath = wsObj.GetAbsolutePath();
            NationalInstruments.TestStand.Interop.AdapterAPI.SequenceAdapter seqAdapter = MainForm.GetTSEngine().GetAdapterByKeyName("Sequence Adapter") as NationalInstruments.TestStand.Interop.AdapterAPI.SequenceAdapter;
            seqFile = seqAdapter.GetSequenceFile(filePath);
            return seqFile;
        }

        /// <summary>
        /// Enabled only for an openable file whose sequence file reports a model sequence file.
        /// </summary>
        private bool CanDisplayHierarchyViewUsing(WorkspaceObject wsObj)
        {
            bool hierarchyViewUsingEnable = false;
            if (CanOpenFile(wsObj))
            {
                SequenceFile modelSeqFile = null;
                SequenceFile actualSeqFile = GetAssociatedSequenceFile(wsObj);
                if (actualSeqFile != null)
                {
                    string dummy;
                    modelSeqFile = actualSeqFile.GetModelSequenceFile(out dummy);
                }

                hierarchyViewUsingEnable = modelSeqFile != null;
            }
            return hierarchyViewUsingEnable;

        }

        /// <summary>
        /// Adds one submenu item per entry point returned by MenuManager.GetExecutionEntryPoints,
        /// with the entry point's index in Tag. With no entry points, the submenu stays empty.
        /// </summary>
        private void AddExecutionEntryPoints(MenuItem menuItem, WorkspaceObject wsObj)
        {
            List<ExecutionEntryPointInfo> entryPoints = null;

            SequenceFile seqFile = GetAssociatedSequenceFile(wsObj);
            if (seqFile != null)
            {
                entryPoints = MenuManager.GetExecutionEntryPoints(seqFile);
            }
            if (entryPoints != null && entryPoints.Count > 0)
            {
                foreach (ExecutionEntryPointInfo entryPointInfo in entryPoints)
                {
                    MenuItem mi = new MenuItem(entryPointInfo.mSequenceName, OnDisplayHierarchyViewUsing);
                    mi.Tag = entryPointInfo.mIndex;
                    menuItem.MenuItems.Add(mi);
                }
            }
        }
        private void OnDisplayHierarchyViewUsing(Object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();
            SequenceFile seqFile = OpenObject(wsObj);
            if (seqFile != null)
            {
                SequenceFileDocument frm = MainForm.GetMainForm().FindSequenceFileForm(seqFile);
                if (frm != null)
                {
                    // Tag is unboxed as int, matching the mIndex that AddExecutionEntryPoints
                    // stored.
                    frm.DisplaySeqCallGraphUsingProcessModel((int)mi.Tag);
                }
            }
        }
        /// <summary>
        /// Handles the Insert New Folder menu/popup command
        /// </summary>
        private void OnNewFolder(Object sender, EventArgs e)
        {
            // Creates a folder under the active node, using the resource's initial name made
            // unique, and expands the parent. It inserts the node in sorted position through
            // InsertNodeInParentSorted, which also updates the model, then selects it and starts
            // label editing so the user can rename it at once. Check-out is confirmed before
            // anything changes.
            UltraTreeNode activeNode = mWorkspaceTreeCtrl.ActiveNode;

            WorkspaceObject parentObj = activeNode.DataKey as WorkspaceObject;

            if (!ConfirmWorkspaceOrProjectFileIsCheckedOut(parentObj))
            {
                return;
            }

            String name = MainForm.RString("SEQEDIT_MISC", "INITIAL_NEW_FOLDER_NAME");

            // NewFolder only creates the object; it joins the parent's children in
            // InsertNodeInParentSorted.
            WorkspaceObject newFolder = parentObj.NewFolder(name);

            MakeFolderNameUnique(activeNode, newFolder);

            activeNode.Expanded = true;

            if (CanInsertObject(parentObj, newFolder))
            {

                UltraTreeNode newNode = CreateNewNodeForObject(newFolder);

                InsertNodeInParentSorted(newNode, activeNode);
                FileHolder.AddUsedTypes(newFolder.AsPropertyObject(), null);
                newNode.Selected = true;
                mWorkspaceTreeCtrl.ActiveNode = newNode;

                newNode.BeginEdit();
            }
        }

        /// <summary>
        /// Handles the Insert Code Modules menu/popup command
        /// </summary>
        private void OnInsertCodeModules(Object sender, EventArgs e)
        {
            //---------------------------------------------------
            // Insert files from active workspace object
            //---------------------------------------------------
            WorkspaceObject activeWSObj = GetActiveWorkspaceObject();

            bool bModified = false;

            // On the root workspace, code modules are inserted for the direct children that are
            // editable and whose project is not checked in. No check-out prompt is shown, and
            // children that fail these tests are left out.
            if (activeWSObj.ObjectType == WorkspaceObjectTypes.wsWorkspace)
            {
                ArrayList confirmedCheckOutObjs = new ArrayList();
                int nNumSelected = activeWSObj.NumContainedObjects;
                for (int i = 0; i < nNumSelected; i++)
                {

                    WorkspaceObject childWSObj = activeWSObj.GetContainedObject(i);

                    // Only include editable objects whose project is not checked in.
                    if (IsObjectEditingEnabled(childWSObj) &&
                        !SourceControl.IsObjectCheckedIn(GetProjectWorkspaceObject(childWSObj)))
                    {
                        confirmedCheckOutObjs.Add(childWSObj);
                    }
                }
                InsertCodeModules(activeWSObj, confirmedCheckOutObjs);
                return;
            }

            try
            {
                // When passed without any "paths" arg, InsertCodeModules will put up a dialog for the user to select files
                // to insert into the workspace.
                if (ConfirmWorkspaceOrProjectFileIsCheckedOut(activeWSObj))
                {
                    // The engine returns the new file objects; an empty array means nothing was
                    // inserted, and the user is told so.
                    WorkspaceObject[] newFileObjs = activeWSObj.InsertCodeModules(Type.Missing) as WorkspaceObject[];

                    if (newFileObjs.Length == 0)
                    {
                        MainForm.MsgBox(MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_NO_CODE_MODULES_INSERTED"),
                                        MessageBoxIcon.Information);
                    }
                    else
                    {
                        bModified = true;
                        AddNewFilesToSourceControl(newFileObjs);
                    }
                }
            }
            catch (COMException ex)
            {
                MainForm.DisplayException(ex);
            }
            if (bModified)
            {
                RefreshViews(null, RefreshInfoFlags.StructureOrChildChanged);
            }
        }

        /// <summary>
        /// Builds the menu
        /// </summary>
        private void AddContextMenuItems(ContextMenu contextMenu)
        {
            // Builds the context menu afresh for the current selection, in sections. Open and
            // hierarchy items appear for a single file or no selection, and insertion items for a
            // container. Source control, clipboard, rename, refresh-status and properties items
            // follow. The checks below only enable or disable items, so the layout depends only on
            // the kind of selection.
            ArrayList menuItemsList = new ArrayList();

            WorkspaceObject activeObj = GetActiveWorkspaceObject();
            WorkspaceObject singleSelObj = GetSingleSelectedWorkspaceObject();
            List<WorkspaceObject> selObjs = GetSelectedWorkspaceObjects();

            string prefix = "";
            // Check-out and check-in items name the single selected non-folder object through %1.
            // With several nodes or a folder selected, %1 becomes empty.
            if (singleSelObj != null && singleSelObj.ObjectType != WorkspaceObjectTypes.wsFolder)
            {
                prefix = singleSelObj.DisplayName;
            }

            string checkoutMenuText = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_CHECK_OUT").Replace("%1", prefix);
            string checkinMenuText = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_CHECK_IN").Replace("%1", prefix);

            MenuItem newItem;

            //-----------------------
            // File Opening
            //-----------------------
            if (singleSelObj == null || singleSelObj.ObjectType == WorkspaceObjectTypes.wsCodeModule || singleSelObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile)
            {
                newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_OPEN_FILE"), OnOpenFile);

                newItem.Enabled = singleSelObj != null && CanOpenFile(singleSelObj);
                menuItemsList.Add(newItem);
                newItem = new MenuItem("-");
                menuItemsList.Add(newItem);
            }

            if (singleSelObj == null || singleSelObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile)
            {
                newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "DISPLAY_HIERARCHY_VIEW"), OnDisplayHierarchyView);
                newItem.Enabled = singleSelObj != null && singleSelObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile && CanOpenFile(singleSelObj);
                menuItemsList.Add(newItem);

                newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "DISPLAY_HIERARCHY_VIEW_USING_MENU"));
                newItem.Enabled = singleSelObj != null && singleSelObj.ObjectType == WorkspaceObjectTypes.wsSequenceFile && CanDisplayHierarchyViewUsing(singleSelObj);
                if (newItem.Enabled)
                {
                    AddExecutionEntryPoints(newItem, singleSelObj);
                }
                else
                {
                    // A disabled hierarchy submenu still gets one placeholder entry.
                    newItem.MenuItems.Add("<No Entry Points>");
                }
                menuItemsList.Add(newItem);
                newItem = new MenuItem("-");
                menuItemsList.Add(newItem);
            }

            //-----------------------
            // File Insertion
            //-----------------------
            if (activeObj != null && SourceControl.ObjectIsContainer(activeObj))
            {
                if (activeObj.ObjectType != WorkspaceObjectTypes.wsWorkspace)
                {
                    newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS",
                                                                            "WORKSPACE_NEW_FOLDER"), OnNewFolder);

                    newItem.Enabled = IsObjectEditingEnabled(activeObj);

                    menuItemsList.Add(newItem);
                    newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS",
                        "WORKSPACE_INSERT_NEW_FOLDER_FROM_DISK"), OnInsertNewFolderFromDisk);

                    newItem.Enabled = IsObjectEditingEnabled(activeObj);

                    menuItemsList.Add(newItem);

                    // The default label, the sequence file variant, is kept for container types
                    // not listed in the switch.
                    string fileInsertMenuItem = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_FILES_TO_SEQFILE");

                    switch (activeObj.ObjectType)
                    {
                        case WorkspaceObjectTypes.wsProject:
                            fileInsertMenuItem = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_FILES_TO_PROJECT");
                            break;
                        case WorkspaceObjectTypes.wsFolder:
                            fileInsertMenuItem = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_FILES_TO_FOLDER");
                            break;
                        case WorkspaceObjectTypes.wsSequenceFile:
                            fileInsertMenuItem = MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_FILES_TO_SEQFILE");
                            break;
                    }
                    newItem = new MenuItem(fileInsertMenuItem, OnAddFilesToContainer);

                    newItem.Enabled = IsObjectEditingEnabled(activeObj);

                    menuItemsList.Add(newItem);
                }
                else // selected item is the root workspace object
                {
                    newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ANALYZE"), OnAnalyzeWorkspace);

                    newItem.Enabled = MainForm.GetMainForm().AnalyzerPane.CanStartAnalysisForWorkspace;
                    menuItemsList.Add(newItem);

                    menuItemsList.Add(new MenuItem("-"));

                    newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_NEW_PROJECT"), OnInsertNewProject);

                    newItem.Enabled = IsObjectEditingEnabled(activeObj);

                    menuItemsList.Add(newItem);

                    newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_PROJECT"), OnAddProject);

                    newItem.Enabled = IsObjectEditingEnabled(activeObj);

                    menuItemsList.Add(newItem);

                }

                newItem = new MenuItem("-");
                menuItemsList.Add(newItem);

                //---------------------------
                // Code Module Insertion
                //---------------------------

                newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_INSERT_CODE_MODULES"), OnInsertCodeModules);


                // Uses the active object, while the source control items below use all selected
                // objects.
                newItem.Enabled = CanInsertCodeModules(activeObj);
                
                menuItemsList.Add(newItem);

                newItem = new MenuItem("-");
                menuItemsList.Add(newItem);

            }

            //-------------
            // add sc menu items
            //-------------
            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_ADD_TO_SCC"),
                                   OnAddToSourceControl);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCAddFile, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_REMOVE_FROM_SCC"),
                                   OnRemoveFromSourceControl);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCRemoveFromSC, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_GET_LATEST"),
                                   OnGetLatestVersion);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCGetLatestVersion, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(checkoutMenuText,
                                   OnCheckOut);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCCheckOut, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(checkinMenuText,
                                   OnCheckIn);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCCheckIn, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_UNDO_CHECK_OUT"),
                                   OnUndoCheckOut);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCUndoCheckOut, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem("-");
            menuItemsList.Add(newItem);

            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_SHOW_HISTORY"),
                                   OnShowHistory);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCDisplayHistory, 0, selObjs);
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_SHOW_DIFFERENCES"),
                                   OnShowDifferences);

            
            newItem.Enabled = SourceControl.EnableSCCOperation(MainForm.GetMainForm(),
                                                                        SourceControlCommands.SCCShowDifferences, 0, selObjs);
            
            menuItemsList.Add(newItem);

            //------------------
            // Clipboard functions
            //------------------
            newItem = new MenuItem("-");
            menuItemsList.Add(newItem);
            MainForm.GetMainForm().AddStandardClipboardMenuItems(menuItemsList);

            //------------------
            // Rename
            //------------------
            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_RENAME"),
                                   OnRenameItem);

            
            newItem.Enabled = CanRename();
            
            menuItemsList.Add(newItem);

            newItem = new MenuItem("-");
            menuItemsList.Add(newItem);
            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_REFRESH_STATUS_ALL"),
                                   OnRefreshAllStatuses);

            
            // The tree, and so this menu, is shown only while a workspace is open, which is why
            // mWorkspaceFile is read without a null test.
            newItem.Enabled = mWorkspaceFile.IsConnectedToSCProvider;
            
            menuItemsList.Add(newItem);

            //------------------
            // Properties
            //------------------
            newItem = new MenuItem("-");
            menuItemsList.Add(newItem);
            newItem = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "WORKSPACE_PROPERTIES"),
                                   OnProperties);

            // Properties needs exactly one selected node.
            newItem.Enabled = singleSelObj != null;
            menuItemsList.Add(newItem);

            //------------------
            // Add menu items to menu
            //------------------

            MenuItem[] menuItemArray = new MenuItem[menuItemsList.Count];
            for (int i = 0; i < menuItemsList.Count; i++)
            {
                menuItemArray[i] = menuItemsList[i] as MenuItem;
            }
            contextMenu.MenuItems.AddRange(menuItemArray);
        }

        #region Mouse Events

        private void mWorkspaceTreeCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            // A right-click makes the clicked node active and, unless it was already selected, its
            // only selected node, so right-clicking inside a multi-selection keeps that selection.
            // A click on empty space keeps the current selection and still shows the menu.
            if (e.Button == MouseButtons.Right)
            {
                //----------------------
                // Don't really like having to do this, but we have to inform
                // the main form whenever we click on a tree node, because of the 
                // global activate new project event.
                //----------------------

                MainForm.GetMainForm().dockManager.PaneFromControl(this).Activate();

                UltraTreeNode nodeRightClicked = mWorkspaceTreeCtrl.GetNodeFromPoint(e.X, e.Y);

                if (nodeRightClicked != null && nodeRightClicked.DataKey != null)
                {
                    if (!nodeRightClicked.Selected)
                    {
                        mWorkspaceTreeCtrl.SelectedNodes.Clear();
                        nodeRightClicked.Selected = true;
                    }
                    mWorkspaceTreeCtrl.ActiveNode = nodeRightClicked;
                }

                PopupContextMenu(new Point(e.X, e.Y));
            }
        }

        private void mWorkspaceTreeCtrl_KeyUp(object sender, KeyEventArgs e)
        {
            // The Apps key opens the menu just below the active node's bounds, or at the origin
            // when no node is active.
            if (e.KeyCode == Keys.Apps)
            {
                UltraTreeNode activeNode = mWorkspaceTreeCtrl.ActiveNode;
                Point location = new Point(0, 0);
                if (activeNode != null)
                {
                    location = new Point(activeNode.Bounds.Left, activeNode.Bounds.Bottom);
                }

                //----------------------
                // As above, don't like having to do it, but we have to.
                // The most recently activated project is the subject of all new
                // project requests.
                //----------------------
                MainForm.GetMainForm().dockManager.PaneFromControl(this).Activate();

                PopupContextMenu(location);
            }
        }

        #endregion

        /// <summary>
        /// With no workspace open the tree is hidden, so the control's own surface shows the
        /// centered, word-wrapped no-workspace text. A solid border in the theme's grid line colour
        /// is drawn either way.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            if (!mWorkspaceTreeCtrl.Visible)
            {
                String strMessage = MainForm.RString("WORKSPACE_PANE", "NO_WORKSPACE");

                TextRenderer.DrawText(e.Graphics, strMessage, this.Font,
                    this.Bounds, this.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, UITheme.GridLineColor, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// The no-workspace text is centered on the control's bounds, so it must be repainted when
        /// the size changes. With the tree visible, nothing is drawn underneath it, so no
        /// invalidation is needed.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (!mWorkspaceTreeCtrl.Visible)
            {
                Invalidate();
            }
        }

        private void WorkspaceCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                //----------------------
                // only display pane menu when there isn't a workspace file.
                // otherwise the tree ctrl should display it.
                //----------------------
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(this, "NO_WORKSPACE_CONTEXT_MENU",
                                   PointToScreen(new Point(e.X, e.Y)));
            }
        }

        private void WorkspaceCtrl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Apps)
            {
                //----------------------
                // only display pane menu when there isn't a workspace file.
                // otherwise the tree ctrl should display it.
                //----------------------
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(
                    this, "NO_WORKSPACE_CONTEXT_MENU", PointToScreen(new Point(0, 0)));
            }
        }

        /// <summary>
        /// Appends files and their workspace objects to two parallel lists: the workspace file with
        /// the root object first, then each project holder's file and object in holder order. With
        /// modifiedFilesOnly set, only modified files are added. The lists are appended to, not
        /// cleared, and nothing is added when no workspace is open.
        /// </summary>
        public void GetWorkspaceAndProjectObjectsAndFiles(ArrayList fileList,
                                                          ArrayList objectlist,
                                                          bool modifiedFilesOnly)
        {
            if (mWorkspaceFile == null)
            {
                //----------------
                // If nothing is open, then nothing to do.
                //----------------
                return;
            }

            WorkspaceObject obj = mWorkspaceFile.RootWorkspaceObject;

            int cnt = obj.NumContainedObjects;

            if (!modifiedFilesOnly || mWorkspaceFile.AsPropertyObjectFile().IsModified)
            {
                fileList.Add(mWorkspaceFile.AsPropertyObjectFile());
                objectlist.Add(obj);
            }

            foreach (ProjectFileHolder holder in ProjectFileHolders)
            {
                if (!modifiedFilesOnly || holder.IsModified)
                {
                    fileList.Add(holder.FileObject);
                    objectlist.Add(holder.WorkspaceObject);
                }
            }
        }

        public bool ReloadWorkspaceAndProjectsIfModifiedDiskFile(bool reloadDocIfModified)
        {
            // Asks the workspace file holder to reload if its disk file changed, passing
            // reloadDocIfModified through, and returns the holder's result.
            return mFileHolder.ReloadIfModifiedDiskFile(null, reloadDocIfModified);
        }

        /// <summary>
        /// A node accepts drops and pastes when its object is editable; type compatibility is
        /// checked separately in CanDrop.
        /// </summary>
        private bool CanAddTo(UltraTreeNode node)
        {
            WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
            return IsObjectEditingEnabled(wsObj);
        }

        /// <summary>
        /// Tells whether the node's parent may be edited, which moving or deleting the node would
        /// change. A root-level node has no parent object, so only the EditWorkspace privilege is
        /// checked.
        /// </summary>
        private bool IsParentItemEditingEnabled(UltraTreeNode node)
        {

            bool bEnable = false;
            if (node.IsRootLevelNode)
            {
                bEnable = MainForm.GetTSEngine().CurrentUserHasPrivilege("EditWorkspace");
            }
            else
            {
                UltraTreeNode parentNode = node.Parent;
                if (parentNode != null)
                {
                    bEnable = IsObjectEditingEnabled(parentNode.DataKey as WorkspaceObject);
                }
            }

            return bEnable;
        }

        private void OnRenameItem(Object sender, EventArgs e)
        {
            // Starts in-place editing on the active node; BeforeLabelEdit then applies the rename
            // checks.
            mWorkspaceTreeCtrl.ActiveNode.BeginEdit();
        }

        /// <summary>
        /// Objects flagged Synchronized cannot be renamed. Otherwise only the workspace, projects
        /// and folders can be, subject to IsObjectEditingEnabled; sequence files and code modules
        /// always return false.
        /// </summary>
        private bool CanRenameObject(WorkspaceObject obj)
        {
            // can't rename it - return false
            PropertyObject propObj = obj.AsPropertyObject();
            if ((propObj.GetFlags("", 0) & (int)PropertyObjectFlags.PropFlags_Synchronized) != 0)
            {
                return false;
            }

            bool bEnable = false;
            switch (obj.ObjectType)
            {
                case WorkspaceObjectTypes.wsWorkspace:
                case WorkspaceObjectTypes.wsProject:
                case WorkspaceObjectTypes.wsFolder:
                    bEnable = IsObjectEditingEnabled(obj);
                    break;
            }
            return bEnable;
        }

        /// <summary>
        /// Moving changes both the node's object and its old parent, so both must be editable, and
        /// the root node never moves.
        /// </summary>
        private bool CanDragMoveItem(UltraTreeNode node)
        {
            WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
            return IsObjectEditingEnabled(wsObj)
                   && IsParentItemEditingEnabled(node)
                   && (!node.IsRootLevelNode);
        }

        /// <summary>
        /// Checks a drop target against every dragged node. The target must be editable and the
        /// data must be a WSDragDropData. A move into a dragged node or its subtree is refused.
        /// Projects may only be dropped on the workspace, and folders, code modules and sequence
        /// files only on a project, folder or sequence file. One unacceptable node refuses the
        /// whole drop, so dragging a folder and a project onto a folder is refused because of the
        /// project.
        /// </summary>
        private bool CanDrop(UltraTreeNode nodeOver, IDataObject data, DragDropEffects effect)
        {
            if ((nodeOver == null) || !CanAddTo(nodeOver) ||
                !data.GetDataPresent(typeof(WSDragDropData)))
            {
                return false;
            }

            WSDragDropData dragData = data.GetData(typeof(WSDragDropData)) as WSDragDropData;

            if (dragData == null)
            {
                return false;
            }

            foreach (UltraTreeNode nodeDragged in dragData.mSelectedNodes)
            {
                if (effect == DragDropEffects.Move)
                {
                    //---------------------
                    // cannot move a node to its own subtree.
                    //---------------------
                    if (nodeDragged.IsAncestorOf(nodeOver) || (nodeDragged == nodeOver))
                    {
                        return false;
                    }
                }

                WorkspaceObject overObj = nodeOver.DataKey as WorkspaceObject;
                WorkspaceObject dragObj = nodeDragged.DataKey as WorkspaceObject;

                switch (dragObj.ObjectType)
                {
                    case WorkspaceObjectTypes.wsProject:
                        {
                            if (overObj.ObjectType != WorkspaceObjectTypes.wsWorkspace)
                            {
                                return false;
                            }
                        }
                        break;
                    case WorkspaceObjectTypes.wsFolder:
                    case WorkspaceObjectTypes.wsCodeModule:
                    case WorkspaceObjectTypes.wsSequenceFile:
                        {
                            switch (overObj.ObjectType)
                            {
                                case WorkspaceObjectTypes.wsProject:
                                case WorkspaceObjectTypes.wsFolder:
                                case WorkspaceObjectTypes.wsSequenceFile:
                                    break;
                                default:
                                    return false;
                            }
                        }
                        break;
                    case WorkspaceObjectTypes.wsWorkspace:
                        return false;
                    default:
                        return false;

                }
            }
            return true;
        }

        /// <summary>
        /// Every node except the root-level one, the workspace itself, can be copied.
        /// </summary>
        private static bool CanCopyItem(UltraTreeNode node)
        {
            return !node.IsRootLevelNode;
        }

        /// <summary>
        /// A node is deletable when its parent is not flagged checked-in, its object is not flagged
        /// checked-in or TypeDynamic, it is not the root, and its parent is editable. The object's
        /// flags are read with WSFlags_TSObjLabelOnly passed as the options argument.
        /// </summary>
        private bool CanDeleteItem(UltraTreeNode node)
        {
            if (node != null)
            {
                WorkspaceObject wsObj = node.DataKey as WorkspaceObject;

                WorkspaceObject parentObj = wsObj.GetParentContainer();

                bool parentIsLockedProject = false;

                if (parentObj != null)
                {
                    parentIsLockedProject = (parentObj.AsPropertyObject().GetFlags("", 0) & (int)WorkspaceObjectFlags.WSFlags_CheckedIn) != 0;
                }

                bool isTemporaryObj = (wsObj.AsPropertyObject().GetFlags("", (int)WorkspaceObjectFlags.WSFlags_TSObjLabelOnly) &
                   ((int)WorkspaceObjectFlags.WSFlags_CheckedIn | (int)PropertyObjectFlags.PropFlags_TypeDynamic)) != 0;

                bool bDeletable = !parentIsLockedProject && !isTemporaryObj && !node.IsRootLevelNode;

                return bDeletable && IsParentItemEditingEnabled(node);
            }
            return false;
        }

        /// <summary>
        /// An editable, movable node may be moved or copied, any other non-root node may only be
        /// copied, and the root cannot be dragged. The drag-over handler picks between move and
        /// copy from the CTRL key.
        /// </summary>
        private bool IsDragAllowed(UltraTreeNode node, out DragDropEffects effect)
        {
            if (CanDragMoveItem(node))
            {
                effect = DragDropEffects.Move | DragDropEffects.Copy;
                return true;
            }

            if (CanCopyItem(node))
            {
                effect = DragDropEffects.Copy;
                return true;
            }
            effect = DragDropEffects.None;
            return false;
        }

        /// <summary>
        /// Runs the check-out confirmation for the node's object; a false result stops the tree
        /// edit that asked for it.
        /// </summary>
        private bool ConfirmEditItem(UltraTreeNode node)
        {
            WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
            return ConfirmWorkspaceOrProjectFileIsCheckedOut(wsObj);
        }

        private void mWorkspaceTreeCtrl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        /// <summary>
        /// Moves by default and copies when CTRL is held. If the drop is acceptable, the node under
        /// the pointer becomes active to mark the target and the effect is reported; otherwise the
        /// effect is None.
        /// </summary>
        private void mWorkspaceTreeCtrl_DragOver(object sender, DragEventArgs e)
        {
            // DragEventArgs carries screen coordinates, so they are converted to tree client
            // coordinates before hit testing.
            UltraTreeNode nodeOver =
                mWorkspaceTreeCtrl.GetNodeFromPoint(mWorkspaceTreeCtrl.PointToClient(new Point(e.X, e.Y)));

            DragDropEffects effect = DragDropEffects.Move;
            if ((e.KeyState & 8) != 0) // CTRL key
            {
                effect = DragDropEffects.Copy;
            }

            if (CanDrop(nodeOver, e.Data, effect))
            {
                mWorkspaceTreeCtrl.ActiveNode = nodeOver;
                e.Effect = effect;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Places a node and its object under a new parent at the same sorted index. The object
        /// goes into the model, the node's subtree icons are refreshed, and the node goes into the
        /// tree at that index. The index comes from the parent's current children, so model and
        /// tree stay aligned only if the tree already mirrored the model. The moved object's file
        /// is then marked modified.
        /// </summary>
        private void InsertNodeInParentSorted(UltraTreeNode node, UltraTreeNode parent)
        {
            WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
            WorkspaceObject parentObj = parent.DataKey as WorkspaceObject;

            int insertIndex = GetInsertionIndex(parentObj, wsObj);

            parentObj.InsertObject(wsObj, insertIndex);
            RefreshNodeState(node, true);

            parent.Nodes.Insert(insertIndex, node);

            MarkAssociatedFileForWSObjectAsModified(wsObj);
        }

        /// <summary>
        /// Index of child among the parent's direct children, compared by reference; -1 when it is
        /// not found.
        /// </summary>
        static int FindChildIndexInParent(WorkspaceObject parent, WorkspaceObject child)
        {
            int index = -1;
            int numContained = parent.NumContainedObjects;
            for (int childIdx = 0; childIdx < numContained; childIdx++)
            {
                if (parent.GetContainedObject(childIdx) == child)
                {
                    index = childIdx;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns the active object when it is a container, and otherwise the project containing
        /// it. That is null for objects directly under the workspace, and also null when no node is
        /// active.
        /// </summary>
        public WorkspaceObject GetActiveContainer()
        {
            WorkspaceObject activeSel = GetActiveWorkspaceObject();

            if (activeSel != null)
            {
                if (SourceControl.ObjectIsContainer(activeSel))
                {
                    return activeSel;
                }
                return GetProjectWorkspaceObject(activeSel);
            }
            return activeSel;
        }

        /// <summary>
        /// Records a change to the file that stores an object. A change to a project or to the
        /// workspace object marks the workspace holder modified. Any object with a project file
        /// also raises that file's change count and refreshes its project's label. The caption is
        /// updated last, which also relabels the root node.
        /// </summary>
        public void MarkAssociatedFileForWSObjectAsModified(WorkspaceObject wsObj)
        {
            if (wsObj.ObjectType == WorkspaceObjectTypes.wsProject || wsObj.ObjectType == WorkspaceObjectTypes.wsWorkspace)
            {
                FileHolder.MarkAsModified();
            }

            if (wsObj.ProjectFile != null)
            {
                wsObj.ProjectFile.IncChangeCount();
                UpdateProjectFileLabel(wsObj.ProjectFile);
            }
            UpdateCaption();

        }

        /// <summary>
        /// Relabels the first top-level child of the root whose object belongs to the given project
        /// file. Only that level, where project nodes sit, is searched.
        /// </summary>
        public void UpdateProjectFileLabel(PropertyObjectFile projectFile)
        {
            UltraTreeNode rootNode = mWorkspaceTreeCtrl.Nodes[0];

            foreach (UltraTreeNode childNode in rootNode.Nodes)
            {
                WorkspaceObject childObj = childNode.DataKey as WorkspaceObject;
                if (childObj.ProjectFile == projectFile)
                {
                    childNode.Text = GetObjectLabel(childObj);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles a drop. It rechecks CanDrop and confirms check-out of the target, and for a move
        /// of every dragged node, then moves or copies. A move refused for any dragged node stops
        /// before anything changes.
        /// </summary>
        private void mWorkspaceTreeCtrl_DragDrop(object sender, DragEventArgs e)
        {
            WSDragDropData dragData = null;
            if (e.Data.GetDataPresent(typeof(WSDragDropData)))
            {
                dragData = e.Data.GetData(typeof(WSDragDropData)) as WSDragDropData;
            }
            else
            {
                return;
            }
            if (dragData == null)
            {
                return;
            }

            UltraTreeNode nodeOver =
                mWorkspaceTreeCtrl.GetNodeFromPoint(mWorkspaceTreeCtrl.PointToClient(new Point(e.X, e.Y)));
            if (!CanDrop(nodeOver, e.Data, e.Effect))
            {
                return;
            }

            if (!ConfirmEditItem(nodeOver))
            {
                return;
            }

            if (e.Effect == DragDropEffects.Move)
            {
                foreach (UltraTreeNode tn in dragData.mSelectedNodes)
                {
                    if (!ConfirmEditItem(tn))
                    {
                        return;
                    }
                }
                //----------------------------
                // Since this is move, move the objects(s)
                // from source node to destination node.
                // Skip ones that are already in the destination and report them.
                //----------------------------
                List<WorkspaceObject> skippedObjs = new List<WorkspaceObject>();

                // The selection is cleared so that only the moved nodes end up selected.
                mWorkspaceTreeCtrl.SelectedNodes.Clear();

                mWorkspaceTreeCtrl.BeginUpdate();

                try
                {
                    foreach (UltraTreeNode srcNode in dragData.mSelectedNodes)
                    {
                        if (CanInsertObject(nodeOver.DataKey as WorkspaceObject, srcNode.DataKey as WorkspaceObject))
                        {
                            WorkspaceObject wsObj = srcNode.DataKey as WorkspaceObject;
                            WorkspaceObject oldParent = wsObj.GetParentContainer();
                            // Marked while the object is still under its old parent, so the old
                            // location's file records the change; InsertNodeInParentSorted then
                            // marks the new location.
                            MarkAssociatedFileForWSObjectAsModified(wsObj);
                            srcNode.Remove();

                            // Removed from the old parent by index, then inserted in sorted order
                            // under the target in both model and tree.
                            oldParent.RemoveObject(FindChildIndexInParent(oldParent, wsObj));
                            InsertNodeInParentSorted(srcNode, nodeOver);

                            nodeOver.Expanded = true;
                            srcNode.Selected = true;
                            mWorkspaceTreeCtrl.ActiveNode = srcNode;
                        }
                        else
                        {
                            skippedObjs.Add(srcNode.DataKey as WorkspaceObject);
                        }
                    }
                }
                finally
                {
                    mWorkspaceTreeCtrl.EndUpdate();
                }
                // Objects that already existed under the target stay where they were and are
                // listed by absolute path.
                if (skippedObjs.Count > 0)
                {
                    string message = MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_OBJ_ALREADY_EXISTS");
                    foreach (WorkspaceObject wsObj in skippedObjs)
                    {
                        message += "\n";
                        message += wsObj.GetAbsolutePath();
                    }
                    MainForm.MsgBox(message);

                }
            }
            else if (e.Effect == DragDropEffects.Copy)
            {
                // A copy drop goes through the paste path: the dragged objects are serialized into
                // a WorkspaceClipboardData without touching the system clipboard. The target is
                // made active because DoPasteInternal pastes under the active node.
                List<WorkspaceObject> draggedObjs = new List<WorkspaceObject>();

                foreach (UltraTreeNode srcNode in dragData.mSelectedNodes)
                {
                    if (CanCopyItem(srcNode))
                    {
                        draggedObjs.Add(srcNode.DataKey as WorkspaceObject);
                    }
                }

                if (draggedObjs.Count > 0 && CanAddTo(nodeOver))
                {
                    nodeOver.Selected = true;
                    mWorkspaceTreeCtrl.ActiveNode = nodeOver;

                    DoPasteInternal(new WorkspaceClipboardData(draggedObjs));
                }
            }
        }

        private void mWorkspaceTreeCtrl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        private void mWorkspaceTreeCtrl_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void mWorkspaceTreeCtrl_DragLeave(object sender, EventArgs e)
        {
        }

        private void mWorkspaceTreeCtrl_SelectionDragStart(object sender, EventArgs e)
        {
            DragDropEffects effect;
            // The first selected node decides the allowed effects for the whole selection; CanDrop
            // then checks each dragged node against the target.
            if (IsDragAllowed((UltraTreeNode)mWorkspaceTreeCtrl.SelectedNodes[0], out effect))
            {
                DragDropEffects dropEffect = mWorkspaceTreeCtrl.DoDragDrop(new WSDragDropData(mWorkspaceTreeCtrl), effect);
            }
        }

        /// <summary>
        /// Asks the object whether the new name is valid. If it is not, the engine's message is
        /// shown and false cancels the edit.
        /// </summary>
        private static bool ValidLabel(string newLabel, UltraTreeNode node)
        {
            WorkspaceObject obj = node.DataKey as WorkspaceObject;

            bool bValidLabel;
            String invalidMsg = obj.AsPropertyObject().ValidateNewName(newLabel, false, out bValidLabel);

            if (!bValidLabel)
            {
                MainForm.MsgBox(invalidMsg);
            }
            return bValidLabel;
        }

        /// <summary>
        /// Applies a rename. If the edited text differs from DisplayName, the object is renamed,
        /// the node gets its full label with indicators back, and the node is removed and
        /// reinserted so it lands in its sorted place; the owning file is marked modified. If the
        /// text is unchanged, only the full label is restored.
        /// </summary>
        private void mWorkspaceTreeCtrl_AfterLabelEdit(object sender, NodeEventArgs e)
        {
            WorkspaceObject wsObj = e.TreeNode.DataKey as WorkspaceObject;

            //-------------------
            // Only update model if label is different
            //--------------------
            if (wsObj.DisplayName != e.TreeNode.Text)
            {
                wsObj.DisplayName = e.TreeNode.Text;
                e.TreeNode.Text = GetObjectLabel(wsObj);

                WorkspaceObject parentObj = wsObj.GetParentContainer();
                UltraTreeNode parentNode = e.TreeNode.Parent;

                if (parentObj != null && parentNode != null)
                {
                    e.TreeNode.Remove();

                    parentObj.RemoveObject(FindChildIndexInParent(parentObj, wsObj));
                    InsertNodeInParentSorted(e.TreeNode, parentNode);

                    mWorkspaceTreeCtrl.SelectedNodes.Clear();
                    e.TreeNode.Selected = true;
                    e.TreeNode.BringIntoView(false);
                    mWorkspaceTreeCtrl.ActiveNode = e.TreeNode;

                }
                MarkAssociatedFileForWSObjectAsModified(wsObj);
            }
            else
            {
                e.TreeNode.Text = GetObjectLabel(wsObj);
            }
        }

        /// <summary>
        /// Cancels editing for objects that cannot be renamed, or whose file the user declines to
        /// check out. Otherwise it replaces the node text with the bare DisplayName, so the
        /// modified and code module suffixes are not edited into the name.
        /// </summary>
        private void mWorkspaceTreeCtrl_BeforeLabelEdit(object sender, CancelableNodeEventArgs e)
        {
            WorkspaceObject wsObj = e.TreeNode.DataKey as WorkspaceObject;

            if (!CanRenameObject(wsObj))
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = !ConfirmEditItem(e.TreeNode);
            }

            if (!e.Cancel)
            {
                e.TreeNode.Text = wsObj.DisplayName;
            }
        }

        private void mWorkspaceTreeCtrl_ValidateLabelEdit(object sender, ValidateLabelEditEventArgs e)
        {
            e.Cancel = !ValidLabel(e.LabelEditText, e.Node);
        }
        /// <summary>
        /// Disposes the previous menu and builds a new one for the current selection, so enabled
        /// states are computed at popup time.
        /// </summary>
        private void PopupContextMenu(Point loc)
        {
            if (mContextMenu != null)
            {
                mContextMenu.Dispose();
                mContextMenu = null;
            }

            mContextMenu = new ContextMenu();
            AddContextMenuItems(mContextMenu);

            MiscUtil.ShowTemporaryContextMenu(mContextMenu, this, loc);

        }

        /// <summary>
        /// Sets the docked pane's title. It is the plain resource caption when there is no
        /// workspace or tree. Otherwise it is that caption, a colon and the workspace holder's
        /// caption, after the root node is relabelled with its current modified indicators. The
        /// analyzer pane is notified in either case.
        /// </summary>
        public void UpdateCaption()
        {
            if (mWorkspaceFile == null || mWorkspaceTreeCtrl.Nodes.Count == 0)
            {
                MainForm.GetMainForm().dockManager.PaneFromControl(this).Text = MainForm.RString("SEQEDIT_PANES", "WORKSPACE_CAPTION");
            }
            else
            {
                UltraTreeNode rootNode = mWorkspaceTreeCtrl.Nodes[0];
                WorkspaceObject rootObj = rootNode.DataKey as WorkspaceObject;
                rootNode.Text = GetObjectLabel(rootObj);
                String caption = MainForm.RString("SEQEDIT_PANES", "WORKSPACE_CAPTION") + ": ";
                caption += FileHolder.GetCaption(true);
                MainForm.GetMainForm().dockManager.PaneFromControl(this).Text = caption;
            }


            MainForm.GetMainForm().AnalyzerPane.NotifyWorkspaceCaptionUpdated(FileHolder);

        }

        #region Thin Waist

        /// <summary>
        /// Menu caption for key, with %1 replaced by a name. The name is the selected non-folder
        /// object's when this pane is active, or otherwise the workspace object's for the active
        /// document's file. It is empty when no workspace is connected to source control or no
        /// object matches.
        /// </summary>
        public string GetCheckItemCaption(string key)
        {
            string modName = string.Empty;

            if (WorkspaceFile != null && WorkspaceFile.IsConnectedToSCProvider)
            {
                if (MainForm.IsControlActive(this))
                {
                    WorkspaceObject wsObj = GetSingleSelectedWorkspaceObject();

                    if (wsObj != null && wsObj.ObjectType != WorkspaceObjectTypes.wsFolder)
                    {
                        modName = wsObj.DisplayName;
                    }
                }
                else
                {
                    MainForm frm = MainForm.GetMainForm();
                    DocumentBase activeDoc = frm.ActiveMdiChild as DocumentBase;
                    if (activeDoc != null && activeDoc.PropertyObjectFile != null)
                    {
                        WorkspaceObject wsObj = WorkspaceFile.FindWorkspaceObject(activeDoc.PropertyObjectFile.Path);
                        if (wsObj != null)
                        {
                            modName = wsObj.DisplayName;
                        }
                    }
                }
            }
            return MainForm.RString("SEQEDIT_MENUS", key).Replace("%1", modName);
        }

        /// <summary>
        /// Replaces %1 with the connected provider's name, or with the generic SCC resource text
        /// when no connected workspace is open.
        /// </summary>
        public string GetSCCItemCaption(string key)
        {
            string providerName = MainForm.RString("SEQEDIT_MENUS", "SCC");

            if (WorkspaceFile != null && WorkspaceFile.IsConnectedToSCProvider)
            {
                providerName = WorkspaceFile.ProviderName;
            }
            return MainForm.RString("SEQEDIT_MENUS", key).Replace("%1", providerName);
        }

        /// <summary>
        /// Uses the same subject as GetCheckItemCaption: the selected objects while this pane is
        /// active, or otherwise the active document's object in the workspace. Returns false when
        /// not connected or when no subject is found.
        /// </summary>
        public bool GetSCCItemShouldBeEnabled(SourceControlCommands command)
        {
            bool enable = false;

            if (WorkspaceFile != null && WorkspaceFile.IsConnectedToSCProvider)
            {
                if (MainForm.IsControlActive(this))
                {
                    enable = SourceControl.EnableSCCOperation(MainForm.GetMainForm(), command, 0, GetSelectedWorkspaceObjects());
                }
                else
                {
                    MainForm frm = MainForm.GetMainForm();
                    DocumentBase activeDoc = frm.ActiveMdiChild as DocumentBase;
                    if (activeDoc != null && activeDoc.PropertyObjectFile != null)
                    {
                        WorkspaceObject wsObj = WorkspaceFile.FindWorkspaceObject(activeDoc.PropertyObjectFile.Path);
                        if (wsObj != null)
                        {
                            enable = SourceControl.EnableSCCOperation(frm, command, 0, wsObj);
                        }
                    }
                }
            }
            return enable;
        }

        /// <summary>
        /// Runs the command on the same subject that GetSCCItemShouldBeEnabled checked, without
        /// refreshing statuses afterwards.
        /// </summary>
        public void DoSCCItem(SourceControlCommands command)
        {
            if (MainForm.IsControlActive(this))
            {
                DoSCCOperationOnSelectedNodes(command, 0);
            }
            else
            {
                MainForm frm = MainForm.GetMainForm();
                DocumentBase activeDoc = frm.ActiveMdiChild as DocumentBase;
                if (activeDoc != null && activeDoc.PropertyObjectFile != null)
                {
                    WorkspaceObject wsObj = WorkspaceFile.FindWorkspaceObject(activeDoc.PropertyObjectFile.Path);
                    if (wsObj != null)
                    {
                        SourceControl.DoSCCOperation(MainForm.GetMainForm(), command, 0, wsObj);
                    }
                }
            }
        }
        #endregion

        public WorkspaceFile WorkspaceFile
        {
            get
            {
                return mWorkspaceFile;
            }
        }

        /// <summary>
        /// True when some selected node can be copied and some can be deleted; they need not be the
        /// same node.
        /// </summary>
        public bool CanCut()
        {
            return CanCopy() && CanDelete();
        }

        /// <summary>
        /// Requires tree focus, so the clipboard commands act on this pane only while the user is
        /// in it. True if any selected node is not the root.
        /// </summary>
        public bool CanCopy()
        {
            if (!mWorkspaceTreeCtrl.Focused)
            {
                return false;
            }
            bool bCan = false;
            foreach (UltraTreeNode node in mWorkspaceTreeCtrl.SelectedNodes)
            {
                if (CanCopyItem(node))
                {
                    bCan = true;
                    break;
                }
            }
            return bCan;
        }

        public bool CanPaste()
        {
            if (!mWorkspaceTreeCtrl.Focused)
            {
                return false;
            }

            UltraTreeNode node = mWorkspaceTreeCtrl.ActiveNode;

            // The paste target is the active node, which must accept additions. An empty clipboard
            // can give no data object at all (Mono).
            IDataObject clipData = Clipboard.GetDataObject();
            return node != null &&
                CanAddTo(node) &&
                clipData != null && clipData.GetDataPresent(typeof(WorkspaceClipboardData));
        }

        /// <summary>
        /// True if at least one selected node passes CanDeleteItem; DoDelete then removes only the
        /// nodes that pass.
        /// </summary>
        public bool CanDelete()
        {
            if (!mWorkspaceTreeCtrl.Focused)
            {
                return false;
            }
            bool bCan = false;
            foreach (UltraTreeNode node in mWorkspaceTreeCtrl.SelectedNodes)
            {
                if (CanDeleteItem(node))
                {
                    bCan = true;
                    break;
                }
            }
            return bCan;
        }

        public bool CanRename()
        {
            if (!mWorkspaceTreeCtrl.Focused)
            {
                return false;
            }
            WorkspaceObject wsObj = GetActiveWorkspaceObject();
            return wsObj != null && CanRenameObject(wsObj);
        }

        public void DoRename()
        {
            if (CanRename())
            {
                OnRenameItem(null, null);
            }
        }

        public bool CanSelectAll()
        {
            return false;
        }

        /// <summary>
        /// Copies every copyable selected node, then deletes the deletable ones. DoDelete can still
        /// stop if a check-out is declined, leaving the copy on the clipboard and the nodes in
        /// place.
        /// </summary>
        public void DoCut()
        {
            if (CanCopy() && CanDelete())
            {
                DoCopy();
                DoDelete();
            }
        }

        /// <summary>
        /// Serializes the objects of copyable selected nodes, skipping the root. Nothing is put on
        /// the clipboard when no node qualifies.
        /// </summary>
        public void DoCopy()
        {
            List<WorkspaceObject> objList = new List<WorkspaceObject>();

            foreach (UltraTreeNode node in mWorkspaceTreeCtrl.SelectedNodes)
            {
                if (CanCopyItem(node))
                {
                    objList.Add(node.DataKey as WorkspaceObject);
                }
            }
            if (objList.Count > 0)
            {
                // Wrapped in a DataObject as Windows does itself: Mono keeps no format for a bare object.
                Clipboard.SetDataObject(new DataObject(new WorkspaceClipboardData(objList)));
            }
        }

        public void DoPaste()
        {
            if (CanPaste())
            {
                IDataObject clipData = Clipboard.GetDataObject();

                if (clipData.GetDataPresent(typeof(WorkspaceClipboardData)))
                {
                    WorkspaceClipboardData wsClipData = clipData.GetData(typeof(WorkspaceClipboardData)) as WorkspaceClipboardData;

                    DoPasteInternal(wsClipData);
                }
            }
        }

        /// <summary>
        /// Pastes serialized objects under the active node after confirming check-out of the
        /// target. Each unserialized object that CanInsertObject accepts gets a node inserted in
        /// sorted order and its subtree loaded, has its types registered with the usage list at the
        /// same index, and becomes selected. The rest are listed as already existing. Tree updates
        /// are batched between BeginUpdate and EndUpdate, and any exception is shown to the user.
        /// </summary>
        void DoPasteInternal(WorkspaceClipboardData wsClipData)
        {
            try
            {
                UltraTreeNode parentNode = mWorkspaceTreeCtrl.ActiveNode;
                WorkspaceObject parentObj = parentNode.DataKey as WorkspaceObject;

                if (!ConfirmEditItem(parentNode))
                {
                    return;
                }

                List<TypeUsageList> typeUsageList;
                List<WorkspaceObject> skippedObjs = new List<WorkspaceObject>();

                List<WorkspaceObject> wsObjList = wsClipData.UnserializeWorkspaceObjects(out typeUsageList);

                mWorkspaceTreeCtrl.SelectedNodes.Clear();
                mWorkspaceTreeCtrl.BeginUpdate();

                try
                {
                    for (int i = 0; i < wsObjList.Count; i++)
                    {
                        if (CanInsertObject(parentObj, wsObjList[i] as WorkspaceObject))
                        {
                            UltraTreeNode newLink = CreateNewNodeForObject(wsObjList[i]);

                            InsertNodeInParentSorted(newLink, parentNode);

                            // Child nodes are built here, after insertion, and each gets its icons
                            // when CreateNewNodeForObject makes it.
                            LoadProperties(newLink, wsObjList[i]);

                            parentNode.Expanded = true;
                            FileHolder.AddUsedTypes(wsObjList[i].AsPropertyObject(), typeUsageList[i]);
                            newLink.Selected = true;
                            newLink.BringIntoView(false);
                            mWorkspaceTreeCtrl.ActiveNode = newLink;
                        }
                        else
                        {
                            skippedObjs.Add(wsObjList[i]);

                        }
                    }
                    // Runs after the loop so file modification times cover every pasted object at
                    // once.
                    mFileHolder.UpdateDiskFileModTimesForNewAndRemovedFiles();
                }
                finally
                {
                    mWorkspaceTreeCtrl.EndUpdate();
                }
                if (skippedObjs.Count > 0)
                {
                    string message = MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_OBJ_ALREADY_EXISTS");
                    foreach (WorkspaceObject wsObj in skippedObjs)
                    {
                        message += "\n";
                        message += wsObj.DisplayName;
                    }
                    MainForm.MsgBox(message);
                }
            }
            catch (Exception ex)
            {
                MainForm.DisplayException(ex);
            }
        }

        /// <summary>
        /// Collects the deletable selected nodes, confirming check-out of each one's parent; one
        /// refusal cancels the whole delete before anything is removed. Each node is collapsed, the
        /// next visible node becomes active, node and object are removed, and the detached
        /// subtree's references are cleared. File modification times are updated at the end.
        /// </summary>
        public void DoDelete()
        {
            if (!CanDelete())
            {
                return;
            }

            List<UltraTreeNode> deletedItems = new List<UltraTreeNode>();

            foreach (UltraTreeNode node in mWorkspaceTreeCtrl.SelectedNodes)
            {
                if (CanDeleteItem(node))
                {
                    // node.Parent is not null here, because CanDeleteItem refuses root-level
                    // nodes.
                    if (ConfirmEditItem(node.Parent))
                    {
                        deletedItems.Add(node);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            if (deletedItems.Count > 0)
            {
                mWorkspaceTreeCtrl.BeginUpdate();
                try
                {
                    foreach (UltraTreeNode node in deletedItems)
                    {
                        // Collapsing first makes NextVisibleNode a node outside this subtree
                        // rather than one of its own children, which are about to be removed.
                        node.Expanded = false;

                        mWorkspaceTreeCtrl.ActiveNode = node.NextVisibleNode;

                        WorkspaceObject wsObj = node.DataKey as WorkspaceObject;
                        WorkspaceObject parent = wsObj.GetParentContainer();
                        node.Remove();
                        // Marked before RemoveObject, while the object still has its parent and
                        // project.
                        MarkAssociatedFileForWSObjectAsModified(wsObj);
                        parent.RemoveObject(FindChildIndexInParent(parent, wsObj));

                        ClearAllNodeDataKeys(node);
                    }
                }
                finally
                {
                    mWorkspaceTreeCtrl.EndUpdate();
                }
                mFileHolder.UpdateDiskFileModTimesForNewAndRemovedFiles();
            }
        }

        public void DoSelectAll()
        {
        }

        public string HelpFilePath
        {
            get
            {
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9406;
            }
        }
    }
}
