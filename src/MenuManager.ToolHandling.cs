/*
 * Describes menus, toolbars and custom tools as data holders, and handles tool clicks, menu
 * drop-downs and key presses for the editor's toolbars manager. When a menu opens,
 * HandleBeforeToolDropdown pauses the toolbar update timer and refreshes that menu once per
 * drop-down session. For four menus it also rebuilds command-driven items:
 * RecreateDynamicMenuItems deletes the old items, then AddDynamicMenuItemsToMenu recurses through
 * the command collections to add new ones. HandleToolClick sends a click to a custom tool, a
 * TestStand command or the call-graph display, in that order. DisablePaintWhileUpdating batches
 * toolbars manager changes through one static nesting counter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public partial class MenuManager
    {
        /// <summary>
        /// Describes one tool to create. Every constructor chains to the first, which sets every
        /// field except mCustomTool, mMenuDisplayStyleIsToolImage and mDropDownArrowStyle; the
        /// overloads fill those in afterwards.
        /// </summary>
        public class TSMenuItemInfo
        {
            public string mKey;
            public Type mType;
            public Shortcut mShortcut;
            /// <summary>
            /// Set only through the first constructor; every other overload passes null.
            /// </summary>
            public string mCaptionIfDifferentFromKey;
            public string mNormalImageIconPath;
            public string mPressedImageIconPath;
            public bool mVisible;
            /// <summary>
            /// Holds whichever custom tool interface the constructor received (button, combo box,
            /// list or popup menu); it stays null for the first constructor.
            /// </summary>
            public object mCustomTool;
            public bool mMenuDisplayStyleIsToolImage;
            /// <summary>
            /// Stays Standard unless the popup menu constructor converts a different style.
            /// </summary>
            public DropDownArrowStyle mDropDownArrowStyle = DropDownArrowStyle.Standard;

            public TSMenuItemInfo(string key, Type type, Shortcut shortcut = Shortcut.None, string captionIfDifferentFromKey = null, string normalImageIconPath = null, string pressedImageIconPath = null, bool visible = true)
            {
                this.mKey = key;
                this.mType = type;
                this.mShortcut = shortcut;
                this.mCaptionIfDifferentFromKey = captionIfDifferentFromKey;
                this.mNormalImageIconPath = normalImageIconPath;
                this.mPressedImageIconPath = pressedImageIconPath;
                this.mVisible = visible;
            }

            /// <summary>
            /// The ToolType is mapped to an Infragistics tool class by ConvertToolTypeToType. The
            /// tool is visible, has no shortcut and has no separate caption.
            /// </summary>
            public TSMenuItemInfo(string key, ToolType toolType, string normalImageIconPath, string pressedImageIconPath, ICustomButtonTool customButtonTool, bool displayToolImageInMenuForStateButtonTool = false)
                : this(key, ConvertToolTypeToType(toolType), Shortcut.None, null, normalImageIconPath, pressedImageIconPath, true)
            {
                mCustomTool = customButtonTool;
                mMenuDisplayStyleIsToolImage = displayToolImageInMenuForStateButtonTool;
            }

            /// <summary>
            /// Same as the previous overload but keeps the given shortcut.
            /// </summary>
            public TSMenuItemInfo(string key, ToolType toolType, Shortcut shortcut, string normalImageIconPath, string pressedImageIconPath, ICustomButtonTool customButtonTool, bool displayToolImageInMenuForStateButtonTool = false)
                : this(key, ConvertToolTypeToType(toolType), shortcut, null, normalImageIconPath, pressedImageIconPath, true)
            {
                mCustomTool = customButtonTool;
                mMenuDisplayStyleIsToolImage = displayToolImageInMenuForStateButtonTool;
            }

            /// <summary>
            /// Combo box tools get no icons and are always visible.
            /// </summary>
            public TSMenuItemInfo(string key, Shortcut shortcut, ICustomComboBoxTool customComboboxTool)
                : this(key, typeof(ComboBoxTool), shortcut, null, null, null, true)
            {
                mCustomTool = customComboboxTool;
            }

            public TSMenuItemInfo(string key, ICustomComboBoxTool customComboboxTool)
                : this(key, Shortcut.None, customComboboxTool)
            {
            }

            /// <summary>
            /// List tools get no shortcut, icons or separate caption.
            /// </summary>
            public TSMenuItemInfo(string key, ICustomListTool customListTool)
                : this(key, typeof(ListTool), Shortcut.None, null, null, null, true)
            {
                mCustomTool = customListTool;
            }

            /// <summary>
            /// Popup menus take only a normal icon; the pressed icon is left null.
            /// </summary>
            public TSMenuItemInfo(string key, string normalImageIconPath, PopupMenuToolDropDownArrowStyle dropDownArrowStyle, ICustomToolBase customPopupMenuTool)
                : this(key, typeof(PopupMenuTool), Shortcut.None, null, normalImageIconPath, null, true)
            {
                mCustomTool = customPopupMenuTool;
                mDropDownArrowStyle = ConvertPopupMenuToolDropDownArrowStyle(dropDownArrowStyle);
            }

            /// <summary>
            /// Maps each interface arrow style to the Infragistics style of the same name; any
            /// unlisted value falls back to Standard.
            /// </summary>
            private static DropDownArrowStyle ConvertPopupMenuToolDropDownArrowStyle(PopupMenuToolDropDownArrowStyle popupMenuToolDropDownArrowStyle)
            {
                DropDownArrowStyle dropDownArrowStyle = DropDownArrowStyle.Standard;
                switch (popupMenuToolDropDownArrowStyle)
                {
                    case PopupMenuToolDropDownArrowStyle.None:
                        dropDownArrowStyle = DropDownArrowStyle.None;
                        break;
                    case PopupMenuToolDropDownArrowStyle.Segmented:
                        dropDownArrowStyle = DropDownArrowStyle.Segmented;
                        break;
                    case PopupMenuToolDropDownArrowStyle.SegmentedStateButton:
                        dropDownArrowStyle = DropDownArrowStyle.SegmentedStateButton;
                        break;
                    case PopupMenuToolDropDownArrowStyle.Standard:
                    default:
                        dropDownArrowStyle = DropDownArrowStyle.Standard;
                        break;
                }
                return dropDownArrowStyle;
            }

            /// <summary>
            /// Maps a ToolType to its Infragistics tool class, for example ToolType.StateButtonTool
            /// gives typeof(StateButtonTool); any value not listed becomes ButtonTool.
            /// </summary>
            private static Type ConvertToolTypeToType(ToolType toolType)
            {
                Type type = null;
                switch (toolType)
                {
                    case ToolType.ButtonTool:
                        type = typeof(ButtonTool);
                        break;
                    case ToolType.ComboBoxTool:
                        type = typeof(ComboBoxTool);
                        break;
                    case ToolType.ListTool:
                        type = typeof(ListTool);
                        break;
                    case ToolType.MdiWindowListTool:
                        type = typeof(MdiWindowListTool);
                        break;
                    case ToolType.PopupMenuTool:
                        type = typeof(PopupMenuTool);
                        break;
                    case ToolType.StateButtonTool:
                        type = typeof(StateButtonTool);
                        break;
                    default:
                        type = typeof(ButtonTool);
                        break;
                }
                return type;
            }
        };

        /// <summary>
        /// Groups item descriptions under a category name; the list passed in is stored as given.
        /// </summary>
        public class TSMenuCategoryInfo
        {
            public string mCategory;
            public System.Collections.Generic.List<TSMenuItemInfo> mMenuItems;
            public TSMenuCategoryInfo(string category, System.Collections.Generic.List<TSMenuItemInfo> menuItems)
            {
                this.mCategory = category;
                this.mMenuItems = menuItems;
            }
        };

        /// <summary>
        /// One appearance of an already defined tool (by key) in a popup menu; mIsFirstInGroup
        /// starts a new group at that item.
        /// </summary>
        internal class TSPopupMenuItemInstanceInfo
        {
            public string mKey;
            public bool mIsFirstInGroup;
            public TSPopupMenuItemInstanceInfo(string key, bool isFirstInGroup = false)
            {
                this.mKey = key;
                this.mIsFirstInGroup = isFirstInGroup;
            }
        }
        /// <summary>
        /// A popup menu key with the ordered tool instances it contains.
        /// </summary>
        internal class TSPopupMenuInfo
        {
            public string mKey;
            public System.Collections.Generic.List<TSPopupMenuItemInstanceInfo> mMenuItems;
            public TSPopupMenuInfo(string key, System.Collections.Generic.List<TSPopupMenuItemInstanceInfo> menuItems)
            {
                this.mKey = key;
                this.mMenuItems = menuItems;
            }
        };

        /// <summary>
        /// One appearance of a tool (by key) on a toolbar, optionally starting a new group.
        /// </summary>
        internal class TSToolbarItemInstanceInfo
        {
            public string mKey;
            public bool mIsFirstInGroup;
            public TSToolbarItemInstanceInfo(string key, bool isFirstInGroup = false)
            {
                this.mKey = key;
                this.mIsFirstInGroup = isFirstInGroup;
            }
        }

        /// <summary>
        /// A toolbar key, its ordered tool instances and optional display text, which is null
        /// unless given.
        /// </summary>
        internal class TSToolbarInfo
        {
            public string mKey;
            public System.Collections.Generic.List<TSToolbarItemInstanceInfo> mTools;
            public string mTextIfDifferentFromKey;
            public TSToolbarInfo(string key, System.Collections.Generic.List<TSToolbarItemInstanceInfo> tools, string textIfDifferentFromKey = null)
            {
                this.mKey = key;
                this.mTools = tools;
                this.mTextIfDifferentFromKey = textIfDifferentFromKey;
            }
        }

        /// <summary>
        /// Pairs a key prefix with an integer version; marked serializable so it can be stored with
        /// the standard serializers.
        /// </summary>
        [Serializable]    
        public class CustomToolInformationProviderInfo
        {
            public string KeyPrefix;
            public int Version;
            public CustomToolInformationProviderInfo(string keyPrefix, int version)
            {
                this.KeyPrefix = keyPrefix;
                this.Version = version;
            }
        };

        /// <summary>
        /// Used to workaround the fact that the toolbars manager is slow because it rebuilds the
        /// toolbars and menus every time any change is made to a control in it.  Enclose as many
        /// operations that change the toolbars or menus in using (new DisablePaintWhileUpdating())
        /// operations as possible to get the UI to update immediately.
        /// </summary>
        public sealed class DisablePaintWhileUpdating : IDisposable
        {
            /// <summary>
            /// Shared by every instance, so only the outermost of nested scopes calls BeginUpdate
            /// and EndUpdate. Example: two nested usings take the count 0→1 (BeginUpdate), 1→2,
            /// then on disposal 2→1 and 1→0 (EndUpdate). Each instance must be disposed exactly
            /// once, as a using block does.
            /// </summary>
            private static int mUpdatingCount = 0;

            public DisablePaintWhileUpdating()
            {
                if (mUpdatingCount == 0)
                {
                    MainForm.GetMainForm().toolbarsMgr.BeginUpdate();
                }
                mUpdatingCount++;
            }

            public void Dispose()
            {
                mUpdatingCount--;
                if (mUpdatingCount == 0)
                {
                    MainForm.GetMainForm().toolbarsMgr.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Sees keyboard messages before they are dispatched. It swallows special hotkeys, and on
        /// the first press of a valid shortcut key it refreshes the tools that have shortcut keys.
        /// </summary>
        private class KeyDownMessageFilter : IMessageFilter
        {
            /// <summary>
            /// Win32 key-release message ids; the key-press ids come from MainForm.
            /// </summary>
            private const int WM_KEYUP = 0x0101;
            private const int WM_SYSKEYUP = 0x0105;
            // The key last pressed, until a key is released.
            private int mKeyDown = -1;

            public bool PreFilterMessage(ref Message m)
            {
                // Releasing any key clears the remembered key, so the next press of the same key
                // is not taken for a repeat.
                if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
                    mKeyDown = -1;
                if (m.Msg == MainForm.WM_KEYDOWN || m.Msg == MainForm.WM_SYSKEYDOWN)
                {
                    // Don't process automatically repeating key press messages: the key was already down (bit 30,
                    // which Mono sets on every press) and is the one last pressed, with no key released since.
                    bool isRepeatingMessage = (((int)m.LParam & (1 << 30)) != 0) && (int)m.WParam == mKeyDown;
                    // Recorded only after the repeat test, because that test compares against the
                    // previous key.
                    mKeyDown = (int)m.WParam;
                    // Hotkeys are checked even on repeat messages. Returning true removes the
                    // message from dispatch.
                    if (CheckForSpecialHotkeys((int)m.WParam))
                    {
                        return true;
                    }
                    else if (!isRepeatingMessage && IsValidShortcutKey((int)m.WParam))
                    {
                        // Repeats and invalid keys skip the refresh. The method still returns
                        // false, so the key message is dispatched normally.
                        MainForm.GetMainForm().mMenuManager.UpdateTools_AllWithShortcutKey();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Turns each command of the expected kind, or of kind User, into a new tool registered
        /// with the toolbars manager and placed in rootMenu. Commands with subsidiary commands
        /// become submenus filled by recursion. currentToolNum is passed by ref so every key in the
        /// nested tree gets a distinct number.
        /// </summary>
        void AddDynamicMenuItemsToMenu(CommandKinds expectedItemCommandKind, PopupMenuTool rootMenu, NationalInstruments.TestStand.Interop.UI.Commands items, ref int currentToolNum, ToolBase insertBeforeItem)
        {
            // Separators are deferred: the flag only marks the next item actually added. Example:
            // [Sep, A, Sep, Sep, B, Sep] gives A and B a group start and ignores the trailing
            // separator. The flag is local, so each submenu level tracks its own.
            bool nextTopLevelIsStartOfNewGroup = false;
            foreach (NationalInstruments.TestStand.Interop.UI.Command cmd in items)
            {
                // Commands of any other kind that are not separators are skipped.
                if (cmd.Kind == expectedItemCommandKind || cmd.Kind == CommandKinds.User)
                {
                    // The key is the prefix, the item kind name, then the running number. The same
                    // kind name string is what RecreateDynamicMenuItems passes to
                    // DeleteDynamicMenuItems.
                    string tsCommandKey = cDynamicMenuItemPrefix + expectedItemCommandKind + MiscUtil.IntToString(currentToolNum, false);
                    ToolBase tool = null;
                    // Subsidiary commands take precedence over IsToggle when choosing the tool
                    // class.
                    if (cmd.SubsidiaryCommands != null)
                        tool = new PopupMenuTool(tsCommandKey);
                    else if (cmd.IsToggle)
                        tool = new StateButtonTool(tsCommandKey);
                    else
                        tool = new ButtonTool(tsCommandKey);
                    // The icon is used only when the shared image list holds that name; otherwise
                    // the tool has no image.
                    if (cmd.IconName.Length > 0 && TSImages.ImageList.Images.ContainsKey(cmd.IconName))
                    {
                        tool.SharedProps.AppearancesSmall.Appearance.Image = cmd.IconName;
                    }
                    
                    if (tool is StateButtonTool)
                    {
                        StateButtonTool stateTool = tool as StateButtonTool;
                        // The state tool shows its image in menus and starts checked to match the
                        // command's toggle state.
                        stateTool.MenuDisplayStyle = StateButtonMenuDisplayStyle.DisplayToolImage;
                        stateTool.Checked = cmd.ToggleState;
                    }
                    
                    tool.SharedProps.Caption = cmd.GetDisplayName("&", false);
                    tool.SharedProps.Enabled = cmd.Enabled;
                    // HandleToolClick executes this command when no command collection matches the
                    // tool's key.
                    tool.SharedProps.Tag = cmd;
                    tool.SharedProps.ShowInCustomizer = false;
                    // The tool has to be in the manager's Tools collection before AddTool or
                    // InsertTool can refer to it by key.
                    MainForm.GetMainForm().toolbarsMgr.Tools.Add(tool);
                    if (insertBeforeItem != null)
                    {
                        // The anchor's index is looked up again for each item, so items keep
                        // command order ahead of it. Example: [X], then insert A gives [A,X], then
                        // B at X's index 1 gives [A,B,X].
                        rootMenu.Tools.InsertTool(rootMenu.Tools.IndexOf(insertBeforeItem.Key), tsCommandKey);
                    }
                    else
                    {
                        rootMenu.Tools.AddTool(tsCommandKey);
                    }
                    if (nextTopLevelIsStartOfNewGroup)
                    {
                        nextTopLevelIsStartOfNewGroup = false;
                        rootMenu.Tools[tsCommandKey].InstanceProps.IsFirstInGroup = true;
                    }

                    // Incremented before recursing, so submenu items get the following numbers.
                    ++currentToolNum;
                    if (tool is PopupMenuTool)
                        AddDynamicMenuItemsToMenu(expectedItemCommandKind, (PopupMenuTool)tool, cmd.SubsidiaryCommands, ref currentToolNum, null);
                }
                else if (cmd.Kind == CommandKinds.Separator)
                {
                    nextTopLevelIsStartOfNewGroup = true; // only add a separator if we actually add some items after it.
                }
            }
        }

        /// <summary>
        /// Rebuilds a menu's dynamic items from the named command set inside one paint batch,
        /// numbering from zero. When the menu already has tools, new items go in front of its first
        /// tool; otherwise they are appended.
        /// </summary>
        void RecreateDynamicMenuItems(string rootMenuKey, CommandKinds commandSetToCreateMenusFrom, CommandKinds expectedItemCommandKind)
        {
            using (new DisablePaintWhileUpdating())
            {
                DeleteDynamicMenuItems(expectedItemCommandKind.ToString());
                PopupMenuTool parentMenu = (PopupMenuTool)MainForm.GetMainForm().toolbarsMgr.Tools[rootMenuKey];
                NationalInstruments.TestStand.Interop.UI.Commands commands = GetCommandsFromKey(commandSetToCreateMenusFrom.ToString());
                int toolNum = 0;
                ToolBase strangeInsertBeforeItem = null;
                if(parentMenu.Tools.Count > 0)
                    strangeInsertBeforeItem =  parentMenu.Tools[0] ;
                AddDynamicMenuItemsToMenu(expectedItemCommandKind, parentMenu, commands, ref toolNum, strangeInsertBeforeItem);
            }
        }

        /// <summary>
        /// Same as the three-argument overload with no adapter icon.
        /// </summary>
        public MenuItem CreateDotNetInsertStepMenuItems(PropertyObjectFile file, EventHandler menuItemEventHandler)
        {
            return CreateDotNetInsertStepMenuItems(file, menuItemEventHandler, null);
        }

        /// <summary>
        /// Builds a WinForms "Insert Step" menu from the engine's insert-step structure for the
        /// given file.
        /// </summary>
        public MenuItem CreateDotNetInsertStepMenuItems(PropertyObjectFile file, EventHandler menuItemEventHandler, Icon adapterIcon)
        {
            MenuItem topLevelMenu = new MenuItem(MainForm.RString("SEQEDIT_MENUS", "INSERT_STEP"));

            // The filter is 0, or 8 when the engine is not showing hidden properties.
            int filter = 0;
            if (!MainForm.GetTSEngine().ShowHiddenProperties)
                filter |= 8;

            // add built-in types
            PropertyObject insertTypes = MainForm.GetTSEngine().GetInsertStepMenuStructure(file, filter);
            MenuUtility.CreateDotNetStepTypeMenu(MainForm.GetTSEngine(), topLevelMenu, insertTypes, menuItemEventHandler, adapterIcon);

            return topLevelMenu;
        }

        /// <summary>
        /// Returns true when the click was handled. The checks run in this order: the workaround
        /// flag, a custom button tag, a custom list tag, commands found by tool key, a command in
        /// the tag, then the entry-point graph key; anything else returns false.
        /// </summary>
        public bool HandleToolClick(object sender, ToolClickEventArgs e)
        {
            // While the flag is set, clicks are reported as handled but do nothing.
            if (doNotExecute_WorkAround_StateButtonToolBug)
                return true;

            if (e.Tool.SharedProps.Tag is ICustomButtonTool)
            {
                ICustomButtonTool customButtonTool = e.Tool.SharedProps.Tag as ICustomButtonTool;
                customButtonTool.OnClicked(MainForm.GetMainForm().ActiveDocument);
                return true;
            }
            if (e.Tool.SharedProps.Tag is ICustomListTool)
            {
                ICustomListTool customListTool = e.Tool.SharedProps.Tag as ICustomListTool;
                // Passes the clicked list item's value with the active document.
                customListTool.OnClicked(MainForm.GetMainForm().ActiveDocument, e.ListToolItem.Value);
                return true;
            }

            // A command collection found by key wins over a command stored in the tag.
            NationalInstruments.TestStand.Interop.UI.Commands commands = GetCommandsFromKey(e.Tool.Key);
            NationalInstruments.TestStand.Interop.UI.Command cmd = null;
            if (commands != null)
            {
                // A list tool picks the command at its selected index. When no index is selected
                // or it is out of range, cmd stays null and the tag is not consulted.
                if (e.Tool is ListTool)
                {
                    ListTool listTool = (ListTool)e.Tool;
                    if (listTool.SelectedItemIndex >= 0 &&
                        commands.Count > listTool.SelectedItemIndex)
                    {
                        cmd = commands[listTool.SelectedItemIndex];
                    }
                }
                else if (commands.Count > 0)
                {
                    // Non-list tools always run the collection's first command.
                    cmd = commands[0]; // hack to ensure it works for stateCheckboxCommand keys.
                }
            }
            else if (e.Tool.SharedProps.Tag != null && e.Tool.SharedProps.Tag is NationalInstruments.TestStand.Interop.UI.Command)
            {
                cmd = (NationalInstruments.TestStand.Interop.UI.Command)e.Tool.SharedProps.Tag;
            }

            if (cmd != null)
            {
                // A disabled command counts as handled without running.
                if (cmd.Enabled)
                {
                    MainForm.GetMainForm().Activate();
                    // The argument lets idle-time processing handle outstanding updates.
                    cmd.Execute(true); // idle time has to be allowed to process outstanding updates
                }
                return true;
            }
            else if (e.Tool.Key.StartsWith("DisplayGraphUsingEntryPoint", StringComparison.Ordinal))
            {
                // display using the selected entry point of the sequence file
                MainForm.GetMainForm().Activate();
                SequenceFileDocument sequenceFileDocument = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
                if (sequenceFileDocument != null)
                {
                    // For these keys the tag holds an int that is passed on. When the active child
                    // is not a sequence file document, nothing is shown but the click still counts
                    // as handled.
                    sequenceFileDocument.DisplaySeqCallGraphUsingProcessModel((int)e.Tool.SharedProps.Tag);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts nested open drop-downs. On the first one it starts a new session id and saves,
        /// then disables, the update timer. Each non-dynamic tool stores the session id in its Tag
        /// and is refreshed only when its Tag differs. Example: the id becomes 6, File and its
        /// submenu both get Tag 6, and reopening the submenu before everything closes skips the
        /// refresh.
        /// </summary>
        public void HandleBeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            if (toolDropDownCount == 0)
            {
                mUpdateMenuOnDropDownId++;
                toolBarUpdateTimerEnabledSavedVal = MainForm.GetMainForm().toolBarUpdateTimer.Enabled;
                MainForm.GetMainForm().toolBarUpdateTimer.Enabled = false; // don't update any other menus now
            }
            ++toolDropDownCount;

            // Tools whose keys carry the dynamic prefix are skipped here; their items come from
            // rebuilding the parent menu.
            if (!e.Tool.Key.StartsWith(cDynamicMenuItemPrefix, StringComparison.Ordinal))
            {
                
                // Non-dynamic tool Tags are expected to be null or an int written here.
                if(e.Tool.Tag == null || (int)e.Tool.Tag != mUpdateMenuOnDropDownId)
                {
                    e.Tool.Tag = mUpdateMenuOnDropDownId;
                    using (new DisablePaintWhileUpdating())
                    {
                        if (e.Tool is PopupMenuTool)
                        {
                            PopupMenuTool popupMenuTool = (PopupMenuTool)e.Tool;
                            // Old entry-point items are deleted before new ones are created, so
                            // repeated refreshes do not pile up duplicates.
                            UpdateTools_ThisMenu(popupMenuTool);
                            DeleteEntryPointMenuItemsForMenu(popupMenuTool);
                            CreateEntryPointMenuItemsForMenu(popupMenuTool);
                        }
                        // Four menus rebuild their dynamic items from a command set. The item kind
                        // chosen decides which commands are used and how the new keys are named.
                        switch (e.Tool.Key)
                        {
                            case "TOOLS":
                                RecreateDynamicMenuItems(e.Tool.Key, CommandKinds.Tools_SubMenu, CommandKinds.ToolsItem);
                                break;
                            case "CommandKind_Edit_InsertStepsSubmenu":
                                RecreateDynamicMenuItems(e.Tool.Key, CommandKinds.InsertStep_SubMenu, CommandKinds.InsertStepItem);
                                break;
                            case "CommandKind_Edit_EncapsulateSelectedStepsSubmenu":
                                RecreateDynamicMenuItems(e.Tool.Key, CommandKinds.EncapsulateSelectedSteps_SubMenu, CommandKinds.EncapsulateSelectedStepsItem);
                                break;
                            case "CommandKind_SequenceViewConfigurationsSubmenu":
                                RecreateDynamicMenuItems(e.Tool.Key, CommandKinds.SequenceViewConfiguration_SubMenu, CommandKinds.UserInterfaceItem);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must pair with HandleBeforeToolDropdown. When the last open drop-down closes, the timer
        /// goes back to its saved state rather than simply being enabled.
        /// </summary>
        public void HandleAfterToolCloseup(object sender, ToolDropdownEventArgs e)
        {
            --toolDropDownCount;
            if (toolDropDownCount == 0)
            {
                MainForm.GetMainForm().toolBarUpdateTimer.Enabled = toolBarUpdateTimerEnabledSavedVal;
            }
        }

        /// <summary>
        /// Uses the main form's toolbars manager.
        /// </summary>
        public void ShowContextMenu(Control owner, string menuKeyName, Point location)
        {
            ShowContextMenu(MainForm.GetMainForm().toolbarsMgr, owner, menuKeyName, location);
        }

        /// <summary>
        /// A non-null owner has its form activated and is given focus before the popup appears;
        /// with a null owner the popup is shown without changing focus.
        /// </summary>
        public void ShowContextMenu(UltraToolbarsManager toolbarsMgr, Control owner, string menuKeyName, Point location)
        {
            if (owner != null)
            {
                Form form = owner.FindForm();
                if (form != null)
                {
                    form.Activate();
                }
                owner.Focus();
            }
            toolbarsMgr.ShowPopup(menuKeyName, location);
        }
    }
}
