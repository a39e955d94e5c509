/*
 * Shows the engine's output messages in a docked virtual list view, which builds each row on
 * demand from a shared message collection. Messages arrive through GetEngineMessages and are
 * appended to mOutputMessages. They are trimmed to mMaxNumMessages, then passed through the
 * severity and category filters into mSortedVirtualMap, which maps each visible row to a message
 * index in display order. The list view's query callbacks read rows through that map, while column
 * clicks, filter menu items and layout changes rebuild or re-sort the map and then reset the item
 * count. Column settings, filters and the clear-on-start flag are saved and restored through
 * OutputWindowLayout.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.Interop.API;
using Microsoft.Samples.VirtualListView;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    /// <summary>
    /// Docked pane that lists the output messages of the engine.
    /// </summary>
    public class OutputPaneCtrl : MainFormDockedCtrlBase, IEditSupport, IHelpSupport
    {
        #region Non-Public Fields

        /// <summary>
        /// Localized name of a category that InitDefaultCategories puts in the category list,
        /// alongside UncategorizedCategory, before any message arrives.
        /// </summary>
        readonly string SourceControlCategory = MainForm.RString("OUTPUT_WINDOW_CATEGORIES", "SOURCE_CONTOL");
        /// <summary>
        /// Display name used for any message whose Category is empty, in the Category column and in
        /// the category filter alike, so hiding this entry also hides messages that have no
        /// category.
        /// </summary>
        readonly string UncategorizedCategory = MainForm.RString("OUTPUT_WINDOW_CATEGORIES", "UNCATEGORIZED");
        /// <summary>
        /// Index into mColumnInfo of the column the rows are sorted on, or -1 when rows stay in
        /// arrival order (ascending message index).
        /// </summary>
        int mLastSortedColumnInfoIndex = -1;
        /// <summary>
        /// AddToSortedMap stops halving its search range once the range holds this many entries or
        /// fewer, then scans those entries one by one.
        /// </summary>
        const int MinimumNumberOfElementsToScan = 2;
        /// <summary>
        /// Win32 list view extended style bit that lets subitems, not just the first column, draw
        /// images. The icon column needs it because it sits after the blank column 0.
        /// </summary>
        const int LVS_EX_SUBITEMIMAGES = 0x2;
        /// <summary>
        /// Maps visible rows to message indexes: entry r is the index in mOutputMessages of the
        /// message shown on row r. It holds only messages that pass both filters, each at most
        /// once. It is ordered by the active sort column, or by ascending index when nothing is
        /// sorted.
        /// </summary>
        List<int> mSortedVirtualMap = new List<int>();
        /// <summary>
        /// Every category that has an item under Show &gt; Category. Entries are only ever added,
        /// never removed, so a category keeps its menu item after its messages are deleted.
        /// </summary>
        List<string> mCategoryList = new List<string>();
        /// <summary>
        /// Categories the user has hidden. A message is kept out of mSortedVirtualMap when its
        /// category is in this list, with an empty category checked as UncategorizedCategory.
        /// </summary>
        List<string> mCategoryFilterList = new List<string>();
        /// <summary>
        /// Cap on stored messages. When the count goes over it, DeleteOldMessages drops the oldest
        /// ones; for example, 10005 stored messages lose the first 5.
        /// </summary>
        int mMaxNumMessages = 10000;
        VirtualListView mOutputListView;
        bool mDeleteOnStartingExecution = true;  // Default for deleting output on start execution.
        /// <summary>
        /// Bit flags for the severities that are shown.
        /// </summary>
        [Flags]
        enum SeverityFilters
        {
            /// <summary>
            /// The menu calls this bit generic, but it gates messages of Information severity.
            /// </summary>
            Generic = 0x1,
            Warning = 0x2,
            Error = 0x4,
            /// <summary>
            /// Union of the three bits above (1 | 2 | 4). It is the starting mask, so every
            /// severity is shown at first.
            /// </summary>
            All = 0x7
        }
        /// <summary>
        /// Current severity bits; a cleared bit hides that severity. The mask is kept as an int and
        /// saved that way in OutputWindowLayout.
        /// </summary>
        int mSeverityFilterMask = (int)SeverityFilters.All;
        AddCustomBorderContainer mOutputListViewWithCustomBorderContainer;
        ImageList mHeaderCtrlImageList;
        Label mLabelForTextSize;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One entry for each column the pane can show, in the same order as ColumnInfoIndex, so a
        /// header's Tag (its position here) can be cast straight to ColumnInfoIndex. Each entry's
        /// ColumnTypes must match the object GetObjectToCompareForColumn returns for that column,
        /// because the comparer casts keys by that type.
        /// </summary>
        ColumnInfo[] mColumnInfo = new ColumnInfo[]
        {
            new ColumnInfo("MESSAGE_ICON_HDR", ColumnTypes.Alpha, true, 35),
            new ColumnInfo("MESSAGE_MESSAGE_HDR", ColumnTypes.Alpha, true, 400),
            new ColumnInfo("MESSAGE_TIME_HDR", ColumnTypes.DateTimeValue, true, 100),
            new ColumnInfo("MESSAGE_CATEGORY_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_SEVERITY_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_STEP_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_SEQUENCE_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_SEQ_FILE_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_EXECUTION_HDR", ColumnTypes.Alpha, true, 100),
            new ColumnInfo("MESSAGE_THREAD_HDR", ColumnTypes.Numeric, true, 100),
        };
        /// <summary>
        /// Tooltip over the list cells; mOutputListToolTip_QueryHasToolTip decides where it appears
        /// and supplies its text.
        /// </summary>
        TSToolTip mOutputListToolTip;
        /// <summary>
        /// Collection of all stored messages in arrival order, filtered or not. It stays null until
        /// the last step of the constructor, which is why the query callbacks check it.
        /// </summary>
        OutputMessages mOutputMessages;
        /// <summary>
        /// Direction of the active sort; it only has meaning while mLastSortedColumnInfoIndex is
        /// not -1.
        /// </summary>
        bool mLastSortedAscending = false;
        /// <summary>
        /// Set while CreateColumns adds headers, so that mOutputListView_ColumnWidthChanged does
        /// not copy the widths of the columns being built back into mColumnInfo.
        /// </summary>
        bool mChangingColsProgramatically = false;
        #endregion

        #region Column Creation

        /// <summary>
        /// Adds headers to an empty list view: a zero-width untagged column at index 0, then one
        /// header for each displayed ColumnInfo, tagged with its mColumnInfo index. Callers clear
        /// the view first because this method only appends. For example, with Time hidden, header 1
        /// is Icon (Tag 0), header 2 is Message (Tag 1) and header 3 is Category (Tag 3).
        /// </summary>
        private void CreateColumns()
        {
            mChangingColsProgramatically = true;
            
            // We want a dummy blank column to display the little icon, a column with the information icon will look
            // weird unless we do this.
            mOutputListView.Columns.Add("", 0, HorizontalAlignment.Left);

            for (int i = 0; i < mColumnInfo.Length; i++)
            {
                if (mColumnInfo[i].mDisplayed)
                {
                    string hdr = mColumnInfo[i].mHeaderText;

                    // Do not display the header text in the icon column.
                    if (mColumnInfo[i].mLocalizationTag == "MESSAGE_ICON_HDR")
                    {
                        hdr = "";
                    }

                    // The Tag records the mColumnInfo index; every query callback uses it to find
                    // the data behind a header.
                    ColumnHeader column = mOutputListView.Columns.Add(hdr.ToUpper(), mColumnInfo[i].mWidth, HorizontalAlignment.Left);
                    column.Tag = i;
                }
            }
            // Cleared only after every header exists, so all width events raised while building
            // the columns are ignored.
            mChangingColsProgramatically = false;
        }

        /// <summary>
        /// Finds where a column of mColumnInfo currently sits among the headers. A hidden column
        /// returns false with columnHeaderIndex -1. Otherwise the headers are scanned for the
        /// matching Tag, skipping the untagged blank one. For example, with Time hidden, info index
        /// 3 (Category) is found at header 3.
        /// </summary>
        private bool IsColumnInfoIndexVisible(int infoIndex, out int columnHeaderIndex)
        {
            columnHeaderIndex = -1;
            if (mColumnInfo[infoIndex].mDisplayed)
            {
                for (int i = 0; i < mOutputListView.Columns.Count; i++)
                {
                    if (mOutputListView.Columns[i].Tag != null)
                    {
                        if (infoIndex == (int)mOutputListView.Columns[i].Tag)
                        {
                            columnHeaderIndex = i;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the Category menu these two entries before any message arrives, so it must run
        /// before CreateContextMenu.
        /// </summary>
        private void InitDefaultCategories()
        {
            mCategoryList.Add(UncategorizedCategory);
            mCategoryList.Add(SourceControlCategory);
        }
        #endregion

        #region Context Menu Definitions

        /// <summary>
        /// SetLayout replaces this menu. Its items are looked up by Name, which CreateContextMenu
        /// sets to the same localized string used as the label.
        /// </summary>
        ContextMenu mOutputContextMenu;

        /// <summary>
        /// Runs just before the menu opens and sets each item's enabled state from the current
        /// selection. Items are found by key through the string indexer, so every key here must
        /// equal the Name that CreateContextMenu gave that item.
        /// </summary>
        private void mOutputContextMenu_Popup(object sender, EventArgs e)
        {
            if (mOutputListView.SelectedIndices.Count == 0)
            {
                // Nothing is selected so disable the menu items that act on a selection.
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC")].Enabled = false;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CUT")].Enabled = false;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_COPY")].Enabled = false;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_DELETE")].Enabled = false;
            }
            else
            {
                if (mOutputListView.SelectedIndices.Count > 1)
                {
                    // More than one thing is selected so disable the goto menu item.
                    mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC")].Enabled = false;
                }
                else
                {
                    // One thing is selected so enable the goto menu items
                    mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC")].Enabled = true;
                    bool enabled = false;
                    // The selected row is translated through mSortedVirtualMap into a message
                    // index before the message is read.
                    OutputMessage outputMessage = mOutputMessages[mSortedVirtualMap[mOutputListView.SelectedIndices[0]]];
                    if (outputMessage != null)
                    {
                        // Edit location is enabled only when the message has at least one file
                        // location.
                        if (outputMessage.FileLocations != null && outputMessage.FileLocations.Count > 0)
                        {
                            enabled = true;
                        }

                        mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC")].MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_EDIT_LOCATION")].Enabled = enabled;
                    
                        enabled = false;
                        if (outputMessage.ExecutionLocations != null && outputMessage.ExecutionLocations.Count > 0)
                        {
                            // The runtime location item is enabled only when the first execution
                            // location points at an execution that is paused right now. A running,
                            // stopped or unknown execution leaves it disabled.
                            if (IsExecutionPaused(outputMessage.ExecutionLocations[0].ExecutionId))
                            {
                                enabled = true;
                            }
                        }
                        mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC")].MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_RT_LOCATION")].Enabled = enabled;
                    }
                }

                //Enable all regardless of which is being selected.
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CUT")].Enabled = true;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_COPY")].Enabled = true;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_DELETE")].Enabled = true;
            }

            // Clear and Select All depend on whether any row is shown, not on the selection.
            if (mOutputListView.ItemCount > 0)
            {
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR")].Enabled = true;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SELECT_ALL")].Enabled = true;
            }
            else
            {
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR")].Enabled = false;
                mOutputContextMenu.MenuItems[MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SELECT_ALL")].Enabled = false;
            }
        }

        /// <summary>
        /// Builds the whole menu tree from the current state: column check marks come from
        /// mColumnInfo, severity checks from mSeverityFilterMask, and category items and checks
        /// from mCategoryList and mCategoryFilterList. Item positions matter, because handlers use
        /// MenuItem.Index and CreateCategoryMenuItems reaches the Category submenu as
        /// MenuItems[1].MenuItems[1].
        /// </summary>
        private void CreateContextMenu()
        {
            // Top level menu items:
            MenuItem menuItemSelectColumns = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SEL_COLS"));
            menuItemSelectColumns.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SEL_COLS");
            MenuItem menuItemShow = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SHOW"));
            menuItemShow.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SHOW");
            MenuItem menuItemDeleteOnRestartingOrOnClosingExecutionWindow = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR_ON_START_OF_EXEC"), new EventHandler(MenuItemDeleteOnRestartingOrOnClosingExecutionWindow_Click));
            menuItemDeleteOnRestartingOrOnClosingExecutionWindow.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR_ON_START_OF_EXEC");
            menuItemDeleteOnRestartingOrOnClosingExecutionWindow.Checked = mDeleteOnStartingExecution;
            MenuItem menuItemSeperator1 = new MenuItem("-");
            MenuItem menuItemGotoLocation = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC"));
            menuItemGotoLocation.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GOTO_LOC");
            MenuItem menuItemSeperator2 = new MenuItem("-");
            MenuItem menuItemCut = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CUT"), new EventHandler(MainForm.GetMainForm().OnStandardContextMenuItem_Cut));
            menuItemCut.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CUT");
            MenuItem menuItemCopy = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_COPY"), new EventHandler(MainForm.GetMainForm().OnStandardContextMenuItem_Copy));
            menuItemCopy.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_COPY");
            MenuItem menuItemDelete = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_DELETE"), new EventHandler(MainForm.GetMainForm().OnStandardContextMenuItem_Delete));
            menuItemDelete.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_DELETE");
            MenuItem menuItemClear = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR"), new EventHandler(MenuItemClearAll_Click));
            menuItemClear.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR");
            MenuItem menuItemSeperator3 = new MenuItem("-");
            MenuItem menuItemSelectAll = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SELECT_ALL"), new EventHandler(MenuItemSelectAll_Click));
            menuItemSelectAll.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SELECT_ALL");

            // Add our popup menu.
            mOutputContextMenu.MenuItems.AddRange(new MenuItem[] 
            {
                menuItemSelectColumns, 
                menuItemShow,
                menuItemDeleteOnRestartingOrOnClosingExecutionWindow,
                menuItemSeperator1,
                menuItemGotoLocation,
                menuItemSeperator2,
                menuItemCut,
                menuItemCopy,
                menuItemDelete,
                menuItemClear,
                menuItemSeperator3,
                menuItemSelectAll
            });

            // Select Columns menu
            List<MenuItem> columnMenuItems = new List<MenuItem>();
            // Items are added in mColumnInfo order, so an item's Index equals its column's
            // mColumnInfo index; MenuItemShowColumn_Click relies on this.
            foreach (ColumnInfo info in mColumnInfo)
            {
                MenuItem miCol = new MenuItem(info.mHeaderText, new EventHandler(MenuItemShowColumn_Click));
                miCol.Name = info.mHeaderText;
                miCol.Checked = info.mDisplayed;
                columnMenuItems.Add(miCol);
            }
            menuItemSelectColumns.MenuItems.AddRange(columnMenuItems.ToArray());

            // Show menu

            // Severity menu
            MenuItem menuItemShowSeverity = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SEVERITY"));
            menuItemShowSeverity.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_SEVERITY");

            // Severity
            MenuItem miSev1 = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GENERIC"), new EventHandler(MenuItemFilterSeverity_Click));
            miSev1.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_GENERIC");
            // if the filter for this severity is on, have the menu item checked, otherwise the item is unchecked.
            // The severity filters are a bitfield, so and bitwise to determine if the filter is on or off.
            miSev1.Checked = ((mSeverityFilterMask & (int)SeverityFilters.Generic) != 0);
            MenuItem miSev2 = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_WARNING"), new EventHandler(MenuItemFilterSeverity_Click));
            miSev2.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_WARNING");
            miSev2.Checked = ((mSeverityFilterMask & (int)SeverityFilters.Warning) != 0);
            MenuItem miSev3 = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_ERROR"), new EventHandler(MenuItemFilterSeverity_Click));
            miSev3.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_ERROR");
            miSev3.Checked = ((mSeverityFilterMask & (int)SeverityFilters.Error) != 0);

            // The order Generic, Warning, Error gives item indexes 0, 1 and 2, which
            // MenuItemFilterSeverity_Click maps back to severities.
            menuItemShowSeverity.MenuItems.AddRange(new MenuItem[] {
                                                    miSev1, 
                                                    miSev2, 
                                                    miSev3});

            // Category menu
            MenuItem menuItemShowCategory = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CATEGORY"));
            menuItemShowCategory.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CATEGORY");
            // Disabled when there is no category; CreateCategoryMenuItems enables it whenever it
            // adds an entry.
            menuItemShowCategory.Enabled = mCategoryList.Count > 0;

            // Category
            for (int i = 0; i < mCategoryList.Count; i++)
            {
                MenuItem miCat = new MenuItem(mCategoryList[i], new EventHandler(MenuItemFilterCategory_Click));
                miCat.Name = mCategoryList[i];
                // A check means the category is shown, so an item is checked unless its category
                // is in the hidden list.
                miCat.Checked = !mCategoryFilterList.Contains(mCategoryList[i]);
                menuItemShowCategory.MenuItems.Add(miCat);
            }
            menuItemShow.MenuItems.AddRange(new MenuItem[]
            {
                menuItemShowSeverity, 
                menuItemShowCategory
            });

            // Location menu
            MenuItem menuItemLocationEditFile = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_EDIT_LOCATION"), new EventHandler(MenuItemEditLocation_Click));
            menuItemLocationEditFile.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_EDIT_LOCATION");
            MenuItem menuItemLocationRT = new MenuItem(MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_RT_LOCATION"), new EventHandler(MenuItemRTLocation_Click));
            menuItemLocationRT.Name = MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_RT_LOCATION");
           
            menuItemGotoLocation.MenuItems.AddRange(new MenuItem[]
            {
                menuItemLocationEditFile,
                menuItemLocationRT 
            });
        }

        #endregion

        #region Context Menu Handlers

        /// <summary>
        /// Jumps to the first file location of the selected message, and only when exactly one row
        /// is selected. A null file location collection brings up an information box instead.
        /// </summary>
        private void MenuItemEditLocation_Click(object sender, EventArgs e)
        {
            if (mOutputListView.SelectedIndices.Count == 1)
            {
                OutputMessage outputMessage = mOutputMessages[mSortedVirtualMap[mOutputListView.SelectedIndices[0]]];
                if (outputMessage.FileLocations != null)
                {
                    outputMessage.FileLocations.GotoLocation(0);
                }
                else
                {
                    MessageBox.Show(this, MainForm.RString("OUTPUT_WINDOW", "NO_FILE_LOC_INFO_MESSAGE"), MainForm.RString("OUTPUT_WINDOW", "NO_LOC_INFO_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Jumps to the first execution location of the single selected message, or shows an
        /// information box when the message has no execution location collection.
        /// </summary>
        private void MenuItemRTLocation_Click(object sender, EventArgs e)
        {
            if (mOutputListView.SelectedIndices.Count == 1)
            {
                OutputMessage outputMessage = mOutputMessages[mSortedVirtualMap[mOutputListView.SelectedIndices[0]]];
                if (outputMessage.ExecutionLocations != null)
                {
                    outputMessage.ExecutionLocations.GotoLocation(0);
                }
                else
                {
                    MessageBox.Show(this, MainForm.RString("OUTPUT_WINDOW", "NO_EXE_LOC_INFO_MESSAGE"), MainForm.RString("OUTPUT_WINDOW", "NO_LOC_INFO_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void MenuItemClearAll_Click(object sender, EventArgs e)
        {
            ClearAll();
        }

        private void MenuItemSelectAll_Click(object sender, EventArgs e)
        {
            SelectAllMessages();
        }

        /// <summary>
        /// Toggles the check mark and copies it into mDeleteOnStartingExecution, which the
        /// DeleteOnStartingExecution property exposes and GetLayout saves.
        /// </summary>
        private void MenuItemDeleteOnRestartingOrOnClosingExecutionWindow_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            item.Checked = !item.Checked;
            mDeleteOnStartingExecution = item.Checked;
        }

        /// <summary>
        /// The clicked item's Index is its mColumnInfo index, as built by CreateContextMenu. The
        /// list view is then rebuilt so the column is added or dropped.
        /// </summary>
        private void MenuItemShowColumn_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            item.Checked = !item.Checked;
            mColumnInfo[item.Index].mDisplayed = item.Checked;
            UpdateListView();    
        }

        /// <summary>
        /// Rebuilds the columns after mColumnInfo changes and re-sorts the map. Clear removes the
        /// headers as well as the items, so CreateColumns recreates them. The sort arrow is put
        /// back on the sorted column if that column is still shown, and the row count is set from
        /// the map afterward.
        /// </summary>
        private void UpdateListView()
        {
            // Disable the updating of the listview while updating it.
            mOutputListView.ItemCount = 0;
            mOutputListView.Clear();
            CreateColumns();

            if (mLastSortedColumnInfoIndex >= 0)
            {
                int columnHeaderIndex = -1;

                if (IsColumnInfoIndexVisible(mLastSortedColumnInfoIndex, out columnHeaderIndex))
                {
                    // Image 1 is the up arrow and image 0 the down arrow, in the order the
                    // constructor adds them, so an ascending sort shows the up arrow.
                    mOutputListView.SetColumnHeaderImage(columnHeaderIndex, mLastSortedAscending ? 1 : 0);
                }
            }
            SortListViewItems();

            // Enable the updating of the listview now that it is done.
            mOutputListView.SetItemCountWithNoInvalidateAndNoScroll(mSortedVirtualMap.Count);
        }

        /// <summary>
        /// Toggles one severity: item Index 0, 1 or 2 selects the Generic (Information), Warning or
        /// Error bit. Setting the bit adds back matching messages that also pass the category
        /// filter; clearing it removes them from the map. The row count is then refreshed. Any
        /// other index leaves severityFilter at 0, so only the check mark changes.
        /// </summary>
        private void MenuItemFilterSeverity_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            item.Checked = !item.Checked;

            int severityFilter = 0;
            OutputMessageSeverityTypes severity = 0;

            switch (item.Index)
            {
                case 0:
                    severityFilter = (int)SeverityFilters.Generic;
                    severity = OutputMessageSeverityTypes.OutputMsgSev_Information;
                    break;
                case 1:
                    severityFilter = (int)SeverityFilters.Warning;
                    severity = OutputMessageSeverityTypes.OutputMsgSev_Warning;
                    break;
                case 2:
                    severityFilter = (int)SeverityFilters.Error;
                    severity = OutputMessageSeverityTypes.OutputMsgSev_Error;
                    break;
            }

            if (severityFilter != 0)
            {
                if (item.Checked)
                {
                    mSeverityFilterMask |= severityFilter;
                    ShowSeverityMessages(severity);
                }
                else
                {
                    mSeverityFilterMask &= ~severityFilter;
                    HideSeverityMessages(severity);
                }

                mOutputListView.ItemCount = mSortedVirtualMap.Count;
            }
        }

        /// <summary>
        /// Toggles one category, keyed by the item's text. Checking it removes the category from
        /// the hidden list and adds back its messages that pass the severity filter. Unchecking it
        /// adds the category to the hidden list and drops its messages from the map, with the
        /// LastIndexOf test keeping the list free of duplicates.
        /// </summary>
        private void MenuItemFilterCategory_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            item.Checked = !item.Checked;
            if (item.Checked)
            {
                mCategoryFilterList.Remove(item.Text);
                ShowCategoryMessages(item.Text);              

            }
            else
            {
                int idx = mCategoryFilterList.LastIndexOf(item.Text);
                if (idx < 0)
                {
                    mCategoryFilterList.Add(item.Text);
                    HideCategoryMessages(item.Text);
                }
            }
            mOutputListView.ItemCount = mSortedVirtualMap.Count;
        }

        #endregion
        
        #region Constructors

        /// <summary>
        /// Order matters here. The header image list gets its two arrows before the columns exist,
        /// and the default categories must exist before CreateContextMenu builds the Category
        /// submenu. mOutputMessages is created last, so it is null until then.
        /// </summary>
        public OutputPaneCtrl()
        {

            InitializeComponent();

            // Rows and subitems take their icons from this shared image list, looked up by key in
            // mOutputListView_QueryItemImage.
            mOutputListView.SmallImageList = TSImages.ImageList;

            mOutputListToolTip = new TSToolTip(mOutputListView, components, mOutputListToolTip_QueryHasToolTip);
            mOutputListToolTip.HorizTextPadding += 1;
            

            if (!DesignMode)
            {
                // We add the custom ascending/descending arrows to the list view in the column
                // headers.

                mHeaderCtrlImageList.Images.Add(TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"]);
                // The down arrow lands at image index 0 and the up arrow at 1; every
                // SetColumnHeaderImage call uses 1 for ascending and 0 for descending.
                mHeaderCtrlImageList.Images.Add(TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_up.ico"]);
            }
            mOutputListView.SetColumnHeaderImageList(mHeaderCtrlImageList.Handle);
            CreateColumns();
            InitDefaultCategories();
            CreateContextMenu();


            mOutputMessages = MainForm.GetTSEngine().NewOutputMessages();
        }
        #endregion

        #region Dispose/Finalize

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The context menu is disposed on its own because it was created without the
            // components container, and SetLayout may have replaced it.
            mOutputContextMenu.Dispose();
        }
        #endregion

        #region ListView Setup

        /// <summary>
        /// Creates the child controls and wires up the list view's query events, which supply each
        /// row's text, image and color on demand, along with the click, double-click and
        /// width-change handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.mOutputListView = new Microsoft.Samples.VirtualListView.VirtualListView();
            this.mOutputListViewWithCustomBorderContainer = new NationalInstruments.TestStand.SeqEdit.Support.AddCustomBorderContainer();
            this.mOutputContextMenu = new System.Windows.Forms.ContextMenu();
            this.mHeaderCtrlImageList = new System.Windows.Forms.ImageList(this.components);
            this.mLabelForTextSize = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mOutputListView
            // 
            this.mOutputListView.ContextMenu = this.mOutputContextMenu;
            this.mOutputListView.FullRowSelect = true;
            this.mOutputListView.ItemCount = 0;
            this.mOutputListView.Location = new System.Drawing.Point(0, 0);
            this.mOutputListView.Name = "mOutputListView";
            this.mOutputListView.TabIndex = 0;
            this.mOutputListView.UseCompatibleStateImageBehavior = false;
            this.mOutputListView.View = System.Windows.Forms.View.Details;
            this.mOutputListView.QueryItemImage += new Microsoft.Samples.VirtualListView.QueryItemImageHandler(this.mOutputListView_QueryItemImage);
            this.mOutputListView.QueryItemText += new Microsoft.Samples.VirtualListView.QueryItemTextHandler(this.mOutputListView_QueryItemText);
            this.mOutputListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.mOutputListView_ColumnClick);
            this.mOutputListView.QueryItemTextColor += new Microsoft.Samples.VirtualListView.QueryItemTextColorHandler(this.mOutputListView_QueryItemTextColor);
            this.mOutputListView.DoubleClick += new System.EventHandler(this.mOutputListView_DoubleClick);
            this.mOutputListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.mOutputListView_ColumnWidthChanged);
            // 
            // mOutputListViewWithCustomBorderContainer
            // 
            this.mOutputListViewWithCustomBorderContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mOutputListViewWithCustomBorderContainer.Location = new System.Drawing.Point(0, 0);
            this.mOutputListViewWithCustomBorderContainer.Name = "mOutputListViewWithCustomBorderContainer";
            this.mOutputListViewWithCustomBorderContainer.Size = new System.Drawing.Size(680, 264);
            this.mOutputListViewWithCustomBorderContainer.TabIndex = 0;
            this.mOutputListViewWithCustomBorderContainer.ChildControl = this.mOutputListView;
            // 
            // mOutputContextMenu
            // 
            this.mOutputContextMenu.Popup += new System.EventHandler(this.mOutputContextMenu_Popup);
            // 
            // mHeaderCtrlImageList
            // 
            this.mHeaderCtrlImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.mHeaderCtrlImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.mHeaderCtrlImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mLabelForTextSize
            // 
            this.mLabelForTextSize.AutoSize = true;
            this.mLabelForTextSize.Location = new System.Drawing.Point(8, 240);
            this.mLabelForTextSize.Name = "mLabelForTextSize";
            this.mLabelForTextSize.Size = new System.Drawing.Size(89, 13);
            this.mLabelForTextSize.TabIndex = 8;
            this.mLabelForTextSize.Text = "LabelForTextSize";
            this.mLabelForTextSize.Visible = false;
            // 
            // OutputPaneCtrl
            // 
            this.Controls.Add(this.mOutputListViewWithCustomBorderContainer);
            this.Controls.Add(this.mLabelForTextSize);
            this.Name = "OutputPaneCtrl";
            this.Size = new System.Drawing.Size(680, 264);
            this.Load += new System.EventHandler(this.mOutputListView_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region List View Handlers
        /// <summary>
        /// Formats with the current culture's date and time settings. Sorting uses the DateTime
        /// itself, not this text.
        /// </summary>
        private static string GetTimeStamp(OutputMessage outputMessage)
        {
            return outputMessage.TimeStamp.ToString(DateTimeFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Maps a severity to its localized label; any value other than the three known ones is
        /// labeled as information.
        /// </summary>
        private static string GetTextFromSeverityType(OutputMessageSeverityTypes severity)
        {
            string text = "";
            switch (severity)
            {
                case OutputMessageSeverityTypes.OutputMsgSev_Error:
                    text = MainForm.RString("OUTPUT_WINDOW", "SEVERITY_ERROR");
                    break;
                case OutputMessageSeverityTypes.OutputMsgSev_Information:
                    text = MainForm.RString("OUTPUT_WINDOW", "SEVERITY_INFORMATION");
                    break;
                case OutputMessageSeverityTypes.OutputMsgSev_Warning:
                    text = MainForm.RString("OUTPUT_WINDOW", "SEVERITY_WARNING");
                    break;
                default:
                    text = MainForm.RString("OUTPUT_WINDOW", "SEVERITY_INFORMATION");
                    break;
            }

            return text;
        }


        /// <summary>
        /// Works like mOutputListView_QueryItemText but asks for tooltip text, which keeps line
        /// breaks in the message and gives the full path in the sequence file column. A row or map
        /// entry out of range, or an untagged column, gives empty text.
        /// </summary>
        private void mOutputListView_QueryItemTooltipText(int item, int subItem, out string text)
        {
            text = "";
            OutputMessage outputMessage = null;

            if ((item >= 0) && (mSortedVirtualMap.Count > item) && (mOutputMessages != null) && (mSortedVirtualMap[item] >= 0) && (mOutputMessages.Count > mSortedVirtualMap[item]))
            {
                outputMessage = mOutputMessages[mSortedVirtualMap[item]];
            }

            if (outputMessage != null)
            {
                if (mOutputListView.Columns[subItem].Tag != null)
                {
                    int colInfoIndex = (int)mOutputListView.Columns[subItem].Tag;
                    text = GetTextForColumn(outputMessage, (ColumnInfoIndex)colInfoIndex, false, true);
                }
            }
        }

        /// <summary>
        /// The virtual list view calls this for each visible cell. The row is translated through
        /// mSortedVirtualMap and the header's Tag picks the field; the untagged blank column 0 and
        /// any row out of range give empty text.
        /// </summary>
        private void mOutputListView_QueryItemText(int item, int subItem, out string text)
        {
            text = "";
            OutputMessage outputMessage = null;

            if ((item >= 0) && (mSortedVirtualMap.Count > item) && (mOutputMessages != null) && (mSortedVirtualMap[item] >= 0) && (mOutputMessages.Count > mSortedVirtualMap[item]))
            {
                outputMessage = mOutputMessages[mSortedVirtualMap[item]];
            }

            if (outputMessage != null)
            {
                if (mOutputListView.Columns[subItem].Tag != null)
                {
                    int colInfoIndex = (int)mOutputListView.Columns[subItem].Tag;
                    text = GetTextForColumn(outputMessage, (ColumnInfoIndex)colInfoIndex, false, false);
                }
            }
        }

        /// <summary>
        /// Returns the column's sort type, which decides how ListViewItemComparer casts and
        /// compares the keys.
        /// </summary>
        public ColumnTypes GetColumnType(ColumnInfoIndex columnIndex)
        {
            return mColumnInfo[(int)columnIndex].mColumnType;
        }

        /// <summary>
        /// Returns the sort key for one column. Text columns use their text, and the icon column
        /// uses the icon name so icons sort by name. Time uses the DateTime and Thread a double,
        /// with -1.0 for a message that has no execution location. The key's type must match the
        /// column's ColumnTypes entry.
        /// </summary>
        public object GetObjectToCompareForColumn(OutputMessage outputMessage, ColumnInfoIndex columnIndex)
        {
            object objectToSort = null;
            switch (columnIndex)
            {
                case ColumnInfoIndex.Icon:
                case ColumnInfoIndex.Message:
                case ColumnInfoIndex.Category:
                case ColumnInfoIndex.Severity:
                case ColumnInfoIndex.Step:
                case ColumnInfoIndex.Sequence:
                case ColumnInfoIndex.SeqFile:
                case ColumnInfoIndex.Execution:
                    objectToSort = GetTextForColumn(outputMessage, columnIndex, true, false);
                    break;

                case ColumnInfoIndex.Time:
                    objectToSort = outputMessage.TimeStamp;
                    break;

                case ColumnInfoIndex.Thread:
                    if ((outputMessage.ExecutionLocations != null)
                        && (outputMessage.ExecutionLocations.Count > 0))
                    {
                        objectToSort = (double)outputMessage.ExecutionLocations[0].ThreadId;
                    }
                    else
                    {
                        objectToSort = -1.0;
                    }
                    break;
            }

            return objectToSort;
        }

        /// <summary>
        /// Builds the shown, copied or tooltip text for one field. giveIconNameForIcons makes the
        /// icon column return the icon name instead of empty text. tooltip keeps line breaks in
        /// messages and gives the full sequence file path. Fields taken from a location read only
        /// the first one and give empty text when the message has none.
        /// </summary>
        public string GetTextForColumn(OutputMessage outputMessage, ColumnInfoIndex columnIndex, bool giveIconNameForIcons, bool tooltip)
        {
            string text = "";
            switch (columnIndex)
            {
                case ColumnInfoIndex.Icon:
                    if (giveIconNameForIcons)
                    {
                        text = outputMessage.IconName;
                    }
                    break;

                case ColumnInfoIndex.Message:
                    {
                        text = outputMessage.Message;
                        // In single-line cells and copied text, each CR LF, LF or CR becomes one
                        // space. CR LF is replaced first so that it does not turn into two spaces.
                        if (!tooltip)
                        {
                            text = text.Replace("\r\n", " ");
                            text = text.Replace("\n", " ");
                            text = text.Replace("\r", " ");
                        }
                        // Tabs are always expanded to four spaces, so in copied text the only tabs
                        // left are the column separators.
                        text = text.Replace("\t", "    ");
                        break;
                    }

                case ColumnInfoIndex.Time:
                    text = GetTimeStamp(outputMessage);
                    break;

                case ColumnInfoIndex.Category:
                    // An empty category shows as UncategorizedCategory, which matches how the
                    // category filter treats it.
                    text = outputMessage.Category.Length > 0 ? outputMessage.Category : UncategorizedCategory;
                    break;

                case ColumnInfoIndex.Severity:
                    text = GetTextFromSeverityType(outputMessage.Severity);
                    break;

                case ColumnInfoIndex.Thread:
                    if ((outputMessage.ExecutionLocations != null) && (outputMessage.ExecutionLocations.Count > 0))
                    {
                        text = MiscUtil.IntToString(outputMessage.ExecutionLocations[0].ThreadId, true);
                    }
                    break;

                case ColumnInfoIndex.Execution:
                    if ((outputMessage.ExecutionLocations != null) && (outputMessage.ExecutionLocations.Count > 0))
                    {
                        text = outputMessage.ExecutionLocations[0].ExecutionDisplayName;
                    }
                    break;

                case ColumnInfoIndex.SeqFile:
                    if ((outputMessage.FileLocations != null) && (outputMessage.FileLocations.Count > 0))
                    {
                        if (tooltip)
                        {
                            text = outputMessage.FileLocations[0].FilePath;
                            // An empty path gives the localized UNSAVED_FILE text, with %1
                            // replaced by the file's display name.
                            if (String.IsNullOrEmpty(text))
                            {
                                text = MainForm.RString("OUTPUT_WINDOW", "UNSAVED_FILE");
                               text = text.Replace("%1", outputMessage.FileLocations[0].FileDisplayName);
                            }
                        }
                        else
                        {
                            text = outputMessage.FileLocations[0].FileDisplayName;
                        }
                    }
                    break;

                case ColumnInfoIndex.Sequence:
                    if ((outputMessage.FileLocations != null) && (outputMessage.FileLocations.Count > 0))
                    {
                        text = outputMessage.FileLocations[0].SequenceName;
                    }
                    break;

                case ColumnInfoIndex.Step:
                    if ((outputMessage.FileLocations != null) && (outputMessage.FileLocations.Count > 0))
                    {
                        text = outputMessage.FileLocations[0].StepName;
                    }
                    break;

            }
            return text;
        }

        /// <summary>
        /// Only the icon column gets an image; subItem 0 is the blank column and gets none. The
        /// icon is looked up by name in the shared image list, and IndexOfKey returns -1 when the
        /// name is absent, which leaves the cell without an image.
        /// </summary>
        private void mOutputListView_QueryItemImage(int item, int subItem, out int imageIndex)
        {
            imageIndex = -1;
            OutputMessage outputMessage = null;

            if ((item >= 0) && (mSortedVirtualMap.Count > item) && (mOutputMessages != null) && (mSortedVirtualMap[item] >= 0) && (mOutputMessages.Count > mSortedVirtualMap[item]))
            {
                outputMessage = mOutputMessages[mSortedVirtualMap[item]];
            }

            if (outputMessage != null)
            {
                if (subItem != 0)
                {
                    if ((mOutputListView.Columns[subItem].Tag != null) && ((int)mOutputListView.Columns[subItem].Tag == (int)ColumnInfoIndex.Icon))
                    {
                        imageIndex = TSImages.ImageList.Images.IndexOfKey(outputMessage.IconName);
                    }
                }
            }
        }

        /// <summary>
        /// Each message carries its own color as an OLE color value, which ColorTranslator.FromOle
        /// converts. Rows out of range keep the system window text color.
        /// </summary>
        private void mOutputListView_QueryItemTextColor(int item, int subItem, out Color textColor)
        {
            textColor = SystemColors.WindowText;
            OutputMessage outputMessage = null;

            if ((item >= 0) && (mSortedVirtualMap.Count > item) && (mOutputMessages != null) && (mSortedVirtualMap[item] >= 0) && (mOutputMessages.Count > mSortedVirtualMap[item]))
            {
                outputMessage = mOutputMessages[mSortedVirtualMap[item]];
            }

            if (outputMessage != null)
            {
                Color color = ColorTranslator.FromOle((int)outputMessage.TextColor);
                textColor = color;
            }
        }

        /// <summary>
        /// Adds the subitem image style when the pane loads, so the icon column, which is a
        /// subitem, can draw its icon.
        /// </summary>
        private void mOutputListView_Load(object sender, EventArgs e)
        {
            mOutputListView.SetExtendedStyle(mOutputListView.GetExtendedStyle() | LVS_EX_SUBITEMIMAGES);
        }

        /// <summary>
        /// Cycles the clicked column through ascending, descending and unsorted, moves the arrow,
        /// then re-sorts. Clicks on the blank column 0, or while no row is shown, are ignored. For
        /// example, clicking Time three times sorts ascending (up arrow), then descending (down
        /// arrow), then sets mLastSortedColumnInfoIndex to -1, which restores arrival order.
        /// </summary>
        private void mOutputListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if ((mSortedVirtualMap.Count > 0)
                && (e.Column >= 1))
            {
                // Reset the sorting arrow image on the last clicked column.
                if (mLastSortedColumnInfoIndex >= 0)
                {
                    int columnHeaderIndex = -1;

                    if (IsColumnInfoIndexVisible(mLastSortedColumnInfoIndex, out columnHeaderIndex))
                    {
                        mOutputListView.SetColumnHeaderImage(columnHeaderIndex, -1);
                    }
                }

                // Use 3 states for sorting: 1st click = ascending, 2nd click = decending, 3rd click = clear column.
                if (mLastSortedColumnInfoIndex == (int)mOutputListView.Columns[e.Column].Tag)
                {
                    if (mLastSortedAscending)
                    {
                        mLastSortedAscending = false;
                    }
                    else
                    {
                        mLastSortedColumnInfoIndex = -1;
                    }
                }
                else
                {
                    mLastSortedColumnInfoIndex = (int)mOutputListView.Columns[e.Column].Tag;
                    mLastSortedAscending = true;
                }

                // Set the new sorting arrow image if we still have a column to sort.
                if (mLastSortedColumnInfoIndex >= 0)
                {
                    int columnHeaderIndex = -1;

                    if (IsColumnInfoIndexVisible(mLastSortedColumnInfoIndex, out columnHeaderIndex))
                    {
                        mOutputListView.SetColumnHeaderImage(columnHeaderIndex, mLastSortedAscending ? 1 : 0);
                    }
                }

                using (new AutoWaitCursor())
                {
                    SortListViewItems();
                }

                // The rows are virtual and the item count is unchanged, so the view is redrawn to
                // show the new order.
                mOutputListView.Invalidate();
            }
        }

        /// <summary>
        /// Sorts the map in place. With a sort column, it orders by that column's key in the chosen
        /// direction, breaking ties by message index; otherwise it orders by message index, which
        /// is arrival order.
        /// </summary>
        private void SortListViewItems()
        {
            if (mLastSortedColumnInfoIndex >= 0)
            {
                ListViewItemComparer customComparer =
                    new ListViewItemComparer(this, mOutputMessages, mLastSortedAscending, mLastSortedColumnInfoIndex);
                // A new comparer is built for each sort, so its cached keys never outlive that
                // sort.
                mSortedVirtualMap.Sort(customComparer);
            }
            else
            {
                mSortedVirtualMap.Sort();
            }
        }

        /// <summary>
        /// Orders message indexes (the values in mSortedVirtualMap) by one column's key. Keys are
        /// computed on first use and cached by message index, so each message's key is built at
        /// most once per comparer. The cache is sized to the message count at construction, so
        /// every index compared must be below that count.
        /// </summary>
        private class ListViewItemComparer : IComparer<int>
        {
            // Member Fields and Constructor
            private OutputPaneCtrl mOutputPaneCtrl;
            private OutputMessages mOutputMessages;
            private ColumnTypes mColumnType;

            public ListViewItemComparer(OutputPaneCtrl outputPaneCtrl, OutputMessages outputMessages, bool sortAscending, int columnInfoIndex)
            {
                mOutputPaneCtrl = outputPaneCtrl;
                mOutputMessages = outputMessages;
                mSortAscending = sortAscending;
                mColumnInfoIndex = columnInfoIndex;

                // Create an array to cache objects while sorting.
                for (int i = 0; i < outputMessages.Count; i++)
                {
                    mCachedObject.Add(null);
                }
            }

            /// <summary>
            /// Reads or computes both keys, stores them in the cache, then compares them by column
            /// type, swapping the operands for a descending sort. Equal keys fall back to the
            /// message indexes in the same direction, so two distinct messages never compare equal.
            /// For example, equal text at indexes 4 and 9 sorts 4 before 9 ascending and 9 before 4
            /// descending.
            /// </summary>
            public int Compare(int element1Index, int element2Index)
            {
                object elementToCompare1 = mCachedObject[element1Index];
                object elementToCompare2 = mCachedObject[element2Index];
                int result = 0;
                OutputMessage outputMessage1 = null;
                OutputMessage outputMessage2 = null;

                if (elementToCompare1 == null)
                {
                    outputMessage1 = mOutputMessages[element1Index];
                }

                if (elementToCompare2 == null)
                {
                    outputMessage2 = mOutputMessages[element2Index];
                }

                if (mColumnInfoIndex >= 0)
                {
                    // The column type is reread on every call; it decides which cast the switch
                    // below uses.
                    mColumnType = mOutputPaneCtrl.GetColumnType((ColumnInfoIndex)mColumnInfoIndex);

                    if (outputMessage1 != null)
                    {
                        elementToCompare1 = mOutputPaneCtrl.GetObjectToCompareForColumn(outputMessage1, (ColumnInfoIndex)mColumnInfoIndex);
                    }

                    if (outputMessage2 != null)
                    {
                        elementToCompare2 = mOutputPaneCtrl.GetObjectToCompareForColumn(outputMessage2, (ColumnInfoIndex)mColumnInfoIndex);
                    }
                }

                mCachedObject[element1Index] = elementToCompare1;
                mCachedObject[element2Index] = elementToCompare2;

                switch (mColumnType)
                {
                    case ColumnTypes.Alpha:
                        string s1 = (string)elementToCompare1;
                        string s2 = (string)elementToCompare2;
                        if (mSortAscending)
                        {
                            result = s1.CompareTo(s2);
                        }
                        else
                        {
                            result = s2.CompareTo(s1);
                        }
                        break;

                    case ColumnTypes.DateTimeValue:
                        DateTime dt1 = (DateTime)elementToCompare1;
                        DateTime dt2 = (DateTime)elementToCompare2;
                        if (mSortAscending)
                        {
                            result = dt1.CompareTo(dt2);
                        }
                        else
                        {
                            result = dt2.CompareTo(dt1);
                        }
                        break;

                    case ColumnTypes.Numeric:
                        double d1 = (double)elementToCompare1;
                        double d2 = (double)elementToCompare2;
                        if (mSortAscending)
                        {
                            result = d1.CompareTo(d2);
                        }
                        else
                        {
                            result = d2.CompareTo(d1);
                        }
                        break;

                    default:
                        result = 0;
                        break;
                }

                if (result == 0)
                {
                    if (mSortAscending)
                    {
                        result = element1Index.CompareTo(element2Index);
                    }
                    else
                    {
                        result = element2Index.CompareTo(element1Index);
                    }
                }
                return result;
            }

            // Member fields
            private bool mSortAscending;
            private int mColumnInfoIndex;
            private List<object> mCachedObject = new List<object>();
        }

        /// <summary>
        /// Label area of one cell in client coordinates; the tooltip uses it as the region to fit.
        /// </summary>
        Rectangle GetSubItemLabelRect(int listindex, int subitem)
        {
            Rectangle rect = mOutputListView.SubItemRect(listindex, subitem, SubItemRectArea.LVIR_LABEL);
            return rect;
        }


        /// <summary>
        /// Hit-tests the point for a row and subitem. Any tagged column on a row fills in the
        /// cell's label rectangle and the tooltip text, and returns true even when the text is
        /// empty. Points outside the client area, off any row, or on the blank column return false.
        /// A sequence file tip with text asks for the text centered beside an icon.
        /// </summary>
        private bool mOutputListToolTip_QueryHasToolTip(Point location, out Rectangle areaToFit, out string tipText, out TSToolTip.TSToolTipFlags toolTipFlags)
        {
            // Start with default values for out parameters.
            areaToFit = new Rectangle(0, 0, 0, 0);
            tipText = "";
            toolTipFlags = TSToolTip.TSToolTipFlags.Default;

            if (mOutputListView.ClientRectangle.Contains(location))
            {
                int iSubItem;
                int iListIndex = mOutputListView.SubItemHitTest(location.X, location.Y, out iSubItem);

                if (iListIndex >= 0)
                {
                    // Make sure we have actual column data to look at.
                    if (mOutputListView.Columns[iSubItem].Tag != null)
                    {
                        int iColInfo = (int)mOutputListView.Columns[iSubItem].Tag;
                        areaToFit = GetSubItemLabelRect(iListIndex, iSubItem);
                        mOutputListToolTip.SetVerticalPaddingBasedOnOneLineCellHeight(areaToFit.Height, true, false);

                        mOutputListView_QueryItemTooltipText(iListIndex, iSubItem, out tipText);

                        
                        if (!string.IsNullOrEmpty(tipText) && iColInfo == (int)ColumnInfoIndex.SeqFile)
                        {
                            toolTipFlags = TSToolTip.TSToolTipFlags.CenterVerticalTextWithIcon;
                        }
                        return true;    // have a tip!
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does the same as Edit location: opens the first file location of the single selected
        /// message.
        /// </summary>
        private void mOutputListView_DoubleClick(object sender, EventArgs e)
        {
            if (mOutputListView.SelectedIndices.Count == 1)
            {
                OutputMessage outputMessage = mOutputMessages[mSortedVirtualMap[mOutputListView.SelectedIndices[0]]];
                if (outputMessage.FileLocations != null)
                {
                    outputMessage.FileLocations.GotoLocation(0);
                }
                else
                {
                    MessageBox.Show(this, MainForm.RString("OUTPUT_WINDOW", "NO_FILE_LOC_INFO_MESSAGE"), MainForm.RString("OUTPUT_WINDOW", "NO_LOC_INFO_MESSAGE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        #endregion

        #region IHostSupport Methods


        /// <summary>
        /// Copy must run first, because deleting removes the very messages whose text is copied.
        /// </summary>
        private void CutOutputMessages()
        {
            CopyMessagesToClipboard();
            DeleteOutputMessages();
        }

        public bool DeleteOnStartingExecution
        {
            get
            {
                return mDeleteOnStartingExecution;
            }
        }

        /// <summary>
        /// Removes messages tied to executions, except those whose first execution location matches
        /// an execution in the given collection that is not stopped. Messages of stopped
        /// executions, and of executions not in the collection, are removed. Messages with a null
        /// or empty location list stay. The map is then rebuilt from scratch.
        /// </summary>
        public void DeleteExecutionOutputMessages(Executions executions)
        {
            List<int> indexesToRemove = new List<int>();

            for (int i = 0; i < mOutputMessages.Count; i++)
            {
                if (mOutputMessages[i].ExecutionLocations != null)
                {
                    bool removeMessage = true;

                    if (mOutputMessages[i].ExecutionLocations.Count > 0)
                    {
                        foreach (Execution execution in executions)
                        {
                            // Only the first execution location of a message is matched against
                            // the execution ids.
                            if (mOutputMessages[i].ExecutionLocations[0].ExecutionId == execution.Id)
                            {
                                // Only delete the outputs of executions that have stopped.
                                if (MainForm.GetMainForm().mApplicationManager.GetRunState(execution) == ExecutionRunStates.ExecRunState_Stopped)
                                {
                                    break;
                                }
                                else
                                {
                                    removeMessage = false;
                                    break;
                                }
                            }
                        }

                        if (removeMessage)
                        {
                            indexesToRemove.Add(i);
                        }
                    }
                }
            }

            // The indexes were gathered in ascending order, so each earlier removal shifts later
            // ones down by one; subtracting i makes up for that. For example, [2, 5] removes index
            // 2, then index 4, which was the old 5.
            for (int i = 0; i < indexesToRemove.Count; i++)
            {
                mOutputMessages.Remove(indexesToRemove[i] - i);
            }

            // After the removals the old map holds stale indexes, so it is cleared and every
            // remaining message is filtered and inserted again in sort order.
            mSortedVirtualMap.Clear();
            FilterAndSortNewMessages(0);

            mOutputListView.SetItemCountWithNoScroll(mSortedVirtualMap.Count);
        }
        
        /// <summary>
        /// Searches the application manager's executions for the id. Returns true only when the
        /// matching execution is paused, and false when no execution matches.
        /// </summary>
        private static bool IsExecutionPaused(int executionID)
        {
            foreach (Execution execution in MainForm.GetMainForm().mApplicationManager.Executions)
            {
                if (executionID == execution.Id)
                {
                    if (MainForm.GetMainForm().mApplicationManager.GetRunState(execution) == ExecutionRunStates.ExecRunState_Paused)
                    {
                        return true;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the messages of the selected rows. Rows are mapped to message indexes and sorted
        /// ascending, so the shift correction below applies as in DeleteExecutionOutputMessages.
        /// The map is then rebuilt because its indexes are stale.
        /// </summary>
        private void DeleteOutputMessages()
        {
            if (mOutputListView.SelectedIndices.Count > 0)
            {
                List<int> selectedIndices = new List<int>();
                for (int i = 0; i < mOutputListView.SelectedIndices.Count; i++)
                {
                    int currentIndex = mSortedVirtualMap[mOutputListView.SelectedIndices[i]];
                    selectedIndices.Add(currentIndex);
                }

                selectedIndices.Sort();

                // Offset the the item to remove by i since we are removing them from the collection making indexes shift for every item remove.
                for (int i = 0; i < selectedIndices.Count; i++)
                {
                    mOutputMessages.Remove(selectedIndices[i] - i);
                }

                mSortedVirtualMap.Clear();
                FilterAndSortNewMessages(0);

                mOutputListView.SetItemCountWithNoScroll(mSortedVirtualMap.Count);
            }
        }

        /// <summary>
        /// Adds a Category menu item for each category not seen before among the messages from
        /// oldNumMessages on. Empty categories are skipped because UncategorizedCategory already
        /// has an item. The submenu is reached by position, so this depends on the item order set
        /// in CreateContextMenu.
        /// </summary>
        private void CreateCategoryMenuItems(int oldNumMessages)
        {
            int newNumMessages = mOutputMessages.Count;

            if (newNumMessages > oldNumMessages)
            {
                for (int i = oldNumMessages; i < newNumMessages; i++)
                {
                    string category = mOutputMessages[i].Category;
                    if (category.Length > 0)
                    {
                        // If the category is not in the menu yet, create a new menu item for it and add it.
                        if (!mCategoryList.Contains(category))
                        {
                            mCategoryList.Add(category);

                            MenuItem outputWindowMenuItem = mOutputContextMenu.MenuItems[1];
                            MenuItem categoryMenuItem = outputWindowMenuItem.MenuItems[1];

                            categoryMenuItem.Enabled = true;
                            
                            MenuItem miCat = new MenuItem(category, new EventHandler(MenuItemFilterCategory_Click));
                            miCat.Checked = !mCategoryFilterList.Contains(category);
                            categoryMenuItem.MenuItems.Add(miCat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the oldest messages beyond mMaxNumMessages and keeps the map in step. Map entries
        /// for the dropped indexes 0..n-1 are removed by value, then every remaining entry is
        /// shifted down by n, and n is returned. For example, with a cap of 10000 and 10003 stored,
        /// messages 0-2 and map values 0, 1 and 2 go, and map value 7 becomes 4.
        /// </summary>
        private int DeleteOldMessages()
        {
            int numberOfMessagesToDelete = 0;

            int numMessages = mOutputMessages.Count;
            int i = 0;

            if (numMessages > mMaxNumMessages)
            {
                numberOfMessagesToDelete = numMessages - mMaxNumMessages;
                for (i = 0; i < numberOfMessagesToDelete; i++)
                {
                    mOutputMessages.Remove(0);
                    // List<int>.Remove removes by value here: the map entry that points at the
                    // i-th oldest message.
                    mSortedVirtualMap.Remove(i);
                }

                for (i = 0; i < mSortedVirtualMap.Count; i++)
                {
                    mSortedVirtualMap[i] = mSortedVirtualMap[i] - numberOfMessagesToDelete;
                }
            }

            return numberOfMessagesToDelete;
        }

        /// <summary>
        /// An empty category is checked as UncategorizedCategory; a category passes when it is not
        /// in the hidden list.
        /// </summary>
        private bool PassCategoryFilter(string category)
        {
            string categoryText = category;
            if (categoryText.Length == 0)
            {
                categoryText = UncategorizedCategory;
            }
            int idx = mCategoryFilterList.LastIndexOf(categoryText);
            return (idx < 0);
        }

        /// <summary>
        /// Tests the matching bit in the mask; a severity other than the three known ones always
        /// passes.
        /// </summary>
        private bool PassSeverityFilter(OutputMessageSeverityTypes severity)
        {
            bool pass = true;
            switch (severity)
            {
                case OutputMessageSeverityTypes.OutputMsgSev_Error:
                    pass = ((mSeverityFilterMask & (int)SeverityFilters.Error) != 0);
                    break;
                case OutputMessageSeverityTypes.OutputMsgSev_Information:
                    pass = ((mSeverityFilterMask & (int)SeverityFilters.Generic) != 0);
                    break;
                case OutputMessageSeverityTypes.OutputMsgSev_Warning:
                    pass = ((mSeverityFilterMask & (int)SeverityFilters.Warning) != 0);
                    break;
            }

            return pass;
        }

        /// <summary>
        /// Removes each map entry whose message is in the category, counting empty categories when
        /// the category is UncategorizedCategory. Matches are collected first and removed by value
        /// afterward, because removing while walking the map forward would skip entries.
        /// </summary>
        private void HideCategoryMessages(string category)
        {
            bool useUncategorized = (category == UncategorizedCategory);
            List<int> itemsToRemove = new List<int>();

            for (int i = 0; i < mSortedVirtualMap.Count; i++)
            {
                if (mOutputMessages[mSortedVirtualMap[i]].Category == category || (useUncategorized && mOutputMessages[mSortedVirtualMap[i]].Category.Length == 0))
                {
                    itemsToRemove.Add(mSortedVirtualMap[i]);
                }
            }
            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                int idx = itemsToRemove[i];
                mSortedVirtualMap.Remove(idx);
            }
        }

        /// <summary>
        /// Adds back each message of the category that also passes the severity filter;
        /// AddToSortedMap skips any already present. With no sort column AddToSortedMap appends, so
        /// the map is re-sorted by index to restore arrival order.
        /// </summary>
        private void ShowCategoryMessages(string category)
        {
            bool useUncategorized = (category == UncategorizedCategory);
            for (int i = 0; i < mOutputMessages.Count; i++)
            {
                if ((mOutputMessages[i].Category == category) || (useUncategorized && mOutputMessages[i].Category.Length == 0))
                {
                    if (PassSeverityFilter(mOutputMessages[i].Severity))
                    {
                        AddToSortedMap(i);
                    }
                }
            }
            if (mLastSortedColumnInfoIndex < 0)
            {
                mSortedVirtualMap.Sort();
            }
        }

        /// <summary>
        /// Applies every hidden category to the current map and refreshes the row count; SetLayout
        /// calls it after loading a layout.
        /// </summary>
        private void UpdateCategoryMessages()
        {
            for (int i = 0; i < mCategoryFilterList.Count; i++)
            {
                HideCategoryMessages(mCategoryFilterList[i]);
            }

            mOutputListView.ItemCount = mSortedVirtualMap.Count;
        }

        /// <summary>
        /// Uses the same two-pass removal as HideCategoryMessages, matching on severity instead of
        /// category.
        /// </summary>
        private void HideSeverityMessages(OutputMessageSeverityTypes severity)
        {
            // This removes all items of this severity from the current sorted, filtered list.

            List<int> itemsToRemove = new List<int>();

            for (int i = 0; i < mSortedVirtualMap.Count; i++)
            {
                if (mOutputMessages[mSortedVirtualMap[i]].Severity == severity)
                {
                    itemsToRemove.Add(mSortedVirtualMap[i]);
                }
            }
            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                int idx = itemsToRemove[i];
                mSortedVirtualMap.Remove(idx);
            }
        }

        /// <summary>
        /// Adds messages of the severity that pass the category filter, then restores index order
        /// when nothing is sorted, as ShowCategoryMessages does.
        /// </summary>
        private void ShowSeverityMessages(OutputMessageSeverityTypes severity)
        {
            for (int i = 0; i < mOutputMessages.Count; i++)
            {
                if ((mOutputMessages[i].Severity == severity) && (PassCategoryFilter(mOutputMessages[i].Category)))
                {
                    AddToSortedMap(i);
                }
            }
            if (mLastSortedColumnInfoIndex < 0)
            {
                mSortedVirtualMap.Sort();
            }
        }

        /// <summary>
        /// Brings the map in line with the whole severity mask by showing or hiding each of the
        /// three severities in turn, then refreshes the row count.
        /// </summary>
        private void UpdateSeverityMessages()
        {
            if ((mSeverityFilterMask & (int)SeverityFilters.Generic) != 0)
            {
                ShowSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Information);
            }
            else
            {
                HideSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Information);
            }

            if ((mSeverityFilterMask & (int)SeverityFilters.Warning) != 0)
            {
                ShowSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Warning);
            }
            else
            {
                HideSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Warning);
            }

            if ((mSeverityFilterMask & (int)SeverityFilters.Error) != 0)
            {
                ShowSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Error);
            }
            else
            {
                HideSeverityMessages(OutputMessageSeverityTypes.OutputMsgSev_Error);
            }

            mOutputListView.ItemCount = mSortedVirtualMap.Count;
        }

        /// <summary>
        /// Puts one message index into the map unless it is already there. With a sort column the
        /// insertion point is found by a binary search; otherwise the index is appended, and
        /// callers re-sort when indexes arrive out of order.
        /// </summary>
        private void AddToSortedMap(int index)
        {
            if (mSortedVirtualMap.Count > 0)
            {
                if (mSortedVirtualMap.LastIndexOf(index) < 0)  // This message index is not already in the map.
                {
                    if (mLastSortedColumnInfoIndex >= 0)
                    {
                        // Do a search and insert
                        int first = 0;
                        int numToScan = mSortedVirtualMap.Count;
                        int last = mSortedVirtualMap.Count - 1;
                        int insertLocation = -1;
                        int middle = 0;

                        ListViewItemComparer customComparer =
                            new ListViewItemComparer(this, mOutputMessages, mLastSortedAscending, mLastSortedColumnInfoIndex);

                        // Halves [first, last] until at most MinimumNumberOfElementsToScan entries
                        // remain. Compare never returns 0 for distinct indexes, so 0 or more means
                        // the new message goes after middle. For example, with 5 entries middle is
                        // 2; if the new message sorts after it, first becomes 3 and the range 3..4
                        // is left to scan.
                        while (numToScan > OutputPaneCtrl.MinimumNumberOfElementsToScan)
                        {
                            middle = first + ((last - first) / 2);

                            int compareVal = customComparer.Compare(index, mSortedVirtualMap[middle]);

                            if (compareVal >= 0)
                            {
                                first = middle + 1;
                                if (first > mSortedVirtualMap.Count - 1)
                                {
                                    first = mSortedVirtualMap.Count - 1;
                                }
                                numToScan = last - first + 1;
                            }
                            else
                            {
                                last = middle - 1;
                                if (last < 0)
                                {
                                    last = 0;
                                }
                                numToScan = last - first + 1;
                            }
                        }

                        // insertLocation is still -1 here. The linear scan picks the first entry
                        // in the range that the new message sorts before, or the slot after last
                        // when it sorts after them all.
                        if (insertLocation < 0)
                        {
                            for (int i = first; i <= last; i++)
                            {
                                int compareVal = customComparer.Compare(index, mSortedVirtualMap[i]);

                                if (compareVal < 0)
                                {
                                    insertLocation = i;
                                    break;
                                }
                            }

                            if (insertLocation < 0)
                            {
                                insertLocation = last + 1;
                            }
                        }
                        mSortedVirtualMap.Insert(insertLocation, index);
                    }
                    else
                    {
                        mSortedVirtualMap.Add(index);
                    }
                }
            }
            else
            {
                mSortedVirtualMap.Add(index);
            }
        }

        /// <summary>
        /// Filters messages from oldNumMessages to the end and inserts those that pass both
        /// filters. Passing 0 filters the whole collection again, which the delete methods do after
        /// clearing the map.
        /// </summary>
        private void FilterAndSortNewMessages(int oldNumMessages)
        {
            int newNumMessages = mOutputMessages.Count;
            if (newNumMessages > oldNumMessages)
            {
                for (int i = oldNumMessages; i < newNumMessages; i++)
                {
                    string category = mOutputMessages[i].Category;
                    OutputMessageSeverityTypes severity = mOutputMessages[i].Severity;

                    if (PassCategoryFilter(category) && PassSeverityFilter(severity))
                    {
                        AddToSortedMap(i);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a UI message that carries output messages. It copies them into mOutputMessages,
        /// drops those whose category starts with the given prefix and trims to mMaxNumMessages. It
        /// then adds menu items for new categories, filters the new messages into the map and
        /// updates the list. Data that is not an OutputMessages object, or an empty batch, is
        /// ignored.
        /// </summary>
        public void GetEngineMessages(_ApplicationMgrEvents_UIMessageEventEvent e)
        {
            OutputMessages messages = e.uiMsg.ActiveXData as OutputMessages;

            if ((messages != null)
                && (messages.Count > 0))
            {
                int numMessages = mOutputMessages.Count;

                messages.CopyMessagesToCollection(mOutputMessages);

                int newNumMessages = mOutputMessages.Count;
                // Walks the new messages backward, so each removal leaves the lower indexes still
                // to be visited unchanged.
                for (int i = newNumMessages - 1; i >= numMessages; i--)
                {
                    if (mOutputMessages[i].Category.StartsWith("NI Data -", StringComparison.Ordinal))
                    {
                        mOutputMessages.Remove(i);
                    }
                }

                int numDeleted = DeleteOldMessages();
                // Trimming old messages shifts the new ones down, so the start of the new block
                // moves by the same amount, clamped at 0 when more were deleted than existed
                // before. For example, with 9990 stored, 20 arriving and a cap of 10000, 10 are
                // deleted and the new block starts at 9980.
                numMessages = (numMessages - numDeleted) > 0 ? (numMessages - numDeleted) : 0;

                CreateCategoryMenuItems(numMessages);

                bool addedFirstItem = (mSortedVirtualMap.Count == 0);
                int numItems = mSortedVirtualMap.Count;
                FilterAndSortNewMessages(numMessages);

                // The list is updated only when at least one new message passed the filters.
                if (mSortedVirtualMap.Count > numItems)
                {
                    // Checked before the count grows: if the bottom row was in view, the new last
                    // row is scrolled into view afterward.
                    bool lastItemVisible = mOutputListView.IsLastItemVisible();

                    mOutputListView.SetItemCountWithNoScroll(mSortedVirtualMap.Count);

                    if (lastItemVisible)
                    {
                        mOutputListView.SetItemVisible(mOutputListView.ItemCount - 1);
                    }

                    // When the list was empty before this batch, its last row is selected and
                    // focused.
                    if (addedFirstItem)
                    {
                        mOutputListView.SelectItem(mSortedVirtualMap.Count - 1, true);
                        mOutputListView.FocusItem(mSortedVirtualMap.Count - 1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every message, rebuilds the headers that Clear removed and resets the sort
        /// state, so the next column click starts with ascending.
        /// </summary>
        private void ClearAll()
        {
            mOutputListView.ItemCount = 0;
            mOutputListView.Clear();
            
            // mOutputMessages is null only until the constructor has finished.
            if (mOutputMessages != null)
            {
                mOutputMessages.Clear();
            }

            CreateColumns();
            mSortedVirtualMap.Clear();
            
            if (mLastSortedColumnInfoIndex >= 0)
            {
                int columnHeaderIndex = -1;
                if (IsColumnInfoIndexVisible(mLastSortedColumnInfoIndex, out columnHeaderIndex))
                {
                    mOutputListView.SetColumnHeaderImage(columnHeaderIndex, -1);
                }
            }
            mLastSortedColumnInfoIndex = -1;
            mLastSortedAscending = false;
        }

        /// <summary>
        /// Returns the current settings, not a fixed default.
        /// </summary>
        public OutputWindowLayout GetDefaultLayout()
        {
            return GetLayout();
        }

        public OutputWindowLayout GetLayout()
        {
            return new OutputWindowLayout(mCategoryFilterList, mMaxNumMessages, mSeverityFilterMask, mColumnInfo, mDeleteOnStartingExecution);
        }

        /// <summary>
        /// Snapshot of the pane's settings. The column array is cloned, which copies each
        /// ColumnInfo struct, so later width or visibility changes in the pane leave the snapshot
        /// as it was. The category filter list is stored by reference.
        /// </summary>
        [Serializable]
        public struct OutputWindowLayout
        {
            public List<string> mCategoryFilterList;
            public int mMaxNumMesssages;
            public int mSeverityFilterMask;
            public ColumnInfo[] mColumnInfo;
            public bool mDeleteOnRestartingOrOnClosingExecutionWindow;

            public OutputWindowLayout(List<string> categoryFilterList, int maxNumMessages, int severityFilterMask, ColumnInfo[] columnInfo, bool deleteOnRestartingOrOnClosingExecutionWindow)
            {
                mCategoryFilterList = categoryFilterList;
                mMaxNumMesssages = maxNumMessages;
                mSeverityFilterMask = severityFilterMask;
                mColumnInfo = (ColumnInfo[])columnInfo.Clone();
                mDeleteOnRestartingOrOnClosingExecutionWindow = deleteOnRestartingOrOnClosingExecutionWindow;
            }
        }

        /// <summary>
        /// Applies a saved layout in order: settings first, then hidden categories added to the
        /// category list so they get menu items. The columns are relocalized and rebuilt, the
        /// severity and category filters are applied to the map again, and the context menu is
        /// recreated to match. The layout's category filter list object becomes the pane's own
        /// list.
        /// </summary>
        public void SetLayout(OutputWindowLayout layout)
        {
            mDeleteOnStartingExecution = layout.mDeleteOnRestartingOrOnClosingExecutionWindow;
            mCategoryFilterList = layout.mCategoryFilterList;

            for (int i = 0; i < mCategoryFilterList.Count; i++)
            {
                if (!mCategoryList.Contains(mCategoryFilterList[i]))
                {
                    mCategoryList.Add(mCategoryFilterList[i]);
                }
            }

            mMaxNumMessages = layout.mMaxNumMesssages;
            mSeverityFilterMask = layout.mSeverityFilterMask;
            // Cloned so that edits made through the pane leave the layout's array untouched.
            mColumnInfo = (ColumnInfo[])layout.mColumnInfo.Clone();
            // Header text is rebuilt from each localization tag rather than taken from the saved
            // layout.
            RelocalizeColumnInfo();
            UpdateListView();
            UpdateSeverityMessages();
            UpdateCategoryMessages();

            // The old menu is disposed and a new one attached with its Popup handler, because
            // CreateContextMenu only appends items.
            mOutputContextMenu.Dispose();
            mOutputContextMenu = new ContextMenu();
            mOutputListView.ContextMenu = mOutputContextMenu;
            this.mOutputContextMenu.Popup += new System.EventHandler(this.mOutputContextMenu_Popup);
            CreateContextMenu();
        }

        private void RelocalizeColumnInfo()
        {
            for (int i = 0; i < mColumnInfo.Length; i++)
            {
                if (mColumnInfo[i].mLocalizationTag.Length > 0)
                {
                    mColumnInfo[i].mHeaderText = MainForm.RString("OUTPUT_WINDOW", mColumnInfo[i].mLocalizationTag);
                }
                else
                {
                    mColumnInfo[i].mHeaderText = "";
                }
            }
        }

        /// <summary>
        /// Settings for one column, serialized as part of OutputWindowLayout; the header text is
        /// resolved from the localization tag when the entry is built.
        /// </summary>
        [Serializable]
        public struct ColumnInfo
        {
            public string mHeaderText;
            public string mLocalizationTag;
            public ColumnTypes mColumnType;
            public bool mDisplayed;
            public int mWidth;

            public ColumnInfo(string localizationTag, ColumnTypes columnType, bool displayed, int width)
            {
                if (localizationTag.Length > 0)
                {
                    mHeaderText = MainForm.RString("OUTPUT_WINDOW", localizationTag);
                }
                else
                {
                    mHeaderText = "";
                }
                mLocalizationTag = localizationTag;
                mColumnType = columnType;
                mDisplayed = displayed;
                mWidth = width;
            }
        }

        /// <summary>
        /// Picks the cast and comparison that ListViewItemComparer uses for a column's keys.
        /// </summary>
        public enum ColumnTypes
        {
            Alpha,
            Numeric,
            DateTimeValue
        };

        /// <summary>
        /// The order must match the entries of mColumnInfo, because header Tags are array positions
        /// cast to this enum.
        /// </summary>
        public enum ColumnInfoIndex
        {
            Icon,
            Message,
            Time,
            Category,
            Severity,
            Step,
            Sequence,
            SeqFile,
            Execution,
            Thread
        };
        #endregion

        #region Edit Menu Support

        /// <summary>
        /// Selects the rows one at a time; with no rows it does nothing.
        /// </summary>
        private void SelectAllMessages()
        {
            for (int i = 0; i < mOutputListView.ItemCount; i++)
            {
                mOutputListView.SelectItem(i, true);
            }
        }

        private void CopyMessagesToClipboard()
        {
            // First get a copy of the selected messages as a tab separated text string.
            string data = GetSelectedOutputMessagesTabSeparatedText();

            // Only set the clipboard if we have valid text.
            if (data.Length > 0)
            {
                // The text is stored with conversion to other formats allowed, which is what the
                // true argument does.
                DataObject dataObject = new DataObject();
                dataObject.SetData(DataFormats.Text, true, data);
                Clipboard.SetDataObject(dataObject);
            }
        }

        /// <summary>
        /// Builds one line for each selected row, in SelectedIndices order, joined by CR LF. Within
        /// a line, the displayed columns appear in header order, separated by tabs, skipping the
        /// blank column and the icon column (Tag 0). For example, with Message and Time shown and
        /// two rows selected, the result is m1 TAB t1, CR LF, m2 TAB t2.
        /// </summary>
        private string GetSelectedOutputMessagesTabSeparatedText()
        {
            string output = "";

            // Only do something if we have a selected item.
            if (mOutputListView.SelectedIndices.Count > 0)
            {
                for (int i = 0; i < mOutputListView.SelectedIndices.Count; i++)
                {
                    // Get the output message that corresponds to the selected list index
                    int index = mSortedVirtualMap[mOutputListView.SelectedIndices[i]];

                    OutputMessage outputMessage = mOutputMessages[index];
                    if (outputMessage != null)
                    {
                        if (output.Length > 0)
                        {
                            output += "\r\n";
                        }
                        bool firstColumn = true;
                        foreach (ColumnHeader column in mOutputListView.Columns)
                        {
                            // Don't output the icon column
                            if ((column.Tag != null) && ((int)column.Tag != 0))
                            {
                                // only Append tabs for the 2nd and on items.
                                if (!firstColumn)
                                {
                                    output += "\t";
                                }
                                else
                                {
                                    firstColumn = false;
                                }
                                int colInfoIndex = (int)column.Tag;
                                output += GetTextForColumn(outputMessage, (ColumnInfoIndex)colInfoIndex, true, false);
                            }
                        }
                    }
                }    
            }
            return output;
        }
        #endregion

        #region IEditSupports Methods

        /// <summary>
        /// More than one header means at least one real column besides the blank one, so the
        /// selection has text to cut, copy or delete.
        /// </summary>
        private bool VisibleOutputMessagesSelected()
        {
            if ((mOutputListView.Columns.Count > 1) && (mOutputListView.SelectedIndices.Count > 0))
            {
                return true;
            }
            return false;
        }

        public bool CanCut()
        {
            return VisibleOutputMessagesSelected();
        }

        public bool CanCopy()
        {
            return VisibleOutputMessagesSelected();
        }

        /// <summary>
        /// Output messages cannot be pasted or renamed, so these checks report false and the
        /// matching Do methods do nothing.
        /// </summary>
        public bool CanPaste()
        {
            return false;
        }

        public bool CanDelete()
        {
            return VisibleOutputMessagesSelected();
        }

        public bool CanRename()
        {
            return false;
        }

        public bool CanSelectAll()
        {
            if (mOutputListView.ItemCount > 0)
            {
                return true;
            }
            return false;
        }

        public void DoRename()
        {
        }

        public void DoCut()
        {
            CutOutputMessages();
        }

        public void DoCopy()
        {
            CopyMessagesToClipboard();
        }

        public void DoPaste()
        {
        }

        public void DoDelete()
        {
            DeleteOutputMessages();
        }

        public void DoSelectAll()
        {
            SelectAllMessages();
        }
        #endregion

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get
            {
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9401;
            }
        }

        #endregion

        /// <summary>
        /// Saves a width the user sets into mColumnInfo, so it survives column rebuilds and is
        /// stored in the layout. Width changes made while CreateColumns adds headers, and changes
        /// to the blank column 0, are ignored.
        /// </summary>
        private void mOutputListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (!mChangingColsProgramatically)
            {
                if ((e.ColumnIndex > 0) && (mOutputListView.Columns[e.ColumnIndex].Tag != null)) // 0 is a dummy blank col that we do not care about.
                {
                    int infoIndex = (int)mOutputListView.Columns[e.ColumnIndex].Tag;
                    mColumnInfo[infoIndex].mWidth = mOutputListView.Columns[e.ColumnIndex].Width;
                }
            }
        }
    }
}
