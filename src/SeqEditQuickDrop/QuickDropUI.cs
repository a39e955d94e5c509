using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Utility;
using SeqEdit;
using SeqEdit.Properties;
using Color = System.Drawing.Color;
using ColorTranslator = System.Drawing.ColorTranslator;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SystemColors = System.Drawing.SystemColors;

namespace SeqEditQuickDrop
{
	/// <summary>
	/// This class defines the User Interface for Quick Drop and its associated methods.
	/// The Utility Object <see cref="QuickDrop"/> uses this class to fetch the respective
	/// properties, and pass it on to SeqEdit.
	/// </summary>
	public partial class QuickDropUI: Form
	{
		#region Private Members

		private string mCachedSearchBoxText;
		private List<QuickDropUIData> mItemList;
		private int mTotalNumItems;
		private int mFilteredNumItems;
		private Hashtable hashOfFilteredItems;
		private QuickDropItem mItemToInsert;
		private int[] mCurrentGroupIndex = new int[3];
		private QuickDrop.ItemType mLaunchedPane;
		private ComboBox mStepGroups;
		private ComboBox mSequenceGroups;
		private ComboBox mVariableGroups;
		private bool mIsItemSelected;

		#endregion Private Members

		#region Constructor

		internal QuickDropUI()
		{
			InitializeComponent();

			LocalizeForm();

			mCachedSearchBoxText = string.Empty;
			mItemToInsert = new QuickDropItem();
			mItemList = new List<QuickDropUIData>();
			hashOfFilteredItems = new Hashtable();

			mStepGroups = new ComboBox();
			mSequenceGroups = new ComboBox();
			mVariableGroups = new ComboBox();

			mIsItemSelected = true;

			mSearchBox.Select();

			//Set the Icon for QuickDrop UI to be that of TestStand or SeqEdit
			Icon = Environment.Is64BitProcess ? Resources.teststand_64bit : Resources.teststand_32bit;
		}

		#endregion Constructor

		#region Properties

		internal QuickDropItem SelectedItem
		{
			get
			{
				return mItemToInsert;
			}
		}

		internal int SelectedGroupIndex
		{
			get
			{
				return mGroupToDrop.SelectedIndex;
			}
		}

		internal QuickDrop.StepGroup SelectedStepGroup
		{
			get
			{
				// Parses the enum by name from the selected ComboBoxItem value; valid only when
				// the step groups list is bound.
				return (QuickDrop.StepGroup) Enum.Parse(typeof(QuickDrop.StepGroup), (mGroupToDrop.SelectedItem as ComboBoxItem).Value.ToString());
			}
		}

		internal QuickDrop.VariableGroup SelectedVariableGroup
		{
			get
			{
				return (QuickDrop.VariableGroup) Enum.Parse(typeof(QuickDrop.VariableGroup), (mGroupToDrop.SelectedItem as ComboBoxItem).Value.ToString());
			}
		}

		internal bool IsItemSelected => mIsItemSelected;

		#endregion Properties

		#region Methods

		private void LocalizeForm()
		{
			Localizer localizer = new Localizer(MainForm.GetTSEngine());
			localizer.LocalizeForm(this, "QUICK_DROP", false);
		}

