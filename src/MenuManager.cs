/*
 * Creates one Infragistics toolbar tool from a TSMenuItemInfo description and adds it to an
 * UltraToolbarsManager. AddNewTool builds the tool type named in the description by reflection. It
 * then copies the caption, category, shortcut, images, visibility and custom-tool tag onto the
 * tool's shared properties and applies display settings that depend on the tool type. The tool
 * joins the manager's collection only as the last step, after all its properties are set.
 */
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

namespace SeqEdit
{
	public partial class MenuManager
	{
		private bool doNotExecute_WorkAround_StateButtonToolBug = false;

		private int toolDropDownCount;
		private bool toolBarUpdateTimerEnabledSavedVal;

		private uint mNextEntryPointMenuItemKeyUniqueifier = 0;

		private int mUpdateMenuOnDropDownId;

		private const string cDynamicMenuItemPrefix = "DYNAMIC_MENU_ITEM_";

		private static KeyDownMessageFilter sKeyDownMessageFilter;

        static private void AddNewTool(UltraToolbarsManager toolbarsMgr, string category, TSMenuItemInfo menuItemInfo, bool isCustomTool)
        {
            ToolBase newTool;

            // The type in mType needs a constructor that takes the key string alone.
            // Activator.CreateInstance throws if no constructor matches, and the cast throws if
            // the instance is not a ToolBase.
            newTool = (ToolBase)Activator.CreateInstance(menuItemInfo.mType, new object[] { menuItemInfo.mKey });
            // A null caption override falls back to the key, so the key also serves as the visible
            // text.
            if (menuItemInfo.mCaptionIfDifferentFromKey != null)
            {
                newTool.SharedProps.Caption = menuItemInfo.mCaptionIfDifferentFromKey;
            }
            else
            {
                newTool.SharedProps.Caption = menuItemInfo.mKey;
            }
            newTool.SharedProps.Category = category;
            if (menuItemInfo.mCustomTool is ICustomComboBoxTool)
            {
                ComboBoxTool comboBoxTool = newTool as ComboBoxTool;
                ICustomComboBoxTool customComboBoxTool = menuItemInfo.mCustomTool as ICustomComboBoxTool;
                // The width comes from the custom combo-box object rather than from the
                // description itself.
                comboBoxTool.SharedProps.Width = customComboBoxTool.Width;
            }
            if (isCustomTool && newTool is PopupMenuTool)
            {
                PopupMenuTool popupMenuTool = newTool as PopupMenuTool;
                popupMenuTool.DropDownArrowStyle = menuItemInfo.mDropDownArrowStyle;
            }
            // Only custom tools are checked for a shortcut that another tool already uses. A
            // custom tool that clashes gets no shortcut instead of taking one over, while other
            // tools keep theirs without any check.
            if (isCustomTool && menuItemInfo.mShortcut != Shortcut.None)
            {
                if (ShortcutInUse(toolbarsMgr, menuItemInfo.mShortcut))
                {
                    newTool.SharedProps.Shortcut = Shortcut.None;
                }
                else
                {
                    newTool.SharedProps.Shortcut = menuItemInfo.mShortcut;
                }
            }
            else
            {
                newTool.SharedProps.Shortcut = menuItemInfo.mShortcut;
            }
            if (menuItemInfo.mNormalImageIconPath != null)
            {
                newTool.SharedProps.AppearancesSmall.Appearance.Image = menuItemInfo.mNormalImageIconPath;
            }
            if (menuItemInfo.mPressedImageIconPath != null)
            {
                newTool.SharedProps.AppearancesSmall.PressedAppearance.Image = menuItemInfo.mPressedImageIconPath;
            }
            if (menuItemInfo.mCustomTool != null)
            {
                newTool.SharedProps.Tag = menuItemInfo.mCustomTool;
            }
            // A button with no small image is set to show text only wherever it appears.
            if (newTool is ButtonTool && newTool.SharedProps.AppearancesSmall.Appearance.Image == null)
            {
                newTool.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
            }
            if (!menuItemInfo.mVisible)
            {
                newTool.SharedProps.Visible = false;
            }
            // List tools lose their checkmark, except the MDI window list, which keeps its
            // default.
            if (newTool is ListTool && !(newTool is MdiWindowListTool))
            {
                ListTool lt = (ListTool)newTool;
                lt.DisplayCheckmark = false;
            }
            if (newTool is StateButtonTool)
            {
                StateButtonTool lt = (StateButtonTool)newTool;
                // mMenuDisplayStyleIsToolImage chooses between showing the tool image and showing
                // a checkmark when the state button appears in a menu.
                lt.MenuDisplayStyle = menuItemInfo.mMenuDisplayStyleIsToolImage ? StateButtonMenuDisplayStyle.DisplayToolImage : StateButtonMenuDisplayStyle.DisplayCheckmark;
            }

            toolbarsMgr.Tools.Add(newTool);
        }
	}
}
