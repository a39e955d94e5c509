// The editor's property panel managers: one shows an array of the selected steps (requirements, parameters) as rows whose
// cells come from the column's cell binder; the other shows chosen properties of one source as label/value rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DragonNet;
using DragonNet.HeaderManager;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    // The base of the rows of a property array: the manager they belong to is the one of their root.
    public class PropertyArrayData : DragonNet.Data
    {
        /// <summary>
        /// The parent is what the manager lookup below walks up through, so a row must be built
        /// with the root, or a row under it, as its parent to reach a manager.
        /// </summary>
        public PropertyArrayData(DragonNet.Data parentData)
            : base(parentData)
        {
        }

        public virtual PropertyArrayPropertyPanelManager PropertyPanelManager
        {
            get
            {
                // This walks from this row up through its parents and stops at the first
                // PropertyArrayRootData that is not this object. A row two levels below the root
                // still reaches the root's manager. A chain with no root gives null, so every cell
                // lookup then finds no binder.
                for (DragonNet.Data d = this; d != null; d = d.GetParentData())
                {
                    PropertyArrayRootData root = d as PropertyArrayRootData;
                    if (root != null && root != this)
                        return root.PropertyPanelManager;
                }
                return null;
            }
        }
    }

    // The root of the rows: one row per element of the collection accessor.
    public class PropertyArrayRootData : PropertyArrayData
    {
        /// <summary>
        /// This is the manager handed to the constructor. It backs the PropertyPanelManager
        /// override, and ParseLocation reads ArrayLookupString from it.
        /// </summary>
        private readonly PropertyArrayPropertyPanelManager mManager;

        public PropertyArrayRootData(PropertyArrayPropertyPanelManager propertyPanelManager)
            : base(null)
        {
            mManager = propertyPanelManager;
        }

        public override PropertyArrayPropertyPanelManager PropertyPanelManager
        {
            get { return mManager; }
        }

        /// <summary>
        /// This is replaced on every RefreshContents and set to null by ClearContents. While it is
        /// null the root has no rows and FindRow answers -1.
        /// </summary>
        public IPropertyCollectionAccessor CollectionAccessor { get; set; }

        public override int GetNumChildren()
        {
            // The child count follows the accessor's current Count, so a new accessor only shows
            // after ResetChildren rebuilds the rows.
            return CollectionAccessor != null ? CollectionAccessor.Count : 0;
        }

        public override DragonNet.Data CreateChildData(int num)
        {
            // An index inside the accessor's range gets a real row, built through the overridable
            // CreateRowData. An index at or past Count gets a bare PropertyArrayData, which has no
            // cell binder and so shows nothing.
            return num < GetNumChildren() ? CreateRowData(CollectionAccessor[num]) : CreateIncompatibleItemRowData();
        }

        /// <summary>
        /// Subclasses override this to make their own row type. ParameterArrayRootData, for
        /// example, returns ParameterArrayRowData here.
        /// </summary>
        protected virtual DragonNet.Data CreateRowData(IPropertyObjectAccessor rowAccessor)
        {
            return new PropertyArrayRowData(rowAccessor, this);
        }

        // A row for an element that not every selected step has: shown empty and not editable.
        protected DragonNet.Data CreateIncompatibleItemRowData()
        {
            return new PropertyArrayData(this);
        }

        // The row a lookup string names ("<array>[2].Value" is row 2), with the rest of the lookup string; -1 when none
        // (no array shown yet has no rows).
        internal int FindRow(string propertyLookupString, out string remainingLookupString)
        {
            remainingLookupString = propertyLookupString;
            // Handing back the whole lookup string as the remainder when there is no accessor
            // means callers always get a usable remainder, even on -1.
            return CollectionAccessor != null ? ParseLocation(propertyLookupString, out remainingLookupString) : -1;
        }

        protected virtual int ParseLocation(string propertyLookupString, out string remainingLookupString)
        {
            // Worked example with ArrayLookupString "TS.Requirements.Links" and the lookup
            // "TS.Requirements.Links[2].Value": the prefix test passes, and rest becomes
            // "[2].Value". Close is 2, so "2" is parsed to 2. Rest becomes ".Value", the remainder
            // becomes "Value", and 2 is returned if the array has at least three rows.
            remainingLookupString = propertyLookupString ?? "";
            string array = mManager != null ? mManager.ArrayLookupString : null;
            // A null lookup string has already become "", so it fails here rather than throwing.
            // An unset or empty array path on the manager also fails.
            if (string.IsNullOrEmpty(array) || !MiscUtil.LookupStringStartsWith(remainingLookupString, array))
                return -1;
            string rest = remainingLookupString.Substring(array.Length);
            // The array path must be followed at once by an index. A lookup string equal to the
            // path itself, or naming a sibling property, gives -1.
            if (!rest.StartsWith("[", StringComparison.Ordinal))
                return -1;
            int close = rest.IndexOf(']');
            int index;
            // Text between the brackets that does not parse as an int gives -1, and so does a
            // missing closing bracket.
            if (close < 0 || !int.TryParse(rest.Substring(1, close - 1), out index))
                return -1;
            rest = rest.Substring(close + 1);
            // Only one leading dot is dropped, so "[2].Value" leaves "Value" and "[2]" leaves "".
            remainingLookupString = rest.StartsWith(".", StringComparison.Ordinal) ? rest.Substring(1) : rest;
            // An index beyond the rows currently shown gives -1, even when the string is well
            // formed.
            return index < GetNumChildren() ? index : -1;
        }
    }

    // One element of the array: each cell asks the column's binder with the element as the property source.
    public class PropertyArrayRowData : PropertyArrayData
    {
        /// <summary>
        /// This is the element this row stands for. It may be null, in which case Identifier falls
        /// back to the row index.
        /// </summary>
        private readonly IPropertyObjectAccessor mAccessor;

        public PropertyArrayRowData(IPropertyObjectAccessor propertyObjectAccessor, DragonNet.Data parentData)
            : base(parentData)
        {
            mAccessor = propertyObjectAccessor;
        }

        public IPropertyObjectAccessor PropertyObjectAccessor
        {
            get { return mAccessor; }
        }

        /// <summary>
        /// The same accessor is exposed as the source every cell reads and writes. A binder
        /// therefore sees one element of the array, not the whole step.
        /// </summary>
        public IPropertySource PropertySource
        {
            get { return mAccessor; }
        }

        public override string Identifier
        {
            // The row identity is the element's lookup string when it has one, otherwise its
            // position.
            get { return mAccessor != null && mAccessor.LookupString != null ? mAccessor.LookupString : GetIndex().ToString(); }
        }

        /// <summary>
        /// The binder is found by column id through the manager, not stored on the row. Columns
        /// added after the rows were built still apply.
        /// </summary>
        protected virtual PropertyPanelCell GetPropertyCellBinder(int columnId)
        {
            PropertyArrayPropertyPanelManager manager = PropertyPanelManager;
            return manager != null ? manager.GetPropertyPanelCell(columnId) : null;
        }

        // The row below this one a lookup string names, with the rest of it; -1 when none.
        protected virtual int GetRowIndexFromLookupString(string lookupString, out string remainingLookupString)
        {
            // The base row has no rows beneath it. GotoProperty therefore stops at this row and
            // uses the whole remainder to pick a column.
            remainingLookupString = lookupString;
            return -1;
        }

        internal PropertyPanelCell GetCell(int columnId)
        {
            return GetPropertyCellBinder(columnId);
        }

        internal int FindChildRow(string lookupString, out string remainingLookupString)
        {
            return GetRowIndexFromLookupString(lookupString, out remainingLookupString);
        }

        public override string GetStringValue(TIWValueArgs args)
        {
            // Each panel callback below follows the same pattern: find the binder for the column,
            // then pass it this row's element. A column with no binder shows "", refuses edits and
            // creates no input window.
            PropertyPanelCell cell = GetPropertyCellBinder(args.ColumnID);
            return cell != null ? cell.GetStringValue(args, PropertySource) : "";
        }

        public override bool SetStringValue(TIWValueArgs args, string str)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(args.ColumnID);
            return cell != null && cell.SetStringValue(args, str, PropertySource);
        }

        public override InputWindow CreateInputWindow(TIWCreate createStruct)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(createStruct.ColumnID);
            return cell != null ? cell.CreateInputWindow(createStruct, PropertySource) : null;
        }

        public override void MessageItem(ref TIWMsg msg)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(msg.ColumnID);
            if (cell != null)
                cell.MessageItem(ref msg, PropertySource);
        }

        public override bool IsEnabled(TIWEnabledAttributes args)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(args.ColumnID);
            // A column with no binder counts as enabled. Only a binder can turn a cell off.
            return cell == null || cell.IsEnabled(args, PropertySource);
        }

        public override void GetImages(TIWImageArgs args)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(args.ColumnID);
            if (cell != null)
                cell.GetImages(args, PropertySource);
        }

        public override void GetTextAttributes(TIWTextAttributes textAttr)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(textAttr.ColumnID);
            if (cell != null)
                cell.GetTextAttributes(textAttr, PropertySource);
        }

        public override void InputWindowEvent(TIWEvent iwEvent)
        {
            PropertyPanelCell cell = GetPropertyCellBinder(iwEvent.ColumnID);
            if (cell != null)
                cell.InputWindowEvent(iwEvent, PropertySource, this);
        }
    }

    // Shows an array of the selected steps; columns map to cells by id. It is also what find and goto ask about the array.
    public class PropertyArrayPropertyPanelManager : ISupportsFindLocation, ISupportsGotoChild
    {
        /// <summary>
        /// This is the panel the manager drives. Every method checks it for null first, so a
        /// manager without a panel does nothing.
        /// </summary>
        private readonly PropertyPanelControl mPanel;
        /// <summary>
        /// The map goes from column id to cell binder. AddColumn overwrites an existing id, so the
        /// last binder added for an id wins.
        /// </summary>
        private readonly Dictionary<int, PropertyPanelCell> mCells = new Dictionary<int, PropertyPanelCell>();
        private PropertyArrayRootData mRootData;
        /// <summary>
        /// This flag keeps DelayRefresh from queuing more than one refresh. Refresh clears it, so
        /// the next DelayRefresh queues again.
        /// </summary>
        private bool mRefreshPending;

        public PropertyArrayPropertyPanelManager(PropertyPanelControl propertyPanelControl)
        {
            mPanel = propertyPanelControl;
        }

        public PropertyPanelControl PropertyPanelControl
        {
            get { return mPanel; }
        }

        // Where the array is found in each step ("TS.Requirements.Links" ...).
        public string ArrayLookupString { get; set; }

        public PropertyArrayRootData RootData
        {
            get { return mRootData; }
            // Assigning the root also makes it the panel's root object, so the panel shows this
            // data at once.
            set
            {
                mRootData = value;
                if (mPanel != null)
                    mPanel.RootObject = value;
            }
        }

        public void AddColumn(Column column, PropertyPanelCell cell)
        {
            AddColumn(column.Id, cell);
        }

        public void AddColumn(object columnId, PropertyPanelCell cell)
        {
            // A binder that has no panel yet is tied to this manager's panel. A binder already
            // attached elsewhere keeps its panel.
            if (cell != null && cell.PropertyPanelControl == null)
                cell.PropertyPanelControl = mPanel;
            // Convert.ToInt32 lets callers pass any integer-convertible id. Id 1 and a value
            // converting to 1 map to the same entry.
            mCells[Convert.ToInt32(columnId)] = cell;
        }

        public PropertyPanelCell GetPropertyPanelCell(object columnId)
        {
            PropertyPanelCell cell;
            return mCells.TryGetValue(Convert.ToInt32(columnId), out cell) ? cell : null;
        }

        // Shows the array the accessor reads.
        public void RefreshContents(IPropertyCollectionAccessor collectionAccessor)
        {
            // The root is created lazily on the first refresh and kept afterwards. Only its
            // accessor changes between refreshes.
            if (mRootData == null)
                RootData = new PropertyArrayRootData(this);
            mRootData.CollectionAccessor = collectionAccessor;
            // The panel is pointed back at the root if something else replaced its root object
            // since.
            if (mPanel != null && mPanel.RootObject != mRootData)
                mPanel.RootObject = mRootData;
            Refresh();
        }

        public void ClearContents()
        {
            if (mRootData != null)
                mRootData.CollectionAccessor = null;
            Refresh();
        }

        // Makes the rows again from the array, keeping which rows are expanded and selected.
        public void Refresh()
        {
            mRefreshPending = false;
            if (mRootData == null || mPanel == null)
                return;
            // Drawing is frozen while the rows are rebuilt. The finally block releases the freeze
            // even when rebuilding throws.
            DragonNet.WndPropertyPanel.AutoFreezeUpdate freeze = new DragonNet.WndPropertyPanel.AutoFreezeUpdate(mPanel);
            try
            {
                // The expanded state is taken before ResetChildren throws away the old rows, and
                // then reapplied to the new ones. Without this, every expanded row would collapse
                // on each refresh.
                NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState expanded = mPanel.GetCurrentExpandedState();
                mRootData.ResetChildren();
                mPanel.RestoreExpandedState(expanded);
            }
            finally
            {
                freeze.Dispose();
            }
            // Selected indices past the new line count are dropped. For example, with five rows
            // and row 4 selected, shrinking the array to three rows leaves no selection pointing
            // past the end.
            mPanel.SelectedRows.TrimExcessIndices(mPanel.GetNumberOfLines());
        }

        // Refreshes once the current event (a check box commit ...) has finished.
        public void DelayRefresh()
        {
            // A second request while one is queued does nothing, so several commits in one event
            // lead to one refresh.
            if (mRefreshPending)
                return;
            mRefreshPending = true;
            // BeginInvoke needs a window handle. Before the handle exists, the refresh runs at
            // once instead.
            if (mPanel != null && mPanel.IsHandleCreated)
                mPanel.BeginInvoke(new MethodInvoker(Refresh));
            else
                Refresh();
        }

        // The element of the first selected row.
        public IPropertyObjectAccessor SelectedObjectAccessor
        {
            get
            {
                // Only the first selected row counts. A selected row that is not an element row,
                // such as a padding row past Count, gives null.
                PropertyArrayRowData row = mPanel != null ? mPanel.FirstSelectedItem as PropertyArrayRowData : null;
                return row != null ? row.PropertyObjectAccessor : null;
            }
        }

        public bool LookupStringRefersToArrayValue(string lookupString, PropertyObjectElements element)
        {
            // The string must equal the array path itself, ignoring case, and name its value or no
            // particular part. A string naming an element inside the array is handled by
            // ParseLocationForFind instead.
            return !string.IsNullOrEmpty(ArrayLookupString) && MiscUtil.StringEqualsIgnoreCase(lookupString, ArrayLookupString) &&
                (element == PropertyObjectElements.PropObjElement_Value || element == PropertyObjectElements.PropObjElement_None);
        }

        // True when the lookup string lies in the array; the rest after the element is handed back.
        public virtual bool ParseLocationForFind(string lookupString, out string remainingLookupString)
        {
            remainingLookupString = lookupString;
            if (mRootData == null)
                return false;
            // The lookup string counts as inside the array only when it names an element currently
            // shown, since FindRow checks the index against the row count.
            return mRootData.FindRow(lookupString, out remainingLookupString) >= 0;
        }

        public int ParseLocation(string propertyLookupString, out string remainingLookupString)
        {
            remainingLookupString = propertyLookupString;
            return mRootData != null ? mRootData.FindRow(propertyLookupString, out remainingLookupString) : -1;
        }

        // Selects the row and column the descriptor names; the panel when found there, null when the rest lies elsewhere.
        public Component GotoProperty(PropertyObjectPartDescriptor descriptor, ref int selectionStart, ref int selectionLength)
        {
            if (descriptor == null || mPanel == null)
                return null;
            string remaining;
            // The descriptor's lookup string is split into a row of the array and what remains,
            // for example "[1].Value" gives row 1 and "Value".
            int index = ParseLocation(descriptor.PropertyLookupString, out remaining);
            if (index < 0)
                return null;
            DragonNet.Data target = mRootData.GetChild(index);
            PropertyArrayRowData rowData = target as PropertyArrayRowData;
            // A row type that has rows beneath it may take part of the remainder. The row is
            // expanded first so the child has a line to select.
            if (rowData != null && remaining.Length > 0)
            {
                string childRemaining;
                int child = rowData.FindChildRow(remaining, out childRemaining);
                if (child >= 0 && rowData.GetChild(child) != null)
                {
                    rowData.Expand();
                    target = rowData.GetChild(child);
                    remaining = childRemaining;
                }
            }
            // With an empty remainder, FindColumn gives -1 and the row alone is selected. A
            // non-empty remainder that no column edits means the target is not shown here, so null
            // is returned.
            int column = FindColumn(remaining);
            if (target == null || (column < 0 && remaining.Length > 0))
                return null;
            // The row number on screen is asked of the data after any expansion, so it reflects
            // the current layout.
            int row = target.GetRow();
            mPanel.SelectSingleRow(row);
            if (column >= 0)
                mPanel.SetFocusCell(row, column);
            mPanel.Focus();
            return mPanel;
        }

        // The position of the column whose binder edits the lookup string; -1 when none does.
        private int FindColumn(string lookupString)
        {
            if (string.IsNullOrEmpty(lookupString))
                return -1;
            // This scans the binders for one whose specifier matches. It returns the column's
            // position in the panel, not its id, because SetFocusCell works by position.
            foreach (KeyValuePair<int, PropertyPanelCell> pair in mCells)
            {
                PropertyPanelCellBinder binder = pair.Value as PropertyPanelCellBinder;
                PropertySpecifierBase specifier = binder != null ? binder.PropertySpecifier as PropertySpecifierBase : null;
                if (specifier != null && specifier.MatchesLookupString(lookupString))
                {
                    int index = mPanel.Columns.IndexOfId(pair.Key);
                    if (index >= 0)
                        return index;
                }
            }
            return -1;
        }

        public LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
        {
            if (mPanel == null)
                return null;
            // A lookup string naming the whole array maps to the panel alone, with no row to
            // select.
            if (LookupStringRefersToArrayValue(lookupString, element))
                return new LocationSpec(mPanel);
            string remaining;
            if (!ParseLocationForFind(lookupString, out remaining))
                return null;
            // The descriptor travels inside the location. Going back to the location later reaches
            // GotoChildControl and then GotoProperty with the same lookup string and element.
            LocationSpec location = new LocationSpec(mPanel);
            location.AppendLocation(new PropertyObjectPartDescriptor(lookupString, element));
            return location;
        }

        public object GetChildLocation(System.Collections.Stack childControls)
        {
            return null;
        }

        public Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
        {
            // Descriptors made by FindLocation come back here and are resolved against the array.
            // Any other location is passed on to the panel itself.
            PropertyObjectPartDescriptor descriptor = childLocation as PropertyObjectPartDescriptor;
            if (descriptor != null)
                return GotoProperty(descriptor, ref selectionStart, ref selectionLength);
            return mPanel != null ? mPanel.GotoChildControl(childLocation, ref selectionStart, ref selectionLength) : null;
        }
    }

    // An array of parameters; the name, type (or description) and value columns are known by id.
    public class ParameterArrayPropertyPanelManager : PropertyArrayPropertyPanelManager
    {
        public ParameterArrayPropertyPanelManager(PropertyPanelControl propertyPanelControl, object nameColumnId, object typeColumnId, object valueColumnId)
            : base(propertyPanelControl)
        {
            // The ids are stored as ints so they match the keys AddColumn uses for the binder map.
            NameColumnId = Convert.ToInt32(nameColumnId);
            TypeColumnId = Convert.ToInt32(typeColumnId);
            ValueColumnId = Convert.ToInt32(valueColumnId);
        }

        public int NameColumnId { get; private set; }
        public int TypeColumnId { get; private set; }
        public int ValueColumnId { get; private set; }
    }

    public class ParameterArrayRootData : PropertyArrayRootData
    {
        public ParameterArrayRootData(ParameterArrayPropertyPanelManager propertyPanelManager)
            : base(propertyPanelManager)
        {
        }

        protected override DragonNet.Data CreateRowData(IPropertyObjectAccessor rowAccessor)
        {
            // This makes the rows of a parameter array ParameterArrayRowData, which name
            // themselves after the parameter.
            return new ParameterArrayRowData(rowAccessor, this);
        }
    }

    // A parameter row; its identifier is the parameter's name when the name column can read it.
    public class ParameterArrayRowData : PropertyArrayRowData
    {
        public ParameterArrayRowData(IPropertyObjectAccessor parameterAccessor, DragonNet.Data parentData)
            : base(parameterAccessor, parentData)
        {
        }

        public override string Identifier
        {
            get
            {
                // The name is read through the name column's binder specifier, applied to this
                // row's element. A missing manager, binder or specifier, or a null value, falls
                // back to the base identifier.
                ParameterArrayPropertyPanelManager manager = PropertyPanelManager as ParameterArrayPropertyPanelManager;
                PropertyPanelCellBinder name = manager != null ? manager.GetPropertyPanelCell(manager.NameColumnId) as PropertyPanelCellBinder : null;
                if (name != null && name.PropertySpecifier != null && PropertySource != null)
                {
                    object value = PropertySource.GetPropertyAccessor(name.PropertySpecifier).Value;
                    if (value != null)
                        return value.ToString();
                }
                return base.Identifier;
            }
        }
    }

    // A row of a property list: its label, the cell that shows the value and an id.
    public class PropertyListRowInfo
    {
        public PropertyListRowInfo(string label, PropertyPanelCell cell, object rowId)
        {
            // A null label is kept as "" so the label column never passes null to Translate.
            Label = label ?? "";
            Cell = cell;
            // The row id is converted to int and becomes the row's Identifier string.
            RowId = Convert.ToInt32(rowId);
        }

        public string Label { get; private set; }
        public PropertyPanelCell Cell { get; private set; }
        public int RowId { get; private set; }
    }

    // Shows chosen properties of one source as rows: the label in the first column, the value cell in the second. The owner
    // names the rows in GetProperties each time the list is refreshed.
    public class PropertyListPropertyPanelManager
    {
        public class GetPropertiesEventArgs : EventArgs
        {
            /// <summary>
            /// The owner fills this list in a GetProperties handler. It is created empty, so with
            /// no handler the list shows no rows.
            /// </summary>
            private readonly List<PropertyListRowInfo> mPropertyList = new List<PropertyListRowInfo>();

            public List<PropertyListRowInfo> PropertyList
            {
                get { return mPropertyList; }
            }
        }

        /// <summary>
        /// The two column ids are fixed: column id 0 holds labels and column id 1 holds values.
        /// ListRowData sends only the value column's callbacks to a row's cell.
        /// </summary>
        public const int LabelColumnId = 0;
        public const int ValueColumnId = 1;

        private readonly PropertyPanelControl mPanel;
        private readonly ListRootData mRoot;

        public PropertyListPropertyPanelManager(PropertyPanelControl propertyPanelControl)
        {
            mPanel = propertyPanelControl;
            mRoot = new ListRootData(this);
            // Columns are added only to an empty panel, so a panel that already defines columns
            // keeps its own.
            if (mPanel.Columns.Count == 0)
            {
                mPanel.Columns.Add(new Column(mPanel.Translate("PROPERTY_COLUMN"), 110, 0, false, LabelColumnId));
                mPanel.Columns.Add(new Column(mPanel.Translate("VALUE_COLUMN"), 150, 0, true, ValueColumnId));
            }
            mPanel.RootObject = mRoot;
        }

        public PropertyPanelControl PropertyPanelControl
        {
            get { return mPanel; }
        }

        public IPropertySource PropertySource { get; set; }

        public event EventHandler<GetPropertiesEventArgs> GetProperties;

        // Asks the owner for the rows again and shows them, keeping the selected row where it still exists.
        public void Refresh()
        {
            GetPropertiesEventArgs e = new GetPropertiesEventArgs();
            if (GetProperties != null)
                GetProperties(this, e);
            // The selection is remembered by row number before the rows are replaced.
            int selected = mPanel.SelectedRows.FirstSelectedRow;
            mRoot.Rows = e.PropertyList;
            // Cells without a panel are tied to this one before the rows are rebuilt, as AddColumn
            // does for arrays.
            foreach (PropertyListRowInfo info in e.PropertyList)
                if (info.Cell != null && info.Cell.PropertyPanelControl == null)
                    info.Cell.PropertyPanelControl = mPanel;
            mRoot.ResetChildren();
            mPanel.SelectedRows.TrimExcessIndices(mPanel.GetNumberOfLines());
            // The old row number is selected again only if it still exists and nothing else is
            // selected. For example, row 3 of five stays selected after a refresh to five rows,
            // but with two rows TrimExcessIndices clears it and 3 is out of range, so nothing is
            // selected.
            if (selected >= 0 && selected < mPanel.GetNumberOfLines() && !mPanel.SelectedRows.IsAnyRowSelected)
                mPanel.SelectedRows.Add(selected);
        }

        // Refreshes once the current event (a committed edit that changes which rows apply) has finished.
        public void DelayRefresh()
        {
            if (mRefreshPending)
                return;
            mRefreshPending = true;
            // The flag is cleared inside the queued delegate, just before Refresh, so requests
            // made during that refresh can queue again.
            if (mPanel.IsHandleCreated)
                mPanel.BeginInvoke(new MethodInvoker(delegate { mRefreshPending = false; Refresh(); }));
            else
            {
                mRefreshPending = false;
                Refresh();
            }
        }

        private bool mRefreshPending;

        // Selects the row whose binder edits the descriptor's property; the panel when found, null otherwise.
        public Component GotoProperty(PropertyObjectPartDescriptor descriptor, ref int selectionStart, ref int selectionLength)
        {
            if (descriptor == null)
                return null;
            // The list is flat: ListRootData makes one line per entry of Rows. Entry i is
            // therefore line i, and it can be selected directly.
            for (int i = 0; i < mRoot.Rows.Count; i++)
            {
                PropertyPanelCellBinder binder = mRoot.Rows[i].Cell as PropertyPanelCellBinder;
                PropertySpecifierBase specifier = binder != null ? binder.PropertySpecifier as PropertySpecifierBase : null;
                if (specifier != null && specifier.MatchesLookupString(descriptor.PropertyLookupString))
                {
                    mPanel.SelectSingleRow(i);
                    // The value column is found by id and focused by position, since edits happen
                    // there.
                    mPanel.SetFocusCell(i, mPanel.Columns.IndexOfId(ValueColumnId));
                    mPanel.Focus();
                    return mPanel;
                }
            }
            return null;
        }

        private sealed class ListRootData : DragonNet.Data
        {
            private readonly PropertyListPropertyPanelManager mManager;

            public ListRootData(PropertyListPropertyPanelManager manager)
            {
                mManager = manager;
                // The list starts empty, so the panel has no rows before the first Refresh.
                Rows = new List<PropertyListRowInfo>();
            }

            public List<PropertyListRowInfo> Rows { get; set; }

            public override int GetNumChildren()
            {
                return Rows.Count;
            }

            public override DragonNet.Data CreateChildData(int num)
            {
                // Rows are built from the list as it stands when ResetChildren runs, so Rows must
                // be replaced before the reset.
                return new ListRowData(mManager, Rows[num], this);
            }
        }

        private sealed class ListRowData : DragonNet.Data
        {
            private readonly PropertyListPropertyPanelManager mManager;
            private readonly PropertyListRowInfo mInfo;

            public ListRowData(PropertyListPropertyPanelManager manager, PropertyListRowInfo info, DragonNet.Data parent)
                : base(parent)
            {
                mManager = manager;
                mInfo = info;
            }

            public override string Identifier
            {
                // Rows are identified by the owner's row id, not by position, so an entry keeps
                // its identity when rows before it come or go.
                get { return mInfo.RowId.ToString(); }
            }

            private PropertyPanelCell ValueCell(int columnId)
            {
                // Only the value column reaches the cell. The label column is answered separately,
                // and any other column gets no cell.
                return columnId == ValueColumnId ? mInfo.Cell : null;
            }

            public override string GetStringValue(TIWValueArgs args)
            {
                if (args.ColumnID == LabelColumnId)
                    return mManager.mPanel.Translate(mInfo.Label);
                PropertyPanelCell cell = ValueCell(args.ColumnID);
                return cell != null ? cell.GetStringValue(args, mManager.PropertySource) : "";
            }

            public override bool SetStringValue(TIWValueArgs args, string str)
            {
                PropertyPanelCell cell = ValueCell(args.ColumnID);
                return cell != null && cell.SetStringValue(args, str, mManager.PropertySource);
            }

            public override InputWindow CreateInputWindow(TIWCreate createStruct)
            {
                PropertyPanelCell cell = ValueCell(createStruct.ColumnID);
                return cell != null ? cell.CreateInputWindow(createStruct, mManager.PropertySource) : null;
            }

            public override void MessageItem(ref TIWMsg msg)
            {
                PropertyPanelCell cell = ValueCell(msg.ColumnID);
                if (cell != null)
                    cell.MessageItem(ref msg, mManager.PropertySource);
            }

            public override bool IsEnabled(TIWEnabledAttributes args)
            {
                // Enablement uses the value cell for every column, the label included, so a
                // disabled value also disables its label.
                PropertyPanelCell cell = mInfo.Cell;
                return cell == null || cell.IsEnabled(args, mManager.PropertySource);
            }

            public override void GetImages(TIWImageArgs args)
            {
                PropertyPanelCell cell = ValueCell(args.ColumnID);
                if (cell != null)
                    cell.GetImages(args, mManager.PropertySource);
            }

            public override void GetTextAttributes(TIWTextAttributes textAttr)
            {
                PropertyPanelCell cell = ValueCell(textAttr.ColumnID);
                if (cell != null)
                    cell.GetTextAttributes(textAttr, mManager.PropertySource);
            }

            public override void InputWindowEvent(TIWEvent iwEvent)
            {
                PropertyPanelCell cell = ValueCell(iwEvent.ColumnID);
                if (cell != null)
                    cell.InputWindowEvent(iwEvent, mManager.PropertySource, this);
            }
        }
    }
}