		internal void PopulateAndLaunch(List<QuickDropItem> items, int[] currentGroupIndex, QuickDrop.ItemType launchedPane)
		{
			// Both counts start equal, which marks the list as unfiltered for the index mapping
			// used elsewhere.
			mTotalNumItems = mFilteredNumItems = items.Count;
			mLaunchedPane = launchedPane;
			// The caller's array is kept, not copied, so group choices written into it here remain
			// visible to the caller after the dialog closes.
			mCurrentGroupIndex = currentGroupIndex;

			//Set the capacity of the List to the No. of items
			mItemList.Capacity = mTotalNumItems;

			//Initialize list and image items
			mListView.VirtualListSize = mTotalNumItems;

			// Images are added in the same order as mItemList so an item's index is also its image
			// index.
			mImageList.Images.Clear();
			mListView.BeginUpdate();

			for (int i = 0; i < mTotalNumItems; ++i )
			{
				//Add the image to the image list; an item whose icon file is missing gets a blank image.
				mImageList.Images.Add(items[i].Icon ?? new System.Drawing.Bitmap(16, 16));

				//Add the row as data to the ListViewItem. We need this later to populate the Text and
				//ToolTipText fields of the ListViewItem & GroupToDrop ComboBox.
				mItemList.Add(new QuickDropUIData(items[i]));
			}

			mListView.EndUpdate();
			mListView.ShowItemToolTips = true;
			mListView.DoubleBuffered(true);

			//Populate the group combo boxes. The group shown will be dynamic depending on the type
			//of item in focus in the list.
			mStepGroups.DataSource = GetStepGroups();
			mSequenceGroups.DataSource = GetSequenceGroups();
			mVariableGroups.DataSource = GetVariableGroups();

            mGroupToDrop.DisplayMember = "Text";
            mGroupToDrop.ValueMember = "Value";

            //Set the ListViewItems
			mListView.SmallImageList = mImageList;

			// Set combo box group to groups relevant for the type of the currently selected item.
			mGroupToDrop.DataSource = GetRequiredComboBox(mItemList[0].QuickDropItem.SubType).DataSource;
            // The remembered group index is only applied when the first item matches the pane the
            // dialog was launched from; otherwise the first group is chosen.
            if (mItemList[0].QuickDropItem.SubType == mLaunchedPane)
            {
				mGroupToDrop.SelectedIndex = mCurrentGroupIndex[(int)mItemList[0].QuickDropItem.SubType];
            }
            else
			{
				mGroupToDrop.SelectedIndex = 0;
			}

			//Set search box to be active control.
			ActiveControl = mSearchBox;

			// Modal; returns only after the dialog is closed, when SelectedItem and IsItemSelected
			// hold the result.
			ShowDialog();
		}

		private void mListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// In filtered mode, row e.ItemIndex maps through hashOfFilteredItems to the index in
			// mItemList; when nothing is filtered the row index is used directly. For example,
			// with filtered rows mapping 0->4 and 1->9, row 1 shows mItemList[9].
			int itemIndex = mFilteredNumItems == mTotalNumItems ? e.ItemIndex : (int)hashOfFilteredItems[e.ItemIndex];
			QuickDropUIData data = mFilteredNumItems == mTotalNumItems ? mItemList[e.ItemIndex] : mItemList[(int)hashOfFilteredItems[e.ItemIndex]];
			if (data.ListViewItem == null)
			{
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = data.QuickDropItem.Name;
				// ImageIndex and Tag both hold the unfiltered index, because images were added in
				// the same order as mItemList; handlers read Tag to get back to mItemList
				// regardless of the current filter.
				listViewItem.ImageIndex = itemIndex;
				listViewItem.Tag = itemIndex;

				// The ListViewItem is created once per item and cached, so color changes made to
				// it survive later retrievals.
				data.ListViewItem = listViewItem;
			}
			e.Item = data.ListViewItem;
		}

		private void mListView_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
		{
			// Only searches that start at the first item are handled.
			if (e.StartIndex != 0)
				return;
			// Defaults to the first row when nothing matches or the text is empty.
			e.Index = 0;
			if (!string.IsNullOrEmpty(e.Text))
			{
				// The returned index is a filtered row index, not an index into mItemList.
				for (int i = 0; i < mFilteredNumItems; ++i)
				{
					int itemIndex = mFilteredNumItems == mTotalNumItems ? i : (int) hashOfFilteredItems[i];
					if (MiscUtil.StringEqualsIgnoreCase(mItemList[itemIndex].QuickDropItem.Name, e.Text))
					{
						e.Index = i;
						break;
					}
				}
			}
		}

