using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using CaptionSources = NationalInstruments.TestStand.Interop.UI.Support.CaptionSources;
using DragonNet;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for ExecutionDocument.
    /// </summary>
    public class ExecutionDocument : DocumentBase
    {
        #region Member Variables
        // Workaround for Dock Layout Issue:  We need to integrate dock layout with exeexec's view layout persistence.
        // To do this efficiently, we need to deserialize at a special time, before the doc is visible. Currently our
        // only solution is to serialize/deserialize all layouts to and from this static variable, and serialize
        // to the registry whenever the app is shut down.
        public static System.IO.MemoryStream CurrentDockLayout = null;

        #region Cacheing ExecutionDocuments
        // To speed up opening ExecutionDocuments, we keep some of them closed for possible future reuse.
        // Closing automatically adds the ExecutionDocument to the cache.
        private static List<ExecutionDocument> mExecutionDocumentCache = new List<ExecutionDocument>();

        // The value here is somewhat arbitrary. Typically the engine will have a few executions running in addition to
        // the main execution, so this value has some headroom in it.
        public static int MaxExecutionDocumentCacheSize = 100000;

        // Allow the cached icons to be shared among all execution documents. This saves quite a bit of memory.
        private static readonly Dictionary<string, Icon> CachedIcons = new Dictionary<string, Icon>();
        #endregion

        private const string cToolTipDisplayNameMacroExpr = "\"%CurrentExecution%\\n\" + (\"%UUTSerialNumber%\" == \"\" ? \"\" : (ResStr(\"TSUI_OI_MAIN_PANEL\",\"SERIAL_NUMBER\") + \" %UUTSerialNumber%\\n\")) + (\"%TestSocketIndex%\" == \"\" ? \"\" : ResStr(\"TSUI_OI_MAIN_PANEL\",\"SOCKET_NUMBER\") + \" %TestSocketIndex%\\n\") + \"%ModelState%\"";
        private const string cDisplayNameMacroExpr = "(\"%TestSocketIndex%\" == \"\" ? \"\" : ResStr(\"TSUI_OI_MAIN_PANEL\",\"SOCKET_NUMBER\") + \" %TestSocketIndex%  \") + (\"%UUTSerialNumber%\" == \"\" ? \"\" : (ResStr(\"TSUI_OI_MAIN_PANEL\",\"SERIAL\") + \" %UUTSerialNumber%  \")) + \"%CurrentExecution%  \" + \"%ModelState%\"";

        private ExecutionFileHolder mFileHolder;
        private ExecutionStepSettingsEditManager mStepEditManager; // Initialized after the execview has been created.

        #region Form Components
        public System.Windows.Forms.UserControl mStepsListContainer;
        private SequenceViewExec mStepsList;

        public UserControl mVariablesContainer;
        private ReportView mReportView;
        private System.ComponentModel.IContainer components;
        public NationalInstruments.TestStand.Interop.UI.Ax.AxExecutionViewMgr mExecutionViewManager;
        private ExecutionVariablesView mExecutionViewControl;
        private System.Windows.Forms.Panel mExeMgr_AX_Control_activation_bug_workaround_panel;
        private System.Collections.ArrayList mExpandedStates; //AB#1143184 - 14

        public Infragistics.Win.UltraWinDock.UltraDockManager mDockManager;
        private UnpinnedTabArea _DocumentBaseUnpinnedTabAreaLeft;
        private UnpinnedTabArea _DocumentBaseUnpinnedTabAreaRight;
        private UnpinnedTabArea _DocumentBaseUnpinnedTabAreaTop;
        private UnpinnedTabArea _DocumentBaseUnpinnedTabAreaBottom;
        private AutoHideControl _DocumentBaseAutoHideControl;
        public UserControl mReportViewContainer;
        private DocumentToolbarUpdater mToolbarUpdater;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager mExecutionDocumentToolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea mToolbarDockAreaTop;
        #endregion
        #endregion

        #region Caching folders
        // This is the minimum amount of available resources we need in order to be able to allow caching an execution
        // document after it's been closed.
        private const int cMinimumResourcesNeededToCacheDocument = 1000;

        private static bool CacheDocumentIfPossible(ExecutionDocument exeDoc)
        {
            // Check resources to make sure we don't run out after a bunch of caching:
            // (Note that default NumHeadroomHandles is 1000, but if ActiveX controls are involved, we might need more).
            if (MainForm.GetMainForm().ApplicationState == MainForm.AppState.Normal &&
                mExecutionDocumentCache.Count < MaxExecutionDocumentCacheSize &&
                MainForm.GetMainForm().CheckGDIAndUserResources(cMinimumResourcesNeededToCacheDocument, false))
            {
                // The standard dock manager handlers are detached while the document sits in the
                // cache so that a hidden form does not react to dock events.
                // ReinitializeFormForReuse adds them back, which keeps the add and remove calls
                // balanced across any number of reuse cycles.
                exeDoc.RemoveStandardDocumentBaseDockManagerEventHandlers();
                mExecutionDocumentCache.Add(exeDoc);
                return true;
            }
            return false;
        }

        public static ExecutionDocument GetNewDocumentUsingCachedIfPossible(Execution exec)
        {
            ExecutionDocument newExecDoc = null;
            if (mExecutionDocumentCache.Count > 0)
            {
                // The cache is used as a stack, so the most recently closed document is reused
                // first. Taking from the end avoids shifting the list.
                newExecDoc = mExecutionDocumentCache[mExecutionDocumentCache.Count - 1];
                mExecutionDocumentCache.RemoveAt(mExecutionDocumentCache.Count - 1);
                // A document taken from the cache has the same execution view manager and ActiveX
                // views it had before. Only the execution, the layout and the caption are
                // replaced.
                newExecDoc.ReinitializeFormForReuse(exec);
            }
            else
                newExecDoc = new ExecutionDocument(exec);
            return newExecDoc;
        }

        public static void DisposeCachedDocuments()
        {
            // Each cached document is closed and disposed because caching left it hidden and
            // detached from the MDI parent rather than disposed. Its execution is already null, so
            // the Closing handler lets the close go through.
            foreach (ExecutionDocument execDoc in mExecutionDocumentCache)
            {
                execDoc.Close();
                execDoc.Dispose();
            }
            // Clearing after the loop, rather than removing inside it, keeps the foreach
            // enumerator valid.
            mExecutionDocumentCache.Clear();
        }

        #region Member properties
        public static int NumDocumentsCached
        {
            get { return mExecutionDocumentCache.Count; }
        }

        public override UltraDockManager DockManager
        {
            get { return mDockManager; }
        }
        #endregion
        #endregion

        #region Initialization and dynamic controls

        /// <summary>
        /// Creates the components that are necessary for initializing the form. These controls are
        /// NOT either added or used in the current layout.
        /// </summary>
        private void InitializeDynamicallyCreatedComponents()
        {
            mReportView = new ReportView();
            ((System.ComponentModel.ISupportInitialize)(this.mReportView)).BeginInit();
            this.mReportView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mReportView.Name = "mReportView";

            mReportViewContainer = new DockingPaneUserControlParent();
            this.mReportViewContainer.Name = "mReportViewContainer";
            this.mReportViewContainer.Controls.Add(this.mReportView);

            mStepsList = new SequenceViewExec();
            ((System.ComponentModel.ISupportInitialize)(this.mStepsList)).BeginInit();
            this.mStepsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mStepsList.Name = "mStepsList";
            this.mStepsList.CreateContextMenu += new
                NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_CreateContextMenuEventHandler(this.mStepsList_CreateContextMenu);
            this.mStepsList.DblClick += new System.EventHandler(this.mStepsList_DblClick);

            mStepsListContainer = new DockingPaneUserControlParent();
            this.mStepsListContainer.Name = "mStepsListContainer";
            this.mStepsListContainer.Controls.Add(this.mStepsList);
            this.mStepsListContainer.Controls.Add(mToolbarDockAreaTop);
            // The toolbar docks inside the steps container, so it appears only in the steps pane.
            mExecutionDocumentToolbarsManager.DockWithinContainer = mStepsListContainer;

            mVariablesContainer = new DockingPaneUserControlParent();
            this.mVariablesContainer.Name = "mVariablesContainer";

            this.Controls.Add(mReportViewContainer);
            this.Controls.Add(mStepsListContainer);
            this.Controls.Add(mVariablesContainer);

            ((System.ComponentModel.ISupportInitialize)(this.mReportView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mStepsList)).EndInit();
        }
        #endregion

        #region Constructors/Destructor
        public ExecutionDocument(NationalInstruments.TestStand.Interop.API.Execution exec)
        {
            // Note that the Exec is null when this document is being created
            // as an initial, unused document for the purpose of precomputing
            // the LayoutManager's StandardDockLayout layout. In this case, we
            // don't want to initialize much of the GUI as there is no GUI
            // to initialize with anyway!
            bool nullExec = (exec == null);

            InitializeComponent();
            InitializeDynamicallyCreatedComponents();
            InitializeToolbar();

            SetSizeToDefault();

            mFileHolder = new ExecutionFileHolder(this);

            // With a null execution the document only exists so a default dock layout can be
            // captured. The view connections, caption, step edit manager and variables view are
            // skipped, so members such as mStepEditManager stay null in that mode.
            if (!nullExec)
            {
                // Resize the tab children to be the size of the tab control.
                // This part is hacky but is necessary to get around
                // problems in the Dock Manager when the initial control
                // has not been resized to the size of the dock manager.            
                mStepsListContainer.Location = new Point(-10000, -10000);
                mStepsListContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);
                mReportViewContainer.Location = new Point(-10000, -10000);
                mReportViewContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);
                mVariablesContainer.Location = new Point(-10000, -10000);
                mVariablesContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);

                mExecutionViewManager.StepGroupMode = StepGroupModes.StepGroupMode_AllGroups;
                mExecutionViewManager.ReplaceExecutionOnClose = false;
                mExecutionViewManager.Execution = exec;
                // The steps list is connected to the view manager at index 0. These connections
                // are never undone while the document is cached, so reuse only swaps the
                // execution.
                mExecutionViewManager.ConnectExecutionView(mStepsList, 0); // Once ActiveX controls are connected, they will remain connected until the doc is finally closed.
                mExecutionViewManager.ConnectReportView(mReportView);     // We use hiding/showing of the form to enable/disable the controls when reinitializing from cache.
                //AB#155840 - Create panes with stepsList before doing a restore on a localized
                //datalist control so that we don't get layout problems
                mStepsList.Localize("SEQEDIT_UI_CONTROLS");
            }

            MainForm.SetStandardDockManagerSettings(mDockManager);
            AddStandardDocumentBaseDockManagerEventHandlers();
            // Execution panes cannot be floated and do not react to double clicks, so a stored
            // layout can only ever dock them inside this document.
            mDockManager.DefaultPaneSettings.AllowFloating = DefaultableBoolean.False;
            mDockManager.DefaultPaneSettings.DoubleClickAction = PaneDoubleClickAction.None;
            mDockManager.ShowCloseButton = false;
            mDockManager.PropertyChanged += new Infragistics.Win.PropertyChangedEventHandler(mDockManager_PropertyChanged);

            // Docking must come after SetStandardDockManagerSettings so that the three panes pick
            // up the standard settings.
            this.AddControlsToDockManager();

            if (!nullExec)
            {
                UpdateCaption();
                mStepEditManager = new ExecutionStepSettingsEditManager(MainForm.GetMainForm(), this);
                VariablesViewColumn[] CustomColumns = new VariablesViewColumn[]
                {
                    new ExecutionNameColumn(MainForm.GetTSEngine(), MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"),
                            230, true, 0),
                    new ExecutionValueColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "VALUE_COLUMN"),
                            160, true, 1),
                    new ExecutionTypeColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_COLUMN"),
                            130, true, 2),
                    new CommentColumn(MainForm.RString("VARIABLES_VIEW_CONTROL", "COMMENT_COLUMN"),
                            130, true, 3)
                };

                this.mExecutionViewControl =
                    new ExecutionVariablesView(CustomColumns, MainForm.GetMainForm(),
                        MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0),
                        this.FileHolder);
                //AB#161757 - Setting the ExecutionViewMgr other than in the constructor because we need the
                //AxExecutionViewMgr control to have already been created.
                mExecutionViewControl.ExecutionViewMgr = this.mExecutionViewManager.GetOcx() as ExecutionViewMgr;
                this.mVariablesContainer.Controls.Add(this.mExecutionViewControl);
                this.mExecutionViewControl.Dock = System.Windows.Forms.DockStyle.Fill;
                mExpandedStates = new System.Collections.ArrayList(); //AB#1143184 - 15
                mExecutionViewManager.Break += new NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_BreakEventHandler(this.mExecutionViewManager_Break);

                mExecutionViewManager.ContextChanged += new NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_ContextChangedEventHandler(this.exeViewMgr_ContextChanged);

                // The layout must be loaded after mStepEditManager exists, because loading
                // notifies it of whether the steps pane is closed.
                LoadDockLayoutFromCurrent();

                mLastActivePaneControl = mStepsListContainer;
            }
        }
        #endregion

        #region Dock manager methods
        private void AddControlsToDockManager()
        {
            Control[] layoutControls = new Control[] { mStepsListContainer, mVariablesContainer, mReportViewContainer };
            // The three containers form one tab group at the bottom. The pane keys are set to the
            // container names, and these keys are what a serialized layout is matched against when
            // it is loaded into another document.
            DockAreaPane group = mDockManager.DockControls(layoutControls, DockedLocation.DockedBottom, ChildPaneStyle.TabGroup);
            group.Panes[0].Key = mStepsListContainer.Name;
            group.Panes[1].Key = mVariablesContainer.Name;
            group.Panes[2].Key = mReportViewContainer.Name;
            // Flyout sizes should be 400x400 for all the standard panes.
            mDockManager.PaneFromControl(mStepsListContainer).FlyoutSize = new Size(400, 400);
            mDockManager.PaneFromControl(mVariablesContainer).FlyoutSize = new Size(400, 400);
            mDockManager.PaneFromControl(mReportViewContainer).FlyoutSize = new Size(400, 400);
        }
        #endregion

        #region Toolbar methods
        private void InitializeToolbar()
        {
            mToolbarUpdater = new DocumentToolbarUpdater(this.mExecutionDocumentToolbarsManager);
            mToolbarUpdater.GetCommandsFromKey = new DocumentToolbarUpdater.GetCommandsFromKeyCallback(GetCommandsFromKey);
            mToolbarUpdater.UpdateToolItemCommands = new DocumentToolbarUpdater.UpdateToolItemCommandsCallback(UpdateCommandToolItem);
            mToolbarUpdater.ToolClick = new DocumentToolbarUpdater.ToolClickCallback(OnToolbarItemClick);

            List<MenuManager.TSMenuCategoryInfo> menuCategories = new List<MenuManager.TSMenuCategoryInfo>
            {
                new MenuManager.TSMenuCategoryInfo("EXECUTION_TOOLBAR", new List<MenuManager.TSMenuItemInfo>
                    {
                        new MenuManager.TSMenuItemInfo("RESTART_EXECUTION", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.F5, null, @"NI_UIControls\dbg_run_sequence.ico", null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_Break", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.CtrlF9, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_Terminate", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.CtrlShiftF9, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_StepInto", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.F8, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_StepOver", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.F10, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_StepOut", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.ShiftF8, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_ResumeAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.None, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_BreakAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.None, null, null, null, true),
                        new MenuManager.TSMenuItemInfo("CommandKind_TerminateAll", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool),
                            Shortcut.None, null, null, null, true)
                    })
            };

            List<MenuManager.TSPopupMenuInfo> popupMenus = new List<MenuManager.TSPopupMenuInfo>();

            List<MenuManager.TSToolbarInfo> toolbars = new List<MenuManager.TSToolbarInfo>
            {
                new MenuManager.TSToolbarInfo("DEBUG", new List<MenuManager.TSToolbarItemInstanceInfo>
                    {
                        new MenuManager.TSToolbarItemInstanceInfo("RESTART_EXECUTION", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_Break", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_Terminate", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_StepInto", true),  // Yes, this is a seprator.
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_StepOver", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_StepOut", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_ResumeAll", true),  // Yes, this is a seprator.
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_BreakAll", false),
                        new MenuManager.TSToolbarItemInstanceInfo("CommandKind_TerminateAll", false)
                    }, null)
            };

            mExecutionDocumentToolbarsManager.BeginUpdate();
            mToolbarUpdater.AddToolbarItems(menuCategories, popupMenus, toolbars);
            mExecutionDocumentToolbarsManager.Visible = MainForm.GetMainForm().mMenuManager.ShowDocumentToolbars;
            mExecutionDocumentToolbarsManager.EndUpdate();
        }

        private Commands GetCommandsFromKey(string key)
        {
            Commands c = null;
            // Keys that are CommandKinds names map directly to commands. Any other key, in
            // practice RESTART_EXECUTION, becomes Resume or Restart depending on the run state,
            // and gives null in other states or when there is no execution.
            if (Enum.IsDefined(typeof(CommandKinds), key))
            {
                CommandKinds commandKind = (CommandKinds)Enum.Parse(typeof(CommandKinds), key);
                c = GetExecutionEntryPointCommands(commandKind);
            }
            else if (mExecutionViewManager.Execution != null)
            {
                switch (mExecutionViewManager.RunState)
                {
                    // Resume is offered while the execution is running or paused.
                    case ExecutionRunStates.ExecutionRunState_Running:
                    case ExecutionRunStates.ExecutionRunState_Paused:
                        c = GetExecutionEntryPointCommands(CommandKinds.CommandKind_Resume);
                        break;
                    // Restart is offered once the execution has stopped.
                    case ExecutionRunStates.ExecutionRunState_Stopped:
                        c = GetExecutionEntryPointCommands(CommandKinds.CommandKind_Restart);
                        break;
                }
            }
            return c;
        }

        private Commands GetExecutionEntryPointCommands(CommandKinds commandKind)
        {
            int location = 0;

            Commands commands = MainForm.GetMainForm().ApplicationManager.NewCommands();
            // These command kinds act on the execution view manager, so it is passed as the
            // target. The insert location is not used.
            commands.InsertKind(commandKind, mExecutionViewManager, -1, "", "", out location);  // These CommandKinds need the exexec's AX object.

            return commands;
        }

        private void UpdateCommandToolItem(ToolBase tool, Commands commandCollection)
        {
            // An empty command collection leaves the tool unchanged.
            if (commandCollection.Count > 0)
            {
                Command command = commandCollection[0];
                tool.SharedProps.Caption = command.GetDisplayName("&", false);
                tool.SharedProps.Enabled = command.Enabled;
                tool.SharedProps.Visible = command.Visible;
                // The command is kept in Tag so that OnToolbarItemClick can run it without looking
                // it up again.
                tool.SharedProps.Tag = command;
                string icon = command.IconName;
                tool.SharedProps.AppearancesSmall.Appearance.Image = icon;
                // A tool with no icon shows image and text so the button still has visible
                // content.
                tool.SharedProps.DisplayStyle = icon != null ? Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.Default : Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            }
        }

        private void OnToolbarItemClick(ToolBase tool)
        {
            NationalInstruments.TestStand.Interop.UI.Command command = tool.SharedProps.Tag as NationalInstruments.TestStand.Interop.UI.Command;
            // Enabled is checked again at click time because the state may have changed since the
            // toolbar was last updated.
            if (command != null && command.Enabled)
                command.Execute(true);
        }
        #endregion

        #region Reinitialization when cached
        // Mono makes the window of a form that leaves its MDI parent anew, and shows it on the screen although the form
        // is hidden: a hidden form that is no MDI child (one kept for reuse) gets a hidden window.
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (!Visible && !IsMdiChild)
                    cp.Style &= ~0x10000000;    // WS_VISIBLE
                return cp;
            }
        }

        private void ReinitializeFormForReuse(Execution exec)
        {
            // Layout was suspended when the document was cached, so resume it now.
            this.ResumeLayout(true);

            // Panes left over from the previous use must be removed before
            // AddControlsToDockManager docks the same three containers again, or the dock manager
            // rejects them as already in use.
            this.mDockManager.ControlPanes.Clear();    // Calls the dock manager to remove all control panes. Otherwise it complains some controls are still in use.

            // Back under the main form before moving and resizing: a form detached from its MDI parent on Mono
            // still answers size changes through the MDI window manager it had, which needs the parent.
            this.MdiParent = MainForm.GetMainForm();
            Location = Point.Empty;

            this.SetSizeToDefault();
            // Resize the tab children to be the size of the tab control.
            // This part is hacky but is necessary to get around
            // problems in the Dock Manager when the initial control
            // has not been resized to the size of the dock manager.            
            mStepsListContainer.Location = new Point(-10000, -10000);
            mStepsListContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);
            mReportViewContainer.Location = new Point(-10000, -10000);
            mReportViewContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);
            mVariablesContainer.Location = new Point(-10000, -10000);
            mVariablesContainer.Size = new Size(cMinimumResourcesNeededToCacheDocument, cMinimumResourcesNeededToCacheDocument);

            // Setting Execution again is enough to retarget the steps list and report view,
            // because they stay connected to the view manager from construction until the document
            // is finally closed.
            mExecutionViewManager.Execution = exec; // OK, the ActiveX controls are once again attached to the new execution.
            // Sort settings are reset so that sorting chosen for the previous execution does not
            // carry over to the new one.
            this.mExecutionViewControl.SetSortSettingsToDefault();

            this.AddControlsToDockManager();
            UpdateCaption();

            // The layout is reloaded after the panes are re-docked because
            // LoadDockLayoutFromCurrent looks panes up by their controls and renames them.
            LoadDockLayoutFromCurrent();
            mLastActivePaneControl = mStepsListContainer;

            // The handlers are added last so they do not fire for the pane clearing and re-docking
            // done above.
            this.AddStandardDocumentBaseDockManagerEventHandlers();   // Removed before caching for reuse, added back here.
            NotifyParentOfVisible(true);    // Listed again: the caller shows the form next.
        }
        #endregion

        #region Form/Control Event Handlers
        private void mExecutionViewManager_Break(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_BreakEvent e)
        {
            SelectionChanged(sender, new EventArgs());
        }

        void mDockManager_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
        {
            // Only a change to the Closed property of the steps pane is forwarded. Changes to
            // other properties or other panes are ignored.
            PropChangeInfo change = e.ChangeInfo.FindPropId(Infragistics.Win.UltraWinDock.PropertyIds.Closed);
            if (change != null && change.Source == this.StepsPane)
                mStepEditManager.NotifyOfStepPaneCloseStateChange(this.StepsPane.Closed);
        }

        private DockableControlPane StepsPane { get { return mDockManager.PaneFromControl(mStepsListContainer); } }
        #endregion

        #region Public methods
        /// <summary>
        /// Creates an ExecutionDocument whose layout is not associated with any
        /// particular execution. This is intended to be used as part of the
        /// initialization process. In particular, it is expected to be used
        /// by the LayoutManager's static constructor to create a StandardDockLayout
        /// layout which will then automatically be stored to the registry
        /// and used as a default layout if the user should decide to reset
        /// to the default layout.
        /// </summary>
        public static void CreateInitialDockLayout()
        {
            // Ordinarily, it is bad practice to create a window which does not
            // receive Application.Run, however in this case we need to deserialize
            // the layout information from the registry to construct a persisted
            // layout which we then turn round and store in memory.
            //AB#323056: ExecutionDocument has not been disposed and therefore we should not use a
            //using here.
            ExecutionDocument doc = new ExecutionDocument(null);

            // Force the layout on the same thread and save it to memory.
            doc.SaveDockLayoutAsCurrent();

            doc.Close();
            doc.Dispose();
        }

        /// <summary>
        /// Retrieves the Context being executed. If no Execution is selected, it returns a null SequenceContext.
        /// </summary>
        public SequenceContext SequenceContext
        {
            get { return mExecutionViewManager.SequenceContext; }
        }

        public ExecutionRunStates RunState
        {
            get { return mExecutionViewManager.RunState; }
        }

        public override bool CanDoFind
        {
            get { return mExecutionViewManager.RunState == ExecutionRunStates.ExecutionRunState_Paused; }
        }

        public override void SaveDockLayoutAsCurrent()
        {
            // We need to serialize/deserialize binary here instead of XML due
            // to Infragistics' lack of support for serializing objects that
            // don't have public, parameterless constructors. The ExecutionVariablesView is a case
            // in point.
            CurrentDockLayout = new System.IO.MemoryStream();
            // The layout is saved as binary because the panes host controls such as
            // ExecutionVariablesView that have no public parameterless constructor, which the XML
            // format would need. A new stream replaces the previous one each time, so every
            // execution document shares the last saved layout.
            mDockManager.SaveAsBinary(CurrentDockLayout);
        }

        public override void LoadDockLayoutFromCurrent()
        {
            if (CurrentDockLayout != null)
            {
                // The shared stream is rewound before each load because the previous load left its
                // position at the end.
                CurrentDockLayout.Seek(0, System.IO.SeekOrigin.Begin);
                LayoutManager.LoadFromBinaryFixed(mDockManager, CurrentDockLayout);

                MainForm.GetMainForm().mLayoutManager.ApplyLockUIConfigToDockManager(mDockManager, false);

                // Pane titles are set again after loading so that text from the stored layout is
                // replaced with the current localized strings.
                mDockManager.PaneFromControl(mStepsListContainer).Text = MainForm.RString("SEQEDIT_EXEC_DOC", "STEPS_TAB");
                mDockManager.PaneFromControl(mVariablesContainer).Text = MainForm.RString("SEQEDIT_EXEC_DOC", "VARIABLES_TAB");
                mDockManager.PaneFromControl(mReportViewContainer).Text = MainForm.RString("SEQEDIT_EXEC_DOC", "REPORT_TAB");

                // Loading a layout can open or close the steps pane without raising
                // PropertyChanged, so the step edit manager is told the resulting state directly.
                mStepEditManager.NotifyOfStepPaneCloseStateChange(StepsPane.Closed);                
            }
        }

        public void ShowStepsPane()
        {
            MainForm.ShowDockablePane(this, mDockManager, mStepsListContainer, true);
        }

        public void ShowVariablesPane()
        {
            MainForm.ShowDockablePane(this, mDockManager, mVariablesContainer, true);
        }

        public void ShowReportPane(bool onlyIfNotClosed, bool activatePane)
        {
            DockableControlPane pane = mDockManager.PaneFromControl(mReportViewContainer);
            // Only display the container if it is not closed; or, do not consider the display state of the container
            if (!onlyIfNotClosed || !pane.Closed)
            {
                MainForm.ShowDockablePane(this, mDockManager, mReportViewContainer, activatePane);
            }
        }

        public override ITSFileHolder FileHolder
        {
            get { return mFileHolder; }
        }

        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            if ((flags & RefreshInfoFlags.LayoutFlags) != 0) mExecutionDocumentToolbarsManager.Visible = MainForm.GetMainForm().mMenuManager.ShowDocumentToolbars;

            // The view that started the refresh is skipped so that it is not refreshed twice.
            if (objToExcludeFromRefreshing != mExecutionViewControl)
                this.mExecutionViewControl.RefreshViews((flags & RefreshInfoFlags.Variables) != 0);

            if (MainForm.GetMainForm().ActiveMdiChild == this && objToExcludeFromRefreshing != MainForm.GetMainForm().mWatchViewCtrl)
                MainForm.GetMainForm().RefreshWatchView(((flags & RefreshInfoFlags.WatchEvaluate) != 0) ? MainForm.RefreshWatchKind.Evaluate : MainForm.RefreshWatchKind.Redraw);

            if ((flags &
                 (RefreshInfoFlags.ExecutionSettings | RefreshInfoFlags.Variables | RefreshInfoFlags.WatchEvaluate)) != 0)
            {
                // The view manager is refreshed only for a watch evaluation that was not caused by
                // an execution settings change, and only while paused.
                if ((flags & RefreshInfoFlags.ExecutionSettings) == 0 && (flags & RefreshInfoFlags.WatchEvaluate) != 0)
                {
                    if (mExecutionViewManager.RunState == ExecutionRunStates.ExecutionRunState_Paused)
                    {
                        mExecutionViewManager.Refresh();
                    }
                }
            }

            mToolbarUpdater.UpdateToolbarItemsState();
        }

        public void OnBreakExecution(string uiMsgStringData)
        {
            // When the user is editing step settings, activation and pane changes are suppressed
            // so that focus is not taken from the editor.
            bool userIsEditing = MainForm.IsControlActive(MainForm.GetMainForm().StepSettingsControl);

            if (this.mExecutionViewManager.Execution != null && !userIsEditing)
            {
                MainForm.GetMainForm().DoOptimizedMdiChildActivate(this);

                if (!mDockManager.PaneFromControl(mStepsListContainer).Closed)
                {
                    MainForm.ShowDockablePane(this, mDockManager, mStepsListContainer, false);
                }

                // If the form is minimized, restore it to its normal size
                if (MainForm.GetMainForm().WindowState == FormWindowState.Minimized)
                {
                    MainForm.GetMainForm().WindowState = FormWindowState.Normal;
                }
                
                // After the execution reaches a breakpoint, bring the application to the front
                // unless the break event notification explicitly tells us not to.
                if (!string.Equals(uiMsgStringData, "DO_NOT_ACTIVATE"))
                    MainForm.GetMainForm().Activate();
            }
        }

        public void OnStartExecution()
        {
            bool userIsEditing = MainForm.IsControlActive(MainForm.GetMainForm().StepSettingsControl);

            if (this.mExecutionViewManager.Execution != null && !userIsEditing)
            {
                MainForm.GetMainForm().DoOptimizedMdiChildActivate(this);

                if (!mDockManager.PaneFromControl(mStepsListContainer).Closed)
                {
                    MainForm.ShowDockablePane(this, mDockManager, mStepsListContainer, false);
                }
            }
        }

        public void OnEndExecution()
        {
            bool userIsEditing = MainForm.IsControlActive(MainForm.GetMainForm().StepSettingsControl);

            if (this.mExecutionViewManager.Execution != null && !userIsEditing)
            {
                MainForm.GetMainForm().DoOptimizedMdiChildActivate(this);

                Report exeReport = this.mExecutionViewManager.Execution.Report;
                // The report pane is shown only if the report has content and the pane is open.
                // Otherwise the steps pane is shown, provided it is open.
                if ((!exeReport.IsEmpty) && (!mDockManager.PaneFromControl(mReportViewContainer).Closed))
                {
                    MainForm.ShowDockablePane(this, mDockManager, mReportViewContainer, false);
                }
                else
                {
                    if (!mDockManager.PaneFromControl(mStepsListContainer).Closed)
                    {
                        MainForm.ShowDockablePane(this, mDockManager, mStepsListContainer, false);
                    }
                }
            }
        }

        public override void UpdateCaption()
        {
            string iconName = mExecutionViewManager.GetImageName(NationalInstruments.TestStand.Interop.UI.Support.ImageSources.ImageSource_Execution);

            Icon newIcon;
            // An icon is added to the cache only if it loaded successfully, so an icon file that
            // cannot be read is looked up again on the next update.
            if (!CachedIcons.TryGetValue(iconName, out newIcon))
            {
                newIcon = MainForm.GetIconFromTSIconFile(iconName);
                if (newIcon != null)
                    CachedIcons.Add(iconName, newIcon);
            }

            // Determine the display name to use for the tool tip and caption
            string toolTipFormatMacroExpression = GetToolTipFormatMacroExpression();
            string toolTipText = mExecutionViewManager.GetCaptionText(CaptionSources.CaptionSource_DocumentTooltipWithOptions, true, toolTipFormatMacroExpression);

            string captionFormatMacroExpression = GetCaptionFormatMacroExpression();
            // The caption uses the same caption source as the tooltip. Only the format expression
            // differs.
            string formattedCaptionText = mExecutionViewManager.GetCaptionText(CaptionSources.CaptionSource_DocumentTooltipWithOptions, true, captionFormatMacroExpression);

            if (newIcon != null && this.Icon != newIcon)
            {
                this.Icon = newIcon;
                // If the caption is unchanged but the icon changed, the text is briefly changed by
                // appending "x" so that the MDI window list sees a change and redraws the new
                // icon.
                if (this.Text == formattedCaptionText)
                    this.Text = formattedCaptionText + "x";  // Force a change of cached caption text so that MDI updates itself even if caption text is identical for different instances.
            }

            ToolTipText = toolTipText;
            this.Text = formattedCaptionText; // Set caption after icon to avoid repainting two times.
            mToolbarUpdater.UpdateToolbarItemsState();

            // Update main windows list.
            if (MdiParent != null)
                ((MainForm)MdiParent).MdiChildWindowIconOrCaptionUpdated(this);
        }

        private string GetCaptionFormatMacroExpression()
        {
            return GetFormatMacroExpression("NI.SequenceEditor.CaptionFormatMacroExpression", cDisplayNameMacroExpr);
        }

        private string GetToolTipFormatMacroExpression()
        {
            return GetFormatMacroExpression("NI.SequenceEditor.ToolTipFormatMacroExpression", cToolTipDisplayNameMacroExpr);
        }

        private string GetFormatMacroExpression(string formatMacroExpressionPropertyName, string defaultFormatMacroExpression)
        {
            string formatMacroExpression = defaultFormatMacroExpression;
            // The format comes from an execution attribute when one exists and is a string.
            // Otherwise, including when there is no execution, the built-in expression is used.
            PropertyObject execPropertyObject = mExecutionViewManager.Execution?.AsPropertyObject();
            if (execPropertyObject != null)
            {
                if (execPropertyObject.HasAttributes)
                    if (ObjectHasStringProperty(execPropertyObject.Attributes, formatMacroExpressionPropertyName))
                        formatMacroExpression = execPropertyObject.Attributes.GetValString(formatMacroExpressionPropertyName, 0);
            }
            return formatMacroExpression;
        }

        private static bool ObjectHasStringProperty(PropertyObject propertyObject, string stringPropertyName)
        {
            // The type is checked as well as the name, so an attribute with that name but a
            // non-string type falls back to the default expression.
            return propertyObject.Exists(stringPropertyName, 0) && propertyObject.GetType(stringPropertyName, 0,
                out _, out _, out _) == PropertyValueTypes.PropValType_String;
        }

        public override void GotoLocation(Locations locations)
        {
            // A location is followed only while paused, and only when it targets the context being
            // displayed. Any other request is silently ignored.
            if ((mExecutionViewManager.RunState == ExecutionRunStates.ExecutionRunState_Paused) &&
                (mExecutionViewManager.SequenceContext != null) &&
                (mExecutionViewManager.SequenceContext.Id == locations[0].ContextId))
            {
                Show();
                Win32Interop.WindowsFunction.RestoreWindowIfMinimized(this);
                PropertyObject locationPropObject = this.SequenceContext as PropertyObject;
                PropertyObject foundObject = null;
                // An unknown property path leaves foundObject null. That makes isModuleForExecStep
                // false and sends the request toward the variables view.
                if (locationPropObject.Exists(locations[0].PropertyPath, 0))
                {
                    foundObject = locationPropObject.GetPropertyObject(locations[0].PropertyPath, 0);
                }

                // A StepGroup of -1 means the location names no step group.
                bool isModuleForExecStep = (foundObject != null && foundObject.Parent is Sequence) && ((int)locations[0].StepGroup != -1);
                bool isSettings = foundObject is Step || isModuleForExecStep || locations[0].PropertyPath == "Step";

                //Only steps in the main sequence of the executing sequence file are valid destinations for this request. 
                bool stepsLoc = locations.ApplicationSite == ApplicationSites.ApplicationSite_Sequence ||
                                locations.ApplicationSite == ApplicationSites.ApplicationSite_Unknown;

                //Only Load, Cleanup, Setup and Main sequences in the executing sequence file are valid destinations for this request. 
                bool settingsLoc = locations.ApplicationSite == ApplicationSites.ApplicationSite_Sequence ||
                                   locations.ApplicationSite == ApplicationSites.ApplicationSite_SeqFile;

                // Ensure the designated location is a step and not the context's sequence.
                bool preSelectModuleForExecStep = locations[0].StepIndex >= 0 && !(foundObject is Step);
                bool successful = false;

                StepSettingsCtrl.StepSettingsLocationTypes tabPage = StepSettingsCtrl.StepSettingsLocationTypes.None;
                if (preSelectModuleForExecStep && settingsLoc)
                {
                    successful = mStepEditManager.GotoLocation(locationPropObject, locations, out tabPage);
                }

                if (!successful)
                {
                    if (isSettings && stepsLoc)
                    {
                        ShowStepsPane();
                    }
                    else
                    {
                        ShowVariablesPane();
                        mExecutionViewControl.GotoLocation(locations);
                    }
                }

                // Module and step type tabs already show the target, so attributes are navigated
                // to only when the editor was not used or opened some other tab.
                if (!successful || (tabPage != StepSettingsCtrl.StepSettingsLocationTypes.ModuleTab &&
                                    tabPage != StepSettingsCtrl.StepSettingsLocationTypes.StepTypeTab))
                {
                    GotoAttributeLocation(FileHolder, locationPropObject, locations);
                }
            }
        }

        public void SelectionChanged(object sender, System.EventArgs e)
        {
            if (mExecutionViewManager.RunState == ExecutionRunStates.ExecutionRunState_Paused)
            {
                // BeginUpdate and EndUpdate bracket the rebuild so that it repaints only once.
                mExecutionViewControl.WndPropertyPanel.BeginUpdate();
                // The top-level expansion is captured before the tree is rebuilt for the new
                // context, because SetRoot and Rebuild discard the current nodes.
                VariablesViewNet.TopLevelExpandedState tLevelExpState = mExecutionViewControl.GetTopLevelExpandedState();
                bool wasPopulated = mExecutionViewControl.Root.GetNumChildren() > 0;
                // An empty tree means the view was cleared when the execution ran, so its state is
                // not worth saving. In that case the expansion recorded when it was disabled is
                // used instead.
                if (wasPopulated)
                {
                    mExecutionViewControl.OldExpansion = this.mExecutionViewControl.GetExpandedStateEx();  //AB#1143184 - 1.1
                    mExecutionViewControl.OldScrollPosition = this.mExecutionViewControl.WndPropertyPanel.ScrollPosition; // hold onto the last good scroll position
                    // The state is stored under the Id of the context being left, so returning to
                    // that call frame later restores how it looked.
                    SaveExpandedStateEx(mExecutionViewControl.OldExpansion, mExecutionViewControl.Root.PropertyObject as SequenceContext);//AB#1143184 - 14.1
                }
                mExecutionViewControl.SetRoot(mExecutionViewManager.SequenceContext as PropertyObject);
                mExecutionViewControl.Rebuild();
                // A populated tree, or a view that asks for default expansion, takes the state
                // saved for the new frame. GetExpandedStateEx falls back to the current state when
                // that frame has nothing saved.
                if (wasPopulated || mExecutionViewControl.ProvideDefaultExpansion)
                {
                    mExecutionViewControl.RestoreExpandedStateEx(GetExpandedStateEx(mExecutionViewManager.SequenceContext)); //AB#1143184 - 14.2
                    mExecutionViewControl.RestoreTopLevelExpandedState(tLevelExpState);
                }
                else
                {
                    mExecutionViewControl.RestoreExpandedStateEx(mExecutionViewControl.OldExpansion); //AB#1143184 - 1.2
                }

                // The scroll position is restored last because the expansion restores above can
                // move it.
                mExecutionViewControl.WndPropertyPanel.ScrollPosition = mExecutionViewControl.OldScrollPosition; // restore the last scroll position
                mExecutionViewControl.WndPropertyPanel.EndUpdate();
            }
        }

        // Clears expansion states saved from different execution frames.
        public void ClearSavedExpansions()
        {
            mExpandedStates.Clear();
        }

        // Saves the latest expansion states to memory.
        private void SaveExpandedStateEx(NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState expandedState, SequenceContext sequenceContext)
        {
            bool replace = false;
            // Saved states are keyed by the sequence context Id. A matching entry is replaced, so
            // there is at most one entry per frame.
            int currentIndex = sequenceContext.Id;

            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (((FrameExpandedStateEx)mExpandedStates[i]).FrameID == currentIndex)
                {
                    replace = true;
                    mExpandedStates[i] = new FrameExpandedStateEx(currentIndex, expandedState);
                }
            }

            if (!replace)
            {
                mExpandedStates.Add(new FrameExpandedStateEx(currentIndex, expandedState));
            }
        }

        // Returns expansion states of the current execution frame. If there are saved expansion states
        // for this sequence context, then those states are returned. Otherwise default states are returned.
        private NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState GetExpandedStateEx(SequenceContext sequenceContext)
        {
            // A linear search is used. The list holds one entry per frame visited since the
            // execution last stopped, and it is cleared on Stop.
            int currentIndex = sequenceContext.Id;

            for (int i = 0; i < mExpandedStates.Count; i++)
            {
                if (((FrameExpandedStateEx)mExpandedStates[i]).FrameID == currentIndex)
                {
                    return ((FrameExpandedStateEx)mExpandedStates[i]).ExpandedState;
                }
            }

            return mExecutionViewControl.GetExpandedStateEx();
        }
        #endregion

        #region Filter menu stuff

        private class ExecutionVariablesView : SeqEditExecutionVariablesView, IHelpSupport
        {
            public ExecutionVariablesView(VariablesViewColumn[] columns, ITSApplication app, PropertyObject root, ITSFileHolder fileHolder)
                : base(columns, app, root, fileHolder)
            {
            }

            public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
            {
                base.BuildContextMenu(contextMenu, false);

                MenuItem viewMenuItem = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW"));
                EventHandler handler = new EventHandler(SwitchView);
                MenuItem subMenuItem;

                ExecutionDocument box = MainForm.GetMainForm().ActiveMdiChild as ExecutionDocument;

                subMenuItem = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_STEPS_PANE"), handler);
                // The menu always acts on the active MDI child, which must be an ExecutionDocument
                // when this view's context menu is open.
                subMenuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(box.mDockManager, box.mStepsListContainer);
                viewMenuItem.MenuItems.Add(subMenuItem);

                subMenuItem = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_VARIABLES_PANE"), handler);
                subMenuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(box.mDockManager, box.mVariablesContainer);
                viewMenuItem.MenuItems.Add(subMenuItem);

                subMenuItem = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_REPORT_PANE"), handler);
                subMenuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(box.mDockManager, box.mReportViewContainer);
                viewMenuItem.MenuItems.Add(subMenuItem);

                subMenuItem = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_STEP_SETTINGS_PANE"), handler);
                subMenuItem.Enabled = MainForm.GetMainForm().ShouldAllowViewDockablePane(MainForm.GetMainForm().dockManager, MainForm.GetMainForm().StepSettingsControl);
                viewMenuItem.MenuItems.Add(subMenuItem);

                // Only add a separator before the "View" menu item if the menu already contains other items.
                if (contextMenu.MenuItems.Count > 0)
                    contextMenu.MenuItems.Add(new MenuItem("-"));

                contextMenu.MenuItems.Add(viewMenuItem);
            }

            protected void SwitchView(object sender, EventArgs e)
            {
                MenuItem menuItem = sender as MenuItem;
                ExecutionDocument executionDoc = MainForm.GetMainForm().ActiveMdiChild as ExecutionDocument;

                // Menu items are matched by their localized text, so the text here must use the
                // same resource keys as BuildContextMenu. The variables pane has no branch because
                // this menu is opened from that pane.
                if (menuItem.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_STEPS_PANE"))
                {
                    executionDoc.ShowStepsPane();
                }
                else if (menuItem.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_REPORT_PANE"))
                {
                    executionDoc.ShowReportPane(false, true);
                }
                else if (menuItem.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_STEP_SETTINGS_PANE"))
                {
                    MainForm.GetMainForm().OnViewDockablePane(MainForm.GetMainForm().StepSettingsControl);
                }
            }

            protected override void SeqEditVariablesView_FileEdited(FileEditedEventArgs e)
            {
                base.SeqEditVariablesView_FileEdited(e);

                // A values-only edit changes what watch expressions return, so the watch view is
                // evaluated again, but only when this document is active.
                if (e.ValuesOnly && MainForm.GetMainForm().ActiveMdiChild as ITSDocument == this.FileHolder.Document)
                    MainForm.GetMainForm().RefreshWatchView(MainForm.RefreshWatchKind.Evaluate);
            }

            protected override string SortSettingKeyName
            {
                get
                {
                    // Only this exact type uses the sequence file variables view's key, so both
                    // views share sort settings. Subclasses keep their own key.
                    if (GetType() == typeof(ExecutionVariablesView))
                        return typeof(SequenceFileDocument.SeqFileVariablesView).Name;
                    else
                        return base.SortSettingKeyName;
                }
            }

            public string HelpFilePath
            {
                get { return String.Empty; } //AB#266319: Changed to return the main help file
            }

            public int HelpID
            {
                get { return 9414; } //AB#235961: Changed to match the Execution Variables View in OI
            }
        }
        #endregion

        #region .NET-generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExecutionDocument));
            this.mExecutionViewManager = new NationalInstruments.TestStand.Interop.UI.Ax.AxExecutionViewMgr();
            this.mDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this._DocumentBaseUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._DocumentBaseAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            this.mExecutionDocumentToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.mToolbarDockAreaTop = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.mExeMgr_AX_Control_activation_bug_workaround_panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.mExecutionViewManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mExecutionDocumentToolbarsManager)).BeginInit();
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mExecutionViewManager
            // 
            this.mExecutionViewManager.Enabled = true;
            this.mExecutionViewManager.Location = new System.Drawing.Point(24, 16);
            this.mExecutionViewManager.Name = "mExecutionViewManager";
            this.mExecutionViewManager.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mExecutionViewManager.OcxState")));
            this.mExecutionViewManager.Size = new System.Drawing.Size(32, 32);
            this.mExecutionViewManager.TabIndex = 1;
            this.mExecutionViewManager.TerminationStateChanged += new NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_TerminationStateChangedEventHandler(this.exeViewMgr_TerminationStateChanged);
            this.mExecutionViewManager.RunStateChanged += new NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_RunStateChangedEventHandler(this.exeViewMgr_RunStateChanged);
            this.mExecutionViewManager.ExecutionChanged += new NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_ExecutionChangedEventHandler(this.exeViewMgr_ExecutionChanged);
            // 
            // mDockManager
            // 
            this.mDockManager.HostControl = this;
            this.mDockManager.LayoutStyle = Infragistics.Win.UltraWinDock.DockAreaLayoutStyle.ResizeDockedContainers;
            this.mDockManager.SplitterBarWidth = 25;
            this.mDockManager.DragWindowColor = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.DragWindowColor;
            this.mDockManager.PaneActivate += new Infragistics.Win.UltraWinDock.ControlPaneEventHandler(this.mDockManager_PaneActivate);
            // 
            // _DocumentBaseUnpinnedTabAreaLeft
            // 
            this._DocumentBaseUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this._DocumentBaseUnpinnedTabAreaLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaLeft.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseUnpinnedTabAreaLeft.Name = "_DocumentBaseUnpinnedTabAreaLeft";
            this._DocumentBaseUnpinnedTabAreaLeft.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 406);
            this._DocumentBaseUnpinnedTabAreaLeft.TabIndex = 5;
            // 
            // _DocumentBaseUnpinnedTabAreaRight
            // 
            this._DocumentBaseUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
            this._DocumentBaseUnpinnedTabAreaRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaRight.Location = new System.Drawing.Point(592, 0);
            this._DocumentBaseUnpinnedTabAreaRight.Name = "_DocumentBaseUnpinnedTabAreaRight";
            this._DocumentBaseUnpinnedTabAreaRight.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 406);
            this._DocumentBaseUnpinnedTabAreaRight.TabIndex = 6;
            // 
            // _DocumentBaseUnpinnedTabAreaTop
            // 
            this._DocumentBaseUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
            this._DocumentBaseUnpinnedTabAreaTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaTop.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseUnpinnedTabAreaTop.Name = "_DocumentBaseUnpinnedTabAreaTop";
            this._DocumentBaseUnpinnedTabAreaTop.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaTop.Size = new System.Drawing.Size(592, 0);
            this._DocumentBaseUnpinnedTabAreaTop.TabIndex = 7;
            // 
            // _DocumentBaseUnpinnedTabAreaBottom
            // 
            this._DocumentBaseUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._DocumentBaseUnpinnedTabAreaBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseUnpinnedTabAreaBottom.Location = new System.Drawing.Point(0, 406);
            this._DocumentBaseUnpinnedTabAreaBottom.Name = "_DocumentBaseUnpinnedTabAreaBottom";
            this._DocumentBaseUnpinnedTabAreaBottom.Owner = this.mDockManager;
            this._DocumentBaseUnpinnedTabAreaBottom.Size = new System.Drawing.Size(592, 0);
            this._DocumentBaseUnpinnedTabAreaBottom.TabIndex = 8;
            // 
            // _DocumentBaseAutoHideControl
            // 
            this._DocumentBaseAutoHideControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DocumentBaseAutoHideControl.Location = new System.Drawing.Point(0, 0);
            this._DocumentBaseAutoHideControl.Name = "_DocumentBaseAutoHideControl";
            this._DocumentBaseAutoHideControl.Owner = this.mDockManager;
            this._DocumentBaseAutoHideControl.Size = new System.Drawing.Size(0, 0);
            this._DocumentBaseAutoHideControl.TabIndex = 9;
            // 
            // mExecutionDocumentToolbarsManager
            // 
            this.mExecutionDocumentToolbarsManager.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
            this.mExecutionDocumentToolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.mExecutionDocumentToolbarsManager.ShowQuickCustomizeButton = false;
            this.mExecutionDocumentToolbarsManager.ToolbarSettings.ToolSpacing = 5;
            this.mExecutionDocumentToolbarsManager.LockToolbars = true;
            this.mExecutionDocumentToolbarsManager.DesignerFlags = 1;
            this.mExecutionDocumentToolbarsManager.DockAreaAppearance.ImageBackground = new System.Drawing.Bitmap(1, 1);
            this.mExecutionDocumentToolbarsManager.MdiMergeable = false;
            this.mExecutionDocumentToolbarsManager.ShowFullMenusDelay = 500;
            this.mExecutionDocumentToolbarsManager.ShowShortcutsInToolTips = true;
            // 
            // ToolbarDockAreaTop
            // 
            this.mToolbarDockAreaTop.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.mToolbarDockAreaTop.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this.mToolbarDockAreaTop.Name = "mToolbarDockAreaTop";
            this.mToolbarDockAreaTop.ToolbarsManager = this.mExecutionDocumentToolbarsManager;
            // 
            // mExeMgr_AX_Control_activation_bug_workaround_panel
            // 
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.Controls.Add(this.mExecutionViewManager);
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.Location = new System.Drawing.Point(55, 63);
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.Name = "mExeMgr_AX_Control_activation_bug_workaround_panel";
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.Size = new System.Drawing.Size(96, 72);
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.TabIndex = 10;
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.Visible = false;
            // 
            // ExecutionDocument
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(592, 406);
            this.Controls.Add(this._DocumentBaseAutoHideControl);
            this.Controls.Add(this.mExeMgr_AX_Control_activation_bug_workaround_panel);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaTop);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaBottom);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaLeft);
            this.Controls.Add(this._DocumentBaseUnpinnedTabAreaRight);
            this.Name = "ExecutionDocument";
            this.Text = "ExecutionDoc";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ExecutionDoc_Closing);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExecutionDoc_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.mExecutionViewManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDockManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mExecutionDocumentToolbarsManager)).EndInit();
            this.mExeMgr_AX_Control_activation_bug_workaround_panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void ExecutionDoc_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If ExecutionDocument.Close() gets called from code when the user clicks the 'x' button,
            // it must get closed by the application from the application's manager thread.
            // This will shut down the Execution, handle the ExecutionChanged event and 
            // then decide whether and when this ExecutionDocument should really be closed.
            if (this.mExecutionViewManager.Execution != null)
            {
                // Cancelling here keeps the form open. The application manager then shuts the
                // execution down, and the resulting ExecutionChanged event with a null execution
                // decides whether this document is cached or really closed.
                e.Cancel = true;
                MainForm.GetMainForm().mApplicationManager.CloseExecution(this.mExecutionViewManager.Execution);
            }
        }

        private void exeViewMgr_ExecutionChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_ExecutionChangedEvent e)
        {
            // When the Exec reference is set to null, it means the execution you're looking at
            // is no longer associated with an execution.
            // Note that we do not replace executions... rather we close the ExecutionDocument
            // completely when its execution changes.
            if (e.exec == null)
            {
                // A document that goes into the cache keeps its ActiveX connections and step edit
                // manager alive. Only a document that cannot be cached releases them before
                // closing.
                bool cachedForPossibleReuse = CacheDocumentIfPossible(this);

                if (!cachedForPossibleReuse)
                {
                    mStepEditManager.OnClose();
                    mStepsListContainer.Visible = false;
                    mReportViewContainer.Visible = false;
                    mVariablesContainer.Visible = false;
                }

                MainForm.GetMainForm().ClearFindResultsWindowsIfNeeded(this);
                if (cachedForPossibleReuse)
                {
                    // Hiding, suspending layout and detaching from the MDI parent put the form
                    // into the dormant state that ReinitializeFormForReuse undoes. That method
                    // calls ResumeLayout first, so the SuspendLayout here must stay paired with
                    // it.
                    Hide();
                    NotifyParentOfVisible(false);
                    SuspendLayout();
                    this.MdiParent = null;
                    // The form is now unreachable except through the cache, so a deferred
                    // collection can reclaim what the finished execution left behind.
                    MainForm.DoDeferredGC(false);
                }
                else
                    Close();
            }
        }

        private void exeViewMgr_RunStateChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_RunStateChangedEvent e)
        {
            try
            {
                switch (e.newRunState)
                {
                    case ExecutionRunStates.ExecutionRunState_Paused:
                        {
                            if (this.mExecutionViewControl != null)
                            {
                                mExecutionViewControl.Enable();
                            }

                            RefreshViews(null, 0);
                            break;
                        }

                    case ExecutionRunStates.ExecutionRunState_Running:
                    case ExecutionRunStates.ExecutionRunState_Stopped:
                        {
                            if (this.mExecutionViewControl != null)
                            {
                                this.mExecutionViewControl.Disable();

                                // The scroll position is saved only while the tree still has
                                // nodes. Once it is emptied, the position it reports is no longer
                                // meaningful.
                                if (mExecutionViewControl.Root.GetNumChildren() > 0)
                                {
                                    // !!!We need to save off the most recent scroll position because subsequent calls to
                                    // GetExpandedState and RestoreExpandedState will eventually destroy the position!
                                    mExecutionViewControl.OldScrollPosition = mExecutionViewControl.WndPropertyPanel.ScrollPosition;
                                }

                                // To display the expanded nodes and selected elements that were formerly, keep track of the nodes expanded
                                // and the selection of the ExecutionVariablesViewNet control at the time it is disabled. This later allows
                                // us to restore the expanded nodes and the selection of the ExecutionVariablesViewNet control when a new sequence
                                // is run. This allows all variables displayed in the the ExecutionVariablesViewNet control to be populated with
                                // step property data.
                                if (mExecutionViewControl.OldSelection == null || mExecutionViewControl.Root.GetNumChildren() > 0)
                                    mExecutionViewControl.OldSelection = mExecutionViewControl.GetSelectionState();
                                if (mExecutionViewControl.OldExpansion == null || mExecutionViewControl.Root.GetNumChildren() > 0)
                                    mExecutionViewControl.OldExpansion = mExecutionViewControl.GetExpandedStateEx();
                                
                                // The tree is pointed at an empty container so that no values from
                                // a running or finished context are shown while they may be
                                // changing.
                                mExecutionViewControl.SetRoot(MainForm.GetMainForm().Engine.NewPropertyObject(
                                                                               PropertyValueTypes.PropValType_Container, false, "", 0));
                            }
                            MainForm.GetMainForm().ClearFindResultsWindowsIfNeeded(this);
                            // Saved per-frame expansions apply only to one run. Running keeps them
                            // for the next break, while Stop drops them because frame Ids from
                            // this run will not be seen again.
                            if (e.newRunState == ExecutionRunStates.ExecutionRunState_Stopped)
                            {
                                ClearSavedExpansions();
                            }
                            RefreshViews(null, 0);
                            break;
                        }
                }

                // The caption is updated for every run state, including states not handled above,
                // because the caption includes the model state.
                UpdateCaption();
            }
            catch (System.Exception ee)
            {
                MainForm.DisplayException(ee);
            }
        }

        private void exeViewMgr_TerminationStateChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_TerminationStateChangedEvent e)
        {
            // The caption has to be updated in case the termination state changed its text.
            UpdateCaption();
        }

        public override IDocumentStepSelectionManager StepSelectionManager { get { return mStepEditManager; } }

        private void exeViewMgr_ContextChanged(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExecutionViewMgrEvents_ContextChangedEvent e)
        {
            SelectionChanged(sender, new EventArgs());
        }
        #endregion

        private void ExecutionDoc_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(null, "EXECUTION_VIEW_MENU",
                                                                    this.PointToScreen(new System.Drawing.Point(e.X, e.Y)));
        }

        private void mStepsList_CreateContextMenu(object sender, NationalInstruments.TestStand.Interop.UI.Ax._SequenceViewEvents_CreateContextMenuEvent e)
        {
            MainForm.GetMainForm().mMenuManager.ShowContextMenu(mStepsList, "EXEC_STEPVIEW_CONTEXT_MENU", mStepsList.PointToScreen(new System.Drawing.Point(e.x, e.y)));
        }

        private void mStepsList_DblClick(object sender, EventArgs e)
        {
            try
            {
                SelectedSteps selectedSteps = mExecutionViewManager.SelectedSteps;
                // Code is opened only when exactly one step is selected and it has a LabVIEW
                // module.
                if (selectedSteps.Count == 1)
                {
                    Sequence stepsInSeq = mExecutionViewManager.SequenceContext.Sequence as Sequence;
                    SequenceFile seqFile = mExecutionViewManager.SequenceContext.SequenceFile as SequenceFile;
                    if ((stepsInSeq != null) && (seqFile != null))
                    {
                        int index = selectedSteps.GetStepIndex(0);
                        StepGroups stepGroup = selectedSteps.GetStepGroup(0);
                        Step step = stepsInSeq.GetStep(index, stepGroup);
                        if ((step != null) && (step.Module != null))
                        {
                            LabVIEWModule labViewModule = step.Module as LabVIEWModule;
                            if (labViewModule != null)
                            {
                                //Do the following if we either have no executions running or we have only one execution running that is the current execution
                                //Do not allow editing if we have more than one execution running.
                                if (MainForm.GetMainForm().ApplicationManager.Executions.NumRunning == 0 ||
                                    SequenceFileDocument.OnlyControllerExecutionIsRunning(MainForm.GetMainForm().ApplicationManager.Executions))
                                {
                                    if (step.CanEditCode)
                                    {
                                        List<string> pathsToValidate = new List<string>();

                                        // A VI of container type has no single file, so no path is
                                        // validated for it.
                                        if (labViewModule.VIType != LabVIEWVITypes.LabVIEWVIType_Container)
                                        {
                                            string viAbsPath;
                                            labViewModule.GetVIAbsolutePath(out viAbsPath);
                                            pathsToValidate.Add(viAbsPath);
                                        }

                                        // Code editing is skipped if the source paths fail
                                        // validation.
                                        if (SequenceFileDocument.ValidateModuleSourcePaths(pathsToValidate, seqFile))
                                        {
                                            step.EditCode();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (COMException comexception)
            {
                MainForm.DisplayException(comexception);
            }
        }

        private void mDockManager_PaneActivate(object sender, Infragistics.Win.UltraWinDock.ControlPaneEventArgs e)
        {
            MainForm.GetMainForm().UpdateStatusBar();
        }

        public bool ReportViewActive
        {
            get { return mDockManager.ActivePane == mDockManager.PaneFromControl(mReportViewContainer); }
        }

        public bool StepsViewActive
        {
            get { return mDockManager.ActivePane == mDockManager.PaneFromControl(mStepsListContainer); }
        }
    }
}
