/*
 * Edits the engine's users file in a document window. A container root holds the engine's UserList
 * and UserGroupList under two localized names and is shown in a variables-view tree with name,
 * value, details and comment columns. UsersView builds the context menu, inserts users and
 * templates with unique default names, toggles group membership, copies rows with their group
 * memberships and maps goto locations to row indices. UsersViewData decides which rows are group
 * rows, renameable or insertable, and handles paste and delete. Paste, delete and user renames
 * keep each group's Members list in step with user names. Closing hides the form, and refreshes
 * follow the file holder's change count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using Win32Interop;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for UserManagerDocument.
    /// </summary>
    public class UserManagerDocument : DocumentBase, IHelpSupport
    {
        /// <summary>
        /// File holder for this document, created before the view because the view's constructor
        /// takes it; FileHolder returns it and RefreshViews hands it to the view again.
        /// </summary>
        private UsersFileHolder mFileHolder;
        /// <summary>
        /// Undo stack of this document, created from the engine in the constructor and exposed
        /// through the UndoStack override.
        /// </summary>
        private NationalInstruments.TestStand.Interop.API.UndoStack mUndoStack;
        /// <summary>
        /// Tree control that fills the form; OnActivated, RefreshViews and GotoLocation all go
        /// through it.
        /// </summary>
        public UsersView mUsersViewControl;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Column indexes handed to each column's constructor. UserManagerValueColumn looks up the
        /// details column by the Details value, so these values must keep matching the positions in
        /// the column array built in the constructor.
        /// </summary>
        private enum ColumnID
        {
            Name,
            Value,
            Details,
            Comment
        }

        public UserManagerDocument()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Also called each time the form becomes visible, so the window opens at the default
            // size every time it is shown.
            SetSizeToDefault();

            Icon = MainForm.GetIconFromTSIconFile("ni_user.ico");
            // Must exist before the UsersView below is built, because the view receives it.
            mFileHolder = new UsersFileHolder(this);

            // The details column is built with in-place editing off, which matches its read-only
            // setter overrides.
            var columns = new VariablesViewColumn[]
                {
                    new UserManagerNameColumn(
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"),
                        200,
                        true,
                        (int)ColumnID.Name
                    ),
                    new UserManagerValueColumn(
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "VALUE_COLUMN"),
                        150,
                        true,
                        (int)ColumnID.Value
                    ),
                    new DetailsColumn(
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "DETAILS_COLUMN"),
                        200,
                        false,
                        (int)ColumnID.Details
                    ),
                    new CommentColumn(
                        MainForm.RString("VARIABLES_VIEW_CONTROL", "COMMENT_COLUMN"),
                        200,
                        true,
                        (int)ColumnID.Comment
                    )
                }; 
            
            // The view starts on a fresh root from CreateRootForVariablesView; UsersView.Rebuild
            // replaces it with another fresh root.
            mUsersViewControl = new UsersView(columns, MainForm.GetMainForm(), CreateRootForVariablesView(), mFileHolder);
            // The view gets the application manager's control, cast to the UI interop type; if the
            // cast fails the property is set to null.
            mUsersViewControl.ApplicationMgr = MainForm.GetMainForm().ApplicationManager.GetOcx() as NationalInstruments.TestStand.Interop.UI.ApplicationMgr;
            Controls.Add(mUsersViewControl);
            mUsersViewControl.Dock = DockStyle.Fill;

            // Each user manager document has its own undo stack from the engine rather than
            // sharing one.
            mUndoStack = MainForm.GetTSEngine().NewUndoStack();

            UpdateCaption();
            // Records the change count as a baseline after the first caption update, so
            // RefreshViews only reacts to changes made after construction.
            FileHolder.RecordChangeCount();
        }

        /// <summary>
        /// Called when the form gets the focus.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            // When the form gains focus, the users file becomes the application manager's selected
            // property object file, so commands that act on the selected file target this
            // document.
            if (FileHolder != null)
            {
                MainForm.GetMainForm().ApplicationManager.SelectedPropertyObjectFile = FileHolder.FileObject;
            }

            // Selection state of the other managers is brought in line with this view before the
            // base activation handling runs.
            mUsersViewControl.UpdateSelectedPropertyObjectOnManagers(true);

            base.OnActivated(e);
        }
        /// <summary>
        /// Variables view for the users file that adds user-specific menus, insertion, membership
        /// editing, copy formats and goto index mapping to the base view.
        /// </summary>
        public class UsersView : SeqEditVariablesView
        {
            /// <summary>
            /// Subproperty names matched literally: Members drives the member menus, and all five
            /// are used to hide subproperties in UsersViewData.HideAdditionalSubproperties.
            /// </summary>
            public const string Members = "Members";
            public const string Password = "Password";
            public const string FullName = "FullName";
            public const string LoginName = "LoginName";
            public const string Privileges = "Privileges";

            /// <summary>
            /// Localized labels of the two top-level nodes; these must be the same strings used as
            /// property names in CreateRootForVariablesView for default expansion to find them.
            /// </summary>
            private ISet<string> mIdentifiersExpandedByDefault = new HashSet<string>(
                new string[]
                {
                    MainForm.RString("SEQEDIT_USER_DOC", "USERS"),
                    MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES")
                });

            public override ISet<string> IdentifiersExpandedByDefault => mIdentifiersExpandedByDefault;

            public UsersView(VariablesViewColumn[] columns, NationalInstruments.TestStand.SeqEdit.Support.ITSApplication app, PropertyObject root, NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder fileHolder)
                : base(columns, app, root, fileHolder)
            {
                WndPropertyPanel.AutomaticStateHandling = true;
            }

            protected override void OnWndPropertyPanelDoubleClick()
            {
                // A result of -1 means the double-click did not land on a row, and the base
                // handling runs.
                int rowFromPoint = WndPropertyPanel.GetRowFromPoint(WndPropertyPanel.PointToClient(Control.MousePosition));
                if (rowFromPoint != -1)
                {
                    VariablesViewData variablesViewData = WndPropertyPanel.GetRowData(rowFromPoint) as VariablesViewData;
                    VariablesViewData variablesViewData2 = variablesViewData.GetParentData() as VariablesViewData;
                    // Only a row whose parent is a group row and which is not a group row itself
                    // opens the properties dialog. That is a user or template directly under its
                    // top-level node. The two top-level nodes sit under the root, which is also a
                    // group row, so they fail the last test and keep the base behaviour.
                    if (variablesViewData2 != null && variablesViewData2.IsGroupName && !variablesViewData.IsGroupName)
                    {
                        EditProperties(this, EventArgs.Empty);
                        return;
                    }
                }
                base.OnWndPropertyPanelDoubleClick();
            }

            public override VariablesViewData CreateData(VariablesViewData parentData, PropertyObject thisPropertyObject)
            {
                // Every row in this view is created as a UsersViewData, so the overrides further
                // down apply to every row.
                return new UsersViewData(parentData, thisPropertyObject, (UsersView)this);
            }

            public override void Rebuild()
            {
                // A new root is set before the base rebuild so the tree picks up the engine's
                // current UserList and UserGroupList objects rather than the ones captured
                // earlier.
                SetRoot(CreateRootForVariablesView());
                base.Rebuild();
            }

            public override VariablesViewNet.TopLevelExpandedState GetTopLevelExpandedState()
            {
                VariablesViewNet.TopLevelExpandedState result = new VariablesViewNet.TopLevelExpandedState();
                // With default expansion, one true entry is added per top-level node. The count of
                // two matches the two subproperties added in CreateRootForVariablesView.
                if (mProvideDefaultExpansion)
                {
                    // Expand both top level nodes
                    for (int i = 0; i < 2; i++)
                    {
                        result.ExpandedStateList.Add(true);
                    }
                }
                else
                {
                    result = base.GetTopLevelExpandedState();
                }
                return result;
            }

            public override VariablesViewNet.ExpandedState GetExpandedState()
            {
                if (mProvideDefaultExpansion)
                {
                    // Default expansion state: the root is expanded, with two expanded children
                    // identified by the same localized labels used as the root's property names.
                    VariablesViewNet.ExpandedState result = new VariablesViewNet.ExpandedState(true);
                    VariablesViewNet.ExpandedState expandedState = new VariablesViewNet.ExpandedState(true);
                    expandedState.Identifier = MainForm.RString("SEQEDIT_USER_DOC", "USERS");
                    result.Children.Add(expandedState);

                    expandedState = new VariablesViewNet.ExpandedState(true);
                    expandedState.Identifier = MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES");
                    result.Children.Add(expandedState);
                    return result;
                }
                return base.GetExpandedState();
            }

            public override List<int> BuildIndicesForGotoLocation(PropertyObjectFile file, Location location, out bool propertyIsHidden)
            {
                // BaseAttributesPath refers to the object, either directly (e.g. Step.Limit) or indirectly (e.g. FileGlobals.Step.Limit).
                PropertyObject cursor = (FileHolder.FileObject as PropertyObject).GetPropertyObject(location.BaseAttributesPath, 0);
                // Indices are built from the innermost level outward, each new one inserted at the
                // front. Example: for the Privileges subproperty at index 3 of the user at offset
                // 1, the loop gives [3], then [1, 3], and the final step prepends 0 to give [0, 1,
                // 3].
                List<int> indices = new List<int>();
                propertyIsHidden = false;
                // A parentless object is taken as the root, and a single 0 is returned.
                if (cursor.Parent == null)
                {
                    // This is the root.
                    indices.Add(0);
                    return indices;
                }

                // Build up the index into the root corresponding to the location.
                while (cursor.Parent != null && cursor != MainForm.GetMainForm().Engine.UsersFile.UserList && cursor != MainForm.GetMainForm().Engine.UsersFile.UserGroupList)
                {
                    // Array elements are indexed by their offset in the parent array. Other
                    // properties use their subproperty index in the parent.
                    if (MiscUtil.IsArrayElement(cursor))
                    {
                        // Get the parent's notion of the index of this element.
                        string location2 = cursor.GetLocation(cursor.Parent);
                        indices.Insert(0, cursor.Parent.GetArrayOffset("", 0, location2));
                    }
                    else
                    {
                        int subPropertyIndex = cursor.Parent.GetSubPropertyIndex("", 0, cursor.Name);
                        if (!ShowHiddenProperties())
                        {
                            // When hiding is on and this property or its parent is hidden,
                            // everything built so far is dropped and the walk restarts one level
                            // up, so the path ends at the nearest ancestor reached after hidden
                            // levels. This repeats while parents stay hidden.
                            if (IsPropertyHidden(cursor) || IsPropertyHidden(cursor.Parent))
                            {
                                // This location is hidden due to the options for hiding properties
                                // in the details view. Rebuild the indices starting from the parent
                                // of the hidden property. Indicate that the property is hidden so
                                // that the location will be focused appropriately.
                                indices.Clear();
                                cursor = cursor.Parent;
                                propertyIsHidden = true;
                                
                                // We don't really want to highlight/select the property that is hidden
                                // when doing gotos on hidden objects, so set the SelStart/SelLength
                                // to something invalid (SelStart = 0, SelLength = 0).
                                location.SelStart = 0;
                                location.SelLength = 0;
                                // The cursor has already moved to the parent, so continue skips
                                // the normal step up at the bottom of the loop.
                                continue;
                            }
                        }
                        indices.Insert(0, subPropertyIndex);
                    }
                    cursor = cursor.Parent;
                }

                // Since Users and UserTemplates are at the top level of a file, they are not
                // inside an array, but the root expects to see array indexes for the 0-th level
                // of indexing. Thus we must explicitly add the index of 0 or 1 for Users or
                // UserTemplates respectively.
                if (cursor == MainForm.GetMainForm().Engine.UsersFile.UserList)
                {
                    indices.Insert(0, 0);
                }
                else
                {
                    indices.Insert(0, 1);
                }

                return indices;
            }

            protected override void EditProperties(object sender, EventArgs e)
            {
                // Edits the focused row's object through the engine's properties dialog, wrapped
                // in an undo item. A null row or the insertion line does nothing.
                VariablesViewData data = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                // Cannot edit data in the insertion line.
                if (data != null && !data.IsInsertionLine)
                {
                    PropertyObject[] propertyObjectsModified = new PropertyObject[] { data.PropertyObject };
                    VariablesViewUndoItemCreator undoItemCreator = new VariablesViewUndoItemCreator(
                        EditKinds.EditKinds_EditProperties,
                        data.File,
                        MiscUtil.RString(Engine, "VARIABLES_VIEW_CONTROL", "EDIT_USER"),
                        Engine,
                        SupportUndo);
                    // The undo snapshot is taken of the object two levels above the edited one,
                    // not of the edited object itself.
                    undoItemCreator.BeginEdit(data.PropertyObject.Parent.Parent);
                    // The dialog's return value is used only as a bit set; the tests below check
                    // bits 16 and 8 of it.
                    int flags = data.PropertyObject.DisplayPropertiesDialog("", data.File, 0);
                    undoItemCreator.EndEdit();

                    Locations undoRedoLocations = MiscUtil.NewUndoRedoLocations(Engine);
                    if (undoItemCreator.HaveEditsBeenMade)
                    {
                        // The file-edited notification and the undo item are posted only when the
                        // creator saw changes and the returned flags have bit 16 or bit 8 set.
                        // Otherwise the dialog's changes get neither.
                        if ((flags & 16) != 0 ||
                            (flags & 8) != 0)
                        {
                            OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.EditKinds_EditProperties, propertyObjectsModified));
                            undoItemCreator.CreateAndPostUndoItem(
                                0,
                                data.ApplicationSite,
                                undoRedoLocations.AddFileLocationByObject(data.PropertyObject, PropertyObjectElements.POElem_None, 0, 0));
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the first element whose string value equals memberName, then stops, so a
            /// name listed twice loses only one copy. If there is no match, nothing happens.
            /// </summary>
            private void RemoveMember(VariablesViewData memberArrayData, string memberName)
            {
                for (int i = 0; i < memberArrayData.PropertyObject.GetNumElements(); i++)
                {
                    if (memberArrayData.PropertyObject.GetPropertyObjectByOffset(i, 0).GetValString("", 0) == memberName)
                    {
                        // Deletion and reselection happen inside one panel auto-update scope, so
                        // the panel is repainted once when the using block ends.
                        using (new DragonNet.WndPropertyPanel.AutoUpdate(WndPropertyPanel))
                        {
                            memberArrayData.DeletePropertyObject(i);
                            SelectedRows.Clear();
                            // After deletion, selection and focus move to the member array row
                            // itself, since the deleted element's row no longer exists.
                            SelectedRows.SetRowHilite(memberArrayData.GetRow(), true, false);
                            WndPropertyPanel.SetFocusCell(memberArrayData.GetRow(), 0);
                        }
                        break;
                    }
                }
            }
            /// <summary>
            /// Handles an item of the Add Member submenu. The item's Checked state, set in
            /// BuildContextMenu, says whether the name is already a member, so clicking toggles
            /// membership.
            /// </summary>
            protected void OnAddMember(object sender, EventArgs e)
            {
                VariablesViewData selectedData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                if (selectedData != null)
                {
                    MenuItem menuItem = sender as MenuItem;
                    // The text of the menuitem is the name of the user or group to add or remove
                    string memberName = menuItem.Text;
                    // A checked item means the name is already present, so that click removes it
                    // instead of adding it.
                    bool addMember = !menuItem.Checked;

                    if (addMember)
                    {
                        PropertyObject[] objectsModified = new PropertyObject[] { selectedData.PropertyObject };

                        // If the host refuses the edit, the member list is left unchanged.
                        if (OnEditingFile(new EditingFileEventArgs(selectedData, EditKinds.EditKinds_Insert, objectsModified)))
                        {

                            // Create undo
                            UndoItemCreator undoItemCreator = Engine.NewUndoItemCreator(EditKinds.EditKinds_Insert, selectedData.File, "");

                            int numMemberElements = selectedData.PropertyObject.GetNumElements();
                            // The new name is written at the offset equal to the current element
                            // count, one past the last element, with option value 1. Example: with
                            // 2 members it writes offset 2.
                            selectedData.PropertyObject.SetValStringByOffset(numMemberElements, 1, memberName);
                            // The undo snapshot covers the element just written; Begin and End are
                            // called with no change between them.
                            undoItemCreator.BeginEdit(selectedData.PropertyObject.GetPropertyObjectByOffset(numMemberElements, 0));
                            undoItemCreator.EndEdit();

                            WndPropertyPanel.BeginUpdate();
                            OnFileEdited(new FileEditedEventArgs(false, selectedData, EditKinds.EditKinds_Insert, objectsModified));

                            if (undoItemCreator.HaveEditsBeenMade)
                            {
                                // The undo item is posted with the root's location details as its
                                // location.
                                undoItemCreator.CreateAndPostUndoItem(0, 0, Root.LocationDetails);
                            }

                            SelectedRows.Clear();
                            SelectedRows.SetRowHilite(selectedData.GetRow(), true, false);
                            WndPropertyPanel.SetFocusCell(selectedData.GetRow(), 0);
                            WndPropertyPanel.EndUpdate();
                        }
                    }
                    else
                    {
                        RemoveMember(selectedData, memberName);
                    }
                }
            }
            /// <summary>
            /// The focused row is one member element; its string value is the member name, and
            /// removal is carried out on the parent member array.
            /// </summary>
            protected void OnRemoveMember(object sender, EventArgs e)
            {
                VariablesViewData selectedData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                if (selectedData != null)
                {
                    VariablesViewData parent = selectedData.GetParentData() as VariablesViewData;
                    RemoveMember(parent, selectedData.PropertyObject.GetValString("", 0));
                }
            }

            public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
            {
                // The base menu is always built without refactoring tools, whatever the caller
                // asked for.
                base.BuildContextMenu(contextMenu, false);
                VariablesViewData data = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                // No row or the root row gets only the base menu.
                if (data == null || data == Root)
                    return;
                // The insert commands take a group row, or a user or template row directly in a group.
                VariablesViewData parent = data.GetParentData() as VariablesViewData;
                // A group row is its own target; any other row targets its parent. Example: a user
                // row under the Users node targets the Users node, so Insert User is enabled
                // there.
                VariablesViewData target = data.IsGroupName ? data : parent;
                bool insertable = target != null && target.IsGroupName && target != Root && target.AcceptsInsertions;
                contextMenu.MenuItems.Add(new MenuItem("-"));
                // Each insert item is enabled only when the target is the matching top-level node
                // and that node accepts insertions.
                contextMenu.MenuItems.Add(new MenuItem(MainForm.RString("SEQEDIT_USER_DOC", "INSERT_USER"), OnInsertUser)
                    { Enabled = insertable && target.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS") });
                contextMenu.MenuItems.Add(new MenuItem(MainForm.RString("SEQEDIT_USER_DOC", "INSERT_USER_TEMPLATE"), OnInsertUserTemplate)
                    { Enabled = insertable && target.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES") });

                // On a member list: every other user and group, checked when already a member (clicking toggles).
                if (data.PropertyObject != null && data.PropertyObject.Name == Members && !data.IsInsertionLine)
                {
                    // The Members row is resolved to the object it refers to, so comparing it
                    // against each candidate's Members excludes the user or group that owns this
                    // list.
                    PropertyObject members = data.PropertyObject.GetPropertyObject("", 0);
                    MenuItem addMenu = new MenuItem(MainForm.RString("SEQEDIT_USER_DOC", "ADD_MEMBER"));
                    // Candidates come from both lists, so users and groups can both be members.
                    foreach (PropertyObject list in new[] { Engine.UsersFile.UserList, Engine.UsersFile.UserGroupList })
                        for (int i = 0; i < list.GetNumElements(); i++)
                        {
                            User candidate = list.GetPropertyObjectByOffset(i, 0) as User;
                            // Each item is checked when the candidate's name already appears in
                            // the list, and OnAddMember reads that state to decide between add and
                            // remove.
                            if (candidate != null && candidate.Members != members)
                                addMenu.MenuItems.Add(new MenuItem(candidate.Name, OnAddMember)
                                    { Checked = Enumerable.Range(0, members.GetNumElements()).Any(j => members.GetValStringByOffset(j, 0) == candidate.Name) });
                        }
                    // The submenu is disabled when there is no other user or group to offer.
                    addMenu.Enabled = addMenu.MenuItems.Count > 0;
                    contextMenu.MenuItems.Add(addMenu);
                }
                // Remove Member is enabled only on an element whose parent row is a Members list,
                // and never on the insertion line.
                contextMenu.MenuItems.Add(new MenuItem(MainForm.RString("SEQEDIT_USER_DOC", "REMOVE_MEMBER"), OnRemoveMember)
                    { Enabled = parent != null && parent.PropertyObject != null && parent.PropertyObject.Name == Members && !data.IsInsertionLine });
            }

            /// <summary>
            /// Inserts a new user with a unique default name and all privileges off, then starts
            /// in-place editing. Engine COM errors are shown to the user rather than thrown.
            /// </summary>
            protected void OnInsertUser(object sender, System.EventArgs e)
            {
                try
                {
                    VariablesViewData selectedData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                    if (selectedData != null)
                    {
                        VariablesViewData arrayData = null;
                        int insertionIndex = 0;

                        // Inserting into the row itself happens for a group row, or for an
                        // expanded row that accepts insertions when InsertBelow is on. The index
                        // is then -1 with InsertBelow and 0 without it. Otherwise the user goes
                        // into the parent at the selected row's index.
                        if (selectedData.IsGroupName || (InsertBelow && selectedData.AcceptsInsertions && selectedData.IsExpanded()))
                        {
                            arrayData = selectedData;
                            if (InsertBelow)
                                insertionIndex = -1;
                            else
                                insertionIndex = 0;
                        }
                        else
                        {
                            arrayData = selectedData.GetParentData() as VariablesViewData;
                            insertionIndex = selectedData.Index;
                        }

                        // The target row is resolved to the object it refers to before names are
                        // checked.
                        PropertyObject array = arrayData.PropertyObject.GetPropertyObject("", 0);

                        // Generate a unique name for the new User.
                        string nameRoot = MainForm.RString("VARIABLES_VIEW_CONTROL", "USER_DEFAULT_NAME");
                        string userNameFull = nameRoot;
                        bool canBeName;
                        // A candidate name is rejected if the engine refuses it as a new
                        // subproperty name, or if any element already has that name, compared
                        // without regard to case.
                        array.ValidateNewSubPropertyName(userNameFull, false, out canBeName);
                        int i;

                        for (i = 0; i < array.GetNumElements(); i++)
                        {
                            if (String.Compare(array.GetPropertyObjectByOffset(i, 1024).Name, userNameFull, true) == 0)
                                canBeName = false;
                        }

                        // Suffixes start at 2 and go up by one. Example: with root R, if R and r_2
                        // exist, R is taken, R_2 matches r_2 without regard to case, and R_3 is
                        // chosen.
                        int j = 2;
                        while (!canBeName)
                        {
                            userNameFull = MainForm.RString("VARIABLES_VIEW_CONTROL", "USER_DEFAULT_NAME") + "_" + MiscUtil.IntToString(j, false);
                            array.ValidateNewSubPropertyName(userNameFull, false, out canBeName);

                            for (int k = 0; k < array.GetNumElements(); k++)
                            {
                                if (String.Compare(array.GetPropertyObjectByOffset(k, 1024).Name, userNameFull, true) == 0)
                                    canBeName = false;
                            }

                            j++;
                        }

                        User newUser = Engine.NewUser(null);
                        // The unique name becomes the new user's login name.
                        newUser.LoginName = userNameFull;
                        // A new user starts with every boolean under Privileges cleared, however
                        // deeply nested.
                        SetChildrenToFalse(newUser.Privileges);

                        arrayData.InsertPropertyObject(newUser as PropertyObject, insertionIndex);
                        // Editing starts on the first selected row, column 0.
                        WndPropertyPanel.StartEditing(SelectedRows.FirstSelectedRow, 0);
                    }
                }
                catch (System.Runtime.InteropServices.COMException exc)
                {
                    MiscUtil.DisplayException(Engine, exc);
                }
            }

            /// <summary>
            /// Sets every boolean under cursor to false, recursing into container subproperties;
            /// all other value types are left as they are.
            /// </summary>
            private void SetChildrenToFalse(PropertyObject cursor)
            {
                for (int i = 0; i < cursor.GetNumSubProperties(""); i++)
                {
                    PropertyObject subProperty = cursor.GetNthSubProperty("", i, 0);
                    PropertyValueTypes propertyType = MiscUtil.GetPropertyObjectType(subProperty);

                    if (propertyType == PropertyValueTypes.PropValType_Boolean)
                    {
                        subProperty.SetValBoolean("", 0, false);
                    }
                    else if (propertyType == PropertyValueTypes.PropValType_Container)
                    {
                        SetChildrenToFalse(subProperty);
                    }
                }
            }

            /// <summary>
            /// Inserts a new user template, chosen by the same target and index rules as
            /// OnInsertUser. Here the duplicate-name check compares names with case, and no COM
            /// exception handler wraps the work.
            /// </summary>
            protected void OnInsertUserTemplate(object sender, System.EventArgs e)
            {
                VariablesViewData selectedData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                if (selectedData != null)
                {
                    VariablesViewData arrayData = null;
                    int insertionIndex = 0;

                    if (selectedData.IsGroupName || (InsertBelow && selectedData.AcceptsInsertions && selectedData.IsExpanded()))
                    {
                        arrayData = selectedData;
                        if (InsertBelow)
                            insertionIndex = -1;
                        else
                            insertionIndex = 0;
                    }
                    else
                    {
                        arrayData = selectedData.GetParentData() as VariablesViewData;
                        insertionIndex = selectedData.Index;
                    }

                    // The target row is resolved to the object it refers to before names are
                    // checked.
                    PropertyObject array = arrayData.PropertyObject.GetPropertyObject("", 0);

                    // Generate a unique name for the new UserTemplate.
                    string nameRoot = MainForm.RString("VARIABLES_VIEW_CONTROL", "USER_TEMPLATE_DEFAULT_NAME");
                    string userTemplateNameFull = nameRoot;
                    bool canBeName;
                    array.ValidateNewSubPropertyName(userTemplateNameFull, false, out canBeName);
                    int i;

                    for (i = 0; i < array.GetNumElements(); i++)
                    {
                        if (array.GetPropertyObjectByOffset(i, 1024).Name == userTemplateNameFull)
                            canBeName = false;
                    }
                    int j = 2;
                    // Suffixes start at 2 as for users. Example: if T and T_2 exist, the loop
                    // stops at T_3.
                    while (!canBeName)
                    {
                        userTemplateNameFull = MainForm.RString("VARIABLES_VIEW_CONTROL", "USER_TEMPLATE_DEFAULT_NAME") + "_" + MiscUtil.IntToString(j, false);
                        array.ValidateNewSubPropertyName(userTemplateNameFull, false, out canBeName);

                        for (int k = 0; k < array.GetNumElements(); k++)
                        {
                            if (array.GetPropertyObjectByOffset(k, 1024).Name == userTemplateNameFull)
                                canBeName = false;
                        }

                        j++;
                    }

                    // The template is a new instance of the named type User, given the unique name
                    // directly as its property name.
                    PropertyObject newUserTemplate = Engine.NewPropertyObject(PropertyValueTypes.PropValType_NamedType, false, "User", 0);
                    newUserTemplate.Name = userTemplateNameFull;

                    arrayData.InsertPropertyObject(newUserTemplate, insertionIndex);
                    WndPropertyPanel.StartEditing(SelectedRows.FirstSelectedRow, 0);
                }
            }
            #region Cut/Copy/Paste

            public override System.Windows.Forms.DataObject CreateDataObjectForCopy(bool usedForCutting)
            {
                // Two passes with the same filter: the first counts rows that are copyable and,
                // when cutting, also cuttable, so the array can be sized. The second fills that
                // array in selection order.
                int numLegalRows = 0;
                foreach (int i in SelectedRows)
                {
                    if ((WndPropertyPanel.GetRowData(i) as VariablesViewData).IsCopyable)
                    {
                        if (!usedForCutting || (WndPropertyPanel.GetRowData(i) as VariablesViewData).IsCuttable)
                            numLegalRows++;
                    }
                }
                PropertyObject[] propertyObjects = new PropertyObject[numLegalRows];
                int j = 0;
                foreach (int i in SelectedRows)
                {
                    VariablesViewData rowData = WndPropertyPanel.GetRowData(i) as VariablesViewData;
                    if (rowData.IsCopyable)
                    {
                        if (!usedForCutting || rowData.IsCuttable)
                        {
                            propertyObjects[j] = rowData.PropertyObject;
                            j++;
                        }
                    }
                }

                // The clipboard format depends only on the focused row's parent, not on each
                // selected row.
                VariablesViewData firstSelectedVariablesViewData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                VariablesViewData parent = firstSelectedVariablesViewData.GetParentData() as VariablesViewData;
                DataObject dataObject = new DataObject();
                // Rows directly under a top-level node get one of the two clipboard classes.
                // Deeper rows are serialized to Unicode bytes in a memory stream under the
                // SeqEditor Variable Binary format.
                if (parent.IsGroupName)
                {
                    if (parent.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS"))
                    {
                        // One list of group names per copied object, in the same order as
                        // propertyObjects. InsertData pairs them by index. Example: copying users
                        // A and B where only group G lists A gives [[G], []].
                        List<List<string>> groupMemberships = new List<List<string>>();
                        PropertyObject userGroups = Engine.UsersFile.UserGroupList;
                        foreach (PropertyObject user in propertyObjects)
                        {
                            List<string> groupNames = new List<string>();
                            // A non-User entry still gets an empty list, so later positions stay
                            // aligned with propertyObjects.
                            if (user is User)
                            {
                                string userLoginName = user.Name;
                                for (int groupIndex = 0; groupIndex < userGroups.GetNumElements(); groupIndex++)
                                {
                                    User checkGroup = userGroups.GetPropertyObjectByOffset(groupIndex, 0) as User;
                                    for (int memberIndex = 0; memberIndex < checkGroup.Members.GetNumElements(); memberIndex++)
                                    {
                                        if (checkGroup.Members.GetValStringByOffset(memberIndex, 0) == userLoginName)
                                        {
                                            groupNames.Add((checkGroup as PropertyObject).Name);
                                        }
                                    }
                                }
                            }
                            groupMemberships.Add(groupNames);
                        }
                        dataObject.SetData(new UserClipboardData(groupMemberships, propertyObjects, Engine));
                    }
                    else
                    {
                        dataObject.SetData(new UserGroupClipboardData(propertyObjects, Engine));
                    }
                }
                else
                {
                    // We need to serialize the properties to a memory stream
                    DataFormats.Format serializedFormat = DataFormats.GetFormat("SeqEditor Variable Binary");
                    string serializedPropertyObjects = Engine.SerializeObjects(propertyObjects, 1);
                    UnicodeEncoding enc = new UnicodeEncoding();
                    byte[] serializedProperyObjectBytes = enc.GetBytes(serializedPropertyObjects);
                    MemoryStream theMemStream = new MemoryStream(serializedProperyObjectBytes);
                    dataObject.SetData(serializedFormat.Name, false, theMemStream);
                }
                return dataObject;
            }

            /// <summary>
            /// Reports which object an insertion would go into. Only a non-group target reports its
            /// name and its AcceptsInsertions value; group rows, including the root and both
            /// top-level nodes, report false with an empty name.
            /// </summary>
            public override bool AcceptsInsertions(out string objectToInsertInto)
            {
                objectToInsertInto = "";
                VariablesViewData selectedData = WndPropertyPanel.GetRowData(FocusCellRow) as VariablesViewData;
                if (selectedData != null)
                {
                    VariablesViewData array = null;
                    // The target is chosen like the insert commands, except that a non-group row
                    // counts here only if it has children rather than if it accepts insertions.
                    if (selectedData.IsGroupName || (InsertBelow && selectedData.GetNumChildren() > 0 && selectedData.IsExpanded()))
                    {
                        array = selectedData;
                    }
                    else
                    {
                        array = selectedData.GetParentData() as VariablesViewData;
                    }

                    if (!array.IsGroupName)
                    {
                        objectToInsertInto = array.PropertyObject.Name;
                        return array.AcceptsInsertions;
                    }
                }
                return false;
            }

            /// <summary>
            /// Clipboard payload for users: the objects are stored as a serialized string, along
            /// with each user's group names, so the data can go on a DataObject.
            /// </summary>
            [Serializable()]
            public class UserClipboardData
            {
                private string mSerializedPropObjects;
                /// <summary>
                /// Entry i holds the names of the groups that listed the i-th copied object as a
                /// member.
                /// </summary>
                private List<List<string>> mGroupMemberships;  // Group names  for each of the users we're copying

                public List<List<string>> GroupMemberships
                {
                    get { return mGroupMemberships; }
                }

                public UserClipboardData(List<List<string>> groupMemberships, PropertyObject[] propObjects, Engine engine)
                {
                    mGroupMemberships = groupMemberships;
                    mSerializedPropObjects = engine.SerializeObjects(propObjects, 1);
                }

                public PropertyObject[] UnserializePropertyObjects(out TypeUsageList typesUsed, Engine engine)
                {
                    // Types in the serialized data replace conflicting types already loaded.
                    PropertyObject[] unserializedObjects = engine.UnserializeObjectsAndTypes(mSerializedPropObjects, out typesUsed, 0, TypeConflictHandlerTypes.TypeConflictHandler_Replace);
                    return unserializedObjects;
                }
            }

            /// <summary>
            /// Clipboard payload for rows under the user templates node: serialized objects only,
            /// with no membership data.
            /// </summary>
            [Serializable()]
            public class UserGroupClipboardData
            {
                private string mSerializedPropObjects;

                public UserGroupClipboardData(PropertyObject[] propObjects, Engine engine)
                {
                    mSerializedPropObjects = engine.SerializeObjects(propObjects, 1);
                }

                public PropertyObject[] UnserializePropertyObjects(out TypeUsageList typesUsed, Engine engine)
                {
                    PropertyObject[] unserializedObjects = engine.UnserializeObjectsAndTypes(mSerializedPropObjects, out typesUsed, 0, TypeConflictHandlerTypes.TypeConflictHandler_Replace);
                    return unserializedObjects;
                }
            }
            #endregion Cut/Copy/Paste
        }
        /// <summary>
        /// Name column that shows icons for the two top-level nodes and index numbers for array
        /// elements, and that renames users together with their group memberships.
        /// </summary>
        private class UserManagerNameColumn : NameColumn
        {
            public UserManagerNameColumn(string name, int width, bool inPlaceEditable, int index)
             : base(MainForm.GetTSEngine(), name, width, inPlaceEditable, index)
            {
            }

            /// <summary>
            /// Rows other than the two top-level nodes get -1.
            /// </summary>
            public override int GetGroupImage(VariablesViewData data)
            {
                if (data.IsGroupName)
                {
                    if (data.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS"))
                    {
                        return TSImages.ImageList.Images.IndexOfKey("users.ico");
                    }
                    else if (data.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES"))
                    {
                        return TSImages.ImageList.Images.IndexOfKey("usergroups.ico");
                    }
                }
                return -1;
            }

            public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
            {
                // Controls whose ID lies in the second-line range are treated as the second line
                // and get the base text.
                bool isSecondLine = args.ControlID >= TIWIDs.TIWIDs_SecondLineMin && args.ControlID <= TIWIDs.TIWIDs_SecondLineMax;
                // We want to show the row numbers for the array elements in the users and  groups
                // array, but not on the insertion line, as an edit box for the name isn't shown
                // on the second line.
                if (data.IsArrayElement && !data.IsInsertionLine && !isSecondLine)
                {
                    bool isArray;
                    bool isContainer;
                    // Only the container flag is used from this call.
                    MiscUtil.GetPropertyObjectType(data.PropertyObject, out isArray, out isContainer);
                    if (isContainer)
                    {
                        // When editing, we're just getting the name of the item for validation,
                        // so we don't want to have it show the row number.
                        if (args.ValueContext == ValueContext.Edit || (data.GetParentData() as VariablesViewData).IsGroupName)
                        {
                            return data.PropertyObject.Name;
                        }
                        else if (data.PropertyObject.Name != "")
                        {
                            // Other named container elements are shown as the parent's index text
                            // for this element, a space and the name.
                            return (data.GetParentData() as VariablesViewData).PropertyObject.GetArrayIndex("", 0, data.Index) + " " + data.PropertyObject.Name;
                        }
                    }
                    // We are a UserTemplate, so just display the two digit row number for the array element.
                    return (data.GetParentData() as VariablesViewData).PropertyObject.GetArrayIndex("", 0, data.Index);
                }

                return base.GetStringValue(data, args);
            }

            public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
            {
                // Setting the unchanged name is accepted with no edit or undo item.
                if (str != data.PropertyObject.Name)
                {
                    bool isValid = false;
                    string errorMsg = "";
                    // Do not allow the same symbol names to be applied twice unless
                    // we're inside an UnknownContainer
                    VariablesViewData parent = data.GetParentData() as VariablesViewData;
                    // A row directly under a top-level node is validated as a non-array name; any
                    // other row passes whether it is an array element.
                    if (parent.IsGroupName) // usergroup name
                    {
                        errorMsg = data.PropertyObject.ValidateNewName(str, false, out isValid);
                    }
                    else
                    {
                        errorMsg = data.PropertyObject.ValidateNewName(str, data.IsArrayElement, out isValid);
                    }

                    if (isValid)
                    {
                        PropertyObject[] propertyObjectsModified = new PropertyObject[] { data.PropertyObject };

                        if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(data, EditKinds.EditKinds_Rename, propertyObjectsModified)))
                        {
                            // The actual renaming of the user
                            UndoItemCreator undoItemCreator = data.VariablesViewControl.Engine.NewUndoItemCreator(EditKinds.EditKinds_Rename, data.File, "");
                            // The old name is kept because group member lists store user names as
                            // strings and must be found by it after the rename.
                            string oldUserNamevalue = data.PropertyObject.Name;
                            undoItemCreator.BeginEdit(data.PropertyObject);
                            data.PropertyObject.Name = str;
                            undoItemCreator.EndEdit();

                            if (undoItemCreator.HaveEditsBeenMade)
                            {
                                data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.EditKinds_Rename, propertyObjectsModified));
                                undoItemCreator.CreateAndPostUndoItem();
                            }

                            undoItemCreator = null;

                            // If we are a group name and are the users group (not the user templates group)
                            // then we need to add another undo item to rename the groups that
                            // we are a member of.
                            if (parent.IsGroupName && parent.PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS"))
                            {
                                PropertyObject[] parentPropertyObjectsModified = new PropertyObject[] { parent.PropertyObject };
                                if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(data, EditKinds.EditKinds_EditPropertyValue, parentPropertyObjectsModified)))
                                {
                                    undoItemCreator = data.VariablesViewControl.Engine.NewUndoItemCreator(EditKinds.EditKinds_EditPropertyValue, data.File, "");
                                    PropertyObject userGroups = data.VariablesViewControl.Engine.UsersFile.UserGroupList;
                                    for (int i = 0; i < userGroups.GetNumElements(); i++)
                                    {
                                        User group = userGroups.GetPropertyObjectByOffset(i, 0) as User;
                                        for (int j = 0; j < group.Members.GetNumElements(); j++)
                                        {
                                            // Each group is scanned fully, so a name listed more
                                            // than once in a group is renamed at every position.
                                            if (group.Members.GetValStringByOffset(j, 0) == oldUserNamevalue)
                                            {
                                                undoItemCreator.BeginEdit(group.Members.GetPropertyObjectByOffset(j, 0));
                                                group.Members.SetValStringByOffset(j, 0, str); // ValStringByOffset() is overridden for group.Members, such that
                                                                                               // the owning user start will automatically be changed when a group changes, and visa versa
                                                undoItemCreator.EndEdit();
                                            }
                                        }
                                    }
                                    if (undoItemCreator.HaveEditsBeenMade)
                                    {
                                        data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.EditKinds_EditPropertyValue, parentPropertyObjectsModified));
                                        IUndoItem undoItem = undoItemCreator.CreateAndPostUndoItem();
                                        // The rename and the membership update are merged into one
                                        // undo step labelled USER_RENAME, so one undo reverts
                                        // both.
                                        undoItem.UndoStack.AggregateTopUndoItems(2, MainForm.RString("SEQEDIT_USER_DOC", "USER_RENAME"), null, null);
                                    }
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // An invalid name shows the engine's message in a warning box and rejects
                        // the edit.
                        System.Windows.Forms.MessageBox.Show(errorMsg, MainForm.RString("VARIABLES_VIEW_CONTROL", "INVALID_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Value column that, after any successful set, reinserts the parent row if the view is
        /// sorted by the details column, since details text depends on values such as privilege
        /// booleans.
        /// </summary>
        public class UserManagerValueColumn : ValueColumn
        {
            public UserManagerValueColumn(string name, int width, bool inPlaceEditable, int index)
                : base(name, width, inPlaceEditable, index)
            {
            }

            private void RefreshParentIfSortingDetailsColumn(VariablesViewData data)
            {
                // If we are sorting on the "Details" column, then it's possible that this change
                // can invalidate the sort.  Therefore, we refresh the parent data (specifically,
                // we reinsert it so that it's resorted appropriately).
                data.RefreshParentIfSortingThisColumn(VariablesView.GetColumn((int)ColumnID.Details));
            }

            public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
            {
                bool result = base.SetStringValue(data, str, args);
                if (result)
                {
                    RefreshParentIfSortingDetailsColumn(data);
                }
                return result;
            }
            
            public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
            {
                bool result = base.SetObjectValue(data, itemData, args);
                if (result)
                {
                    RefreshParentIfSortingDetailsColumn(data);
                }
                return result;
            }
            
            public override bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
            {
                bool result = base.SetNumericValue(data, dwValue, args);
                if (result)
                {
                    RefreshParentIfSortingDetailsColumn(data);
                }
                return result;
            }
        }

        /// <summary>
        /// Read-only column whose text is computed from group membership and privileges. It has no
        /// input window, numeric value 0, object value null and setters that refuse every change.
        /// </summary>
        public class DetailsColumn : VariablesViewColumn
        {
            public DetailsColumn(string name, int width, bool inPlaceEditable, int index)
                : base(name, width, inPlaceEditable, index)
            {
            }

            public override InputWindowType GetInputWindow(VariablesViewData data)
            {
                return InputWindowType.InputWindow_None;
            }

            public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
            {
                if (data.IsInsertionLine)
                {
                    return string.Empty;
                }

                // The insertion line shows nothing; every other row shows the computed text.
                return GetDisplayString(data.PropertyObject);
            }

            /// <summary>
            /// Computes details only for the user row and its subproperties under the user list;
            /// everything else gets an empty string, including group entries and templates.
            /// </summary>
            private string GetDisplayString(PropertyObject propertyObject)
            {
                string result;
                bool isPrivilege;
                User user = GetUser(propertyObject, out isPrivilege);
                PropertyObject userPropObj = user as PropertyObject;
                UsersFile file = MainForm.GetMainForm().Engine.UsersFile;

                // propertyObject is a User object or one of its sub-properties
                if (userPropObj != null && userPropObj.Parent == file.UserList)
                {
                    // For the user row itself, the names of all groups whose Members contains the
                    // user's name are joined with the separator string. Example: a user in G1 and
                    // G3 shows G1, the separator, then G3.
                    if (userPropObj == propertyObject)
                    {
                        // propertyObject is the User itself. List the groups this user is a member of.
                        int groupCount = 0;
                        result = "";
                        PropertyObject userGroups = file.UserGroupList;
                        for (int i = 0; i < userGroups.GetNumElements(); i++)
                        {
                            User checkGroup = userGroups.GetPropertyObjectByOffset(i, 0) as User;
                            for (int j = 0; j < checkGroup.Members.GetNumElements(); j++)
                            {
                                if (checkGroup.Members.GetPropertyObjectByOffset(j, 0).GetValString("", 0) == userPropObj.Name)
                                {
                                    if (groupCount > 0)
                                    {
                                        result = result + MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_LIST_SEPERATOR");
                                    }
                                    result = result + (checkGroup as PropertyObject).Name;
                                    groupCount++;
                                }
                            }
                        }
                        return result;
                    }
                    else
                    {
                        // This PropObj is a privilege (or a nested propobj of a privilege) of a User.  Build a string that says
                        // which groups grant this privilege.
                        PropertyValueTypes propObjType = MiscUtil.GetPropertyObjectType(propertyObject);

                        if (propObjType == PropertyValueTypes.PropValType_Boolean)
                        {
                            string privilegeName = propertyObject.Name;

                            // Details for a privilege appear only when the boolean is under
                            // Privileges, is not GrantAll, is itself false, and HasPrivilege still
                            // reports it granted.
                            if (isPrivilege &&
                                privilegeName != "GrantAll" &&
                                user.HasPrivilege(privilegeName) &&
                                !propertyObject.GetValBoolean("", 0))
                            {
                                int numGroups = 0;
                                result = MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_DETAILS");
                                PropertyObject userGroups = file.UserGroupList;
                                for (int i = 0; i < userGroups.GetNumElements(); i++)
                                {
                                    User checkGroup = userGroups.GetPropertyObjectByOffset(i, 0) as User;
                                    if (checkGroup.HasPrivilege(privilegeName))
                                    {
                                        for (int j = 0; j < checkGroup.Members.GetNumElements(); j++)
                                        {
                                            if (checkGroup.Members.GetPropertyObjectByOffset(j, 0).GetValString("", 0) == userPropObj.Name)
                                            {
                                                if (numGroups > 0)
                                                {
                                                    result = result + MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_LIST_SEPERATOR");
                                                }
                                                result = result + (checkGroup as PropertyObject).Name;
                                                numGroups++;
                                            }
                                        }
                                    }
                                }

                                // The text lists groups that hold the privilege and list this
                                // user. If none qualify, the GRANT_DETAILS_GRANTALL text is
                                // appended to GRANTED_DETAILS.
                                if (numGroups > 0)
                                {
                                    return result;
                                }
                                else
                                {
                                    result = result + MainForm.RString("SEQEDIT_USER_DOC", "GRANT_DETAILS_GRANTALL");
                                    return result;
                                }
                            }
                        }
                    }
                }

                return string.Empty;
            }

            // Finds the User that encompasses propertyObject by walking up the tree until a User is found
            // If a "Privileges" object is encountered on the way, isPrivilege is set to true.
            // Returns null if no user if found.
            private User GetUser(PropertyObject propertyObject, out bool isPrivilege)
            {
                // The walk starts at propertyObject itself, so an object named Privileges also
                // sets isPrivilege.
                isPrivilege = false;
                PropertyObject po = propertyObject;
                for (;
                    po != null && !(po is User);
                    po = po.Parent)
                {
                    if (po.Name == UsersView.Privileges)
                    {
                        isPrivilege = true;
                    }
                }
                return po as User;
            }

            public override string GetSortString(PropertyObject obj)
            {
                // Sorting on this column uses the same computed text that is displayed.
                return GetDisplayString(obj);
            }

            public override long GetNumericValue(VariablesViewData data, TIWValueArgs args)
            {
                return 0;
            }

            public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
            {
                return null;
            }

            public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
            {
                // Details column is read only.
                return false;
            }

            public override bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
            {
                // Details column is read only.
                return false;
            }

            public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
            {
                // Details column is read only.
                return false;
            }
        }

        /// <summary>
        /// Row data for the users view, with rules for copying, renaming, insertion, paste and
        /// deletion of users and templates.
        /// </summary>
        public class UsersViewData : VariablesViewData
        {
            /// <summary>
            /// Pairs the position of a pasted user in the unserialized array with the index of a
            /// group in the current group list.
            /// </summary>
            private class GroupInfo
            {
                public int mUserIndex;
                public int mGroupIndex;

                public GroupInfo(int userIndex, int groupIndex)
                {
                    mUserIndex = userIndex;
                    mGroupIndex = groupIndex;
                }
            }

            /// <summary>
            /// Computed on first read and cached for the life of this row object.
            /// </summary>
            private CachedBool mIsRenameable;
            private CachedBool mIsDeletable;

            public UsersViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl)
                : base(parentData, thisPropertyObject, variablesViewControl)
            {
            }

            public override PropertyObjectFile File
            {
                // The file always comes from the view's file holder.
                get { return (VariablesViewControl as SeqEditVariablesView).FileHolder.FileObject; }
            }

            public override bool HasLocation(Location location, out bool propertyIsHidden, out List<int> indices)
            {
                // The location is reachable only when indices were produced and none is -1.
                indices = VariablesViewControl.BuildIndicesForGotoLocation(File, location, out propertyIsHidden);
                return indices.Count > 0 && !indices.Contains(-1);
            }

            public override bool IsCopyable
            {
                get
                {
                    // Group rows are never copyable, whatever the base allows.
                    return base.IsCopyable && !IsGroupName;
                }
            }

            public override bool IsRenameable
            {
                get
                {
                    if (mIsRenameable == null)
                    {
                        mIsRenameable = new CachedBool(GetIsRenameable(true));
                    }
                    return mIsRenameable.Value;
                }
            }

            public override bool IsDeletable
            {
                get
                {
                    if (mIsDeletable == null)
                    {
                        mIsDeletable = new CachedBool(GetIsDeletable(true));
                    }
                    return mIsDeletable.Value;
                }
            }

            public override bool IsGroupName
            {
                get
                {
                    if (PropertyObject != null)
                    {
                        // True for the root and for a node named with either top-level label whose
                        // parent row is the root. A user named like a label inside a list does not
                        // count, because its parent is not the root.
                        if ((this == VariablesViewControl.Root)
                            ||
                            (((PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS")) ||
                            (PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES"))) &&
                            (GetParentData() == VariablesViewControl.Root)))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            protected override bool PropertyIsGroupName(PropertyObject propertyObject)
            {
                if (propertyObject != null)
                {
                    // Same test as IsGroupName, applied to a bare property object by comparing its
                    // parent with the root's property object.
                    if (((propertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS")) ||
                        (propertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES"))) &&
                        (propertyObject.Parent == VariablesViewControl.Root.PropertyObject))
                    {
                        return true;
                    }
                }
                return false;
            }

            protected override bool IsPropertyLocked(PropertyObject propertyObject)
            {
                // No property is ever treated as locked in this view.
                return false;
            }

            public override bool GetIsEditable(bool excludeFlags, bool excludeAliases)
            {
                // Editability always excludes aliases, whatever the caller passes.
                return base.GetIsEditable(excludeFlags, true);
            }

            public override bool AcceptsInsertions
            {
                get
                {
                    bool isReference;

                    if (!IsInsertionLine)
                    {
                        // The insertion line never accepts insertions.
                        PropertyObject[] objectsModified = new PropertyObject[] { PropertyObject };
                        PropertyValueTypes type = MiscUtil.GetPropertyObjectType(PropertyObject, out isReference);

                        // Requirements: flag bit 1 clear (CreateRootForVariablesView sets it on
                        // the root, so the root is refused), a container, the host allows
                        // insertion, not a sequence context, not a referenced object and no type
                        // definition.
                        bool result = (PropertyObject.GetFlags("", 0) & 1) == 0 &&
                           type == PropertyValueTypes.PropValType_Container &&
                           VariablesViewControl.OnCanEditFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Insert, objectsModified)) &&
                           (!(PropertyObject.GetPropertyObject("", 0) is SequenceContext)) &&
                           !IsReferencedObject &&
                           PropertyObject.GetTypeDefinition("", 0) == null;

                        if (result)
                        {
                            if (!isReference || (GetParentData() != null && (GetParentData() as VariablesViewData).IsGroupName)) // Can only insert based on references value, not name
                            {
                                if (!IsShared) // can't insert into shared structures
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// For a user element, Members and LoginName are dropped from the displayed
            /// subproperties. For an element of the group list, Password, LoginName and FullName
            /// are dropped. The loop runs backwards so RemoveAt does not shift entries not yet
            /// checked.
            /// </summary>
            protected override void HideAdditionalSubproperties(PropertyObject obj, List<SortData> props)
            {
                var usersFile = MainForm.GetMainForm().Engine.UsersFile;
                PropertyObject userList = usersFile.UserList;
                PropertyObject userGroupList = usersFile.UserGroupList;

                PropertyObject userOrGroupList = obj.Parent;
                bool isUser = (userOrGroupList == userList);
                bool isUserGroup = (userOrGroupList == userGroupList);

                if (isUser || isUserGroup)
                {
                    for (int i = (props.Count - 1); i >= 0; --i)
                    {
                        var propertyName = props[i].PropertyObject.Name;

                        bool shouldRemoveMembers = isUser && (propertyName == UsersView.Members || propertyName == UsersView.LoginName);
                        bool shouldRemovePwdFullname = isUserGroup && (propertyName == UsersView.Password || propertyName == UsersView.LoginName || propertyName == UsersView.FullName);

                        if (shouldRemoveMembers || shouldRemovePwdFullname)
                        {
                            props.RemoveAt(i);
                        }
                    }
                }
            }

            public override bool ContainsArrayElementName(string name)
            {
                return MiscUtil.ContainsArrayElementName(PropertyObject, name);
            }

            public override IUndoItem InsertData(IDataObject data, int insertionIndex)
            {
                IUndoItem undoItem = null;

                // The panel update is closed on the normal path and in the COM exception handler.
                VariablesViewControl.WndPropertyPanel.BeginUpdate();
                try
                {
                    PropertyObject[] propertyObjectsModified = new PropertyObject[] { PropertyObject };
                    if (VariablesViewControl.OnEditingFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Insert, propertyObjectsModified)))
                    {
                        Locations undoRedoLocations = VariablesViewControl.Engine.NewLocations();
                        undoRedoLocations.UserData = LocationDetails;
                        // All inserts and membership changes from the checks below go into one
                        // undo creator, so a paste posts at most one undo item.
                        VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator = new VariablesViewNet.VariablesViewUndoItemCreator(
                            EditKinds.EditKinds_Insert,
                            File,
                            "",
                            VariablesViewControl.Engine,
                            VariablesViewControl.SupportUndo);
                        VariablesViewLocationsDetails locationsDetails = new VariablesViewLocationsDetails();

                        PropertyObject[] properties = null;
                        TypeUsageList typesUsed;
                        // The three formats are checked one after another and independently; each
                        // is inserted only if this row accepts that format alone.
                        if (data.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Binary").Name))
                        {
                            MemoryStream serializedObjects = data.GetData(DataFormats.GetFormat("SeqEditor Variable Binary").Name) as MemoryStream;
                            if (AcceptsDataObjectForInsertion(new DataObject(DataFormats.GetFormat("SeqEditor Variable Binary").Name, serializedObjects)))
                            {
                                // The whole stream is read as bytes and decoded as Unicode,
                                // reversing the encoding in CreateDataObjectForCopy.
                                byte[] theBytes = new byte[serializedObjects.Length];
                                serializedObjects.Read(theBytes, 0, (int)serializedObjects.Length);
                                UnicodeEncoding enc = new UnicodeEncoding();
                                string serializedPropertyObjects = enc.GetString(theBytes);
                                properties = VariablesViewControl.Engine.UnserializeObjectsAndTypes(serializedPropertyObjects, out typesUsed, 0, TypeConflictHandlerTypes.TypeConflictHandler_Replace);

                                // Objects not allowed here are filtered out before insertion.
                                properties = RemoveDisallowedObjectsForInsertData(properties);

                                InsertPropertyObjects(properties, insertionIndex, undoItemCreator, undoRedoLocations, locationsDetails);
                            }
                        }
                        if (data.GetDataPresent(typeof(UsersView.UserClipboardData)))
                        {
                            UsersView.UserClipboardData usersClipboardData = data.GetData(typeof(UsersView.UserClipboardData)) as UsersView.UserClipboardData;
                            if (AcceptsDataObjectForInsertion(new DataObject(usersClipboardData)))
                            {
                                // Group names are matched to indices in the current group list
                                // before insertion; copied names with no matching group are
                                // skipped.
                                ArrayList groupInfos = new ArrayList();
                                PropertyObject userGroups = VariablesViewControl.Engine.UsersFile.UserGroupList;
                                properties = usersClipboardData.UnserializePropertyObjects(out typesUsed, VariablesViewControl.Engine);
                                for (int i = 0; i < properties.Length; i++)
                                {
                                    foreach (string groupName in usersClipboardData.GroupMemberships[i])
                                    {

                                        for (int j = 0; j < userGroups.GetNumElements(); j++)
                                        {
                                            if (userGroups.GetPropertyObjectByOffset(j, 0).Name == groupName)
                                            {
                                                // Example: pasted users [A, B] with memberships
                                                // [[G], []], where G is at index 2, give one
                                                // GroupInfo (0, 2).
                                                groupInfos.Add(new UsersViewData.GroupInfo(i, j));
                                            }
                                        }
                                    }
                                }
                                InsertPropertyObjects(properties, insertionIndex, undoItemCreator, undoRedoLocations, locationsDetails);
                                foreach (GroupInfo gi in groupInfos)
                                {
                                    // Each recorded user's name is appended to the end of its
                                    // group's Members after the users are inserted, with an undo
                                    // snapshot of the new element.
                                    int numOldMembers = (userGroups.GetPropertyObjectByOffset(gi.mGroupIndex, 0) as User).Members.GetNumElements();
                                    (userGroups.GetPropertyObjectByOffset(gi.mGroupIndex, 0) as User).Members.SetValStringByOffset(numOldMembers, 1, properties[gi.mUserIndex].Name);
                                    undoItemCreator.BeginEdit((userGroups.GetPropertyObjectByOffset(gi.mGroupIndex, 0) as User).Members.GetPropertyObjectByOffset(numOldMembers, 0));
                                    undoItemCreator.EndEdit();
                                }

                            }
                        }

                        if (data.GetDataPresent(typeof(UsersView.UserGroupClipboardData)))
                        {
                            UsersView.UserGroupClipboardData usersClipboardData = data.GetData(typeof(UsersView.UserGroupClipboardData)) as UsersView.UserGroupClipboardData;
                            if (AcceptsDataObjectForInsertion(new DataObject(usersClipboardData)))
                            {
                                properties = usersClipboardData.UnserializePropertyObjects(out typesUsed, VariablesViewControl.Engine);

                                // We need to make sure we that even if the usergroup being inserted is not initially empty
                                // it must be empty when it is first inserted.  Users will subsequently be added to the group afterwards.
                                for (int i = 0; i < properties.Length; i++)
                                {
                                    if (properties[i] as User != null) // Get rid of the memebers by "Deleting" them
                                    {
                                        (properties[i] as User).Members.DeleteElements(0, (properties[i] as User).Members.GetNumElements(), 0);
                                    }
                                }

                                InsertPropertyObjects(properties, insertionIndex, undoItemCreator, undoRedoLocations, locationsDetails);
                            }
                        }

                        // The file-edited notification is sent even when none of the formats
                        // matched.
                        VariablesViewControl.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.EditKinds_Insert, propertyObjectsModified));
                        if (undoItemCreator.HaveEditsBeenMade)
                        {
                            undoItem = undoItemCreator.CreateAndPostUndoItem(0, 0, VariablesViewControl.Root.LocationDetails);
                        }

                        // Select the root object.  Can't select the first object because it can cause the tree to scroll in such
                        // a way as to make it blank
                        VariablesViewControl.GotoLocation(undoRedoLocations);
                    }
                    VariablesViewControl.WndPropertyPanel.EndUpdate();
                }
                catch (System.Runtime.InteropServices.COMException exc)
                {
                    VariablesViewControl.WndPropertyPanel.EndUpdate();
                    MiscUtil.DisplayException(VariablesViewControl.Engine, exc);
                }

                return undoItem;
            }

            /// <summary>
            /// The Users node accepts only user clipboard data, the templates node only template
            /// clipboard data, and other rows only the binary format, all subject to
            /// AcceptsInsertions.
            /// </summary>
            public override bool AcceptsDataObjectForInsertion(IDataObject dataObject)
            {
                if (AcceptsInsertions)
                {
                    if (IsGroupName)
                    {
                        if (PropertyObject.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS"))
                        {
                            return dataObject.GetDataPresent(typeof(UsersView.UserClipboardData));
                        }
                        else
                        {
                            return dataObject.GetDataPresent(typeof(UsersView.UserGroupClipboardData));
                        }
                    }
                    else
                    {
                        return dataObject.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Binary").Name);
                    }
                }
                else
                {
                    return false;
                }
            }

            public override void DeletePropertyObject(int index, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator)
            {
                PropertyObject array = PropertyObject.GetPropertyObject("", 0);
                VariablesViewData data = this;
                bool isArray = false;
                bool isObject = false;
                string typeName = "";
                // The index means an array offset when the resolved object is an array, and a
                // subproperty position otherwise.
                PropertyValueTypes type = array.GetType("", 0, out isObject, out isArray, out typeName);
                PropertyObject propObj = null;
                if (isArray)
                {
                    propObj = array.GetPropertyObjectByOffset(index, 0);
                }
                else
                {
                    propObj = array.GetNthSubProperty("", index, 0);
                }

                // The name is captured before deletion so group member lists can be searched for
                // it afterwards.
                string userToBeDeleted = propObj.Name;

                undoItemCreator.BeginEdit(propObj);
                if (isArray)
                {
                    array.DeleteElements(index, 1, 0);
                }
                else
                {
                    array.DeleteNthSubProperty("", index, 0);
                }
                undoItemCreator.EndEdit();

                // if we are deleting a User as opposed to a UserTemplate,
                // we must remove all references to it in the UserGroups
                if (data.IsGroupName && array.Name == MainForm.RString("SEQEDIT_USER_DOC", "USERS"))
                {
                    PropertyObject userGroups = VariablesViewControl.Engine.UsersFile.UserGroupList;
                    for (int i = 0; i < userGroups.GetNumElements(); i++)
                    {
                        User group = userGroups.GetPropertyObjectByOffset(i, 0) as User;
                        for (int j = 0; j < group.Members.GetNumElements(); j++)
                        {
                            if (group.Members.GetValStringByOffset(j, 0) == userToBeDeleted)
                            {
                                undoItemCreator.BeginEdit(group.Members.GetPropertyObjectByOffset(j, 0));
                                group.Members.DeleteElements(j, 1, 0);
                                undoItemCreator.EndEdit();
                                // Only the first matching entry in each group is removed.
                                break;
                            }
                        }
                    }
                }
            }
        }
        #region windows code

        /// <summary>
        /// This method is called when the form is being closed.
        /// It releases all resources associated with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only during explicit disposal.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        //
        // This Form uses a UsersFile COM object
        // when accessing data relating to a sequence file.
        // From this interface we can get info about the file
        // as well as set and get groups and users etc.
        //

        public NationalInstruments.TestStand.Interop.API.UsersFile UsersFile
        {
            // Read from the engine on each access rather than cached.
            get { return MainForm.GetTSEngine().UsersFile; }
        }

        public override NationalInstruments.TestStand.Interop.API.UndoStack UndoStack
        {
            get { return mUndoStack; }
        }

        public override void GotoLocation(NationalInstruments.TestStand.Interop.API.Locations locations)
        {
            // The window is shown and restored before navigation so the target row can be
            // displayed.
            Show();
            WindowsFunction.RestoreWindowIfMinimized(this);

            if (mUsersViewControl.GotoLocation(locations))
            {
                // Attribute locations are applied only when the view found the location.
                GotoAttributeLocation(FileHolder, FileHolder.FileObject.AsPropertyObject(), locations);
            }
        }

        private void UserManagerDoc_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled and the form is hidden, so the same document, with its undo
            // stack and tree state, is reused when shown again.
            e.Cancel = true;
            Hide();
            NotifyParentOfVisible(false);
        }

        private void UserManagerDoc_VisibleChanged(object sender, System.EventArgs e)
        {
            // A bug workaround.  If we are becomming visible, a refresh should be done so that we get accurate caption
            // and modified information inside our file.
            if (Visible)
            {
                // Each time the form becomes visible, the caption is recomputed and the size reset
                // to the default.
                UpdateCaption();
            }
            if (Visible)
            {
                SetSizeToDefault();
            }
        }

        /// <summary>
        /// This functions is required for designer support. Do not modify the contents
        /// of this function with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // UserManagerDocument
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(464, 262);
            Name = "UserManagerDocument";
            Text = "UserManagerDocument";
            VisibleChanged += new System.EventHandler(UserManagerDoc_VisibleChanged);
            Closing += new System.ComponentModel.CancelEventHandler(UserManagerDoc_Closing);

            ResumeLayout(false);

        }

        #region IHelpSupport Members

        public override void RefreshViews(object objToExcludeFromRefreshing, RefreshInfoFlags flags)
        {
            // Work happens only when a full refresh is requested or the file changed since the
            // last recorded count.
            if ((flags & RefreshInfoFlags.RefreshInfoFlag_RefreshAllViews) != 0 ||
                FileHolder.ChangeCountIncremented())
            {
                MainForm.GetMainForm().TypePalettes.OnRefreshAllViewsForFileHolder(FileHolder, flags);
                // The view is skipped when it is the object that started the refresh.
                if (objToExcludeFromRefreshing != mUsersViewControl)
                {
                    mUsersViewControl.FileHolder = mFileHolder;
                    mUsersViewControl.RefreshViews((flags & RefreshInfoFlags.RefreshInfoFlag_DisplayNewExpansionState) != 0);
                }
                UpdateCaption();
                // The new change count is stored so the same change does not trigger another
                // refresh.
                FileHolder.RecordChangeCount();
            }
        }

        public override void UpdateCaption()
        {
            // bug workaround: we must prevent this usermgr doc's caption from getting messed up by calls
            // to this method by others who were notified of an TSObjectChanged event.
            MainForm.GetMainForm().TypePalettes.OnUpdateCaptionForFileHolder(FileHolder);
            base.UpdateCaption();
        }

        public override bool CanDoFind
        {
            get
            {
                // Find is always available in this document.
                return true;
            }
        }

        public override ITSFileHolder FileHolder
        {
            get
            {
                return mFileHolder;
            }
        }

        public static PropertyObject CreateRootForVariablesView()
        {
            // Builds a new container that refers to the engine's live user list and group list.
            // The user list is added first and the group list second, matching positions 0 and 1
            // in BuildIndicesForGotoLocation. Option value 513 is passed when each list is added.
            PropertyObject root = MainForm.GetMainForm().Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
            root.SetPropertyObject(MainForm.RString("SEQEDIT_USER_DOC", "USERS"), 513, MainForm.GetMainForm().Engine.UsersFile.UserList);
            root.SetPropertyObject(MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES"), 513, MainForm.GetMainForm().Engine.UsersFile.UserGroupList);
            root.Name = "RootNode";
            // Sets flag bit 1 on the root, which UsersViewData.AcceptsInsertions checks to refuse
            // insertion into the root.
            root.SetFlags("", 0, root.GetFlags("", 0) | 1);
            return root;
        }

        #endregion

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get
            {
                // No help file path is given; only the fixed help ID below identifies the help
                // topic.
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9417;
            }
        }

        #endregion
    }
}
