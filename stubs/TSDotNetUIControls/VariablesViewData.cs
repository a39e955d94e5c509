// Stand-in for the variables view's row data: one row per property object, with children, edit rules, insertion and deletion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls.Support;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    // A child property as listed under its parent row: the object and its index in the parent.
    public class SortData
    {
        public SortData(PropertyObject propertyObject, int index)
        {
            PropertyObject = propertyObject;
            Index = index;
        }

        public PropertyObject PropertyObject { get; }
        public int Index { get; }
    }

    public class VariablesViewData : Data
    {
        // A flag computed once and kept; a null reference means "not computed yet".
        public class CachedBool
        {
            public CachedBool(bool value)
            {
                Value = value;
            }

            public bool Value { get; }
        }

        readonly VariablesViewData mParentData;
        List<SortData> mDisplayedChildren;

        public VariablesViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl)
            : base(parentData)
        {
            mParentData = parentData;
            PropertyObject = thisPropertyObject;
            VariablesViewControl = variablesViewControl;
        }

        public PropertyObject PropertyObject { get; private set; }

        // The row this row was created under (null for the root).
        protected internal VariablesViewData ParentData
        {
            get { return mParentData; }
        }

        protected void ReleasePropertyObject()
        {
            PropertyObject = null;
            ChildrenChanged();
        }

        // Makes the children be listed and created again from the property object, keeping which of them are expanded.
        public void ChildrenChanged()
        {
            VariablesViewNet.ExpandedState state = VariablesViewControl != null && IsExpanded() ? new VariablesViewNet.ExpandedState(this) : null;
            mDisplayedChildren = null;
            ResetChildren();
            if (state != null)
                VariablesViewControl.RestoreExpandedState(state, this);
        }

        // This row's place among its parent's rows.
        public int Index { get; set; }

        public int GetIndex()
        {
            return Index;
        }

        public bool IsLeaf()
        {
            return GetNumChildren() == 0;
        }
        public VariablesViewNet VariablesViewControl { get; }
        public bool IsInsertionLine { get; internal set; }
        public bool IsArrayElement { get; set; }
        public bool IsReferencedObject { get; internal set; }

        public virtual PropertyObjectFile File
        {
            get { return VariablesViewControl?.File ?? PropertyObject?.FindFile(); }
        }

        public PropertyValueTypes PropertyValueType
        {
            get { return PropertyObject == null ? PropertyValueTypes.Container : PropertyObject.Type.ValueType; }
        }

        // A root type definition is an object of its own type, whatever its value type.
        public bool IsObject
        {
            get { return PropertyObject != null && (PropertyObject.IsObject || PropertyObject.IsRootTypeDefinition) && !IsArray; }
        }

        public bool IsArray
        {
            get { return PropertyObject != null && PropertyObject.Type.IsArray; }
        }

        // An alias row shows another object's value under its own name (the engine's synchronized flag).
        public bool IsAlias
        {
            get { return PropertyObject != null && (PropertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropFlags_Synchronized) != 0; }
        }

        public bool IsAliasOrAliasArrayElement
        {
            get { return IsAlias || (IsArrayElement && mParentData != null && mParentData.IsAlias); }
        }

        // ---- group and root

        // The root, and the rows (Locals, Parameters ...) of a sequence context shown as the root, are groups.
        public virtual bool IsGroupName
        {
            get { return mParentData == null || (mParentData.mParentData == null && mParentData.PropertyObject is SequenceContext) || PropertyIsGroupName(PropertyObject); }
        }

        protected virtual bool PropertyIsGroupName(PropertyObject propertyObject)
        {
            return false;
        }

        // The name of the group row this row is under (Locals, Parameters, FileGlobals ...); none for the groups and the root.
        public string GroupName
        {
            get
            {
                VariablesViewData data = mParentData;
                while (data != null && !data.IsGroupName)
                    data = data.mParentData;
                return data == null || data.mParentData == null ? "" : data.PropertyObject?.Name ?? "";
            }
        }

        // The ancestor directly below the root or below a group-name row.
        public VariablesViewData GetRootObjectInGroup()
        {
            VariablesViewData data = this;
            while (data.mParentData != null && data.mParentData.mParentData != null && !data.mParentData.IsGroupName)
                data = data.mParentData;
            return data;
        }

        // ---- edit rules

        public virtual bool IsLocked
        {
            get { return IsPropertyLocked(PropertyObject); }
        }

        protected virtual bool IsPropertyLocked(PropertyObject propertyObject)
        {
            return propertyObject != null && (propertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropFlags_ReadOnly) != 0;
        }

        public virtual bool IsShared
        {
            get { return false; }
        }

        public bool IsEditable
        {
            get { return GetIsEditable(false, false); }
        }

        public virtual bool GetIsEditable(bool excludeFlags, bool excludeAliases)
        {
            if (PropertyObject == null || IsInsertionLine || (VariablesViewControl != null && VariablesViewControl.ReadOnly))
                return false;
            if (!excludeFlags && IsLocked)
                return false;
            return excludeAliases || !IsAliasOrAliasArrayElement;
        }

        public virtual bool IsDeletable
        {
            get { return GetIsDeletable(false); }
        }

        public bool GetIsDeletable(bool excludeFlags)
        {
            return !IsInsertionLine && !IsGroupName && mParentData != null && mParentData.PropertyObject != null &&
                GetIsEditable(excludeFlags, false) && mParentData.GetIsEditable(true, false);
        }

        public virtual bool IsRenameable
        {
            get { return GetIsRenameable(false); }
        }

        public bool GetIsRenameable(bool excludeFlags)
        {
            return (!IsArrayElement || mParentData.IsGroupName) && GetIsDeletable(excludeFlags);
        }

        public virtual bool IsCopyable
        {
            get { return PropertyObject != null && !IsInsertionLine && !IsGroupName; }
        }

        public virtual bool IsCuttable
        {
            get { return IsCopyable && IsDeletable; }
        }

        public virtual bool DisplayWarningOnDelete
        {
            get { return false; }
        }

        public virtual bool AcceptsInsertions
        {
            get { return !IsInsertionLine && !IsReferencedObject && (IsObject || IsArray) && GetIsEditable(false, true); }
        }

        // A root object's sub-properties are the view's fixed top level (Locals, Parameters ..., or none in a cleared view);
        // a root array (the watch list) ends in an insertion line as any array does.
        public bool HasInsertionLine
        {
            get { return (mParentData != null || IsArray) && VariablesViewControl != null && VariablesViewControl.ShowInsertionLines && AcceptsInsertions; }
        }

        public bool CanInsertArrayElement
        {
            get { return (IsArray && IsEditable) || (IsArrayElement && mParentData != null && mParentData.IsEditable); }
        }

        public virtual bool CanEditNumericFormat
        {
            get { return PropertyValueType == PropertyValueTypes.Number && IsEditable; }
        }

        public bool HasVisibleAttributesForButton()
        {
            return PropertyObject != null && PropertyObject.HasAttributes;
        }

        public virtual object LocationDetails
        {
            get { return new VariablesViewLocationDetails(); }
        }

        public virtual ApplicationSites ApplicationSite
        {
            get { return ApplicationSites.ApplicationSite_Unknown; }
        }

        public virtual bool ContainsArrayElementName(string name)
        {
            if (PropertyObject == null || !IsArray)
                return false;
            for (int i = 0; i < PropertyObject.GetNumElements(); i++)
                if (PropertyObject.GetPropertyObjectByOffset(i, 0).Name == name)
                    return true;
            return false;
        }

        // ---- children

        // The children as shown: sub-properties (without hidden ones unless shown) or array elements, sorted when the view sorts.
        List<SortData> DisplayedChildren
        {
            get
            {
                if (mDisplayedChildren == null)
                {
                    var list = new List<SortData>();
                    PropertyObject po = PropertyObject;
                    if (po != null && !IsInsertionLine)
                    {
                        if (IsArray)
                        {
                            for (int i = 0; i < po.GetNumElements(); i++)
                                list.Add(new SortData(po.GetPropertyObjectByOffset(i, 0), i));
                        }
                        else if (po.IsObject)
                        {
                            PropertyObject[] subs = po.GetSubProperties("", 0);
                            for (int i = 0; i < subs.Length; i++)
                                if (VariablesViewControl == null || VariablesViewControl.ShowHiddenProperties() || !VariablesViewControl.IsPropertyHidden(subs[i]))
                                    list.Add(new SortData(subs[i], i));
                            HideAdditionalSubproperties(po, list);
                        }
                    }
                    VariablesViewControl?.SortChildren(this, list);
                    mDisplayedChildren = list;
                }
                return mDisplayedChildren;
            }
        }

        protected virtual void HideAdditionalSubproperties(PropertyObject obj, List<SortData> props)
        {
        }

        public override int GetNumChildren()
        {
            return DisplayedChildren.Count + (HasInsertionLine ? 1 : 0);
        }

        // Maps a property index (sub-property or element index) to the row index among the children.
        public int RealIndexToDisplayIndex(int realIndex)
        {
            List<SortData> children = DisplayedChildren;
            for (int i = 0; i < children.Count; i++)
                if (children[i].Index == realIndex)
                    return i;
            return -1;
        }

        public virtual PropertyObject GetChildPropertyObject(ref int num, out bool childIsInsertionLine, out bool childIsArrayElement,
            out bool childIsReferencedObject, out int numberOfDimensions)
        {
            List<SortData> children = DisplayedChildren;
            childIsInsertionLine = num >= children.Count;
            childIsArrayElement = IsArray && !childIsInsertionLine;
            childIsReferencedObject = false;
            numberOfDimensions = 0;
            if (childIsInsertionLine)
                return null;
            PropertyObject child = children[num].PropertyObject;
            if (child.Type.IsArray)
            {
                string lower, upper;
                PropertyValueTypes elementType;
                child.GetDimensions("", 0, out lower, out upper, out numberOfDimensions, out elementType);
            }
            childIsReferencedObject = child.Type.ValueType == PropertyValueTypes.ObjectReference;
            return child;
        }

        public override Data CreateChildData(int num)
        {
            bool isInsertionLine, isArrayElement, isReferencedObject;
            int numberOfDimensions;
            PropertyObject child = GetChildPropertyObject(ref num, out isInsertionLine, out isArrayElement, out isReferencedObject, out numberOfDimensions);
            VariablesViewData data = VariablesViewControl != null ? VariablesViewControl.CreateData(this, child) : new VariablesViewData(this, child, null);
            InitializeChildData(data, num, isInsertionLine, isArrayElement, isReferencedObject, numberOfDimensions);
            return data;
        }

        // Sets what a child row is (insertion line, array element, reference) from its place under this row.
        public void InitializeChildData(VariablesViewData child, int index)
        {
            bool isInsertionLine, isArrayElement, isReferencedObject;
            int numberOfDimensions;
            GetChildPropertyObject(ref index, out isInsertionLine, out isArrayElement, out isReferencedObject, out numberOfDimensions);
            InitializeChildData(child, index, isInsertionLine, isArrayElement, isReferencedObject, numberOfDimensions);
        }

        public void InitializeChildData(VariablesViewData child, int index, bool isInsertionLine, bool isArrayElement, bool isReferencedObject, int numberOfDimensions)
        {
            child.Index = index;
            child.IsInsertionLine = isInsertionLine;
            child.IsArrayElement = isArrayElement;
            child.IsReferencedObject = isReferencedObject;
            child.NumberOfDimensions = numberOfDimensions;
        }

        public int NumberOfDimensions { get; private set; }

        public override string Identifier
        {
            get { return IsInsertionLine || PropertyObject == null ? "" : GetIdentifierForPropertyObject(PropertyObject); }
        }

        protected virtual string GetIdentifierForPropertyObject(PropertyObject obj)
        {
            return obj == null ? "" : obj.Name;
        }

        // The child with this identifier, looked for at the given index first.
        public virtual Data GetMatchingChildData(string identifier, int index)
        {
            int count = GetNumChildren();
            if (index >= 0 && index < count && (GetChild(index) as VariablesViewData)?.Identifier == identifier)
                return GetChild(index);
            if (index < 0)
                return null;
            for (int i = 0; i < count; i++)
                if ((GetChild(i) as VariablesViewData)?.Identifier == identifier)
                    return GetChild(i);
            return null;
        }

        public virtual IEnumerable<Data> GetChildrenExpandedByDefault()
        {
            var result = new List<Data>();
            ISet<string> identifiers = VariablesViewControl?.IdentifiersExpandedByDefault;
            if (identifiers == null)
                return result;
            for (int i = 0; i < GetNumChildren(); i++)
            {
                Data child = GetChild(i);
                if (identifiers.Contains((child as VariablesViewData)?.Identifier ?? ""))
                    result.Add(child);
            }
            return result;
        }

        // ---- cells: a row's cell asks the column with the cell's id

        VariablesViewColumn ColumnOf(int columnId)
        {
            return VariablesViewControl?.GetColumn(columnId);
        }

        public override string GetStringValue(TIWValueArgs args)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column != null ? column.GetStringValue(this, args) : "";
        }

        public override bool SetStringValue(TIWValueArgs args, string str)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column != null && column.IsEditable(this) && column.SetStringValue(this, str, args);
        }

        public override long GetNumericValue(TIWValueArgs args)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column != null ? column.GetNumericValue(this, args) : 0L;
        }

        public override bool SetNumericValue(TIWValueArgs args, long value)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column != null && column.IsEditable(this) && column.SetNumericValue(this, value, args);
        }

        public override object GetObjectValue(TIWValueArgs args)
        {
            return ColumnOf(args.ColumnID)?.GetObjectValue(this, args);
        }

        public override bool SetObjectValue(TIWValueArgs args, object value)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column != null && column.IsEditable(this) && column.SetObjectValue(this, value, args);
        }

        public override bool IsEnabled(TIWEnabledAttributes args)
        {
            VariablesViewColumn column = ColumnOf(args.ColumnID);
            return column == null || column.IsEnabled(this, args);
        }

        public override void GetImages(TIWImageArgs args)
        {
            ColumnOf(args.ColumnID)?.GetImages(this, args);
        }

        public override void GetTextAttributes(TIWTextAttributes textAttr)
        {
            ColumnOf(textAttr.ColumnID)?.GetTextAttributes(this, textAttr);
        }

        public override void InputWindowEvent(TIWEvent iwEvent)
        {
            ColumnOf(iwEvent.ColumnID)?.InputWindowEvent(this, iwEvent);
        }

        public override InputWindow CreateInputWindow(TIWCreate createStruct)
        {
            VariablesViewColumn column = ColumnOf(createStruct.ColumnID);
            return column != null && column.GetInputWindow(this) != InputWindowType.IWT_NONE ? column.CreateInputWindow(this, createStruct) : null;
        }

        public void RefreshParentIfSortingThisColumn(VariablesViewColumn column)
        {
            if (VariablesViewControl != null && VariablesViewControl.SortColumn == column && column != null)
                VariablesViewControl.RefreshViews(false);
        }

        // ---- insertion, deletion, type change

        public bool AcceptsCurrentClipboardDataForInsertion()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            return dataObject != null && AcceptsDataObjectForInsertion(dataObject);
        }

        public virtual bool AcceptsDataObjectForInsertion(IDataObject dataObject)
        {
            return AcceptsInsertions && VariablesClipboard.HasObjects(dataObject);
        }

        // Drops what can't be inserted here: nothing, or this row's object or one of its ancestors (an object can't hold itself).
        protected PropertyObject[] RemoveDisallowedObjectsForInsertData(PropertyObject[] objects)
        {
            var allowed = new List<PropertyObject>();
            if (objects == null)
                return allowed.ToArray();
            foreach (PropertyObject obj in objects)
            {
                bool disallowed = obj == null;
                for (PropertyObject ancestor = PropertyObject; ancestor != null && !disallowed; ancestor = ancestor.Parent)
                    disallowed = ancestor == obj;
                if (!disallowed)
                    allowed.Add(obj);
            }
            return allowed.ToArray();
        }

        public virtual IUndoItem InsertData(IDataObject data, int insertionIndex)
        {
            VariablesViewNet view = VariablesViewControl;
            if (view == null || !AcceptsDataObjectForInsertion(data))
                return null;
            PropertyObject[] objects = RemoveDisallowedObjectsForInsertData(VariablesClipboard.GetObjects(data, view.Engine));
            if (objects.Length == 0 || !view.OnEditingFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Insert, new[] { PropertyObject })))
                return null;
            var undoItemCreator = new VariablesViewNet.VariablesViewUndoItemCreator(EditKinds.EditKinds_Insert, File, "Paste", view.Engine, view.SupportUndo);
            undoItemCreator.BeginEdit(PropertyObject);
            Locations locations = view.Engine.NewLocations();
            locations.UserData = LocationDetails;
            InsertPropertyObjects(objects, insertionIndex, undoItemCreator, locations, new VariablesViewLocationsDetails());
            undoItemCreator.EndEdit();
            view.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.EditKinds_Insert, new[] { PropertyObject }));
            IUndoItem undoItem = undoItemCreator.HaveEditsBeenMade ? undoItemCreator.CreateAndPostUndoItem(0, ApplicationSite, LocationDetails) : null;
            view.GotoLocation(locations);
            return undoItem;
        }

        protected internal virtual void InsertPropertyObjects(PropertyObject[] propObject, int insertionIndex, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator,
            Locations locations, VariablesViewLocationsDetails locationsDetails)
        {
            foreach (PropertyObject obj in propObject)
            {
                locationsDetails?.Details.Add(InsertPropertyObject(obj, insertionIndex, undoItemCreator, locations));
                if (insertionIndex >= 0)
                    insertionIndex++;
            }
        }

        // Inserts one object as one undoable edit, tells the view the file was edited and goes to the new row.
        public VariablesViewLocationDetails InsertPropertyObject(PropertyObject data, int insertionIndex)
        {
            VariablesViewNet view = VariablesViewControl;
            if (view == null || view.Engine == null)
                return InsertPropertyObject(data, insertionIndex, null, null);
            var undo = new VariablesViewNet.VariablesViewUndoItemCreator(EditKinds.EditKinds_Insert, File, "Insert", view.Engine, view.SupportUndo);
            undo.BeginEdit(PropertyObject);
            Locations locations = view.Engine.NewLocations();
            locations.UserData = LocationDetails;
            VariablesViewLocationDetails details = InsertPropertyObject(data, insertionIndex, undo, locations);
            undo.EndEdit();
            view.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.EditKinds_Insert, new[] { PropertyObject }));
            if (undo.HaveEditsBeenMade)
                undo.CreateAndPostUndoItem(0, ApplicationSite, LocationDetails);
            view.RefreshViews(false);
            view.GotoLocation(locations);
            return details;
        }

        // Inserts one object as a sub-property (or array element) at the index; -1 appends.
        public virtual VariablesViewLocationDetails InsertPropertyObject(PropertyObject data, int insertionIndex, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator,
            Locations locations)
        {
            PropertyObject po = PropertyObject;
            if (IsArray)
            {
                int count = po.GetNumElements();
                if (insertionIndex < 0 || insertionIndex > count)
                    insertionIndex = count;
                po.InsertPropertyObject(data, insertionIndex);
            }
            else
            {
                int count = po.GetNumSubProperties("");
                if (insertionIndex < 0 || insertionIndex > count)
                    insertionIndex = count;
                UpdateNameForInsert(data);
                po.InsertSubProperty("", 0, insertionIndex, data);
            }
            locations?.AddFileLocationByObject(data, PropertyObjectElements.PropertyObjectElements_Name, 0, -1);
            ChildrenChanged();
            return new VariablesViewLocationDetails();
        }

        // Gives an object about to be inserted a name its new siblings don't have (Name, Name_2, Name_3 ...).
        public void UpdateNameForInsert(PropertyObject newItem)
        {
            if (newItem == null || PropertyObject == null || IsArray)
                return;
            string baseName = string.IsNullOrEmpty(newItem.Name) ? "NewProperty" : newItem.Name;
            string name = baseName;
            for (int n = 2; PropertyObject.Exists(name, 0); n++)
                name = baseName + "_" + n;
            newItem.Name = name;
        }

        // Deletes the child as one edit of the view: asked for, recorded for undo and reported.
        public void DeletePropertyObject(int index)
        {
            VariablesViewNet view = VariablesViewControl;
            PropertyObject[] objects = { PropertyObject };
            if (view == null || !view.OnEditingFile(new EditingFileEventArgs(this, EditKinds.Delete, objects)))
                return;
            var undo = new VariablesViewNet.VariablesViewUndoItemCreator(EditKinds.Delete, File, "Delete", view.Engine, view.SupportUndo);
            DeletePropertyObject(index, undo);
            if (undo.HaveEditsBeenMade)
                undo.CreateAndPostUndoItem(0, ApplicationSite, LocationDetails);
            view.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.Delete, objects));
        }

        public virtual void DeletePropertyObject(int index, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator)
        {
            if (IsArray)
                PropertyObject.DeleteElements(index, 1, 0);
            else
                PropertyObject.DeleteNthSubProperty("", index, 0);
            ChildrenChanged();
        }

        // Replaces this row's object by a new one of the given type, keeping its name, comment and place.
        protected virtual void ChangeType(PropertyValueTypes type, string typeName, bool isArray)
        {
            VariablesViewNet view = VariablesViewControl;
            PropertyObject parent = PropertyObject?.Parent;
            if (view == null || parent == null || IsArrayElement)
                return;
            PropertyObject[] objects = { PropertyObject };
            if (!view.OnEditingFile(new EditingFileEventArgs(this, EditKinds.EditKind_Structure, objects)))
                return;
            int index = parent.GetSubPropertyIndex("", 0, PropertyObject.Name);
            PropertyObject replacement = view.Engine.NewPropertyObject(type, isArray, typeName ?? "", 0);
            replacement.Name = PropertyObject.Name;
            replacement.Comment = PropertyObject.Comment;
            parent.DeleteNthSubProperty("", index, 0);
            parent.InsertSubProperty("", 0, index, replacement);
            PropertyObject = replacement;
            File?.IncChangeCount();
            view.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.EditKind_Structure, new[] { replacement }));
        }

        // Pastes the clipboard below this row (into it when it is an expanded container and insertion goes below).
        public virtual void DoPaste()
        {
            bool intoThis = (VariablesViewNet.InsertBelow && AcceptsInsertions && IsExpanded()) || mParentData == null;
            VariablesViewData target = intoThis ? this : mParentData;
            int index;
            if (intoThis)
                index = VariablesViewNet.InsertBelow ? 0 : -1;
            else
                index = IsInsertionLine ? -1 : RealIndex + (VariablesViewNet.InsertBelow ? 1 : 0);
            if (target.AcceptsCurrentClipboardDataForInsertion())
                target.InsertData(Clipboard.GetDataObject(), index);
        }

        // This row's index in its parent's property (sub-property or element index).
        internal int RealIndex
        {
            get
            {
                if (mParentData == null || PropertyObject == null)
                    return -1;
                foreach (SortData child in mParentData.DisplayedChildren)
                    if (child.PropertyObject == PropertyObject)
                        return child.Index;
                return -1;
            }
        }

        public virtual bool HasLocation(Location location, out bool propertyIsHidden, out List<int> indices)
        {
            propertyIsHidden = false;
            indices = VariablesViewControl != null ? VariablesViewControl.BuildIndicesForGotoLocation(File, location, out propertyIsHidden) : new List<int>();
            return indices.Count > 0 && !indices.Contains(-1);
        }
    }
}
