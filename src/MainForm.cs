/*
 * Builds and starts the sequence editor's main MDI window. The constructor sets the UI style,
 * hooks handlers on the tabbed MDI, application, dock and toolbar managers, reads handle quotas
 * and a cache size from the registry, acquires the engine and its license, creates the type
 * palettes, station globals and user manager documents, sets up timers, and parks the form off
 * screen. OnShown then creates the docking panes in two tab groups, hides them, closes the splash
 * screen, initializes layout and panes, starts the application manager and may load the workspace.
 * The static assembly resolve handler lets requests for older versions of listed assemblies bind
 * to the versions already loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using static NationalInstruments.TestStand.SeqEdit.Support.StepTypeSettingsPanel;
using NationalInstruments.TestStand.Utility;
using Win32Interop;
using Northwoods.Go;
using Northwoods.Go.Layout;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace SeqEdit
{
    public partial class MainForm
        : Form, ITSApplication, ITSAppWithworkers
    {
        private const string TESTSTAND_DOC_DIR = "Doc";
        private const string TESTSTAND_REFERENCE_MANUAL_FILE_NAME = "TestStandReferenceManual.pdf";
        private const string PATENTS_FILE_NAME = "patents.txt";
        private const string HELP_FILE_DIR = "Doc\\Help";
        private const string HELP_FILE_NAME = "TSHelp.chm";
        private const string TESTSTAND_DISCUSSION_FORUM_URL = "http://www.vendor.example/redirect?dest=forum";
        private const string TESTSTAND_WEB_RESOURCES_URL = "http://www.vendor.example/redirect?dest=resources";
        private const int CascadingWindowLocationOffsetX = 33;
        private const int CascadingWindowLocationOffsetY = 33;

        public bool mIgnoreUIMsg_RefreshWindows = false;

        public MdiClient mMdiClient;

        private bool mActivateApplicationEnabled = true;

        public bool mCloseWithoutPromptingToSave = false;

        private bool mReloadWorkspaceAtStartupInitializationDone = false;

        private MainForm.AppModes mLastAppMode = MainForm.AppModes.None;

        #region Data

        private UserManagerDocument mUserManager;

        private StationGlobalsDocument mStationGlobals;

        private TypePalettesDocument mTypePalettes;

        public AxApplicationMgr mApplicationManager;

        public UltraTabbedMdiManager mTabbedMdiManager;
        public UltraToolbarsManager toolbarsMgr;
        private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Top;
        private IContainer components;
        public Timer toolBarUpdateTimer;

        /// <summary>
        ///  This menu manager window is used to add menu items and toolbar buttons dynamically.
        /// </summary>
        public MenuManager mMenuManager;
        private MainFormStatusBarCtrl statusBarCtrl;
        public UltraDockManager dockManager;
        private UnpinnedTabArea _MainFormUnpinnedTabAreaLeft;
        private UnpinnedTabArea _MainFormUnpinnedTabAreaRight;
        private UnpinnedTabArea _MainFormUnpinnedTabAreaTop;
        private UnpinnedTabArea _MainFormUnpinnedTabAreaBottom;
        private AutoHideControl _MainFormAutoHideControl;
        private StepSettingsCtrl mStepSettingsPaneCtrl;
        private SelectionStateManager mSelectionStateManager;
        public CallStackCtrl        mCallStackCtrl;
        public ThreadListCtrl       mThreadListCtrl;
        public WatchViewCtrl        mWatchViewCtrl;
        private WorkspaceCtrl       workspacePaneCtrl;
        public SeqEditStepInsertCtrl  stepInsertPaneCtrl;
        OutputPaneCtrl      outputPaneCtrl;
        private WindowListPaneCtrl  windowListPaneCtrl;
        FindResultsPaneCtrl         mFindResultsPaneCtrl_1;
        FindResultsPaneCtrl         mFindResultsPaneCtrl_2;
        AnalyzerPane mAnalyzerPane;
        
        public LayoutManager        mLayoutManager;
        private ConfigFile          mConfigFile;

        /// <summary>
        /// Workaround for problem with the State button tool that is caused by using a WindowsFormsControlTool to host
        /// a TabControl.  When the WindowsFormsControlTool is the current tool the state button tool doesn't work right.
        /// The solution is to forward the Execute tool call in this case to the Execute tool call for the state button tool.
        /// </summary>
        private bool doNotExecute_WorkAround_StateButtonToolBug = false;

        /// <summary>
        /// Used to refresh list of toolbars in Layout menu.
        /// </summary>
        private Timer mRefreshTimer;
        private Timer mMdiChildActivateTimer;
        private Timer mDeferredGCTimer;
        /// <summary>
        /// Defaults kept when the registry values are missing, unreadable or not integers; the
        /// constructor overwrites them otherwise.
        /// </summary>
        private int mGDIHandleQuota = 10000;
        private int mUserHandleQuota = 10000;

        /// <summary>
        /// Used in our implementation of the sequence analyzer feature.
        /// </summary>
        private bool mIsPerformingInsertStep = false;

        /// <summary>
        /// Helper object for implementing sequence analyzer functionality.
        /// </summary>
        private AnalyzerSupport mAnalyzerSupport;
        /// <summary>
        /// True from the start of OnShown until the bottom panes and analyzer pane have been
        /// initialized.
        /// </summary>
        private bool mInitializingPanesInOnShown;
        private ICustomComboBoxTool mRefreshingCustomComboBoxTool;
        private AnimatedSplashScreen mSplashScreenUpdater;
        private DockableControlPane mDynamicPaneChangingLocation;
        /// <summary>
        /// Set to Normal at the end of OnShown, after the application manager has been started.
        /// </summary>
        private MainForm.AppState mAppState;
        /// <summary>
        /// Besides its name, this value is also the MDI child activation timer's interval, so that
        /// timer ticks every 500 ms.
        /// </summary>
        private const int cMinimumResourcesNeededForOpenDocument = 500;
        private Execution mProfilerLaunchExecution;
        private int mTSAppMgr_Wait_Count;
        private DocumentBase _pendingMdiChildToActivate;
        private bool mSkipNextActivateCallbackForDisplayedException;
        private MainForm.DisablePainting mCommandPaintDisabler;
        private int mNumWorkers;
        private Cursor mPreviousCursorBefore_TSAppMgr_Wait = Cursors.Default;
        private bool mAllowWorkers = true;
        private object mNumWorkersLock = new object();
        #endregion

        #region public MainForm()
        /// <summary>
        /// Setup runs in two try blocks with different failure handling. A failure in the first
        /// shows a message and terminates the process. A failure in the second closes the splash
        /// screen and rethrows to the caller.
        /// </summary>
        public MainForm()
        {
            // Set this as soon as possible at the beginning of the constructor since other code might need to access it.
            sMainForm = this;

            // set the default main form font color based on the installed environment settings
            UIStyleClass uiStyle = new NationalInstruments.TestStand.Interop.API.UIStyleClass();
            // Child controls that don't set their own Font, BackColor or ForeColor inherit these
            // ambient values from the form.
            this.Font = new Font(uiStyle.FontName, (float)uiStyle.FontSize);
            this.BackColor = ColorTranslator.FromWin32(uiStyle.BackgroundColor);
            this.ForeColor = ColorTranslator.FromWin32(uiStyle.ForegroundColor);

            try
            {
                // The handlers below are attached to components created by InitializeComponent, so
                // they must follow it.
                InitializeComponent();
                mTabbedMdiManager.TabGetFullPathEventHandler = this.mTabbedMdiManager_TabGetFullPathEventHandler;
                mTabbedMdiManager.AlreadyActiveTabClicked += mTabbedMdiManager_AlreadyActiveTabClicked;
                mApplicationManager.DropFile += mApplicationManager_DropFile;
                dockManager.NavigatorSelectionActivated += dockManager_NavigatorSelectionActivated;
                toolbarsMgr.BeforeToolbarListDropdown += toolbarsMgr_BeforeToolbarListDropdown;

                // The icon is chosen by process bitness, so a 64-bit process shows the 64-bit
                // variant.
                Icon = Environment.Is64BitProcess ? Properties.Resources.teststand_64bit : Properties.Resources.teststand_32bit;

                // Closing an execution forwards its Id to the sweep manager, which stops any
                // interactive sweep pending for that execution.
                mApplicationManager.ExecutionClosed += ApplicationManager_ExecutionClosed;

                // For consistency we'll bring up a message box in the event of an exception during modification of a TestStand file in these cases.
                mApplicationManager.CommandLineCanChangeEditMode = false;

                // Load resource quotas.
                try
                {
                    object value;
                    // Registry.GetValue returns null when the value is missing. Only integer
                    // (DWORD) data passes the check below. Anything else leaves the 10000 default
                    // in place, and the empty catch keeps a failed read from stopping startup.
                    value = Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows",
                        "GDIProcessHandleQuota",
                        null);

                    if (value is int)
                        mGDIHandleQuota = (int)value;

                    value = Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows",
                        "USERProcessHandleQuota",
                        null);

                    if (value is int)
                        mUserHandleQuota = (int)value;
                }
                catch // swallow exceptions reading the quotas
                { }

                // No splash screen is shown when the application manager will exit right after
                // starting.
                if (!mApplicationManager.ApplicationWillExitOnStart)
                    mSplashScreenUpdater = AnimatedSplashScreen.Create();
            }
            catch (Exception e)
            {
                // Any failure so far shows the message and then kills the process with exit code
                // 0, so no later constructor code runs.
                MiscUtil.DisplayErrorMessage("Sequence Editor", e.Message);
                WindowsFunction.TerminateProcess(Process.GetCurrentProcess().Handle, 0);
            }

            try
            {
                // The engine is obtained first because the registry path, license and image setup
                // below all depend on it.
                sEngine = mApplicationManager.GetEngine();

                object value;
                // The key path is built from the engine version. For example, major 20 and minor 0
                // give "...\TestStand\20.0". The cache size is overridden only when that key holds
                // an integer.
                value = Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\Software\National Instruments\TestStand\" + MiscUtil.IntToString(Engine.MajorVersion, false) + "." + MiscUtil.IntToString(Engine.MinorVersion, false), 
                    "SeqeditExeDocCacheSize",
                    null);

                if (value is int)
                    ExecutionDocument.MaxExecutionDocumentCacheSize = (int)value;

                 try
                {
                    // If the license cannot be acquired, the COM error text is shown and the
                    // process is terminated.
                    Engine.AcquireLicense(ApplicationLicenses.seqedSeqEditor, 4);
                }
                catch (COMException e)
                {
                    MsgBox(e.Message);
                    WindowsFunction.TerminateProcess(Process.GetCurrentProcess().Handle, 0);
                }

                // Appends editor-specific usage text, read from resource strings, to the
                // command-line help.
                mApplicationManager.AddCommandLineArgumentsHelp(RString("SEQEDIT_MISC", "USAGE_ADDITIONS"), RString("SEQEDIT_MISC", "USAGE_PARAM_HELP_ADDITIONS"), "");

                // Get a reference to the SeqEdit's MdiClient
                foreach (Control ctrl in this.Controls)
                {
                    if (ctrl is MdiClient)
                    {
                        // The form's MdiClient is found by type among its controls. If none were
                        // found, the Layout hookup below would throw, and the outer catch would
                        // clean up the splash screen and rethrow.
                        mMdiClient = ctrl as MdiClient;
                        break;
                    }
                }

                // Hook an event that should allow us to restore MDI children to being maximized when the main form is restored from minimized.
                mMdiClient.Layout += this.mMdiClient_Layout;

                UpdateTitle();

                // Tell AxAppMgr about our status bar panes
                mApplicationManager.ConnectCaption(statusBarCtrl.statusBar.Panes["User"], 
                    NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.seqedStationUserStatusBar, false);

                mApplicationManager.ConnectCaption(statusBarCtrl.statusBar.Panes["EngineEnvironment"], 
                    NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.seqedEngineEnvironmentStatusBar, false)
                .LongName = false;

                mApplicationManager.ConnectCaption(statusBarCtrl.statusBar.Panes["ProcessModel"], 
                    NationalInstruments.TestStand.Interop.UI.Support.CaptionSources.seqedModelStatusBar, false)
                .LongName = false;

                // Setting ReloadModifiedFilesInterval to 0 disables reloading of sequence files replaced by other processes.
                mApplicationManager.ReloadModifiedFilesInterval = 0;

                // Marks the application manager as running inside an editor.
                mApplicationManager.IsEditor = true;

                // The shared image lists exist only after this call, so it must precede assigning
                // them to the toolbars and dock managers.
                TSImages.Initialize(Engine);
                toolbarsMgr.ImageListSmall = TSImages.ImageList;
                toolbarsMgr.ImageListLarge = TSImages.LargeImageList;
                dockManager.ImageList = TSImages.ImageList;

                // The analyzer helper keeps a reference to this form. OnShown later uses it to
                // load the initial analyzer project.
                mAnalyzerSupport = new AnalyzerSupport(this);

                // The engine is told to persist breakpoints and watch expressions and to evaluate
                // watch expressions.
                Engine.PersistBreakpoints = true;
                Engine.PersistWatchExpressions = true;
                Engine.WatchExpressionsEnabled = true;

                // This is being set so that the best string is displayed where applicable.
                NationalInstruments.TestStand.SeqEdit.Support.EnumerationInfoHelper.Engine = this.Engine;

                // Wraps the application manager's configuration file.
                mConfigFile = new ConfigFile(this.mApplicationManager.ConfigFile);

                // Add the main child documents
                mTypePalettes = new TypePalettesDocument(false);
                // Assigning MdiParent makes each fixed document an MDI child of this form.
                mTypePalettes.MdiParent = this;

                // Create the Station Globals document
                mStationGlobals = new StationGlobalsDocument();
                // Post-construction initialization runs before the document is attached to the
                // form and registered with the type palettes.
                mStationGlobals.DoPostConstructorInitialization();
                mStationGlobals.MdiParent = this;

                // The type palettes document is notified of the station globals and user manager
                // file holders, in that order.
                mTypePalettes.OnFileHolderDocOpened(mStationGlobals.FileHolder);

                // Create the User Manager document
                mUserManager = new UserManagerDocument();
                mUserManager.MdiParent = this;

                mTypePalettes.OnFileHolderDocOpened(mUserManager.FileHolder);

                // setup for refresh of toolbars menu
                mRefreshTimer = new Timer(this.components);
                mRefreshTimer.Tick += new System.EventHandler(this.mRefreshTimer_Tick);
                mRefreshTimer.Interval = 1500;

                mMdiChildActivateTimer = new Timer(this.components);
                mMdiChildActivateTimer.Tick += new System.EventHandler(this.mMdiChildActivateTimer_Tick);
                mMdiChildActivateTimer.Interval = cMinimumResourcesNeededForOpenDocument;

                mDeferredGCTimer = new Timer(this.components);
                mDeferredGCTimer.Tick += new System.EventHandler(this.mDeferredGCTimer_Tick);
                // With a 1 ms interval, once enabled the deferred timer ticks on an early pass of
                // the message loop.
                mDeferredGCTimer.Interval = 1;

                mMenuManager = new MenuManager();

                mSelectionStateManager = new SelectionStateManager();
                // Step selection changes from the shared selection manager are routed to this
                // form. The same manager is later passed to the step settings pane in OnShown.
                mSelectionStateManager.StepSelectionChanged += OnSelectionStateManagerStepSelectionChanged;

                // Apply standard dock manager settings.
                SetStandardDockManagerSettings(dockManager);

                // Registered last, so it covers assemblies that custom step settings panels and
                // toolbars load after construction.
                AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandlerForCustomStepSettingsPanelsAndToolbars;

            }
            catch
            {
                // Any failure in engine setup closes the splash screen before the exception
                // propagates to the caller.
                if (mSplashScreenUpdater != null)
                {
                   mSplashScreenUpdater.Cleanup();
                   mSplashScreenUpdater = null;
                }
                throw;
            }

            // Move SeqEdit off screen initially
            Location = new Point(-2000000, 0);
        }
        #endregion public MainForm()

        private void ApplicationManager_ExecutionClosed(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_ExecutionClosedEvent e)
        {
            // If execution is closed for execution with a pending interactive sweep, stop the interactive sweep.
            SweepTestVectorTableManager.HandleExecutionClosed(e.exec.Id);
        }

        public static Assembly AssemblyResolveHandlerForCustomStepSettingsPanelsAndToolbars(object sender, ResolveEventArgs args)
        {
            // Lets adapter-provided step settings panels and toolbars that were built against older TestStand assemblies
            // load the TestStand assemblies already loaded by this version of SeqEdit.
            List<string> assembliesWithTSVersionedReferences = new List<string>
            {
                "TSDotNetSupport",
                // AxCtrl
                "NationalInstruments.TestStand.Interop.Controls",
                "NationalInstruments.TestStand.Interop.Controls.AxControls",
                // AxComponents
                "NationalInstruments.TestStand.Interop.API",
                "NationalInstruments.TestStand.Interop.AdapterAPI",
                "NationalInstruments.TestStand.Interop.UI",
                "NationalInstruments.TestStand.Interop.UI.AxControls",
                "NationalInstruments.TestStand.Interop.UI.Support",
                "NationalInstruments.TestStand.Utility"
            };

            AssemblyName parsedAssemblyName = new AssemblyName(args.Name);

            // Guard against AssemblyResolve events for assemblies that aren't relevant.
            if (assembliesWithTSVersionedReferences.Contains(parsedAssemblyName.Name))
            {
                Assembly[] assembliesLoadedInAppDomain = AppDomain.CurrentDomain.GetAssemblies();

                // Search for the already loaded element.
                Assembly foundAssembly = assembliesLoadedInAppDomain.FirstOrDefault(assembly => assembly.GetName().Name == parsedAssemblyName.Name);

                if (foundAssembly != null)
                {
                    // The public key token and the major version must match, and the requested
                    // version must be older than the loaded one.
                    AssemblyName lookedUpAssemblyName = foundAssembly.GetName();
                    Version lookedUpAssemblyVersion = lookedUpAssemblyName.Version;

                    // The strict less-than means an equal version is rejected here and returns
                    // null.
                    if (MiscUtil.ByteArraysAreEqual(parsedAssemblyName.GetPublicKeyToken(), lookedUpAssemblyName.GetPublicKeyToken()) 
                        && parsedAssemblyName.Version.Major == lookedUpAssemblyVersion.Major 
                        && parsedAssemblyName.Version < lookedUpAssemblyVersion)
                        return foundAssembly;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on each MdiClient layout pass. While tabbed MDI is enabled, it scrolls the active
        /// child's tab into view.
        /// </summary>
        private void mMdiClient_Layout(object sender, LayoutEventArgs e)
        {
            // Restores MDI children to being maximized when the main form is restored from minimized.
            if (mTabbedMdiManager.Enabled && (ActiveMdiChild != null))
            {
                MdiTab activeMdiTab = mTabbedMdiManager.TabFromForm(ActiveMdiChild);
                if (activeMdiTab != null)
                    activeMdiTab.EnsureTabInView();
            }
        }

        private void toolbarsMgr_BeforeToolbarListDropdown(object sender, BeforeToolbarListDropdownEventArgs e)
        {
            // Cancelling the event suppresses the toolbars manager's built-in toolbar list
            // dropdown.
            e.Cancel = true;
        }

        private void dockManager_NavigatorSelectionActivated(object sender, NavigatorSelectionActivatedEventArgs e)
        {
            // Acts only when the navigator picked the already active child and that child is a
            // document, making sure one of its panes has focus.
            if (e.MdiChild != null && e.MdiChild == this.ActiveMdiChild && e.MdiChild is DocumentBase)
                (e.MdiChild as DocumentBase).MakeSureAPaneIsActive();
        }

        private string mTabbedMdiManager_TabGetFullPathEventHandler(MdiTab tab)
        {
            // Tabs for document forms report the document's file path. Tabs for other forms return
            // null.
            if (tab.Form is DocumentBase)
                return ((DocumentBase)tab.Form).FilePath;
            else
                return null;
        }

        private void mTabbedMdiManager_AlreadyActiveTabClicked(object sender, MdiTabEventArgs e)
        {
            // Clicking the tab of the active document only re-establishes an active pane inside
            // it.
            if (e.Tab.Form is DocumentBase)
            {
                (e.Tab.Form as DocumentBase).MakeSureAPaneIsActive();
            }
        }

        #region protected override void OnShown(EventArgs e)

        /// <summary>
        /// Creates the dockable panes only when the form is first shown, after the engine and
        /// documents exist. It then initializes them and starts the application manager. Pane
        /// creation is wrapped so the splash screen is always closed, even if docking throws.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

           mInitializingPanesInOnShown = true;

            try
            {
                // Create and Initialize Workspace control, add it to tree dockable control.
                workspacePaneCtrl = new WorkspaceCtrl();
                stepInsertPaneCtrl = new SeqEditStepInsertCtrl();
                windowListPaneCtrl = new WindowListPaneCtrl();
                Control[] controlArray = new Control[] { stepInsertPaneCtrl, windowListPaneCtrl, workspacePaneCtrl };

                // These panes are initially docked the Left:
                DockAreaPane dockableGroup = this.dockManager.DockControls(controlArray, DockedLocation.DockedLeft, ChildPaneStyle.TabGroup);

                // The left group's panes cannot be closed, dragged, floated or toggled by
                // double-click, and tabs cannot be dropped into the group.
                dockableGroup.DefaultPaneSettings.AllowClose = DefaultableBoolean.False;
                dockableGroup.DefaultPaneSettings.AllowDragging = DefaultableBoolean.False;
                dockableGroup.DefaultPaneSettings.AllowFloating = DefaultableBoolean.False;
                dockableGroup.DefaultPaneSettings.DoubleClickAction = PaneDoubleClickAction.None;

                dockableGroup.GroupSettings.TabLocation = Infragistics.Win.UltraWinDock.Location.Bottom;
                dockableGroup.Settings.AllowDroppingTabs = DefaultableBoolean.False;
                dockableGroup.Size = new Size(200, 100);

                // Each left pane gets a key, an image key resolved through the dock manager's
                // image list set in the constructor, an empty tab text, a tooltip and a 200x400
                // flyout size.
                dockManager.PaneFromControl(this.workspacePaneCtrl).Key = "WORKSPACE_CAPTION";
                dockManager.PaneFromControl(this.workspacePaneCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\workspace.ico";
                dockManager.PaneFromControl(this.workspacePaneCtrl).TextTab = "";
                dockManager.PaneFromControl(this.workspacePaneCtrl).ToolTipTab = "workspacePaneCtrl";
                dockManager.PaneFromControl(this.workspacePaneCtrl).FlyoutSize = new Size(200, 400);

                dockManager.PaneFromControl(this.stepInsertPaneCtrl).Key = "STEP_INSERT_CAPTION";
                dockManager.PaneFromControl(this.stepInsertPaneCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\stepinsert.ico";
                dockManager.PaneFromControl(this.stepInsertPaneCtrl).TextTab = "";
                dockManager.PaneFromControl(this.stepInsertPaneCtrl).ToolTipTab = "stepInsertPaneCtrl";
                dockManager.PaneFromControl(this.stepInsertPaneCtrl).FlyoutSize = new Size(200, 400);

                dockManager.PaneFromControl(this.windowListPaneCtrl).Key = "WINDOWLIST_CAPTION";
                dockManager.PaneFromControl(this.windowListPaneCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\windowlist.ico";
                dockManager.PaneFromControl(this.windowListPaneCtrl).TextTab = "";
                dockManager.PaneFromControl(this.windowListPaneCtrl).ToolTipTab = "windowListPaneCtrl";
                dockManager.PaneFromControl(this.windowListPaneCtrl).FlyoutSize = new Size(200, 400);

                // Create the Step Settings control and the other bottom panes
                mStepSettingsPaneCtrl = new StepSettingsCtrl(mSelectionStateManager);
                mCallStackCtrl = new CallStackCtrl();
                mThreadListCtrl = new ThreadListCtrl();
                mWatchViewCtrl = new WatchViewCtrl();
                outputPaneCtrl = new OutputPaneCtrl();
                mFindResultsPaneCtrl_1 = new FindResultsPaneCtrl();
                mFindResultsPaneCtrl_1.Name = "FindResults1Ctrl";
                mFindResultsPaneCtrl_2 = new FindResultsPaneCtrl();
                mFindResultsPaneCtrl_2.Name = "FindResults2Ctrl";
                mAnalyzerPane = new AnalyzerPane();
                mAnalyzerPane.Name = "AnalyzerPane";

                // These panes are initially docked tabbed at the bottom:
                Control[] tabbedControlArray = new Control[] { 
                    mStepSettingsPaneCtrl, 
                    this.mCallStackCtrl, 
                    this.mThreadListCtrl, 
                    this.mWatchViewCtrl, 
                    this.outputPaneCtrl,
                    this.mFindResultsPaneCtrl_1,
                    this.mFindResultsPaneCtrl_2,
                    this.mAnalyzerPane
                };

                DockAreaPane dockableTabbedStack = this.dockManager.DockControls(tabbedControlArray, DockedLocation.DockedBottom, ChildPaneStyle.TabGroup);

                dockManager.PaneFromControl(this.mStepSettingsPaneCtrl).Key = "STEP_SETTINGS_CAPTION";
                dockManager.PaneFromControl(this.mStepSettingsPaneCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\stepsettings.ico";
                // The bottom panes use the layout manager's default flyout size. All of them
                // except step settings are barred from docking on the left.
                dockManager.PaneFromControl(this.mStepSettingsPaneCtrl).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mCallStackCtrl).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mCallStackCtrl).Key = "CALLSTACK_CAPTION";
                dockManager.PaneFromControl(this.mCallStackCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\callstack.ico";
                dockManager.PaneFromControl(this.mCallStackCtrl).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mThreadListCtrl).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mThreadListCtrl).Key = "THREADLIST_CAPTION";
                dockManager.PaneFromControl(this.mThreadListCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\thread.ico";
                dockManager.PaneFromControl(this.mThreadListCtrl).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mWatchViewCtrl).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mWatchViewCtrl).Key = "WATCHVIEW_CAPTION";
                dockManager.PaneFromControl(this.mWatchViewCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\watch.ico";
                dockManager.PaneFromControl(this.mWatchViewCtrl).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.outputPaneCtrl).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.outputPaneCtrl).Key = "OUTPUT_CAPTION";
                dockManager.PaneFromControl(this.outputPaneCtrl).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\output.ico";
                dockManager.PaneFromControl(this.outputPaneCtrl).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_1).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_1).Key = "FIND_RESULTS_1_CAPTION";
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_1).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\findresults.ico";
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_1).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_2).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_2).Key = "FIND_RESULTS_2_CAPTION";
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_2).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\findresults.ico";
                dockManager.PaneFromControl(this.mFindResultsPaneCtrl_2).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                dockManager.PaneFromControl(this.mAnalyzerPane).Settings.AllowDockLeft = DefaultableBoolean.False;
                dockManager.PaneFromControl(this.mAnalyzerPane).Key = "ANALYZER_CAPTION";
                dockManager.PaneFromControl(this.mAnalyzerPane).Settings.Appearance.Image = "NI_SequenceEditor\\DockingPanes\\analyzer.ico";
                dockManager.PaneFromControl(this.mAnalyzerPane).FlyoutSize = LayoutManager.DefaultPaneFlyoutSize;

                // Gives the bottom group a height of 194 + 112 = 306 pixels.
                dockableTabbedStack.Size = new Size(100, 194 + 112);

                // Hide all panes initially.
                dockManager.HideAll();
            }
            finally
            {
                // Runs whether or not pane creation threw, so the splash screen never outlives
                // this method.
                if (mSplashScreenUpdater != null)
                {
                   mSplashScreenUpdater.Cleanup();
                   mSplashScreenUpdater = null;
                }
            }

            // Layout and pane initialization run after the splash screen closes. They need the
            // panes created above to exist.
            InitializeLayout();
            RefreshAnalyzeBeforeRunningToolButton();
            stepInsertPaneCtrl.UpdateDimState();

            mStepSettingsPaneCtrl.Initialize();

            this.mAnalyzerPane.Initialize();

            // Cleared only after the step settings and analyzer panes are initialized.
            mInitializingPanesInOnShown = false;

            // Used so that we can update the toolbars manager to indicate the active toolbar settings based upon the active window.
            toolBarUpdateTimer.Enabled = true;

            // Brings the form to the foreground before the analyzer project loads and the
            // application manager starts.
            this.Activate();

            // The initial analyzer project is loaded before the application manager starts.
            mAnalyzerSupport.LoadInitialAnalyzerProject();

            // Start the application manager.
            mApplicationManager.Start();

            mAppState = AppState.Normal;

            // When login on start is enabled, the workspace is not loaded here.
            if (!GetTSEngine().StationOptions.LoginOnStart)
                LoadWorkspaceAtStartup();
        }

        #endregion protected override void OnShown(EventArgs e)
    }
}
