// Stand-in for the variables view control: property-object rows in a property panel, with states, goto, clipboard, drag/drop.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls.Support;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public partial class VariablesViewNet : UserControl, NationalInstruments.TestStand.TSUtils.IEditSupport
    {
        public delegate void FileEditedEventHandler(FileEditedEventArgs e);

        static bool sInsertBelow = true;

        protected DragonNet.WndPropertyPanel.WndPropertyPanel mWndPropertyPanel;
        protected Engine mEngine;
        protected bool mDragging;
        protected bool mProvideDefaultExpansion;
        readonly List<VariablesViewColumn> mColumns = new List<VariablesViewColumn>();
        static readonly List<Data> sDraggedData = new List<Data>();
        static readonly List<PropertyObject> sDraggedPropertyObjects = new List<PropertyObject>();
        VariablesViewData mRoot;
        PropertyObject mRootObject;
        bool mReadOnly;
        int mDisableCount;

        public VariablesViewNet()
        {
            mWndPropertyPanel = new DragonNet.WndPropertyPanel.WndPropertyPanel();
            mWndPropertyPanel.Dock = DockStyle.Fill;
            mWndPropertyPanel.AllowDrop = true;
            mWndPropertyPanel.DoubleClick += (s, e) => OnWndPropertyPanelDoubleClick();
            mWndPropertyPanel.ItemDrag += (s, e) => WndPropertyPanel_ItemDrag(s, e);
            mWndPropertyPanel.DragOver += (s, e) => WndPropertyPanel_DragOver(s, e);
            mWndPropertyPanel.DragDrop += (s, e) => WndPropertyPanel_DragDrop(s, e);
            mWndPropertyPanel.PrepareContextMenu += WndPropertyPanel_PrepareContextMenu;
            Controls.Add(mWndPropertyPanel);
            SupportUndo = true;
            ShowInsertionLines = true;
            mProvideDefaultExpansion = true;
            CallGCOnRebuild = true;
        }

        public VariablesViewNet(VariablesViewColumn[] columns, Engine engine, PropertyObject root) : this()
        {
            mEngine = engine;
            SetColumns(columns);
            if (root != null)
                SetRoot(root);
        }

        public event EditingFileEventHandler CanEditFile;
        public event EditingFileEventHandler EditingFile;
        public event FileEditedEventHandler FileEdited;

        // ---- settings

        // Where insertions and pastes go relative to the focused row; shared by every view.
        public static bool InsertBelow
        {
            get { return sInsertBelow; }
            set { sInsertBelow = value; }
        }

        public static bool HasNumericFormat(PropertyValueTypes valueType)
        {
            return valueType == PropertyValueTypes.Number;
        }

        public DragonNet.WndPropertyPanel.WndPropertyPanel WndPropertyPanel
        {
            get { return mWndPropertyPanel; }
        }

        public Engine Engine
        {
            get { return mEngine; }
            set { mEngine = value; }
        }

        public virtual bool ReadOnly
        {
            get { return mReadOnly; }
            set { mReadOnly = value; mWndPropertyPanel.ReadOnly = value; }
        }

        // True when the view's read-only state is not what the panel shows yet (a refresh is due).
        public bool ReadOnlyStateDiffers
        {
            get { return ReadOnly != mWndPropertyPanel.ReadOnly; }
        }

        public bool SupportUndo { get; set; }
        public bool SortRoot { get; set; }
        public bool ShowInsertionLines { get; set; }
        public bool CallGCOnRebuild { get; set; }
        static readonly Dictionary<string, KeyValuePair<int, bool>> sSortSettings = new Dictionary<string, KeyValuePair<int, bool>>();
        VariablesViewColumn mSortColumn;
        bool mSortAscending = true;

        // The column rows are sorted by (null keeps the properties' order); kept per kind of view.
        public VariablesViewColumn SortColumn
        {
            get { return mSortColumn; }
            set { mSortColumn = value; StoreSortSettings(); }
        }

        public bool SortAscending
        {
            get { return mSortAscending; }
            set { mSortAscending = value; StoreSortSettings(); }
        }

        void StoreSortSettings()
        {
            if (mSortColumn == null)
                sSortSettings.Remove(SortSettingKeyName);
            else
                sSortSettings[SortSettingKeyName] = new KeyValuePair<int, bool>(mSortColumn.ColumnIndex, mSortAscending);
        }

        void LoadSortSettings()
        {
            KeyValuePair<int, bool> setting;
            if (sSortSettings.TryGetValue(SortSettingKeyName, out setting))
            {
                mSortColumn = GetColumn(setting.Key);
                mSortAscending = setting.Value;
            }
        }
        public int NumberRunningExecutions
        {
            get { return mEngine != null ? mEngine.GetExecutions().Length : 0; }
        }

        public bool ProvideDefaultExpansion
        {
            get { return mProvideDefaultExpansion; }
            set { mProvideDefaultExpansion = value; }
        }

        public virtual ISet<string> IdentifiersExpandedByDefault
        {
            get { return null; }
        }

        // The settings key the sort column and order are kept under.
        protected virtual string SortSettingKeyName
        {
            get { return GetType().Name + ".Sort"; }
        }

        public void SetSortSettingsToDefault()
        {
            mSortAscending = true;
            SortColumn = null;
        }

        public void Enable()
        {
            if (mDisableCount > 0)
                mDisableCount--;
            Enabled = mDisableCount == 0;
        }

        public void Disable()
        {
            mDisableCount++;
            Enabled = false;
        }

        // ---- columns

        public void SetColumns(VariablesViewColumn[] columns)
        {
            mColumns.Clear();
            if (columns == null)
                return;
            foreach (VariablesViewColumn column in columns)
            {
                if (column == null)
                    continue;
                column.VariablesView = this;
                mColumns.Add(column);
                mWndPropertyPanel.Columns.Add(column);
            }
        }

        public VariablesViewColumn GetColumn(int columnId)
        {
            foreach (VariablesViewColumn column in mColumns)
                if (column.ColumnIndex == columnId)
                    return column;
            return null;
        }

        public IList<VariablesViewColumn> VariablesViewColumns
        {
            get { return mColumns; }
        }

        // ---- root and rebuild

        public VariablesViewData Root
        {
            get { return mRoot; }
        }

        public virtual PropertyObjectFile File
        {
            get { return mRootObject?.FindFile(); }
        }

        // The view shows the new root's rows at once; Rebuild also restores expansion and sorting.
        public void SetRoot(PropertyObject root)
        {
            mRootObject = root;
            mRoot = root == null ? null : CreateData(null, root);
            mWndPropertyPanel.RootObject = mRoot;
        }

        public void ClearRoot()
        {
            mRootObject = null;
            mRoot = null;
            mWndPropertyPanel.RootObject = null;
        }

        public virtual VariablesViewData CreateData(VariablesViewData parentData, PropertyObject thisPropertyObject)
        {
            return new VariablesViewData(parentData, thisPropertyObject, this);
        }

        // Builds a fresh row tree from the root object and shows it.
        public virtual void Rebuild()
        {
            if (mSortColumn == null)
                LoadSortSettings();
            mWndPropertyPanel.BeginUpdate();
            try
            {
                mRoot = mRootObject == null ? null : CreateData(null, mRootObject);
                mWndPropertyPanel.RootObject = mRoot;
                mWndPropertyPanel.ReadOnly = ReadOnly;
                if (mRoot != null)
                {
                    foreach (Data child in mRoot.GetChildrenExpandedByDefault())
                        child.Expand();
                    // The first time the view has rows it opens them as the view's defaults say.
                    if (mProvideDefaultExpansion && mRoot.GetNumChildren() > 0)
                    {
                        RestoreTopLevelExpandedState(GetTopLevelExpandedState());
                        RestoreExpandedState(GetExpandedState());
                        mProvideDefaultExpansion = false;
                    }
                }
            }
            finally
            {
                mWndPropertyPanel.EndUpdate();
            }
            if (CallGCOnRebuild)
                GC.Collect();
        }

        // Rebuilds keeping expansion, selection and scroll position; a value-only change just repaints.
        public virtual void RefreshViews(bool valueChangeOnly)
        {
            if (valueChangeOnly && !ReadOnlyStateDiffers)
            {
                InvalidateView();
                return;
            }
            ExpandedState expanded = mRoot != null ? GetExpandedState() : null;
            SelectionStates selection = GetSelectionState();
            Point scroll = mWndPropertyPanel.ScrollPosition;
            Rebuild();
            if (expanded != null)
                RestoreExpandedState(expanded);
            RestoreSelectionState(selection);
            mWndPropertyPanel.ScrollPosition = scroll;
        }

        // Holds painting of the panel until EndUpdate (calls nest).
        public void BeginUpdate()
        {
            mWndPropertyPanel.BeginUpdate();
        }

        public void EndUpdate()
        {
            mWndPropertyPanel.EndUpdate();
        }

        public void InvalidateView()
        {
            mWndPropertyPanel.Invalidate();
        }

        public IDisposable NewAutoUpdate()
        {
            return new DragonNet.WndPropertyPanel.WndPropertyPanel.AutoUpdate(mWndPropertyPanel);
        }

        // ---- hidden properties and sorting

        public virtual bool ShowHiddenProperties()
        {
            return false;
        }

        public virtual bool IsPropertyHidden(PropertyObject propertyObject)
        {
            return propertyObject != null && (propertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropFlags_Hidden) != 0;
        }

        internal void SortChildren(VariablesViewData parent, List<SortData> children)
        {
            if (SortColumn == null || (parent == mRoot && !SortRoot) || parent.IsArray)
                return;
            VariablesViewColumn column = SortColumn;
            int sign = SortAscending ? 1 : -1;
            children.Sort((a, b) =>
            {
                int c = string.Compare(column.GetSortString(a.PropertyObject), column.GetSortString(b.PropertyObject), StringComparison.CurrentCultureIgnoreCase);
                return c != 0 ? sign * c : a.Index.CompareTo(b.Index);
            });
        }

        // ---- edit events

        public bool OnCanEditFile(EditingFileEventArgs e)
        {
            if (ReadOnly)
                e.AllowEdit = false;
            CanEditFile?.Invoke(e);
            return e.AllowEdit;
        }

        public virtual bool OnEditingFile(EditingFileEventArgs e)
        {
            if (!OnCanEditFile(e))
                return false;
            EditingFile?.Invoke(e);
            return e.AllowEdit;
        }

        public void OnFileEdited(FileEditedEventArgs e)
        {
            e.File?.IncChangeCount();
            FileEdited?.Invoke(e);
        }

        internal void ShowError(Exception e)
        {
            MessageBox.Show(e.Message, Text.Length > 0 ? Text : "Variables", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // ---- rows, focus and selection

        public RowSelection SelectedRows
        {
            get { return mWndPropertyPanel.SelectedRows; }
        }

        public int FocusCellRow
        {
            get { return mWndPropertyPanel.FocusCellRow; }
            set { mWndPropertyPanel.FocusCellRow = value; }
        }

        public Point ScrollPosition
        {
            get { return mWndPropertyPanel.ScrollPosition; }
            set { mWndPropertyPanel.ScrollPosition = value; }
        }

        public VariablesViewData FocusedData
        {
            get { return mWndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData; }
        }

        public PropertyObject[] GetSelectedObjects()
        {
            var objects = new List<PropertyObject>();
            foreach (VariablesViewData data in GetSelectedData())
                if (data.PropertyObject != null && !data.IsInsertionLine)
                    objects.Add(data.PropertyObject);
            return objects.ToArray();
        }

        public List<VariablesViewData> GetSelectedData()
        {
            var list = new List<VariablesViewData>();
            foreach (int row in SelectedRows)
                if (mWndPropertyPanel.GetRowData(row) is VariablesViewData data)
                    list.Add(data);
            if (list.Count == 0 && FocusedData != null)
                list.Add(FocusedData);
            return list;
        }

        public SelectionStates GetSelectionState()
        {
            var state = new SelectionStates();
            foreach (VariablesViewData data in GetSelectedData())
                state.SelectedPaths.Add(PathOf(data));
            VariablesViewData focused = FocusedData;
            state.FocusedPath = focused != null ? PathOf(focused) : null;
            return state;
        }

        public void RestoreSelectionState(SelectionStates state)
        {
            if (state == null || mRoot == null)
                return;
            SelectedRows.Clear();
            foreach (List<string> path in state.SelectedPaths)
            {
                VariablesViewData data = FindByPath(path, true);
                if (data != null)
                    SelectedRows.SetRowHilite(data.GetRow(), true, false);
            }
            VariablesViewData focused = state.FocusedPath != null ? FindByPath(state.FocusedPath, true) : null;
            if (focused != null)
                mWndPropertyPanel.SetFocusCell(focused.GetRow(), 0);
        }

        static List<string> PathOf(VariablesViewData data)
        {
            var path = new List<string>();
            for (Data d = data; d != null && d.GetParentData() != null; d = d.GetParentData())
                path.Insert(0, (d as VariablesViewData)?.Identifier ?? "");
            return path;
        }

        VariablesViewData FindByPath(List<string> path, bool expand)
        {
            VariablesViewData data = mRoot;
            foreach (string identifier in path)
            {
                if (data == null)
                    return null;
                if (expand && !data.IsExpanded())
                    data.Expand();
                data = data.GetMatchingChildData(identifier, int.MaxValue) as VariablesViewData;
            }
            return data;
        }

        // ---- expansion state

        public virtual ExpandedState GetExpandedState()
        {
            return new ExpandedState(mRoot);
        }

        public void RestoreExpandedState(ExpandedState savedState)
        {
            if (savedState != null && mRoot != null)
                RestoreExpandedState(savedState, mRoot);
        }

        public virtual void RestoreExpandedState(ExpandedState savedState, VariablesViewData root)
        {
            if (savedState == null || root == null)
                return;
            if (savedState.Expanded && !root.IsExpanded() && root.GetNumChildren() > 0)
                root.Expand();
            if (!savedState.Expanded)
                return;
            int index = 0;
            foreach (ExpandedState childState in savedState.Children)
            {
                var child = root.GetMatchingChildData(childState.Identifier ?? "", childState.Index >= 0 ? childState.Index : index) as VariablesViewData;
                if (child != null)
                    RestoreExpandedState(childState, child);
                index++;
            }
        }

        public virtual TopLevelExpandedState GetTopLevelExpandedState()
        {
            var state = new TopLevelExpandedState();
            if (mRoot != null)
                for (int i = 0; i < mRoot.GetNumChildren(); i++)
                    state.ExpandedStateList.Add(mRoot.GetChild(i).IsExpanded());
            return state;
        }

        public void RestoreTopLevelExpandedState(TopLevelExpandedState state)
        {
            if (state == null || mRoot == null)
                return;
            for (int i = 0; i < state.ExpandedStateList.Count && i < mRoot.GetNumChildren(); i++)
            {
                Data child = mRoot.GetChild(i);
                if (state.ExpandedStateList[i] && !child.IsExpanded() && child.GetNumChildren() > 0)
                    child.Expand();
            }
        }

        // The expansion kept across a rebuild for another root (for example another call frame of an execution).
        public NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState OldExpansion { get; set; }

        public NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState GetExpandedStateEx()
        {
            return new NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState(mRoot);
        }

        public void RestoreExpandedStateEx(NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState state)
        {
            if (state != null && mRoot != null)
                state.RestoreExpandedState(mRoot);
        }

        public SelectionStates OldSelection { get; set; }
        public Point OldScrollPosition { get; set; }

        // ---- locations

        public bool GotoLocation(Locations locations)
        {
            return GotoLocations_Internal(locations, true);
        }

        public bool HasLocation(Locations locations)
        {
            if (locations == null || locations.Count == 0 || mRoot == null)
                return false;
            bool hidden;
            List<int> indices;
            return mRoot.HasLocation(locations[0], out hidden, out indices);
        }

        // Expands the rows down to the first location's property and selects it.
        protected virtual bool GotoLocations_Internal(Locations locations, bool setFocus)
        {
            if (locations == null || locations.Count == 0 || mRoot == null)
                return false;
            Location location = locations[0];
            if (GotoLocation(location, locations.UserData))
                return true;
            bool hidden;
            List<int> indices = BuildIndicesForGotoLocation(File, location, out hidden);
            VariablesViewData data = mRoot;
            foreach (int realIndex in indices)
            {
                if (!data.IsExpanded())
                    data.Expand();
                int displayIndex = data.RealIndexToDisplayIndex(realIndex);
                if (displayIndex < 0)
                    return false;
                data = data.GetChild(displayIndex) as VariablesViewData;
                if (data == null)
                    return false;
            }
            SelectedRows.Clear();
            SelectedRows.SetRowHilite(data.GetRow(), true, false);
            mWndPropertyPanel.SetFocusCell(data.GetRow(), 0);
            if (setFocus)
                mWndPropertyPanel.Focus();
            locations.LocationFound = true;
            return true;
        }

        // A view that shows a location its own way does so here and returns true.
        public virtual bool GotoLocation(Location location, object locationDetails)
        {
            return false;
        }

        // The sub-property/element indices from the root object down to the location's property.
        public virtual List<int> BuildIndicesForGotoLocation(PropertyObjectFile file, Location location, out bool propertyIsHidden)
        {
            var indices = new List<int>();
            propertyIsHidden = false;
            if (mRootObject == null || location == null)
                return indices;
            PropertyObject target;
            try
            {
                PropertyObject fileObject = file as PropertyObject ?? mRootObject;
                target = fileObject.GetPropertyObject(location.PropertyPath, 0);
            }
            catch (Exception)
            {
                return indices;
            }
            for (PropertyObject po = target; po != null && po != mRootObject; po = po.Parent)
            {
                // A variable group the root shares with the file (an edit context's Locals, Parameters, FileGlobals) ends the walk.
                int shared = po.Parent == mRootObject || po.mSubs.Count == 0 ? -1 : mRootObject.mSubs.FindIndex(r => r.mSubs == po.mSubs);
                if (shared >= 0)
                {
                    indices.Insert(0, shared);
                    return indices;
                }
                PropertyObject parent = po.Parent;
                if (parent == null)
                {
                    indices.Clear();
                    return indices;
                }
                if (!ShowHiddenProperties() && IsPropertyHidden(po))
                {
                    indices.Clear();
                    propertyIsHidden = true;
                    continue;
                }
                int index = po.IsArrayElement ? Array.IndexOf(ElementsOf(parent), po) : parent.GetSubPropertyIndex("", 0, po.Name);
                indices.Insert(0, index);
            }
            return indices;
        }

        static PropertyObject[] ElementsOf(PropertyObject array)
        {
            var elements = new PropertyObject[array.GetNumElements()];
            for (int i = 0; i < elements.Length; i++)
                elements[i] = array.GetPropertyObjectByOffset(i, 0);
            return elements;
        }

        // Where the type of the row's object is defined: the type in the first file that uses it, or null for an untyped row.
        public Locations GetTypeLocation(VariablesViewData data)
        {
            PropertyObject po = data?.PropertyObject;
            if (po == null || mEngine == null || data.IsInsertionLine)
                return null;
            PropertyObject typeDefinition = po.IsRootTypeDefinition ? po : po.GetTypeDefinition("", 0);
            if (typeDefinition == null)
                return null;
            PropertyObjectFile[] files = mEngine.GetTypeUsageLocations(typeDefinition.Name);
            if (files == null || files.Length == 0)
                return null;
            Locations locations = mEngine.NewLocations();
            locations.AddTypeLocationByObject(files[0], typeDefinition, PropertyObjectElements.PropertyObjectElements_Name, 0, -1);
            return locations;
        }

        // ---- insertion

        // Whether the focused row (or its parent) takes new properties, and the name of the one that does.
        public virtual bool AcceptsInsertions(out string objectToInsertInto)
        {
            VariablesViewData target = InsertionTarget;
            objectToInsertInto = target?.PropertyObject?.Name ?? "";
            return target != null;
        }

        VariablesViewData InsertionTarget
        {
            get
            {
                VariablesViewData data = FocusedData ?? mRoot;
                if (data == null)
                    return null;
                // A top-level row (Locals, FileGlobals ...) is a group: it takes the insertion itself.
                if (data.AcceptsInsertions && (data == mRoot || data.GetParentData() == mRoot || data.IsExpanded() || data.IsInsertionLine))
                    return data;
                var parent = data.GetParentData() as VariablesViewData;
                return parent != null && parent.AcceptsInsertions ? parent : (data.AcceptsInsertions ? data : null);
            }
        }

        int InsertionIndexFor(VariablesViewData target)
        {
            VariablesViewData focused = FocusedData;
            if (focused == null || focused == target || focused.IsInsertionLine)
                return -1;
            int realIndex = focused.RealIndex;
            return realIndex < 0 ? -1 : realIndex + (InsertBelow ? 1 : 0);
        }

        // Creates a property of the menu item's type (its text names the type) and inserts it at the focused row.
        public void CreateNewVariableAndInsert(MenuItem item, bool isArray, bool isNamedType)
        {
            CreateAndInsertProperty(item, isArray, isNamedType);
        }

        protected virtual void CreateAndInsertProperty(MenuItem item, bool isArray, bool isNamedType)
        {
            VariablesViewData target = InsertionTarget;
            if (target == null || mEngine == null)
                return;
            string typeText = item?.Text?.Replace("&", "") ?? "";
            PropertyValueTypes valueType = isNamedType ? PropertyValueTypes.NamedType : ValueTypeFromText(typeText);
            PropertyObject newObject = mEngine.NewPropertyObject(valueType, isArray, isNamedType ? typeText : "", 0);
            newObject.Name = isNamedType ? typeText : "New" + typeText.Replace(" ", "");
            InsertObjects(target, new[] { newObject }, InsertionIndexFor(target));
        }

        PropertyValueTypes ValueTypeFromText(string text)
        {
            // The standard types' menu texts are the engine's "OBJECT TYPES" strings (an array's text puts a prefix before it).
            string[] symbols = { "Num", "Str", "Bool", "Ref" };
            PropertyValueTypes[] types = { PropertyValueTypes.Number, PropertyValueTypes.String, PropertyValueTypes.Boolean, PropertyValueTypes.ObjectReference };
            object found;
            for (int i = 0; i < symbols.Length; i++)
                if (text.EndsWith(mEngine.GetResourceString("OBJECT TYPES", symbols[i], symbols[i], out found), StringComparison.Ordinal))
                    return types[i];
            return PropertyValueTypes.Container;
        }

        // Inserts an element before (or after, with InsertBelow) the focused array element, or at the end of the focused array.
        public void DoInsertArrayElement()
        {
            VariablesViewData focused = FocusedData;
            if (focused == null || !focused.CanInsertArrayElement)
                return;
            VariablesViewData array = focused.IsArray ? focused : focused.GetParentData() as VariablesViewData;
            int index = focused.IsArray ? array.PropertyObject.GetNumElements() : focused.RealIndex + (InsertBelow ? 1 : 0);
            PropertyObject[] objects = { array.PropertyObject };
            if (!OnEditingFile(new EditingFileEventArgs(array, EditKinds.EditKinds_Insert, objects)))
                return;
            var undo = new VariablesViewUndoItemCreator(EditKinds.EditKinds_Insert, array.File, "Insert Element", mEngine, SupportUndo);
            undo.BeginEdit(array.PropertyObject);
            array.PropertyObject.InsertElements(index, 1, 0);
            undo.EndEdit();
            OnFileEdited(new FileEditedEventArgs(false, array, EditKinds.EditKinds_Insert, objects));
            if (undo.HaveEditsBeenMade)
                undo.CreateAndPostUndoItem(0, array.ApplicationSite, array.LocationDetails);
            RefreshViews(false);
        }

        // Inserts copies made elsewhere (a template, a drop) where the focused row says; false when nothing takes them.
        public bool InsertAtInsertionPoint(PropertyObject[] objects)
        {
            VariablesViewData target = InsertionTarget;
            if (target == null || mEngine == null)
                return false;
            InsertObjects(target, objects, InsertionIndexFor(target));
            return true;
        }

        IUndoItem InsertObjects(VariablesViewData target, PropertyObject[] objects, int index)
        {
            PropertyObject[] edited = { target.PropertyObject };
            if (!OnEditingFile(new EditingFileEventArgs(target, EditKinds.EditKinds_Insert, edited)))
                return null;
            var undo = new VariablesViewUndoItemCreator(EditKinds.EditKinds_Insert, target.File, "Insert", mEngine, SupportUndo);
            undo.BeginEdit(target.PropertyObject);
            Locations locations = mEngine.NewLocations();
            locations.UserData = target.LocationDetails;
            target.InsertPropertyObjects(objects, index, undo, locations, new VariablesViewLocationsDetails());
            undo.EndEdit();
            OnFileEdited(new FileEditedEventArgs(false, target, EditKinds.EditKinds_Insert, edited));
            IUndoItem undoItem = undo.HaveEditsBeenMade ? undo.CreateAndPostUndoItem(0, target.ApplicationSite, target.LocationDetails) : null;
            RefreshViews(false);
            GotoLocation(locations);
            return undoItem;
        }

        // ---- clipboard

        public virtual DataObject CreateDataObjectForCopy(bool usedForCutting)
        {
            var dataObject = new DataObject();
            PropertyObject[] objects = GetSelectedObjects();
            if (objects.Length == 0 || mEngine == null)
                return dataObject;
            VariablesClipboard.SetObjects(dataObject, objects, mEngine);
            dataObject.SetText(string.Join(Environment.NewLine, Array.ConvertAll(objects, o => o.Name)));
            return dataObject;
        }

        public void DoCopy()
        {
            Clipboard.SetDataObject(CreateDataObjectForCopy(false), true);
        }

        public void DoCut()
        {
            Clipboard.SetDataObject(CreateDataObjectForCopy(true), true);
            DoDelete(true);
        }

        // Copies the focused row's value as text.
        public virtual void DoCopyValue()
        {
            VariablesViewData data = FocusedData;
            if (data?.PropertyObject != null)
                Clipboard.SetText(ValueColumn.DisplayValue(data.PropertyObject));
        }

        public virtual bool CanPaste()
        {
            VariablesViewData target = InsertionTarget;
            return target != null && target.AcceptsCurrentClipboardDataForInsertion();
        }

        public void DoPaste()
        {
            VariablesViewData focused = FocusedData;
            if (focused != null)
                focused.DoPaste();
            else if (mRoot != null && mRoot.AcceptsCurrentClipboardDataForInsertion())
                mRoot.InsertData(Clipboard.GetDataObject(), -1);
        }

        // ---- deletion

        public bool DoDelete(bool skipWarning)
        {
            IUndoItem undoItem;
            return DoDelete(skipWarning, out undoItem);
        }

        public virtual bool SupportsDeleteMultiple
        {
            get { return false; }
        }

        // Deletes the selected rows (after a confirmation unless skipped).
        public virtual bool DoDelete(bool skipWarning, out IUndoItem undoItem)
        {
            undoItem = null;
            var toDelete = GetSelectedData().FindAll(d => d.IsDeletable);
            if (toDelete.Count == 0)
                return false;
            var undo = new VariablesViewUndoItemCreator(EditKinds.Delete, toDelete[0].File, "Delete", mEngine, SupportUndo);
            DialogResult result = DialogResult.Yes;
            if (SupportsDeleteMultiple)
            {
                DoDeleteMultiple(toDelete, skipWarning, undo, ref result);
            }
            else
            {
                if (!skipWarning && toDelete.Exists(d => d.DisplayWarningOnDelete) &&
                    MessageBox.Show("Delete the selected items?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return false;
                foreach (VariablesViewData data in toDelete)
                    DeleteOne(data, undo);
            }
            if (result != DialogResult.Yes && result != DialogResult.OK)
                return false;
            if (undo.HaveEditsBeenMade)
                undoItem = undo.CreateAndPostUndoItem(0, toDelete[0].ApplicationSite, toDelete[0].LocationDetails);
            RefreshViews(false);
            return true;
        }

        public virtual void DoDeleteMultiple(List<VariablesViewData> dataToDeleteList, bool skipWarning,
            VariablesViewUndoItemCreator undoItemCreator, ref DialogResult dialogResult)
        {
            if (!skipWarning && dataToDeleteList.Exists(d => d.DisplayWarningOnDelete))
                dialogResult = MessageBox.Show("Delete the selected items?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (dialogResult != DialogResult.Yes)
                return;
            foreach (VariablesViewData data in dataToDeleteList)
                DeleteOne(data, undoItemCreator);
        }

        void DeleteOne(VariablesViewData data, VariablesViewUndoItemCreator undo)
        {
            var parent = data.GetParentData() as VariablesViewData;
            if (parent == null)
                return;
            PropertyObject[] objects = { data.PropertyObject };
            if (!OnEditingFile(new EditingFileEventArgs(data, EditKinds.Delete, objects)))
                return;
            undo.BeginEdit(parent.PropertyObject);
            parent.DeletePropertyObject(data.RealIndex, undo);
            undo.EndEdit();
            OnFileEdited(new FileEditedEventArgs(false, parent, EditKinds.Delete, objects));
        }

        // ---- the main form's edit commands: on the rows as the context menu offers them, while the panel (not a cell's editor)
        // has the focus

        VariablesViewData FocusedRow
        {
            get { return mWndPropertyPanel.Focused ? FocusedData : null; }
        }

        public bool CanCopy() { return FocusedRow != null && FocusedRow.IsCopyable; }
        public bool CanCut() { return FocusedRow != null && FocusedRow.IsCuttable; }
        bool NationalInstruments.TestStand.TSUtils.IEditSupport.CanPaste() { return mWndPropertyPanel.Focused && CanPaste(); }
        public bool CanDelete() { return FocusedRow != null && FocusedRow.IsDeletable; }
        public void DoDelete() { DoDelete(false); }
        public bool CanRename() { return FocusedRow != null && FocusedRow.IsRenameable; }
        public bool CanSelectAll() { return mWndPropertyPanel.Focused && mWndPropertyPanel.GetNumberOfLines() > 0; }

        // Opens the focused row's name for editing.
        public void DoRename()
        {
            mWndPropertyPanel.StartEditing(FocusCellRow, new List<DragonNet.HeaderManager.Column>(mWndPropertyPanel.Columns).FindIndex(c => c is NameColumn));
        }

        public void DoSelectAll()
        {
            SelectedRows.AddRange(0, mWndPropertyPanel.GetNumberOfLines() - 1);
        }

        // ---- commands behind the context menu and double click

        protected virtual void OnWndPropertyPanelDoubleClick()
        {
            VariablesViewData data = FocusedData;
            if (data != null && !data.IsInsertionLine && data.IsObject)
                EditProperties(this, EventArgs.Empty);
        }

        // Shows the focused row's property dialog and reports the edit.
        protected virtual void EditProperties(object sender, EventArgs e)
        {
            VariablesViewData data = FocusedData;
            if (data?.PropertyObject == null || data.IsInsertionLine)
                return;
            PropertyObject[] objects = { data.PropertyObject };
            if (!OnEditingFile(new EditingFileEventArgs(data, EditKinds.EditKinds_EditProperties, objects)))
                return;
            var undo = new VariablesViewUndoItemCreator(EditKinds.EditKinds_EditProperties, data.File, "Edit Properties", mEngine, SupportUndo);
            undo.BeginEdit(data.PropertyObject);
            data.PropertyObject.DisplayPropertiesDialog("", data.File, 0);
            undo.EndEdit();
            if (undo.HaveEditsBeenMade)
            {
                OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.EditKinds_EditProperties, objects));
                undo.CreateAndPostUndoItem(0, data.ApplicationSite, data.LocationDetails);
                RefreshViews(false);
            }
        }

        // The numeric formats offered in the context menu, by the engine's names for them (a custom one is asked for).
        static readonly string[,] sNumericFormats = { { "TYPE_DEFAULT", "" }, { "TYPE_REAL", "%f" }, { "TYPE_INTEGER", "%i" }, { "TYPE_UNSIGNED_INTEGER", "%u" },
            { "TYPE_HEX", "%#x" }, { "TYPE_OCTAL", "%#o" }, { "TYPE_BINARY", "%#b" } };

        MenuItem NumericFormatMenu(bool enabled)
        {
            var menu = new MenuItem("Numeric Format") { Enabled = enabled };
            for (int i = 0; i < sNumericFormats.GetLength(0); i++)
                menu.MenuItems.Add(new MenuItem(NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "NUMERIC_FORMAT_DLG", sNumericFormats[i, 0]), EditNumericFormat));
            menu.MenuItems.Add(new MenuItem(NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "WATCH_VIEW_CONTROL", "MENU_ITEM_FORMAT_CUSTOM"), EditNumericFormat));
            return menu;
        }

        // Sets the numeric format of the focused number: the one the menu item names, or one asked for.
        protected virtual void EditNumericFormat(object sender, EventArgs e)
        {
            VariablesViewData data = FocusedData;
            if (data == null || !data.CanEditNumericFormat)
                return;
            string format = null;
            for (int i = 0; i < sNumericFormats.GetLength(0); i++)
                if ((sender as MenuItem)?.Text == NationalInstruments.TestStand.TSUtils.MiscUtil.RString(mEngine, "NUMERIC_FORMAT_DLG", sNumericFormats[i, 0]))
                    format = sNumericFormats[i, 1];
            if (format == null)
                format = PromptForText("Numeric Format", data.PropertyObject.NumericFormat);
            if (format == null)
                return;
            PropertyObject[] objects = { data.PropertyObject };
            if (!OnEditingFile(new EditingFileEventArgs(data, EditKinds.EditKinds_EditProperties, objects)))
                return;
            data.PropertyObject.NumericFormat = format;
            OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.EditKinds_EditProperties, objects));
            InvalidateView();
        }

        // Shows the attributes of the row's object (as their names and values) and reports the row as edited.
        public void EditAttributes(VariablesViewData data)
        {
            if (data?.PropertyObject == null)
                return;
            var lines = new StringBuilder();
            foreach (PropertyObject attribute in data.PropertyObject.Attributes.GetSubProperties("", 0))
                lines.AppendLine(attribute.Name + " = " + ValueColumn.DisplayValue(attribute));
            MessageBox.Show(lines.Length > 0 ? lines.ToString() : "(no attributes)", data.PropertyObject.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Renames the focused row through an input box (the same edit the name column makes).
        protected virtual void DoSmartRename(object sender, EventArgs e)
        {
            VariablesViewData data = FocusedData;
            if (data == null || !data.IsRenameable)
                return;
            string name = PromptForText("Rename", data.PropertyObject.Name);
            NameColumn column = mColumns.Find(c => c is NameColumn) as NameColumn;
            if (name != null && column != null)
                column.SetStringValue(data, name, null);
        }

        // The expression that reaches the row's property from the view's root (Locals.x.y, Parameters.a[0] ...).
        protected virtual string GetPropertyObjectPathExpression(VariablesViewData data)
        {
            var parts = new List<string>();
            for (VariablesViewData d = data; d != null && d.GetParentData() != null; d = d.GetParentData() as VariablesViewData)
            {
                if (d.IsArrayElement)
                    parts.Insert(0, (d.GetParentData() as VariablesViewData).PropertyObject.GetArrayIndex("", 0, d.RealIndex));
                else
                    parts.Insert(0, (parts.Count > 0 && !parts[0].StartsWith("[") ? "." : "") + d.PropertyObject?.Name);
            }
            string path = string.Concat(parts);
            return path.StartsWith(".") ? path.Substring(1) : path;
        }

        public virtual void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
        {
            VariablesViewData data = FocusedData;
            contextMenu.MenuItems.Clear();
            var insert = new MenuItem("Insert");
            // The items are named by the engine's "OBJECT TYPES" strings, which the insertion reads the type from.
            foreach (string symbol in new[] { "Num", "Str", "Bool", "Obj", "Ref" })
            {
                object found;
                var item = new MenuItem(mEngine.GetResourceString("OBJECT TYPES", symbol, symbol, out found));
                item.Click += (s, e) => CreateAndInsertProperty((MenuItem)s, false, false);
                insert.MenuItems.Add(item);
            }
            insert.Enabled = InsertionTarget != null;
            contextMenu.MenuItems.Add(insert);
            contextMenu.MenuItems.Add(new MenuItem("Cut", (s, e) => DoCut()) { Enabled = data != null && data.IsCuttable });
            contextMenu.MenuItems.Add(new MenuItem("Copy", (s, e) => DoCopy()) { Enabled = data != null && data.IsCopyable });
            contextMenu.MenuItems.Add(new MenuItem("Paste", (s, e) => DoPaste()) { Enabled = CanPaste() });
            contextMenu.MenuItems.Add(new MenuItem("Delete", (s, e) => DoDelete(false)) { Enabled = data != null && data.IsDeletable });
            contextMenu.MenuItems.Add(new MenuItem("Rename", DoSmartRename) { Enabled = data != null && data.IsRenameable });
            contextMenu.MenuItems.Add(NumericFormatMenu(data != null && data.CanEditNumericFormat));
            contextMenu.MenuItems.Add(new MenuItem("Properties...", EditProperties) { Enabled = data?.PropertyObject != null && !data.IsInsertionLine });
        }

        void WndPropertyPanel_PrepareContextMenu(object sender, PrepareContextMenuEventArgs e)
        {
            if (e.ContextMenu == null)
                e.ContextMenu = new ContextMenu();
            BuildContextMenu(e.ContextMenu, false);
        }

        string PromptForText(string caption, string value)
        {
            using (var form = new Form { Text = caption, Width = 360, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var box = new TextBox { Text = value ?? "", Dock = DockStyle.Top };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog(this) == DialogResult.OK ? box.Text : null;
            }
        }

        // ---- drag and drop

        public static VariablesViewNet DropRecipient { get; set; }

        // What is being dragged, shared by the views so the one dropped on can read it.
        public static List<Data> DraggedData
        {
            get { return sDraggedData; }
        }

        public static List<PropertyObject> DraggedPropertyObjects
        {
            get { return sDraggedPropertyObjects; }
        }

        public static int DropRow { get; set; }
        public static int UnadjustedDropRow { get; set; }

        public bool IsDragging
        {
            get { return mDragging; }
        }

        protected virtual void WndPropertyPanel_ItemDrag(object sender, ItemDragEventArgs e)
        {
            DoItemDrag();
        }

        // Drags the selected rows as clipboard data; a move deletes them from here once dropped elsewhere.
        public void DoItemDrag()
        {
            sDraggedData.Clear();
            sDraggedPropertyObjects.Clear();
            foreach (VariablesViewData data in GetSelectedData())
            {
                if (!data.IsCopyable)
                    continue;
                sDraggedData.Add(data);
                sDraggedPropertyObjects.Add(data.PropertyObject);
            }
            if (sDraggedData.Count == 0)
                return;
            mDragging = true;
            DropRecipient = null;
            try
            {
                DragDropEffects effect = mWndPropertyPanel.DoDragDrop(CreateDataObjectForCopy(false), DragDropEffects.Copy | DragDropEffects.Move);
                if (effect == DragDropEffects.Move && DropRecipient != null && DropRecipient != this)
                    DoDelete(true);
            }
            finally
            {
                mDragging = false;
                sDraggedData.Clear();
                sDraggedPropertyObjects.Clear();
            }
        }

        protected virtual void WndPropertyPanel_DragOver(object sender, DragEventArgs e)
        {
            VariablesViewData target = DropTarget(e);
            e.Effect = target != null && target.AcceptsDataObjectForInsertion(e.Data)
                ? ((e.KeyState & 8) != 0 || !mDragging ? DragDropEffects.Copy : DragDropEffects.Move) : DragDropEffects.None;
        }

        protected virtual void WndPropertyPanel_DragDrop(object sender, DragEventArgs e)
        {
            VariablesViewData target = DropTarget(e);
            if (target == null || !target.AcceptsDataObjectForInsertion(e.Data))
                return;
            DropRecipient = this;
            target.InsertData(e.Data, -1);
        }

        VariablesViewData DropTarget(DragEventArgs e)
        {
            Point client = mWndPropertyPanel.PointToClient(new Point(e.X, e.Y));
            int row = mWndPropertyPanel.GetRowFromPoint(client);
            UnadjustedDropRow = row;
            DropRow = row;
            VariablesViewData data = row >= 0 ? mWndPropertyPanel.GetRowData(row) as VariablesViewData : mRoot;
            if (data == null)
                return null;
            return data.AcceptsInsertions ? data : data.GetParentData() as VariablesViewData;
        }
    }
}
