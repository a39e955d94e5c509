/*
 * Tests the types window of the main form, which all tests in the "MainForm" collection share.
 * Each test adds in-memory palette files to the engine's palette list and shows the window through
 * the SHOW_TYPES toolbar tool. It then selects a palette node in the file tree and checks the
 * groups and rows of the types view, or drives the tree's and view's context menus. Helpers build
 * palettes and container types, find view rows by property name, expand and select a row, and
 * search a freshly built context menu. Each test saves the palette list first, and Restore puts it
 * back in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using Xunit;

namespace SeqEdit.Tests
{
    // The types window: customizing the palette list, the per-file type groups and "All Types", and the
    // view's context menu (insert step type, insert standard type, lock and unlock types).
    [Collection("MainForm")]
    public class TypesWindowTests
    {
        /// <summary>
        /// The form comes from the shared fixture, so palettes, users and window state left on it
        /// carry over to the next test unless they are restored.
        /// </summary>
        readonly MainForm mForm;

        public TypesWindowTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        /// <summary>
        /// Group and menu names are looked up from the view's resource strings, so the assertions
        /// match the displayed text rather than literal wording.
        /// </summary>
        static string R(string symbol) => MainForm.RString("VARIABLES_VIEW_CONTROL", symbol);

        void ShowTypes()
        {
            // Calls the toolbar click handler directly with the SHOW_TYPES tool. AnswerDialogs
            // must return an empty collection for the window to count as shown cleanly.
            Assert.Empty(MainFormHarness.AnswerDialogs(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr,
                new ToolClickEventArgs(mForm.toolbarsMgr.Tools["SHOW_TYPES"], null))));
            Assert.True(mForm.TypePalettes.Visible);
        }

        UltraTreeNode PaletteNode(PropertyObjectFile palette)
        {
            // The first root node holds the palette files. A child matches when its file holder's
            // FileObject is this palette; none gives null, and two matches make SingleOrDefault
            // throw.
            var tree = (UltraTree)MainFormHarness.Get(mForm.TypePalettes, "mTypeFilesTreeView");
            return tree.Nodes[0].Nodes.Cast<UltraTreeNode>().SingleOrDefault(n => ((ITSFileHolder)n.DataKey).FileObject == palette);
        }

        // A new palette on the engine's palette list, holding the given types.
        static PropertyObjectFile AddPalette(string fileName, params PropertyObject[] types)
        {
            Engine engine = MainForm.GetTSEngine();
            // The palette gets a path under the engine folder but is never saved. Each type is
            // appended at NumTypes, as a step type when it is a StepType and as a custom type
            // otherwise.
            PropertyObjectFile palette = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            palette.Path = Path.Combine(MainFormHarness.EngineFolder, fileName);
            foreach (PropertyObject type in types)
                palette.TypeUsageList.InsertType(type, palette.TypeUsageList.NumTypes, type is StepType ? TypeCategories.TypeCategory_Step : TypeCategories.TypeCategory_Custom);
            // The palette is appended to the engine's existing list, which is why each test
            // restores the earlier array.
            engine.SetTypePaletteFileList(engine.GetTypePaletteFileList().Concat(new[] { palette }).ToArray());
            return palette;
        }

        static PropertyObject CustomType(string name)
        {
            // A bare container with no subproperties, so only its name tells it apart in the view.
            PropertyObject type = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
            type.Name = name;
            return type;
        }

        /// <summary>
        /// A linear search over direct children only, returning the first name match or null; a
        /// null passed into a nested Child call fails at GetNumChildren.
        /// </summary>
        static VariablesViewData Child(VariablesViewData data, string name)
        {
            for (int i = 0; i < data.GetNumChildren(); i++)
            {
                var child = data.GetChild(i) as VariablesViewData;
                if (child != null && child.PropertyObject != null && child.PropertyObject.Name == name)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// Insertion lines and rows without a property object are skipped, so the arrays hold only
        /// real entries in display order.
        /// </summary>
        static string[] ChildNames(VariablesViewData data) => Enumerable.Range(0, data.GetNumChildren())
            .Select(i => data.GetChild(i) as VariablesViewData).Where(d => d != null && d.PropertyObject != null && !d.IsInsertionLine)
            .Select(d => d.PropertyObject.Name).ToArray();

        /// <summary>
        /// Every ancestor is expanded so the row gets a grid index; the index must be 0 or more
        /// before it can be selected as the single row the context menu is built for.
        /// </summary>
        static void Focus(VariablesViewNet view, VariablesViewData row)
        {
            for (var parent = row.GetParentData(); parent != null; parent = parent.GetParentData())
                parent.Expand();
            Assert.True(row.GetRow() >= 0);
            view.WndPropertyPanel.SelectSingleRow(row.GetRow());
        }

        /// <summary>
        /// A new menu is built on every call, so Enabled reflects the current selection and type
        /// state at that moment.
        /// </summary>
        static MenuItem MenuEntry(VariablesViewNet view, string text)
        {
            var menu = new ContextMenu();
            view.BuildContextMenu(menu, false);
            Func<Menu.MenuItemCollection, MenuItem> find = null;
            // find is set to null first so that the lambda can call itself. It searches
            // depth-first and returns the first item at any level whose text matches exactly.
            find = items => items.Cast<MenuItem>().Select(m => m.Text == text ? m : find(m.MenuItems)).FirstOrDefault(m => m != null);
            MenuItem item = find(menu.MenuItems);
            Assert.True(item != null, text + " is not in the context menu");
            return item;
        }

        void Restore(PropertyObjectFile[] before)
        {
            // Restores the saved palette list, refreshes the tree to match it and then closes the
            // window, answering any prompt with No.
            MainForm.GetTSEngine().SetTypePaletteFileList(before);
            mForm.TypePalettes.UpdateForTypePaletteFilesChanged();
            MainFormHarness.AnswerDialogs(() => mForm.TypePalettes.Close(), "No");
        }

        // The tree's "Customize" entry: adding a palette file in the engine's dialog shows it under the palettes
        // node with its types, and the engine's palette list keeps it. Without the EditTypes privilege the entry is
        // disabled; Cancel leaves the list as it was.
        [Fact]
        public void CustomizingThePaletteListAddsThePaletteToTheTreeAndTheEngine()
        {
            Engine engine = MainForm.GetTSEngine();
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            string path = Path.Combine(MainFormHarness.EngineFolder, "Customized.ini");
            // The palette is saved to disk so that the customize dialog can add it by path.
            PropertyObjectFile onDisk = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_TypePaletteFile);
            onDisk.TypeUsageList.InsertType(CustomType("CustomizedType"), 0, TypeCategories.TypeCategory_Custom);
            onDisk.Save(path);
            TypePalettesDocument doc = mForm.TypePalettes;
            var item = (MenuItem)MainFormHarness.Get(doc, "mCustomizeTypePalettesMenuItem");
            try
            {
                ShowTypes();
                // The popup handler is called directly because it sets the Customize item's
                // Enabled state.
                MainFormHarness.Call(doc, "mTypeFilesTreeViewContextMenu_Popup", null, EventArgs.Empty);
                Assert.True(item.Enabled);
                // The edit appends ";" and the path to the dialog's list text. With Cancel, the
                // engine list must stay equal to the saved array.
                MainFormHarness.AnswerDialogs(() => item.PerformClick(), "Cancel", edit: text => text + ";" + path);
                Assert.Equal(before, engine.GetTypePaletteFileList());

                MainFormHarness.AnswerDialogs(() => item.PerformClick(), "OK", edit: text => text + ";" + path);
                // Single proves the path was added exactly once, and the length check proves
                // nothing else changed.
                PropertyObjectFile added = engine.GetTypePaletteFileList().Single(f => f.Path == path);
                Assert.Equal(before.Length + 1, engine.GetTypePaletteFileList().Length);
                UltraTreeNode node = PaletteNode(added);
                Assert.NotNull(node);
                // StartsWith is used so that any extra text after the file name in the node still
                // matches.
                Assert.StartsWith("Customized.ini", node.Text);
                // Selecting the node loads the palette's types into the view, where the saved type
                // appears under Custom Types.
                Assert.True(doc.SelectFile((ITSFileHolder)node.DataKey));
                Assert.NotNull(Child(Child(doc.mTypesViewControl.Root, R("CUSTOM_TYPES")), "CustomizedType"));

                // A new user with only the Operate privilege becomes the current user, and the
                // popup handler is run again to recompute Enabled.
                User viewer = engine.NewUser(null);
                viewer.LoginName = "viewer";
                viewer.Privileges.SetValBoolean("Operate", 0, true);
                engine.CurrentUser = viewer;
                MainFormHarness.Call(doc, "mTypeFilesTreeViewContextMenu_Popup", null, EventArgs.Empty);
                Assert.False(item.Enabled);
            }
            finally
            {
                // The user is reset before Restore so that the closing and refresh steps do not
                // run as the limited user.
                engine.CurrentUser = null;
                Restore(before);
            }
        }

        // A palette's types show in the groups Step Types, Custom Types and Standard Types; "All Types" shows every
        // type the station knows in the same groups, sorted, and its groups take no insertions.
        [Fact]
        public void PerFileGroupsAndAllTypes()
        {
            Engine engine = MainForm.GetTSEngine();
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            StepType step = engine.NewStepType();
            step.Name = "GroupedStep";
            PropertyObjectFile palette = AddPalette("Grouped.ini", step, CustomType("GroupedCustom"));
            PropertyObject usesError = CustomType("ZGroupedCustom");
            // A subproperty of the named type "Error" makes ZGroupedCustom use Error. AddUsedTypes
            // then puts Error into the file's list, which is why Standard Types shows it; the "Z"
            // sorts this type after GroupedCustom.
            usesError.NewSubProperty("err", PropertyValueTypes.NamedType, false, "Error", 0);
            palette.TypeUsageList.InsertType(usesError, palette.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Custom);
            palette.TypeUsageList.AddUsedTypes(usesError);
            TypePalettesDocument doc = mForm.TypePalettes;
            try
            {
                // The tree must pick up the new palette before PaletteNode can find it.
                doc.UpdateForTypePaletteFilesChanged();
                ShowTypes();
                Assert.True(doc.SelectFile((ITSFileHolder)PaletteNode(palette).DataKey));
                VariablesViewData root = doc.mTypesViewControl.Root;
                Assert.Equal(new[] { R("STEP_TYPES"), R("CUSTOM_TYPES"), R("STD_TYPES") }, ChildNames(root));
                Assert.Equal(new[] { "GroupedStep" }, ChildNames(Child(root, R("STEP_TYPES"))));
                Assert.Equal(new[] { "GroupedCustom", "ZGroupedCustom" }, ChildNames(Child(root, R("CUSTOM_TYPES"))));
                Assert.Equal(new[] { "Error" }, ChildNames(Child(root, R("STD_TYPES"))));

                var tree = (UltraTree)MainFormHarness.Get(doc, "mTypeFilesTreeView");
                // The third root node holds the "All Types" entry under the key ALL_TYPES_KEY.
                // DoEvents lets the selection handler run before the view is read.
                tree.Nodes[2].Nodes["ALL_TYPES_KEY"].Selected = true;
                Application.DoEvents();
                Assert.True(doc.AllTypesFileHolderIsSelected);
                root = doc.mTypesViewControl.Root;
                string[] stepTypes = ChildNames(Child(root, R("STEP_TYPES")));
                Assert.Contains("GroupedStep", stepTypes);
                Assert.Contains("Action", stepTypes);
                // Sorting is checked as ordinal and case-insensitive against the displayed order.
                Assert.Equal(stepTypes.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), stepTypes);
                Assert.Contains("GroupedCustom", ChildNames(Child(root, R("CUSTOM_TYPES"))));
                Assert.Equal(new[] { "Error", "Path" }, ChildNames(Child(root, R("STD_TYPES"))));

                // In All Types the Step Types group takes no insertions, so Insert Step Type must
                // be disabled there.
                Focus(doc.mTypesViewControl, Child(root, R("STEP_TYPES")));
                Assert.False(MenuEntry(doc.mTypesViewControl, R("INSERT_STEP_TYPE")).Enabled);
            }
            finally
            {
                Restore(before);
            }
        }

        // The view's context menu on a palette: Insert Step Type adds a new step type to the file and the view;
        // Insert Standard Type adds "Path" to the standard types (and offers it no more); a password-protected type
        // is unlocked and locked again through Unlock Types and Lock Types.
        [Fact]
        public void ContextMenuInsertsTypesAndLocksAndUnlocksThem()
        {
            Engine engine = MainForm.GetTSEngine();
            PropertyObjectFile[] before = engine.GetTypePaletteFileList();
            PropertyObject lockable = CustomType("Lockable");
            PropertyObjectFile palette = AddPalette("MenuTypes.ini", lockable);
            TypePalettesDocument doc = mForm.TypePalettes;
            TypesView view = doc.mTypesViewControl;
            try
            {
                doc.UpdateForTypePaletteFilesChanged();
                ShowTypes();
                Assert.True(doc.SelectFile((ITSFileHolder)PaletteNode(palette).DataKey));

                Focus(view, Child(view.Root, R("STEP_TYPES")));
                Assert.True(MenuEntry(view, R("INSERT_STEP_TYPE")).Enabled);
                // Inserting opens a name editor on the new row; EndEditing(false) closes it
                // without applying any edit, so the type keeps its default name.
                Assert.Empty(MainFormHarness.AnswerDialogs(() => MenuEntry(view, R("INSERT_STEP_TYPE")).PerformClick()));
                view.WndPropertyPanel.EndEditing(false);
                // The new name is the default-name resource plus a counter, "1" for the first
                // insertion; the String type below gets "2".
                string newName = R("TYPE_DEFAULT_NAME") + "1";
                int index = palette.TypeUsageList.GetTypeIndex(newName);
                Assert.True(index >= 0);
                Assert.IsType<StepType>(palette.TypeUsageList.GetTypeDefinition(index));
                Assert.Contains(newName, ChildNames(Child(view.Root, R("STEP_TYPES"))));
                Assert.True(palette.IsModified);

                // Insert > String (the engine's "OBJECT TYPES" name) on Custom Types makes a String type, and its row is selected with its name editor open.
                Focus(view, Child(view.Root, R("CUSTOM_TYPES")));
                // The entry's text is the "Str" string from the engine's "OBJECT TYPES" resources.
                Assert.Empty(MainFormHarness.AnswerDialogs(() => MenuEntry(view, MainForm.RString("OBJECT TYPES", "Str")).PerformClick()));
                PropertyObject inserted = ((VariablesViewData)view.WndPropertyPanel.GetRowData(view.SelectedRows.FirstSelectedRow)).PropertyObject;
                Assert.Equal(R("TYPE_DEFAULT_NAME") + "2", inserted.Name);
                Assert.Equal(PropertyValueTypes.String, inserted.Type.ValueType);
                // The open editor's row data must be the selected row, which shows that the editor
                // opened on the inserted type.
                Assert.Same(view.WndPropertyPanel.GetRowData(view.SelectedRows.FirstSelectedRow), view.WndPropertyPanel.ActiveInputWindow?.RowData);
                // Named in its editor, the type is known by its new name in the Type column and the saved file.
                ((DragonNet.TextInputWindow)view.WndPropertyPanel.ActiveInputWindow).TextBox.Text = "Armed";
                // Setting the text and ending with true commits the rename, which must not raise a
                // dialog.
                Assert.Empty(MainFormHarness.AnswerDialogs(() => view.WndPropertyPanel.EndEditing(true)));
                Assert.Equal("Armed", view.VariablesViewColumns.OfType<TypeColumn>().Single().GetStringValue(Child(Child(view.Root, R("CUSTOM_TYPES")), "Armed"), new DragonNet.TIWValueArgs()));
                palette.Save(palette.Path);
                // The file is saved and read back, so the rename is checked in the written file as
                // well as in the view.
                Assert.Contains("type=\"Armed\"", File.ReadAllText(palette.Path));

                Focus(view, Child(view.Root, R("STD_TYPES")));
                MenuItem insertStd = MenuEntry(view, R("INSERT_STD_TYPE"));
                Assert.True(insertStd.Enabled);
                Assert.Empty(MainFormHarness.AnswerDialogs(() => insertStd.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Path").PerformClick()));
                // The view is rebuilt so that Path shows up under Standard Types before the rows
                // are read.
                view.RefreshViews(false);
                Assert.Equal(TypeCategories.TypeCategory_Standard, palette.TypeUsageList.GetTypeDefinition(palette.TypeUsageList.GetTypeIndex("Path")).TypeCategory);
                Assert.Equal(new[] { "Path" }, ChildNames(Child(view.Root, R("STD_TYPES"))));
                Focus(view, Child(view.Root, R("STD_TYPES")));
                // Once Path is in the file, its submenu entry stays in the menu but is disabled.
                Assert.False(MenuEntry(view, R("INSERT_STD_TYPE")).MenuItems.Cast<MenuItem>().Single(m => m.Text == "Path").Enabled);

                Focus(view, Child(Child(view.Root, R("CUSTOM_TYPES")), "Lockable"));
                // Lock Types stays disabled until the type has a password.
                Assert.False(MenuEntry(view, R("LOCK_TYPES")).Enabled);
                // Password protection raises exactly one dialog, which is answered, and it leaves
                // the type locked.
                Assert.Single(MainFormHarness.AnswerDialogs(() => MenuEntry(view, R("PASSWORD_PROTECT_TYPES")).PerformClick()));
                Assert.True(lockable.TypeDefinitionLocked);
                Assert.False(MenuEntry(view, R("LOCK_TYPES")).Enabled);
                // Unlocking also raises one dialog; afterwards Unlock is disabled and Lock is
                // enabled.
                Assert.Single(MainFormHarness.AnswerDialogs(() => MenuEntry(view, R("UNLOCK_TYPES")).PerformClick()));
                Assert.False(lockable.TypeDefinitionLocked);
                Assert.False(MenuEntry(view, R("UNLOCK_TYPES")).Enabled);
                // Locking again raises no dialog, and the protection goes back to read-only.
                MenuEntry(view, R("LOCK_TYPES")).PerformClick();
                Assert.True(lockable.TypeDefinitionLocked);
                Assert.Equal(TypeDefinitionProtection.ReadOnly, lockable.GetTypeDefinitionProtection());
            }
            finally
            {
                Restore(before);
            }
        }
    }
}