		/// <summary>
		///     Method to return the group combo box, which varies anywhere between Steps and Sequences containers based on the type of the selected item.
		/// </summary>
		/// <param name="type">Type of the item that's currently in focus.</param>
		/// <returns>Returns the group combo box relevant for the container in which the selected item resides.</returns>
		private ComboBox GetRequiredComboBox(QuickDrop.ItemType type)
		{
			switch(type)
			{
				case QuickDrop.ItemType.Steps:
					return mStepGroups;
				case QuickDrop.ItemType.Sequences:
					return mSequenceGroups;
				case QuickDrop.ItemType.Variables:
					return mVariableGroups;
			}
			// Returns null for any other item type, so callers reading DataSource would throw.
			return null;
		}

		/// <summary>
		///     Method to populate the step groups combo box items.
		/// </summary>
		/// <returns>Setup, Main and Cleanup entries.</returns>
		private static List<ComboBoxItem> GetStepGroups()
		{
			List<ComboBoxItem> comboBoxItems = new List<ComboBoxItem>
			{
				new ComboBoxItem(MiscUtil.RString(MainForm.GetTSEngine(), "STEP_LIST_COMBO_BOX", "SETUP_GROUP_LABEL").Replace(":", ""), QuickDrop.StepGroup.Setup),
				new ComboBoxItem(MiscUtil.RString(MainForm.GetTSEngine(), "STEP_LIST_COMBO_BOX", "MAIN_GROUP_LABEL").Replace(":", ""), QuickDrop.StepGroup.Main),
				new ComboBoxItem(MiscUtil.RString(MainForm.GetTSEngine(), "STEP_LIST_COMBO_BOX", "CLEANUP_GROUP_LABEL").Replace(":", ""), QuickDrop.StepGroup.Cleanup)
			};

			return comboBoxItems;
		}

		/// <summary>
		///     Method to populate the sequence groups combo box items.
		/// </summary>
		/// <returns>Sequences entry.</returns>
		private static List<ComboBoxItem> GetSequenceGroups()
		{
			List<ComboBoxItem> comboBoxItems = new List<ComboBoxItem>
			{
				new ComboBoxItem(MiscUtil.RString(MainForm.GetTSEngine(), "SEQEDIT_SEQFILE_DOC", "SEQUENCES_PANE"), null)
			};

			return comboBoxItems;
		}

		/// <summary>
		///     Method to populate the variable groups combo box items.
		/// </summary>
		/// <returns>Locals, Parameters, FileGlobals and StationGlobals entries.</returns>
		private static List<ComboBoxItem> GetVariableGroups()
		{
			List<ComboBoxItem> comboBoxItems = new List<ComboBoxItem>();

			// Locals and Parameters are offered only when a sequence is present, so the group
			// indexes shift by two when it is absent.
			if (QuickDrop.mSequencePresent)
			{
				comboBoxItems.Add(new ComboBoxItem("Locals", QuickDrop.VariableGroup.Locals));
				comboBoxItems.Add(new ComboBoxItem("Parameters", QuickDrop.VariableGroup.Parameters));
			}

			comboBoxItems.Add(new ComboBoxItem("FileGlobals", QuickDrop.VariableGroup.FileGlobals));
			comboBoxItems.Add(new ComboBoxItem("StationGlobals", QuickDrop.VariableGroup.StationGlobals));

			return comboBoxItems;
		}

