/*
 * Shows the type definitions that a file uses, as a tree. Rebuild sorts the file's TypeUsageList
 * into step-type, custom-type and standard-type group containers under a synthetic root, and
 * CreateData makes each row a TypesViewData. Editing commands (insert, combine, lock, unlock,
 * password protect, edit properties, delete, reorder) work on the focused or selected rows. They
 * call OnEditingFile before changing anything, so edits to locked types can be refused, and call
 * OnFileEdited or a type-change notification afterwards. Drag and drop is split across two
 * handlers: WndPropertyPanel_DragDrop only records the drop row for a Move, and
 * WndPropertyPanel_ItemDrag does the move after DoDragDrop returns. Copies go to the clipboard as
 * one of three serializable classes chosen by the source group, or as a serialized Unicode string
 * for nested properties.
 */
using DragonNet;
using DragonNet.WndPropertyPanel;
using NationalInstruments.TestStand.DotNetAdapterSupport;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SeqEdit
{
    /// <summary>
    /// Group rows are recognized by IsGroupName, and which group a row belongs to is decided by
    /// comparing names with the localized STEP_TYPES, CUSTOM_TYPES and STD_TYPES resource strings,
    /// so those comparisons must use the same strings Rebuild used to name the group containers.
    /// </summary>
    public class TypesView : SeqEditVariablesView
    {
        private bool mExcludeFromRefreshing = false;
        /// <summary>
        /// Plain accessor for mExcludeFromRefreshing; setting it runs no refresh or other logic in
        /// this class.
        /// </summary>
        public bool ExcludeFromRefreshing
        {
            get { return mExcludeFromRefreshing; }
            set { mExcludeFromRefreshing = value; }
        }

        /// <summary>
        /// Row under the cursor at the last Move drop, stored by WndPropertyPanel_DragDrop before
        /// DropRow is adjusted for dragged rows above it. ItemDrag reads it after DoDragDrop
        /// returns to find the insertion point when reordering root types, because that path maps
        /// rows to type-list indices by name rather than by row position. It is static, so every
        /// TypesView instance shares it, and it starts at -1.
        /// </summary>
        private static int UnadjustedDropRow = -1;

        public TypesView(VariablesViewColumn[] columns, ITSApplication app, PropertyObject root,
            ITSFileHolder fileHolder)
            : base(columns, app, root, fileHolder)
        {
            // Every instance of this view runs with the base SupportUndo setting switched off.
            SupportUndo = false;
        }

        /// <summary>
        /// Double-clicking a row that holds an object opens the properties dialog through
        /// EditProperties and skips the base handler. Double-clicking any other row, or empty space
        /// where the hit test returns -1, falls through to the base behavior.
        /// </summary>
        protected override void OnWndPropertyPanelDoubleClick()
        {
            // MousePosition is in screen coordinates, so it is converted to panel client
            // coordinates before the row hit test.
            int row = WndPropertyPanel.GetRowFromPoint(WndPropertyPanel.PointToClient(
                MousePosition));
            if (row != -1)
            {
                VariablesViewData data = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                if (data.IsObject)
                {
                    EditProperties(this, EventArgs.Empty);
                    return;
                }
            }

            base.OnWndPropertyPanelDoubleClick();
        }

        /// <summary>
        /// One entry of the built-in step-type property table: the first token of a lookup path,
        /// and whether paths that continue past that token still count as built-in.
        /// </summary>
        private struct BuiltInStepTypePropLocationEntry
        {
            public string LookupString;
            public bool Recursive;

            public BuiltInStepTypePropLocationEntry(string lookupString, bool recursive)
            {
                LookupString = lookupString;
                Recursive = recursive;
            }
        };

        /// <summary>
        /// Table read by IsBuiltInStepTypePropLocation. Recursive entries match their token and
        /// anything below it. Non-recursive entries match only the bare token. For example,
        /// "TS.Anything" matches through the "TS" entry, "DescriptionFormat" matches on its own,
        /// and "CodeTemplates.X" matches nothing because its entry is not recursive and text
        /// remains after the token.
        /// </summary>
        private static BuiltInStepTypePropLocationEntry[] mBuiltInStepTypePropLocations = new[]
        {
            new BuiltInStepTypePropLocationEntry("TS", true),
            new BuiltInStepTypePropLocationEntry("DescriptionFormat", false),
            new BuiltInStepTypePropLocationEntry("DefaultNameFormat", false),
            new BuiltInStepTypePropLocationEntry("Menu", true),
            new BuiltInStepTypePropLocationEntry("Substeps", true),
            new BuiltInStepTypePropLocationEntry("CodeTemplates", false),
        };

        /// <summary>
        /// Returns true when the first token of lookupString names an entry of
        /// mBuiltInStepTypePropLocations and the rest of the path is allowed by that entry. Tokens
        /// are compared case-insensitively.
        /// </summary>
        private static bool IsBuiltInStepTypePropLocation(string lookupString)
        {
            string tempLookupString = lookupString;

            string token;
            PropertyObjectUtilities.GetNextLocationStringToken(ref tempLookupString, out token, true, 0);

            foreach (BuiltInStepTypePropLocationEntry entry in mBuiltInStepTypePropLocations)
            {
                if (MiscUtil.StringEqualsIgnoreCase(token, entry.LookupString))
                {
                    if (tempLookupString.Length == 0 || entry.Recursive)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles one special case before deferring to the base. The location must be a single
        /// step-type location whose path is a built-in step-type property, the caller must allow
        /// dialogs, and the root must resolve the location to an index path. In that case the
        /// method walks the path down to the step type row, selects that row, and opens the type's
        /// properties dialog aimed at the location. Any other location, or a walk that never
        /// reaches a step type under the step types group, goes to the base navigation at the end.
        /// </summary>
        protected override bool GotoLocations_Internal(Locations locations, bool setFocus)
        {
            List<int> indices;
            bool propertyIsHidden;
            if (locations.CanDisplayDialog && locations.Count == 1 &&
                locations[0].TypeCategory == TypeCategories.StepType &&
                IsBuiltInStepTypePropLocation(locations[0].BaseAttributesPath) &&
                Root.HasLocation(locations[0], out propertyIsHidden, out indices))
            {
                // We need to display things by calling the Display Properties function
                // to get all the right custom dialog behavior.
                VariablesViewData item = Root;
                // Each entry in indices is the position of the next node, one tree level at a
                // time, starting from the root's children.
                foreach (int displayIndex in indices)
                {
                    // Expand the top level nodes -- Otherwise we grab the wrong realIndex
                    if (!item.IsExpanded())
                        item.Expand();

                    // Go to the next child item while converting from real index to display index.
                    int realIndex = item.RealIndexToDisplayIndex(displayIndex);
                    item = item.GetChild(realIndex) as VariablesViewData;

                    // Stops at the first node whose parent is the step types group row, which is
                    // the step type itself, one level below the group. Deeper levels of the path
                    // are then handled by the dialog instead of by row navigation.
                    if (item.PropertyObject != null && item.GetParentData() != null &&
                        (item.GetParentData() as VariablesViewData).IsGroupName &&
                        (item.GetParentData() as VariablesViewData).PropertyObject.Name ==
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES"))
                    {
                        // The base navigation runs with Element set to Value so that it selects
                        // the type row. Element is then restored, because
                        // EditPropertiesWithDataAndLocation passes location.Element on to the
                        // dialog and needs the element the caller asked for.
                        PropertyObjectElements originalElement = locations[0].Element;
                        locations[0].Element = PropertyObjectElements.Value;
                        base.GotoLocations_Internal(locations, setFocus);
                        locations[0].Element = originalElement;
                        // Returning true here skips the base navigation at the end, which has
                        // already been done with the adjusted element.
                        EditPropertiesWithDataAndLocation(item, locations[0]);
                        return true;
                    }
                }
            }

            return base.GotoLocations_Internal(locations, setFocus);
        }

        // Before an edit, this prompt warns the user if any of the types that
        // are going to be modified are within a locked type definition.
        public override bool OnEditingFile(EditingFileEventArgs e)
        {
            // The base decides first; the locked-type check only narrows an edit the base already
            // allows, and never turns a refusal into an approval.
            bool returnValue = base.OnEditingFile(e);
            // PasteOver edits skip the lock check. MoveTypes announces its reorder as PasteOver,
            // so reordering locked types never raises the unlock dialog here.
            if (returnValue && e.EditedObjects != null && e.EditKind != EditKinds.PasteOver)
            {
                List<PropertyObject> lockedTypeDefinitions = new List<PropertyObject>();
                int len = e.EditedObjects.Length;
                for (int i = 0; i < len; ++i)
                {
                    PropertyObject po = e.EditedObjects[i];
                    if (po.IsTypeDefinition && po.TypeDefinitionLocked)
                    {
                        // For a MoveAfter edit, locked root type definitions are left out of the
                        // prompt, while locked nested type definitions are still collected.
                        if (e.EditKind != EditKinds.MoveAfter || !po.IsRootTypeDefinition)
                            lockedTypeDefinitions.Add(po);
                    }
                }

                if (lockedTypeDefinitions.Count > 0)
                {
                    bool performEdit;
                    // When the dialog call returns false, the edit is refused. When it returns
                    // true, the views are repainted, and the edit still goes ahead only if
                    // performEdit came back true.
                    if (Engine.DisplayUnlockTypeDefinitionsDialog(lockedTypeDefinitions.ToArray(),
                                                                  out performEdit, 0))
                    {
                        if (!performEdit)
                        {
                            returnValue = false;
                            // The refusal is written both to the return value and to e.AllowEdit,
                            // so callers that read either one see it.
                            e.AllowEdit = false;
                        }

                        RefreshViews(true);
                    }
                    else
                    {
                        returnValue = false;
                        e.AllowEdit = false;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// With valueChangeOnly set, only a repaint happens. Otherwise the tree is rebuilt from the
        /// file, and the scroll position, selection and expansion captured before the rebuild are
        /// put back afterwards. The rebuild runs inside an AutoUpdate scope that is disposed when
        /// the using block ends.
        /// </summary>
        public override void RefreshViews(bool valueChangeOnly)
        {
            try
            {
                if (valueChangeOnly)
                {
                    InvalidateView();
                }
                else
                {
                    using (WndPropertyPanel.AutoUpdate autoUpdate = new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
                    {
                        Point originalScrollPosition = WndPropertyPanel.ScrollPosition;
                        // Selection, expansion and scroll state must be captured before Rebuild,
                        // because Rebuild replaces the root and every row under it.
                        SelectionStates selectionStates = GetSelectionState();
                        ExpandedState expandedState = GetExpandedState();
                        Rebuild();
                        // Expansion is restored before selection and scrolling, so that nested
                        // rows exist again when the selection and scroll position are reapplied.
                        RestoreExpandedState(expandedState);
                        RestoreSelectionState(selectionStates);
                        WndPropertyPanel.ScrollPosition = originalScrollPosition;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during a repaint-only refresh is retried as a full rebuild. A failure
                // during the full rebuild goes to the panel's exception handler. Because of this,
                // the recursion is at most one level deep.
                if (valueChangeOnly)
                {
                    RefreshViews(false);
                }
                else
                {
                    WndPropertyPanel.HandleException("TypesView.RefreshViews", ex);
                }
            }
        }

        /// <summary>
        /// With default expansion requested, the first two top-level entries are marked expanded.
        /// Per Rebuild's group order, that is the step types and custom types groups for ordinary
        /// files, and the custom types and standard types groups for the users and globals files.
        /// </summary>
        public override TopLevelExpandedState GetTopLevelExpandedState()
        {
            TopLevelExpandedState topLevelExpandedState = new TopLevelExpandedState();
            if (mProvideDefaultExpansion)
            {
                for (int i = 0; i < 2; ++i)
                    topLevelExpandedState.ExpandedStateList.Add(true);
            }
            else
                topLevelExpandedState = base.GetTopLevelExpandedState();

            return topLevelExpandedState;
        }

        public override bool IsPropertyHidden(PropertyObject propertyObject)
        {
            // A property counts as hidden when the 16 bit is set in its own flags, read with an
            // empty lookup string.
            return ((propertyObject.GetFlags("", 0) & 16) != 0);
        }

        /// <summary>
        /// Scans the type definitions in list order and returns true at the first one that contains
        /// an instance of typeName. An empty list returns false.
        /// </summary>
        public static bool TypeUsageListHasTypeInstance(TypeUsageList typeUsageList, string typeName)
        {
            for (int i = 0; i < typeUsageList.NumTypes; ++i)
            {
                PropertyObject type = typeUsageList.GetTypeDefinition(i);
                if (type.ContainsTypeInstance("", 0, typeName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same test as the overload above, but it scans every type and collects the names of all
        /// matches. typesContainingInstances is an empty array when nothing matches.
        /// </summary>
        public static bool TypeUsageListHasTypeInstance(TypeUsageList typeUsageList, string typeName, 
                                                        out string[] typesContainingInstances)
        {
            bool foundOne = false;
            List<string> list = new List<string>();
            for (int i = 0; i < typeUsageList.NumTypes; ++i)
            {
                PropertyObject type = typeUsageList.GetTypeDefinition(i);
                if (type.ContainsTypeInstance("", 0, typeName))
                {
                    list.Add(type.Name);
                    foundOne = true;
                }
            }

            typesContainingInstances = list.ToArray();
            return foundOne;
        }

        /// <summary>
        /// False when nothing is selected. Otherwise true only if no selected row is an insertion
        /// line and every selected row's object is a root type definition. ItemDrag uses this to
        /// tell a plain reorder of top-level types apart from a general move.
        /// </summary>
        public bool AllSelectedAreRootTypes()
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                bool allRoot = true;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (viewData.IsInsertionLine || !(viewData.PropertyObject.IsRootTypeDefinition))
                    {
                        allRoot = false;
                        break;
                    }
                }

                return allRoot;
            }

            return false;
        }

        /// <summary>
        /// Moves the selected types, in SelectedRows order, to consecutive slots of the file's
        /// TypeUsageList starting at insertionIndex, then selects them. parentData supplies the
        /// file and the location details for the new selection.
        /// </summary>
        private void MoveTypes(VariablesViewData parentData, int insertionIndex)
        {
            PropertyObject[] editedObjects = new PropertyObject[SelectedRows.Count];

            int i = 0;
            foreach (int row in SelectedRows)
            {
                VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                editedObjects[i] = viewData.PropertyObject.GetPropertyObject("", 0);
                ++i;
            }

            VariablesViewData data = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            // The edit is announced as PasteOver, which OnEditingFile exempts from the locked-type
            // prompt. Nothing moves if the base refuses the edit.
            if (OnEditingFile(new EditingFileEventArgs(data, EditKinds.PasteOver, editedObjects)))
            {
                Locations desiredLocations = Engine.NewLocations();
                // The location list is filled with every moved type, so GotoLocation at the end
                // selects the moved types at their new positions.
                desiredLocations.UserData = parentData.LocationDetails;

                foreach (PropertyObject editedObject in editedObjects)
                {
                    desiredLocations.AddTypeLocationByObject(parentData.File, editedObject,
                                                             PropertyObjectElements.Value, 0, -1);
                    
                    // If the type sits before the target slot, the target is decremented to make
                    // up for the type leaving its old slot, and after each move the target
                    // advances so the next type follows it. For example, with [A,B,C,D], moving A
                    // and B to index 4: A gives 0<4 so the target becomes 3, giving [B,C,D,A], and
                    // the target becomes 4. B then also gives a target of 3, giving [C,D,A,B].
                    int oldIndex = parentData.File.TypeUsageList.GetTypeIndex(editedObject.Name);
                    if (oldIndex < insertionIndex)
                        --insertionIndex;

                    parentData.File.TypeUsageList.MoveType(oldIndex, insertionIndex);
                    ++insertionIndex;
                }

                // Edited objects are reported only after every move has finished, so listeners see
                // the final order.
                OnFileEdited(new FileEditedEventArgs(
                    false, data, EditKinds.PasteOver, editedObjects));

                GotoLocation(desiredLocations);
            }
        }

        /// <summary>
        /// Starts a drag of the selected rows on a left-button drag. After DoDragDrop returns, it
        /// finishes a Move itself, either by reordering root types through MoveTypes or by deleting
        /// the dragged rows and inserting the data at the recorded drop row. Copy results need no
        /// follow-up here.
        /// </summary>
        protected override void WndPropertyPanel_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // copyable becomes true if at least one selected row can be copied. deletable
                // stays true only while every row is either deletable or sits directly under a
                // non-root group that accepts insertions.
                bool copyable = false, deletable = true;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData data = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    VariablesViewData parentData = data.GetParentData() as VariablesViewData;
                    if (data.IsCopyable)
                    {
                        // DraggedData is read by WndPropertyPanel_DragDrop to shift DropRow past
                        // dragged rows above the drop point, so it must be filled before
                        // DoDragDrop starts.
                        DraggedPropertyObjects.Add(data.PropertyObject);
                        DraggedData.Add(WndPropertyPanel.GetRowData(row));
                        copyable = true;
                    }

                    bool isInsertion =
                        parentData.IsGroupName &&
                        (parentData != Root) &&
                        parentData.AcceptsInsertions;

                    if (!data.IsDeletable && !isInsertion)
                        deletable = false;
                }

                // If no selected row is copyable, no drag starts at all.
                if (copyable)
                {
                    bool justMoving = AllSelectedAreRootTypes();
                    DataObject dataObj = CreateDataObjectForCopy(false);
                    mDragging = true;
                    // Hover-expansion of rows is turned off for the duration of a pure root-type
                    // reorder and switched back on as soon as DoDragDrop returns.
                    WndPropertyPanel.mDisableHoverExpandOnDrag = justMoving;
                    DragDropEffects result;
                    // Move is offered only when every dragged row may leave its place. Otherwise
                    // the drag is limited to Copy and Scroll, so the Move follow-up below cannot
                    // happen.
                    if (deletable)
                    {
                        result = WndPropertyPanel.DoDragDrop(dataObj, DragDropEffects.All);
                    }
                    else
                    {
                        result = WndPropertyPanel.DoDragDrop(dataObj,
                                                                DragDropEffects.Copy |
                                                                DragDropEffects.Scroll);
                    }
                    WndPropertyPanel.mDisableHoverExpandOnDrag = false;
                    mDragging = false;

                    DraggedPropertyObjects.Clear();
                    DraggedData.Clear();

                    // Only a Move needs work here. For a Copy, the receiving view has already
                    // inserted the data in its drop handler.
                    if (result == DragDropEffects.Move)
                    {
                        // A drop of only root types back into this same view is a reorder. The
                        // target index comes from the type list by name, which is why the
                        // unadjusted drop row is used. Dropping on a group row gives index 0, and
                        // dropping on the insertion line gives NumTypes, the end of the list.
                        if ((this == DropRecipient) && justMoving)
                        {
                            using (WndPropertyPanel.AutoUpdate autoUpdate = new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
                            {
                                try
                                {
                                    VariablesViewData viewData =
                                        DropRecipient.WndPropertyPanel.GetRowData(UnadjustedDropRow) as
                                        VariablesViewData;
                                    VariablesViewData dataToInsertInto = null;

                                    if (viewData.IsGroupName)
                                        dataToInsertInto = viewData;
                                    else
                                        dataToInsertInto = viewData.GetParentData() as VariablesViewData;

                                    int newIndex;
                                    if (dataToInsertInto == viewData)
                                        newIndex = 0;
                                    else if (viewData.IsInsertionLine)
                                        newIndex = dataToInsertInto.File.TypeUsageList.NumTypes;
                                    else
                                    {
                                        newIndex = dataToInsertInto.File.TypeUsageList.GetTypeIndex(
                                            viewData.PropertyObject.Name);
                                    }

                                    MoveTypes(dataToInsertInto, newIndex);
                                }
                                finally
                                {
                                    // DropRecipient is cleared even when MoveTypes throws, so a
                                    // stale recipient cannot affect the next drag.
                                    DropRecipient = null;
                                }
                            }
                        }
                        else
                        {
                            using (WndPropertyPanel.AutoUpdate autoUpdate = new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
                            {
                                bool dropEditingNotificationSucceeded = true;
                                // When this view is also the recipient, the move is announced as a
                                // Delete covering the selected objects plus the target container.
                                // If that announcement is refused, nothing is deleted or inserted.
                                if (this == DropRecipient)
                                {
                                    VariablesViewData viewData =
                                        DropRecipient.WndPropertyPanel.GetRowData(
                                            UnadjustedDropRow) as 
                                        VariablesViewData;
                                    VariablesViewData dataToInsertInto = null;

                                    if (viewData.IsGroupName)
                                        dataToInsertInto = viewData;
                                    else
                                        dataToInsertInto =
                                            viewData.GetParentData() as VariablesViewData;

                                    List<PropertyObject> editedObjectsNotification =
                                        new List<PropertyObject>();
                                    editedObjectsNotification.AddRange(
                                        GetSelectedObjects());
                                    editedObjectsNotification.Add(
                                        dataToInsertInto.PropertyObject);

                                    dropEditingNotificationSucceeded =
                                        OnEditingFile(new EditingFileEventArgs(
                                                          dataToInsertInto, EditKinds.Delete,
                                                          editedObjectsNotification.ToArray()));
                                }

                                // DropRecipient can be null here if no view recorded a Move drop.
                                // In that case the source rows are left in place.
                                if (dropEditingNotificationSucceeded && DropRecipient != null)
                                {
                                    DropRecipient.BeginUpdate();
                                    try
                                    {
                                        // The dragged rows are deleted before the insertion point
                                        // is resolved. DropRow was already reduced by the rows
                                        // removed above it, so it points at the same target row
                                        // after the deletion.
                                        DoDelete(true);

                                        VariablesViewData viewData =
                                            DropRecipient.WndPropertyPanel.GetRowData(DropRow) as
                                            VariablesViewData;

                                        VariablesViewData dataToInsertInto = null;

                                        if (viewData.IsGroupName)
                                            dataToInsertInto = viewData;
                                        else
                                            dataToInsertInto =
                                                viewData.GetParentData() as
                                                VariablesViewData;

                                        // Insertion index rules. A group row gives -1 with
                                        // InsertBelow set and 0 without it. A row directly in a
                                        // group gives NumTypes for the insertion line, or the
                                        // type's list index, minus one with InsertBelow set.
                                        // Deeper rows use their own Index, minus one with
                                        // InsertBelow set. For example, a type at list index 3
                                        // yields 2 with InsertBelow and 3 without.
                                        int index;
                                        if (dataToInsertInto == viewData)
                                        {
                                            if (VariablesViewNet.InsertBelow)
                                                index = -1;
                                            else
                                                index = 0;
                                        }
                                        else if (dataToInsertInto.IsGroupName)
                                        {
                                            if (viewData.IsInsertionLine)
                                            {
                                                index =
                                                    dataToInsertInto.File.TypeUsageList.NumTypes;
                                            }
                                            else if (VariablesViewNet.InsertBelow)
                                            {
                                                index = dataToInsertInto.File.TypeUsageList.
                                                                         GetTypeIndex(viewData.
                                                                             PropertyObject.Name) - 1;
                                            }
                                            else
                                            {
                                                index =
                                                    dataToInsertInto.File.TypeUsageList.
                                                        GetTypeIndex(viewData.PropertyObject.Name);
                                            }
                                        }
                                        else
                                        {
                                            if (VariablesViewNet.InsertBelow)
                                                index = viewData.Index - 1;
                                            else
                                                index = viewData.Index;
                                        }

                                        // dataObj is the same object handed to DoDragDrop, so the
                                        // inserted content matches what was dragged.
                                        dataToInsertInto.InsertData(dataObj, index);
                                    }
                                    finally
                                    {
                                        // EndUpdate and the reset of DropRecipient run in finally,
                                        // so the recipient's update scope is closed even if the
                                        // delete or the insert throws.
                                        DropRecipient.EndUpdate();
                                        DropRecipient = null;
                                    }
                                }
                            }
                        }
                    }
                }

                DraggedPropertyObjects.Clear();
                DraggedData.Clear();
            }

            // Reached for any mouse button, so a recipient left over from an earlier drag never
            // carries into the next one.
            DropRecipient = null;
        }

        protected override void WndPropertyPanel_DragDrop(object sender, DragEventArgs e)
        {
            // Files dropped from outside are handled by the base view; only property data is
            // handled below.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                base.WndPropertyPanel_DragDrop(sender, e);
                return;
            }

            Point p = new Point(e.X, e.Y);
            p = WndPropertyPanel.PointToClient(p);

            int row = WndPropertyPanel.GetRowFromPoint(p.Y);
            // A drop outside any row is rejected by setting the effect to None.
            if (row == -1)
            {
                e.Effect = DragDropEffects.None;
            }
            else
            {
                VariablesViewData viewData;
                int newIndex;
                // For a Move, only the target is recorded here, and the source view's ItemDrag
                // does the move once DoDragDrop returns. Each dragged row above the drop row pulls
                // DropRow up by itself plus its expanded children. For example, a drop at row 10
                // with one dragged row at row 3 that shows 2 expanded children gives a DropRow of
                // 7. Dragged rows at or below row 10 leave it unchanged.
                if (e.Effect == DragDropEffects.Move)
                {
                    DropRecipient = this;
                    DropRow = row;
                    UnadjustedDropRow = row;
                    foreach (VariablesViewData data in DraggedData)
                    {
                        if (data.GetRow() < row)
                            DropRow -= data.GetNumExpandedChildren() + 1;
                    }
                }
                else
                {
                    // A non-Move drop, such as a Copy, is inserted right away in this view, using
                    // the same index rules as the Move path in ItemDrag.
                    viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    VariablesViewData dataToInsertInto = null;

                    if (viewData.IsGroupName)
                        dataToInsertInto = viewData;
                    else
                        dataToInsertInto = viewData.GetParentData() as VariablesViewData;

                    if (dataToInsertInto == viewData)
                    {
                        if (InsertBelow)
                            newIndex = -1;
                        else
                            newIndex = 0;
                    }
                    else if (dataToInsertInto.IsGroupName)
                    {
                        if (viewData.IsInsertionLine)
                            newIndex = dataToInsertInto.File.TypeUsageList.NumTypes;
                        else if (InsertBelow)
                        {
                            newIndex = dataToInsertInto.File.TypeUsageList.
                                                        GetTypeIndex(viewData.PropertyObject.Name) - 1;
                        }
                        else
                        {
                            newIndex = dataToInsertInto.File.TypeUsageList.
                                                        GetTypeIndex(viewData.PropertyObject.Name);
                        }
                    }
                    else
                    {
                        if (InsertBelow)
                            newIndex = viewData.Index - 1;
                        else
                            newIndex = viewData.Index;
                    }

                    dataToInsertInto.InsertData(e.Data, newIndex);
                }
            }
        }

        /// <summary>
        /// Turns a Location into a path of display indices: the group's index under the root, the
        /// type's index in the group, then one index for each nested level down to the property.
        /// The path is cut short at the deepest visible level when hidden items are not shown, and
        /// propertyIsHidden reports that this happened.
        /// </summary>
        public override List<int> BuildIndicesForGotoLocation(PropertyObjectFile file, Location location,
                                                              out bool propertyIsHidden)
        {
            string groupName = "";
            switch (location.TypeCategory)
            {
                case TypeCategories.StandardType:
                    groupName = MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES");
                    break;

                case TypeCategories.CustomType:
                    groupName = MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES");
                    break;

                case TypeCategories.StepType:
                    groupName = MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES");
                    break;
            }

            List<int> indices = new List<int>();
            indices.Add(Root.PropertyObject.GetSubPropertyIndex("", 0, groupName));
            PropertyObject groupPO = Root.PropertyObject.GetPropertyObject(groupName, 0);

            propertyIsHidden = false;

            // squareIndex is -1 when the group has no child with the location's type name, and
            // then the path ends at the group.
            int squareIndex = groupPO.GetSubPropertyIndex("", 0, location.TypeName);
            // If the type itself is hidden and hidden properties are not shown, the location's
            // selection is cleared and the path ends at the group.
            if (squareIndex > -1 && !ShowHiddenProperties() &&
                IsPropertyHidden(groupPO.GetNthSubProperty("", squareIndex, 0)))
            {
                // The type isn't even shown in the Variables View.
                location.SelStart = 0;
                location.SelLength = 0;
                squareIndex = -1;
                propertyIsHidden = true;
            }

            if (squareIndex > -1)
            {
                indices.Add(squareIndex);
                try
                {
                    // The walk goes from the target property up to the type and inserts each level
                    // at position 2, so the list ends up ordered from outer to inner. For a path
                    // A.B, B's index is inserted first, giving [g,t,iB], then A's index is
                    // inserted in front of it, giving [g,t,iA,iB].
                    groupPO = groupPO.GetPropertyObject(location.TypeName, 0);
                    PropertyObject parentPO = groupPO.GetPropertyObject(location.BaseAttributesPath, 0);
                    while (!ReferenceEquals(parentPO, groupPO))
                    {
                        if (MiscUtil.IsArrayElement(parentPO))
                        {
                            // Array elements are counted by their offset in the parent array
                            // rather than by subproperty index.
                            string parentLocation = parentPO.GetLocation(parentPO.Parent);
                            indices.Insert(2, parentPO.Parent.GetArrayOffset("", 0, parentLocation));
                        }
                        else
                        {
                            squareIndex = parentPO.Parent.GetSubPropertyIndex("", 0, parentPO.Name);
                            if (!ShowHiddenProperties())
                            {
                                // A hidden level, or a level whose parent is hidden, throws away
                                // everything below the type collected so far and moves on to the
                                // parent. The path therefore ends at the nearest visible ancestor.
                                // For A.B where only B is hidden, the result is [g,t,iA]. If A is
                                // hidden as well, the result is [g,t].
                                if (IsPropertyHidden(parentPO) || IsPropertyHidden(parentPO.Parent))
                                {
                                    // The property isn't even shown in the Variables View.
                                    if (indices.Count > 2)
                                        indices.RemoveRange(2, indices.Count - 2);
                                    parentPO = parentPO.Parent;
                                    propertyIsHidden = true;
                                    location.SelStart = 0;
                                    location.SelLength = 0;
                                    continue;
                                }
                            }

                            indices.Insert(2, squareIndex);
                        }

                        parentPO = parentPO.Parent;
                    }
                }
                catch (COMException ex)
                {
                    // Indices gathered before the exception are still returned after the error has
                    // been shown to the user.
                    MiscUtil.DisplayException(Engine, ex);
                }
            }

            return indices;
        }

        /// <summary>
        /// Builds a new root container for the view from the file's TypeUsageList and hands it to
        /// the base for row creation. Types whose category is not standard, custom or step are not
        /// placed in any group. Without a file, the root is a plain Number object, so no group rows
        /// exist.
        /// </summary>
        public override void Rebuild()
        {
            PropertyObject rootPO = null;
            if (FileHolder != null && FileHolder.FileObject != null)
            {
                rootPO = MainForm.GetMainForm().Engine.NewPropertyObject(
                    PropertyValueTypes.Container, false, "", 0);
                rootPO.Name = "RootNode";

                PropertyObject standardTypes =
                    MainForm.GetMainForm().Engine.NewPropertyObject(PropertyValueTypes.Container,
                                                                    false, "", 0);
                standardTypes.Name = MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES");

                PropertyObject customTypes =
                    MainForm.GetMainForm().Engine.NewPropertyObject(PropertyValueTypes.Container,
                                                                    false, "", 0);
                customTypes.Name = MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES");

                PropertyObject stepTypes =
                    MainForm.GetMainForm().Engine.NewPropertyObject(PropertyValueTypes.Container,
                                                                    false, "", 0);
                stepTypes.Name = MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES");

                // Add the Types to the Root PropertyObject
                TypeUsageList typesList = FileHolder.FileObject.TypeUsageList;
                List<PropertyObject> standardTypeList = new List<PropertyObject>();
                List<PropertyObject> customTypeList = new List<PropertyObject>();
                List<PropertyObject> stepTypeList = new List<PropertyObject>();
                for (int i = 0; i < typesList.NumTypes; ++i)
                {
                    PropertyObject type = typesList.GetTypeDefinition(i);
                    switch (type.TypeCategory)
                    {
                        case TypeCategories.StandardType:
                            standardTypeList.Add(type);
                            break;
                        case TypeCategories.CustomType:
                            customTypeList.Add(type);
                            break;
                        case TypeCategories.StepType:
                            stepTypeList.Add(type);
                            break;
                        default:
                            break;
                    }
                }

                // Only the all-types palette sorts each group by name. Other files keep the order
                // of their TypeUsageList, which is the order that MoveTypes and the insert
                // commands change.
                if (FileHolder is AllTypesTypePaletteFileHolder)
                {
                    IComparer<PropertyObject> sort = new PropertyObjectNameComparer();
                    standardTypeList.Sort(sort);
                    customTypeList.Sort(sort);
                    stepTypeList.Sort(sort);
                }

                foreach (PropertyObject po in standardTypeList)
                {
                    // Each type is stored in its group through the "<NI_Type>" lookup with option
                    // 513. The object at that lookup is then read back with option 1024 and given
                    // the type's name, so the group children carry the type names that later
                    // lookups by name rely on.
                    standardTypes.SetPropertyObject("<NI_Type>", 513, po);
                    PropertyObject gen = standardTypes.GetPropertyObject("<NI_Type>", 1024);
                    gen.Name = po.Name;
                }

                foreach (PropertyObject po in customTypeList)
                {
                    customTypes.SetPropertyObject("<NI_Type>", 513, po);
                    PropertyObject gen = customTypes.GetPropertyObject("<NI_Type>", 1024);
                    gen.Name = po.Name;
                }

                foreach (PropertyObject po in stepTypeList)
                {
                    stepTypes.SetPropertyObject("<NI_Type>", 513, po);
                    PropertyObject gen = stepTypes.GetPropertyObject("<NI_Type>", 1024);
                    gen.Name = po.Name;
                }

                // The users and globals files get only the custom and standard groups, in that
                // order. Other files get step, custom and standard. GetTopLevelExpandedState
                // depends on this order.
                if (FileHolder.FileObject == Engine.UsersFile ||
                    FileHolder.FileObject == Engine.GlobalsFile)
                {
                    rootPO.InsertSubProperty("", 0, 0, customTypes);
                    rootPO.InsertSubProperty("", 0, 1, standardTypes);
                }
                else
                {
                    rootPO.InsertSubProperty("", 0, 0, stepTypes);
                    rootPO.InsertSubProperty("", 0, 1, customTypes);
                    rootPO.InsertSubProperty("", 0, 2, standardTypes);
                }

                // Bit 1 is added to the root's existing flags; the other flags are kept.
                rootPO.SetFlags("", 0, rootPO.GetFlags("", 0) | 1);
            }
            else
            {
                rootPO = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.Number, false, "", 0);
            }

            SetRoot(rootPO);
            
            // SetRoot comes before base.Rebuild, so the base pass works on the tree just built.
            base.Rebuild();
        }

        /// <summary>
        /// Walks the menu tree recursively. A leaf item other than a "-" separator is disabled when
        /// the type it names is not a standard type, or when the file's type list already holds
        /// that type. Submenu items are never disabled themselves; only their leaves are.
        /// </summary>
        private void DisableIfNotBuiltinOrInTypeUsageList(MenuItem menu, TypeUsageList typeUsageList)
        {
            for (int i = 0; i < menu.MenuItems.Count; i++)
            {
                if (menu.MenuItems[i].MenuItems.Count > 0)
                    DisableIfNotBuiltinOrInTypeUsageList(menu.MenuItems[i], typeUsageList);
                else
                {
                    string text = menu.MenuItems[i].Text;
                    if (text != "-")
                    {
                        if (Engine.GetTypeDefinition(text).TypeCategory !=
                            TypeCategories.StandardType || typeUsageList.GetTypeIndex(text) != -1)
                            menu.MenuItems[i].Enabled = false;
                    }
                }
            }
        }

        public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
        {
            // The base menu is built with refactoring tools off, and the items below are appended
            // after the base items.
            base.BuildContextMenu(contextMenu, false);
            VariablesViewData data = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
            // With no focused row data or no file, only the base menu is shown.
            if (data == null || FileHolder == null || FileHolder.FileObject == null)
                return;
            // The insert commands take a group row, or a type row directly in a group.
            VariablesViewData target = data.IsGroupName ? data : data.GetParentData() as VariablesViewData;
            // insertable is true when the target is a non-root group that accepts insertions. The
            // group-specific checks below then enable Insert Standard Type only under the standard
            // types group, and Insert Step Type only under the step types group.
            bool insertable = target != null && target.IsGroupName && target != Root && target.AcceptsInsertions;
            ArrayList menuItems = new ArrayList();
            menuItems.Add(new MenuItem("-"));

            MenuItem stdTypesMenu = new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "INSERT_STD_TYPE"));
            foreach (string typeName in Engine.GetTypeNames())
                stdTypesMenu.MenuItems.Add(new MenuItem(typeName, DoInsertStdType));
            // The standard-type submenu lists every engine type name. Leaves are disabled for
            // types that cannot be added or are already used, and then the whole submenu is
            // enabled or disabled by target group.
            DisableIfNotBuiltinOrInTypeUsageList(stdTypesMenu, FileHolder.FileObject.TypeUsageList);
            stdTypesMenu.Enabled = insertable && target.PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES");
            menuItems.Add(stdTypesMenu);
            menuItems.Add(new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "INSERT_STEP_TYPE"), DoInsertStepType)
                { Enabled = insertable && target.PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES") });
            // The combine submenu reuses the engine's insert-step menu items for this file, with
            // DoCombineStep as the click handler, and is enabled only when CanCombineStep approves
            // the focused row.
            MenuItem combineMenu = MainForm.GetMainForm().mMenuManager.CreateDotNetInsertStepMenuItems(FileHolder.FileObject, DoCombineStep);
            combineMenu.Text = MainForm.RString("VARIABLES_VIEW_CONTROL", "COMBINE_STEP_TYPE");
            combineMenu.Enabled = CanCombineStep();
            menuItems.Add(combineMenu);

            menuItems.Add(new MenuItem("-"));
            menuItems.Add(new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "LOCK_TYPES"), LockTypes) { Enabled = CanLockTypes() });
            menuItems.Add(new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "UNLOCK_TYPES"), UnlockTypes) { Enabled = CanUnlockTypes() });
            menuItems.Add(new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "PASSWORD_PROTECT_TYPES"), PasswordProtectTypes) { Enabled = CanPasswordProtectTypes() });
            // Import AutoProps is offered only for a real type or property row, and only when its
            // object has a TS_AutoPropsPanelStepSettings subproperty.
            if (data.PropertyObject != null && !data.IsInsertionLine && !data.IsGroupName)
                AddImportAutoPropsContextMenuItemIfRequired(data, menuItems);

            // The panes of the file's sequence file window, when it has one.
            if (MainForm.GetMainForm().GetDocByFileId(FileHolder.FileObject.Id, false) is SequenceFileDocument)
            {
                MenuItem viewMenu = new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW"));
                foreach (string key in new[] { "VIEW_STEPS_PANE", "VIEW_SEQUENCES_PANE", "VIEW_VARIABLES_PANE" })
                    viewMenu.MenuItems.Add(new MenuItem(MiscUtil.RString(Engine, "SEQEDIT_MENUS", key), SwitchView));
                menuItems.Add(new MenuItem("-"));
                menuItems.Add(viewMenu);
            }
            contextMenu.MenuItems.AddRange((MenuItem[])menuItems.ToArray(typeof(MenuItem)));
        }

        /// <summary>
        /// Chooses the pane by comparing the clicked item's text with the localized menu strings.
        /// The three pane branches assume the file's document is a SequenceFileDocument, which
        /// BuildContextMenu checks before adding these items.
        /// </summary>
        protected void SwitchView(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            DocumentBase doc = MainForm.GetMainForm().GetDocByFileId(FileHolder.FileObject.Id, false);

            if (item.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_STEPS_PANE"))
            {
                (doc as SequenceFileDocument).Activate();
                (doc as SequenceFileDocument).ShowStepsPane();
            }
            else if (item.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_SEQUENCES_PANE"))
            {
                (doc as SequenceFileDocument).Activate();
                (doc as SequenceFileDocument).ShowSequencesPane();
            }
            else if (item.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_VARIABLES_PANE"))
            {
                (doc as SequenceFileDocument).Activate();
                (doc as SequenceFileDocument).ShowVariablesPane();
            }
            else if (item.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_TYPES") ||
                     item.Text == MiscUtil.RString(Engine, "SEQEDIT_MENUS", "VIEW_TYPE_DEFINITION"))
            {
                // The type branches first switch the type palettes to this file, then select the
                // focused row's type in them when GetTypeLocation finds one.
                MainForm.GetMainForm().TypePalettes.GotoTypesForFile(doc.PropertyObjectFile.Id);

                VariablesViewData selectedItem =
                    (VariablesViewData) WndPropertyPanel.GetRowData(FocusCellRow);

                Locations selectedTypes = GetTypeLocation(selectedItem);
                if (selectedTypes != null)
                {
                    MainForm.GetMainForm().TypePalettes.GotoLocation(selectedTypes);
                }
            }
        }

        /// <summary>
        /// Opens the properties dialog for a type or property row. Group rows, insertion lines and
        /// rows without an object are ignored. When the dialog reports a change, the type usage
        /// list is updated, the type is announced as changed and a Change edit is raised. When
        /// editing is not allowed, the dialog is still opened, with a different flags value.
        /// </summary>
        private void EditPropertiesWithDataAndLocation(VariablesViewData data, Location location)
        {
            PropertyObject[] editedObjects = new PropertyObject[] { data.PropertyObject };
            if (data.PropertyObject != null && !data.IsInsertionLine && !data.IsGroupName)
            {
                // OnEditingFile runs first and may show the unlock dialog. GetIsEditable is
                // consulted only if that call approves.
                bool editAllowed = (OnEditingFile(new EditingFileEventArgs(
                                            data, EditKinds.Change, editedObjects)) &&
                                        (data.GetIsEditable(true, true)));

                int displayDlgFlags = 0;
                if (!editAllowed)
                    displayDlgFlags = 131072;

                // When a location is given, the engine is told the property path, element and text
                // selection to show in the next dialog it opens, which is the
                // DisplayPropertiesDialog call below.
                if (location != null)
                {
                    Engine.SetLocationForNextDialog(location.PropertyPath,
                                                    MiscUtil.PropertyObjectElementToSearchElement(
                                                        location.Element), location.SelStart,
                                                    location.SelLength);
                }

                try
                {
                    int result = data.PropertyObject.DisplayPropertiesDialog("", data.File,
                                                                             displayDlgFlags);
                    // The file is updated only when the dialog result has the 16 bit or the 8 bit
                    // set; any other result leaves the file and listeners untouched.
                    if ((result & 16) != 0 ||
                        (result & 8) != 0)
                    {
                        data.File.TypeUsageList.AddUsedTypes(
                            data.PropertyObject.GetPropertyObject("", 0));

                        // The change is reported for the top-level type that contains the edited
                        // row, not for the nested property itself.
                        MainForm.GetMainForm().NotifyTypeChanged(
                            data.GetRootObjectInGroup().PropertyObject.
                                  GetPropertyObject("", 0));

                        OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.Change,
                                                             editedObjects));
                    }
                }
                catch (COMException ex)
                {
                    MiscUtil.DisplayException(Engine, ex);
                }
            }
        }

        protected override void EditProperties(object sender, EventArgs e)
        {
            VariablesViewData data =
                (VariablesViewData) WndPropertyPanel.GetRowData(FocusCellRow);
            EditPropertiesWithDataAndLocation(data, null);
        }

        /// <summary>
        /// The subproperty name is compared exactly and case-sensitively, and the separator is
        /// added only together with the Import item.
        /// </summary>
        private void AddImportAutoPropsContextMenuItemIfRequired(VariablesViewData data, ArrayList menuItems)
        {
            PropertyObject[] subProps = data.PropertyObject.GetSubProperties(string.Empty, 0);
            if (subProps.Any(subProp => subProp.Name == "TS_AutoPropsPanelStepSettings"))
            {
                menuItems.Add(new MenuItem("-"));
                menuItems.Add(
                    new MenuItem(MainForm.RString("VARIABLES_VIEW_CONTROL", "IMPORT_AUTOPROPS"),
                                 ImportAutoProps));
            }
        }

        protected void ImportAutoProps(object sender, EventArgs e)
        {
            VariablesViewData data =
                (VariablesViewData)WndPropertyPanel.GetRowData(FocusCellRow);
            // A full rebuild follows the import dialog whatever the dialog's outcome.
            AutoPropsSupport.DisplayImportDialog(data, Engine);
            RefreshViews(false);
        }

        /// <summary>
        /// Builds the clipboard object from the selected rows that are copyable, cuttable when
        /// cutting, and objects. The first pass counts them to size the array, and the second pass
        /// fills it with the same filter. With no qualifying rows, an empty DataObject is returned.
        /// </summary>
        public override DataObject CreateDataObjectForCopy(bool usedForCutting)
        {
            int numTypeObjects = 0;
            foreach (int row in SelectedRows)
            {
                VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                if (viewData.IsCopyable)
                {
                    if (!usedForCutting || viewData.IsCuttable)
                    {
                        if (viewData.IsObject)
                            ++numTypeObjects;
                    }
                }
            }

            DataObject dataObj = new DataObject();

            if (numTypeObjects > 0)
            {
                PropertyObject[] editedObjects = new PropertyObject[numTypeObjects];
                int i = 0;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (viewData.IsCopyable)
                    {
                        if (!usedForCutting || viewData.IsCuttable)
                        {
                            if (viewData.IsObject)
                            {
                                editedObjects[i] = viewData.PropertyObject;
                                ++i;
                            }
                        }
                    }
                }

                VariablesViewData data = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                VariablesViewData parentData = data.GetParentData() as VariablesViewData;
                // The format is chosen from the focused row's parent, not from each selected row.
                // Top-level types go out as one of the three group classes, and a parent that is
                // not a group is the standard group only if its name matches. Rows nested deeper
                // are serialized under the "SeqEditor Variable Binary" format.
                if (parentData.IsGroupName)
                {
                    if (parentData.PropertyObject.Name ==
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES"))
                    {
                        dataObj.SetData(new StandardTypeClipboardData(editedObjects, Engine));
                    }
                    else if (parentData.PropertyObject.Name ==
                             MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES"))
                    {
                        dataObj.SetData(new CustomTypeClipboardData(editedObjects, Engine));
                    }
                    else
                    {
                        dataObj.SetData(new StepTypeClipboardData(editedObjects, Engine));
                    }
                }
                else
                {
                    DataFormats.Format propClipboardFormat =
                        DataFormats.GetFormat("SeqEditor Variable Binary");
                    string serializedPropObjects =
                        Engine.SerializeObjects(editedObjects, 1);
                    // UnicodeEncoding writes the serialized text as UTF-16 little-endian bytes
                    // with no byte-order mark, and the stream wraps those bytes for the clipboard.
                    UnicodeEncoding encoding = new UnicodeEncoding();
                    byte[] byteBasedCode = encoding.GetBytes(serializedPropObjects);
                    MemoryStream stream = new MemoryStream(byteBasedCode);
                    dataObj.SetData(propClipboardFormat.Name, false, stream);
                }
            }

            return dataObj;
        }

        protected override void CreateAndInsertProperty(MenuItem item, bool isArray,
                                                        bool isNamedType)
        {
            VariablesViewData viewData =
                WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
            VariablesViewData dataToInsertInto = null;

            // The target is the row itself when it is a group, or when InsertBelow is set and the
            // row accepts insertions and is expanded. Otherwise the target is the row's parent.
            // Nothing happens if the target does not accept insertions.
            if (viewData.IsGroupName || (InsertBelow && viewData.AcceptsInsertions &&
                                         viewData.IsExpanded()))
                dataToInsertInto = viewData;
            else
                dataToInsertInto = viewData.GetParentData() as VariablesViewData;

            if (dataToInsertInto.AcceptsInsertions)
            {
                if (dataToInsertInto.IsGroupName)
                {
                    // Find a unique name for the new item.
                    string defaultName;
                    defaultName = defaultName = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_DEFAULT_NAME");
                    bool foundUniqueName = false;
                    string newName = defaultName;
                    int postfixNumber = 1;
                    // Numbering starts at 1 and stops at the first suffix that ValidateNewTypeName
                    // accepts. If the default name with 1 and with 2 is already taken, the third
                    // pass uses 3.
                    while (!foundUniqueName)
                    {
                        newName = defaultName + MiscUtil.IntToString(postfixNumber, false);
                        viewData.File.TypeUsageList.ValidateNewTypeName(newName, false,
                                                                        out foundUniqueName);
                        ++postfixNumber;
                    }

                    PropertyValueTypes propertyValueType = PropertyValueTypes.Container;
                    string namedTypeString = "";
                    // A named type takes the menu text as its type name and wins over the text
                    // matches below. Text that matches none of the localized type names gives a
                    // container.
                    if (isNamedType)
                    {
                        propertyValueType = PropertyValueTypes.NamedType;
                        namedTypeString = item.Text;
                    }
                    else if (MainForm.RString("OBJECT TYPES", "Num") == item.Text)
                        propertyValueType = PropertyValueTypes.Number;
                    else if (MainForm.RString("OBJECT TYPES", "Enum") == item.Text)
                        propertyValueType = PropertyValueTypes.Enum;
                    else if (MainForm.RString("OBJECT TYPES", "Str") == item.Text)
                        propertyValueType = PropertyValueTypes.String;
                    else if (MainForm.RString("OBJECT TYPES", "Bool") == item.Text)
                        propertyValueType = PropertyValueTypes.Boolean;
                    else if (MainForm.RString("OBJECT TYPES", "Ref") == item.Text)
                        propertyValueType = PropertyValueTypes.ObjectReference;

                    PropertyObject newItem = Engine.NewPropertyObject(propertyValueType, isArray,
                                                                      namedTypeString, 0);
                    newItem.Name = newName;

                    bool retVal = true;
                    // For arrays, cancelling the bounds dialog leaves retVal false, so nothing is
                    // inserted.
                    if (isArray)
                    {
                        retVal = newItem.DisplayArrayBoundsDialog("", 1);
                    }
                    
                    if (retVal)
                    {
                        int i;
                        // A group target gives -1 with InsertBelow set and 0 without it. The
                        // insertion line gives NumTypes. A type row gives that type's current list
                        // index.
                        if (dataToInsertInto == viewData)
                        {
                            if (InsertBelow)
                                i = -1;
                            else
                                i = 0;
                        }
                        else if (viewData.IsInsertionLine)
                        {
                            i = viewData.File.TypeUsageList.NumTypes;
                        }
                        else
                        {
                            i = viewData.File.TypeUsageList.GetTypeIndex(viewData.PropertyObject.Name);
                        }

                        dataToInsertInto.InsertPropertyObject(newItem, i);
                        // In-place editing then starts in column 0 of the first selected row.
                        WndPropertyPanel.StartEditing(SelectedRows.FirstSelectedRow, 0);
                    }
                }
                else
                {
                    // Targets below group level are ordinary properties inside a type and use the
                    // base insertion.
                    base.CreateAndInsertProperty(item, isArray, isNamedType);
                }
            }
        }

        /// <summary>
        /// True only for a real, non-insertion row in the step types group whose parent is a group
        /// that accepts insertions, which is a top-level step type of an editable file.
        /// </summary>
        public virtual bool CanCombineStep()
        {
            VariablesViewData currentData =
                WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;

            if (currentData != null && !currentData.IsInsertionLine)
            {
                VariablesViewData parentData = currentData.GetParentData() as VariablesViewData;
                
                return parentData.IsGroupName &&
                       currentData.GroupName == MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES") &&
                       parentData.AcceptsInsertions;
            }

            return false;
        }

        protected virtual void DoCombineStep(object sender, EventArgs e)
        {
            // The check is repeated because the handler can be reached after the focus has moved
            // since the menu was built.
            if (CanCombineStep())
            {
                VariablesViewData data =
                    WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                PropertyObject[] editedObjects = new[] { data.PropertyObject };

                if (!OnEditingFile(new EditingFileEventArgs(data, EditKinds.Add, editedObjects)))
                    return;

                NationalInstruments.TestStand.TSUtils.MenuUtility.DotNetInsertStepMenuItem item =
                    sender as NationalInstruments.TestStand.TSUtils.MenuUtility.DotNetInsertStepMenuItem;
                // The clicked item carries the name of the step type to combine with, which is
                // resolved through the engine's type definitions.
                PropertyObject insertedObject = Engine.GetTypeDefinition(item.TypeName);

                StepType oldType = data.PropertyObject.GetPropertyObject("", 0) as StepType;
                StepType combinedType = oldType.CreateCombinedStepType(insertedObject as StepType);
                // The combined type takes the focused type's name and is inserted at that type's
                // list index through InsertData, the same call the drop handlers use.
                combinedType.Name = data.PropertyObject.Name;

                PropertyObject[] stepTypes = new PropertyObject[1];
                stepTypes[0] = combinedType as PropertyObject;
                DataObject dataObj = new DataObject(new StepTypeClipboardData(stepTypes, Engine));

                VariablesViewData viewData = data.GetParentData() as VariablesViewData;
                int index = viewData.File.TypeUsageList.GetTypeIndex(data.PropertyObject.Name);
                viewData.InsertData(dataObj, index);
            }
        }

        /// <summary>
        /// True when at least one selected non-insertion row is a type definition that has
        /// protection other than None and is not yet locked. False when nothing is selected.
        /// </summary>
        public bool CanLockTypes()
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                bool foundOne = false;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (!viewData.IsInsertionLine && viewData.PropertyObject.IsTypeDefinition &&
                        viewData.PropertyObject.GetTypeDefinitionProtection() !=
                        TypeDefinitionProtection.None &&
                        !viewData.PropertyObject.TypeDefinitionLocked)
                    {
                        foundOne = true;
                        break;
                    }
                }

                return foundOne;
            }

            return false;
        }

        /// <summary>
        /// Locks every selected protected type definition, including ones already locked, without
        /// calling OnEditingFile, and then repaints only.
        /// </summary>
        protected void LockTypes(object sender, EventArgs e)
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (!viewData.IsInsertionLine && viewData.PropertyObject.IsTypeDefinition &&
                        viewData.PropertyObject.GetTypeDefinitionProtection() !=
                        TypeDefinitionProtection.None)
                        viewData.PropertyObject.LockTypeDefinition();
                }

                RefreshViews(true);
            }
        }

        /// <summary>
        /// Mirror of CanLockTypes: true when at least one selected protected type definition is
        /// currently locked.
        /// </summary>
        public bool CanUnlockTypes()
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                bool foundOne = false;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (!viewData.IsInsertionLine && viewData.PropertyObject.IsTypeDefinition &&
                        viewData.PropertyObject.GetTypeDefinitionProtection() !=
                        TypeDefinitionProtection.None &&
                        viewData.PropertyObject.TypeDefinitionLocked)
                    {
                        foundOne = true;
                        break;
                    }
                }

                return foundOne;
            }

            return false;
        }

        /// <summary>
        /// Every selected row's object is passed to the unlock dialog without filtering; the dialog
        /// decides what to unlock. The view is repainted only when the dialog call returns true.
        /// </summary>
        protected void UnlockTypes(object sender, EventArgs e)
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                PropertyObject[] editedObjects = new PropertyObject[SelectedRows.Count];
                int i = 0;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    editedObjects[i] = viewData.PropertyObject.GetPropertyObject("", 0);
                    ++i;
                }

                bool isClosingType;
                if (Engine.DisplayUnlockTypeDefinitionsDialog(editedObjects, out isClosingType, 0))
                {
                    RefreshViews(true);
                }
            }
        }

        /// <summary>
        /// True only when a selection exists and every selected row is editable.
        /// </summary>
        public bool CanPasswordProtectTypes()
        {
            VariablesViewData selectedData = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedData != null)
            {
                bool editable = true;
                foreach (int row in SelectedRows)
                {
                    VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                    if (!viewData.IsEditable)
                    {
                        editable = false;
                        break;
                    }
                }

                return editable;
            }

            return false;
        }

        /// <summary>
        /// After an approved Change edit, the password dialog runs on all selected objects.
        /// Type-change notifications and the edited event are raised only when the dialog returns
        /// true with a non-empty typesWithWrongPassword array, and each type in that array is
        /// announced.
        /// </summary>
        protected void PasswordProtectTypes(object sender, EventArgs e)
        {
            PropertyObject[] editedObjects = new PropertyObject[SelectedRows.Count];
            int i = 0;
            foreach (int row in SelectedRows)
            {
                VariablesViewData viewData = WndPropertyPanel.GetRowData(row) as VariablesViewData;
                editedObjects[i] = viewData.PropertyObject.GetPropertyObject("", 0);
                ++i;
            }

            VariablesViewData data = WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (OnEditingFile(new EditingFileEventArgs(data, EditKinds.Change, editedObjects)))
            {
                PropertyObject[] typesWithWrongPassword;
                if (Engine.DisplayPasswordProtectTypeDefinitionsDialog(editedObjects,
                                                                       out typesWithWrongPassword,
                                                                       0))
                {
                    if (typesWithWrongPassword.Length > 0)
                    {
                        foreach (PropertyObject type in typesWithWrongPassword)
                        {
                            MainForm.GetMainForm().NotifyTypeChanged(type);
                        }

                        OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.Change,
                                                             editedObjects));

                    }
                }
            }
        }

        /// <summary>
        /// Adds the standard type named by the clicked menu item to the file's type list, positions
        /// it, marks it attached to the file and selects it. The target follows the same rule as
        /// CreateAndInsertProperty, but here it must be an insert-accepting group.
        /// </summary>
        protected virtual void DoInsertStdType(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;

            VariablesViewData viewData =
                WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
            VariablesViewData dataToInsertInto = null;

            VariablesViewData data =
                (VariablesViewData) WndPropertyPanel.GetRowData(FocusCellRow);

            if (viewData.IsGroupName ||
                (InsertBelow && viewData.AcceptsInsertions && viewData.IsExpanded()))
                dataToInsertInto = viewData;
            else
                dataToInsertInto = viewData.GetParentData() as VariablesViewData;

            if (dataToInsertInto.AcceptsInsertions && dataToInsertInto.IsGroupName)
            {
                PropertyObject[] affectedObject = new[] { dataToInsertInto.PropertyObject };

                if (!OnEditingFile(new EditingFileEventArgs(data, EditKinds.Add, affectedObject)))
                    return;

                using (WndPropertyPanel.AutoUpdate autoUpdate =
                    new WndPropertyPanel.AutoUpdate(WndPropertyPanel))
                {
                    Locations desiredLocations = Engine.NewLocations();
                    desiredLocations.UserData = data.LocationDetails;

                    int i;
                    // The insertion line appends at NumTypes. The group row inserts at 0, whatever
                    // InsertBelow is set to. A type row inserts just after that type; for example,
                    // a focused type at index 1 gives slot 2.
                    if (data.IsInsertionLine)
                    {
                        i = data.File.TypeUsageList.NumTypes;
                    }
                    else if (viewData == dataToInsertInto)
                    {
                        i = 0;
                    }
                    else
                    {
                        i = data.File.TypeUsageList.GetTypeIndex(data.PropertyObject.Name) + 1;
                    }

                    PropertyObject stdType = Engine.NewPropertyObject(
                        PropertyValueTypes.NamedType, false, item.Text, 0);
                    data.File.TypeUsageList.AddUsedTypes(stdType);
                    // The new type's current index is looked up by name, because the list, not
                    // this code, decides where AddUsedTypes placed it.
                    data.File.TypeUsageList.MoveType(data.File.TypeUsageList.GetTypeIndex(item.Text), i);
                    // Index i is used after MoveType, so the attach flag is set on the slot the
                    // new type was moved into.
                    data.File.TypeUsageList.SetIsTypeAttachedToFile(i, true);

                    desiredLocations.AddTypeLocationByObject(
                        data.File, stdType.GetTypeDefinition("", 0),
                        PropertyObjectElements.ArraySecondLevelSubtype, 0, -1);

                    MainForm.GetMainForm().NotifyTypeAddedOrRemoved(
                        true, stdType.GetTypeDefinition("", 0), data.File);
                    OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.Add,
                                                         affectedObject));

                    GotoLocation(desiredLocations);
                }
            }
        }

        /// <summary>
        /// Creates a new step type with a unique default name and inserts it under the step types
        /// group. Unlike DoInsertStdType, the insertion line is checked first, and the group row
        /// honors InsertBelow with -1.
        /// </summary>
        protected virtual void DoInsertStepType(object sender, EventArgs e)
        {
            VariablesViewData viewData =
                WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
            VariablesViewData dataToInsertInto = null;

            if (viewData.IsGroupName ||
                (InsertBelow && viewData.AcceptsInsertions && viewData.IsExpanded()))

                dataToInsertInto = viewData;
            else
                dataToInsertInto = viewData.GetParentData() as VariablesViewData;

            if (dataToInsertInto.AcceptsInsertions && dataToInsertInto.IsGroupName)
            {
                // Find a unique name for the new item.
                string defaultName;
                defaultName = defaultName = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_DEFAULT_NAME");
                bool foundUniqueName = false;
                string newName = defaultName;
                int postfixNumber = 1;
                // Same numbering as CreateAndInsertProperty: the first free suffix counting up
                // from 1 is used.
                while (!foundUniqueName)
                {
                    newName = defaultName + MiscUtil.IntToString(postfixNumber, false);
                    viewData.File.TypeUsageList.ValidateNewTypeName(newName, false,
                                                                    out foundUniqueName);
                    ++postfixNumber;
                }

                StepType newItem = Engine.NewStepType();
                newItem.Name = newName;

                int i;
                if (viewData.IsInsertionLine)
                {
                    i = viewData.File.TypeUsageList.NumTypes;
                }
                else if (viewData == dataToInsertInto)
                {
                    if (InsertBelow)
                        i = -1;
                    else
                        i = 0;
                }
                else
                {
                    i = viewData.File.TypeUsageList.GetTypeIndex(viewData.PropertyObject.Name);
                }

                dataToInsertInto.InsertPropertyObject(newItem as PropertyObject, i);
                WndPropertyPanel.StartEditing(SelectedRows.FirstSelectedRow, 0);
            }
        }

        /// <summary>
        /// Reports insertion only for targets below group level, returning the target's name and
        /// its own AcceptsInsertions value. Group targets, or no focused row, return false with an
        /// empty name. The InsertBelow test here asks for children rather than for
        /// AcceptsInsertions.
        /// </summary>
        public override bool AcceptsInsertions(out string objectToInsertInto)
        {
            objectToInsertInto = "";
            VariablesViewData viewData =
                WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
            if (viewData != null)
            {
                VariablesViewData dataToInsertInto = null;
                if (viewData.IsGroupName ||
                    (InsertBelow && viewData.GetNumChildren() > 0 && viewData.IsExpanded()))
                    dataToInsertInto = viewData;
                else
                    dataToInsertInto = viewData.GetParentData() as VariablesViewData;

                if (!dataToInsertInto.IsGroupName)
                {
                    objectToInsertInto = dataToInsertInto.PropertyObject.Name;
                    return dataToInsertInto.AcceptsInsertions;
                }
            }

            return false;
        }

        public override VariablesViewData CreateData(VariablesViewData parentData,
                                                     PropertyObject thisPropertyObject)
        {
            return new TypesViewData(parentData, thisPropertyObject, this);
        }

        protected override void EditNumericFormat(object sender, EventArgs e)
        {
            VariablesViewData data =
                WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (data != null)
            {
                // ChangeCount is sampled around the base call. If it moved, for example from 41 to
                // 42, the type containing the first selected row is announced as changed. An
                // unchanged count sends no notification.
                long oldState = FileHolder.FileObject.ChangeCount;
                base.EditNumericFormat(sender, e);
                if (oldState != FileHolder.FileObject.ChangeCount)
                {
                    MainForm.GetMainForm().NotifyTypeChanged(
                        data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));
                }
            }
        }

        /// <summary>
        /// The default expansion opens the root plus the entries named by the step types and custom
        /// types strings; the standard types group is left collapsed.
        /// </summary>
        public override ExpandedState GetExpandedState()
        {
            if (mProvideDefaultExpansion)
            {
                ExpandedState root = new ExpandedState(true);
                ExpandedState child = new ExpandedState(true);
                child.Identifier = MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES");

                root.Children.Add(child);
                child = new ExpandedState(true);
                child.Identifier = MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES");
                root.Children.Add(child);
                return root;
            }
            else
                return base.GetExpandedState();
        }

        /// <summary>
        /// Reports multi-delete support, which DoDeleteMultiple below provides for this view.
        /// </summary>
        public override bool SupportsDeleteMultiple
        {
            get { return true; }
        }

        /// <summary>
        /// Each clipboard class holds only the serialized string. The three classes differ only by
        /// type, which records the source group chosen in CreateDataObjectForCopy. Unserializing
        /// asks the engine to prompt on type conflicts and returns the types used through
        /// typesUsed.
        /// </summary>
        [Serializable]
        public class StepTypeClipboardData
        {
            private string mSerializedPropObjects;

            public StepTypeClipboardData(PropertyObject[] propObjects, Engine engine)
            {
                mSerializedPropObjects = engine.SerializeObjects(propObjects, 1);
            }

            public PropertyObject[] UnserializePropertyObjects(out TypeUsageList typesUsed, Engine engine)
            {
                return engine.UnserializeObjectsAndTypes(mSerializedPropObjects, out typesUsed, 0,
                                                         TypeConflictHandlerTypes.Prompt);
            }
        }

        [Serializable]
        public class CustomTypeClipboardData
        {
            private string mSerializedPropObjects;

            public CustomTypeClipboardData(PropertyObject[] propObjects, Engine engine)
            {
                mSerializedPropObjects = engine.SerializeObjects(propObjects, 1);
            }

            public PropertyObject[] UnserializePropertyObjects(out TypeUsageList typesUsed, Engine engine)
            {
                return engine.UnserializeObjectsAndTypes(mSerializedPropObjects, out typesUsed, 0,
                                                         TypeConflictHandlerTypes.Prompt);
            }
        }

        [Serializable]
        public class StandardTypeClipboardData
        {
            private string mSerializedPropObjects;

            public StandardTypeClipboardData(PropertyObject[] propObjects, Engine engine)
            {
                mSerializedPropObjects = engine.SerializeObjects(propObjects, 1);
            }

            public PropertyObject[] UnserializePropertyObjects(out TypeUsageList typesUsed, Engine engine)
            {
                return engine.UnserializeObjectsAndTypes(mSerializedPropObjects, out typesUsed, 0,
                                                         TypeConflictHandlerTypes.Prompt);
            }
        }

        /// <summary>
        /// Orders types by name with the invariant culture, as used for the all-types palette in
        /// Rebuild.
        /// </summary>
        private class PropertyObjectNameComparer : IComparer<PropertyObject>
        {
            public int Compare(PropertyObject x, PropertyObject y)
            {
                return string.Compare(x.Name, y.Name, StringComparison.InvariantCulture);
            }
        }

        /// <summary>
        /// True when any other type in the list, compared by reference so the type itself is
        /// excluded, contains an instance of thisType's name.
        /// </summary>
        private static bool AtLeastOneTypeInListDependsOnThisType(List<PropertyObject> typeList, PropertyObject thisType)
        {
            string targetTypeName = thisType.Name;
            foreach (PropertyObject typeB in typeList)
            {
                if ((!ReferenceEquals(typeB, thisType)) && typeB.ContainsTypeInstance("", 0, targetTypeName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes the given rows only if every one of them is deletable; otherwise it returns
        /// without changes and dialogResult keeps its incoming value. Nested properties are deleted
        /// directly. Root type definitions are collected and deleted in dependency order, and any
        /// failures are reported together in one message box.
        /// </summary>
        public override void DoDeleteMultiple(List<VariablesViewData> dataToDeleteList, bool skipWarning,
                                              VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator,
                                              ref DialogResult dialogResult)
        {
            // The confirmation appears only when an item asks for a warning and it is not skipped.
            bool canDelete = true, anyWantsDeleteWarning = false;
            foreach (VariablesViewData viewData in dataToDeleteList)
            {
                if (!viewData.IsDeletable)
                {
                    canDelete = false;
                    break;
                }

                if (viewData.DisplayWarningOnDelete)
                    anyWantsDeleteWarning = true;
            }

            if (canDelete)
            {
                if (!skipWarning && anyWantsDeleteWarning)
                {
                    dialogResult = MessageBox.Show(
                            MiscUtil.RString(Engine, "SEQEDIT_DIALOGS", "CONFIRM_DELETE"),
                            MiscUtil.RString(Engine, "SEQEDIT_DIALOGS", "CONFIRM_DELETE_TITLE"),
                            MessageBoxButtons.YesNo);
                }
                else
                {
                    dialogResult = DialogResult.Yes;
                }

                // dialogResult is passed back through ref, so a No answer also reaches the caller.
                if (dialogResult == DialogResult.Yes)
                {
                    List<PropertyObject> rootTypedefsToDelete = new List<PropertyObject>();
                    PropertyObjectFile fileToEdit = null;
                    // Walking from the end deletes later entries first, so when the list is in row
                    // order, the Index values of earlier entries under the same parent remain
                    // valid.
                    for (int i = dataToDeleteList.Count - 1; i >= 0; i--)
                    {
                        VariablesViewData viewData = dataToDeleteList[i];
                        VariablesViewData parentData = viewData.GetParentData() as VariablesViewData;

                        // Check the parent of each to determine if it can be deleted or if it is a root typedef (in the
                        // Types category).
                        if (!parentData.IsGroupName)
                        {
                            parentData.DeletePropertyObject(viewData.Index, undoItemCreator);
                        }
                        else
                        {
                            // First build a list of all root typedefs being deleted, along with the file in which to
                            // make the deletion.
                            if (fileToEdit == null)
                                fileToEdit = parentData.File;
                            rootTypedefsToDelete.Add(parentData.PropertyObject.GetNthSubProperty("", viewData.Index, 0));
                        }
                    }

                    // At this point delete any root typedefses.  However keep track of any that cannot be deleted for
                    // some reason, and keep trying as some typedefs maybe deleteable due to others being deleted first.
                    // Keep a running list of the type names that can't be deleted and the reason, so we sum it up at the
                    // end as one dialog.
                    string cannotDeleteTypesMsg = string.Empty;
                    bool exitedBecauseNoSuccessHappened = false;
                    // Each pass deletes every pending type that no other pending type contains.
                    // For [Outer, Inner] with Outer containing Inner, the first pass deletes Outer
                    // and the second pass deletes Inner. A pass that deletes nothing, such as two
                    // types containing each other, ends the loop and leaves those types in place.
                    while (rootTypedefsToDelete.Count > 0 && !exitedBecauseNoSuccessHappened)
                    {
                        // Try to delete all the root typedefses.  Each time that fails, keep track of it.
                        bool atLeastOneWasSuccessful = false;
                        for (int i = rootTypedefsToDelete.Count - 1; i >= 0; i--)
                        {
                            if (!AtLeastOneTypeInListDependsOnThisType(rootTypedefsToDelete, rootTypedefsToDelete[i]))
                            {
                                // Failures inside the delete append to cannotDeleteTypesMsg. The
                                // type is still removed from the pending list, so each type is
                                // attempted only once.
                                TypesViewData.DeleteRootTypedefByName(rootTypedefsToDelete[i].Name, fileToEdit,
                                                                      ref cannotDeleteTypesMsg);
                                rootTypedefsToDelete.RemoveAt(i);
                                atLeastOneWasSuccessful = true;
                            }
                        }

                        if (!atLeastOneWasSuccessful)
                        {
                            // If literally *NOTHING* succeeded, we're probably in a loop, so get out here.  Otherwise we
                            // will iterate infinitely which is very bad.
                            exitedBecauseNoSuccessHappened = true;
                        }
                    }

                    // All failure reasons gathered across the passes are shown together in one
                    // error box.
                    if (!String.IsNullOrEmpty(cannotDeleteTypesMsg))
                    {
                        TSMessageBox.Show(Engine, this, cannotDeleteTypesMsg,
                                          MiscUtil.RString(Engine, "VARIABLES_VIEW_CONTROL",
                                                           "TYPE_CANNOT_BE_DELETED_CAPTION"),
                                          MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
