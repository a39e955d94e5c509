/*
 * Hosts the type palettes document window: a tree of files on the left and a types view docked at
 * the top, both arranged by an UltraDockManager. The tree has three fixed root nodes (type palette
 * files, sequence files, other files), and each child node carries its ITSFileHolder in DataKey;
 * the other-files root also holds a synthetic all-types node whose holder is filled from every
 * standard type the engine knows. Selecting a node makes that holder current, saves the types
 * view's expanded, selection and scroll state for the previous file, rebuilds the view and
 * restores the state saved for the new file. File-holder callbacks add, remove, rename and refresh
 * nodes, and the all-types holder is rebuilt whenever files or types come and go. One dock layout
 * is shared by all instances through a static stream that a throwaway instance built by
 * CreateInitialDockLayout fills, and each instance reloads it when it becomes visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;

using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTree;

using Microsoft.Win32;

using Win32Interop;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for TypePalettesDocument.
    /// </summary>
    public class TypePalettesDocument : DocumentBase, NationalInstruments.TestStand.TSUtils.IHelpSupport
    {
        #region Private Static Data Members

        /// <summary>
        /// Shared by every instance. SaveDockLayoutAsCurrent replaces it and
        /// LoadDockLayoutFromCurrent rewinds and reads it; while it is null, loading does nothing.
        /// </summary>
        public static System.IO.MemoryStream CurrentDockLayout;//set to be visible for the main form.

        #endregion

        #region Private Data Members

        /// <summary>
        /// True only for the throwaway instance built by CreateInitialDockLayout: that instance
        /// gets no tree nodes, no all-types holder and no expanded-state list, and its Closing
        /// handler lets the close go through.
        /// </summary>
        bool mCreatedForInitialLayout;

        /// <summary>
        /// Holder for the synthetic all-types node. Its file object is swapped for a fresh empty
        /// one on every rebuild. It is created only when the tree is populated, so the members that
        /// dereference it assume a normally constructed document.
        /// </summary>
        AllTypesTypePaletteFileHolder mAllTypesFileHolder;
        /// <summary>
        /// When false, RebuildAllTypesFileHolder still resets the all-types file but leaves it
        /// empty.
        /// </summary>
        bool mAllTypesFileHolderEnabled = true;

        /// <summary>
        /// Every holder shown in the tree except the all-types holder, in insertion order.
        /// TypePaletteFilesHolders and AllFileHolders hand out this same list object.
        /// </summary>
        List<ITSFileHolder> mTypePaletteFileHolders = new List<ITSFileHolder>();
        /// <summary>
        /// Holder of the selected tree node, or null when nothing is selected. FileHolder returns
        /// it, and UpdateForSelectedFileChanged is the only method that assigns it.
        /// </summary>
        ITSFileHolder mSelectedFileHolder = null;

        public TypesView mTypesViewControl;

        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaLeft;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaRight;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaTop;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _DocumentBaseUnpinnedTabAreaBottom;
        private Infragistics.Win.UltraWinDock.AutoHideControl _DocumentBaseAutoHideControl;
        private UltraDockManager mDockManager;
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinTree.UltraTree mTypeFilesTreeView;
        /// <summary>
        /// Holds FileExpandedState entries keyed by file path, or by display name when the path is
        /// empty. It stays null for the initial-layout instance.
        /// </summary>
        private ArrayList mExpandedStates;
        private NationalInstruments.TestStand.TSUtils.TSToolTip mTypeFilesTreeViewToolTip;
        private System.Windows.Forms.ContextMenu mTypeFilesTreeViewContextMenu;
        private System.Windows.Forms.MenuItem mStepTypeMenuEditorMenuItem;
        private System.Windows.Forms.MenuItem mCustomizeTypePalettesMenuItem;


        #endregion

        #region Public Properties

        public List<ITSFileHolder> TypePaletteFileHolders { get { return mTypePaletteFileHolders; } }

        #endregion

        #region Overridden Public Properties

        public override UltraDockManager DockManager { get { return mDockManager; } }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Returns an empty list if the type palette files couldn't be queried from the active engine.
        /// </summary>
        public static PropertyObjectFile[] SafeGetTypePaletteFileList()
        {
            // Any exception is swallowed, so callers that loop over the result simply add no
            // holders.
            try
            {
                return MainForm.GetTSEngine().GetTypePaletteFileList();
            }
            catch
            {
            }

            return new PropertyObjectFile[0];
        }

        /// <summary>
        /// Sets the type palette file list for the active engine.
        /// </summary>
        public static void SafeSetTypePaletteFileList(PropertyObjectFile[] typePaletteFiles)
        {
            try
            {
                // Unlike the getter, a failure here is shown to the user through
                // MainForm.DisplayException and is not rethrown.
                MainForm.GetTSEngine().SetTypePaletteFileList(typePaletteFiles);
            }
            catch (Exception e)
            {
                MainForm.DisplayException(e);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// When creatingForInitialLayout is true, only the controls and dock layout are built. That
        /// is enough for CreateInitialDockLayout to capture a layout.
        /// </summary>
        public TypePalettesDocument(bool creatingForInitialLayout)
        {
            mCreatedForInitialLayout = creatingForInitialLayout;

            InitializeComponent();

            this.SetSizeToDefault();

            // The tooltip asks mTypeFilesTreeViewToolTip_QueryHasToolTip, for each mouse point,
            // whether there is a tip to show and what it says.
            mTypeFilesTreeViewToolTip = new TSToolTip(mTypeFilesTreeView, components, new TSToolTip.QueryHasToolTipDelegate(mTypeFilesTreeViewToolTip_QueryHasToolTip));

            // the ultratree pads its tooltips with a space (" ") at the start
            // this fixes the two pixel jog of TSUtils.ShowToolTip
            mTypeFilesTreeViewToolTip.HorizOffset -= 2;

            if (!creatingForInitialLayout)
            {
                Icon = MainForm.GetIconFromTSIconFile("typedef.ico");

                mCustomizeTypePalettesMenuItem.Text = MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "CUSTOMIZE_TYPE_PALETTES_MENU_ITEM");
                mStepTypeMenuEditorMenuItem.Text = MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "STEP_TYPE_MENU_EDITOR_MENU_ITEM");

                mTypeFilesTreeView.Override.NodeSpacingBefore = 1;
                mTypeFilesTreeView.Override.NodeSpacingAfter = 1;
                mTypeFilesTreeView.Override.TipStyleNode = TipStyleNode.Hide;
                mTypeFilesTreeView.NodeLevelOverrides[0].SelectionType = SelectType.ExtendedAutoDrag;

                // The three roots are indexed by position elsewhere: 0 for type palette files, 1
                // for sequence files, 2 for other files. AddNewFileHolderToList,
                // SelectFirstSelectableNode, UpdateForTypePaletteFilesChanged and
                // UpdateForSelectedFileChanged all depend on this order.
                mTypeFilesTreeView.Nodes.Add("", MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "TYPE_FILES_TREE_NODE"));
                mTypeFilesTreeView.Nodes.Add("", MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "SEQ_FILES_TREE_NODE"));
                UltraTreeNode otherFilesTreeNode = mTypeFilesTreeView.Nodes.Add("", MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "OTHER_FILES_TREE_NODE"));

                PropertyObjectFile[] typePaletteSubFiles = SafeGetTypePaletteFileList();
                foreach (PropertyObjectFile typePaletteFile in typePaletteSubFiles)
                {
                    TypePaletteFilesHolder fileHolder = new TypePaletteFilesHolder(this, typePaletteFile);
                    AddNewFileHolderToList(fileHolder);
                }
                // UpdateForSelectedFileChanged recognises this node by the key "ALL_TYPES_KEY"
                // under root 2. Its DataKey is attached only when the node is first selected.
                otherFilesTreeNode.Nodes.Add("ALL_TYPES_KEY", MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "ALL_TYPES_TREE_NODE"));
                // Starts out as an empty type palette file. RebuildAllTypesFileHolder replaces and
                // fills it later.
                mAllTypesFileHolder = new AllTypesTypePaletteFileHolder(this, MainForm.GetTSEngine().NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile));

                // This runs before mTypesViewControl exists. Selection handling skips the view
                // while it is null, so the selected holder is passed to the TypesView constructor
                // below instead.
                SelectFirstSelectableNode();
            }

            // Create variables view
            VariablesViewColumn[] cols = new VariablesViewColumn[6];
            // Each column's last argument matches its slot in the array, from 0 to 5.
            cols[0] = new TypesNameColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"), 200, true, 0);
            cols[1] = new TypesValueColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "VALUE_COLUMN"), 100, true, 1);
            cols[2] = new TypesTypeColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_COLUMN"), 100, true, 2);
            cols[3] = new VersionColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "VERSION_COLUMN"), 100, true, 3);
            cols[4] = new UsageColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "USAGE_COLUMN"), 100, true, 4);
            cols[5] = new TypesCommentColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "COMMENT_COLUMN"), 100, true, 5);

            mTypesViewControl = new TypesView(cols, MainForm.GetMainForm(), null, mSelectedFileHolder);
            // The as cast leaves ApplicationMgr null if the OCX is not an ApplicationMgr.
            mTypesViewControl.ApplicationMgr = MainForm.GetMainForm().ApplicationManager.GetOcx() as ApplicationMgr;
                        
            if (!creatingForInitialLayout)
            {
                // The view is built now only when the tree was populated. mExpandedStates is
                // created only in that case too, so the state helpers are never called on the
                // initial-layout instance.
                mTypesViewControl.Rebuild();

                mExpandedStates = new ArrayList();
            }

            this.Controls.Add(mTypesViewControl);

            // The shared settings are applied first so that the document-specific settings below
            // override them.
            MainForm.SetStandardDockManagerSettings(mDockManager);

            AddStandardDocumentBaseDockManagerEventHandlers();


            ////////////////////////////////////////////////////////////////////////////
            // Creates layout for TypePaletteDocument:

            mDockManager.ShowMenuButton = DefaultableBoolean.False;
            mDockManager.LayoutStyle = DockAreaLayoutStyle.SnapAlign;

            // Panes cannot be closed, floated, pinned or dragged, so the tree and types view stay
            // in the layout that the shared stream captured.
            mDockManager.DefaultPaneSettings.AllowClose = DefaultableBoolean.False;
            mDockManager.DefaultPaneSettings.AllowFloating = DefaultableBoolean.False;
            mDockManager.DefaultPaneSettings.DoubleClickAction = PaneDoubleClickAction.AutoHide;
            mDockManager.DefaultPaneSettings.AllowPin = DefaultableBoolean.False;
            mDockManager.DefaultPaneSettings.AllowDragging = DefaultableBoolean.False;

            Control[] leftControls = { mTypeFilesTreeView };
            DockableGroupPane leftGroupPane = mDockManager.DockControls(leftControls, DockedLocation.DockedLeft, ChildPaneStyle.HorizontalSplit);
            // Each pane is keyed by its control's Name. LoadDockLayoutFromCurrent later finds the
            // panes again through PaneFromControl.
            leftGroupPane.Panes[0].Key = mTypeFilesTreeView.Name;

            Control[] mainControls = { mTypesViewControl };
            DockableGroupPane topPane = mDockManager.DockControls(mainControls, DockedLocation.DockedTop, ChildPaneStyle.TabGroup);
            topPane.Panes[0].Key = mTypesViewControl.Name;

            // Sets the docked tree's width to 175 pixels.
            leftGroupPane.Size = new System.Drawing.Size(175, 1);
        }
		#endregion

		#region Overridden Protected Methods

		/// <summary>
		/// OnActivate
		/// </summary>
        protected override void OnActivated(EventArgs e)
		{
            // Each time this window activates, the application manager is told its selected file
            // object, or null when no node is selected, and the types view pushes its selection to
            // the managers.
            MainForm.GetMainForm().ApplicationManager.SelectedPropertyObjectFile = 
                FileHolder != null ? (IPropertyObjectFile)(FileHolder.FileObject) : null;
            mTypesViewControl.UpdateSelectedPropertyObjectOnManagers(true);
            
            base.OnActivated(e);
        }

        #endregion

        #region Overridden Public Methods

        public override bool CanDoFind
        {
            get { return true; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes the first child of the first non-empty root, checking roots in order 0, 1, 2. For
        /// example, with no palette files and one open sequence file, that sequence file's node is
        /// chosen. If all three roots are empty, nothing is selected.
        /// </summary>
        private void SelectFirstSelectableNode()
        {
            UltraTreeNode treeNode = null;
            if (this.mTypeFilesTreeView.Nodes[0].Nodes.Count > 0)
                treeNode = this.mTypeFilesTreeView.Nodes[0].Nodes[0];
            else if (this.mTypeFilesTreeView.Nodes[1].Nodes.Count > 0)
                treeNode = this.mTypeFilesTreeView.Nodes[1].Nodes[0];
            else if (this.mTypeFilesTreeView.Nodes[2].Nodes.Count > 0)
                treeNode = this.mTypeFilesTreeView.Nodes[2].Nodes[0];

            if (treeNode != null)
            {
                treeNode.Selected = true;
                mTypeFilesTreeView.ActiveNode = treeNode;
            }
        }

        #endregion

        #region Overridden Public Methods

        /// <summary>
        /// Only a removal triggers a rebuild. An added type reaches the all-types file the next
        /// time it is rebuilt.
        /// </summary>
        public override void UpdateForTypeAddedOrRemoved(bool added, PropertyObject type, PropertyObjectFile file)
        {
            base.UpdateForTypeAddedOrRemoved(added, type, file);

            if (!added)
                RebuildAllTypesFileHolder();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// BeginInvoke posts the rebuild to the message loop, so it runs after the current handler
        /// returns. OnFileHolderDocClosed uses this once the node is gone.
        /// </summary>
        public void RebuildAllTypesFileHolderDeferred()
        {
            BeginInvoke(new MethodInvoker(RebuildAllTypesFileHolder));
        }

        public bool AllTypesFileHolderEnabled
        {
            get { return mAllTypesFileHolderEnabled; }
            set { mAllTypesFileHolderEnabled = value; }
        }

        /// <summary>
        /// Always swaps in a new empty file object and restores its display name. The file is
        /// filled only when the all-types holder is selected, so an unselected all-types file stays
        /// empty until selection rebuilds it.
        /// </summary>
        public void RebuildAllTypesFileHolder()
        {
            mAllTypesFileHolder.ResetFileObject(MainForm.GetTSEngine().NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile));
            mAllTypesFileHolder.FileObject.DisplayName = MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "ALL_TYPES_TREE_NODE");

            if (mSelectedFileHolder == mAllTypesFileHolder)
            {
                // Collects garbage before the union below references the engine's whole type list.
                MainForm.DoGCNow(false);

                if (AllTypesFileHolderEnabled)
                    mAllTypesFileHolder.FileObject.TypeUsageList.Union(
                        MainForm.GetTSEngine().GetTypes(PropertyObjectLanguage.PropertyObjectLanguage_Standard));

                mAllTypesFileHolder.RefreshViews(null, RefreshInfoFlags.ForceUpdate);
            }
        }

        public bool AllTypesFileHolderIsSelected { get { return mSelectedFileHolder == mAllTypesFileHolder; } }

        public void SelectAllTypesFileHolder() { SelectFile(mAllTypesFileHolder); }

        public ITSFileHolder FindFileHolder(string path)
        {
            // PathCompare returns 0 for equal paths. The all-types holder is checked before the
            // listed holders.
            if (TSPath.PathCompare(mAllTypesFileHolder.FileObject.Path, path) == 0)
                return mAllTypesFileHolder;
            return FileHolderBase.FindFileHolder<ITSFileHolder>(mTypePaletteFileHolders.AsReadOnly(), path);
        }

        public ITSFileHolder FindFileHolder(int fileId)
        {
            // Matches by file object Id, again checking the all-types holder first.
            if (fileId == mAllTypesFileHolder.FileObject.Id)
                return mAllTypesFileHolder;
            return FileHolderBase.FindFileHolder<ITSFileHolder>(mTypePaletteFileHolders.AsReadOnly(), fileId);
        }

        /// <summary>
        /// Create layout by opening and closing one instance of TypePaletteDocument.
        /// This function is static to force creating the window, thus keeping the save/ restore code
        /// simpler.
        /// </summary>
        public static void CreateInitialDockLayout()
        {
            // Passing true makes Closing allow the real close. The layout is saved to the shared
            // stream before the window is closed and disposed.
            TypePalettesDocument initialDoc = new TypePalettesDocument(true);
            initialDoc.SaveDockLayoutAsCurrent();
            initialDoc.Close();
            initialDoc.Dispose();
        }

        public override void SaveDockLayoutAsCurrent()
        {
            // Each save replaces the stream with a new one instead of overwriting the old one.
            CurrentDockLayout = new System.IO.MemoryStream();
            mDockManager.SaveAsBinary(CurrentDockLayout);
        }

        public override void LoadDockLayoutFromCurrent()
        {
            if (CurrentDockLayout != null)
            {
                // Rewinding is needed because the stream's position sits at its end after a save
                // or an earlier load.
                CurrentDockLayout.Seek(0, System.IO.SeekOrigin.Begin);
                LayoutManager.LoadFromBinaryFixed(mDockManager, CurrentDockLayout);

                // Pane captions are set after the load, so the localized text replaces whatever
                // text the binary layout carried.
                mDockManager.PaneFromControl(mTypeFilesTreeView).Text = 
                    MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "TYPE_FILES_PANE");
                mDockManager.PaneFromControl(mTypesViewControl).Text = 
                    MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "TYPES_PANE");
            }
        }

        /// <summary>
        /// Returns false for a null holder or a holder without a tree node. Otherwise it selects
        /// the node and makes it active without showing or activating the window.
        /// </summary>
        public bool SelectFile(ITSFileHolder fileHolder)
        {
            if (fileHolder != null)
            {
                UltraTreeNode node = FindNodeForFileHolder(fileHolder);
                if (node != null)
                {
                    node.Selected = true;
                    mTypeFilesTreeView.ActiveNode = node;
                    return true;
                }
            }

            return false;
        }

        public bool GotoTypesForFile(int fileId)
        {
            return GotoTypesForFile(FindFileHolder(fileId), false);
        }

        public bool GotoTypesForFile(string filePath)
        {
            return GotoTypesForFile(FindFileHolder(filePath), false);
        }

        public bool GotoTypesFile(int fileId)
        {
            return GotoTypesForFile(FindFileHolder(fileId), true);
        }

        public bool GotoTypesFile(string filePath)
        {
            return GotoTypesForFile(FindFileHolder(filePath), true);
        }

        /// <summary>
        /// When forTypeFileOnly is true, only holders whose Document is a TypePalettesDocument
        /// qualify. The window is shown and activated before the node is selected.
        /// </summary>
        private bool GotoTypesForFile(ITSFileHolder fileHolder, bool forTypeFileOnly)
        {
            if (fileHolder != null)
            {
                bool isTypeFile = (fileHolder.Document is TypePalettesDocument);
                if (!forTypeFileOnly || isTypeFile)
                {
                    UltraTreeNode node = FindNodeForFileHolder(fileHolder);
                    if (node != null)
                    {
                        this.Show();
                        this.Activate();
                        node.Selected = true;
                        mTypeFilesTreeView.ActiveNode = node;
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Public Methods - IDocument Interface
        public override void GotoLocation(Locations locations)
        {
            ITSFileHolder fileHolder = null;

            // Only the first location is used for lookup. It tries the file id first and falls
            // back to the file path.
            fileHolder = FindFileHolder(locations[0].FileId);

            if(fileHolder == null)
                fileHolder = FindFileHolder(locations[0].FilePath);

            if (fileHolder == null)
            {
                string filePath = locations[0].FilePath;

                // If the file is not in the tree but exists on disk as a sequence file, it is
                // opened and then looked up again. This relies on the opened document reporting
                // itself through OnFileHolderDocOpened.
                FileInformation fileInformation = MainForm.GetTSEngine().GetFileInformation(filePath);
                if (fileInformation.FileExists && fileInformation.IsSequenceFile)
                {
                    MainForm.GetMainForm().OpenSequenceFileDoc(filePath);
                    fileHolder = FindFileHolder(filePath);
                }
            }

            if (fileHolder != null)
            {
                UltraTreeNode node = FindNodeForFileHolder(fileHolder);
                if (node != null)
                {
                    this.Show();
                    WindowsFunction.RestoreWindowIfMinimized(this);
                    node.Selected = true;
                    mTypeFilesTreeView.ActiveNode = node;

                    // If the types view resolves the location, the named type is looked up in the
                    // file's usage list. A negative index means the type is absent, and attribute
                    // navigation is skipped.
                    if (mTypesViewControl.GotoLocation(locations))
                    {
                        int idx = fileHolder.FileObject.TypeUsageList.GetTypeIndex(locations[0].TypeName);
                        if (idx >= 0)
                        {
                            PropertyObject typeDefinition = fileHolder.FileObject.TypeUsageList.GetTypeDefinition(idx);
                            GotoAttributeLocation(FileHolder, typeDefinition, locations);
                        }
                    }
                    else
                    {
                        // When the types view did not resolve the location and the property path
                        // is empty, the location names only the file, so it counts as found once
                        // the file node is selected.
                        if (locations[0].PropertyPath.Length == 0)
                        {
                            locations.LocationFound = true;
                            this.Activate();
                        }
                    }
                }
            }
        }

        public void OnRefreshAllViewsForFileHolder(ITSFileHolder fileHolder, RefreshInfoFlags flags)
        {
            // The document is refreshed only when the changed holder is the selected one.
            // Otherwise the all-types holder is rebuilt, but only when it is selected and the
            // RebuildAllTypesFileHolder flag is set.
            if (mSelectedFileHolder == fileHolder)
            {
                RefreshViews(null, RefreshInfoFlags.ForceUpdate);
            }
            else if (mSelectedFileHolder == mAllTypesFileHolder && ((flags & RefreshInfoFlags.RebuildAllTypesFileHolder) != 0))
                RebuildAllTypesFileHolder();
        }

        public void OnUpdateCaptionForFileHolder(ITSFileHolder fileHolder)
        {
            UpdateCaption(fileHolder);
        }

        public void OnFileHolderDocOpened(ITSFileHolder fileHolder)
        {
            // Duplicates are not checked here; the caller must not report the same holder twice.
            AddNewFileHolderToList(fileHolder);
            RebuildAllTypesFileHolder();
        }

        public void OnFileHolderDocClosed(ITSFileHolder closedFileHolder)
        {
            ITSFileHolder closedTypeFileHolder = null;
            // Matching is by reference. A closed holder that is not in the list leaves the tree
            // and the list untouched.
            foreach (ITSFileHolder typeFileHolder in mTypePaletteFileHolders)
            {
                if (typeFileHolder == closedFileHolder)
                {
                    closedTypeFileHolder = typeFileHolder;
                    break;
                }
            }

            if (closedTypeFileHolder != null)
            {
                // The expanded-state key is the path, or the display name for an unsaved file.
                // This is the same rule UpdateForSelectedFileChanged uses when saving, so the
                // saved entry is dropped.
                ClearExpandedState(closedTypeFileHolder.FileObject.Path == ""
                    ? closedTypeFileHolder.FileObject.DisplayName
                    : closedTypeFileHolder.FileObject.Path);

                UltraTreeNode closedNode = FindNodeForFileHolder(closedTypeFileHolder);
                if (closedNode != null)
                {
                    // DataKey is cleared before the node is removed, so no lookup by holder can
                    // find the detached node.
                    closedNode.DataKey = null;
                    closedNode.Remove();

                    mTypePaletteFileHolders.Remove(closedTypeFileHolder);
                    RebuildAllTypesFileHolderDeferred();

                    // If removing the node cleared the selection, another node is picked so that
                    // the types view is not left without a file.
                    if (mSelectedFileHolder == null)
                        SelectFirstSelectableNode();
                }
            }
        }

        UltraTreeNode FindNodeForFileHolder(ITSFileHolder fileHolder)
        {
            return FindNodeForFileHolderRecursive(fileHolder, mTypeFilesTreeView.Nodes);
        }

        /// <summary>
        /// Searches depth first by reference equality on DataKey and returns the first match, or
        /// null.
        /// </summary>
        UltraTreeNode FindNodeForFileHolderRecursive(ITSFileHolder fileHolder, TreeNodesCollection nodesAtLevel)
        {
            foreach (UltraTreeNode node in nodesAtLevel)
            {
                if (node.DataKey == fileHolder)
                    return node;
                UltraTreeNode nodeFound = FindNodeForFileHolderRecursive(fileHolder, node.Nodes);
                if (nodeFound != null)
                    return nodeFound;
            }
            return null;
        }

        private void AddNewFileHolderToList(ITSFileHolder newFileHolder)
        {
            // Don't check for duplicates here as that'll hurt performance. Check for duplicates before calling AddNewFIleHolderToList.
            mTypePaletteFileHolders.Add(newFileHolder);

            string captionString = newFileHolder.GetCaption(true);
            UltraTreeNode fileNode = new UltraTreeNode("", captionString);
            fileNode.DataKey = newFileHolder;
            // The holder's type decides its root: TypePaletteFilesHolder goes under 0,
            // SeqFileHolder under 1, and anything else under 2. The root is then expanded so the
            // new node is visible.
            if (newFileHolder is TypePaletteFilesHolder)
            {
                mTypeFilesTreeView.Nodes[0].Nodes.Add(fileNode);
            }
            else if (newFileHolder is SeqFileHolder)
            {
                mTypeFilesTreeView.Nodes[1].Nodes.Add(fileNode);
            }
            else
            {
                mTypeFilesTreeView.Nodes[2].Nodes.Add(fileNode);
            }

            if (fileNode.Parent != null && !fileNode.Parent.Expanded)
                fileNode.Parent.Expanded = true;
        }

        public override List<ITSFileHolder> AllFileHolders { get { return mTypePaletteFileHolders; } }

        public override ITSFileHolder FileHolder { get { return mSelectedFileHolder; } }


        public void UpdateCaption(ITSFileHolder fileHolder)
        {
            UpdateCaption(fileHolder, true);
        }

        /// <summary>
        /// UpdateCaption() calls this with updateDocument false for every palette holder. That
        /// keeps the node refresh from calling back into the document caption and recursing.
        /// </summary>
        public void UpdateCaption(ITSFileHolder fileHolder, bool updateDocument)
        {
            string captionString = fileHolder.GetCaption(true);
            UltraTreeNode node = FindNodeForFileHolder(fileHolder);
            if (node != null)
            {
                node.Text = captionString;
                if (fileHolder == mSelectedFileHolder && updateDocument)
                    UpdateCaption();
            }
        }

        public override void UpdateCaption()
        {
            // The base caption is built first, then the prefix is inserted at the front of the
            // caption, the truncated caption and, when it is non-empty, the tooltip.
            base.UpdateCaption();

            if(ToolTipText.Length > 0)
                ToolTipText = ToolTipText.Insert(0, MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "CAPTION_PREFIX"));

            this.Text = this.Text.Insert(0, MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "CAPTION_PREFIX"));
            mTruncatedCaption = mTruncatedCaption.Insert(0, MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "CAPTION_PREFIX"));

            foreach (FileHolderBase typeFile in TypePaletteFileHolders)
            {
                UpdateCaption(typeFile, false);
            }

            // The MDI parent is told about the change so it can refresh this child's caption and
            // icon.
            if (MdiParent != null)
                ((MainForm)MdiParent).MdiChildWindowIconOrCaptionUpdated(this);
        }

        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // Create new list to prevent C# compiler from complaining about modifying a list while 
            // traversing over the list
            List<ITSFileHolder> fileHolders = new List<ITSFileHolder>(AllFileHolders);
            // A copy is used so that the all-types holder can be added to the iteration without
            // changing the document's own list.
            fileHolders.Add(mAllTypesFileHolder);

            // Update file view if need to (it would be expanded again, unfortunately)
            if (((flags & RefreshInfoFlags.ForceUpdate) != 0) || this.FileHolder.ChangeCountIncremented())
            {
                // The types view is skipped when it is the object being excluded or it has
                // excluded itself. RecordValue is passed on as a bool.
                if (objToExcludeFromRefreshing != mTypesViewControl && !mTypesViewControl.ExcludeFromRefreshing)
                    mTypesViewControl.RefreshViews((flags & RefreshInfoFlags.RecordValue) != 0);
            }

            // refresh type file holders
            foreach (ITSFileHolder fileHolder in fileHolders)
            {
                // Each holder's caption is refreshed on ForceUpdate or when its change count has
                // risen. Only TypePaletteFilesHolder records its count here.
                if (((flags & RefreshInfoFlags.ForceUpdate) != 0) || fileHolder.ChangeCountIncremented())
                {
                    UpdateCaption(fileHolder);

                    if (fileHolder is TypePaletteFilesHolder)
                        fileHolder.RecordChangeCount();
                }
            }
        }
        #endregion

        #region IHelpSupport

        public string HelpFilePath
        {
            get { return string.Empty; }
        }

        public int HelpID
        {
            get { return 9416; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The context menu is disposed explicitly along with the designer's component
            // container.
            if (disposing)
            {
                if (mTypeFilesTreeViewContextMenu != null)
                   mTypeFilesTreeViewContextMenu.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TypePalettesDocument));
            this.mDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this._DocumentBaseUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            this.mTypeFilesTreeView = new Infragistics.Win.UltraWinTree.UltraTree();
            this.mTypeFilesTreeViewContextMenu = new ContextMenu();
            this.mCustomizeTypePalettesMenuItem = new MenuItem();
            this.mStepTypeMenuEditorMenuItem = new MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTypeFilesTreeView)).BeginInit();
            this.SuspendLayout();
            // 
            // DockManager
            // 
            this.mDockManager.HostControl = this;
            this.mDockManager.SplitterBarWidth = 25;
            this.mDockManager.DragWindowColor = UITheme.DragWindowColor;
            // 
            // _DocumentBaseUnpinnedTabAreaLeft
            // 
            this._DocumentBaseUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this._DocumentBaseUnpinnedTabAreaLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaLeft.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseUnpinnedTabAreaLeft.Name = "_DocumentBaseUnpinnedTabAreaLeft";
            this._DocumentBaseUnpinnedTabAreaLeft.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 254);
            this._DocumentBaseUnpinnedTabAreaLeft.TabIndex = 1;
            // 
            // _DocumentBaseUnpinnedTabAreaRight
            // 
            this._DocumentBaseUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
            this._DocumentBaseUnpinnedTabAreaRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaRight.Location = new System.Drawing.Point(416, 0);
            this._DocumentBaseUnpinnedTabAreaRight.Name = "_DocumentBaseUnpinnedTabAreaRight";
            this._DocumentBaseUnpinnedTabAreaRight.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 254);
            this._DocumentBaseUnpinnedTabAreaRight.TabIndex = 2;
            // 
            // _DocumentBaseUnpinnedTabAreaTop
            // 
            this._DocumentBaseUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
            this._DocumentBaseUnpinnedTabAreaTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaTop.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseUnpinnedTabAreaTop.Name = "_DocumentBaseUnpinnedTabAreaTop";
            this._DocumentBaseUnpinnedTabAreaTop.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaTop.Size = new System.Drawing.Size(416, 0);
            this._DocumentBaseUnpinnedTabAreaTop.TabIndex = 3;
            // 
            // _DocumentBaseUnpinnedTabAreaBottom
            // 
            this._DocumentBaseUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._DocumentBaseUnpinnedTabAreaBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaBottom.Location = new System.Drawing.Point(0, 254);
            this._DocumentBaseUnpinnedTabAreaBottom.Name = "_DocumentBaseUnpinnedTabAreaBottom";
            this._DocumentBaseUnpinnedTabAreaBottom.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaBottom.Size = new System.Drawing.Size(416, 0);
            this._DocumentBaseUnpinnedTabAreaBottom.TabIndex = 4;
            // 
            // _DocumentBaseAutoHideControl
            // 
            this._DocumentBaseAutoHideControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseAutoHideControl.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseAutoHideControl.Name = "_DocumentBaseAutoHideControl";
            this._DocumentBaseAutoHideControl.Owner = this.mDockManager;
            this._DocumentBaseAutoHideControl.Size = new System.Drawing.Size(0, 0);
            this._DocumentBaseAutoHideControl.TabIndex = 5;
            // 
            // mTypeFilesTreeView
            // 
            this.mTypeFilesTreeView.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
            this.mTypeFilesTreeView.ContextMenu = this.mTypeFilesTreeViewContextMenu;
            this.mTypeFilesTreeView.HideSelection = false;
            this.mTypeFilesTreeView.Location = new System.Drawing.Point(64, 40);
            this.mTypeFilesTreeView.Name = "mTypeFilesTreeView";
            this.mTypeFilesTreeView.Size = new System.Drawing.Size(112, 168);
            this.mTypeFilesTreeView.TabIndex = 6;
            this.mTypeFilesTreeView.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.mTypeFilesTreeView_AfterSelect);
            // 
            // mTypeFilesTreeViewContextMenu
            // 
            this.mTypeFilesTreeViewContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mCustomizeTypePalettesMenuItem,
            this.mStepTypeMenuEditorMenuItem});
            this.mTypeFilesTreeViewContextMenu.Popup += new System.EventHandler(this.mTypeFilesTreeViewContextMenu_Popup);
            // 
            // mCustomizeTypePalettesMenuItem
            // 
            this.mCustomizeTypePalettesMenuItem.Index = 0;
            this.mCustomizeTypePalettesMenuItem.Text = "CUSTOMIZE";
            this.mCustomizeTypePalettesMenuItem.Click += new System.EventHandler(this.mCustomizeTypePalettesMenuItem_Click);
            // 
            // mStepTypeMenuEditorMenuItem
            // 
            this.mStepTypeMenuEditorMenuItem.Index = 1;
            this.mStepTypeMenuEditorMenuItem.Text = "STEP_TYPE_MENU_EDITOR";
            this.mStepTypeMenuEditorMenuItem.Click += new System.EventHandler(this.mStepTypeMenuEditorMenuItem_Click);
            // 
            // TypePalettesDocument
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(416, 254);
            this.Controls.Add(this._DocumentBaseAutoHideControl);
            this.Controls.Add(this.mTypeFilesTreeView);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaTop);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaBottom);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaLeft);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaRight);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TypePalettesDocument";
            this.Text = "TypePalettesDocument";
            this.VisibleChanged += new System.EventHandler(this.TypePalettesDocument_VisibleChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TypePalettesDocument_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTypeFilesTreeView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        // expanded state maps
        class FileExpandedState
        {
            /// <summary>
            /// One saved types-view state, consisting of the expanded nodes, scroll position and
            /// selection. It is keyed by file path, or by display name when the path is empty.
            /// </summary>
            string mFileName;
            VariablesViewNet.ExpandedState mExpandedState;
            System.Drawing.Point mScrollPosition;
            VariablesViewNet.SelectionStates mSelection;

            public string FileName { get { return mFileName; } }
            public VariablesViewNet.ExpandedState ExpandedState { get { return mExpandedState; } }
            public System.Drawing.Point ScrollPosition { get { return mScrollPosition; } }
            public VariablesViewNet.SelectionStates Selection { get { return mSelection; } }

            public FileExpandedState(string fileName, VariablesViewNet.ExpandedState expandedState, System.Drawing.Point scrollPosition, VariablesViewNet.SelectionStates selection)
            {
                mFileName = fileName;
                mExpandedState = expandedState;
                mScrollPosition = scrollPosition;
                mSelection = selection;
            }
        }

        #region Private Methods

        /// <summary>
        /// For a normal instance, closing only hides the window and tells the parent it is hidden,
        /// so the tree and saved states survive. The initial-layout instance is allowed to close.
        /// </summary>
        private void TypePalettesDocument_Closing(object sender, CancelEventArgs e)
        {
            if (!mCreatedForInitialLayout)
            {
                e.Cancel = true;
                this.Hide();
                NotifyParentOfVisible(false);
            }
        }

        private void SaveExpandedState(VariablesViewNet.ExpandedState expandedState, System.Drawing.Point scrollPosition,
            VariablesViewNet.SelectionStates selection, string filePath)
        {
            bool found = false;
            // The loop has no break, so every entry matching the path is replaced. A new entry is
            // appended only when none matched.
            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (TSPath.PathEquals((mExpandedStates[i] as FileExpandedState).FileName, filePath))
                {
                    found = true;
                    mExpandedStates[i] = new FileExpandedState(filePath, expandedState, scrollPosition, selection);
                }
            }
            if (!found)
                mExpandedStates.Add(new FileExpandedState(filePath, expandedState, scrollPosition, selection));
        }

        private void ClearExpandedState(string filePath)
        {
            // Removes only the first entry whose name matches.
            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (TSPath.PathEquals((mExpandedStates[i] as FileExpandedState).FileName, filePath))
                {
                    mExpandedStates.RemoveAt(i);
                    return;
                }
            }
        }

        private VariablesViewNet.ExpandedState GetExpandedState(string filePath)
        {
            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (TSPath.PathEquals((mExpandedStates[i] as FileExpandedState).FileName, filePath))
                {
                    return (mExpandedStates[i] as FileExpandedState).ExpandedState;
                }
            }
            // With no saved entry, the view's current state is returned, so a file seen for the
            // first time keeps what the view already shows. The two getters below fall back the
            // same way.
            return this.mTypesViewControl.GetExpandedState();
        }

        private VariablesViewNet.SelectionStates GetSelectionState(string filePath)
        {
            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (TSPath.PathEquals((mExpandedStates[i] as FileExpandedState).FileName, filePath))
                {
                    return (mExpandedStates[i] as FileExpandedState).Selection;
                }
            }
            return this.mTypesViewControl.GetSelectionState();
        }

        private System.Drawing.Point GetScrollPosition(string filePath)
        {
            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (TSPath.PathEquals((mExpandedStates[i] as FileExpandedState).FileName, filePath))
                {
                    return (mExpandedStates[i] as FileExpandedState).ScrollPosition;
                }
            }
            return this.mTypesViewControl.WndPropertyPanel.ScrollPosition;
        }

        private void TypePalettesDocument_VisibleChanged(object sender, EventArgs e)
        {
            // Every time the window becomes visible, the caption is refreshed and the default size
            // and shared dock layout are reapplied.
            if (Visible)
                UpdateCaption();

            if (Visible)
            {
                SetSizeToDefault();
                LoadDockLayoutFromCurrent();
            }
        }

        public void UpdateForSelectedFileChanged()
        {
            // Update mSelectedFileHolder.
            if (mTypeFilesTreeView.SelectedNodes.Count > 0)
            {
                // The all-types node is recognised by its key, not by DataKey, because DataKey is
                // attached only here. Selecting it triggers a rebuild so its file is filled.
                if (mTypeFilesTreeView.SelectedNodes[0]
                    == mTypeFilesTreeView.Nodes[2].Nodes["ALL_TYPES_KEY"])
                {
                    mSelectedFileHolder = mAllTypesFileHolder;
                    RebuildAllTypesFileHolder();
                    mTypeFilesTreeView.SelectedNodes[0].DataKey = mAllTypesFileHolder;
                }
                else
                    mSelectedFileHolder = mTypeFilesTreeView.SelectedNodes[0].DataKey as ITSFileHolder;
            }
            else
                mSelectedFileHolder = null;

            // Update variables view if created.
            if (mTypesViewControl != null)
            {
                // BeginUpdate and EndUpdate bracket the whole switch so the panel repaints once.
                this.mTypesViewControl.WndPropertyPanel.BeginUpdate();

                // The top-level expanded state is taken before the switch and restored after it,
                // so it carries over from one file to the next.
                VariablesViewNet.TopLevelExpandedState topLevelExpandedState = mTypesViewControl.GetTopLevelExpandedState();

                if (mTypesViewControl.FileHolder != null)
                {
                    // The outgoing file's state is saved under its path, or its display name when
                    // unsaved, before the view is pointed at the new holder.
                    SaveExpandedState(mTypesViewControl.GetExpandedState(), mTypesViewControl.WndPropertyPanel.ScrollPosition,
                        mTypesViewControl.GetSelectionState(),
                        mTypesViewControl.FileHolder.FileObject.Path == "" ? 
                            mTypesViewControl.FileHolder.FileObject.DisplayName : mTypesViewControl.FileHolder.FileObject.Path);
                }

                mTypesViewControl.FileHolder = mSelectedFileHolder;
                mTypesViewControl.Rebuild();

                if (mTypesViewControl.FileHolder != null)
                {
                    // The expanded state, selection and scroll position saved for the new file are
                    // restored in that order after the rebuild, each using the same
                    // path-or-display-name key.
                    mTypesViewControl.RestoreExpandedState(
                        GetExpandedState(mTypesViewControl.FileHolder.FileObject.Path == "" ? 
                        mTypesViewControl.FileHolder.FileObject.DisplayName : mTypesViewControl.FileHolder.FileObject.Path));
                }
                mTypesViewControl.RestoreTopLevelExpandedState(topLevelExpandedState);

                if (mTypesViewControl.FileHolder != null)
                {
                    mTypesViewControl.RestoreSelectionState(
                        GetSelectionState(mTypesViewControl.FileHolder.FileObject.Path == "" ? 
                        mTypesViewControl.FileHolder.FileObject.DisplayName : mTypesViewControl.FileHolder.FileObject.Path));
                    mTypesViewControl.WndPropertyPanel.ScrollPosition =
                        GetScrollPosition(mTypesViewControl.FileHolder.FileObject.Path == "" ? 
                        mTypesViewControl.FileHolder.FileObject.DisplayName : mTypesViewControl.FileHolder.FileObject.Path);
                }

                this.mTypesViewControl.WndPropertyPanel.EndUpdate();
            }

            // Update caption
            UpdateCaption();

            // The application manager learns the new file object, or null, and the step insert
            // pane updates only when this window is the active MDI child.
            MainForm.GetMainForm().ApplicationManager.SelectedPropertyObjectFile = 
                FileHolder != null ? (IPropertyObjectFile)(FileHolder.FileObject) : null;

            // Update StepInsertPane if this node is selected as the active window.
            if (this == MainForm.GetMainForm().ActiveMdiChild)
                MainForm.GetMainForm().stepInsertPaneCtrl.UpdateOnActiveMDIWindowOrFileOfWindowChanged();

        }

        private void mTypeFilesTreeView_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
        {
            UpdateForSelectedFileChanged();
        }

        private bool mTypeFilesTreeViewToolTip_QueryHasToolTip(Point location, out Rectangle areaToFit, out string tipText, out TSToolTip.TSToolTipFlags toolTipFlags)
        {
            areaToFit = new Rectangle(0, 0, 0, 0);
            tipText = "";
            toolTipFlags = TSToolTip.TSToolTipFlags.None;

            ITSFileHolder fileHolderToDisplay = null;
            UltraTreeNode node = mTypeFilesTreeView.GetNodeFromPoint(location);
            if (node != null)
                fileHolderToDisplay = node.DataKey as ITSFileHolder;

            // A tip is shown only for nodes whose holder has a file with a non-empty path. Its
            // text is the caption followed by the path in parentheses, for example caption A with
            // path P gives "A (P)".
            if (fileHolderToDisplay != null
                && fileHolderToDisplay.FileObject != null
                && fileHolderToDisplay.FileObject.Path != "")
            {
                tipText = fileHolderToDisplay.GetCaption(true);
                tipText += " (" + fileHolderToDisplay.FileObject.Path + ")";

                areaToFit = node.Bounds;
                this.mTypeFilesTreeViewToolTip.SetVerticalPaddingBasedOnOneLineCellHeight(areaToFit.Height, true, false);
                // The tip area is shifted right by the tree's indent.
                areaToFit.Offset(mTypeFilesTreeView.Indent, 0);

                return true;
            }

            return false;
        }

        private void mCustomizeTypePalettesMenuItem_Click(object sender, EventArgs e)
        {
            // Views are refreshed and the step type tree cache is cleared only when the dialog
            // call returns false.
            if (!MainForm.GetTSEngine().DisplayConfigureTypePalettesDialog("", 0))
            {
                MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ForceUpdate);
                MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
            }
        }

        public void UpdateForTypePaletteFilesChanged()
        {
            // Remove all children of the "Type Palettes" item, 
            // including nested child items
            foreach (UltraTreeNode itemToRemove in mTypeFilesTreeView.Nodes[0].Nodes)
            {
                // Each palette holder is dropped from the list, the selection is cleared if it was
                // the selected one, and its COM file object is released. The nodes themselves are
                // removed in one Clear after the loop.
                ITSFileHolder fileHolder = itemToRemove.DataKey as ITSFileHolder;

                mTypePaletteFileHolders.Remove(fileHolder);
                if (mSelectedFileHolder == fileHolder)
                    mTypeFilesTreeView.SelectedNodes.Clear();

                if (System.Runtime.InteropServices.Marshal.IsComObject(fileHolder.FileObject))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(fileHolder.FileObject);
            }
            mTypeFilesTreeView.Nodes[0].Nodes.Clear();

            // Add current type palette files
            foreach (PropertyObjectFile typeFile in SafeGetTypePaletteFileList())
            {
                // Holders are recreated from the engine's current list. If the query fails, the
                // palettes root simply stays empty.
                TypePaletteFilesHolder newFileHolder = new TypePaletteFilesHolder(this, typeFile);
                AddNewFileHolderToList(newFileHolder);
            }

            RebuildAllTypesFileHolder();

            // Select a new node if deleted the one selected
            if (mSelectedFileHolder == null)
                SelectFirstSelectableNode();

            // All views are refreshed and the step type tree cache is cleared, because the set of
            // palette files has changed.
            MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.ForceUpdate);
            MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
        }
        #endregion

        private void mTypeFilesTreeViewContextMenu_Popup(object sender, EventArgs e)
        {
            // Both menu items are enabled only for users with the EditTypes privilege, checked
            // each time the menu pops up.
            mCustomizeTypePalettesMenuItem.Enabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTypes");
            mStepTypeMenuEditorMenuItem.Enabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTypes");
        }

        private void mStepTypeMenuEditorMenuItem_Click(object sender, EventArgs e)
        {
            MainForm.GetMainForm().stepInsertPaneCtrl.mStepInsertCtrl.DoStepTypeMenuEditing();
        }
    }
}
