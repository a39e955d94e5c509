/*
 * Wraps an Infragistics toolbar manager so the owner can add toolbar items through MenuManager,
 * refresh every tool's caption, image, enabled, checked and list state from its own callbacks, and
 * receive user clicks through the ToolClick callback. UpdateToolbarItemsState walks every tool.
 * Tools for which GetCommandsFromKey returns commands go to UpdateToolItemCommands, and all others
 * go to UpdateToolItem. UpdateToolItem builds a NonCommandToolItemInfo from the tool's current
 * state, localizes its caption, lets GetToolItemInfo adjust it, then writes back only what
 * changed. Every callback is optional, and an unset callback is skipped. A flag shared by
 * UpdateToolItem and the click handler keeps programmatic check changes from reaching ToolClick.
 */
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    // Adds toolbar items to a toolbar manager, and maintains their state.
    internal class DocumentToolbarUpdater
    {
        private UltraToolbarsManager mToolbarsManager;
        /// <summary>
        /// True only while UpdateToolItem assigns a StateButtonTool's Checked, so
        /// OnToolbarsManagerToolClick drops any click event raised during that assignment.
        /// </summary>
        private bool doNotExecute_WorkAround_StateButtonToolBug;

        /// <summary>
        /// Event handlers are attached here, so clicks can arrive before ToolClick is assigned;
        /// until it is, they are ignored.
        /// </summary>
        public DocumentToolbarUpdater(UltraToolbarsManager toolbarsManager)
        {
            mToolbarsManager = toolbarsManager;
            mToolbarsManager.ImageListSmall = TSImages.ImageList;
            mToolbarsManager.ImageListLarge = TSImages.LargeImageList;
            mToolbarsManager.BeforeToolbarListDropdown += OnToolbarsManagerBeforeToolbarListDropdown;
            mToolbarsManager.ToolClick += OnToolbarsManagerToolClick;
        }

        /// <summary>
        /// Receives a prefilled info object for a non-command tool and may overwrite its caption,
        /// image, toggle and enabled values before they are applied.
        /// </summary>
        public GetToolItemInfoCallback GetToolItemInfo { get; set; }

        public GetNonCommandListToolItemInfoCallback GetNonCommandListToolItemInfo { get; set; }

        public GetCommandsFromKeyCallback GetCommandsFromKey { get; set; }

        public UpdateToolItemCommandsCallback UpdateToolItemCommands { get; set; }

        public ToolClickCallback ToolClick { get; set; }

        public void AddToolbarItems(IList<MenuManager.TSMenuCategoryInfo> menuCategories, IList<MenuManager.TSPopupMenuInfo> popupMenus,
            IList<MenuManager.TSToolbarInfo> toolbars)
        {
            MenuManager.AddToolbarItems(mToolbarsManager, menuCategories, popupMenus, toolbars, false);
        }

        public void UpdateToolbarItemsState()
        {
            // The using block guarantees the helper is disposed even if a callback throws partway
            // through the loop.
            using (new MenuManager.DisablePaintWhileUpdating())
            {
                foreach (ToolBase currTool in mToolbarsManager.Tools)
                {
                    // If this callback is unset or returns null, the tool counts as a non-command
                    // tool and goes to UpdateToolItem.
                    Commands commands = GetCommandsFromKey?.Invoke(currTool.Key);
                    if (commands != null)
                    {
                        UpdateToolItemCommands?.Invoke(currTool, commands);
                        // Command tools skip UpdateToolItem entirely, so GetToolItemInfo and the
                        // resource lookup never run for them.
                        continue;
                    }

                    UpdateToolItem(currTool);
                }
            }
        }

        public delegate void GetToolItemInfoCallback(ToolBase currTool, MainForm.NonCommandToolItemInfo itemInfo);

        public delegate void GetNonCommandListToolItemInfoCallback(ListTool listTool, List<MainForm.NonCommandToolItemInfo> listItems);

        public delegate Commands GetCommandsFromKeyCallback(string key);

        public delegate void UpdateToolItemCommandsCallback(ToolBase toolItem, Commands commands);

        public delegate void ToolClickCallback(ToolBase tool);

        // Updates the given toolbar item to match the state the state of the control the toolbar item represents. This function updates
        // the text of the toolbar item, the state (list tools) or checked state (state buttons), and enabled state.
        private void UpdateToolItem(ToolBase currTool)
        {
            // The image is held as an image-list key; a non-string image reads as null here.
            var imageName = currTool.SharedProps.AppearancesSmall.Appearance.Image as string;
            var itemInfo = new MainForm.NonCommandToolItemInfo(currTool.SharedProps.Caption, imageName,
                currTool is StateButtonTool stateButtonTool && stateButtonTool.Checked, currTool.SharedProps.Enabled);

            // Replace the label or hotkey with localized text if we haven't already.
            bool successful;
            // When no SEQEDIT_MENUS entry exists for the tool key, the existing caption is kept.
            var resourceString = MainForm.RString("SEQEDIT_MENUS", currTool.Key, out successful);
            if (successful)
            {
                itemInfo.Caption = resourceString; // accelerators have been defined in the .rsc file
            }

            // Runs after localization, so the callback sees the localized caption and can still
            // replace it.
            GetToolItemInfo?.Invoke(currTool, itemInfo);

            // Each property is assigned only when it differs, so a refresh where nothing changed
            // leaves the tool untouched.
            if (currTool.SharedProps.Caption != itemInfo.Caption)
            {
                currTool.SharedProps.Caption = itemInfo.Caption;
            }

            if (currTool.SharedProps.AppearancesSmall.Appearance.Image as string != itemInfo.ImageName)
            {
                currTool.SharedProps.AppearancesSmall.Appearance.Image = itemInfo.ImageName;

                // When we enable/disable image drawing, we have to change the DisplayStyle to force a resize.
                if (itemInfo.ImageName is null)
                {
                    currTool.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
                }
                else
                {
                    currTool.SharedProps.DisplayStyle = ToolDisplayStyle.DefaultForToolType;
                }
            }

            if (currTool.SharedProps.Enabled != itemInfo.Enabled)
            {
                currTool.SharedProps.Enabled = itemInfo.Enabled;
            }

            // Update sub-control state if there is some.
            if (currTool is ListTool listTool)
            {
                var listItems = new List<MainForm.NonCommandToolItemInfo>();
                // If this callback is unset, listItems stays empty and the next step leaves the
                // list with no entries.
                GetNonCommandListToolItemInfo?.Invoke(listTool, listItems);

                // The list is rebuilt from scratch on every refresh rather than merged with the
                // old entries.
                listTool.ListToolItems.Clear();

                for (int i = 0; i < listItems.Count; i++)
                {
                    var listItem = listTool.ListToolItems.Add("", listItems[i].Caption, false);
                    listItem.Appearance.Image = listItems[i].ImageName;
                    listItem.Enabled = listItems[i].Enabled;
                    // A null Value leaves the new item's value at its default.
                    if (!(listItems[i].Value is null))
                    {
                        listItem.Value = listItems[i].Value;
                    }
                }
            }
            else if (currTool is StateButtonTool)
            {
                // The flag brackets the assignment so any ToolClick raised by changing Checked is
                // not forwarded as a user click.
                doNotExecute_WorkAround_StateButtonToolBug = true;
                (currTool as StateButtonTool).Checked = itemInfo.ToggleState;
                doNotExecute_WorkAround_StateButtonToolBug = false;                
            }
        }

        private void OnToolbarsManagerBeforeToolbarListDropdown(object sender, BeforeToolbarListDropdownEventArgs e)
        {
            // Make ultratoolbars not display the floating & docking options.
            e.Cancel = true;
        }

        private void OnToolbarsManagerToolClick(object sender, ToolClickEventArgs e)
        {
            try
            {
                // Returns before the callback, so a programmatic check change never reaches
                // ToolClick.
                if (doNotExecute_WorkAround_StateButtonToolBug)
                {
                    return;
                }

                ToolClick?.Invoke(e.Tool);
            }
            catch (Exception ex)
            {
                // Exceptions from the owner's click callback are shown to the user instead of
                // escaping the toolbar's event dispatch.
                MainForm.DisplayException(ex);
            }
        }
    }
}
