/*
 * Saves and restores the editor's window layout as one versioned binary file. The file holds a
 * signature, a file version, a toolbar stream, the main dock layout plus one dock layout per
 * document type, pane-state lists for edit mode and execution mode, and a settings object written
 * with BinaryFormatter. InitializeLayout picks a file at startup and fills in defaults for any
 * section that did not load. LoadLayoutFromFile reads every section into locals first and applies
 * each one only when its section version matches, while SaveNamedLayout writes the sections in the
 * same order. Switching the active document between execution documents and other forms swaps
 * which pane-state list is applied to the main dock manager.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using static NationalInstruments.TestStand.TSDotNetUIControls.StepInsertCtrlNet;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;

namespace SeqEdit
{
    public class LayoutManager
    {
        /// <summary>
        /// Pairs a friendly layout name, taken from the file name, with that file; GetLayoutNames
        /// builds these and DeleteLayout consumes them.
        /// </summary>
        public struct LayoutInfo
        {
            public string displayName;
            public FileInfo fileInfo;
        }

        #region Internal types and constants

        /// <summary>
        /// Chooses the folder in GetLayoutPathFromName: Default maps to the Bin folder under the
        /// root directory, Current to the work directory, and UserCreated (or any other value) to
        /// the SeqEdit folder under the engine's config directory.
        /// </summary>
        public enum LayoutTypes
        {
            Default,
            UserCreated,
            Current
        }

        /// <summary>
        /// Snapshot of one non-dynamic dock pane, matched back to its pane by mKey. WriteModeData
        /// and ReadModeData store the fields in the order closed, unpinned-group, selected-tab,
        /// key.
        /// </summary>
        public class ModeData
        {
            public string mKey;
            public bool mClosed;
            public bool mIsSelectedTab;
            public bool mIsPartOfUnpinnedGroup;
        }

        /// <summary>
        /// Serialized as a whole by BinaryFormatter after cPersistedDataVersion, and accepted on
        /// load only when the stored version equals that constant. The field initializers supply
        /// the defaults used whenever no compatible settings were read. Several initializers call
        /// MainForm.GetMainForm() and its controls, so an instance can only be built once the main
        /// form and those controls exist.
        /// </summary>
        [Serializable]
        public class AdditionalPersistedSettings : ICloneable
        {
            /// <summary>
            /// Pushed to MainForm.UseTabbedMDIMode by RestoreFromPersistedSettingsAfterReading.
            /// </summary>
            public bool mUseTabbedMDIMode = true;
            /// <summary>
            /// Master switch: the per-pane lock flags below have an effect in
            /// ApplyLockUIConfigToDockManager only when this is true.
            /// </summary>
            public bool mLockUIConfig = false;
            public bool mLockUIConfig_Toolbar_Customization = false;
            public bool mLockUIConfig_Pane_Dragging = true;
            public bool mLockUIConfig_Pane_Floating = true;
            public bool mLockUIConfig_Pane_Resizing = false;
            public bool mLockUIConfig_Pane_Docking = false;
            public bool mLockUIConfig_Pane_Closing = false;
            public bool mLockUIConfig_Pane_Pinning = false;

            /// <summary>
            /// Refers to a static readonly field declared at the end of the class; static
            /// initializers run before any instance is built, so the value is already set here.
            /// </summary>
            public Size mMainFormSize = cDefaultMainFormSize;
            public Point mMainFormLocation = new Point(0, 0);
            /// <summary>
            /// Defaults to FormWindowState.Normal because that is the enum's zero value.
            /// </summary>
            public FormWindowState mMainFormWindowState;
            /// <summary>
            /// Passed back to the step insertion control's SetLayout on restore, and refreshed from
            /// its GetLayout before each save.
            /// </summary>
            public StepInsertionPaletteLayout mStepInsertPaletteLayout =
                new StepInsertionPaletteLayout(true, true, 0.5);
            /// <summary>
            /// Evaluated every time an instance is constructed, including the throwaway default
            /// that LoadLayoutFromFile creates before it reads the file.
            /// </summary>
            public StepSettingsLayout mStepSettingsLayout = MainForm.GetMainForm().StepSettingsControl.GetDefaultLayout();
            public string mStepListConfig;

            public OutputPaneCtrl.OutputWindowLayout mOutputWindowSettingsLayout =
                MainForm.GetMainForm().OutputPanelControl.GetDefaultLayout();

            public SequenceFileDocument.SequenceListLayout mSequenceListLayout = new SequenceFileDocument.SequenceListLayout();

            /// <summary>
            /// Typed as object so whatever the analyzer pane's GetLayout returns can be stored and
            /// passed back to its SetLayout.
            /// </summary>
            public object mAnalyzerPaneLayout = AnalyzerPane.GetDefaultLayout();

            /// <summary>
            /// Handed to the menu manager after toolbars load. LoadLayoutFromFile replaces a null
            /// list with an empty one, and clears the list when the stored settings version does
            /// not match.
            /// </summary>
            public System.Collections.Generic.List<MenuManager.CustomToolInformationProviderInfo> mCustomToolInformationProviders  = 
                new System.Collections.Generic.List<MenuManager.CustomToolInformationProviderInfo>();

            public SeqEditQuickDrop.QuickDropLayout mQuickDropLayout = new SeqEditQuickDrop.QuickDropLayout();

            /// <summary>
            /// MemberwiseClone is shallow, so reference fields such as the layout objects and the
            /// provider list are shared with the original.
            /// </summary>
            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }

        // The following class is used to fix issues with binary deserialization when assemblies change names. 
        // The binder is used to bind to the new assembly if the old assembly cannot be found.
        private class DeserializationBinderForAssemblyRename : SerializationBinder
        {
            /// <summary>
            /// Rewrites the stored assembly and type names before resolving them. An older
            /// TSDotNetSupport version, any assembly whose name starts with TSDotNetUIControls, and
            /// SeqEditSupport are all redirected to the loaded TSDotNetSupport assembly. Two layout
            /// types are moved from the SeqEdit namespace to ModuleUI in that same assembly.
            /// Everything else resolves as stored.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                AssemblyName loadedAssemblyName = new AssemblyName(assemblyName);
                // Only versions older than the loaded assembly are redirected; a stored version
                // that is equal or newer is left as written.
                if ((loadedAssemblyName.Name == "TSDotNetSupport") &&
                    (loadedAssemblyName.Version < NationalInstruments.TestStand.TSUtils.MiscUtil.GetTSDotNetSupportAssembly().GetName().Version))
                    assemblyName = NationalInstruments.TestStand.TSUtils.MiscUtil.GetTSDotNetSupportAssembly().FullName;
                // Uses an ordinal prefix test on the full assembly string, which covers every
                // version and culture suffix of those assemblies.
                if (assemblyName.StartsWith("TSDotNetUIControls", StringComparison.Ordinal) || 
                    (loadedAssemblyName.Name == "SeqEditSupport"))
                    assemblyName = NationalInstruments.TestStand.TSUtils.MiscUtil.GetTSDotNetSupportAssembly().FullName;
                if (typeName == "SeqEdit.DotNetModuleLayout")
                {
                    typeName = "ModuleUI.DotNetModuleLayout";
                    assemblyName = NationalInstruments.TestStand.TSUtils.MiscUtil.GetTSDotNetSupportAssembly().FullName;
                }
                if (typeName == "SeqEdit.LabVIEWModuleLayout")
                {
                    typeName = "ModuleUI.LabVIEWModuleLayout";
                    assemblyName = NationalInstruments.TestStand.TSUtils.MiscUtil.GetTSDotNetSupportAssembly().FullName;
                }
                // Type.GetType without throwOnError returns null when the qualified name cannot be
                // resolved, and that null is passed back to the formatter.
                return System.Type.GetType(Assembly.CreateQualifiedName(assemblyName, typeName));
            }
        }

        /// <summary>
        /// Section versions. On load each is compared for exact equality, so a mismatch discards
        /// only that section: the toolbar stream, the docking data together with the mode lists, or
        /// the persisted settings.
        /// </summary>
        private const int cToolbarDataVersion = 79;
        private const int cDockingPaneDataVersion = 9;
        private const int cPersistedDataVersion = 8;

        /// <summary>
        /// File format versions. Loading accepts cFileVersionOldestSupported through
        /// cFileVersionCurrent, and these intermediate values decide which optional sections the
        /// reader expects.
        /// </summary>
        private const int cFileVersion40 = 140;

        private const int cFileVersion42 = 141;
        
        private const int cFileVersionAnalyzerDocument = 143;

        private const int cFileVersionAnalyzerDocumentWithSummaryPane = 144;

        private const int cFileVersionAnalyzerDocumentWithOptionsPane = 145;

        /// <summary>
        /// Always written by SaveNamedLayout, so a newly saved file contains every optional
        /// section.
        /// </summary>
        private const int cFileVersionCurrent = 145;
        private const int cFileVersionOldestSupported = 140;

        /// <summary>
        /// Marker file in the SeqEdit data folder. When it is present at startup, the example
        /// layouts are copied again and the marker is deleted.
        /// </summary>
        internal const string NewlyCreatedConfigFolderFilename = ".NewlyCreated";
        internal const string SequenceEditorConfigDirectory = "SeqEdit";

        /// <summary>
        /// A layout name maps to prefix + name + extension, for example "current" becomes
        /// "layout_current.bin". GetLayoutNames strips the same prefix and extension to recover
        /// names.
        /// </summary>
        private const string cLayoutFileNamePrefix = "layout_";
        private const string cLayoutFileExtension = ".bin";
        private const string cDefaultLayoutName = "default";
        private const string cDefaultLargeLayoutName = "default_large";
        private const string cExampleSmallName = "Small Screen Example";
        private const string cExampleLargeName = "Large Screen Example";
        private const string cCurrentLayoutName = "current";

        /// <summary>
        /// First field of every layout file, written by BinaryWriter as a length-prefixed string;
        /// both the compatibility check and the loader compare it before reading anything else.
        /// </summary>
        private const string cSeqEditLayoutSig = "NI_TS_Seqedit_Layout";

        #endregion

        #region Data Members

        /// <summary>
        /// True while the edit-time pane list applies and false while the execution-time list
        /// applies. InitializeLayout sets it to true before the first load.
        /// </summary>
        private bool mCurrentModeIsEditTime;
        /// <summary>
        /// Serialized main dock layout and toolbar layout. SaveNamedLayout replaces both with fresh
        /// snapshots, and a load replaces each one only when its section version matches.
        /// </summary>
        private MemoryStream mDockLayoutStream;
        private MemoryStream mToolbarLayoutStream;
        /// <summary>
        /// One ModeData list per mode. The active mode's list is refreshed on save; the inactive
        /// one keeps what was captured when that mode was left or what the last load supplied.
        /// </summary>
        private ArrayList mEditTimeModeData;
        private ArrayList mExecTimeModeData;

        /// <summary>
        /// Null until InitializeLayout or a successful load assigns it;
        /// ApplyLockUIConfigToDockManager and the save path dereference it.
        /// </summary>
        public AdditionalPersistedSettings mPersistedSettings;

        #endregion

        #region Public Methods

        public LayoutManager()
        {
        }

        /// <summary>
        /// Uses the large default only when the primary screen is at least 1280 wide and 1024 high.
        /// For example, 1920x1080 gives default_large, while 1280x800 gives default because its
        /// height is under 1024.
        /// </summary>
        private string GetDefaultLayoutPath()
        {
            if ((Screen.PrimaryScreen.Bounds.Width >= 1280) && (Screen.PrimaryScreen.Bounds.Height >= 1024))
                return GetLayoutPathFromName(cDefaultLargeLayoutName, LayoutTypes.Default);
            else
                return GetLayoutPathFromName(cDefaultLayoutName, LayoutTypes.Default);
        }

        /// <summary>
        /// Builds folder + file name. For example, ("default", Default) gives the root directory
        /// followed by \Bin\layout_default.bin.
        /// </summary>
        private string GetLayoutPathFromName(string layoutName, LayoutTypes layoutType)
        {
            string result = "";
            switch (layoutType)
            {
                case LayoutTypes.Current:
                    result = MainForm.GetTSEngine().GetTestStandPath(NationalInstruments.TestStand.Interop.API.TestStandPaths.TS_TestStandWorkDir) + "\\";
                    break;
                case LayoutTypes.Default:
                    result = MainForm.GetTSEngine().GetTestStandPath(NationalInstruments.TestStand.Interop.API.TestStandPaths.TS_RootDir) + "\\Bin\\";
                    break;
                case LayoutTypes.UserCreated:
                default:
                    result = MainForm.GetTSEngine().ConfigDirectory + "\\" + SequenceEditorConfigDirectory + "\\"; // ext directory
                    break;
            }
            result += LayoutNameToFileName(layoutName);
            return result;
        }

        /// <summary>
        /// Prefers the startup layout named in the config file when it exists with a compatible
        /// version, and otherwise uses the screen-size default. Unlike InitializeLayout, it never
        /// falls back to the current layout file.
        /// </summary>
        public bool ResetToDefaultLayout()
        {
            string layoutFilePath = GetDefaultLayoutPath();

            if (CompatibleLayoutExists(MainForm.GetConfigFile().LayoutToLoadAtStartup, LayoutTypes.UserCreated))
            {
                layoutFilePath = GetLayoutPathFromName(MainForm.GetConfigFile().LayoutToLoadAtStartup, LayoutTypes.UserCreated);
            }

            return LoadLayoutFromFile(layoutFilePath);
        }

        /// <summary>
        /// Startup path. It seeds the example layouts when needed, chooses a file, loads it, and
        /// then rebuilds defaults for each section that did not load. Those defaults are captured
        /// into the member streams and mode lists so that a later save has data for every section.
        /// The out flags report which sections loaded.
        /// </summary>
        public void InitializeLayout(out bool toolbarLayoutLoaded, out bool dockingLayoutLoaded, 
            out bool persistedDataLoaded)
        {
            string seqEditDir = Path.Combine(MainForm.GetTSEngine().GetTestStandPath(NationalInstruments.TestStand.Interop.API.TestStandPaths.TS_TestStandDataDir), SequenceEditorConfigDirectory);
            string newlyCreatedFilePath = Path.Combine(seqEditDir, NewlyCreatedConfigFolderFilename);

            // Runs on first use, when the SeqEdit folder is missing, or when the marker file asks
            // for a refresh.
            bool updateEditorConfigFolder = !Directory.Exists(seqEditDir) || File.Exists(newlyCreatedFilePath);
            if (updateEditorConfigFolder)
            {
                try
                {
                    // only go through the hassle if we need to copy
                    if (!Directory.Exists(seqEditDir))
                    {
                        // Creates the SeqEdit folder under the engine config directory, which is
                        // where the example layouts are copied below.
                        Directory.CreateDirectory(MainForm.GetTSEngine().ConfigDirectory + "\\" + SequenceEditorConfigDirectory);
                    }
                    else
                    {
                        File.Delete(newlyCreatedFilePath);
                    }
                    // File.Copy without overwrite throws when the target already exists. Any
                    // failure here is shown to the user and does not stop startup, but the
                    // remaining copy in this block is skipped.
                    File.Copy(GetLayoutPathFromName(cDefaultLargeLayoutName, LayoutTypes.Default), GetLayoutPathFromName(cExampleLargeName, LayoutTypes.UserCreated));
                    File.Copy(GetLayoutPathFromName(cDefaultLayoutName, LayoutTypes.Default), GetLayoutPathFromName(cExampleSmallName, LayoutTypes.UserCreated));
                }
                catch (Exception ex)
                {
                    MainForm.DisplayException(ex);
                }
            }

            // Preference order: the user's startup layout, then the current layout saved in the
            // work directory, then the screen-size default.
            string layoutFilePath = GetDefaultLayoutPath();

            if (CompatibleLayoutExists(MainForm.GetConfigFile().LayoutToLoadAtStartup, LayoutTypes.UserCreated))
            {
                layoutFilePath = GetLayoutPathFromName(MainForm.GetConfigFile().LayoutToLoadAtStartup, LayoutTypes.UserCreated);
            }
            else if (CompatibleLayoutExists(cCurrentLayoutName, LayoutTypes.Current))
            {
                layoutFilePath = GetLayoutPathFromName(cCurrentLayoutName, LayoutTypes.Current);
            }

            // Must be set before loading, because LoadLayoutFromFile calls UpdateForModeChange,
            // which applies the edit-time list when this flag is true.
            mCurrentModeIsEditTime = true;
            try
            {
                // LoadLayoutFromFile catches its own read errors and reports them, so an exception
                // reaching this catch comes from applying a layout that was read.
                LoadLayoutFromFile(layoutFilePath, out toolbarLayoutLoaded, out dockingLayoutLoaded, out persistedDataLoaded);
            }
            catch (Exception) // Unexpected Errors
            {
                DialogResult result = MessageBox.Show(
                    "Unexpected error reading the sequence editor layout configuration file:\n\n" +
                    layoutFilePath + "\n\n" +
                    "Rename the configuration file so you will get the default layout next time you start the sequence editor?",
                    "TestStand Sequence Editor: Unexpected Error",
                    MessageBoxButtons.OKCancel
                    );
                // Whether or not the user agrees to rename, the application is told to exit and
                // the exception is rethrown, so startup never continues with a half-applied
                // layout.
                if (result == DialogResult.OK)
                {
                    // rename the layout file
                    int id = 0;
                    // Picks the first unused suffix: if layoutFilePath.bak0 already exists but
                    // .bak1 does not, the file becomes .bak1.
                    while (File.Exists(layoutFilePath + ".bak" + id.ToString()))
                        id++;

                    File.Move(layoutFilePath, layoutFilePath + ".bak" + id.ToString());
                    MessageBox.Show("Renamed " + layoutFilePath + " to " + layoutFilePath + ".bak" + id.ToString());
                }
                // exit the application
                Application.Exit();

                // rethrow
                throw;
            }

            // Must come before the toolbar block, which reads mCustomToolInformationProviders from
            // these settings.
            if (!persistedDataLoaded)
            {
                mPersistedSettings = new AdditionalPersistedSettings();
            }

            // Builds the default toolbars and serializes them into mToolbarLayoutStream, so
            // SaveNamedLayout has a toolbar stream even though none was loaded.
            if (!toolbarLayoutLoaded)
            {
                MainForm.GetMainForm().mMenuManager.CreateDefaultGlobalToolbarsAndMenus();
                MainForm.GetMainForm().mMenuManager.UpdateCustomToolInformationProviders(mPersistedSettings.mCustomToolInformationProviders);
                MainForm.GetMainForm().mMenuManager.RefreshToolbarsAfterLoading();

                mToolbarLayoutStream = new MemoryStream();
                MainForm.GetMainForm().mMenuManager.SaveGlobalToolbarLayoutToStream(mToolbarLayoutStream);
            }
            if (!dockingLayoutLoaded)
            {
                // Shows every pane before the snapshot, so the captured default dock layout and
                // both mode lists start with all panes open. Each document type then builds its
                // own initial dock layout.
                MainForm.GetMainForm().dockManager.ShowAll();

                mDockLayoutStream = new MemoryStream();
                MainForm.GetMainForm().dockManager.SaveAsBinary(mDockLayoutStream);
                SequenceFileDocument.CreateInitialDockLayout();
                ExecutionDocument.CreateInitialDockLayout();
		        SequenceCallGraph.SequenceCallGraphDocument.CreateInitialLayout();
                AnalyzerDocument.CreateInitialLayout();
                TypePalettesDocument.CreateInitialDockLayout();

                // Both modes start from the same snapshot, so the first mode switch does not
                // change which panes are visible.
                mEditTimeModeData = GetCurrentModeData();
                mExecTimeModeData = GetCurrentModeData();
            }
        }

        /// <summary>
        /// Maps the lock flags to default pane permissions. Default keeps the dock manager's normal
        /// behaviour and False forbids the action. When mLockUIConfig is off, every setting is
        /// reset to Default, which also undoes an earlier lock. With allowFloating false, the
        /// floating and double-click settings are left untouched, which is how the document dock
        /// managers are configured.
        /// </summary>
        public void ApplyLockUIConfigToDockManager(UltraDockManager dockMgr, bool allowFloating)
        {
            DefaultableBoolean allowDragging = DefaultableBoolean.Default;
            DefaultableBoolean allowFloat = DefaultableBoolean.Default;
            DefaultableBoolean allowResize = DefaultableBoolean.Default;
            DefaultableBoolean allowDock = DefaultableBoolean.Default;
            DefaultableBoolean allowClose = DefaultableBoolean.Default;
            DefaultableBoolean allowPin = DefaultableBoolean.Default;
            PaneDoubleClickAction doubleClickAction = PaneDoubleClickAction.Default;

            if (mPersistedSettings.mLockUIConfig)
            {
                if (mPersistedSettings.mLockUIConfig_Pane_Dragging)
                    allowDragging = DefaultableBoolean.False;
                if (mPersistedSettings.mLockUIConfig_Pane_Floating)
                {
                    allowFloat = DefaultableBoolean.False;
                    // The double-click action is disabled together with floating, so
                    // double-clicking a pane does nothing while floating is locked.
                    doubleClickAction = PaneDoubleClickAction.None;
                }
                if (mPersistedSettings.mLockUIConfig_Pane_Resizing)
                    allowResize = DefaultableBoolean.False;
                if (mPersistedSettings.mLockUIConfig_Pane_Docking)
                    allowDock = DefaultableBoolean.False;
                if (mPersistedSettings.mLockUIConfig_Pane_Closing)
                    allowClose = DefaultableBoolean.False;
                if (mPersistedSettings.mLockUIConfig_Pane_Pinning)
                    allowPin = DefaultableBoolean.False;
            }

            dockMgr.DefaultPaneSettings.AllowDragging = allowDragging;
            if (allowFloating)
            {
                dockMgr.DefaultPaneSettings.AllowFloating = allowFloat;
                dockMgr.DefaultPaneSettings.DoubleClickAction = doubleClickAction;
            }
            dockMgr.DefaultPaneSettings.AllowResize = allowResize;
            // A single docking flag controls all four dock edges.
            dockMgr.DefaultPaneSettings.AllowDockBottom = allowDock;
            dockMgr.DefaultPaneSettings.AllowDockLeft = allowDock;
            dockMgr.DefaultPaneSettings.AllowDockRight = allowDock;
            dockMgr.DefaultPaneSettings.AllowDockTop = allowDock;
            dockMgr.DefaultPaneSettings.AllowClose = allowClose;
            dockMgr.DefaultPaneSettings.AllowPin = allowPin;
        }

        /// <summary>
        /// Reapplies the lock state to the main dock manager and to each open MDI child of the four
        /// listed document kinds. The cast to DocumentBase relies on those kinds deriving from it.
        /// </summary>
        public void UpdateForLockUIConfigChange()
        {
            ApplyLockUIConfigToDockManager(MainForm.GetMainForm().dockManager, true);

            foreach (Form form in MainForm.GetMainForm().MdiChildren)
            {
                if ((form is SequenceFileDocument) || 
                    (form is ExecutionDocument) ||
                    (form is SequenceCallGraph.SequenceCallGraphDocument) ||
                    (form is AnalyzerDocument))
                {
                    ApplyLockUIConfigToDockManager(((DocumentBase)form).DockManager, false);
                }
            }
        }

        /// <summary>
        /// Requires both that the file exists and that its signature and version pass
        /// IsCompatibleFileVersion.
        /// </summary>
        public bool CompatibleLayoutExists(string layoutName, LayoutTypes layoutType)
        {
            string path = GetLayoutPathFromName(layoutName, layoutType);
            bool result = false;
            if (File.Exists(path) && IsCompatibleFileVersion(path))
            {
                result = true;
            }
            return result;
        }

        private static string LayoutNameToFileName(string layoutName)
        {
            return cLayoutFileNamePrefix + layoutName + cLayoutFileExtension;
        }

        /// <summary>
        /// Errors are shown as a message and reported as false, so callers only need the return
        /// value.
        /// </summary>
        public bool DeleteLayout(LayoutInfo layoutInfo)
        {
            bool result = false;

            try
            {
                File.Delete(layoutInfo.fileInfo.FullName);
                result = true;
            }
            catch (Exception ex)
            {
                MainForm.MsgBox(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Reads only the signature and the version. Any exception, such as a missing file, a
        /// truncated file or a non-layout file, leaves the result false. Closing the reader in
        /// finally also closes the FileStream it wraps.
        /// </summary>
        public static bool IsCompatibleFileVersion(string filePath)
        {
            BinaryReader reader = null;
            bool result = false;

            try
            {
                reader =
                    new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read));

                if (cSeqEditLayoutSig == reader.ReadString())
                {
                    int fileVersion = reader.ReadInt32();
                    if ((fileVersion >= cFileVersionOldestSupported) &&
                        (fileVersion <= cFileVersionCurrent))
                    {
                        result = true;
                    }
                }
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return result;
        }

        /// <summary>
        /// Records the state of each non-dynamic pane in ControlPanes order. A pane counts as part
        /// of an unpinned group when its parent group has at least one unpinned pane.
        /// </summary>
        private ArrayList GetCurrentModeData()
        {
            var result = new ArrayList();

            foreach (DockableControlPane pane in MainForm.GetMainForm().dockManager.ControlPanes)
            {
                if (!pane.IsDynamic)
                {
                    ModeData data = new ModeData();
                    data.mKey = pane.Key;
                    data.mClosed = pane.Closed;
                    data.mIsSelectedTab = pane.IsSelectedTab;
                    data.mIsPartOfUnpinnedGroup = (pane.Parent != null) && (pane.Parent.Panes.GetUnpinnedCount() > 0);

                    result.Add(data);
                }
            }

            return result;
        }

        /// <summary>
        /// Applies a saved pane-state list to the main dock manager. Groups that need to end up as
        /// flyouts are queued while their panes are opened or closed, and are unpinned only after
        /// the loop. Layout is suspended across the whole update and resumed at the end.
        /// </summary>
        private static void SetCurrentModeData(ArrayList newData)
        {
            var unpinList = new ArrayList();
            MainForm.GetMainForm().SuspendLayout();
            if (MainForm.GetMainForm().ActiveMdiChild != null)
            {
                // Must be done here since the Pin function seems to reactivate the MDI child
                MainForm.GetMainForm().ActiveControl = MainForm.GetMainForm().ActiveMdiChild;
            }
            foreach (ModeData data in newData)
            {
                // Precondition: every key in the list must name a pane in the dock manager,
                // because the result of the as-cast is dereferenced without a null check.
                var currPane = MainForm.GetMainForm().dockManager.PaneFromKey(data.mKey) as DockableControlPane;
                // Case: the saved state has this pane open, it is currently closed, and its group
                // has unpinned panes. The group is pinned so the pane can be reopened, then queued
                // to be unpinned again.
                if ((currPane.Parent != null) && (!data.mClosed) && (currPane.Closed) && (currPane.Parent.Panes.GetUnpinnedCount() > 0))
                {
                    // Let the flyout pop out if there will be multiple panes in the flyout
                    currPane.Parent.Pin();
                    unpinList.Add(currPane.Parent);
                }
                else if (data.mIsPartOfUnpinnedGroup && (currPane.Parent != null) && (currPane.Parent.Panes.GetVisibleCount() == 0))
                {
                    // If there was a flyout visible, then restore it
                    unpinList.Add(currPane.Parent);
                }
                // Applied after the pin handling above, so reopening a pane inside a pinned group
                // works.
                currPane.Closed = data.mClosed;
                if (data.mIsSelectedTab && (currPane.Parent != null))
                {
                    SelectTabFixed(currPane);
                }
            }
            // Unpins every queued group, then calls FlyIn(false) on the dock manager once for the
            // whole batch.
            if (unpinList.Count > 0)
            {
                foreach (DockableGroupPane pane in unpinList)
                {
                    pane.Unpin();
                }

                MainForm.GetMainForm().dockManager.FlyIn(false);
            }
            MainForm.GetMainForm().ResumeLayout(true);
        }

        /// <summary>
        /// Format: an Int32 count, then for each entry three booleans and the key string. The field
        /// order must match ReadModeData exactly.
        /// </summary>
        private static void WriteModeData(ArrayList modeDataList, BinaryWriter writer)
        {
            writer.Write(modeDataList.Count);
            foreach (ModeData data in modeDataList)
            {
                writer.Write(data.mClosed);
                writer.Write(data.mIsPartOfUnpinnedGroup);
                writer.Write(data.mIsSelectedTab);
                writer.Write(data.mKey);
            }
        }

        /// <summary>
        /// Files newer than cFileVersion42 store the entry count. Files at version 140 or 141 have
        /// no count, so a fixed number of entries is read. Entries are read in WriteModeData's
        /// field order.
        /// </summary>
        private static ArrayList ReadModeData(BinaryReader reader, int fileVersion)
        {
            ArrayList result = new ArrayList();

            int dataCount = 0;
            if (fileVersion > cFileVersion42)
            {
                dataCount = reader.ReadInt32();
            }
            else
            {
                // This is the hack we do to make sure older layout files work...
                dataCount = 10;// PANE_COUNT;
            }

            for (int i = 0; i < dataCount; i++)
            {
                ModeData data = new ModeData();
                data.mClosed = reader.ReadBoolean();
                data.mIsPartOfUnpinnedGroup = reader.ReadBoolean();
                data.mIsSelectedTab = reader.ReadBoolean();
                data.mKey = reader.ReadString();

                result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// Convenience overload for callers that only need the overall result.
        /// </summary>
        public bool LoadLayoutFromFile(string filePath)
        {
            bool toolbarLayoutLoaded, dockingLayoutLoaded, persistedDataLoaded;
            return LoadLayoutFromFile(filePath, out toolbarLayoutLoaded, out dockingLayoutLoaded, out persistedDataLoaded);
        }

        /// <summary>
        /// Reads every section into local streams and lists, so nothing in the manager or the
        /// documents changes unless the whole file reads without error. Read errors and version
        /// problems are reported by message box rather than thrown. A file whose signature does not
        /// match returns false without a message. Once reading succeeds, each section is applied
        /// only when its section version matches the current constant.
        /// </summary>
        public bool LoadLayoutFromFile(string filePath, out bool toolbarLayoutLoaded, out bool dockingLayoutLoaded,
            out bool persistedDataLoaded)
        {
            BinaryReader reader = null;
            bool result = false;

            MemoryStream toolbarLayoutStream = new MemoryStream();
            MemoryStream dockLayoutStream = new MemoryStream();
            MemoryStream instructionDockLayoutStream = new MemoryStream();
            MemoryStream executionDockLayoutStream = new MemoryStream();
            MemoryStream sequenceCallGraphDockLayoutStream = new MemoryStream();
            MemoryStream analyzerDockLayoutStream = new MemoryStream();
            MemoryStream typePalettesDockLayoutStream = new MemoryStream();
            ArrayList editTimeModeData = new ArrayList();
            ArrayList execTimeModeData = new ArrayList();
            AdditionalPersistedSettings persistedSettings = new AdditionalPersistedSettings();

            int layoutDataVersion = 0;
            int dockingPaneDataVersion = 0;
            int persistedSettingsVersion = 0;
            int fileVersion = 0;

            toolbarLayoutLoaded = false;
            dockingLayoutLoaded = false;
            persistedDataLoaded = false;

            try
            {
                reader =
                    new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read));

                if (cSeqEditLayoutSig == reader.ReadString())
                {
                    fileVersion = reader.ReadInt32();

                    // An out-of-range version leaves result false, so nothing is applied.
                    if ((fileVersion < cFileVersionOldestSupported) || (fileVersion > cFileVersionCurrent))
                    {
                        string msg = MainForm.RString("SEQEDIT_DIALOGS", "LAYOUT_WRONG_VERSION");
                        msg = msg.Replace("%1", filePath);
                        MainForm.MsgBox(msg);
                    }
                    else
                    {
                        layoutDataVersion = reader.ReadInt32();
                        // ReadStream leaves each MemoryStream positioned at its end, which is why
                        // the streams used below are rewound with Seek before use.
                        ReadStream(reader, toolbarLayoutStream);

                        dockingPaneDataVersion = reader.ReadInt32();
                        ReadStream(reader, dockLayoutStream);
                        ReadStream(reader, instructionDockLayoutStream);
                        ReadStream(reader, executionDockLayoutStream);
                        // Optional sections depend on the file version: the call graph section
                        // exists only after version 140, and the analyzer section only from
                        // cFileVersionAnalyzerDocument on. When a section is absent, its stream
                        // stays empty.
                        if (fileVersion > cFileVersion40)
                        {
                            ReadStream(reader, sequenceCallGraphDockLayoutStream);
                        }
                        if (fileVersion >= cFileVersionAnalyzerDocument)
                        {
                            ReadStream(reader, analyzerDockLayoutStream);
                        }
                        ReadStream(reader, typePalettesDockLayoutStream);

                        editTimeModeData = ReadModeData(reader, fileVersion);
                        execTimeModeData = ReadModeData(reader, fileVersion);

                        persistedSettingsVersion = reader.ReadInt32();
                        var formatter = new BinaryFormatter();
                        formatter.Binder = new DeserializationBinderForAssemblyRename();
                        // Deserializes straight from the underlying file stream, continuing right
                        // after the settings version; the binder redirects renamed assemblies and
                        // types.
                        persistedSettings = (AdditionalPersistedSettings)formatter.Deserialize(reader.BaseStream);

                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                string msg = MainForm.RString("SEQEDIT_DIALOGS", "LAYOUT_LOAD_ERROR");

                msg = msg.Replace("%1", filePath);
                msg = msg.Replace("%2", e.Message);
                MainForm.MsgBox(msg);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            if (result)
            {
                // The toolbar stream is adopted only when its version is an exact match; otherwise
                // the current toolbars are kept and the user is told.
                if (layoutDataVersion == cToolbarDataVersion)
                {
                    mToolbarLayoutStream = toolbarLayoutStream;
                }
                else
                {
                    string msg = MainForm.RString("SEQEDIT_DIALOGS", "LAYOUT_TOOLBAR_OUT_OF_DATE");

                    msg = msg.Replace("%1", filePath);
                    MainForm.MsgBox(msg);
                }

                // One message covers a mismatch in either the docking version or the settings
                // version.
                if (dockingPaneDataVersion != cDockingPaneDataVersion ||
                    persistedSettingsVersion != cPersistedDataVersion)
                {
                    string msg = MainForm.RString("SEQEDIT_DIALOGS", "LAYOUT_SETTINGS_OUT_OF_DATE");

                    msg = msg.Replace("%1", filePath);
                    MainForm.MsgBox(msg);
                }

                if (dockingPaneDataVersion == cDockingPaneDataVersion)
                {
                    mDockLayoutStream = dockLayoutStream;
                }

                // A null provider list from the stored object is replaced by an empty list,
                // because the menu manager is given this list below.
                if (persistedSettingsVersion == cPersistedDataVersion)
                {
                    mPersistedSettings = persistedSettings;
                    if (mPersistedSettings.mCustomToolInformationProviders == null)
                    {
                        mPersistedSettings.mCustomToolInformationProviders = new System.Collections.Generic.List<MenuManager.CustomToolInformationProviderInfo>();
                    }
                }
                else
                {
                    // On a settings mismatch, the existing settings are kept, or defaults are
                    // created when there are none. The provider list is always emptied in this
                    // case.
                    if (mPersistedSettings == null)
                    {
                        mPersistedSettings = new AdditionalPersistedSettings();
                    }
                    // if we cannot get the custom provider list, make an empty list
                    mPersistedSettings.mCustomToolInformationProviders.Clear();
                }

                // Runs after the settings block, so the provider list passed to the menu manager
                // is already settled.
                if (layoutDataVersion == cToolbarDataVersion)
                {
                    mToolbarLayoutStream.Seek(0, SeekOrigin.Begin);
                    MainForm.GetMainForm().mMenuManager.LoadGlobalToolbarLayoutFromStream(mToolbarLayoutStream);
                    MainForm.GetMainForm().mMenuManager.UpdateCustomToolInformationProviders(mPersistedSettings.mCustomToolInformationProviders);
                    MainForm.GetMainForm().mMenuManager.RefreshToolbarsAfterLoading();
                    toolbarLayoutLoaded = true;
                }
                if (dockingPaneDataVersion == cDockingPaneDataVersion)
                {
                    mDockLayoutStream.Seek(0, SeekOrigin.Begin);
                    // Dynamic panes are preserved and re-added around this load; see
                    // LoadFromBinaryWithDynamicPanes.
                    LoadFromBinaryWithDynamicPanes(MainForm.GetMainForm().dockManager,
                        mDockLayoutStream);
                    SequenceFileDocument.CurrentDockLayout = instructionDockLayoutStream;
                    ExecutionDocument.CurrentDockLayout = executionDockLayoutStream;
                    // For a version 140 file, the call graph document keeps its existing layout
                    // because the file has no section for it.
                    if (fileVersion > cFileVersion40)
                    {
                        SequenceCallGraph.SequenceCallGraphDocument.CurrentDockLayout = sequenceCallGraphDockLayoutStream;
                    }
                    // Version 143 and 144 files contain an analyzer section, which is read to keep
                    // the reader aligned but is replaced here by a freshly built initial layout.
                    if (fileVersion >= cFileVersionAnalyzerDocumentWithOptionsPane)
                    {
                        AnalyzerDocument.CurrentDockLayout = analyzerDockLayoutStream;
                    }
                    else
                    {
                        AnalyzerDocument.CreateInitialLayout();
                    }
                    TypePalettesDocument.CurrentDockLayout = typePalettesDockLayoutStream;
                    DocumentBase.LoadDockLayoutsForAllDocs();

                    // Empty the PanesState to cause the dock manager to re-layout
                    DefaultableBoolean savedAllowDragging = MainForm.GetMainForm().dockManager.DefaultPaneSettings.AllowDragging;
                    MainForm.GetMainForm().dockManager.DefaultPaneSettings.AllowDragging = DefaultableBoolean.False;
                    MainForm.GetMainForm().dockManager.DefaultPaneSettings.AllowDragging = DefaultableBoolean.True;
                    // The property ends at its saved value, so the lock setting from
                    // ApplyLockUIConfigToDockManager is not changed by the toggling.
                    MainForm.GetMainForm().dockManager.DefaultPaneSettings.AllowDragging = savedAllowDragging;

                    // Change the tab captions to be more user-friendly
                    foreach (DockableControlPane pane in MainForm.GetMainForm().dockManager.ControlPanes)
                    {
                        // Assumes every control pane sits in a DockableGroupPane, because the cast
                        // is not checked.
                        bool labelViewInTab = 
                            ((DockableGroupPane)pane.DockAreaPane).GroupSettings.TabLocation == Infragistics.Win.UltraWinDock.Location.BottomInTab;
                        // Dynamic panes keep their own captions; only fixed panes get text looked
                        // up by key.
                        if (!pane.IsDynamic)
                        {
                            pane.Text = MainForm.RString("SEQEDIT_PANES", pane.Key);
                            pane.ToolTipTab = pane.Text;
                        }
                        // Example: when the tab location is BottomInTab, TextTab is emptied; in
                        // any other location, TextTab is set to the full pane text.
                        pane.TextTab = !labelViewInTab ? pane.Text : String.Empty;       // Clear to get the default (the same as Text)
                    }
                    MainForm.GetMainForm().dockManager.NavigatorSettings.PaneListCaption = MainForm.RString("SEQEDIT_PANES", "NAVIGATION_PANE_LIST_CAPTION");
                    MainForm.GetMainForm().dockManager.NavigatorSettings.MdiListCaption = MainForm.RString("SEQEDIT_PANES", "NAVIGATION_WINDOW_LIST_CAPTION");

                    // The mode lists are adopted only together with a matching dock layout, and
                    // UpdateForModeChange then applies the list for the current mode.
                    mEditTimeModeData = editTimeModeData;
                    mExecTimeModeData = execTimeModeData;

                    UpdateForModeChange();
                    dockingLayoutLoaded = true;
                }
                // Restores window bounds and control layouts only when the settings section was
                // accepted.
                if (persistedSettingsVersion == cPersistedDataVersion)
                {
                    RestoreFromPersistedSettingsAfterReading();
                    persistedDataLoaded = true;
                }
                // Called whenever the file was read successfully, even if every section was
                // skipped because of version mismatches.
                MainForm.GetMainForm().OnLayoutLoaded();
            }
            return result;
        }

        /// <summary>
        /// Lists the user-created layouts in the SeqEdit config folder and creates the folder when
        /// it is missing. Example: "layout_My Setup.bin" is shown as "My Setup", and the current
        /// layout file is left out. LayoutInfo is a struct, so each Add boxes a copy and reusing
        /// the local variable does not overwrite earlier entries. Errors are displayed and leave
        /// the list empty.
        /// </summary>
        public void GetLayoutNames(out ArrayList layoutInfoArray)
        {
            string layoutSearchPath = MainForm.GetMainForm().Engine.ConfigDirectory + "\\" + SequenceEditorConfigDirectory;
            layoutInfoArray = new ArrayList();
            FileInfo[] fileInfoArray = new FileInfo[0];
            DirectoryInfo DI;
            try
            {
                DI = Directory.CreateDirectory(layoutSearchPath);
                // The search pattern is built through LayoutNameToFileName with "*" as the layout
                // name.
                fileInfoArray = DI.GetFiles(LayoutNameToFileName("*"));
            }
            catch (Exception ex)
            {
                MainForm.DisplayException(ex);
            }

            LayoutInfo layoutInfo = new LayoutInfo();

            // ignore the current layout and make the display name friendly
            foreach (FileInfo fileInfo in fileInfoArray)
            {
                if (fileInfo.Name != LayoutNameToFileName(cCurrentLayoutName))
                {
                    layoutInfo.displayName = fileInfo.Name;
                    layoutInfo.displayName = layoutInfo.displayName.Remove(0, cLayoutFileNamePrefix.Length);
                    layoutInfo.displayName = layoutInfo.displayName.Remove(layoutInfo.displayName.Length - cLayoutFileExtension.Length, cLayoutFileExtension.Length);
                    layoutInfo.fileInfo = fileInfo;
                    layoutInfoArray.Add(layoutInfo);
                }
            }
        }

        #endregion

        #region Private Utility Methods

        /// <summary>
        /// Reads one length-prefixed block and appends it to destStream. If the file is truncated,
        /// ReadBytes returns a shorter array, the Write then throws, and the loader's catch reports
        /// the error.
        /// </summary>
        private static void ReadStream(BinaryReader reader, Stream destStream)
        {
            int byteCount = reader.ReadInt32();
            byte[] bytes = reader.ReadBytes(byteCount);
            destStream.Write(bytes, 0, byteCount);
        }

        /// <summary>
        /// Copies the whole source stream from its beginning, whatever its current position, behind
        /// an Int32 length prefix; the source is left positioned at its end.
        /// </summary>
        private static void WriteStream(Stream srcStream, BinaryWriter writer)
        {
            int byteCount = (int)srcStream.Length;
            srcStream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[byteCount];
            srcStream.Read(bytes, 0, byteCount);

            writer.Write(byteCount);
            writer.Write(bytes, 0, byteCount);
        }

        /// <summary>
        /// Applies the list for whichever mode mCurrentModeIsEditTime selects.
        /// </summary>
        private void UpdateForModeChange()
        {
            if (mCurrentModeIsEditTime)
            {
                SetCurrentModeData(mEditTimeModeData);
            }
            else
            {
                SetCurrentModeData(mExecTimeModeData);
            }
        }

        /// <summary>
        /// Refreshes the settings from the live controls first, so the serialized object matches
        /// the current window and pane state.
        /// </summary>
        private void WritePersistedSettings(Stream destStream)
        {
            UpdatePersistedSettingsBeforeWriting();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(destStream, mPersistedSettings);
        }

        /// <summary>
        /// When the form is maximized or minimized, RestoreBounds gives the normal-state size and
        /// location. Those are saved together with the state, so the restore can return to normal
        /// bounds before reapplying the state.
        /// </summary>
        private void UpdatePersistedSettingsBeforeWriting()
        {
            if (MainForm.GetMainForm().WindowState != FormWindowState.Normal)
            {
                mPersistedSettings.mMainFormSize = MainForm.GetMainForm().RestoreBounds.Size;
                mPersistedSettings.mMainFormLocation = MainForm.GetMainForm().RestoreBounds.Location;
            }
            else
            {
                mPersistedSettings.mMainFormSize = MainForm.GetMainForm().Size;
                mPersistedSettings.mMainFormLocation = MainForm.GetMainForm().Location;
            }
            mPersistedSettings.mMainFormWindowState = MainForm.GetMainForm().WindowState;
            mPersistedSettings.mStepInsertPaletteLayout = MainForm.GetMainForm().stepInsertPaneCtrl.mStepInsertCtrl.GetLayout();
            mPersistedSettings.mStepSettingsLayout = MainForm.GetMainForm().StepSettingsControl.GetLayout();
            mPersistedSettings.mStepListConfig = MainForm.GetMainForm().GetStepListConfig();
            mPersistedSettings.mOutputWindowSettingsLayout = MainForm.GetMainForm().OutputPanelControl.GetLayout();
            mPersistedSettings.mAnalyzerPaneLayout = MainForm.GetMainForm().AnalyzerPane.GetLayout();
            mPersistedSettings.mCustomToolInformationProviders = MainForm.GetMainForm().mMenuManager.GetCustomToolInformationProviders();
            mPersistedSettings.mQuickDropLayout.GetLayout();
        }

        /// <summary>
        /// Returns true only when each of the four corners lies inside some screen; different
        /// corners may lie on different screens. Rectangle.Contains excludes the right and bottom
        /// edges, so a form at x=0 with width 1920 has its Right of 1920 outside a 1920-wide screen
        /// unless another screen covers that point.
        /// </summary>
        private static bool IsCompletelyOnScreen(Rectangle formRect)
        {
            var formCoords = new Point[]{new Point(formRect.Left,formRect.Top),
                                         new Point(formRect.Left,formRect.Bottom),
                                         new Point(formRect.Right,formRect.Top),
                                         new Point(formRect.Right,formRect.Bottom)};

            var pointWasOnScreen = new bool[4];

            foreach (Screen s in Screen.AllScreens)
            {
                for (int i = 0; i < formCoords.Length; i++)
                {
                    pointWasOnScreen[i] |= s.Bounds.Contains(formCoords[i]);
                }
            }

            for (int i = 0; i < formCoords.Length; i++)
            {
                if (false == pointWasOnScreen[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Switches to Normal first so the size and location apply to the normal bounds. When the
        /// saved bounds are fully on screen, the original non-normal state is restored if there was
        /// one; otherwise the saved state is used unless it is Minimized. Example: saved bounds
        /// partly off every screen give a 1024x768 window at (0,0), maximized.
        /// </summary>
        private void RestoreFromPersistedSettingsAfterReading()
        {
            FormWindowState origState = MainForm.GetMainForm().WindowState;
            if (origState != FormWindowState.Normal)
                MainForm.GetMainForm().WindowState = FormWindowState.Normal;

            Rectangle newFormRect = new Rectangle(mPersistedSettings.mMainFormLocation, mPersistedSettings.mMainFormSize);
            
            if (IsCompletelyOnScreen(newFormRect))
            {
                MainForm.GetMainForm().Size = mPersistedSettings.mMainFormSize;
                MainForm.GetMainForm().Location = mPersistedSettings.mMainFormLocation;
                if (origState != FormWindowState.Normal)
                    MainForm.GetMainForm().WindowState = origState;
                else if(mPersistedSettings.mMainFormWindowState != FormWindowState.Minimized)
                    MainForm.GetMainForm().WindowState = mPersistedSettings.mMainFormWindowState;
            }
            else
            {
                //when the saved form bounds are uninitialized or beyond the bounds of the current display, reset to some defaults
                MainForm.GetMainForm().Size = new Size(1024, 768);
                MainForm.GetMainForm().Location = new Point(0, 0);
                MainForm.GetMainForm().WindowState = FormWindowState.Maximized;
            }
            MainForm.GetMainForm().UseTabbedMDIMode = mPersistedSettings.mUseTabbedMDIMode;
            MainForm.GetMainForm().UIConfigLocked = mPersistedSettings.mLockUIConfig;
            MainForm.GetMainForm().stepInsertPaneCtrl.mStepInsertCtrl.SetLayout(mPersistedSettings.mStepInsertPaletteLayout);
            MainForm.GetMainForm().StepSettingsControl.SetLayout(mPersistedSettings.mStepSettingsLayout);
            MainForm.GetMainForm().SetStepListConfig(mPersistedSettings.mStepListConfig);
            MainForm.GetMainForm().OutputPanelControl.SetLayout(mPersistedSettings.mOutputWindowSettingsLayout);
            MainForm.GetMainForm().AnalyzerPane.SetLayout(mPersistedSettings.mAnalyzerPaneLayout);
            mPersistedSettings.mQuickDropLayout.SetLayout(mPersistedSettings.mQuickDropLayout);
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Writes the live layout to the named file. Inside this method result means failure: the
        /// catch sets it, and the method returns its negation. Declining the overwrite prompt
        /// returns false before anything is written. A success dialog appears only when no
        /// exception occurred and showSuccessDialog is true.
        /// </summary>
        public bool SaveNamedLayout(string layoutName, LayoutTypes layoutType, bool overwriteWithoutPrompting, bool showSuccessDialog)
        {
            string path = GetLayoutPathFromName(layoutName, layoutType);
            BinaryWriter writer = null;
            bool result = false;

            MainForm.GetMainForm().Cursor = Cursors.WaitCursor;
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Exists && !overwriteWithoutPrompting)
                {
                    if (DialogResult.OK != MainForm.MsgBox(
                        MainForm.RString("SEQEDIT_DIALOGS", "OVERWRITE_EXISTING_LAYOUT_MSG"),
                        MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2))
                    {
                        return false;
                    }
                }

                // Make sure the directory exists
                Directory.CreateDirectory(fileInfo.DirectoryName);

                // Takes fresh snapshots, so the file reflects the live layout rather than the last
                // loaded one.
                mDockLayoutStream = new MemoryStream();
                MainForm.GetMainForm().dockManager.SaveAsBinary(mDockLayoutStream);

                mToolbarLayoutStream = new MemoryStream();
                MainForm.GetMainForm().mMenuManager.SaveGlobalToolbarLayoutToStream(mToolbarLayoutStream);

                // Only the active mode's list is refreshed; the other list is the one captured at
                // the last mode switch or load.
                if (mCurrentModeIsEditTime)
                {
                    mEditTimeModeData = GetCurrentModeData();
                }
                else
                {
                    mExecTimeModeData = GetCurrentModeData();
                }

                // FileMode.Create truncates an existing file, so a failed save can leave a partial
                // file behind.
                writer =
                    new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write));

                // The write order must mirror LoadLayoutFromFile. Every optional section is always
                // written because the file version is current.
                writer.Write(cSeqEditLayoutSig);

                writer.Write(cFileVersionCurrent);

                writer.Write(cToolbarDataVersion);
                WriteStream(mToolbarLayoutStream, writer);

                writer.Write(cDockingPaneDataVersion);
                WriteStream(mDockLayoutStream, writer);
                WriteStream(SequenceFileDocument.CurrentDockLayout, writer);
                WriteStream(ExecutionDocument.CurrentDockLayout, writer);
                WriteStream(SequenceCallGraph.SequenceCallGraphDocument.CurrentDockLayout, writer);
                WriteStream(AnalyzerDocument.CurrentDockLayout, writer);
                WriteStream(TypePalettesDocument.CurrentDockLayout, writer);

                WriteModeData(mEditTimeModeData, writer);
                WriteModeData(mExecTimeModeData, writer);

                writer.Write(cPersistedDataVersion);
                WritePersistedSettings(writer.BaseStream);
            }
            catch (Exception exc)
            {
                MainForm.MsgBox(exc.Message);
                result = true;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }

            MainForm.GetMainForm().Cursor = Cursors.Default;
            // The non-short-circuit & evaluates both operands, which makes no difference for two
            // booleans.
            if (!result & showSuccessDialog)
            {
				string msg = MainForm.RString("SEQEDIT_DIALOGS", "LAYOUT_SAVED_SUCCESSFULLY_MSG");
                msg = msg + "\n\n" + path + "\n";
                MainForm.MsgBox(msg);
            }
            return !result;
        }

        /// <summary>
        /// The literal names match cDefaultLargeLayoutName and cDefaultLayoutName, so this loads
        /// the same files GetDefaultLayoutPath chooses between.
        /// </summary>
        public void LoadDefaultLayout(bool largeLayout)
        {
            string path;
            if (largeLayout)
            {
                path = GetLayoutPathFromName("default_large", LayoutTypes.Default);
            }
            else
            {
                path = GetLayoutPathFromName("default", LayoutTypes.Default);
            }

            LoadLayoutFromFile(path);
        }

        /// <summary>
        /// This can be used to create the initial default layout for new users and
        /// for repair reasons. It is not a user accessible function.
        /// </summary>
        public bool SaveCurrentLayoutAsDefault(bool asLargeLayout)
        {
            if (asLargeLayout)
            {
                return SaveNamedLayout(cDefaultLargeLayoutName, LayoutTypes.Default, true, true);
            }
            return SaveNamedLayout(cDefaultLayoutName, LayoutTypes.Default, true, true);
        }

        /// <summary>
        /// Writes layout_current.bin to the work directory, overwriting it without a prompt or
        /// success dialog; InitializeLayout falls back to this file at startup.
        /// </summary>
        public bool SaveCurrentLayout()
        {
            return SaveNamedLayout(cCurrentLayoutName, LayoutTypes.Current, true, false);
        }

        /// <summary>
        /// Stores the live pane state into the list of the mode being left, then applies the list
        /// of the mode being entered. It returns false without touching anything when already in
        /// the requested mode.
        /// </summary>
        private bool SwitchModeIfNeeded(bool switchToEditTime)
        {
            if (switchToEditTime == mCurrentModeIsEditTime)
            {
                return false;
            }
            if (switchToEditTime)
            {
                mExecTimeModeData = GetCurrentModeData();
            }
            else
            {
                mEditTimeModeData = GetCurrentModeData();
            }
            mCurrentModeIsEditTime = switchToEditTime;

            UpdateForModeChange();
            return true;
        }

        /// <summary>
        /// An execution document selects execution mode, and any other form, including null,
        /// selects edit mode. The call stack, thread list and watch controls are associated with
        /// the execution document, or with null for any other form. Pane activation and a repaint
        /// happen only when the mode actually changed.
        /// </summary>
        public void UpdateLayoutForDocumentActivate(Form newActiveDoc)
        {
            ExecutionDocument execDoc = newActiveDoc as ExecutionDocument;

            MainForm.GetMainForm().mCallStackCtrl.AssociateWithDoc(execDoc);
            MainForm.GetMainForm().mThreadListCtrl.AssociateWithDoc(execDoc);
            MainForm.GetMainForm().mWatchViewCtrl.AssociateWithDocument(execDoc);
            if (SwitchModeIfNeeded(execDoc == null))
            {
                DocumentBase doc = newActiveDoc as DocumentBase;
                if (doc != null)
                    doc.MakeSureAPaneIsActive();
                MainForm.GetMainForm().Update();
            }
        }

        /// <summary>
        /// LoadFromBinary would otherwise drop panes created at run time, so each dynamic pane is
        /// closed, removed and detached from its control before the load. It is recreated with its
        /// old key afterwards. The loop runs backwards so removals do not shift the indexes still
        /// to visit, which also means panes are re-added in reverse of their original order. Sweep
        /// test-vector panes are registered again with their table manager.
        /// </summary>
        public static void LoadFromBinaryWithDynamicPanes(UltraDockManager dockMgr, Stream stream)
        {
            System.Collections.Generic.List<DockableControlPane> dynamicPanes = 
                new System.Collections.Generic.List<DockableControlPane>();
            System.Collections.Generic.List<Control> dynamicControls = 
                new System.Collections.Generic.List<Control>();
            for (int i = dockMgr.ControlPanes.Count - 1; i >= 0; i--)
            {
                DockableControlPane currPane = dockMgr.ControlPanes[i];
                if (currPane.IsDynamic)
                {
                    // If it is a dynamic pane, then save it and remove it
                    dynamicPanes.Add(currPane);
                    dynamicControls.Add(currPane.Control);
                    currPane.Close();
                    dockMgr.ControlPanes.Remove(currPane);
                    MainForm.GetMainForm().RemoveDynamicPane(currPane, false);
                    // Clearing Control keeps the control alive so it can be attached to the
                    // recreated pane.
                    currPane.Control = null; // Don't let it get disposed
                }
            }
            LoadFromBinaryFixed(dockMgr, stream);
            for (int i = 0; i < dynamicControls.Count; i++)
            {
                DockableControlPane oldDPane = dynamicPanes[i];
                DockableControlPane newDPane = MainForm.GetMainForm().AddDynamicPane(dynamicControls[i], oldDPane.Key);
                if (dynamicControls[i] is SweepLoopTestVectorsPane)
                {
                    SweepTestVectorTableManager.AddDynamicPane(newDPane);
                }
            }
        }

        /// <summary>
        /// After loading, the control of each pane marked as the selected tab gets Select called on
        /// it.
        /// </summary>
        public static void LoadFromBinaryFixed(UltraDockManager dockMgr, Stream stream)
        {
            dockMgr.LoadFromBinary(stream);
            foreach (DockableControlPane pane in dockMgr.ControlPanes)
            {
                if (pane.IsSelectedTab)
                {
                    pane.Control.Select();
                }
            }
        }

        /// <summary>
        /// Does nothing for an unpinned pane. For a pinned pane, the tab is selected and the main
        /// form is notified through OnSelectedPaneTab.
        /// </summary>
        public static void SelectTabFixed(DockableControlPane pane)
        {
            if (!pane.Pinned)
                return;

            pane.IsSelectedTab = true;

            // Activating the pane may cause the Document container to become visible (in the case of a selected tab), so delay activation until then.
            MainForm.GetMainForm().OnSelectedPaneTab();
        }

        #endregion

        // Default size of Sequence Editor main window when first launched
        private static readonly Size cDefaultMainFormSize = new Size(1024, 768);

        //  Default size of flyout windows for AutoHide windows
        public static readonly Size DefaultPaneFlyoutSize = new Size(400, 306);
    }
}
