using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace SeqEdit
{
	/// <summary>
	/// Specifies whether a tool is a <see cref="ToolType.ButtonTool"/>, a <see cref="ToolType.StateButtonTool"/> or a <see cref="ToolType.ListTool"/>.
	/// </summary>
	public enum ToolType
	{
		/// <summary>
		/// A tool that gets a value when clicked
		/// </summary>
		ButtonTool,
		/// <summary>
		/// A tool that can be toggled between two values
		/// </summary>
		StateButtonTool,
        /// <summary>
        /// A tool that displays a drop-down button including optional splitting of button and down-arrow
        /// </summary>
        PopupMenuTool,
		/// <summary>
		/// A tool that provides a list of values that can be chosen from.
		/// </summary>
		ListTool,
		/// <summary>
		/// An MDI document window list tool that MUST be part of a window menu.
		/// </summary>
		MdiWindowListTool,
        /// <summary>
        /// A tool that inserts a combobox with a tracked value in the UI
        /// </summary>
        ComboBoxTool
	}

	/// <summary>
	/// Specifies where a tool is placed relative to another item.
	/// </summary>
	public enum ToolPosition
	{
		/// <summary>
		/// Left and Above share a value, as do Right and Below. The meaning depends on whether the
		/// container is horizontal or vertical, and the two names in each pair compare equal.
		/// </summary>
		Left = 0,
		Right = 1,
		Above = 0,
		Below = 1
	}

	/// <summary>
	/// Supplies the custom tool definitions, menu and toolbar item placements, and toolbars for one
	/// provider.
	/// </summary>
	public interface ICustomToolInformationProvider
	{
		/// <summary>
		/// Keys from this provider are grouped under this prefix.
		/// </summary>
		string KeyPrefix  {get;}
		int Version  {get;}

		List<MenuManager.TSMenuCategoryInfo> GetTools();
		List<ICustomToolItemInfo> GetMenuItems();
		List<ICustomToolbarInfo> GetToolbars();
		List<ICustomToolItemInfo> GetToolbarItems();
	}

	/// <summary>
	/// Places a tool inside its owner menu or toolbar, next to the item named by RelativeItemKey,
	/// on the side given by Position.
	/// </summary>
	public interface ICustomToolItemInfo
	{
		string Key {get;}
		bool IsFirstInGroup {get;}
		string OwnerKey {get;}
		string RelativeItemKey {get;}
		ToolPosition Position {get;}

	}

	/// <summary>
	/// Default docking row and column for a custom toolbar.
	/// </summary>
	public interface ICustomToolbarInfo
	{
		string Key {get;}
		int DefaultDockedRow {get;}
		int DefaultDockedColumn {get;}

	}

    /// <summary>
    /// Specifies the style for the drop-down arrow of a PopupMenuTool.
    /// </summary>
    public enum PopupMenuToolDropDownArrowStyle
    {
        /// <summary>
        /// No drop-down arrow is displayed and the button will never have a drop-down part.
        /// </summary>
        None,
        /// <summary>
        /// No drop-down arrow is displayed, but a drop-down arrow is appended as a "hot-spot" to the right of the button.
        /// </summary>
        Standard,
        /// <summary>
        /// A drop-down arrow is displayed as a "hot-spot" to the right of the button.
        /// </summary>
        Segmented,
        /// <summary>
        /// A drop-down arrow is displayed as a "hot-spot" to the right of the button and the button shows a different
        /// state when the drop-down portion is in a pressed state.
        /// </summary>
        SegmentedStateButton

    }
}
