/*
 * Starts the sequence editor process and manages the main window's lifetime around it. Main
 * optionally hosts the editor in a separate application domain, then MainEntryPoint sets
 * process-wide UI options, runs the form and tears down shared statics before releasing the engine
 * and waiting for workers. Layout setup falls back to default tabs and a rebuilt configuration
 * file when saved layouts are missing. Handle budget checks can empty the execution document cache
 * to make room. Step list configurations round-trip through a serialized string and a
 * configuration file reload. Static state (sEngine, sMainForm, sIdleWorkList) feeds an idle work
 * queue and immediate or deferred garbage collection.
 */
using Infragistics.Win.UltraWinDock;
using Microsoft.Win32;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SeqEdit
{
    public partial class MainForm : Form, NationalInstruments.TestStand.SeqEdit.Support.ITSAppWithworkers, NationalInstruments.TestStand.SeqEdit.Support.ITSApplication
    {
        /// <summary>
        /// Applies at most the two fallbacks below, chosen from the flags LayoutManager reports,
        /// and only then has the type palettes load their dock layout, so they see the tabs and
        /// configuration those fallbacks set.
        /// </summary>
        public void InitializeLayout()
        {
            bool wasCommandLineLayoutLoaded;
            bool wasUserLayoutLoaded;
            bool wasDefaultLayoutLoaded;
            // Each call replaces any earlier LayoutManager; its three out flags tell which of the
            // command-line, user and default layouts it actually loaded.
            mLayoutManager = new LayoutManager();
            mLayoutManager.InitializeLayout(out wasCommandLineLayoutLoaded, out wasUserLayoutLoaded, out wasDefaultLayoutLoaded);

            // Without a saved user layout, the step settings and step insertion panes start as the
            // selected tabs.
            if (!wasUserLayoutLoaded)
            {
                LayoutManager.SelectTabFixed(dockManager.PaneFromControl(mStepSettingsPaneCtrl));
                LayoutManager.SelectTabFixed(dockManager.PaneFromControl(stepInsertPaneCtrl));
            }

            // Without a default layout, the configuration file is deleted and rebuilt from
            // defaults and the window is moved to the screen origin.
            if (!wasDefaultLayoutLoaded)
            {
                ForceReloadDefaultConfig();
                Location = new Point(0, 0);
            }

            mTypePalettes.LoadDockLayoutFromCurrent();
        }

        /// <summary>
        /// Returns true when at least minimumResourcesNeeded GDI and USER handles remain under the
        /// configured quotas. When the caller allows it, a failed first check gets exactly one
        /// retry after the execution document cache is emptied.
        /// </summary>
        public bool CheckGDIAndUserResources(int minimumResourcesNeeded, bool freeExecutionDocumentCacheIfNeeded)
        {
            bool ret = CheckGDIAndUserResourcesInternal(minimumResourcesNeeded);

            // The cached execution documents are freed only when the first check fails, and the
            // user is told only when freeing them made the difference.
            if (!ret && freeExecutionDocumentCacheIfNeeded && ExecutionDocument.NumDocumentsCached > 0)
            {
                ExecutionDocument.DisposeCachedDocuments();
                ret = CheckGDIAndUserResourcesInternal(minimumResourcesNeeded);
                if (ret)
                    MsgBox(RString(@"ERR_DESCR", @"HAD_TO_FREE_EXE_DOC_CACHE_FOR_RESOURCES"));
            }

            return ret;
        }

        /// <summary>
        /// Checks the two quotas independently and returns false if either falls short. It never
        /// stops early, so a GDI failure still runs the USER query, and a quota smaller than the
        /// request fails without querying the process at all.
        /// </summary>
        private bool CheckGDIAndUserResourcesInternal(int minimumResourcesNeeded)
        {
            bool retVal = true;

            // Any exception from the handle queries is swallowed, and the result stays whatever
            // retVal held when it was thrown: true unless an earlier check had already failed.
            try
            {

                // A quota of zero or less turns that resource check off. Example: quota 10000,
                // 9500 handles in use and 1000 needed gives 500 available, so the check fails.
                if (mGDIHandleQuota > 0)
                {
                    if (mGDIHandleQuota < minimumResourcesNeeded)
                    {
                        retVal = false;
                    }
                    else
                    {
                        const Win32Interop.GR_GuiObjectType resourceType = Win32Interop.GR_GuiObjectType.GR_GDIOBJECTS;
                        IntPtr hCurProc = Win32Interop.WindowsFunction.GetCurrentProcess();
                        // GetGuiResources returns how many handles of the given kind the current
                        // process holds right now.
                        uint procGdiResources = Win32Interop.WindowsFunction.GetGuiResources(new HandleRef(null, hCurProc), resourceType);
                        long gdiResourcesAvailable = mGDIHandleQuota - procGdiResources;
                        if (gdiResourcesAvailable < minimumResourcesNeeded)
                            retVal = false;
                    }
                }

                if (mUserHandleQuota > 0)
                {
                    if (mUserHandleQuota < minimumResourcesNeeded)
                    {
                        retVal = false;
                    }
                    else
                    {
                        const Win32Interop.GR_GuiObjectType resourceType = Win32Interop.GR_GuiObjectType.GR_USEROBJECTS;
                        IntPtr hCurProc = Win32Interop.WindowsFunction.GetCurrentProcess();
                        uint procUserResources = Win32Interop.WindowsFunction.GetGuiResources(new HandleRef(null, hCurProc), resourceType);
                        long userResourcesAvailable = mUserHandleQuota - procUserResources;
                        if (userResourcesAvailable < minimumResourcesNeeded)
                            retVal = false;
                    }
                }

            }
            catch
            {
            }

            return retVal;
        }


        /// <summary>
        /// Static and taking the manager as a parameter, so any dock manager, not only this form's,
        /// can be given the same animation, auto-hide, button and drag settings.
        /// </summary>
        public static void SetStandardDockManagerSettings(UltraDockManager dockMgr)
        {
            dockMgr.AnimationSpeed = (AnimationSpeed)10;
            dockMgr.AutoHideDelay = 250;
            dockMgr.ShowDisabledButtons = false;
            dockMgr.DragWindowStyle = (DragWindowStyle)3;
        }

        /// <summary>
        /// Clones the file and then the execution step list configurations and serializes the pair,
        /// in that order, into one string. SetStepListConfig expects exactly this two-object layout
        /// back.
        /// </summary>
        public string GetStepListConfig()
        {
            // An empty string is returned when serialization fails after the error has been shown.
            string steplistconfig = @"";
            try
            {
                var fileConfiguration = mApplicationManager.ConfigFile.Data.Clone(@"TSUIConfig.FileStepListConfigurations", 0x28000000);
                var executionConfiguration = mApplicationManager.ConfigFile.Data.Clone(@"TSUIConfig.ExecutionStepListConfigurations", 0x28000000);
                steplistconfig = GetTSEngine().SerializeObjects(new[] { fileConfiguration, executionConfiguration }, 1);
            }
            catch (Exception ex)
            {
                DisplayException(ex);
            }
            return steplistconfig;
        }
			
        private void ForceReloadDefaultConfig()
        {
            // Deleting the file before reloading makes the reload start from defaults; the wrapper
            // is recreated because it refers to the reloaded file object.
            File.Delete(mApplicationManager.ConfigFile.Path);
            mApplicationManager.ReloadConfigFile();
            mConfigFile = new ConfigFile(mApplicationManager.ConfigFile);
        }

        /// <summary>
        /// Reverses GetStepListConfig: the first unserialized object becomes the file
        /// configurations and the second the execution configurations, so changing the order in
        /// either method alone would cross them. Exceptions, including parse failures, are shown to
        /// the user rather than thrown.
        /// </summary>
        public void SetStepListConfig(string newConfig)
        {
            try
            {
                var configs = GetTSEngine().UnserializeObjects(newConfig, 0, (NationalInstruments.TestStand.Interop.API.TypeConflictHandlerTypes)1);
                // Any other count is ignored silently, so input not produced by GetStepListConfig
                // leaves the configuration unchanged.
                if (configs.Length == 2)
                {
                    // InsertIfMissing lets the property be created when the configuration data
                    // does not yet contain it.
                    mApplicationManager.ConfigFile.Data.SetPropertyObject(@"TSUIConfig.FileStepListConfigurations", (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_InsertIfMissing, configs[0]);
                    mApplicationManager.ConfigFile.Data.SetPropertyObject(@"TSUIConfig.ExecutionStepListConfigurations", (int)NationalInstruments.TestStand.Interop.API.PropertyOptions.PropOption_InsertIfMissing, configs[1]);
                    // Raising the change count marks the file as modified so WriteIfModified
                    // actually writes it before the reload reads it back.
                    mApplicationManager.ConfigFile.IncChangeCount();
                    mConfigFile.WriteIfModified();
                    // As in ForceReloadDefaultConfig, mConfigFile must be rebuilt after the reload
                    // so it wraps the new file object.
                    mApplicationManager.ReloadConfigFile();
                    mConfigFile = new ConfigFile(mApplicationManager.ConfigFile);
                }
            }
            catch (Exception ex)
            {
                DisplayException(ex);
            }
        }

        public void RefreshAnalyzeBeforeRunningToolButton()
        {
            mAnalyzerSupport.RefreshAnalyzeBeforeRunningToolButton();
        }

        /// <summary>
        /// With disposing true, the container-owned components and the paint disabler are disposed
        /// before the base Form disposes itself. With disposing false, only the base runs, as the
        /// dispose pattern keeps other managed objects out of the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (mCommandPaintDisabler != null)
                    mCommandPaintDisabler.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the form's controls and hooks their events inside BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout, so each component applies its settings only after all of
        /// them are assigned. The application manager's events route file display, editing, errors
        /// and shutdown to the TSAppMgr and mApplicationManager handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mApplicationManager = new NationalInstruments.TestStand.Interop.UI.Ax.AxApplicationMgr();
            this.mTabbedMdiManager = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
            this.toolbarsMgr = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._MainForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.toolBarUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.statusBarCtrl = new SeqEdit.MainFormStatusBarCtrl();
            this.dockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this._MainFormUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._MainFormUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._MainFormUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._MainFormUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._MainFormAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            ((System.ComponentModel.ISupportInitialize)(this.mApplicationManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTabbedMdiManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsMgr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mApplicationManager
            // 
            this.mApplicationManager.Enabled = true;
            this.mApplicationManager.Location = new System.Drawing.Point(248, 160);
            this.mApplicationManager.Name = "mApplicationManager";
            this.mApplicationManager.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mApplicationManager.OcxState")));
            this.mApplicationManager.Size = new System.Drawing.Size(32, 32);
            this.mApplicationManager.TabIndex = 1;
            this.mApplicationManager.ExitApplication += new System.EventHandler(this.TSAppMgr_ExitApplication);
            this.mApplicationManager.UIMessageEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_UIMessageEventEventHandler(this.TSAppMgr_UIMessageEvent);
            this.mApplicationManager.SequenceFileOpened += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_SequenceFileOpenedEventHandler(this.TSAppMgr_SequenceFileOpened);
            this.mApplicationManager.UserChanged += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_UserChangedEventHandler(this.TSAppMgr_UserChanged);
            this.mApplicationManager.Wait += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_WaitEventHandler(this.TSAppMgr_Wait);
            this.mApplicationManager.ReportError += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_ReportErrorEventHandler(this.TSAppMgr_ReportError);
            this.mApplicationManager.PreCommandExecute += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_PreCommandExecuteEventHandler(this.TSAppMgr_PreCommandExecute);
            this.mApplicationManager.PostCommandExecute += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_PostCommandExecuteEventHandler(this.TSAppMgr_PostCommandExecute);
            this.mApplicationManager.QueryCloseSequenceFile += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryCloseSequenceFileEventHandler(this.TSAppMgr_QueryCloseSequenceFile);
            this.mApplicationManager.DisplaySequenceFile += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplaySequenceFileEventHandler(this.TSAppMgr_DisplaySequenceFile);
            this.mApplicationManager.DisplayExecution += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplayExecutionEventHandler(this.TSAppMgr_DisplayExecution);
            this.mApplicationManager.DisplayReport += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplayReportEventHandler(this.mApplicationManager_DisplayReport);
            this.mApplicationManager.AfterUIMessageEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_AfterUIMessageEventEventHandler(this.TSAppMgr_AfterUIMessageEvent);
            this.mApplicationManager.ShutDownCancelled += new System.EventHandler(this.TSAppMgr_ShutDownCancelled);
            this.mApplicationManager.ProcessUserCommandLineArguments += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_ProcessUserCommandLineArgumentsEventHandler(this.mApplicationManager_ProcessUserCommandLineArguments);
            this.mApplicationManager.CanEditEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_CanEditEventHandler(this.mApplicationManager_CanEditEvent);
            this.mApplicationManager.BeginEditEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_BeginEditEventHandler(this.mApplicationManager_BeginEditEvent);
            this.mApplicationManager.EndEditEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_EndEditEventHandler(this.mApplicationManager_EndEditEvent);
            this.mApplicationManager.SequenceFileClosing += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_SequenceFileClosingEventHandler(this.mApplicationManager_SequenceFileClosing);
            // 
            // mTabbedMdiManager
            // 
            this.mTabbedMdiManager.AllowNestedTabGroups = Infragistics.Win.DefaultableBoolean.True;
            this.mTabbedMdiManager.MdiParent = this;
            this.mTabbedMdiManager.SplitterWidth = 25;
            this.mTabbedMdiManager.TabSettings.DisplayFormIcon = Infragistics.Win.DefaultableBoolean.True;
            this.mTabbedMdiManager.BorderStyle = (Infragistics.Win.UltraWinTabbedMdi.MdiClientBorderStyle)2;
            this.mTabbedMdiManager.TabGroupSettings.ShowTabListButton = Infragistics.Win.DefaultableBoolean.True;
            this.mTabbedMdiManager.TabGroupSettings.ShowPartialTabs = Infragistics.Win.DefaultableBoolean.False;
            this.mTabbedMdiManager.TabGroupSettings.TabPadding = new System.Drawing.Size(0, 5);
            this.mTabbedMdiManager.TabSettings.HotTrackTabAppearance.ForeColor = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.TextColor;
            this.mTabbedMdiManager.TabSettings.TabAppearance.FontData.Name = this.Font.Name;
            this.mTabbedMdiManager.TabSettings.TabAppearance.FontData.SizeInPoints = this.Font.SizeInPoints;
            this.mTabbedMdiManager.TabGroupSettings.CloseButtonLocation = Infragistics.Win.UltraWinTabs.TabCloseButtonLocation.Tab;
            this.mTabbedMdiManager.TabSettings.CloseButtonVisibility = (Infragistics.Win.UltraWinTabs.TabCloseButtonVisibility)3;
            // 
            // toolbarsMgr
            // 
            this.toolbarsMgr.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
            this.toolbarsMgr.ShowQuickCustomizeButton = false;
            this.toolbarsMgr.RuntimeCustomizationOptions = (Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions)1;
            this.toolbarsMgr.LockToolbars = true;
            this.toolbarsMgr.DesignerFlags = 1;
            this.toolbarsMgr.DockWithinContainer = this;
            this.toolbarsMgr.ShowFullMenusDelay = MainForm.cMinimumResourcesNeededForOpenDocument;
            this.toolbarsMgr.ShowShortcutsInToolTips = true;
            this.toolbarsMgr.ToolbarSettings.PaddingBottom = 4;
            this.toolbarsMgr.ToolbarSettings.PaddingBottom = 5;
            this.toolbarsMgr.MenuFont = this.Font;
            this.toolbarsMgr.AfterCustomizeDialogClosed += new System.EventHandler(this.toolbarsMgr_AfterCustomizeDialogClosed);
            this.toolbarsMgr.AfterToolCloseup += new Infragistics.Win.UltraWinToolbars.ToolDropdownEventHandler(this.toolbarsMgr_AfterToolCloseup);
            this.toolbarsMgr.BeforeDisplayCustomizeDialog += new Infragistics.Win.UltraWinToolbars.BeforeDisplayCustomizeDialogEventHandler(this.toolbarsMgr_BeforeDisplayCustomizeDialog);
            this.toolbarsMgr.BeforeToolDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler(this.toolbarsMgr_BeforeToolDropdown);
            this.toolbarsMgr.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsMgr_ToolClick);
            this.toolbarsMgr.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.toolbarsMgr_ToolValueChanged);
            // 
            // _MainForm_Toolbars_Dock_Area_Top
            // 
            this._MainForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._MainForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._MainForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._MainForm_Toolbars_Dock_Area_Top.Name = "_MainForm_Toolbars_Dock_Area_Top";
            this._MainForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(1016, 0);
            this._MainForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsMgr;
            // 
            // toolBarUpdateTimer
            // 
            this.toolBarUpdateTimer.Interval = 1000;
            this.toolBarUpdateTimer.Tick += new System.EventHandler(this.toolBarUpdateTimer_Tick);
            // 
            // statusBarCtrl
            // 
            this.statusBarCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusBarCtrl.Location = new System.Drawing.Point(0, 664);
            this.statusBarCtrl.Name = "statusBarCtrl";
            this.statusBarCtrl.Size = new System.Drawing.Size(1016, 22);
            this.statusBarCtrl.TabIndex = 18;
            this.statusBarCtrl.TabStop = false;
            // 
            // dockManager
            // 
            this.dockManager.DefaultPaneSettings.CaptionAppearance.Image = new Bitmap(1, 1);
            this.dockManager.DefaultPaneSettings.CanDisplayAsMdiChild = Infragistics.Win.DefaultableBoolean.False;
            this.dockManager.DefaultPaneSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            this.dockManager.SplitterBarWidth = 25;
            this.dockManager.DragWindowColor = NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.DragWindowColor;
            this.dockManager.HostControl = this;
            this.dockManager.BeforeDockChange += new Infragistics.Win.UltraWinDock.BeforeDockChangeEventHandler(this.dockManager_BeforeDockChange);
            this.dockManager.AfterDockChange += new Infragistics.Win.UltraWinDock.PaneEventHandler(this.dockManager_AfterDockChange);
            this.dockManager.BeforeToggleDockState += new Infragistics.Win.UltraWinDock.CancelablePaneEventHandler(this.dockManager_BeforeToggleDockState);
            this.dockManager.AfterToggleDockState += new Infragistics.Win.UltraWinDock.PaneEventHandler(this.dockManager_AfterToggleDockState);
            this.dockManager.BeforePaneButtonClick += new Infragistics.Win.UltraWinDock.CancelablePaneButtonEventHandler(this.dockManager_BeforePaneButtonClick);
            this.dockManager.AfterPaneButtonClick += new Infragistics.Win.UltraWinDock.PaneButtonEventHandler(this.dockManager_AfterPaneButtonClick);
            this.dockManager.PaneActivate += new Infragistics.Win.UltraWinDock.ControlPaneEventHandler(this.dockManager_PaneActivate);
            this.dockManager.PaneDeactivate += new Infragistics.Win.UltraWinDock.ControlPaneEventHandler(this.dockManager_PaneDeactivate);
            this.dockManager.BeforeShowFlyout += new Infragistics.Win.UltraWinDock.CancelableControlPaneEventHandler(this.dockManager_BeforeShowFlyout);
            this.dockManager.AfterHideFlyout += new Infragistics.Win.UltraWinDock.ControlPaneEventHandler(this.dockManager_AfterHideFlyout);
            this.dockManager.PropertyChanged += new Infragistics.Win.PropertyChangedEventHandler(this.dockManager_PropertyChanged);
            // 
            // _MainFormUnpinnedTabAreaLeft
            // 
            this._MainFormUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this._MainFormUnpinnedTabAreaLeft.Location = new System.Drawing.Point(0, 0);
            this._MainFormUnpinnedTabAreaLeft.Name = "_MainFormUnpinnedTabAreaLeft";
            this._MainFormUnpinnedTabAreaLeft.Owner = this.dockManager;
            this._MainFormUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 664);
            this._MainFormUnpinnedTabAreaLeft.TabIndex = 43;
            // 
            // _MainFormUnpinnedTabAreaRight
            // 
            this._MainFormUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
            this._MainFormUnpinnedTabAreaRight.Location = new System.Drawing.Point(1016, 0);
            this._MainFormUnpinnedTabAreaRight.Name = "_MainFormUnpinnedTabAreaRight";
            this._MainFormUnpinnedTabAreaRight.Owner = this.dockManager;
            this._MainFormUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 664);
            this._MainFormUnpinnedTabAreaRight.TabIndex = 44;
            // 
            // _MainFormUnpinnedTabAreaTop
            // 
            this._MainFormUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
            this._MainFormUnpinnedTabAreaTop.Location = new System.Drawing.Point(0, 0);
            this._MainFormUnpinnedTabAreaTop.Name = "_MainFormUnpinnedTabAreaTop";
            this._MainFormUnpinnedTabAreaTop.Owner = this.dockManager;
            this._MainFormUnpinnedTabAreaTop.Size = new System.Drawing.Size(1016, 0);
            this._MainFormUnpinnedTabAreaTop.TabIndex = 45;
            // 
            // _MainFormUnpinnedTabAreaBottom
            // 
            this._MainFormUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._MainFormUnpinnedTabAreaBottom.Location = new System.Drawing.Point(0, 664);
            this._MainFormUnpinnedTabAreaBottom.Name = "_MainFormUnpinnedTabAreaBottom";
            this._MainFormUnpinnedTabAreaBottom.Owner = this.dockManager;
            this._MainFormUnpinnedTabAreaBottom.Size = new System.Drawing.Size(1016, 0);
            this._MainFormUnpinnedTabAreaBottom.TabIndex = 46;
            // 
            // _MainFormAutoHideControl
            // 
            this._MainFormAutoHideControl.Location = new System.Drawing.Point(0, 0);
            this._MainFormAutoHideControl.Name = "_MainFormAutoHideControl";
            this._MainFormAutoHideControl.Owner = this.dockManager;
            this._MainFormAutoHideControl.Size = new System.Drawing.Size(0, 0);
            this._MainFormAutoHideControl.TabIndex = 47;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1016, 686);
            this.Controls.Add(this._MainFormAutoHideControl);
            this.Controls.Add(this.mApplicationManager);
            this.Controls.Add(this._MainFormUnpinnedTabAreaTop);
            this.Controls.Add(this._MainFormUnpinnedTabAreaBottom);
            this.Controls.Add(this._MainFormUnpinnedTabAreaLeft);
            this.Controls.Add(this._MainFormUnpinnedTabAreaRight);
            this.Controls.Add(this._MainForm_Toolbars_Dock_Area_Top);
            this.Controls.Add(this.statusBarCtrl);
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.Text = "SEQEDIT";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.MdiChildActivate += new System.EventHandler(this.MainForm_MdiChildActivate);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.mApplicationManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mTabbedMdiManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsMgr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// STAThread places the main thread in a single-threaded COM apartment, which Windows Forms
        /// and the ActiveX application manager require. Every exception, from argument parsing
        /// through the editor's run, ends in one error message box.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Environment path and feature toggles are consumed from args by reference before
                // the /noAppDomain check, so that check sees only the remaining arguments.
                string userSpecifiedEnvironmentPath = TSHelper.ParseEnvironmentPathFromArgs(ref args, false, null);
                // A null or empty path leaves the engine's environment path untouched; the
                // settings object is local and is used only to pass the path on.
                if (userSpecifiedEnvironmentPath != null && userSpecifiedEnvironmentPath.Length > 0)
                {
                    NationalInstruments.TestStand.Interop.API.EngineInitializationSettings initSettings =
                        new NationalInstruments.TestStand.Interop.API.EngineInitializationSettingsClass();
                    initSettings.SetEnvironmentPath(userSpecifiedEnvironmentPath);
                }
                TSHelper.SetFeatureTogglesFromArgs(ref args, false);

                // The comparison ignores case, so any capitalization of /noAppDomain runs the
                // editor in this domain.
                bool createAppDomain = (-1 == Array.FindIndex(args, delegate (string arg) { return MiscUtil.StringEqualsIgnoreCase(arg, "/noAppDomain"); }));
                if (createAppDomain)
                {
                    // This engine object is held across the whole child domain's lifetime and only
                    // released in the finally, after a synchronous collection has destroyed the
                    // COM objects left behind.
                    NationalInstruments.TestStand.Interop.API.Engine restoreEngine = new NationalInstruments.TestStand.Interop.API.EngineClass();
                    try
                    {
                        // The editor runs in its own application domain unless /noAppDomain is
                        // passed; unloading it afterwards drops the assemblies and objects it
                        // loaded.
                        AppDomain sequenceEditorDomain = AppDomain.CreateDomain(@"SequenceEditor");
                        // Loads this same executable into the new domain and creates the
                        // SequenceEditor there, returning a reference this domain can call into.
                        object dotNetSequenceEditor = sequenceEditorDomain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().Location, typeof(SequenceEditor).FullName);
                        SequenceEditor sequenceEditor = (dotNetSequenceEditor as SequenceEditor);
                        // Blocks until the editor's message loop in the child domain ends. The
                        // unload runs only on a normal return, while the finally below runs either
                        // way.
                        sequenceEditor.MainEntryPoint();
                        AppDomain.Unload(sequenceEditorDomain);
                    }
                    finally
                    {
                        MiscUtil.DoSynchronousGCForCOMObjectDestruction();
                        if (Marshal.IsComObject(restoreEngine))
                            Marshal.FinalReleaseComObject(restoreEngine);
                    }
                }
                else
                {
                    MainEntryPoint();
                }
            }
            catch (Exception e)
            {
                string errMsg = e.Message;
                System.Runtime.InteropServices.COMException comEx = e as System.Runtime.InteropServices.COMException;
                // 0x80040154 is the COM "class not registered" result, so the TestStand classes
                // this build expects are not registered.
                if (comEx != null && comEx.ErrorCode == unchecked((int)0x80040154))
                {
                    errMsg = string.Format("TestStand {0} must be the active version of TestStand to use the Sequence Editor.", "2021 (21.0.0.49156)");
                }
                // The registration case and every other failure both end here, so no exception
                // leaves Main.
                MiscUtil.DisplayErrorMessage("Sequence Editor", errMsg);
            }
        }

        /// <summary>
        /// Sets process-wide Windows Forms and Infragistics rendering options before the first
        /// window exists, because SetCompatibleTextRenderingDefault must be called before any
        /// window is created.
        /// </summary>
        static void MainEntryPoint()
        {
            // Unhandled exceptions on the UI thread go to Application_ThreadException instead of
            // the default Windows Forms dialog.
            Application.ThreadException += Application_ThreadException;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Application_Idle drains the idle work queue, one item per idle event.
            Application.Idle += Application_Idle;
            Infragistics.Win.DrawUtility.UseGDIPlusTextRendering = false;
            Infragistics.Win.DpiUtilities.MaxInfragisticsDpiAwareness = (Infragistics.Win.InfragisticsDpiAwareness)1;
            AnalyzerSupport.Initialize();

            MainForm mainForm = null;
            try
            {
                mainForm = new MainForm();
                // Run returns when the main form closes. The finally then tears down shared state
                // in order: idle work, engine references, images and analyzer, a collection, and
                // last the engine itself.
                Application.Run(mainForm);
            }
            finally
            {
                // Blocking new workers first keeps the drain loop below from waiting on threads
                // started during teardown.
                if (mainForm != null)
                    mainForm.AllowNewWorkers = false;
                // Pending idle work is discarded, not run.
                sIdleWorkList.Clear();
                EnumerationInfoHelper.Engine = null;
                // From here on GetMainForm returns null.
                sMainForm = null;
                TSImages.ReleaseImageList();
                AnalyzerSupport.Uninitialize();
                // A synchronous collection runs before the engine is released so .NET wrappers
                // holding TestStand objects are finalized while the engine still exists.
                DoGCNow(false);
                if (sEngine != null)
                {
                    // The static is cleared before the final release so no later caller can pick
                    // up an engine whose COM reference count has already been forced to zero.
                    NationalInstruments.TestStand.Interop.API.Engine releasedEngine = sEngine;
                    sEngine = null;
                    if (Marshal.IsComObject(releasedEngine))
                        Marshal.FinalReleaseComObject(releasedEngine);
                }
            }

            // Wait for running threads to finish.
            if (mainForm != null)
            {
                int i = 15;
                // Wait up to about 15 seconds, polling once per second, for worker threads to
                // drain; after that the process exits with any remaining workers abandoned.
                while (i > 0 && mainForm.NumWorkers > 0)
                {
                    i--;
                    Thread.Sleep(1000);
                }
            }
        }

        public static void RegisterIdleWork(IdleWorkDelegate idleWorkDelegate)
        {
            // Appends at the end; the same delegate may be queued more than once, and Unregister
            // removes only its first occurrence.
            sIdleWorkList.Insert(sIdleWorkList.Count, idleWorkDelegate);
        }

        /// <summary>
        /// Removing a delegate that is not queued does nothing. Delegates compare by target and
        /// method, so a new delegate for the same method and object removes the queued one.
        /// </summary>
        public static void UnregisterIdleWork(IdleWorkDelegate idleWorkDelegate)
        {
            sIdleWorkList.Remove(idleWorkDelegate);
        }

        static void Application_Idle(object sender, EventArgs e)
        {
            if (sIdleWorkList.Count > 0)
            {
                // Only one queued item runs per idle event, in registration order, so the message
                // loop stays responsive; an item that registers itself again goes to the back of
                // the queue.
                IdleWorkDelegate idleWorkDelegate = sIdleWorkList[0];
                sIdleWorkList.RemoveAt(0);
                // The item is removed before it runs, so if it throws it still stays off the
                // queue.
                idleWorkDelegate();
            }
        }

        /// <summary>
        /// Returns null once MainEntryPoint's teardown has cleared sMainForm.
        /// </summary>
        public static MainForm GetMainForm()
        {
            return sMainForm;
        }

        /// <summary>
        /// async defaults to false, so a plain DoGCNow() collects on the calling thread.
        /// </summary>
        public static void DoGCNow(bool async = false)
        {
            // The asynchronous path needs the engine; when it is absent, the collection falls back
            // to running synchronously on this thread.
            if (async && (sEngine != null))
            {
                sEngine.DoDotNetGarbageCollection(1);
            }
            else
            {
                MiscUtil.DoSynchronousGCForCOMObjectDestruction();
            }
        }

        /// <summary>
        /// Both paths go through GetMainForm, so the main form must still exist when this is
        /// called.
        /// </summary>
        public static void DoDeferredGC(bool useTimer)
        {
            if (useTimer)
            {
                // Stop then Start restarts the interval, so a burst of requests collapses into one
                // collection after the last one.
                GetMainForm().mDeferredGCTimer.Stop();
                GetMainForm().mDeferredGCTimer.Start();
            }
            else
            {
                // Queued through the message loop so the collection runs after the current event
                // handler has returned.
                GetMainForm().BeginInvoke((MethodInvoker)(() =>
                {
                    DoGCNow(true);
                }));
            }
        }

        /// <summary>
        /// Stopping first makes the timer fire once per restart, so each burst of DoDeferredGC
        /// requests yields a single asynchronous collection.
        /// </summary>
        private void mDeferredGCTimer_Tick(object sender, EventArgs e)
        {
            mDeferredGCTimer.Stop();
            DoGCNow(true);
        }

        void TSAppMgr_DisplaySequenceFile(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_DisplaySequenceFileEvent e)
        {
            // The as cast passes null to OpenSequenceFileDoc when the event's file is not a
            // SequenceFile.
            OpenSequenceFileDoc(e.file as NationalInstruments.TestStand.Interop.API.SequenceFile);
        }

        /// <summary>
        /// Tells the window list and analyzer panes about the closed child first, then re-runs the
        /// activation handler so the form updates for whichever child is now active.
        /// </summary>
        public void MdiChildWindowClosed(DocumentBase mdiChild)
        {
            windowListPaneCtrl.UpdateOnMDIWindowClosed(mdiChild);
            mAnalyzerPane.NotifyMDIWindowClosed(mdiChild);
            // Mono raises no MdiChildActivate for the child (or none) that takes the place of a closed or hidden one.
            MainForm_MdiChildActivate(this, EventArgs.Empty);
        }
    }
}
