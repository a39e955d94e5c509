using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Samples.VirtualListView
{
	/// <summary>
	/// An owner-data list view: it holds only a count of items and asks its owner, through the
	/// Query events, for the text, image and colour of an item when the item is shown.
	/// </summary>
	public class VirtualListView : ListView
	{
		private const uint LVIS_FOCUSED = 0x1;
		private const uint LVIS_SELECTED = 0x2;

		private int mExtendedStyle;
		private IntPtr mColumnHeaderImageList;
		private readonly Dictionary<int, int> mColumnHeaderImages = new Dictionary<int, int>();

		public event QueryItemTextHandler QueryItemText;
		public event QueryItemImageHandler QueryItemImage;
		public event QueryItemTextColorHandler QueryItemTextColor;
		public event OwnerDataStateChangedHandler OwnerDataStateChanged;
		public event MouseEventHandler ShowContextMenu;

		public VirtualListView()
		{
			VirtualMode = true;
			OwnerDraw = true;
		}

		public int ItemCount
		{
			get { return VirtualListSize; }
			set { VirtualListSize = value; Invalidate(); }
		}

		/// <summary>
		/// Changes the count and keeps the first shown item where it is.
		/// </summary>
		public void SetItemCountWithNoScroll(int count)
		{
			SetItemCountWithNoInvalidateAndNoScroll(count);
			Invalidate();
		}

		public void SetItemCountWithNoInvalidateAndNoScroll(int count)
		{
			int topIndex = (VirtualListSize > 0 && TopItem != null) ? TopItem.Index : -1;
			VirtualListSize = count;
			if (topIndex >= 0 && topIndex < count && View == View.Details)
				TopItem = Items[topIndex];
		}

		/// <summary>
		/// Removes every item and every column, as a list view's Clear does.
		/// </summary>
		public new void Clear()
		{
			SelectedIndices.Clear();
			VirtualListSize = 0;
			Columns.Clear();
		}

		/// <summary>
		/// Selects or unselects one item; an index of -1 stands for every item.
		/// </summary>
		public void SelectItem(int index, bool select)
		{
			if (index == -1)
			{
				if (!select)
					SelectedIndices.Clear();
				else
					for (int i = 0; i < VirtualListSize; i++)
						SelectedIndices.Add(i);
			}
			else if (index >= 0 && index < VirtualListSize)
			{
				if (select)
					SelectedIndices.Add(index);
				else
					SelectedIndices.Remove(index);
			}
		}

		public void FocusItem(int index, bool focus)
		{
			if (index >= 0 && index < VirtualListSize)
				FocusedItem = focus ? Items[index] : null;
		}

		public void SetItemVisible(int index)
		{
			if (index >= 0 && index < VirtualListSize)
				EnsureVisible(index);
		}

		public bool IsLastItemVisible()
		{
			if (VirtualListSize == 0)
				return true;
			Rectangle bounds = GetItemRect(VirtualListSize - 1);
			return ClientRectangle.IntersectsWith(bounds);
		}

		public Rectangle SubItemRect(int index, int subItem, SubItemRectArea area)
		{
			ListViewItem item = Items[index];
			Rectangle bounds = (subItem == 0 || subItem >= item.SubItems.Count) ? item.Bounds : item.SubItems[subItem].Bounds;
			if (subItem == 0 && Columns.Count > 0)
				bounds.Width = Columns[0].Width;
			int iconWidth = (SmallImageList != null) ? SmallImageList.ImageSize.Width : 0;
			switch (area)
			{
				case SubItemRectArea.LVIR_ICON:
					return new Rectangle(bounds.X, bounds.Y, iconWidth, bounds.Height);
				case SubItemRectArea.LVIR_LABEL:
					return new Rectangle(bounds.X + iconWidth, bounds.Y, Math.Max(0, bounds.Width - iconWidth), bounds.Height);
				default:
					return bounds;
			}
		}

		/// <summary>
		/// Returns the index of the item at the point, or -1, and the column in subItem.
		/// </summary>
		public int SubItemHitTest(int x, int y, out int subItem)
		{
			subItem = -1;
			ListViewHitTestInfo info = HitTest(x, y);
			if (info.Item == null)
				return -1;
			subItem = (info.SubItem != null) ? info.Item.SubItems.IndexOf(info.SubItem) : 0;
			return info.Item.Index;
		}

		public int GetExtendedStyle()
		{
			return mExtendedStyle;
		}

		public void SetExtendedStyle(int style)
		{
			mExtendedStyle = style;
		}

		public void SetColumnHeaderImageList(IntPtr imageList)
		{
			mColumnHeaderImageList = imageList;
		}

		/// <summary>
		/// Sets the image shown in a column header (the sort direction); -1 shows none.
		/// </summary>
		public void SetColumnHeaderImage(int column, int imageIndex)
		{
			if (imageIndex < 0)
				mColumnHeaderImages.Remove(column);
			else
				mColumnHeaderImages[column] = imageIndex;
			Invalidate();
		}

		/// <summary>
		/// Draws a header with its sort mark: image 1 points up (ascending), image 0 down.
		/// </summary>
		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawBackground();
			e.DrawText(TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			int imageIndex;
			if (mColumnHeaderImageList != IntPtr.Zero && mColumnHeaderImages.TryGetValue(e.ColumnIndex, out imageIndex))
			{
				int x = e.Bounds.Right - 12, y = e.Bounds.Top + e.Bounds.Height / 2;
				Point[] mark = (imageIndex == 1)
					? new[] { new Point(x, y + 2), new Point(x + 8, y + 2), new Point(x + 4, y - 2) }
					: new[] { new Point(x, y - 2), new Point(x + 8, y - 2), new Point(x + 4, y + 2) };
				e.Graphics.FillPolygon(SystemBrushes.ControlDark, mark);
			}
			base.OnDrawColumnHeader(e);
		}

		/// <summary>
		/// Mono's list lays its item area over the whole list, under its header; each layout adds the header, the item area
		/// and the scroll bars again, each then on top, and restacks them, which does nothing while the list is not shown:
		/// laid out then (a dock relayout), it keeps the header under the rows, not drawn and not clickable. Once shown, the
		/// list is laid out again.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				BeginUpdate();
				EndUpdate();
			}
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawItem(e);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawSubItem(e);
		}

		protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
		{
			ListViewItem item = new ListViewItem();
			int columns = Math.Max(1, Columns.Count);
			for (int subItem = 0; subItem < columns; subItem++)
			{
				string text = "";
				if (QueryItemText != null)
					QueryItemText(e.ItemIndex, subItem, out text);
				if (subItem == 0)
					item.Text = text;
				else
					item.SubItems.Add(text);
			}
			if (QueryItemImage != null)
			{
				int imageIndex;
				QueryItemImage(e.ItemIndex, 0, out imageIndex);
				item.ImageIndex = imageIndex;
			}
			if (QueryItemTextColor != null)
			{
				Color color;
				QueryItemTextColor(e.ItemIndex, 0, out color);
				item.ForeColor = color;
			}
			e.Item = item;
			base.OnRetrieveVirtualItem(e);
		}

		protected override void OnVirtualItemsSelectionRangeChanged(ListViewVirtualItemsSelectionRangeChangedEventArgs e)
		{
			base.OnVirtualItemsSelectionRangeChanged(e);
			if (OwnerDataStateChanged != null)
				OwnerDataStateChanged(e.StartIndex, e.EndIndex, e.IsSelected ? LVIS_SELECTED : 0, e.IsSelected ? 0 : LVIS_SELECTED);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (OwnerDataStateChanged != null)
			{
				int index = (FocusedItem != null) ? FocusedItem.Index : -1;
				OwnerDataStateChanged(index, index, LVIS_SELECTED | LVIS_FOCUSED, 0);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right && ShowContextMenu != null)
				ShowContextMenu(this, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if ((e.KeyCode == Keys.Apps || (e.KeyCode == Keys.F10 && e.Shift)) && ShowContextMenu != null)
			{
				Rectangle bounds = (FocusedItem != null) ? FocusedItem.Bounds : new Rectangle(0, 0, 0, 0);
				ShowContextMenu(this, new MouseEventArgs(MouseButtons.None, 0, bounds.X, bounds.Bottom, 0));
				e.Handled = true;
			}
		}
	}
}
