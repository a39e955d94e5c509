/*
 * Declares callback signatures for a list view whose rows are supplied on demand: each query
 * delegate gets an item index, and a sub-item index where relevant, and returns its answer through
 * an out parameter.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Samples.VirtualListView
{
	public delegate void OwnerDataStateChangedHandler(int fromIndex, int toIndex, uint newState, uint oldState);
	public delegate void QueryItemHandler(int idx, out ListViewItem item);
	public delegate void QueryItemImageHandler(int item, int subItem, out int imageIndex);
	public delegate void QueryItemIndentHandler(int item, out int itemIndent);
	public delegate void QueryItemTextColorHandler(int item, int subItem, out Color textColor);
	public delegate void QueryItemTextHandler(int item, int subItem, out string text);

	/// <summary>
	/// Names match the Win32 LVIR_ codes that choose which part of an item's rectangle is measured.
	/// </summary>
	public enum SubItemRectArea
	{
		LVIR_BOUNDS = 0,
		LVIR_ICON = 1,
		LVIR_LABEL = 2,
		LVIR_SELECTBOUNDS = 3
	}
}
