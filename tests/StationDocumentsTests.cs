/*
 * Drives the station globals window, the user manager and the types window through the main form's
 * tool handler and the views' own columns and context menus, then checks the engine objects behind
 * them. Each test adds its users, globals or palettes to the shared engine and takes them out
 * again in a finally block, so tests that follow start from the same engine state. Child and
 * FindRow find view rows by property name. Focus selects a row, and MenuEntry then builds the
 * context menu for that selection, so Focus has to run before MenuEntry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // Station globals, the types window and the user manager, run through the main form's tools.
    [Collection("MainForm")]
    public class StationDocumentsTests
    {
        /// <summary>
        /// The main form shared by the "MainForm" collection; every test opens and closes its
        /// documents on this instance.
        /// </summary>
        readonly MainForm mForm;

        public StationDocumentsTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // Runs the tool's key through the main form's handler; message boxes that come up are answered with the
        // given button and their texts returned.
        List<string> Click(string key, string answer = "OK")
        {
            // Calls the form's non-public toolbar handler by name, with event arguments built from
            // the toolbar tool for that key, the same way a user's click reaches it; the returned
            // list is empty when no message box came up.
            return MainFormHarness.AnswerDialogs(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr,
                new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), answer);
        }

        // Adding a global from the window's Insert menu adds it to the engine's globals and marks the caption
        // modified; Save writes the globals file with it.
        [Fact]
        public void AddedGlobalIsInEngineGlobalsMarksTheCaptionAndIsSaved()
        {
            Engine engine = MainForm.GetTSEngine();
            Assert.Empty(Click("SHOW_GLOBALS"));
            // The globals document is read from the form's private field because the tool click
            // only shows it and returns nothing.
            var doc = (StationGlobalsDocument)MainFormHarness.Get(mForm, "mStationGlobals");
            Assert.True(doc.Visible);
            var menu = new ContextMenu();
            // The menu is built for whatever the view has selected at this point; Insert is a
            // submenu whose entries carry the localized type names.
            doc.VariablesViewControl.BuildContextMenu(menu, false);
            MenuItem insert = menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Insert");
            // Assert.Empty checks that adding the global raised no message box.
            Assert.Empty(MainFormHarness.AnswerDialogs(() => insert.MenuItems.Cast<MenuItem>().First(m => m.Text == MainForm.RString("OBJECT TYPES", "Num")).PerformClick()));

            // The new global is expected under "New" followed by the localized type name; option 0
            // reads it without inserting, so the lookup only succeeds if the click created it.
            Assert.Equal(PropertyValueTypes.Number, engine.Globals.GetPropertyObject("New" + MainForm.RString("OBJECT TYPES", "Num"), 0).Type.ValueType);
            Assert.EndsWith(MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR"), doc.Text);

            // Save acts on the active document, so the globals window is activated before
            // SAVE_CURRENT.
            doc.Activate();
            Assert.Empty(Click("SAVE_CURRENT"));
            Assert.Contains("New" + MainForm.RString("OBJECT TYPES", "Num"), File.ReadAllText(engine.GlobalsFile.Path));
            // Once the save has written the file, the modified indicator has to be gone from the
            // caption.
            Assert.False(doc.Text.EndsWith(MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR")));
            doc.Close();
        }

        /// <summary>
        /// Searches only the direct children of the row and returns the first whose property has
        /// the given name. A missing name throws with the parent's name instead of returning null,
        /// so a test fails at the lookup that went wrong.
        /// </summary>
        static NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData Child(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData data, string name)
        {
            // Children that are not VariablesViewData or that have no property object are skipped.
            for (int i = 0; i < data.GetNumChildren(); i++)
            {
                var child = data.GetChild(i) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData;
                if (child != null && child.PropertyObject != null && child.PropertyObject.Name == name)
                    return child;
            }
            throw new InvalidOperationException(name + " is not shown under " + data.PropertyObject.Name);
        }

        // A user "bob" in group "G" that grants Debug: bob's Debug row shows it granted by G. Renaming bob in the name
        // column renames him in G's member list too, G still grants him Debug, and one Undo restores both.
        [Fact]
        public void UserManagerShowsTheGrantingGroupAndRenameFollowsIntoGroupsWithOneUndo()
        {
            Engine engine = MainForm.GetTSEngine();
            UsersFile users = engine.UsersFile;
            // The user and the group are both User objects; a group is told apart only by being
            // inserted into UserGroupList instead of UserList.
            User bob = engine.NewUser(null);
            bob.LoginName = "bob";
            User group = engine.NewUser(null);
            group.LoginName = "G";
            group.Privileges.SetValBoolean("Debug", 0, true);
            // Option 1 on the by-offset setter lets it create element 0 of the empty member array,
            // so the group starts with the one member named "bob".
            group.Members.SetValStringByOffset(0, 1, "bob");
            // The group goes at the end of the group list and the user at index 0 of the user
            // list; the finally block removes them by these same positions.
            users.UserGroupList.InsertPropertyObject(group, users.UserGroupList.GetNumElements());
            users.UserList.InsertPropertyObject(bob, 0);
            User admin = engine.NewUser(null);
            admin.Privileges.SetValBoolean("GrantAll", 0, true);
            // A current user holding GrantAll lets the manager accept the rename below. The
            // finally block sets the current user back to null so later tests run with no one
            // logged in.
            engine.CurrentUser = admin;
            try
            {
                Assert.Empty(Click("SHOW_USERS"));
                var doc = (UserManagerDocument)MainFormHarness.Get(mForm, "mUserManager");
                Assert.True(doc.Visible);
                var view = doc.mUsersViewControl;
                // Rebuilds the rows so that the users added directly to the engine show up in the
                // tree.
                view.RefreshViews(false);
                var usersRow = Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS"));
                var bobRow = Child(usersRow, "bob");
                var debugRow = Child(Child(bobRow, "Privileges"), "Debug");
                // The details column is found by its class and the name column by its runtime type
                // name; each view has exactly one of each.
                var details = view.VariablesViewColumns.First(c => c is UserManagerDocument.DetailsColumn);
                // The expected detail is the localized "granted" prefix followed by the granting
                // group's name, here "G".
                Assert.Equal(MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_DETAILS") + "G",
                    details.GetStringValue(debugRow, new DragonNet.TIWValueArgs()));

                var nameColumn = view.VariablesViewColumns.First(c => c.GetType().Name == "UserManagerNameColumn");
                // SetStringValue returns true when the rename is accepted. The asserts that follow
                // check that the user's name and the group's member entry both changed in the same
                // call.
                Assert.True(nameColumn.SetStringValue(bobRow, "bobby", new DragonNet.TIWValueArgs()));
                Assert.Equal("bobby", bob.Name);
                Assert.Equal("bobby", group.Members.GetValStringByOffset(0, 0));
                // Rows are rebuilt after the rename so that the user's row can be looked up under
                // the new name "bobby".
                view.RefreshViews(false);
                Assert.Equal(MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_DETAILS") + "G",
                    details.GetStringValue(Child(Child(Child(usersRow, "bobby"), "Privileges"), "Debug"), new DragonNet.TIWValueArgs()));

                // A single Undo has to restore both the user's name and the group's member entry,
                // which shows that the rename was recorded as one undo step.
                doc.UndoStack.Undo();
                Assert.Equal("bob", bob.Name);
                Assert.Equal("bob", group.Members.GetValStringByOffset(0, 0));
                doc.Close();
            }
            finally
            {
                engine.CurrentUser = null;
                // Cleanup relies on the test users still being at index 0 and at the last group
                // position, where they were inserted.
                users.UserList.DeleteElements(0, 1, 0);
                users.UserGroupList.DeleteElements(users.UserGroupList.GetNumElements() - 1, 1, 0);
            }
        }

        /// <summary>
        /// Depth-first search for the first row with the given property name. depth limits how far
        /// down it goes: with depth 1 it checks the root's children and, under each child that
        /// doesn't match, that child's children, but goes no further. It returns null, not an
        /// exception, when nothing matches.
        /// </summary>
        static NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData FindRow(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData data, string name, int depth)
        {
            for (int i = 0; i < data.GetNumChildren(); i++)
            {
                var child = data.GetChild(i) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData;
                if (child == null || child.PropertyObject == null)
                    continue;
                if (child.PropertyObject.Name == name)
                    return child;
                // A child that doesn't match is searched only while depth is above zero, and each
                // level down uses one less.
                var found = depth > 0 ? FindRow(child, name, depth - 1) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        // A type palette with the custom types TypeA and TypeB shows under the tree's palettes node and lists its
        // types; renaming TypeA to TypeB, a name in use, is refused with its message and TypeA keeps its name.
        [Fact]
        public void TypesWindowShowsThePaletteAndRefusesATypeNameInUse()
        {
            Engine engine = MainForm.GetTSEngine();
            // The palette exists only in memory, with a path in the engine folder. Its name is
            // what the tree shows and what the assert below checks.
            PropertyObjectFile palette = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            palette.Path = Path.Combine(MainFormHarness.EngineFolder, "MyTypes.ini");
            foreach (string name in new[] { "TypeA", "TypeB" })
            {
                PropertyObject type = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
                type.Name = name;
                // Each type is appended after the last one, so TypeA comes before TypeB in the
                // palette's usage list.
                palette.TypeUsageList.InsertType(type, palette.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Custom);
            }
            // The palette list from before the test is kept so the finally block can put the
            // engine back as it was.
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            engine.SetTypePaletteFileList(before.Concat(new[] { palette }).ToArray());
            TypePalettesDocument doc = mForm.TypePalettes;
            try
            {
                // The document is told that the palette list changed before it is shown, so its
                // tree includes the new file. The finally block does the same again after the list
                // is restored.
                doc.UpdateForTypePaletteFilesChanged();
                Assert.Empty(Click("SHOW_TYPES"));
                Assert.True(doc.Visible);
                var tree = (Infragistics.Win.UltraWinTree.UltraTree)MainFormHarness.Get(doc, "mTypeFilesTreeView");
                // The tree's first top-level node holds one child per palette file. Single also
                // checks that the added palette appears exactly once.
                var node = tree.Nodes[0].Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>()
                    .Single(n => ((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)n.DataKey).FileObject == palette);
                Assert.StartsWith("MyTypes.ini", node.Text);
                // The third top-level node has to contain the all-types entry, found by its key
                // name.
                Assert.Contains(tree.Nodes[2].Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>(), n => n.Name == "ALL_TYPES_KEY");

                Assert.True(doc.SelectFile((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)node.DataKey));
                var view = doc.mTypesViewControl;
                // With depth 1 the type rows are found whether they sit directly under the root or
                // one level below it.
                var typeA = FindRow(view.Root, "TypeA", 1);
                Assert.NotNull(typeA);
                Assert.NotNull(FindRow(view.Root, "TypeB", 1));

                var nameColumn = view.VariablesViewColumns.First(c => c.GetType().Name == "TypesNameColumn");
                // Starts at true so that the false asserted afterwards can only come from
                // SetStringValue refusing the rename inside the dialog callback.
                bool renamed = true;
                List<string> boxes = MainFormHarness.AnswerDialogs(() => renamed = nameColumn.SetStringValue(typeA, "TypeB", new DragonNet.TIWValueArgs()));
                Assert.False(renamed);
                // The refusal message is matched by containing the localized "type name exists"
                // text.
                Assert.Contains(boxes, b => b.Contains(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_NAME_EXISTS")));
                Assert.Equal("TypeA", typeA.PropertyObject.Name);
                doc.Close();
            }
            finally
            {
                engine.SetTypePaletteFileList(before);
                doc.UpdateForTypePaletteFilesChanged();
            }
        }

        // Shows the row (its ancestors expanded) as the single selected and focused row of its view.
        static void Focus(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet view, NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData row)
        {
            // Expands every ancestor, from the row's parent up to the root, so the row has a line
            // in the panel. The assert that follows makes a hidden row fail here instead of
            // selecting line -1.
            for (var parent = row.GetParentData(); parent != null; parent = parent.GetParentData())
                parent.Expand();
            Assert.True(row.GetRow() >= 0);
            view.WndPropertyPanel.SelectSingleRow(row.GetRow());
        }

        // The view's context menu item with the text (searched in the sub menus too), as the view builds it now.
        static MenuItem MenuEntry(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet view, string text)
        {
            // Builds a fresh menu each time, so the entries match the current selection and the
            // current checked states.
            var menu = new ContextMenu();
            view.BuildContextMenu(menu, false);
            // The lambda is declared as null first so that its body can call itself on each item's
            // submenu.
            Func<Menu.MenuItemCollection, MenuItem> find = null;
            // Each item maps either to itself, when its text matches, or to the result of
            // searching its submenu. Select runs lazily, so FirstOrDefault stops at the first
            // match, taking top-level items in order and going depth-first into each submenu.
            find = items => items.Cast<MenuItem>().Select(m => m.Text == text ? m : find(m.MenuItems)).FirstOrDefault(m => m != null);
            MenuItem item = find(menu.MenuItems);
            Assert.True(item != null, text + " is not in the context menu");
            return item;
        }

        // Renaming a global in the name column and deleting one from the context menu change the engine's globals;
        // after the globals file changed on disk, "Reload Station Globals" asks once and shows the disk values.
        [Fact]
        public void GlobalRenameDeleteAndReloadOfTheChangedDiskFile()
        {
            Engine engine = MainForm.GetTSEngine();
            Assert.Empty(Click("SHOW_GLOBALS"));
            var doc = (StationGlobalsDocument)MainFormHarness.Get(mForm, "mStationGlobals");
            var view = doc.VariablesViewControl;
            // The global is created directly on the engine and is not part of the saved file; the
            // rows are refreshed next so that the view shows it.
            engine.Globals.NewSubProperty("Renamable", PropertyValueTypes.Number, false, "", 0);
            try
            {
                view.RefreshViews(false);
                // The first column of the NameColumn type is the one used to edit names.
                var nameColumn = view.VariablesViewColumns.OfType<NationalInstruments.TestStand.TSDotNetUIControls.NameColumn>().First();
                Assert.True(nameColumn.SetStringValue(Child(view.Root, "Renamable"), "Renamed", new DragonNet.TIWValueArgs()));
                Assert.True(engine.Globals.Exists("Renamed", 0));
                Assert.False(engine.Globals.Exists("Renamable", 0));
                Assert.EndsWith(MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR"), doc.Text);

                view.RefreshViews(false);
                Focus(view, Child(view.Root, "Renamed"));
                // "Yes" answers the delete confirmation; whether the delete worked is checked
                // through the engine and not through the dialog text.
                MainFormHarness.AnswerDialogs(() => MenuEntry(view, "Delete").PerformClick(), "Yes");
                Assert.False(engine.Globals.Exists("Renamed", 0));

                // The disk file holds 5; the memory holds 1 and the file is newer than what was read.
                engine.Globals.SetValNumber("ReloadMe", 1, 5);
                doc.Activate();
                Assert.Empty(Click("SAVE_CURRENT"));
                Assert.Contains("ReloadMe", File.ReadAllText(engine.GlobalsFile.Path));
                // After the save, the in-memory value is set to 1 so that a reload can be told
                // apart from a stale view.
                engine.Globals.SetValNumber("ReloadMe", 0, 1);
                // Moving the file's write time 10 seconds into the future makes it newer than the
                // copy the engine read, which the reload command checks before it asks.
                File.SetLastWriteTimeUtc(engine.GlobalsFile.Path, DateTime.UtcNow.AddSeconds(10));
                string reload = MainForm.RString("VARIABLES_VIEW_CONTROL", "RELOAD_STATION_GLOBALS");
                // Exactly one message box, the reload question answered "Yes", must come up, and
                // afterwards the engine holds the disk value 5 again.
                Assert.Single(MainFormHarness.AnswerDialogs(() => MenuEntry(view, reload).PerformClick(), "Yes"));
                Assert.Equal(5, engine.Globals.GetValNumber("ReloadMe", 0));
                var valueColumn = view.VariablesViewColumns.OfType<NationalInstruments.TestStand.TSDotNetUIControls.ValueColumn>().First();
                Assert.Equal("5", valueColumn.GetStringValue(Child(view.Root, "ReloadMe"), new DragonNet.TIWValueArgs()));
                // The second reload, right after the first, must bring up no question, because the
                // file is no longer newer than what was read.
                Assert.Empty(MainFormHarness.AnswerDialogs(() => MenuEntry(view, reload).PerformClick(), "Yes"));
            }
            finally
            {
                // All three names are deleted whatever point the test reached, so each one may or
                // may not exist at this point.
                foreach (string name in new[] { "Renamable", "Renamed", "ReloadMe" })
                    engine.Globals.DeleteSubProperty(name, 0);
                // "No" answers any question the modified globals window asks on closing.
                MainFormHarness.AnswerDialogs(() => doc.Close(), "No");
            }
        }

        // Users through the context menu: Insert User adds one to the users list and opens its name editor, which
        // refuses bob's name; Insert User Template adds a group; on group G's member list Add Member adds the new user
        // and Remove Member removes bob; bob's privilege RunTests copied and pasted among the new user's privileges
        // grants it to the new user; deleting the new user removes it from G too.
        [Fact]
        public void UserInsertMembersAndDeleteThroughTheContextMenu()
        {
            Engine engine = MainForm.GetTSEngine();
            UsersFile users = engine.UsersFile;
            User bob = engine.NewUser(null);
            bob.LoginName = "bob";
            // GrantAll lets the current user make every edit below. RunTests is created with
            // option 1 so that the privilege has a row to copy.
            bob.Privileges.SetValBoolean("GrantAll", 0, true);
            bob.Privileges.SetValBoolean("RunTests", 1, true);
            User group = engine.NewUser(null);
            group.LoginName = "G";
            group.Members.SetValStringByOffset(0, 1, "bob");
            users.UserGroupList.InsertPropertyObject(group, users.UserGroupList.GetNumElements());
            users.UserList.InsertPropertyObject(bob, 0);
            engine.CurrentUser = bob;
            string newName = MainForm.RString("VARIABLES_VIEW_CONTROL", "USER_DEFAULT_NAME");
            // Reads the group's member names again each time it is called, so every assert sees
            // the current list.
            Func<string[]> members = () => Enumerable.Range(0, group.Members.GetNumElements()).Select(i => group.Members.GetValStringByOffset(i, 0)).ToArray();
            // Returns the index of the first user with the name, or -1 when there is none, through
            // DefaultIfEmpty(-1).
            Func<string, int> userIndex = name => Enumerable.Range(0, users.UserList.GetNumElements()).Where(i => users.UserList.GetPropertyObjectByOffset(i, 0).Name == name).DefaultIfEmpty(-1).First();
            // Starts as null so that the finally block closes the document only if it was actually
            // fetched.
            var doc = (UserManagerDocument)null;
            try
            {
                Assert.Empty(Click("SHOW_USERS"));
                doc = (UserManagerDocument)MainFormHarness.Get(mForm, "mUserManager");
                var view = doc.mUsersViewControl;
                view.RefreshViews(false);
                Focus(view, Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS")));
                // With the users node focused, Insert User adds a user under the localized default
                // name and leaves an in-place name editor open on its row.
                MainFormHarness.AnswerDialogs(() => MenuEntry(view, MainForm.RString("SEQEDIT_USER_DOC", "INSERT_USER")).PerformClick());
                var editor = (DragonNet.TextInputWindow)view.WndPropertyPanel.ActiveInputWindow;
                // The editor's row has to belong to the same user object the users list now holds
                // at the new name's index.
                Assert.Same(users.UserList.GetPropertyObjectByOffset(userIndex(newName), 0), ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)editor.RowData).PropertyObject);
                editor.TextBox.Text = "bob";
                // EndEditing(true) commits the typed name. The name of an existing user has to be
                // refused with exactly one message containing "already in use".
                Assert.Contains("already in use", Assert.Single(MainFormHarness.AnswerDialogs(() => view.WndPropertyPanel.EndEditing(true))));
                // After the refusal the new user is still in the list under the default name.
                Assert.True(userIndex(newName) >= 0);

                Focus(view, Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES")));
                MainFormHarness.AnswerDialogs(() => MenuEntry(view, MainForm.RString("SEQEDIT_USER_DOC", "INSERT_USER_TEMPLATE")).PerformClick());
                // EndEditing(false) closes the name editor that Insert User Template opened,
                // without applying any text.
                view.WndPropertyPanel.EndEditing(false);
                // The template is appended as the last element of the group list and is a User.
                Assert.IsType<User>(users.UserGroupList.GetPropertyObjectByOffset(users.UserGroupList.GetNumElements() - 1, 0));
                var details = view.VariablesViewColumns.First(c => c is UserManagerDocument.DetailsColumn);
                // In the details column, a user's own row shows the groups it belongs to, here
                // only "G".
                Assert.Equal("G", details.GetStringValue(Child(Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS")), "bob"), new DragonNet.TIWValueArgs()));

                view.RefreshViews(false);
                var membersRow = Child(Child(Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES")), "G"), "Members");
                Focus(view, membersRow);
                // On the Members row, the context menu lists every user as a checkable entry that
                // is checked for current members.
                MenuItem bobItem = MenuEntry(view, "bob");
                Assert.True(bobItem.Checked);
                Assert.False(MenuEntry(view, newName).Checked);
                // Clicking the unchecked entry of the new user appends it after the existing
                // member.
                MenuEntry(view, newName).PerformClick();
                Assert.Equal(new[] { "bob", newName }, members());

                view.RefreshViews(false);
                membersRow = Child(Child(Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USER_TEMPLATES")), "G"), "Members");
                membersRow.Expand();
                // Member rows are matched by their string value, because the value holds the
                // user's name.
                var bobMember = Enumerable.Range(0, membersRow.GetNumChildren()).Select(i => (NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData)membersRow.GetChild(i))
                    .First(d => d.PropertyObject != null && d.PropertyObject.GetValString("", 0) == "bob");
                Focus(view, bobMember);
                // Remove Member acts on the focused member row, which leaves only the new user in
                // the list.
                MenuEntry(view, MainForm.RString("SEQEDIT_USER_DOC", "REMOVE_MEMBER")).PerformClick();
                Assert.Equal(new[] { newName }, members());

                view.RefreshViews(false);
                var usersRow = Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS"));
                Focus(view, Child(Child(Child(usersRow, "bob"), "Privileges"), "RunTests"));
                // The RunTests privilege row is copied and pasted while the new user's Debug row
                // is focused; the check that follows is that RunTests is now granted to the new
                // user.
                MenuEntry(view, "Copy").PerformClick();
                Focus(view, Child(Child(Child(usersRow, newName), "Privileges"), "Debug"));
                MenuEntry(view, "Paste").PerformClick();
                Assert.True(((User)users.UserList.GetPropertyObjectByOffset(userIndex(newName), 0)).HasPrivilege("RunTests"));

                view.RefreshViews(false);
                Focus(view, Child(Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS")), newName));
                // Deleting the new user has to take it out of the user list and also out of G's
                // member list, which then ends up empty.
                MainFormHarness.AnswerDialogs(() => MenuEntry(view, "Delete").PerformClick(), "Yes");
                Assert.Equal(-1, userIndex(newName));
                Assert.Empty(members());
            }
            finally
            {
                engine.CurrentUser = null;
                int added = userIndex(newName);
                if (added >= 0)
                    users.UserList.DeleteElements(added, 1, 0);
                // The cleanup takes out the new user (if it is still there), the user "bob", then
                // group G and every group after it, which includes the added template.
                users.UserList.DeleteElements(userIndex("bob"), 1, 0);
                // Finds G's position by object reference; the search assumes G is still in the
                // group list.
                int groupIndex = Enumerable.Range(0, users.UserGroupList.GetNumElements()).First(i => users.UserGroupList.GetPropertyObjectByOffset(i, 0) == group);
                users.UserGroupList.DeleteElements(groupIndex, users.UserGroupList.GetNumElements() - groupIndex, 0);
                if (doc != null)
                    MainFormHarness.AnswerDialogs(() => doc.Close(), "No");
            }
        }

        // TypeA is used by its palette and by another palette: the Usage column lists both. Editing a field of TypeA
        // marks its Version modified; deleting TypeA, which TypeB holds an instance of, is refused with its message.
        [Fact]
        public void TypesUsageVersionMarkAndRefusedDeleteOfATypeWithInstances()
        {
            Engine engine = MainForm.GetTSEngine();
            PropertyObjectFile palette = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            // Two in-memory palettes: this one holds both types, and the other one holds only a
            // use of UsedTypeB.
            palette.Path = Path.Combine(MainFormHarness.EngineFolder, "UsedTypes.ini");
            PropertyObjectFile other = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            other.Path = Path.Combine(MainFormHarness.EngineFolder, "Other.ini");
            PropertyObject typeA = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
            typeA.Name = "UsedTypeA";
            // The field "x" gives the edit below a value to change on UsedTypeA.
            typeA.NewSubProperty("x", PropertyValueTypes.Number, false, "", 0);
            PropertyObject typeB = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
            typeB.Name = "UsedTypeB";
            palette.TypeUsageList.InsertType(typeA, 0, TypeCategories.TypeCategory_Custom);
            palette.TypeUsageList.InsertType(typeB, 1, TypeCategories.TypeCategory_Custom);
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            engine.SetTypePaletteFileList(before.Concat(new[] { palette, other }).ToArray());
            // UsedTypeB gets a field of the named type UsedTypeA. This makes UsedTypeB hold an
            // instance of UsedTypeA, and that instance is what blocks the delete below.
            typeB.NewSubProperty("a", PropertyValueTypes.NamedType, false, "UsedTypeA", 0);
            // Marks UsedTypeB as used in the other palette; the Usage column of UsedTypeA is then
            // expected to name both files.
            other.TypeUsageList.AddUsedTypes(typeB);
            TypePalettesDocument doc = mForm.TypePalettes;
            try
            {
                doc.UpdateForTypePaletteFilesChanged();
                Assert.Empty(Click("SHOW_TYPES"));
                var tree = (Infragistics.Win.UltraWinTree.UltraTree)MainFormHarness.Get(doc, "mTypeFilesTreeView");
                var node = tree.Nodes[0].Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>()
                    .Single(n => ((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)n.DataKey).FileObject == palette);
                Assert.True(doc.SelectFile((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)node.DataKey));
                var view = doc.mTypesViewControl;
                var rowA = FindRow(view.Root, "UsedTypeA", 1);
                var usage = view.VariablesViewColumns.First(c => c.GetType().Name == "UsageColumn");
                // The Usage column joins the file names with "; ", starting with the palette that
                // holds the type.
                Assert.Equal("UsedTypes.ini; Other.ini", usage.GetStringValue(rowA, new DragonNet.TIWValueArgs()));

                var version = view.VariablesViewColumns.First(c => c.GetType().Name == "VersionColumn");
                // The value arguments ask for the edit text of the cell; the Version column is
                // read this way both before and after the edit.
                var editText = new DragonNet.TIWValueArgs(0, 3, DragonNet.ValueContext.EditText);
                // Before the edit, the edit text is exactly the type's version.
                Assert.Equal(typeA.TypeVersion, version.GetStringValue(rowA, editText));
                var valueColumn = view.VariablesViewColumns.First(c => c.GetType().Name == "TypesValueColumn");
                Assert.True(valueColumn.SetStringValue(Child(rowA, "x"), "7", new DragonNet.TIWValueArgs()));
                // After the field is changed, the version is followed by a space and the localized
                // "modified" text.
                Assert.Equal(typeA.TypeVersion + " " + MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_MODIFIED"), version.GetStringValue(rowA, editText));

                view.RefreshViews(false);
                // Rows are rebuilt after the edit, so the row is looked up again before it is
                // focused.
                Focus(view, FindRow(view.Root, "UsedTypeA", 1));
                // "Yes" answers the delete confirmation, and the refusal with the dependency text
                // has to come after it.
                List<string> boxes = MainFormHarness.AnswerDialogs(() => MenuEntry(view, "Delete").PerformClick(), "Yes");
                Assert.Contains(boxes, b => b.Contains(MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_CANNOT_BE_DELETED_DUE_TO_DEPENDENCY_IN_OTHER_TYPES")));
                // A GetTypeIndex of 0 or more shows that UsedTypeA is still in its palette.
                Assert.True(palette.TypeUsageList.GetTypeIndex("UsedTypeA") >= 0);
            }
            finally
            {
                // Puts the palette list back and updates the document before it closes; "No"
                // answers any closing question.
                engine.SetTypePaletteFileList(before);
                doc.UpdateForTypePaletteFilesChanged();
                MainFormHarness.AnswerDialogs(() => doc.Close(), "No");
            }
        }

        // A logged-in user without the privilege to edit station globals can't add one: the Insert menu leaves the
        // engine's globals as they were.
        [Fact]
        public void UserWithoutTheEditPrivilegeCannotAddAGlobal()
        {
            Engine engine = MainForm.GetTSEngine();
            UsersFile users = engine.UsersFile;
            User operatorUser = engine.NewUser(null);
            operatorUser.LoginName = "op";
            operatorUser.Privileges.SetValBoolean("Operate", 0, true);
            // The user has only the Operate privilege and becomes the current user; the finally
            // block logs out and removes the user from index 0.
            users.UserList.InsertPropertyObject(operatorUser, 0);
            engine.CurrentUser = operatorUser;
            try
            {
                Assert.Empty(Click("SHOW_GLOBALS"));
                var doc = (StationGlobalsDocument)MainFormHarness.Get(mForm, "mStationGlobals");
                // Counts the globals before the attempt; the same count afterwards shows that
                // nothing was inserted.
                int before = engine.Globals.GetNumSubProperties("");
                // CanEdit(false) has to report that the file holder can't be edited for this user.
                Assert.False(doc.FileHolder.CanEdit(false));
                var menu = new ContextMenu();
                doc.VariablesViewControl.BuildContextMenu(menu, false);
                MenuItem insert = menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Insert");
                // Any message the refused insert shows is answered but not checked; only the
                // engine's globals are asserted.
                MainFormHarness.AnswerDialogs(() => insert.MenuItems.Cast<MenuItem>().First(m => m.Text == MainForm.RString("OBJECT TYPES", "Str")).PerformClick());
                Assert.Equal(before, engine.Globals.GetNumSubProperties(""));
                Assert.False(engine.Globals.Exists("New" + MainForm.RString("OBJECT TYPES", "Str"), 0));
                doc.Close();
            }
            finally
            {
                engine.CurrentUser = null;
                users.UserList.DeleteElements(0, 1, 0);
            }
        }
    }
}