		/// <summary>
		///     Method to filter the list items based on the string inside the search box. If search box is empty, then we return all the items.
		/// </summary>
		private void UpdateListToFilter()
		{
			// Split() with no arguments splits on whitespace, so double spaces yield empty words,
			// which the loop below skips.
			string[] splittedSearchBoxText = mCachedSearchBoxText.Split();
			int lengthOfWords = splittedSearchBoxText.Length;

			// Set filtered no of items to the total no. of items if search box is empty.
			mFilteredNumItems = string.IsNullOrEmpty(mCachedSearchBoxText) ? mTotalNumItems : 0;

			hashOfFilteredItems.Clear();

			// If search box is empty, we don't have to filter any items.
			if (string.IsNullOrEmpty(mCachedSearchBoxText))
				return;

			// Words are ANDed: an item stays only if its name contains every word,
			// case-insensitively. For "num lim", "Numeric Limit Test" stays and "Numeric" is
			// dropped.
			for (int i = 0; i < lengthOfWords; i++)
			{
				if (!string.IsNullOrEmpty(splittedSearchBoxText[i]))
				{
					for (int j = 0; j < mTotalNumItems; ++j)
					{
						// Remove the item from the list if it doesn't contain the search word.
						if (mItemList[j].IsInList && mItemList[j].QuickDropItem.Name.IndexOf(splittedSearchBoxText[i], StringComparison.OrdinalIgnoreCase) < 0)
							mItemList[j].IsInList = false;
					}
				}
			}

			// This loop uses hashtable to store filtered items.
			for (int i = 0; i < mTotalNumItems; ++i)
			{
				if (mItemList[i].IsInList)
				{
					// Keys are consecutive filtered row numbers from zero, values are indexes into
					// mItemList.
					hashOfFilteredItems.Add(mFilteredNumItems, i);
					++mFilteredNumItems;
				}
			}
		}

		private void mSearchBox_TextChanged(object sender, EventArgs e)
		{
			string previousSearchText = mCachedSearchBoxText;
			mCachedSearchBoxText = mSearchBox.Text;

			// When the new text doesn't extend the previous search text, all items are set visible again.
			if (!mSearchBox.Text.StartsWith(previousSearchText, StringComparison.OrdinalIgnoreCase))
			{
				for (int index = 0; index < mTotalNumItems; ++index)
					mItemList[index].IsInList = true;
			}

			UpdateListToFilter();
			// The virtual size must be set after filtering so the ListView never asks for a row
			// beyond the new count.
			mListView.VirtualListSize = mFilteredNumItems;
			// With no matches there is no item to focus, so the group combo box is disabled
			// instead.
			if (mFilteredNumItems > 0)
			{
				mGroupToDrop.Enabled = true;
				FocusOnSelectedItem(mCachedSearchBoxText);
			}
			else
				mGroupToDrop.Enabled = false;
		}

		/// <summary>
		/// Update the selection only when the text has changed.
		/// This will remove all selections and select the first item that meets the new search criteria.
		/// </summary>
		private void FocusOnSelectedItem(string searchText)
		{
			mListView.BeginUpdate();

			// Every visible row is reset to the default colors before the focused one is
			// highlighted, because cached ListViewItems keep colors set earlier.
			for (int index = 0; index < mFilteredNumItems; ++index)
			{
				RetrieveVirtualItemEventArgs args = new RetrieveVirtualItemEventArgs(index);
				mListView_RetrieveVirtualItem(mListView, args);
				args.Item.BackColor = SystemColors.Window;
				args.Item.ForeColor = SystemColors.WindowText;
			}

			// FindItemWithText on a virtual list goes through mListView_SearchForVirtualItem,
			// which falls back to row 0, so an empty search text focuses the first row.
			ListViewItem itemToFocus = mListView.FindItemWithText(searchText, true, 0);
			itemToFocus.Focused = true;

			int itemIndex = (int)itemToFocus.Tag;
			mGroupToDrop.DataSource = GetRequiredComboBox(mItemList[itemIndex].QuickDropItem.SubType).DataSource;
			// Restores the last group chosen for this item type, taken from mCurrentGroupIndex,
			// which is indexed by the item's SubType.
			mGroupToDrop.SelectedIndex = mCurrentGroupIndex[(int)mItemList[itemIndex].QuickDropItem.SubType];

			if (mFilteredNumItems != 0)
			{
				UIStyleClass uiStyle = new UIStyleClass();
				mListView.FocusedItem.BackColor = ColorTranslator.FromWin32((int)uiStyle.SelectedBackgroundColor);
				mListView.FocusedItem.ForeColor = ColorTranslator.FromWin32((int)uiStyle.SelectedForegroundColor);
			}

			mListView.EndUpdate();
		}

