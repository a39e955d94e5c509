/*
 * Builds and maintains the Infragistics toolbars and menus of the sequence editor, and handles its
 * keyboard shortcuts. The constructor loads one custom tool provider from each plugin dll in a
 * public TestStand folder and installs a key message filter. UpdateCustomToolInformationProviders
 * then compares the providers recorded in a loaded layout with the installed ones, removing and
 * re-adding tools and toolbars by key prefix. Layout save and load go through binary streams, with
 * temporary menu items deleted first. The hotkey helpers read modifier state directly, and
 * GetCommandsFromKey turns a tool key into TestStand commands, resolving GO from the active view.
 * The provider list and the main form's toolbars manager are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Utility;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using System.IO;
using System.Reflection;
using SeqEditQuickDrop;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.Interop.UI.Support;

namespace SeqEdit
{
    public partial class MenuManager
    {
        /// <summary>
        /// Mirrors the visibility of the SHOW_DOCUMENT_TOOLBARS toolbar. RefreshDocumentToolbars
        /// reassigns it, and it starts true until then.
        /// </summary>
        public bool ShowDocumentToolbars { get; set; } = true;

        // There's a single ICustomToolInformationProvider instance per plugin dll found in the CustomSeqEditToolModules folder.
        private List<ICustomToolInformationProvider> mToolInformationProviders = new List<ICustomToolInformationProvider>();

        /// <summary>
        /// MenuManager constructor
        /// </summary>
        public MenuManager()
        {
            // Plugin providers are loaded first. The resulting list is later read by
            // UpdateCustomToolInformationProviders and GetCustomToolInformationProviders.
            InitializeToolInformationProviders();
            // Creating these static instances reserves the hotkeys for the application
            sKeyDownMessageFilter = new KeyDownMessageFilter();
            // The filter stays registered until CleanupForExitApp removes it through the same
            // static reference.
            Application.AddMessageFilter(sKeyDownMessageFilter);
        }


        public void CleanupForExitApp()
        {
            // Removal needs the same instance that was added, so the field is cleared only
            // afterwards.
            Application.RemoveMessageFilter(sKeyDownMessageFilter);
            sKeyDownMessageFilter = null;

            // toolBarUpdateTimer will already be disabled if we are cleaning up the MenuManager for ExitApp. I put this check in
            // more for robustness when calling CleanupForExitApp in cases other than ExitApp (the routine is no longer only
            // called during ExitApp).
            toolBarUpdateTimerEnabledSavedVal = false;

            // The timer is turned off directly as well as having its saved state cleared, whether
            // or not it was already disabled.
            MainForm.GetMainForm().toolBarUpdateTimer.Enabled = false;

            DeleteTempMenuItems();
        }

        /// <summary>
        /// Shared by cleanup, layout save and layout load, so dynamic and entry-point menu items
        /// are never left behind or written into a saved layout.
        /// </summary>
        private void DeleteTempMenuItems()
        {
            // Painting is suppressed for both deletions together rather than after each removed
            // item.
            using (new DisablePaintWhileUpdating())
            {
                DeleteAllDynamicMenuItems();
                DeleteAllEntryPointMenuItems();
            }
        }

        #region Adding tools

        /// <summary>
        /// Adds the menu tools, popup menu items and toolbars to the toolbars manager
        /// </summary>
        internal static void AddToolbarItems(UltraToolbarsManager toolbarsManager, IList<TSMenuCategoryInfo> menuCategoryItemInfos, IList<TSPopupMenuInfo> popupMenuInfos, IList<TSToolbarInfo> toolbarInfos, bool areCustomTools)
        {
            // Order matters: popup menus and toolbars add their instances by key, so the shared
            // tools must exist in the manager first.
            AddMenuTools(toolbarsManager, menuCategoryItemInfos, areCustomTools);
            AddPopupMenuTools(toolbarsManager, popupMenuInfos);
            AddToolbarTools(toolbarsManager, toolbarInfos);
        }

        /// <summary>
        /// Adds a tool for each menu item of each category
        /// </summary>
        internal static void AddMenuTools(UltraToolbarsManager toolbarsManager, IList<TSMenuCategoryInfo> menuCategoryItemInfos, bool areCustomTools)
        {
            // Every item of every category becomes one tool, with its category passed along; an
            // empty list adds nothing.
            foreach (TSMenuCategoryInfo categoryInfo in menuCategoryItemInfos)
            {
                foreach (TSMenuItemInfo menuItemInfo in categoryInfo.mMenuItems)
                    AddNewTool(toolbarsManager, categoryInfo.mCategory, menuItemInfo, areCustomTools);
            }
        }

        /// <summary>
        /// Adds the item instances to their popup menus
        /// </summary>
        internal static void AddPopupMenuTools(UltraToolbarsManager toolbarsManager, IList<TSPopupMenuInfo> popupMenuInfos)
        {
            foreach (TSPopupMenuInfo popupMenuInfo in popupMenuInfos)
            {
                // The key must name a tool that is a PopupMenuTool; the cast throws if it names
                // another tool type.
                PopupMenuTool popupMenu = (PopupMenuTool)toolbarsManager.Tools[popupMenuInfo.mKey];
                foreach (TSPopupMenuItemInstanceInfo instanceInfo in popupMenuInfo.mMenuItems)
                {
                    // AddTool places an instance of a shared tool by key, so the same key can
                    // appear in several menus and toolbars.
                    ToolBase tool = popupMenu.Tools.AddTool(instanceInfo.mKey);
                    // Only a true flag is written; a false flag leaves the instance setting as it
                    // was created.
                    if (instanceInfo.mIsFirstInGroup)
                        tool.InstanceProps.IsFirstInGroup = true;
                }
            }
        }

        /// <summary>
        /// Creates the toolbars and adds their tool instances
        /// </summary>
        internal static void AddToolbarTools(UltraToolbarsManager toolbarsManager, IList<TSToolbarInfo> toolbarInfos)
        {
            foreach (TSToolbarInfo toolbarInfo in toolbarInfos)
            {
                UltraToolbar toolbar = new UltraToolbar(toolbarInfo.mKey);
                // A null text means the toolbar's caption is simply its key.
                if (toolbarInfo.mTextIfDifferentFromKey != null)
                    toolbar.Text = toolbarInfo.mTextIfDifferentFromKey;
                else
                    toolbar.Text = toolbarInfo.mKey;
                toolbarsManager.Toolbars.Add(toolbar);

                // Instances are appended in list order, with group separators taken from
                // mIsFirstInGroup as for popup menus.
                foreach (TSToolbarItemInstanceInfo instanceInfo in toolbarInfo.mTools)
                {
                    ToolBase tool = toolbar.Tools.AddTool(instanceInfo.mKey);
                    if (instanceInfo.mIsFirstInGroup)
                        tool.InstanceProps.IsFirstInGroup = true;
                }
            }
        }

        #endregion

        #region Custom tool information providers

        /// <summary>
        /// Brings the tools of the custom tool information providers in line with the loaded layout
        /// </summary>
        /// <param name="layoutCustomToolInformationProviders">The providers recorded in the layout</param>
        /// <returns>True if tools or toolbars were removed or added</returns>
        internal bool UpdateCustomToolInformationProviders(List<CustomToolInformationProviderInfo> layoutCustomToolInformationProviders)
        {
            // Set once any provider has tools removed or added, even if no existing tool actually
            // matched its prefix.
            bool toolsChanged = false;
            HashSet<string> keyPrefixes = new HashSet<string>();

            // Prefixes from the layout and from installed providers are merged into one set so
            // each provider is handled once; layout entries with a null or empty prefix are
            // ignored.
            foreach (CustomToolInformationProviderInfo layoutProviderInfo in layoutCustomToolInformationProviders)
            {
                if (!string.IsNullOrEmpty(layoutProviderInfo.KeyPrefix) && !keyPrefixes.Contains(layoutProviderInfo.KeyPrefix))
                    keyPrefixes.Add(layoutProviderInfo.KeyPrefix);
            }

            foreach (ICustomToolInformationProvider provider in mToolInformationProviders)
            {
                if (!keyPrefixes.Contains(provider.KeyPrefix))
                    keyPrefixes.Add(provider.KeyPrefix);
            }

            // Example: with layout {A v1, B v1} and installed {A v2, C v1}, A differs in version
            // so its tools are removed and re-added. B is only in the layout, so its tools are
            // removed. C is only installed, so tools with its prefix are removed and fresh ones
            // added. A prefix in both with equal versions keeps its loaded tools.
            foreach (string currentKeyPrefix in keyPrefixes)
            {
                CustomToolInformationProviderInfo layoutProviderInfo = layoutCustomToolInformationProviders.Find(x => x.KeyPrefix == currentKeyPrefix);
                ICustomToolInformationProvider installedProvider = mToolInformationProviders.Find(x => x.KeyPrefix == currentKeyPrefix);
                bool isInstalled = installedProvider != null;
                bool isInLayout = layoutProviderInfo != null;
                bool removeTools = false;
                bool addTools = false;

                if (isInLayout && isInstalled)
                {
                    // A version mismatch is the only trigger for rebuilding a provider known to
                    // both the layout and the installation.
                    if (layoutProviderInfo.Version != installedProvider.Version)
                        addTools = removeTools = true;
                }
                else if (isInLayout)
                {
                    // The plugin is no longer installed, so its tools from the layout are dropped;
                    // installedProvider is null here, which is why nothing is added.
                    removeTools = true;
                }
                else
                {
                    // Reached only for an installed provider absent from the layout, since every
                    // prefix came from one of the two lists.
                    addTools = removeTools = true;
                }

                UltraToolbarsManager toolbarsMgr = MainForm.GetMainForm().toolbarsMgr;
                using (new DisablePaintWhileUpdating())
                {
                    // Removal by prefix runs before adding, so the add starts from a manager
                    // holding no tools or toolbars with this prefix.
                    if (removeTools)
                    {
                        RemoveCustomTools(toolbarsMgr, currentKeyPrefix);
                        RemoveCustomToolbars(toolbarsMgr, currentKeyPrefix);
                        toolsChanged = true;
                    }
                    if (addTools)
                    {
                        // Shared tools and toolbars are created before menu and toolbar items,
                        // because those two steps skip any item whose tool or owner does not exist
                        // yet.
                        AddCustomTools(toolbarsMgr, installedProvider);
                        AddCustomToolbars(toolbarsMgr, installedProvider);
                        AddCustomMenuItems(toolbarsMgr, installedProvider);
                        AddCustomToolbarItems(toolbarsMgr, installedProvider);
                        toolsChanged = true;
                    }
                    // Runs for every installed provider, changed or not, so tools kept from the
                    // layout get their Tag refreshed from the current provider.
                    if (isInstalled)
                        UpdateCustomTools(toolbarsMgr, installedProvider);
                }
            }
            return toolsChanged;
        }

        /// <summary>
        /// Gets the key prefix and version of each installed custom tool information provider
        /// </summary>
        internal List<CustomToolInformationProviderInfo> GetCustomToolInformationProviders()
        {
            // Each entry pairs a key prefix with a version, the same data
            // UpdateCustomToolInformationProviders compares against a layout. The list is empty if
            // no plugin loaded.
            List<CustomToolInformationProviderInfo> providerInfos = new List<CustomToolInformationProviderInfo>();
            foreach (ICustomToolInformationProvider provider in mToolInformationProviders)
                providerInfos.Add(new CustomToolInformationProviderInfo(provider.KeyPrefix, provider.Version));
            return providerInfos;
        }

        /// <summary>
        /// Loads the custom tool information providers from the plugin dlls
        /// </summary>
        private void InitializeToolInformationProviders()
        {
            // Plugins live in CustomSeqEditToolModules under the TestStand public directory; if
            // that folder is missing, no providers are loaded.
            string modulesDirectory = Path.Combine(MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TestStandPath_TestStandPublic), "CustomSeqEditToolModules");
            if (Directory.Exists(modulesDirectory))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(modulesDirectory);
                // Only dlls directly in the folder are scanned, not subfolders.
                foreach (FileInfo moduleFile in directoryInfo.GetFiles("*.dll"))
                {
                    string moduleName = Path.GetFileNameWithoutExtension(moduleFile.FullName);
                    string providerTypeName = string.Empty;
                    // The type name is the file name minus its last dotted segment. For
                    // Alpha.Beta.dll the module name is Alpha.Beta and the type is
                    // Alpha.CustomToolInformationProvider; for Tools.dll, which has no dot, the
                    // type is just .CustomToolInformationProvider.
                    int lastDotIndex = moduleName.LastIndexOf('.');
                    if (lastDotIndex > 0)
                        providerTypeName = moduleName.Substring(0, lastDotIndex);
                    providerTypeName += ".CustomToolInformationProvider";

                    try
                    {
                        Assembly moduleAssembly = Assembly.LoadFrom(moduleFile.FullName);
                        IEngine engine = MainForm.GetTSEngine();
                        // The type is looked up case-sensitively and built through a public
                        // constructor taking the engine; CreateInstance returns null if the
                        // assembly has no such type.
                        object providerInstance = moduleAssembly.CreateInstance(providerTypeName, false, BindingFlags.Instance | BindingFlags.Public, null, new object[] { engine }, null, null);
                        // A type that does not implement the interface gives null here and is
                        // skipped, just like a missing type.
                        ICustomToolInformationProvider provider = providerInstance as ICustomToolInformationProvider;
                        if (provider != null)
                            mToolInformationProviders.Add(provider);
                    }
                    catch (Exception)
                    {
                        // Modules that can't be loaded are skipped
                    }
                }
            }
        }

        private void RemoveCustomTools(UltraToolbarsManager toolbarsMgr, string customToolKeyPrefix)
        {
            // Iterates backwards so removing an item does not shift the indices still to be
            // visited.
            for (int i = toolbarsMgr.Tools.Count - 1; i >= 0; i--)
            {
                ToolBase tool = toolbarsMgr.Tools[i];
                // Matching is a case-sensitive ordinal prefix test on the tool key.
                if (tool.Key.StartsWith(customToolKeyPrefix, StringComparison.Ordinal))
                    toolbarsMgr.Tools.Remove(tool);
            }
        }

        private void RemoveCustomToolbars(UltraToolbarsManager toolbarsMgr, string customToolKeyPrefix)
        {
            for (int i = toolbarsMgr.Toolbars.Count - 1; i >= 0; i--)
            {
                UltraToolbar toolbar = toolbarsMgr.Toolbars[i];
                // Toolbars are matched with the same ordinal prefix rule as tools.
                if (toolbar.Key.StartsWith(customToolKeyPrefix, StringComparison.Ordinal))
                    toolbarsMgr.Toolbars.Remove(toolbar);
            }
        }

        private void AddCustomTools(UltraToolbarsManager toolbarsMgr, ICustomToolInformationProvider provider)
        {
            // Provider tools go through the same path as built-in menu tools, flagged as custom.
            List<TSMenuCategoryInfo> menuCategoryInfos = provider.GetTools();
            AddMenuTools(toolbarsMgr, menuCategoryInfos, true);
        }

        private void UpdateCustomTools(UltraToolbarsManager toolbarsMgr, ICustomToolInformationProvider provider)
        {
            // All categories are flattened into one list so tools are matched by key regardless of
            // category.
            List<TSMenuItemInfo> menuItemInfos = provider.GetTools().SelectMany(x => x.mMenuItems).ToList();
            foreach (ToolBase toolBase in toolbarsMgr.Tools)
            {
                if (toolBase.Key.StartsWith(provider.KeyPrefix, StringComparison.Ordinal))
                {
                    TSMenuItemInfo menuItemInfo = menuItemInfos.Find(x => x.mKey == toolBase.Key);
                    // A tool with the prefix but no matching item from the provider keeps its
                    // current Tag.
                    if (menuItemInfo != null)
                        toolBase.SharedProps.Tag = menuItemInfo.mCustomTool;
                }
            }
        }

        private void AddCustomToolbars(UltraToolbarsManager toolbarsMgr, ICustomToolInformationProvider provider)
        {
            List<ICustomToolbarInfo> toolbarInfos = provider.GetToolbars();
            foreach (ICustomToolbarInfo toolbarInfo in toolbarInfos)
            {
                // The caption is the key itself, and placement comes from the provider's default
                // docked row and column.
                UltraToolbar toolbar = toolbarsMgr.Toolbars.AddToolbar(toolbarInfo.Key);
                toolbar.Text = toolbarInfo.Key;
                toolbar.DockedRow = toolbarInfo.DefaultDockedRow;
                toolbar.DockedColumn = toolbarInfo.DefaultDockedColumn;
            }
        }

        private void AddCustomMenuItems(UltraToolbarsManager toolbarsMgr, ICustomToolInformationProvider provider)
        {
            List<ICustomToolItemInfo> menuItemInfos = provider.GetMenuItems();
            foreach (ICustomToolItemInfo menuItemInfo in menuItemInfos)
            {
                // Both the owning menu and the shared tool must already exist; items naming a
                // missing one are skipped without error.
                if (toolbarsMgr.Tools.Exists(menuItemInfo.OwnerKey) && toolbarsMgr.Tools.Exists(menuItemInfo.Key))
                {
                    // An owner key naming a tool that is not a popup menu yields null, and the
                    // item is skipped.
                    PopupMenuTool ownerMenu = toolbarsMgr.Tools[menuItemInfo.OwnerKey] as PopupMenuTool;
                    if (ownerMenu != null)
                        AddCustomToolToCollection(ownerMenu.Tools, menuItemInfo);
                }
            }
        }

        private void AddCustomToolbarItems(UltraToolbarsManager toolbarsMgr, ICustomToolInformationProvider provider)
        {
            List<ICustomToolItemInfo> toolbarItemInfos = provider.GetToolbarItems();
            foreach (ICustomToolItemInfo toolbarItemInfo in toolbarItemInfos)
            {
                // The owner must be an existing toolbar and the item a shared tool already in the
                // manager; otherwise the item is dropped.
                if (toolbarsMgr.Toolbars.Exists(toolbarItemInfo.OwnerKey) && toolbarsMgr.Tools.Exists(toolbarItemInfo.Key))
                {
                    UltraToolbar ownerToolbar = toolbarsMgr.Toolbars[toolbarItemInfo.OwnerKey];
                    AddCustomToolToCollection(ownerToolbar.Tools, toolbarItemInfo);
                }
            }
        }

        private void AddCustomToolToCollection(ToolsCollection toolsCollection, ICustomToolItemInfo customToolItemInfo)
        {
            // -1 means no position was found, which falls through to appending.
            int insertionIndex = -1;
            // A key already in the collection is left as is, so repeated calls never add a second
            // instance.
            if (!toolsCollection.Exists(customToolItemInfo.Key))
            {
                ToolBase tool;
                if (toolsCollection.Exists(customToolItemInfo.RelativeItemKey))
                {
                    int relativeItemIndex = toolsCollection.IndexOf(customToolItemInfo.RelativeItemKey);
                    // Right places the tool after its relative item, any other position before it.
                    // With the relative item at index 2, Right gives 3 and Left gives 2.
                    insertionIndex = relativeItemIndex + (customToolItemInfo.Position == ToolPosition.Right ? 1 : 0);
                }

                // The check keeps the index within 0..Count, where Count inserts at the end; a
                // missing relative item leaves -1 and the tool is appended.
                if (insertionIndex >= 0 && insertionIndex <= toolsCollection.Count)
                    tool = toolsCollection.InsertTool(insertionIndex, customToolItemInfo.Key);
                else
                    tool = toolsCollection.AddTool(customToolItemInfo.Key);

                // Here the group flag is always assigned from the item info, whether true or
                // false.
                tool.InstanceProps.IsFirstInGroup = customToolItemInfo.IsFirstInGroup;
            }
        }

        #endregion

        #region Save/Load Toolbar lists in global.layout

        /// <summary>
        /// Saves out information about the global toolbar layout to the specified stream
        /// </summary>
        /// <param name="destStream">The stream to save info to</param>
        public void SaveGlobalToolbarLayoutToStream(Stream destStream)
        {
            // Delete any temporary items we've added in MainForm.OnDeactivate
            DeleteTempMenuItems();

            // Infragistics has a strange tendency to mysteriously save out garbage Tag values, so they are removed
            // remove all Tag values
            foreach (ToolBase currItem in MainForm.GetMainForm().toolbarsMgr.Tools)
            {
                // The Tag of every instance and of the tool itself is cleared, so no Tag value
                // reaches the stream.
                foreach (ToolBase currInstanceItem in currItem.SharedProps.ToolInstances)
                    currInstanceItem.Tag = null;
                currItem.Tag = null;
            }

            // Saving comes after the deletions and Tag clearing above, so the layout holds neither
            // temporary items nor Tags.
            MainForm.GetMainForm().toolbarsMgr.SaveAsBinary(destStream, true);
        }

        /// <summary>
        /// Loads information about the global toolbar layout from the specified stream
        /// </summary>
        /// <param name="srcStream">The stream to load from</param>
        public void LoadGlobalToolbarLayoutFromStream(Stream srcStream)
        {
            // Temporary items are removed before loading so they do not remain alongside the
            // loaded tools.
            DeleteTempMenuItems();
            MainForm.GetMainForm().toolbarsMgr.LoadFromBinary(srcStream);
        }

        /// <summary>
        /// Updates the tools, localizes the toolbar names and sets the customizer captions after a layout is loaded
        /// </summary>
        public void RefreshToolbarsAfterLoading()
        {
            UltraToolbarsManager toolbarsMgr = MainForm.GetMainForm().toolbarsMgr;
            // Tool states are updated first, before captions and toolbar texts are reapplied.
            UpdateTools_All();

            foreach (UltraToolbar toolbar in toolbarsMgr.Toolbars)
            {
                bool found;
                // The toolbar key is looked up in the SEQEDIT_TOOLBARS strings; the text is
                // replaced only when a string is found and it differs from the current one.
                string localizedText = MainForm.RString("SEQEDIT_TOOLBARS", toolbar.Key, out found);
                if (found && localizedText != toolbar.Text)
                    toolbar.Text = localizedText;
            }

            // Customizer captions for these tools are reset from the string table after each load;
            // several use a separate _CUSTOMIZER string rather than the menu text.
            toolbarsMgr.Tools["GO"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "GO");
            toolbarsMgr.Tools["RUN_FIRST_EXE_ENTRYPT"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "RUN_FIRST_EXE_ENTRYPT");
            toolbarsMgr.Tools["RUN_SECOND_EXE_ENTRYPT"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "RUN_SECOND_EXE_ENTRYPT");
            toolbarsMgr.Tools["SEQFILE_VIEW_MENU"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "SEQFILE_VIEW_MENU_CUSTOMIZER");
            toolbarsMgr.Tools["EXECUTION_VIEW_MENU"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "EXECUTION_VIEW_MENU_CUSTOMIZER");
            toolbarsMgr.Tools["CommandKind_LockUnlock"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "CommandKind_LockUnlock_CUSTOMIZER");
            ((StateButtonTool)toolbarsMgr.Tools["LOCK_UI_CONFIG"]).Checked = MainForm.GetMainForm().mLayoutManager.mPersistedSettings.mLockUIConfig;

            // ShowDocumentToolbars is recomputed because the loaded layout may have changed the
            // visibility of the SHOW_DOCUMENT_TOOLBARS toolbar.
            RefreshDocumentToolbars();
        }

        /// <summary>
        /// Updates whether documents show their toolbars and refreshes the views
        /// </summary>
        public void RefreshDocumentToolbars()
        {
            // The toolbar works as a flag: its visibility decides whether documents show their own
            // toolbars, and every view is refreshed with DocumentToolbars to apply it.
            ShowDocumentToolbars = MainForm.GetMainForm().toolbarsMgr.Toolbars["SHOW_DOCUMENT_TOOLBARS"].Visible;
            MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.DocumentToolbars);
        }

        #endregion

        #region Hotkeys

        /// <summary>
        /// Checks if a shortcut is used already
        /// </summary>
        /// <param name="toolbarsMgr">Infragistics Toolbars Manager</param>
        /// <param name="shortcut">The shortcut to check to see if it is in use</param>
        /// <returns>True if the shortcut is in use</returns>
        static bool ShortcutInUse(UltraToolbarsManager toolbarsMgr, Shortcut shortcut)
        {
            ToolsCollectionBase tools = toolbarsMgr.Tools;
            // Two passes: the first over the manager's own tools, the second over MergedTools, so
            // a shortcut claimed by a merged tool also counts.
            for (int i = 0; i < 2; i++)
            {
                foreach (ToolBase currTool in tools)
                {
                    // Tools without an underlying tool are skipped; only the resolved shortcut is
                    // compared.
                    if (currTool.UnderlyingTool != null && currTool.UnderlyingTool.ShortcutResolved == shortcut)
                        return true;
                }
                tools = toolbarsMgr.MergedTools;
            }
            return false;
        }


        /// <summary>
        /// Check for special key combinations, like Ctrl+F4, Ctrl+Up, etc, and process appropriately.
        /// Note: this is not the hotkeys processing that is the Infragistics toolbars manager.
        /// </summary>
        /// <param name="keyVal"></param>
        /// <returns>True if a special keyboard is processed, false otherwise.</returns>
        public static bool CheckForSpecialHotkeys(int keyVal)
        {
            // We can't use the Control.ModifierKeys property, because it makes a call to MsgWaitForMultipleObjectsEx,
            // which causes re-entrancy while a message is being filtered. The key states are read directly instead.
            bool control = ((Win32.GetKeyState((int)Keys.ControlKey) & 0x8000) != 0);
            // GetKeyState sets the high bit (0x8000) while a key is down, so each flag means that
            // modifier is held right now.
            bool shift = ((Win32.GetKeyState((int)Keys.ShiftKey) & 0x8000) != 0);
            bool alt = ((Win32.GetKeyState((int)Keys.Menu) & 0x8000) != 0);
            bool processedKey = false;

            // NavigateBack is alt-leftArrow and NavigateForward is alt-rightArrow
            if (!control && !shift && alt && ((keyVal == (int)Keys.Left) || (keyVal == (int)Keys.Right)))
            {
                processedKey = true;
                // Alt+Left goes back through the document's history and Alt+Right goes forward.
                bool navigateBackward = (keyVal == (int)Keys.Left);

                if (MainForm.GetMainForm().ActiveMdiChild is DocumentBase)
                {
                    DocumentBase currDoc = (DocumentBase)MainForm.GetMainForm().ActiveMdiChild;
                    // Navigates only if the history in the chosen direction is non-empty.
                    if (currDoc.GetHistoryList(navigateBackward).Count > 0)
                    {
                        currDoc.NavigateHistory(navigateBackward);
                    }
                    // Make sure we are not an editable control with focus, since editable controls
                    // like SeqGridView will ignore NavigateHistory if there is focus.
                    else if (MiscUtil.GetDeepestActiveControlWithType<ReportView>() == null)
                    {
                        // With nothing to navigate and no ReportView holding focus, the key is
                        // reported unprocessed so other handling can see it. When the active
                        // window is not a document at all, the key still counts as processed.
                        processedKey = false;
                    }
                }
            }
            // Close the active document window with Control-F4
            else if (control && !shift && !alt && keyVal == (int)Keys.F4
                        && !ShortcutInUse(MainForm.GetMainForm().toolbarsMgr, Shortcut.CtrlF4))
            {
                // Ctrl+F4 is handled here only if no tool has claimed it as a shortcut, and it
                // counts as processed even with no open document.
                processedKey = true;
                if (MainForm.GetMainForm().ActiveMdiChild != null)
                    MainForm.GetMainForm().ActiveMdiChild.Close();
            }
            else if (control && !shift && !alt && keyVal == (int)Keys.Space)
            {
                processedKey = true;
                // Ctrl+Space is left alone only while a TSExprTextBox is being edited; in every
                // other case it is consumed, whether or not quick drop opens.
                bool isEditingValue = false;

                var activeControl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
                if (activeControl != null)
                    isEditingValue = activeControl is TSExprTextBox;

                if (isEditingValue == true)
                    processedKey = false;

                // Quick drop needs a visible, focusable main form with a sequence file document
                // active, and the file must accept editing through PrepareToEdit(false).
                MainForm currMainForm = MainForm.GetMainForm();
                //Only do this if the main for is visible, and we can focus it on to the top.
                if ((currMainForm.Visible == true) && (currMainForm.CanFocus == true)
                    && isEditingValue == false && (currMainForm.ActiveMdiChild != null )
                    && currMainForm.ActiveMdiChild is SequenceFileDocument)
                {
                    var formSeqDoc = (SequenceFileDocument)MainForm.GetMainForm().ActiveMdiChild;

                    if (formSeqDoc.FileHolder.PrepareToEdit(false))
                    {

                        // CTRL+SPACE, launch the quick drop.
                        SeqEditQuickDrop.QuickDrop quickDrop = new QuickDrop();
                        quickDrop.LaunchQuickDrop();
                    }
                }
            }

            return processedKey;
        }

        /// <summary>
        /// Checks if a key is a valid shortcut key
        /// </summary>
        /// <returns>True/false</returns>
        public static bool IsValidShortcutKey(int keyVal)
        {
            // Modifiers are read as in CheckForSpecialHotkeys. Accepted: no modifier or Shift with
            // Insert, Delete or F1-F24. Ctrl with those keys or with digits, keypad digits and
            // A-Z. Alt with Backspace, digits, keypad digits or F-keys. Ctrl+Shift with digits,
            // keypad digits, letters or F-keys. Ctrl+Shift+Insert and any three-modifier
            // combination are rejected.
            bool control = ((Win32.GetKeyState((int)Keys.ControlKey) & 0x8000) != 0);
            bool shift = ((Win32.GetKeyState((int)Keys.ShiftKey) & 0x8000) != 0);
            bool alt = ((Win32.GetKeyState((int)Keys.Menu) & 0x8000) != 0);

            if (!control && !shift && !alt && (keyVal == (int)Keys.Insert || keyVal == (int)Keys.Delete || (keyVal >= (int)Keys.F1 && keyVal <= (int)Keys.F24)))
                return true;
            else if (!control && shift && !alt && (keyVal == (int)Keys.Insert || keyVal == (int)Keys.Delete || (keyVal >= (int)Keys.F1 && keyVal <= (int)Keys.F24)))
                return true;
            else if (control && !shift && !alt && (keyVal == (int)Keys.Insert || keyVal == (int)Keys.Delete
                || (keyVal >= (int)Keys.D0 && keyVal <= (int)Keys.D9)
                || (keyVal >= (int)Keys.NumPad0 && keyVal <= (int)Keys.NumPad9)
                || (keyVal >= (int)Keys.A && keyVal <= (int)Keys.Z)
                || (keyVal >= (int)Keys.F1 && keyVal <= (int)Keys.F24)))
                return true;
            else if (!control && !shift && alt && (keyVal == (int)Keys.Back || (keyVal >= (int)Keys.D0 && keyVal <= (int)Keys.D9)
                || (keyVal >= (int)Keys.NumPad0 && keyVal <= (int)Keys.NumPad9)
                || (keyVal >= (int)Keys.F1 && keyVal <= (int)Keys.F24)))
                return true;
            else if (control && shift && !alt && ((keyVal >= (int)Keys.D0 && keyVal <= (int)Keys.D9)
                || (keyVal >= (int)Keys.NumPad0 && keyVal <= (int)Keys.NumPad9)
                || (keyVal >= (int)Keys.A && keyVal <= (int)Keys.Z)
                || (keyVal >= (int)Keys.F1 && keyVal <= (int)Keys.F24)))
                return true;
            // Any other key and modifier mix, such as Shift+A, is not a valid shortcut.
            return false;
        }
        #endregion

        #region GetCommandsFromKey
        public Commands GetCommandsFromKey(string key)
        {
            object newShortcut;
            // Convenience overload that discards the shortcut.
            return GetCommandsFromKey(key, out newShortcut);
        }

        public Commands GetCommandsFromKey(string key, out object newShortcut)
        {
            Commands commands = null;
            newShortcut = null;
            // A key that exactly names a CommandKinds member gives a command set of that kind for
            // the active view manager; the name match is case-sensitive.
            if (Enum.IsDefined(typeof(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds), key))
            {
                NationalInstruments.TestStand.Interop.UI.Support.CommandKinds commandID =
                    (NationalInstruments.TestStand.Interop.UI.Support.CommandKinds)Enum.Parse(typeof(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds), key);
                int insertionIndex = 0;
                commands = MainForm.GetMainForm().mApplicationManager.NewCommands();
                // The insertion index returned here is not used.
                commands.InsertKind(commandID, MainForm.GetMainForm().GetActiveManager(), -1, "", "", out insertionIndex);
            }

            else if (key == "GO")
            {
                // GO has no command of its own and is resolved from the active view, returning the
                // redirected commands together with the shortcut of the tool they stand for.
                object viewMgr = MainForm.GetMainForm().GetActiveManager();
                if ((viewMgr is AxExecutionViewMgr) && ((viewMgr as AxExecutionViewMgr).Execution != null))
                {
                    AxExecutionViewMgr execViewMgr = (AxExecutionViewMgr)viewMgr;
                    // Only the paused, paused-waiting-for-user and called-process-completed states
                    // map to a command; any other run state leaves both commands and newShortcut
                    // null.
                    switch (execViewMgr.RunState)
                    {
                        case ExecutionRunStates.ExecutionRunStates_Paused:
                        case ExecutionRunStates.ExecutionRunStates_PausedWaitingForUser:
                            // The redirected key is passed back through this method by name, so it
                            // builds its commands like any command kind key.
                            commands = GetCommandsFromKey("CommandKind_Resume");
                            newShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["CommandKind_Resume"].ShortcutResolved;
                            break;
                        case ExecutionRunStates.ExecutionRunStates_CalledProcessCompleted:
                            commands = GetCommandsFromKey("CommandKind_Restart");
                            newShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["CommandKind_Restart"].ShortcutResolved;
                            break;
                    }
                }
                else if (viewMgr is AxSequenceFileViewMgr)
                {
                    commands = GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");
                    newShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["RUN_FIRST_EXE_ENTRYPT"].ShortcutResolved;
                    // If the entry-point command set is empty, GO falls back to running the
                    // current sequence with that tool's shortcut.
                    if (commands.Count == 0)
                    {
                        commands = GetCommandsFromKey("CommandKind_RunCurrentSequence");
                        newShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["CommandKind_RunCurrentSequence"].ShortcutResolved;
                    }
                }
                else
                {
                    // Any other manager, including an execution view with no execution, runs the
                    // current sequence.
                    commands = GetCommandsFromKey("CommandKind_RunCurrentSequence");
                    newShortcut = MainForm.GetMainForm().toolbarsMgr.Tools["CommandKind_RunCurrentSequence"].ShortcutResolved;
                }
            }
            // Null for keys that are neither a command kind nor GO.
            return commands;
        }

        #endregion

        #region Update Tools
        /// <summary>
        /// Function to update the state of the tools
        /// </summary>
        public void UpdateTools_AllVisible()
        {
            // The variants below all funnel into Internal_UpdateTools and differ only in the
            // collection passed, the two flags, and whether entry-point items are deleted first.
            Internal_UpdateTools(MainForm.GetMainForm().toolbarsMgr.Tools, true, false);
        }

        /// <summary>
        /// Function to update the state of the tools with software hotkys
        /// </summary>
        public void UpdateTools_AllWithShortcutKey()
        {
            using (new DisablePaintWhileUpdating()) // Disable WM_PAINT messages while updating the toolbars manager
            {
                // Entry-point menu items are deleted before the update, under the same paint
                // suppression.
                DeleteAllEntryPointMenuItems();
                Internal_UpdateTools(MainForm.GetMainForm().toolbarsMgr.Tools, false, true);
            }
        }

        /// <summary>
        /// Function to update the state of the tools
        /// </summary>
        public void UpdateTools_All()
        {
            Internal_UpdateTools(MainForm.GetMainForm().toolbarsMgr.Tools, false, false);
        }

        /// <summary>
        /// Function to update the state of the tools of the specific menu 
        /// </summary>
        public void UpdateTools_ThisMenu(PopupMenuTool currMenu)
        {
            // Limits the update to the given popup menu's own tool instances.
            Internal_UpdateTools(currMenu.Tools, false, false);
        }

        private bool HasToolInstanceShowing(ToolBase tool)
        {
            // True as soon as any instance sits on a toolbar; instances that are only in menus do
            // not count, and a tool with no instances gives false.
            foreach (ToolBase instance in tool.SharedProps.ToolInstances)
                if (instance.OwnerIsToolbar)
                    return true;
            return false;
        }
        #endregion
    }
}
