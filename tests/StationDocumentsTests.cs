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
    // Issue 24: station globals, the types window and the user manager, run through the main form's tools.
    [Collection("MainForm")]
    public class StationDocumentsTests
    {
        readonly MainForm mForm;

        public StationDocumentsTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // Runs the tool's key through the main form's handler; message boxes that come up are answered with the
        // given button and their texts returned.
        List<string> Click(string key, string answer = "OK")
        {
            return CloseBoxes(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr,
                new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), answer);
        }

        static List<string> CloseBoxes(Action action, string answer = "OK")
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        var text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        texts.Add(box.Text + " " + (text != null ? text.GetValue(box) : ""));
                        Button button = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                        if (button != null)
                            button.PerformClick();
                        else
                            box.Close();
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }
            return texts;
        }

        // Adding a global from the window's Insert menu adds it to the engine's globals and marks the caption
        // modified; Save writes the globals file with it.
        [Fact]
        public void AddedGlobalIsInEngineGlobalsMarksTheCaptionAndIsSaved()
        {
            Engine engine = MainForm.GetTSEngine();
            Assert.Empty(Click("SHOW_GLOBALS"));
            var doc = (StationGlobalsDocument)MainFormHarness.Get(mForm, "mStationGlobals");
            Assert.True(doc.Visible);
            var menu = new ContextMenu();
            doc.VariablesViewControl.BuildContextMenu(menu, false);
            MenuItem insert = menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Insert");
            Assert.Empty(CloseBoxes(() => insert.MenuItems.Cast<MenuItem>().First(m => m.Text == "Number").PerformClick()));

            Assert.True(engine.Globals.Exists("NewNumber", 0));
            Assert.EndsWith(MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR"), doc.Text);

            doc.Activate();
            Assert.Empty(Click("SAVE_CURRENT"));
            Assert.Contains("NewNumber", File.ReadAllText(engine.GlobalsFile.Path));
            Assert.False(doc.Text.EndsWith(MainForm.RString("SEQEDIT_MISC", "MODIFIED_INDICATOR")));
            doc.Close();
        }

        static NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData Child(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData data, string name)
        {
            for (int i = 0; i < data.GetNumChildren(); i++)
            {
                var child = data.GetChild(i) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData;
                if (child != null && child.PropertyObject != null && child.PropertyObject.Name == name)
                    return child;
            }
            throw new InvalidOperationException(name + " is not shown under " + data.PropertyObject.Name);
        }

        // A user "bob" in group "G" that grants Debug: bob's Debug row shows it granted by G. Renaming bob in the name
        // column renames him in G's member list too, and one Undo restores both.
        [Fact]
        public void UserManagerShowsTheGrantingGroupAndRenameFollowsIntoGroupsWithOneUndo()
        {
            Engine engine = MainForm.GetTSEngine();
            UsersFile users = engine.UsersFile;
            User bob = engine.NewUser(null);
            bob.LoginName = "bob";
            User group = engine.NewUser(null);
            group.LoginName = "G";
            group.Privileges.SetValBoolean("Debug", 0, true);
            group.Members.SetValStringByOffset(0, 1, "bob");
            users.UserGroupList.InsertPropertyObject(group, users.UserGroupList.GetNumElements());
            users.UserList.InsertPropertyObject(bob, 0);
            engine.CurrentUser = bob;
            bob.Privileges.SetValBoolean("GrantAll", 0, true);
            try
            {
                Assert.Empty(Click("SHOW_USERS"));
                var doc = (UserManagerDocument)MainFormHarness.Get(mForm, "mUserManager");
                Assert.True(doc.Visible);
                var view = doc.mUsersViewControl;
                view.RefreshViews(false);
                var usersRow = Child(view.Root, MainForm.RString("SEQEDIT_USER_DOC", "USERS"));
                var bobRow = Child(usersRow, "bob");
                var debugRow = Child(Child(bobRow, "Privileges"), "Debug");
                var details = view.VariablesViewColumns.First(c => c is UserManagerDocument.DetailsColumn);
                Assert.Equal(MainForm.RString("SEQEDIT_USER_DOC", "GRANTED_DETAILS") + "G",
                    details.GetStringValue(debugRow, new DragonNet.TIWValueArgs()));

                var nameColumn = view.VariablesViewColumns.First(c => c.GetType().Name == "UserManagerNameColumn");
                Assert.True(nameColumn.SetStringValue(bobRow, "bobby", new DragonNet.TIWValueArgs()));
                Assert.Equal("bobby", bob.Name);
                Assert.Equal("bobby", group.Members.GetValStringByOffset(0, 0));

                doc.UndoStack.Undo();
                Assert.Equal("bob", bob.Name);
                Assert.Equal("bob", group.Members.GetValStringByOffset(0, 0));
                doc.Close();
            }
            finally
            {
                engine.CurrentUser = null;
                users.UserList.DeleteElements(0, 1, 0);
                users.UserGroupList.DeleteElements(users.UserGroupList.GetNumElements() - 1, 1, 0);
            }
        }

        static NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData FindRow(NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData data, string name, int depth)
        {
            for (int i = 0; i < data.GetNumChildren(); i++)
            {
                var child = data.GetChild(i) as NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewData;
                if (child == null || child.PropertyObject == null)
                    continue;
                if (child.PropertyObject.Name == name)
                    return child;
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
            PropertyObjectFile palette = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            palette.Path = Path.Combine(MainFormHarness.EngineFolder, "MyTypes.ini");
            foreach (string name in new[] { "TypeA", "TypeB" })
            {
                PropertyObject type = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
                type.Name = name;
                palette.TypeUsageList.InsertType(type, palette.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Custom);
            }
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            engine.SetTypePaletteFileList(before.Concat(new[] { palette }).ToArray());
            TypePalettesDocument doc = mForm.TypePalettes;
            try
            {
                doc.UpdateForTypePaletteFilesChanged();
                Assert.Empty(Click("SHOW_TYPES"));
                Assert.True(doc.Visible);
                var tree = (Infragistics.Win.UltraWinTree.UltraTree)MainFormHarness.Get(doc, "mTypeFilesTreeView");
                var node = tree.Nodes[0].Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>()
                    .Single(n => ((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)n.DataKey).FileObject == palette);
                Assert.StartsWith("MyTypes.ini", node.Text);
                Assert.Contains(tree.Nodes[2].Nodes.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>(), n => n.Name == "ALL_TYPES_KEY");

                Assert.True(doc.SelectFile((NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder)node.DataKey));
                var view = doc.mTypesViewControl;
                var typeA = FindRow(view.Root, "TypeA", 1);
                Assert.NotNull(typeA);
                Assert.NotNull(FindRow(view.Root, "TypeB", 1));

                var nameColumn = view.VariablesViewColumns.First(c => c.GetType().Name == "TypesNameColumn");
                bool renamed = true;
                List<string> boxes = CloseBoxes(() => renamed = nameColumn.SetStringValue(typeA, "TypeB", new DragonNet.TIWValueArgs()));
                Assert.False(renamed);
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
            users.UserList.InsertPropertyObject(operatorUser, 0);
            engine.CurrentUser = operatorUser;
            try
            {
                Assert.Empty(Click("SHOW_GLOBALS"));
                var doc = (StationGlobalsDocument)MainFormHarness.Get(mForm, "mStationGlobals");
                int before = engine.Globals.GetNumSubProperties("");
                Assert.False(doc.FileHolder.CanEdit(false));
                var menu = new ContextMenu();
                doc.VariablesViewControl.BuildContextMenu(menu, false);
                MenuItem insert = menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Insert");
                CloseBoxes(() => insert.MenuItems.Cast<MenuItem>().First(m => m.Text == "String").PerformClick());
                Assert.Equal(before, engine.Globals.GetNumSubProperties(""));
                Assert.False(engine.Globals.Exists("NewString", 0));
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