		private void mSearchBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			HandleKeyPressEvent(e);
		}

		private void HandleKeyPressEvent(KeyPressEventArgs e)
		{
			// If the Enter key is pressed, we need to close the QuickDrop UI after storing
			// the currently selected item.
			if (e.KeyChar == '\r' && mListView.FocusedItem != null)
			{
				GetSelectedItem();
				mIsItemSelected = true;
				e.Handled = true;

				// Close the dialog.
				Close();
			}

			// If the key Esc is pressed, we need to close the QuickDrop UI without storing
			// the currently selected item.
			if (e.KeyChar == 27)
			{
				mIsItemSelected = false;
				e.Handled = true;

				// Close the dialog.
				Close();
			}
		}

		private void mSearchBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Down arrow moves from the search box into the list and selects the focused row, only
			// when rows exist.
			if (e.KeyCode.Equals(Keys.Down) && (mSearchBox.Focused && mFilteredNumItems != 0))
			{
				mListView.Select();
				mListView.FocusedItem.Selected = true;
			}
		}

		private void mListToFilter_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// If Up Key is pressed and the First Item in the List is selected,
			// Go back to the Textbox.
			if (e.KeyCode.Equals(Keys.Up) && mListView.FocusedItem != null && mListView.FocusedItem.Index == 0)
			{
				mSearchBox.Select();
			}
		}

		private void mListToFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			mListView.BeginUpdate();

			for (int index = 0; index < mFilteredNumItems; ++index)
			{
				RetrieveVirtualItemEventArgs args = new RetrieveVirtualItemEventArgs(index);
				mListView_RetrieveVirtualItem(mListView, args);
				args.Item.BackColor = SystemColors.Window;
				args.Item.ForeColor = SystemColors.WindowText;
			}

			// Set the backcolor and forecolor of the list to the default colors.
			mListView.BackColor = SystemColors.Window;
			mListView.ForeColor = SystemColors.WindowText;

			if (mListView.FocusedItem != null)
			{
				// Set the backcolor and forecolor of the selected item to the selected colors.
				UIStyleClass uiStyle = new UIStyleClass();
				int itemIndex = (int)mListView.FocusedItem.Tag;
				mListView.FocusedItem.BackColor = ColorTranslator.FromWin32((int)uiStyle.SelectedBackgroundColor);
				mListView.FocusedItem.ForeColor = ColorTranslator.FromWin32((int)uiStyle.SelectedForegroundColor);

				mGroupToDrop.DataSource = GetRequiredComboBox(mItemList[itemIndex].QuickDropItem.SubType).DataSource;
				mGroupToDrop.SelectedIndex = mCurrentGroupIndex[(int)mItemList[itemIndex].QuickDropItem.SubType];
			}

			mListView.EndUpdate();
		}

		private void mGroupToDrop_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only changes made by the user are stored; programmatic changes while the box is not
			// focused leave the remembered index untouched.
			if (mGroupToDrop.Focused)
			{
				mCurrentGroupIndex[(int) mItemList[(int) mListView.FocusedItem.Tag].QuickDropItem.SubType] = mGroupToDrop.SelectedIndex;
			}
		}

		private void mListToFilter_DoubleClick(object sender, EventArgs e)
		{
			GetSelectedItem();
			mIsItemSelected = true;

			// Close the dialog.
			Close();
		}

		private void mListToFilter_KeyPress(object sender, KeyPressEventArgs e)
		{
			HandleKeyPressEvent(e);
		}

		private void GetSelectedItem()
		{
			// Get the item that is selected.
			mItemToInsert = mItemList[(int)mListView.FocusedItem.Tag].QuickDropItem;
			// The chosen group is remembered per item type for the next opening of the dialog.
			mCurrentGroupIndex[(int)mItemToInsert.SubType] = mGroupToDrop.SelectedIndex;

			// If the Item has no name, then no Item was selected.
			if (string.IsNullOrEmpty(mItemToInsert.Name))
				mIsItemSelected = false;
		}

		private void QuickDropUI_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Save the window size to the configuration file so we can load it when the window opens again.
			Settings.Default.QuickDropState = WindowState;

			// When the window is not in its normal state, its restore bounds are saved instead.
			if (WindowState == FormWindowState.Normal)
			{
				Settings.Default.QuickDropLocation = Location;
				Settings.Default.QuickDropSize = Size;
			}
			else
			{
				Settings.Default.QuickDropLocation = RestoreBounds.Location;
				Settings.Default.QuickDropSize = RestoreBounds.Size;
			}

			Settings.Default.Save();

			// If the Item has no name, then no Item was selected.
			if (string.IsNullOrEmpty(mItemToInsert.Name))
				mIsItemSelected = false;
		}

		private void QuickDropUI_Load(object sender, EventArgs e)
		{
			// Check if the user has saved the window size before.  If the size is zero, then there
			// are no settings for this yet.
			if ((Settings.Default.QuickDropSize.Width != 0) || (Settings.Default.QuickDropSize.Height != 0))
			{
				WindowState = Settings.Default.QuickDropState;
				// A minimized state is not restored, so the dialog is never opened invisible.
				if (WindowState == FormWindowState.Minimized)
					WindowState = FormWindowState.Normal;
				Location = Settings.Default.QuickDropLocation;
				Size = Settings.Default.QuickDropSize;
			}
			else
				CenterToParent();

			// Highlights the first row and sets the matching group list when the dialog opens.
			FocusOnSelectedItem(string.Empty);
		}

		private void mListView_Resize(object sender, EventArgs e)
		{
			// A width of -2 makes the single column fill the list's width after a resize.
			mColumn.Width = -2;
		}
		#endregion Methods
	}

	#region Helper Objects

	/// <summary>
	/// This class stores the individual items to be displayed in the QuickDrop UI.
	/// </summary>
	internal class QuickDropItem
	{
		#region Private Members

		private readonly string mName;
		private readonly PropertyObject mObject;
		private readonly QuickDrop.ItemType mItemType;
		private readonly QuickDrop.ItemType mItemSubType;
		private readonly Image mItemIcon;
		private readonly string mAdapterKeyNameValue;
		private readonly string mMenuStructureName;
		private readonly bool mIsArray;
		private readonly bool mIsNamedType;

		#endregion Private Members

		#region Properties

		/// <summary>
		/// <value>Stores the Name of the Item in String format.</value>
		/// </summary>
		internal string Name => mName;

		/// <summary>
		/// <value>Stores the TSObject associated with the item.</value>
		/// </summary>
		internal PropertyObject Object => mObject;

		/// <summary>
		/// <value>Type of the item to instantiate.</value>
		/// </summary>
		internal QuickDrop.ItemType ItemType => mItemType;

		/// <summary>
		/// <value>Icon of the item.</value>
		/// </summary>
		internal Image Icon => mItemIcon;

		/// <summary>
		/// <value>Subtype of the item to instantiate.</value>
		/// </summary>
		internal QuickDrop.ItemType SubType => mItemSubType;

		/// <summary>
		/// <value>Keyname of the item in the Adapter.</value>
		/// </summary>
		internal string AdapterKeyName => mAdapterKeyNameValue;

		/// <summary>
		/// <value>Fully Qualified name of the item as it appears in the Menu.</value>
		/// </summary>
		internal string MenuStructureName => mMenuStructureName;

		/// <summary>
		/// <value>Boolean flag to indicate if the variable is an array type.</value>
		/// </summary>
		internal bool IsArray => mIsArray;

		/// <summary>
		/// <value>Boolean flag to indicate if the variable is a named type.</value>
		/// </summary>
		internal bool IsNamedType => mIsNamedType;

		#endregion Properties

		#region Constructors
		/// <summary>
		/// Empty constructor to allow the dropping of no item in the Sequence Editor.
		/// </summary>
		internal QuickDropItem()
		{
			// An empty name is the marker for "no item" used by GetSelectedItem and the closing
			// handler.
			mName = string.Empty;
			mObject = null;
		}

		internal QuickDropItem( string name, QuickDrop.ItemType itemType, QuickDrop.ItemType subType, Image icon,
								string adapterKeyName = null, string menuStructureName = null, bool isArray = false, bool isNamedType = false)
		{
			mName = name;
			mObject = null;
			mItemType = itemType;
			mItemSubType = subType;
			mItemIcon = icon;
			mAdapterKeyNameValue = adapterKeyName;
			mMenuStructureName = menuStructureName;
			mIsArray = isArray;
			mIsNamedType = isNamedType;
		}

		internal QuickDropItem( string name, PropertyObject obj, QuickDrop.ItemType itemType, QuickDrop.ItemType subType, Image icon )
		{
			mName = name;
			mObject = obj;
			mItemType = itemType;
			mItemSubType = subType;
			mItemIcon = icon;
			mAdapterKeyNameValue = string.Empty;
			mMenuStructureName = string.Empty;
		}
		#endregion Constructors
	}

	/// <summary>
	/// This class defines the data for the ListViewItem i.e., <see cref="QuickDropItem"/>
	/// and the associated <see cref="System.Windows.Forms.ListViewItem"/>.
	/// </summary>
	internal class QuickDropUIData
	{
		#region Private Members

		private QuickDropItem mQuickDropItem;
		private ListViewItem mListViewItem;
		/// <summary>
		/// Items start visible; filtering clears this flag and only a non-extending edit resets it.
		/// </summary>
		private bool mIsInList = true;

		#endregion Private Members

		#region Properties

		internal QuickDropItem QuickDropItem
		{
			get { return mQuickDropItem; }
			set { mQuickDropItem = value; }
		}

		internal ListViewItem ListViewItem
		{
			get { return mListViewItem; }
			set { mListViewItem = value; }
		}

		internal bool IsInList
		{
			get { return mIsInList; }
			set { mIsInList = value; }
		}

		#endregion Properties

		#region Constructors

		internal QuickDropUIData(QuickDropItem quickDropItem)
		{
			mQuickDropItem = quickDropItem;
		}
		#endregion Constructors
	}
	#endregion Helper Objects

	#region Helper Compiler Classes

	/// <summary>
	/// This class is used to save/retain the location, size, and state information of the window.
	/// </summary>
	[Serializable]
	public sealed class QuickDropLayout
	{
		private FormWindowState mWindowState;
		private Point mLocation;
		private Size mSize;

		public QuickDropLayout()
		{
			GetLayout();
		}

		public void GetLayout()
		{
			mWindowState = Settings.Default.QuickDropState;
			mLocation = Settings.Default.QuickDropLocation;
			mSize = Settings.Default.QuickDropSize;
		}

		public void SetLayout(QuickDropLayout layout)
		{
			Settings.Default.QuickDropState = layout.mWindowState;
			Settings.Default.QuickDropLocation = layout.mLocation;
			Settings.Default.QuickDropSize = layout.mSize;
		}
	}

	/// <summary>
	///     Type for instantiating the combo box items for the QuickDrop UI group's combo box.
	/// </summary>
	class ComboBoxItem
	{
		internal ComboBoxItem(string text, object value)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; set; }
		
		public object Value { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// Method to enable Double Buffering on the selected object.
	/// </summary>
	public static class ControlExtensions
	{
		/// <summary>
		///     Enables/disables double buffering on the selected object.
		/// </summary>
		/// <param name="control">QuickDrop UI ListView.</param>
		/// <param name="enable">This flag modifies the applied state of double buffering.</param>
		public static void DoubleBuffered(this Control control, bool enable)
		{
			// using reflection to access non-public properties.
			var doubleBufferPropertyInfo = control.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
			// DoubleBuffered is a protected property of Control, so it can only be set through
			// reflection from outside the control.
			doubleBufferPropertyInfo.SetValue(control, enable, null);
		}
	}

	#endregion Helper Compiler Classes
}
